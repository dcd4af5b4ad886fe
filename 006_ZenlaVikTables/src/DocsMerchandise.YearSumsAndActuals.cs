/*
 * Computes the net, gross and VAT totals of the current document and builds the dialect-specific
 * SQL text for yearly sales reports. It also reads the document's actual and expected working
 * hours, purchase voucher amounts and the distinct VAT ids, specification guids and assembly
 * versions of its detail lines. The instance members share one Command object, so each reader is
 * closed before the next statement runs on it. CalcDocSums reads line sums through
 * GetDocsBaseQuery, passes them through Routines.CalcPrice, deducts earlier partial invoices and
 * then reconciles the gross total. The static report builders all return rows shaped as ID,
 * FullName, SumNet, sorted by SumNet descending.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using ZallaFen;
using static ZallaFen.ExHandler;
using static ZallaFen.DataHandler;
using ZallaFen.DBConnection;
using ZenlaVik.Tables;

namespace ZenlaVik.Tables {
	public partial class DocsMerchandise : TableHandlerDb {
		// Methodes
		public double[] CalcDocSums(bool articles, bool salary, bool useRemainingQuantity, int iLine, int IDVat) {
			// Result layout: index 0 is net, 1 is gross and 2 is VAT. The catch block returns
			// three zeros, so a failed calculation cannot be told apart from an empty document.
			double[] dblAmounts = new double[3];
			double dblSumPos = 0;
			double dblSumPosVAT = 0;
			double dblSumPosInclVAT = 0;
			double dblSumPosInclVAT4 = 0;

			try {
				// Get sums from tblDocs_Details
				Command.CommandText = GetDocsBaseQuery(articles, salary, useRemainingQuantity, iLine, IDVat);
				IDataReader dtDocsBaseQuery = null;
				dtDocsBaseQuery = Command.ExecuteReader();

				// Each row's four sums are rounded to four decimals before they are added, so the
				// totals are sums of rounded row values.
				while (dtDocsBaseQuery.Read()) {
					dblSumPosVAT += Routines.RoundCommercial(CDouble(dtDocsBaseQuery["SumPosVAT"]), 4);
					dblSumPos += Routines.RoundCommercial(CDouble(dtDocsBaseQuery["SumPos"]), 4);
					dblSumPosInclVAT += Routines.RoundCommercial(CDouble(dtDocsBaseQuery["SumPosInclVAT"]), 4);
					dblSumPosInclVAT4 += Routines.RoundCommercial(CDouble(dtDocsBaseQuery["SumPosInclVAT4"]), 4);
				}

				if (dtDocsBaseQuery != null) {
					dtDocsBaseQuery.Close();
					dtDocsBaseQuery.Dispose();
				} //Have to close the SqlDataReader
				// The reader is closed before this call and before PartInvoices.Query below,
				// because the shared Command and connection are used again after it.
				CommandClear();
				// Only these three sums go through Routines.CalcPrice with AdditionalRebat.
				// dblSumPosInclVAT4 keeps its raw four-decimal sum and is used only in the
				// plausibility check further down.
				dblSumPos = Routines.CalcPrice(dblSumPos, Convert.ToSingle(AdditionalRebat));
				dblSumPosVAT = Routines.CalcPrice(dblSumPosVAT, Convert.ToSingle(AdditionalRebat));
				dblSumPosInclVAT = Routines.CalcPrice(dblSumPosInclVAT, Convert.ToSingle(AdditionalRebat));
				// These copies hold net and VAT after the rebate but before any partial invoice is
				// deducted. The questionable-state branch uses them to get the VAT percentage.
				double dblTempSumPos = dblSumPos;
				double dblTempSumPosVAT = dblSumPosVAT;

				// If Document is a partial invoice (Rechnung Typ 30), deduct all prior partial invoices from sums
				if (CInt(IdDocType) == cDocTypeInvoice && NoOfPartInvoices > 0) {
					// Get all part invoices
					double dblCalculatedNet = 0;
					double dblCalculatedVat = 0;
					double dblCalculatedGross = 0;

					// PartInvoiceSumFromPayments decides the source for every row. When it is
					// false, the stored SumNet and SumVat are used. When it is true, the paid
					// AmountOfPayment is split into net and VAT at a rate estimated per invoice.
					DataTable dtPartInvoices = PartInvoices.Query();
					for (int iCounter = 0; iCounter < dtPartInvoices.Rows.Count; iCounter++) {
						if (!CBoolean(PartInvoiceSumFromPayments)) {
							dblCalculatedNet += CDouble(dtPartInvoices.Rows[iCounter]["SumNet"]);
							dblCalculatedVat += CDouble(dtPartInvoices.Rows[iCounter]["SumVat"]);
							dblCalculatedGross += (CDouble(dtPartInvoices.Rows[iCounter]["SumVat"]) + CDouble(dtPartInvoices.Rows[iCounter]["SumNet"]));
						} else {
							// The VAT rate is estimated from the stored VAT/net of the partial
							// invoice, rounded to four decimals, e.g. 19/100 = 0.19. A
							// partial invoice with SumNet 0 makes this division produce NaN or
							// Infinity.
							double dblVatPercentageManual = Math.Round(CDouble(dtPartInvoices.Rows[iCounter]["SumVat"]) / CDouble(dtPartInvoices.Rows[iCounter]["SumNet"]), 4);
							// Worked example: AmountOfPayment 119 at an estimated rate of 0.19
							// gives a net of 119 / 1.19 = 100. The next line books the remaining
							// 19 as VAT.
							double dblNetAmountFromGross = CDouble(dtPartInvoices.Rows[iCounter]["AmountOfPayment"]) / (1 + dblVatPercentageManual);
							dblCalculatedNet += dblNetAmountFromGross;
							dblCalculatedVat += CDouble(dtPartInvoices.Rows[iCounter]["AmountOfPayment"]) - dblNetAmountFromGross;
							dblCalculatedGross += CDouble(dtPartInvoices.Rows[iCounter]["AmountOfPayment"]);
						}
					}
					// All four sums are reduced, including the four-decimal gross, so the later
					// check compares like with like.
					dblSumPos = dblSumPos - dblCalculatedNet;
					dblSumPosVAT = dblSumPosVAT - dblCalculatedVat;
					dblSumPosInclVAT = dblSumPosInclVAT - dblCalculatedGross;
					dblSumPosInclVAT4 = dblSumPosInclVAT4 - dblCalculatedGross;
				}
				// If TotalSumPos is positive and SumVAT is negative, Document is in questionable state
				// This can happen when a rebat is applied to Sum and maths go wrong
				// So first we correct SumPos and then SumPosInclVat again
				if (dblSumPos > 0 && dblSumPosVAT < 0) {
					// In this branch, gross is net plus VAT plus Toll and StreetTaxes plus the
					// value NegateValue returns for PaymentBonus. Net and VAT are then derived
					// back from that gross instead of being taken as summed.
					dblAmounts[1] = Routines.RoundCommercial((dblSumPos + dblSumPosVAT + CDouble(Toll) + CDouble(StreetTaxes) + DataHandler.NegateValue(CDouble(PaymentBonus))), 2);
					double dblVatPercentage = 0;
					if (dblTempSumPosVAT > 0) {
						// This is the VAT percentage of net taken before partial invoices were deducted.
						// It stays 0 when the original VAT is not positive, and then the whole
						// gross is treated as net.
						dblVatPercentage = dblTempSumPosVAT / dblTempSumPos * 100;
					}
					// Also correct SumPos
					dblAmounts[0] = Math.Round((dblAmounts[1] / (100 + dblVatPercentage) * 100), 2);
					dblAmounts[2] = Routines.RoundCommercial(dblAmounts[1] - dblAmounts[0], 2);
				} else {
					// This is the normal case. Net and VAT are rounded to two decimals, and gross
					// is built from them plus the same Toll, StreetTaxes and PaymentBonus terms.
					dblAmounts[0] = Routines.RoundCommercial(dblSumPos, 2);
					dblAmounts[2] = Routines.RoundCommercial(dblSumPosVAT, 2);
					dblAmounts[1] = Routines.RoundCommercial((dblAmounts[0] + dblAmounts[2] + CDouble(Toll) + CDouble(StreetTaxes) + DataHandler.NegateValue(CDouble(PaymentBonus))), 2);

					// Correct SumPosInclVAT again if result isn't plausable
					if (dblAmounts[1] != dblSumPosInclVAT) {
						// The gross from the summed lines replaces the built gross when the
						// four-decimal gross rounds to it, or when it is the smaller value.
						// Example with zero extras: net 10.004 and VAT 1.904 round to 10.00 + 1.90
						// = 11.90. If the summed gross is 11.91 and the four-decimal gross rounds
						// to 11.91, gross becomes 11.91 and net becomes 10.01.
						if (Routines.RoundCommercial(dblSumPosInclVAT4, 2) == dblSumPosInclVAT || dblSumPosInclVAT < dblAmounts[1]) {
							dblAmounts[1] = Routines.RoundCommercial((dblSumPosInclVAT + CDouble(Toll) + CDouble(StreetTaxes) + DataHandler.NegateValue(CDouble(PaymentBonus))), 2);
							// Net is taken as the difference without another rounding step, so
							// gross always equals net plus VAT here.
							dblAmounts[0] = dblAmounts[1] - dblAmounts[2];
						}
					}
				}
				return dblAmounts;
			} catch (Exception exc) {
				dblAmounts = new double[3];
				_clsExHandler.HandleException(exc, enuExHandling.LogException);
				return dblAmounts;
			}
		}
		/// <summary>
		/// This overload rounds with staticDocSumsDigits and delegates to the overload that takes
		/// an explicit digit count.
		/// </summary>
		public static string GetBaseSqlSumsByYear(int iYear, SupportedDatabases mDatabaseType) {
			return GetBaseSqlSumsByYear(iYear, staticDocSumsDigits, mDatabaseType);
		}
		public static string GetBaseSqlSumsByYear(int iYear, int iDocSumDigits, SupportedDatabases mDatabaseType) {
			// The outer SELECT adds CorrectedSumNet to each grouped row. The factor is -1 for type
			// 35. For specifications 3010 and 3011 it is 0 when IncludedInvoice is set, 1 when
			// MainInvoice is set and -1 otherwise. All other rows use 1. The product is rounded to
			// iDocSumDigits.
			string SqlStmt = "Select * FROM (SELECT A.*, ";
			switch (mDatabaseType) {
				case SupportedDatabases.MSAccess:
					SqlStmt += "Round(IIF(IdDocType = 35, -1.0, (IIF(IdDocSpecification IN (3010, 3011), (IIF(IncludedInvoice = 1, 0, (IIF(MainInvoice = 1, 1.0, -1.0)))), 1.0))) * SumNet, " + iDocSumDigits.ToString() + ") AS CorrectedSumNet ";
					break;
				case SupportedDatabases.MicrosoftSqlServer:
				case SupportedDatabases.MySqlOdbc:
				case SupportedDatabases.MySql:
				case SupportedDatabases.SqlServerExpress:
				case SupportedDatabases.MariaDB:
					SqlStmt += "Round(CASE When IdDocType = 35 Then -1.0 ELSE (CASE WHEN IdDocSpecification IN (3010, 3011) THEN (CASE WHEN IncludedInvoice = 1 THEN 0 ELSE (CASE WHEN MainInvoice = 1 THEN 1.0 ELSE -1.0 END) END) ELSE 1.0 END) END * SumNet, " + iDocSumDigits.ToString() + ") AS CorrectedSumNet ";
					break;
			}
			// IncludedInvoice counts source documents of specification 3010 or 3011 that this row
			// refers to. MainInvoice counts such documents that refer back to this row. Both
			// counts feed the CorrectedSumNet factor.
			SqlStmt += " FROM (SELECT T.IdCompany, T.IdDocType, T.IdDoc, T.IdDocSpecification, T.DocDate, R.IdAdress, R.CompanyName1, ";
			SqlStmt += "T.SourceIdDoc, T.SourceIdDocType, T.SourceIdCompany, T.GrossAmountForFinalInvoice, T.IdClerk,T.IdRepresentative, D.IdArticle," +
				" D.DescriptionLine1,(Select COUNT(IdDoc) From tblDocs AS S WHERE S.IdDoc = T.SourceIdDoc AND S.IdCompany = T.SourceIdCompany AND S.IdDocType = T.IdDocType AND S.IdDocSpecification IN (3010, 3011)) AS IncludedInvoice, (Select COUNT(SourceIdDoc) From tblDocs AS S WHERE T.IdDoc = S.SourceIdDoc AND T.IdCompany = S.SourceIdCompany AND T.IdDocType = S.SourceIdDocType AND S.IdDocSpecification IN (3010, 3011) AND T.IdDocSpecification > 0) AS MainInvoice, ";
			switch (mDatabaseType) {
				case SupportedDatabases.MSAccess:
					// Per line, the price is the rounded PiecePrice when DocsShowRebatInPiecePrice
					// is 1. Otherwise it is PiecePrice scaled by both percent fields. Example: 10
					// with -10 and 5 gives 10 * 0.9 * 1.05 = 9.45. Times Quantity 2 that is 18.9,
					// and an AdditionalRebat of -5 turns it into 17.955. Lines of PosType 'G'
					// count negatively.
					SqlStmt += "SUM(((IIF(IIF(T.DocsShowRebatInPiecePrice IS NULL, 0, T.DocsShowRebatInPiecePrice) = 1 , (D.Quantity * Round(D.PiecePrice, " + iDocSumDigits.ToString() + ")), (D.Quantity * Round(((D.PiecePrice * (100 + D.PlusMinusPercent) / 100) * (100 + D.PlusMinusPercent2) / 100), " + iDocSumDigits.ToString() + ")))) * (IIF(D.PosType = 'G', -1 , 1 ))) * ((100 + T.AdditionalRebat) / 100)) AS SumNet ";
					break;
				case SupportedDatabases.MicrosoftSqlServer:
				case SupportedDatabases.SqlServerExpress:
					SqlStmt += "SUM(((CASE ISNull(T.DocsShowRebatInPiecePrice, 0) WHEN 1 THEN (D.Quantity * Round(D .PiecePrice, " +
					iDocSumDigits.ToString() + ")) WHEN 0 THEN (D.Quantity * Round(((D.PiecePrice * (100 + D.PlusMinusPercent) / 100) * (100 + D.PlusMinusPercent2) / 100), " +
						iDocSumDigits.ToString() + ")) END) * (CASE D.PosType WHEN 'G' THEN - 1 ELSE 1 END)) * ((100 + T.AdditionalRebat) / 100)) AS SumNet ";
					break;
				case SupportedDatabases.MySql:
				case SupportedDatabases.MySqlOdbc:
				case SupportedDatabases.MariaDB:
					SqlStmt += "SUM(((CASE IFNull(T.DocsShowRebatInPiecePrice, 0) WHEN 1 THEN (D.Quantity * Round(D .PiecePrice, " + iDocSumDigits.ToString() + ")) WHEN 0 THEN (D.Quantity * Round(((D.PiecePrice * (100 + D.PlusMinusPercent) / 100) * (100 + D.PlusMinusPercent2) / 100), "
						+ iDocSumDigits.ToString() + ")) END) * (CASE D.PosType WHEN 'G' THEN - 1 ELSE 1 END)) * ((100 + T.AdditionalRebat) / 100)) AS SumNet ";
					break;
			}
			// Rows are grouped per document and article before the year filter. The filter on
			// DocDate is applied to grouped rows, which is possible because DocDate is one of the
			// grouping columns.
			SqlStmt += " FROM  (tblDocs_Details AS D INNER JOIN tblDocs AS T ON D.IdCompany = T.IdCompany AND D.IdDocType = T.IdDocType AND D.IdDoc = T.IdDoc) INNER JOIN tblDocs_Recipients AS R ON R.IdCompany = T.IdCompany AND R.IdDocType = T.IdDocType AND R.IdDoc = T.IdDoc " +
				"WHERE (D.PosType IN ('A', 'M', 'G', 'R')) AND (T.IdDocType IN (30, 35, 45)) GROUP BY T.IdCompany, T.IdDocType, T.IdDoc, T.IdDocSpecification, T.DocDate, R.IdAdress, R.CompanyName1, T.SourceIdDoc, T.SourceIdDocType, T.SourceIdCompany, T.GrossAmountForFinalInvoice, T.IdClerk, " +
				"T.IdRepresentative, D.IdArticle, D.DescriptionLine1) AS A WHERE YEAR(DocDate) = " + iYear.ToString() + ") AS B ";
			return SqlStmt;
		}
		public static string GetSqlSumsByAdressAndYear(int iYear, SupportedDatabases mDatabaseType) {
			// Unlike the article reports, this one starts from GetDocsExtendedQuery and sums its
			// SumPos_Final column per address. Type 35 is negated.
			string SqlStmt = GetDocsExtendedQuery("YEAR(D.DocDate) = " + iYear.ToString() + " AND D.IdDocType IN (30, 35, 45)", "", false, mDatabaseType);
			string SqlStmt2 = "SELECT IdAdress AS ID, CompanyName1 AS FullName, SumNet FROM (Select IdAdress, CompanyName1,";
			switch (mDatabaseType) {
				case SupportedDatabases.MSAccess:
					SqlStmt2 += "SUM(IIF(IdDocType = 35, SumPos_Final * -1, SumPos_Final)) AS SumNet ";
					break;
				default:
					SqlStmt2 += "SUM(CASE WHEN IdDocType = 35 THEN SumPos_Final * -1 ELSE SumPos_Final END) AS SumNet ";
					break;
			}
			SqlStmt2 += " FROM (" + SqlStmt + ") AS X ";
			SqlStmt2 += "GROUP BY IdAdress, CompanyName1) AS Y ORDER BY SumNet DESC";
			return SqlStmt2;
		}
		public static string GetSqlSumsByArticleAndYear(int iYear, SupportedDatabases mDatabaseType) {
			string SqlStmt = GetBaseSqlSumsByYear(iYear, mDatabaseType);
			// Sums CorrectedSumNet from the base query per article and description, so each
			// article appears once per description text.
			SqlStmt = "SELECT IdArticle AS ID, DescriptionLine1 AS FullName, SumNet FROM (Select IdArticle, DescriptionLine1, " +
			"SUM(CorrectedSumNet) AS SumNet FROM (" + SqlStmt + ") AS C GROUP BY IdArticle, DescriptionLine1) AS D ORDER BY SumNet DESC";
			return SqlStmt;
		}
		public static string GetSqlSumsByClerkAndYear(int iYear, SupportedDatabases mDatabaseType) {
			string SqlStmt = GetDocsExtendedQuery("YEAR(D.DocDate) = " + iYear.ToString() + " AND D.IdDocType IN (30, 35, 45)", "", false, mDatabaseType);
			string SqlFieldList = "";
			string SqlStmt2 = "";

			switch (mDatabaseType) {
				case SupportedDatabases.MSAccess:
					// FullName is built as "Surname, Forename" by a correlated subquery on
					// tblEmployees. Each part goes through ISNULLCondition for the dialect.
					SqlFieldList = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + ";
					SqlFieldList += SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=E.ID) AS FullName";
					break;
				case SupportedDatabases.MySql:
					// MySql joins the parts with CONCAT, while the other branches join them with
					// the + operator.
					SqlFieldList = "(SELECT CONCAT(" + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + ",', '," + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType);
					SqlFieldList += ") From tblEmployees AS EM WHERE EM.ID=E.ID) AS FullName";
					break;
				default:
					SqlFieldList = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + ";
					SqlFieldList += SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=E.ID) AS FullName";
					break;
			}
			switch (mDatabaseType) {
				case SupportedDatabases.MSAccess:
					SqlStmt2 = "SELECT E.*, " + SqlFieldList + " FROM (SELECT IdClerk AS ID, SumNet FROM (Select IdClerk, " +
					"SUM(IIF(IdDocType = 35, SumPos_Final * -1, SumPos_Final)) AS SumNet FROM (" + SqlStmt + ") AS C GROUP BY IdClerk) AS D) AS E ORDER BY SumNet DESC";
					break;
				case SupportedDatabases.MySql:
					SqlStmt2 = "SELECT E.*, " + SqlFieldList + " FROM (SELECT IdClerk AS ID, SumNet FROM (Select IdClerk, " +
					"SUM(CASE WHEN IdDocType = 35 THEN SumPos_Final * -1 ELSE SumPos_Final END) AS SumNet FROM (" + SqlStmt + ") AS C GROUP BY IdClerk) AS D) AS E ORDER BY SumNet DESC";
					break;
				default:
					// The TOP(100) PERCENT form is used only in the default branch. The MSAccess
					// and MySql branches build the same query without it.
					SqlStmt2 = "SELECT TOP(100) PERCENT E.*, " + SqlFieldList + " FROM (SELECT IdClerk AS ID, SumNet FROM (Select IdClerk, " +
					"SUM(CASE WHEN IdDocType = 35 THEN SumPos_Final * -1 ELSE SumPos_Final END) AS SumNet FROM (" + SqlStmt + ") AS C GROUP BY IdClerk) AS D) AS E ORDER BY SumNet DESC";
					break;
			}
			return SqlStmt2;
		}
		public static string GetSqlSumsByRepresentativeAndYear(int iYear, SupportedDatabases mDatabaseType) {
			string SqlStmt = GetDocsExtendedQuery("YEAR(D.DocDate) = " + iYear.ToString() + " AND D.IdDocType IN (30, 35, 45)", "", false, mDatabaseType);
			// FullName is the Lettering of the tblConstants row in grouping 'REPRES' whose Nr
			// matches the representative id. A null id is mapped to 0 and converted to an integer
			// in each dialect before the comparison.
			string SqlFieldList = "(SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='REPRES' AND tblConstants.Nr = ";
			string SqlStmt2 = "";

			switch (mDatabaseType) {
				case SupportedDatabases.MSAccess:
					SqlFieldList += " CLng(IIF(E.ID IS Null, 0, E.ID))) AS FullName";
					SqlStmt2 = "SELECT E.*, " + SqlFieldList + " FROM (SELECT IdRepresentative AS ID, SumNet FROM (Select IdRepresentative, " +
					"SUM(IIF(IdDocType = 35, SumPos_Final * -1, SumPos_Final)) AS SumNet FROM (" + SqlStmt + ") AS C GROUP BY IdRepresentative) AS D) AS E ORDER BY SumNet DESC";
					break;
				case SupportedDatabases.MySql:
				case SupportedDatabases.MariaDB:
					SqlFieldList += " CAST(IFNull(E.ID, 0) AS unsigned)) AS FullName";
					SqlStmt2 = "SELECT E.*, " + SqlFieldList + " FROM (SELECT IdRepresentative AS ID, SumNet FROM (Select IdRepresentative, " +
					"SUM(CASE WHEN IdDocType = 35 THEN SumPos_Final * -1 ELSE SumPos_Final END) AS SumNet FROM (" + SqlStmt + ") AS C GROUP BY IdRepresentative) AS D) AS E ORDER BY SumNet DESC";
					break;
				default:					
					SqlFieldList += " CONVERT(int, IsNull(E.ID, 0))) AS FullName";
					SqlStmt2 = "SELECT E.*, " + SqlFieldList + " FROM (SELECT TOP(100) PERCENT IdRepresentative AS ID, SumNet FROM (Select IdRepresentative, " +
					"SUM(CASE WHEN IdDocType = 35 THEN SumPos_Final * -1 ELSE SumPos_Final END) AS SumNet FROM (" + SqlStmt + ") AS C GROUP BY IdRepresentative) AS D) AS E ORDER BY SumNet DESC";
					break;
			}
			return SqlStmt2;
		}
		public static string GetSqlSumsByArticleGroupAndYear(int iYear, SupportedDatabases mDatabaseType) {
			string SqlStmt = GetBaseSqlSumsByYear(iYear, mDatabaseType);
			string sqlOutput = "";
			// The query sums CorrectedSumNet per article and looks up the article's Grouping with
			// a null replacement. It then joins the group's Lettering and sums again per group id
			// and name. Articles without a group therefore collect in one row. The Grouping alias
			// goes through EscapeSqlField for the dialect.
			string sqlSelect = "SELECT * FROM (SELECT ID, FullName, SUM(SumNet) AS SumNet FROM (SELECT F.Grouping AS ID, " +
			DataHandler.IsNullCondition("G.Lettering", mDatabaseType) + " AS FullName, SumNet FROM (SELECT IdArticle AS ID, " +
			DataHandler.IsNullCondition("E.Grouping", mDatabaseType) + " AS " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + ", SumNet FROM (Select IdArticle,  " +
			"SUM(CorrectedSumNet) AS SumNet FROM (";
			sqlOutput = sqlSelect + SqlStmt + ") AS C GROUP BY IdArticle) AS D LEFT JOIN tblArticles AS E ON D.IdArticle = E.ID) AS F LEFT JOIN tblArticles_Groups AS G ON F.Grouping = G.ID) AS H Group BY ID, FullName) AS I ORDER BY SumNet DESC";
			return sqlOutput;
		}
		public float HoursIndeed {
			get {
				try {
					float dblReturn = 0;
					string strSQL;
					// Derive information from tblEmployees_WorkingTimes
					strSQL = "SELECT SUM(DurationInHours) FROM tblEmployees_WorkingTimes  WHERE ReferToIdDocType=" + IdDocType + " AND ReferToIdDoc=" + IdDoc + " AND ReferToIdCompany=" + IdCompany;
					Command.CommandText = strSQL;
					dblReturn = CFloat(Command.ExecuteScalar());

					// Handle associated manufactoring orders
					// Get list of ManufactoringOrder-IDs
					if (HasManufacturingOrders(IdDoc.ToString(), IdCompany.ToString(), enuExHandling.ThrowException)) {
						string strManufactoringOrders = "";
						// The distinct ids of manufacturing orders created from this document are
						// joined with commas for an IN list. For example, ids 12 and 15 become
						// "12, 15".
						strSQL = "SELECT DISTINCT IdDoc From tblDocs WHERE SourceIdDoc = " + IdDoc.ToString() + " AND IdDocType = " + cDocTypeOrderManufacturing + " AND SourceIdCompany = " + IdCompany.ToString() + " AND IdCompany = " + IdCompany.ToString();
						DataSet dsManufactoringOrders = new DataSet();
						IDataAdapter daManufactoringOrders = SDDBConnection.GetAdapter(_conDb, strSQL);
						daManufactoringOrders.Fill(dsManufactoringOrders);
						for (int iCounter = 0; iCounter < dsManufactoringOrders.Tables[0].Rows.Count; iCounter++) {
							// Put all order-ids into array
							strManufactoringOrders += dsManufactoringOrders.Tables[0].Rows[iCounter]["IdDoc"].ToString();
							if (iCounter + 1 < dsManufactoringOrders.Tables[0].Rows.Count) strManufactoringOrders += ", ";
						}
						// Sum up hours for given orders
						strSQL = "SELECT SUM(DurationInHours) FROM tblEmployees_WorkingTimes  WHERE ReferToIdDocType=" + cDocTypeOrderManufacturing + " AND ReferToIdDoc IN (" + strManufactoringOrders + ")  AND ReferToIdCompany=" + IdCompany;
						Command.CommandText = strSQL;
						// Hours booked on those manufacturing orders are added to the direct
						// hours. Any exception in the getter is handled and gives 0.
						dblReturn += CFloat(Command.ExecuteScalar());
						// Dispose
						dsManufactoringOrders.Dispose();
					}
					return dblReturn;
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return 0;
				}
			}
		} //Workingtime in hours
		public float HoursExpected {
			get {
				try {
					float dblReturn = 0;
					string strSQL;
					// The first source is the Minutes column of all detail lines except PosType
					// 'R', converted to hours.
					strSQL = "SELECT SUM(Minutes) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType <> 'R'";
					Command.CommandText = strSQL;
					//Workingtime as shown in standard in calculations
					dblReturn = CFloat(Command.ExecuteScalar()) / 60;
					//Workingtime as defined by articlespecification
					strSQL = "SELECT SUM(D.Quantity * S.Minutes)  FROM tblDocs_Details AS D INNER JOIN tblDocs_Details_Specifications AS S ON D.SpecificationGuid = S.SpecificationGuid";
					strSQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + IdDoc.ToString() + " AND (D.PosType = 'R') AND (S.Minutes <> 0)";
					Command.CommandText = strSQL;
					dblReturn += CFloat(Command.ExecuteScalar()) / 60;
					//Workingtime as set in Articles
					strSQL = "Select IdArticle, Measure, Quantity FROM (tblArticles AS A INNER JOIN tblDocs_Details AS D ON A.ID = D.IdArticle) INNER JOIN tblArticles_Types AS T ON A.ArticleType = T.ID";
					strSQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + IdDoc.ToString() + " AND (D.PosType IN ('A', 'M', 'G')) AND (T.ArticleType = 1)";
					strSQL += " ORDER BY D.Line DESC";
					DataSet dsHoursExpected = new DataSet();
					IDataAdapter daHoursExpected = SDDBConnection.GetAdapter(_conDb, strSQL);
					daHoursExpected.Fill(dsHoursExpected);
					for (int iCounter = 0; iCounter < dsHoursExpected.Tables[0].Rows.Count; iCounter++) {
						string strMeasure = dsHoursExpected.Tables[0].Rows[iCounter]["Measure"].ToString();
						// Example: Quantity 90 in "Min." adds 1.5 hours, and Quantity 2 in "Tage"
						// adds 48 hours. Lines with any other unit add nothing.
						if (IsMeasureMinutes(strMeasure)) {
							dblReturn = dblReturn + (CFloat(dsHoursExpected.Tables[0].Rows[iCounter]["Quantity"])) / 60;
						} else if (IsMeasureHours(strMeasure)) {
							dblReturn = dblReturn + (CFloat(dsHoursExpected.Tables[0].Rows[iCounter]["Quantity"]));
						} else if (IsMeasureDays(strMeasure)) {
							dblReturn = dblReturn + (CFloat(dsHoursExpected.Tables[0].Rows[iCounter]["Quantity"]) * 24);
						}
					}
					dsHoursExpected.Dispose();
					return dblReturn;
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return 0;
				}
			}
		} //Workingtime expected in hours

		/// <summary>
		/// True when the measure (unit) is one of the given time units: case, blanks and a
		/// trailing dot do not count, so "Std.", "STD" and "std" are all hours.
		/// </summary>
		private static bool IsMeasureOf(string measure, params string[] units) {
			// Example: " Std ." becomes "Std " after the first Trim and TrimEnd, then "std". A
			// null measure becomes "" and never matches.
			string m = (measure ?? "").Trim().TrimEnd('.').Trim().ToLowerInvariant();
			return m != "" && Array.IndexOf(units, m) >= 0;
		}

		/// <summary>
		/// The unit lists hold lowercase forms only, because IsMeasureOf lowers the measure before
		/// the lookup.
		/// </summary>
		private static bool IsMeasureMinutes(string measure) {
			return IsMeasureOf(measure, "min", "minute", "minuten", "minutes");
		}

		private static bool IsMeasureHours(string measure) {
			return IsMeasureOf(measure, "h", "std", "stde", "stunde", "stunden", "hr", "hrs", "hour", "hours", "hur");
		}

		private static bool IsMeasureDays(string measure) {
			return IsMeasureOf(measure, "d", "tg", "tag", "tage", "day", "days");
		}
		public double PurchasePriceArticleIndeed {
			get {
				try {
					// The sum of voucher type 50 net amounts that refer to document type 15 with
					// this document's id.
					string SqlStmt = "SELECT SUM(NetAmount) FROM tblVouchers WHERE IdDocType=50 AND ReferToIdDocType=15 AND ReferToIdDoc=" + IdDoc;
					Command.CommandText = SqlStmt;
					//Calculated Purchase Price (PP)
					double dblCalcPP = CFloat(Command.ExecuteScalar());

					// The voucher type 55 net total is subtracted from the type 50 total. Both
					// scalars pass through CFloat before the subtraction.
					SqlStmt = "SELECT SUM(NetAmount) FROM tblVouchers WHERE IdDocType=55 AND ReferToIdDocType=15 AND ReferToIdDoc=" + IdDoc;
					Command.CommandText = SqlStmt;
					//Subtract credit notes and return 
					return (dblCalcPP - CFloat(Command.ExecuteScalar()));
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return 0;
				}
			}
		}
		public int[] IdVATs {
			get {
				// Return Array with IdVats
				System.Data.IDataReader objDataReader = null;
				try {
					// The array is sized from VATCount, which runs its own scalar query on
					// Command. It is evaluated here, before ExecuteReader opens the reader on that
					// same Command.
					int[] IdVats = new int[VATCount];
					string SqlStmt = "SELECT DISTINCT IdVat FROM " + Details.Tablename + SqlWhere + " AND PosType IN ('A','G','M','R')";
					int iCounter = 0;
					Command.CommandText = SqlStmt;
					objDataReader = Command.ExecuteReader();
					while (objDataReader.Read()) {
						// Each distinct IdVat fills the next slot. If the reader returns more rows
						// than VATCount counted, SetValue throws, and the catch returns an empty
						// array.
						IdVats.SetValue(CInt(objDataReader["IdVat"]), iCounter);
						iCounter += 1;
					}
					return IdVats;
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return new int[0];
				} finally {
					if (objDataReader != null) {
						objDataReader.Close();
						objDataReader.Dispose();
					}
					CommandClear();
				} //Have to close the SqlDataReader
			}
		}
		public string[] SpecificationGuids {
			get {
				// Return Array with SpecificationGuids
				System.Data.IDataReader objDataReader = null;
				try {
					string SqlStmt = "SELECT DISTINCT SpecificationGuid FROM " + Details.Tablename + SqlWhere + " AND PosType IN ('A','G','M','R')";
					string strReturn = "";
					Command.CommandText = SqlStmt;
					objDataReader = Command.ExecuteReader();
					while (objDataReader.Read()) {
						// Empty guids are skipped. The others are joined with ';', so "a" and "b"
						// become "a;b;", the trailing separator is cut, and Split returns ["a",
						// "b"].
						if (CString(objDataReader["SpecificationGuid"]) != "") {
							strReturn += CString(objDataReader["SpecificationGuid"]) + ";";
						}
					}
					strReturn = StringUtilities.Truncate(strReturn, strReturn.Length - 1);
					return strReturn.Split(';');
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return new string[0];
				} finally {
					if (objDataReader != null) {
						objDataReader.Close();
						objDataReader.Dispose();
					}
					CommandClear();
				} //Have to close the SqlDataReader
			}
		} //Return Array with SpecificationGuids
		public string[] AssemblyVersions {
			get {
				// Return Array with AssemblyVersions
				System.Data.IDataReader objDataReader = null;
				try {
					string SqlStmt = "SELECT DISTINCT AssemblyVersion FROM " + Details.Tablename + SqlWhere + " AND PosType IN ('A','G','M','R')";
					string strReturn = "";
					Command.CommandText = SqlStmt;
					objDataReader = Command.ExecuteReader();
					while (objDataReader.Read()) {
						// Versions equal to "0" are left out. The joining, truncating and
						// splitting work as for SpecificationGuids.
						if (CString(objDataReader["AssemblyVersion"]) != "0") {
							strReturn += CString(objDataReader["AssemblyVersion"]) + ";";
						}
					}
					strReturn = StringUtilities.Truncate(strReturn, strReturn.Length - 1);
					return strReturn.Split(';');
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return new string[0];
				} finally {
					if (objDataReader != null) {
						objDataReader.Close();
						objDataReader.Dispose();
					}
					CommandClear();
				} //Have to close the SqlDataReader
			}
		} //Return Array with AssemblyVersions
		public int VATCount {
			get {
				// Return number of different VAT Ids
				try {
					// COUNT over a DISTINCT derived table gives the number of different IdVat
					// values. COUNT ignores NULL values, and IdVATs relies on this number for its
					// array size.
					string SqlStmt = "SELECT COUNT(IdVAT) AS VATCount FROM (SELECT DISTINCT IdVat FROM " + Details.Tablename + SqlWhere + " AND PosType IN ('A','G','M','R')) AS T";
					Command.CommandText = SqlStmt;
					return CInt(Command.ExecuteScalar());
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return 0;
				}
			}
		} //Numbers of different VAT Ids
		public double ManufactoryIndeed {
			get {
				try {
					return 0;
				} catch (Exception exc) {
					_clsExHandler.HandleException(exc);
					return 0;
				}
			}
		} //Manufactory amount indeed
	}
}
