using System;

namespace ZallaFen
{
    /// <summary>
    /// Helper class to parse Tomra barcode.
    /// </summary>
    public class TomraBarcode
    {
        #region Private Variables

         string _originalBarcode = "";
         string _prefix = "";
         string _StoreId = "";
         string _SetupID = "";
         string _ReferenceId = "";
         string _DepositValue = "";

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a helper class for a Tomra barcode
        /// </summary>
        /// <param name="barcode">Barcode to be parsed</param>
        public TomraBarcode(string barcode)
        {
            // The barcode is kept as a string; the parts below are taken from fixed positions.
            _originalBarcode = DataHandler.CString(barcode);

            // init barcode
            this.SplitBarcode();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the Prefix of Barcode
        /// </summary>
        public string Prefix
        {
            get { return _prefix; }
        }

        /// <summary>
        /// Gets the StoreID of Barcode
        /// </summary>
        public string StoreId
        {
            get { return _StoreId; }
        }

        /// <summary>
        /// Gets the SetupID of Barcode
        /// </summary>
        public string SetupId
        {
            get { return _SetupID; }
        }

        /// <summary>
        /// Gets the ReferenceId of Barcode
        /// </summary>
        public string ReferenceId
        {
            get { return _ReferenceId; }
        }

        /// <summary>
        /// Gets the deposit value of Barcode in Euro
        /// </summary>
        public double DepositValue
        {
            get
            {
                double dRes = 0;

                if (DataHandler.CInt(_DepositValue) > 0)
                {
                    dRes = Math.Round(DataHandler.CDouble(_DepositValue) / 100, 2);
                }

                return dRes;
            }
        }

        /// <summary>
        /// Gets a value, whether barcode is valid
        /// </summary>
        public bool IsValidBarcode
        {
            get
            {
                bool bRes = false;
                // Validity is checked only by length; the content itself is not examined.
                if (_originalBarcode.Length == 24)
                {
                    bRes = true;
                }

                return bRes;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Splits a valid barcode into its parts
        /// </summary>
        private void SplitBarcode()
        {
            if (this.IsValidBarcode == true)
            {
                // Layout of the 24 characters: prefix 4, store 7, setup 1, reference 6, deposit in
                // cents 6 (4+7+1+6+6 = 24).
                _prefix = _originalBarcode.Substring(0, 4);
                _StoreId = _originalBarcode.Substring(4, 7);
                _SetupID = _originalBarcode.Substring(11, 1);
                _ReferenceId = _originalBarcode.Substring(12, 6);
                // An invalid barcode leaves every part empty and DepositValue at 0.
                _DepositValue = _originalBarcode.Substring(18, 6);
            }
        }


        #endregion
    }
}
