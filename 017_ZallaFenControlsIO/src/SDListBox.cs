using DevExpress.XtraEditors;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// The list box of the forms (SDDoubleListBox, the grid dialogs); ScreenHandler finds it by its
    /// type name to fill it, search it and set its font.
    /// </summary>
    public class SDListBox : ListBoxControl
    {
        public SDListBox()
        {
        }
    }
}
