/*
 * A DevExpress combo box editor that fills its dropdown from a DataTable and lets callers select
 * an entry by value or by text. Setting DataSource or DisplayMember rebuilds the item list through
 * SetupItems. When both DisplayMember and ValueMember are set, each row becomes an
 * SDComboBoxItem4Input that pairs display text with a value; otherwise the row's field text is
 * added as a plain string. Setting Text goes through ComboLocate, which searches the items and, if
 * nothing matches, writes the raw value into EditValue and Text. Several steps force Enabled to
 * true and ReadOnly to false while they change items or selection, then restore the previous
 * values.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace ZallaFen
{
    /// <summary>
    /// Keeps its own data source and member names, and turns the source into Properties.Items
    /// whenever the source or the display member changes.
    /// </summary>
    public class SDComboBox4Input : ComboBoxEdit//業種入力のため
    {
        #region MyClass
        #endregion

        #region Declaration
        private int miTypeCode = 0;

        /// <summary>
        /// Column that supplies item text when DisplayMember is empty, and the fallback column for
        /// SelectedValue when the ValueMember column does not exist.
        /// </summary>
        private string msDataField = "";
        private string msDisplayMember = "";
        private string msValueMember = "";
        /// <summary>
        /// Only a source whose runtime type is named DataTable is read by ItemCount, SelectedValue
        /// and SetupItems; any other type leaves the item list empty.
        /// </summary>
        private object obDataSource = null;
        /// <summary>
        /// When true, SelectedValue returns EditValue directly and skips the data source lookup.
        /// </summary>
        private bool mbUseEditValueAsSelected = false;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repProperties;
        private System.ComponentModel.Container components = null;
        #endregion

        #region Constructor & Destructor
        public SDComboBox4Input() 
        {
            InitializeComponent();
            // SetupControl runs after InitializeComponent and replaces the editor's buttons with a
            // single Combo button on the right.
            SetupControl();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region publicMemberOverRides

        /// <summary>
        /// Also reports true when focus sits inside the editor's inner container, not only on the
        /// control itself; the Popup handler reads Focused on its sender and so reaches this
        /// override.
        /// </summary>
        public override bool Focused
        {
            get
            {
                if (base.Focused || base.EditorContainsFocus)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        protected override void BeginUpdate() //ListUpdate
        {
            base.BeginUpdate();
        }
        protected override void EndUpdate() //ListUpdate
        {
            base.EndUpdate();
        }
        /// <summary>
        /// Public wrappers for the protected BeginUpdate and EndUpdate that swallow any exception;
        /// callers should pair each BeginUpdate2 with an EndUpdate2.
        /// </summary>
        public void BeginUpdate2() //ListUpdate
        {
            try
            {
                base.BeginUpdate();
            }
            catch
            {
            }
        }

        public void EndUpdate2() //ListUpdate
        {
            try
            {
                base.EndUpdate();
            }
            catch
            {
            }
        }

        #endregion

        #region publicMember

        [System.ComponentModel.Description("get/set Referenziertes Datenbankfeld")]
        public string DataField
        {
            get
            {
                return this.msDataField;
            }
            set
            {
                this.msDataField = value;
            }
        }

        [System.ComponentModel.Description("get/set EditValue als SelectedValue verwenden")]
        public bool EditValueAsSelected
        {
            get
            {
                return this.mbUseEditValueAsSelected;
            }
            set
            {
                this.mbUseEditValueAsSelected = value;
            }
        }

        [System.ComponentModel.Description("get/set ReadOnly Eigenschaft")]
        public bool ReadOnly
        {
            get
            {
                return this.Properties.ReadOnly;
            }
            set
            {
                    this.Properties.ReadOnly = value;
            }
        }

        [System.ComponentModel.Description("get/set Max. Anzahl Zeichen")]
        public int MaxLength
        {
            get
            {
                return this.Properties.MaxLength;
            }
            set
            {
                // Values outside 1 to 32767 are ignored and the previous limit stays, so setting 0
                // or 40000 changes nothing.
                if (value > 0 && value <= 32767)
                {
                    this.Properties.MaxLength = value;
                }
            }
        }
        [System.ComponentModel.Description("get count of Items")]
        public int ItemCount
        {
            get
            {
                int iCount = 0;

                if (this.obDataSource == null)
                {
                    iCount = this.Properties.Items.Count;
                }
                else
                {
                    // The match is on the type's simple name, so a DataTable subclass with a
                    // different name yields a count of 0.
                    switch (obDataSource.GetType().Name)
                    {
                        case "DataTable":
                            iCount = ((DataTable)this.obDataSource).Rows.Count;
                            break;
                    }
                }
                return iCount;
            }
        }
        [System.ComponentModel.Description("get/set DataSource")]
        [System.ComponentModel.Browsable(false)]
        public object DataSource
        {
            get
            {
                return this.obDataSource;
            }
            set
            {
                // Stored before SetupItems runs, because SetupItems reads obDataSource rather than
                // the value passed in.
                this.obDataSource = value;

                if (value == null)
                {
                    this.Properties.Items.Clear();
                }
                else
                {
                    // DisplayMember takes priority; DataField is used only when DisplayMember is
                    // empty.
                    if (this.DisplayMember != "")
                    {
                        this.SetupItems(this.DisplayMember);
                    }
                    else
                    {
                        this.SetupItems(this.DataField);
                    }
                }
            }
        }
        [System.ComponentModel.Description("get/set DisplayMember")]
        public string DisplayMember
        {
            get
            {
                return this.msDisplayMember;
            }
            set
            {
                this.msDisplayMember = value;
                // Rebuilds the items at once, so ValueMember must already be set if the items are
                // to be value pairs.
                this.SetupItems(this.msDisplayMember);
            }
        }
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Enabled and ReadOnly are saved and forced open here, and ComboLocate saves and
                // restores them again inside; the outer restore must run last so the caller's
                // original state wins.
                bool enabled_old = this.Enabled;
                bool readonly_old = this.Properties.ReadOnly;

                this.Properties.BeginUpdate();
                this.Enabled = true;
                this.Properties.ReadOnly = false;

                // For example, Text = "A01" selects an item whose Value or display text is "A01";
                // with no match, or with a null or empty value, the string is kept as free text in
                // EditValue and Text.
                if (this.ComboLocate(value) == false)
                {
                    this.EditValue = value;
                    base.Text = value;
                }
                this.Enabled = enabled_old;
                this.Properties.ReadOnly = readonly_old;
                this.Properties.EndUpdate();
            }
        }
        [System.ComponentModel.Description("get/set ValueMember")]
        public string ValueMember
        {
            get
            {
                return this.msValueMember;
            }
            set
            {
                // Changing this alone does not rebuild the items; set it before DataSource or
                // DisplayMember so SetupItems can build value pairs.
                this.msValueMember = value;
            }
        }
        [System.ComponentModel.Description("get SelectedValue")]
        [System.ComponentModel.Browsable(false)]
        public object SelectedValue
        {
            get
            {
                if (this.mbUseEditValueAsSelected)
                {
                    return this.EditValue;
                }

                object sValue = null;

                DataTable dx = null;

                if (this.obDataSource != null)
                {
                    switch (this.obDataSource.GetType().Name)
                    {
                        case "DataTable":
                            dx = (DataTable)this.obDataSource;
                            break;
                    }
                }

                // Indexes Rows by SelectedIndex, relying on item i matching row i as SetupItems
                // builds them in row order.
                if (dx != null && this.SelectedIndex >= 0)
                {
                    // The ValueMember column is tried first; the DataField column is read only
                    // when that gives no value.
                    if (dx.Columns[this.ValueMember] != null)
                    {
                        if (dx.Rows[this.SelectedIndex][this.ValueMember] != null)
                        {
                            sValue = dx.Rows[this.SelectedIndex][this.ValueMember];
                        }
                    }

                    if (sValue == null && dx.Columns[this.DataField] != null)
                    {
                        if (sValue == null && dx.Rows[this.SelectedIndex][this.DataField] != null)
                        {
                            sValue = dx.Rows[this.SelectedIndex][this.DataField];
                        }
                    }
                }
                else
                {
                    // With no table or no selection, the value depends on the item count: with
                    // items present it comes from row 0 only when there is exactly one item, and
                    // otherwise it is null.
                    if (this.Properties.Items.Count > 0)
                    {
                        // For example, a one-row table with nothing selected still returns row 0's
                        // ValueMember value.
                        if (this.Properties.Items.Count == 1 && dx != null)
                        {
                            if (dx.Columns[this.ValueMember] != null)
                            {
                                sValue = dx.Rows[0][this.ValueMember];
                            }
                            else if (dx.Columns[this.DataField] != null)
                            {
                                sValue = dx.Rows[0][this.DataField];
                            }
                        }
                    }
                    else
                    {
                        // With an empty item list, the typed or assigned EditValue is returned.
                        if (this.EditValue != null)
                        {
                            sValue = this.EditValue;
                        }
                    }
                }

                return sValue;
            }
        }
        #endregion

        #region privateMember: ButtonsBehavior
        #endregion

        #region publicMember: ButtonsBehavior
        #endregion

        #region delegatesDelegateEvents
        #endregion

        /// <summary>
        /// Selects the first item that matches val and returns true; a null or empty val returns
        /// false without touching the selection.
        /// </summary>
        private bool ComboLocate(object val)
        {
            try
            {
                bool bFound = false;

                // DataHandler.CString turns the value into a string for the emptiness check and
                // for comparing plain items.
                if (!string.IsNullOrEmpty(DataHandler.CString(val)))
                {

                    bool enabled_old = this.Enabled;
                    bool readonly_old = this.Properties.ReadOnly;

                    this.Properties.BeginUpdate();
                    this.Enabled = true;
                    this.Properties.ReadOnly = false;


                    try
                    {
                        // The selection is cleared first, so a search that finds nothing leaves no
                        // item selected.
                        this.SelectedIndex = -1;
                        for (int i = 0; i < this.Properties.Items.Count; i++)
                        {
                            // Pair items match when val's string equals either the Value's string
                            // or the display Field; plain items are compared by their CString
                            // forms.
                            if (this.Properties.Items[i].GetType().Name.Contains("SDComboBoxItem"))
                            {
                                SDComboBoxItem4Input o = (SDComboBoxItem4Input)this.Properties.Items[i];

                                if (val.ToString() == o.Value.ToString() || val.ToString() == o.Field)
                                {
                                    bFound = true;
                                    this.SelectedIndex = i;
                                    break;
                                }
                            }
                            else
                            {
                                if (DataHandler.CString(this.Properties.Items[i]) == DataHandler.CString(val))
                                {
                                    bFound = true;
                                    this.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The finally block restores state even if the loop throws, and the outer
                        // catch turns any exception into a false result.
                        base.Enabled = enabled_old;
                        this.Properties.ReadOnly = readonly_old;
                        this.Properties.EndUpdate();
                    }
                }

                return bFound;
            }
            catch
            {
                return false;
            }
        }
        protected override void OnTextChanged(EventArgs e)
        {
            try
            {
                // Every text change marks the editor as modified, including changes made while
                // rebuilding items; SetupItems clears the flag afterwards.
                this.IsModified = true;
                base.OnTextChanged(e);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the first matching index or -1. Pair items are compared by Value only, not by
        /// display text; for example, with item Values "10" and "20", FindString("20") returns 1.
        /// </summary>
        public int FindString(string sValue)
        {
            int iIndex = -1;

            if (this.Properties.Items.Count > 0)
            {
                for (int i = 0; i < this.Properties.Items.Count; i++)
                {
                    if (this.Properties.Items[i].GetType().Name.Contains("SDComboBoxItem"))
                    {
                        SDComboBoxItem4Input o = (SDComboBoxItem4Input)this.Properties.Items[i];

                        if (sValue == o.Value.ToString())
                        {
                            return i;
                        }
                    }
                    else
                    {
                        if (sValue == this.Properties.Items[i].ToString())
                        {
                            return i;
                        }
                    }
                }
            }

            // Only when no item matches are the rows searched, by DisplayMember, or by ValueMember
            // when DisplayMember is empty; the index returned is a row index.
            if (this.obDataSource != null)
            {
                DataTable dx = (DataTable)this.obDataSource;

                for (int i = 0; i < dx.Rows.Count; i++)
                {
                    if (this.msDisplayMember != "")
                    {
                        if (dx.Rows[i][this.msDisplayMember].ToString() == sValue)
                        {
                            return i;
                        }
                    }
                    else
                    {
                        if (dx.Rows[i][this.msValueMember].ToString() == sValue)
                        {
                            return i;
                        }
                    }
                }
            }

            return iIndex;
        }
        private void SetupControl()
        {
            this.Properties.Buttons.Clear();

            // IsDefaultButton lets the editor's default button action open the dropdown from this
            // button.
            DevExpress.XtraEditors.Controls.EditorButton oB0 = new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo);
            oB0.IsDefaultButton = true;
            oB0.IsLeft = false;

            this.Properties.Buttons.Add(oB0);
        }

        /// <summary>
        /// Clears and refills Properties.Items from the data source; an empty sFieldName leaves the
        /// list empty.
        /// </summary>
        private void SetupItems(string sFieldName)
        {
            if (this.obDataSource != null)
            {
                bool enabled_old = this.Enabled;
                bool readonly_old = this.Properties.ReadOnly;

                this.Properties.BeginUpdate();
                this.Enabled = true;
                this.Properties.ReadOnly = false;

                this.Properties.Items.Clear();

                switch (this.obDataSource.GetType().Name)
                {
                    case "DataTable":
                        DataTable dx = (DataTable)this.obDataSource;

                        for (int i = 0; i < dx.Rows.Count; i++)
                        {
                            if (string.IsNullOrEmpty(sFieldName) == false)
                            {
                                if (dx.Rows[i][sFieldName] != null)
                                {
                                    // With both members set, each item carries the DisplayMember
                                    // text and the ValueMember value converted by CString;
                                    // otherwise only the text of sFieldName is added.
                                    if (string.IsNullOrEmpty(this.msDisplayMember) == false && string.IsNullOrEmpty(this.msValueMember) == false)
                                    {
                                        this.Properties.Items.Add(new SDComboBoxItem4Input(dx.Rows[i][this.msDisplayMember].ToString(), DataHandler.CString(dx.Rows[i][this.msValueMember])));
                                    }
                                    else
                                    {
                                        this.Properties.Items.Add(dx.Rows[i][sFieldName].ToString());
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                this.Enabled = enabled_old;
                this.Properties.ReadOnly = readonly_old;
                this.Properties.EndUpdate();
                // Clears any IsModified flag set while the list was rebuilt.
                this.IsModified = false;
            }
        }
        #region ComponentDesignerGeneratedInitializeComponent()

        //
        // InitializeComponent
        //
        private void InitializeComponent()
        {
            this.repProperties = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.repProperties)).BeginInit();
            this.SuspendLayout();
            //
            // repProperties
            //
            this.repProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
            this.repProperties.Name = "repProperties";
            ((System.ComponentModel.ISupportInitialize)(this.repProperties)).EndInit();
            this.ResumeLayout(false);
            this.Popup += new System.EventHandler(this.SDComboBox_Popup);

        }
        #endregion
        /// <summary>
        /// When the dropdown opens on a focused editor that holds a value and has no selected text,
        /// all text is selected so the next typed input replaces it.
        /// </summary>
        void SDComboBox_Popup(object sender, EventArgs e)
        {
            if(((Control)sender).Focused == false)
                return;

            if (!string.IsNullOrEmpty(DataHandler.CString(EditValue) )&& SelectedText.Length ==0)
                {
                this.SelectionStart = 0;
                this.SelectionLength = base.Text.Length;
            }
        }
    }

    /// <summary>
    /// Pairs display text (Field) with a value (Value); ToString returns the display text, so the
    /// dropdown shows Field.
    /// </summary>
    public class SDComboBoxItem4Input
    {
        #region fields

        /// <summary>
        /// Starts as an empty string, so Value.ToString() works on an item built with the
        /// parameterless constructor.
        /// </summary>
        private object oValue = "";
        private string msDescription = "";

        #endregion

        public SDComboBoxItem4Input()
        {
        }

        /// <summary>
        /// The display text comes first and the value second, matching the call in SetupItems.
        /// </summary>
        public SDComboBoxItem4Input(string Field, object Value)
        {
            this.oValue = Value;
            this.msDescription = Field;
        }


        public object Value
        {
            get
            {
                return this.oValue;
            }
            set
            {
                this.oValue = value;
            }
        }
        public string Field
        {
            get
            {
                return msDescription;
            }
            set
            {
                this.msDescription = value;
            }

        }
        public override string ToString()
        {
            return msDescription;
        }
    }
}
