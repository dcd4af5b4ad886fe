using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace ZallaFen
{
    /// <summary>
    /// The program's message box. The overloads with a look and feel take the caller's skin; the
    /// box itself is the system message box, so the skin does not change how it looks.
    /// </summary>
    public static class SDMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(owner, text, caption, buttons);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(UserLookAndFeel lookAndFeel, string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(UserLookAndFeel lookAndFeel, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }

    /// <summary>
    /// Message box that opens animated; AnimateStyle names how it appears (see SDMessageBoxAnimated,
    /// which keeps the size and style of one box).
    /// </summary>
    public class SDMessageBoxExtended
    {
        public enum AnimateStyle
        {
        }
    }
}
