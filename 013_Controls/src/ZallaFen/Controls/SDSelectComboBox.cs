/*
 * A DevExpress combo box that fills its item list from a DataTable or from an ArrayList of
 * SelectItem objects, and maps the chosen index back to a value from that same source. Setting
 * DisplayMember, or setting DataSource once DisplayMember is set, runs SetupItems, which clears
 * and refills Properties.Items and resets IsModified. SelectedValue uses SelectedIndex directly as
 * the row or list position in the source. Any text change marks the editor as modified.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using System.Data;
using System.Data.SqlClient;
using System.Collections;


namespace ZallaFen.Controls
{
    public class SDSelectComboBox : DevExpress.XtraEditors.ComboBoxEdit
    {
        private int miTypeCode;
        private object obDataSource;
        private string msDataField = "";
        private string msDisplayMember = "";
        private string msValueMember = "";

        public SDSelectComboBox()
            :
            base()
        {
        }

        [Description("get/set Referenziertes Datenbankfeld")]
        public string DataField
        {
            get { return msDataField; }
            set { msDataField = value; }
        }

        [Description("get/set ReadOnly Eigenschaft")]
        public bool ReadOnly
        {
            // ReadOnly is the inverse of Enabled, so setting ReadOnly to true disables the whole
            // control rather than only blocking edits.
            get { return !Enabled; }
            set { Enabled = !value; }
        }

        [Description("get/set Max. Anzahl Zeichen")]
        public int MaxLength
        {
            get { return Properties.MaxLength; }
            set
            {
                // Values outside 1 to 32767 are ignored without error, so setting 0 leaves the
                // previous MaxLength in place.
                if (value > 0 && value <= 32767)
                {
                    Properties.MaxLength = value;
                }
            }
        }
        [Description("get/set TypeCode")]
        public int TypeCode
        {
            get { return miTypeCode; }
            set { miTypeCode = value; }
        }
        [Description("get/set DataSource"), Browsable(false)]
        public object DataSource
        {
            get { return obDataSource; }
            set
            {
                obDataSource = value;
                // The order of assignment does not matter: the DisplayMember setter also calls
                // SetupItems, so whichever of the two is set last fills the list.
                if (!string.IsNullOrEmpty(DisplayMember))
                {
                    SetupItems(DisplayMember);
                }
            }
        }
        [Description("get/set DisplayMember")]
        public string DisplayMember
        {
            get { return msDisplayMember; }
            set
            {
                msDisplayMember = value;
                // Runs even for an empty name. With a source present, SetupItems then clears the
                // list and adds nothing, because each add requires a non-empty field name.
                SetupItems(msDisplayMember);
            }
        }
        [Description("get/set ValueMember")]
        public string ValueMember
        {
            get { return msValueMember; }
            set { msValueMember = value; }
        }
        [Description("get SelectedValue"), Browsable(false)]
        public object SelectedValue
        {
            get
            {
                object oReturn = null;

                DataTable theDataTable = null;
                ArrayList theArrayList = null;

                if (obDataSource != null)
                {
                    // The switch compares the exact runtime type name, so a class derived from
                    // DataTable or ArrayList matches neither case and the result stays null.
                    switch (obDataSource.GetType().Name)
                    {
                        case "DataTable":
                            theDataTable = (DataTable)obDataSource;
                            if (SelectedIndex != -1)
                            {
                                // The ValueMember column is tried first. DataField is used only as
                                // a fallback when that gave no value, and Columns[name] yields
                                // null for a name the table lacks.
                                if (theDataTable.Columns[ValueMember] != null)
                                {
                                    if (theDataTable.Rows[SelectedIndex][ValueMember] != null)
                                    {
                                        oReturn = theDataTable.Rows[SelectedIndex][ValueMember];
                                    }
                                }
                                if (theDataTable.Columns[DataField] != null)
                                {
                                    if (oReturn == null && theDataTable.Rows[SelectedIndex][DataField] != null)
                                    {
                                        oReturn = theDataTable.Rows[SelectedIndex][DataField];
                                    }
                                }
                            }
                            break;

                        case "ArrayList":
                            theArrayList = (ArrayList)obDataSource;
                            if (SelectedIndex != -1)
                            {
                                if (SelectedIndex <= theArrayList.Count)
                                {
                                    // Only SelectItem elements yield a value, namely their
                                    // Fieldname. Any other element type leaves the result null.
                                    if (theArrayList[SelectedIndex].GetType().Name == "SelectItem")
                                    {
                                        SelectItem theSelectItem = (SelectItem)theArrayList[SelectedIndex];
                                        oReturn = theSelectItem.Fieldname;
                                    }
                                }
                            }
                            break;
                    }
                }
                return oReturn;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            try
            {
                // Set on every text change, including typing. SetupItems sets it back to false
                // after a refill.
                IsModified = true;

                base.OnTextChanged(e);
            }
            catch { }
        }

        private void SetupItems(string sFieldName)
        {
            if (obDataSource != null)
            {
                // Clearing happens only when a source exists; with a null source the current items
                // stay untouched.
                Properties.Items.Clear();
                switch (obDataSource.GetType().Name)
                {
                    case "DataTable":
                        DataTable theTable = (DataTable)obDataSource;
                        for (int i = 0; i < theTable.Rows.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(sFieldName) && theTable.Rows[i][sFieldName] != null)
                            {
                                // Each row's field value is shown as its ToString text, in row
                                // order, which is what lets SelectedValue use SelectedIndex as a
                                // row index.
                                Properties.Items.Add(theTable.Rows[i][sFieldName].ToString());
                            }
                        }
                        break;

                    case "ArrayList":
                        ArrayList theArrayList = (ArrayList)obDataSource;
                        for (int i = 0; i < theArrayList.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(sFieldName) && !string.IsNullOrEmpty(theArrayList[i].ToString()))
                            {
                                // Elements are cast to SelectItem and listed by their Caption.
                                Properties.Items.Add(((SelectItem)theArrayList[i]).Caption);
                            }
                        }
                        break;
                }
                // Resets the flag so that filling the list is not counted as an edit.
                IsModified = false;
            }
        }
    }
}
