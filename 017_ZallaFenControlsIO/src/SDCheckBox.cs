using System;
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace ZallaFen.Controls.IO
{
    /// <summary>A check box bound to a database field; IsModified is set by every change of Checked.</summary>
    public class SDCheckBox : CheckEdit
    {
        private string msDataField = "";

        public SDCheckBox()
        {
        }

        [Description("get/set Referenziertes Datenbankfeld")]
        public string DataField
        {
            get { return msDataField; }
            set { msDataField = value; }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            IsModified = true;
            base.OnCheckedChanged(e);
        }
    }
}
