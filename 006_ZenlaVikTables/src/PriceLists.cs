/*
 * Handles the price list header table tblPriceLists and the rebate lookups that depend on it. Add,
 * Edit, Delete and Update check a menu permission first. Add and Update also validate the ID and
 * reject duplicates. Details returns one lazily created PriceLists_DetailsOleDb, keyed to the
 * current header and sharing its transaction. Copy uses it to clone a list together with all its
 * lines inside one transaction. Rebat finds an address's price list in tblAdress and hands off to
 * RebatFromPricelist. That method tries an article-specific detail row first and falls back to the
 * article's sales rebate group.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;
using ZallaFen.DBConnection;
using DevExpress.XtraEditors;
namespace ZenlaVik.Tables
{
	/// <summary>
	/// Underlying DataHandler and convenient methods.
	/// </summary>
	public class PriceLists : TableHandlerDb
	{
		// Field variables
		private PriceLists_DetailsOleDb		mclsDetails;


		/// <summary>
		/// Konnstruktor
		/// </summary>
		/// <param name="conDb">Datenbankverbindung.</param>
		public PriceLists(IDbConnection conDb) : base(conDb)
		{
			Init();
		}
		public PriceLists(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
		{
			Init();
		}


		/// <summary>
		/// Besides the table, sets the base field msMenuId for this handler.
		/// </summary>
		private void Init()
		{
			Init("tblPriceLists");
			msMenuId			= "mnuSetup_PriceLists";
		}

		public  override void Add()
		{
			// An empty id skips the format and duplicate checks in Add(string).
			Add("");
		}

		/// <summary>
		/// The permission check runs before any validation, so a caller without MENU_A1 fails even
		/// with a bad id. ID is assigned after base.Add so that it lands on the new record.
		/// </summary>
		public void Add(string id)
		{
			CheckPermission("MENU_A1");

			if (id != "")
			{
				CheckId(id, ExHandler.enuExHandling.ThrowException);
				if (Exists(id, ExHandler.enuExHandling.IgnoreException)) {
					_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, ID);
				}
			}
			base.Add();
			ID					= id;
		}
	
		/// <summary>
		/// Prüfung, ob Informationen den Anforderungen des Feldes entsprechen.
		/// </summary>
		/// <param name="id">ID der Preisliste, die geprüft werden soll.</param>
		public bool CheckId(object id, ExHandler.enuExHandling onEx)
		{
			try
			{
				DataHandler.CheckValue(	id, 
				                       DataTypes.enuPeldaTix.TypeUcaseString, 
				                       1, 
				                       15, 
				                       ExHandler.enuExHandling.ThrowException, 
				                       "ID");
				return true;
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, onEx);
				return false;
			}
		}


		/// <summary>
		/// Returns newID unchanged. Failures are rethrown after any rollback.
		/// </summary>
		public string Copy(string newID)
		{	// Preisliste mit den Eigenschaften der aktuellen Preisliste kopieren
			DataTable	dt;
			bool		blnTransact;
			string		s;

			s                   = newID;
			blnTransact			= false;

			try
			{
                var clsSource   = new PriceLists(Connection);

				// A transaction is opened only when none is active. blnTransact records that this
				// method owns it, so commit, rollback and reset below happen only in that case and
				// an outer transaction is left to its owner.
				if (Transaction == null)
				{
					Transaction	= _conDb.BeginTransaction();
					blnTransact		= true;
				}
				clsSource.Transaction	= Transaction;

				// Add(newID) checks the permission and rejects an existing newID before any field
				// is copied.
				clsSource.Add(newID);

				// Copies every non-key field of the current record, so only the primary key
				// differs between the source and the copy.
				for (int i = 0; i < _arrFields.Length; i++)
				{
					if (!_arrFields[i].PrimaryKey)
					{
						clsSource.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
					}
				}
				clsSource.Update();

				// Reads the current list's lines, since an empty line argument returns all of them
				// in Line order. Details is keyed to the current header by its getter.
				dt			= Details.Query("", ExHandler.enuExHandling.ThrowException);
				int			line	= 1;
				foreach (DataRow row in dt.Rows)
				{
					// clsSource.Details is keyed to newID by then, so Add stamps each new line
					// with the copy's IdPriceList.
					clsSource.Details.Add();
					foreach (DataColumn column in row.Table.Columns)
					{
						// Columns are matched by name. A column with no field (-1) or a
						// primary-key field is skipped.
						int fieldIndex			= clsSource.Details.FieldIndex(column.ColumnName);
						if (fieldIndex != -1)
						{
                            if (!clsSource.Details.FieldIsPrimaryKey(fieldIndex))
                            {
                                clsSource.Details.FieldValSet(fieldIndex, row.ItemArray.GetValue(column.Ordinal));
                            }
						}
					}
					clsSource.Details.Line	= line;

					clsSource.Details.Update();
					line++;
				}

				if (blnTransact)
				{
					Transaction.Commit();
				}

				}
			catch (System.Exception ex)
			{
				if (blnTransact)
				{
					Transaction.Rollback();
				}
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				if (blnTransact)
				{
					Transaction		= null;
				}
				CommandClear();

			}
			return s;
		}


		/// <summary>
		/// Requires MENU_A3 before the base delete runs.
		/// </summary>
		public override bool Delete(bool dialog)
		{
			CheckPermission("MENU_A3");
			return base.Delete (dialog);
		
		}


		public override void Edit()
		{	
			// Requires MENU_A2 before the base edit runs.
			CheckPermission("MENU_A2");
			base.Edit();
		}


		public void FillComboKindOfRebats(SDComboBox ctlX)
		{	
			try
			{

				// Builds an in-memory list of the three rebate kinds, coded 0, 1 and 2. The labels
				// match the RebatKind text that PriceLists_DetailsOleDb.Query produces, and code 1
				// is the one RebatFromPricelist treats as a net price.
				DataTable	dt		= new DataTable();
				DataColumn	column	= new DataColumn();
				column.DataType		= System.Type.GetType("System.Int32");
				column.ColumnName	= "KindOfRebat";
				dt.Columns.Add(column);
				column				= new DataColumn();
				column.DataType		= System.Type.GetType("System.String");
				column.ColumnName	= "Text";
				dt.Columns.Add(column);
			
				DataRow	row;
				row					= dt.NewRow();
				row["KindOfRebat"]	= 0;
                row["Text"]      	= "Rabattsatz";
				dt.Rows.Add(row);
				row					= dt.NewRow();
				row["KindOfRebat"]	= 1;
                row["Text"]     	= "Nettopreis";
				dt.Rows.Add(row);
				row					= dt.NewRow();
				row["KindOfRebat"]	= 2;
                row["Text"]     	= "EK + Aufschlag";
				dt.Rows.Add(row);
				
				ctlX.DisplayMember	= "Text";
				ctlX.ValueMember	= "KindOfRebat";
				ctlX.DataSource		= dt;
				}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
		}
	

		public void FillListControl(Control ctlX, string emptyItem)
		{
			try
			{
				// Shows each list's Description and stores its ID as the item value.
				ScreenHandler.ListControlFill(ctlX, DataTable(), "Description", "ID", false, emptyItem);
				}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
		}


		/// <summary>
		/// Ermittelt den Rabatt eines Artikels aus der Preisliste, die in der
		/// Adresse hinterlegt ist.
		/// </summary>
		/// <param name="idAdress">ID der Adresse.</param>
		/// <param name="idArticle">ID des Artikels.</param>
		/// <param name="isNetPrice">Netto oder nicht.</param>
		/// <param name="iKindOfRebat">Art des Rabattes.</param>
		/// <returns>Rabatt in %.</returns>
		public float Rebat(string idAdress, string idArticle, ref bool isNetPrice, ref int iKindOfRebat)
		{
			// isNetPrice is reset and 0 is returned when the address is missing or has no price
			// list, and in those cases iKindOfRebat is left untouched. Errors also give 0, after
			// the message is shown.
			IDataReader dr	            = null;
			try
			{
				isNetPrice		        = false;
                string SQL              = "SELECT ID, IdPriceList FROM tblAdress WHERE ID='" + SqlText(idAdress) + "'";

				// Preisliste aus der Adresse holen
				Command.CommandText     = SQL;
				dr                      = Command.ExecuteReader();
				if (dr.Read()) 
				{
					if (DataHandler.CString(dr["IdPriceList"])!="")
					{
						string  idPricelist = DataHandler.CString(dr["IdPriceList"]);
						// The reader is closed first because RebatFromPricelist opens new readers
						// on the same shared Command.
						dr.Close();
						return RebatFromPricelist(idPricelist, idArticle, ref isNetPrice, ref iKindOfRebat);
					}
				}
				return 0;
				}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
				return 0;
			} 
			finally
			{
				if (dr != null)
				{
					dr.Close();
					dr.Dispose();
				}
			}
		}

		
		/// <summary>
		/// Only the first matching row is used. When neither query matches, the result is 0 with
		/// isNetPrice false and iKindOfRebat unchanged.
		/// </summary>
		public float RebatFromPricelist(string idPricelist, string idArticle, ref bool isNetPrice, ref int iKindOfRebat)
		{
			IDataReader dr	= null;
			try
			{
				isNetPrice		             = false;
                string SQL                   = "SELECT IdPriceList, IdArticle, KindOfRebat, Amount FROM tblPriceLists_Details "
                                             + "WHERE IdPriceList='" + SqlText(idPricelist) + "' AND IdArticle='" + SqlText(idArticle) + "'";
				
				Command.CommandText          = SQL;
				dr                           = Command.ExecuteReader();
				if (dr.Read()) {
					iKindOfRebat             = DataHandler.CInt(dr["KindOfRebat"]);
					// Only kind "1" marks a net price. Kinds 0 and 2 leave isNetPrice false.
					if (dr["KindOfRebat"].ToString() == "1") {
						isNetPrice = true;
					}
					else {
						isNetPrice = false;
					}
					return                     DataHandler.CFloat(dr["Amount"]);
				}
				// Closed before the fallback query reuses Command.
				dr.Close();

				// Nicht gefunden? Jetzt in der Artikelgruppe suchen
                SQL               = "SELECT P.IdSalesRebatGroup, P.KindOfRebat, P.Amount FROM tblPriceLists_Details P INNER JOIN tblArticles ART ON P.IdSalesRebatGroup=ART.SalesRebatGroup "
                                  + "WHERE P.IdPriceList='" + SqlText(idPricelist) + "' AND ART.ID='" + SqlText(idArticle) + "' ";
                SQL              += "AND " + DataHandler.IsNullCondition("P.IdSalesRebatGroup", "''", mDatabaseType) + " <> ''";
				Command.CommandText      = SQL;
				dr                       = Command.ExecuteReader();
				if (dr.Read()) {
					iKindOfRebat             = DataHandler.CInt(dr["KindOfRebat"]);
					if (dr["KindOfRebat"].ToString() == "1") {
						isNetPrice               = true;
					}
					else {
						isNetPrice               = false;
					}
					return                     DataHandler.CFloat(dr["Amount"]);
				}
				return                       0;

			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
				return 0;
			} 
			finally
			{
				if (dr != null)
				{
					dr.Close();
					dr.Dispose();
				}
			}
		}
		


		/// <summary>
		/// Validation always runs, so an invalid ID throws even for an edit. The duplicate check
		/// applies only to new records.
		/// </summary>
		public override void Update()
		{
			CheckId(ID, ExHandler.enuExHandling.ThrowException);
			if (EditMode == TableHandler.enuEditModes.EditModeAdd)
			{
				if (Exists(ID.ToString(), ExHandler.enuExHandling.IgnoreException)) {
					_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, ID);
				}
			}
			base.Update();
		}

		public object ID 
		{
			get{return FieldValGet("ID");} 
			set{FieldValSet("ID", value);}
		}
		public object Description 
		{
			get { return FieldValGet("Description"); }
			set { FieldValSet("Description", value); }
		}

		/// <summary>
		/// Each access points the shared detail handler at the current transaction and key.
		/// IdPriceList is "" when no header record is loaded, so callers should position on a
		/// header before using Details.
		/// </summary>
		public PriceLists_DetailsOleDb Details
		{   // Unterdetails zur Tabelleneingabe des Kopfdatensatzen
			get
			{
				if (mclsDetails == null)
				{
					mclsDetails				= new PriceLists_DetailsOleDb(_conDb, Transaction);
				}
				else
				{
					mclsDetails.Transaction	= Transaction;
				}				
				if (IsNothing)
				{	// Kopfdatensatz existiert nicht. Aktuelles Unterdetail setzen
					mclsDetails.IdPriceList	= "";
				}
				else
				{	// Kopfdatensatz existiert. Schlüssel setzen 
					mclsDetails.IdPriceList	= ID.ToString();
				}
				return mclsDetails;
			}
		}

		private static string SqlText(string value)
		{
			if (value == null)
				return "";
			return value.Replace("'", "''");
		}
	}
}
