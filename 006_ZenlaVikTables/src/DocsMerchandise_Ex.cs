/*
 * Computes the net sales total and the purchase cost of one merchandise document by running
 * aggregate SQL over its detail and specification rows, and offers shortcuts for building the
 * extended document query. CalcSalesSum and CalcPurchaseSum each run a sequence of SUM queries
 * through the shared Command object and add the scalar results together. Each query is limited to
 * the instance's company, document type and IdDoc. The sales path then applies the additional
 * rebate and, for invoices, subtracts what earlier part invoices already billed. The
 * GetDocsExtendedQuery overloads supply defaults for the remaining-quantity flag, the all-details
 * flag and the database type before forwarding.
 */
namespace ZenlaVik.Tables
{
    using System;
    using System.Data;
    
    using ZallaFen;
    // Helper Classes
// Inherits from TableHandlerDb
// Implements optional functions
    
    public partial class DocsMerchandise : TableHandlerDb
    {
        /*
         --------------------------------------------------
         Zwischensumme (netto)
         --------------------------------------------------
        */
        private double CalcSalesSum(bool completeDoc, bool salary, bool useRemainingQuantity)
        {
            // Sums the net value of the document: positions 'A' and 'G' (plus 'M' when salary is
            // set) priced per line, plus specification positions 'R', then applies the rebate and
            // deducts part invoices. The fragments differ in whether the full Quantity or only the
            // undelivered rest is priced, and whether the stored PiecePrice or TableHandler's
            // piece-price formula is used; e.g. Quantity 10, QuantityDelivered 4, PiecePrice 5,
            // PriceUnit 1 gives (10 - 4) * 5 / 1 = 30 in the remaining variant.
            string
            cPiecePriceFormula = "(Quantity - QuantityDelivered) * " + TableHandler.cPiecePriceFormulaSimple + "/ PriceUnit",
            cPiecePrice = "(Quantity - QuantityDelivered) * PiecePrice / PriceUnit",
            cPiecePriceFormulaCompleteDoc = "Quantity * " + TableHandler.cPiecePriceFormulaSimple, 
            cPiecePriceFormulaRemaining = "(Quantity - QuantityDelivered) * " + TableHandler.cPiecePriceFormulaSimple,
            cPiecePriceCompleteDoc = "Quantity * PiecePrice",
            cPiecePriceRemaining = "(Quantity - QuantityDelivered) * PiecePrice",
            sPosType = "", sMySQL;
            double dblSumNet, dblTmp, dblVat, dblSumPartPayments;
            
            try
            {
                sPosType = "";
                // The list is left open so the salary case can append 'M'. With salary set the
                // clause ends as AND D.PosType IN ('A','G','M'); otherwise it is AND D.PosType IN
                // ('A','G').
                sPosType = " AND D.PosType IN ('A','G'";          // articles + assemblies
                if (salary)
                {
                    if (String.IsNullOrEmpty(sPosType))
                    {
                        sPosType = " AND D.PosType IN ('M'";
                    }
                    else
                    {
                        sPosType += ",'M'";                       // add assemblies as materials (in workforce mode)
                    }
                }
                if (!String.IsNullOrEmpty(sPosType))
                {
                    sPosType += ")";
                }

                sMySQL = "SELECT SUM(";
                // Positions of type 'G' enter the sum with a negative sign, so they reduce the
                // subtotal. The IIF form is used for MS Access and the CASE form for the other
                // databases.
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sMySQL += "IIF(D.PosType='G',-1,1)*";
                }
                else
                {
                    sMySQL += "CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END *";
                }
                // When useRemainingQuantity is false, the expression depends only on
                // DocsShowRebatInPiecePrice: Quantity * PiecePrice if it is set, Quantity times
                // the formula otherwise. With the remaining quantity, only the
                // CalcNetPlusSurcharge branch divides by PriceUnit.
                if (useRemainingQuantity)
                {
                    if (DataHandler.CBoolean(CalcNetPlusSurcharge))
                    {
                        if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                        {
                            sMySQL += cPiecePrice;
                        }
                        else
                        {
                            sMySQL += cPiecePriceFormula;
                        }
                    }
                    else
                    {
                        if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                        {
                            sMySQL += cPiecePriceRemaining;
                        }
                        else
                        {
                            sMySQL += cPiecePriceFormulaRemaining;
                        }
                    }
                }
                else
                {
                    if (DataHandler.CBoolean(CalcNetPlusSurcharge))
                    {
                        if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                        {
                            sMySQL += cPiecePriceCompleteDoc;
                        }
                        else
                        {
                            sMySQL += cPiecePriceFormulaCompleteDoc;
                        }
                    }
                    else
                    {
                        if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                        {
                            sMySQL += cPiecePriceCompleteDoc;
                        }
                        else
                        {
                            sMySQL += cPiecePriceFormulaCompleteDoc;
                        }
                    }
                }
                // The RIGHT JOIN keeps detail rows that have no matching article. Their A columns
                // are NULL, which the article-type filters below take into account.
                sMySQL += ") AS SumPos FROM tblArticles AS A RIGHT JOIN tblDocs_Details AS D ON A.ID = D.IdArticle";
                // IdDoc passes through DataHandler.CInt before concatenation. Company and document
                // type come from the instance fields, so only rows of this one document are
                // summed.
                sMySQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + sPosType;

                // For a partial total the positions are split by article type. The salary pass
                // takes only articles whose type row has ArticleType 1, and the other pass takes
                // everything else.
                if (!(completeDoc))
                {
                    if (salary)                                     //  string zufügen damit Artikel Arbeitszeit berechnet werden!
                    {
                        sMySQL += " AND ((SELECT ArticleType FROM tblArticles_Types "
                        + " WHERE (A.ArticleType = ID)) = 1)";
                    }
                    else
                    {
                        // A comparison with NULL is never true in SQL, so the IS NULL branch is
                        // what lets positions without an article or without a type row count as
                        // non-salary.
                        sMySQL += " AND (((SELECT ArticleType FROM tblArticles_Types "
                        + " WHERE (A.ArticleType = ID)) <> 1) OR ((SELECT ArticleType FROM tblArticles_Types"
                        + "  WHERE (A.ArticleType = ID)) IS NULL))";
                    }
                }
                Command.CommandText = sMySQL;
                // The first query assigns and the second one adds, so swapping their order would
                // lose one part of the total.
                dblSumNet = DataHandler.CDouble(Command.ExecuteScalar());

                // Specification positions ('R') get their value from
                // tblDocs_Details_Specifications, joined on SpecificationGuid, rather than from
                // article prices.
                if (!(completeDoc))
                {
                    if (salary)
                    {
                        // Labour on specification lines is minutes converted to hours, times
                        // SalaryPrice, times the position quantity. For example, 90 minutes at 40
                        // per hour with Quantity 2 gives 2 * (40 * 90 / 60) = 120. Lines with zero
                        // minutes are excluded.
                        sMySQL = "SELECT SUM(D.Quantity * (S.SalaryPrice * S.Minutes / 60))" +
                        "  FROM tblDocs_Details AS D INNER JOIN tblDocs_Details_Specifications AS S" +
                        " ON D.SpecificationGuid = S.SpecificationGuid";
                        sMySQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType = 'R') AND (S.Minutes <> 0)";

                    }
                    else
                    {
                        // Material on specification lines includes the percentage surcharge. For
                        // example, MaterialPrice 10, SurchargeMaterial 20, S.Quantity 2, PriceUnit
                        // 1 and D.Quantity 3 give 3 * (2 * 12 / 1) = 72.
                        sMySQL = "SELECT SUM(D.Quantity * (S.Quantity * (S.MaterialPrice + (S.MaterialPrice * (S.SurchargeMaterial / 100))) / S.PriceUnit))" +
                        "  FROM tblDocs_Details AS D INNER JOIN tblDocs_Details_Specifications AS S" +
                        " ON D.SpecificationGuid = S.SpecificationGuid";
                        sMySQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType = 'R')";

                    }
                }
                else
                {
                    // For the complete document, the 'R' positions are priced with the same
                    // flag-driven expression as the first query, read straight from
                    // tblDocs_Details without the article join.
                    sMySQL = "SELECT SUM(";
                    if (useRemainingQuantity)
                    {
                        if (DataHandler.CBoolean(CalcNetPlusSurcharge))
                        {
                            if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                            {
                                sMySQL += cPiecePrice;
                            }
                            else
                            {
                                sMySQL += cPiecePriceFormula;
                            }
                        }
                        else
                        {
                            if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                            {
                                sMySQL += cPiecePriceRemaining;
                            }
                            else
                            {
                                sMySQL += cPiecePriceFormulaRemaining;
                            }
                        }
                    }
                    else
                    {
                        if (DataHandler.CBoolean(CalcNetPlusSurcharge))
                        {
                            if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                            {
                                sMySQL += cPiecePriceCompleteDoc;
                            }
                            else
                            {
                                sMySQL += cPiecePriceFormulaCompleteDoc;
                            }
                        }
                        else
                        {
                            if (DataHandler.CBoolean(DocsShowRebatInPiecePrice))
                            {
                                sMySQL += cPiecePriceCompleteDoc;
                            }
                            else
                            {
                                sMySQL += cPiecePriceFormulaCompleteDoc;
                            }
                        }
                    }
                    sMySQL += ") AS SumPos FROM tblDocs_Details AS D";
                    sMySQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND D.PosType = 'R'";

                }
                Command.CommandText = sMySQL;
                // The 'R' part is added before the rebate is applied, so the rebate covers both
                // parts.
                dblSumNet += DataHandler.CDouble(Command.ExecuteScalar());

