/*
 * Builds and returns, as one SQL string, a layered query that yields one row per document with
 * position totals, per-VAT-bucket sums and counts, payment totals and part-invoice deductions,
 * written in the dialect chosen by mDatabaseType. The text is assembled from the outside in: the
 * outermost select comes first, and each " FROM (" opens the next inner select, down to
 * GetDocsExtendedBaseQuery, which alone receives sWhere, sOrderBy and useRemainingQuantity. The
 * closing parentheses, aliases, joins and GROUP BY lists for the inner selects are appended at the
 * end. Between the fixed text, switches on mDatabaseType insert MS Access syntax (IIF, CStr, Mid,
 * Instr, CLng) or CASE-based syntax for the other engines. Inner selects join child or related
 * documents and multiply rows per position, and the GROUP BY that follows each one folds them back
 * to one row per document.
 */
using System;
using System.Linq;
using ZallaFen;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Class for documents view
    /// </summary>
    public partial class DocsMerchandise : TableHandlerDb
    {
        /// <summary>
        /// Gets the docs extended query.
        /// </summary>
        /// <param name="sWhere">The s where.</param>
        /// <param name="sOrderBy">The s order by.</param>
        /// <param name="useRemainingQuantity">if set to <c>true</c> [use remaining quantity].</param>
        /// <param name="mDatabaseType">Type of the m database.</param>
        /// <param name="useAllDetails">if set to <c>true</c> [use all details].</param>
        /// <returns></returns>
        public static string GetDocsExtendedQuery(string sWhere, string sOrderBy, bool useRemainingQuantity, DataHandler.SupportedDatabases mDatabaseType, bool useAllDetails)
        {
            // The outermost select keeps every column of M and adds SumPosInclVat_FinalTTB, the
            // gross total after part-invoice deductions plus TollTaxesBonusValue; e.g.
            // SumPosInclVat_Final 119 and TollTaxesBonusValue 4 give 123.
            string sQuery = "SELECT *, SumPosInclVat_Final + TollTaxesBonusValue AS SumPosInclVat_FinalTTB, ";
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // VatPercent is a ratio, not a percentage: SumPos_Final 100 and SumVat_Final
                    // 19 give ((19 + 100) / 100) - 1 = 0.19, rounded to two places. A zero net or
                    // zero VAT sum yields 0, which also keeps the division away from a zero
                    // divisor.
                    sQuery += " IIF(SumPos_Final=0 OR SumVat_Final=0, 0, ROUND(((SumVat_Final + SumPos_Final) / SumPos_Final) - 1, 2)) AS VatPercent ";
                    break;
                default:
                    // Same rule in CASE form, used for every database type other than MS Access.
                    sQuery += " CASE WHEN SumPos_Final=0 OR SumVat_Final=0 THEN 0 ELSE ROUND(((SumVat_Final + SumPos_Final) / SumPos_Final) - 1, 2) END AS VatPercent ";
                    break;
            }
            // The select aliased M reads O. It renames the *_tmp part-invoice sums back to their
            // plain names and adds the year and month of DocDate. Every column listed here must
            // exist in O, whose select list and GROUP BY (appended last) have to be kept in step.
            sQuery += " FROM (SELECT O.IdCompany, O.IdDocType, O.DocText, O.IdDoc, O.SourceId,  O.IdDocSpecification, IdClerk, IdRepresentative, PartInvoiceSumFromPayments, SourceIdDocType, SourceIdDoc, VatSetting, PosCount, SumPos, SumVat, SumPosInclVat, IdAdress, CompanyName1, CompanyName2, Street, Zip, City, IdCountry, Country, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext, SumNetPayment, SumPayment, PartInvoiceCount, PartInvoiceFromRelationCount, SumPos_PartInvoice_tmp AS SumPos_PartInvoice, VatValue_PartInvoice_tmp AS VatValue_PartInvoice,SumPosInclVat_PartInvoice_tmp AS SumPosInclVat_PartInvoice, SumPayment_PartInvoice_tmp, SumNetPayment_PartInvoice_tmp, VatCount, Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, UseVatCount1, CompletelyProcessed, VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, YEAR(DocDate) AS DocDate_Year, MONTH(DocDate) AS DocDate_Month, Toll, StreetTaxes, PaymentBonus,";
            // This switch finishes M's select list without a trailing comma, so the optional
            // useAllDetails columns below start with their own comma.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // For document type 30, the final net, VAT and gross sums subtract what part
                    // invoices already billed; other types keep SumPos, SumVat and SumPosInclVat.
                    // With PartInvoiceSumFromPayments 0 the deduction comes from part-invoice
                    // positions; otherwise it comes from their payments, with VAT taken as gross
                    // payment minus net payment. Example: SumPos 1000 and part-invoice positions
                    // of 400 give SumPos_Final 600; net payments of 300 instead give 700.
                    sQuery += "IIF(O.IdDocType = 30, SumPos - (IIF(O.PartInvoiceSumFromPayments = 0, SumPos_PartInvoice_tmp, SumNetPayment_PartInvoice_tmp)), SumPos) AS SumPos_Final,"
                        + "IIF(O.IdDocType = 30, SumVat - (IIF(O.PartInvoiceSumFromPayments = 0, VatValue_PartInvoice_tmp, (SumPayment_PartInvoice_tmp - SumNetPayment_PartInvoice_tmp))), SumVat) AS SumVat_Final,"
                        + "IIF(O.IdDocType = 30, SumPosInclVat - (IIF(O.PartInvoiceSumFromPayments = 0, SumPosInclVat_PartInvoice_tmp, SumPayment_PartInvoice_tmp)), SumPosInclVat) AS SumPosInclVat_Final, "
                        + DataHandler.IsNullCondition("Toll", "0", mDatabaseType) + " + "
                        + DataHandler.IsNullCondition("StreetTaxes", "0", mDatabaseType) + " + IIF("
                        + DataHandler.IsNullCondition("PaymentBonus", "0", mDatabaseType) + " > 0, "
                        + DataHandler.IsNullCondition("PaymentBonus", "0", mDatabaseType) + " * - 1.0, " + DataHandler.IsNullCondition("PaymentBonus", "0", mDatabaseType) + ") AS TollTaxesBonusValue";
                    break;
                default:
                    // Same deductions in CASE form. TollTaxesBonusValue adds Toll and StreetTaxes
                    // and always subtracts the bonus amount: a positive PaymentBonus is multiplied
                    // by -1.0 and a negative one is kept. So Toll 5 and StreetTaxes 2 give 4
                    // whether PaymentBonus is 3 or -3. Each of the three columns goes through
                    // DataHandler.IsNullCondition with a fallback of 0.
                    sQuery += "CASE WHEN O.IdDocType = 30 THEN SumPos - (CASE WHEN O.PartInvoiceSumFromPayments = 0 THEN SumPos_PartInvoice_tmp ELSE SumNetPayment_PartInvoice_tmp END) ELSE SumPos END AS SumPos_Final,"
                        + "CASE WHEN O.IdDocType = 30 THEN SumVat - (CASE WHEN O.PartInvoiceSumFromPayments = 0 THEN VatValue_PartInvoice_tmp ELSE (SumPayment_PartInvoice_tmp - SumNetPayment_PartInvoice_tmp) END) ELSE SumVat END AS SumVat_Final, "
                        + "CASE WHEN O.IdDocType = 30 THEN SumPosInclVat - (CASE WHEN O.PartInvoiceSumFromPayments = 0 THEN SumPosInclVat_PartInvoice_tmp ELSE SumPayment_PartInvoice_tmp END) ELSE SumPosInclVat END AS SumPosInclVat_Final, "
                        + DataHandler.IsNullCondition("Toll", "0", mDatabaseType) + " + "
                        + DataHandler.IsNullCondition("StreetTaxes", "0", mDatabaseType) + " + CASE WHEN "
                        + DataHandler.IsNullCondition("PaymentBonus", "0", mDatabaseType) + " > 0 THEN "
                        + DataHandler.IsNullCondition("PaymentBonus", "0", mDatabaseType) + " * - 1.0 ELSE "
                        + DataHandler.IsNullCondition("PaymentBonus", "0", mDatabaseType) + " END AS TollTaxesBonusValue";
                    break;
            }

            // useAllDetails adds lookup columns as correlated subqueries evaluated per document
            // row: attachment and status flags, specification and source texts, company,
            // representative, clerk and last-user names. Without it these columns are absent from
            // the result, so callers that read them must pass true.
            if (useAllDetails)
            {
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        // AttachmentCount is a 0/1 flag, not a count. It is 1 as soon as
                        // tblFileAttachments holds any row for the document's SourceId with the
                        // fixed SourceTable and SourceField key text.
                        sQuery += ", IIF((SELECT COUNT(IdAuto) FROM tblFileAttachments AS FA WHERE FA.SourceTable='tblDocs' AND FA.SourceField='IdDoc|IdDocType|IdCompany' AND FA.SourceId=O.SourceId)=0,0,1) AS AttachmentCount, ";
                        // MS Access stores Yes/No true as -1, so the flags are tested against -1
                        // here, while the SQL Server and MySQL branches test against 1.
                        // InvoiceCompleteCount is 1 for a completely processed document of type
                        // cDocTypeInvoice. HasInvoiceCount is 1 for a document of type
                        // cDocTypeOrder or cDocTypeOrderService that has an invoice.
                        sQuery += "IIF((O.IdDocType=" + cDocTypeInvoice + " AND O.CompletelyProcessed=-1),1,0) AS InvoiceCompleteCount, IIF((O.IdDocType IN (" + cDocTypeOrder + "," + cDocTypeOrderService + ") AND O.HasInvoice=-1),1,0) AS HasInvoiceCount, ";
                        // DocSpecification falls back to DocText when IdDocSpecification is 0;
                        // otherwise it looks up the description in tblDocs_Specifications.
                        sQuery += "IIF(O.IdDocSpecification = 0, O.DocText, (SELECT Description FROM tblDocs_Specifications AS S WHERE S.ID = O.IdDocSpecification)) AS DocSpecification, ";
                        // A SourceIdDoc of 0 counts as no source document, so both source columns
                        // become NULL. Otherwise the number is passed through and its type text is
                        // looked up in tblDocs_Types.
                        sQuery += "IIF(O.SourceIdDoc = 0, NULL, O.SourceIdDoc) AS SourceIdDocText, IIF(O.SourceIdDoc = 0, NULL, (SELECT DocText FROM tblDocs_Types AS T WHERE T.ID = O.SourceIdDocType)) AS SourceIdDocTypeText ";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.SqlServerExpress:
                        // SQL Server and SQL Server Express get the same four groups of columns in
                        // CASE form.
                        sQuery += ", CASE WHEN (SELECT COUNT(IdAuto) FROM tblFileAttachments AS FA WHERE FA.SourceTable='tblDocs' AND FA.SourceField='IdDoc|IdDocType|IdCompany' AND FA.SourceId=O.SourceId)=0 THEN 0 ELSE 1 END AS AttachmentCount, ";
                        // These flags compare against 1, the value SQL Server returns for a true
                        // bit.
                        sQuery += "CASE WHEN (O.IdDocType=" + cDocTypeInvoice + " AND O.CompletelyProcessed=1) THEN 1 ELSE 0 END AS InvoiceCompleteCount, CASE WHEN (O.IdDocType IN (" + cDocTypeOrder + "," + cDocTypeOrderService + ") AND O.HasInvoice=1) THEN 1 ELSE 0 END AS HasInvoiceCount, ";
                        sQuery += "CASE WHEN O.IdDocSpecification = 0 THEN O.DocText ELSE (SELECT Description FROM tblDocs_Specifications AS S WHERE S.ID = O.IdDocSpecification) END AS DocSpecification, ";
                        sQuery += "CASE WHEN O.SourceIdDoc = 0 THEN NULL ELSE O.SourceIdDoc END AS SourceIdDocText, CASE WHEN O.SourceIdDoc = 0 THEN NULL ELSE (SELECT DocText FROM tblDocs_Types AS T WHERE T.ID = O.SourceIdDocType) END AS SourceIdDocTypeText ";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        // MySQL and MariaDB wrap the three 0/1 flags in CAST(... AS signed
                        // integer), so those columns come back as signed integers. The text
                        // columns that follow match the SQL Server branch.
                        sQuery += ", CAST(CASE WHEN (SELECT COUNT(IdAuto) FROM tblFileAttachments AS FA WHERE FA.SourceTable='tblDocs' AND FA.SourceField='IdDoc|IdDocType|IdCompany' AND FA.SourceId=O.SourceId)=0 THEN 0 ELSE 1 END AS signed integer) AS AttachmentCount, ";
                        sQuery += "CAST(CASE WHEN (O.IdDocType=" + cDocTypeInvoice + " AND O.CompletelyProcessed=1) THEN 1 ELSE 0 END AS signed integer) AS InvoiceCompleteCount, CAST(CASE WHEN (O.IdDocType IN (" + cDocTypeOrder + "," + cDocTypeOrderService + ") AND O.HasInvoice=1) THEN 1 ELSE 0 END AS signed integer) AS HasInvoiceCount, ";
                        sQuery += "CASE WHEN O.IdDocSpecification = 0 THEN O.DocText ELSE (SELECT Description FROM tblDocs_Specifications AS S WHERE S.ID = O.IdDocSpecification) END AS DocSpecification, ";
                        sQuery += "CASE WHEN O.SourceIdDoc = 0 THEN NULL ELSE O.SourceIdDoc END AS SourceIdDocText, CASE WHEN O.SourceIdDoc = 0 THEN NULL ELSE (SELECT DocText FROM tblDocs_Types AS T WHERE T.ID = O.SourceIdDocType) END AS SourceIdDocTypeText ";
                        break;
                }
                // These lookups are written once for all dialects and yield NULL when no matching
                // company, 'REPRES' constant or employee exists. The fragment ends with ", ", so
                // the switch below must append the next column.
                sQuery += ",(SELECT Lettering FROM tblCompanies AS C WHERE C.Nr = O.IdCompany) AS IdCompanyName, (SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='REPRES' AND tblConstants.Nr = O.IdRepresentative) AS Representative, (SELECT Shortcut FROM tblEmployees WHERE ID = O.IdClerk) AS ClerkShortcut, ";

                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.SqlServerExpress:
                        // TOP 1 keeps each name lookup to a single employee even if several share
                        // a shortcut. Fore- and surname are trimmed and joined with a space using
                        // +.
                        sQuery += "(SELECT TOP 1 RTRIM(Forename) + ' ' + RTRIM(Surname) FROM tblEmployees WHERE Shortcut = O.LastUser) AS LastUserName, (SELECT TOP 1 RTRIM(Forename) + ' ' + RTRIM(Surname) FROM tblEmployees WHERE ID = O.IdClerk) AS ClerkName";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        // MySQL and MariaDB use LIMIT 1 instead of TOP 1, and CONCAT instead of +,
                        // to join the trimmed names.
                        sQuery += "(SELECT CONCAT(RTRIM(Forename), ' ', RTRIM(Surname)) FROM tblEmployees WHERE Shortcut = O.LastUser LIMIT 1) AS LastUserName, (SELECT CONCAT(RTRIM(Forename), ' ', RTRIM(Surname)) FROM tblEmployees WHERE ID = O.IdClerk LIMIT 1) AS ClerkName";
                        break;
                }
            }
            // The select aliased O reads P and sums the five part-invoice columns per document;
            // every other column is carried through and must appear in the last GROUP BY. Its FROM
            // opens the select aliased P, which reads L and whose select list is completed by the
            // switch below.
            sQuery += " FROM (" + Environment.NewLine + Environment.NewLine //Query base
                                            + "SELECT P.IdCompany, P.IdDocType, P.DocText, P.IdDoc, P.SourceId,  P.IdDocSpecification, IdClerk, IdRepresentative, PartInvoiceSumFromPayments, SourceIdDocType, SourceIdDoc, VatSetting, PosCount, SumPos, SumVat, SumPosInclVat, IdAdress, CompanyName1, CompanyName2, Street, Zip, City, IdCountry, Country, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext, CompletelyProcessed, VoucherGenerated, PrintoutOk, DeliveryYear, Toll, StreetTaxes, PaymentBonus, DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, SumNetPayment, SumPayment, PartInvoiceCount, PartInvoiceFromRelationCount, SUM(SumPos_PartInvoice) AS SumPos_PartInvoice_tmp, SUM(VatValue_PartInvoice) AS VatValue_PartInvoice_tmp, SUM(SumPosInclVat_PartInvoice) AS SumPosInclVat_PartInvoice_tmp, SUM(SumPayment_PartInvoice) AS SumPayment_PartInvoice_tmp, SUM(SumNetPayment_PartInvoice) AS SumNetPayment_PartInvoice_tmp, VatCount, Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, UseVatCount1 "

                                            + " FROM (" + Environment.NewLine + Environment.NewLine
                                            + "SELECT L.IdCompany, L.IdDocType, L.DocText, L.IdDoc, L.SourceId,  L.IdDocSpecification, L.IdClerk, L.IdRepresentative, L.PartInvoiceSumFromPayments, L.SourceIdDocType, L.SourceIdDoc, L.VatSetting, L.PosCount, L.SumPos, L.SumVat, L.SumPosInclVat, L.IdAdress, L.CompanyName1, L.CompanyName2, L.Street, L.Zip, L.City, L.IdCountry, L.Country, L.DocDate, L.LastUser, L.LastUpdated, L.HasInvoice, L.SentAsMail, L.Subject, L.Ordertext, L.SumNetPayment, L.SumPayment, L.PartInvoiceCount, L.PartInvoiceFromRelationCount, L.CompletelyProcessed, L.VoucherGenerated, L.PrintoutOk, L.DeliveryYear, L.DeliveryWeek, L.DeliveryDate, L.FreeStatus1, L.FreeStatus2, L.FreeStatus3, L.XMLExported, L.Toll, L.StreetTaxes, L.PaymentBonus, ";

            // The select aliased P chooses between two sources of part-invoice amounts. When the
            // document has relation-based part invoices (PartInvoiceFromRelationCount > 0), the
            // *_tmp2 position values of related documents are summed over the group. Otherwise the
            // *_tmp1 values, already aggregated from child documents, are taken as they are.
            // Payment sums pick the 2 or 1 variant in the same way, without summing.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // Each fragment ends with a comma because the fixed column list below
                    // continues the same SELECT.
                    sQuery += "IIF(L.PartInvoiceFromRelationCount > 0, SUM(SumPos_PartInvoice_tmp2), SumPos_PartInvoice_tmp1) AS SumPos_PartInvoice,"
                        + "IIF(L.PartInvoiceFromRelationCount > 0, SUM(VatValue_PartInvoice_tmp2), VatValue_PartInvoice_tmp1) AS VatValue_PartInvoice,"
                        + "IIF(L.PartInvoiceFromRelationCount > 0, SUM(SumPosInclVat_PartInvoice_tmp2), SumPosInclVat_PartInvoice_tmp1) AS SumPosInclVat_PartInvoice,"
                        + "IIF(L.PartInvoiceFromRelationCount > 0, SumPayment_PartInvoice2, SumPayment_PartInvoice1) AS SumPayment_PartInvoice,"
                        + "IIF(L.PartInvoiceFromRelationCount > 0, SumNetPayment_PartInvoice2, SumNetPayment_PartInvoice1) AS SumNetPayment_PartInvoice,";
                    break;
                default:
                    // CASE form of the same per-column choice.
                    sQuery += "CASE WHEN L.PartInvoiceFromRelationCount > 0 THEN SUM(SumPos_PartInvoice_tmp2) ELSE SumPos_PartInvoice_tmp1 END AS SumPos_PartInvoice, "
                        + "CASE WHEN L.PartInvoiceFromRelationCount > 0 THEN SUM(VatValue_PartInvoice_tmp2) ELSE VatValue_PartInvoice_tmp1 END AS VatValue_PartInvoice, "
                        + "CASE WHEN L.PartInvoiceFromRelationCount > 0 THEN SUM(SumPosInclVat_PartInvoice_tmp2) ELSE SumPosInclVat_PartInvoice_tmp1 END AS SumPosInclVat_PartInvoice, "
                        + "CASE WHEN L.PartInvoiceFromRelationCount > 0 THEN SumPayment_PartInvoice2 ELSE SumPayment_PartInvoice1 END AS SumPayment_PartInvoice, "
                        + "CASE WHEN L.PartInvoiceFromRelationCount > 0 THEN SumNetPayment_PartInvoice2 ELSE SumNetPayment_PartInvoice1 END AS SumNetPayment_PartInvoice, ";
                    break;
            }
            // VAT bucket columns pass through unchanged. The list ends without a comma because a
            // FROM follows.
            sQuery += " L.VatCount, Vat0Count, L.SumPosVat0, L.VatValue0, L.Vat1Count, L.SumPosVat1, L.VatValue1, L.Vat2Count, L.SumPosVat2, L.VatValue2, L.Vat3Count, L.SumPosVat3, L.VatValue3, L.Vat4Count, L.SumPosVat4, L.VatValue4, L.Vat5Count, L.SumPosVat5, L.VatValue5, L.UseVatCount1 ";
            
            // The select aliased L reads K and turns each related part-invoice position into VAT
            // and gross values. VAT is SumPos_PartInvoice_tmp2 × VATPercent_PartInvoice2 / 100,
            // rounded to two places: 50 at 19 gives 9.50 and a gross of 59.50. The FROM opens the
            // select aliased K, which adds VATPercent_PartInvoice2 to every column of J.
            sQuery += "FROM (" + Environment.NewLine + Environment.NewLine //VAT & Products
                + " SELECT K.IdCompany, K.IdDocType, K.DocText, K.IdDoc, K.SourceId,  K.IdDocSpecification, K.IdClerk, K.IdRepresentative, K.PartInvoiceSumFromPayments, K.SourceIdDocType, K.SourceIdDoc, K.VatSetting, K.PosCount, K.SumPos, K.SumVat, K.SumPosInclVat, K.IdAdress, K.CompanyName1, K.CompanyName2, K.Street, K.Zip, K.City, K.IdCountry, K.Country, K.DocDate, K.LastUser, K.LastUpdated, K.HasInvoice, K.SentAsMail, K.Subject, K.Ordertext, K.CompletelyProcessed, K.Toll, K.StreetTaxes, K.PaymentBonus,"
                                                + "K.VoucherGenerated, K.PrintoutOk, K.DeliveryYear, K.DeliveryWeek, K.DeliveryDate, K.FreeStatus1, K.FreeStatus2, K.FreeStatus3, K.XMLExported, K.SumNetPayment, K.SumPayment, K.PartInvoiceCount, K.PartInvoiceFromRelationCount, K.SumPos_PartInvoice_tmp1,  K.VatValue_PartInvoice_tmp1, K.SumPosInclVat_PartInvoice_tmp1, SumPayment_PartInvoice1, SumNetPayment_PartInvoice1, SumPos_PartInvoice_tmp2, "
                                                + "ROUND(SumPos_PartInvoice_tmp2 * VATPercent_PartInvoice2 / 100, 2) AS VatValue_PartInvoice_tmp2, ROUND(SumPos_PartInvoice_tmp2 * VATPercent_PartInvoice2 / 100, 2) + SumPos_PartInvoice_tmp2 AS SumPosInclVat_PartInvoice_tmp2, SumPayment_PartInvoice2, SumNetPayment_PartInvoice2, "
                                                + "K.VatCount, Vat0Count, K.SumPosVat0, K.VatValue0, K.Vat1Count, K.SumPosVat1, K.VatValue1, K.Vat2Count, K.SumPosVat2, K.VatValue2, K.Vat3Count, K.SumPosVat3, K.VatValue3, K.Vat4Count, K.SumPosVat4, K.VatValue4, K.Vat5Count, K.SumPosVat5, K.VatValue5, K.UseVatCount1 "
                                                + "FROM (" + Environment.NewLine + Environment.NewLine
                                                + "Select J.*,";
            // VATPercent_PartInvoice2 takes one of the rates VAT1 to VAT5 from the tblCountries
            // row joined on IdCountry_PartInvoice2, chosen by the VAT id. In both dialects, any id
            // other than 1 to 4 falls to VAT5.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    sQuery += "IIF(VATID_PartInvoice2=1,VAT1,IIF(VATID_PartInvoice2=2,VAT2,IIF(VATID_PartInvoice2=3,VAT3,IIF(VATID_PartInvoice2=4,VAT4,VAT5)))) AS VATPercent_PartInvoice2 ";
                    break;
                default:
                    sQuery += "CASE VATID_PartInvoice2 WHEN 1 THEN VAT1 WHEN 2 THEN VAT2 WHEN 3 THEN VAT3 WHEN 4 THEN VAT4 ELSE VAT5 END AS VATPercent_PartInvoice2 ";
                    break;
            }
            sQuery += " FROM (" + Environment.NewLine + Environment.NewLine //VAT
                                                + "SELECT S.IdCompany, S.IdDocType, S.DocText, S.IdDoc, S.SourceId, S.IdDocSpecification, S.IdClerk, S.IdRepresentative, S.PartInvoiceSumFromPayments, S.SourceIdDocType, S.SourceIdDoc, S.VatSetting, S.PosCount, S.SumPos, S.SumVat, S.SumPosInclVat, S.IdAdress, S.CompanyName1, S.CompanyName2, S.Street, S.Zip, S.City, S.IdCountry, S.Country, S.DocDate, S.LastUser, S.LastUpdated, S.HasInvoice, S.SentAsMail, S.Subject, S.Ordertext, S.SumNetPayment, S.SumPayment, S.VatCount,Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, UseVatCount1, S.PartInvoiceCount, S.PartInvoiceFromRelationCount, SumPos_PartInvoice1_tmp AS SumPos_PartInvoice_tmp1, VatValue_PartInvoice1_tmp AS VatValue_PartInvoice_tmp1, SumPosInclVat_PartInvoice1_tmp AS SumPosInclVat_PartInvoice_tmp1, SumNetPayment_PartInvoice1, SumPayment_PartInvoice1, I.IdDoc AS IdDoc_PartInvoice2, I.IdDocType AS IdDocType_PartInvoice2, I.IdDocSpecification AS IdDocSpecification_PartInvoice2, I.Vat1 AS VatSetting_PartInvoice2, S.CompletelyProcessed, S.VoucherGenerated, S.PrintoutOk, S.DeliveryYear, S.DeliveryWeek, S.DeliveryDate, S.FreeStatus1, S.FreeStatus2, S.FreeStatus3, S.XMLExported, S.Toll, S.StreetTaxes, S.PaymentBonus,";
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // Payments of the related document are read from tblVouchers only for document
                    // types 30, 35 and 45; other types get 0. The net amount removes VAT from each
                    // payment: 119 at VAT1 19 gives 119 / 119 × 100 = 100. MS Access converts the
                    // document number with CStr before comparing it with V.IdDoc. These values
                    // repeat on every position row and are grouped later, not summed.
                    sQuery += "IIF(I.IdDocType IN (30,35,45), (Select SUM((AmountOfPayment / (100 + VAT1)) * 100) FROM tblVouchers AS V WHERE V.IdDoc = CStr(I.IdDoc) AND V.IdCompany = I.IdCompany AND V.IdDocType = I.IdDocType),0) AS SumNetPayment_PartInvoice2, "
                        + "IIF(I.IdDocType IN (30,35,45), (Select SUM(AmountOfPayment) FROM tblVouchers AS V WHERE V.IdDoc = CStr(I.IdDoc) AND V.IdCompany = I.IdCompany AND V.IdDocType = I.IdDocType),0) AS SumPayment_PartInvoice2, ";

                    // A position's IdVAT of 1 to 4 selects VATSetting1 to VATSetting4 from the
                    // joined tblVAT_Settings row, and anything else selects VATSetting5. The
                    // result is the VAT id used for the country rate lookup. The delivery country
                    // wins over the recipient's country unless it is NULL or 0.
                    // SumPos_PartInvoice_tmp2 is computed only for a type 30 document with
                    // relation-based part invoices.
                    sQuery += "IIF(P.IdVAT=1,VATSetting1,IIF(P.IdVAT=2,VATSetting2,IIF(P.IdVAT=3,VATSetting3,IIF(P.IdVAT=4,VATSetting4,VATSetting5)))) AS VATID_PartInvoice2, "
                        + "IIF(IIF(I.IdDeliveryCountry IS NULL, 0, I.IdDeliveryCountry) = 0, R.IdCountry , I.IdDeliveryCountry ) AS IdCountry_PartInvoice2, "
                        + "IIF(S.IdDocType = 30 AND S.PartInvoiceFromRelationCount > 0, ROUND(IIF(P.PosType='G',-1,1)*IIF(IIF(I.DocsShowRebatInPiecePrice Is Null,0,I.DocsShowRebatInPiecePrice)=-1,P.Quantity * ROUND(P.PiecePrice,4),(P.Quantity*Round(((P.PiecePrice*(100+P.PlusMinusPercent)/100)*(100 + P.PlusMinusPercent2)/100),4)))*((100 + I.AdditionalRebat)/100),4), 0) AS SumPos_PartInvoice_tmp2 ";
                    break;
                default:
                    // Same voucher sums in CASE form, comparing the document number directly.
                    sQuery += "CASE WHEN I.IdDocType IN (30,35,45) THEN (Select SUM((AmountOfPayment / (100 + VAT1)) * 100) FROM tblVouchers AS V WHERE V.IdDoc = I.IdDoc AND V.IdCompany = I.IdCompany AND V.IdDocType = I.IdDocType) ELSE 0 END AS SumNetPayment_PartInvoice2, "
                        + "CASE WHEN I.IdDocType IN (30,35,45) THEN (Select SUM(AmountOfPayment) FROM tblVouchers AS V WHERE V.IdDoc = I.IdDoc AND V.IdCompany = I.IdCompany AND V.IdDocType = I.IdDocType) ELSE 0 END AS SumPayment_PartInvoice2, ";

                    // A position's net value is Quantity × PiecePrice rounded to 4 places when
                    // DocsShowRebatInPiecePrice is set (-1 in MS Access, 1 here). Otherwise
                    // PlusMinusPercent and PlusMinusPercent2 are applied to the piece price, which
                    // is rounded to 4 places before multiplying. The result is scaled by (100 +
                    // AdditionalRebat) / 100 and negated for PosType 'G'. Example: Quantity 2,
                    // PiecePrice 10, PlusMinusPercent -10, PlusMinusPercent2 0 and AdditionalRebat
                    // -5 give 9 × 2 × 0.95 = 17.1.
                    sQuery += "CASE P.IdVAT WHEN 1 THEN VATSetting1 WHEN 2 THEN VATSetting2 WHEN 3 THEN VATSetting3 WHEN 4 THEN VATSetting4 ELSE VATSetting5 END AS VATID_PartInvoice2, "
                        + "CASE WHEN " + DataHandler.IsNullCondition("I.IdDeliveryCountry", "0", mDatabaseType) + " = 0 THEN R.IdCountry ELSE I.IdDeliveryCountry END AS IdCountry_PartInvoice2,"
                        + "CASE WHEN S.IdDocType = 30 AND S.PartInvoiceFromRelationCount > 0 THEN ROUND(CASE P.PosType WHEN 'G' THEN - 1 ELSE 1 END *  "
                        + "CASE WHEN " + DataHandler.IsNullCondition("I.DocsShowRebatInPiecePrice", "0", mDatabaseType) + " = 1 THEN P.Quantity * ROUND(P.PiecePrice, 4) ELSE "
                        + "(P.Quantity * Round(((P.PiecePrice * (100 + P.PlusMinusPercent) / 100) * (100 + P.PlusMinusPercent2) / 100), 4)) END * ((100 + I.AdditionalRebat) / 100), 4) ELSE 0 END AS SumPos_PartInvoice_tmp2 ";
                    break;
            }
            // Of these four opening parentheses, one closes the select aliased S, and the other
            // three are closed by the chained LEFT JOINs appended near the end. MS Access requires
            // this nesting of joins, and the other engines accept it.
            sQuery += " FROM ((((" + Environment.NewLine + Environment.NewLine; //Products
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // IdDoc_PartInvoiceRel reads the related document number from TargetId,
                    // starting after the first TextLen characters and ending before a '|'. With
                    // TargetId "AB1234|7" and TextLen 2, LastEntry = Instr("1234|7", "|") - 1 = 4,
                    // so Mid(TargetId, 3, 4) gives "1234" and CLng turns it into 1234. A LastEntry
                    // of 0, as for a NULL TargetId, gives 0.
                    sQuery += "SELECT R.*, CLng(IIF(LastEntry=0,0, Mid(TargetId,TextLen + 1, LastEntry))) AS IdDoc_PartInvoiceRel ";
                    break;
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case DataHandler.SupportedDatabases.SqlServerExpress:
                    // In SQL Server, LastEntry is the position of the last '|' counted from the
                    // end, so the length is TextLen2 - TextLen - LastEntry: for "AB1234|7" and
                    // TextLen 2, that is 8 - 2 - 2 = 4, giving "1234". MS Access stops at the
                    // first '|' after the prefix, while SQL Server and MySQL stop at the last one;
                    // they agree when only one '|' follows the prefix.
                    sQuery += "SELECT R.*, CONVERT(int, CASE WHEN LastEntry=0 THEN 0 ELSE SUBSTRING(TargetId,TextLen + 1, TextLen2-TextLen -LastEntry) END) AS IdDoc_PartInvoiceRel ";
                    break;
                default:
                    // In MySQL and MariaDB, LastEntry is the last '|' counted from the start,
                    // which is 7 for "AB1234|7". The length is then 8 - 2 - (8 - 7) - 1 = 4,
                    // giving "1234", which is cast to unsigned.
                    sQuery += "SELECT R.*, CAST(CASE WHEN LastEntry=0 THEN 0 ELSE Mid(TargetId,TextLen + 1, TextLen2-TextLen - (TextLen2- LastEntry) - 1) END AS unsigned) AS IdDoc_PartInvoiceRel ";
                    break;
            }
            // The select aliased R joins each grouped document Q to tblRelations on SourceId. A
            // document with several relations therefore appears once per TargetId, and one without
            // relations keeps a single row with a NULL TargetId.
            sQuery += " FROM (SELECT Q.*, R.TargetId, ";
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // MS Access measures LastEntry within the text after the prefix, so it is
                    // already a length. A NULL TargetId gives 0 for both columns.
                    sQuery += "IIF(TargetId IS NOT NULL, Instr(Mid(TargetId, TextLen + 1, LEN(TargetId)-TextLen), '|') - 1,0) AS LastEntry, IIF(TargetId IS NOT NULL, LEN(TargetId),0) AS TextLen2 ";
                    break;
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case DataHandler.SupportedDatabases.SqlServerExpress:
                    // CHARINDEX on the reversed text gives the 1-based distance of the last '|'
                    // from the end, or 0 when TargetId contains none.
                    sQuery +=
                        "CASE WHEN TargetId IS NOT NULL THEN CHARINDEX('|', REVERSE(TargetId)) ELSE 0 END AS LastEntry, CASE WHEN TargetId IS NULL THEN 0 ELSE LEN(TargetId) END AS TextLen2 ";
                    break;
                default:
                    // LOCATE on the reversed text is turned back into a position from the start as
                    // CHAR_LENGTH - LOCATE + 1.
                    sQuery +=
                        "CASE WHEN TargetId IS NOT NULL THEN CHAR_LENGTH(TargetId) - LOCATE('|', REVERSE(TargetId))+1 ELSE 0 END AS LastEntry, CASE WHEN TargetId IS NULL THEN 0 ELSE LENGTH(TargetId) END AS TextLen2 ";
                    break;
            }

            // The select aliased Q reads V and sums the child-document amounts (*_PartInvoice1)
            // back to one row per document. A document without child documents still has one row,
            // with 0 in these sums. Its FROM opens the select aliased V, which reads W and holds
            // one row per child-document position.
            sQuery += " FROM (" + Environment.NewLine + Environment.NewLine
                                            + " SELECT V.IdCompany, V.IdDocType, V.DocText, V.IdDoc, V.SourceId, V.TextLen, V.IdDocSpecification, V.IdClerk, V.IdRepresentative, V.PartInvoiceSumFromPayments, V.SourceIdDocType, V.SourceIdDoc, V.VatSetting, V.PosCount, V.SumPos, V.SumVat, V.SumPosInclVat, V.IdAdress, V.CompanyName1, V.CompanyName2, V.Street, V.Zip, V.City, V.IdCountry, V.Country, V.DocDate, V.LastUser, V.LastUpdated, V.HasInvoice, V.SentAsMail, V.Subject, V.Ordertext, V.SumNetPayment, V.Toll, V.StreetTaxes, V.PaymentBonus, V.SumPayment, V.PartInvoiceCount, V.PartInvoiceFromRelationCount, V.CompletelyProcessed, V.VoucherGenerated, V.PrintoutOk, V.DeliveryYear, V.DeliveryWeek, V.DeliveryDate, V.FreeStatus1, V.FreeStatus2, V.FreeStatus3, V.XMLExported, SUM(SumPos_PartInvoice1) AS SumPos_PartInvoice1_tmp, SUM(VatValue_PartInvoice1) AS VatValue_PartInvoice1_tmp, SUM(SumPosInclVat_PartInvoice1) AS SumPosInclVat_PartInvoice1_tmp, SUM(SumNetPayment_PartInvoice1_tmp) AS SumNetPayment_PartInvoice1, SUM(SumPayment_PartInvoice1_tmp) AS SumPayment_PartInvoice1, VatCount, Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, V.UseVatCount1 " //Positionen
                                            + " FROM (" + Environment.NewLine + Environment.NewLine
                                            + "SELECT W.IdCompany, W.IdDocType, W.DocText, W.IdDoc, W.SourceId, W.TextLen, W.IdDocSpecification, W.IdClerk, W.IdRepresentative, W.PartInvoiceSumFromPayments, W.SourceIdDocType, W.SourceIdDoc, W.VatSetting, W.PosCount, W.SumPos, W.SumVat, W.SumPosInclVat, W.IdAdress, W.CompanyName1, W.CompanyName2, W.Street, W.Zip, W.City, W.IdCountry, W.Country, W.DocDate, W.LastUser, W.LastUpdated, W.HasInvoice, W.SentAsMail, W.Subject, W.Ordertext, W.SumNetPayment, W.SumPayment, W.PartInvoiceCount, W.PartInvoiceFromRelationCount, W.IdDoc_PartInvoice1, W.IdDocType_PartInvoice1, W.IdDocSpecification_PartInvoice1, W.VatSetting_PartInvoice1, W.VATID_PartInvoice1, W.IdCountry_PartInvoice1, W.CompletelyProcessed, W.VoucherGenerated, W.PrintoutOk, W.DeliveryYear, W.DeliveryWeek, W.DeliveryDate, W.FreeStatus1, W.FreeStatus2, W.FreeStatus3, W.XMLExported, W.Toll, W.StreetTaxes, W.PaymentBonus, ";

            // Payment sums of each child document come from tblVouchers only when the child is of
            // type 30, 35 or 45; otherwise they are 0.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    sQuery += "IIF(W.IdDocType_PartInvoice1 IN (30,35,45), (Select SUM((AmountOfPayment / (100 + VAT1)) * 100) FROM tblVouchers AS V WHERE V.IdDoc = CStr(W.IdDoc_PartInvoice1) AND V.IdCompany = W.IdCompany AND V.IdDocType = W.IdDocType_PartInvoice1),0) AS SumNetPayment_PartInvoice1_tmp, "
                        + "IIF(W.IdDocType_PartInvoice1 IN (30,35,45), (Select SUM(AmountOfPayment) FROM tblVouchers AS V WHERE V.IdDoc = CStr(W.IdDoc_PartInvoice1) AND V.IdCompany = W.IdCompany AND V.IdDocType = W.IdDocType_PartInvoice1),0) AS SumPayment_PartInvoice1_tmp, ";

                    // Only child documents of type 30 contribute position values. VAT is
                    // SumPos_PartInvoice_tmp1 × VATPercent_PartInvoice1 / 100, rounded to two
                    // places: 200 at 19 gives 38 and a gross of 238. Other children give 0 in all
                    // three columns.
                    sQuery += "IIF(IdDocType_PartInvoice1= 30, W.SumPos_PartInvoice_tmp1, 0) AS SumPos_PartInvoice1, W.VatCount, VATPercent_PartInvoice1, IIF(IdDocType_PartInvoice1= 30, ROUND(SumPos_PartInvoice_tmp1 * VATPercent_PartInvoice1 / 100,2), 0) AS VatValue_PartInvoice1, "
                        + "IIF(IdDocType_PartInvoice1= 30, ROUND(SumPos_PartInvoice_tmp1 * VATPercent_PartInvoice1 / 100,2) + SumPos_PartInvoice_tmp1, 0) AS SumPosInclVat_PartInvoice1,";
                    break;
                default:
                    // CASE form of the child voucher sums, comparing W.IdDoc_PartInvoice1
                    // directly.
                    sQuery += "CASE WHEN W.IdDocType_PartInvoice1 IN (30,35,45) THEN (Select SUM((AmountOfPayment / (100 + VAT1)) * 100) FROM tblVouchers AS V WHERE V.IdDoc = W.IdDoc_PartInvoice1 AND V.IdCompany = W.IdCompany AND V.IdDocType = W.IdDocType_PartInvoice1) ELSE 0 END AS SumNetPayment_PartInvoice1_tmp, CASE WHEN W.IdDocType_PartInvoice1 IN (30,35,45) THEN (Select SUM(AmountOfPayment) FROM tblVouchers AS V WHERE V.IdDoc = W.IdDoc_PartInvoice1 AND V.IdCompany = W.IdCompany AND V.IdDocType = W.IdDocType_PartInvoice1) ELSE 0 END AS SumPayment_PartInvoice1_tmp, ";

                    // CASE form of the type-30 position values.
                    sQuery += "CASE WHEN IdDocType_PartInvoice1= 30 THEN W.SumPos_PartInvoice_tmp1 ELSE 0 END AS SumPos_PartInvoice1, W.VatCount, VATPercent_PartInvoice1, CASE WHEN IdDocType_PartInvoice1= 30 THEN ROUND(SumPos_PartInvoice_tmp1 * VATPercent_PartInvoice1 / 100,2) ELSE 0 END AS VatValue_PartInvoice1, "
                        + "CASE WHEN IdDocType_PartInvoice1= 30 THEN ROUND(SumPos_PartInvoice_tmp1 * VATPercent_PartInvoice1 / 100,2) + SumPos_PartInvoice_tmp1 ELSE 0 END AS SumPosInclVat_PartInvoice1,";
                    break;
            }
            // The document's VAT bucket columns pass through. The FROM opens the select aliased W,
            // which adds VATPercent_PartInvoice1 to every column of VS2 after joining tblCountries
            // on IdCountry_PartInvoice1.
            sQuery += "Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, W.UseVatCount1 " //VAT
                + " FROM (" + Environment.NewLine + Environment.NewLine
                + "SELECT VS2.*,";
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // In MS Access, an id other than 1 to 4 falls to VAT5.
                    sQuery += "IIF(VATID_PartInvoice1=1,VAT1,IIF(VATID_PartInvoice1=2,VAT2,IIF(VATID_PartInvoice1=3,VAT3,IIF(VATID_PartInvoice1=4,VAT4,VAT5)))) AS VATPercent_PartInvoice1 ";
                    break;
                default:
                    // The CASE form returns VAT5 only for id 5 and 0 for any other id outside 1 to
                    // 4, unlike VATPercent_PartInvoice2, which falls back to VAT5.
                    sQuery += "CASE VATID_PartInvoice1 WHEN 1 THEN VAT1 WHEN 2 THEN VAT2 WHEN 3 THEN VAT3 WHEN 4 THEN VAT4 WHEN 5 THEN VAT5 ELSE 0 END AS VATPercent_PartInvoice1 ";
                    break;
            }
            // The select aliased VS2 joins each grouped document H to its child documents I, the
            // tblDocs rows whose SourceIdDocType and SourceIdDoc point at H, and to their
            // positions, recipient and VAT settings. One document thus becomes one row per child
            // position, or a single row with NULL child columns when it has no children.
            // SumPos_tmp and SumPosInclVat_tmp regain their plain names here.
            sQuery += " FROM (" + Environment.NewLine + Environment.NewLine
                                        + "SELECT H.IdCompany, H.IdDocType, H.DocText, H.IdDoc, H.SourceId, H.TextLen, H.IdDocSpecification, H.IdClerk, H.IdRepresentative, H.PartInvoiceSumFromPayments, H.SourceIdDocType, H.SourceIdDoc, H.VatSetting, H.PosCount, H.SumPos_tmp AS SumPos, H.SumVat, H.SumPosInclVat_tmp AS SumPosInclVat, H.IdAdress, H.CompanyName1, H.CompanyName2, H.Street, H.Zip, H.City, H.IdCountry, H.Country, H.DocDate, H.LastUser, H.LastUpdated, H.HasInvoice, H.SentAsMail, H.Subject, H.Ordertext, H.Toll, H.StreetTaxes, H.PaymentBonus,"
                                        + "H.CompletelyProcessed, H.VoucherGenerated, H.PrintoutOk, H.DeliveryYear, H.DeliveryWeek, H.DeliveryDate, H.FreeStatus1, H.FreeStatus2, H.FreeStatus3, H.XMLExported, ";
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // In MS Access, NULL payment sums become 0 and are rounded to two places, and
                    // IdDoc_PartInvoice1 is 0 when there is no child. The child's country is the
                    // recipient's unless a delivery address is set. SumPos_PartInvoice_tmp1
                    // applies the position formula only to children with specification 3010 or
                    // 3011 and rounds the result to 4 places.
                    sQuery += " Round(IIF(H.SumNetPayment Is Null, 0, H.SumNetPayment),2) AS SumNetPayment,"
                                        + " Round(IIF(H.SumPayment Is Null,0,H.SumPayment),2) AS SumPayment, H.PartInvoiceCount, H.PartInvoiceFromRelationCount, IIF(I.IdDoc Is Null, 0, I.IdDoc) AS IdDoc_PartInvoice1, I.IdDocType AS IdDocType_PartInvoice1, I.IdDocSpecification AS IdDocSpecification_PartInvoice1, I.Vat1 AS VatSetting_PartInvoice1, IIF(P.IdVAT=1,VATSetting1,IIF(P.IdVAT=2,VATSetting2,IIF(P.IdVAT=3,VATSetting3,IIF(P.IdVAT=4,VATSetting4,VATSetting5)))) AS VATID_PartInvoice1, IIF(IIF(I.IdDeliveryAdress IS NULL, '', I.IdDeliveryAdress) = '', R.IdCountry , I.IdDeliveryCountry ) AS IdCountry_PartInvoice1, ROUND(IIF(I.IdDocSpecification IN (3010,3011), IIF(P.PosType='G',-1,1)*IIF(IIF(I.DocsShowRebatInPiecePrice Is Null,0,I.DocsShowRebatInPiecePrice)=-1,P.Quantity * ROUND(P.PiecePrice,4),(P.Quantity*Round(((P.PiecePrice*(100+P.PlusMinusPercent)/100)*(100+P.PlusMinusPercent2)/100),4)))"
                                        + "*((100+I.AdditionalRebat)/100), 0), 4) AS SumPos_PartInvoice_tmp1, ";

                    // VatCount counts how many of the six buckets 0 to 5 hold at least one
                    // position: positions only at VAT ids 1 and 3 give 2.
                    sQuery +=
                        "IIF(Vat0Count > 0, 1, 0) + IIF(Vat1Count > 0, 1, 0) + IIF(Vat2Count > 0, 1, 0) + IIF(Vat3Count > 0, 1, 0) + IIF(Vat4Count > 0, 1, 0) + IIF(Vat5Count > 0, 1, 0) AS VatCount, ";

                    break;
                default:
                    // CASE form. Unlike the MS Access branch, it also requires the document to be
                    // of type 30 with a PartInvoiceCount above 0 before computing
                    // SumPos_PartInvoice_tmp1, and IdDoc_PartInvoice1 stays NULL without a child
                    // document.
                    sQuery += "ROUND(" + DataHandler.IsNullCondition("H.SumNetPayment", "0", mDatabaseType) + ", 2) AS SumNetPayment, ROUND(" + DataHandler.IsNullCondition("H.SumPayment", "0", mDatabaseType) + ", 2) AS SumPayment"
                                        + ", H.PartInvoiceCount, H.PartInvoiceFromRelationCount, I.IdDoc AS IdDoc_PartInvoice1, I.IdDocType AS IdDocType_PartInvoice1, I.IdDocSpecification AS IdDocSpecification_PartInvoice1, I.Vat1 AS VatSetting_PartInvoice1, CASE P.IdVAT WHEN 1 THEN VATSetting1 WHEN 2 THEN VATSetting2 WHEN 3 THEN VATSetting3 WHEN 4 THEN VATSetting4 ELSE VATSetting5 END AS VATID_PartInvoice1, CASE WHEN " + DataHandler.IsNullCondition("I.IdDeliveryAdress", "''", mDatabaseType) + " = '' THEN R.IdCountry ELSE I.IdDeliveryCountry END AS IdCountry_PartInvoice1,"
                                        + "CASE WHEN H.IdDocType = 30 AND H.PartInvoiceCount > 0 AND I.IdDocSpecification IN (3010,3011) THEN ROUND(CASE P.PosType WHEN 'G' THEN - 1 ELSE 1 END *  CASE WHEN " + DataHandler.IsNullCondition("I.DocsShowRebatInPiecePrice", "0", mDatabaseType) + " = 1 THEN P.Quantity * ROUND(P.PiecePrice, 4) ELSE (P.Quantity * Round(((P.PiecePrice * (100 + P.PlusMinusPercent) / 100) * (100 + P.PlusMinusPercent2) / 100), 4)) END"
                                        + " * ((100 + I.AdditionalRebat) / 100), 4) ELSE 0 END AS SumPos_PartInvoice_tmp1, ";
                    // Same bucket count in CASE form: each bucket with a count above 0 adds 1.
                    sQuery +=
                        "CASE WHEN Vat0Count > 0 THEN 1 ELSE 0 END + CASE WHEN Vat1Count > 0 THEN 1 ELSE 0 END + CASE WHEN Vat2Count > 0 THEN 1 ELSE 0 END + CASE WHEN Vat3Count > 0 THEN 1 ELSE 0 END + CASE WHEN Vat4Count > 0 THEN 1 ELSE 0 END + CASE WHEN Vat5Count > 0 THEN 1 ELSE 0 END AS VatCount, ";
                    break;
            }
            // Per-bucket sums and counts from H are carried through unchanged.
            sQuery +=
                "Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, ";
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // UseVatCount1 is the lowest bucket index from 0 to 5 that holds positions, or
                    // 6 when none does; positions at ids 1 and 3 give 1.
                    sQuery += "IIF(Vat0Count>0,0,IIF(Vat1Count>0,1,IIF(Vat2Count>0,2,IIF(Vat3Count>0,3,IIF(Vat4Count>0,4,IIF(Vat5Count>0,5,6)))))) AS UseVatCount1 ";
                    break;
                default:
                    // Same choice as nested CASE; it is tested in bucket order 0 to 5, so the
                    // first bucket with positions wins.
                    sQuery += "CASE WHEN Vat0Count > 0 THEN 0 ELSE (CASE WHEN Vat1Count > 0 THEN 1 ELSE (CASE WHEN Vat2Count > 0 THEN 2 ELSE  (CASE WHEN Vat3Count > 0 THEN 3 ELSE (CASE WHEN Vat4Count > 0 THEN 4 ELSE (CASE WHEN Vat5Count > 0 THEN 5 ELSE 6 END) END) END) END) END) END AS UseVatCount1 ";
                    break;
            }
            // The select aliased H groups the base-query rows G per document. PosCount counts rows
            // with a non-NULL IdVat, so a document without positions gets 0, and sums are rounded
            // to two places only after summing. Of the four opening parentheses, one closes at H
            // and the other three are closed by the LEFT JOINs in the closing text.
            sQuery += " FROM ((((" + Environment.NewLine + Environment.NewLine //Group
                                                 + "SELECT G.IdCompany, G.IdDocType, G.DocText, G.IdDoc, G.SourceId, G.TextLen, G.IdClerk, G.IdRepresentative, G.IdDocSpecification, G.PartInvoiceSumFromPayments, G.SourceIdDocType, G.SourceIdDoc, G.VatSetting, COUNT(IdVat) AS PosCount, ROUND(SUM(SumPos),2) AS SumPos_tmp, ROUND(SUM(VATValue),2) AS SumVat, ROUND(SUM(SumPosInclVat),2) AS SumPosInclVat_tmp, IdAdress, CompanyName1, CompanyName2, Street, Zip, City, IdCountry, Country, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext, ";
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MSAccess:
                    // The document's own payments come from tblVouchers for types 30, 35 and 45.
                    // PartInvoiceCount, only for type 30, counts other type-30 documents with
                    // specification 3010 or 3011 whose source fields point at this document; it is
                    // 0 for other types.
                    sQuery += "IIF(IdDocType IN (30,35,45), (Select SUM((AmountOfPayment / (100 + VAT1)) * 100) FROM tblVouchers AS V WHERE V.IdDoc = CStr(G.IdDoc) AND V.IdCompany = G.IdCompany AND V.IdDocType = G.IdDocType),0) AS SumNetPayment, "
                        + "IIF(IdDocType IN (30,35,45), (Select SUM(AmountOfPayment) FROM tblVouchers AS V WHERE V.IdDoc = CStr(G.IdDoc) AND V.IdCompany = G.IdCompany AND V.IdDocType = G.IdDocType),0) AS SumPayment, "
                        + "IIF(IdDocType = 30, (SELECT COUNT(IdDoc) FROM tblDocs WHERE ((SourceIdCompany=G.IdCompany AND SourceIdDocType=G.IdDocType AND SourceIdDoc=G.IdDoc)) AND IdDocSpecification IN (3010, 3011) AND IdDocType=30 AND IdDoc<>G.IdDoc),0) AS PartInvoiceCount, PartInvoiceFromRelationCount, "
                        + "G.CompletelyProcessed, G.VoucherGenerated, G.PrintoutOk, G.DeliveryYear, G.DeliveryWeek, G.DeliveryDate, G.FreeStatus1, G.FreeStatus2, G.FreeStatus3, G.XMLExported, G.Toll, G.StreetTaxes, G.PaymentBonus,";
                    // SUM(IIF(cond, SumPos)) without an else branch yields NULL for rows outside
                    // the bucket, which SUM ignores, so a bucket with no positions is NULL;
                    // COUNT(IIF(cond, 1)) counts only matching rows. Bucket 0 also takes positions
                    // whose IdVAT is NULL. VatValueN is SumPos × VATPercent / 100 summed, then
                    // rounded: 100 and 50, both at 19, give 28.50.
                    sQuery += "ROUND(SUM(IIF(IIF(IdVAT IS NULL, 0, IdVat) = 0, SumPos)),2) AS SumPosVat0, COUNT(IIF(IIF(IdVAT IS NULL, 0, IdVat) = 0, 1)) AS Vat0Count, ROUND(SUM(IIF(IIF(IdVAT IS NULL, 0, IdVat) = 0, SumPos * VATPercent / 100, 0)),2) AS VatValue0, ROUND(SUM(IIF(IdVAT = 1, SumPos)),2) AS SumPosVat1, COUNT(IIF(IdVAT = 1, 1)) AS Vat1Count, ROUND(SUM(IIF(IdVAT = 1, SumPos * VATPercent / 100, 0)),2) AS VatValue1, ROUND(SUM(IIF(IdVAT = 2, SumPos)),2) AS SumPosVat2, COUNT(IIF(IdVAT = 2, 1)) AS Vat2Count, ROUND(SUM(IIF(IdVAT = 2, SumPos * VATPercent / 100, 0)),2) AS VatValue2, ROUND(SUM(IIF(IdVAT = 3, SumPos)),2) AS SumPosVat3, COUNT(IIF(IdVAT = 3, 1)) AS Vat3Count, ROUND(SUM(IIF(IdVAT = 3, SumPos * VATPercent / 100, 0)),2) AS VatValue3, ROUND(SUM(IIF(IdVAT = 4, SumPos)),2) AS SumPosVat4, COUNT(IIF(IdVAT = 4, 1)) AS Vat4Count, ROUND(SUM(IIF(IdVAT = 4, SumPos * VATPercent / 100, 0)),2) AS VatValue4, ROUND(SUM(IIF(IdVAT = 5, SumPos)),2) AS SumPosVat5, COUNT(IIF(IdVAT = 5, 1)) AS Vat5Count, ROUND(SUM(IIF(IdVAT = 5, SumPos * VATPercent / 100, 0)),2) AS VatValue5 ";
                    break;
                default:
                    sQuery += "CASE WHEN IdDocType IN (30,35,45) THEN (Select SUM((AmountOfPayment / (100 + VAT1)) * 100) FROM tblVouchers AS V WHERE V.IdDoc = G.IdDoc AND V.IdCompany = G.IdCompany AND V.IdDocType = G.IdDocType) ELSE 0 END AS SumNetPayment, "
                        + "CASE WHEN IdDocType IN (30,35,45) THEN (Select SUM(AmountOfPayment) FROM tblVouchers AS V WHERE V.IdDoc = G.IdDoc AND V.IdCompany = G.IdCompany AND V.IdDocType = G.IdDocType) ELSE 0 END AS SumPayment, "
                        + "CASE WHEN G.IdDocType = 30 THEN (SELECT COUNT(IdDoc) FROM tblDocs WHERE ((SourceIdCompany=G.IdCompany AND SourceIdDocType=G.IdDocType AND SourceIdDoc=G.IdDoc)) AND IdDocSpecification IN (3010, 3011) AND IdDocType=30 AND IdDoc<>G.IdDoc) ELSE 0 END AS PartInvoiceCount, PartInvoiceFromRelationCount, CompletelyProcessed, VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, Toll, StreetTaxes, PaymentBonus,";
                    // CASE form. SumPosVatN uses ELSE 0, so an empty bucket sums to 0 rather than
                    // NULL. Bucket 0 takes IdVAT through DataHandler.IsNullCondition with a
                    // fallback of 0.
                    sQuery += "ROUND(SUM(CASE WHEN " + DataHandler.IsNullCondition("IdVAT", "0", mDatabaseType) + " = 0 THEN SumPos ELSE 0 END),2) AS SumPosVat0, COUNT(CASE WHEN " + DataHandler.IsNullCondition("IdVAT", "0", mDatabaseType) + " = 0 THEN 1 END) AS Vat0Count, ROUND(SUM(CASE WHEN " + DataHandler.IsNullCondition("IdVAT", "0", mDatabaseType) + " = 0 THEN SumPos * VATPercent / 100 ELSE 0 END),2) AS VatValue0, ROUND(SUM(CASE WHEN IdVAT = 1 THEN SumPos ELSE 0 END),2) AS SumPosVat1, COUNT(CASE WHEN IdVAT = 1 THEN 1 END) AS Vat1Count, ROUND(SUM(CASE WHEN IdVAT = 1 THEN SumPos * VATPercent / 100 ELSE 0 END),2) AS VatValue1, ROUND(SUM(CASE WHEN IdVAT = 2 THEN SumPos ELSE 0 END),2) AS SumPosVat2, COUNT(CASE WHEN IdVAT = 2 THEN 1 END) AS Vat2Count, ROUND(SUM(CASE WHEN IdVAT = 2 THEN SumPos * VATPercent / 100 ELSE 0 END),2) AS VatValue2, ROUND(SUM(CASE WHEN IdVAT = 3 THEN SumPos ELSE 0 END),2) AS SumPosVat3, COUNT(CASE WHEN IdVAT = 3 THEN 1 END) AS Vat3Count, ROUND(SUM(CASE WHEN IdVAT = 3 THEN SumPos * VATPercent / 100 ELSE 0 END),2) AS VatValue3, ROUND(SUM(CASE WHEN IdVAT = 4 THEN SumPos ELSE 0 END),2) AS SumPosVat4, COUNT(CASE WHEN IdVAT = 4 THEN 1 END) AS Vat4Count, ROUND(SUM(CASE WHEN IdVAT = 4 THEN SumPos * VATPercent / 100 ELSE 0 END),2) AS VatValue4, ROUND(SUM(CASE WHEN IdVAT = 5 THEN SumPos ELSE 0 END),2) AS SumPosVat5, COUNT(CASE WHEN IdVAT = 5 THEN 1 END) AS Vat5Count, ROUND(SUM(CASE WHEN IdVAT = 5 THEN SumPos * VATPercent / 100 ELSE 0 END),2) AS VatValue5 ";
                    break;
            }
            // The innermost select is the base query from GetDocsExtendedBaseQuery. This method
            // adds no filter or ordering of its own, so sWhere, sOrderBy and useRemainingQuantity
            // act only there.
            sQuery += " FROM (" + Environment.NewLine + Environment.NewLine //Base Docs Query
                                                + GetDocsExtendedBaseQuery(sWhere, sOrderBy, useRemainingQuantity, mDatabaseType)
                                                + ") AS G ";
            // Closing text for the inner selects, in this order: H's GROUP BY, the joins that form
            // VS2, the country join and the W and V aliases, V's GROUP BY forming Q, and the
            // tblRelations join forming R. Every non-aggregated column of a select must appear in
            // its GROUP BY, so a column added to one select has to be added to the matching list
            // here.
            sQuery += "GROUP BY IdCompany, IdDocType, DocText, IdDoc, SourceId, TextLen, IdDocSpecification, IdClerk, IdRepresentative, PartInvoiceSumFromPayments, SourceIdDocType, SourceIdDoc, VatSetting, IdAdress, CompanyName1, CompanyName2, Street, Zip, City, IdCountry, Country, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext, PartInvoiceFromRelationCount, CompletelyProcessed, VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, Toll, StreetTaxes, PaymentBonus) AS H LEFT JOIN tblDocs AS I ON (H.IdCompany = I.IdCompany) AND (H.IdDocType = I.SourceIdDocType) AND (H.IdDoc = I.SourceIdDoc)) LEFT JOIN tblDocs_Details AS P ON (I.IdDoc = P.IdDoc) AND (I.IdDocType = P.IdDocType) AND (I.IdCompany = P.IdCompany)) LEFT JOIN tblDocs_Recipients AS R ON (I.IdDoc = R.IdDoc) AND (I.IdDocType = R.IdDocType) AND (I.IdCompany = R.IdCompany)) LEFT JOIN tblVAT_Settings AS VS ON I.VAT1 = VS.ID)"
                                            + " AS VS2 LEFT JOIN tblCountries AS C ON VS2.IdCountry_PartInvoice1 = C.Nr) AS W) AS V " + Environment.NewLine
                                            + " GROUP BY IdCompany, IdDocType, DocText, IdDoc, SourceId, TextLen, IdDocSpecification, IdClerk, IdRepresentative, PartInvoiceSumFromPayments, SourceIdDocType, SourceIdDoc, VatSetting, PosCount, SumPos, SumVat, SumPosInclVat, IdAdress, CompanyName1, CompanyName2, Street, Zip, City, IdCountry, Country, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext, SumNetPayment, SumPayment, PartInvoiceCount, PartInvoiceFromRelationCount, VatCount, Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, UseVatCount1, CompletelyProcessed, VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, Toll, StreetTaxes, PaymentBonus)  AS Q LEFT JOIN tblRelations AS R ON Q.SourceId = R.SourceId) AS R " + Environment.NewLine + Environment.NewLine;
            // S is joined to tblDocs on IdDoc_PartInvoiceRel with the same company and document
            // type, then to positions, recipient, VAT settings and country, forming J, K and L.
            // L's GROUP BY includes the *_PartInvoice_tmp1 values and both payment variants
            // because P uses them outside an aggregate.
            sQuery += ") AS S LEFT JOIN tblDocs AS I ON (S.IdCompany = I.IdCompany) AND (S.IdDocType = I.IdDocType) AND (S.IdDoc_PartInvoiceRel = I.IdDoc)) LEFT JOIN tblDocs_Details AS P ON (I.IdDoc = P.IdDoc) AND (I.IdDocType = P.IdDocType) AND (I.IdCompany = P.IdCompany)) LEFT JOIN tblDocs_Recipients AS R ON (I.IdDoc = R.IdDoc) AND (I.IdDocType = R.IdDocType) AND (I.IdCompany = R.IdCompany)) LEFT JOIN tblVAT_Settings AS VS ON I.VAT1 = VS.ID) AS J LEFT JOIN tblCountries AS C ON J.IdCountry_PartInvoice2 = C.Nr) AS K) AS L " + Environment.NewLine + Environment.NewLine
                                            + " GROUP BY IdCompany, IdDocType, DocText, IdDoc, SourceId,  IdDocSpecification, IdClerk, IdRepresentative, PartInvoiceSumFromPayments, SourceIdDocType, SourceIdDoc, VatSetting, PosCount, SumPos, SumVat, SumPosInclVat, IdAdress, CompanyName1, CompanyName2, Street, Zip, City, IdCountry, Country, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext, SumNetPayment, SumPayment, PartInvoiceCount, PartInvoiceFromRelationCount, SumPayment_PartInvoice2, SumNetPayment_PartInvoice2, VatCount, Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, UseVatCount1, SumPos_PartInvoice_tmp1,VatValue_PartInvoice_tmp1,SumPosInclVat_PartInvoice_tmp1, SumPayment_PartInvoice1,SumNetPayment_PartInvoice1, CompletelyProcessed, VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, Toll, StreetTaxes, PaymentBonus)  AS P " + Environment.NewLine + Environment.NewLine;

            // The GROUP BY of the select aliased O, which also closes M for the outermost select.
            sQuery += " GROUP BY IdCompany, IdDocType, DocText, IdDoc, SourceId,  IdDocSpecification, IdClerk, IdRepresentative, PartInvoiceSumFromPayments, SourceIdDocType, SourceIdDoc, VatSetting, PosCount, SumPos, SumVat, SumPosInclVat, IdAdress, CompanyName1, CompanyName2, Street, Zip, City, IdCountry, Country, DocDate, LastUser, LastUpdated, HasInvoice, SentAsMail, Subject, Ordertext, SumNetPayment, SumPayment, PartInvoiceCount, PartInvoiceFromRelationCount, VatCount, Vat0Count, SumPosVat0, VatValue0, Vat1Count, SumPosVat1, VatValue1, Vat2Count, SumPosVat2, VatValue2, Vat3Count, SumPosVat3, VatValue3, Vat4Count, SumPosVat4, VatValue4, Vat5Count, SumPosVat5, VatValue5, UseVatCount1, CompletelyProcessed, VoucherGenerated, PrintoutOk, DeliveryYear, DeliveryWeek, DeliveryDate, FreeStatus1, FreeStatus2, FreeStatus3, XMLExported, Toll, StreetTaxes, PaymentBonus) AS O) AS M";

            // The string ends with the M alias, with no ORDER BY or statement terminator after it.
            return sQuery;
        }
    }
}
