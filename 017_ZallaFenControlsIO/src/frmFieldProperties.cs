/*
 * Edits one TxControlDataField in a fixed-size dialog whose controls are built in code. The
 * constructor copies the field's values into the editors, with ID and Name read-only. OK reads the
 * editors back, compares each editable value with the field to set mbDatasChanged, writes all of
 * them into the field and closes with OK; Cancel closes without touching the field.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ZallaFen.Controls.IO;

namespace ZallaFen
{
	/// <summary>
	/// Shows a data field's properties. Description, format, font and where the field may stand
	/// can be changed; OK writes them into the field, and mbDatasChanged tells whether any changed.
	/// </summary>
	public class frmFieldProperties : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>
		/// Set only by OK; stays false after Cancel.
		/// </summary>
		public bool mbDatasChanged;
		private readonly TxControlDataField mField;
		private LabelControl labelID;
		private LabelControl labelName;
		private LabelControl labelDescription;
		private LabelControl labelFormat;
		private LabelControl labelFontSize;
		private TextEdit textID;
		private TextEdit textName;
		private TextEdit textDescription;
		private TextEdit textFormat;
		private TextEdit textFontSize;
		private CheckEdit checkBold;
		private CheckEdit checkItalic;
		private CheckEdit checkAllowInHeader;
		private CheckEdit checkAllowInFooter;
		private SimpleButton buttonOK;
		private SimpleButton buttonCancel;

		public frmFieldProperties(TxControlDataField fld)
		{
			// Thrown before InitializeComponent, so no controls are created for a missing field.
			if (fld == null)
				throw new ArgumentNullException("fld", "Kein Datenfeld angegeben !");
			mField = fld;
			InitializeComponent();
			textID.EditValue = fld.ID;
			textName.EditValue = fld.Name;
			textDescription.EditValue = fld.Description;
			textFormat.EditValue = fld.Format;
			// The field keeps its font size in twentieths of a point; the dialog shows points.
			textFontSize.EditValue = (fld.FontSize / 20.0).ToString();
			checkBold.Checked = fld.IsBold;
			checkItalic.Checked = fld.IsItalic;
			checkAllowInHeader.Checked = fld.AllowInHeader;
			checkAllowInFooter.Checked = fld.AllowInFooter;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string description = textDescription.Text;
			string format = textFormat.Text;
			// Points back to twentieths: 10.5 gives 210, and 10.53 gives 210.6, rounded to 211.
			int fontSize = (int)Math.Round(DataHandler.CDouble(textFontSize.Text) * 20);
			// Null Description or Format counts as empty, so an empty box against a null value is
			// no change.
			mbDatasChanged = (mField.Description ?? "") != description || (mField.Format ?? "") != format || mField.FontSize != fontSize
				|| mField.IsBold != checkBold.Checked || mField.IsItalic != checkItalic.Checked
				|| mField.AllowInHeader != checkAllowInHeader.Checked || mField.AllowInFooter != checkAllowInFooter.Checked;
			// Every value is written, changed or not, so the field mirrors the dialog after OK.
			mField.Description = description;
			mField.Format = format;
			mField.FontSize = fontSize;
			mField.IsBold = checkBold.Checked;
			mField.IsItalic = checkItalic.Checked;
			mField.AllowInHeader = checkAllowInHeader.Checked;
			mField.AllowInFooter = checkAllowInFooter.Checked;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private LabelControl Label(string text, int y)
		{
			var label = new LabelControl();
			// The label sits 3 pixels lower than the edit at the same y so its text lines up with
			// the edit's text.
			label.Location = new System.Drawing.Point(12, y + 3);
			label.AutoSize = true;
			label.Text = text;
			Controls.Add(label);
			return label;
		}

		private TextEdit Edit(string name, int y, bool readOnly)
		{
			var edit = new TextEdit();
			edit.Name = name;
			edit.Location = new System.Drawing.Point(110, y);
			edit.Size = new System.Drawing.Size(220, 21);
			edit.Properties.ReadOnly = readOnly;
			Controls.Add(edit);
			return edit;
		}

		private CheckEdit Check(string name, string caption, int x, int y)
		{
			var check = new CheckEdit();
			check.Name = name;
			check.Properties.Caption = caption;
			check.Location = new System.Drawing.Point(x, y);
			check.Size = new System.Drawing.Size(150, 20);
			Controls.Add(check);
			return check;
		}

		/// <summary>
		/// Enter and Esc trigger OK and Cancel through AcceptButton and CancelButton; Cancel skips
		/// validation so it can close even when an editor fails to validate.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			labelID = Label("ID", 12);
			textID = Edit("textID", 12, true);
			labelName = Label("Name", 40);
			textName = Edit("textName", 40, true);
			labelDescription = Label("Beschreibung", 68);
			textDescription = Edit("textDescription", 68, false);
			labelFormat = Label("Format", 96);
			textFormat = Edit("textFormat", 96, false);
			labelFontSize = Label("Schriftgröße (pt)", 124);
			textFontSize = Edit("textFontSize", 124, false);
			checkBold = Check("checkBold", "Fett", 12, 156);
			checkItalic = Check("checkItalic", "Kursiv", 180, 156);
			checkAllowInHeader = Check("checkAllowInHeader", "In der Kopfzeile", 12, 180);
			checkAllowInFooter = Check("checkAllowInFooter", "In der Fußzeile", 180, 180);
			buttonOK = new SimpleButton();
			buttonOK.Name = "buttonOK";
			buttonOK.Text = "OK";
			buttonOK.Location = new System.Drawing.Point(174, 214);
			buttonOK.Size = new System.Drawing.Size(75, 24);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel = new SimpleButton();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = "Abbrechen";
			buttonCancel.Location = new System.Drawing.Point(255, 214);
			buttonCancel.Size = new System.Drawing.Size(75, 24);
			buttonCancel.CausesValidation = false;
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
			this.ClientSize = new System.Drawing.Size(344, 250);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFieldProperties";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Feldeigenschaften";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
