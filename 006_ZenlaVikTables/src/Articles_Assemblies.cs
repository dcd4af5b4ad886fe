/*
 * Reads and writes the component positions of an assembly article in tblArticles_Assemblies, and
 * totals costs, prices, surcharges and manufacturing minutes over them. The parent article id is
 * set through IdArticle and cached in msIdArticle. Every total, Query and DeleteAll filter on that
 * id, and Add and Update stamp it onto the record, so it must be set before any of them is called.
 * Each total loads the 'A' positions joined to tblArticles and reads each component into the
 * shared Articles instance to get its price or minutes. It then scales that value by Pieces,
 * Quantity and, in most totals, a unit divisor, and adds it up. Any failure inside a total is
 * handled without rethrowing and gives 0.
 */
using System;
using System.Data;
using ZallaFen;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Bestandteile von Artikeln
	/// </summary>
	public class Articles_Assemblies : TableHandlerDb
	{
		#region Attributes
		/// <summary>
		/// Parent article id, written only through the IdArticle setter. It is the filter of every
		/// total, Query and DeleteAll, and Add and Update copy it into the IdArticle column.
		/// </summary>
		string msIdArticle;
		#endregion  Attributes
		#region auto properties
		/// <summary>
		/// Created on first use by the Articles property and reused afterwards, so each component
		/// lookup overwrites the record it held before.
		/// </summary>
		private Articles mclsArticles;
		
		#endregion  auto properties

		#region Constructors
		/// <exclude />
		public Articles_Assemblies(IDbConnection conDb)
			: base (conDb)
		{
			Init();
		}
		/// <exclude />
		public Articles_Assemblies(IDbConnection conDb, IDbTransaction transaction)
			: base (conDb, transaction)
		{
			Init();
		}
		#endregion  Constructors

		#region Initialization / Disposal
		/// <exclude />
		private void Init ()
		{
			// Binds this handler to tblArticles_Assemblies. Both constructors call it before any
			// field can be read or written.
			Init ("tblArticles_Assemblies");
		}

		#endregion  Initialization / Disposal

		#region Properties
		//Auto properties

		/// <exclude/>
		public Articles Articles
		{
			// The first access creates the instance on this handler's connection. Later accesses
			// only re-assign the transaction, so component lookups run in whatever transaction
			// this handler holds at that moment.
			get
			{
				if (mclsArticles == null)
				{
					mclsArticles = new Articles(_conDb, Transaction);
				}
				else
				{
					mclsArticles.Transaction = Transaction;
				}
				return mclsArticles;
			}
		}


		
		/// <summary>
		/// ID des Artikels von der aus ermittelt wird
		/// </summary>
		public string IdArticle
		{
			// Set-only: the value goes into the cache, not into a field of the current row. Add
			// and Update write it to the row later.
			set{  msIdArticle = value;}
		}


		/// <summary>
		/// Position der Artikel
		/// </summary>
		public object Line
		{
			get{ return FieldValGet("Line") ;}
			set{ FieldValSet("Line", value) ;}
		}


		/// <summary>
		/// Reserviert für eine coole Einrückungshirarchie bei der Auswahl eines Artikels
		/// (Zeichenfolge bei der Hirarchieebene * in  IndentKey einfügen 
		/// </summary> 
		public object Indent
		{
			get{ return FieldValGet("Indent") ;}
			set{ FieldValSet("Indent", value) ;}
		}


		/// <summary>
		/// Only positions with PosType 'A' enter the cost, price, surcharge and minute totals
		/// below.
		/// </summary>
		public object PosType
		{
			get{ return FieldValGet("PosType") ;}
			set{ FieldValSet("PosType", value) ;}
		}


		public object ArticleId
		{
			get{ return FieldValGet("ArticleId") ;}
			set{ FieldValSet("ArticleId", value) ;}
		}


		/// <summary>
		/// In every total below, a Pieces value of 0 is read as 1.
		/// </summary>
		public object Pieces
		{
			get{ return FieldValGet("Pieces") ;}
			set{ FieldValSet("Pieces", value) ;}
		}


		/// <summary>
		/// The totals convert Quantity with Convert.ToSingle, so a DBNull quantity throws
		/// InvalidCastException and the whole total returns 0.
		/// </summary>
		public object Quantity
		{
			get{ return FieldValGet("Quantity") ;}
			set{ FieldValSet("Quantity", value) ;}
		}
		#endregion  Properties

		#region Methods
		/// <summary>
		/// Doubles each single quote so the value stays inside a quoted SQL literal; for example
		/// a'b becomes a''b. Null passes through as null.
		/// </summary>
		private static string SqlText(string sValue)
		{
			return sValue == null ? null : sValue.Replace("'", "''");
		}


		/// <summary>
		/// Berechnet den Selbstkostenpreis des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// </summary>
		public double PurchasePrice(bool includeMerchandiseArticles)
		{
			// Adds Pieces × Quantity × (ManufacturingCosting + MerchandiseArticles) for each
			// component, with no unit divisor. Example: Pieces 2, Quantity 3, ManufacturingCosting
			// 4 and MerchandiseArticles 1 add 2 × 3 × 5 = 30.
			double dblSum = 0.0;
			try
			{
				string sSql = "SELECT ArticleId,Pieces,Quantity,MerchandiseArticle,PurchasePriceUnit FROM "
					+ "tblArticles_Assemblies D "
					+ "LEFT JOIN tblArticles A ON A.ID=D.ArticleId"
					+ " WHERE IdArticle='"
					+ SqlText(msIdArticle)
					+ "' AND PosType='A'";
				// When merchandise articles are excluded, they are removed in SQL, so they never
				// reach the loop.
				if (!includeMerchandiseArticles)
				{
					sSql += " AND MerchandiseArticle=0";
				}
				Command.CommandText = sSql;
				// The adapter runs sSql on this handler's connection and current transaction.
				IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				DataSet dst = new DataSet();
				da.Fill(dst);

				foreach (DataRow row in dst.Tables[0].Rows)
				{
					// Read loads the component into the shared Articles instance. A component that
					// cannot be read is skipped and adds nothing.
					if (Articles.Read(row["ArticleId"].ToString(), ExHandler.enuExHandling.IgnoreException))
					{
						float fltQuantity = Convert.ToSingle(row["Quantity"]);
						//Mengeneinheitfaktor;
						float fltPieces = DataHandler.CFloat(row["Pieces"]);
						//Einkaufsmengeneinheit
						float fltPurchasePriceUnit = DataHandler.CFloat(row["PurchasePriceUnit"]);

						// An unset factor of 0 would otherwise zero the whole position.
						if (fltPieces == 0)
						{
							fltPieces = DataHandler.CFloat(1);
						}
						// Pieces and Quantity are multiplied in single precision and only then
						// widened for the double sum.
						dblSum += fltPieces * fltQuantity * (Articles.ManufacturingCosting + Articles.MerchandiseArticles);
					}
				}
				dst.Dispose();
			}
			catch (Exception Exc)
			{
				// The partial sum is dropped, so a caller sees the same 0.0 for a failure as for
				// an assembly without cost.
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblSum;
		}


		/// <summary>
		/// Berechnet die Personalkosten des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// **ohne Materialkosten
		/// </summary>
		public double PurchasePriceAssemblySalary()
		{
			// With both flags true, SQL keeps merchandise articles and the loop sums only
			// components whose IsLoanArticle is true.
			return PurchasePriceAssembly(true, true);
		}
		/// <summary>
		/// Berechnet den Einkaufspreis des Artikels.<br/>
		/// </summary>
		public double PurchasePriceAssembly(bool bincludeMerchandiseArticles)
		{
			// Passing false for the salary filter lets every component that passes the merchandise
			// filter count.
			return PurchasePriceAssembly(bincludeMerchandiseArticles, false);
		}


		/// <summary>
		/// Berechnet den Einkaufspreis des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// </summary>
		public double PurchasePriceAssembly(bool bincludeMerchandiseArticles, bool bonlySalaryArticles)
		{
			// Adds Pieces × Quantity / PurchasePriceUnit × PurchasePrice for each component.
			// Example: Pieces 0 (read as 1), Quantity 2.5, PurchasePriceUnit 100 and PurchasePrice
			// 40 add 1 × 2.5 / 100 × 40 = 1.0.
			double dblSum = 0.0;
			try
			{
				string sSql = "SELECT ArticleId,Pieces,Quantity,MerchandiseArticle,PurchasePriceUnit FROM "
					+ "tblArticles_Assemblies D "
					+ "LEFT JOIN tblArticles A ON A.ID=D.ArticleId"
					+ " WHERE IdArticle='"
					+ SqlText(msIdArticle)
					+ "' AND PosType='A'";
				if (!bincludeMerchandiseArticles)
				{
					sSql += " AND MerchandiseArticle=0";
				}
				Command.CommandText = sSql;
				IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				DataSet dst = new DataSet();
				da.Fill(dst);
				foreach (DataRow row in dst.Tables[0].Rows)
				{
					if (Articles.Read(row["ArticleId"].ToString(), ExHandler.enuExHandling.IgnoreException))
					{
						//wenn salarymaterials ausgewählt sind - nur mit diesen rechnen, wenn nicht alles andere
						if ((bonlySalaryArticles == false) || ((bonlySalaryArticles != false) && ((!Articles.IsLoanArticle) == false)))
						{
							// A row gets here when the salary filter is off, or when it is on and
							// the component's IsLoanArticle is true. The double negation in the
							// condition reduces to exactly that.
							float fltQuantity = Convert.ToSingle(row["Quantity"]);
							//Mengeneinheitfaktor;
							float fltPieces = DataHandler.CFloat(row["Pieces"]);
							//Einkaufsmengeneinheit
							float fltPurchasePriceUnit = DataHandler.CFloat(row["PurchasePriceUnit"]);
							//else - keine Umrechnung auf: Pieces=1;Einkaufspreiseinheitfaktor=1;
							//if purchaseunitfaktor=0 -> 1
							if (fltPurchasePriceUnit == 0)
							{
								// A unit of 0 would divide a float by zero and give infinity, so
								// it is treated as 1, meaning the price is taken per single unit.
								fltPurchasePriceUnit = 1;
							}

							if (fltPieces == 0)
							{
								fltPieces = DataHandler.CFloat(1);
							}
							// Example: Pieces 3, Quantity 2, unit 10 and PurchasePrice 50 add 3 ×
							// 2 / 10 × 50 = 30.
							dblSum += fltPieces * fltQuantity / fltPurchasePriceUnit * DataHandler.CDouble(Articles.PurchasePrice);
						}

					}
				}
				dst.Dispose();
			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblSum;
		}

		/// <summary>	
		/// Berechnet den Listenverkaufspreis des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// </summary>
		public double ListPriceAssembly(bool includeMerchandiseArticles)
		{
			// Same scheme as PurchasePriceAssembly without the salary filter, but the divisor is
			// PurchasePriceUnit and the multiplier is the component's ListPrice.
			double dblSum = 0.0;
			try
			{
				string sSql = "SELECT ArticleId,Pieces,Quantity,MerchandiseArticle,PurchasePriceUnit FROM "
					+ "tblArticles_Assemblies D "
					+ "LEFT JOIN tblArticles A ON A.ID=D.ArticleId"
					+ " WHERE IdArticle='"
					+ SqlText(msIdArticle)
					+ "' AND PosType='A'";
				if (!includeMerchandiseArticles)
				{
					sSql += " AND MerchandiseArticle=0";
				}
				Command.CommandText = sSql;
				IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				DataSet dst = new DataSet();
				da.Fill(dst);

				foreach (DataRow row in dst.Tables[0].Rows)
				{
					if (Articles.Read(row["ArticleId"].ToString(), ExHandler.enuExHandling.IgnoreException))
					{
						float fltQuantity = Convert.ToSingle(row["Quantity"]);
						//Mengeneinheitfaktor;
						float fltPieces = DataHandler.CFloat(row["Pieces"]);
						//Einkaufsmengeneinheit
						float fltPurchasePriceUnit = DataHandler.CFloat(row["PurchasePriceUnit"]);
						//else - keine Umrechnung auf: Pieces=1;Einkaufspreiseinheitfaktor=1;
						//if purchaseunitfaktor=0 -> 1
						if (fltPurchasePriceUnit == 0)
						{
							fltPurchasePriceUnit = 1;
						}

						if (fltPieces == 0)
						{
							fltPieces = DataHandler.CFloat(1);
						}
						// Example: Pieces 3, Quantity 2, unit 0 (read as 1) and ListPrice 5 add
						// 30.
						dblSum += fltPieces * fltQuantity / fltPurchasePriceUnit * DataHandler.CDouble(Articles.ListPrice);
					}
				}
				dst.Dispose();
			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblSum;
		}
		/// <summary>
		/// Berechnet den Einkaufspreis des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// </summary>
		public double CalcAssemblyMaterial(bool bPurchasePrice)
		{
			// Sums over every 'A' component whatever its MerchandiseArticle flag, divides by
			// SalesPriceUnit, and multiplies by PurchasePrice when bPurchasePrice is true,
			// otherwise by SalesPriceFixed.
			double dblSum = 0.0;
			try
			{
				string sSql = "SELECT ArticleId,Pieces,Quantity,MerchandiseArticle,SalesPriceUnit FROM "
					+ "tblArticles_Assemblies D "
					+ "LEFT JOIN tblArticles A ON A.ID=D.ArticleId"
					+ " WHERE IdArticle='"
					+ SqlText(msIdArticle)
					+ "' AND PosType='A'";

				Command.CommandText = sSql;
				IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				DataSet dst = new DataSet();
				da.Fill(dst);

				foreach (DataRow row in dst.Tables[0].Rows)
				{
					if (Articles.Read(row["ArticleId"].ToString(), ExHandler.enuExHandling.IgnoreException) == true)
					{
						// Keeps only the components whose IsLoanArticle is false, the opposite of
						// the components the salary variants keep.
						if (Articles.IsLoanArticle == false)
						{
							float fltQuantity = Convert.ToSingle(row["Quantity"]);
							//Mengeneinheitfaktor;
							float fltPieces = DataHandler.CFloat(row["Pieces"]);
							//Einkaufsmengeneinheit
							float fltSalesPriceUnit = DataHandler.CFloat(row["SalesPriceUnit"]);
							//else - keine Umrechnung auf: Pieces=1;Einkaufspreiseinheitfaktor=1;
							//if purchaseunitfaktor=0 -> 1
							if (fltSalesPriceUnit == 0)
							{
								// A unit of 0 is treated as 1 so the division stays finite.
								fltSalesPriceUnit = 1;
							}

							if (fltPieces == 0)
							{
								fltPieces = DataHandler.CFloat(1);
							}
							if (bPurchasePrice == true)
							{
								dblSum += fltPieces * fltQuantity / fltSalesPriceUnit * DataHandler.CDouble(Articles.PurchasePrice);
							}
							else
							{
								dblSum += fltPieces * fltQuantity / fltSalesPriceUnit * DataHandler.CDouble(Articles.SalesPriceFixed);

							}
						}
					}
				}
				dst.Dispose();
			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblSum;
		}


		/// <summary>
		/// Berechnet den Personalkostenpreis des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// **ohne Materialkosten
		/// </summary>
		public double SalesPriceAssemblySalary()
		{
			return SalesPriceAssembly(true, true);
		}
		/// <summary>
		/// Berechnet den Verkaufspreis des Artikels.<br/>
		/// </summary>
		public double SalesPriceAssembly(bool bincludeMerchandiseArticles)
		{
			return SalesPriceAssembly(bincludeMerchandiseArticles, false);
		}


		/// <summary>
		/// Berechnet den Personalkostenpreis des Artikels oder Verkaufspreis des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// </summary>
		public double SalesPriceAssembly(bool includeMerchandiseArticles, bool bonlySalaryArticles)
		{
			// Works like PurchasePriceAssembly, including the same salary filter, but divides by
			// SalesPriceUnit and multiplies by SalesPriceFixed.
			double dblSum = 0.0;
			try
			{
				string sSql = "SELECT ArticleId,Pieces,Quantity,MerchandiseArticle,SalesPriceUnit FROM "
					+ "tblArticles_Assemblies D "
					+ "LEFT JOIN tblArticles A ON A.ID=D.ArticleId"
					+ " WHERE IdArticle='"
					+ SqlText(msIdArticle)
					+ "' AND PosType='A'";
				if (!includeMerchandiseArticles)
				{
					sSql += " AND MerchandiseArticle=0";
				}
				Command.CommandText = sSql;
				IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				DataSet dst = new DataSet();
				da.Fill(dst);
				foreach (DataRow row in dst.Tables[0].Rows)
				{
					if (Articles.Read(row["ArticleId"].ToString(), ExHandler.enuExHandling.IgnoreException))
					{
						//wenn salarymaterials ausgewählt sind - nur mit diesen rechnen, wenn nicht alles andere
						if ((bonlySalaryArticles == false) || ((bonlySalaryArticles != false) && ((!Articles.IsLoanArticle) == false)))
						{

							float fltQuantity = Convert.ToSingle(row["Quantity"]);
							//Mengeneinheitfaktor;
							float fltPieces = DataHandler.CFloat(row["Pieces"]);
							//Einkaufsmengeneinheit
							float fltSalesPriceUnit = DataHandler.CFloat(row["SalesPriceUnit"]);
							//else - keine Umrechnung auf: Pieces=1;Einkaufspreiseinheitfaktor=1;
							//if purchaseunitfaktor=0 -> 1
							if (fltSalesPriceUnit == 0)
							{
								fltSalesPriceUnit = 1;
							}

							if (fltPieces == 0)
							{
								fltPieces = DataHandler.CFloat(1);
							}
							// Example: Pieces 1, Quantity 4, SalesPriceUnit 2 and SalesPriceFixed
							// 15 add 1 × 4 / 2 × 15 = 30.
							dblSum += fltPieces * fltQuantity / fltSalesPriceUnit * DataHandler.CDouble(Articles.SalesPriceFixed);
						}
					}
				}
				dst.Dispose();
			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblSum;
		}


		/// <summary>
		/// Ermittelt die Summe der Zuschläge.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// </summary>
		public double Surcharge
		{
			get
			{

				// Adds Pieces × Quantity / SalesPriceUnit × SurchargeIncludingAssemblies for each
				// component. Merchandise articles are never filtered out here.
				double dblSum = 0.0;
				try
				{
					// The ORDER BY Line fixes the order in which components are read; the sum
					// itself does not depend on it.
					string sSql = "SELECT ArticleId,Pieces,Quantity,SalesPriceUnit"
						+ " FROM tblArticles_Assemblies D LEFT JOIN tblArticles A ON A.ID=D.ArticleId WHERE IdArticle='"
						+ SqlText(msIdArticle) + "' AND PosType='A' ORDER BY Line ASC";
					Command.CommandText = sSql;
					IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
					DataSet dst = new DataSet();
					da.Fill(dst);
					foreach (DataRow row in dst.Tables[0].Rows)
					{
						if (Articles.Read(row["ArticleId"].ToString(), ExHandler.enuExHandling.IgnoreException))
						{
							float fltQuantity = Convert.ToSingle(row["Quantity"]);
							//Mengeneinheitfaktor;
							float fltPieces = DataHandler.CFloat(row["Pieces"]);
							//Einkaufsmengeneinheit
							float fltSalesPriceUnit = DataHandler.CFloat(row["SalesPriceUnit"]);
							//else - keine Umrechnung auf: Pieces=1;Einkaufspreiseinheitfaktor=1;
							//if purchaseunitfaktor=0 -> 1
							if (fltSalesPriceUnit == 0)
							{
								// A unit of 0 is treated as 1, as in the price totals.
								fltSalesPriceUnit = 1;
							}

							if (fltPieces == 0)
							{
								fltPieces = DataHandler.CFloat(1);
							}
							dblSum += fltPieces * fltQuantity / fltSalesPriceUnit * Articles.SurchargeIncludingAssemblies;
						}
					}
				}
				catch (Exception Exc)
				{
					_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
					return 0.0;
				}
				return dblSum;
			}
		}

		/// <summary>
		/// Berechnet die Fertigungsminuten des Artikels.<br/>
		/// Es wird der aktuelle Datensatz verwendet.
		/// </summary>
		public double TotalMinutes(bool onlyLoanArticles)
		{

			// Adds Pieces × Quantity × the component's MinutesIncludingAssemblies, with no unit
			// divisor. onlyLoanArticles picks the query with the tblArticles_Types join and is
			// also passed on to each component's own minute total.
			double dblSum = 0.0;
			try
			{
				string sSql = "";
				if (!onlyLoanArticles)
				{
					sSql = "SELECT D.ArticleId, D.Pieces, D.Quantity, A.MerchandiseArticle, A.PurchaseMeasure FROM tblArticles_Assemblies AS D LEFT JOIN tblArticles AS A ON D.ArticleId = A.ID WHERE ((D.IdArticle='" + SqlText(msIdArticle) + "') AND (D.PosType='A'))";
				}
				else
				{
					sSql = "SELECT D.ArticleId, D.Pieces, D.Quantity, A.MerchandiseArticle, A.PurchaseMeasure FROM (tblArticles_Assemblies AS D LEFT JOIN tblArticles AS A ON D.ArticleId = A.ID) LEFT JOIN tblArticles_Types AS T ON A.ArticleType = T.ID WHERE ((D.IdArticle='" + SqlText(msIdArticle) + "') AND (D.PosType='A')";

				}
				IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				// The using block disposes the dataset even when the loop throws.
				using (DataSet dst = new DataSet())
				{
					da.Fill(dst);
					foreach (DataRow row in dst.Tables[0].Rows)
					{
						if (Articles.Read(row["ArticleId"].ToString(), ExHandler.enuExHandling.IgnoreException))
						{
							float fltQuantity = Convert.ToSingle(row["Quantity"]);
							//Mengeneinheitfaktor;
							float fltPieces = DataHandler.CFloat(row["Pieces"]);

							if (fltPieces == 0)
							{
								fltPieces = DataHandler.CFloat(1);
							}
							// Example: Pieces 2, Quantity 1.5 and 10 minutes per component add 30
							// minutes.
							dblSum += fltPieces * fltQuantity * Articles.MinutesIncludingAssemblies(onlyLoanArticles);
						}
					}
				}
			}
			catch (Exception Exc)
			{
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.IgnoreException);
				return 0.0;
			}
			return dblSum;
		}


		/// <exclude/>
		/// <summary>
		/// Add new record (data row) in memory.
		/// Fields with default values we're filled with defaults.
		/// </summary>
		public override void Add()
		{
			// base.Add first creates the row with its defaults. Only then is the cached parent id
			// written, so the new position belongs to that article.
			base.Add ();
			//Add : IdArticle
			base.FieldValSet("IdArticle", msIdArticle);
		}
		/// <summary>
		/// Gibt die Anzhal der vorhandenen Teilemeldungen eines Artikels zurück.
		/// </summary>
		public int Count(string idArticle)
		{

			// Counts the positions of the id passed in, not of the cached one, across all PosType
			// values. A failure returns 0.
			string sSql;

			try
			{
				sSql = "SELECT COUNT(*) FROM " + Tablename + " WHERE IdArticle='" + SqlText(idArticle) + "'";
				Command.CommandText = sSql;
				return DataHandler.CInt(Command.ExecuteScalar());

			}
			catch (Exception exc)
			{
				_clsExHandler.HandleException(exc, ExHandler.enuExHandling.IgnoreException);
				return 0;
			}
			finally
			{
				// CommandClear runs after success and after failure, so the shared Command is
				// reset before the next call uses it.
				CommandClear();
			}
		}

		/// <summary>
		/// Löscht alle Teileposition, die zu einem Artikel gehören
		/// </summary>
		public void DeleteAll()
		{
			try
			{
				string sSql;
				// Removes every position of the cached parent article in one statement, whatever
				// its PosType.
				sSql = "DELETE FROM " + Tablename + " WHERE IdArticle='" + SqlText(msIdArticle) + "'";
				Command.CommandText = sSql;
				Command.ExecuteNonQuery();
				// Resets the edit mode so the handler no longer treats an in-memory row as being
				// added or edited after the bulk delete.
				_iEditMode = TableHandler.enuEditModes.EditModeNone;
			}
			catch (Exception Exc)
			{
				// Unlike the totals, a failed delete is passed on with ThrowException.
				_clsExHandler.HandleException(Exc, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();
			}
		}



		/// <exclude/>
		public DataTable Query(string line, ExHandler.enuExHandling OnEx = ExHandler.enuExHandling.IgnoreException)
		{
			// Returns the positions of the cached parent, each with its component's MustHaveStock.
			// The INNER JOIN drops any position whose ArticleId has no row in tblArticles.
			IDataAdapter dta;
			DataSet dst;
			DataTable dtb;

			try
			{
				string sSql;
				sSql = 
				"SELECT S.*, A.MustHaveStock FROM " + Tablename 
				+ " AS S INNER JOIN tblArticles AS A ON S.ArticleId = A.ID  WHERE S.IdArticle='"+SqlText(msIdArticle)+"'";
				if (!string.IsNullOrEmpty(line))
				{
					// line is parsed to a double and formatted as a numeric literal for the
					// current database type, so only that single position is returned.
					sSql += " AND S.Line=" + DataHandler.CSqlVal(DataHandler.CDouble(line), DataTypes.enuPeldaTix.TypeDouble, mDatabaseType);
				}
				sSql += " ORDER BY S.Line ASC";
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
			
			// The cached parent id is written before the check, so a saved row always carries it.
			FieldValSet("IdArticle", msIdArticle);
			//try to overwrite?
			if (ArticleId.ToString() == msIdArticle)
			{
				// A position whose component id equals its parent id is refused before base.Update
				// writes anything.
				_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.AssemblyCannotContainItself);
			}
			base.Update();
		}
		#endregion  Methods
	}
}
