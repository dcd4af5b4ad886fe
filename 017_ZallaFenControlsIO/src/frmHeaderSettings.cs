/*
 * Shows four check boxes for the header, the footer and the first-page header and footer of a
 * TextControl. Each box starts out ticked when that section already exists. The document changes
 * only when the user clicks OK: the sections are then added or removed to match the boxes, and the
 * dialog closes with DialogResult.OK. Cancel closes with DialogResult.Cancel and leaves the
 * document untouched.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TXTextControl;

namespace ZallaFen
{
	/// <summary>
	/// Which headers and footers the document has: header, footer and their own versions for the
	/// first page. OK adds the ones checked and removes the ones unchecked.
	/// </summary>
	public class frmHeaderSettings : DevExpress.XtraEditors.XtraForm
	{
		private readonly TextControl mTextControl;
		private CheckEdit checkHeader;
		private CheckEdit checkFooter;
		private CheckEdit checkHeaderFirstPage;
		private CheckEdit checkFooterFirstPage;
		private SimpleButton buttonOK;
		private SimpleButton buttonCancel;

		public frmHeaderSettings(TextControl textControl)
		{
			mTextControl = textControl;
			// This has to run before the Checked assignments below, because it is what creates the
			// check boxes.
			InitializeComponent();
			checkHeader.Checked = Exists(HeaderFooterType.Header);
			checkFooter.Checked = Exists(HeaderFooterType.Footer);
			checkHeaderFirstPage.Checked = Exists(HeaderFooterType.HeaderFirstPage);
			checkFooterFirstPage.Checked = Exists(HeaderFooterType.FooterFirstPage);
		}

		private bool Exists(HeaderFooterType type)
		{
			return mTextControl.HeadersAndFooters.GetItem(type) != null;
		}

		private void Apply(HeaderFooterType type, bool wanted)
		{
			// The collection is changed only when the wanted state differs from the current one,
			// so an existing section is never added again and a missing one is never removed.
			if (wanted && !Exists(type))
				mTextControl.HeadersAndFooters.Add(type);
			else if (!wanted && Exists(type))
				mTextControl.HeadersAndFooters.Remove(type);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Apply(HeaderFooterType.Header, checkHeader.Checked);
			Apply(HeaderFooterType.Footer, checkFooter.Checked);
			Apply(HeaderFooterType.HeaderFirstPage, checkHeaderFirstPage.Checked);
			Apply(HeaderFooterType.FooterFirstPage, checkFooterFirstPage.Checked);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Builds a 290 by 20 check box at x 12 and the given y, then adds it to the form. The four
		/// boxes end up 26 pixels apart, starting at y 12.
		/// </summary>
		private CheckEdit Check(string name, string caption, int y)
		{
			var check = new CheckEdit();
			check.Name = name;
			check.Properties.Caption = caption;
			check.Location = new System.Drawing.Point(12, y);
			check.Size = new System.Drawing.Size(290, 20);
			Controls.Add(check);
			return check;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			checkHeader = Check("checkHeader", "Kopfzeile", 12);
			checkFooter = Check("checkFooter", "Fußzeile", 38);
			checkHeaderFirstPage = Check("checkHeaderFirstPage", "Eigene Kopfzeile auf der ersten Seite", 64);
			checkFooterFirstPage = Check("checkFooterFirstPage", "Eigene Fußzeile auf der ersten Seite", 90);
			buttonOK = new SimpleButton();
			buttonOK.Name = "buttonOK";
			buttonOK.Text = "OK";
			buttonOK.Location = new System.Drawing.Point(146, 124);
			buttonOK.Size = new System.Drawing.Size(75, 24);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel = new SimpleButton();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = "Abbrechen";
			buttonCancel.Location = new System.Drawing.Point(227, 124);
			buttonCancel.Size = new System.Drawing.Size(75, 24);
			buttonCancel.CausesValidation = false;
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
			this.ClientSize = new System.Drawing.Size(314, 160);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmHeaderSettings";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Kopf- und Fußzeilen";
			this.ResumeLayout(false);
		}
	}
}
