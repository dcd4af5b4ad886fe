/*
 * Edits one filter condition and turns it into an SQL condition fragment. The top row picks a
 * field from a list of SelectItem entries. The second row holds a comparator combo and the value
 * editor that suits the field's type: a text box, a two-entry combo for booleans, a checked list
 * of possible values, a date editor, or a from/to pair of text boxes or date editors. Choosing a
 * field runs SetupControls and then ComboCompareFill, which decide which editors are visible and
 * which comparators are offered; choosing a comparator switches the range editors on or off, and
 * ArrangeControls lays everything out. The editors' Visible flags are the shared state: Text,
 * TextTo, DefaultValue and SqlWhere read whichever editor is visible, checking cmbContent, then
 * cmbContent2, then txtContent, then the date editor. Defaults therefore belong in the order
 * DefaultItem, DefaultComparator, DefaultValue/DefaultValueTo, since each step changes what the
 * next one writes to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Controls;
using ZallaFen;
using static ZallaFen.DataTypes;
using DevExpress.Utils;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;

namespace 
 ZallaFen.Controls
{
    public partial class SDSelect : DevExpress.XtraEditors.XtraUserControl
    {
        public SDSelect()
        {
            // InitializeComponent sets the field combo's ValueMember and DisplayMember to empty
            // strings, so the binding to each SelectItem's Fieldname and Caption has to come after
            // it.
            InitializeComponent();
            this.cmbFields.ValueMember = "Fieldname";
            this.cmbFields.DisplayMember = "Caption";
        }

        // default settings
        //
        private Boolean mbUseParentFont = true;

        /// <summary>
        /// Raised by the two text-box key handlers further down, with this control as the sender
        /// instead of the inner text box.
        /// </summary>
        public event KeyEventHandler TextContent_KeyDown;

        private BorderStyle mBorderStyle = BorderStyle.FixedSingle;

        /// <summary>
        /// Passed to cmbContent2 and to every DataHandler call that quotes values or builds IS NULL
        /// handling, so it decides the SQL dialect of SqlWhere.
        /// </summary>
        private DataHandler.SupportedDatabases mDatabaseType = DataHandler.SupportedDatabases.MicrosoftSqlServer;

        #region public methods

        public void SetFont(String fontname)
        {
            // Uses the application-wide default size, so only the font family changes.
            SetFont(fontname, ZallaFen.GlobalSettings.WinFormsDefaultFontSize);
        }

        /// <summary>
        /// Each combo gets the new font twice: once on the editor and once on its drop-down
        /// appearance, because the drop-down list has a separate font setting. The two text boxes
        /// only have the editor font. datContent and datContentTo are not changed in this method.
        /// </summary>
        public void SetFont(String fontname, float fontsize)
        {
            cmbFields.Font = 
                ZallaFen.FontHelper.GetFontFromFont(cmbFields.Font, fontname, fontsize);

            cmbFields.Properties.AppearanceDropDown.Font =
                ZallaFen.FontHelper.GetFontFromFont(
                cmbFields.Properties.AppearanceDropDown.Font, fontname, fontsize);

            cmbCompare.Font =
                ZallaFen.FontHelper.GetFontFromFont(cmbCompare.Font, fontname, fontsize);

            cmbCompare.Properties.AppearanceDropDown.Font =
                ZallaFen.FontHelper.GetFontFromFont(
                cmbCompare.Properties.AppearanceDropDown.Font, fontname, fontsize);

            cmbContent.Font =
                ZallaFen.FontHelper.GetFontFromFont(cmbContent.Font, fontname, fontsize);

            cmbContent.Properties.AppearanceDropDown.Font =
                ZallaFen.FontHelper.GetFontFromFont(
                cmbContent.Properties.AppearanceDropDown.Font, fontname, fontsize);

            cmbContent2.Font =
                ZallaFen.FontHelper.GetFontFromFont(cmbContent2.Font, fontname, fontsize);

            cmbContent2.Properties.AppearanceDropDown.Font =
                ZallaFen.FontHelper.GetFontFromFont(
                cmbContent2.Properties.AppearanceDropDown.Font, fontname, fontsize);

            txtContent.Font =
                ZallaFen.FontHelper.GetFontFromFont(txtContent.Font, fontname, fontsize);
            txtContentTo.Font =
                ZallaFen.FontHelper.GetFontFromFont(txtContentTo.Font, fontname, fontsize);
        }

        #endregion

        #region private methods

        private void ComboCompareFill()
        {
            // Any exception is swallowed, so a failure here leaves cmbCompare partly filled and
            // the visible editors as they were.
            try
            {
                // Nothing happens when no field is selected, so the comparator list keeps its old
                // entries.
                SelectItem item = SelectedItem;
                if (item != null)
                {
                    this.cmbCompare.Properties.Items.Clear();
                    switch (item.TypeCode)
                    {
                        // Booleans get only "=" and a fixed two-entry combo. SelectedIndex 1
                        // preselects the second entry. The fixed entries replace whatever list
                        // SetupControls bound, because Items is cleared first.
                        case (int)enuPeldaTix.TypeBoolean:
                            cmbCompare.Properties.Items.Add(Comparetext(enuComparators.Equal));
                            this.txtContent.Visible = false;
                            this.cmbContent.Visible = true;
                            this.cmbContent2.Visible = false;
                            cmbContent.Properties.Items.Clear();
                            cmbContent.Properties.Items.Add("Ja");
                            cmbContent.Properties.Items.Add("Nein");
                            cmbContent.SelectedIndex = 1;
                            break;
                        case (int)enuPeldaTix.TypeSqlDate:
                        case (int)enuPeldaTix.TypeDate:
                        case (int)enuPeldaTix.TypeSqlDateTime:
                        case (int)enuPeldaTix.TypeSqlSmallDateTime:
                        case (int)enuPeldaTix.TypeDateTime:
                            // Both combos are hidden before the check on the next lines, so the
                            // IsBetween entry is always added for date types. The date editor
                            // itself is shown by SetupControls.
                            this.cmbContent2.Visible = false;
                            this.cmbContent.Visible = false;
                            cmbCompare.Properties.Items.Add(Comparetext(enuComparators.Equal));
                            cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsBigger));
                            cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsBiggerOrEqual));
                            cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsLess));
                            cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsLessOrEqual));
                            if (!this.cmbContent.Visible)
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsBetween));
                            break;

                        case (int)enuPeldaTix.TypeDouble:
                        case (int)enuPeldaTix.TypeInt16:
                        case (int)enuPeldaTix.TypeInt32:
                        case (int)enuPeldaTix.TypeInt64:
                        case (int)enuPeldaTix.TypeCurrency:
                        case (int)enuPeldaTix.TypeSqlInteger:
                        case (int)enuPeldaTix.TypeSqlNumeric:
                        case (int)enuPeldaTix.TypeSqlSmallInt:

                            // Numbers with a list of possible values are filtered by checking
                            // values in cmbContent2, so only Contains and ContainsNot make sense.
                            // SqlWhere turns these two into IN and NOT IN lists.
                            if (item.PossibleValues != null && !cmbContent.Visible)
                            {
                                this.txtContent.Visible = false;
                                this.cmbContent2.Visible = true;
                                this.cmbContent.Visible = false;
                                cmbContent2.DataBaseType = this.DatabaseType;
                                AssignContent2Values(item);
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.Contains));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.ContainsNot));
                            }
                            else
                            {
                                // Numbers without possible values get the ordering comparators.
                                // IsBetween is added only while cmbContent is hidden, because the
                                // from/to editors share the second row with it.
                                this.cmbContent2.Visible = false;
                                this.cmbContent.Visible = false;
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.Equal));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.NotEqual));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsBigger));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsBiggerOrEqual));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsLess));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsLessOrEqual));
                                if (!this.cmbContent.Visible)
                                    cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsBetween));
                            }

                            break;

                        default:

                            // Every other type, text included, behaves like the numeric branch
                            // when possible values exist. Without them it gets the text
                            // comparators BeginsWith, Contains and ContainsNot in place of the
                            // ordering ones.
                            if (item.PossibleValues != null && !cmbContent.Visible)
                            {
                                this.txtContent.Visible = false;
                                this.cmbContent2.Visible = true;
                                this.cmbContent.Visible = false;
                                cmbContent2.DataBaseType = this.DatabaseType;
                                AssignContent2Values(item);
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.Contains));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.ContainsNot));
                            }
                            else
                            {
                                this.cmbContent2.Visible = false;
                                this.cmbContent.Visible = false;
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.Equal));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.NotEqual));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.BeginsWith));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.Contains));
                                cmbCompare.Properties.Items.Add(Comparetext(enuComparators.ContainsNot));
                                if (!this.cmbContent.Visible)
                                    cmbCompare.Properties.Items.Add(Comparetext(enuComparators.IsBetween));
                            }
                            break;
                    }
                    // Selecting the first entry raises cmbCompare's SelectedValueChanged, so
                    // cmbCompare_SelectedValueChanged runs and sets the from/to editors for the
                    // default comparator.
                    cmbCompare.SelectedIndex = 0;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Binds cmbContent2 to the item's possible values. The display and value members are set
        /// before DataSource so the binding uses them; CheckCorrectValueMember may then replace the
        /// value member.
        /// </summary>
        private void AssignContent2Values(SelectItem item)
        {
            try
            {
                // These assignments overwrite whatever DisplayMember2 and ValueMember2 were set to
                // earlier.
                cmbContent2.DisplayMember = item.Caption;
                cmbContent2.ValueMember = item.Fieldname;
                cmbContent2.DataSource = item.PossibleValues;
                cmbContent2.TypeCode = item.TypeCode;
                CheckCorrectValueMember(item);
                cmbContent2.Refresh();
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Matches by Caption, not by reference, and selects the first match. When nothing matches,
        /// the selection stays unchanged. The DataSource must be an ArrayList; any other type makes
        /// the cast throw.
        /// </summary>
        public void SetSelectedItem(SelectItem item)
        {
            for (int idx = 0; idx < ((ArrayList)cmbFields.DataSource).Count; idx++)
            {
                SelectItem comboItem = ((ArrayList)cmbFields.DataSource)[idx] as SelectItem;

                if (comboItem.Caption == item.Caption)
                {
                    // Changing the index raises SelectedIndexChanged, which is wired to
                    // cmbFields_SelectedValueChanged, so the editors are rebuilt for the new
                    // field.
                    cmbFields.SelectedIndex = idx;
                    return; 
                }
            }
        }

        #endregion

        #region public properties

        public enum enuComparators
        {
            Equal,
            BeginsWith,
            Contains,
            IsLess, 
            IsLessOrEqual,
            IsBigger,
            IsBiggerOrEqual,
            IsBetween,
            ContainsNot,
            NotEqual
        }

        /// <summary>
        /// These texts fill cmbCompare and are parsed back by SelectedComparator and
        /// DefaultComparator, so a text changed here changes all three together. Two comparators
        /// must never share a text.
        /// </summary>
        public string Comparetext(enuComparators Comparator)
        {
            switch (Comparator)
            {
                case enuComparators.BeginsWith:
                    return "Beginnt mit";
                case enuComparators.Contains:
                    return "Enthält";
                case enuComparators.ContainsNot:
                    return "Enthält nicht";
                case enuComparators.Equal:
                    return "=";
                case enuComparators.NotEqual:
                    return "<>";
                case enuComparators.IsBigger:
                    return ">";
                case enuComparators.IsBiggerOrEqual:
                    return ">=";
                case enuComparators.IsLess:
                    return "<";
                case enuComparators.IsLessOrEqual:
                    return "<=";
                case enuComparators.IsBetween:
                    return "Von-Bis";
                default:
                    return "?";
            }
        }

        /// <summary>
        /// Only stored; the setter repaints, and this control's own drawing of the border is not
        /// part of the code here.
        /// </summary>
        public System.Windows.Forms.BorderStyle BorderStyle
        {
            get
            {
                return mBorderStyle;
            }
            set
            {
                mBorderStyle = value;
                Invalidate();
            }
        }

        public DataHandler.SupportedDatabases DatabaseType
        {
            get { return mDatabaseType; }
            set { mDatabaseType = value; }
        }

        /// <summary>
        /// Forwards to the field combo. SelectedItem, SetSelectedItem and DefaultItem cast this
        /// value to an ArrayList of SelectItem, so any other shape breaks them.
        /// </summary>
        public object DataSource
        {
            get
            {
                return cmbFields.DataSource;
            }
            set
            {
                cmbFields.DataSource = value;
            }
        }

        /// <summary>
        /// Maps to cmbContent, the value combo, not to the field combo.
        /// </summary>
        public string DisplayMember
        {
            get
            {
                return cmbContent.DisplayMember;
            }
            set
            {
                cmbContent.DisplayMember = value;
            }
        }

        public string ValueMember
        {
            get
            {
                return cmbContent.ValueMember;
            }
            set
            {
                cmbContent.ValueMember = value;
            }
        }

        /// <summary>
        /// Maps to cmbContent2. AssignContent2Values overwrites it with the item's Caption and
        /// Fieldname whenever it binds possible values.
        /// </summary>
        public string DisplayMember2
        {
            get
            {
                return cmbContent2.DisplayMember;
            }
            set
            {
                cmbContent2.DisplayMember = value;
            }
        }

        public string ValueMember2
        {
            get
            {
                return cmbContent2.ValueMember;
            }
            set
            {
                cmbContent2.ValueMember = value;
            }
        }


        /// <summary>
        /// Read by InitLayout and OnParentFontChanged; changing it later does not reapply a font by
        /// itself.
        /// </summary>
        [System.ComponentModel.Description("get/set Use Fornt From Parent - default true")]
        public Boolean UseParentFont
        {
            get
            {
                return mbUseParentFont;
            }
            set
            {
                mbUseParentFont = value;
            }
        }
        /// <summary>
        /// Builds a new list on each call, in the order of the Controls collection, including
        /// hidden-by-parent state as reported by each control's Visible.
        /// </summary>
        public List<Control> VisibleControls
        {
            get
            {
                List<Control> ctlList = new List<Control>();
                foreach (Control ctl in this.Controls)
                {
                    if (ctl.Visible == true)
                    {
                        ctlList.Add(ctl);
                    }
                }
                return ctlList;
            }
        }

        /// <summary>
        /// Returns null whenever the checked list is not the active editor, so callers must test
        /// for null before use.
        /// </summary>
        public SDCheckedComboBox CheckedComboBox
        {
            get
            {
                if (cmbContent2.Visible==true)
                {
                    return cmbContent2;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Selects the field whose Fieldname equals the value. The field combo's items may be plain
        /// caption strings or SelectItem objects. For strings, item i is paired with DataSource
        /// entry i, so both lists must have the same order. The loop does not stop on a match, so a
        /// later entry with the same Fieldname wins.
        /// </summary>
        public string DefaultItem
        {
            set
            {
                for (int i = 0; i < this.cmbFields.Properties.Items.Count; i++)
                {
                    switch (cmbFields.Properties.Items[i].GetType().Name)
                    {
                        case "String":
                            string content = cmbFields.Properties.Items[i].ToString();
                            SelectItem comboItem = ((ArrayList)this.cmbFields.DataSource)[i] as SelectItem;

                            if (comboItem.Fieldname == value)
                            {
                                cmbFields.Focus();
                                // Assigning SelectedItem already raises the selection event; the
                                // explicit SetupControls makes sure the editors match even when
                                // the selection did not change.
                                cmbFields.SelectedItem = comboItem.Caption;
                                SetupControls();
                            }
                            break;
                        case "SelectItem":
                            SelectItem theItem = cmbFields.Properties.Items[i] as SelectItem;

                            if (theItem.Fieldname == value)
                            {
                                cmbFields.Focus();
                                cmbFields.SelectedItem = theItem;
                                SetupControls();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes to the editor that is visible at the time of the call, in the same order Text
        /// reads them, so DefaultItem and DefaultComparator must be set first. With no combo or
        /// text box visible, the date editor receives it.
        /// </summary>
        public string DefaultValue
        {
            set
            {
                if (cmbContent.Visible)
                {
                    if (cmbContent.DataSource == null)
                    {
                        cmbContent.Text = value;
                    }
                    else
                    {
                        ComboContentLocate(value);
                    }
                }
                else if (cmbContent2.Visible)
                {
                    if (cmbContent2.DataSource == null)
                    {
                        cmbContent2.Text = value;
                    }
                    else
                    {
                        ComboContent2Locate(value);
                    }
                }
                else if (txtContent.Visible)
                {
                    txtContent.Text = value;
                }
                else
                {
                    SetDateTimeValue(datContent, value);
                }
            }
        }

        /// <summary>
        /// Steps through the items by making each one selected and compares its value as a string.
        /// Example: values 1, 2, 3 and val "2" stops at index 1. If nothing matches, the last item
        /// stays selected. A null SelectedValue throws, the exception is swallowed, and the loop
        /// ends where it was.
        /// </summary>
        private void ComboContentLocate(object val)
        {
            try
            {
                cmbContent.SelectedIndex = -1;
                for (int idx = 0; idx < cmbContent.Properties.Items.Count; idx++)
                {
                    cmbContent.SelectedIndex = idx;
                    if (cmbContent.SelectedValue.ToString() == DataHandler.CString(val))
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears all checks, then checks only the first item that matches. Because both operands
        /// of the first test are typed object, == compares references, so an equal value held in a
        /// different object only matches through the Description comparison.
        /// </summary>
        private void ComboContent2Locate(object val)
        {
            try
            {
                cmbContent2.DeselectAll();

                if (cmbContent2.DataSource != null && this.cmbContent2.Properties.Items.Count > 0)
                {
                    for (int idx = 0; idx < this.cmbContent2.Properties.Items.Count; idx++)
                    {
                        if (this.cmbContent2.Properties.Items[idx].Value == val || this.cmbContent2.Properties.Items[idx].Description == val.ToString())
                        {
                            this.cmbContent2.Properties.Items[idx].CheckState = CheckState.Checked;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike DefaultValue, this falls back to txtContentTo even when that box is hidden,
        /// because only the date editor's visibility is checked.
        /// </summary>
        public string DefaultValueTo
        {
            set
            {
                if (datContentTo.Visible)
                {
                    SetDateTimeValue(datContentTo, value);
                }
                else
                {
                    this.txtContentTo.Text = value;
                }
            }
        }

        /// <summary>
        /// Selects the matching entry only if ComboCompareFill offered it for the current field;
        /// otherwise the selection stays as it is. Example: IsBetween on a boolean field changes
        /// nothing. The index change raises cmbCompare_SelectedValueChanged, which shows or hides
        /// the range editors.
        /// </summary>
        public enuComparators DefaultComparator
        {
            set
            {
                for (int i = 0; i < cmbCompare.Properties.Items.Count; i++)
                {
                    if (cmbCompare.Properties.Items[i].ToString() == Comparetext(value))
                    {
                        cmbCompare.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of Comparetext based on the combo's text. IsBetween is the fallback, so empty
        /// text or any text not in the list is also treated as IsBetween.
        /// </summary>
        public enuComparators SelectedComparator
        {
            get
            {
                if (this.cmbCompare.Text == Comparetext(enuComparators.BeginsWith))
                {
                    return enuComparators.BeginsWith;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.Contains))
                {
                    return enuComparators.Contains;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.Equal))
                {
                    return enuComparators.Equal;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.IsBigger))
                {
                    return enuComparators.IsBigger;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.IsBiggerOrEqual))
                {
                    return enuComparators.IsBiggerOrEqual;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.IsLess))
                {
                    return enuComparators.IsLess;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.IsLessOrEqual))
                {
                    return enuComparators.IsLessOrEqual;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.ContainsNot))
                {
                    return enuComparators.ContainsNot;
                }
                else if (this.cmbCompare.Text == Comparetext(enuComparators.NotEqual))
                {
                    return enuComparators.NotEqual;
                }
                else
                {
                    return enuComparators.IsBetween;
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is selected. When the combo holds caption strings, the
        /// matching SelectItem is looked up in the DataSource by Caption; the loop runs to the end,
        /// so with duplicate captions the last one wins and no match gives null. Otherwise the
        /// selected item itself is cast to SelectItem.
        /// </summary>
        public SelectItem SelectedItem
        {
            get
            {
                if (cmbFields.SelectedValue == null)
                    return null;

                SelectItem theSelectedItem = null;
                string ItemType = cmbFields.SelectedItem.GetType().Name;

                switch (ItemType)
                {
                    case "String":
                        string selectedValue = cmbFields.SelectedItem.ToString();
                        for (int i = 0; i < ((ArrayList)this.cmbFields.DataSource).Count; i++)
                        {
                            SelectItem comboItem = ((ArrayList)this.cmbFields.DataSource)[i] as SelectItem;
                            if (comboItem.Caption == selectedValue)
                            {
                                theSelectedItem = comboItem;
                            }
                        }
                        break;
                    default:
                        theSelectedItem = (SelectItem)cmbFields.SelectedItem;
                        break;
                }
                return theSelectedItem;
            }
        }

        /// <summary>
        /// Returns a condition without the WHERE keyword, or an empty string when no field is
        /// selected or its Fieldname is empty. Example: field Name, comparator Contains and text
        /// abc give "Name LIKE " followed by CSqlVal applied to "%abc%".
        /// </summary>
        public string SqlWhere
        {
            get
            {
                string myWhere = "";
                SelectItem item = SelectedItem;
                if (item != null && item.Fieldname.Length > 0)
                {
                    string Trenn;

                    // With UseIsNull, the column is wrapped by DataHandler.IsNullCondition with a
                    // type-based replacement: "0" for numbers, "NULL" for dates, and an empty
                    // string literal for everything else. The comparison then runs against that
                    // expression.
                    if (!item.UseIsNull)
                    {
                        myWhere = item.Fieldname;
                    }
                    else
                    {
                        enuPeldaTix TypeCode = DataHandler.CInt2SDType(item.TypeCode);

                        switch (TypeCode)
			            {
                            case enuPeldaTix.TypeDouble:
                            case enuPeldaTix.TypeInt16:
                            case enuPeldaTix.TypeInt32:
                            case enuPeldaTix.TypeInt64:
                            case enuPeldaTix.TypeCurrency:
                            case enuPeldaTix.TypeSqlInteger:
                            case enuPeldaTix.TypeSqlNumeric:
                            case enuPeldaTix.TypeSqlSmallInt:
                                Trenn = "0";
                                break;
                            case enuPeldaTix.TypeSqlDate:
                            case enuPeldaTix.TypeDate:
                            case enuPeldaTix.TypeSqlDateTime:
                            case enuPeldaTix.TypeSqlSmallDateTime:
                            case enuPeldaTix.TypeDateTime:
                                Trenn = "NULL";
                                break;
                            default:
                                Trenn = "''";
                                break;
			            }

                        myWhere = DataHandler.IsNullCondition(item.Fieldname, Trenn, this.DatabaseType);
                    }

                    switch (SelectedComparator)
                    {
                        case enuComparators.BeginsWith:
                            // Text is the value of whichever editor is visible, so the pattern is
                            // built from that editor's content.
                            myWhere += " LIKE " + DataHandler.CSqlVal(Text + "%",
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            break;
                        case enuComparators.Contains:
                            // When the checked list is active, the list builds the IN clause
                            // itself. CheckCorrectValueMember runs first so the list uses a column
                            // that exists in its table.
                            if (cmbContent2.Visible == true)
                            {
                                CheckCorrectValueMember(item);
                                myWhere += cmbContent2.SqlInString(item.UseIsNull);
                            }
                            else
                            {
                                myWhere += " LIKE " + DataHandler.CSqlVal("%" + Text + "%",
                                    DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            }
                            break;
                        case enuComparators.ContainsNot:
                            if (cmbContent2.Visible == true)
                            {
                                CheckCorrectValueMember(item);
                                // Turns the list's IN clause into NOT IN by replacing the first
                                // keyword including its spaces.
                                myWhere += cmbContent2.SqlInString(item.UseIsNull).Replace(" IN ", " NOT IN ");

                            }
                            else
                            {
                                myWhere += " NOT LIKE " + DataHandler.CSqlVal("%" + Text + "%",
                                    DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            }
                            break;
                        case enuComparators.Equal:
                            myWhere += " = " + DataHandler.CSqlVal(Text,
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            break;
                        case enuComparators.NotEqual:
                            myWhere += " <> " + DataHandler.CSqlVal(Text,
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            break;
                        case enuComparators.IsBigger:
                            myWhere += " > " + DataHandler.CSqlVal(Text,
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            break;
                        case enuComparators.IsBiggerOrEqual:
                            myWhere += " >= " + DataHandler.CSqlVal(Text,
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            break;
                        case enuComparators.IsLess:
                            myWhere += " < " + DataHandler.CSqlVal(Text,
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            break;
                        case enuComparators.IsLessOrEqual:
                            myWhere += " <= " + DataHandler.CSqlVal(Text,
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            break;
                        case enuComparators.IsBetween:
                            myWhere += " BETWEEN " + DataHandler.CSqlVal(Text,
                                DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            // For these four date types the upper bound is moved to 23:59:59 of
                            // its day, so values during the last day are included. Example: To
                            // value 05.03.2024 10:00 becomes that date's short string followed by
                            // 23:59:59. An empty upper bound is passed on unchanged.
                            if (DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeSqlDate ||
                                DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeDate ||
                                DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeSqlDateTime ||
                                DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeDateTime)
                            {
                                string val = TextTo;
                                if (!String.IsNullOrEmpty(val))
                                {
                                    val = DataHandler.CDateOnly(val).ToShortDateString() + " 23:59:59";
                                }
                                myWhere += " AND " + DataHandler.CSqlVal(val,
                                    DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            }
                            else
                            {
                                myWhere += " AND " + DataHandler.CSqlVal(TextTo,
                                    DataHandler.CInt2SDType(item.TypeCode), this.DatabaseType);
                            }

                            break;
                        default:
                            break;
                    }
                }
                return myWhere;
            }
        }

        /// <summary>
        /// If the table lacks a column named exactly like the field but the field name has a dot,
        /// the part after the first dot is tried. Example: "t.ID" becomes "ID" and is used if the
        /// table has that column. A DataSource that is not a DataTable throws in the cast, which is
        /// swallowed, and the value member stays unchanged.
        /// </summary>
        private void CheckCorrectValueMember(SelectItem item)
        {
            try
            {
                if (((DataTable)cmbContent2.DataSource).Columns.Contains(item.Fieldname) == false && item.Fieldname.Contains("."))
                {
                    string fieldname = item.Fieldname.Split('.')[1];
                    if (((DataTable)cmbContent2.DataSource).Columns.Contains(fieldname) == true)
                    {
                        cmbContent2.ValueMember = fieldname;
                    }
                }
            }
            catch
            { 
            }
            
        }

        /// <summary>
        /// The getter reads the visible editor in the fixed order cmbContent, cmbContent2,
        /// txtContent, then datContent. The bound value combo returns its selected value rather
        /// than the caption, the checked list returns its SQL string, and the date editor returns
        /// the DateTime's default string when it has a value. The setter writes to the editor
        /// chosen in the same order.
        /// </summary>
        public override string Text
        {
            get
            {
                if (cmbContent.Visible == true)
                {
                    if (cmbContent.DataSource != null && cmbContent.SelectedIndex != -1)
                    {
                        return cmbContent.SelectedValue.ToString();
                    }
                    else
                    {
                        return cmbContent.Text;
                    }
                }
                else if (cmbContent2.Visible == true)
                {
                    return cmbContent2.GetSqlString;
                }
                else if (this.txtContent.Visible == true)
                {
                    return txtContent.Text;
                }
                else
                {
                    if (this.datContent.EditValue != null)
                    {
                        return this.datContent.EditValue.ToString();
                    }
                    else
                    {
                        return datContent.Text;
                    }
                }
            }
            set
            {
                if (cmbContent.Visible == true)
                {
                    cmbContent.Text = value;
                }
                else if (cmbContent2.Visible == true)
                {
                    // Selections are cleared before the new text is applied, so the old checks do
                    // not remain.
                    cmbContent2.DeselectAll();
                    cmbContent2.SelectedText = value;
                    cmbContent2.Text = value;
                }
                else if (this.txtContent.Visible == true)
                {
                    txtContent.Text = value;
                }
                else
                {
                    SetDateTimeValue(datContent, value);
                }
            }
        }

        /// <summary>
        /// If Text parses as a date, it is cut to the short date form for display; other values
        /// pass through unchanged. DisplayTextTo does the same for TextTo.
        /// </summary>
        public string DisplayText
        {
            get
            {
                string newText=Text;
                if (DataHandler.IsDate(newText))
                {
                    newText = DataHandler.CDateOnly(newText).ToShortDateString();
                }
                return newText;
            }
        }

        public string DisplayTextTo
        {
            get
            {
                string newText = TextTo;
                if (DataHandler.IsDate(newText))
                {
                    newText = DataHandler.CDateOnly(newText).ToShortDateString();
                }
                return newText;
            }
        }

        /// <summary>
        /// The getter returns an empty string when neither range editor is visible. The setter
        /// writes to the date editor whenever txtContentTo is hidden.
        /// </summary>
        public string TextTo
        {
            get
            {
                if (this.txtContentTo.Visible == true)
                {
                    return txtContentTo.Text;
                }
                else if (this.datContentTo.Visible == true)
                {
                    if (this.datContentTo.EditValue != null)
                    {
                        return this.datContentTo.EditValue.ToString();
                    }
                    else
                    {
                        return datContentTo.Text;
                    }
                }
                else
                {
                    return "";
                }
            }
            set
            {
                if (this.txtContentTo.Visible == true)
                {
                    txtContentTo.Text = value;
                }
                else
                {
                    SetDateTimeValue(datContentTo, value);
                }
            }
        }

        #endregion

        #region Grundroutinen

        /// <summary>
        /// Init Layout
        /// </summary>
        protected override void InitLayout()
        {
            // base.InitLayout runs first. The parent's font is copied as a new Font of the same
            // family, size and style, only when a parent exists and UseParentFont is on, and the
            // controls are then laid out again.
            base.InitLayout();
            if (this.Parent != null && mbUseParentFont)
            {
                this.Font = new System.Drawing.Font(this.Parent.Font.FontFamily, this.Parent.Font.Size, this.Parent.Font.Style);
            }
            ArrangeControls();
        }

        /// <summary>
        /// parent Font Changed refresh UC
        /// </summary>
        /// <param name="e"></param>
        protected override void OnParentFontChanged(EventArgs e)
        {
            // Runs when the parent's font changes and copies it the same way as InitLayout before
            // the layout is recalculated.
            base.OnParentFontChanged(e);
            if (mbUseParentFont)
            {
                this.Font = new System.Drawing.Font(this.Parent.Font.FontFamily, this.Parent.Font.Size, this.Parent.Font.Style);
            }
            ArrangeControls();
        }

        #endregion

        /// <summary>
        /// Wired to the field combo's SelectedIndexChanged in the designer. It rebuilds the
        /// editors, lays them out, and then focuses the editor that became visible, checked in the
        /// same order as Text.
        /// </summary>
        private void cmbFields_SelectedValueChanged(object sender, EventArgs e)
        {


            try
            {
                SetupControls();
                ArrangeControls();
                if (cmbContent.Visible == true)
                {
                    cmbContent.Focus();
                }
                else if (cmbContent2.Visible == true)
                {
                    cmbContent2.Focus();
                }
                else if (txtContent.Visible == true)
                {
                    txtContent.Focus();
                }
                else
                {
                    datContent.Focus();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Decides the value editor for the selected field, and runs ComboCompareFill afterwards,
        /// which may change the visibility again. Both combos are unbound first, and then the
        /// item's possible values go to cmbContent for booleans and to cmbContent2 for every other
        /// type. A combo is shown only if its DataSource is non-null, so a field without possible
        /// values gets a text box, or a date editor for dates.
        /// </summary>
        private void SetupControls()
        {
            try
            {
                SelectItem item = SelectedItem;
                Boolean IsDateField = false;

                if (item != null)
                {
                    cmbContent.DataSource = null;
                    cmbContent2.DataSource = null;
                    if (DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeBoolean ||
                        item.TypeCode == (int)enuPeldaTix.TypeBoolean)
                    {
                        cmbContent.DataSource = item.PossibleValues;
                        cmbContent.TypeCode = item.TypeCode;
                    }
                    else
                    {
                        cmbContent2.DataSource = item.PossibleValues;
                        cmbContent2.TypeCode = item.TypeCode;
                    }
                    // Only these four types count as dates here; TypeSqlSmallDateTime is missing
                    // from this check, unlike the list in ComboCompareFill.
                    if (DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeDate ||
                        DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeSqlDate ||
                        DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeSqlDateTime ||
                        DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeDateTime)
                    {
                        IsDateField = true;
                    }
                }

                this.cmbContent.Visible = (cmbContent.DataSource != null);
                this.cmbContent2.Visible = (cmbContent2.DataSource != null);

                // All range and free-entry editors are hidden first, so only those chosen below
                // stay visible.
                this.txtContentTo.Visible = false;

                this.txtContent.Visible = false;
                this.datContent.Visible = false;
                this.datContentTo.Visible = false;

                if (IsDateField)
                {
                    // The date editor appears unless the boolean combo is visible. If cmbContent2
                    // was bound as well, ComboCompareFill hides it again in its date branch.
                    this.datContent.Visible = !this.cmbContent.Visible;
                }
                else
                {
                    if (cmbContent.Visible == true || cmbContent2.Visible == true)
                    {
                        this.txtContent.Visible = false;
                    }
                    else
                    {
                        this.txtContent.Visible = true;
                    }
                }

                ComboCompareFill();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both date editors are hidden first, and then the comparator decides between one editor
        /// and a from/to pair. For non-date fields without IsBetween only txtContentTo is hidden,
        /// so a combo that is shown stays the active editor.
        /// </summary>
        private void cmbCompare_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                this.datContent.Visible = false;
                this.datContentTo.Visible = false;
                Boolean IsDateField = false;

                SelectItem item = SelectedItem;

                if (item != null)
                {
                    if (DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeDate ||
                        DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeSqlDate ||
                        DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeSqlDateTime ||
                        DataHandler.CInt2SDType(item.TypeCode) == enuPeldaTix.TypeDateTime)
                    {
                        IsDateField = true;
                    }
                }

                switch (SelectedComparator)
                {
                    case enuComparators.IsBetween:
                        if (IsDateField)
                        {
                            this.datContent.Visible = true;
                            this.datContentTo.Visible = true;
                            this.txtContent.Visible = false;
                            this.txtContentTo.Visible = false;

                        }
                        else
                        {
                            // The text boxes are shown without hiding the combos; ArrangeControls
                            // gives the pair priority when it sets widths.
                            this.txtContent.Visible = true;
                            this.txtContentTo.Visible = true;

                        }
                        break;
                    default:
                        if (IsDateField)
                        {
                            this.datContent.Visible = true;
                            this.txtContent.Visible = false;
                            this.txtContentTo.Visible = false;
                        }
                        else
                        {
                            this.txtContentTo.Visible = false;
                        }
                        break;
                }
                ArrangeControls();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lays out two rows. The height is twice the field combo's height plus vertical padding
        /// plus a 2-pixel gap; example: 20 high with no padding gives 42, and the second row starts
        /// at 22. Left positions keep their designer values.
        /// </summary>
        private void ArrangeControls()
        {
            try
            {
                int vstep = 2;
                this.Height = this.cmbFields.Height * 2 + this.Padding.Vertical + vstep;
                for (int i = 0; i < this.Controls.Count; i++)
                {
                    if (this.Controls[i].Name != this.cmbFields.Name)
                    {
                        this.Controls[i].Top = this.cmbFields.Height + this.Padding.Top + vstep;
                    }
                }

                if (this.txtContent.Visible == true && this.txtContentTo.Visible==true)
                {
                    // A from/to pair shares the space right of the comparator. Example with
                    // designer sizes: (278 - 75 - 0 - 2) / 2 = 100 by integer division; with
                    // txtContent at x 78, txtContentTo starts at 178 and is 278 - 178 = 100 wide.
                    this.txtContent.Width = (this.cmbFields.Width - this.cmbCompare.Width - this.Padding.Horizontal - vstep) / 2;
                    this.txtContentTo.Left = this.txtContent.Left + this.txtContent.Width;
                    this.txtContentTo.Width = this.cmbFields.Width - this.txtContentTo.Left;
                }
                else if (this.datContent.Visible == true && this.datContentTo.Visible == true)
                {
                    this.datContent.Width = (this.cmbFields.Width - this.cmbCompare.Width - this.Padding.Horizontal - vstep) / 2;
                    this.datContentTo.Left = this.datContent.Left + this.datContent.Width;
                    this.datContentTo.Width = this.cmbFields.Width - this.datContentTo.Left;
                }
                else if (this.cmbContent.Visible == true)
                {
                    // A single editor reaches to the right edge of the field combo; example: 278 -
                    // 78 = 200, the designer width.
                    this.cmbContent.Width = this.cmbFields.Width - this.cmbContent.Left;
                }
                else if (this.cmbContent2.Visible == true)
                {
                    this.cmbContent2.Width = this.cmbFields.Width - this.cmbContent2.Left;
                }
                else if (this.txtContent.Visible == true)
                {
                    this.txtContent.Width = this.cmbFields.Width - this.txtContent.Left;
                }
                else
                {
                    this.datContent.Width = this.cmbFields.Width - this.datContent.Left;
                }
            }
            catch
            {
            }
        }

        private void txtContentTo_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is marked handled before subscribers see it; a subscriber can still change
            // e.Handled, because it receives the same event args.
            e.Handled = true;
            if (TextContent_KeyDown != null)
            {
                TextContent_KeyDown(this, e);
            }
        }

        private void txtContent_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            if (TextContent_KeyDown != null)
            {
                TextContent_KeyDown(this, e);
            }
        }

        /// <summary>
        /// Applies a value only if DataHandler.IsDate accepts it, setting Text, EditValue and
        /// DateTime. A non-null value that is rejected leaves the editor unchanged. Only null
        /// clears the editor.
        /// </summary>
        private void SetDateTimeValue(DateEdit ctlX, object value)
        {
            try
            {
                if (value != null)
                {
                    if (DataHandler.IsDate(value))
                    {
                        ctlX.Text = value.ToString();
                        ctlX.EditValue = (DateTime?)DataHandler.CDate(value);
                        ctlX.DateTime = DataHandler.CDate(value);
                    }
                }
                else
                {
                    ctlX.EditValue = value;
                    ctlX.Text = "";
                }
            }
            catch
            {
            }
        }

        #region Routinen

        private void SDSelect_Resize(object sender, EventArgs e)
        {
            ResizeControl();
        }

        /// <summary>
        /// Stretches the field combo across the width minus horizontal padding and aligns the
        /// comparator to its left edge. ArrangeControls runs in finally, so the second row is laid
        /// out even if the first part throws.
        /// </summary>
        public void ResizeControl()
        {
            try
            {
                this.cmbFields.Left = this.Padding.Left;
                this.cmbFields.Width = this.Width - this.Padding.Horizontal;

                this.cmbCompare.Left = this.cmbFields.Left;
            }
            catch { }
            finally { ArrangeControls(); }
        }
        #endregion
    }
}
