/*
 * The Show… switches take effect only if they are set before the form is shown, because OnLoad
 * reads them once while it fills the list. A field counts as already in the document when the
 * TextControl holds a text field or an application field with its ID. The list is bound to a
 * DataTable of ID and display text, so the chosen ID is read back from the row rather than from
 * the dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TXTextControl;
using ZallaFen.Controls.IO;

namespace ZallaFen
{
	/// <summary>
	/// Lets the user pick a data field: the list shows the fields the Show… switches let in (data
	/// fields below ID 1000, detail fields from 1000; fields already in the document only with
	/// ShowExistingFields). OK or a double click gives SelectedFieldID, cancel leaves it 0.
	/// </summary>
	public class frmSelectField : DevExpress.XtraEditors.XtraForm
	{
		private readonly TextControl mTextControl;
		private readonly Dictionary<string, TxControlDataField> mFields;
		private int miSelectedFieldID;
		private ListBoxControl listFields;
		private SimpleButton buttonOK;
		private SimpleButton buttonCancel;

		public frmSelectField(TextControl textControl, Dictionary<string, TxControlDataField> dataFields)
		{
			mTextControl = textControl;
			// A null dictionary gives an empty list rather than an error when the form loads.
			mFields = dataFields ?? new Dictionary<string, TxControlDataField>();
			// Only data fields are shown by default; the other switches start out false.
			ShowDataFields = true;
			InitializeComponent();
		}

		public bool ShowDataFields { get; set; }
		public bool ShowDetailFields { get; set; }
		public bool ShowExistingFields { get; set; }
		public bool ShowOnlyHeaderFields { get; set; }
		public bool ShowOnlyFooterFields { get; set; }

		public int SelectedFieldID
		{
			get { return miSelectedFieldID; }
		}

		private bool InDocument(int id)
		{
			return mTextControl.TextFields.GetItem(id) != null || mTextControl.ApplicationFields.GetItem(id) != null;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			var tblFields = new DataTable("Fields");
			tblFields.Columns.Add("ID", typeof(int));
			tblFields.Columns.Add("Item", typeof(string));
			// Rows are added in ascending ID order, whatever order the dictionary holds them in.
			foreach (TxControlDataField fld in mFields.Values.OrderBy(f => f.ID))
			{
				bool detail = fld.ID >= 1000;
				// For example, ID 999 is a data field and appears only with ShowDataFields, while
				// ID 1000 is a detail field and appears only with ShowDetailFields.
				if (detail ? !ShowDetailFields : !ShowDataFields) continue;
				// If both ShowOnlyHeaderFields and ShowOnlyFooterFields are set, only fields
				// allowed in both the header and the footer remain.
				if (ShowOnlyHeaderFields && !fld.AllowInHeader) continue;
				if (ShowOnlyFooterFields && !fld.AllowInFooter) continue;
				if (!ShowExistingFields && InDocument(fld.ID)) continue;
				// With Name "A" and Description "B" the line reads "A - B"; with an empty or null
				// Description it is just "A".
				string item = String.IsNullOrEmpty(fld.Description) ? fld.Name : fld.Name + " - " + fld.Description;
				tblFields.Rows.Add(fld.ID, item);
			}
			listFields.DisplayMember = "Item";
			listFields.ValueMember = "ID";
			listFields.DataSource = tblFields;
		}

		private void Pick()
		{
			// With no row selected, OK and a double click do nothing and the form stays open.
			if (listFields.SelectedIndex < 0) return;
			// Takes the ID column (the ValueMember) of the selected row, not its display text.
			miSelectedFieldID = DataHandler.CInt(listFields.GetItemValue(listFields.SelectedIndex));
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Pick();
		}

		private void listFields_DoubleClick(object sender, EventArgs e)
		{
			Pick();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			// This makes SelectedFieldID read 0 after a cancel.
			miSelectedFieldID = 0;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void InitializeComponent()
		{
			this.listFields = new ListBoxControl();
			this.buttonOK = new SimpleButton();
			this.buttonCancel = new SimpleButton();
			this.SuspendLayout();
			// 
			// listFields
			// 
			this.listFields.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listFields.Location = new System.Drawing.Point(12, 12);
			this.listFields.Name = "listFields";
			this.listFields.Size = new System.Drawing.Size(320, 280);
			this.listFields.TabIndex = 0;
			this.listFields.DoubleClick += new EventHandler(this.listFields_DoubleClick);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Location = new System.Drawing.Point(176, 302);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 24);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.CausesValidation = false;
			this.buttonCancel.Location = new System.Drawing.Point(257, 302);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 24);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// frmSelectField
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(344, 338);
			this.Controls.Add(this.listFields);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSelectField";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Datenfeld wählen";
			this.ResumeLayout(false);
		}
	}
}