                // minus Nachlass
                dblSumNet = Routines.CalcPrice(dblSumNet, System.Convert.ToSingle(AdditionalRebat));

                // Only invoices that have part invoices are reduced, by the amount those part
                // invoices already billed.
                if ((DataHandler.CInt(IdDocType) == DocsMerchandise.cDocTypeInvoice) && (NoOfPartInvoices > 0))
                {
                    dblTmp = 0;
                    dblVat = 0;

                    DataTable dt = PartInvoices.Query();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (DataHandler.CBoolean(PartInvoiceSumFromPayments) == false)
                        {
                            // Outside payment-based mode, the stored net amount of each part
                            // invoice is deducted.
                            dblTmp += DataHandler.CDouble(dt.Rows[i]["SumNet"]);
                        }
                        else
                        {
                            // The VAT rate is derived from the part invoice itself and rounded to
                            // four decimals, so 19 / 100 stays 0.19. A part invoice
                            // with SumNet of zero makes this division meaningless.
                            dblVat = Math.Round(DataHandler.CDouble(dt.Rows[i]["SumVat"]) / DataHandler.CDouble(dt.Rows[i]["SumNet"]), 4);
                            // Converts a gross payment back to net: a payment of 119 at a rate of
                            // 0.19 gives 119 / 1.19 = 100.
                            dblSumPartPayments = DataHandler.CDouble(dt.Rows[i]["AmountOfPayment"]) / (1 + dblVat);
                            dblTmp += dblSumPartPayments;
                        }
                    }

