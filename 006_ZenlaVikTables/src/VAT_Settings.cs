/*
 * Handles tblVAT_Settings rows, keyed by a string ID. The file reads and writes the row's fields,
 * turns a numbered VAT setting into a string, and fills a list control with all rows ordered by
 * ID. It also adds a row after an ID check and copies the current row's non-key fields under a new
 * ID.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.BandedGrid;

using ZallaFen;
using enuExHandling = ZallaFen.ExHandler.enuExHandling;
using enuMsgNoPs = ZallaFen.ExHandler.enuMsgNoPs;
using ZallaFen.DBConnection;
using ZenlaVik.Tables;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Handelt die Tabelle tblVAT_Settings
	/// </summary>
	public class VAT_Settings : TableHandlerDb
	{
		#region Construct./Destruct.

		public VAT_Settings(IDbConnection conDb):base (conDb)
		{
			Init();
		}
		public VAT_Settings(IDbConnection conDb, IDbTransaction transaction):base (conDb, transaction)
		{
			Init();
		}
		
		private void Init()
		{
			Init("tblVAT_Settings");
		}

		#endregion

		#region Properties

		public object ID
		{
			get {return FieldValGet("ID");}
			set {FieldValSet("ID",value);}
		}

		public object ShortText
		{
			get {return FieldValGet("ShortText");}
			set {FieldValSet("ShortText",value);}
		}

		public object VATSetting1
		{
			get {return FieldValGet("VATSetting1");}
			set {FieldValSet("VATSetting1",value);}
		}

		public object VATSetting2
		{
			get {return FieldValGet("VATSetting2");}
			set {FieldValSet("VATSetting2",value);}
		}

		public object VATSetting3
		{
			get {return FieldValGet("VATSetting3");}
			set {FieldValSet("VATSetting3",value);}
		}

        public object VATSetting4
        {
            get { return FieldValGet("VATSetting4"); }
            set { FieldValSet("VATSetting4", value); }
        }

        public object VATSetting5
        {
            get { return FieldValGet("VATSetting5"); }
            set { FieldValSet("VATSetting5", value); }
        }

		public object Description
		{
			get {return FieldValGet("Description");}
			set {FieldValSet("Description", value);} 
		}

		#endregion

        #region public functions
		public string GetVatSettingString(int iPlace)
		{
            // The field name is built from the number, so iPlace 2 reads VATSetting2. The value is
            // turned into an integer and then into text, with every "0" replaced by "1"; a stored
            // 0 comes back as "1".
            string s = DataHandler.CInt(FieldValGet("VATSetting" + iPlace.ToString())).ToString();
            return s.Replace("0", "1");
		}

        #endregion

        #region control handling
        public void FillListControl(Control ctlX)
        {
            FillListControl(ctlX, null);
        }

        public void FillListControl(Control ctlX, string emptyItem)
        {
            try
            {
                // All rows are loaded in ascending ID order, with ShortText shown and ID used as
                // each item's value; errors are ignored.
                string sSql = "SELECT * FROM " + Tablename + " ORDER BY ID ASC";
                DataSet dsTmp = new DataSet(Tablename);
                IDataAdapter adTmp = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                adTmp.Fill(dsTmp);
                ScreenHandler.ListControlFill(ctlX, dsTmp.Tables[0], "ShortText", "ID", false, emptyItem);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
        }

        #endregion

        #region CRUD
        public void Add(string id)
        {
            // An empty id skips validation and the duplicate test, and ID is then set to "".
            if (id != "")
            {
                CheckId(id, enuExHandling.ThrowException);
                // The base Exists is called with IgnoreException, so a failed lookup counts as not
                // existing and does not stop the add.
                if (base.Exists(id, enuExHandling.IgnoreException))
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, id);
                }
            }

            base.Add();

            // Primärschlüssel schreiben
            ID = id;
        }

        public bool CheckId(object id, enuExHandling onEx)
        {
            bool bReturn = false;
            try
            {
                // The ID is checked as a string against the bounds 1 and 15. A failure is thrown
                // here and handled per onEx, which then returns false.
                DataHandler.CheckValue(id, DataTypes.enuPeldaTix.TypeString, 1, 15, enuExHandling.ThrowException, "ID");
                bReturn = true;
                return bReturn;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return bReturn;
            }
        }

        public void Copy(string newID)
        {
            try
            {
                // The copy shares this connection and transaction. Add validates newID and raises
                // an error on a duplicate, which the catch shows as a message.
                VAT_Settings clsTmp = new VAT_Settings(Connection, Transaction);
                clsTmp.Add(newID);
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Only non-key fields are copied, so the new row keeps the ID written by Add.
                    if (!_arrFields[i].PrimaryKey)
                        clsTmp.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                }
                clsTmp.Update();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }
        }
        #endregion
    }
}
