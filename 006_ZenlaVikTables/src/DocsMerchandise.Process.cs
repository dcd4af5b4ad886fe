/*
 * Books stock changes, article movements, working times and accounting vouchers for one
 * merchandise document, choosing the work by the document's type. Invoices and delivery notes take
 * stock out of the detail rows' stockrooms, while credit notes and sales documents add it back;
 * each writes a movement row per booked position. Invoices, sales documents, credit advices and
 * operating costs then rebuild their vouchers after deleting the old ones. Status flags on the
 * document gate each part, so a later call skips work that is already marked done. All writes
 * share one transaction, which the method opens, commits and clears only when the caller has not
 * supplied one.
 */
using System;
using System.Data;
using System.Dynamic;
using ZallaFen;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Handling of Merchandise transactions
    ///
    /// Tablename: tblDocMerchandise
    /// </summary>
    public partial class DocsMerchandise : TableHandlerDb
    {
        #region  Methods 

        /// <summary>
        /// Process this merchandise document:
        ///     Stock bookings
        ///     Generate smart vouchers OR  recalculate existing vouchers
        /// </summary>
        /// <param name="updateStock">Update the stock for this document?</param>
        /// <param name="usePrintException">Make sure this document is allowed to print to printout (or PDF)</param>
        /// <param name="bUseSplitVouchers">Create a voucher with split up data (e.g. split data according to Vat-Nr.)</param>
        /// <param name="bStockbookMainArticle">Stock booking is done on the article, not on the assembly article</param>
        /// <param name="sVouchersText">Persist user defined text to vouchers</param>
        /// <param name="sIdSalesAccount">Alternative sales account on which the main sales account is mirrored to</param>
        /// <param name="bDoVouchers">Update existing vouchers or do not forceupdate</param>
        public void Process(bool updateStock, bool usePrintException, bool bUseSplitVouchers,
            bool bStockbookMainArticle, string sVouchersText, string sIdSalesAccount, bool bDoVouchers)
        {
            // True only when this call opened Transaction itself. It decides whether the commit at
            // the end of a case, the rollback in the catch and the reset in the finally act. A
            // transaction passed in by the caller is therefore never committed, rolled back or
            // cleared by this method.
            bool blNewTransaction = false;
            try
            {
                // When the caller demands a printed document and PrintoutOk is false, processing
                // is refused before anything is booked. Anything raised by ThrowException lands in
                // the catch below, where no rollback happens because blNewTransaction is still
                // false at this point.
                if (usePrintException && PrintoutOk == false)
                {
                    _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.DocumentMustBePrintedFirst,
                        "", "");
                }
                // Resets the shared Command before the cases use it for the voucher DELETE and the
                // tblDocs UPDATE. The finally block clears it again on every exit, whether normal
                // or by exception.
                CommandClear();
                // Dispatches on the numeric document type. An order, or any type without a case
                // here, books nothing and opens no transaction. Credit advice and operating cost
                // share one case.
                switch ((int) IdDocType)
                {
                    
                    // Stock for an invoice is booked only when the source type is an order or zero
                    // and HasDeliveryNotes finds none for the source document, because a delivery
                    // note books its own stock reduction in its case below. The flag test uses C#
                    // precedence, && before ||. For example, StockUpdated=true, updateStock=false
                    // and MovementsUpdated=false enters the block. StockUpdated=true with
                    // updateStock=true skips it.
                    case cDocTypeInvoice:
                        //check for a bookings on source documents
                        //a delivery note should not be booked if order exists
                        if (DataHandler.CInt(SourceIdDocType) != cDocTypeDeliveryNote &&
                            (DataHandler.CInt(SourceIdDocType) == cDocTypeOrder || DataHandler.CInt(SourceIdDocType) == 0) &&
                            !HasDeliveryNotes(SourceIdDoc.ToString(), IdCompany.ToString()) &&
                            (StockUpdated == false || updateStock == false && MovementsUpdated == false))
                        {
                            // Loads the detail rows of position types A, M and R. Each row
                            // supplies Quantity, PosType, IdArticle, Measure, IdStockRoom,
                            // AssemblyVersion and SpecificationGuid for the bookings below. The
                            // same query is repeated in the credit note, delivery note and sales
                            // cases.
                            var dt = Details.Query("", new[] { 'A', 'M', 'R' }, ExHandler.enuExHandling.ShowErrorMessage);
                            // Both helpers are built with the current Transaction, which may still
                            // be null here. If a transaction is opened just below, it is assigned
                            // to them afterwards so that their reads and writes join it.
                            var clsArticles_Movements = new Articles_Movements(_conDb, Transaction);
                            var clsArticles_Stock = new Articles_Stock(_conDb, Transaction);
                            // A transaction is opened and earlier bookings are undone only when
                            // the document has rows. An empty detail table skips the loop, opens
                            // nothing and leaves Transaction as it was.
                            if (dt.Rows.Count > 0)
                            {
                                if (Transaction == null)
                                {
                                    // Opens the transaction on the shared connection. The stock
                                    // and movement helpers created above still hold the old null
                                    // value, which is why they are reassigned on the next lines.
                                    Transaction = _conDb.BeginTransaction();
                                    blNewTransaction = true;
                                    // Without this reassignment the helpers would run their reads
                                    // and writes outside the transaction that the commit and
                                    // rollback of this method control.
                                    clsArticles_Stock.Transaction = Transaction;
                                    clsArticles_Movements.Transaction = Transaction;
                                }

                                if (updateStock)
                                {
                                    // UndoStockBookings runs once, before any row is booked, and
                                    // within the same transaction as the new bookings. A failure
                                    // while booking the rows therefore also rolls back the undo
                                    // when this call owns the transaction. It receives
                                    // bStockbookMainArticle, the same flag that chooses between
                                    // main-article and component bookings below.
                                    UndoStockBookings(bStockbookMainArticle);
                                }
                            }
                            //POS-Saledocument: If we are doing a refund, reduce the quantities
                            foreach (DataRow row in dt.Rows)
                            {
                                // Quantity is read as a float per row. On the normal-position path
                                // it may be divided by a measure factor further down, and every
                                // later booking of that row uses the converted value.
                                var quantity = Convert.ToSingle(row["Quantity"]);
                                if (updateStock)
                                {
                                    // A type R row is not booked on its own article. The
                                    // quantities of its specification positions are booked
                                    // instead, each multiplied by this row's quantity and always
                                    // into this row's stockroom. For an invoice this lowers stock.
                                    if (row["PosType"].ToString() == "R")
                                    {
                                        var specificationId = row["SpecificationGuid"].ToString();
                                        // A type R row without a SpecificationGuid books nothing
                                        // at all, neither stock nor movement.
                                        if (specificationId != "")
                                        {
                                            var dtPos = Specification_Positions
                                                .Query(specificationId, "", ExHandler.enuExHandling.ShowErrorMessage);
                                            foreach (DataRow rowPos in dtPos.Rows)
                                            {
                                                // Example: a row quantity of 2 and a position
                                                // quantity of 1.5 lower the position article's stock
                                                // by 3. This path applies no measure conversion and
                                                // no MustHaveStock check.
                                                var currentQty = quantity * DataHandler.CFloat(rowPos["Quantity"]);
                                                // Read looks up the stock record by company, article
                                                // and stockroom. A missing record is created with
                                                // stock 0 before the subtraction, while an existing
                                                // record is opened with Edit. Either way, Update
                                                // below writes the new value. The same
                                                // read-or-create pattern is used for every stock
                                                // booking in this method.
                                                if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                    rowPos["IdArticle"].ToString(), row["IdStockRoom"]))
                                                {
                                                    clsArticles_Stock.Add();
                                                    clsArticles_Stock.IdCompany = IdCompany;
                                                    clsArticles_Stock.IdArticle = rowPos["IdArticle"];
                                                    clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                    clsArticles_Stock.Stock = 0;
                                                }
                                                else
                                                {
                                                    clsArticles_Stock.Edit();
                                                }

                                                // Example: a new record starts at 0 and, after
                                                // taking out 3, holds -3. Stock is allowed to become
                                                // negative here.
                                                clsArticles_Stock.Stock =
                                                    Convert.ToSingle(clsArticles_Stock.Stock) - currentQty;
                                                // Stock is changed for every specification position,
                                                // but the movement below is written only when the
                                                // position's article id is neither empty nor 999999.
                                                clsArticles_Stock.Update();
                                                //Set booking
                                                if (rowPos["IdArticle"].ToString() != "" &&
                                                    rowPos["IdArticle"].ToString() != "999999")
                                                {
                                                    clsArticles_Movements.Add();
                                                    // FillMovementFromDataRow receives both the document
                                                    // row and the specification position, so the
                                                    // movement can draw fields from each. The quantity
                                                    // passed equals currentQty.
                                                    FillMovementFromDataRow(ref clsArticles_Movements, row, rowPos,
                                                        quantity * DataHandler.CFloat(rowPos["Quantity"]));
                                                    clsArticles_Movements.Update();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //don't change stock if it is the unknown article
                                        if (row["IdArticle"].ToString() != "" &&
                                            row["IdArticle"].ToString() != "999999" &&
                                            Articles.Read(row["IdArticle"].ToString(),
                                                ExHandler.enuExHandling.ShowErrorMessage)
                                        )
                                        {
                                            // The Articles.Read in the condition above loads the
                                            // article into the shared Articles object, whose
                                            // MustHaveStock, PurchaseMeasure, HasAssembly and
                                            // ResolveAssembly are used below. In an invoice, the
                                            // movement booking sits inside this block. An article
                                            // without MustHaveStock therefore gets neither a stock
                                            // change nor a movement.
                                            if (DataHandler.CBoolean(Articles.MustHaveStock))
                                            {
                                                //if measure is not the same as the purchase measures, divide by the components factor
                                                if (Articles.PurchaseMeasure.ToString() != row["Measure"].ToString()
                                                    &&
                                                    mclsArticles.Measures.Read2(row["IdArticle"].ToString(),
                                                        row["Measure"].ToString())
                                                )
                                                {
                                                    // Converts the row quantity into the purchase
                                                    // measure when the row uses another measure and
                                                    // Measures.Read2 finds that measure for the article.
                                                    // Example: 24 units with a Factor of 12 become 2,
                                                    // and both the stock change and the movement below
                                                    // use 2.
                                                    quantity /= DataHandler.CFloat(mclsArticles.Measures.Factor);
                                                }

                                                // The article itself is booked when it has no
                                                // assembly, or when bStockbookMainArticle forces
                                                // bookings onto the main article even for an
                                                // assembly. Otherwise its components carry the stock
                                                // change.
                                                if (Articles.HasAssembly == false || bStockbookMainArticle)
                                                {
                                                    // Same read-or-create as for specification
                                                    // positions, keyed by the row's article and
                                                    // stockroom.
                                                    if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                        row["IdArticle"].ToString(), row["IdStockRoom"]))
                                                    {
                                                        clsArticles_Stock.Add();
                                                        clsArticles_Stock.IdCompany = IdCompany;
                                                        clsArticles_Stock.IdArticle = row["IdArticle"];
                                                        clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                        clsArticles_Stock.Stock = 0;
                                                    }
                                                    else
                                                    {
                                                        clsArticles_Stock.Edit();
                                                    }

                                                    // Example: an existing stock of 10 and a converted
                                                    // quantity of 2 leave 8. A missing record starts at
                                                    // 0 and ends at -2.
                                                    clsArticles_Stock.Stock =
                                                        Convert.ToSingle(clsArticles_Stock.Stock) - quantity;
                                                    clsArticles_Stock.Update();
                                                }
                                                else
                                                {
                                                    //An assemblied article has to differentiate between TotalQuantity and normal quantity
                                                    //normal quantity = actual setted quantity for this article
                                                    //total quantity  = setted quantity * components quantity
                                                    DataTable dtAss = null;
                                                    // A positive AssemblyVersion selects the assembly
                                                    // stored with the document detail, read through
                                                    // DocsMerchandise_Details_AssembliesHeader on the
                                                    // current Transaction. A version of zero or less
                                                    // uses the article's current assembly from
                                                    // Articles.ResolveAssembly.
                                                    if (DataHandler.CInt(row["AssemblyVersion"]) > 0)
                                                    {
                                                        var clsDetAssemblyHdr =
                                                            new DocsMerchandise_Details_AssembliesHeader(
                                                                _conDb, Transaction);
                                                        if (clsDetAssemblyHdr.Read(row["AssemblyVersion"].ToString()))
                                                        {
                                                            // ResolveAssembly is called with true in both
                                                            // branches, and the loop below reads the
                                                            // TotalQuantity, MustHaveStock and IdArticle columns
                                                            // of the result.
                                                            dtAss = clsDetAssemblyHdr.ResolveAssembly(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dtAss = Articles.ResolveAssembly(true);
                                                    }

                                                    // Only components flagged MustHaveStock are booked.
                                                    // Components get stock changes but no movement rows
                                                    // of their own. The single movement below is written
                                                    // for the main article.
                                                    foreach (DataRow rowAss in dtAss.Rows)
                                                    {
                                                        if (DataHandler.CBoolean(rowAss["MustHaveStock"]))
                                                        {
                                                            // Example: 2 sold assemblies with a component
                                                            // TotalQuantity of 3 take 6 from that component in
                                                            // the row's stockroom.
                                                            var currentQty = quantity *
                                                                             DataHandler.CFloat(
                                                                                 rowAss["TotalQuantity"]);
                                                            if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                                rowAss["IdArticle"].ToString(), row["IdStockRoom"]))
                                                            {
                                                                clsArticles_Stock.Add();
                                                                clsArticles_Stock.IdCompany = IdCompany;
                                                                clsArticles_Stock.IdArticle = rowAss["IdArticle"];
                                                                clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                                clsArticles_Stock.Stock = 0;
                                                            }
                                                            else
                                                            {
                                                                clsArticles_Stock.Edit();
                                                            }

                                                            clsArticles_Stock.Stock =
                                                                Convert.ToSingle(clsArticles_Stock.Stock) -
                                                                currentQty;
                                                            clsArticles_Stock.Update();
                                                        }
                                                    }
                                                }

                                                //Set booking
                                                if (row["IdArticle"].ToString() != "" &&
                                                    row["IdArticle"].ToString() != "999999")
                                                {
                                                    // The movement is written once per row for the main
                                                    // article, using the possibly converted quantity,
                                                    // whether the stock went to the article or to its
                                                    // components. The same row is passed twice because
                                                    // no specification position is involved.
                                                    clsArticles_Movements.Add();
                                                    FillMovementFromDataRow(ref clsArticles_Movements, row, row,
                                                        quantity);
                                                    clsArticles_Movements.Update();
                                                }
                                            }
                                        }
                                    }
                                }
                            } //end ForEach

                            // The status flags are set only when rows were booked. A document
                            // without detail rows, or processed without updateStock, keeps them
                            // false and is taken up again on the next call.
                            if (dt.Rows.Count > 0 && updateStock)
                            {
                                UpdateStatus("StockUpdated", true);
                                UpdateStatus("MovementsUpdated", true);
                            }
                        } //end if already updated

                        //
                        //Vouchers
                        //This procedure does work only for primitive vouchers
                        //which are moved between booking journals
                        //In this special case any voucher can be updated
                        //
                        //vouchers should be booked in this case,
                        //too, e.g. finally the invoice is updated and even the
                        //vouchers
                        if (!VoucherGenerated && bDoVouchers)
                        {
                            // Vouchers are rebuilt only while VoucherGenerated is false and the
                            // caller asks for them. This runs independently of the stock block
                            // above, so an invoice whose stock is already booked can still get its
                            // vouchers. A transaction is opened here if the stock part did not
                            // open one.
                            if (Transaction == null)
                            {
                                Transaction = _conDb.BeginTransaction();
                                blNewTransaction = true;
                            }

                            var clsVouchers = new Vouchers(_conDb, Transaction);
                            // All existing vouchers for this company, document type and document
                            // id are deleted first, so repeated generation replaces vouchers
                            // rather than adding to them.
                            Command.CommandText = "DELETE FROM " + clsVouchers.Tablename + " WHERE IdCompany=" +
                                                  IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc='" + IdDoc +
                                                  "'";
                            Command.ExecuteNonQuery();
                            // recordCount only carries the number from NextIdCashBook into
                            // IdCashBook. Each voucher path assigns it before IdCashBook is set.
                            var recordCount = 1;
                            // With split vouchers, one debit voucher is written per VAT id in
                            // IdVATs, each carrying the sums and rate of that VAT id alone.
                            // Otherwise a single voucher covers the whole document. An empty
                            // IdVATs writes no voucher, yet VoucherGenerated is still set below.
                            if (bUseSplitVouchers)
                            {
                                foreach (var vatId in IdVATs)
                                {
                                    clsVouchers.Add();
                                    clsVouchers.IdCompany = IdCompany;
                                    clsVouchers.IdAdress = IdAdress;
                                    // The voucher inherits the document's address, date, type and
                                    // id, and takes msUserId as clerk. Every voucher path of this
                                    // method sets these same fields.
                                    clsVouchers.DateOfVoucher = DocDate;
                                    clsVouchers.IdDocType = IdDocType;
                                    clsVouchers.IdDoc = IdDoc;
                                    clsVouchers.IdClerk = msUserId;
                                    clsVouchers.TypeOfBooking = (int) ClsTablenames.enuTypeOfBooking.Debet;
                                    // CalcDocSums is called with the VAT id as filter. Element 0
                                    // is taken as the net sum and element 1 as the gross sum, each
                                    // rounded with Routines.RoundCommercial to 2 decimals.
                                    var sums = CalcDocSums(true, true, false, 0, vatId);
                                    clsVouchers.NetAmount = Routines.RoundCommercial(sums[0], 2);
                                    clsVouchers.GrossAmount = Routines.RoundCommercial(sums[1], 2);
                                    // The rate comes from GetVATPercent for this VAT id. A
                                    // negative value is stored as 0, so the account lookups below
                                    // never receive a negative rate.
                                    clsVouchers.VAT1 = GetVATPercent(0, vatId);
                                    if (DataHandler.CDouble(clsVouchers.VAT1) < 0)
                                    {
                                        clsVouchers.VAT1 = 0;
                                    }

                                    // The payment terms are copied unchanged from the document in
                                    // every voucher path.
                                    clsVouchers.PaymentDays = PaymentDays;
                                    clsVouchers.PaymentDiscount = PaymentDiscount;
                                    clsVouchers.PaymentDiscountDays = PaymentDiscountDays;
                                    // GetIdAccountFromVATId may name a dedicated account for this
                                    // VAT id. When it returns null or empty, the document's
                                    // IdAccount is used instead.
                                    var sAccountID = GetIdAccountFromVATId(vatId);
                                    if (string.IsNullOrEmpty(sAccountID))
                                    {
                                        clsVouchers.IdAccountVAT1 = IdAccount;
                                    }
                                    else
                                    {
                                        clsVouchers.IdAccountVAT1 = sAccountID;
                                    }

                                    //
                                    // Autocreate new entry for mirrored account
                                    //
                                    if (Accounts.Read(clsVouchers.IdAccountVAT1.ToString()))
                                    {
                                        if (!DataHandler.CBoolean(Accounts.IsCashAccount))
                                        {
                                            clsVouchers.IdAccountVAT2 = clsVouchers.IdAccountVAT1;
                                            //
                                            // Turnover account
                                            //
                                            if (Accounts
                                                .ReadCashAccount(DataHandler.CDouble(clsVouchers.VAT1))
                                            )
                                            {
                                                // Example: a non-cash account with a rate of 19 ends
                                                // with itself in IdAccountVAT2 and the cash account
                                                // found for 19 in IdAccountVAT1.
                                                clsVouchers.IdAccountVAT1 = Accounts.ID;
                                            }
                                        }
                                        else
                                        {
                                            //
                                            // Debitor
                                            //
                                            if (Accounts
                                                .ReadNextAccount(sIdSalesAccount, DataHandler.CDouble(clsVouchers.VAT1), false)
                                            )
                                            {
                                                clsVouchers.IdAccountVAT2 = Accounts.ID;
                                            }
                                        }
                                    }

                                    // The caller's text is stored as the remark of each new
                                    // voucher, including when it is null or empty.
                                    clsVouchers.Remark = sVouchersText;

                                    // Each invoice voucher gets its own cash book number from
                                    // NextIdCashBook for the company. It is dated as paid today
                                    // and takes its gross amount as the payment amount. The number
                                    // is requested before this voucher's Update, so in a split run
                                    // each voucher asks again after the previous one was saved.
                                    recordCount = clsVouchers.NextIdCashBook(IdCompany.ToString());
                                    clsVouchers.IdCashBook = recordCount;
                                    clsVouchers.DateOfPayment = DateTime.Today;
                                    clsVouchers.AmountOfPayment = clsVouchers.GrossAmount;

                                    clsVouchers.Update();
                                }
                            }
                            else
                            {
                                // A single debit voucher is written for the whole document.
                                clsVouchers.Add();
                                clsVouchers.IdCompany = IdCompany;
                                clsVouchers.IdAdress = IdAdress;
                                clsVouchers.DateOfVoucher = DocDate;
                                clsVouchers.IdDocType = IdDocType;
                                clsVouchers.IdDoc = IdDoc;
                                clsVouchers.IdClerk = msUserId;
                                clsVouchers.TypeOfBooking = (int) ClsTablenames.enuTypeOfBooking.Debet;
                                // Sums(3) yields the net total at index 0 and the gross total at
                                // index 1. They are stored as returned, because the rate is
                                // derived from them before FormatPrice is applied.
                                var sums = Sums(3);
                                clsVouchers.NetAmount = sums[0];
                                clsVouchers.GrossAmount = sums[1];
                                // Without per-VAT data, the rate is derived as (gross / net - 1) *
                                // 100, rounded to 2 decimals. Example: net 100 and gross 119 give
                                // 19.00. A net of 0 gives 0 instead of a division. With mixed
                                // rates the result is an average: 100 at 19 and 100 at 7 give net
                                // 200 and gross 226, hence 13.00.
                                clsVouchers.VAT1 = DataHandler.CDouble(clsVouchers.NetAmount) == 0 ? 0 : Routines.RoundCommercial(
                                        (DataHandler.CDouble(clsVouchers.GrossAmount) /
                                         DataHandler.CDouble(clsVouchers.NetAmount) - 1) * 100, 2);
                                // A gross below the net, e.g. net 100 and gross 95, would give -5
                                // and is stored as 0.
                                if (DataHandler.CDouble(clsVouchers.VAT1) < 0)
                                {
                                    clsVouchers.VAT1 = 0;
                                }

                                // Both amounts are formatted to 2 decimals only after the rate has
                                // been taken from them.
                                clsVouchers.NetAmount = DataHandler.FormatPrice(
                                    DataHandler.CDouble(clsVouchers.NetAmount), 2);
                                clsVouchers.GrossAmount = DataHandler.FormatPrice(
                                    DataHandler.CDouble(clsVouchers.GrossAmount), 2);

                                clsVouchers.PaymentDays = PaymentDays;
                                clsVouchers.PaymentDiscount = PaymentDiscount;
                                clsVouchers.PaymentDiscountDays = PaymentDiscountDays;
                                // Here the document's IdAccount is the starting account in every
                                // case, since no VAT-specific account is looked up. The mirroring
                                // below applies the split path's rules to the single voucher.
                                clsVouchers.IdAccountVAT1 = IdAccount;

                                //
                                // Autocreate new entry for opposite account
                                // If the above fill is changed make the same here
                                //
                                if (Accounts.Read(clsVouchers.IdAccountVAT1.ToString()))
                                {
                                    if (!DataHandler.CBoolean(Accounts.IsCashAccount))
                                    {
                                        clsVouchers.IdAccountVAT2 = clsVouchers.IdAccountVAT1;
                                        //
                                        // Turnover account
                                        //
                                        if (Accounts
                                            .ReadCashAccount(DataHandler.CDouble(clsVouchers.VAT1))
                                        )
                                        {
                                            clsVouchers.IdAccountVAT1 = Accounts.ID;
                                        }
                                    }
                                    else
                                    {
                                        //
                                        // Debitor
                                        //
                                        if (Accounts
                                            .ReadNextAccount(sIdSalesAccount, DataHandler.CDouble(clsVouchers.VAT1), false)
                                        )
                                        {
                                            clsVouchers.IdAccountVAT2 = Accounts.ID;
                                        }
                                    }
                                }

                                clsVouchers.Remark = sVouchersText;

                                // The single voucher is likewise numbered from NextIdCashBook,
                                // dated as paid today and paid with its full gross amount.
                                recordCount = clsVouchers.NextIdCashBook(IdCompany.ToString());
                                clsVouchers.IdCashBook = recordCount;
                                clsVouchers.DateOfPayment = DateTime.Today;
                                clsVouchers.AmountOfPayment = clsVouchers.GrossAmount;

                                clsVouchers.Update();
                            }

                            // Once set, VoucherGenerated sends later calls to the remark-only
                            // branch below instead of rebuilding the vouchers.
                            UpdateStatus("VoucherGenerated", true);
                        } //end smart vouchers
                        else
                        {
                            // When vouchers were already generated or not requested, only the
                            // remark of the existing vouchers is changed, and only when a text is
                            // given.
                            if (!string.IsNullOrEmpty(sVouchersText))
                            {
                                UpdateVouchersRemark(sVouchersText);
                            }
                        }

                        // Commits the stock, movement and voucher writes together when this call
                        // opened the transaction. A caller's transaction is left open for the
                        // caller to commit.
                        if (blNewTransaction)
                        {
                            Transaction.Commit();
                        }
                        break;

                    // A credit note books like an invoice but adds to stock instead of
                    // subtracting. It has no source-document test, so it books whenever the flag
                    // condition holds. This case writes no vouchers.
                    case cDocTypeCreditNote:
                        if (StockUpdated == false || updateStock == false && MovementsUpdated == false)
                        {
                            // Same A, M and R detail query as the invoice. The helpers again start
                            // with the current Transaction and are reassigned if one is opened
                            // below.
                            var dt = Details.Query("", new[] { 'A', 'M', 'R' }, ExHandler.enuExHandling.ShowErrorMessage);
                            var clsArticles_Stock = new Articles_Stock(_conDb, Transaction);
                            var clsArticles_Movements = new Articles_Movements(_conDb, Transaction);
                            if (dt.Rows.Count > 0)
                            {
                                if (Transaction == null)
                                {
                                    Transaction = _conDb.BeginTransaction();
                                    blNewTransaction = true;
                                    clsArticles_Stock.Transaction = Transaction;
                                    clsArticles_Movements.Transaction = Transaction;
                                }

                                if (updateStock)
                                {
                                    // Undoes earlier bookings once, before the rows are booked
                                    // again, within the same transaction.
                                    UndoStockBookings(bStockbookMainArticle);
                                }
                            }

                            foreach (DataRow row in dt.Rows)
                            {
                                var quantity = Convert.ToSingle(row["Quantity"]);
                                if (updateStock)
                                {
                                    // The specification positions of a type R row are added to
                                    // stock in the row's stockroom. A row without a
                                    // SpecificationGuid books nothing.
                                    if (row["PosType"].ToString() == "R")
                                    {
                                        var specificationId = row["SpecificationGuid"].ToString();
                                        if (!string.IsNullOrEmpty(specificationId))
                                        {
                                            var dtPos = Specification_Positions
                                                .Query(specificationId, "", ExHandler.enuExHandling.ShowErrorMessage);
                                            foreach (DataRow rowPos in dtPos.Rows)
                                            {
                                                // Example: quantity 2 with a position quantity of
                                                // 1.5 adds 3 to the position article's stock, or
                                                // leaves 3 in a newly created record.
                                                var currentQty = quantity * DataHandler.CFloat(rowPos["Quantity"]);
                                                if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                    rowPos["IdArticle"].ToString(), row["IdStockRoom"]))
                                                {
                                                    clsArticles_Stock.Add();
                                                    clsArticles_Stock.IdCompany = IdCompany;
                                                    clsArticles_Stock.IdArticle = rowPos["IdArticle"];
                                                    clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                    clsArticles_Stock.Stock = 0;
                                                }
                                                else
                                                {
                                                    clsArticles_Stock.Edit();
                                                }

                                                clsArticles_Stock.Stock =
                                                    Convert.ToSingle(clsArticles_Stock.Stock) + currentQty;
                                                clsArticles_Stock.Update();
                                                //Set booking
                                                if (rowPos["IdArticle"].ToString() != "" &&
                                                    rowPos["IdArticle"].ToString() != "999999")
                                                {
                                                    clsArticles_Movements.Add();
                                                    // The extra argument 1 is passed to
                                                    // FillMovementFromDataRow only in the credit note
                                                    // case, both here and for normal positions. The
                                                    // invoice, delivery note and sales cases omit it.
                                                    FillMovementFromDataRow(ref clsArticles_Movements, row, rowPos,
                                                        quantity * DataHandler.CFloat(rowPos["Quantity"]), 1);
                                                    clsArticles_Movements.Update();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //don't change stock if it is the unknown article
                                        if (row["IdArticle"].ToString() != "" &&
                                            row["IdArticle"].ToString() != "999999" &&
                                            Articles.Read(row["IdArticle"].ToString(), ExHandler.enuExHandling.ShowErrorMessage)
                                        )
                                        {
                                            //if stock is disabled, just do the movements
                                            if (DataHandler.CBoolean(Articles.MustHaveStock))
                                            {
                                                //if measure is not the same as the purchase measure, divide by the components factor
                                                if (Articles.PurchaseMeasure.ToString() != row["Measure"].ToString()
                                                    &&
                                                    mclsArticles.Measures.Read2(row["IdArticle"].ToString(),
                                                        row["Measure"].ToString())
                                                )
                                                {
                                                    // Same measure conversion as the invoice: 24 units
                                                    // at a Factor of 12 are booked as 2.
                                                    quantity /= DataHandler.CFloat(mclsArticles.Measures.Factor);
                                                }

                                                // The main article is booked when it has no assembly
                                                // or when bStockbookMainArticle is set. Otherwise
                                                // its components are booked.
                                                if (Articles.HasAssembly == false || bStockbookMainArticle)
                                                {
                                                    if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                        row["IdArticle"].ToString(), row["IdStockRoom"]))
                                                    {
                                                        clsArticles_Stock.Add();
                                                        clsArticles_Stock.IdCompany = IdCompany;
                                                        clsArticles_Stock.IdArticle = row["IdArticle"];
                                                        clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                        clsArticles_Stock.Stock = 0;
                                                    }
                                                    else
                                                    {
                                                        clsArticles_Stock.Edit();
                                                    }

                                                    // Example: a stock of 8 and a returned quantity of 2
                                                    // give 10. A missing record is created at 0 and ends
                                                    // at 2.
                                                    clsArticles_Stock.Stock =
                                                        Convert.ToSingle(clsArticles_Stock.Stock) + quantity;
                                                    clsArticles_Stock.Update();
                                                }
                                                else
                                                {
                                                    DataTable dtAss = null;
                                                    // A positive AssemblyVersion reads the assembly
                                                    // stored with the detail. Otherwise the article's
                                                    // current assembly is resolved.
                                                    if (DataHandler.CInt(row["AssemblyVersion"]) > 0)
                                                    {
                                                        var clsDetAssemblyHdr =
                                                            new DocsMerchandise_Details_AssembliesHeader(
                                                                _conDb, Transaction);
                                                        if (clsDetAssemblyHdr.Read(row["AssemblyVersion"].ToString()))
                                                        {
                                                            dtAss = clsDetAssemblyHdr.ResolveAssembly(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dtAss = Articles.ResolveAssembly(true);
                                                    }

                                                    foreach (DataRow rowAss in dtAss.Rows)
                                                    {
                                                        // currentQty is computed for every component but
                                                        // applied only to those flagged MustHaveStock.
                                                        // Example: 2 returned assemblies with a
                                                        // TotalQuantity of 3 add 6 to that component.
                                                        var currentQty = quantity *
                                                                         DataHandler.CFloat(rowAss["TotalQuantity"]);
                                                        if (DataHandler.CBoolean(rowAss["MustHaveStock"]))
                                                        {
                                                            if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                                rowAss["IdArticle"].ToString(), row["IdStockRoom"]))
                                                            {
                                                                clsArticles_Stock.Add();
                                                                clsArticles_Stock.IdCompany = IdCompany;
                                                                clsArticles_Stock.IdArticle = rowAss["IdArticle"];
                                                                clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                                clsArticles_Stock.Stock = 0;
                                                            }
                                                            else
                                                            {
                                                                clsArticles_Stock.Edit();
                                                            }

                                                            clsArticles_Stock.Stock =
                                                                Convert.ToSingle(clsArticles_Stock.Stock) +
                                                                currentQty;
                                                            clsArticles_Stock.Update();
                                                        }
                                                    }
                                                }
                                            }

                                            //Set booking
                                            if (row["IdArticle"].ToString() != "" &&
                                                row["IdArticle"].ToString() != "999999")
                                            {
                                                // This movement lies outside the MustHaveStock
                                                // block. A credit note therefore records a movement
                                                // even for an article that keeps no stock, and only
                                                // the stock stays unchanged. When a measure factor
                                                // applied, the movement uses the converted quantity.
                                                clsArticles_Movements.Add();
                                                FillMovementFromDataRow(ref clsArticles_Movements, row, row, quantity,
                                                    1);
                                                clsArticles_Movements.Update();
                                            }
                                        }
                                    }
                                }
                            } //end ForEach

                            // As in the invoice, both flags are set only after rows were booked
                            // with updateStock.
                            if (dt.Rows.Count > 0 && updateStock)
                            {
                                UpdateStatus("StockUpdated", true);
                                UpdateStatus("MovementsUpdated", true);
                            }
                        } //end if already updated
                        // Commits only a transaction this call opened.
                        if (blNewTransaction)
                        {
                            Transaction.Commit();
                        }
                        break;
                    // A credit advice and an operating cost share this case. Stock is not booked
                    // here. Working time entries are written from the M positions, and vouchers
                    // are rebuilt with the credit booking type.
                    case cDocTypeCreditAdvice:
                    case cDocTypeOperatingCost:
                        //update stock (managed by triggers)
                        //insert entries into Macs_HoursRecords
                        DataTable dtOHdetail = Details.Query("", "M", ExHandler.enuExHandling.ShowErrorMessage);
                        // clsEmployeesWT is created lazily on the first row, after the transaction
                        // exists, so it is bound to that transaction. A document without M rows
                        // creates neither.
                        Employees_WorkingTimes clsEmployeesWT = null;
                        foreach (DataRow row in dtOHdetail.Rows)
                        {
                            var quantity = Convert.ToSingle(row["Quantity"]);
                            //Macs-Reversal
                            if ((int) IdDocType == cDocTypeCreditAdvice)
                            {
                                // Example: 4 hours on a credit advice are stored as -4. An
                                // operating cost keeps the positive value.
                                quantity = quantity * -1;
                            }

                            // The transaction is opened inside the loop on the first row only,
                            // since later rows find it already set.
                            if (Transaction == null)
                            {
                                Transaction = _conDb.BeginTransaction();
                                blNewTransaction = true;
                            }

                            if (clsEmployeesWT == null)
                            {
                                clsEmployeesWT = new Employees_WorkingTimes(_conDb, Transaction);
                            }

                            // Add is called for every row, but the record is saved only when
                            // DescriptionLine2 yields both an employee and a workday. Rows lacking
                            // either are not saved.
                            clsEmployeesWT.Add();
                            clsEmployeesWT.IdCompany = IdCompany;
                            // IdEmployee, IdWageType and Workday are each extracted from the row's
                            // DescriptionLine2 by Routines.GetWorkPosData, using the field name as
                            // key.
                            clsEmployeesWT.IdEmployee = Routines.GetWorkPosData(row["DescriptionLine2"].ToString(), "IdEmployee");
                            clsEmployeesWT.IdWageType = Routines.GetWorkPosData(row["DescriptionLine2"].ToString(), "IdWageType");
                            clsEmployeesWT.Workday = Routines.GetWorkPosData(row["DescriptionLine2"].ToString(), "Workday");
                            if (DataHandler.CString(clsEmployeesWT.IdEmployee) != "" &&
                                DataHandler.CString(clsEmployeesWT.Workday) != "")
                            {
                                // DurationInHours takes the signed quantity. The ReferTo fields
                                // link the entry back to this document by company, id and type.
                                clsEmployeesWT.DurationInHours = quantity;
                                clsEmployeesWT.ReferToIdCompany = IdCompany;
                                clsEmployeesWT.ReferToIdDoc = IdDoc;
                                clsEmployeesWT.ReferToIdDocType = IdDocType;
                                clsEmployeesWT.Update();
                            }
                        }

                        //
                        //Vouchers
                        //This procedure does work only for primitive vouchers
                        //which are moved between booking journals
                        //
                        if (!VoucherGenerated && bDoVouchers)
                        {
                            // Same gating as the invoice vouchers: built only while
                            // VoucherGenerated is false and bDoVouchers is true. A transaction is
                            // opened if none exists yet.
                            if (Transaction == null)
                            {
                                Transaction = _conDb.BeginTransaction();
                                blNewTransaction = true;
                            }

                            var clsVouchers = new Vouchers(_conDb, Transaction);
                            // Deletes this document's existing vouchers before new ones are
                            // written.
                            Command.CommandText = "DELETE FROM " + clsVouchers.Tablename + " WHERE IdCompany=" +
                                                  IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc='" + IdDoc +
                                                  "'";
                            Command.ExecuteNonQuery();
                            var recordCount = 1;
                            if (bUseSplitVouchers)
                            {
                                foreach (var vatId in IdVATs)
                                {
                                    clsVouchers.Add();
                                    clsVouchers.IdCompany = IdCompany;
                                    clsVouchers.IdAdress = IdAdress;
                                    clsVouchers.DateOfVoucher = DocDate;
                                    clsVouchers.IdDocType = IdDocType;
                                    clsVouchers.IdDoc = IdDoc;
                                    clsVouchers.IdClerk = msUserId;
                                    // Split vouchers on this path use the credit booking type.
                                    // Sums, rate and account selection match the invoice, but
                                    // there is no account mirroring unless the document is a cash
                                    // sale.
                                    clsVouchers.TypeOfBooking = (int) ClsTablenames.enuTypeOfBooking.Credit;
                                    var sums = CalcDocSums(true, true, false, 0, vatId);
                                    clsVouchers.NetAmount = Routines.RoundCommercial(sums[0], 2);
                                    clsVouchers.GrossAmount = Routines.RoundCommercial(sums[1], 2);
                                    clsVouchers.VAT1 = GetVATPercent(0, vatId);
                                    if (DataHandler.CDouble(clsVouchers.VAT1) < 0)
                                    {
                                        clsVouchers.VAT1 = 0;
                                    }

                                    clsVouchers.PaymentDays = PaymentDays;
                                    clsVouchers.PaymentDiscount = PaymentDiscount;
                                    clsVouchers.PaymentDiscountDays = PaymentDiscountDays;
                                    var sAccountID = GetIdAccountFromVATId(vatId);
                                    if (string.IsNullOrEmpty(sAccountID))
                                    {
                                        clsVouchers.IdAccountVAT1 = IdAccount;
                                    }
                                    else
                                    {
                                        clsVouchers.IdAccountVAT1 = sAccountID;
                                    }

                                    clsVouchers.Remark = sVouchersText;

                                    //If cash sale: finally accounting the cash on accountrange BookingKey2
                                    if (Convert.ToInt32(IdDocSpecification) == cDocSpecCashSale)
                                    {
                                        // Only for a cash-sale specification is the voucher marked
                                        // paid, on its voucher date rather than today, for its
                                        // gross amount. The chosen account moves to IdAccountVAT2,
                                        // IdAccountVAT1 becomes the cash account for the rate, and
                                        // a cash book number is drawn. No IsCashAccount check is
                                        // made on this path. Other specifications leave these
                                        // fields unset here.
                                        clsVouchers.DateOfPayment = clsVouchers.DateOfVoucher;
                                        clsVouchers.AmountOfPayment = clsVouchers.GrossAmount;
                                        clsVouchers.IdAccountVAT2 = clsVouchers.IdAccountVAT1;
                                        if (Accounts.ReadCashAccount(DataHandler.CDouble(clsVouchers.VAT1)))
                                        {
                                            clsVouchers.IdAccountVAT1 = Accounts.ID;
                                        }

                                        recordCount = clsVouchers.NextIdCashBook(IdCompany.ToString());
                                        clsVouchers.IdCashBook = recordCount;
                                    }

                                    clsVouchers.Update();
                                }
                            }
                            else
                            {
                                // A single credit voucher is written for the whole document.
                                clsVouchers.Add();
                                clsVouchers.IdCompany = IdCompany;
                                clsVouchers.IdAdress = IdAdress;
                                clsVouchers.DateOfVoucher = DocDate;
                                clsVouchers.IdDocType = IdDocType;
                                clsVouchers.IdDoc = IdDoc;
                                clsVouchers.IdClerk = msUserId;
                                clsVouchers.TypeOfBooking = (int) ClsTablenames.enuTypeOfBooking.Credit;
                                var sums = Sums(3);
                                clsVouchers.NetAmount = sums[0];
                                clsVouchers.GrossAmount = sums[1];
                                // The rate is derived from the totals, rounded to 2 decimals.
                                // Example: net 50 and gross 53.5 give 7.00. A net of 0 gives 0,
                                // and a negative result is stored as 0.
                                clsVouchers.VAT1 = DataHandler.CDouble(clsVouchers.NetAmount) == 0 ? 0 : Routines.RoundCommercial(
                                    (DataHandler.CDouble(clsVouchers.GrossAmount) /
                                     DataHandler.CDouble(clsVouchers.NetAmount) - 1) * 100, 2);
                                if (DataHandler.CDouble(clsVouchers.VAT1) < 0)
                                {
                                    clsVouchers.VAT1 = 0;
                                }

                                clsVouchers.NetAmount = DataHandler.FormatPrice(
                                    DataHandler.CDouble(clsVouchers.NetAmount), 2);
                                clsVouchers.GrossAmount = DataHandler.FormatPrice(
                                    DataHandler.CDouble(clsVouchers.GrossAmount), 2);

                                clsVouchers.PaymentDays = PaymentDays;
                                clsVouchers.PaymentDiscount = PaymentDiscount;
                                clsVouchers.PaymentDiscountDays = PaymentDiscountDays;
                                // The document's IdAccount is used, and the remark is set before
                                // the cash-sale handling, which may move the account to
                                // IdAccountVAT2.
                                clsVouchers.IdAccountVAT1 = IdAccount;
                                clsVouchers.Remark = sVouchersText;

                                //If cash sale: finally accounting the cash on accountrange BookingKey2
                                if (Convert.ToInt32(IdDocSpecification) == cDocSpecCashSale)
                                {
                                    // Same cash-sale handling as the split path: paid on the
                                    // voucher date with the gross amount, cash account in
                                    // IdAccountVAT1, and a new cash book number.
                                    clsVouchers.DateOfPayment = clsVouchers.DateOfVoucher;
                                    clsVouchers.AmountOfPayment = clsVouchers.GrossAmount;
                                    clsVouchers.IdAccountVAT2 = clsVouchers.IdAccountVAT1;
                                    if (Accounts.ReadCashAccount(DataHandler.CDouble(clsVouchers.VAT1)))
                                    {
                                        clsVouchers.IdAccountVAT1 = Accounts.ID;
                                    }

                                    recordCount = clsVouchers.NextIdCashBook(IdCompany.ToString());
                                    clsVouchers.IdCashBook = recordCount;
                                }

                                clsVouchers.Update();
                            }

                            // Marks the vouchers as generated so that later calls skip this block.
                            // Unlike the invoice and sales cases, this path has no remark-only
                            // update when vouchers already exist.
                            UpdateStatus("VoucherGenerated", true);
                        } //end smart vouchers

                        //Update field GrossAmountForFinalInvoice for partial and deposit vouchers
                        if (DataHandler.CInt(IdDocSpecification) == cDocSpecIncvoicePart ||
                            DataHandler.CInt(IdDocSpecification) == cDocSpecIncvoiceDeposit)
                        {
                            // For partial and deposit invoice specifications, the document's gross
                            // total from SumInclVAT is written into
                            // tblDocs.GrossAmountForFinalInvoice. This runs on every call of this
                            // case, regardless of VoucherGenerated or bDoVouchers. CSqlNum formats
                            // the amount for the SQL text.
                            var amount = SumInclVAT();
                            Command.CommandText = "UPDATE tblDocs SET GrossAmountForFinalInvoice = " +
                                                  DataHandler.CSqlNum(amount) + " WHERE IdCompany=" + IdCompany +
                                                  " AND IdDocType=" + IdDocType + " AND IdDoc=" + IdDoc;
                            // Binds the command to the current Transaction, which is null when
                            // neither working times nor vouchers opened one.
                            Command.Transaction = Transaction;
                            Command.ExecuteNonQuery();
                        }
                        // Commits only a transaction this call opened.
                        if (blNewTransaction)
                        {
                            Transaction.Commit();
                        }
                        break;
                    // A delivery note takes stock out like the invoice, but without the
                    // source-document test. It writes no vouchers. Its movement booking, like the
                    // invoice's, sits inside the MustHaveStock block.
                    case cDocTypeDeliveryNote:
                        if (StockUpdated == false || updateStock == false && MovementsUpdated == false)
                        {
                            // Same A, M and R detail query. The helpers are reassigned if a
                            // transaction is opened below.
                            var dt = Details.Query("", new[] { 'A', 'M', 'R' }, ExHandler.enuExHandling.ShowErrorMessage);
                            var clsArticles_Stock = new Articles_Stock(_conDb, Transaction);
                            var clsArticles_Movements = new Articles_Movements(_conDb, Transaction);
                            if (dt.Rows.Count > 0)
                            {
                                if (Transaction == null)
                                {
                                    Transaction = _conDb.BeginTransaction();
                                    blNewTransaction = true;
                                    clsArticles_Stock.Transaction = Transaction;
                                    clsArticles_Movements.Transaction = Transaction;
                                }

                                if (updateStock)
                                {
                                    UndoStockBookings(bStockbookMainArticle);
                                }
                            }

                            foreach (DataRow row in dt.Rows)
                            {
                                var quantity = Convert.ToSingle(row["Quantity"]);
                                if (updateStock)
                                {
                                    // The specification positions of a type R row are taken out of
                                    // stock in the row's stockroom, each multiplied by the row
                                    // quantity.
                                    if (row["PosType"].ToString() == "R")
                                    {
                                        var specificationId = row["SpecificationGuid"].ToString();
                                        if (specificationId != "")
                                        {
                                            var dtPos = Specification_Positions
                                                .Query(specificationId, "", ExHandler.enuExHandling.ShowErrorMessage);
                                            foreach (DataRow rowPos in dtPos.Rows)
                                            {
                                                // Example: quantity 2 and a position quantity of 1.5
                                                // take 3 from the position article.
                                                var currentQty = quantity * DataHandler.CFloat(rowPos["Quantity"]);
                                                if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                    rowPos["IdArticle"].ToString(), row["IdStockRoom"]))
                                                {
                                                    clsArticles_Stock.Add();
                                                    clsArticles_Stock.IdCompany = IdCompany;
                                                    clsArticles_Stock.IdArticle = rowPos["IdArticle"];
                                                    clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                    clsArticles_Stock.Stock = 0;
                                                }
                                                else
                                                {
                                                    clsArticles_Stock.Edit();
                                                }

                                                clsArticles_Stock.Stock =
                                                    Convert.ToSingle(clsArticles_Stock.Stock) - currentQty;
                                                clsArticles_Stock.Update();
                                                //Set booking
                                                if (rowPos["IdArticle"].ToString() != "" &&
                                                    rowPos["IdArticle"].ToString() != "999999")
                                                {
                                                    clsArticles_Movements.Add();
                                                    FillMovementFromDataRow(ref clsArticles_Movements, row, rowPos,
                                                        quantity * DataHandler.CFloat(rowPos["Quantity"]));
                                                    clsArticles_Movements.Update();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //don't change stock if it is the unknown article
                                        if (row["IdArticle"].ToString() != "" &&
                                            row["IdArticle"].ToString() != "999999" &&
                                            Articles.Read(row["IdArticle"].ToString(),
                                                ExHandler.enuExHandling.ShowErrorMessage)
                                        )
                                        {
                                            // Articles without MustHaveStock get neither a stock
                                            // change nor a movement in a delivery note.
                                            if (DataHandler.CBoolean(Articles.MustHaveStock))
                                            {
                                                //if measure is not the same as the purchase measure, divide by the components factor
                                                if (Articles.PurchaseMeasure.ToString() != row["Measure"].ToString()
                                                    &&
                                                    Articles.Measures.Read2(row["IdArticle"].ToString(),
                                                        row["Measure"].ToString())
                                                )
                                                {
                                                    // Example: 24 units with a Factor of 12 are taken
                                                    // out as 2.
                                                    quantity /= DataHandler.CFloat(mclsArticles.Measures.Factor);
                                                }

                                                if (Articles.HasAssembly == false || bStockbookMainArticle)
                                                {
                                                    if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                        row["IdArticle"].ToString(), row["IdStockRoom"]))
                                                    {
                                                        clsArticles_Stock.Add();
                                                        clsArticles_Stock.IdCompany = IdCompany;
                                                        clsArticles_Stock.IdArticle = row["IdArticle"];
                                                        clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                        clsArticles_Stock.Stock = 0;
                                                    }
                                                    else
                                                    {
                                                        clsArticles_Stock.Edit();
                                                    }

                                                    // Example: a stock of 10 minus a quantity of 2
                                                    // leaves 8. A new record ends at -2.
                                                    clsArticles_Stock.Stock =
                                                        Convert.ToSingle(clsArticles_Stock.Stock) - quantity;
                                                    clsArticles_Stock.Update();
                                                }
                                                else
                                                {
                                                    //An assemblied article has to differentiate between TotalQuantity and normal quantity
                                                    //normal quantity = actual setted quantity for this article
                                                    //total quantity  = setted quantity * components quantity
                                                    DataTable dtAss = null;
                                                    if (DataHandler.CInt(row["AssemblyVersion"]) > 0)
                                                    {
                                                        var clsDetAssemblyHdr =
                                                            new DocsMerchandise_Details_AssembliesHeader(
                                                                _conDb, Transaction);
                                                        if (clsDetAssemblyHdr.Read(row["AssemblyVersion"].ToString()))
                                                        {
                                                            dtAss = clsDetAssemblyHdr.ResolveAssembly(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dtAss = Articles.ResolveAssembly(true);
                                                    }

                                                    foreach (DataRow rowAss in dtAss.Rows)
                                                    {
                                                        // Example: 2 assemblies with a component
                                                        // TotalQuantity of 3 take 6 from that component, but
                                                        // only when it is flagged MustHaveStock.
                                                        var currentQty = quantity *
                                                                         DataHandler.CFloat(rowAss["TotalQuantity"]);
                                                        if (DataHandler.CBoolean(rowAss["MustHaveStock"]))
                                                        {
                                                            if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                                rowAss["IdArticle"].ToString(), row["IdStockRoom"]))
                                                            {
                                                                clsArticles_Stock.Add();
                                                                clsArticles_Stock.IdCompany = IdCompany;
                                                                clsArticles_Stock.IdArticle = rowAss["IdArticle"];
                                                                clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                                clsArticles_Stock.Stock = 0;
                                                            }
                                                            else
                                                            {
                                                                clsArticles_Stock.Edit();
                                                            }

                                                            clsArticles_Stock.Stock =
                                                                Convert.ToSingle(clsArticles_Stock.Stock) -
                                                                currentQty;
                                                            clsArticles_Stock.Update();
                                                        }
                                                    }
                                                }

                                                //Set booking
                                                if (row["IdArticle"].ToString() != "" &&
                                                    row["IdArticle"].ToString() != "999999")
                                                {
                                                    clsArticles_Movements.Add();
                                                    // One movement per row for the main article, with
                                                    // the converted quantity.
                                                    FillMovementFromDataRow(ref clsArticles_Movements, row, row, quantity);
                                                    clsArticles_Movements.Update();
                                                }
                                            }
                                        }
                                    }
                                }
                            } //end ForEach

                            // Both flags are set only when rows were booked with updateStock.
                            if (dt.Rows.Count > 0 && updateStock)
                            {
                                UpdateStatus("StockUpdated", true);
                                UpdateStatus("MovementsUpdated", true);
                            }
                        } //end if already updated
                        // Commits only a transaction this call opened.
                        if (blNewTransaction)
                        {
                            Transaction.Commit();
                        }
                        break;
                    // An order books nothing and has nothing to commit.
                    case cDocTypeOrder:
                        break;
                    case cDocTypeSales:
                        // A sales document adds its quantities to stock, the same direction as a
                        // credit note, for both type R and normal rows. It then rebuilds vouchers
                        // like the invoice, but applies account mirroring and cash book data only
                        // when the source document type is a cash sale.
                        if (StockUpdated == false || updateStock == false && MovementsUpdated == false)
                        {
                            var dt = Details.Query("", new[] { 'A', 'M', 'R' }, ExHandler.enuExHandling.ShowErrorMessage);
                            var clsArticles_Movements = new Articles_Movements(_conDb, Transaction);
                            var clsArticles_Stock = new Articles_Stock(_conDb, Transaction);
                            if (dt.Rows.Count > 0)
                            {
                                if (Transaction == null)
                                {
                                    Transaction = _conDb.BeginTransaction();
                                    blNewTransaction = true;
                                    clsArticles_Stock.Transaction = Transaction;
                                    clsArticles_Movements.Transaction = Transaction;
                                }

                                if (updateStock)
                                {
                                    // Undoes earlier bookings once, before the rows are booked
                                    // again.
                                    UndoStockBookings(bStockbookMainArticle);
                                }
                            }
                            //POS-Saledocument: If we are doing a refund, increase the quantities
                            foreach (DataRow row in dt.Rows)
                            {
                                var quantity = Convert.ToSingle(row["Quantity"]);
                                if (updateStock)
                                {
                                    if (row["PosType"].ToString() == "R")
                                    {
                                        var specificationId = row["SpecificationGuid"].ToString();
                                        if (!string.IsNullOrEmpty(specificationId))
                                        {
                                            var dtPos = Specification_Positions
                                                .Query(specificationId, "", ExHandler.enuExHandling.ShowErrorMessage);
                                            foreach (DataRow rowPos in dtPos.Rows)
                                            {
                                                // Example: quantity 2 and a position quantity of 1.5
                                                // add 3 to the position article's stock.
                                                var currentQty = quantity * DataHandler.CFloat(rowPos["Quantity"]);
                                                if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                    rowPos["IdArticle"].ToString(), row["IdStockRoom"]))
                                                {
                                                    clsArticles_Stock.Add();
                                                    clsArticles_Stock.IdCompany = IdCompany;
                                                    clsArticles_Stock.IdArticle = rowPos["IdArticle"];
                                                    clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                    clsArticles_Stock.Stock = 0;
                                                }
                                                else
                                                {
                                                    clsArticles_Stock.Edit();
                                                }

                                                clsArticles_Stock.Stock =
                                                    Convert.ToSingle(clsArticles_Stock.Stock) + currentQty;
                                                clsArticles_Stock.Update();
                                                //Set booking
                                                if (rowPos["IdArticle"].ToString() != "" &&
                                                    rowPos["IdArticle"].ToString() != "999999")
                                                {
                                                    clsArticles_Movements.Add();
                                                    FillMovementFromDataRow(ref clsArticles_Movements, row, rowPos,
                                                        quantity * DataHandler.CFloat(rowPos["Quantity"]));
                                                    clsArticles_Movements.Update();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //don't change stock if it is the unknown article
                                        if (row["IdArticle"].ToString() != "" &&
                                            row["IdArticle"].ToString() != "999999" &&
                                            Articles.Read(row["IdArticle"].ToString(),
                                                ExHandler.enuExHandling.ShowErrorMessage)
                                        )
                                        {
                                            //if stock is disabled, just do the movements
                                            if (DataHandler.CBoolean(Articles.MustHaveStock))
                                            {
                                                //if measure is not the same as the purchase measure, divide by the components factor
                                                if (Articles.PurchaseMeasure.ToString() != row["Measure"].ToString()
                                                    && mclsArticles.Measures.Read2(row["IdArticle"].ToString(),
                                                        row["Measure"].ToString()))
                                                {
                                                    // Same conversion into the purchase measure: 24
                                                    // units with a Factor of 12 become 2.
                                                    quantity /= DataHandler.CFloat(mclsArticles.Measures.Factor);
                                                }

                                                if (Articles.HasAssembly == false || bStockbookMainArticle)
                                                {
                                                    if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                        row["IdArticle"].ToString(), row["IdStockRoom"]))
                                                    {
                                                        clsArticles_Stock.Add();
                                                        clsArticles_Stock.IdCompany = IdCompany;
                                                        clsArticles_Stock.IdArticle = row["IdArticle"];
                                                        clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                        clsArticles_Stock.Stock = 0;
                                                    }
                                                    else
                                                    {
                                                        clsArticles_Stock.Edit();
                                                    }

                                                    // Example: a stock of 8 plus 2 gives 10. A new
                                                    // record starts at 0 and ends at 2.
                                                    clsArticles_Stock.Stock =
                                                        Convert.ToSingle(clsArticles_Stock.Stock) + quantity;
                                                    clsArticles_Stock.Update();
                                                }
                                                else
                                                {
                                                    //An assemblied article has to differentiate between TotalQuantity and normal quantity
                                                    //normal quantity = actual setted quantity for this article
                                                    //total quantity  = setted quantity * components quantity
                                                    DataTable dtAss = null;
                                                    if (DataHandler.CInt(row["AssemblyVersion"]) > 0)
                                                    {
                                                        var clsDetAssemblyHdr =
                                                            new DocsMerchandise_Details_AssembliesHeader(
                                                                _conDb, Transaction);
                                                        if (clsDetAssemblyHdr.Read(row["AssemblyVersion"].ToString()))
                                                        {
                                                            dtAss = clsDetAssemblyHdr.ResolveAssembly(true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dtAss = Articles.ResolveAssembly(true);
                                                    }

                                                    foreach (DataRow rowAss in dtAss.Rows)
                                                    {
                                                        // Example: 2 assemblies with a TotalQuantity of 3
                                                        // add 6 to a MustHaveStock component.
                                                        var currentQty = quantity *
                                                                         DataHandler.CFloat(
                                                                             rowAss["TotalQuantity"]);
                                                        if (DataHandler.CBoolean(rowAss["MustHaveStock"]))
                                                        {
                                                            if (!clsArticles_Stock.Read(Convert.ToInt32(IdCompany),
                                                                rowAss["IdArticle"].ToString(), row["IdStockRoom"]))
                                                            {
                                                                clsArticles_Stock.Add();
                                                                clsArticles_Stock.IdCompany = IdCompany;
                                                                clsArticles_Stock.IdArticle = rowAss["IdArticle"];
                                                                clsArticles_Stock.IdStockRoom = row["IdStockRoom"];
                                                                clsArticles_Stock.Stock = 0;
                                                            }
                                                            else
                                                            {
                                                                clsArticles_Stock.Edit();
                                                            }

                                                            clsArticles_Stock.Stock =
                                                                Convert.ToSingle(clsArticles_Stock.Stock) +
                                                                currentQty;
                                                            clsArticles_Stock.Update();
                                                        }
                                                    }
                                                }
                                            }

                                            //Set booking
                                            if (row["IdArticle"].ToString() != "" &&
                                                row["IdArticle"].ToString() != "999999")
                                            {
                                                // As in the credit note, this movement lies outside
                                                // the MustHaveStock block, so it is written even for
                                                // an article that keeps no stock.
                                                clsArticles_Movements.Add();
                                                FillMovementFromDataRow(ref clsArticles_Movements, row, row,
                                                    quantity);
                                                clsArticles_Movements.Update();
                                            }
                                        }
                                    }
                                }
                            } //end ForEach

                            // Both flags are set only when rows were booked with updateStock.
                            if (dt.Rows.Count > 0 && updateStock)
                            {
                                UpdateStatus("StockUpdated", true);
                                UpdateStatus("MovementsUpdated", true);
                            }
                        } //end if already updated

                        //
                        //Vouchers
                        //This procedure does work only for primitive vouchers
                        //which are moved between booking journals
                        //
                        if (!VoucherGenerated && bDoVouchers)
                        {
                            // Vouchers are rebuilt only while VoucherGenerated is false and
                            // bDoVouchers is true. A transaction is opened if the stock part did
                            // not open one.
                            if (Transaction == null)
                            {
                                Transaction = _conDb.BeginTransaction();
                                blNewTransaction = true;
                            }

                            var clsVouchers = new Vouchers(_conDb, Transaction);
                            // Deletes this document's existing vouchers first.
                            Command.CommandText = "DELETE FROM " + clsVouchers.Tablename + " WHERE IdCompany=" +
                                                  IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc='" + IdDoc +
                                                  "'";
                            Command.ExecuteNonQuery();
                            var recordCount = 1;
                            if (bUseSplitVouchers)
                            {
                                foreach (var vatId in IdVATs)
                                {
                                    clsVouchers.Add();
                                    clsVouchers.IdCompany = IdCompany;
                                    clsVouchers.IdAdress = IdAdress;
                                    clsVouchers.DateOfVoucher = DocDate;
                                    clsVouchers.IdDocType = IdDocType;
                                    clsVouchers.IdDoc = IdDoc;
                                    clsVouchers.IdClerk = msUserId;
                                    clsVouchers.TypeOfBooking = (int) ClsTablenames.enuTypeOfBooking.Debet;
                                    var sums = CalcDocSums(true, true, false, 0, vatId);
                                    clsVouchers.NetAmount = Routines.RoundCommercial(sums[0], 2);
                                    clsVouchers.GrossAmount = Routines.RoundCommercial(sums[1], 2);
                                    clsVouchers.VAT1 = GetVATPercent(0, vatId);
                                    if (DataHandler.CDouble(clsVouchers.VAT1) < 0)
                                    {
                                        clsVouchers.VAT1 = 0;
                                    }

                                    clsVouchers.PaymentDays = PaymentDays;
                                    clsVouchers.PaymentDiscount = PaymentDiscount;
                                    clsVouchers.PaymentDiscountDays = PaymentDiscountDays;
                                    var sAccountID = GetIdAccountFromVATId(vatId);
                                    if (string.IsNullOrEmpty(sAccountID))
                                    {
                                        clsVouchers.IdAccountVAT1 = IdAccount;
                                    }
                                    else
                                    {
                                        clsVouchers.IdAccountVAT1 = sAccountID;
                                    }

                                    clsVouchers.Remark = sVouchersText;

                                    // Cash book number, payment date of today, payment amount and
                                    // account mirroring are applied only when SourceIdDocType is a
                                    // cash sale. Otherwise a split sales voucher carries only
                                    // IdAccountVAT1, taken from the VAT id or the document.
                                    if (DataHandler.CInt(SourceIdDocType) == cDocTypeCashSale)
                                    {
                                        if (Accounts.Read(clsVouchers.IdAccountVAT1.ToString()))
                                        {
                                            if (!DataHandler.CBoolean(Accounts.IsCashAccount))
                                            {
                                                clsVouchers.IdAccountVAT2 = clsVouchers.IdAccountVAT1;
                                                //
                                                // Turnover account
                                                //
                                                if (Accounts
                                                    .ReadCashAccount(DataHandler.CDouble(clsVouchers.VAT1))
                                                )
                                                {
                                                    clsVouchers.IdAccountVAT1 = Accounts.ID;
                                                }
                                            }
                                            else
                                            {
                                                //
                                                // Debitor
                                                //
                                                if (Accounts
                                                    .ReadNextAccount(sIdSalesAccount, DataHandler.CDouble(clsVouchers.VAT1), false)
                                                )
                                                {
                                                    clsVouchers.IdAccountVAT2 = Accounts.ID;
                                                }
                                            }
                                        }

                                        recordCount = clsVouchers.NextIdCashBook(IdCompany.ToString());
                                        clsVouchers.IdCashBook = recordCount;
                                        clsVouchers.DateOfPayment = DateTime.Today;
                                        clsVouchers.AmountOfPayment = clsVouchers.GrossAmount;
                                    }

                                    clsVouchers.Update();
                                }
                            }
                            else
                            {
                                clsVouchers.Add();
                                clsVouchers.IdCompany = IdCompany;
                                clsVouchers.IdAdress = IdAdress;
                                clsVouchers.DateOfVoucher = DocDate;
                                clsVouchers.IdDocType = IdDocType;
                                clsVouchers.IdDoc = IdDoc;
                                clsVouchers.IdClerk = msUserId;
                                clsVouchers.TypeOfBooking = (int) ClsTablenames.enuTypeOfBooking.Credit;
                                var sums = Sums(3);
                                clsVouchers.NetAmount = sums[0];
                                clsVouchers.GrossAmount = sums[1];
                                // The derived rate here is rounded to 1 decimal. Example: net 100
                                // and gross 107.5 give 7.5, and net 300 and gross 340 give 13.3. A
                                // net of 0 gives 0.
                                clsVouchers.VAT1 = DataHandler.CDouble(clsVouchers.NetAmount) == 0 ? 0 : Routines.RoundCommercial(
                                        (DataHandler.CDouble(clsVouchers.GrossAmount) /
                                         DataHandler.CDouble(clsVouchers.NetAmount) - 1) * 100, 1);
                                if (DataHandler.CDouble(clsVouchers.VAT1) < 0)
                                {
                                    clsVouchers.VAT1 = 0;
                                }

                                clsVouchers.NetAmount = DataHandler.FormatPrice(
                                    DataHandler.CDouble(clsVouchers.NetAmount), 2);
                                clsVouchers.GrossAmount = DataHandler.FormatPrice(
                                    DataHandler.CDouble(clsVouchers.GrossAmount), 2);

                                clsVouchers.PaymentDays = PaymentDays;
                                clsVouchers.PaymentDiscount = PaymentDiscount;
                                clsVouchers.PaymentDiscountDays = PaymentDiscountDays;
                                clsVouchers.IdAccountVAT1 = IdAccount;
                                // IdAccountVAT2 starts as a copy of IdAccountVAT1 before the
                                // cash-sale check. A single sales voucher therefore carries the
                                // document account in both fields when the source is not a cash
                                // sale, or when ReadNextAccount finds nothing.
                                clsVouchers.IdAccountVAT2 = clsVouchers.IdAccountVAT1;
                                clsVouchers.Remark = sVouchersText;

                                if (DataHandler.CInt(SourceIdDocType) == cDocTypeCashSale)
                                {
                                    if (Accounts.Read(clsVouchers.IdAccountVAT1.ToString()))
                                    {
                                        if (!DataHandler.CBoolean(Accounts.IsCashAccount))
                                        {
                                            clsVouchers.IdAccountVAT2 = clsVouchers.IdAccountVAT1;
                                            //
                                            // Turnover account
                                            //
                                            if (Accounts
                                                .ReadCashAccount(DataHandler.CDouble(clsVouchers.VAT1))
                                            )
                                            {
                                                clsVouchers.IdAccountVAT1 = Accounts.ID;
                                            }
                                        }
                                        else
                                        {
                                            //
                                            // Debitor
                                            //
                                            if (Accounts
                                                .ReadNextAccount(sIdSalesAccount, DataHandler.CDouble(clsVouchers.VAT1), false)
                                            )
                                            {
                                                clsVouchers.IdAccountVAT2 = Accounts.ID;
                                            }
                                        }
                                    }

                                    // For a cash-sale source, the voucher is numbered, dated as
                                    // paid today and paid with its gross amount.
                                    recordCount = clsVouchers.NextIdCashBook(IdCompany.ToString());
                                    clsVouchers.IdCashBook = recordCount;
                                    clsVouchers.DateOfPayment = DateTime.Today;
                                    clsVouchers.AmountOfPayment = clsVouchers.GrossAmount;
                                }

                                clsVouchers.Update();
                            }

                            // Marks the vouchers as generated so that later calls only update the
                            // remark.
                            UpdateStatus("VoucherGenerated", true);
                        } //end smart vouchers
                        else
                        {
                            // When vouchers already exist or were not requested, a non-empty text
                            // replaces their remark.
                            if (!string.IsNullOrEmpty(sVouchersText))
                            {
                                UpdateVouchersRemark(sVouchersText);
                            }
                        }
                        // Commits only a transaction this call opened.
                        if (blNewTransaction)
                        {
                            Transaction.Commit();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Rolls back only a transaction this call opened, undoing the stock, movement,
                // working time and voucher writes made through it. A caller's transaction is not
                // rolled back here.
                if (blNewTransaction)
                {
                    this.Transaction.Rollback();
                }
                // The exception is passed to HandleException with ShowErrorMessage and is not
                // rethrown by this method itself.
                _clsExHandler.HandleException(e, ExHandler.enuExHandling.ShowErrorMessage);    
            }
            finally
            {
                if (blNewTransaction)
                {
                    // Clears Transaction only when this call set it, so a later call does not
                    // reuse a committed or rolled-back transaction. A caller-supplied transaction
                    // stays in place.
                    Transaction = null;
                }

                // Clears the shared Command on every exit, after both success and failure.
                CommandClear();
            }
        }

        #endregion
    }
}
