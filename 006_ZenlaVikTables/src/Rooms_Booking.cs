/*
 * Holds one row of tblRooms_Booking, a booking of a room between DateOfBookingStart and
 * DateOfBookingEnd with references to an address, a company, a document and a status. Init adjusts
 * the field metadata after binding the table: IdAuto becomes the primary key and both dates are
 * typed as date-time values. IsCompletelyProcessed and IsPlanned turn their stored values into
 * bool. The Constants and Rooms helpers are created on first use and then share this object's
 * connection and current transaction.
 */
using System;
using System.Data;
using ZallaFen;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Buchungsjournale (Gebrauch vom Raum)
    /// </summary>
    public class Rooms_Booking : ZallaFen.TableHandlerDb
    {

        #region Private Variables

        /// <summary>
        /// Created by the Constants getter on first access and reused afterwards.
        /// </summary>
        private Constants mclsConstants;
        /// <summary>
        /// Created by the Rooms getter on first access; gives callers room methods such as
        /// IsRoomFree within this object's transaction.
        /// </summary>
        private Rooms mclsRooms;
        #endregion //Private Variables

        #region Constructors

        /// <summary>
        /// Klasa für new komutu ile birlikte kullanılır.
        /// </summary>
        public Rooms_Booking(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        /// <summary>
        /// Klasa für new komutu ile birlikte kullanılır.
        /// </summary>
        public Rooms_Booking(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }



        private void Init()
        {
            Init("tblRooms_Booking");
            // These overrides look fields up by name in _arrFields through FieldIndex and so come
            // after the table binding above.
            int iX = FieldIndex("IdAuto");
            // IdAuto is marked as the record's primary key; the class offers no setter for it.
            _arrFields[iX].PrimaryKey = true;
            iX = FieldIndex("DateOfBookingStart");
            // Both booking dates get the type code TypeDateTime, replacing the one the binding
            // gave them.
            _arrFields[iX].TypeCode = DataTypes.enuPeldaTix.TypeDateTime;
            iX = FieldIndex("DateOfBookingEnd");
            _arrFields[iX].TypeCode = DataTypes.enuPeldaTix.TypeDateTime;
        }

        #endregion //Constructors

        #region Shortcuts
        public object IdAuto
        {
            get
            {
                return FieldValGet("IdAuto");
            }
        }

        public object DateOfBookingStart
        {
            get
            {
                return FieldValGet("DateOfBookingStart");
            }
            set
            {
                FieldValSet("DateOfBookingStart", value);
            }
        }
        public object DateOfBookingEnd
        {
            get
            {
                return FieldValGet("DateOfBookingEnd");
            }
            set
            {
                FieldValSet("DateOfBookingEnd", value);
            }
        }
        public object IdRoom
        {
            get
            {
                return FieldValGet("IdRoom");
            }
            set
            {
                FieldValSet("IdRoom", value);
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
        public object Remark
        {
            get
            {
                return FieldValGet("Remark");
            }
            set
            {
                FieldValSet("Remark", value);
            }
        }
        public object ReferToIdCompany
        {
            get
            {
                return FieldValGet("ReferToIdCompany");
            }
            set
            {
                FieldValSet("ReferToIdCompany", value);
            }
        }
        public object ReferToIdDocType
        {
            get
            {
                return FieldValGet("ReferToIdDocType");
            }
            set
            {
                FieldValSet("ReferToIdDocType", value);
            }
        }
        public object ReferToIdDoc
        {
            get
            {
                return FieldValGet("ReferToIdDoc");
            }
            set
            {
                FieldValSet("ReferToIdDoc", value);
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
        public bool IsCompletelyProcessed
        {
            get
            {
                // The stored value goes through DataHandler.CBoolean, so the getter yields a bool;
                // the setter stores the bool as given.
                return DataHandler.CBoolean(FieldValGet("IsCompletelyProcessed"));
            }
            set
            {
                FieldValSet("IsCompletelyProcessed", value);
            }
        }
        public bool IsPlanned
        {
            get
            {
                // Same conversion as IsCompletelyProcessed.
                return DataHandler.CBoolean(FieldValGet("IsPlanned"));
            }
            set
            {
                FieldValSet("IsPlanned", value);
            }
        }
        public object IdStatus
        {
            get
            {
                return FieldValGet("IdStatus");
            }
            set
            {
                FieldValSet("IdStatus", value);
            }
        }

        /// <summary>
        /// Constants-Getter 
        /// </summary>
        public Constants Constants
        {
            get
            {
                // Created in the current transaction, which is set again on every access so it
                // always follows this object's current transaction.
                if (mclsConstants == null)
                {
                    mclsConstants = new Constants(_conDb, Transaction);
                }
                mclsConstants.Transaction = Transaction;
                return mclsConstants;
            }
        }
        /// <summary>
        /// Rooms-Getter
        /// </summary>
        public Rooms Rooms
        {
            get
            {
                // Created in the current transaction, which is set again on every access so room
                // queries run within this object's current transaction.
                if (mclsRooms == null)
                {
                    mclsRooms = new Rooms(_conDb, Transaction);
                }
                mclsRooms.Transaction = Transaction;
                return mclsRooms;
            }
        }


        #endregion
    }
}
