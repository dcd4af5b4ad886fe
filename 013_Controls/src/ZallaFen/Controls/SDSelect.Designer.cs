namespace ZallaFen.Controls
{
    partial class SDSelect
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.cmbFields = new SDSelectComboBox();
            this.cmbCompare = new SDSelectComboBox();
            this.txtContent = new DevExpress.XtraEditors.TextEdit();
            this.cmbContent = new SDSelectComboBox();
            this.txtContentTo = new DevExpress.XtraEditors.TextEdit();
            this.datContent = new DevExpress.XtraEditors.DateEdit();
            this.datContentTo = new DevExpress.XtraEditors.DateEdit();
            this.cmbContent2 = new ZallaFen.Controls.IO.SDCheckedComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFields.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCompare.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtContent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbContent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtContentTo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContent.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContentTo.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContentTo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbContent2.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // cmbFields
            // 
            this.cmbFields.DataField = "";
            this.cmbFields.DataSource = null;
            this.cmbFields.DisplayMember = "";
            this.cmbFields.Location = new System.Drawing.Point(1, 1);
            this.cmbFields.MaxLength = 0;
            this.cmbFields.Name = "cmbFields";
            this.cmbFields.Properties.Appearance.Options.UseFont = true;
            this.cmbFields.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbFields.ReadOnly = false;
            this.cmbFields.Size = new System.Drawing.Size(278, 20);
            this.cmbFields.TabIndex = 3;
            this.cmbFields.TypeCode = 0;
            this.cmbFields.ValueMember = "";
            this.cmbFields.SelectedIndexChanged += new System.EventHandler(this.cmbFields_SelectedValueChanged);
            // 
            // cmbCompare
            // 
            this.cmbCompare.DataField = "";
            this.cmbCompare.DataSource = null;
            this.cmbCompare.DisplayMember = "";
            this.cmbCompare.Location = new System.Drawing.Point(1, 25);
            this.cmbCompare.MaxLength = 0;
            this.cmbCompare.Name = "cmbCompare";
            this.cmbCompare.Properties.Appearance.Options.UseFont = true;
            this.cmbCompare.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbCompare.ReadOnly = false;
            this.cmbCompare.Size = new System.Drawing.Size(75, 20);
            this.cmbCompare.TabIndex = 4;
            this.cmbCompare.TypeCode = 0;
            this.cmbCompare.ValueMember = "";
            this.cmbCompare.SelectedValueChanged += new System.EventHandler(this.cmbCompare_SelectedValueChanged);
            // 
            // txtContent
            // 
            this.txtContent.Location = new System.Drawing.Point(78, 25);
            this.txtContent.Name = "txtContent";
            this.txtContent.Properties.Appearance.Options.UseFont = true;
            this.txtContent.Size = new System.Drawing.Size(200, 20);
            this.txtContent.TabIndex = 0;
            // 
            // cmbContent
            // 
            this.cmbContent.DataField = "";
            this.cmbContent.DataSource = null;
            this.cmbContent.DisplayMember = "Caption";
            this.cmbContent.Location = new System.Drawing.Point(78, 25);
            this.cmbContent.MaxLength = 0;
            this.cmbContent.Name = "cmbContent";
            this.cmbContent.Properties.Appearance.Options.UseFont = true;
            this.cmbContent.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbContent.ReadOnly = false;
            this.cmbContent.Size = new System.Drawing.Size(200, 20);
            this.cmbContent.TabIndex = 1;
            this.cmbContent.TypeCode = 0;
            this.cmbContent.ValueMember = "ID";
            this.cmbContent.Visible = false;
            // 
            // txtContentTo
            // 
            this.txtContentTo.Location = new System.Drawing.Point(78, 25);
            this.txtContentTo.Name = "txtContentTo";
            this.txtContentTo.Properties.Appearance.Options.UseFont = true;
            this.txtContentTo.Size = new System.Drawing.Size(200, 20);
            this.txtContentTo.TabIndex = 2;
            // 
            // datContent
            // 
            this.datContent.EditValue = null;
            this.datContent.Location = new System.Drawing.Point(78, 25);
            this.datContent.Name = "datContent";
            this.datContent.Properties.Appearance.Options.UseFont = true;
            this.datContent.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.datContent.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.datContent.Size = new System.Drawing.Size(200, 20);
            this.datContent.TabIndex = 3;
            // 
            // datContentTo
            // 
            this.datContentTo.EditValue = null;
            this.datContentTo.Location = new System.Drawing.Point(78, 25);
            this.datContentTo.Name = "datContentTo";
            this.datContentTo.Properties.Appearance.Options.UseFont = true;
            this.datContentTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.datContentTo.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.datContentTo.Size = new System.Drawing.Size(200, 20);
            this.datContentTo.TabIndex = 3;
            // 
            // cmbContent2
            // 
            this.cmbContent2.DataBaseType = DataHandler.SupportedDatabases.MicrosoftSqlServer;
            this.cmbContent2.DataField = "";
            this.cmbContent2.DataSource = null;
            this.cmbContent2.DisplayMember = "Caption";
            this.cmbContent2.FormatString = "";
            this.cmbContent2.Location = new System.Drawing.Point(78, 25);
            this.cmbContent2.Name = "cmbContent2";
            this.cmbContent2.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbContent2.Properties.DisplayMember = "Caption";
            this.cmbContent2.Properties.ValueMember = "ID";
            this.cmbContent2.ReadOnly = false;
            this.cmbContent2.Size = new System.Drawing.Size(200, 20);
            this.cmbContent2.TabIndex = 5;
            this.cmbContent2.TypeCode = 0;
            this.cmbContent2.UseParentFont = true;
            this.cmbContent2.ValueMember = "ID";
            this.cmbContent2.ValuePraefix = "";
            this.cmbContent2.Visible = false;
            // 
            // SDSelect
            // 
            this.Controls.Add(this.cmbContent2);
            this.Controls.Add(this.cmbCompare);
            this.Controls.Add(this.cmbFields);
            this.Controls.Add(this.txtContentTo);
            this.Controls.Add(this.cmbContent);
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.datContentTo);
            this.Controls.Add(this.datContent);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "SDSelect";
            this.Size = new System.Drawing.Size(280, 48);
            this.Resize += new System.EventHandler(this.SDSelect_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.cmbFields.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbCompare.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtContent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbContent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtContentTo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContent.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContentTo.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.datContentTo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbContent2.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private SDSelectComboBox cmbFields;
        private SDSelectComboBox cmbCompare;
        private DevExpress.XtraEditors.TextEdit txtContent;
        private SDSelectComboBox cmbContent;
        private DevExpress.XtraEditors.TextEdit txtContentTo;
        private DevExpress.XtraEditors.DateEdit datContent;
        private DevExpress.XtraEditors.DateEdit datContentTo;
        private ZallaFen.Controls.IO.SDCheckedComboBox cmbContent2;
    }
}
