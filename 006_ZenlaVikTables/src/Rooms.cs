/*
 * Manages room records in tblRooms and answers booking questions about them from tblRooms_Booking.
 * Add, Edit, Delete and Copy check a permission first; Add and Update validate the ID through
 * CheckId and refuse an ID that is already stored, and Delete refuses while file attachments point
 * to the room. TotalTimeFromMovement_h sums booked time in hours, clipped to a period when one is
 * given, and IsRoomFree counts bookings that overlap the present moment or a period. The
 * Attachments and Constants helpers are created once and then follow this object's connection and
 * current transaction.
 */
using System;
using System.Data;
using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Lagerplätze
    /// </summary>
    public class Rooms : ZallaFen.TableHandlerDb
    {
        #region Private Variables

        /// <summary>
        /// Created on first access through the Constants getter and kept for the life of this
        /// object.
        /// </summary>
        private Constants mclsConstants;
        /// <summary>
        /// Created on first access through Attachments; Delete uses it to look for files still
        /// attached to the room.
        /// </summary>
        private FileAttachments mclsAttachments;
        #endregion //Private Variables

        #region Constructors

        /// <summary>
        /// Klasa für new komutu ile birlikte kullanılır.
        /// </summary>
        public Rooms(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        /// <summary>
        /// Klasa für new komutu ile birlikte kullanılır.
        /// </summary>
        public Rooms(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }



        /// <summary>
        /// Binds the handler to tblRooms and stores the menu id in msMenuId; both constructors call
        /// this.
        /// </summary>
        private void Init()
        {
            Init("tblRooms");
            msMenuId = "mnuDatas_Rooms";
        }

        /// <summary>
        /// Doubles single quotes for use inside quoted SQL literals, e.g. it's becomes it''s; null
        /// stays null and concatenates as nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion //Constructors

        #region Shortcuts
        /// <summary>
        /// The ID is given by the caller, through Add(id) or this setter, not generated; Update
        /// checks it before every save.
        /// </summary>
        public object ID
        {
            get
            {
                return FieldValGet("ID");
            }
            set
            {
                FieldValSet("ID", value);
            }
        }
        public object DescriptionLine1
        {
            get
            {
                return FieldValGet("DescriptionLine1");
            }
            set
            {
                FieldValSet("DescriptionLine1", value);
            }
        }
        public object DescriptionLine2
        {
            get
            {
                return FieldValGet("DescriptionLine2");
            }
            set
            {
                FieldValSet("DescriptionLine2", value);
            }
        }
        public object FreeTextField1
        {
            get
            {
                return FieldValGet("FreeTextField1");
            }
            set
            {
                FieldValSet("FreeTextField1", value);
            }
        }
        public object FreeTextField2
        {
            get
            {
                return FieldValGet("FreeTextField2");
            }
            set
            {
                FieldValSet("FreeTextField2", value);
            }
        }
        public object FreeTextField3
        {
            get
            {
                return FieldValGet("FreeTextField3");
            }
            set
            {
                FieldValSet("FreeTextField3", value);
            }
        }
        public object FreeTextField4
        {
            get
            {
                return FieldValGet("FreeTextField4");
            }
            set
            {
                FieldValSet("FreeTextField4", value);
            }
        }
        public object FreeTextField5
        {
            get
            {
                return FieldValGet("FreeTextField5");
            }
            set
            {
                FieldValSet("FreeTextField5", value);
            }
        }
        public object IdCompany
        {
            get
            {
                return FieldValGet("IdCompany");
            }
            set
            {
                FieldValSet("IdCompany", value);
            }
        }
        public object LastUser
        {
            get
            {
                return FieldValGet("LastUser");
            }
            set
            {
                FieldValSet("LastUser", value);
            }
        }
        public object LastUpdated
        {
            get
            {
                return FieldValGet("LastUpdated");
            }
            set
            {
                FieldValSet("LastUpdated", value);
            }
        }
        public object DescriptionDetails
        {
            get
            {
                return FieldValGet("DescriptionDetails");
            }
            set
            {
                FieldValSet("DescriptionDetails", value);
            }
        }
        public object IdRoomType
        {
            get
            {
                return FieldValGet("IdRoomType");
            }
            set
            {
                FieldValSet("IdRoomType", value);
            }
        }
        public object IdAdress
        {
            get
            {
                return FieldValGet("IdAdress");
            }
            set
            {
                FieldValSet("IdAdress", value);
            }
        }
        public object SquareMeters
        {
            get
            {
                return FieldValGet("SquareMeters");
            }
            set
            {
                FieldValSet("SquareMeters", value);
            }
        }
        public object WallSquareMeters
        {
            get
            {
                return FieldValGet("WallSquareMeters");
            }
            set
            {
                FieldValSet("WallSquareMeters", value);
            }
        }
        public object SetupTimeInMinutes
        {
            get
            {
                return FieldValGet("SetupTimeInMinutes");
            }
            set
            {
                FieldValSet("SetupTimeInMinutes", value);
            }
        }


        /// <summary>
        /// Attachments-Klasse
        /// </summary>
        public FileAttachments Attachments
        {
            // On the first call the helper is built with the current transaction; later calls only
            // reassign the transaction, so attachment queries always run in the one this object
            // holds now.
            get
            {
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
        /// Constants-Getter 
        /// </summary>
        public Constants Constants
        {
            // Same pattern as Attachments: built once, then its transaction is set again on each
            // access.
            get
            {
                if (mclsConstants == null)
                {
                    mclsConstants = new Constants(_conDb, this.Transaction);
                }
                else
                {
                    mclsConstants.Transaction = this.Transaction;
                }
                return mclsConstants;
            }
        }

        #endregion //shortcuts

        #region Public Functions

        /// <summary>
        /// Plain Add starts a record without an ID; one must be set before Update, which validates
        /// it.
        /// </summary>
        public override void Add()
        {
            this.Add(null);
        }
        /// <summary>
        /// Checks permission MENU_A1 first. With a non-null id it validates the format, throwing on
        /// a bad one, and throws RecordAlreadyExists when a room with that id is already stored.
        /// </summary>
        public void Add(string id)
        {
            this.CheckPermission("MENU_A1");
            if (id != null)
            {
                CheckId(id, ExHandler.enuExHandling.ThrowException);
                if (this.Exists(id, ExHandler.enuExHandling.IgnoreException))
                {
                    _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, ID);
                }
            }
            // ID is written after base.Add, so the new record starts with the given id, or with
            // null when none was passed.
            base.Add();
            ID = id;
        }

        /// <summary>
        /// Accepts a string of 1 to 15 characters. CheckValue is told to throw on a bad value, and
        /// the catch hands that exception to onEx, so the caller chooses between an exception and a
        /// false result.
        /// </summary>
        public bool CheckId(object id, ZallaFen.ExHandler.enuExHandling onEx)
        {
            try
            {
                DataHandler.CheckValue(id, ZallaFen.DataTypes.enuPeldaTix.TypeString, 1, 15, ZallaFen.ExHandler.enuExHandling.ThrowException, "ID");
                return true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
        }
        /// <summary>
        /// Duplicates the current record under newID: a second Rooms on the same connection and
        /// transaction runs Add(newID), which checks permission, the id format and duplicates, then
        /// receives every field value not flagged as primary key and saves through its own Update.
        /// </summary>
        public void Copy(string newID)
        {
            try
            {
                this.CheckPermission("MENU_A1");
                Rooms clsX = new Rooms(this.Connection, this.Transaction);
                clsX.Add(newID);
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Key fields are skipped so the id set by Add(newID) is not overwritten with
                    // this record's id.
                    if (!_arrFields[i].PrimaryKey)
                    {
                        clsX.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                    }
                }
                clsX.Update();
            }
            catch (Exception ex)
            {
                // Any failure, a duplicate newID included, is rethrown through the handler.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                this.CommandClear();
            }
        }
        /// <summary>
        /// Needs permission MENU_A3. A room with any attachment row for this table and ID, whatever
        /// the field, cannot be deleted; the error names the attachments table.
        /// </summary>
        public override bool Delete(bool dialog)
        {
            this.CheckPermission("MENU_A3");
            if (this.Attachments.Exists(this.Tablename, "", ID.ToString(), ExHandler.enuExHandling.IgnoreException))
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.CantDeleteItem, this.Attachments.Tablename);
            }
            return base.Delete(dialog);
        }
        public override void Edit()
        {
            // Permission MENU_A2 is checked before the base class enters edit mode.
            CheckPermission("MENU_A2");
            base.Edit();
        }

        /// <summary>
        /// Validates the ID on every save. The duplicate check runs only in add mode, because on
        /// edit the row being saved already exists; it repeats the check in Add(id) since the ID
        /// can change between Add and Update.
        /// </summary>
        public override void Update()
        {
            CheckId(ID, ExHandler.enuExHandling.ThrowException);
            if (this.EditMode == TableHandler.enuEditModes.EditModeAdd && this.Exists(ID.ToString(), ExHandler.enuExHandling.IgnoreException))
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, ID);
            }
            base.Update();
        }

        /// <summary>
        /// Gibt aufsummierte Zeit (in Stunden) wie lange benutzt oder ausgebucht, je nach Status-Kennzeichen
        /// </summary>
        /// <param name="idRoom">wenn nicht angegeben, dann von allen zusammen</param>
        /// <returns>Stunden</returns>
        public double TotalTimeFromMovement_h(string idRoom)
        {
            try
            {
                string sql = "SELECT ";
                // In Access, subtracting two dates gives days as a fraction, e.g. 6 hours give
                // 0.25. The other branch counts minutes and divides them by a day's 1440, so a
                // booking from 22:00 to 02:00 the next day counts as 4 h in both.
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sql += "SUM(DateOfBookingEnd - DateOfBookingStart) as SumTime";
                }
                else
                {
                    sql += "SUM(DATEDIFF(minute, DateOfBookingStart, DateOfBookingEnd)) / 1440.0 AS SumTime";
                }
                sql += " FROM tblRooms_Booking";
                if (idRoom != null)
                {
                    sql += " WHERE IdRoom='" + SqlText(idRoom) + "'";
                }
                Command.CommandText = sql;
                // The sum comes in days, e.g. 0.25, and times 24 gives hours, here 6. With idRoom
                // null every booking of every room is summed; on error the message is shown and 0
                // returned.
                return DataHandler.CDouble(Command.ExecuteScalar()) * 24; //Tag in Stunden umrechnen
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return 0;
            }
        }
        /// <summary>
        /// Gibt aufsummierte Zeit (in Stunden) wie lange benutzt oder ausgebucht, je nach Status-Kennzeichen
        /// </summary>
        /// <param name="idRoom">wenn nicht angegeben, dann von allen zusammen</param>
        /// <param name="datFrom">wenn angegeben, dann ab diesem Datum</param>
        /// <returns>Stunden</returns>
        public double TotalTimeFromMovement_h(string idRoom, DateTime datFrom)
        {
            // The period runs from datFrom up to the moment of the call.
            return TotalTimeFromMovement_h(idRoom, datFrom, DateTime.Now);
        }
        /// <summary>
        /// Gibt aufsummierte Zeit (in Stunden) wie lange benutzt oder ausgebucht, je nach Status-Kennzeichen
        /// </summary>
        /// <param name="idRoom">wenn nicht angegeben, dann von allen zusammen</param>
        /// <param name="datFrom">wenn angegeben, dann ab diesem Datum</param>
        /// <param name="datTo">wenn angegeben, dann bis zu diesem Datum</param>
        /// <returns>Stunden</returns>
        public double TotalTimeFromMovement_h(string idRoom, DateTime datFrom, DateTime datTo)
        {
            try
            {
                // Each booking counts only with its part inside the period.
                string sFrom = DataHandler.CSqlVal(datFrom, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType);
                // Both bounds become SQL date literals with milliseconds in the format of the
                // current database type and are reused in the clipping and in the filter.
                string sTo = DataHandler.CSqlVal(datTo, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType);
                string sql = "SELECT ";
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // Each booking is clipped to the period: its end is cut back to sTo and its
                    // start raised to sFrom. Example with period 08:00–12:00 and booking
                    // 06:00–10:00: 10:00 minus 08:00 is 120 minutes, 120 / 1440 = 0.0833 days,
                    // times 24 gives 2 h.
                    sql += "SUM(IIf(DateOfBookingEnd > " + sTo + ", " + sTo + ", DateOfBookingEnd) - IIf(DateOfBookingStart < " + sFrom + ", " + sFrom + ", DateOfBookingStart)) as SumTime";
                }
                else
                {
                    // Same clipping with CASE; dividing the minutes by 1440.0 rather than 1440
                    // keeps the fraction, so a booking of part of a day does not count as zero.
                    sql += "SUM(DATEDIFF(minute, CASE WHEN DateOfBookingStart < " + sFrom + " THEN " + sFrom + " ELSE DateOfBookingStart END, CASE WHEN DateOfBookingEnd > " + sTo + " THEN " + sTo + " ELSE DateOfBookingEnd END)) / 1440.0 AS SumTime";
                }
                sql += " FROM tblRooms_Booking";
                if (idRoom != null)
                {
                    // The trailing AND lets the overlap condition follow directly; with idRoom
                    // null the condition alone forms the WHERE clause and all rooms are summed.
                    sql += " WHERE IdRoom='" + SqlText(idRoom) + "' AND ";
                }
                else
                {
                    sql += " WHERE ";
                }
                // A booking counts when its start or its end lies within the period, both bounds
                // inclusive, or when it starts before and ends after the period.
                sql += "((DateOfBookingStart >= " + DataHandler.CSqlVal(datFrom, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType)
                 + " AND DateOfBookingStart <= " + DataHandler.CSqlVal(datTo, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType) + ")"
                + " OR (DateOfBookingEnd >= " + DataHandler.CSqlVal(datFrom, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType)
                + " AND DateOfBookingEnd <= " + DataHandler.CSqlVal(datTo, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType)
                 + ") OR (DateOfBookingStart <= " + sFrom + " AND DateOfBookingEnd >= " + sTo + "))";

                Command.CommandText = sql;
                return DataHandler.CDouble(Command.ExecuteScalar()) * 24; //Tag in Stunden umrechnen
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return 0;
            }
        }
        /// <summary>
        /// Prüft ob dieser Raum noch Beschäftigt ist
        /// </summary>
        /// <returns>false wenn noch nicht beendet</returns>
        public bool IsRoomFree()
        {
            // Starts false, so an error path reports the room as not free.
            bool IsAvailable = false;
            string sql;
            int iCount;
            try
            {
                sql = "SELECT Count(*) FROM tblRooms_Booking WHERE ";
                // Uses the ID of the loaded record, so a room must be read before this call.
                sql += "IdRoom='" + SqlText(ID.ToString()) + "' AND ";
                // Strict comparisons: a booking counts as running only when it began before now
                // and ends after now, so one that ends exactly now leaves the room free.
                sql += "(DateOfBookingStart < " + DataHandler.CSqlVal(System.DateTime.Now, DataTypes.enuPeldaTix.TypeDateTime, mDatabaseType);
                sql += " AND DateOfBookingEnd > " + DataHandler.CSqlVal(System.DateTime.Now, DataTypes.enuPeldaTix.TypeDateTime, mDatabaseType) + ")";

                Command.CommandText = sql;
                iCount = DataHandler.CInt(Command.ExecuteScalar());
                if (iCount == 0)
                {
                    IsAvailable = true;
                }
                return IsAvailable;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return IsAvailable;
            }
        }
        /// <summary>
        /// Prüft, ob eingegebene Raum in der Zeitraum frei ist oder nicht
        /// </summary>
        /// <param name="datFrom">Anfangsdatum</param>
        /// <param name="datTo">Ende Datum</param>
        /// <returns>True oder false</returns>
        public bool IsRoomFree(DateTime datFrom, DateTime datTo)
        {
            // Checks the room of the loaded record.
            return IsRoomFree(ID.ToString(), datFrom, datTo);
        }
        /// <summary>
        /// Prüft, ob eingegebene Raum in der Zeitraum frei ist oder nicht
        /// </summary>
        /// <param name="idRoom">Raum ID</param>
        /// <param name="datFrom">Anfangsdatum</param>
        /// <param name="datTo">Ende Datum</param>
        /// <returns>True oder false</returns>
        public bool IsRoomFree(string idRoom, DateTime datFrom, DateTime datTo)
        {
            // Starts false, so a failed query reports the room as not free.
            bool IsAvailable = false;
            string sql;
            int iCount;
            try
            {
                sql = "SELECT Count(*) FROM tblRooms_Booking";
                // With idRoom null every room is checked, and the result is true only when no
                // booking of any room touches the period.
                if (idRoom != null)
                {
                    sql += " WHERE IdRoom='" + SqlText(idRoom) + "' AND ";
                }
                else
                {
                    sql += " WHERE ";
                }
                // Same overlap rule as TotalTimeFromMovement_h: bookings with start or end inside
                // the period count, and so does a booking that encloses the whole period.
                sql += "((DateOfBookingStart >= " + DataHandler.CSqlVal(datFrom, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType);
                sql += " AND DateOfBookingStart <= " + DataHandler.CSqlVal(datTo, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType) + ")";
                // Bounds are inclusive: a booking 08:00–10:00 against a request 10:00–12:00 has
                // its end equal to datFrom, so it counts and the room is reported as not free.
                sql += " OR (DateOfBookingEnd >= " + DataHandler.CSqlVal(datFrom, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType);
                sql += " AND DateOfBookingEnd <= " + DataHandler.CSqlVal(datTo, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType);
                sql += ") OR (DateOfBookingStart <= " + DataHandler.CSqlVal(datFrom, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType);
                sql += " AND DateOfBookingEnd >= " + DataHandler.CSqlVal(datTo, DataTypes.enuPeldaTix.TypeDateTimeMs, mDatabaseType) + "))";

                Command.CommandText = sql;
                // Any count above zero means a booking touches the period.
                iCount = DataHandler.CInt(Command.ExecuteScalar());
                if (iCount == 0)
                {
                    IsAvailable = true;
                }
                return IsAvailable;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return IsAvailable;
            }
        }

        /// <summary>
        /// Gibt die Anzahl von Einträgen
        /// </summary>
        /// <param name="idRoom">ohne Parameter alle zusammen</param>
        /// <returns>Anzahl vom Tag bis jetzt</returns>
        public int BookingsCount(string idRoom)
        {
            // Counts all bookings of the room with no date filter, or of all rooms when idRoom is
            // null; on error it shows the message and returns 0.
            try
            {
                string sql = "SELECT Count(*) FROM tblRooms_Booking";
                if (idRoom != null)
                {
                    sql += " WHERE IdRoom='" + SqlText(idRoom) + "'";
                }

                Command.CommandText = sql;
                return DataHandler.CInt(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return 0;
            }
        }
        #endregion //Public Functions
    }
}
