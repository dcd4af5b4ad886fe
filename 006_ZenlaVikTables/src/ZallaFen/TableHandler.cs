/*
 * Keeps one table row in memory as an array of field records built from a DataTable's columns, and
 * tracks whether that row is empty, being added or being updated. _arrFields is set only by
 * InitializeFieldArray, and a subclass must call it before anything else runs, because nearly
 * every member loops over that array. Add, Edit or Duplicate set the edit mode. Values then arrive
 * through FieldValSet, either directly, from a ParamString, or from a form's SD controls via
 * AcceptFromForm; FieldValSet flags changes and, in update mode, keeps a new key in NewKeyVal so
 * the old key still finds the row. SqlCommand then picks SqlInsert or SqlUpdate by mode, quoting
 * names per mDatabaseType and rendering values with DataHandler.CSqlVal. Static helpers screen
 * text for SQL keywords, escape LIKE patterns and hold price formulas for queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using ZallaFen.Controls.IO;
using ZallaFen.Controls;
using DevExpress.XtraGrid.Columns; 

namespace ZallaFen
{
    /// <summary>
    /// Handles all information about a table. 
    /// Fields, Indizes, Primary Keys, the mode (none, add, update) ...
    /// Offers functions to generate SQL-Commands (insert, update, etc).
    /// Offers functions to accept the data of a control (form) and to display the data.
    /// </summary>
    public abstract class TableHandler
    {
        /// <summary>
        /// When true, SqlInsert, SqlUpdate and SqlWhere pass each rendered value through
        /// SQLExtensions.SqlValidate before appending it, unless its TypeCode is one of the
        /// boolean, numeric, currency, tax, date, time or Guid codes. It is false by default, so
        /// values go in exactly as DataHandler.CSqlVal renders them.
        /// </summary>
        public bool mbUseSqlValidation = false;

        #region Sql Injeciton Matrix

        /// <summary>
        /// Parallel to the array below: EscapeLikeValue replaces sqlReplace[i] by with[i], so both
        /// arrays must keep the same length and the same order.
        /// </summary>
        static string[] sqlReplace = { "*", "%", "[", "]", "'" };
        /// <summary>
        /// Each entry is the replacement for the sqlReplace entry at the same index; the quote is
        /// doubled rather than put in brackets.
        /// </summary>
        static string[] with = { "[*]", "[%]", "[[]", "[]]", "''" };
        /// <summary>
        /// CheckForSqlInjection searches for these entries case-insensitively. The case of its
        /// switch that an entry falls into decides the rule for a hit: it must stand between
        /// blanks, follow a blank, be a whole word, or it counts anywhere. Entries overlap, such as
        /// sys and sysobjects, and each one is checked on its own.
        /// </summary>
        static string[] sqlCheckList = { "--", ";--", "/*", 
                                             "*/", "@@", "@", 
                                             "char", "nchar", "varchar", "nvarchar", "alter", "begin", "cast", "create", "cursor", 
                                             "declare", "delete", "drop", "exec", "execute", "fetch", "insert", "kill", "sys", 
                                             "sysobjects", "syscolumns", "table", "update"};

        #endregion

        #region Calc-Expressions
        /// <summary>
        /// Formulas for calculations in reports...
        /// </summary>
        public static string cPiecePriceFormulaSimple = "Round(((PiecePrice * (100 + PlusMinusPercent)/100) * (100 + PlusMinusPercent2)/100),4)";
        /// <summary>
        /// Static initializers run in textual order, so a formula built from another one must stay
        /// below it; if it were moved above, the referenced string would still be null and would
        /// concatenate as empty text. Example: PiecePrice 10, PlusMinusPercent 10 and
        /// PlusMinusPercent2 -5 give 10 * 110/100 = 11, then 11 * 95/100 = 10.45; with Quantity 20
        /// and PriceUnit 100 the position price is 20 * 10.45 / 100 = 2.09.
        /// </summary>
        public static string cPosPriceFormulaSimple = "Quantity * " + cPiecePriceFormulaSimple + " / PriceUnit";
        /// <summary>
        /// Applies AdditionalRebat to the position price and rounds to four places; with the 2.09
        /// above and AdditionalRebat -10 the result is 2.09 * 90 / 100 = 1.881.
        /// </summary>
        public static string cSumNetFormulaSimple = "Round(" + cPosPriceFormulaSimple + " * (100 + AdditionalRebat) / 100,4)";
        /// <summary>
        /// Same piece price as the simple form, but every column is qualified with D, so it fits
        /// queries where the position table carries that alias.
        /// </summary>
        public static string cPiecePriceFormula = "Round(((D.PiecePrice * (100 + D.PlusMinusPercent)/100) * (100 + D.PlusMinusPercent2)/100),4)";
        public static string cPosPriceFormula = "D.Quantity * " + cPiecePriceFormula + " / D.PriceUnit";
        /// <summary>
        /// The variants ending in D leave out the division by PriceUnit and give quantity times the
        /// adjusted piece price.
        /// </summary>
        public static string cPosPriceFormulaD = "D.Quantity * " + cPiecePriceFormula;
        /// <summary>
        /// The variants ending in R price only the open quantity: with Quantity 20 and
        /// QuantityDelivered 5 they multiply by 15.
        /// </summary>
        public static string cPosPriceFormulaR = "(D.Quantity - D.QuantityDelivered) * " + cPiecePriceFormula + " / D.PriceUnit";
        /// <summary>
        /// The SimpleFormula variants ignore both percentage columns and only round PiecePrice to
        /// four places before multiplying.
        /// </summary>
        public static string cPosPriceSimpleFormula = "D.Quantity * Round(D.PiecePrice,4) / D.PriceUnit";
        public static string cPosPriceSimpleFormulaR = "(D.Quantity - D.QuantityDelivered) * Round(D.PiecePrice,4) / D.PriceUnit";
        public static string cPosPriceSimpleFormulaD = "D.Quantity * Round(D.PiecePrice,4)";
        /// <summary>
        /// Unqualified form of cPosPriceSimpleFormulaD, for queries without the D alias.
        /// </summary>
        public static string cPosPriceSimpleFormulaD2 = "Quantity * Round(PiecePrice,4)";
        #endregion

        #region Structures and Enums
        /// <summary>
        /// Edit Modes:
        /// </summary>
        public enum enuEditModes
        {
            /// <summary>
            /// No changes to record.
            /// </summary>
            EditModeNone = 0,
            /// <summary>
            /// The record is edited.
            /// </summary>
            EditModeUpdate = 1,
            /// <summary>
            /// A new record is created.
            /// </summary>
            EditModeAdd = 2
        }

        public enum enuMoveDirections
        {
            MoveTo = 0,
            MoveFirst = 1,
            MovePrevious = 2,
            MoveNext = 3,
            MoveLast = 4,
            FindFirst = 5,
            FindNext = 6,
            ActualPosition = 7,
            None = 8
        }

        /// <summary>
        /// Structure for one field.
        /// </summary>
        public struct udtField
        {
            public string Caption;
            /// <summary>
            /// Name for one field.
            /// </summary>
            public string Fieldname;
            /// <summary>
            /// Value for this field.
            /// </summary>
            public object Val;
            /// <summary>
            /// Default value for this field.
            /// </summary>
            public object DefaultVal;
            /// <summary>
            /// SDType.
            /// </summary>
            public DataTypes.enuPeldaTix TypeCode;
            /// <summary>
            /// Length in bytes.
            /// </summary>
            public int MaxLength;
            /// <summary>
            /// Allow NULL-entry.
            /// </summary>
            public bool AllowNull;
            /// <summary>
            /// Read only - not allowed to change by code.
            /// </summary>
            public bool ReadOnly;
            /// <summary>
            /// Part of the primary key. One or more fields could belong to a primary key.
            /// </summary>
            public bool PrimaryKey;
            /// <summary>
            /// flag to recognize if the value was changed.
            /// </summary>
            public bool ValChanged;
            /// <summary>
            /// string representation of the sd-type (mainly for debugging-purposes)
            /// </summary>
            public string TypeString;
            /// <summary>
            /// format-string for this field - will be used to display the value in a textbox or on a report
            /// </summary>
            public string FormatString;
            /// <summary>
            /// stores the new value of an existing key to update it
            /// </summary>
            public object NewKeyVal;
        }
        #endregion

        # region per-Class-variables
        /// <summary>
        /// Each handler has its own exception handler. Missing-field lookups and errors from
        /// reading controls are routed through it.
        /// </summary>
        protected ExHandler _clsExHandler = new ExHandler();
        /// <summary>
        /// Written as it stands into the INSERT, UPDATE and DELETE text generated below.
        /// </summary>
        protected string _sTablename;
        /// <summary>
        /// Holds one entry per DataTable column, in column order, built by InitializeFieldArray,
        /// and every lookup scans it linearly. Because udtField is a struct, the code changes
        /// entries in place through the array index rather than through a local copy.
        /// </summary>
        protected udtField[] _arrFields;
        /// <summary>
        /// Edit mode.
        /// </summary>
        protected enuEditModes _iEditMode;
        /// <summary>
        /// True while no record is loaded. Add and Duplicate clear it, and Edit and IsUpdateable do
        /// nothing or report false while it is set.
        /// </summary>
        protected bool mbIsNothing = true;

        /// <summary>
        /// When false, SqlUpdate leaves primary-key fields out of the SET list even if their value
        /// changed, so a key change held in NewKeyVal is not written.
        /// </summary>
        protected bool _bCanChangePrimaryKey = false;

        /// <summary>
        /// Chooses the identifier quoting in SqlInsert and SqlUpdate (backticks for MySql, none for
        /// Oracle, square brackets otherwise) and is handed to DataHandler.CSqlVal for every value.
        /// </summary>
        public DataHandler.SupportedDatabases mDatabaseType = DataHandler.SupportedDatabases.MicrosoftSqlServer;

        #endregion

        # region Constructor/Destructor
        /// <summary>
        /// Initialize Constructor
        /// </summary>
        protected TableHandler()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the array itself, not a copy, so a caller writing FieldArray[i].Val changes this
        /// handler's state directly, without FieldValSet and without setting its change flag.
        /// </summary>
        public udtField[] FieldArray { get { return _arrFields; } }

        /// <summary>
        /// get a default param string with all fieldnames and default values
        /// </summary>
        public virtual ParamString DefaultParamString
        {
            // Joins Fieldname=DefaultVal pairs with a pipe; a numeric key with default 0 and a
            // string with a null default give ID=0|Name=, because null concatenates as empty text.
            // DisplayAtControl uses this to tell a real combo value from a mere default.
            get
            {
                StringBuilder sFields = new StringBuilder("");
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (sFields.Length != 0)
                    {
                        sFields.Append("|");
                    }
                    sFields.Append(_arrFields[i].Fieldname + "=" + _arrFields[i].DefaultVal);
                }
                return new ParamString(sFields.ToString());
            }
        }

        /// <summary>
        /// Gets or sets the edit mode.
        /// </summary>
        public enuEditModes EditMode
        {
            
            get
            {
                return _iEditMode;
            }
            set
            {
                _iEditMode = value;
            }
        }

        /// <summary>
        /// The public setter lets outside code mark the handler as loaded or empty directly; Add,
        /// Duplicate, Edit and IsUpdateable all read this flag.
        /// </summary>
        public bool IsNothing
        {
            get
            {
                return mbIsNothing;
            }
            set
            {
                mbIsNothing = value;
            }
        }

        /// <summary>
        /// Reads true as soon as any field has ValChanged set. Setting it writes the same value
        /// into every field's flag, so assigning false after a save makes SqlUpdate return an empty
        /// string until a field changes again.
        /// </summary>
        public bool IsModified
        {
            get 
            { 
                bool bModified = false;

                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (_arrFields[i].ValChanged)
                    {
                        bModified = true;
                        break;
                    }
                }
                return bModified;
            }
            set
            {
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    _arrFields[i].ValChanged = value;
                }
            }
        }

        /// <summary>
        /// indicate that the record is in add or update mode.
        /// </summary>
        public bool IsUpdateable
        {
            // True only when a record is loaded and the mode is Add or Update; this is the state
            // in which SqlCommand yields a command.
            get
            {
                if (IsNothing || EditMode == enuEditModes.EditModeNone)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Param String representation of this object.
        /// </summary>
        public virtual ParamString ParamString
        {
            // Builds Fieldname=value pairs separated by pipes. A tax-typed field whose lower-cased
            // name contains price, quantity or weight is formatted with the fixed pattern
            // #,####0.0000, so a TaxField named UnitPrice always shows four decimals. Every other
            // field is formatted by DataHandler.FormatValue according to its TypeCode.
            get
            {
                StringBuilder sbFields = new StringBuilder("");
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (sbFields.Length != 0)
                    {
                        sbFields.Append("|");
                    }
                    switch (_arrFields[i].TypeCode)
                    {
                        case DataTypes.enuPeldaTix.TaxField:
                        case DataTypes.enuPeldaTix.TaxFieldMin0:
                        case DataTypes.enuPeldaTix.TaxFieldMax0:
                            if (_arrFields[i].Fieldname.ToLower().Contains("price") || 
                                _arrFields[i].Fieldname.ToLower().Contains("quantity") || 
                                _arrFields[i].Fieldname.ToLower().Contains("weight"))
                            {
                                sbFields.Append(_arrFields[i].Fieldname + "=" + DataHandler.FormatValue(_arrFields[i].Val, "#,####0.0000"));
                            }
                            else
                            {
                                sbFields.Append(_arrFields[i].Fieldname + "=" + DataHandler.FormatValue(_arrFields[i].Val, _arrFields[i].TypeCode));
                            }
                            break;
                        default:
                            sbFields.Append(_arrFields[i].Fieldname + "=" + DataHandler.FormatValue(_arrFields[i].Val, _arrFields[i].TypeCode));
                            break;
                    }
                }
                return new ParamString(sbFields.ToString());
            }
            // Only names that exist in this table are applied, and unknown names are ignored
            // without a message. Each value goes through FieldValSet, so an unchanged value stays
            // unflagged, null is taken only for nullable fields, and in update mode a key value
            // lands in NewKeyVal.
            set
            {
                ParamString P = value;

                foreach (string sField in P.Fieldnames)
                {
                    if (FieldExists(sField))
                    {
                        FieldValSet(sField, P.GetValue(sField));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the primary key.
        /// </summary>
        protected int PrimaryKeyIndex
        {
            // Gives only the first key field in column order; for a compound key the others are
            // found through their PrimaryKey flags. -1 means no field is marked as a key.
            get
            {
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (_arrFields[i].PrimaryKey)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Returns the name of the primary key.
        /// </summary>
        protected string PrimaryKeyName
        {
            // Same scan as PrimaryKeyIndex, giving an empty string when no field is a key.
            get
            {
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (_arrFields[i].PrimaryKey)
                    {
                        return _arrFields[i].Fieldname;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the string-representation of the primary key.
        /// </summary>
        protected string PrimaryKeyValue
        {
            // Joins the CString form of every key field, in field order, with a hyphen: key values
            // that render as 12 and A give 12-A, and a table without key fields gives an empty
            // string. The hyphen is added only once something is already collected, so if the
            // first key renders empty, the next one follows with no separator.
            get
            {
                string sPK = "";

                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (_arrFields[i].PrimaryKey)
                    {
                        if (!string.IsNullOrEmpty(sPK))
                        {
                            sPK += "-";
                        }
                        sPK += DataHandler.CString(_arrFields[i].Val);
                    }
                }
                return sPK;
            }
        }

        /// <summary>
        /// Returns the name of the containing table.
        /// </summary>
        public string Tablename
        {
            get
            {
                return _sTablename;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts field values from a form.
        /// </summary>
        /// <param name="frmX">Form with controls.</param>
        public void AcceptFromForm(Form frmX)
        {
            // Visits only the form's top-level controls; AcceptFromControl descends into
            // containers itself.
            foreach (Control ctlX in frmX.Controls)
            {
                AcceptFromControl(ctlX);
            }
        }

        /// <summary>
        /// Accepts field values from a control.
        /// </summary>
        /// <param name="ctlX">Control with controls.</param>
        public void AcceptFromControl(Control ctlX)
        {
            // Each recursive call has its own try block, so an error in one control is reported
            // through _clsExHandler and the parent's loop goes on with that control's siblings.
            try
            {
                // ScreenHandler.IsContainerControl decides whether to descend; a control it treats
                // as a container is never read as a value itself.
                if (ScreenHandler.IsContainerControl(ctlX))
                {
                    foreach (Control c in ctlX.Controls)
                    {
                        AcceptFromControl(c);
                    }
                }
                else
                {
                    // The dispatch uses the exact runtime type name, so a subclass of one of these
                    // controls with another name is skipped. Controls with an empty DataField are
                    // skipped too. Every write goes through FieldValSet, so a value that equals
                    // the stored one sets no change flag.
                    switch (ctlX.GetType().Name)
                    {
                        case "SDCheckBox":
                            SDCheckBox m_Check = ctlX as SDCheckBox;
                            if (m_Check.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_Check.DataField, m_Check.Checked);
                            }
                            break;

                        case "SDCombiBox":
                            SDCombiBox m_CombiX = ctlX as SDCombiBox;
                            if (m_CombiX.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_CombiX.DataField, m_CombiX.Text);
                            }
                            break;

                        case "SDComboBox":
                            // The stored value comes from ScreenHandler.AcceptFromComboBox rather
                            // than from the box's Text, unlike the SDCombiBox case above.
                            SDComboBox m_Combo = ctlX as SDComboBox;
                            if (m_Combo.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_Combo.DataField, ScreenHandler.AcceptFromComboBox(m_Combo));
                            }
                            break;

                        case "SDTextBox":
                            SDTextBox m_Text = ctlX as SDTextBox;
                            if (m_Text.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_Text.DataField, m_Text.Text);
                            }
                            break;

                        case "SDTrackBar":
                            // The value is read from the inner TrackBar's EditValue, not from the
                            // wrapper control.
                            SDTrackBar m_Track = ctlX as SDTrackBar;
                            if (m_Track.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_Track.DataField, m_Track.TrackBar.EditValue);
                            }
                            break;

                        case "SDCalcEdit":
                            SDCalcEdit m_Calc = ctlX as SDCalcEdit;
                            if (m_Calc.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_Calc.DataField, m_Calc.EditValue);
                            }
                            break;

                        case "SDMultiLineTextBox":
                            SDMultiLineTextBox m_Multi = ctlX as SDMultiLineTextBox;
                            if (m_Multi.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_Multi.DataField, m_Multi.Text);
                            }
                            break;

                        case "SDDateTimePicker":
                            // Fully qualified, like the other SDDateTimePicker references in this
                            // class.
                            ZallaFen.Controls.SDDateTimePicker m_DateX = ctlX as ZallaFen.Controls.SDDateTimePicker;
                            if (m_DateX.DataField.Length > 0)
                            {
                                // Set value in database:
                                FieldValSet(m_DateX.DataField, m_DateX.EditValue);
                            }
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                // The error is shown through the handler's ShowErrorMessage mode instead of
                // propagating, so the caller of AcceptFromForm does not see the exception.
                _clsExHandler.HandleException(exc, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Displays field values from this handler on a form.
        /// </summary>
        /// <param name="frmX">Form with controls.</param>
        public void DisplayAtForm(Form frmX)
        {
            // Visits only the form's top-level controls; DisplayAtControl handles nested
            // containers.
            foreach (Control ctlX in frmX.Controls)
            {
                DisplayAtControl(ctlX);
            }
        }

        /// <summary>
        /// Displays field values from this handler on a control.
        /// </summary>
        /// <param name="ctlX">Control with controls.</param>
        public void DisplayAtControl(Control ctlX)
        {
            // Shared scratch text for the calc-edit and track-bar branches, which both test the
            // formatted value for being numeric.
            string sVal;
            try
            {
                // Mirrors AcceptFromControl with the same container test and type-name dispatch,
                // but in the other direction. Values come from FieldValGet or the formatted
                // FieldValGetF, and afterwards the control's modified flag is cleared, so freshly
                // loaded data does not count as a user edit.
                if (ScreenHandler.IsContainerControl(ctlX))
                {
                    foreach (Control c in ctlX.Controls)
                    {
                        DisplayAtControl(c);
                    }
                }
                else
                {
                    switch (ctlX.GetType().Name)
                    {
                        case "SDCheckBox":
                            SDCheckBox m_Check = ctlX as SDCheckBox;
                            // The stored value goes through DataHandler.CBoolean to become the
                            // checked state.
                            if (m_Check.DataField.Length > 0)
                            {
                                // Get value from database:
                                m_Check.Checked = DataHandler.CBoolean(FieldValGet(m_Check.DataField));
                                m_Check.IsModified = false;
                            }
                            break;

                        case "SDCombiBox":
                            SDCombiBox m_CombX = ctlX as SDCombiBox;
                            // Shows the raw value's ToString, not the formatted form that text
                            // boxes receive.
                            if (m_CombX.DataField.Length > 0)
                            {
                                // Get value from database:
                                m_CombX.Text = FieldValGet(m_CombX.DataField).ToString();
                                m_CombX.Modified = false;
                            }
                            break;

                        case "SDComboBox":
                            SDComboBox m_Combo = ctlX as SDComboBox;
                            // ComboLocate tries to select the item matching the stored value. If
                            // nothing is selected afterwards, the raw text is shown only when it
                            // is not empty and differs from this field's default in
                            // DefaultParamString, so an untouched default does not appear as free
                            // text.
                            if (m_Combo.DataField.Length > 0)
                            {
                                // Get value from database:
                                ScreenHandler.ComboLocate(m_Combo, FieldValGet(m_Combo.DataField));
                                if (m_Combo.SelectedIndex == -1)
                                {
                                    string txt = FieldValGet(m_Combo.DataField).ToString();
                                    if (!string.IsNullOrEmpty(txt) && DefaultParamString.GetValue(m_Combo.DataField).ToString() != txt) // m_Combo.Text maybe a field in the combobox, that are not db-fields (sector, territory)
                                        m_Combo.Text = txt;
                                }
                                m_Combo.IsModified = false;
                            }
                            break;

                        case "SDTextBox":
                            SDTextBox m_Text = ctlX as SDTextBox;
                            // Text boxes get the formatted value from FieldValGetF, so a field's
                            // FormatString or its type format decides what is shown.
                            if (m_Text.DataField.Length > 0)
                            {
                                // Get value from database:
                                m_Text.Text = FieldValGetF(m_Text.DataField).ToString();
                                m_Text.IsModified = false;
                            }
                            break;

                        case "SDCalcEdit":
                            SDCalcEdit m_Calc = ctlX as SDCalcEdit;
                            // Formatted text that DataHandler.IsNumeric accepts becomes a double
                            // EditValue; any other text is put into Text, so it remains visible.
                            if (m_Calc.DataField.Length > 0)
                            {
                                // Get value from database:
                                sVal = FieldValGetF(m_Calc.DataField).ToString();
                                if (DataHandler.IsNumeric(sVal))
                                {
                                    m_Calc.EditValue = DataHandler.CDouble(sVal);
                                } else
                                {
                                    m_Calc.Text = sVal;
                                }
                                m_Calc.IsModified = false;
                            }
                            break;

                        case "SDTrackBar":
                            SDTrackBar m_Track = ctlX as SDTrackBar;
                            // Text that is not numeric leaves the track bar's position as it was;
                            // only the modified flag is reset.
                            if (m_Track.DataField.Length > 0)
                            {
                                // Get value from database:
                                sVal = FieldValGetF(m_Track.DataField).ToString();
                                if (DataHandler.IsNumeric(sVal))
                                {
                                    m_Track.TrackBar.EditValue = DataHandler.CDouble(sVal);
                                }
                                m_Track.IsModified = false;
                            }
                            break;

                        case "SDMultiLineTextBox":
                            SDMultiLineTextBox m_Multi = ctlX as SDMultiLineTextBox;
                            if (m_Multi.DataField.Length > 0)
                            {
                                // Get value from database:
                                m_Multi.Text = FieldValGetF(m_Multi.DataField).ToString();
                                m_Multi.IsModified = false;
                            }
                            break;

                        case "SDDateTimePicker":
                            // This branch depends on AllowNullInput, which SetupControl sets from
                            // the field's AllowNull, so SetupForm has to run before DisplayAtForm
                            // for pickers to follow the field. A non-empty value becomes
                            // EditValue, and also DateTime when nulls are not allowed. An empty
                            // value clears the picker only when null input is allowed; otherwise
                            // the previous date stays. Modified is reset only for a non-empty
                            // value.
                            Controls.SDDateTimePicker bf = ctlX as Controls.SDDateTimePicker;

                            if (bf.DataField.Length > 0)
                            {
                                string val = FieldValGetF(bf.DataField);
                                if (!string.IsNullOrEmpty(val))
                                {
                                    bf.EditValue = DataHandler.CDate(val);
                                    if (bf.Properties.AllowNullInput == DevExpress.Utils.DefaultBoolean.False)
                                    {
                                        bf.DateTime = DataHandler.CDate(val);
                                    }
                                    bf.Modified = false;
                                }
                                else if (bf.Properties.AllowNullInput != DevExpress.Utils.DefaultBoolean.False)
                                {
                                    bf.EditValue = null;
                                }
                            }
                            break;
                    }
                }
            }
            catch(Exception exc)
            {

            }
        }

        /// <summary>
        /// Adds a new empty record (resets all data).
        /// </summary>
        public virtual void Add()
        {
            // Every Val is reset to its DefaultVal, while ValChanged flags and NewKeyVal stay as
            // they were. SqlInsert does not look at those, because it writes every non-read-only
            // field whose value is neither null nor DBNull.
            for (int i = 0; i < _arrFields.Length; i++)
            {
                _arrFields[i].Val = _arrFields[i].DefaultVal;
            }
            _iEditMode = enuEditModes.EditModeAdd;
            mbIsNothing = false;
        }

        /// <summary>
        /// Cancels any changes within one transaction.
        /// </summary>
        public void CancelUpdate()
        {
            // Only the mode changes. Values and change flags stay, so a later Edit continues from
            // the edited values rather than from the loaded ones.
            _iEditMode = enuEditModes.EditModeNone;
        }

        /// <summary>
        /// duplicate a table data. the data will be interpret as a new record
        /// </summary>
        public virtual void Duplicate()
        {
            // With no record loaded this behaves like Add. Otherwise the current values are kept
            // and only the mode switches to Add, so SqlInsert writes them as a new row, leaving
            // out the read-only auto-increment fields.
            if (IsNothing)
            {
                Add();
            }
            else
            {
                _iEditMode = enuEditModes.EditModeAdd;
                mbIsNothing = false;
            }
        }

        /// <summary>
        /// Edits data of the current record.
        /// </summary>
        public virtual void Edit()
        {
            // Has no effect while no record is loaded. Update mode is what makes FieldValSet keep
            // key changes in NewKeyVal instead of overwriting Val.
            if (!IsNothing)
            {
                _iEditMode = enuEditModes.EditModeUpdate;
            }
        }

        /// <summary>
        /// Checks for primary index.
        /// </summary>
        /// <param name="fieldIndex">Index of field</param>
        /// <returns>True if the field belongs to the primary key, otherwise False.</returns>
        public virtual bool FieldIsPrimaryKey(int fieldIndex)
        {
            // No bounds check: an index of -1 or one past the end throws from the array access
            // itself.
            return _arrFields[fieldIndex].PrimaryKey;
        }

        /// <summary>
        /// Checks if a field exists or not.
        /// </summary>
        /// <param name="Fieldname">Name of field</param>
        /// <returns>True if exists, otherwise False.</returns>
        public virtual bool FieldExists(string Fieldname)
        {
            // Uses the lookup that does not report, so a missing field only gives false.
            if (FieldIndex(Fieldname) == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns index of a certain field (case-sensitive - first occurrence...). 
        /// </summary>
        /// <param name="Fieldname">Name of field.</param>
        /// <returns>Zero-based index of field if exists, otherwise -1.</returns>
        public virtual int FieldIndex(string Fieldname)
        {
            // Delegates with throwException false, so a missing field returns -1 and is not
            // reported.
            return FieldIndex(Fieldname, false);
        }

        /// <summary>
        /// Returns index of a certain field (case-sensitive - first occurrence...). 
        /// </summary>
        /// <param name="fieldname">Name of field.</param>
        /// <param name="throwException">Raise an exception if the field does not exist.</param>
        /// <returns>Zero-based index of field if exists, otherwise -1.</returns>
        public virtual int FieldIndex(string fieldname, bool throwException)
        {
            // string.Compare with ignoreCase false compares case-sensitively under the current
            // culture, so Name and name are different fields; with duplicate names, the first in
            // column order wins.
            for (int i = 0; i < _arrFields.Length; i++)
            {
                if (string.Compare(_arrFields[i].Fieldname, fieldname, false) == 0)
                {
                    return i;
                }
            }
            // ThrowException receives the table and field name; if it returns instead of throwing,
            // the caller still gets -1.
            if (throwException)
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, "Feld " + Tablename + "." + fieldname + " existiert nicht ! Bitte überprüfen Sie die Datenbank.");
            }
            return -1;
        }

        /// <summary>
        /// Returns SDTypeCode of a certain Field.
        /// </summary>
        /// <param name="Fieldname">Name of field.</param>
        /// <returns>SDTypeCode of field.</returns>
        public virtual DataTypes.enuPeldaTix FieldDataType(string fieldname)
        {
            // Passes throwException true, so a missing field is reported through _clsExHandler
            // before the array is read.
            int i = FieldIndex(fieldname, true);
            return _arrFields[i].TypeCode;
        }

        /// <summary>
        /// Returns the Type of a certain field in stringified form
        /// </summary>
        /// <param name="fieldname">Name of field</param>
        /// <returns>Type string of the field</returns>
        public virtual string FieldDataTypeString(string fieldname)
        {
            int i = FieldIndex(fieldname, true);
            return _arrFields[i].TypeString;
        }

        /// <summary>
        /// Returns the maxlength of a textbox
        /// </summary>
        /// <param name="fieldname">fieldname for textbox</param>
        public virtual int FieldMaxLength(string fieldname)
        {
            // The length comes from DataColumn.MaxLength, which is -1 for columns without a limit;
            // SetupControl skips that value.
            int i = FieldIndex(fieldname, true);
            return _arrFields[i].MaxLength;
        }

        /// <summary>
        /// Returns value from field.
        /// </summary>
        /// <param name="Fieldname">Name of field.</param>
        /// <returns>Value of field.</returns>
        public virtual object FieldValGet(string Fieldname)
        {
            // Looks the field up without reporting, then reports a missing field itself and
            // returns an empty string if ThrowException returns.
            int i = FieldIndex(Fieldname);

            if (i == -1)
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, "Feld " + Tablename + "." + Fieldname + " existiert nicht ! Bitte überprüfen Sie die Datenbank.");
                return "";
            }
            else
            {
                return _arrFields[i].Val;
            }
        }

        /// <summary>
        /// Returns the formatted value from a fieldname
        /// </summary>
        /// <param name="Fieldname">Fieldname</param>
        /// <returns>formatted value for stringification...</returns>
        public virtual string FieldValGetF(string Fieldname)
        {
            //get the index of the field
            int i = FieldIndex(Fieldname);

            // A missing name falls through to FieldValGet, so it is reported in the same way.
            // Otherwise a non-empty FormatString takes precedence over the default format for the
            // TypeCode.
            if (i == -1)
            {
                return DataHandler.CString(FieldValGet(Fieldname));
            }
            else
            {
                if (string.IsNullOrEmpty(_arrFields[i].FormatString))
                    //use the default format of the data        
                    return DataHandler.FormatValue(_arrFields[i].Val, _arrFields[i].TypeCode);
                else
                    //use the designated format for the field
                    return DataHandler.FormatValue(_arrFields[i].Val, _arrFields[i].FormatString);
            }
        }

        /// <summary>
        /// Builds the field array from the DataTable's schema and replaces any previous array.
        /// AutoIncrement columns become ReadOnly and are therefore left out of INSERT and UPDATE.
        /// Every Unique column is treated as part of the primary key, so SqlWhere and SqlUpdate
        /// match on all of them. Val stays unset until Add or a value is assigned.
        /// </summary>
        protected void InitializeFieldArray(DataTable dt)
        {
            int iCount = dt.Columns.Count;
            _arrFields = new udtField[iCount];
            // i advances in step with the foreach, so each column fills the entry at its own
            // position.
            int i = 0;

            foreach (DataColumn clmn in dt.Columns)
            {
                _arrFields[i].Fieldname = clmn.ColumnName;
                _arrFields[i].DefaultVal = clmn.DefaultValue;
                _arrFields[i].AllowNull = clmn.AllowDBNull;
                _arrFields[i].ReadOnly = clmn.AutoIncrement;
                _arrFields[i].PrimaryKey = clmn.Unique;
                _arrFields[i].ValChanged = false;
                _arrFields[i].MaxLength = clmn.MaxLength;
                _arrFields[i].FormatString = "";

                _arrFields[i].TypeString = clmn.DataType.Name;

                // Nullable date columns, including those typed MySqlDateTime, get
                // AllowNullDateField; non-nullable ones get the code DataHandler.CSystem2SDType
                // gives for the type.
                switch (clmn.DataType.Name)
                {
                    case "DateTime":
                    case "MySqlDateTime":
                        if (clmn.AllowDBNull)
                        {
                            _arrFields[i].TypeCode = DataTypes.enuPeldaTix.AllowNullDateField;
                        }
                        else
                        {
                            _arrFields[i].TypeCode = DataHandler.CSystem2SDType(clmn.DataType);
                        }
                        break;
                    case "String":
                        _arrFields[i].TypeCode = DataHandler.CSystem2SDType(clmn.DataType);
                        // A nullable string column whose default renders as the text null, in any
                        // letter case, gets an empty-string default, so Add fills it with empty
                        // text and not with that word.
                        if (clmn.AllowDBNull && string.Compare(DataHandler.CString(clmn.DefaultValue), "null", true) == 0)
                        {
                            _arrFields[i].DefaultVal = "";
                        }
                        break;
                    default:
                        _arrFields[i].TypeCode = DataHandler.CSystem2SDType(clmn.DataType);
                        // Numeric, currency and tax types without a column default get 0, so after
                        // Add they hold zero and not DBNull, which SqlInsert would leave out of
                        // the statement.
                        if (_arrFields[i].TypeCode == DataTypes.enuPeldaTix.NumberField
                            || _arrFields[i].TypeCode == DataTypes.enuPeldaTix.NumberFieldMin0
                            || _arrFields[i].TypeCode == DataTypes.enuPeldaTix.CurrencyField
                            || _arrFields[i].TypeCode == DataTypes.enuPeldaTix.CurrencyFieldMin0
                            || _arrFields[i].TypeCode == DataTypes.enuPeldaTix.TaxField
                            || _arrFields[i].TypeCode == DataTypes.enuPeldaTix.TaxFieldMin0
                            || _arrFields[i].TypeCode == DataTypes.enuPeldaTix.TaxFieldMax0)
                        {
                            if (Convert.IsDBNull(clmn.DefaultValue) || clmn.DefaultValue == null)
                            {
                                _arrFields[i].DefaultVal = 0;
                            }
                        }

                        break;
                }
                i += 1;
            }
        }

        /// <summary>
        /// Sets value for a certain field.
        /// </summary>
        /// <param name="Fieldname">Name of field.</param>
        /// <param name="Val">Value</param>
        /// <returns>True for successful execution, otherwise False.</returns>
        public virtual bool FieldValSet(string Fieldname, object Val)
        {
            // A missing name gives index -1, which the overload below treats as doing nothing and
            // returning false.
            return FieldValSet(FieldIndex(Fieldname), Val);
        }

        /// <summary>
        /// Sets the value for a certain field
        /// </summary>
        /// <param name="fieldIndex">Index of field</param>
        /// <param name="Val">Value</param>
        public virtual bool FieldValSet(int fieldIndex, object Val)
        {
            // Becomes true only on the non-null path below; the null branch leaves it false even
            // when it stores the null.
            bool bAux = false;

            try
            {
                // The old and new values are compared by their DataHandler.CString forms, so 5 and
                // "5" count as equal if both render as 5, and then nothing is flagged. Any
                // non-null value for an existing field returns true, whether it changed or not.
                if (Val != null && fieldIndex != -1)
                {
                    if (string.Compare(DataHandler.CString(_arrFields[fieldIndex].Val), DataHandler.CString(Val)) != 0)
                    {
                        // In update mode a new key value goes into NewKeyVal and Val keeps the
                        // loaded key, because SqlUpdate builds its WHERE clause from Val. Setting
                        // key ID from 7 to 9 therefore yields SET [ID]=9 ... WHERE ID=7 on SQL
                        // Server when _bCanChangePrimaryKey is true.
                        if (EditMode == enuEditModes.EditModeUpdate && FieldIsPrimaryKey(fieldIndex))
                        {
                            _arrFields[fieldIndex].NewKeyVal = Val;
                        }
                        else
                        {
                            _arrFields[fieldIndex].Val = Val;
                        }
                        _arrFields[fieldIndex].ValChanged = true;
                    }
                    bAux = true;
                }
                else if (fieldIndex != -1 && Val == null && _arrFields[fieldIndex].AllowNull)
                {
                    // Null is stored only for nullable fields, and it always flags a change, even
                    // when the value was already null.
                    _arrFields[fieldIndex].Val = Val;
                    _arrFields[fieldIndex].ValChanged = true;
                }
            }
            catch
            {
            }
            return bAux;
        }

        #endregion

        #region Sql-command-generator

        /// <summary>
        /// Returns true if any entry of sqlCheckList is found under the rule of its group. The loop
        /// never stops early, and a later miss cannot reset an earlier hit. Quotes are doubled
        /// first, so every position below is measured in the escaped text.
        /// </summary>
        public static bool CheckForSqlInjection(string SqlCommandText)
        {       
            bool isInjection = false;            
            
            //we escape the ' before going on...
            string text = SqlCommandText.Replace("'", "''");
            
            for (int i = 0; i <= sqlCheckList.Length - 1; i++)
            {
                string sCheck = sqlCheckList[i];
                
                // First a plain case-insensitive substring test; only after a hit does the switch
                // apply the stricter rule for that entry's group.
                if (text.IndexOf(sCheck, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    switch(sCheck)
                    {
                        case "insert" :                        
                        case "update":
                        case "delete":
                        case "alter":                                                        
                            // Only an occurrence at or after the index equal to the word's own
                            // length is examined; if there is none, continue moves the loop to the
                            // next check word. That occurrence counts only with a blank directly
                            // before it and a blank or the end of the text after it.
                            int endOf1 = text.IndexOf(sCheck, sCheck.Length, StringComparison.OrdinalIgnoreCase);
                            if (endOf1 < 0)
                                continue;
                            string cRL = text.Substring(endOf1 - 1, 1);
                            string cRR = endOf1 + sCheck.Length < text.Length ? text.Substring(endOf1 + sCheck.Length, 1) : " ";

                            if ( cRL == " "  &&  cRR == " ")  // the last character must be a blank...
                                isInjection = true;      
                            break;

                        case "@@" :
                        case "@" :
                            // Only the first occurrence is examined. It counts at the very start
                            // of the text or right after a blank, so "a @b" is flagged and "x@y"
                            // is not.
                            int endOf2 = text.IndexOf(sCheck, StringComparison.OrdinalIgnoreCase);
                            string cL = endOf2 > 0 ? text.Substring(endOf2 - 1, 1) : " ";

                            if ( cL == " ")  // the last character must be a blank...
                                isInjection = true;    
                            break;

                        case "table" :
                        case "create" :
                        case "begin" :
                        case "kill" :
                        case "sys" :
                        case "sysobjects" :
                        case "syscolumns" :
                            // Only the first occurrence is examined, and it needs a blank or a
                            // text boundary on both sides: "from table x" is flagged, "mytable" is
                            // not.
                            int endOf3 = text.IndexOf(sCheck, StringComparison.OrdinalIgnoreCase);
                            string cLr = endOf3 > 0 ? text.Substring(endOf3 - 1, 1) : " ";
                            string cRr = endOf3 + sCheck.Length < text.Length ? text.Substring(endOf3 + sCheck.Length, 1) : " ";

                            if ( cLr == " "  &&  cRr == " ")  // the last character must be a blank...
                                isInjection = true;                                                  
                            break;

                        default :
                            // A word counts only whole, so "Richard" is no "char"; the comment marks always count.
                            if (!char.IsLetter(sCheck[0]) || System.Text.RegularExpressions.Regex.IsMatch(text, @"\b" + sCheck + @"\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                                isInjection = true;
                            break;
                    }
                }
            }             

            return isInjection;
        }

        /// <summary>
        /// Replaces each sqlReplace entry by its counterpart in with, one entry at a time over the
        /// whole text, in array order. A value that contains only quotes is simply doubled, so it's
        /// becomes it''s. The capacity of three times the input length is only the builder's
        /// starting size, and a null input throws at raw.Length.
        /// </summary>
        public static string EscapeLikeValue(string raw)
        {
            StringBuilder result = new StringBuilder(raw.Length * 3);
            result.Append(raw);

            for (int i = 0; i < sqlReplace.Length; i++)
            {
                result.Replace(sqlReplace[i], with[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// Returns the insert- or update-command according to the edit mode.
        /// </summary>
        public virtual string SqlCommand
        {
            // Returns an empty string in EditModeNone, SqlInsert in add mode and SqlUpdate
            // otherwise. SqlUpdate itself is empty when no field changed, so an empty result can
            // also come from update mode.
            get
            {
                if (EditMode == enuEditModes.EditModeNone)
                {
                    return "";
                }
                if (EditMode == enuEditModes.EditModeAdd)
                {
                    return SqlInsert;
                }
                return SqlUpdate;
            }
        }

        /// <summary>
        /// Returns the delete-command for the current record.
        /// </summary>
        public virtual string SqlDelete
        {
            get
            {
                // The table name is followed by the key condition from SqlWhere, which brings its
                // own leading blank.
                return string.Format("DELETE FROM {0}{1}", Tablename, SqlWhere);
            }
        }

        /// <summary>
        /// Returns the insert-command for the current record.
        /// </summary>
        public virtual string SqlInsert
        {
            get
            {
                // Two passes with the same filter build the column list and the value list, so
                // they line up by position; changing the condition in only one loop would pair
                // values with the wrong columns. For table T with an auto-increment ID, Name and
                // Qty on SQL Server the result is INSERT INTO T ([Name],[Qty]) VALUES (n,q), where
                // n and q are the CSqlVal renderings.
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append(string.Format("INSERT INTO {0} (", Tablename));

                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (!_arrFields[i].ReadOnly && _arrFields[i].Val != null && !Convert.IsDBNull(_arrFields[i].Val))
                    {
                        if (mDatabaseType == DataHandler.SupportedDatabases.MySql)
                        {
                            sbSql.Append(string.Format("`{0}`,", _arrFields[i].Fieldname));
                        }
                        else if (mDatabaseType == DataHandler.SupportedDatabases.Oracle)
                        {
                            sbSql.Append(string.Format("{0},", _arrFields[i].Fieldname));
                        }
                        else
                        {
                            sbSql.Append(string.Format("[{0}],", _arrFields[i].Fieldname));
                        }
                    }
                }
                // Drops the comma after the last column name.
                sbSql.Remove(sbSql.Length - 1, 1);
                sbSql.Append(") VALUES (");

                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (!_arrFields[i].ReadOnly && _arrFields[i].Val != null && !Convert.IsDBNull(_arrFields[i].Val))
                    {
                        // sVal already includes its trailing comma, so SqlValidate receives the
                        // comma along with the value.
                        string sVal = string.Format("{0},", DataHandler.CSqlVal(_arrFields[i].Val, _arrFields[i].TypeCode, mDatabaseType));
                        if (mbUseSqlValidation)
                        {
                            switch (_arrFields[i].TypeCode)
                            {
                                case DataTypes.enuPeldaTix.BooleanField:
                                case DataTypes.enuPeldaTix.NumberField:
                                case DataTypes.enuPeldaTix.NumberFieldMin0:
                                case DataTypes.enuPeldaTix.CurrencyField:
                                case DataTypes.enuPeldaTix.CurrencyFieldMin0:
                                case DataTypes.enuPeldaTix.IntegerField:
                                case DataTypes.enuPeldaTix.TaxField:
                                case DataTypes.enuPeldaTix.TaxFieldMin0:
                                case DataTypes.enuPeldaTix.TaxFieldMax0:
                                case DataTypes.enuPeldaTix.DateField:
                                case DataTypes.enuPeldaTix.AllowNullDateField:
                                case DataTypes.enuPeldaTix.TimeField:
                                case DataTypes.enuPeldaTix.DateTimeField:
                                case DataTypes.enuPeldaTix.GuidField:
                                    break;
                                default:
                                    sVal = SQLExtensions.SqlValidate(sVal);
                                    break;
                            }
                        }
                        sbSql.Append(sVal);
                    }
                }
                // Drops the comma after the last value before the list is closed.
                sbSql.Remove(sbSql.Length - 1, 1);
                sbSql.Append(")");
                return sbSql.ToString();
            }
        }

        /// <summary>
        /// Returns the update-command for all changed fields of the current record.
        /// </summary>
        public virtual string SqlUpdate
        {
            get
            {
                // SET lists each non-read-only field with ValChanged set, and key fields only when
                // _bCanChangePrimaryKey allows. WHERE lists every key field with its Val, the
                // value loaded with the record. The UPDATE prefix is written only with the first
                // SET entry, so when nothing changed the builder stays empty and the property
                // returns an empty string.
                StringBuilder sbSet = new StringBuilder("");
                StringBuilder sbWhere = new StringBuilder("");

                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (!_arrFields[i].ReadOnly && _arrFields[i].ValChanged
                        && (!_arrFields[i].PrimaryKey || _bCanChangePrimaryKey))
                    {
                        if (sbSet.Length == 0)
                        {
                            sbSet.Append(string.Format("UPDATE {0} SET ", Tablename));
                        }
                        if (mDatabaseType == DataHandler.SupportedDatabases.Oracle)
                        {
                            sbSet.Append(string.Format("{0}=", _arrFields[i].Fieldname));
                        }
                        else if (mDatabaseType == DataHandler.SupportedDatabases.MySql)
                        {
                            sbSet.Append(string.Format("`{0}`=", _arrFields[i].Fieldname));
                        }
                        else
                        {
                            sbSet.Append(string.Format("[{0}]=", _arrFields[i].Fieldname));
                        }

                        //a changed key uses its new value
                        object oVal = _arrFields[i].PrimaryKey ? _arrFields[i].NewKeyVal : _arrFields[i].Val;
                        string sVal = string.Format("{0},", DataHandler.CSqlVal(oVal, _arrFields[i].TypeCode, mDatabaseType));
                        if (mbUseSqlValidation)
                        {
                            switch (_arrFields[i].TypeCode)
                            {
                                case DataTypes.enuPeldaTix.BooleanField:
                                case DataTypes.enuPeldaTix.NumberField:
                                case DataTypes.enuPeldaTix.NumberFieldMin0:
                                case DataTypes.enuPeldaTix.CurrencyField:
                                case DataTypes.enuPeldaTix.CurrencyFieldMin0:
                                case DataTypes.enuPeldaTix.IntegerField:
                                case DataTypes.enuPeldaTix.TaxField:
                                case DataTypes.enuPeldaTix.TaxFieldMin0:
                                case DataTypes.enuPeldaTix.TaxFieldMax0:
                                case DataTypes.enuPeldaTix.DateField:
                                case DataTypes.enuPeldaTix.AllowNullDateField:
                                case DataTypes.enuPeldaTix.TimeField:
                                case DataTypes.enuPeldaTix.DateTimeField:
                                case DataTypes.enuPeldaTix.GuidField:
                                    break;
                                default:
                                    sVal = SQLExtensions.SqlValidate(sVal);
                                    break;
                            }
                        }
                        sbSet.Append(sVal);
                    }

                    // Key fields always join the WHERE list, in field order, whether they were
                    // changed or not.
                    if (_arrFields[i].PrimaryKey)
                    {
                        if (sbWhere.Length == 0)
                        {
                            sbWhere.Append(" WHERE ");
                        }
                        else
                        {
                            sbWhere.Append(" AND ");
                        }
                        // The condition uses Val, so after a key change held in NewKeyVal it still
                        // targets the stored row.
                        sbWhere.Append(string.Format("{0}={1}", _arrFields[i].Fieldname, DataHandler.CSqlVal(_arrFields[i].Val, _arrFields[i].TypeCode, mDatabaseType)));
                    }
                }

                // Strips the comma after the last SET value; the EndsWith test guards the case of
                // an empty builder.
                if (sbSet.ToString().EndsWith(","))
                {
                    sbSet.Remove(sbSet.Length - 1, 1);
                }
                if (sbSet.Length != 0)
                {
                    return sbSet.ToString() + sbWhere.ToString();
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the where-clause for the primary key of the current record.
        /// </summary>
        public virtual string SqlWhere
        {
            get
            {
                // Builds " WHERE k1=v1 AND k2=v2" over every key field in field order, with each
                // value rendered by CSqlVal for mDatabaseType. A table without key fields gives an
                // empty string, and SqlDelete appends that as it is.
                StringBuilder sbWhere = new StringBuilder("");

                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (_arrFields[i].PrimaryKey)
                    {
                        if (sbWhere.Length == 0)
                        {
                            sbWhere.Append(" WHERE ");
                        }
                        else
                        {
                            sbWhere.Append(" AND ");
                        }

                        // Field names here are written without quoting for every database type,
                        // unlike the SET and column lists.
                        string sCondition = string.Format("{0}={1}", _arrFields[i].Fieldname, DataHandler.CSqlVal(_arrFields[i].Val, _arrFields[i].TypeCode, mDatabaseType));
                        if (mbUseSqlValidation)
                        {
                            switch (_arrFields[i].TypeCode)
                            {
                                case DataTypes.enuPeldaTix.BooleanField:
                                case DataTypes.enuPeldaTix.NumberField:
                                case DataTypes.enuPeldaTix.NumberFieldMin0:
                                case DataTypes.enuPeldaTix.CurrencyField:
                                case DataTypes.enuPeldaTix.CurrencyFieldMin0:
                                case DataTypes.enuPeldaTix.IntegerField:
                                case DataTypes.enuPeldaTix.TaxField:
                                case DataTypes.enuPeldaTix.TaxFieldMin0:
                                case DataTypes.enuPeldaTix.TaxFieldMax0:
                                case DataTypes.enuPeldaTix.DateField:
                                case DataTypes.enuPeldaTix.AllowNullDateField:
                                case DataTypes.enuPeldaTix.TimeField:
                                case DataTypes.enuPeldaTix.DateTimeField:
                                case DataTypes.enuPeldaTix.GuidField:
                                    break;
                                default:
                                    sCondition = SQLExtensions.SqlValidate(sCondition);
                                    break;
                            }
                        }
                        sbWhere.Append(sCondition);
                    }
                }
                return sbWhere.ToString();
            }
        }
        #endregion

        #region SetupObjects
        /// <summary>
        /// Sets max. length for a text-element according to the appropriate field.
        /// </summary>
        /// <param name="frmX">Form</param>
        public void SetupForm(Form frmX)
        {
            // Visits only the form's top-level controls; SetupControl descends into containers.
            foreach (Control ctlX in frmX.Controls)
            {
                SetupControl(ctlX);
            }
        }

        /// <summary>
        /// Sets max. length for a text-element according to the appropriate field.
        /// </summary>
        /// <param name="ctlX">Control</param>
        public void SetupControl(Control ctlX)
        {
            // Adapts controls to the field definitions. Combo, text, calc and multi-line controls
            // get MaxLength (unless it is -1) and the TypeCode converted by
            // DataHandler.CSDType2Int; date pickers get their null-input setting from AllowNull.
            // Names missing from the table are skipped without a message, because FieldIndex is
            // called without reporting. Check boxes, combi boxes and track bars are left
            // untouched.
            try
            {
                if (ScreenHandler.IsContainerControl(ctlX))
                {
                    foreach (Control c in ctlX.Controls)
                    {
                        SetupControl(c);
                    }
                }
                else
                {
                    int iIndex;
                    switch (ctlX.GetType().Name)
                    {
                        case "SDComboBox":
                            SDComboBox m_Combo = ctlX as SDComboBox;
                            if (m_Combo.DataField.Length > 0)
                            {
                                iIndex = FieldIndex(m_Combo.DataField);
                                if (iIndex != -1)
                                {
                                    if (_arrFields[iIndex].MaxLength != -1)
                                    {
                                        m_Combo.MaxLength = _arrFields[iIndex].MaxLength;
                                    }
                                    m_Combo.TypeCode = DataHandler.CSDType2Int(_arrFields[iIndex].TypeCode);
                                }
                            }
                            break;

                        case "SDTextBox":
                            SDTextBox m_Text = ctlX as SDTextBox;
                            if (m_Text.DataField.Length > 0)
                            {
                                iIndex = FieldIndex(m_Text.DataField);
                                if (iIndex != -1)
                                {
                                    if (_arrFields[iIndex].MaxLength != -1)
                                    {
                                        m_Text.MaxLength = _arrFields[iIndex].MaxLength;
                                    }
                                    m_Text.TypeCode = DataHandler.CSDType2Int(_arrFields[iIndex].TypeCode);
                                }
                            }
                            break;

                        case "SDCalcEdit":
                            SDCalcEdit m_Calc = ctlX as SDCalcEdit;
                            if (m_Calc.DataField.Length > 0)
                            {
                                iIndex = FieldIndex(m_Calc.DataField);
                                if (iIndex != -1)
                                {
                                    if (_arrFields[iIndex].MaxLength != -1)
                                    {
                                        m_Calc.MaxLength = _arrFields[iIndex].MaxLength;
                                    }
                                    m_Calc.TypeCode = DataHandler.CSDType2Int(_arrFields[iIndex].TypeCode);
                                }
                            }
                            break;

                        case "SDMultiLineTextBox":
                            SDMultiLineTextBox m_Multi = ctlX as SDMultiLineTextBox;
                            if (m_Multi.DataField.Length > 0)
                            {
                                iIndex = FieldIndex(m_Multi.DataField);
                                if (iIndex != -1)
                                {
                                    if (_arrFields[iIndex].MaxLength != -1)
                                    {
                                        m_Multi.MaxLength = _arrFields[iIndex].MaxLength;
                                    }
                                    m_Multi.TypeCode = DataHandler.CSDType2Int(_arrFields[iIndex].TypeCode);
                                }
                            }
                            break;
                        case "SDDateTimePicker":
                            ZallaFen.Controls.SDDateTimePicker bf = ctlX as ZallaFen.Controls.SDDateTimePicker;
                            if (bf.DataField.Length > 0)  //if text-field contains a db-field-entry...
                            {
                                iIndex = FieldIndex(bf.DataField);         //...then get the index of the field
                                if (iIndex != -1)                         //...if the field really exists in the db...
                                {
                                    // DisplayAtControl later reads this setting to decide whether
                                    // an empty value clears the picker and whether DateTime is
                                    // also set.
                                    if (!_arrFields[iIndex].AllowNull)             //...if field is not allow null...
                                    {
                                        bf.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
                                    }
                                    else
                                    {
                                        bf.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
                                    }      
                                }
                            }
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
