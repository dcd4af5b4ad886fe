using System;
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// A number field bound to a database field: EditValue is the number, TypeCode its data type
    /// (enuPeldaTix as int; 0 = no check); IsModified is set by every change.
    /// </summary>
    public class SDCalcEdit : CalcEdit
    {
        private int miTypeCode = 0;
        private string msDataField = "";

        public SDCalcEdit()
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

        protected override void OnTextChanged(EventArgs e)
        {
            IsModified = true;
            base.OnTextChanged(e);
        }
    }
}
