/*
 * Handles the lines of one price list in tblPriceLists_Details. Every query, delete and write is
 * scoped to the IdPriceList set from outside, normally by PriceLists.Details. Add and Update both
 * stamp that key onto the row, so each saved line belongs to the list current at save time. Query
 * returns the lines in Line order. On request it adds a resolved Description and a text label for
 * the rebate kind, written per database type.
 */
using System;
using System.Data;
using ZallaFen;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
	public class PriceLists_DetailsOleDb : TableHandlerDb
	{
		// Field variables
        private string          msIdPriceList;

        public PriceLists_DetailsOleDb(IDbConnection conDb) : base(conDb)
		{
			Init();
		}

        public PriceLists_DetailsOleDb(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
		{
			Init();
		}


		private void Init()
		{
			Init("tblPriceLists_Details");
		}


		public string IdPriceList
		{
			set { msIdPriceList = value; }
		}

		public  override void Add()
		{
			base.Add();
			// Set after base.Add so the fresh record carries the owning list's key.
			base.FieldValSet("IdPriceList", msIdPriceList);
		}
	

		/// <summary>
		/// Removes every line of the current list in one statement. It then resets the edit mode so
		/// no pending add or edit survives. Failures are rethrown, and the command is cleared in
		/// all cases.
		/// </summary>
		public  void DeleteAll()
		{	// Alle Unterdatensätze der Preisliste löschen
			try
			{
				string				SQL;
				SQL					= "DELETE FROM " + Tablename + " WHERE IdPriceList='" + SqlText(msIdPriceList) + "'";
				Command.CommandText	= SQL;
				Command.ExecuteNonQuery();
				_iEditMode			= TableHandler.enuEditModes.EditModeNone;
			}
			catch (System.Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();
			}
		}
		

		public DataTable Query(string line, ExHandler.enuExHandling OnEx)
		{
			return Query(line, false, OnEx);
		}

		/// <summary>
		/// The Description column takes the article's DescriptionLine1 when IdArticle is non-empty.
		/// Otherwise it takes the Description of the type 'S' rebate group named in
		/// IdSalesRebatGroup. RebatKind maps 0 and 1 to their labels and any other value to the
		/// third label.
		/// </summary>
		public DataTable Query(string line, bool additionalFields, ExHandler.enuExHandling OnEx)
		{
			IDataAdapter	adapter;
			DataSet		ds;
			string		Sql;

			try
			{
				Sql				= "SELECT * FROM " + Tablename + " WHERE IdPriceList='" + SqlText(msIdPriceList) + "'";
				if (additionalFields)
				{
					Sql			= "SELECT *, ";
					switch (mDatabaseType)
					{
						case DataHandler.SupportedDatabases.MSAccess:
							Sql			+= "IIF(IIF(IdArticle IS NULL, '', IdArticle) <> '',(Select DescriptionLine1 From tblArticles WHERE ID=IdArticle),(SELECT Description FROM tblRebatGroups WHERE Type = 'S' AND Groupname = IdSalesRebatGroup)) AS Description, ";
							Sql			+= "IIF(KindOfRebat=0, 'Rabattsatz', IIF(KindOfRebat=1, 'Nettopreis', 'EK + Aufschlag')) AS RebatKind ";
							break;
						case DataHandler.SupportedDatabases.MicrosoftSqlServer:
						case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
							Sql			+= "CASE WHEN ISNULL(IdArticle, '') <> '' THEN (Select DescriptionLine1 From tblArticles WHERE ID=IdArticle) ELSE (SELECT Description FROM tblRebatGroups WHERE Type = 'S' AND Groupname = IdSalesRebatGroup) END AS Description, ";
							Sql			+= "CASE KindOfRebat WHEN 0 THEN 'Rabattsatz' WHEN 1 THEN 'Nettopreis' ELSE 'EK + Aufschlag' END AS RebatKind ";
							break;
						case DataHandler.SupportedDatabases.MySql:
						case DataHandler.SupportedDatabases.MariaDB:
							Sql         += "CASE WHEN IFNULL(IdArticle, '') <> '' THEN (Select DescriptionLine1 From tblArticles WHERE ID=IdArticle) ELSE (SELECT Description FROM tblRebatGroups WHERE Type = 'S' AND Groupname = IdSalesRebatGroup) END AS Description, ";
							Sql			+= "CASE KindOfRebat WHEN 0 THEN 'Rabattsatz' WHEN 1 THEN 'Nettopreis' ELSE 'EK + Aufschlag' END AS RebatKind ";
							break;
					}
					Sql				+= "FROM " + Tablename + " WHERE IdPriceList='" + SqlText(msIdPriceList) + "'";
				}
				
				// A non-empty line must parse as an integer and restricts the result to that one
				// Line. A non-numeric value throws and ends in the OnEx handling, which returns
				// null if it does not throw.
				if (line != "") {
					Sql			    += " AND Line=" + int.Parse(line);
				}
				Sql				    += " ORDER BY Line ASC";

				adapter				= SDDBConnection.GetAdapter(_conDb, Transaction, Sql);
				ds					= new DataSet();
				adapter.Fill(ds);
				return				ds.Tables[0];
							
			}
			catch (System.Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}
	
		
		public override void Update() 
		{
			// Re-stamps the key right before saving, so a row keeps the list id current at save
			// time even if IdPriceList changed after Add.
			FieldValSet("IdPriceList", msIdPriceList);
			base.Update(); 
		}

		
		public object Line
		{
			get { return FieldValGet("Line"); }
			set { FieldValSet("Line", value); }
		}	
		public object IdSalesRebatGroup
		{
			get { return FieldValGet("IdSalesRebatGroup"); }
			set { FieldValSet("IdSalesRebatGroup", value); }
		}	
		public object IdArticle
		{
			get { return FieldValGet("IdArticle"); }
			set { FieldValSet("IdArticle", value); }
		}	
		public object KindOfRebat
		{
			get { return FieldValGet("KindOfRebat"); }
			set { FieldValSet("KindOfRebat", value); }
		}	
		public object Amount
		{
			get { return FieldValGet("Amount"); }
			set { FieldValSet("Amount", value); }
		}	

		private static string SqlText(string value)
		{
			if (value == null)
				return "";
			return value.Replace("'", "''");
		}
	}
}
