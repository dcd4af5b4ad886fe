using System;
using System.Data;

using ZallaFen;
using static ZallaFen.DataHandler;
using static ZallaFen.DataTypes;
using static ZallaFen.ExHandler;

namespace ZenlaVik.Tables
{    
    /// <summary>
    /// An handler class for accessing the database table tblInstruments.
    /// </summary>
    public class Instruments : TableHandlerDb
    {
        #region Members

        /// <summary>
        /// Created on first use by the Constants property and then reused, so the handler lives as
        /// long as this instance.
        /// </summary>
        private Constants mclsConstants = null;
        /// <summary>
        /// Created on first use by the Attachments property; the same handler serves every later
        /// call.
        /// </summary>
        private FileAttachments mclsAttachments = null;

        #endregion

        #region Constructor and initialization

        /// <summary>
        /// Constructor for initialising the instrument database table handler class.
        /// </summary>
        public Instruments(IDbConnection conDb)
            : base(conDb)
        {
            //Initialize the base class with tablename and fieldnames
            Init();
        }

        /// <summary>
        /// Constructor for initialising the  instrument database table handler class.
        /// </summary>
        /// <param name="conDb">Instance of database connection handler.</param>
        /// <param name="transaction">Instance of database transaction handler.</param>
        public Instruments(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {            
            //Initialize the base class with tablename and fieldnames
            Init();
        }

        /// <summary>
        /// Runs from both constructors, so anything set here applies whether or not a transaction
        /// was passed in.
        /// </summary>
        private void Init()
        {
            // Set the tablename and column names
            Init("tblInstruments");
            // Menu identifier for this table, set right after the base Init so the handler always
            // carries it.
            msMenuId = "mnuDatas_Instruments";
        }
        #endregion

        #region Accessors and Properties

        #region Properties for accessing table fields

        /// <summary>
        /// ID
        /// </summary>
        public object ID
        {
            get { return FieldValGet("ID"); }
            set { FieldValSet("ID", value); }
        }

        /// <summary>
        /// DescriptionLine1
        /// </summary>
        public object DescriptionLine1
        {
            get { return FieldValGet("DescriptionLine1"); }
            set { FieldValSet("DescriptionLine1", value); }
        }

        /// <summary>
        /// DescriptionLine2
        /// </summary>
        public object DescriptionLine2
        {
            get { return FieldValGet("DescriptionLine2"); }
            set { FieldValSet("DescriptionLine2", value); }
        }

        /// <summary>
        /// DateOfBuying
        /// </summary>
        public object DateOfBuying
        {
            get { return FieldValGet("DateOfBuying"); }
            set { FieldValSet("DateOfBuying", value); }
        }

        /// <summary>
        /// GuaranteeUntil
        /// </summary>
        public object GuaranteeUntil
        {
            get { return FieldValGet("GuaranteeUntil"); }
            set { FieldValSet("GuaranteeUntil", value); }
        }

        /// <summary>
        /// FreeTextField1
        /// </summary>
        public object FreeTextField1
        {
            get { return FieldValGet("FreeTextField1"); }
            set { FieldValSet("FreeTextField1", value); }
        }

        /// <summary>
        /// FreeTextField2
        /// </summary>
        public object FreeTextField2
        {
            get { return FieldValGet("FreeTextField2"); }
            set { FieldValSet("FreeTextField2", value); }
        }

        /// <summary>
        /// FreeTextField3
        /// </summary>
        public object FreeTextField3
        {
            get { return FieldValGet("FreeTextField3"); }
            set { FieldValSet("FreeTextField3", value); }
        }

        /// <summary>
        /// FreeTextField4
        /// </summary>
        public object FreeTextField4
        {
            get { return FieldValGet("FreeTextField4"); }
            set { FieldValSet("FreeTextField4", value); }
        }

        /// <summary>
        /// FreeTextField5
        /// </summary>
        public object FreeTextField5
        {
            get { return FieldValGet("FreeTextField5"); }
            set { FieldValSet("FreeTextField5", value); }
        }

        /// <summary>
        /// IdSupplier
        /// </summary>
        public object IdSupplier
        {
            get { return FieldValGet("IdSupplier"); }
            set { FieldValSet("IdSupplier", value); }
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
        /// SerialNumber
        /// </summary>
        public object SerialNumber
        {
            get { return FieldValGet("SerialNumber"); }
            set { FieldValSet("SerialNumber", value); }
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
        /// DescriptionDetails
        /// </summary>
        public object DescriptionDetails
        {
            get { return FieldValGet("DescriptionDetails"); }
            set { FieldValSet("DescriptionDetails", value); }
        }

        /// <summary>
        /// Producer
        /// </summary>
        public object Producer
        {
            get { return FieldValGet("Producer"); }
            set { FieldValSet("Producer", value); }
        }

        /// <summary>
        /// Supplier
        /// </summary>
        public object Supplier
        {
            get { return FieldValGet("Supplier"); }
            set { FieldValSet("Supplier", value); }
        }

        /// <summary>
        /// Type
        /// </summary>
        public object Type
        {
            get { return FieldValGet("Type"); }
            set { FieldValSet("Type", value); }
        }

        /// <summary>
        /// IdInstrumentType
        /// </summary>
        public object IdInstrumentType
        {
            get { return FieldValGet("IdInstrumentType"); }
            set { FieldValSet("IdInstrumentType", value); }
        }
        /// <summary>
        /// Lazily creates the attachment handler on the current connection and transaction; on
        /// later calls it takes this instance's current transaction again, so attachment work joins
        /// whatever transaction is active now.
        /// </summary>
        public FileAttachments Attachments
        {
            get { 
                if (mclsAttachments == null)
                {
                    mclsAttachments = new FileAttachments(_conDb, Transaction);
                }
                else
                {
                    mclsAttachments.Transaction = Transaction;
                }
                return mclsAttachments; 
            }
        }
        /// <summary>
        /// Lazily creates the constants handler; on later calls it takes this instance's current
        /// transaction, so both handlers stay on the same transaction.
        /// </summary>
        public Constants Constants
        {
            get
            {
                if (mclsConstants == null)
                {
                    mclsConstants = new Constants(_conDb, Transaction);
                }
                else
                {
                    mclsConstants.Transaction = Transaction;
                }
                return mclsConstants;
            }
        }
        #endregion

        #endregion


        #region Database table relevant methods

        /// <summary>
        /// Add empty record.
        /// </summary>
        public override void Add()
        {
            // A null id adds a record with no key, so the ID check and the duplicate check are
            // left until Update.
            Add((string)null);
        }

        /// <summary>
        /// Add empty record.
        /// </summary>
        /// <param name="id">ID number of instrument.</param>
        public void Add(string id)
        {
            // The add permission is checked before anything else, so a caller without it never
            // gets a new record.
            CheckPermission("MENU_A1");
            // Only a given id is checked here; a null id is checked later by Update.
            if (id != null)
            {
                // Throw exception when key doesn't fit.
                CheckId(id, enuExHandling.ThrowException);

                // Throw exception when key allready exists.
                if (Exists(id, enuExHandling.IgnoreException))
                {
                    // Stops before base.Add so no half-made record is left behind when the key is
                    // taken.
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, id);
                }
            }

            // base.Add runs first and the ID is set after it, so the new id goes into the fresh
            // record.
            base.Add();
            ID = id;
        }

        /// <summary>
        /// The ID must be a string40 value of length 1 to 15. With ReturnFalse a bad id gives
        /// false; with ThrowException the error is passed on.
        /// </summary>
        public bool CheckId(object id, enuExHandling onEx)
        {
            try
            {
                // The inner call always throws, so every rule break ends in the catch, where onEx
                // decides what the caller gets.
                DataHandler.CheckValue(id, enuPeldaTix.TypeString, 1, 15, enuExHandling.ThrowException, "ID");
                return true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
        }
        /// <summary>
        /// Makes a new record with newID and copies every field that is not a primary key, so only
        /// the key differs from this record.
        /// </summary>
        public void Copy(string newID)
        {
            try
            {
                CheckPermission("MENU_A1");

                // The target uses this instance's connection and transaction, so the copy commits
                // or rolls back together with the caller's work.
                Instruments clsTarget = new Instruments(Connection, Transaction);

                // Add checks the new ID and throws if it already exists, before any field is
                // copied.
                clsTarget.Add(newID);
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Key fields are skipped so the target keeps newID and not the source record's
                    // ID.
                    if (_arrFields[i].PrimaryKey == false)
                    {
                        clsTarget.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                    }
                }
                clsTarget.Update();
            }
            catch (Exception ex)
            {
                // Errors are raised again to the caller; the finally block still clears the
                // command first.
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }
        /// <summary>
        /// Deletes a record. Throws exception in case of fail.
        /// </summary>
        public override bool Delete(bool dialog)
        {
            // Delete needs its own permission, which is checked before looking at attachments.
            CheckPermission("MENU_A3");

            // Check whether there are attachments to be deleted.
            if (Attachments.Exists(Tablename, "", ID.ToString(), enuExHandling.IgnoreException))
            {
                _clsExHandler.ThrowException(enuMsgNoPs.CantDeleteItem, Attachments.Tablename);
            }

            // Runs only when the permission check passed and no attachments were found.
            return base.Delete(dialog);
        }

        public override void Edit()
        {
            // Edit needs its own permission, separate from the ones for add and delete.
            CheckPermission("MENU_A2");
            base.Edit();
        }

        /// <summary>
        /// Checks the ID and inserts or updates the record.
        /// </summary>
        public override void Update()
        {
            // Check value
            CheckId(ID, enuExHandling.ThrowException);

            // Check for uniqueness
            if ((EditMode == enuEditModes.EditModeAdd) && Exists(ID.ToString(), enuExHandling.IgnoreException))
            {
                _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, ID);
            }
            // Runs only when the ID passed both checks.
            base.Update();
        }
        #endregion
        
        #region Movement related

        /// <summary>
        /// Returns the total hours from all movements.
        /// </summary>
        public double TotalTimeFromMovement_h(string idInstrument)
        {
            try
            {
                string sSQL = "SELECT ";
                // Access gives the raw date difference in days, and the other branch counts the
                // minutes and divides them by a day's 1440; both are then multiplied by 24 to give hours.
                if (mDatabaseType == SupportedDatabases.MSAccess)
                {
                    sSQL += "SUM(DateOfBookingEnd - DateOfBookingStart) as SumTime";
                }
                else
                {
                    sSQL += "SUM(DATEDIFF(minute, DateOfBookingStart, DateOfBookingEnd)) / 1440.0 AS SumTime";
                }
                sSQL += " FROM tblInstruments_Movements";
                if (idInstrument != null)
                {
                    // Single quotes are doubled so the ID stays one SQL string literal.
                    sSQL += " WHERE IdInstrument='" + idInstrument.Replace("'", "''") + "'";
                }
                Command.CommandText = sSQL;
                // The sum is in days, so 24 turns it into hours; 1.5 days gives 36 hours. An empty
                // table gives a null sum, which CDouble turns into a number.
                double time_h = 24 * DataHandler.CDouble(Command.ExecuteScalar());

                return time_h;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return 0;
            }
        }
        /// <summary>
        /// Returns the total hours from all movements.
        /// </summary>
        public double TotalTimeFromMovement_h(string idInstrument, DateTime datFrom)
        {
            // The period ends at the current time.
            return TotalTimeFromMovement_h(idInstrument, datFrom, DateTime.Now);
        }
        /// <summary>
        /// Returns the total hours from all bookings for a specific instrument within the period __date from__ __to__.
        /// </summary>
        public double TotalTimeFromMovement_h(string idInstrument, DateTime datFrom, DateTime datTo)
        {
            string sSQL;
            try
            {
                // IdInstrument
                // Each booking counts only with its part inside the period.
                string sFrom = DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType);
                string sTo = DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType);
                sSQL = "SELECT ";
                if (mDatabaseType == SupportedDatabases.MSAccess)
                {
                    sSQL += "SUM(IIf(DateOfBookingEnd > " + sTo + ", " + sTo + ", DateOfBookingEnd) - IIf(DateOfBookingStart < " + sFrom + ", " + sFrom + ", DateOfBookingStart)) as SumTime";
                }
                else
                {
                    sSQL += "SUM(DATEDIFF(minute, CASE WHEN DateOfBookingStart < " + sFrom + " THEN " + sFrom + " ELSE DateOfBookingStart END, CASE WHEN DateOfBookingEnd > " + sTo + " THEN " + sTo + " ELSE DateOfBookingEnd END)) / 1440.0 AS SumTime";
                }
                sSQL += " FROM tblInstruments_Movements";
                if (idInstrument != null)
                {
                    // The trailing AND joins the ID filter to the date condition appended below.
                    sSQL += " WHERE IdInstrument='" + idInstrument.Replace("'", "''") + "' AND ";
                }
                else
                {
                    // With no instrument given, the WHERE is still needed because the date
                    // condition always follows.
                    sSQL += " WHERE ";
                }
                // date
                sSQL += "((DateOfBookingStart >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType);
                sSQL += " AND DateOfBookingStart <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType) + ")";
                sSQL += " OR (DateOfBookingEnd >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType);
                sSQL += " AND DateOfBookingEnd <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType) + ")";
                sSQL += " OR (DateOfBookingStart <= " + sFrom + " AND DateOfBookingEnd >= " + sTo + "))";
                Command.CommandText = sSQL;
                double time_h = 24 * DataHandler.CDouble(Command.ExecuteScalar());

