/*
 * Manages quantity-tiered bulk prices of an article in tblArticles_BulkPrices and picks the tier
 * that applies to a document. The article id is set through IdArticle, which also caches it in
 * msIdArticle for the lookups, Add and Update. GetBulkPrice and GetBulkDescription get their rows
 * from GetBaseTable. That method builds its SQL from GetBaseQuery and GetExtension: it tries a
 * strict query with quantity range and validity dates first, and falls back to a looser one when
 * that finds nothing. The callers then recheck each row and keep the last one that fits.
 */
using System;
using System.Data;
using ZallaFen;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Meldungen des Artikelgroßhandelspreises
	/// </summary>
	public class Articles_BulkPrices : TableHandlerDb
	{
		#region Attributes
		/// <summary>
		/// Cached copy of the article id, kept in step by the IdArticle setter. It filters the
		/// price lookups and is stamped by Add and Update.
		/// </summary>
		private string msIdArticle;

		#endregion  Attributes
		#region auto properties
		private Articles mclsArticles;
		#endregion  auto properties

		#region Constructors
		/// <exclude />
		public Articles_BulkPrices(IDbConnection conDb)
			: base (conDb)
		{
			Init();
		}
		/// <exclude />
		public Articles_BulkPrices(IDbConnection conDb, IDbTransaction transaction)
			: base (conDb, transaction)
		{
			Init();
		}
		#endregion  Constructors

		#region Initialization / Disposal
		/// <exclude />
		private void Init ()
		{
			// The field metadata can only be changed after Init has built it from the table, so
			// this order is required.
			Init ("tblArticles_BulkPrices");
			int iIdx = FieldIndex ("IdAuto");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("FromDate");
			_arrFields[iIdx].TypeCode = DataTypes.enuPeldaTix.TypeDate;
			iIdx = FieldIndex("ToDate");
			_arrFields[iIdx].TypeCode = DataTypes.enuPeldaTix.TypeDate;
		}

		#endregion  Initialization / Disposal

		#region Properties
		//Auto properties

		/// <exclude/>
		public Articles Articles
		{
			get
			{
				if (mclsArticles == null)
				{
					// Created once on this handler's connection. Later calls only re-assign the
					// current transaction.
					mclsArticles = new Articles(_conDb, Transaction);
				}
				else
				{
					mclsArticles.Transaction = Transaction;
				}
				return mclsArticles;
			}
		}


		public object IdAuto
		{
			get{ return FieldValGet("IdAuto"); }
		}


		public object IdArticle
		{
			get{ return FieldValGet("IdArticle") ;}
			set
			{
				// Writing the field and the cache together keeps the lookups, Add and Update on
				// the same article.
				FieldValSet("IdArticle", value) ;
				msIdArticle = DataHandler.CString(value);
			}
		}


		public object QuantityFrom
		{
			get{ return FieldValGet("QuantityFrom") ;}
			set{ FieldValSet("QuantityFrom", value) ;}
		}


		public object QuantityTo
		{
			get{ return FieldValGet("QuantityTo") ;}
			set{ FieldValSet("QuantityTo", value) ;}
		}


		public object FromDate
		{
			get{ return FieldValGet("FromDate") ;}
			set{ FieldValSet("FromDate", value) ;}
		}


		public object ToDate
		{
			get{ return FieldValGet("ToDate") ;}
			set{ FieldValSet("ToDate", value) ;}
		}


		public object IdAdress
		{
			get{ return FieldValGet("IdAdress") ;}
			set{ FieldValSet("IdAdress", value) ;}
		}


		public object UseForPurchase
		{
			get{ return FieldValGet("UseForPurchase") ;}
			set{ FieldValSet("UseForPurchase", value) ;}
		}


		public object UseForSale
		{
			get{ return FieldValGet("UseForSale") ;}
			set{ FieldValSet("UseForSale", value) ;}
		}


		public object Price
		{
			get{ return FieldValGet("Price") ;}
			set{ FieldValSet("Price", value) ;}
		}

		#endregion  Properties

		#region Methods
		private static string SqlText(string sValue)
		{
			// Doubles single quotes so the value stays inside its SQL literal. Null passes through
			// unchanged.
			return sValue == null ? null : sValue.Replace("'", "''");
		}


		/// <summary>
		/// Builds the conditions shared by both queries: the cached article, rows for the given
		/// address or with no address, the purchase or sale flag, and QuantityFrom at most the
		/// quantity. It adds no upper quantity bound and no dates.
		/// </summary>
		private string GetBaseQuery(bool bIsPurchaseDoc, double dblQuantity, string sIdAdress)
		{
			//select bestimmten Artikel nach jeweiligen Mengen -> verschiedene Bedingungen: Einkaufs/Verkaufsstaffel, Adresse, Zeitraum, Menge
			string sSql = "SELECT IdArticle,IdAdress,QuantityFrom,QuantityTo,Price,Description,FromDate,ToDate FROM tblArticles_BulkPrices ";
			sSql += " WHERE IdArticle='" + SqlText(msIdArticle) + "'";
			//oder keine Adresse eingetragen
			sSql += " AND (IdAdress='" + SqlText(sIdAdress) + "' OR " + DataHandler.IsNullCondition("IdAdress", mDatabaseType) + " ='')";
			//ausserdem Einkauf/Verkauf
			if (bIsPurchaseDoc)
				sSql += " AND UseForPurchase=" + DataHandler.CSqlBool(true, mDatabaseType);
			else
				sSql += " AND UseForSale=" + DataHandler.CSqlBool(true, mDatabaseType);
			//ausserdem muss die Menge grösser gleich Mindestmengenangabe des Textes existieren
			sSql += " AND QuantityFrom<=" + DataHandler.CSqlVal(dblQuantity, DataTypes.enuPeldaTix.TypeDouble, mDatabaseType);
			return sSql;
		}


		private string GetExtension(DateTime dDocDate)
		{
			// nur die Gültigkeitsdaten gelten
			string sSql = " AND " + DataHandler.IsNullCondition("FromDate", DataHandler.CSqlDate(dDocDate, mDatabaseType), mDatabaseType) + "<=" +
						  DataHandler.CSqlDate(dDocDate, mDatabaseType);
			sSql += " AND " + DataHandler.IsNullCondition("ToDate", DataHandler.CSqlDate(dDocDate, mDatabaseType), mDatabaseType) + ">=" +
						  DataHandler.CSqlDate(dDocDate, mDatabaseType);
			return sSql;




		}


		/// <summary>
		/// Example: tiers 1–9 and 10–99 with quantity 12. The base query keeps both, and the strict
		/// query adds QuantityTo &gt;= 12 and the date window, which leaves only the 10–99 tier.
		/// </summary>
		private DataTable GetBaseTable(bool bIsPurchaseDoc, double dblQuantity, string sIdAdress, DateTime dDocDate)
		{
			DataTable dtbTable = null;
			try
			{
				string sBaseSql = GetBaseQuery(bIsPurchaseDoc, dblQuantity, sIdAdress);
				string sSql = sBaseSql;

				//und die passende Menge
				sSql += " AND QuantityTo>=" + DataHandler.CSqlVal(dblQuantity, DataTypes.enuPeldaTix.TypeDouble, mDatabaseType);
				//aufsteigend sortieren
				sSql += GetExtension(dDocDate);
				sSql += " ORDER BY IdAdress";
				Command.CommandText = sSql;
	
				IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				DataSet dst = new DataSet();
				da.Fill(dst);
				// When the strict query finds nothing, the query is repeated without the
				// QuantityTo bound and the date window, keeping only the base conditions.
				if (dst.Tables[0].Rows.Count == 0)
				{
					//sonst ohne Obergrenze und Gültigkeitszeitraum abfragen
					sSql = sBaseSql + " ORDER BY IdAdress";
					dst.Dispose();
					da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
					dst = new DataSet();
	
					da.Fill(dst);


				}
				// The table is copied so the result stays usable after its dataset is disposed.
				dtbTable = dst.Tables[0].Copy();
				dst.Dispose();



				return dtbTable;
			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				// If the first query fails, dtbTable is still null here.
				return dtbTable;

			}
		}

		/// <summary>
		/// Gibt den Einkaufs-/Verkaufs-Großhandel wenn vorhanden zurück
		/// </summary>
		public double GetBulkPrice(bool bIsPurchaseDoc, double dblQuantity, string sIdAdress, DateTime dDocDate)
		{
			// Every row is rechecked against both quantity bounds and the validity dates, with
			// null dates counted as the document date. The last row that fits, in IdAdress order,
			// wins. 0.0 stands for no match, a null table or a failure.
			double dblPrice = 0.0;
			try
			{
				DataTable dtbTable = GetBaseTable(bIsPurchaseDoc,dblQuantity,sIdAdress,dDocDate);
				foreach (DataRow row in dtbTable.Rows)
				{
					double dblQuantityFrom = DataHandler.CDouble(row["QuantityFrom"]);
					double dblQuantityTo  = DataHandler.CDouble(row["QuantityTo"]);
					// Example: the tiers 1–9 at 10 and 10–99 at 8 with quantity 12. Only the
					// second tier passes, so the result is 8.
					if ((dblQuantityFrom <= dblQuantity)&&(dblQuantityTo >= dblQuantity))
					{
						DateTime dFromDate ;
						if (Convert.IsDBNull(row["FromDate"]))
							dFromDate = dDocDate;
						else
							dFromDate = DataHandler.CDate(row["FromDate"]);
						DateTime dTodate ;
						if (Convert.IsDBNull(row["ToDate"]))
							dTodate = dDocDate;
						else
							dTodate  = DataHandler.CDate(row["ToDate"]);
						// Equal dates pass, so a tier is valid on its first and last day.
						if (dFromDate <= dDocDate && dTodate >=dDocDate)	
 						{
							dblPrice = DataHandler.CDouble(row["Price"]);

						}						
						
					}		
				}



			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblPrice;
		}


		/// <summary>
		/// Uses the same selection as the four-argument overload and also returns the winning row's
		/// Description. sDescription is left unchanged when no row fits.
		/// </summary>
		public double GetBulkPrice(bool bIsPurchaseDoc, double dblQuantity, string sIdAdress, DateTime dDocDate, ref string sDescription)
		{
			double dblPrice = 0.0;
			try
			{
				DataTable dtbTable = GetBaseTable(bIsPurchaseDoc,dblQuantity,sIdAdress,dDocDate);
				foreach (DataRow row in dtbTable.Rows)
				{
					double dblQuantityFrom = DataHandler.CDouble(row["QuantityFrom"]);
					double dblQuantityTo  = DataHandler.CDouble(row["QuantityTo"]);
					if ((dblQuantityFrom <= dblQuantity)&&(dblQuantityTo >= dblQuantity))
					{
						DateTime dFromDate ;
						if (Convert.IsDBNull(row["FromDate"]))
							dFromDate = dDocDate;
						else
							dFromDate = DataHandler.CDate(row["FromDate"]);
						DateTime dTodate ;
						if (Convert.IsDBNull(row["ToDate"]))
							dTodate = dDocDate;
						else
							dTodate  = DataHandler.CDate(row["ToDate"]);
						if (dFromDate <= dDocDate && dTodate >=dDocDate)	
						{
							dblPrice = DataHandler.CDouble(row["Price"]);
							sDescription = DataHandler.CString(row["Description"]);

						}						
						
					}		
				}



			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblPrice;
		}


		/// <summary>
		/// Uses the same selection but returns only the Description. It returns an empty string
		/// when no row fits or the lookup fails.
		/// </summary>
		public string GetBulkDescription(bool bIsPurchaseDoc, double dblQuantity, string sIdAdress, DateTime dDocDate)
		{
			string sDescription = "";
			try
			{
				DataTable dtbTable = GetBaseTable(bIsPurchaseDoc,dblQuantity,sIdAdress,dDocDate);

				foreach (DataRow row in dtbTable.Rows)
				{
					double dblQuantityFrom = DataHandler.CDouble(row["QuantityFrom"]);
					double dblQuantityTo  = DataHandler.CDouble(row["QuantityTo"]);
					if ((dblQuantityFrom <= dblQuantity)&&(dblQuantityTo >= dblQuantity))
					{
						DateTime dFromDate ;
						if (Convert.IsDBNull(row["FromDate"]))
							dFromDate = dDocDate;
						else
							dFromDate = DataHandler.CDate(row["FromDate"]);
						DateTime dTodate ;
						if (Convert.IsDBNull(row["ToDate"]))
							dTodate = dDocDate;
						else
							dTodate  = DataHandler.CDate(row["ToDate"]);
						if (dFromDate <= dDocDate && dTodate >=dDocDate)	
						{
							sDescription = DataHandler.CString(row["Description"]);
							
						}						
						
					}		
				}



			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return "";
			}
			return sDescription;
		}




		/// <exclude/>
		/// <summary>
		/// Add new record (data row) in memory.
		/// Fields with default values we're filled with defaults.
		/// </summary>
		public override void Add()
		{
			// The row is created with its defaults first. The cached article id is written
			// afterwards.
			base.Add ();
			//Add : IdArticle
			base.FieldValSet("IdArticle", msIdArticle);
		}
		/// <summary>
		/// Ermittelt die Anzahl an Staffelungen für einen Artikel
		/// </summary>
		public int Count(string idArticle)
		{
			// An empty address means no address filter, so every tier of the article is counted.
			return Count(idArticle, "");
		}


		/// <summary>
		/// Ermittelt die Anzahl an Staffelungen für einen Artikel/Materialgruppe/Artikelgruppe
		/// </summary>
		/// <param name="sIdAdress">ID der Adresse oder wenn keine angegebn wird nur Artikel für alle abgefragt</param>
		public int Count(string idArticle, string sIdAdress)
		{
			string sSql;

			try
			{
				// Here a given address matches only that address, unlike GetBaseQuery, which also
				// admits rows without an address.
				sSql = "SELECT COUNT(*) FROM " + Tablename + " WHERE IdArticle='" + SqlText(idArticle)+"'";
				if (!string.IsNullOrEmpty(sIdAdress))
				{
					sSql += " AND IdAdress='" + SqlText(sIdAdress) + "'";
				}
				Command.CommandText = sSql;
				return DataHandler.CInt(Command.ExecuteScalar() );

			}
			catch(Exception exc)
			{
				_clsExHandler.HandleException(exc, ExHandler.enuExHandling.IgnoreException);
				return 0;
			}
			finally
			{
				CommandClear();
			}
		}




		public void Delete(string sIdArticle)
		{
			try
			{

				try
				{
					string sSql;
					// Deletes every tier of the article passed in, not of the cached one. A
					// failure is rethrown.
					sSql = "DELETE FROM " + Tablename + " WHERE IdArticle='" + SqlText(sIdArticle) + "'";
					Command.CommandText = sSql;
					Command.ExecuteNonQuery();

				}
				catch(Exception exc)
				{
					_clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
				}
			}
			finally
			{
				CommandClear();
			}
		}


		/// <summary>
		/// Kontrolliert ob Artikelgroßhandelspreise vorhanden sind
		/// </summary>
		public bool Exists(string sIdArticle, string sIdAdress,ExHandler.enuExHandling OnEx)
		{
			// True when at least one tier exists for the article, and for the address when one is
			// given.
			bool		bExits=false;
			try
			{
				string sSql;
				sSql = "SELECT Count(*) FROM "+Tablename+" WHERE IdArticle='"+SqlText(sIdArticle)+"'";
				if (!string.IsNullOrEmpty(sIdAdress))
				{
					sSql += " AND IdAdress='" + SqlText(sIdAdress) + "'";
				}
				Command.CommandText = sSql;
				if (Convert.ToInt32(Command.ExecuteScalar())!=0)
					bExits = true;		
				
			}
			catch(Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();
			}
			return bExits;
		}


		/// <exclude/>
		public DataTable Query(string sIdAdress, ExHandler.enuExHandling OnEx)
		{
			// If the cache holds a non-empty id, the current record's IdArticle field is used
			// instead. Otherwise the cached value itself is passed on.
			string sIdArticle = msIdArticle;
			if (DataHandler.CString(sIdArticle) != "")
			{
				sIdArticle = IdArticle.ToString();
			}
			return Query(sIdArticle,sIdAdress, OnEx);
		}

		/// <param name="sIdArticle">idArticle</param>
		/// <param name="sIdAdress">Id der Adresse oder wenn nicht angegebn wird nur Artikel für alle abgefragt</param>
		public DataTable Query(string sIdArticle, string sIdAdress, ExHandler.enuExHandling OnEx)
		{
			IDataAdapter dta;
			DataSet dst;
			DataTable dtb;

			try
			{
				string sSql;
				// The LEFT JOIN keeps tiers without an address, with null company names. Rows are
				// grouped by address, then by the sale flag, then by ascending QuantityFrom.
				sSql = "SELECT B.*, A.CompanyName1, A.CompanyName2 FROM " + Tablename + " AS B LEFT JOIN tblAdress AS A "
					+ " ON B.IdAdress = A.ID WHERE B.IdArticle='"+SqlText(sIdArticle)+"'";
				if (!string.IsNullOrEmpty(sIdAdress))
				{
					sSql += " AND B.IdAdress='" + SqlText(sIdAdress) + "'";
				}
				sSql += " ORDER BY B.IdAdress, B.UseForSale, B.QuantityFrom ASC";
			
				dta = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb,Transaction, sSql);
				dst = new DataSet(Tablename);
				dta.Fill(dst);
	
				dtb = dst.Tables[0];

			}
			catch(Exception Exc)
			{
				_clsExHandler.HandleException(Exc, OnEx);
				// When OnEx does not rethrow, the caller gets null instead of an empty table.
				dtb = null;

			}
			return dtb;
		}



		public override void Update()
		{
			// Only a non-empty cached id overwrites the row's IdArticle before saving. Otherwise
			// the field keeps the value it already holds.
			if (DataHandler.CString(msIdArticle) != "")
			{
				FieldValSet("IdArticle",msIdArticle);
			}
			base.Update();
		}
		#endregion  Methods
	}
}