                    // The result can turn negative if the part invoices exceed the computed
                    // subtotal.
                    dblSumNet -= dblTmp;
                }

                return dblSumNet;
            }
            catch(Exception e)
            {
                // Any failure is logged and reported as 0, which callers cannot tell apart from a
                // document that sums to zero.
                _clsExHandler.HandleException(e, ExHandler.enuExHandling.LogException);
                return 0;
            }

        }

        /// <summary>
        /// Sums the purchase cost of the document, split like CalcSalesSum into a salary pass and a
        /// material pass. It uses purchase and salary prices and applies no rebate, material
        /// surcharge or part-invoice deduction.
        /// </summary>
        private double CalcPurchaseSum(bool salary)
        {
            string sMySQL;
            double dblPurchasePriceSum;
            string sSpec;

            try
            {
                // Starts at zero because the salary-only query below is skipped in the material
                // pass, and the later queries add with +=.
                dblPurchasePriceSum = 0;

                if (salary)
                {
                    // First part of the salary pass: working minutes on positions whose article
                    // type is 0 or missing, valued at SalaryPerHour per hour. For example, 30
                    // minutes at 50 gives 25.
                    sMySQL = "SELECT SUM((SalaryPerHour * Minutes / 60)) FROM tblArticles AS A RIGHT JOIN tblDocs_Details AS D ON A.ID = D.IdArticle" + " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType IN ('A', 'M', 'G')) AND (((SELECT ArticleType FROM tblArticles_Types "
                    + " WHERE (A.ArticleType = ID)) = 0) OR ((SELECT ArticleType FROM tblArticles_Types "
                    + " WHERE (A.ArticleType = ID)) IS NULL))";
                    Command.CommandText = sMySQL;
                    dblPurchasePriceSum = DataHandler.CDouble(Command.ExecuteScalar());
                }
                if (salary)
                {
                    sSpec = "";
                    // Second part of the salary pass, for type-1 articles: a positive
                    // PurchasePriceMisc is applied per price unit, otherwise Quantity times
                    // SalaryPerHour is used. For example, Quantity 3, PurchasePriceMisc 0 and
                    // SalaryPerHour 45 give 135.
                    if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                    {
                        sSpec = "IIF(PurchasePriceMisc > 0,(Quantity * PurchasePriceMisc / PriceUnit),(Quantity * SalaryPerHour))";
                    }
                    else
                    {
                        sSpec = "CASE WHEN PurchasePriceMisc > 0 THEN (Quantity * PurchasePriceMisc / PriceUnit) ELSE (Quantity * SalaryPerHour) END";
                    }
                    sMySQL = "SELECT SUM("+ sSpec + ") AS SumPos FROM tblArticles AS A RIGHT JOIN tblDocs_Details AS D ON A.ID = D.IdArticle" + " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType IN ('A', 'M', 'G')) AND ((SELECT ArticleType FROM tblArticles_Types "
                    + " WHERE (A.ArticleType = ID)) = 1)";
                }
                else
                {
                    // Material pass: purchase price per price unit, for positions whose article
                    // type is 0 or that have no type at all.
                    sMySQL = "SELECT SUM(Quantity * PurchasePriceMisc / PriceUnit) AS SumPos FROM tblArticles AS A RIGHT JOIN tblDocs_Details AS D ON A.ID = D.IdArticle" + " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType IN ('A', 'M', 'G')) AND (((SELECT ArticleType FROM tblArticles_Types "
                    + " WHERE (A.ArticleType = ID)) = 0) OR ((SELECT ArticleType FROM tblArticles_Types "
                    + " WHERE (A.ArticleType = ID)) IS NULL))";
                }
                Command.CommandText = sMySQL;
                dblPurchasePriceSum += DataHandler.CDouble(Command.ExecuteScalar());

                if (salary)
                {
                    // Specification labour is valued exactly as in CalcSalesSum.
                    sMySQL = "SELECT SUM(D.Quantity * (S.SalaryPrice * S.Minutes / 60))" +
                         "  FROM tblDocs_Details AS D INNER JOIN tblDocs_Details_Specifications AS S" +
                         " ON D.SpecificationGuid = S.SpecificationGuid";
                         sMySQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType = 'R') AND (S.Minutes <> 0)";
                }
                else
                {
                    // Specification material is valued without SurchargeMaterial, unlike the sales
                    // side.
                    sMySQL = "SELECT SUM(D.Quantity * (S.Quantity * S.MaterialPrice / S.PriceUnit))" +
                        "  FROM tblDocs_Details AS D INNER JOIN tblDocs_Details_Specifications AS S" +
                        " ON D.SpecificationGuid = S.SpecificationGuid";
                        sMySQL += " WHERE D.IdCompany=" + miIdCompany + " AND D.IdDocType=" + miIdDocType + " AND D.IdDoc=" + DataHandler.CInt(IdDoc) + " AND (D.PosType = 'R')";
                }
                Command.CommandText = sMySQL;
                dblPurchasePriceSum += DataHandler.CDouble(Command.ExecuteScalar());
            
                // The result of CalcSalesPriceSalaryAssemblies(true) is added to the salary total
                // and subtracted from the material total.
                if (salary)
                {
                    dblPurchasePriceSum += CalcSalesPriceSalaryAssemblies(true);
                }
                else
                {
                    dblPurchasePriceSum -= CalcSalesPriceSalaryAssemblies(true);
                }
            
                return dblPurchasePriceSum;
            }
            catch(Exception e)
            {
                // As in CalcSalesSum, errors are logged and yield 0.
                _clsExHandler.HandleException(e, ExHandler.enuExHandling.LogException);
                return 0;
            }
        }

        /// <summary>
        /// Uses the instance's database type and the full quantity. The call resolves to the static
        /// four-argument overload below, which adds useAllDetails = false.
        /// </summary>
        public string GetDocsExtendedQuery(string sWhere, string sOrderBy)
        {
            return GetDocsExtendedQuery(sWhere, sOrderBy, false, mDatabaseType);
        }

        public string GetDocsExtendedQuery(string sWhere, string sOrderBy, bool useRemainingQuantity)
        {
            // Forwards with the instance's database type and useAllDetails set to false.
            return GetDocsExtendedQuery(sWhere, sOrderBy, useRemainingQuantity, mDatabaseType, false);
        }

        public string GetDocsExtendedQuery(string sWhere, string sOrderBy, bool useRemainingQuantity, bool useAllDetails)
        {
            // Adds only the instance's database type to the caller's arguments.
            return GetDocsExtendedQuery(sWhere, sOrderBy, useRemainingQuantity, mDatabaseType, useAllDetails);
        }

        /// <summary>
        /// Static entry point for callers without an instance. The database type must be passed
        /// explicitly, and useAllDetails is always false.
        /// </summary>
        public static string GetDocsExtendedQuery(string sWhere, string sOrderBy
            , bool useRemainingQuantity
            , DataHandler.SupportedDatabases mDatabaseType)
        {
            return GetDocsExtendedQuery(sWhere, sOrderBy, useRemainingQuantity, mDatabaseType, false);
        }
    }
}
