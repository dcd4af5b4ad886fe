/*
 * Shows a modal prompt and returns what the user entered, using one of three editors on one form:
 * a single-line text box, a multi-line text box, or a combo box bound to a DataTable. Each static
 * Show overload creates a fresh form, sets the prompt and title, makes one editor visible,
 * optionally positions the form, stores the validator and shows the dialog. The validator delegate
 * runs from the Validating events of the two text editors. A refusal blocks the focus change and
 * shows its message through the error provider. The result is built from whichever editor was
 * visible, and only if the dialog ended with OK.
 */
using DevExpress.Skins;
using DevExpress.Skins.XtraForm;
using DevExpress.XtraEditors;
using System;
using System.Data;
using System.Windows.Forms;

namespace ZallaFen
{
	/// <summary>
	/// Summary description for frmInputBox.
	/// </summary>
	public class frmInputBox : DevExpress.XtraEditors.XtraForm
	{
        protected DevExpress.XtraEditors.SimpleButton buttonOK;
		protected DevExpress.XtraEditors.SimpleButton buttonCancel;
        protected DevExpress.XtraEditors.LabelControl labelPrompt;
        protected DevExpress.XtraEditors.TextEdit textBoxText;
        protected System.Windows.Forms.ErrorProvider errorProviderText;
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Hidden by default; Show swaps it in for textBoxText when multi-line input is requested.
        /// </summary>
        private SDMultiLineTextBox4Input multitextBoxText;
        private ZallaFen.SDComboBox4Input comboBox;
        /// <summary>
        /// Called with the editor's text while that editor validates; null means any input is
        /// accepted.
        /// </summary>
        private InputBoxValidatingHandler _validator;

		/// <summary>
		/// Private, so the form is only created inside the Show overloads, each of which disposes
		/// it after the dialog closes.
		/// </summary>
		private frmInputBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            //specific, as a number of components need to be SAME as labelPrompt
            //it may be that it is very difficult to change the font once a form is generated
            //using this approach
            labelPrompt.Font = GlobalSettings.WinFormsDefaultFont;
            // All editors and buttons start with the label's font, so the layout matches before
            // Show applies its own font.
            comboBox.Font = labelPrompt.Font;
            textBoxText.Font = labelPrompt.Font;
            multitextBoxText.Font = labelPrompt.Font;
            buttonCancel.Font = labelPrompt.Font;
            buttonOK.Font = labelPrompt.Font;
		}

        /// <summary>
        /// meant for quick validation
        /// </summary>
        protected InputBoxValidatingHandler Validator
        {
            get
            {
                return _validator;
            }
            set
            {
                _validator = value;
            }
        }

