using System;
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// A text field bound to a database field: DataField names it, TypeCode is its data type
    /// (an enuPeldaTix value as int, checked by ScreenHandler.CheckInput; 0 = no check), and
    /// IsModified is set by every change of the text.
    /// </summary>
    public class SDTextBox : TextEdit
    {
        /// <summary>Type codes the designer sets.</summary>
        public static class ControlType
        {
            public const int Text = (int)DataTypes.enuPeldaTix.TypeString;
        }

        private int miTypeCode = 0;
        private string msDataField = "";

        public SDTextBox()
        {
        }

        [Description("get/set Referenziertes Datenbankfeld")]
        public string DataField
        {
            get { return msDataField; }
            set { msDataField = value; }
        }

        [Description("get/set TypeCode")]
        public int TypeCode
        {
            get { return miTypeCode; }
            set { miTypeCode = value; }
        }

        [Description("get/set Max. Anzahl Zeichen")]
        public new int MaxLength
        {
            get { return Properties.MaxLength; }
            set { Properties.MaxLength = value; }
        }

        /// <summary>
        /// Also counts focus held by the inner editor.
        /// </summary>
        public override bool Focused
        {
            get { return base.Focused || EditorContainsFocus; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            IsModified = true;
            base.OnTextChanged(e);
        }
    }
}
