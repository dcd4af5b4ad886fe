// Stand-in for DevExpress WinForms (not served here), namespace DevExpress.XtraEditors.Design: the
// expression editor of a calculated column or a format condition, a dialog with the expression as
// text (the stand-in's syntax: that of DataTable.Select, see DevExpress.Data.Filtering.Expression).
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Design
{
    /// <summary>A dialog to edit an expression; Expression holds the text after OK.</summary>
    public class ExpressionEditorForm : XtraForm
    {
        private readonly TextBox mText = new TextBox();

        protected ExpressionEditorForm(string expression)
        {
            Text = "Ausdruck bearbeiten";
            ClientSize = new Size(460, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            mText.Multiline = true;
            mText.ScrollBars = ScrollBars.Vertical;
            mText.Bounds = new Rectangle(8, 8, 444, 120);
            mText.Text = expression ?? "";
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(296, 138, 75, 24) };
            Button cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(377, 138, 75, 24) };
            Controls.AddRange(new Control[] { mText, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Expression { get { return mText.Text; } }
    }

    /// <summary>The editor of a column's UnboundExpression, or a format condition's Expression.</summary>
    public class UnboundColumnExpressionEditorForm : ExpressionEditorForm
    {
        public UnboundColumnExpressionEditorForm(object contextInstance, IDesignerHost designerHost)
            : base(ExpressionOf(contextInstance))
        {
        }

        private static string ExpressionOf(object contextInstance)
        {
            if (contextInstance is XtraGrid.Columns.GridColumn) return ((XtraGrid.Columns.GridColumn)contextInstance).UnboundExpression;
            if (contextInstance is XtraGrid.StyleFormatCondition) return ((XtraGrid.StyleFormatCondition)contextInstance).Expression;
            if (contextInstance is XtraPivotGrid.PivotGridField) return ((XtraPivotGrid.PivotGridField)contextInstance).UnboundExpression;
            if (contextInstance is XtraPivotGrid.PivotGridStyleFormatCondition) return ((XtraPivotGrid.PivotGridStyleFormatCondition)contextInstance).Expression;
            return "";
        }
    }
}
