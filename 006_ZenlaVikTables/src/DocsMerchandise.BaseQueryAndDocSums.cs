/*
 * Builds and runs SQL that totals the positions of a document, either as a per-position query
 * across documents or as net and VAT sums for the current record. GetDocsExtendedBaseQuery is
 * static and builds its nested query from its arguments and two helpers that normalise the
 * caller's WHERE and ORDER BY text. GetDocsBaseQuery reads the current record's fields to build a
 * single-row aggregate. The CalcVATSum overloads run that aggregate on the shared Command, apply
 * the additional rebate, and subtract part-invoice amounts for invoices. CalcDocSums returns net,
 * gross and VAT, either from one reader query or by handing off to a five-argument overload.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using ZallaFen;
using SDExHandler = ZallaFen.ExHandler;
using SDExHandling = ZallaFen.ExHandler.enuExHandling;
using SDDataHandler = ZallaFen.DataHandler;
using SDRoutines = ZallaFen.Routines;
using SDTable = ZallaFen.TableHandler;

namespace ZenlaVik.Tables
{
    public partial class DocsMerchandise : TableHandlerDb
    {
        /// <summary>
        /// Returns SQL text with one row per matching position. The query has four nested levels:
        /// an innermost select over documents, positions and recipients, then A joined to
        /// tblCountries, then E joined to tblDocs_Types, then the outer F. Each level adds columns
        /// the next one needs. Most dialect differences are handled by switches on mDatabaseType,
        /// and only the listed database types set the SourceId and TextLen fragments.
        /// </summary>
        public static string GetDocsExtendedBaseQuery(string sWhere, string sOrderBy, bool useRemainingQuantity, DataHandler.SupportedDatabases mDatabaseType)
        {
            // Both clauses are normalised first because they are spliced into the innermost
            // select, where the position alias P and document alias D are in scope.
            string sWhereClause = PrepareWhereClause(sWhere);
            string sOrderByClause = PrepareOrderByClause(sOrderBy);
            string posQuantity = "P.Quantity";
            string SourceIdFragment = "";
            string TextLenFragment = "";

            // With remaining quantity, every SumPos uses only the undelivered part. For example,
            // Quantity 10 with QuantityDelivered 4 gives 6.
            if (useRemainingQuantity == true)
            {
                posQuantity = "(P.Quantity - P.QuantityDelivered)";
            }

            // SourceId joins company, document type and document number with '|', so 1, 3 and 250
            // give "1|3|250". TextLen is the length of the "1|3|" prefix, here 4, which is where
            // the IdDoc part starts.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    SourceIdFragment = "CStr(D.IdCompany) + '|' + CStr(D.IdDocType) + '|' + CStr(D.IdDoc) AS SourceId";
                    TextLenFragment = "LEN(CStr(D.IdCompany) + '|' + CStr(D.IdDocType) + '|') AS TextLen";
                    break;
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                    SourceIdFragment = "CONVERT(varchar,D.IdCompany) + '|' + CONVERT(varchar,D.IdDocType) + '|' + CONVERT(varchar,D.IdDoc) AS SourceId";
                    TextLenFragment = "LEN(CONVERT(varchar,D.IdCompany) + '|' + CONVERT(varchar,D.IdDocType) + '|') AS TextLen";
                    break;
                case DataHandler.SupportedDatabases.MySql:
                case DataHandler.SupportedDatabases.MariaDB:
                    SourceIdFragment = "CONCAT(CAST(D.IdCompany AS char), '|', CAST(D.IdDocType AS char), '|', CAST(D.IdDoc AS char)) AS SourceId";
                    TextLenFragment = "LENGTH(CONCAT(CAST(D.IdCompany AS char), '|', CAST(D.IdDocType AS char), '|')) AS TextLen";
                    break;
            }

            string sSql = "";
            // The outer level F derives VAT from the rounded position sum. SumPos 27 with
            // VATPercent 19 gives a VATValue of 5.13 and a SumPosInclVat of 32.13. Level E counts
            // tblRelations rows whose SourceId equals the document's SourceId and whose
            // TargetField marks part invoices.
            sSql = "SELECT F.IdCompany, F.IdDocType, F.DocText, F.IdDoc, F.SourceId, F.TextLen, F.IdClerk"
            + ", F.IdRepresentative, F.IdDocSpecification, F.PartInvoiceSumFromPayments, F.SourceIdDocType, F.SourceIdDoc"
            + ", VatSetting, IdCountry, Country, SumPos, IdVAT, PosType, IdArticle"
            + ", DescriptionLine1, VATPercent, Round(SumPos * VATPercent / 100, 2) AS VATValue"
            + ", Round(SumPos + (SumPos * VATPercent / 100), 2) AS SumPosInclVat"
            + ", IdAdress, CompanyName1, CompanyName2, Street, Zip, City, DocDate, LastUser, LastUpdated"
            + ", HasInvoice, SentAsMail, Subject, Ordertext, PartInvoiceFromRelationCount, CompletelyProcessed"
            + ", Toll, StreetTaxes, PaymentBonus, VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek"
            + ", DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported " +
            " FROM (" + Environment.NewLine +
                    Environment.NewLine + "SELECT E.IdCompany, E.IdDocType, DT.DocText, E.IdDoc, E.SourceId, E.TextLen" +
                    ", E.IdDocSpecification, E.IdClerk, E.IdRepresentative, PartInvoiceSumFromPayments, SourceIdDocType, SourceIdDoc" +
                    ", VatSetting, IdCountry, Country, SumPos, IdVAT, PosType, IdArticle" +
                    ", DescriptionLine1, IdAdress, CompanyName1, CompanyName2, Street, Zip, City" +
                    ", DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext" +
                    ", (SELECT COUNT(TargetId) FROM tblRelations AS R" +
                        " WHERE R.SourceTable = 'tblDocs' AND R.TargetField = 'tblDocs_PartInvoices'"
                        + " AND R.SourceId = E.SourceId) AS PartInvoiceFromRelationCount" +
                    ", CompletelyProcessed, Toll, StreetTaxes, PaymentBonus, VoucherGenerated, PrintoutOk, DeliveryYear" +
                    ", DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, ";

            // Picks the percentage column that matches VATID. Any VATID other than 1 to 5,
            // including null, falls through to 0, so such positions carry no VAT.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    sSql = sSql +
                    "IIF(VATID=1,VAT1_tmp, IIF(VATID=2, VAT2_tmp, IIF(VATID=3,VAT3_tmp, " +
                    "IIF(VATID=4,VAT4_tmp,IIF(VATID=5,VAT5_tmp,0))))) AS VATPercent ";
                    break;
                default:
                    sSql = sSql +
                    "CASE VATID WHEN 1 THEN VAT1_tmp WHEN 2 THEN VAT2_tmp WHEN 3 THEN VAT3_tmp"
                    + " WHEN 4 THEN VAT4_tmp WHEN 5 THEN VAT5_tmp ELSE 0 END AS VATPercent ";

                    break;
            }

            // Level A reads the country's five VAT rates. IsNullCondition replaces a missing rate
            // with 0, so a country without a value yields 0 instead of null in later arithmetic.
            sSql = sSql + " FROM (" + Environment.NewLine +
                          "SELECT A.IdCompany, A.IdDocType, A.IdDoc, A.SourceId, A.TextLen, A.IdClerk" +
                          ", A.IdRepresentative, A.IdDocSpecification, A.PartInvoiceSumFromPayments" +
                          ", A.SourceIdDocType, A.SourceIdDoc" +
                          ", A.VatSetting, IdCountry_tmp AS IdCountry, C.Country, SumPos, IdVAT, PosType, IdArticle" +
                          ", DescriptionLine1, "
                          + SDDataHandler.IsNullCondition("C.VAT1", "0", mDatabaseType)
                          + " AS VAT1_tmp, "
                          + SDDataHandler.IsNullCondition("C.VAT2", "0", mDatabaseType)
                          + " AS VAT2_tmp, "
                          + SDDataHandler.IsNullCondition("C.VAT3", "0", mDatabaseType)
                          + " AS VAT3_tmp, "
                          + SDDataHandler.IsNullCondition("C.VAT4", "0", mDatabaseType)
                          + " AS VAT4_tmp, "
                          + SDDataHandler.IsNullCondition("C.VAT5", "0", mDatabaseType)
                          + " AS VAT5_tmp, IdAdress, CompanyName1" +
                          ", CompanyName2, Street, Zip, City, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail" +
                          ", Subject, Ordertext, CompletelyProcessed, Toll, StreetTaxes, PaymentBonus" +
                          ",VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek, DeliveryDate" +
                          ", FreeStatus1, FreeStatus2, FreeStatus3, XMLExported" +
                          ", ";


            // Maps the position's IdVAT through the document's VAT setting row. IdVAT 1 to 4 use
            // VATSetting1 to VATSetting4, and any other value uses VATSetting5. Because
            // tblVAT_Settings is left-joined, a document without a settings row gives a null
            // VATID, and VATPercent then falls to 0.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    sSql = sSql +
                        "IIF(IdVAT=1,VATSetting1,IIF(IdVAT=2,VATSetting2,IIF(IdVAT=3,VATSetting3,IIF(IdVAT=4,VATSetting4,VATSetting5)))) AS VATID ";
                    break;
                default:
                    sSql = sSql +
                    "CASE IdVAT WHEN 1 THEN VATSetting1 WHEN 2 THEN VATSetting2 WHEN 3 THEN VATSetting3 WHEN 4 THEN VATSetting4 ELSE VATSetting5 END AS VATID ";
                    break;
            }

            sSql = sSql + " FROM (" + Environment.NewLine +
            "SELECT ";

            // The innermost select carries an ORDER BY. SQL Server rejects ORDER BY in a derived
            // table unless TOP is present, so TOP 100 PERCENT is added for the Microsoft engines,
            // while MySQL and MariaDB get no prefix.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                    sSql = sSql + "TOP 100 PERCENT";
                    break;
            }

            // D.VAT1 is exposed as VatSetting and is the key joined to tblVAT_Settings. A null
            // PartInvoiceSumFromPayments becomes 0.
            sSql = sSql + " D.IdCompany, D.IdDocType, D.IdDoc, " + SourceIdFragment + "," + TextLenFragment +
                            ", D.IdClerk, D.IdRepresentative, D.VAT1 AS VatSetting, IdDocSpecification, D.SourceIdDocType" +
                            ", D.SourceIdDoc, R.IdAdress, R.CompanyName1, R.CompanyName2, R.Street, R.Zip, R.City" +
                            ", D.DocDate, D.LastUser, D.LastUpdated, D.HasInvoice, D.SentAsMail, D.Subject, D.Ordertext" +
                            ", D.CompletelyProcessed, D.Toll, D.StreetTaxes, D.PaymentBonus, D.VoucherGenerated, D.PrintoutOk" +
                            ", D.DeliveryYear, D.DeliveryWeek, D.DeliveryDate, D.FreeStatus1, D.FreeStatus2, D.FreeStatus3" +
                            ", D.XMLExported, " +
                            SDDataHandler.IsNullCondition("D.PartInvoiceSumFromPayments", "0", mDatabaseType) +
                            " AS PartInvoiceSumFromPayments" +
                            ", VS.VATSetting1, VS.VATSetting2, VS.VATSetting3, VS.VATSetting4, VS.VATSetting5" +
                            ", P.IdVAT, P.PosType, P.IdArticle, P.DescriptionLine1, ";

            // The country is the delivery country when IdDeliveryAdress is non-empty, otherwise
            // the recipient country. Access stores a true Yes/No value as -1, which is why the
            // Access branch compares DocsShowRebatInPiecePrice with -1 and the others compare with
            // 1.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // Example: quantity 3 at PiecePrice 10 with PlusMinusPercent -10 and
                    // PlusMinusPercent2 0 gives a unit price of 9 (rounded to 4 places) and a
                    // total of 27, then multiplied by (100 + AdditionalRebat) / 100. With the
                    // rebate-in-price flag set, the unit price is used unadjusted, giving 30.
                    // Position type 'G' negates the result.
                    sSql = sSql + "IIF(IIF(IdDeliveryAdress Is Null,'',IdDeliveryAdress)='',IdCountry,IdDeliveryCountry) AS IdCountry_tmp, " +
                    "ROUND(IIF(P.PosType='G',-1,1)*IIF(IIF(D.DocsShowRebatInPiecePrice Is Null,0,D.DocsShowRebatInPiecePrice)=-1,"
                    + posQuantity + "*ROUND(P.PiecePrice,4),("
                    + posQuantity + "*Round(((P.PiecePrice*(100+P.PlusMinusPercent)/100)*(100+P.PlusMinusPercent2)/100),4)))*((100+D.AdditionalRebat)/100),2) AS SumPos ";
                    break;
                default:

                    sSql = sSql + "CASE WHEN " + SDDataHandler.IsNullCondition("IdDeliveryAdress", "''", mDatabaseType)
                    + " = '' THEN IdCountry ELSE IdDeliveryCountry END AS IdCountry_tmp, " +
                    "ROUND(CASE P.PosType WHEN 'G' THEN - 1 ELSE 1 END " +
                    "* CASE WHEN " + SDDataHandler.IsNullCondition("D.DocsShowRebatInPiecePrice", "0", mDatabaseType) + " = 1 THEN "
                    + posQuantity + " * ROUND(P.PiecePrice, 4) ELSE (" + posQuantity
                    + " * Round(((P.PiecePrice * (100 + P.PlusMinusPercent) / 100) * (100 + P.PlusMinusPercent2) / 100), 4)) END "
                    + "* ((100 + D.AdditionalRebat) / 100), 2) AS SumPos ";
                    break;
            }

            // The inner joins drop documents that have no position or no recipient row. The
            // caller's WHERE and ORDER BY are applied here, at the innermost level.
            sSql = sSql + "FROM ((tblDocs AS D INNER JOIN tblDocs_Details AS P ON (D.IdCompany = P.IdCompany) " +
            "AND (D.IdDocType = P.IdDocType) AND (D.IdDoc = P.IdDoc)) INNER JOIN tblDocs_Recipients AS R ON (D.IdCompany = R.IdCompany)"
            + " AND (D.IdDocType = R.IdDocType) AND (D.IdDoc = R.IdDoc)) LEFT JOIN tblVAT_Settings AS VS ON D.VAT1 = VS.ID "
            + sWhereClause + sOrderByClause + " ";

            // The inner join to tblCountries drops positions whose IdCountry_tmp has no matching
            // country number. The join to tblDocs_Types supplies DocText.
            sSql = sSql + ") AS A INNER JOIN tblCountries AS C ON A.IdCountry_tmp = C.Nr) AS E INNER JOIN tblDocs_Types "
            + "AS DT ON E.IdDocType = DT.ID) AS F ";

            return sSql;
        }

        /// <summary>
        /// Always filters to position types A, M, G and R inside an opened parenthesis, then ANDs
        /// the caller's condition and closes the parenthesis. The caller's text therefore cannot
        /// widen the type filter with a top-level OR. Null or empty input yields only the type
        /// filter.
        /// </summary>
        private static string PrepareWhereClause(string sWhere)
        {
            string sWhereClause = " WHERE (P.PosType In ('A','M','G','R') ";

            if (!string.IsNullOrEmpty(sWhere))
            {
                sWhereClause += "AND ";
                // A leading WHERE, in any case and after leading spaces, is cut off. For "where
                // D.IdDoc=5" the result is " WHERE (P.PosType In ('A','M','G','R') AND
                // D.IdDoc=5)". IndexOf finds the leading keyword, because the trimmed text starts
                // with it.
                if (sWhere.TrimStart().ToUpper().StartsWith("WHERE"))
                {
                    sWhereClause += sWhere.Substring(sWhere.ToUpper().IndexOf("WHERE") + 5);
                }
                else if (sWhere.TrimStart().ToUpper().StartsWith("AND"))
                {
                    sWhereClause += sWhere.Substring(sWhere.ToUpper().IndexOf("AND") + 3);
                }
                else
                {
                    sWhereClause += sWhere;
                }
            }
            // Closes the parenthesis opened with the type filter, on every path.
            sWhereClause += ")";
            return sWhereClause;
        }
        /// <summary>
        /// Null or empty input gives a newest-first order by document number. Text already starting
        /// with ORDER BY is kept as given, and anything else is prefixed with ORDER BY.
        /// </summary>
        private static string PrepareOrderByClause(string sOrderBy)
        {
            string sOrderByClause = "";
            if (String.IsNullOrEmpty(sOrderBy))
            {
                sOrderByClause = " ORDER BY D.IdDoc DESC";
            }
            else if (sOrderBy.TrimStart().ToUpper().StartsWith("ORDER BY"))
            {
                sOrderByClause = " " + sOrderBy;
            }
            else
            {
                sOrderByClause = " ORDER BY " + sOrderBy;
            }
            return sOrderByClause;
        }

        /// <summary>
        /// Builds a query that returns one row with SumPosVAT, SumPos, SumPosInclVAT and
        /// SumPosInclVAT4 for the positions selected by SqlWhereX. It relies on this record's
        /// loaded fields: VATSettings, IdDeliveryAdress, IdCompany, IdCountry,
        /// CalcNetPlusSurcharge, DocsShowRebatInPiecePrice and mDatabaseType. iLine or IDVat of 0
        /// means no filter on that column.
        /// </summary>
        private string GetDocsBaseQuery(bool articles, bool salary, bool useRemainingQuantity, int iLine, int IDVat)
        {
            string sSql = "";
            // The candidate net expressions per position. Only the first two divide by PriceUnit,
            // and only the last three differ between the full quantity and the remaining quantity.
            string articlesSum = "(Quantity - QuantityDelivered) * "
            + SDTable.cPosPriceFormulaSimple + " / PriceUnit";

            string salarySum = "(Quantity - QuantityDelivered) * PiecePrice / PriceUnit";
            
            string articlesAndSalarySum = "Quantity * " + SDTable.cPiecePriceFormulaSimple;
            
            string articlesSumRemaining = "(Quantity - QuantityDelivered) * " + SDTable.cPiecePriceFormulaSimple;
            
            string salarySumRemaining = "(Quantity - QuantityDelivered) * PiecePrice";
            // showVAT decides which country and join set is used. showVatActive records whether a
            // VAT setting row could be read, and chooses between configured rate columns and the
            // fixed VAT1 to VAT5 columns.
            bool showVAT = true;
            bool showVatActive = true;
            string sVatCondition = "";
            string sCountrySource = "tblDocs_Recipients.IdCountry";  // relevant for VAT calculation

            // A failed read is ignored rather than thrown, and only switches to the fixed country
            // VAT columns.
            if (!VAT_Settings.Read(VATSettings.ToString(), SDExHandling.IgnoreException))
            {
                showVatActive = false;
            }

            // With a delivery address, the delivery country is used for the rate and the query
            // switches to the tblDocs-based join. This holds unless the company's country equals
            // this record's IdCountry, in which case the recipient country is used again.
            if (IdDeliveryAdress.ToString() != "")
            {
                showVAT = false;
                // Liefertext ist vorhanden, dann ist zu prüfen, ob Firmenland dem Lieferland entspricht.
                sCountrySource = SDDataHandler.IsNullCondition("tblDocs.IdDeliveryCountry", "0", mDatabaseType);
                if (Companies.Read(IdCompany.ToString(), SDExHandling.IgnoreException) && 
                    SDDataHandler.CInt(Companies.IdCountry) == SDDataHandler.CInt(IdCountry))
                {
                    // Land der Firma und des Lieferlands sind gleich, die Standard MwSt. gilt.
                    showVAT = true;
                    sCountrySource = "tblDocs_Recipients.IdCountry";
                }
            }

            string sVatWhere = "";
            // sVatWhere multiplies a position's net expression by its VAT rate divided by 100,
            // choosing the rate by tblDocs_Details.IdVAT. Values 1 to 4 pick slots 1 to 4, and
            // anything else picks slot 5.
            if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
            {
                if (showVatActive)
                {
                    // Each slot is a subselect reading the country column whose suffix comes from
                    // the VAT settings, looked up for the country in sCountrySource.
                    sVatWhere = " * " + "(IIf([tblDocs_Details].[IdVAT]=1,(SELECT VAT" + VAT_Settings.GetVatSettingString(1) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + ",IIf([tblDocs_Details].[IdVAT]=2,(SELECT VAT" + VAT_Settings.GetVatSettingString(2) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + ",IIf([tblDocs_Details].[IdVAT]=3,(SELECT VAT" + VAT_Settings.GetVatSettingString(3) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + ",IIf([tblDocs_Details].[IdVAT]=4,(SELECT VAT" + VAT_Settings.GetVatSettingString(4) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + ",(SELECT VAT" + VAT_Settings.GetVatSettingString(5) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)" + "))))" + "/100)";
                }
                else
                {
                    // Without readable settings, the rate comes directly from the joined
                    // tblCountries row.
                    sVatWhere = " * " + "(IIf([tblDocs_Details].[IdVAT]=1,[tblCountries].[VAT1],IIf([tblDocs_Details].[IdVAT]=2,[tblCountries].[VAT2]"
                       + ",IIf([tblDocs_Details].[IdVAT]=3,[tblCountries].[VAT3],IIf([tblDocs_Details].[IdVAT]=4,[tblCountries].[VAT4],[tblCountries].[VAT5]))))" + "/100)";
                }
            }
            else
            {
                if (showVatActive)
                {
                    sVatWhere = " * (CASE tblDocs_Details.IdVat WHEN 1 THEN (SELECT VAT" + VAT_Settings.GetVatSettingString(1) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + " WHEN 2 THEN (SELECT VAT" + VAT_Settings.GetVatSettingString(2) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + " WHEN 3 THEN (SELECT VAT" + VAT_Settings.GetVatSettingString(3) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + " WHEN 4 THEN (SELECT VAT" + VAT_Settings.GetVatSettingString(4) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr)"
                       + " ELSE (SELECT VAT" + VAT_Settings.GetVatSettingString(5) + " FROM tblCountries Where " + sCountrySource + " = tblCountries.Nr) END / 100)";
                }
                else
                {
                    sVatWhere = " * (CASE tblDocs_Details.IdVat WHEN 1 THEN tblCountries.Vat1 WHEN 2 THEN tblCountries.Vat2"
                        + " WHEN 3 THEN tblCountries.Vat3 WHEN 4 THEN tblCountries.Vat4 ELSE tblCountries.Vat5 END / 100)";
                }
            }

            // Builds an IN list from the two flags. Articles give A, G and R, salary adds M, and
            // both give " AND PosType IN ('A','G','R','M')". If neither flag is set, the text
            // stays empty and no type filter is added.
            string sPosTypeConditionX = "";
            if (articles)
            {
                sPosTypeConditionX = " AND PosType IN ('A','G','R'";
            }
            if (salary)
            {
                if (string.IsNullOrEmpty(sPosTypeConditionX))
                {
                    sPosTypeConditionX = " AND PosType IN ('M'";
                }
                else
                {
                    sPosTypeConditionX += ",'M'";
                }
            }

            if (!string.IsNullOrEmpty(sPosTypeConditionX))
            {
                sPosTypeConditionX += ")";
            }

            string sPosTypeFragment = "";
            // With settings, each position is rounded individually in the inner query and summed
            // later. Without settings, the inner query already aggregates with SUM. Either way,
            // type 'G' positions count negatively.
            if (showVatActive)
            {
                sPosTypeFragment += "SELECT Round(";
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sPosTypeFragment += "IIF(tblDocs_Details.PosType='G', -1, 1) * ";
                }
                else
                {
                    sPosTypeFragment += "CASE tblDocs_Details.PosType WHEN 'G' THEN -1 ELSE 1 END * ";
                }
            }
            else
            {
                sPosTypeFragment = "SELECT SUM(";
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sPosTypeFragment += "IIF(tblDocs_Details.PosType='G', -1, 1) * ";
                }
                else
                {
                    sPosTypeFragment += "CASE tblDocs_Details.PosType WHEN 'G' THEN -1 ELSE 1 END * ";
                }
            }

            // sVatCondition is the same wrapper without SELECT. It receives the net expression but
            // not the VAT factor, and becomes the SumPos column next to SumPosVAT.
            sVatCondition = sPosTypeFragment.Replace("SELECT", "");

            // check incoming flag for net plus surcharge
            if (useRemainingQuantity == true)
            {
                // For remaining quantities, CalcNetPlusSurcharge chooses the PriceUnit-based
                // expressions, and DocsShowRebatInPiecePrice then chooses the plain PiecePrice
                // form over the formula-based form.
                if (SDDataHandler.CBoolean(CalcNetPlusSurcharge) == true)
                {
                    if (SDDataHandler.CBoolean(DocsShowRebatInPiecePrice) == true)
                    {
                        sPosTypeFragment = sPosTypeFragment + salarySum + sVatWhere;
                        sVatCondition += salarySum;
                    }
                    else
                    {
                        sPosTypeFragment = sPosTypeFragment + articlesSum + sVatWhere;
                        sVatCondition += articlesSum;
                    }
                }
                else
                {
                    if (SDDataHandler.CBoolean(DocsShowRebatInPiecePrice) == true)
                    {
                        sPosTypeFragment = sPosTypeFragment + salarySumRemaining + sVatWhere;
                        sVatCondition += salarySumRemaining;
                    }
                    else
                    {
                        sPosTypeFragment = sPosTypeFragment + articlesSumRemaining + sVatWhere;
                        sVatCondition += articlesSumRemaining;
                    }
                }
            }
            else
            {
                // For the full quantity, both CalcNetPlusSurcharge branches choose the same
                // expressions, so only DocsShowRebatInPiecePrice affects the result here.
                if (SDDataHandler.CBoolean(CalcNetPlusSurcharge) == true)
                {
                    if (SDDataHandler.CBoolean(DocsShowRebatInPiecePrice) == true)
                    {
                        sPosTypeFragment = sPosTypeFragment + SDTable.cPosPriceSimpleFormulaD2 + sVatWhere;
                        sVatCondition += SDTable.cPosPriceSimpleFormulaD2;
                    }
                    else
                    {
                        sPosTypeFragment = sPosTypeFragment + articlesAndSalarySum + sVatWhere;
                        sVatCondition += articlesAndSalarySum;
                    }
                }
                else
                {
                    if (SDDataHandler.CBoolean(DocsShowRebatInPiecePrice) == true)
                    {
                        sPosTypeFragment = sPosTypeFragment + SDTable.cPosPriceSimpleFormulaD2 + sVatWhere;
                        sVatCondition += SDTable.cPosPriceSimpleFormulaD2;
                    }
                    else
                    {
                        sPosTypeFragment = sPosTypeFragment + articlesAndSalarySum + sVatWhere;
                        sVatCondition += articlesAndSalarySum;
                    }
                }
            }

            // The closing text must match the opener: a bare ")" closes SUM(, and ",4)" closes
            // Round( at 4 decimals.
            if (showVAT == true)
            {
                if (showVatActive == false)
                {
                    sPosTypeFragment += ")";
                    sVatCondition += ")";
                }
                else
                {
                    sPosTypeFragment += ",4)";
                    sVatCondition += ",4)";
                }

                // Recipient-country path: positions are joined to recipients and to the
                // recipient's country. The type list is appended directly after SqlWhereX, so it
                // continues that condition.
                sPosTypeFragment += " AS SumPosVAT," + sVatCondition + " AS SumPos FROM (tblDocs_Details INNER JOIN tblDocs_Recipients"
                + " ON (tblDocs_Details.IdDoc = tblDocs_Recipients.IdDoc) AND (tblDocs_Details.IdDocType = tblDocs_Recipients.IdDocType)"
                + " AND (tblDocs_Details.IdCompany = tblDocs_Recipients.IdCompany)) INNER JOIN tblCountries ON"
                + " tblDocs_Recipients.IdCountry = tblCountries.Nr "
                + SqlWhereX
                + sPosTypeConditionX;
            }
            else
            {
                // Delivery-country path: positions are joined to tblDocs and to the delivery
                // country, with a missing delivery country turned into 0.
                if (showVatActive == false)
                {
                    sPosTypeFragment += ")";
                    sVatCondition += ")";
                }
                else
                {
                    sPosTypeFragment += ", 4)";
                    sVatCondition += ", 4)";
                }
                // Matches the subselects in sVatWhere, which in this path reference
                // tblDocs.IdDeliveryCountry, a table present only in this FROM.
                sPosTypeFragment += " AS SumPosVAT," + sVatCondition + " AS SumPos"
                + " FROM (tblDocs INNER JOIN tblDocs_Details ON (tblDocs.IdDoc = tblDocs_Details.IdDoc)"
                + " AND (tblDocs.IdDocType = tblDocs_Details.IdDocType) AND (tblDocs.IdCompany = tblDocs_Details.IdCompany))"
                + " INNER JOIN tblCountries ON " + SDDataHandler.IsNullCondition("tblDocs.IdDeliveryCountry", "0", mDatabaseType) + " = tblCountries.Nr "
                + SqlWhereX
                + sPosTypeConditionX;
            }

            // Optional filters for a single position line or a single VAT slot, ANDed onto the
            // same WHERE.
            if (iLine != 0)
            {
                sPosTypeFragment = sPosTypeFragment + " AND tblDocs_Details.Line=" + iLine.ToString();
            }
            if (IDVat != 0)
            {
                sPosTypeFragment = sPosTypeFragment + " AND tblDocs_Details.IdVAT=" + IDVat.ToString();
            }

            // The wrapper sums the inner rows into one. SumPosInclVAT rounds each row to 2 places
            // before summing, so a row with VAT 1.9 and net 10.004 adds 11.9, while SumPosInclVAT4
            // adds 11.904.
            sPosTypeFragment = "SELECT Round(SUM(SumPosVAT), 4) AS SumPosVAT, Round(SUM(SumPos), 4) AS SumPos"
            + ", SUM(Round(SumPosVAT + SumPos, 2)) AS SumPosInclVAT"
            + ", SUM(Round(SumPosVAT + SumPos, 4)) AS SumPosInclVAT4"
            + " FROM (" + sPosTypeFragment;

            // The derived table needs an alias on every supported engine.
            sPosTypeFragment += ") AS SourceQuery";

            sSql = sPosTypeFragment;
            return sSql;
        }

        /// <summary>
        /// Net counterpart of the public CalcVATSum: it counts both articles and salary on full
        /// quantities and returns the SumPos column.
        /// </summary>
        public double CalcNetSum(int iLine, int IDVat)
        {
            return CalcVATSum(true, true, false, iLine, IDVat, true); // Articles AND Salary
        }
        /// <summary>
        /// Document-wide VAT for the chosen position types, with no line or VAT-slot filter.
        /// </summary>
        private double CalcVATSum(bool articles, bool salary, bool useRemainingQuantity)
        {
            return CalcVATSum(articles, salary, useRemainingQuantity, 0, 0, false);
        }
        /// <summary>
        /// VAT amount for all position types on full quantities, optionally limited to one line or
        /// one VAT slot.
        /// </summary>
        public double CalcVATSum(int iLine, int IDVat)
        {
            return CalcVATSum(true, true, false, iLine, IDVat, false); // Articles AND Salary
        }

        /// <summary>
        /// Runs the base query as a scalar, applies the additional rebate, and for invoices with
        /// part invoices subtracts what was already invoiced. Any exception is handled with
        /// IgnoreException and yields 0, so a failure reads as an empty sum.
        /// </summary>
        private double CalcVATSum(bool articles, bool salary, bool useRemainingQuantity, int iLine, int IDVat, bool bIsNetSum)
        {
            string sqlCommand = "";
            double sum = 0;
            try
            {
                // Only the column taken from the aggregate row differs between the net and VAT
                // variants.
                if (bIsNetSum)
                {
                    sqlCommand = "Select SumPos FROM ("
                    + GetDocsBaseQuery(articles, salary, useRemainingQuantity, iLine, IDVat) + ") AS BaseQuery";
                }
                else
                {
                    sqlCommand = "Select SumPosVat FROM ("
                    + GetDocsBaseQuery(articles, salary, useRemainingQuantity, iLine, IDVat) + ") AS BaseQuery";
                }
                // Uses the shared Command, so its connection must be ready before the call. The
                // scalar is rounded commercially to 4 decimals.
                Command.CommandText = sqlCommand;
                sum = SDRoutines.RoundCommercial(SDDataHandler.CDouble(Command.ExecuteScalar()), 4);

                // The rebate is a percentage of the sum just read. A sum of 200 with
                // AdditionalRebat 5 yields an adjustment computed from 10.
                sum += DataHandler.NegateValue(sum * SDDataHandler.CDouble(AdditionalRebat) / 100); //will be negative with minus sign

                // Part-invoice amounts are deducted only for the invoice document type, and only
                // when the part-invoice count is positive.
                if (SDDataHandler.CInt(IdDocType) == cDocTypeInvoice && NoOfPartInvoices > 0)
                {
                    // subtract partInvoice sum
                    double partinvoiceVAT = 0;
                    DataTable dt;
                    // Without a VAT slot, the plain part-invoice query is used. With one,
                    // Query(true) supplies the per-slot columns read below.
                    if (IDVat == 0)
                    {
                        // no specific IDVat
                        dt = PartInvoices.Query();
                    }
                    else
                    {
                        // mwst pos for specific Idvat from partInvoices
                        dt = PartInvoices.Query(true);
                    }

                    // Part invoices are either summed from their stored net or VAT totals, or
                    // split out of payment amounts that include VAT.
                    double vatClientRatio = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (IDVat == 0)
                        {
                            if (SDDataHandler.CBoolean(PartInvoiceSumFromPayments) == false)
                                {partinvoiceVAT += bIsNetSum ? SDDataHandler.CDouble(dt.Rows[i]["SumNet"]) : SDDataHandler.CDouble(dt.Rows[i]["SumVAT"]);}
                            else
                            {   // the partinvoice sum does not yet contain VAT
                                // A payment includes VAT, so its VAT share comes from the part
                                // invoice's VAT-to-net ratio, rounded to four decimals. For example,
                                // SumVat 19 and SumNet 100 give a ratio of 0.19, and a payment of
                                // 119 gives 119 - 119 / 1.19 = 19 VAT.
                                vatClientRatio = Math.Round(SDDataHandler.CDouble(dt.Rows[i]["SumVat"]) / SDDataHandler.CDouble(dt.Rows[i]["SumNet"]), 4);
                                // the payment contains VAT, get the VAT part or the net part
                                if (bIsNetSum)
                                    partinvoiceVAT += SDDataHandler.CDouble(dt.Rows[i]["AmountOfPayment"]) / (1 + vatClientRatio);
                                else
                                    partinvoiceVAT += SDDataHandler.CDouble(dt.Rows[i]["AmountOfPayment"]) - SDDataHandler.CDouble(dt.Rows[i]["AmountOfPayment"]) / (1 + vatClientRatio);
                            }
                        }
                        else
                        {
                            // Checks columns IdVAT1 through IdVAT4 and uses the first slot whose
                            // VAT id matches IDVat. A row with no matching slot adds nothing.
                            for (int vatcount=1; vatcount < 5; vatcount ++ )
                            {
                                if (SDDataHandler.CInt(dt.Rows[i]["IdVAT" +vatcount]) == IDVat)
                                {
                                    // the partinvoice sum contains VAT
                                    if (bIsNetSum)
                                    {
                                        // will return the net part
                                        if (SDDataHandler.CBoolean(PartInvoiceSumFromPayments) == false)
                                            {partinvoiceVAT += SDDataHandler.CDouble(dt.Rows[i]["VATNetSum" + vatcount]);}
                                        else
                                        {   // the partinvoice sum contains Vat
                                            // Same split per slot. VATSum2 of 7 with VATNetSum2 of
                                            // 100 gives a ratio of 0.07, so a payment of 107
                                            // splits into 100 net and 7 VAT.
                                            vatClientRatio = Math.Round(SDDataHandler.CDouble(dt.Rows[i]["VATSum" + vatcount]) / SDDataHandler.CDouble(dt.Rows[i]["VATNetSum" + vatcount]), 4);
                                            // Payment already contains VAT, calculate net
                                            partinvoiceVAT += SDDataHandler.CDouble(dt.Rows[i]["AmountOfPayment"])  / (1 + vatClientRatio);
                                        }
                                    }
                                    else
                                    {
                                        // will return the VAT part
                                        if (SDDataHandler.CBoolean(PartInvoiceSumFromPayments) == false)
                                            {partinvoiceVAT += SDDataHandler.CDouble(dt.Rows[i]["VATSum" + vatcount]);}
                                        else
                                        {   // the partinvoice sum contains Vat
                                            vatClientRatio = Math.Round(SDDataHandler.CDouble(dt.Rows[i]["VATSum" + vatcount]) / SDDataHandler.CDouble(dt.Rows[i]["VATNetSum" + vatcount]), 4);
                                            // Payment already contains VAT, get the VAT Part
                                            partinvoiceVAT += SDDataHandler.CDouble(dt.Rows[i]["AmountOfPayment"]) - SDDataHandler.CDouble(dt.Rows[i]["AmountOfPayment"]) / (1 + vatClientRatio);
                                        }
                                    }
                                    // Stops after the first matching slot, so a row is never
                                    // counted twice.
                                    break;
                                }
                            }
                        }
                    }
                    // The accumulated net or VAT of earlier part invoices reduces this invoice's
                    // sum.
                    sum -= partinvoiceVAT;
                }
                return sum;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, SDExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates the document sums with an SQL query.
        /// </summary>
        /// <param name="useRemainingQuantity">true: only the remaining quantity (differnece between ordered and delivered quantity) is summed up. false: the ordered quantity is summed up.</param>
        /// <param name="useNewQuery">true: new query is implemented, false: old query</param>
        /// <returns>Array containing sum of net value, sum of net value + vat and sum of vat.</returns>
        private double[] CalcDocSums(bool useRemainingQuantity, bool useNewQuery)
        {
            // The new path reads all three sums in one query. The other path delegates to the
            // five-argument overload.
            if (useNewQuery == true)
            {
                try
                {
                    double[] result = new double[3];
                    // The filter names the document by company, type and number using the D alias,
                    // and passes an empty ORDER BY.
                    Command.CommandText = GetDocsExtendedQuery("D.IdCompany=" + miIdCompany + " AND D.IdDocType="
                        + miIdDocType + " AND D.IdDoc=" + IdDoc + "", "", useRemainingQuantity);
                    IDataReader dr = null;
                    dr = Command.ExecuteReader();
                    // If several rows return, the last row's values remain. If none return, the
                    // array stays at zeros.
                    while (dr.Read())
                    {
                        result[0] = SDDataHandler.CDouble(dr["SumPos_Final"]);
                        result[1] = SDDataHandler.CDouble(dr["SumPosInclVat_FinalTTB"]);
                        result[2] = SDDataHandler.CDouble(dr["SumVat_Final"]);
                    }
                    // The reader is closed and the shared Command reset before returning, so later
                    // calls start from a clean command.
                    if (dr != null) { dr.Close(); dr.Dispose(); }
                    CommandClear();
                    return result;
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, SDExHandling.IgnoreException);
                    // On failure, three zeros are returned after the exception is handled with
                    // IgnoreException.
                    return new double[3];
                }
            }
            else
            {
                // Both position kinds are included, and zeros for line and product group mean no
                // restriction.
                return CalcDocSums(true, // with articles 
                    true, //with salary, 
                    useRemainingQuantity,
                    0, 0);  // use line 0: take all lines, product group id: 0 take all product groups
            }
        }

    }

}
