namespace ZenlaVik.Tables
{
    /// <summary>
    /// Kinds of vouchers, stored in tblVouchers.IdDocType. A voucher that Process makes from a
    /// document takes the document's type, so the kinds that come from documents carry the
    /// document's number (DocsMerchandise.cDocType*): the sums of Vouchers and Adress count
    /// invoices (30) and cash sales (45) and take off credit advices (35); purchases are supplier
    /// invoices (59). The cash book's own kinds and the debts have no document type and take
    /// numbers above the document types.
    /// </summary>
    public enum enuSDVoucherType
    {
        /// <summary>A voucher booked from an invoice.</summary>
        BookingVoucher = DocsMerchandise.cDocTypeInvoice,
        /// <summary>Cash out for a credit advice ("Kassaausgang (Gutschrift)").</summary>
        SalesVoucher = DocsMerchandise.cDocTypeCreditAdvice,
        /// <summary>Cash in from a cash sale ("Kassaeingang (Barverkauf)").</summary>
        SalesCashBookVoucher = DocsMerchandise.cDocTypeCashSale,
        /// <summary>Cash out for a purchase ("Kassaausgang").</summary>
        PurchaseVoucher = DocsMerchandise.cDocTypeSupplierInvoice,
        /// <summary>Cash in without a sale ("Kassaeingang").</summary>
        CashTakingVoucher = 110,
        /// <summary>A debt booked on an account.</summary>
        DebtAccount = 111,
        /// <summary>A debt booked on a cash account.</summary>
        DebtCashAccount = 112,
    }

    /// <summary>
    /// How a voucher was paid, stored in tblVouchers.TypeOfBooking beside the booking sides of
    /// ClsTablenames.enuTypeOfBooking (Debet 1, Credit 2); the cash box writes its payment type there.
    /// </summary>
    public enum enuSDVoucherBookingType
    {
        /// <summary>Paid in cash.</summary>
        BookCash = 3,
    }
}
