using System;
using System.Data;

using ZallaFen;
using static ZallaFen.DataTypes;
using static ZallaFen.ExHandler;
using ZallaFen.DBConnection;
using static ZallaFen.DataHandler;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// An handler class for accessing the database table tblLogins.
    /// </summary>
    public class Logins : TableHandlerDb
    {
        #region Constructor and initialization

        /// <summary>
        /// Constructor for initialising the logins database table handler class.
        /// </summary>
        public Logins(IDbConnection conDb)
            : base(conDb)
        {
            //Initialize the base class with tablename and fieldnames
            Init();
        }

        /// <summary>
        /// Constructor for initialising the logins database table handler class.
        /// </summary>
        /// <param name="conDb">Instance of database connection handler.</param>
        /// <param name="transaction">Instance of database transaction handler.</param>
        public Logins(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {            
            //Initialize the base class with tablename and fieldnames
            Init();
        }

        /// <summary>
        /// Sets tablename and fieldnames.
        /// </summary>
        private void Init()
        {
            // Any error during setup is only shown to the user, so the constructor still finishes.
            try
            {
                // Set the tablename and column names
                Init("tblLogins");

                // Change type from standard type since not supported in all databases
                int j = FieldIndex("LoginTime");
                // DateTime is set explicitly here, replacing the type read from the table.
                _arrFields[j].TypeCode = enuPeldaTix.TypeDateTime;
                j = FieldIndex("LogoutTime");
                _arrFields[j].TypeCode = enuPeldaTix.TypeDateTime;
            }
            catch (Exception ex)
            {
                _clsExHandler.ShowException(ex);
            }
        }
        #endregion

        #region Accessors and Properties

        #region Properties for accessing table fields

        /// <summary>
        /// ComputerName
        /// </summary>
        public object ComputerName
        {
            get { return FieldValGet("ComputerName"); }
            set { FieldValSet("ComputerName", value); }
        }

        /// <summary>
        /// IdAuto
        /// </summary>
        public object IdAuto
        {
            // Read-only, because the database assigns the value.
            get { return FieldValGet("IdAuto"); }            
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
        /// LogoutTime
        /// </summary>
        public object LogoutTime
        {
            get { return FieldValGet("LogoutTime"); }
            set { FieldValSet("LogoutTime", value); }
        }

        /// <summary>
        /// LoginTime
        /// </summary>
        public object LoginTime
        {
            get { return FieldValGet("LoginTime"); }
            set { FieldValSet("LoginTime", value); }
        }

        /// <summary>
        /// IpAdress
        /// </summary>
        public object IpAdress
        {
            get { return FieldValGet("IpAdress"); }
            set { FieldValSet("IpAdress", value); }
        }

        /// <summary>
        /// Returns the number of allready logged in users.
        /// </summary>
        public int NumberOfLoggedInUsers
        {
            get
            {
                try
                {
                    // A login is counted while its LogoutTime is still null.
                    string sSQL = "SELECT COUNT(*) FROM " + Tablename + " WHERE LogoutTime IS NULL";
                    Command.CommandText = sSQL;
                    return DataHandler.CInt(Command.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                    return 0;
                }
                finally
                {
                    CommandClear();
                }
            }
        }
        #endregion

        #endregion

        #region Database table relevant methods

        /// <summary>
        /// Logs into Table
        /// </summary>
        /// <param name="idEmployee">Employee Id.</param>
        /// <param name="onEx">Exceptionhandling.</param>
        /// <returns>Max IdAuto if successful logged in.</returns>
        public int Login(string idEmployee, enuExHandling onEx)
        {
            try
            {
                Add();
                IdEmployee = idEmployee;
                DateTime dt = DateTime.Now;
                // The login time is stored as a culture-formatted string, so the column must
                // accept that form.
                LoginTime = dt.ToShortDateString() + " " + dt.ToLongTimeString();
                IpAdress = RoutinesWin32.IPAddress;
                ComputerName = System.Environment.MachineName;
                Update();

                // MaxId is read after Update, so it includes the row just inserted.
                return MaxId;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return 0;
            }
        }
        /// <summary>
        /// Deletes all logins, if the logintime is less than loginTimeLessThan.
        /// </summary>
        public void AutoLogout(object loginTimeLessThan)
        {
            // Errors are ignored on purpose, so this never throws and never shows a message.
            try
            {
                // A null argument deletes every login.
                string sSQL = "DELETE FROM " + Tablename;
                if (loginTimeLessThan != null)
                {
                    sSQL = "DELETE FROM " + Tablename + " WHERE LoginTime <" + DataHandler.CSqlDateTime(loginTimeLessThan, mDatabaseType);
                }
                Command.CommandText = sSQL;
                Command.ExecuteNonQuery();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Logs out from Table.
        /// </summary>
        /// <param name="onEx">Exceptionhandling.</param>
        /// <returns>True if successful logged out.</returns>
        public bool Logout(int idLogin, enuExHandling onEx)
        {
            try
            {
                // idLogin is an int, so it is appended as a number.
                Command.CommandText = "DELETE FROM " + Tablename + " WHERE IdAuto=" + idLogin;
                Command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
        }
        /// <summary>
        /// Logs out from Table.
        /// </summary>
        /// <param name="sEmployee">Employee Id.</param>
        /// <param name="onEx">Exceptionhandling.</param>
        /// <returns>True if successful logged out.</returns>
        public bool Logout(string sEmployee, enuExHandling onEx)
        {
            try
            {
                Command.CommandText = "DELETE FROM " + Tablename + " WHERE IdEmployee='" + 
                    (sEmployee ?? "").Replace("'", "''") + "'";
                Command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
        }
        /// <summary>
        /// Logs out from Table.
        /// </summary>
        /// <param name="sEmployee">Employee Id.</param>
        /// <param name="sIpAdress">Ip adress from login.</param>
        /// <param name="onEx">Exceptionhandling.</param>
        /// <returns>True if successful logged out.</returns>
        public bool Logout(string sEmployee, string sIpAdress, enuExHandling onEx)
        {
            try
            {
                Command.CommandText = "DELETE FROM " + Tablename + " WHERE IdEmployee='" +
                    (sEmployee ?? "").Replace("'", "''") + "' AND IpAdress='" + (sIpAdress ?? "").Replace("'", "''") + "'";
                Command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
        }
        /// <summary>
        /// Checks whether the user is logged in to the defined ip address.
        /// </summary>
        /// <param name="sIdEmployee">Employee Id.</param>
        /// <param name="sIpAdress">Ip adress from login.</param>
        public bool IsUsersLoggedIn(string sIdEmployee, string sIpAdress)
        {
            try
            {
                string sSQL = "SELECT COUNT(*) FROM " + Tablename + " WHERE IdEmployee='" +
                    (sIdEmployee ?? "").Replace("'", "''") + "' AND IpAdress='" + (sIpAdress ?? "").Replace("'", "''") + "'";
                Command.CommandText = sSQL;
                if (DataHandler.CInt(Command.ExecuteScalar()) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return false;
            }
            finally
            {
                CommandClear();
            }
        }
        /// <summary>
        /// Checks whether the user is logged in to any ip address.
        /// </summary>
        /// <param name="sIdEmployee">Employee Id.</param>
        public bool IsUsersLoggedIn(string sIdEmployee)
        {
            try
            {
                string sSQL = "SELECT COUNT(*) FROM " + Tablename + " WHERE IdEmployee='" +
                    (sIdEmployee ?? "").Replace("'", "''") + "'";
                Command.CommandText = sSQL;
                if (DataHandler.CInt(Command.ExecuteScalar()) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return false;
            }
            finally
            {
                CommandClear();
            }
        }
        /// <summary>
        /// Queries all (possible) logins.
        /// </summary>
        /// <param name="sIdEmployee">Id Employee for refining the result.</param>
        /// <param name="sIPAdress">IP adress from login for finement.</param>
        public DataTable Query(string sIdEmployee, string sIPAdress, enuExHandling OnEx)
        {
            try
            {
                string WHERE = "";
                string SELECT = "SELECT * FROM " + Tablename;

                // Where, employee
                if (!string.IsNullOrEmpty(sIdEmployee))
                {
                    WHERE = " WHERE IdEmployee='" + sIdEmployee.Replace("'", "''") + "'";
                }
                if (!string.IsNullOrEmpty(sIPAdress))
                {
                    if (string.IsNullOrEmpty(WHERE))
                    {
                        WHERE = " WHERE IpAdress='" + sIPAdress.Replace("'", "''") + "'";
                    }
                    else
                    {
                        WHERE += " AND IpAdress='" + sIPAdress.Replace("'", "''") + "'";
                    }
                }

                // Query            
                DataSet clsDs = new DataSet();
                IDataAdapter clsda = SDDBConnection.GetAdapter(_conDb, Transaction, SELECT + WHERE);
                clsda.Fill(clsDs);
                // For these two database types, if the first fill leaves the DataSet empty, it is
                // filled one more time.
                if (mDatabaseType == SupportedDatabases.MicrosoftSqlServer ||
                    mDatabaseType == SupportedDatabases.OleDb)
                {
                    if (clsDs.Tables.Count == 0)
                    {
                        clsda.Fill(clsDs);
                    }
                }
                // Throws if the DataSet still has no table; the catch then returns null.
                return clsDs.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }
        }
        #endregion
    }
}
