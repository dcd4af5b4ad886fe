/*
 * Edits a text control's paper size, orientation and margins in a small dialog.
 * ShowDialog(textControl) must be the entry point: it keeps the control in mTextControl and fills
 * the fields from its page values. Only the OK handler writes back, using that stored control;
 * Cancel closes without changes.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TXTextControl;

namespace ZallaFen
{
	/// <summary>
	/// Page setup of a document: paper (A4, A5, Letter, Legal), portrait or landscape and the
	/// margins in centimetres. ShowDialog(textControl) shows the document's values; OK sets them.
	/// </summary>
	public class PageSetup : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>Paper sizes in 1/100 inch (portrait).</summary>
		private static readonly string[] PaperNames = { "A4", "A5", "Letter", "Legal" };
		private static readonly float[,] PaperSizes = { { 827, 1169 }, { 583, 827 }, { 850, 1100 }, { 850, 1400 } };
		private TextControl mTextControl;
		private LabelControl labelPaper;
		private ComboBoxEdit comboPaper;
		private CheckEdit checkLandscape;
		private TextEdit[] textMargins;
		private SimpleButton buttonOK;
		private SimpleButton buttonCancel;

		public PageSetup()
		{
			InitializeComponent();
		}

		public DialogResult ShowDialog(TextControl textControl)
		{
			mTextControl = textControl;
			PageSize size = textControl.PageSize;
			// Short and long sides are compared so a landscape page still matches its paper, e.g.
			// 1169 x 827 finds A4.
			float width = Math.Min(size.Width, size.Height), height = Math.Max(size.Width, size.Height);
			// A4 stays selected when no paper is within 5 hundredths of an inch.
			comboPaper.SelectedIndex = 0;
			for (int i = 0; i < PaperNames.Length; i++)
				if (Math.Abs(PaperSizes[i, 0] - width) < 5 && Math.Abs(PaperSizes[i, 1] - height) < 5)
					comboPaper.SelectedIndex = i;
			checkLandscape.Checked = size.Width > size.Height;
			PageMargins m = textControl.PageMargins;
			float[] margins = { m.Left, m.Top, m.Right, m.Bottom };
			for (int i = 0; i < 4; i++)
				textMargins[i].EditValue = Math.Round(margins[i] * 0.0254, 2).ToString();
			return ShowDialog();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// SelectedIndex is -1 with nothing chosen; that falls back to A4.
			int paper = Math.Max(0, comboPaper.SelectedIndex);
			float width = PaperSizes[paper, 0], height = PaperSizes[paper, 1];
			mTextControl.PageSize = checkLandscape.Checked ? new PageSize(height, width) : new PageSize(width, height);
			float[] margins = new float[4];
			for (int i = 0; i < 4; i++)
				margins[i] = (float)(DataHandler.CDouble(textMargins[i].Text) / 0.0254);
			mTextControl.PageMargins = new PageMargins(margins[0], margins[1], margins[2], margins[3]);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			labelPaper = new LabelControl();
			labelPaper.Location = new System.Drawing.Point(12, 15);
			labelPaper.AutoSize = true;
			labelPaper.Text = "Papier";
			Controls.Add(labelPaper);
			comboPaper = new ComboBoxEdit();
			comboPaper.Name = "comboPaper";
			comboPaper.Location = new System.Drawing.Point(130, 12);
			comboPaper.Size = new System.Drawing.Size(120, 21);
			comboPaper.DropDownStyle = ComboBoxStyle.DropDownList;
			comboPaper.Items.AddRange(PaperNames);
			Controls.Add(comboPaper);
			checkLandscape = new CheckEdit();
			checkLandscape.Name = "checkLandscape";
			checkLandscape.Properties.Caption = "Querformat";
			checkLandscape.Location = new System.Drawing.Point(130, 40);
			checkLandscape.Size = new System.Drawing.Size(120, 20);
			Controls.Add(checkLandscape);
			string[] names = { "Rand links (cm)", "Rand oben (cm)", "Rand rechts (cm)", "Rand unten (cm)" };
			textMargins = new TextEdit[4];
			for (int i = 0; i < 4; i++)
			{
				var label = new LabelControl();
				label.Location = new System.Drawing.Point(12, 73 + i * 28);
				label.AutoSize = true;
				label.Text = names[i];
				Controls.Add(label);
				textMargins[i] = new TextEdit();
				textMargins[i].Name = "textMargin" + i;
				textMargins[i].Location = new System.Drawing.Point(130, 70 + i * 28);
				textMargins[i].Size = new System.Drawing.Size(120, 21);
				Controls.Add(textMargins[i]);
			}
			buttonOK = new SimpleButton();
			buttonOK.Name = "buttonOK";
			buttonOK.Text = "OK";
			buttonOK.Location = new System.Drawing.Point(94, 190);
			buttonOK.Size = new System.Drawing.Size(75, 24);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel = new SimpleButton();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = "Abbrechen";
			buttonCancel.Location = new System.Drawing.Point(175, 190);
			buttonCancel.Size = new System.Drawing.Size(75, 24);
			buttonCancel.CausesValidation = false;
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
			this.ClientSize = new System.Drawing.Size(264, 226);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PageSetup";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Seite einrichten";
			this.ResumeLayout(false);
		}
	}
}