                return time_h;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return 0;
            }
        }
        /// <summary>
        /// Checks whether the instrument is currently free, in other words is not reserved by a movement.
        /// </summary>
        public bool IsInstrumentFree()
        {
            bool bResult = false;
            try
            {
                string sSQL = "SELECT Count(*) FROM tblInstruments_Movements WHERE ";
                // Uses the loaded record's ID, so a record must be current before this is called.
                sSQL += "IdInstrument='" + ID.ToString().Replace("'", "''") + "' AND ";
                // Built with the DateTime type so the time of day is part of the comparison,
                // unlike the period checks, which use Date.
                sSQL += "(DateOfBookingStart < " + DataHandler.CSqlVal(System.DateTime.Now, enuPeldaTix.TypeDateTime, mDatabaseType);
                sSQL += " AND DateOfBookingEnd > " + DataHandler.CSqlVal(System.DateTime.Now, enuPeldaTix.TypeDateTime, mDatabaseType) + ")";
                Command.CommandText = sSQL;
                if (DataHandler.CInt(Command.ExecuteScalar()) == 0)
                {
                    bResult = true;
                }
                return bResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                // On error the result stays false, so a failed query reports the instrument as not
                // free.
                return bResult;
            }
        }
        /// <summary>
        /// Checks whether the instrument is free within the period, in other words is not reserved by a movement.
        /// </summary>
        public bool IsInstrumentFree(DateTime datFrom, DateTime datTo)
        {
            // Uses the loaded record's ID.
            return IsInstrumentFree(ID.ToString(), datFrom, datTo);
        }
        /// <summary>
        /// Checks whether the instrument is free within the period, in other words is not reserved by a movement.
        /// </summary>
        public bool IsInstrumentFree(string idInstrument, DateTime datFrom, DateTime datTo)
        {
            bool bResult = false;
            try
            {
                string sSQL = "SELECT Count(*) FROM tblInstruments_Movements WHERE ";
                if (idInstrument != null)
                {
                    sSQL += "IdInstrument='" + idInstrument.Replace("'", "''") + "' AND ";
                }
                sSQL += "((DateOfBookingStart >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType);
                sSQL += " AND DateOfBookingStart <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType) + ")";
                sSQL += " OR (DateOfBookingEnd >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType);
                sSQL += " AND DateOfBookingEnd <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType) + ")";
                // A booking that encloses the whole period takes the instrument too.
                sSQL += " OR (DateOfBookingStart <= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType);
                sSQL += " AND DateOfBookingEnd >= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType) + "))";
                Command.CommandText = sSQL;
                if (DataHandler.CInt(Command.ExecuteScalar()) == 0)
                {
                    bResult = true;
                }
                return bResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                // On error the result stays false, so the instrument is reported as not free.
                return bResult;
            }
        }
        /// <summary>
        /// Returns the total booking count.
        /// </summary>
        public int BookingsCount(string idInstrument)
        {
            try
            {
                string sSQL = "SELECT Count(*) FROM tblInstruments_Movements";
                if (idInstrument != null)
                {
                    sSQL += " WHERE IdInstrument='" + idInstrument.Replace("'", "''") + "'";
                }
                Command.CommandText = sSQL;
                return DataHandler.CInt(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return 0;
            }
        }
        #endregion
    }
}
