using System.Data;
using System.Windows.Forms;

namespace ZallaFen.Controls.IO
{
    /// <summary>The result window (ZallaFen.frmSelectResult) as the controls reach it.</summary>
    public static class SDSelectResult
    {
        public static class frmSelectResult
        {
            /// <summary>Shows the table in the result window, owned by the form.</summary>
            public static DialogResult ShowSelectDialog(DataTable dtRecords, Form owner)
            {
                return ZallaFen.frmSelectResult.ShowSelectDialog(dtRecords, owner);
            }
        }
    }
}
