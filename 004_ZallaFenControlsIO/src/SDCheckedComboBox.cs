/*
 * Extends a checked combo box editor so that its checked items can be turned into SQL filter text.
 * Each checked item's value is converted in the same way by CheckedItems and SqlInString. For
 * string and date type codes, ValuePraefix is prepended and FormatString is applied; the result
 * goes to DataHandler.CSqlVal with TypeCode and DataBaseType. SqlString puts the field name, or an
 * IsNull condition on it, in front of the " IN (...)" list from SqlInString. The control also
 * turns on hot tracking in its popup list and can follow its parent's font. SDCheckedComboBoxItem
 * pairs a display text with a value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils.Win;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;

namespace ZallaFen.Controls.IO
{
	public class SDCheckedComboBox : DevExpress.XtraEditors.CheckedComboBoxEdit
	{
        /// <summary>
        /// Numeric type code compared against DataTypes.enuPeldaTix members; it decides whether
        /// prefix and format apply, and it is cast to that enum for CSqlVal.
        /// </summary>
        private int miTypeCode = 0;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Column name used on the left side in SqlString; when it is null or empty, ValueMember is
        /// used instead.
        /// </summary>
        private string msDataField = "";
        /// <summary>
        /// Composite format passed to string.Format for each checked value, only for string and
        /// date type codes; when empty, the value's ToString is used.
        /// </summary>
        private string msFormatString = "";
        /// <summary>
        /// Prepended to the formatted value, only for string and date type codes.
        /// </summary>
        private string msValuePraefix = "";
        /// <summary>
        /// Defaults to true, so a new control copies its container's font unless this is switched
        /// off.
        /// </summary>
        private bool mbUseParentFont = true;
        private ZallaFen.DataHandler.SupportedDatabases mDbType = ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer;

        #region Readonly-Properties
        /// <summary>
        /// Subscribes the popup handler here, so hot tracking is set up each time the dropdown
        /// opens.
        /// </summary>
        public SDCheckedComboBox()
        {
            InitializeComponent();

            Popup += new EventHandler(SDCheckedComboBox_Popup);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        [Description("get/set Referenziertes Datenbankfeld")]
        public string DataField
        {
            get { return msDataField; }
            set { msDataField = value; }
        }

        [Description("get/set FormatString - wie wird Wert formatiert")]
        public string FormatString
        {
            get { return msFormatString; }
            set { msFormatString = value; }
        }

        [Description("get/set WertPraefix - was steht vor dem Wert")]
        public string ValuePraefix
        {
            get { return msValuePraefix; }
            set { msValuePraefix = value; }
        }

        [Description("get/set DataBaseType")]
        public ZallaFen.DataHandler.SupportedDatabases DataBaseType
        {
            get { return mDbType; }
            set { mDbType = value; }
        }

        /// <summary>
        /// Forwards to Properties.ReadOnly rather than keeping its own field, so both always agree.
        /// </summary>
        [Description("get/set ReadOnly Eigenschaft")]
        public bool ReadOnly
        {
            get { return Properties.ReadOnly; }
            set { Properties.ReadOnly = value; }
        }

        [Description("get/set TypeCode")]
        public int TypeCode
        {
            get { return miTypeCode; }
            set { miTypeCode = value; }
        }

        /// <summary>
        /// Hidden from the designer property grid and forwarded to the editor's Properties.
        /// </summary>
        [Browsable(false), Description("get/set DataSource")]
        public object DataSource
        {
            get { return Properties.DataSource; }
            set { Properties.DataSource = value; }
        }

        [Description("get/set Use Fornt From Parent - default true")]
        public bool UseParentFont
        {
            get { return mbUseParentFont; }
            set { mbUseParentFont = value; }
        }

        /// <summary>
        /// DisplayMember
        /// </summary>
        /// <value>Gets/sets the display member.</value>
        /// <returns>Returns the display member of the SDCheckedComboBoxControl</returns>
        [Description("get/set DisplayMember")]
        public string DisplayMember
        {
            get { return Properties.DisplayMember; }
            set { Properties.DisplayMember = value; }
        }

        /// <summary>
        /// ValueMember
        /// </summary>
        /// <value>Gets/sets the value member.</value>
        /// <returns>Returns the value member of the SDCheckedComboBoxControl</returns>
        [Description("get/set ValueMember")]
        public string ValueMember
        {
            get { return Properties.ValueMember; }
            set { Properties.ValueMember = value; }
        }


        /// <summary>
        /// Builds a new list on every get, in item order, and keeps only items whose state is
        /// exactly Checked, so indeterminate items are skipped. Example: a string type code, prefix
        /// "A", FormatString "{0:000}" and value 7 give "A007", which is passed to CSqlVal, and the
        /// string form of its result is stored.
        /// </summary>
        public System.Collections.Generic.List<string> CheckedItems
        {
            get 
            {
                System.Collections.Generic.List<string> Values = new System.Collections.Generic.List<string>();
                for (int i = 0; i < Properties.Items.Count; i++)
                {
                    if (Properties.Items[i].CheckState == CheckState.Checked)
                    {
                        if (TypeCode == (int)DataTypes.enuPeldaTix.TypeString ||
                            TypeCode == (int)DataTypes.enuPeldaTix.TypeDate)
                        {                            
                            if (this.FormatString == "")
                            {
                                Values.Add(DataHandler.CSqlVal(this.ValuePraefix + Properties.Items[i].Value.ToString(),
                                (ZallaFen.DataTypes.enuPeldaTix)TypeCode, DataBaseType).ToString());
                            }
                            else
                            {
                                Values.Add(DataHandler.CSqlVal(this.ValuePraefix + string.Format(this.FormatString, Properties.Items[i].Value),
                                   (ZallaFen.DataTypes.enuPeldaTix)TypeCode, DataBaseType).ToString());
                            }
                        }
                        else
                        {
                            // Other type codes pass the raw value object, with no prefix or
                            // format.
                            Values.Add(DataHandler.CSqlVal(Properties.Items[i].Value,
                                (ZallaFen.DataTypes.enuPeldaTix)TypeCode, DataBaseType).ToString());
                        }
                        
                    }

                }
                return Values;
            }
        }

        /// <summary>
        /// Shorthand for SqlString(false): the field name followed by the IN list, with no null
        /// replacement.
        /// </summary>
        public string GetSqlString
        {
            get { return SqlString(false); }
        }

        /// <summary>
        /// Builds " IN (v1,v2,...)" from the checked items, converting each value as CheckedItems
        /// does; it returns "" when there are no items or none is checked.
        /// </summary>
        public string SqlInString(bool UseIsNull)
        {
            string msSqlInString = "";
            // Records whether any item was checked; without it, a list with nothing checked would
            // leave " IN (", which the else branch replaces with "".
            bool bOK = false;
            int iCheckItemCount = Properties.Items.Count;
            if (iCheckItemCount > 0)
            {
                msSqlInString = " IN (";
                for (int i = 0; i < iCheckItemCount; i++)
                {
                    if (Properties.Items[i].CheckState == CheckState.Checked)
                    {
                        bOK = true;
                        if (TypeCode == (int)DataTypes.enuPeldaTix.TypeString ||
                            TypeCode == (int)DataTypes.enuPeldaTix.TypeDate)
                        {
                            if (this.FormatString == "")
                            {
                                msSqlInString += DataHandler.CSqlVal(this.ValuePraefix + Properties.Items[i].Value.ToString(),
                                    (ZallaFen.DataTypes.enuPeldaTix)TypeCode, DataBaseType) + ",";
                            }
                            else
                            {
                                msSqlInString += DataHandler.CSqlVal(this.ValuePraefix + string.Format(this.FormatString, Properties.Items[i].Value),
                                   (ZallaFen.DataTypes.enuPeldaTix)TypeCode, DataBaseType) + ",";
                            }
                        }
                        else
                        {
                            msSqlInString += DataHandler.CSqlVal(Properties.Items[i].Value,
                                (ZallaFen.DataTypes.enuPeldaTix)TypeCode, DataBaseType) + ",";
                        }
                    }
                }
                if (bOK == true)
                {
                    // Each value is followed by a comma, so the last one is cut off before the
                    // closing parenthesis is added. Example: " IN ('a','b'," becomes " IN
                    // ('a','b')".
                    if (msSqlInString.EndsWith(","))
                    {
                        msSqlInString = StringUtilities.Truncate(msSqlInString, (msSqlInString.Length - 1));
                    }
                    msSqlInString += ")";
                }
                else
                {
                    msSqlInString = "";
                }
            }
            return msSqlInString;
        }

        /// <summary>
        /// The left side is DataField, or ValueMember when DataField is empty. With UseIsNull, the
        /// field is wrapped by DataHandler.IsNullCondition using a replacement chosen by type. The
        /// IN list is then appended. An empty result means there is nothing to filter, so callers
        /// can leave the condition out.
        /// </summary>
        public string SqlString(bool UseIsNull)
        {
            string msSqlString = "";
            DataTypes.enuPeldaTix enuTypeCodes;
            string msNoValue, msDataField, msSqlIn;
            msDataField = DataField;

            if (string.IsNullOrEmpty(msDataField))
            {
                msDataField = ValueMember;
            }

            if (Properties.Items.Count > 0)
            {
                if (!UseIsNull)
                {
                    msSqlString = msDataField;
                }
                else
                {
                    // Here the code is converted through DataHandler.CInt2SDType, while the other
                    // methods cast TypeCode to the enum directly.
                    enuTypeCodes = DataHandler.CInt2SDType(this.TypeCode);
                    msNoValue = "";
                    // Numeric types are replaced with "0"; object, date-time, small date-time,
                    // boolean and guid types with NULL; every other type, strings included, with
                    // the empty literal ''.
                    switch (enuTypeCodes)
                    {
                        case DataTypes.enuPeldaTix.TypeByte:
                        case DataTypes.enuPeldaTix.TypeInt16:
                        case DataTypes.enuPeldaTix.TypeInt32:
                        case DataTypes.enuPeldaTix.TypeInt64:
                        case DataTypes.enuPeldaTix.TypeCurrency:
                        case DataTypes.enuPeldaTix.TypeSingle:
                        case DataTypes.enuPeldaTix.TypeDouble:
                        case DataTypes.enuPeldaTix.TypeDecimal:
                            msNoValue = "0";
                            break;
                        case DataTypes.enuPeldaTix.TypeObject:
                        case DataTypes.enuPeldaTix.TypeDateTime:
                        case DataTypes.enuPeldaTix.TypeSqlSmallDateTime:
                        case DataTypes.enuPeldaTix.TypeBoolean:
                        case DataTypes.enuPeldaTix.TypeGuid:
                            msNoValue = "NULL";
                            break;
                        default:
                            msNoValue = "''";
                            break;
                    }
                    msSqlString = DataHandler.IsNullCondition(msDataField, msNoValue, DataBaseType);
                }
                msSqlIn = this.SqlInString(UseIsNull);
                // Drops the field part when no item is checked, so the result never holds a bare
                // field name or IsNull condition.
                if (string.IsNullOrEmpty(msSqlIn))
                {
                    msSqlString = "";
                }
                else
                {
                    msSqlString += msSqlIn;
                }
            }

            return msSqlString;
        }

        /// <summary>
        /// The component container is disposed only on explicit disposal, never from a finalizer
        /// path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // OnTextChanged in eine Methode eingebettet und setzt beim Trigger der PropertyChanged 
        // Methode auch eine Eigenschaft des Steuerelementes, nach 
        // sieben (7) Aufrufen setzt Windows ändert Windows die 
        // Maßeinheiten für das Steuerelement, und führt dann eine 
        // ArgumentException durch.  Wenn die ArgumentException 
        // auftritt, geht die Textformatbreite fehl, und Sie sehen 
        // den roten Ausschnitt um den Anwender. 
        // Trigger für Focused auf True gesetzt.
        // Das ModifyFlag wird bei Veränderung des Controlswertes gesetzt.
        public override bool Focused
        {
            // Counts the control as focused when either the control itself or its inner editor
            // holds focus.
            get
            {
                if (base.Focused == true || base.EditorContainsFocus == true)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// IsModified is set before the base call, so it stays true even if the base call throws;
        /// any exception is caught and dropped here.
        /// </summary>
        protected override void OnTextChanged(System.EventArgs e)
        {
            try
            {
                this.IsModified = true;
                base.OnTextChanged(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks among the popup form's child controls for one whose runtime type name is
        /// "PopupContainerControl". It takes that control's first child as the checked list and
        /// makes items select as the mouse moves over them. The match is by type name text, not by
        /// type.
        /// </summary>
        private void SDCheckedComboBox_Popup(object sender, EventArgs e)
        {
            // The sender is expected to implement IPopupControl, and its popup window is expected
            // to be a PopupContainerForm.
            PopupContainerForm pcf = (sender as IPopupControl).PopupWindow as PopupContainerForm;

            for (int i = 0; i < pcf.Controls.Count; i++)
            {
                if (pcf.Controls[i].GetType().Name == "PopupContainerControl")
                {
                    CheckedListBoxControl clb = pcf.Controls[i].Controls[0] as CheckedListBoxControl;
                    clb.HotTrackItems = true;
                    clb.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrack;
                }
            }
        }
        #endregion Readonly-Properties

        /// <summary>
        /// Runs after the base layout setup and copies the parent's font family, size and style
        /// into a new Font, but only when there is a parent and UseParentFont is true.
        /// </summary>
        protected override void InitLayout()
        {
            base.InitLayout();
            // take the font of the container
            if (Parent != null && mbUseParentFont)
            {
                this.Font = new Font(Parent.Font.FontFamily, Parent.Font.Size, Parent.Font.Style);
            }
        }

        /// <summary>
        /// Keeps following later font changes of the parent; with UseParentFont false, the control
        /// keeps its own font.
        /// </summary>
        protected override void OnParentFontChanged(System.EventArgs e)
        {
            base.OnParentFontChanged(e);
            // the font of the parent changed, so set it
            if (mbUseParentFont)
            {
                this.Font = new Font(Parent.Font.FontFamily, Parent.Font.Size, Parent.Font.Style);
            }
        }

    }


    /// <summary>
    /// Holds a value and a display text; ToString returns the text, so lists that show items
    /// through ToString display Field.
    /// </summary>
    public class SDCheckedComboBoxItem
    {
        /// <summary>
        /// Starts as an empty string rather than null, so Value is non-null until it is set.
        /// </summary>
        private object oValue = "";
        private string msDescription = "";

        public SDCheckedComboBoxItem()
		{
		}

        /// <summary>
        /// C'Tor
        /// </summary>
        public SDCheckedComboBoxItem(string Field, object Value)
        {
            oValue = Value;
            msDescription = Field;
        }

        /// <summary>
        /// Default Property - hier wird der Wert hinterlegt
        /// </summary>
        public object Value
        {
            get
            {
                return oValue;
            }
            set
            {
                oValue = value;
            }
        }

        /// <summary>
        /// Eigenschaft Description - hiermit wird bestimmt welches Feld das Steuerelement verwendet um den Description-Wert zu ermitteln.
        /// </summary>
        public string Field
        {
            get
            {
                return msDescription;
            }
            set
            {
                msDescription = value;
            }
        }

        public override string ToString()
        {
            return msDescription;
        }

    }
}