		#region Cleanup
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}                
			}
			base.Dispose( disposing );
		}
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.errorProviderText = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelPrompt = new DevExpress.XtraEditors.LabelControl();
            this.buttonOK = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.textBoxText = new DevExpress.XtraEditors.TextEdit();
            this.multitextBoxText = new SDMultiLineTextBox4Input(this.components);
            this.comboBox = new SDComboBox4Input();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.multitextBoxText.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(54, 66);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 24);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(142, 66);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 24);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Abbrechen";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBoxText
            // 
            this.textBoxText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
            this.textBoxText.EditValue = "";
            this.textBoxText.Location = new System.Drawing.Point(16, 34);
            this.textBoxText.Name = "textBoxText";
            this.textBoxText.Size = new System.Drawing.Size(200, 21);
            this.textBoxText.TabIndex = 1;
            this.textBoxText.TextChanged += new System.EventHandler(this.textBoxText_TextChanged);
            this.textBoxText.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxText_Validating);
            // 
            // labelPrompt
            // 
            this.labelPrompt.Location = new System.Drawing.Point(15, 16);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(40, 14);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.Text = "prompt";
            // 
            // errorProviderText
            // 
            this.errorProviderText.ContainerControl = this;
            this.errorProviderText.DataMember = "";
            // 
            // multitextBoxText
            // 
            this.multitextBoxText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.multitextBoxText.AutoScrollBar = true;
            this.multitextBoxText.DataField = "";
            this.multitextBoxText.Location = new System.Drawing.Point(16, 34);
            this.multitextBoxText.MaxLength = 0;
            this.multitextBoxText.Name = "multitextBoxText";
            this.multitextBoxText.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.multitextBoxText.Size = new System.Drawing.Size(200, 20);
            this.multitextBoxText.TabIndex = 2;
            this.multitextBoxText.Visible = false;
            this.multitextBoxText.TextChanged += new System.EventHandler(this.multitextBoxText_TextChanged);
            this.multitextBoxText.Validating += new System.ComponentModel.CancelEventHandler(this.multitextBoxText_Validating);
            // 
            // comboBox
            // 
            this.comboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)); 
            this.comboBox.DataField = "";
            this.comboBox.DataSource = null;
            this.comboBox.DisplayMember = "";
            this.comboBox.EditValueAsSelected = false;
            this.comboBox.Location = new System.Drawing.Point(15, 34);
            this.comboBox.MaxLength = 0;
            this.comboBox.Name = "comboBox";
            this.comboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBox.ReadOnly = false;
            this.comboBox.Size = new System.Drawing.Size(201, 21);
            this.comboBox.TabIndex = 16;
            this.comboBox.ValueMember = "";
            // 
            // frmInputBox
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(234, 104);
            this.Controls.Add(this.comboBox);
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.multitextBoxText);
            this.Controls.Add(this.textBoxText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.LookAndFeel.SkinName = "Office 2007 Black";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInputBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "LoadDevExSpellChecker=False";
            this.Text = "Title";
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBoxText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.multitextBoxText.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        protected override FormPainter CreateFormBorderPainter()
        {
            // Draws the form border and caption with the skin from LookAndFeel and the shared
            // default font name.
            return new XtraFormPainter(this, this.LookAndFeel, GlobalSettings.WinFormsDefaultFontName);
        }

        /// <summary>
        /// The validator is cleared so that no Validating event raised while closing can refuse and
        /// keep the dialog open. The button's CausesValidation is also false, and its DialogResult
        /// is Cancel.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
		{
            // no validation
            this.Validator = null;
			this.Close();
		}

		/// <summary>
		/// DialogResult is already OK from the button's designer setting. Checking the text is left
		/// to the editors' Validating handlers.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

        /// <summary>
        /// Any earlier validation error is removed as soon as the user edits the text.
        /// </summary>
        private void textBoxText_TextChanged(object sender, System.EventArgs e)
        {
            errorProviderText.SetError(textBoxText, "");
        }

        /// <summary>
        /// The validator receives the current text. If it sets Cancel, focus stays in the box and
        /// its Message is shown next to the box.
        /// </summary>
        private void textBoxText_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.Validator != null)
            {
                InputBoxValidatingArgs args = new InputBoxValidatingArgs();
                args.Text = textBoxText.Text;
                this.Validator(this, args);
                if (args.Cancel)
                {
                    e.Cancel = true;
                    errorProviderText.SetError(textBoxText, args.Message);
                }
            }
        }

        private void multitextBoxText_TextChanged(object sender, System.EventArgs e)
        {
            errorProviderText.SetError(multitextBoxText, "");
        }

        private void multitextBoxText_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.Validator != null)
            {
                InputBoxValidatingArgs args = new InputBoxValidatingArgs();
                args.Text = multitextBoxText.Text;
                this.Validator(this, args);
                if (args.Cancel)
                {
                    e.Cancel = true;
                    errorProviderText.SetError(multitextBoxText, args.Message);
                }
            }
        }

		/// <summary>
		/// With useMultiLine, the multi-line box replaces the single-line one and the form grows
		/// 150 pixels taller. The combo box is always hidden here.
		/// </summary>
		public static InputBoxResult Show(string prompt,string title,string defaultResponse,InputBoxValidatingHandler validator,int xpos,int ypos, bool standardSize, bool useMultiLine)
		{
			using (frmInputBox inputBox = new frmInputBox()) 
			{
				inputBox.labelPrompt.Text=prompt;
			    inputBox.Text=title;

                //specific
                inputBox.comboBox.Visible = false;
                if (useMultiLine)
                {
				    inputBox.multitextBoxText.Visible = true;
                    inputBox.textBoxText.Visible = false;
                    inputBox.multitextBoxText.Text=defaultResponse;
                    inputBox.Height = inputBox.Height + 150;
                }
                else
                {
				    inputBox.textBoxText.Text=defaultResponse;
                }

			    // Both coordinates must be zero or more. For example, (-1, -1) or (0, -1) keeps
			    // the designer's CenterParent start position.
			    if(xpos>=0&&ypos>=0) 
			    {
				    inputBox.StartPosition=FormStartPosition.Manual;
				    inputBox.Left=xpos;
				    inputBox.Top=ypos; 
			    }
				inputBox.Validator = validator;

                //harmonize font
                System.Drawing.Font newFont = null;
                // With standardSize false, a fixed 9.75 pt regular font in the default family is
                // used. Otherwise the form's current font is converted to the default family.
                if (!standardSize)
                {
                    newFont = new System.Drawing.Font(GlobalSettings.WinFormsDefaultFontName, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                }
                else
                {
                    newFont = FontHelper.GetFontFromFont(inputBox.Font, GlobalSettings.WinFormsDefaultFontName);
                }
                    
                inputBox.Font = newFont;
                inputBox.labelPrompt.Font = newFont;
                // The label moves up 5 pixels, from 16 to 11, once per call, because each call
                // creates a new form.
                inputBox.labelPrompt.Top = inputBox.labelPrompt.Top - 5;
                
                // Only the visible editor gets the new font; the hidden one keeps the
                // constructor's font.
                if (useMultiLine)
                {
                    inputBox.multitextBoxText.Font = newFont;                    
                }
                else
                {
                    inputBox.textBoxText.Font = newFont;                    
                }                    
                inputBox.buttonOK.Font = newFont;
                inputBox.buttonCancel.Font = newFont;
                //~harmonize font

				DialogResult dr=inputBox.ShowDialog();
				// A new result has OK false and Text null, and stays that way when the dialog is
				// cancelled or closed any other way.
				InputBoxResult result=new InputBoxResult();
				if (dr == DialogResult.OK) 
				{
                    if (useMultiLine)
                    {
				        result.Text = inputBox.multitextBoxText.Text;
                    }
                    else
                    {
                        result.Text = inputBox.textBoxText.Text;
                    }
                    result.OK = true;
				}

                return result;
			}
		}

        /// <summary>
        /// Combo variant: the rows of dtRecords are bound as the data source. A non-empty
        /// defaultResponse is put into the combo's text, and both text editors are hidden.
        /// </summary>
        public static InputBoxResult Show(string prompt, string title, string defaultResponse, InputBoxValidatingHandler validator, int xpos, int ypos, System.Data.DataTable dtRecords, string ValueMember, string DisplayMember)
        {
            using (frmInputBox inputBox = new frmInputBox())
            {
                inputBox.labelPrompt.Text = prompt;
                inputBox.Text = title;

                inputBox.comboBox.Visible  = true;
                // useItemsAdd false selects the data-binding path, so the emptyItem argument plays
                // no part here.
                ListControlFill(inputBox.comboBox, dtRecords, DisplayMember, ValueMember, false, "");
                if (!string.IsNullOrEmpty(defaultResponse))
                {
                    inputBox.comboBox.Text = defaultResponse;
                }

                inputBox.multitextBoxText.Visible = false;
                inputBox.textBoxText.Visible = false;

                if (xpos >= 0 && ypos >= 0)
                {
                    inputBox.StartPosition = FormStartPosition.Manual;
                    inputBox.Left = xpos;
                    inputBox.Top = ypos;
                }
                inputBox.Validator = validator;

                DialogResult dr = inputBox.ShowDialog();
                InputBoxResult result = new InputBoxResult();
                if (dr == DialogResult.OK)
                {
                    // The selected value is converted to a string. Convert.ToString turns null
                    // into an empty string, so Text is never null when OK is true.
                    result.Text = Convert.ToString(inputBox.comboBox.SelectedValue);
                    result.OK = true;
                }

                return result;
            }
        }


        #region private stuff
        /// <summary>
        /// fills a list control depending on the type of the control
        /// </summary>
        /// <param name="cmbD">control to fill</param>
        /// <param name="dt">data table used to fill the control</param>
        /// <param name="displayMember">display member string</param>
        /// <param name="valueMember">value member string</param>
        /// <param name="useItemsAdd">if <B>true</B>, the items collection is used for the fill, else <B>DataTable</b> as datasource is used </param>
        /// <param name="emptyItem">content for the empty entry, <B>"" leads</b> to no empty item</param>        
        private static void ListControlFill(SDComboBox4Input cmbD, DataTable dt, string displayMember, string valueMember, bool useItemsAdd, string emptyItem)
        {
            // The items path adds one item per row, pairing the display column's string with the
            // value column's raw object. The binding path sets both member names before assigning
            // the DataSource.
            if (useItemsAdd)
            {
                foreach (DataRow drPart in dt.Rows)
                {
                    SDComboBoxItem4Input itm = new SDComboBoxItem4Input(drPart[displayMember].ToString(), drPart[valueMember]);
                    cmbD.Properties.Items.Add(itm);
                }
            }
            else
            {
                cmbD.DisplayMember = displayMember;
                cmbD.ValueMember = valueMember;
                cmbD.DataSource = dt;
            }
        }
        #endregion


        /// <summary>
        /// Same as the combo overload with position (-1, -1), so the dialog stays centered on its
        /// parent.
        /// </summary>
        public static InputBoxResult Show(string prompt, string title, string defaultResponse, InputBoxValidatingHandler validator, System.Data.DataTable dtRecords, string ValueMember, string DisplayMember)
        {
            return Show(prompt, title, defaultResponse, validator, -1, -1, dtRecords, ValueMember, DisplayMember);
        }

        /// <summary>
        /// Single-line text input at a given position.
        /// </summary>
        public static InputBoxResult Show(string prompt,string title,string defaultText,InputBoxValidatingHandler validator,int xpos,int ypos, bool standardSize)
		{
			return Show(prompt,title,defaultText,validator,xpos,ypos, standardSize, false);
		}
		/// <summary>
		/// Single-line, centered, with the standard-size font: the most defaulted text overload.
		/// </summary>
		public static InputBoxResult Show(string prompt,string title,string defaultText,InputBoxValidatingHandler validator)
		{
			return Show(prompt,title,defaultText,validator,-1,-1, true);
		}
		public static InputBoxResult Show(string prompt,string title,string defaultText,InputBoxValidatingHandler validator, bool standardSize)
		{
            return Show(prompt, title, defaultText, validator, -1, -1, standardSize);
		}
        /// <summary>
        /// Single-line at a given position with the standard-size font.
        /// </summary>
        public static InputBoxResult Show(string prompt, string title, string defaultText, InputBoxValidatingHandler validator, int xpos, int ypos)
		{
			return Show(prompt,title,defaultText,validator,xpos,ypos, true);
		}
	}

	/// <summary>
	/// Returned by every Show overload. OK is true only when the dialog closed with
	/// DialogResult.OK, and only then is Text filled.
	/// </summary>
	public class InputBoxResult
	{
		public bool OK;
		public string Text;
		public InputBoxResult()
		{
		}
	}

	/// <summary>
	/// Passed to the validator, which reads Text and sets Cancel to refuse the input, with Message
	/// as the error text shown beside the editor.
	/// </summary>
	public class InputBoxValidatingArgs:EventArgs
	{
		public string Text;
		public string Message;
		public bool Cancel;
		public InputBoxValidatingArgs()
		{
		}
	}
}
