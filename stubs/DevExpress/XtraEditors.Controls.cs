// Stand-in for DevExpress WinForms (not served here), namespace DevExpress.XtraEditors.Controls:
// editor buttons, look-up columns, checked list items and their collections, the localizer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Adding or clearing buttons here changes nothing on screen, as no editor in this stub draws
    /// its buttons; in DevExpress the editor shows the buttons added.
    /// </summary>
    public enum ButtonPredefines { Combo, DropDown, Ellipsis }

    public enum CheckStyles { Standard, UserDefined }

    public enum BorderStyles { Default, NoBorder }

    /// <summary>A button on an editor's edge.</summary>
    public class EditorButton
    {
        public EditorButton()
            : this(ButtonPredefines.Ellipsis)
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
            Visible = true;
        }

        public ButtonPredefines Kind { get; set; }
        public bool IsDefaultButton { get; set; }
        public bool IsLeft { get; set; }
        public bool Visible { get; set; }
    }

    public class EditorButtonCollection : IEnumerable
    {
        private readonly List<EditorButton> mButtons = new List<EditorButton>();

        public int Count { get { return mButtons.Count; } }
        public EditorButton this[int index] { get { return mButtons[index]; } }

        public EditorButton Add(EditorButton button)
        {
            mButtons.Add(button);
            return button;
        }

        public void AddRange(EditorButton[] buttons)
        {
            mButtons.AddRange(buttons);
        }

        public void Clear()
        {
            mButtons.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mButtons.GetEnumerator();
        }
    }

    /// <summary>A column of a look-up editor's list.</summary>
    public class LookUpColumnInfo
    {
        public LookUpColumnInfo()
            : this("", "")
        {
        }

        public LookUpColumnInfo(string fieldName, string caption)
        {
            FieldName = fieldName;
            Caption = caption;
            Visible = true;
        }

        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
    }

    public class LookUpColumnInfoCollection : IEnumerable
    {
        private readonly List<LookUpColumnInfo> mColumns = new List<LookUpColumnInfo>();

        public int Count { get { return mColumns.Count; } }

        /// <summary>The column at the index, or null outside the range.</summary>
        public LookUpColumnInfo this[int index]
        {
            get { return index >= 0 && index < mColumns.Count ? mColumns[index] : null; }
        }

        /// <summary>The column of that field, or null.</summary>
        public LookUpColumnInfo this[string fieldName]
        {
            get { return mColumns.Find(c => c.FieldName == fieldName); }
        }

        public void Add(LookUpColumnInfo column)
        {
            mColumns.Add(column);
        }

        public void Clear()
        {
            mColumns.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mColumns.GetEnumerator();
        }
    }

    /// <summary>An entry of a checked list: value, text shown and check state.</summary>
    public class CheckedListBoxItem
    {
        private CheckState mCheckState;

        public CheckedListBoxItem()
        {
            Enabled = true;
        }

        public CheckedListBoxItem(object value)
            : this(value, null, CheckState.Unchecked, true)
        {
        }

        public CheckedListBoxItem(object value, string description)
            : this(value, description, CheckState.Unchecked, true)
        {
        }

        public CheckedListBoxItem(object value, bool isChecked)
            : this(value, null, isChecked ? CheckState.Checked : CheckState.Unchecked, true)
        {
        }

        public CheckedListBoxItem(object value, string description, CheckState checkState, bool enabled)
        {
            Value = value;
            Description = description;
            mCheckState = checkState;
            Enabled = enabled;
        }

        public object Value { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public object Tag { get; set; }

        public CheckState CheckState
        {
            get { return mCheckState; }
            set
            {
                if (mCheckState == value) return;
                mCheckState = value;
                if (CheckStateChanged != null) CheckStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Raised for the owning collection when the state changes.</summary>
        internal event EventHandler CheckStateChanged;

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Description)) return Description;
            return Value == null ? "" : Value.ToString();
        }
    }

    /// <summary>The items of a checked list; reports every change, check states included.</summary>
    public class CheckedListBoxItemCollection : IEnumerable
    {
        private readonly List<CheckedListBoxItem> mItems = new List<CheckedListBoxItem>();
        private int miUpdates;

        public event EventHandler ListChanged;

        public int Count { get { return mItems.Count; } }
        public CheckedListBoxItem this[int index] { get { return mItems[index]; } }

        /// <summary>Adds an item; a value that is no item is wrapped in one.</summary>
        public int Add(object value)
        {
            CheckedListBoxItem item = value as CheckedListBoxItem ?? new CheckedListBoxItem(value);
            item.CheckStateChanged += ItemChanged;
            mItems.Add(item);
            Changed();
            return mItems.Count - 1;
        }

        public int Add(object value, string description)
        {
            return Add(new CheckedListBoxItem(value, description));
        }

        public int Add(object value, bool isChecked)
        {
            return Add(new CheckedListBoxItem(value, isChecked));
        }

        public int Add(object value, string description, CheckState checkState, bool enabled)
        {
            return Add(new CheckedListBoxItem(value, description, checkState, enabled));
        }

        public void Clear()
        {
            foreach (CheckedListBoxItem item in mItems) item.CheckStateChanged -= ItemChanged;
            mItems.Clear();
            Changed();
        }

        public void BeginUpdate()
        {
            miUpdates++;
        }

        public void EndUpdate()
        {
            if (miUpdates > 0 && --miUpdates == 0) Changed();
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        private void ItemChanged(object sender, EventArgs e)
        {
            Changed();
        }

        private void Changed()
        {
            if (miUpdates == 0 && ListChanged != null) ListChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>Arguments of FindItem's test: the item's text and value; set IsFound on a hit.</summary>
    public class ListBoxFindItemArgs : EventArgs
    {
        public ListBoxFindItemArgs(int index, string displayText, object itemValue)
        {
            Index = index;
            DisplayText = displayText;
            ItemValue = itemValue;
        }

        public int Index { get; private set; }
        public string DisplayText { get; private set; }
        public object ItemValue { get; private set; }
        public bool IsFound { get; set; }
    }

    public delegate void ListBoxFindItemDelegate(ListBoxFindItemArgs e);

    /// <summary>Gives the editors' texts; Active is the localizer in force.</summary>
    public class Localizer
    {
        private static Localizer msActive = new Localizer();

        public static Localizer Active
        {
            get { return msActive; }
            set { msActive = value ?? new Localizer(); }
        }

        /// <summary>Name of the language of the texts.</summary>
        public virtual string Language
        {
            get { return "English"; }
        }
    }
}
