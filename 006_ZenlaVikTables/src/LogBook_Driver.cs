using System;
using System.Data;

using ZallaFen;
using static ZallaFen.DataTypes;
using static ZallaFen.ExHandler;
using static ZallaFen.DataHandler;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// An handler class for accessing the database table tblLogBook_Driver.
    /// </summary>
    public class LogBook_Driver : TableHandlerDb
    {
        #region Members
        /// <summary>
        /// Created on first use by the Constants property.
        /// </summary>
        private Constants mclsConstants = null;
        /// <summary>
        /// Created on first use by the Cars property.
        /// </summary>
        private Cars mclsCars = null;
        #endregion

        #region Constructor and initialization

        /// <summary>
        /// Constructor for initialising the table handler class.
        /// </summary>
        public LogBook_Driver(IDbConnection conDb)
            : base(conDb)
        {
            //Initialize the base class with tablename and fieldnames
            Init();
        }
        /// <summary>
        /// Constructor for initialising the table handler class.
        /// </summary>
        public LogBook_Driver(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            //Initialize the base class with tablename and fieldnames
            Init();
        }

        /// <summary>
        /// Marks IdAuto as the primary key and stores DateOfBooking as a date only.
        /// </summary>
        private void Init()
        {
            // Set the tablename and column names
            Init("tblLogBook_Driver");

            // Auto increment field
            int j = FieldIndex("IdAuto");
            _arrFields[j].PrimaryKey = true;

            // Date fields
            j = FieldIndex("DateOfBooking");
            // Date only, so any time of day is dropped when the value is stored.
            _arrFields[j].TypeCode = enuPeldaTix.TypeDate;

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
        /// DateOfBooking
        /// </summary>
        public object DateOfBooking
        {
            get { return FieldValGet("DateOfBooking"); }
            set { FieldValSet("DateOfBooking", value); }
        }

        /// <summary>
        /// StartValue
        /// </summary>
        public object StartValue
        {
            get { return FieldValGet("StartValue"); }
            set { FieldValSet("StartValue", value); }
        }

        /// <summary>
        /// EndValue
        /// </summary>
        public object EndValue
        {
            get { return FieldValGet("EndValue"); }
            set { FieldValSet("EndValue", value); }
        }

        /// <summary>
        /// Distance
        /// </summary>
        public object Distance
        {
            get { return FieldValGet("Distance"); }
            set { FieldValSet("Distance", value); }
        }

        /// <summary>
        /// IdEmployee
        /// </summary>
        public object IdEmployee
        {
            get { return FieldValGet("IdEmployee"); }
            set { FieldValSet("IdEmployee", value); }
        }

        /// <summary>
        /// IdType
        /// </summary>
        public object IdType
        {
            get { return FieldValGet("IdType"); }
            set { FieldValSet("IdType", value); }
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
        /// IdCompany
        /// </summary>
        public object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            set { FieldValSet("IdCompany", value); }
        }

        /// <summary>
        /// SumBusiness
        /// </summary>
        public object SumBusiness
        {
            get { return FieldValGet("SumBusiness"); }
            set { FieldValSet("SumBusiness", value); }
        }

        /// <summary>
        /// PartPrivate
        /// </summary>
        public object PartPrivate
        {
            get { return FieldValGet("PartPrivate"); }
            set { FieldValSet("PartPrivate", value); }
        }

        /// <summary>
        /// IdCar
        /// </summary>
        public object IdCar
        {
            get { return FieldValGet("IdCar"); }
            set { FieldValSet("IdCar", value); }
        }
        /// <summary>
        /// EndValue of the row with the highest IdAuto, meaning the last inserted entry, not the
        /// latest DateOfBooking. On error it shows a message box and returns 0.
        /// </summary>
        public double LastEndValue 
        { 
            get
            {
                double db = 0;
                try
                {
                    // MaxId is a number, so it is appended without quotes.
                    Command.CommandText = "SELECT EndValue FROM " + Tablename + " WHERE IdAuto=" + MaxId.ToString();
                    db = DataHandler.CDouble(Command.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                }
                // Runs on both the normal path and the error path.
                CommandClear();
                return db;
            }
        }
        /// <summary>
        /// Takes this instance's current transaction on every access.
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
        /// The Cars handler is created in this instance's current transaction and takes it again
        /// on every access.
        /// </summary>
        public Cars Cars
        {
            get
            {
                if (mclsCars == null)
                {
                    mclsCars = new Cars(_conDb, Transaction);
                }
                mclsCars.Transaction = Transaction;
                return mclsCars;
            }
        }
        #endregion

        #endregion

    }
}
