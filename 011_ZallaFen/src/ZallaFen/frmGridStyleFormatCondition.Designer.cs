using System;

namespace ZallaFen
{
	public partial class frmGridStyleFormatCondition
	{
		#region Designer generated code
		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if ((components != null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem4 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem5 = new DevExpress.Utils.ToolTipTitleItem();
			DevExpress.Utils.SuperToolTip superToolTip6 = new DevExpress.Utils.SuperToolTip();
			DevExpress.Utils.ToolTipTitleItem toolTipTitleItem6 = new DevExpress.Utils.ToolTipTitleItem();
			this.btnCheck = new DevExpress.XtraEditors.SimpleButton();
			this.lstItems = new ZallaFen.Controls.IO.SDListBox();
			this.splitContainerControl = new DevExpress.XtraEditors.SplitContainerControl();
			this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
			this.tabPageFont = new DevExpress.XtraTab.XtraTabPage();
			this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
			this.btnShowMoreColorBack2 = new DevExpress.XtraEditors.SimpleButton();
			this.cmbFont = new DevExpress.XtraEditors.FontEdit();
			this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
			this.btnShowMoreColorBack1 = new DevExpress.XtraEditors.SimpleButton();
			this.colorEditForeColor = new DevExpress.XtraEditors.ColorEdit();
			this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
			this.btnShowMoreColorFront = new DevExpress.XtraEditors.SimpleButton();
			this.colorEditBackColor1 = new DevExpress.XtraEditors.ColorEdit();
			this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
			this.colorEditBackColor2 = new DevExpress.XtraEditors.ColorEdit();
			this.tabPageTextOptions = new DevExpress.XtraTab.XtraTabPage();
			this.pgrdItemTextOptions = new DevExpress.XtraVerticalGrid.PropertyGridControl();
			this.tabPageOptions = new DevExpress.XtraTab.XtraTabPage();
			this.pgrdItemOptions = new DevExpress.XtraVerticalGrid.PropertyGridControl();
			this.pchkFormatCompleteRow = new ZallaFen.Controls.IO.SDCheckBox();
			this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
			this.ptxtValue2 = new ZallaFen.Controls.IO.SDTextBox();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.ptxtValue1 = new ZallaFen.Controls.IO.SDTextBox();
			this.btnExpressionEditor = new DevExpress.XtraEditors.SimpleButton();
			this.lblExpression = new DevExpress.XtraEditors.LabelControl();
			this.ptxtExpression = new ZallaFen.Controls.IO.SDTextBox();
			this.cmbCondition = new ZallaFen.Controls.IO.SDComboBox();
			this.lblCondition = new DevExpress.XtraEditors.LabelControl();
			this.cmbColumns = new ZallaFen.Controls.IO.SDComboBox();
			this.lblColumn = new DevExpress.XtraEditors.LabelControl();
			this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
			this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
			((System.ComponentModel.ISupportInitialize)this.lstItems).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.splitContainerControl).BeginInit();
			this.splitContainerControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.xtraTabControl1).BeginInit();
			this.xtraTabControl1.SuspendLayout();
			this.tabPageFont.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.colorEditBackColor2.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.colorEditBackColor1.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.colorEditForeColor.Properties).BeginInit();
			this.tabPageTextOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.pgrdItemTextOptions).BeginInit();
			this.tabPageOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.pgrdItemOptions).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pchkFormatCompleteRow.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.ptxtValue2.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.ptxtValue1.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.ptxtExpression.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cmbCondition.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cmbColumns.Properties).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.cmbFont.Properties).BeginInit();
			this.SuspendLayout();
			// 
			// btnCheck
			// 
			this.btnCheck.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCheck.Location = new System.Drawing.Point(528, 420);
			this.btnCheck.Name = "btnCheck";
			this.btnCheck.Size = new System.Drawing.Size(75, 23);
			this.btnCheck.TabIndex = 3;
			this.btnCheck.Text = "Übernehmen";
			this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
			// 
			// lstItems
			// 
			this.lstItems.AutoItemSize = false;
			this.lstItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstItems.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Skinned;
			this.lstItems.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrackEx;
			this.lstItems.Location = new System.Drawing.Point(0, 0);
			this.lstItems.Name = "lstItems";
			this.lstItems.Size = new System.Drawing.Size(185, 402);
			this.lstItems.TabIndex = 0;
			this.lstItems.SelectedIndexChanged += new System.EventHandler(this.lstItems_SelectedIndexChanged);
			// 
			// splitContainerControl
			// 
			this.splitContainerControl.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.splitContainerControl.Location = new System.Drawing.Point(12, 12);
			this.splitContainerControl.Name = "splitContainerControl";
			// 
			// splitContainerControl.Panel1
			// 
			this.splitContainerControl.Panel1.Controls.Add(this.lstItems);
			this.splitContainerControl.Panel1.Text = "Panel1";
			// 
			// splitContainerControl.Panel2
			// 
			this.splitContainerControl.Panel2.Controls.Add(this.xtraTabControl1);
			this.splitContainerControl.Panel2.Controls.Add(this.pchkFormatCompleteRow);
			this.splitContainerControl.Panel2.Controls.Add(this.labelControl2);
			this.splitContainerControl.Panel2.Controls.Add(this.ptxtValue2);
			this.splitContainerControl.Panel2.Controls.Add(this.labelControl1);
			this.splitContainerControl.Panel2.Controls.Add(this.ptxtValue1);
			this.splitContainerControl.Panel2.Controls.Add(this.btnExpressionEditor);
			this.splitContainerControl.Panel2.Controls.Add(this.lblExpression);
			this.splitContainerControl.Panel2.Controls.Add(this.ptxtExpression);
			this.splitContainerControl.Panel2.Controls.Add(this.cmbCondition);
			this.splitContainerControl.Panel2.Controls.Add(this.lblCondition);
			this.splitContainerControl.Panel2.Controls.Add(this.cmbColumns);
			this.splitContainerControl.Panel2.Controls.Add(this.lblColumn);
			this.splitContainerControl.Panel2.Text = "Panel2";
			this.splitContainerControl.Size = new System.Drawing.Size(597, 402);
			this.splitContainerControl.SplitterPosition = 185;
			this.splitContainerControl.TabIndex = 0;
			this.splitContainerControl.Text = "splitContainerControl1";
			// 
			// xtraTabControl1
			// 
			this.xtraTabControl1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.xtraTabControl1.Location = new System.Drawing.Point(9, 225);
			this.xtraTabControl1.Name = "xtraTabControl1";
			this.xtraTabControl1.SelectedTabPage = this.tabPageFont;
			this.xtraTabControl1.Size = new System.Drawing.Size(391, 174);
			this.xtraTabControl1.TabIndex = 12;
			this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
								this.tabPageFont,
								this.tabPageTextOptions,
								this.tabPageOptions});
			// 
			// tabPageFont
			// 
			this.tabPageFont.Controls.Add(this.labelControl6);
			this.tabPageFont.Controls.Add(this.btnShowMoreColorBack2);
			this.tabPageFont.Controls.Add(this.cmbFont);
			this.tabPageFont.Controls.Add(this.labelControl3);
			this.tabPageFont.Controls.Add(this.btnShowMoreColorBack1);
			this.tabPageFont.Controls.Add(this.colorEditForeColor);
			this.tabPageFont.Controls.Add(this.labelControl4);
			this.tabPageFont.Controls.Add(this.btnShowMoreColorFront);
			this.tabPageFont.Controls.Add(this.colorEditBackColor1);
			this.tabPageFont.Controls.Add(this.labelControl5);
			this.tabPageFont.Controls.Add(this.colorEditBackColor2);
			this.tabPageFont.Name = "tabPageFont";
			this.tabPageFont.Size = new System.Drawing.Size(384, 145);
			this.tabPageFont.Text = "Schriftart";
			// 
			// labelControl6
			// 
			this.labelControl6.Location = new System.Drawing.Point(24, 22);
			this.labelControl6.Name = "labelControl6";
			this.labelControl6.Size = new System.Drawing.Size(45, 13);
			this.labelControl6.TabIndex = 0;
			this.labelControl6.Text = "Schriftart";
			// 
			// btnShowMoreColorBack2
			// 
			this.btnShowMoreColorBack2.Location = new System.Drawing.Point(279, 107);
			this.btnShowMoreColorBack2.Name = "btnShowMoreColorBack2";
			this.btnShowMoreColorBack2.Size = new System.Drawing.Size(20, 20);
			this.btnShowMoreColorBack2.TabIndex = 10;
			this.btnShowMoreColorBack2.Text = "...";
			toolTipTitleItem6.Text = "weitere Farben anzeigen";
			superToolTip6.Items.Add(toolTipTitleItem6);
			this.btnShowMoreColorBack2.SuperTip = superToolTip6;
			this.btnShowMoreColorBack2.Click += new System.EventHandler(this.btnShowMoreColorBack2_Click);
			// 
			// cmbFont
			// 
			this.cmbFont.EditValue = "";
			this.cmbFont.Location = new System.Drawing.Point(141, 19);
			this.cmbFont.Name = "cmbFont";
			this.cmbFont.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbFont.Size = new System.Drawing.Size(158, 20);
			this.cmbFont.TabIndex = 1;
			// 
			// labelControl3
			// 
			this.labelControl3.Location = new System.Drawing.Point(24, 51);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.Size = new System.Drawing.Size(86, 13);
			this.labelControl3.TabIndex = 2;
			this.labelControl3.Text = "Vordergrundfarbe";
			// 
			// btnShowMoreColorBack1
			// 
			this.btnShowMoreColorBack1.Location = new System.Drawing.Point(279, 76);
			this.btnShowMoreColorBack1.Name = "btnShowMoreColorBack1";
			this.btnShowMoreColorBack1.Size = new System.Drawing.Size(20, 20);
			this.btnShowMoreColorBack1.TabIndex = 7;
			this.btnShowMoreColorBack1.Text = "...";
			toolTipTitleItem5.Text = "weitere Farben anzeigen";
			superToolTip5.Items.Add(toolTipTitleItem5);
			this.btnShowMoreColorBack1.SuperTip = superToolTip5;
			this.btnShowMoreColorBack1.Click += new System.EventHandler(this.btnShowMoreColorBack1_Click);
			// 
			// colorEditForeColor
			// 
			this.colorEditForeColor.EditValue = System.Drawing.Color.Empty;
			this.colorEditForeColor.Location = new System.Drawing.Point(141, 48);
			this.colorEditForeColor.Name = "colorEditForeColor";
			this.colorEditForeColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.colorEditForeColor.Size = new System.Drawing.Size(132, 20);
			this.colorEditForeColor.TabIndex = 3;
			// 
			// labelControl4
			// 
			this.labelControl4.Location = new System.Drawing.Point(24, 79);
			this.labelControl4.Name = "labelControl4";
			this.labelControl4.Size = new System.Drawing.Size(92, 13);
			this.labelControl4.TabIndex = 5;
			this.labelControl4.Text = "Hintergrundfarbe 1";
			// 
			// btnShowMoreColorFront
			// 
			this.btnShowMoreColorFront.Location = new System.Drawing.Point(279, 48);
			this.btnShowMoreColorFront.Name = "btnShowMoreColorFront";
			this.btnShowMoreColorFront.Size = new System.Drawing.Size(20, 20);
			this.btnShowMoreColorFront.TabIndex = 4;
			this.btnShowMoreColorFront.Text = "...";
			toolTipTitleItem4.Text = "weitere Farben anzeigen";
			superToolTip4.Items.Add(toolTipTitleItem4);
			this.btnShowMoreColorFront.SuperTip = superToolTip4;
			this.btnShowMoreColorFront.Click += new System.EventHandler(this.btnShowMoreColorFront_Click);
			// 
			// colorEditBackColor1
			// 
			this.colorEditBackColor1.EditValue = System.Drawing.Color.Empty;
			this.colorEditBackColor1.Location = new System.Drawing.Point(141, 76);
			this.colorEditBackColor1.Name = "colorEditBackColor1";
			this.colorEditBackColor1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.colorEditBackColor1.Size = new System.Drawing.Size(132, 20);
			this.colorEditBackColor1.TabIndex = 6;
			// 
			// labelControl5
			// 
			this.labelControl5.Location = new System.Drawing.Point(24, 110);
			this.labelControl5.Name = "labelControl5";
			this.labelControl5.Size = new System.Drawing.Size(92, 13);
			this.labelControl5.TabIndex = 8;
			this.labelControl5.Text = "Hintergrundfarbe 2";
			// 
			// colorEditBackColor2
			// 
			this.colorEditBackColor2.EditValue = System.Drawing.Color.Empty;
			this.colorEditBackColor2.Location = new System.Drawing.Point(141, 107);
			this.colorEditBackColor2.Name = "colorEditBackColor2";
			this.colorEditBackColor2.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.colorEditBackColor2.Size = new System.Drawing.Size(132, 20);
			this.colorEditBackColor2.TabIndex = 9;
			// 
			// tabPageTextOptions
			// 
			this.tabPageTextOptions.Controls.Add(this.pgrdItemTextOptions);
			this.tabPageTextOptions.Name = "tabPageTextOptions";
			this.tabPageTextOptions.Size = new System.Drawing.Size(592, 139);
			this.tabPageTextOptions.Text = "TextOptionen";
			// 
			// pgrdItemTextOptions
			// 
			this.pgrdItemTextOptions.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.pgrdItemTextOptions.Location = new System.Drawing.Point(5, 3);
			this.pgrdItemTextOptions.Name = "pgrdItemTextOptions";
			this.pgrdItemTextOptions.OptionsMenu.EnableContextMenu = true;
			this.pgrdItemTextOptions.OptionsView.AutoScaleBands = true;
			this.pgrdItemTextOptions.Size = new System.Drawing.Size(583, 133);
			this.pgrdItemTextOptions.TabIndex = 0;
			// 
			// tabPageOptions
			// 
			this.tabPageOptions.Controls.Add(this.pgrdItemOptions);
			this.tabPageOptions.Name = "tabPageOptions";
			this.tabPageOptions.Size = new System.Drawing.Size(290, 139);
			this.tabPageOptions.Text = "Allgemeine Optionen";
			// 
			// pgrdItemOptions
			// 
			this.pgrdItemOptions.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.pgrdItemOptions.Location = new System.Drawing.Point(5, 3);
			this.pgrdItemOptions.Name = "pgrdItemOptions";
			this.pgrdItemOptions.OptionsMenu.EnableContextMenu = true;
			this.pgrdItemOptions.OptionsView.AutoScaleBands = true;
			this.pgrdItemOptions.Size = new System.Drawing.Size(281, 133);
			this.pgrdItemOptions.TabIndex = 0;
			// 
			// pchkFormatCompleteRow
			// 
			this.pchkFormatCompleteRow.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left);
			this.pchkFormatCompleteRow.DataField = "IsClient";
			this.pchkFormatCompleteRow.Location = new System.Drawing.Point(15, 187);
			this.pchkFormatCompleteRow.Name = "pchkFormatCompleteRow";
			// 
			// 
			// 
			this.pchkFormatCompleteRow.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.pchkFormatCompleteRow.Properties.Appearance.Options.UseFont = true;
			this.pchkFormatCompleteRow.Properties.Caption = " auf ganze Zeile anwenden";
			this.pchkFormatCompleteRow.Size = new System.Drawing.Size(195, 19);
			this.pchkFormatCompleteRow.TabIndex = 11;
			// 
			// labelControl2
			// 
			this.labelControl2.Location = new System.Drawing.Point(17, 113);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(33, 13);
			this.labelControl2.TabIndex = 6;
			this.labelControl2.Text = "Wert 2";
			// 
			// ptxtValue2
			// 
			this.ptxtValue2.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.ptxtValue2.DataField = "";
			this.ptxtValue2.Location = new System.Drawing.Point(89, 110);
			this.ptxtValue2.MaxLength = 15;
			this.ptxtValue2.Name = "ptxtValue2";
			this.ptxtValue2.Properties.MaxLength = 15;
			this.ptxtValue2.Size = new System.Drawing.Size(279, 20);
			this.ptxtValue2.TabIndex = 7;
			this.ptxtValue2.TypeCode = ZallaFen.Controls.IO.SDTextBox.ControlType.Text;
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(17, 87);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(33, 13);
			this.labelControl1.TabIndex = 4;
			this.labelControl1.Text = "Wert 1";
			// 
			// ptxtValue1
			// 
			this.ptxtValue1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.ptxtValue1.DataField = "";
			this.ptxtValue1.Location = new System.Drawing.Point(89, 84);
			this.ptxtValue1.MaxLength = 15;
			this.ptxtValue1.Name = "ptxtValue1";
			this.ptxtValue1.Properties.MaxLength = 15;
			this.ptxtValue1.Size = new System.Drawing.Size(279, 20);
			this.ptxtValue1.TabIndex = 5;
			this.ptxtValue1.TypeCode = ZallaFen.Controls.IO.SDTextBox.ControlType.Text;
			// 
			// btnExpressionEditor
			// 
			this.btnExpressionEditor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnExpressionEditor.Location = new System.Drawing.Point(374, 150);
			this.btnExpressionEditor.Name = "btnExpressionEditor";
			this.btnExpressionEditor.Size = new System.Drawing.Size(20, 20);
			this.btnExpressionEditor.TabIndex = 10;
			this.btnExpressionEditor.Text = "...";
			toolTipTitleItem1.Text = "Ausdruck im Editor bearbeiten";
			superToolTip1.Items.Add(toolTipTitleItem1);
			this.btnExpressionEditor.SuperTip = superToolTip1;
			this.btnExpressionEditor.Click += new System.EventHandler(this.btnExpressionEditor_Click);
			// 
			// lblExpression
			// 
			this.lblExpression.Location = new System.Drawing.Point(17, 153);
			this.lblExpression.Name = "lblExpression";
			this.lblExpression.Size = new System.Drawing.Size(50, 13);
			this.lblExpression.TabIndex = 8;
			this.lblExpression.Text = "Bedingung";
			// 
			// ptxtExpression
			// 
			this.ptxtExpression.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.ptxtExpression.DataField = "";
			this.ptxtExpression.Location = new System.Drawing.Point(89, 150);
			this.ptxtExpression.MaxLength = 15;
			this.ptxtExpression.Name = "ptxtExpression";
			this.ptxtExpression.Properties.MaxLength = 15;
			this.ptxtExpression.Size = new System.Drawing.Size(279, 20);
			this.ptxtExpression.TabIndex = 9;
			this.ptxtExpression.TypeCode = ZallaFen.Controls.IO.SDTextBox.ControlType.Text;
			// 
			// cmbCondition
			// 
			this.cmbCondition.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.cmbCondition.DataField = "";
			this.cmbCondition.DataSource = null;
			this.cmbCondition.DisplayMember = "";
			this.cmbCondition.EditValueAsSelected = false;
			this.cmbCondition.Location = new System.Drawing.Point(89, 47);
			this.cmbCondition.MaxLength = 40;
			this.cmbCondition.Name = "cmbCondition";
			this.cmbCondition.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbCondition.Properties.MaxLength = 40;
			this.cmbCondition.ReadOnly = false;
			this.cmbCondition.Size = new System.Drawing.Size(279, 20);
			this.cmbCondition.TabIndex = 3;
			this.cmbCondition.TypeCode = ZallaFen.Controls.IO.SDComboBox.ControlType.Text;
			this.cmbCondition.ValueMember = "";
			this.cmbCondition.SelectedValueChanged += new System.EventHandler(this.cmbCondition_SelectedValueChanged);
			// 
			// lblCondition
			// 
			this.lblCondition.Location = new System.Drawing.Point(17, 50);
			this.lblCondition.Name = "lblCondition";
			this.lblCondition.Size = new System.Drawing.Size(50, 13);
			this.lblCondition.TabIndex = 2;
			this.lblCondition.Text = "Bedingung";
			// 
			// cmbColumns
			// 
			this.cmbColumns.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.cmbColumns.DataField = "";
			this.cmbColumns.DataSource = null;
			this.cmbColumns.DisplayMember = "";
			this.cmbColumns.EditValueAsSelected = true;
			this.cmbColumns.Location = new System.Drawing.Point(89, 12);
			this.cmbColumns.MaxLength = 40;
			this.cmbColumns.Name = "cmbColumns";
			this.cmbColumns.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
									new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbColumns.Properties.MaxLength = 40;
			this.cmbColumns.ReadOnly = false;
			this.cmbColumns.Size = new System.Drawing.Size(279, 20);
			this.cmbColumns.TabIndex = 1;
			this.cmbColumns.TypeCode = ZallaFen.Controls.IO.SDComboBox.ControlType.Text;
			this.cmbColumns.ValueMember = "";
			// 
			// lblColumn
			// 
			this.lblColumn.Location = new System.Drawing.Point(17, 15);
			this.lblColumn.Name = "lblColumn";
			this.lblColumn.Size = new System.Drawing.Size(30, 13);
			this.lblColumn.TabIndex = 0;
			this.lblColumn.Text = "Spalte";
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnAdd.Location = new System.Drawing.Point(12, 420);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(20, 20);
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "+";
			toolTipTitleItem2.Text = "Formatbedingung hinzufügen";
			superToolTip2.Items.Add(toolTipTitleItem2);
			this.btnAdd.SuperTip = superToolTip2;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.btnDelete.Location = new System.Drawing.Point(38, 420);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(20, 20);
			this.btnDelete.TabIndex = 2;
			this.btnDelete.Text = "-";
			toolTipTitleItem3.Text = "Formatbedingung löschen";
			superToolTip3.Items.Add(toolTipTitleItem3);
			this.btnDelete.SuperTip = superToolTip3;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// frmGridStyleFormatCondition
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(621, 450);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.splitContainerControl);
			this.Controls.Add(this.btnCheck);
			this.Name = "frmGridStyleFormatCondition";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Formatbedingungen";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.frmGridStyleFormatCondition_Load);
			((System.ComponentModel.ISupportInitialize)this.lstItems).EndInit();
			((System.ComponentModel.ISupportInitialize)this.splitContainerControl).EndInit();
			this.splitContainerControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.xtraTabControl1).EndInit();
			this.xtraTabControl1.ResumeLayout(false);
			this.tabPageFont.ResumeLayout(false);
			this.tabPageFont.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.colorEditBackColor2.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.colorEditBackColor1.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.colorEditForeColor.Properties).EndInit();
			this.tabPageTextOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.pgrdItemTextOptions).EndInit();
			this.tabPageOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.pgrdItemOptions).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pchkFormatCompleteRow.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.ptxtValue2.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.ptxtValue1.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.ptxtExpression.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cmbCondition.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cmbColumns.Properties).EndInit();
			((System.ComponentModel.ISupportInitialize)this.cmbFont.Properties).EndInit();
			this.ResumeLayout(false);

		}

		private DevExpress.XtraEditors.SimpleButton btnCheck;
		private Controls.IO.SDListBox lstItems;
		private DevExpress.XtraEditors.SplitContainerControl splitContainerControl;
		private DevExpress.XtraEditors.SimpleButton btnAdd;
		private DevExpress.XtraEditors.SimpleButton btnDelete;
		private Controls.IO.SDComboBox cmbColumns;
		private DevExpress.XtraEditors.LabelControl lblColumn;
		private Controls.IO.SDComboBox cmbCondition;
		private DevExpress.XtraEditors.LabelControl lblCondition;
		private DevExpress.XtraEditors.SimpleButton btnExpressionEditor;
		private DevExpress.XtraEditors.LabelControl lblExpression;
		private Controls.IO.SDTextBox ptxtExpression;
		private DevExpress.XtraEditors.LabelControl labelControl2;
		private Controls.IO.SDTextBox ptxtValue2;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private Controls.IO.SDTextBox ptxtValue1;
		private Controls.IO.SDCheckBox pchkFormatCompleteRow;
		private DevExpress.XtraEditors.ColorEdit colorEditForeColor;
		private DevExpress.XtraEditors.LabelControl labelControl3;
		private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
		private DevExpress.XtraTab.XtraTabPage tabPageFont;
		private DevExpress.XtraTab.XtraTabPage tabPageTextOptions;
		private DevExpress.XtraTab.XtraTabPage tabPageOptions;
		private DevExpress.XtraVerticalGrid.PropertyGridControl pgrdItemTextOptions;
		private DevExpress.XtraVerticalGrid.PropertyGridControl pgrdItemOptions;
		private DevExpress.XtraEditors.ColorEdit colorEditBackColor2;
		private DevExpress.XtraEditors.LabelControl labelControl5;
		private DevExpress.XtraEditors.ColorEdit colorEditBackColor1;
		private DevExpress.XtraEditors.LabelControl labelControl4;
		private DevExpress.XtraEditors.SimpleButton btnShowMoreColorFront;
		private DevExpress.XtraEditors.SimpleButton btnShowMoreColorBack2;
		private DevExpress.XtraEditors.SimpleButton btnShowMoreColorBack1;
		private DevExpress.XtraEditors.LabelControl labelControl6;
		private DevExpress.XtraEditors.FontEdit cmbFont;
		#endregion
	}
}
