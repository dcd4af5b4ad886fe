/*
 * Exercises accounts, vouchers, the cash book, the cash box and the cash-box protocol in one
 * MariaDb.Run callback, where later sections depend on rows made earlier. The accounts decide the
 * cash-account lookups, the two vouchers feed the sales and payment figures, and the protocol is
 * written for a document tied to the cash voucher. MariaDb.Clear on sTables empties the listed
 * tables at the start and again at the end.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MySqlConnector;
using Xunit;
using ZallaFen;
using ZenlaVik.Tables;
using enuExHandling = ZallaFen.ExHandler.enuExHandling;

namespace ZallaFen.Tests
{
    /// <summary>
    /// Vouchers, accounts, cash book, cash-box protocol and cash box on the local MariaDB:
    /// the test clears the tables it uses at its start and deletes what it inserts.
    /// </summary>
    public class TableTestsVouchers
    {
        /// <summary>
        /// The tables the test writes, directly or through the table classes; clearing this list
        /// first keeps the sums and counts free of earlier rows.
        /// </summary>
        private static readonly string[] sTables = { "tblVouchers", "tblAccounts", "tblVouchersCashBook", "tblVouchersCB_Protocoll",
            "tblCashBox", "tblDocs", "tblDocs_Details", "tblDocs_Recipients", "tblDocs_Ids", "tblDocs_Types", "tblCountries",
            "tblVAT_Settings", "tblArticles" };

        /// <summary>
        /// Adds a booking voucher of company 1 for address ztA, dated 1 March 2024 with 30 payment
        /// days, and net as gross / 1.19 at 19 % VAT; the new id is read back as the highest
        /// IdAuto.
        /// </summary>
        private static int Voucher(Vouchers v, string idDoc, double gross, double paid, DateTime paidOn, int account, int typeOfBooking)
        {
            v.Add();
            v.IdCompany = 1; v.IdDocType = (int)enuSDVoucherType.BookingVoucher; v.IdDoc = idDoc; v.IdAdress = "ztA";
            v.DateOfVoucher = new DateTime(2024, 3, 1); v.PaymentDays = 30;
            v.GrossAmount = gross; v.NetAmount = gross / 1.19; v.VAT1 = 19;
            v.AmountOfPayment = paid; v.DateOfPayment = paidOn; v.IdAccountVAT1 = account; v.TypeOfBooking = typeOfBooking;
            v.NoOfOverdueNotices = 0;
            v.Update();
            return DataHandler.CInt(MariaDb.Sql("SELECT MAX(IdAuto) FROM tblVouchers"));
        }

        [Fact]
        public void VouchersAccountsCashBookProtocolCashBox()
        {
            MariaDb.Run(con =>
            {
                MariaDb.Clear(sTables);

                // Accounts: two cash accounts (19 % and 7 %) and a revenue account.
                Accounts acc = new Accounts(con);
                // Each entry is account ID, VAT rate and whether it is a cash account.
                foreach (object[] a in new[] { new object[] { "1000", 19.0, true }, new object[] { "1001", 7.0, true }, new object[] { "8400", 19.0, false } })
                {
                    acc.Add(); acc.ID = a[0]; acc.Lettering = "Konto " + a[0]; acc.VAT = a[1]; acc.IsCashAccount = a[2]; acc.Update();
                }
                Assert.True(acc.ReadCashAccount(7));
                Assert.Equal("1001", acc.ID);
                Assert.True(acc.ReadCashAccount(16));                 // no cash account at 16 %: the first one
                Assert.Equal("1000", acc.ID);
                // From 1000 at 7 %, the next cash account is 1001; after 1001 there is none.
                Assert.True(acc.ReadNextAccount("1000", 7, true));
                Assert.Equal("1001", acc.ID);
                Assert.False(acc.ReadNextAccount("1001", 7, true));
                // Only the two cash accounts 1000 and 1001 are in this table; the list control
                // filled with these arguments also holds two rows.
                Assert.Equal(2, acc.GetCashAccountsTable().Rows.Count);
                ComboBox box = new ComboBox();
                acc.FillListControl(box, null, true);
                Assert.Equal(2, ((DataTable)box.DataSource).Rows.Count);
                acc.Add(); acc.ID = "1000";
                Assert.Equal(MySqlErrorCode.DuplicateKeyEntry, Assert.Throws<MySqlException>(() => acc.Update()).ErrorCode);       // duplicate key
                // CancelUpdate drops the pending new row after the failed insert, before the
                // object is used again.
                acc.CancelUpdate();

                // Vouchers: an invoice of 119 paid in part (59.5, not cash) and one paid in full in cash.
                MariaDb.Sql("INSERT INTO tblDocs_Types (ID, DocText, DocTextAccountancy) VALUES (@p0, @p1, @p2)", 30, "Rechnung", "Ausgangsrechnung");
                Vouchers v = new Vouchers(con);
                int id1 = Voucher(v, "zt1", 119, 59.5, new DateTime(2024, 3, 10), 8400, 1);
                int id2 = Voucher(v, "zt2", 119, 119, new DateTime(2024, 3, 20), 1000, (int)enuSDVoucherBookingType.BookCash);
                Assert.True(v.Read(id1.ToString(), enuExHandling.ThrowException));
                Assert.Equal(new DateTime(2024, 3, 31), v.DateForPayment);   // voucher date + 30 payment days
                v.Edit(); v.IdCashBook = 4; v.Update();
                Assert.True(v.Read(1, 30, "zt1", enuExHandling.ThrowException));
                Assert.Equal(4, DataHandler.CInt(v.IdCashBook));
                Assert.False(v.IsActiveDebt);
                Assert.False(v.Read(1, 30, "zt9", enuExHandling.IgnoreException));
                Assert.Contains("nicht gefunden", Assert.Throws<ApplicationException>(() => v.Read(1, 30, "zt9", enuExHandling.ThrowException)).Message);
                // The next cash-book number of company 1 is one above the highest IdCashBook set:
                // 4 + 1 = 5.
                Assert.Equal(5, v.NextIdCashBook("1"));
                Assert.Equal(119.0, v.GetSumFromDoc(1, 30, "zt1", false, enuExHandling.ThrowException));
                // Net sales of March: 100 * 59.5 / 119 + 100 * 119 / 119 = 50 + 100; cash accounts only: 100.
                DateTime from = new DateTime(2024, 3, 1), to = new DateTime(2024, 3, 31);
                Assert.Equal(150.0, v.SalesFromPayments(from, to, false), 6);
                Assert.Equal(100.0, v.SalesFromPayments("1", from, to, false, true, false), 6);
                Assert.Equal(100.0, v.SalesFromPayments("1", from, to, false, false, true), 6);
                // Including VAT, the payments are taken as paid: 59.5 + 119 = 178.5.
                Assert.Equal(178.5, v.SalesFromPaymentsInclVat("1", from, to, false, false), 6);
                // Open amount of the part payment: 119 - 59.5; paid after 9 of 30 days: 21 days early.
                ParamString ethics = v.GetPaymentEthics("ztA", from, to);
                Assert.Equal(2, DataHandler.CInt(ethics.GetValue("RecordCount")));
                Assert.Equal(59.5, DataHandler.CDouble(ethics.GetValue("PaymentDifference")), 6);
                // The second voucher was paid on 20 March against a due date of 31 March, 11 days
                // early, so the total is -21 + -11 = -32.
                Assert.Equal(-21 + -11, DataHandler.CInt(ethics.GetValue("OverdueDays")));
                // VoucherText returns the DocTextAccountancy of doc type 30 inserted above.
                Assert.Equal("Ausgangsrechnung", v.VoucherText(30));
                Assert.Single(v.GetVouchersComboTable().Rows);
                v.FillComboCashBookTypes(box);
                Assert.Equal(4, ((DataTable)box.DataSource).Rows.Count);
                Assert.True(v.Accounts.ReadCashAccount(19));

                // Cash book: three closings; the first one is not listed.
                VouchersCashBook book = new VouchersCashBook(con);
                for (int i = 0; i < 3; i++)
                {
                    // Closings on 10 to 12 March with system values 100, 101 and 102 against a
                    // manual 100 each.
                    book.Add(); book.IdCompany = 1; book.DateOfCashBook = new DateTime(2024, 3, 10 + i); book.ValueSystem = 100 + i; book.ValueManual = 100; book.Update();
                }
                int last = book.MaxIdAuto(1);
                // PreviousIdAuto gives the closing of company 1 just before the last one.
                Assert.Equal(last - 1, book.PreviousIdAuto(1, last));
                Assert.True(book.Read(last.ToString(), enuExHandling.ThrowException));
                Assert.Equal(102.0, DataHandler.CDouble(book.ValueSystem));
                var grid = new DevExpress.XtraGrid.GridControl();
                var view = new DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView();
                grid.MainView = view;
                book.FillIntoGrid(grid, "1");
                book.FillIntoGrid(grid, "1");                            // a second fill builds the columns once
                Assert.Equal(2, ((DataTable)grid.DataSource).Rows.Count);
                Assert.Equal(2, view.Columns.Count);
                Assert.Single(view.Bands);

                // Cash box: add, active count, exists by address.
                CashBox cb = new CashBox(con);
                cb.Add(); cb.IDCashBox = 7; cb.IdCompany = 1; cb.IPAdress = "10.0.0.7"; cb.IsActive = true;
                cb.CardSerialNumber = "S1"; cb.CertificateSerialNumber = "C1"; cb.Update();
                Assert.True(cb.Read("7", enuExHandling.ThrowException));
                Assert.Equal("S1", cb.CardSerialNumber);
                // The one box added with IsActive set is the only active one.
                Assert.Equal(1, cb.ActiveCashBoxCount());
                // Exists2 finds the box by IP address within company 1; another address finds
                // none.
                Assert.True(cb.Exists2("10.0.0.7", "1", enuExHandling.ThrowException));
                Assert.False(cb.Exists2("10.0.0.8", "1", enuExHandling.IgnoreException));

                // Protocol of a cash sale: a document of 100 net at 19 %.
                MariaDb.InlandVat();
                MariaDb.Sql("INSERT INTO tblArticles (ID, Matchcode) VALUES (@p0, @p1)", "ART-1", "Schraube");
                var doc = new DocsMerchandise(con, 1, DocsMerchandise.cDocTypeInvoice);
                // Added before its line; the line below of 10 pieces at 10.0 gives 100 net and 119
                // gross at 19 %.
                doc.Add(); doc.VATSettings = 10; doc.IdAccount = "8400"; doc.Recipient.IdCountry = 49; doc.Update();
                doc.Details.Add();
                doc.Details.Line = 1; doc.Details.PosType = "A"; doc.Details.IdArticle = "ART-1"; doc.Details.Quantity = 10.0;
                doc.Details.PiecePrice = 10.0; doc.Details.PriceUnit = 1; doc.Details.IdVAT = 1;
                doc.Details.PlusMinusPercent = 0; doc.Details.PlusMinusPercent2 = 0; doc.Details.Update();
                int idDoc = DataHandler.CInt(doc.IdDoc);
                // The cash voucher is tied to the new document, and the protocol writes its remark
                // onto that voucher, as the Remark check shows.
                MariaDb.Sql("UPDATE tblVouchers SET IdDoc=@p0 WHERE IdAuto=@p1", idDoc.ToString(), id2);
                VouchersCB_Protocoll prot = new VouchersCB_Protocoll(con);
                Assert.True(prot.InsertNewRecord(doc, 7, "zt", (int)enuSDVoucherBookingType.BookCash, "Barverkauf", "jws", 12.5, 119, enuExHandling.ThrowException));
                Assert.True(doc.Read(idDoc.ToString(), enuExHandling.ThrowException));   // the document keeps no ended transaction
                Assert.True(prot.ReadLastRecord(1, 7, enuExHandling.ThrowException));
                Assert.Equal(119.0, DataHandler.CDouble(prot.GrossAmount), 6);
                Assert.Equal(100.0, DataHandler.CDouble(prot.NetAmount), 6);
                Assert.Equal("zt", prot.IdClerk);
                Assert.Equal("NEUANLAGE", prot.TypeOfBooking);
                Assert.Equal("Barverkauf", MariaDb.Sql("SELECT Remark FROM tblVouchers WHERE IdAuto=@p0", id2));
                Assert.True(prot.Read(1, idDoc, 30, enuExHandling.ThrowException));
                Assert.True(prot.ReadFirstRecord(1, 7, enuExHandling.ThrowException));
                Assert.True(prot.ReadLastRecord(2, 7, enuExHandling.ThrowException));     // other company: the cash box's last
                // With the company taken into account, company 2 has no protocol row for box 7.
                Assert.False(prot.ReadDestinctLastRecord(2, 7, enuExHandling.IgnoreException));
                // The protocol row falls between yesterday and tomorrow, so box 7 finds it and box
                // 8 finds none.
                Assert.Single(prot.Query("1", "7", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), enuExHandling.ThrowException).Rows);
                Assert.Empty(prot.Query("1", "8", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), enuExHandling.ThrowException).Rows);

                // Delete
                Assert.True(prot.Delete(false));
                Assert.True(cb.Read("7", enuExHandling.ThrowException));
                Assert.True(cb.Delete(false));
                Assert.True(book.Delete(false));
                Assert.True(v.Read(id1.ToString(), enuExHandling.ThrowException));
                Assert.True(v.Delete(false));
                Assert.True(acc.Read("1001", enuExHandling.ThrowException));
                Assert.True(acc.Delete(false));
                Assert.False(acc.Read("1001", enuExHandling.IgnoreException));
                // The final Clear removes the rows the single deletes leave, such as the second
                // voucher, the other accounts and the document.
                MariaDb.Clear(sTables);
            });
        }
    }
}
