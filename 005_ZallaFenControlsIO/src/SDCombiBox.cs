/*
 * Pairs a code text box (txtNo) with a DevExpress lookup list (cmbReferences), so typing a code
 * selects the matching list row and picking a row writes its value-member back as the code. The
 * DataSource, DisplayMember and ValueMember setters pass settings to the lookup and call
 * SetupDataSource, which builds columns once and shows only the display member. Each change to the
 * code text runs ForceSetValue, which scans rows until the value-member matches and then raises
 * Text_Changed. The lookup's text handler writes the code back only while the list has focus, and
 * ForceSetValue skips its search in exactly that case, so the two handlers do not feed each other.
 * ArrangeControls splits the width by the SizeCombo percentage on every resize, and the row count,
 * column count and data menu handle only a DataTable source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;

namespace ZallaFen.Controls.IO
{
    public class SDCombiBox : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Raised only by ForceSetValue when it runs from txtNo's TextChanged handler; the public
        /// parameterless ForceSetValue does not raise it.
        /// </summary>
        public event EventHandler Text_Changed;

        private DevExpress.XtraEditors.TextEdit txtNo;
        private DevExpress.XtraEditors.LookUpEdit cmbReferences;
        /// <summary>
        /// Last value given to DataSource. SetupDataSource, SelectFirstItem and the count
        /// properties test it for null, while the counts read the source type from the lookup
        /// itself.
        /// </summary>
        private object objDataSource = null;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private ContextMenuStrip cmnuDropDown;
        private ToolStripMenuItem tsMenuItemShowData;
        private IContainer components;

        public SDCombiBox()
        {
            InitializeComponent();
            ArrangeControls();
            this.cmbReferences.Properties.NullText = "";
        }

        private string msDataField = "";
        /// <summary>
        /// Percentage of the control's width that ArrangeControls gives to the lookup before its
        /// fixed 10-pixel deduction; the default is 90.
        /// </summary>
        private UInt16 miSizeCombo = 90;
        /// <summary>
        /// Read by InitLayout and OnParentFontChanged to decide whether the parent's font is copied
        /// in.
        /// </summary>
        private bool mbUseParentFont = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Exposes the inner editor directly, so changes made through it do not run SetupDataSource
        /// or ArrangeControls.
        /// </summary>
        public LookUpEdit LookUpEdit
        {
            get { return cmbReferences; }
        }

        [Description("get/set Use Fornt From Parent - default true")]
        public bool UseParentFont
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

        public TextEdit TextBox
        {
            get
            {
                return txtNo;
            }
        }

        [Description("Reference to a field i.g. in a database-table")]
        public string DataField
        {
            get
            {
                return msDataField;
            }
            set
            {
                msDataField = value;
            }
        }

        public object DataSource
        {
            get
            {
                return cmbReferences.Properties.DataSource;
            }
            set
            {
                // The field is stored first because SetupDataSource returns early while
                // objDataSource is null; the lookup gets the source and is initialized before
                // columns are built from it.
                this.objDataSource = value;
                cmbReferences.Properties.DataSource = value;
                cmbReferences.Properties.ForceInitialize();
                SetupDataSource();
            }
        }

        public UInt16 SizeCombo
        {
            get
            {
                return miSizeCombo;
            }
            set
            {
                miSizeCombo = value;
                ArrangeControls();
            }
        }

        public string DisplayMember
        {
            get
            {
                return this.cmbReferences.Properties.DisplayMember;
            }
            set
            {
                this.cmbReferences.Properties.DisplayMember = value;
                // SetupDataSource only acts while the lookup has no columns, so changing
                // DisplayMember after columns exist does not change which column is visible.
                SetupDataSource();
            }
        }

        public string DisplayText
        {
            get
            {
                return cmbReferences.Text;
            }
        }

        public bool ReadOnly
        {
            // The getter reports only txtNo's state, while the setter applies the value to both
            // editors.
            get
            {
                return txtNo.Properties.ReadOnly;
            }
            set
            {
                this.txtNo.Properties.ReadOnly = value;
                this.cmbReferences.Properties.ReadOnly = value;
            }
        }

        /// <summary>
        /// Declared without override, so it hides Control.Enabled; code holding the control as a
        /// Control reaches the base property. The getter reads txtNo.Properties.Enabled, while the
        /// setter sets each editor's Enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return txtNo.Properties.Enabled;
            }
            set
            {
                this.txtNo.Enabled = value;
                this.cmbReferences.Enabled = value;
            }
        }

        /// <summary>
        /// The code lives in txtNo; setting it fires txtNo_TextChanged, which re-selects the
        /// matching list row and raises Text_Changed.
        /// </summary>
        public override string Text
        {
            get
            {
                return this.txtNo.Text;
            }
            set
            {
                this.txtNo.Text = value;
            }
        }

        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Each editor receives the same font so both halves render alike.
                base.Font = value;
                this.TextBox.Font = base.Font;
                this.LookUpEdit.Font = base.Font;
            }
        }

        public string ValueMember
        {
            get
            {
                return this.cmbReferences.Properties.ValueMember;
            }
            set
            {
                this.cmbReferences.Properties.ValueMember = value;
                SetupDataSource();
            }
        }

        public bool TextBox_Focused
        {
            get
            {
                // EditorContainsFocus also counts focus held by the editor's inner parts, not only
                // the editor itself.
                if (txtNo.Focused || (txtNo.EditorContainsFocus))
                    return true;
                return false;
            }
        }

        public bool ComboBox_Focused
        {
            get
            {
                if (cmbReferences.Focused || (cmbReferences.EditorContainsFocus))
                    return true;
                return false;
            }
        }

        public bool Modified
        {
            get
            {
                // This is true when either editor is modified, while the setter sets both
                // editors.
                return txtNo.IsModified || cmbReferences.IsModified;
            }
            set
            {
                this.txtNo.IsModified = value;
                this.cmbReferences.IsModified = value;
            }
        }

        public LookUpColumnInfoCollection Columns
        {
            get
            {
                return this.cmbReferences.Properties.Columns;
            }
        }

        public int DataSource_ItemCount
        {
            get
            {
                int iReturn = 0;

                if (objDataSource != null)
                {
                    // The type is matched by its simple name, so only a DataTable gives a count;
                    // any other source yields 0, which makes ForceSetValue find nothing and
                    // SelectFirstItem do nothing.
                    switch (this.cmbReferences.Properties.DataSource.GetType().Name)
                    {
                        case "DataTable":
                            iReturn = ((System.Data.DataTable)this.cmbReferences.Properties.DataSource).Rows.Count;
                            break;
                    }
                }

                return iReturn;
            }
        }

        public int DataSource_ColumnCount
        {
            get
            {
                int iReturn = 0;

                if (objDataSource != null)
                {
                    switch (this.cmbReferences.Properties.DataSource.GetType().Name)
                    {
                        case "DataTable":
                            iReturn = ((System.Data.DataTable)this.cmbReferences.Properties.DataSource).Columns.Count;
                            break;
                    }
                }

                return iReturn;
            }
        }

        private void InitializeComponent()
        {
            this.txtNo = new DevExpress.XtraEditors.TextEdit();
            this.cmbReferences = new DevExpress.XtraEditors.LookUpEdit();
            this.cmnuDropDown = new System.Windows.Forms.ContextMenuStrip();
            this.tsMenuItemShowData = new System.Windows.Forms.ToolStripMenuItem();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.txtNo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbReferences.Properties)).BeginInit();
            this.cmnuDropDown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtNo
            // 
            this.txtNo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.txtNo.Location = new System.Drawing.Point(0, 0);
            this.txtNo.Name = "txtNo";
            this.txtNo.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNo.Properties.Appearance.Options.UseFont = true;
            this.txtNo.Size = new System.Drawing.Size(32, 21);
            this.txtNo.TabIndex = 0;
            this.txtNo.TextChanged += new System.EventHandler(this.txtNo_TextChanged);
            // 
            // cmbReferences
            // 
            this.cmbReferences.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbReferences.Location = new System.Drawing.Point(37, 0);
            this.cmbReferences.Name = "cmbReferences";
            this.cmbReferences.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.cmbReferences.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbReferences.Properties.Appearance.Options.UseFont = true;
            this.cmbReferences.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbReferences.Properties.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.F11);
            this.cmbReferences.Properties.ContextMenuStrip = this.cmnuDropDown;
            this.cmbReferences.Size = new System.Drawing.Size(259, 21);
            this.cmbReferences.TabIndex = 1;
            this.cmbReferences.TextChanged += new System.EventHandler(this.cmbReferences_SelectedValueChanged);
            // 
            // cmnuDropDown
            // 
            this.cmnuDropDown.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMenuItemShowData});
            this.cmnuDropDown.Name = "cmnuPanel";
            this.cmnuDropDown.Size = new System.Drawing.Size(188, 26);
            // 
            // tsMenuItemShowData
            // 
            this.tsMenuItemShowData.Name = "tsMenuItemShowData";
            this.tsMenuItemShowData.Size = new System.Drawing.Size(187, 22);
            this.tsMenuItemShowData.Text = "Datenquelle anzeigen";
            this.tsMenuItemShowData.Click += new System.EventHandler(this.tsMenuItemShowData_Click);
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Controls.Add(this.txtNo);
            this.panelControl1.Controls.Add(this.cmbReferences);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(296, 21);
            this.panelControl1.TabIndex = 2;
            // 
            // SDCombiBox
            // 
            this.Controls.Add(this.panelControl1);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "SDCombiBox";
            this.Size = new System.Drawing.Size(296, 21);
            this.Resize += new System.EventHandler(this.SDCombiBox_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.txtNo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbReferences.Properties)).EndInit();
            this.cmnuDropDown.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void tsMenuItemShowData_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the selection dialog over the parent form only for a DataTable source; any
                // exception from the dialog is swallowed.
                if (this.DataSource != null && this.ParentForm != null)
                {
                    string sDataSourceType = this.cmbReferences.Properties.DataSource.GetType().Name;
                    switch (sDataSourceType)
                    {
                        case "DataTable":
                            SDSelectResult.frmSelectResult.ShowSelectDialog((System.Data.DataTable)this.cmbReferences.Properties.DataSource, this.ParentForm);
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the parent's family, size and style into a new Font, then sizes the height to the
        /// text box plus twice the vertical margin. With Margin 1 on every side (Vertical 2) and a
        /// 21-pixel text box the control becomes 25 high, and ArrangeControls then gives the
        /// editors 25 - 4 = 21.
        /// </summary>
        protected override void InitLayout()
        {
            base.InitLayout();
            if (this.Parent != null)
                if (mbUseParentFont)
                    this.Font = new Font(Parent.Font.FontFamily, Parent.Font.Size, Parent.Font.Style);

            this.Height = txtNo.Height + this.Margin.Vertical * 2;
        }

        /// <summary>
        /// Repeats the InitLayout font copy and height rule whenever the parent's font changes,
        /// provided UseParentFont is set.
        /// </summary>
        protected override void OnParentFontChanged(EventArgs e)
        {
            base.OnParentFontChanged(e);
            if (mbUseParentFont)
                this.Font = new Font(this.Parent.Font.FontFamily, Parent.Font.Size, Parent.Font.Style);
            this.Height = txtNo.Height + this.Margin.Vertical * 2;
        }

        /// <summary>
        /// Wired to the lookup's TextChanged. It writes the selected row's value-member into txtNo
        /// only while the list has focus, that is, when the user is choosing; row changes made by
        /// ForceSetValue happen without list focus and leave txtNo alone.
        /// </summary>
        private void cmbReferences_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.ComboBox_Focused && this.cmbReferences.SelectedText != null)
                this.txtNo.Text = Convert.ToString(cmbReferences.GetColumnValue(this.ValueMember));
        }

        /// <summary>
        /// Every change to the code runs the search, including a Text set in code, SelectFirstItem
        /// and writes from the lookup handler.
        /// </summary>
        private void txtNo_TextChanged(object sender, EventArgs e)
        {
            ForceSetValue(e);
        }

        /// <summary>
        /// Re-selects the list row for the current code without raising Text_Changed.
        /// </summary>
        public void ForceSetValue()
        {
            this.ForceSetValue(null);
        }

        /// <summary>
        /// Re-selects the list entry whose value-member text equals the trimmed code, then raises
        /// Text_Changed. It is skipped while the list has focus, so a code written back by
        /// cmbReferences_SelectedValueChanged does not start a second search. Exceptions are
        /// swallowed.
        /// </summary>
        private void ForceSetValue(EventArgs e)
        {
            try
            {
                if (!this.ComboBox_Focused)
                {
                    // Enabled and ReadOnly are saved so the finally block can restore them after
                    // the search runs with the editor enabled and editable inside
                    // BeginUpdate/EndUpdate.
                    bool boOldEnableValue = cmbReferences.Enabled;
                    bool boOldReadOnlyValue = cmbReferences.Properties.ReadOnly;
                    cmbReferences.Properties.BeginUpdate();
                    cmbReferences.Enabled = true;
                    cmbReferences.Properties.ReadOnly = false;

                    bool boIsRecordFound = false;
                    try
                    {
                        // Clearing first leaves nothing selected when the source has no rows,
                        // since the loop then runs zero times.
                        cmbReferences.ItemIndex = -1;
                        // Linear scan that moves ItemIndex row by row; a match on row 499 of 500
                        // sets ItemIndex 500 times. The comparison is exact string equality
                        // against the trimmed code, so " 42 " matches a value 42 but "042" does
                        // not. A null value-member throws, which ends the search as not found.
                        for (int i = 0; i < DataSource_ItemCount; i++)
                        {
                            cmbReferences.ItemIndex = i;
                            if (cmbReferences.GetColumnValue(this.ValueMember).ToString() == this.txtNo.Text.Trim())
                            {
                                boIsRecordFound = true;
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Without a match nothing stays selected, instead of the last row the scan
                        // visited.
                        if (!boIsRecordFound)
                            cmbReferences.ItemIndex = -1;

                        cmbReferences.Enabled = boOldEnableValue;
                        cmbReferences.Properties.ReadOnly = boOldReadOnlyValue;
                        cmbReferences.Properties.EndUpdate();
                    }
                }
                // A null e marks a call from the public overload, which does not notify listeners.
                if (e != null)
                {
                    if(this.Text_Changed!=null)
                        this.Text_Changed(this, e);
                }
            }
            catch (Exception)
            {
            }
        }

        private void SDCombiBox_SizeChanged(object sender, EventArgs e)
        {
            ArrangeControls();
        }

        private void SDCombiBox_Resize(object sender, EventArgs e)
        {
            ArrangeControls();
        }

        private void panelControl1_Resize(object sender, EventArgs e)
        {
            ArrangeControls();
        }

        /// <summary>
        /// Worked example with Width 296 and SizeCombo 90: the lookup gets 296*90/100 - 10 = 256
        /// (integer division), the text box 296 - 256 - 5 = 35 from left 1, and the lookup starts
        /// at 1 + 35 + 3 = 39. Heights are the control height minus twice the vertical margin, and
        /// any exception is swallowed.
        /// </summary>
        private void ArrangeControls()
        {
            try
            {
                this.cmbReferences.Width = this.Width * miSizeCombo / 100 - 10;
                this.txtNo.Left = 1;
                this.txtNo.Width = this.Width - this.cmbReferences.Width - 5;

                this.cmbReferences.Left = this.txtNo.Left + this.txtNo.Width + 3;
                this.txtNo.Top = 1;
                this.cmbReferences.Top = 1;
                this.txtNo.Height = this.Height - this.Margin.Vertical * 2;
                this.cmbReferences.Height = this.txtNo.Height;
            }
            catch
            { }
        }

        /// <summary>
        /// Builds columns once, only while none exist, DisplayMember is non-empty and a source is
        /// set. If PopulateColumns yields nothing, the fallback reads objDataSource as a DataTable
        /// and adds one column per table column, captioned with its name.
        /// </summary>
        private void SetupDataSource()
        {
            if (this.cmbReferences.Properties.Columns.Count == 0 && this.DisplayMember != "" && objDataSource != null)
            {
                bool boOldEnableValue = cmbReferences.Enabled;
                bool boOldReadOnlyValue = cmbReferences.Properties.ReadOnly;
                cmbReferences.Properties.BeginUpdate();
                cmbReferences.Enabled = true;
                cmbReferences.Properties.ReadOnly = false;
                this.cmbReferences.Properties.PopulateColumns();
                if (this.cmbReferences.Properties.Columns.Count == 0)
                {
                    System.Data.DataTable objData = (System.Data.DataTable)this.objDataSource;
                    for (int i = 0; i < objData.Columns.Count; i++)
                    {
                        LookUpColumnInfo lookUpColumnInfo = new LookUpColumnInfo();
                        lookUpColumnInfo.FieldName = objData.Columns[i].ColumnName;
                        lookUpColumnInfo.Caption = objData.Columns[i].ColumnName;
                        this.cmbReferences.Properties.Columns.Add(lookUpColumnInfo);
                    }
                }
                // Hides every column whose field differs from DisplayMember; with columns Id, Name
                // and City and DisplayMember Name, only Name stays visible.
                for (int i = 0; i < this.cmbReferences.Properties.Columns.Count; i++)
                {
                    if (this.cmbReferences.Properties.Columns[i].FieldName != this.DisplayMember)
                        this.cmbReferences.Properties.Columns[i].Visible = false;
                }
                cmbReferences.Enabled = boOldEnableValue;
                cmbReferences.Properties.ReadOnly = boOldReadOnlyValue;
                cmbReferences.Properties.EndUpdate();
            }
        }

        /// <summary>
        /// Sets the code to row 0's value-member, which through txtNo_TextChanged selects that row
        /// and raises Text_Changed.
        /// </summary>
        public void SelectFirstItem()
        {
            if (DisplayMember != "" && objDataSource != null && this.DataSource_ItemCount > 0)
            {
                this.Text = this.LookUpEdit.Properties.GetDataSourceValue(this.LookUpEdit.Properties.ValueMember, 0).ToString();
            }
        }

        public void SetColumnVisible(int iColumnIndex, bool boVisible)
        {
            // An index past the last column is ignored instead of throwing.
            if (iColumnIndex < this.cmbReferences.Properties.Columns.Count)
            {
                this.cmbReferences.Properties.Columns[iColumnIndex].Visible = boVisible;
            }
        }
        public void SetColumnVisible(int iColumnIndex)
        {
            this.SetColumnVisible(iColumnIndex, true);
        }
        public void SetColumnInVisible(int iColumnIndex)
        {
            this.SetColumnVisible(iColumnIndex, false);
        }

        public void SetColumnVisible(string sColumName, bool boVisible)
        {
            // Does nothing when the collection returns null for the name.
            if (this.cmbReferences.Properties.Columns[sColumName] != null)
            {
                this.cmbReferences.Properties.Columns[sColumName].Visible = boVisible;
            }
        }
        public void SetColumnVisible(string sColumName)
        {
            this.SetColumnVisible(sColumName, true);
        }
        public void SetColumnInVisible(string sColumName)
        {
            this.SetColumnVisible(sColumName, false);
        }

        public string GetColumnCaption(int iColumnIndex)
        {
            // Returns an empty caption when the collection returns null for the index.
            string sReturn = "";

            if (this.cmbReferences.Properties.Columns[iColumnIndex] != null)
            {
                sReturn = this.cmbReferences.Properties.Columns[iColumnIndex].Caption;
            }

            return sReturn;
        }
        public string GetColumnCaption(string sColumName)
        {
            string sReturn = "";

            // Returns an empty caption when the collection returns null for the name.
            if (this.cmbReferences.Properties.Columns[sColumName] != null)
            {
                sReturn = this.cmbReferences.Properties.Columns[sColumName].Caption;
            }

            return sReturn;
        }

        public void SetColumnCaption(string sColumName, string sCaption)
        {
            // The caption is left unchanged when no column has that name.
            if (this.cmbReferences.Properties.Columns[sColumName] != null)
            {
                this.cmbReferences.Properties.Columns[sColumName].Caption = sCaption;
            }
        }
        public void SetColumnCaption(int iColumnIndex, string sCaption)
        {
            if (this.cmbReferences.Properties.Columns[iColumnIndex] != null)
            {
                this.cmbReferences.Properties.Columns[iColumnIndex].Caption = sCaption;
            }
        }
    }
}
