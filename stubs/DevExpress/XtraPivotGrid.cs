// Stand-in for DevExpress WinForms (not served here), namespace DevExpress.XtraPivotGrid: a pivot
// grid as its dialogs reach it, a control that keeps its data source, fields (with calculated
// fields) and format conditions. It draws no pivot table.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;

namespace DevExpress.XtraPivotGrid
{
    /// <summary>
    /// Only ColumnArea is defined in this stub, whereas DevExpress's PivotArea also has RowArea,
    /// FilterArea and DataArea.
    /// </summary>
    public enum PivotArea { ColumnArea }

    public class PivotGridFieldOptions
    {
        public bool AllowEdit { get; set; }
        public DefaultBoolean AllowSort { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class PivotGridField
    {
        private readonly FormatInfo mCellFormat = new FormatInfo();
        private readonly PivotGridFieldOptions mOptions = new PivotGridFieldOptions();

        public PivotGridField()
        {
            Caption = "";
            FieldName = "";
            UnboundExpression = "";
            Visible = true;
            Width = 100;
        }

        public PivotArea Area { get; set; }
        public string Caption { get; set; }
        public FormatInfo CellFormat { get { return mCellFormat; } }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public PivotGridFieldOptions Options { get { return mOptions; } }
        public object Tag { get; set; }
        public string UnboundExpression { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }

        /// <summary>Position in the pivot grid's fields, -1 outside one.</summary>
        public int Index { get { return Owner == null ? -1 : Owner.IndexOf(this); } }

        internal PivotGridFieldCollection Owner { get; set; }
    }

    public class PivotGridFieldCollection
    {
        private readonly List<PivotGridField> mFields = new List<PivotGridField>();

        public int Count { get { return mFields.Count; } }
        public PivotGridField this[int index] { get { return mFields[index]; } }

        public PivotGridField Add(PivotGridField field)
        {
            mFields.Add(field);
            field.Owner = this;
            return field;
        }

        public void Remove(PivotGridField field)
        {
            if (mFields.Remove(field)) field.Owner = null;
        }

        internal int IndexOf(PivotGridField field)
        {
            return mFields.IndexOf(field);
        }
    }

    public class PivotGridStyleFormatCondition
    {
        private readonly AppearanceObjectEx mAppearance = new AppearanceObjectEx();

        public PivotGridStyleFormatCondition()
        {
            Expression = "";
        }

        public AppearanceObjectEx Appearance { get { return mAppearance; } }
        public FormatConditionEnum Condition { get; set; }
        public string Expression { get; set; }
        public PivotGridField Field { get; set; }
        public object Tag { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
    }

    public class PivotGridFormatConditionCollection : IEnumerable
    {
        private readonly List<PivotGridStyleFormatCondition> mItems = new List<PivotGridStyleFormatCondition>();

        public int Count { get { return mItems.Count; } }
        public PivotGridStyleFormatCondition this[int index] { get { return mItems[index]; } }

        public void Add(PivotGridStyleFormatCondition condition)
        {
            mItems.Add(condition);
        }

        public void Remove(PivotGridStyleFormatCondition condition)
        {
            mItems.Remove(condition);
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    public class PivotGridControl : Control
    {
        private readonly PivotGridFieldCollection mFields = new PivotGridFieldCollection();
        private readonly PivotGridFormatConditionCollection mFormatConditions = new PivotGridFormatConditionCollection();

        public object DataSource { get; set; }
        public PivotGridFieldCollection Fields { get { return mFields; } }
        public PivotGridFormatConditionCollection FormatConditions { get { return mFormatConditions; } }
    }
}
