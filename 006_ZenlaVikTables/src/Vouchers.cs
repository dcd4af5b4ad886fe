/*
 * Reads and writes rows of tblVouchers through the TableHandlerDb base, with each column exposed
 * as an object property backed by FieldValGet and FieldValSet, and runs aggregate queries over the
 * same table. Queries are built as SQL strings whose dialect depends on mDatabaseType. They run
 * either through the shared Command object or through a data adapter on the same connection and
 * transaction. Payment totals are summed per voucher type. GetPaymentEthicsTable builds a
 * per-voucher table that GetPaymentEthics then sums into a ParamString. Update derives the due
 * date and clerk before the base class writes the record.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using static ZallaFen.DataTypes;
using static ZallaFen.ExHandler;
using ZallaFen.DBConnection;
using ZallaFen.Controls.IO;

namespace ZenlaVik.Tables
{
    public class Vouchers : TableHandlerDb
    {
        /// <summary>
        /// Cached helper for the Accounts property; it is created on first access and reused
        /// afterwards.
        /// </summary>
        Accounts mclsAccounts;


        #region init

        /// <summary>
        /// Both constructors defer to the base for connection (and transaction) setup, then call
        /// Init so the table binding and field typing are in place before any property is used.
        /// </summary>
        public Vouchers(IDbConnection conDb) :
            base(conDb)
        {
            Init();
        }

        public Vouchers(IDbConnection conDb, IDbTransaction transaction) :
            base(conDb, transaction)
        {
            Init();
        }

        /// <summary>
        /// Binds the handler to tblVouchers. It then retypes the DateOfPayment field to
        /// TypeDateTimeMs, the same type SalesFromPaymentsInclVat uses when it formats its
        /// DateOfPayment bounds.
        /// </summary>
        private void Init()
        {
            Init("tblVouchers");

            int iAllIndex;
            // The index comes from the field list loaded by Init("tblVouchers"), so this lookup
            // must follow that call.
            iAllIndex = FieldIndex("DateOfPayment");
            _arrFields[iAllIndex].TypeCode = enuPeldaTix.TypeDateTimeMs;
        }
        #endregion

        #region properties
        /// <summary>
        /// Each property below reads or writes the column of the same name in the currently loaded
        /// record, as an untyped object; conversion is left to the caller.
        /// </summary>
        public object AmountOfPayment
        {
            get { return FieldValGet("AmountOfPayment"); }
            set { FieldValSet("AmountOfPayment", value); }
        }

        /// <summary>
        /// Read-only, so callers cannot assign the row's IdAuto through this class.
        /// </summary>
        public object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }

        public object DateForPayment
        {
            get { return FieldValGet("DateForPayment"); }
            set { FieldValSet("DateForPayment", value); }
        }
		
        public object DateOfPayment
        {
            get { return FieldValGet("DateOfPayment"); }
            set { FieldValSet("DateOfPayment", value); }
        }

        public object DateOfVoucher
        {
            get { return FieldValGet("DateOfVoucher"); }
            set { FieldValSet("DateOfVoucher", value); }
        }

        public object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            set { FieldValSet("IdCompany", value); }
        }
		
        public object IdAdress
        {
            get { return FieldValGet("IdAdress"); }
            set { FieldValSet("IdAdress", value); }
        }
		
        public object IdDoc
        {
            get { return FieldValGet("IdDoc"); }
            set { FieldValSet("IdDoc", value); }
        }
		
        public object IdAccountVAT1
        {
            get { return FieldValGet("IdAccountVAT1"); }
            set { FieldValSet("IdAccountVAT1", value); }
        }
        public object IdAccountVAT2
        {
            get { return FieldValGet("IdAccountVAT2"); }
            set { FieldValSet("IdAccountVAT2", value); }
        }
		
        public object GrossAmount
        {
            get { return FieldValGet("GrossAmount"); }
            set { FieldValSet("GrossAmount", value); }
        }
		
        public object DeductionRetention
        {
            get { return FieldValGet("DeductionRetention"); }
            set { FieldValSet("DeductionRetention", value); }
        }
        public object DeductionGeneral
        {
            get { return FieldValGet("DeductionGeneral"); }
            set { FieldValSet("DeductionGeneral", value); }
        }
        public object DeductionDiscount
        {
            get { return FieldValGet("DeductionDiscount"); }
            set { FieldValSet("DeductionDiscount", value); }
        }
		
        public object IdDocType
        {
            get { return FieldValGet("IdDocType"); }
            set { FieldValSet("IdDocType", value); }
        }
		
         public object Remark
        {
            get { return FieldValGet("Remark"); }
            set { FieldValSet("Remark", value); }
       }
		
         public object PaymentRemark
        {
            get { return FieldValGet("PaymentRemark"); }
            set { FieldValSet("PaymentRemark", value); }
       }
        public object IdCashBook
        {
            get { return FieldValGet("IdCashBook"); }
            set { FieldValSet("IdCashBook", value); }
        }
        /// <summary>
        /// True only while a record is loaded and its IdDocType is DebtAccount or DebtCashAccount;
        /// false for every other type and when nothing is loaded.
        /// </summary>
        public bool IsActiveDebt
        {
            get
            {
                // Checked first so the IdDocType casts below never run against an empty record.
                if (IsNothing == true)
                    return false;

                if ((int)IdDocType == (int)enuSDVoucherType.DebtAccount || 
                    (int)IdDocType == (int)enuSDVoucherType.DebtCashAccount)
                    return true;
                else
                    return false;
            }
        }

        public object LedgerSheet
        {
            get { return FieldValGet("LedgerSheet"); }
            set { FieldValSet("LedgerSheet", value); }
        }
        public object IdClerk
        {
            get { return FieldValGet("IdClerk"); }
            set { FieldValSet("IdClerk", value); }
        }
        public object TypeOfBooking
        {
            get { return FieldValGet("TypeOfBooking"); }
            set { FieldValSet("TypeOfBooking", value); }
        }
        public object LedgerPrinted
        {
            get { return FieldValGet("LedgerPrinted"); }
            set { FieldValSet("LedgerPrinted", value); }
        }
        public object NetAmount
        {
            get { return FieldValGet("NetAmount"); }
            set { FieldValSet("NetAmount", value); }
        }
        public object NoOfOverdueNotices
        {
            get { return FieldValGet("NoOfOverdueNotices"); }
            set { FieldValSet("NoOfOverdueNotices", value); }
        }
        public object PaymentDays
        {
            get { return FieldValGet("PaymentDays"); }
            set { FieldValSet("PaymentDays", value); }
        }
        public object PaymentDiscountDays
        {
            get { return FieldValGet("PaymentDiscountDays"); }
            set { FieldValSet("PaymentDiscountDays", value); }
        }
        public object PaymentDiscount
        {
            get { return FieldValGet("PaymentDiscount"); }
            set { FieldValSet("PaymentDiscount", value); }
        }
        public object VAT1
        {
            get { return FieldValGet("VAT1"); }
            set { FieldValSet("VAT1", value); }
        }
        #endregion

        #region public methods
        /// <summary>
        /// The overloads without idCompany pass an empty string, which drops the company filter.
        /// The overloads without the cash flags pass false for both.
        /// </summary>
        public double SalesFromPayments(DateTime datFrom, DateTime datTo, bool purchase)
        {
            return SalesFromPayments(datFrom, datTo, purchase, false, false);
        }

        public double SalesFromPayments(DateTime datFrom, DateTime datTo, bool purchase, bool onlyCashAccounts, bool onlyCashType)
        {
            return SalesFromPayments("", datFrom, datTo, purchase, onlyCashAccounts, onlyCashType);
        }

        public double SalesFromPayments(string idCompany, DateTime datFrom, DateTime datTo, bool purchase)
        {
            return SalesFromPayments(idCompany, datFrom, datTo, purchase, false, false);
        }

        /// <summary>
        /// Returns payment totals with VAT taken out, using VAT1 as a percentage: a payment of 119
        /// with VAT1 = 19 counts as 100 * 119 / 119 = 100. For purchases the result is the negated
        /// PurchaseVoucher sum. Otherwise it is BookingVoucher + SalesCashBookVoucher -
        /// SalesVoucher, e.g. 500 + 200 - 50 = 650.
        /// </summary>
        public double SalesFromPayments(string idCompany, DateTime datFrom, DateTime datTo, bool purchase, bool onlyCashAccounts, bool onlyCashType)
        {
            double iSales;
            string sSql;
            try
            {
                iSales = 0;

                // Both date bounds are inclusive and are formatted as TypeDate for the current
                // database dialect.
                sSql = "SELECT SUM(100 * AmountOfPayment / (100 + VAT1)) FROM tblVouchers WHERE " +
                    "DateOfPayment >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType) +
                    " AND DateOfPayment <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType);

                // A null or empty idCompany skips the filter. Any other value goes through
                // SqlNumber, so non-numeric text becomes IdCompany=NULL, which matches no row
                // under SQL's null comparison rules.
                if (!String.IsNullOrEmpty(idCompany))
                {
                    sSql = sSql + " AND IdCompany=" + SqlNumber(idCompany);
                }

                if (onlyCashType)
                    sSql += " AND TypeOfBooking=" + ((int)enuSDVoucherBookingType.BookCash);
                
                // A voucher passes when either of its two VAT account columns points to an account
                // flagged IsCashAccount.
                if (onlyCashAccounts)
                    sSql = sSql + " AND (IdAccountVAT1 IN (SELECT ID FROM tblAccounts WHERE IsCashAccount=" + DataHandler.CSqlBool(true, mDatabaseType) + ")" +
                                " OR IdAccountVAT2 IN (SELECT ID FROM tblAccounts WHERE IsCashAccount=" + DataHandler.CSqlBool(true, mDatabaseType) + "))";

                // The same base WHERE clause is reused for each voucher type, so each
                // ExecuteScalar sums one IdDocType only.
                if (purchase)
                {
                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.PurchaseVoucher;
                    iSales -= DataHandler.CDouble(Command.ExecuteScalar());
                }
                else
                {
                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.BookingVoucher;
                    iSales = DataHandler.CDouble(Command.ExecuteScalar());

                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.SalesCashBookVoucher;
                    iSales += DataHandler.CDouble(Command.ExecuteScalar());

                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.SalesVoucher;
                    iSales -= DataHandler.CDouble(Command.ExecuteScalar());
                }

                return iSales;
            }
            catch (Exception ex)
            {
                // Any failure is passed to the handler with IgnoreException, and the method
                // reports 0.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        public double SalesFromPaymentsInclVat(string idCompany, DateTime datFrom, DateTime datTo, bool purchase, bool onlyCashAccounts)
        {
            return SalesFromPaymentsInclVat(idCompany, datFrom, datTo, purchase, onlyCashAccounts, false);
        }

        /// <summary>
        /// Same structure as SalesFromPayments, but sums AmountOfPayment as stored (VAT included).
        /// A purchase total is kept positive here rather than negated.
        /// </summary>
        public double SalesFromPaymentsInclVat(string idCompany, DateTime datFrom, DateTime datTo, bool purchase, bool onlyCashAccounts, bool onlyCashType)
        {
            double iSales;
            string sSql;
            try
            {
                iSales = 0;

                // The lower bound is exclusive and both bounds use TypeDateTimeMs. Consecutive
                // periods sharing a boundary timestamp therefore count a payment at that exact
                // instant only in the earlier period. Unlike the other method, the company filter
                // is always applied, and non-numeric input becomes IdCompany=NULL.
                sSql = "SELECT SUM(AmountOfPayment) FROM tblVouchers WHERE " +
                    "DateOfPayment > " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTimeMs, mDatabaseType) +
                    " AND DateOfPayment <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDateTimeMs, mDatabaseType) +
                    " AND IdCompany=" + SqlNumber(idCompany);

                if (onlyCashType)
                    sSql += " AND TypeOfBooking=" + ((int)enuSDVoucherBookingType.BookCash);

                if (onlyCashAccounts)
                    sSql = sSql + " AND (IdAccountVAT1 IN (SELECT ID FROM tblAccounts WHERE IsCashAccount=" + DataHandler.CSqlBool(true, mDatabaseType) + ")" +
                                " OR IdAccountVAT2 IN (SELECT ID FROM tblAccounts WHERE IsCashAccount=" + DataHandler.CSqlBool(true, mDatabaseType) + "))";

                if (purchase)
                {
                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.PurchaseVoucher;
                    iSales = DataHandler.CDouble(Command.ExecuteScalar());
                }
                else
                {
                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.BookingVoucher;
                    iSales = DataHandler.CDouble(Command.ExecuteScalar());

                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.SalesCashBookVoucher;
                    iSales += DataHandler.CDouble(Command.ExecuteScalar());

                    Command.CommandText = sSql + " AND IdDocType=" + (int)enuSDVoucherType.SalesVoucher;
                    iSales -= DataHandler.CDouble(Command.ExecuteScalar());
                }

                return iSales;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Returns one more than the highest IdCashBook, scoped to the company when one is given; a
        /// maximum of 41 yields 42.
        /// </summary>
        public int NextIdCashBook(string sIdCompany)
        {
            try
            {
                string sSql;

                sSql = "SELECT MAX(IdCashBook) FROM " + Tablename;
                if (!String.IsNullOrEmpty(sIdCompany))
                {
                    sSql = sSql + " WHERE IdCompany=" + SqlNumber(sIdCompany);
                }
                Command.CommandText = sSql;
                int iNext = DataHandler.CInt(Command.ExecuteScalar()) + 1;

                return iNext;
            }
            catch (Exception ex)
            {
                // Errors are rethrown through the handler; the 0 is returned only if the handler
                // comes back.
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                return 0;
            }
            finally
            {
                // Clears the shared Command in every path so the next caller starts from an empty
                // command.
                CommandClear();
            }
        }

        /// <summary>
        /// Defaults to a range from a fixed start date up to three years after today, so
        /// future-dated vouchers are included.
        /// </summary>
        public DataTable GetPaymentEthicsTable(string sIdAdress)
        {
            return GetPaymentEthicsTable(sIdAdress, DataHandler.CDate("01.01.2000"), System.DateTime.Today.AddYears(3));
        }

        /// <summary>
        /// Builds a three-level query. BQ selects the address's vouchers in the voucher-date range
        /// and derives PaymentDifference, DaysForPayment and CanCount. The middle level drops rows
        /// with CanCount = 0 and adds overdue figures plus counts over all vouchers sharing
        /// IdAdress, IdDoc and IdDocType. The outer level adds Corrected* columns so
        /// GetPaymentEthics can sum each group once.
        /// </summary>
        public DataTable GetPaymentEthicsTable(string sIdAdress, DateTime datFrom, DateTime datTo)
        {
            DataTable dtPaymentEthics = new DataTable("EthicsTable");

            try
            {
                // get it with ADO.NET
                string sSql = "SELECT BQ2.* ";
                // Each switch on mDatabaseType appends the same logic in the matching dialect: IIF
                // for Access, CASE WHEN for the others.
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        // Within a group, notices count only on the IdAuto1 row. The payment
                        // difference counts on the other rows, or on the single row when the group
                        // has one record. Overdue days count only on the row with the highest
                        // IdAuto, or on the single row.
                        sSql += ", IIF(IdAuto = IdAuto1, NoOfOverdueNotices, 0) AS CorrectedNoOfOverdueNotices," +                       // multiple payments or invoice with reserve
                            "IIF(IdAuto <> IdAuto1 OR RecordCount = 1, PaymentDifference, 0) AS CorrectedPaymentDifference," +
                            "IIF(IdAuto = MaxIdAuto OR RecordCount = 1, OverdueDays, 0) AS CorrectedOverdueDays";                        // combine multiple payments
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MSSQL2000:
                    case DataHandler.SupportedDatabases.MySql:
                        sSql += ", CASE WHEN IdAuto = IdAuto1 THEN NoOfOverdueNotices ELSE 0 END AS CorrectedNoOfOverdueNotices," +                       // multiple payments or invoice with reserve
                            "CASE WHEN IdAuto <> IdAuto1 OR RecordCount = 1 THEN PaymentDifference ELSE 0 END AS CorrectedPaymentDifference," +
                            "CASE WHEN IdAuto = MaxIdAuto OR RecordCount = 1 THEN OverdueDays ELSE 0 END AS CorrectedOverdueDays";                        // combine multiple payments
                        break;
                }
                // OverdueDays is the actual days minus the allowed PaymentDays: 40 days taken with
                // 30 allowed gives 10.
                sSql += " FROM (SELECT BQ.*, DaysForPayment - PaymentDays AS OverdueDays ";

                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        // Percentage of the allowed period exceeded: 10 / 30 * 100 ≈ 33.3. A
                        // PaymentDays of 0 divides by 1, so 40 overdue days become 4000, avoiding
                        // a division by zero.
                        sSql += ", CDbl(DaysForPayment - PaymentDays) / IIF(PaymentDays > 0, CDbl(PaymentDays), CDbl(1)) * 100 AS OverdueDaysPercentage," +
                        "(SELECT TOP 1 IdAuto FROM tblVouchers AS BT Where BT.IdAdress = BQ.IdAdress AND BT.IdDoc = BQ.IdDoc " +
                            "AND BT.IdDocType = BQ.IdDocType) AS IdAuto1,"; 
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MSSQL2000:
                        sSql += ", Convert(float, (DaysForPayment - PaymentDays)) / CASE WHEN PaymentDays > 0 THEN Convert(float, PaymentDays) ELSE Convert(float, 1) END * 100 AS OverdueDaysPercentage," +
                        "(SELECT TOP(1) IdAuto FROM tblVouchers AS BT Where BT.IdAdress = BQ.IdAdress AND BT.IdDoc = BQ.IdDoc " +
                            "AND BT.IdDocType = BQ.IdDocType) AS IdAuto1,"; 
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                        sSql += ", CAST((DaysForPayment - PaymentDays) AS Decimal) / CASE WHEN PaymentDays > 0 THEN CAST(PaymentDays AS Decimal) ELSE CAST(1 AS Decimal) END * 100 AS OverdueDaysPercentage," +
                         "(SELECT IdAuto FROM tblVouchers AS BT Where BT.IdAdress = BQ.IdAdress AND BT.IdDoc = BQ.IdDoc " +
                             "AND BT.IdDocType = BQ.IdDocType LIMIT 1) AS IdAuto1,"; 
                        break;
                }
                // RecordCount and MaxIdAuto query tblVouchers directly. They therefore cover every
                // row of the group, including rows outside the date range or with CanCount = 0.
                sSql += " (Select COUNT(IdAuto) FROM tblVouchers AS BT Where BT.IdAdress = BQ.IdAdress AND BT.IdDoc = BQ.IdDoc " +
                    "AND BT.IdDocType = BQ.IdDocType) AS RecordCount," +
                    " (Select MAX(IdAuto) FROM tblVouchers AS BT Where BT.IdAdress = BQ.IdAdress AND BT.IdDoc = BQ.IdDoc " +
                    "AND BT.IdDocType = BQ.IdDocType) AS MaxIdAuto";
                    
                
                sSql += " FROM (" + 
                    "SELECT V.IdAuto, V.IdDoc, V.IdDocType, T.DocText, V.IdAdress, V.DateOfVoucher, V.PaymentDays," +
                        " V.PaymentDiscountDays, V.PaymentDiscount, V.DateForPayment, V.DateOfPayment, V.NetAmount, V.GrossAmount," +
                        " V.AmountOfPayment, V.NoOfOverdueNotices, V.DateOfOverdueNotice1, V.DateOfOverdueNotice2, V.DateOfOverdueNotice3," +
                        " V.DeductionRetention, V.DeductionGeneral, V.DeductionDiscount, V.PaymentRemark, V.Remark, "
                        ;

                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        // Missing deductions count as 0. With GrossAmount 1000, AmountOfPayment
                        // 970, retention 20 and discount 10, the result is 1000 - (970 - 20 - 0 -
                        // 10) = 60.
                        sSql += "V.GrossAmount - (V.AmountOfPayment - IIF(V.DeductionRetention IS NULL, 0, V.DeductionRetention) - IIF(V.DeductionGeneral IS NULL, 0, V.DeductionGeneral) - IIF(V.DeductionDiscount IS NULL, 0, V.DeductionDiscount)) AS PaymentDifference";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MSSQL2000:
                        sSql += "V.GrossAmount - (V.AmountOfPayment - ISNULL(V.DeductionRetention,0) - ISNULL(V.DeductionGeneral,0) - ISNULL(V.DeductionDiscount,0)) AS PaymentDifference";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                        sSql += "V.GrossAmount - (V.AmountOfPayment - IFNULL(V.DeductionRetention,0) - IFNULL(V.DeductionGeneral,0) - IFNULL(V.DeductionDiscount,0)) AS PaymentDifference";
                        break;
                }

                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess: 
                        // DaysForPayment runs from the voucher date to the payment date, or to
                        // today while unpaid. CanCount is 0 for unpaid vouchers whose due date is
                        // still in the future, so open but not yet due items are left out.
                        sSql +=", DATEDIFF('d', DateOfVoucher, IIF(DateOfPayment IS NULL, DATE(), DateOfPayment)) AS DaysForPayment, " +
                        "IIF(DateForPayment > DATE() AND DateOfPayment IS NULL, 0, 1) AS CanCount";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MSSQL2000:
                        sSql += ", DATEDIFF(DAY, DateOfVoucher, Isnull(DateOfPayment, GETDATE())) AS DaysForPayment, " +
                        "CASE WHEN DateForPayment > GETDATE() AND DateOfPayment IS NULL THEN 0 ELSE 1 END AS CanCount";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                        sSql += ", DATEDIFF(Ifnull(DateOfPayment, CURDATE()), DateOfVoucher) AS DaysForPayment, " +
                        "CASE WHEN DateForPayment > CURDATE() AND DateOfPayment IS NULL THEN 0 ELSE 1 END AS CanCount";
                       break;

                }

                sSql += " FROM tblVouchers AS V LEFT OUTER JOIN tblDocs_Types AS T ON V.IdDocType = T.ID " +
                        "WHERE V.IdAdress='" + SqlText(sIdAdress) + "' AND V.DateOfVoucher >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType) +
                        " AND V.DateOfVoucher <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType);

                sSql += ") AS BQ WHERE CanCount = 1) AS BQ2";

                // Uses the same connection and current transaction as the Command-based queries.
                IDataAdapter dadAdapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, sSql);
                DataSet dts = new DataSet("PaymentEthics");
                dadAdapter.Fill(dts);

                // The single SELECT produces one result table, which is the one returned.
                dtPaymentEthics = dts.Tables[0];

            }
            catch (Exception ex)
            {
                // On failure the error is passed to the handler with IgnoreException, and the
                // table created at the start is returned.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }

            return dtPaymentEthics;
        }


        public ParamString GetPaymentEthics(string sIdAdress)
        {
            return GetPaymentEthics(sIdAdress, DataHandler.CDate("01.01.2000"), System.DateTime.Today.AddYears(3));
        }

        /// <summary>
        /// Convenience path: builds the per-voucher table and reduces it in one call.
        /// </summary>
        public ParamString GetPaymentEthics(string sIdAdress, DateTime datFrom, DateTime datTo)
        {
            DataTable dtPaymentEthikstable = GetPaymentEthicsTable(sIdAdress, datFrom, datTo);
            return GetPaymentEthics(dtPaymentEthikstable);
           
        }

        /// <summary>
        /// Sums the table's columns into named ParamString values. The Corrected* columns are used
        /// for notices, payment difference and overdue days, so these group totals are not counted
        /// once per row. Deductions are summed from every row.
        /// </summary>
        public ParamString GetPaymentEthics(DataTable dt)
        {
            ParamString prmstrUmsatz = new ParamString("");
            // RecordCount here is the number of rows in the table, not the per-group RecordCount
            // column.
            prmstrUmsatz.SetValue("RecordCount", dt.Rows.Count);
            prmstrUmsatz.SetValue("NoOfOverdueNotices", dt.Compute("SUM(CorrectedNoOfOverdueNotices)", ""));
            prmstrUmsatz.SetValue("PaymentDifference", dt.Compute("SUM(CorrectedPaymentDifference)", ""));
            prmstrUmsatz.SetValue("DeductionRetention", dt.Compute("SUM(DeductionRetention)", ""));
            prmstrUmsatz.SetValue("DeductionGeneral", dt.Compute("SUM(DeductionGeneral)", ""));
            prmstrUmsatz.SetValue("DeductionDiscount", dt.Compute("SUM(DeductionDiscount)", ""));
            prmstrUmsatz.SetValue("OverdueDays", dt.Compute("SUM(CorrectedOverdueDays)", ""));

            return prmstrUmsatz;
        }

        /// <summary>
        /// Binds voucher document types to a plain ComboBox, showing DocText and yielding IdDocType
        /// as the value; these column names come from GetVouchersComboTable.
        /// </summary>
        public void FillComboVoucherTypes(ComboBox ctlX)
        {
            try
            {
                DataTable dtDocTypes = GetVouchersComboTable();

                ctlX.DataSource = dtDocTypes;
                ctlX.DisplayMember = "DocText";
                ctlX.ValueMember = "IdDocType";
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }

        }

        /// <summary>
        /// Lists only document types with a non-empty DocTextAccountancy, renamed to the IdDocType
        /// and DocText columns the combo bindings expect. On failure it returns the empty table
        /// created at the start.
        /// </summary>
        public DataTable GetVouchersComboTable()
        {
            DataTable dtDocTypes = new DataTable("DocTypes");
            try
            {
                string sSql = "SELECT ID AS IdDocType, DocTextAccountancy AS DocText FROM tblDocs_Types WHERE DocTextAccountancy IS NOT NULL AND DocTextAccountancy <> ''";
                IDataAdapter dadAdapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, sSql);
                DataSet dts = new DataSet("DocTypes");
                dadAdapter.Fill(dts);
                dtDocTypes = dts.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }

            return dtDocTypes;
        }

        public void FillComboCashBookTypes(ComboBox ctlX)
        {
            try
            {
                DataTable dtDocTypes = GetCashBookComboTable();

                ctlX.DataSource = dtDocTypes;
                ctlX.DisplayMember = "DocText";
                ctlX.ValueMember = "IdDocType";
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }

        }

        /// <summary>
        /// Same binding as the ComboBox overload, but assigns the display and value members before
        /// DataSource.
        /// </summary>
        public void FillComboCashBookTypes(SDComboBox ctlX)
        {
            try
            {
                DataTable dtDocTypes = GetCashBookComboTable();
                ctlX.DisplayMember = "DocText";
                ctlX.ValueMember = "IdDocType";
                ctlX.DataSource = dtDocTypes;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }

        }

        /// <summary>
        /// Builds the cash-book choices in memory without a database query. It contains four fixed
        /// rows for CashTakingVoucher, SalesCashBookVoucher, PurchaseVoucher and SalesVoucher, with
        /// column names matching the combo bindings.
        /// </summary>
        private DataTable GetCashBookComboTable()
        {
            DataTable dtCashBookDocTypes = new DataTable("DocTypes");
            try
            {
                // The column types are set explicitly so IdDocType values bind as Int32 to the
                // combo's ValueMember.
                DataColumn myDataColumn = new DataColumn();
                myDataColumn.ColumnName = "IdDocType";
                myDataColumn.DataType = Type.GetType("System.Int32");

                dtCashBookDocTypes.Columns.Add(myDataColumn);
                myDataColumn = new DataColumn();

                myDataColumn.ColumnName = "DocText";
                myDataColumn.DataType = Type.GetType("System.String");
                dtCashBookDocTypes.Columns.Add(myDataColumn);

                DataRow CurrentRow = dtCashBookDocTypes.NewRow();

                CurrentRow["IdDocType"] = (int)enuSDVoucherType.CashTakingVoucher;
                CurrentRow["DocText"] = "Kassaeingang";
                dtCashBookDocTypes.Rows.Add(CurrentRow);

                CurrentRow = dtCashBookDocTypes.NewRow();
                CurrentRow["IdDocType"] = (int)enuSDVoucherType.SalesCashBookVoucher;
                CurrentRow["DocText"] = "Kassaeingang (Barverkauf)";
                dtCashBookDocTypes.Rows.Add(CurrentRow);

                CurrentRow = dtCashBookDocTypes.NewRow();
                CurrentRow["IdDocType"] = (int)enuSDVoucherType.PurchaseVoucher;
                CurrentRow["DocText"] = "Kassaausgang";
                dtCashBookDocTypes.Rows.Add(CurrentRow);

                CurrentRow = dtCashBookDocTypes.NewRow();
                CurrentRow["IdDocType"] = (int)enuSDVoucherType.SalesVoucher;
                CurrentRow["DocText"] = "Kassaausgang (Gutschrift)";
                dtCashBookDocTypes.Rows.Add(CurrentRow);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
            return dtCashBookDocTypes;
        }

        public void FillComboVoucherTypes(SDComboBox ctlX)
        {
            try
            {
                DataTable dtDocTypes = GetVouchersComboTable();

                ctlX.DisplayMember = "DocText";
                ctlX.ValueMember = "IdDocType";
                ctlX.DataSource = dtDocTypes;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }

        }

        /// <summary>
        /// Returns the accountancy text for one document type. Any error, including a failed query,
        /// yields an empty string without calling the handler.
        /// </summary>
        public string VoucherText(int docType)
        {
            try
            {
                string sSql = "SELECT DocTextAccountancy FROM tblDocs_Types WHERE ID = " + docType.ToString();

                Command.CommandText = sSql;

                return (DataHandler.CString(Command.ExecuteScalar()));

            }
            catch (Exception)
            {
                return ("");
            }
        }

        /// <summary>
        /// Derives DateForPayment as DateOfVoucher plus PaymentDays (a voucher dated on day D with
        /// 30 payment days is due on D + 30) and stamps the current user as clerk. These must be
        /// set before base.Update so they are written with the record.
        /// </summary>
        public override void Update()
        {
            DateTime datC = Convert.ToDateTime(this.DateOfVoucher);
            DateForPayment = (datC.AddDays(DataHandler.CInt(PaymentDays)));
            IdClerk = this.msUserId;
            base.Update();
        }

        /// <summary>
        /// Loads the first record matching company, document type and document ID. The row limit is
        /// written as TOP 1 or LIMIT 1 depending on the dialect.
        /// </summary>
        public bool Read(int idCompany, int idDocType, string sIdDoc, enuExHandling onEx)
        {
            IDataReader rdr = null;
            try
            {
                string sSql = "";
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MSSQL2000:
                        sSql = "SELECT TOP 1 * FROM " + this.Tablename +
                            " WHERE IdCompany=" + idCompany + " AND IdDocType=" + idDocType + " AND IdDoc='" + SqlText(sIdDoc) + "'";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSql = "SELECT * FROM " + this.Tablename +
                            " WHERE IdCompany=" + idCompany + " AND IdDocType=" + idDocType + " AND IdDoc='" + SqlText(sIdDoc) + "' LIMIT 1";
                        break;
                }
    
                Command.CommandText = sSql;

                rdr = Command.ExecuteReader();

                // A found row is copied into the field array and the handler is marked as holding
                // a record, which properties such as IsActiveDebt rely on.
                if (rdr.Read())
                {
                    FillFieldArray(rdr);
                    mbIsNothing = false;
                    return true;
                }
                else
                {
                    // A missing row is reported through the handler as RecordNotFound; false is
                    // returned if control comes back.
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                // The reader is closed before CommandClear so the shared command is released in
                // every path.
                if (rdr != null)
                {
                    rdr.Close();
                    rdr.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Sums NetAmount when bNetAmount is true, otherwise GrossAmount, over every row of the
        /// given document.
        /// </summary>
        public double GetSumFromDoc(int idCompany, int idDocType, string sIdDoc, bool bNetAmount, enuExHandling onEx)
        {
            double dblAmount = 0;
            string sSql;
            string sField;

            try
            {
                sSql = "";

                sField = "NetAmount";
                if (!bNetAmount)
                    sField = "GrossAmount";

                sSql = "SELECT SUM(" + sField + ") FROM " + this.Tablename +
                    " WHERE IdCompany=" + idCompany + " AND IdDocType=" + idDocType + " AND IdDoc='" + SqlText(sIdDoc) + "'";

                Command.CommandText = sSql;

                dblAmount += DataHandler.CDouble(Command.ExecuteScalar());

                return dblAmount;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);

                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Escapes text for a single-quoted SQL literal by doubling backslashes and single quotes:
        /// a'b becomes a''b and a\b becomes a\\b. Null is returned unchanged.
        /// </summary>
        private static string SqlText(string sValue)
        {
            if (sValue == null)
                return sValue;

            return sValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns the value as an invariant-culture integer literal when it parses as a long.
        /// Otherwise, including for null or empty input, it returns NULL, so "42" gives 42 and
        /// "abc" gives NULL.
        /// </summary>
        private static string SqlNumber(string sValue)
        {
            long lValue;
            if (long.TryParse(sValue, out lValue))
                return lValue.ToString(System.Globalization.CultureInfo.InvariantCulture);

            return "NULL";
        }
        #endregion

        #region properties
        /// <summary>
        /// Creates the Accounts helper lazily on the same connection. On later calls it copies this
        /// instance's current Transaction to the helper, so both keep working in the same
        /// transaction after it changes.
        /// </summary>
        public Accounts Accounts
        {
            get
            {
                if (mclsAccounts == null)
                    mclsAccounts = new Accounts(this._conDb, this.Transaction);
                else
                    mclsAccounts.Transaction = this.Transaction;

                return mclsAccounts;
            }
        }
        #endregion

       
    }
}
