using System;
using System.Data;

using ZallaFen;
using static ZallaFen.DataTypes;
using static ZallaFen.TableHandler;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// An handler class for accessing the database table tblInstruments_Movements.
    /// </summary>
    public class Instruments_Movements : TableHandlerDb
    {
        #region Members
        /// <summary>
        /// Created on first use by the Constants property.
        /// </summary>
        private Constants mclsConstants = null;
        /// <summary>
        /// Created on first use by the Instruments property.
        /// </summary>
        private Instruments mclsInstruments = null;
        #endregion

        #region Constructor and initialization

        /// <summary>
        /// Constructor for initialising the table handler class.
        /// </summary>
        public Instruments_Movements(IDbConnection conDb)
            : base(conDb)
        {
            //Initialize the base class with tablename and fieldnames
            Init();
        }
        /// <summary>
        /// Constructor for initialising the table handler class.
        /// </summary>
        /// <param name="conDb">Instance of database connection handler.</param>
        /// <param name="transaction">Instance of database transaction handler.</param>
        public Instruments_Movements(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            //Initialize the base class with tablename and fieldnames
            Init();
        }

        /// <summary>
        /// Marks IdAuto as the primary key and sets both booking dates to DateTime so their time of
        /// day is kept.
        /// </summary>
        private void Init()
        {
            // Set the tablename and column names
            Init("tblInstruments_Movements");

            // Auto increment field
            int j = FieldIndex("IdAuto");
            // FieldIndex is used without a check, so renaming this column breaks the setup.
            _arrFields[j].PrimaryKey = true;

            // Date fields
            j = FieldIndex("DateOfBookingStart");
            // Full DateTime is needed because IsInstrumentFree() compares against the current
            // time.
            _arrFields[j].TypeCode = enuPeldaTix.TypeDateTime;

            j = FieldIndex("DateOfBookingEnd");
            _arrFields[j].TypeCode = enuPeldaTix.TypeDateTime;

        }
        #endregion

        #region Accessors and Properties

        #region Auto function

        /// <summary>
        /// Auto Id, primary key.(On insert AutoId = 0).
        /// </summary>
        public new object IdAuto
        {
            // Read-only, because the database assigns the value.
            get { return FieldValGet("IdAuto"); }
        }

        #endregion

        #region Properties for accessing table fields

        /// <summary>
        /// DateOfBookingStart
        /// </summary>
        public object DateOfBookingStart
        {
            get { return FieldValGet("DateOfBookingStart"); }
            set { FieldValSet("DateOfBookingStart", value); }
        }

        /// <summary>
        /// IdCompany
        /// </summary>
        public object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            set { FieldValSet("IdCompany", value); }
        }

        /// <summary>
        /// IdDocType
        /// </summary>
        public object IdDocType
        {
            get { return FieldValGet("IdDocType"); }
            set { FieldValSet("IdDocType", value); }
        }

        /// <summary>
        /// IdDoc
        /// </summary>
        public object IdDoc
        {
            get { return FieldValGet("IdDoc"); }
            set { FieldValSet("IdDoc", value); }
        }

        /// <summary>
        /// IsObject
        /// </summary>
        public object IsObject
        {
            get { return FieldValGet("IsObject"); }
            set { FieldValSet("IsObject", value); }
        }

        /// <summary>
        /// DateOfBookingEnd
        /// </summary>
        public object DateOfBookingEnd
        {
            get { return FieldValGet("DateOfBookingEnd"); }
            set { FieldValSet("DateOfBookingEnd", value); }
        }

        /// <summary>
        /// IdInstrument
        /// </summary>
        public object IdInstrument
        {
            get { return FieldValGet("IdInstrument"); }
            set { FieldValSet("IdInstrument", value); }
        }

        /// <summary>
        /// Remark
        /// </summary>
        public object Remark
        {
            get { return FieldValGet("Remark"); }
            set { FieldValSet("Remark", value); }
        }

        /// <summary>
        /// ReferToIdCompany
        /// </summary>
        public object ReferToIdCompany
        {
            get { return FieldValGet("ReferToIdCompany"); }
            set { FieldValSet("ReferToIdCompany", value); }
        }

        /// <summary>
        /// ReferToIdDocType
        /// </summary>
        public object ReferToIdDocType
        {
            get { return FieldValGet("ReferToIdDocType"); }
            set { FieldValSet("ReferToIdDocType", value); }
        }

        /// <summary>
        /// ReferToIdDoc
        /// </summary>
        public object ReferToIdDoc
        {
            get { return FieldValGet("ReferToIdDoc"); }
            set { FieldValSet("ReferToIdDoc", value); }
        }

        /// <summary>
        /// LastUser
        /// </summary>
        public object LastUser
        {
            get { return FieldValGet("LastUser"); }
            set { FieldValSet("LastUser", value); }
        }

        /// <summary>
        /// LastUpdated
        /// </summary>
        public object LastUpdated
        {
            get { return FieldValGet("LastUpdated"); }
            set { FieldValSet("LastUpdated", value); }
        }

        /// <summary>
        /// IsCompletelyProcessed
        /// </summary>
        public bool IsCompletelyProcessed
        {
            // CBoolean turns the stored value into a bool for callers.
            get { return DataHandler.CBoolean(FieldValGet("IsCompletelyProcessed")); }
            set { FieldValSet("IsCompletelyProcessed", value); }
        }

        /// <summary>
        /// IsPlanned
        /// </summary>
        public bool IsPlanned
        {
            get { return DataHandler.CBoolean(FieldValGet("IsPlanned")); }
            set { FieldValSet("IsPlanned", value); }
        }

        /// <summary>
        /// IdStatus
        /// </summary>
        public object IdStatus
        {
            get { return FieldValGet("IdStatus"); }
            set { FieldValSet("IdStatus", value); }
        }

        /// <summary>
        /// IdAdress
        /// </summary>
        public object IdAdress
        {
            get { return FieldValGet("IdAdress"); }
            set { FieldValSet("IdAdress", value); }
        }
        /// <summary>
        /// Created in this instance's current transaction, then given it again on every call, so it
        /// always follows the current one.
        /// </summary>
        public Constants Constants
        {
            get
            {
                if (mclsConstants == null)
                {
                    mclsConstants = new Constants(_conDb, Transaction);
                }
                mclsConstants.Transaction = Transaction;
                return mclsConstants;
            }
        }
        /// <summary>
        /// The Instruments handler is created in this instance's current transaction and takes it
        /// again on every call.
        /// </summary>
        public Instruments Instruments
        {
            get
            {
                if (mclsInstruments == null)
                {
                    mclsInstruments = new Instruments(_conDb, Transaction);
                }
                mclsInstruments.Transaction = Transaction;
                return mclsInstruments;
            }
        }
        #endregion

        #endregion

    }
}
