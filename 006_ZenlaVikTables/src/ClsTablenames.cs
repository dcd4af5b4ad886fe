namespace ZenlaVik.Tables
{
    /// <summary>Values that the tables share.</summary>
    public static class ClsTablenames
    {
        /// <summary>
        /// The side a voucher is booked on (tblVouchers.TypeOfBooking): Process books invoices as
        /// Debet and credit advices as Credit; 0 means not booked.
        /// </summary>
        public enum enuTypeOfBooking
        {
            Debet = 1,
            Credit = 2,
        }
    }
}
