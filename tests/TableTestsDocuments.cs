/*
 * Runs one long merchandise-document scenario against the local MariaDB, with each step building
 * on rows left by the steps before it. After clearing the tables it touches, it seeds VAT rows,
 * two stock-tracked articles, four document types and an account. It then takes an offer through
 * editing, copying and navigation, converts it to an order, a delivery note and an invoice, and
 * processes these into stock bookings and a voucher. Later checks cover part and final invoices,
 * deletion, refused updates and a part list. The step order matters: for example, the invoice read
 * as number 1 is the one converted from the delivery note.
 */
using System;
using MySqlConnector;
using Xunit;
using ZallaFen;
using ZenlaVik.Tables;

namespace ZallaFen.Tests
{
    /// <summary>Documents on the local MariaDB: each test clears the tables it uses at its start.</summary>
    public class TableTestsDocuments
    {
        /// <summary>
        /// Appends one article line (PosType "A") with price unit 1 and both percentages 0, so the
        /// line net is quantity times price. idVat picks the VAT row: the offer below uses 1 for
        /// its 19 % line and 2 for its 7 % line.
        /// </summary>
        private static void AddLine(DocsMerchandise doc, int line, string article, double quantity, double price, int idVat)
        {
            // Fields set between Add and Update belong to the new line, and Update writes it.
            doc.Details.Add();
            doc.Details.Line = line; doc.Details.PosType = "A"; doc.Details.IdArticle = article;
            doc.Details.Quantity = quantity; doc.Details.PiecePrice = price; doc.Details.PriceUnit = 1; doc.Details.IdVAT = idVat;
            doc.Details.PlusMinusPercent = 0; doc.Details.PlusMinusPercent2 = 0;
            doc.Details.Update();
        }

