using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace ZallaFen.Controls.IO
{
    /// <summary>The result window (ZallaFen.frmSelectResult) as the controls reach it.</summary>
    public static class SDSelectResult
    {
        public static class frmSelectResult
        {
            /// <summary>
            /// Shows the table in the result window, owned by the form; DialogResult.None while the
            /// result window is not part of the library.
            /// </summary>
            public static DialogResult ShowSelectDialog(DataTable dtRecords, Form owner)
            {
                // Found by name, because the window is built into the library apart from these controls.
                Type window = typeof(SDSelectResult).Assembly.GetType("ZallaFen.frmSelectResult");
                MethodInfo show = window == null ? null : window.GetMethod("ShowSelectDialog", new[] { typeof(DataTable), typeof(Form) });
                if (show == null)
                {
                    return DialogResult.None;
                }
                return (DialogResult)show.Invoke(null, new object[] { dtRecords, owner });
            }
        }
    }
}
