// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraEditors.Repository,
// DevExpress.XtraEditors.Mask and DevExpress.XtraRichEdit (its DocumentFormat): an editor's
// Properties. ReadOnly, MaxLength, scroll bars, word wrap, items and data source reach the editor
// that owns them (it listens to PropertiesChanged); appearances, formats and masks keep their
// values. The grid's cells use the check editor's values and pictures.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// This stub's export mode has only Default and DisplayText, while DevExpress also has a Value
    /// mode.
    /// </summary>
    public enum ExportMode { Default, DisplayText }

    /// <summary>The settings of an editor.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool mbReadOnly;
        private bool mbEnabled = true;
        private int miUpdates;
        private ContextMenuStrip mContextMenuStrip;
        private readonly AppearanceObject mAppearance = new AppearanceObject();
        private readonly AppearanceObject mAppearanceDisabled = new AppearanceObject();
        private readonly AppearanceObject mAppearanceFocused = new AppearanceObject();
        private readonly AppearanceObject mAppearanceReadOnly = new AppearanceObject();
        private readonly FormatInfo mDisplayFormat = new FormatInfo();
        private readonly FormatInfo mEditFormat = new FormatInfo();

        public RepositoryItem()
        {
            AllowNullInput = DefaultBoolean.Default;
            NullText = "";
        }

        /// <summary>Raised when a setting the editor applies to itself changes.</summary>
        public event EventHandler PropertiesChanged;

        public string Name { get; set; }
        public object Tag { get; set; }
        public ExportMode ExportMode { get; set; }
        public AppearanceObject Appearance { get { return mAppearance; } }
        public AppearanceObject AppearanceDisabled { get { return mAppearanceDisabled; } }
        public AppearanceObject AppearanceFocused { get { return mAppearanceFocused; } }
        public AppearanceObject AppearanceReadOnly { get { return mAppearanceReadOnly; } }
        public FormatInfo DisplayFormat { get { return mDisplayFormat; } }
        public FormatInfo EditFormat { get { return mEditFormat; } }
        public DefaultBoolean AllowNullInput { get; set; }
        public string NullText { get; set; }

        public ContextMenuStrip ContextMenuStrip
        {
            get { return mContextMenuStrip; }
            set
            {
                mContextMenuStrip = value;
                OnPropertiesChanged();
            }
        }

        public bool ReadOnly
        {
            get { return mbReadOnly; }
            set
            {
                mbReadOnly = value;
                OnPropertiesChanged();
            }
        }

        public bool Enabled
        {
            get { return mbEnabled; }
            set
            {
                mbEnabled = value;
                OnPropertiesChanged();
            }
        }

        public void BeginUpdate()
        {
            miUpdates++;
        }

        public void EndUpdate()
        {
            if (miUpdates > 0 && --miUpdates == 0) OnPropertiesChanged();
        }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        protected void OnPropertiesChanged()
        {
            if (miUpdates == 0 && PropertiesChanged != null) PropertiesChanged(this, EventArgs.Empty);
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int miMaxLength;
        private readonly MaskProperties mMask = new MaskProperties();

        /// <summary>Largest number of characters; 0 means no limit.</summary>
        public int MaxLength
        {
            get { return miMaxLength; }
            set
            {
                miMaxLength = value < 0 ? 0 : value;
                OnPropertiesChanged();
            }
        }

        public MaskProperties Mask { get { return mMask; } }

        public string EditMask
        {
            get { return mMask.EditMask; }
            set { mMask.EditMask = value; }
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        private ScrollBars mScrollBars = ScrollBars.Vertical;
        private bool mbWordWrap = true;

        public ScrollBars ScrollBars
        {
            get { return mScrollBars; }
            set
            {
                mScrollBars = value;
                OnPropertiesChanged();
            }
        }

        public bool WordWrap
        {
            get { return mbWordWrap; }
            set
            {
                mbWordWrap = value;
                OnPropertiesChanged();
            }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private readonly EditorButtonCollection mButtons = new EditorButtonCollection();

        public EditorButtonCollection Buttons { get { return mButtons; } }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        private readonly AppearanceObject mAppearanceDropDown = new AppearanceObject();

        public AppearanceObject AppearanceDropDown { get { return mAppearanceDropDown; } }
        public KeyShortcut CloseUpKey { get; set; }
    }

    /// <summary>Items of a combo box: the owning combo's own list, or a list of their own.</summary>
    public class ComboBoxItemCollection : IEnumerable
    {
        private readonly IList mItems;

        public ComboBoxItemCollection()
        {
            mItems = new ArrayList();
        }

        internal ComboBoxItemCollection(ComboBox owner)
        {
            mItems = owner.Items;
        }

        public int Count { get { return mItems.Count; } }

        public object this[int index]
        {
            get { return mItems[index]; }
            set { mItems[index] = value; }
        }

        public int Add(object item)
        {
            return mItems.Add(item);
        }

        public void Clear()
        {
            mItems.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        private readonly ComboBoxItemCollection mItems;

        public RepositoryItemComboBox()
        {
            mItems = new ComboBoxItemCollection();
        }

        internal RepositoryItemComboBox(ComboBox owner)
        {
            mItems = new ComboBoxItemCollection(owner);
        }

        public ComboBoxItemCollection Items { get { return mItems; } }
    }

    public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
    {
        private object mDataSource;
        private string msDisplayMember = "";
        private string msValueMember = "";
        private readonly LookUpColumnInfoCollection mColumns = new LookUpColumnInfoCollection();
        private readonly AppearanceObject mAppearanceDropDownHeader = new AppearanceObject();

        public AppearanceObject AppearanceDropDownHeader { get { return mAppearanceDropDownHeader; } }
        public LookUpColumnInfoCollection Columns { get { return mColumns; } }

        public object DataSource
        {
            get { return mDataSource; }
            set
            {
                mDataSource = value;
                OnPropertiesChanged();
            }
        }

        public string DisplayMember
        {
            get { return msDisplayMember; }
            set
            {
                msDisplayMember = value ?? "";
                OnPropertiesChanged();
            }
        }

        public string ValueMember
        {
            get { return msValueMember; }
            set
            {
                msValueMember = value ?? "";
                OnPropertiesChanged();
            }
        }

        /// <summary>The data source as a table (a view is read through its table), else null.</summary>
        private DataTable Table
        {
            get
            {
                DataTable dt = mDataSource as DataTable;
                if (dt == null && mDataSource is DataView) dt = ((DataView)mDataSource).Table;
                return dt;
            }
        }

        /// <summary>One column per column of the data source, named and captioned by the field.</summary>
        public void PopulateColumns()
        {
            // Only a DataTable, or a DataView read through its table, is understood here, so any
            // other data source leaves the columns as they were; DevExpress also populates the
            // columns from lists and other bindable sources.
            DataTable dt = Table;
            if (dt == null) return;
            mColumns.Clear();
            foreach (DataColumn column in dt.Columns)
            {
                mColumns.Add(new LookUpColumnInfo(column.ColumnName, column.ColumnName));
            }
        }

        /// <summary>Applies the pending settings to the editor at once.</summary>
        public void ForceInitialize()
        {
            OnPropertiesChanged();
        }

        /// <summary>The value of a field in a row of the data source, or null.</summary>
        public object GetDataSourceValue(string fieldName, int rowIndex)
        {
            // Rows are looked up only in a DataTable or DataView here, so any other data source
            // gives null in this stub, unlike DevExpress, which reads the value from any bound
            // source it supports.
            DataTable dt = Table;
            if (dt == null || rowIndex < 0 || rowIndex >= dt.Rows.Count || !dt.Columns.Contains(fieldName)) return null;
            return dt.Rows[rowIndex][fieldName];
        }
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        private readonly RepositoryItemTimeEdit mVistaTimeProperties = new RepositoryItemTimeEdit();
        private readonly AppearanceObject mAppearanceDropDownHeader = new AppearanceObject();

        public RepositoryItemDateEdit()
        {
            NullDate = DateTime.MinValue;
        }

        /// <summary>The date that counts as no date.</summary>
        public DateTime NullDate { get; set; }
        public AppearanceObject AppearanceDropDownHeader { get { return mAppearanceDropDownHeader; } }
        public RepositoryItemTimeEdit VistaTimeProperties { get { return mVistaTimeProperties; } }
        public DefaultBoolean VistaDisplayMode { get; set; }
        public DefaultBoolean VistaEditTime { get; set; }
        public bool ShowWeekNumbers { get; set; }
        public bool ShowToday { get; set; }
        public bool ShowClear { get; set; }
        public bool HighlightHolidays { get; set; }
    }

    public class RepositoryItemCalcEdit : RepositoryItemPopupBase
    {
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
    {
        private readonly CheckedListBoxItemCollection mItems = new CheckedListBoxItemCollection();
        private object mDataSource;
        private string msDisplayMember = "";
        private string msValueMember = "";

        public RepositoryItemCheckedComboBoxEdit()
        {
            SeparatorChar = ',';
        }

        public CheckedListBoxItemCollection Items { get { return mItems; } }
        public char SeparatorChar { get; set; }

        /// <summary>Rows of a table or view; each becomes an item of ValueMember and DisplayMember.</summary>
        public object DataSource
        {
            get { return mDataSource; }
            set
            {
                mDataSource = value;
                FillItems();
            }
        }

        /// <summary>Setting the member it has keeps the items and their ticks.</summary>
        public string DisplayMember
        {
            get { return msDisplayMember; }
            set
            {
                if ((value ?? "") == msDisplayMember) return;
                msDisplayMember = value ?? "";
                FillItems();
            }
        }

        public string ValueMember
        {
            get { return msValueMember; }
            set
            {
                if ((value ?? "") == msValueMember) return;
                msValueMember = value ?? "";
                FillItems();
            }
        }

        private void FillItems()
        {
            DataView view = mDataSource as DataView;
            if (view == null && mDataSource is DataTable) view = ((DataTable)mDataSource).DefaultView;
            if (view == null)
            {
                // A non-null data source that is neither a DataView nor a DataTable leaves the old
                // items in place in this stub, whereas DevExpress also builds the items from a
                // list source.
                if (mDataSource == null) mItems.Clear();
                return;
            }
            mItems.BeginUpdate();
            mItems.Clear();
            foreach (DataRowView row in view)
            {
                DataTable dt = view.Table;
                object value = dt.Columns.Contains(msValueMember) ? row[msValueMember] : null;
                string text = dt.Columns.Contains(msDisplayMember) ? Convert.ToString(row[msDisplayMember]) : null;
                mItems.Add(value, text);
            }
            mItems.EndUpdate();
        }
    }

    /// <summary>
    /// A check editor: ValueChecked and ValueUnchecked are the cell values it stands for (true and
    /// false unless set); with CheckStyle UserDefined it shows PictureChecked or PictureUnchecked.
    /// </summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string msCaption = "";

        public RepositoryItemCheckEdit()
        {
            ValueChecked = true;
            ValueUnchecked = false;
        }

        /// <summary>Raised when the user switches the editor in a cell (sender: the column).</summary>
        public event EventHandler CheckStateChanged;

        public CheckStyles CheckStyle { get; set; }
        public System.Drawing.Image PictureChecked { get; set; }
        public System.Drawing.Image PictureUnchecked { get; set; }
        public object ValueChecked { get; set; }
        public object ValueUnchecked { get; set; }

        internal bool IsChecked(object value)
        {
            if (value == null || value is DBNull) return false;
            if (Equals(value, ValueChecked) || string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(ValueChecked, CultureInfo.InvariantCulture))) return true;
            return value is bool && (bool)value;
        }

        internal void RaiseCheckStateChanged(object sender)
        {
            if (CheckStateChanged != null) CheckStateChanged(sender, EventArgs.Empty);
        }

        public string Caption
        {
            get { return msCaption; }
            set
            {
                msCaption = value ?? "";
                OnPropertiesChanged();
            }
        }
    }

    public class RepositoryItemRichTextEdit : RepositoryItem
    {
        public DevExpress.XtraRichEdit.DocumentFormat DocumentFormat { get; set; }
    }

    /// <summary>
    /// The progress bar settings are empty in this stub; DevExpress's have settings such as Minimum
    /// and Maximum.
    /// </summary>
    public class RepositoryItemProgressBar : RepositoryItem
    {
    }

    /// <summary>
    /// The radio group settings are empty here, unlike DevExpress's, which carry the Items to
    /// choose from.
    /// </summary>
    public class RepositoryItemRadioGroup : RepositoryItem
    {
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
    }

}

namespace DevExpress.XtraEditors.Mask
{
    /// <summary>
    /// Only three mask types exist in this stub; DevExpress also has numeric, regular-expression
    /// and simple masks, among others.
    /// </summary>
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret }

    /// <summary>An editor's input mask; kept as set.</summary>
    public class MaskProperties
    {
        public MaskProperties()
        {
            EditMask = "";
        }

        public MaskType MaskType { get; set; }
        public string EditMask { get; set; }
        public CultureInfo Culture { get; set; }
        public bool UseMaskAsDisplayFormat { get; set; }
        public bool ShowPlaceHolders { get; set; }

        /// <summary>
        /// BeginUpdate and EndUpdate are empty in this stub, so nothing is held back between them,
        /// whereas in DevExpress they hold back change notifications until EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }
}

namespace DevExpress.XtraRichEdit
{
    /// <summary>
    /// DocumentFormat has only Rtf in this stub; DevExpress also defines formats such as PlainText,
    /// Html and OpenXml.
    /// </summary>
    public enum DocumentFormat { Rtf }
}