        [Fact]
        public void DocumentFromOfferToInvoiceWithSumsAndVoucher()
        {
            // Sampled first and compared again after the specification step, so that any message
            // box the closer had to close shows up as a failure.
            int boxes = MariaDb.BoxesClosed;
            var closer = MariaDb.CloseBoxes();
            using (var con = MariaDb.Open())
            {
                // Clearing these tables makes document numbers restart at 1 and stock sums start
                // from nothing. The expected numbers 1 and 2 and the stock totals -2, -1 and -3
                // depend on this.
                MariaDb.Clear("tblDocs", "tblDocs_Details", "tblDocs_Recipients", "tblDocs_Ids", "tblDocs_Types", "tblCountries",
                    "tblVAT_Settings", "tblAccounts", "tblVouchers", "tblArticles", "tblArticles_Stock", "tblArticles_Movements", "tblRelations",
                    "tblAdress", "tblCalculations", "tblCalculations_Details");
                MariaDb.InlandVat();
                // MustHaveStock is 1 for both articles, which is why processing the delivery note
                // and the free invoice books their stock.
                MariaDb.Sql("INSERT INTO tblArticles (ID, Matchcode, MustHaveStock) VALUES (@p0, @p1, @p2), (@p3, @p4, @p5)", "ART-1", "Schraube", 1, "ART-2", "Mutter", 1);
                var types = new DocsTypes(con);
                // The asserts use 10 as the offer type, 25 as the invoice's source type (the
                // delivery note) and 30 as the invoice; 15 is the remaining type in the chain.
                foreach (int t in new[] { 10, 15, 25, 30 })
                {
                    types.Add(); types.FieldValSet("ID", t); types.FieldValSet("DocText", "Typ" + t); types.Update();
                }
                var accounts = new Accounts(con);
                // Account 8400 at 19 % is the one every invoice here points to; a second row with
                // this ID is tried again further down.
                accounts.Add(); accounts.FieldValSet("ID", "8400"); accounts.FieldValSet("VAT", 19); accounts.Update();

                // An offer numbered by DocsIds, with a line at 19 % and one at 7 %.
                var offer = new DocsMerchandise(con, 1, DocsMerchandise.cDocTypeOffer);
                offer.Add();
                offer.VATSettings = 10; offer.IdAccount = "8400";
                offer.Recipient.IdCountry = 49; offer.Recipient.FieldValSet("CompanyName1", "Kunde GmbH");
                // Update draws the offer's number from DocsIds, so the first offer gets 1.
                offer.Update();
                Assert.Equal(1, DataHandler.CInt(offer.IdDoc));
                // After the first draw the next free number is 2, which is what Copy returns
                // below.
                Assert.Equal(2, new DocsIds(con).GetNextId(1, DocsMerchandise.cDocTypeOffer));
                AddLine(offer, 1, "ART-1", 2, 50, 1);
                AddLine(offer, 2, "ART-2", 1, 10, 2);
                // Net 2*50 + 10 = 110, VAT 19 + 0.70 = 19.70, gross 129.70.
                Assert.Equal(new[] { 110, 129.7, 19.7 }, offer.Sums(2));
                // SumVAT matches the third element of Sums, whose order is net, gross, VAT.
                Assert.Equal(19.7, offer.SumVAT());

                offer.Edit(); offer.Subject = "Angebot"; offer.Update();
                // Reading the offer back shows that the edited subject was written and not only
                // held in memory.
                Assert.True(offer.Read("1", ExHandler.enuExHandling.IgnoreException));
                Assert.Equal("Angebot", offer.Subject);

                // Copy: a second offer with both lines; Move runs over the two.
                int copy = offer.Copy();
                Assert.Equal(2, copy);
                // MoveNext and MovePrevious take the current document number as text and step from
                // it.
                Assert.True(offer.MoveFirst(ExHandler.enuExHandling.IgnoreException));
                Assert.Equal(1, DataHandler.CInt(offer.IdDoc));
                Assert.True(offer.MoveNext("1", ExHandler.enuExHandling.IgnoreException));
                Assert.Equal(2, DataHandler.CInt(offer.IdDoc));
                Assert.Equal(new[] { 110, 129.7, 19.7 }, offer.Sums(2));
                Assert.True(offer.MovePrevious("2", ExHandler.enuExHandling.IgnoreException));
                Assert.Equal(1, DataHandler.CInt(offer.IdDoc));

                // Offer -> order -> delivery note -> invoice; the invoice is processed into its voucher.
                Assert.True(offer.Read("1", ExHandler.enuExHandling.IgnoreException));
                var order = new DocsMerchandise(con, 1, DocsMerchandise.cDocTypeOrder);
                // ConvertTo returns the new document's number, which is then read into the order.
                Assert.True(order.Read(offer.ConvertTo(DocsMerchandise.cDocTypeOrder, false, false, true).ToString(), ExHandler.enuExHandling.IgnoreException));
                Assert.Equal(2.0, DataHandler.CDouble(MariaDb.Sql("SELECT QuantityDelivered FROM tblDocs_Details WHERE IdDocType=10 AND IdDoc=1 AND Line=1")));
                var note = new DocsMerchandise(con, 1, DocsMerchandise.cDocTypeDeliveryNote);
                Assert.True(note.Read(order.ConvertTo(DocsMerchandise.cDocTypeDeliveryNote, true, false, true).ToString(), ExHandler.enuExHandling.IgnoreException));
                // Processing the delivery note books the goods out of stock (articles that must have stock).
                note.Process(true, false, false, true);
                // The stock table starts empty, so the totals are exactly minus the delivered
                // quantities: 2 of ART-1 and 1 of ART-2.
                Assert.Equal(-2.0, DataHandler.CDouble(MariaDb.Sql("SELECT SUM(Stock) FROM tblArticles_Stock WHERE IdArticle='ART-1'")));
                Assert.Equal(-1.0, DataHandler.CDouble(MariaDb.Sql("SELECT SUM(Stock) FROM tblArticles_Stock WHERE IdArticle='ART-2'")));
                var invoice = new DocsMerchandise(con, 1, DocsMerchandise.cDocTypeInvoice);
                Assert.True(invoice.Read(note.ConvertTo(DocsMerchandise.cDocTypeInvoice, false, false, true).ToString(), ExHandler.enuExHandling.IgnoreException));
                Assert.Equal(new[] { 110, 129.7, 19.7 }, invoice.Sums(2));
                // The invoice records the delivery note's type, 25, as its source type.
                Assert.Equal(25, DataHandler.CInt(invoice.SourceIdDocType));
                invoice.Process(true, false, false, true);
                Assert.Equal(1, invoice.VouchersCount());
                // The voucher carries the invoice gross of 129.70.
                Assert.Equal(129.7, DataHandler.CDouble(MariaDb.Sql("SELECT GrossAmount FROM tblVouchers WHERE IdDocType=30 AND IdDoc='1'")));

                // A VAT setting under a new number is added through its class; the number again is refused.
                var vat = new VAT_Settings(con);
                vat.Add("20"); vat.FieldValSet("ShortText", "EU"); vat.Update();
                Assert.Equal("EU", MariaDb.Sql("SELECT ShortText FROM tblVAT_Settings WHERE ID=@p0", 20));
                Assert.Throws<ApplicationException>(() => vat.Add("20"));
                Assert.Throws<ArgumentOutOfRangeException>(() => vat.Add(new string('9', 16)));  // numbers have 1 to 15 characters
                // An empty ID is refused.
                Assert.False(vat.CheckId("", ExHandler.enuExHandling.IgnoreException));
                Assert.True(types.Exists(30, ExHandler.enuExHandling.ThrowException));
                Assert.False(types.Exists(-1, ExHandler.enuExHandling.IgnoreException));   // below the lowest type 0
                // The lines of a new specification start at 1.
                MariaDb.Sql("DELETE FROM tblDocs_Details_Specifications WHERE SpecificationGuid=@p0", "zt-spec");
                // The specification rows are not among the cleared tables, so this specification's
                // rows are deleted before and after the check.
                var spec = new DocsMerchandise_Details_Specifications("zt-spec", con);
                Assert.Equal(1, spec.NextLine());
                spec.Add(); spec.FieldValSet("Line", 1); spec.Update();
                Assert.Equal(2, spec.NextLine());
                MariaDb.Sql("DELETE FROM tblDocs_Details_Specifications WHERE SpecificationGuid=@p0", "zt-spec");
                // No step so far may have shown a message box.
                Assert.Equal(boxes, MariaDb.BoxesClosed);

                // Delete takes the lines and the recipient along; a missing document reads false.
                Assert.True(offer.Read("2", ExHandler.enuExHandling.IgnoreException));
                // Offer 2 is the copy, so deleting it leaves offer 1 for the later steps.
                Assert.True(offer.Delete(false));
                Assert.False(offer.Read("2", ExHandler.enuExHandling.IgnoreException));
                // COUNT(*) comes back as a long, hence 0L.
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblDocs_Details WHERE IdDocType=10 AND IdDoc=2"));
                Assert.Equal(0L, MariaDb.Sql("SELECT COUNT(*) FROM tblDocs_Recipients WHERE IdDocType=10 AND IdDoc=2"));
                // MovePrevious steps to the adjacent recipient line.
                MariaDb.Sql("INSERT INTO tblDocs_Recipients (IdCompany, IdDocType, IdDoc, Line) VALUES (1, 10, 1, 2), (1, 10, 1, 3)");
                Assert.True(offer.Read("1", ExHandler.enuExHandling.IgnoreException));
                Assert.True(offer.Recipient.MovePrevious("3", ExHandler.enuExHandling.IgnoreException));
                Assert.Equal(2, DataHandler.CInt(offer.Recipient.Line));

                // An invoice needs an existing account: its Update throws before anything is written.
                invoice.Add(); invoice.IdAccount = "9999";
                Assert.Throws<ApplicationException>(() => invoice.Update());
                // Only the invoice converted from the delivery note exists, so nothing from the
                // refused Update was written.
                Assert.Equal(1L, MariaDb.Sql("SELECT COUNT(*) FROM tblDocs WHERE IdDocType=30"));
                // A duplicate account ends in Update's throwing error path.
                accounts.Add(); accounts.FieldValSet("ID", "8400");
                // The duplicate surfaces as the server's DuplicateKeyEntry error.
                Assert.Equal(MySqlErrorCode.DuplicateKeyEntry, Assert.Throws<MySqlException>(() => accounts.Update()).ErrorCode);

                // A final invoice deducts the payment of 59.50 on its part invoice (net 50 at 19 %) as net 50 and VAT 9.50.
                var part = new DocsMerchandise(con, 1, DocsMerchandise.cDocTypeInvoice);
                part.Add(); part.VATSettings = 10; part.IdAccount = "8400"; part.Recipient.IdCountry = 49; part.IdDocSpecification = DocsMerchandise.cDocSpecIncvoicePart; part.Update();
                AddLine(part, 1, "ART-1", 1, 50, 1);
                // The payment of 59.50 at VAT1 19 is the gross of net 50 plus VAT 9.50.
                MariaDb.Sql("INSERT INTO tblVouchers (IdCompany, IdDocType, IdDoc, AmountOfPayment, VAT1) VALUES (1, 30, @p0, 59.5, 19)", part.IdDoc.ToString());
                // Turns invoice 1 into a final invoice whose part-invoice sums come from payments.
                MariaDb.Sql("UPDATE tblDocs SET PartInvoiceSumFromPayments=1, IdDocSpecification=@p0 WHERE IdDocType=30 AND IdDoc=1", DocsMerchandise.cDocSpecIncvoiceFinal);
                Assert.True(invoice.Read("1", ExHandler.enuExHandling.IgnoreException));
                invoice.PartInvoices.Add(1, 30, DataHandler.CInt(part.IdDoc), 1);
                // Net 110 - 50 = 60, VAT 19.70 - 9.50 = 10.20, gross 129.70 - 59.50 = 70.20.
                Assert.Equal(new[] { 60, 70.2, 10.2 }, invoice.CalcDocSums(true, true, false, 0, 0));
                // SumNet and SumVAT return the values of the calculation just made.
                Assert.Equal(new[] { 60, 10.2 }, new[] { invoice.SumNet(), invoice.SumVAT() });
                // Removes the part-invoice link again, so the later steps see invoice 1 without
                // the deduction.
                invoice.PartInvoices.DeleteAll();
                // Closing it keeps the delivered quantity of lines that have no follow-up lines.
                invoice.UpdateStatus("CompletelyProcessed", true);
                // After the status change, the delivered quantity on invoice 1's lines sums to 0.
                Assert.Equal(0.0, DataHandler.CDouble(MariaDb.Sql("SELECT SUM(QuantityDelivered) FROM tblDocs_Details WHERE IdDocType=30 AND IdDoc=1")));
                // An invoice of net 0 gets its voucher at rate 0.
                var free = new DocsMerchandise(con, 1, DocsMerchandise.cDocTypeInvoice);
                free.Add(); free.VATSettings = 10; free.IdAccount = "8400"; free.Recipient.IdCountry = 49; free.Update();
                // A price of 0 makes the net, and with it the VAT, zero.
                AddLine(free, 1, "ART-1", 1, 0, 1);
                free.Process(false, false, false, true);
                Assert.Equal(1, free.VouchersCount());
                // Processed without stock first, it books its stock on the next call.
                free.Process(true, false, false, true);
                // -3 is the -2 booked by the delivery note plus this invoice's 1 piece.
                Assert.Equal(-3.0, DataHandler.CDouble(MariaDb.Sql("SELECT SUM(Stock) FROM tblArticles_Stock WHERE IdArticle='ART-1'")));

                // A part list of the offer: its text line, which has no article, gets the placeholder article.
                MariaDb.Sql("INSERT INTO tblAdress (ID) VALUES (@p0)", "71001");
                MariaDb.Sql("UPDATE tblDocs_Recipients SET IdAdress=@p0 WHERE IdDocType=10 AND IdDoc=1", "71001");
                Assert.True(offer.Read("1", ExHandler.enuExHandling.IgnoreException));
                offer.Details.Add();
                offer.Details.Line = 3; offer.Details.PosType = "T"; offer.Details.DescriptionLine1 = "Montage";
                offer.Details.PlusMinusPercent = 0; offer.Details.PlusMinusPercent2 = 0;
                offer.Details.Update();
                int list = offer.ConvertToPartList();
                Assert.Equal("999999", MariaDb.Sql("SELECT IdArticle FROM tblCalculations_Details WHERE IdDoc=@p0 AND Line=3", list));
            }
            // Stops the message-box closer that was started at the top.
            closer.Stop();
        }
    }
}
