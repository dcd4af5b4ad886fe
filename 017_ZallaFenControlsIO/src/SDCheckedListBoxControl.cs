using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// A checked list of SDCheckedListBoxItems (e.g. the privacy permissions of a person);
    /// ScreenHandler colours the items that carry a hint in their Tag.
    /// </summary>
    public class SDCheckedListBoxControl : CheckedListBoxControl
    {
        public SDCheckedListBoxControl()
        {
        }
    }

    /// <summary>An entry with a value, its text, check state, a hint (Tag) and a text colour.</summary>
    public class SDCheckedListBoxItem : CheckedListBoxItem
    {
        private Color mForeColor = Color.Black;

        public SDCheckedListBoxItem()
        {
        }

        public SDCheckedListBoxItem(object value, string description, CheckState checkState, bool enabled, object tag)
            : base(value, description, checkState, enabled)
        {
            Tag = tag;
        }

        public Color ForeColor
        {
            get { return mForeColor; }
            set { mForeColor = value; }
        }
    }
}
