// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraEditors,
// .XtraEditors.Popup and .XtraEditors.ViewInfo: the editors (font and colour pickers on a combo
// box), each on the nearest Windows Forms control. EditValue, Properties.Items, data sources,
// ReadOnly and MaxLength work on the control's own data; look-and-feel, appearances and tool tips
// keep their values and do nothing more.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins.XtraForm;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Win;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Several editors keep their settings in a Properties object and handle its PropertiesChanged
    /// event to copy ReadOnly, MaxLength, a caption or a data binding onto the underlying control.
    /// Where an EditValue setter changes the text, the selection or the date, a flag is raised
    /// meanwhile, so the control's own change handlers do not read that change back as user input.
    /// The checked list and the checked combo keep their CheckedListBoxItem collection and the
    /// Windows list in step in the same way, with a flag that stops each side from echoing the
    /// other.
    /// </summary>
    public enum HighlightStyle { Default, Standard, Skinned }

    public enum HotTrackSelectMode { SelectItemOnHotTrack, SelectItemOnHotTrackEx, SelectItemOnClick }

    /// <summary>A form with a look and feel; its caption painter comes from CreateFormBorderPainter.</summary>
    public class XtraForm : Form
    {
        private readonly UserLookAndFeel mLookAndFeel;

        public XtraForm()
        {
            mLookAndFeel = new UserLookAndFeel(this);
        }

        public UserLookAndFeel LookAndFeel { get { return mLookAndFeel; } }

        protected virtual FormPainter CreateFormBorderPainter()
        {
            return new FormPainter(this, mLookAndFeel);
        }
    }

    public class XtraUserControl : UserControl
    {
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles mBorderStyle = BorderStyles.Default;

        public new BorderStyles BorderStyle
        {
            get { return mBorderStyle; }
            set
            {
                mBorderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class GroupControl : GroupBox
    {
        private readonly AppearanceObject mAppearanceCaption = new AppearanceObject();

        public AppearanceObject AppearanceCaption { get { return mAppearanceCaption; } }
    }

    public class SplitterControl : Splitter
    {
    }

    /// <summary>Two panels with a splitter; SplitterPosition is the first panel's size.</summary>
    public class SplitContainerControl : SplitContainer
    {
        public int SplitterPosition
        {
            get { return SplitterDistance; }
            set { SplitterDistance = value; }
        }
    }

    public class LabelControl : Label
    {
        private readonly AppearanceObject mAppearance = new AppearanceObject();

        public LabelControl()
        {
            AutoSize = true;
        }

        public AppearanceObject Appearance { get { return mAppearance; } }
        public SuperToolTip SuperTip { get; set; }
    }

    public class SimpleButton : Button
    {
        public SuperToolTip SuperTip { get; set; }

        /// <summary>
        /// As a click on Windows does, a button that causes validation first validates the control
        /// the focus leaves; while that control refuses, the click (and its DialogResult) is dropped.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            Control active = InnermostActiveControl();
            if (CausesValidation && active != null && active != this && CanSelect)
            {
                // Taking the focus validates the control left; a refusal keeps the focus there.
                Select();
                if (InnermostActiveControl() != this)
                {
                    return;
                }
            }
            base.OnClick(e);
        }

        private Control InnermostActiveControl()
        {
            Control active = FindForm();
            while (active is ContainerControl && ((ContainerControl)active).ActiveControl != null)
            {
                active = ((ContainerControl)active).ActiveControl;
            }
            return active is Form ? null : active;
        }
    }

    /// <summary>
    /// DropDownControl is only stored: this stub opens nothing, unlike DevExpress's DropDownButton,
    /// which shows that menu or control when its arrow is pressed.
    /// </summary>
    public class DropDownButton : Button
    {
        /// <summary>The menu or control that drops down.</summary>
        public object DropDownControl { get; set; }
        public SuperToolTip SuperTip { get; set; }
    }

    public class MarqueeProgressBarControl : ProgressBar
    {
        private readonly RepositoryItemMarqueeProgressBar mProperties = new RepositoryItemMarqueeProgressBar();

        public MarqueeProgressBarControl()
        {
            Style = ProgressBarStyle.Marquee;
        }

        public RepositoryItemMarqueeProgressBar Properties { get { return mProperties; } }
        public object EditValue { get; set; }
    }

    /// <summary>A track bar whose EditValue is its position.</summary>
    public class TrackBarControl : TrackBar
    {
        public object EditValue
        {
            get { return Value; }
            set
            {
                int position = value == null || value is DBNull ? Minimum : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                Value = Math.Max(Minimum, Math.Min(Maximum, position));
            }
        }
    }

    /// <summary>A one-line text editor; EditValue is the value last set or the text typed.</summary>
    public class TextEdit : TextBox
    {
        private readonly RepositoryItemTextEdit mProperties;
        private object mEditValue;
        private bool mbSettingText;

        public TextEdit()
        {
            mProperties = CreateProperties();
            mProperties.PropertiesChanged += Properties_Changed;
            ApplyProperties();
        }

        public event EventHandler EditValueChanged;

        public RepositoryItemTextEdit Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
        public bool IsModified { get; set; }
        public bool EditorContainsFocus { get { return ContainsFocus; } }

        public object EditValue
        {
            get { return mEditValue; }
            set
            {
                mEditValue = value;
                mbSettingText = true;
                try
                {
                    Text = FormatEditValue(value);
                }
                finally
                {
                    mbSettingText = false;
                }
                OnEditValueChanged();
            }
        }

        protected virtual RepositoryItemTextEdit CreateProperties()
        {
            return new RepositoryItemTextEdit();
        }

        /// <summary>The text shown for a value.</summary>
        protected virtual string FormatEditValue(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>The value of a typed text.</summary>
        protected virtual object ParseEditValue(string text)
        {
            return text;
        }

        protected virtual void OnEditValueChanged()
        {
            if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!mbSettingText)
            {
                mEditValue = ParseEditValue(Text);
                if (Focused) IsModified = true;
                OnEditValueChanged();
            }
            base.OnTextChanged(e);
        }

        protected virtual void ApplyProperties()
        {
            ReadOnly = mProperties.ReadOnly;
            // A MaxLength of 0 becomes the TextBox default of 32767 characters in this stub,
            // whereas DevExpress treats 0 as no limit on the length.
            MaxLength = mProperties.MaxLength > 0 ? mProperties.MaxLength : 32767;
        }

        private void Properties_Changed(object sender, EventArgs e)
        {
            ApplyProperties();
        }
    }

    /// <summary>A number editor; EditValue is a decimal (or the value set).</summary>
    public class CalcEdit : TextEdit
    {
        public new RepositoryItemCalcEdit Properties { get { return (RepositoryItemCalcEdit)base.Properties; } }

        public decimal Value
        {
            get
            {
                decimal d;
                return EditValue != null && decimal.TryParse(Convert.ToString(EditValue, CultureInfo.CurrentCulture), NumberStyles.Any, CultureInfo.CurrentCulture, out d) ? d : 0m;
            }
            set { EditValue = value; }
        }

        protected override RepositoryItemTextEdit CreateProperties()
        {
            return new RepositoryItemCalcEdit();
        }

        protected override object ParseEditValue(string text)
        {
            decimal d;
            if (decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d)) return d;
            return string.IsNullOrEmpty(text) ? null : text;
        }
    }

    /// <summary>A multi-line text editor.</summary>
    public class MemoEdit : TextEdit
    {
        private readonly MemoEditViewInfo mViewInfo;

        public MemoEdit()
        {
            Multiline = true;
            AcceptsReturn = true;
            mViewInfo = new MemoEditViewInfo(this);
            ApplyProperties();
        }

        public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }

        /// <summary>Sizes of the editor's parts, as the scroll-bar logic reads them.</summary>
        public object ViewInfo { get { return mViewInfo; } }

        protected override RepositoryItemTextEdit CreateProperties()
        {
            return new RepositoryItemMemoEdit();
        }

        protected override void ApplyProperties()
        {
            base.ApplyProperties();
            RepositoryItemMemoEdit properties = base.Properties as RepositoryItemMemoEdit;
            if (properties == null) return;
            ScrollBars = properties.ScrollBars;
            WordWrap = properties.WordWrap;
        }
    }

    /// <summary>A combo box whose Properties.Items are its own items; free text is allowed.</summary>
    public class ComboBoxEdit : ComboBox
    {
        private readonly RepositoryItemComboBox mProperties;
        private object mEditValue;
        private bool mbSettingText;

        public ComboBoxEdit()
        {
            mProperties = new RepositoryItemComboBox(this);
            mProperties.PropertiesChanged += Properties_Changed;
        }

        public event EventHandler Popup;
        public event EventHandler EditValueChanged;

        public RepositoryItemComboBox Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
        public bool IsModified { get; set; }
        public bool EditorContainsFocus { get { return ContainsFocus; } }

        /// <summary>The selected item, or the text typed where no item is selected.</summary>
        public object EditValue
        {
            get { return mEditValue; }
            set
            {
                mbSettingText = true;
                try
                {
                    int index = value == null ? -1 : Items.IndexOf(value);
                    if (index >= 0)
                    {
                        SelectedIndex = index;
                    }
                    else
                    {
                        SelectedIndex = -1;
                        base.Text = value == null || value is DBNull ? "" : value.ToString();
                    }
                    mEditValue = value;
                }
                finally
                {
                    mbSettingText = false;
                }
                OnEditValueChanged();
            }
        }

        protected new virtual void BeginUpdate()
        {
            base.BeginUpdate();
        }

        protected new virtual void EndUpdate()
        {
            base.EndUpdate();
        }

        protected virtual void OnEditValueChanged()
        {
            if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!mbSettingText && SelectedIndex >= 0)
            {
                mEditValue = SelectedItem;
                OnEditValueChanged();
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!mbSettingText)
            {
                object item = SelectedIndex >= 0 ? SelectedItem : null;
                // Typed text updates EditValue here without raising EditValueChanged, unlike
                // DevExpress's ComboBoxEdit, which raises it while the text is being changed.
                mEditValue = item != null && GetItemText(item) == base.Text ? item : base.Text;
            }
            base.OnTextChanged(e);
        }

        /// <summary>A read-only editor takes no typing.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (mProperties.ReadOnly) e.Handled = true;
            base.OnKeyPress(e);
        }

        /// <summary>A read-only editor does not open; otherwise Popup is raised.</summary>
        protected override void OnDropDown(EventArgs e)
        {
            if (mProperties.ReadOnly)
            {
                BeginInvoke((MethodInvoker)delegate { DroppedDown = false; });
                return;
            }
            base.OnDropDown(e);
            if (Popup != null) Popup(this, e);
        }

        private void Properties_Changed(object sender, EventArgs e)
        {
            MaxLength = mProperties.MaxLength;
        }
    }

    /// <summary>A combo of the installed font families; EditValue is the family name.</summary>
    public class FontEdit : ComboBoxEdit
    {
        public FontEdit()
        {
            foreach (FontFamily family in FontFamily.Families) Items.Add(family.Name);
        }
    }

    /// <summary>A combo of the named colours; Color is the one chosen (Color.Empty for none).</summary>
    public class ColorEdit : ComboBoxEdit
    {
        public ColorEdit()
        {
            FormattingEnabled = true;
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                Color color = Color.FromKnownColor(known);
                // System colours are left out of this list, unlike DevExpress's ColorEdit, whose
                // drop-down also offers them on a System tab.
                if (!color.IsSystemColor) Items.Add(color);
            }
        }

        public Color Color
        {
            get { return EditValue is Color ? (Color)EditValue : Color.Empty; }
            set { EditValue = value; }
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            if (e.ListItem is Color) e.Value = ((Color)e.ListItem).Name;
            base.OnFormat(e);
        }
    }

    /// <summary>A list editor bound to Properties.DataSource; EditValue is the ValueMember of the selected row.</summary>
    public class LookUpEdit : ComboBox
    {
        private readonly RepositoryItemLookUpEdit mProperties = new RepositoryItemLookUpEdit();
        private bool mbBinding;
        private string msShownText = "";

        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            mProperties.PropertiesChanged += Properties_Changed;
        }

        public RepositoryItemLookUpEdit Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
        public bool IsModified { get; set; }
        public bool EditorContainsFocus { get { return ContainsFocus; } }

        /// <summary>Index of the selected row, -1 for none (set twice: a bound list takes the first -1 as row 0).</summary>
        public int ItemIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value < Items.Count ? value : -1; if (value < 0 || value >= Items.Count) SelectedIndex = -1; }
        }

        public object EditValue
        {
            get { return SelectedIndex >= 0 ? SelectedValue : null; }
            set
            {
                if (value == null || value is DBNull) ItemIndex = -1;
                else SelectedValue = value;
            }
        }

        /// <summary>A field of the selected row, or null where no row is selected.</summary>
        public object GetColumnValue(string fieldName)
        {
            DataRowView row = SelectedIndex >= 0 ? SelectedItem as DataRowView : null;
            if (row == null || !row.Row.Table.Columns.Contains(fieldName)) return null;
            return row[fieldName];
        }

        /// <summary>The right button is left to the context menu: the list opens on the left one only.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) base.OnMouseDown(e);
        }

        /// <summary>Choosing a row changes the text shown, so TextChanged follows the selection.</summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (Focused) IsModified = true;
            base.OnSelectedIndexChanged(e);
            if (Text != msShownText) OnTextChanged(EventArgs.Empty);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (Text == msShownText) return;
            msShownText = Text;
            base.OnTextChanged(e);
        }

        private void Properties_Changed(object sender, EventArgs e)
        {
            ContextMenuStrip = mProperties.ContextMenuStrip;
            if (mbBinding) return;
            mbBinding = true;
            try
            {
                // Bind once both the source and the shown column are known.
                object source = mProperties.DataSource;
                if (source == null)
                {
                    DataSource = null;
                }
                else if (mProperties.DisplayMember.Length > 0)
                {
                    if (!ReferenceEquals(DataSource, source)) DataSource = null;
                    DisplayMember = mProperties.DisplayMember;
                    ValueMember = mProperties.ValueMember;
                    if (DataSource == null)
                    {
                        DataSource = source;
                        SelectedIndex = -1;
                    }
                }
            }
            finally
            {
                mbBinding = false;
            }
        }
    }

    /// <summary>
    /// A combo whose drop-down is a checked list of Properties.Items. The text shows the checked
    /// items; EditValue is their values, joined by the separator.
    /// </summary>
    public class CheckedComboBoxEdit : ComboBox, IPopupControl
    {
        private readonly RepositoryItemCheckedComboBoxEdit mProperties = new RepositoryItemCheckedComboBoxEdit();
        private PopupContainerForm mPopupForm;
        private CheckedListBoxControl mPopupList;
        private bool mbSyncing;

        public CheckedComboBoxEdit()
        {
            mProperties.Items.ListChanged += Items_ListChanged;
            mProperties.PropertiesChanged += Properties_Changed;
        }

        public event EventHandler Popup;

        public RepositoryItemCheckedComboBoxEdit Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
        public bool IsModified { get; set; }
        public bool EditorContainsFocus { get { return ContainsFocus; } }

        /// <summary>The drop-down window, once it was opened.</summary>
        public Form PopupWindow { get { return mPopupForm; } }

        public bool IsPopupOpen { get { return mPopupForm != null && mPopupForm.Visible; } }

        /// <summary>The checked values, joined by the separator and a blank; null where none is checked.</summary>
        public object EditValue
        {
            get
            {
                string values = JoinChecked(true);
                return values.Length == 0 ? null : values;
            }
            set
            {
                string[] parts = value == null ? new string[0] : value.ToString().Split(mProperties.SeparatorChar);
                mProperties.Items.BeginUpdate();
                for (int i = 0; i < mProperties.Items.Count; i++)
                {
                    string itemValue = Convert.ToString(mProperties.Items[i].Value, CultureInfo.CurrentCulture);
                    mProperties.Items[i].CheckState = Array.Exists(parts, p => p.Trim() == itemValue) ? CheckState.Checked : CheckState.Unchecked;
                }
                mProperties.Items.EndUpdate();
            }
        }

        /// <summary>Unchecks every item.</summary>
        public void DeselectAll()
        {
            mProperties.Items.BeginUpdate();
            for (int i = 0; i < mProperties.Items.Count; i++) mProperties.Items[i].CheckState = CheckState.Unchecked;
            mProperties.Items.EndUpdate();
        }

        /// <summary>Opens the checked list below the editor and raises Popup.</summary>
        public void ShowPopup()
        {
            if (mProperties.ReadOnly || IsPopupOpen) return;
            if (mPopupForm == null)
            {
                mPopupForm = new PopupContainerForm();
                PopupContainerControl container = new PopupContainerControl();
                container.Dock = DockStyle.Fill;
                mPopupList = new CheckedListBoxControl();
                mPopupList.Dock = DockStyle.Fill;
                mPopupList.CheckOnClick = true;
                mPopupList.ItemCheck += PopupList_ItemCheck;
                container.Controls.Add(mPopupList);
                mPopupForm.Controls.Add(container);
                mPopupForm.Deactivate += (s, e) => ClosePopup();
            }
            FillPopupList();
            mPopupList.Font = Font;
            Point location = PointToScreen(new Point(0, Height));
            mPopupForm.Bounds = new Rectangle(location, new Size(Math.Max(Width, 120), Math.Min(300, 8 + Math.Max(1, mProperties.Items.Count) * (Font.Height + 4))));
            mPopupForm.Show(FindForm());
            if (Popup != null) Popup(this, EventArgs.Empty);
        }

        public void ClosePopup()
        {
            if (IsPopupOpen) mPopupForm.Hide();
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            BeginInvoke((MethodInvoker)delegate
            {
                DroppedDown = false;
                ShowPopup();
            });
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // The text is made from the checked items, so it is not typed.
            e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mPopupForm != null)
            {
                mPopupForm.Dispose();
                mPopupForm = null;
            }
            base.Dispose(disposing);
        }

        private string JoinChecked(bool values)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < mProperties.Items.Count; i++)
            {
                CheckedListBoxItem item = mProperties.Items[i];
                if (item.CheckState != CheckState.Checked) continue;
                if (sb.Length > 0) sb.Append(mProperties.SeparatorChar).Append(' ');
                sb.Append(values ? Convert.ToString(item.Value, CultureInfo.CurrentCulture) : item.ToString());
            }
            return sb.ToString();
        }

        private void FillPopupList()
        {
            mbSyncing = true;
            try
            {
                mPopupList.BeginUpdate();
                mPopupList.Items.Clear();
                for (int i = 0; i < mProperties.Items.Count; i++) mPopupList.Items.Add(mProperties.Items[i]);
                mPopupList.EndUpdate();
            }
            finally
            {
                mbSyncing = false;
            }
        }

        private void PopupList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (mbSyncing) return;
            IsModified = true;
        }

        private void Items_ListChanged(object sender, EventArgs e)
        {
            string text = JoinChecked(false);
            if (base.Text != text) base.Text = text;
            if (IsPopupOpen && !mbSyncing && mPopupList.Items.Count != mProperties.Items.Count) FillPopupList();
        }

        private void Properties_Changed(object sender, EventArgs e)
        {
            if (mProperties.ReadOnly) ClosePopup();
        }
    }

    /// <summary>A date editor that may be empty: an empty EditValue (or the NullDate) shows a blank field.</summary>
    public class DateEdit : DateTimePicker
    {
        private readonly RepositoryItemDateEdit mProperties = new RepositoryItemDateEdit();
        private object mEditValue;
        private bool mbSetting;

        public DateEdit()
        {
            Format = DateTimePickerFormat.Custom;
            ShowEmpty();
            mProperties.PropertiesChanged += Properties_Changed;
        }

        public event EventHandler EditValueChanged;

        public RepositoryItemDateEdit Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
        public bool IsModified { get; set; }
        public bool EditorContainsFocus { get { return ContainsFocus; } }

        /// <summary>A DateTime, or null for no date.</summary>
        public object EditValue
        {
            get { return mEditValue; }
            set
            {
                object newValue = IsEmptyValue(value) ? null : (object)Convert.ToDateTime(value, CultureInfo.CurrentCulture);
                if (Equals(newValue, mEditValue)) return;
                mEditValue = newValue;
                mbSetting = true;
                try
                {
                    if (newValue == null)
                    {
                        ShowEmpty();
                    }
                    else
                    {
                        DateTime date = (DateTime)newValue;
                        if (date < MinDate) date = MinDate;
                        if (date > MaxDate) date = MaxDate;
                        Value = date;
                        ShowDate();
                    }
                }
                finally
                {
                    mbSetting = false;
                }
                OnEditValueChanged();
            }
        }

        /// <summary>The date shown; DateTime.MinValue when the field is empty.</summary>
        public DateTime DateTime
        {
            get { return mEditValue == null ? DateTime.MinValue : (DateTime)mEditValue; }
            set { EditValue = value; }
        }

        /// <summary>"" for an empty field, else the date as shown.</summary>
        public override string Text
        {
            get { return mEditValue == null ? "" : base.Text; }
            set
            {
                DateTime date;
                if (string.IsNullOrEmpty(value)) EditValue = null;
                else if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)) EditValue = date;
            }
        }

        protected virtual void OnEditValueChanged()
        {
            if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty);
        }

        /// <summary>A date picked or typed becomes the EditValue.</summary>
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (mbSetting) return;
            if (Focused) IsModified = true;
            EditValue = Value;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (mProperties.ReadOnly)
            {
                e.Handled = true;
                return;
            }
            // Delete empties a field that may be empty.
            if (e.KeyCode == Keys.Delete && mProperties.AllowNullInput != DefaultBoolean.False)
            {
                EditValue = null;
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        private bool IsEmptyValue(object value)
        {
            if (value == null || value is DBNull) return true;
            if (value is string && ((string)value).Trim().Length == 0) return true;
            return value is DateTime && (DateTime)value == mProperties.NullDate;
        }

        /// <summary>A blank format; Mono's picker repaints for a new format only when told.</summary>
        private void ShowEmpty()
        {
            CustomFormat = " ";
            Invalidate();
        }

        private void ShowDate()
        {
            string format = mProperties.DisplayFormat.FormatString;
            CultureInfo culture = mProperties.Mask.UseMaskAsDisplayFormat && mProperties.Mask.Culture != null ? mProperties.Mask.Culture : CultureInfo.CurrentCulture;
            CustomFormat = string.IsNullOrEmpty(format) ? culture.DateTimeFormat.ShortDatePattern : format;
            Invalidate();
        }

        private void Properties_Changed(object sender, EventArgs e)
        {
            if (mEditValue != null) ShowDate();
        }
    }

    /// <summary>A time editor with up-down buttons.</summary>
    public class TimeEdit : DateTimePicker
    {
        private readonly RepositoryItemTimeEdit mProperties = new RepositoryItemTimeEdit();

        public TimeEdit()
        {
            Format = DateTimePickerFormat.Time;
            ShowUpDown = true;
        }

        public RepositoryItemTimeEdit Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
    }

    /// <summary>A check box; Properties.Caption is its text.</summary>
    public class CheckEdit : CheckBox
    {
        private readonly RepositoryItemCheckEdit mProperties = new RepositoryItemCheckEdit();

        public CheckEdit()
        {
            mProperties.PropertiesChanged += (s, e) =>
            {
                Text = mProperties.Caption;
                AutoCheck = !mProperties.ReadOnly;
            };
        }

        public RepositoryItemCheckEdit Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
        public bool IsModified { get; set; }

        public object EditValue
        {
            get { return Checked; }
            set { Checked = value != null && !(value is DBNull) && Convert.ToBoolean(value, CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// This stub draws no buttons and has no EditValue, unlike DevExpress's RadioGroup, which shows
    /// a radio button for each entry of Properties.Items and gives the chosen entry's value as its
    /// EditValue.
    /// </summary>
    public class RadioGroup : GroupBox
    {
        private readonly RepositoryItemRadioGroup mProperties = new RepositoryItemRadioGroup();

        public RepositoryItemRadioGroup Properties { get { return mProperties; } }
        public SuperToolTip SuperTip { get; set; }
    }

    /// <summary>What FindItem and the list controls share.</summary>
    internal static class ListControlHelper
    {
        /// <summary>The first index from start (downwards or upwards) whose test sets IsFound, else -1.</summary>
        public static int FindItem(ListBox list, int startIndex, bool upDown, ListBoxFindItemDelegate predicate)
        {
            int count = list.Items.Count;
            if (predicate == null || count == 0) return -1;
            if (startIndex < 0) startIndex = 0;
            for (int i = startIndex; i >= 0 && i < count; i += upDown ? 1 : -1)
            {
                object item = list.Items[i];
                ListBoxFindItemArgs args = new ListBoxFindItemArgs(i, list.GetItemText(item), GetItemValue(list, i));
                predicate(args);
                if (args.IsFound) return i;
            }
            return -1;
        }

        /// <summary>The ValueMember of a bound item, else the item itself.</summary>
        public static object GetItemValue(ListBox list, int index)
        {
            if (index < 0 || index >= list.Items.Count) return null;
            object item = list.Items[index];
            DataRowView row = item as DataRowView;
            if (row != null && !string.IsNullOrEmpty(list.ValueMember) && row.Row.Table.Columns.Contains(list.ValueMember)) return row[list.ValueMember];
            CheckedListBoxItem checkedItem = item as CheckedListBoxItem;
            if (checkedItem != null) return checkedItem.Value;
            return item;
        }
    }

    public class ListBoxControl : ListBox, ISupportInitialize
    {
        private readonly AppearanceObject mAppearance = new AppearanceObject();

        public ListBoxControl()
        {
            IntegralHeight = false;
        }

        public AppearanceObject Appearance { get { return mAppearance; } }
        public SuperToolTip SuperTip { get; set; }
        public bool AutoItemSize { get; set; }
        public bool IncrementalSearch { get; set; }
        public bool HotTrackItems { get; set; }
        public HighlightStyle HighlightedItemStyle { get; set; }
        public HotTrackSelectMode HotTrackSelectMode { get; set; }

        public int ItemCount { get { return Items.Count; } }

        public object GetItem(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index] : null;
        }

        public object GetItemValue(int index)
        {
            return ListControlHelper.GetItemValue(this, index);
        }

        public int FindItem(int startIndex, bool upDown, ListBoxFindItemDelegate predicate)
        {
            return ListControlHelper.FindItem(this, startIndex, upDown, predicate);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A checked list whose Items are CheckedListBoxItems; a check in the list is the item's CheckState.</summary>
    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        private readonly CheckedListBoxItemCollection mItems = new CheckedListBoxItemCollection();
        private readonly AppearanceObject mAppearance = new AppearanceObject();
        private bool mbSyncing;

        public CheckedListBoxControl()
        {
            IntegralHeight = false;
            mItems.ListChanged += Items_ListChanged;
        }

        public new CheckedListBoxItemCollection Items { get { return mItems; } }
        public AppearanceObject Appearance { get { return mAppearance; } }
        public SuperToolTip SuperTip { get; set; }
        public bool HotTrackItems { get; set; }
        public HotTrackSelectMode HotTrackSelectMode { get; set; }

        public int ItemCount { get { return base.Items.Count; } }

        public object GetItemValue(int index)
        {
            return ListControlHelper.GetItemValue(this, index);
        }

        public int FindItem(int startIndex, bool upDown, ListBoxFindItemDelegate predicate)
        {
            return ListControlHelper.FindItem(this, startIndex, upDown, predicate);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            if (mbSyncing || DataSource != null || ice.Index >= mItems.Count) return;
            mbSyncing = true;
            try
            {
                mItems[ice.Index].CheckState = ice.NewValue;
            }
            finally
            {
                mbSyncing = false;
            }
        }

        private void Items_ListChanged(object sender, EventArgs e)
        {
            if (mbSyncing || DataSource != null) return;
            mbSyncing = true;
            try
            {
                int selected = SelectedIndex;
                base.BeginUpdate();
                base.Items.Clear();
                for (int i = 0; i < mItems.Count; i++) base.Items.Add(mItems[i], mItems[i].CheckState);
                if (selected < base.Items.Count) SelectedIndex = selected;
                base.EndUpdate();
            }
            finally
            {
                mbSyncing = false;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>The borderless window an editor drops down.</summary>
    public class PopupContainerForm : Form
    {
        public PopupContainerForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }
    }

    /// <summary>The panel inside a drop-down window that holds its list.</summary>
    public class PopupContainerControl : Panel
    {
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>How a text cell is painted: its appearance and look and feel.</summary>
    public class TextEditViewInfo
    {
        internal TextEditViewInfo(AppearanceObject paintAppearance)
        {
            PaintAppearance = paintAppearance;
        }

        public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
        public AppearanceObject PaintAppearance { get; private set; }
    }

    /// <summary>Something whose height follows its content.</summary>
    public interface IHeightAdaptable
    {
        int CalcHeight(GraphicsCache cache, int width);
    }

    /// <summary>Sizes of a memo editor: text area, client area and the height its text needs.</summary>
    public class MemoEditViewInfo : IHeightAdaptable
    {
        private readonly TextBox mOwner;
        private readonly MemoBorderPainter mBorderPainter;

        public MemoEditViewInfo(TextBox owner)
        {
            mOwner = owner;
            mBorderPainter = new MemoBorderPainter(owner);
        }

        public Rectangle MaskBoxRect { get { return mOwner.ClientRectangle; } }
        public Rectangle ClientRect { get { return mOwner.ClientRectangle; } }
        public AppearanceObject Appearance
        {
            get
            {
                AppearanceObject appearance = new AppearanceObject();
                appearance.Font = mOwner.Font;
                return appearance;
            }
        }

        public BorderPainter BorderPainter { get { return mBorderPainter; } }

        /// <summary>Height of the owner's text wrapped at the width.</summary>
        public int CalcHeight(GraphicsCache cache, int width)
        {
            string text = mOwner.Text.Length == 0 ? " " : mOwner.Text;
            return (int)Math.Ceiling(cache.Graphics.MeasureString(text, mOwner.Font, Math.Max(1, width)).Height);
        }

        private class MemoBorderPainter : BorderPainter
        {
            private readonly Control mControl;

            public MemoBorderPainter(Control control)
            {
                mControl = control;
            }

            public override Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e)
            {
                int borderWidth = mControl.Width - mControl.ClientSize.Width;
                int borderHeight = mControl.Height - mControl.ClientSize.Height;
                return new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width + borderWidth, e.Bounds.Height + borderHeight);
            }
        }
    }
}
