/*
 * Wraps tblPrivacy_Documentation, which holds work entries for a privacy record: employee,
 * description, date and booking type. Init binds the table and marks WorkingDate as a date-time
 * field. Query joins employees and resolves the booking-type label with SQL that varies by
 * database dialect. QueryWorkingTimes reads the current row's IdAuto, finds linked records through
 * Relations and selects them with the working-times helper's base SELECT. Helper objects are
 * created lazily and re-pointed to this handler's transaction on each access.
 */
using System;
using System.Data;
// SD
using ZallaFen;
using static ZallaFen.DataTypes;
using ZallaFen.DBConnection;
using ZallaFen.Controls.IO;

namespace ZenlaVik.Tables
{
    public class Privacy_Documentation : TableHandlerDb
    {
        private Constants mclsConstants;
        #region Deklaration
        // Tables
        private Relations mclsRelations;
        /// <summary>
        /// Lazily created by WorkingTimes; supplies the base SELECT used by QueryWorkingTimes.
        /// </summary>
        private Employees_WorkingTimes mclsWorkingTimes;
        #endregion // Deklaration

        public Privacy_Documentation(IDbConnection conDb) : base (conDb) { Init(); }
		public Privacy_Documentation(IDbConnection conDb, IDbTransaction transaction) : base (conDb, transaction) { Init();}
        /// <summary>
        /// Binds the table first, then adjusts one field's metadata.
        /// </summary>
        private void Init()
        {
            Init("tblPrivacy_Documentation");
            int iX;
            // Looks up the WorkingDate slot in _arrFields and overrides its type code with
            // TypeDateTime; this depends on the field list that Init(tablename) just set up.
            iX = FieldIndex("WorkingDate");
            _arrFields[iX].TypeCode = enuPeldaTix.TypeDateTime;
        }

        #region Objekte
        public Relations Relations
        {
            get
            {
                // The helper is created on first use; afterwards only its Transaction is
                // refreshed, so it follows this handler's current transaction.
                if (this.mclsRelations == null) { this.mclsRelations = new Relations(this._conDb, this.Transaction); }
                else { this.mclsRelations.Transaction = Transaction; }
                return this.mclsRelations;
            }
        }
        
        public Employees_WorkingTimes WorkingTimes
        {
            get
            {
                if (this.mclsWorkingTimes == null) { this.mclsWorkingTimes = new Employees_WorkingTimes(this._conDb, this.Transaction); }
                else { this.mclsWorkingTimes.Transaction = Transaction; }
                return this.mclsWorkingTimes;
            }
        }
        
        public Constants Constants
        {
            get
            {
                if (mclsConstants == null) { mclsConstants = new Constants(_conDb, Transaction); }
                else { mclsConstants.Transaction = Transaction; }
                return mclsConstants;
            }
        }
        #endregion // Objekte

        #region Felder
        /// <summary>
        /// PrimaryKey
        /// </summary>
        public object IdAuto
        {
            // Read-only primary key; QueryWorkingTimes reads it from the current row.
            get { return this.FieldValGet("IdAuto"); }
        }
        public object IdAutoPrivacy
        {
            get { return this.FieldValGet("IdAutoPrivacy"); }
            set { this.FieldValSet("IdAutoPrivacy", value); }
        }
        public object IdEmployee
        {
            get { return this.FieldValGet("IdEmployee"); }
            set { this.FieldValSet("IdEmployee", value); }
        }
        public object WorkingDescription
        {
            get { return this.FieldValGet("WorkingDescription"); }
            set { this.FieldValSet("WorkingDescription", value); }
        }
        public object WorkingDate
        {
            get { return this.FieldValGet("WorkingDate"); }
            set { this.FieldValSet("WorkingDate", value); }
        }
        public object IdTypeOfBooking
        {
            get { return this.FieldValGet("IdTypeOfBooking"); }
            set { this.FieldValSet("IdTypeOfBooking", value); }
        }
        #endregion //Felder

        #region Querys
        /// <summary>
        /// Returns the documentation rows of one privacy record. Each row carries the employee
        /// fields, an Employee display name and a BookingType label; the label is the tblConstants
        /// row with Grouping 'PRIVDOC' and Nr = D.IdTypeOfBooking. The LEFT JOIN keeps entries that
        /// have no matching employee, and their employee columns come back NULL. On exception the
        /// handler acts per OnEx and null is returned.
        /// </summary>
        public DataTable Query(int IDAutoPrivacy, ExHandler.enuExHandling OnEx)
        {
            DataSet ds; IDataAdapter da; DataTable dt;
            try
            {
                string strSQL = "";
                // MySQL and MariaDB need CONCAT and an escaped Grouping column name; other
                // databases get + concatenation and the bare column name. For example, Surname "X"
                // and Forename "Y" give Employee "X Y" in both branches.
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    strSQL = "SELECT D.*, E.Shortcut, E.Forename, E.Surname,"
                    + "CONCAT(E.Surname,' ',E.Forename) AS Employee, "
                    + "(SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants." + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + "='PRIVDOC' AND tblConstants.Nr=D.IdTypeOfBooking) AS BookingType "
                    + " FROM tblPrivacy_Documentation AS D LEFT JOIN tblEmployees AS E ON D.IdEmployee = E.ID";
                }
                else
                {
                    strSQL = "SELECT D.*, E.Shortcut, E.Forename, E.Surname,"
                    + "(E.Surname + ' ' + E.Forename) AS Employee, "
                    + " (SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants.Grouping='PRIVDOC' AND tblConstants.Nr=D.IdTypeOfBooking) AS BookingType "
                    + " FROM tblPrivacy_Documentation AS D LEFT JOIN tblEmployees AS E ON D.IdEmployee = E.ID";
                }
                // The record filter is appended after either branch, so both dialects share it.
                strSQL += " WHERE D.IdAutoPrivacy=" + IDAutoPrivacy.ToString();
                ds = new DataSet(Tablename);
                da = SDDBConnection.GetAdapter(_conDb, this.Transaction, strSQL);
                da.Fill(ds);
                dt = ds.Tables[0];
                return dt;
            }
            catch (Exception ex) { this._clsExHandler.HandleException(ex, OnEx); return null; }
        }

        public int Count(int IDAutoPrivacy)
        {
            // Stays 0 if the count fails; the exception is passed on with IgnoreException.
            int iCount = 0;
            try
            {
                string strSQL = "SELECT Count(IdAuto) FROM " + Tablename + " AS D WHERE D.IdAutoPrivacy=" + IDAutoPrivacy.ToString();
                Command.CommandText = strSQL;
                iCount = DataHandler.CInt(Command.ExecuteScalar());
                return iCount;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
                return iCount;
            }
            finally { CommandClear(); }
        }

        /// <summary>
        /// Deletes all documentation rows of one privacy record in a single statement. The input is
        /// parsed as a long: "42" gives "WHERE IdAutoPrivacy=42", and a non-numeric value gives
        /// "IdAutoPrivacy=NULL", which under SQL comparison rules matches no row. Errors are shown
        /// as a message.
        /// </summary>
        public void DeleteX(string sIDAutoPrivacy)
        {
            try
            {
                long lIdAutoPrivacy;
                string sIdSql = long.TryParse(sIDAutoPrivacy, out lIdAutoPrivacy) ? lIdAutoPrivacy.ToString() : "NULL";
                Command.CommandText = "DELETE FROM " + Tablename + " WHERE IdAutoPrivacy=" + sIdSql;
                // Attached to the current transaction so the delete joins any surrounding unit of
                // work.
                Command.Transaction = Transaction;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
            finally { CommandClear(); }
        }

        /// <summary>
        /// Loads the working-time records linked to the current documentation row, the one whose
        /// IdAuto is loaded, not one chosen by the argument.
        /// </summary>
        public DataTable QueryWorkingTimes(int IDAutoDocumentation, ExHandler.enuExHandling OnEx)
        {
            string strSQL;
            DataSet ds;
            IDataAdapter da;
            DataTable dt;
            try
            {
                strSQL = WorkingTimes.SqlSelect;
                // Relation entries are looked up by source table tblPrivacy_Documentation, field
                // IdAuto and the current IdAuto. ThrowException makes a failure land in this
                // method's catch, where OnEx decides what happens.
                DataTable dtTmp = this.Relations.Query("tblPrivacy_Documentation", "IdAuto", DataHandler.CString(this.IdAuto),"","","", ExHandler.enuExHandling.ThrowException);
                // The TargetId values of those relations are turned into a string that is placed
                // directly after "WHERE IdAuto ", so it must carry the comparison itself.
                string strIn = SDTableHelper.SqlInString(dtTmp, "TargetId");

                // With no linked entries, the always-false "1=2" yields an empty table that still
                // has the selected columns, instead of returning every working-time row.
                if (!string.IsNullOrEmpty(strIn)){ strSQL = strSQL + " WHERE IdAuto " + strIn; }
                else {strSQL = strSQL + " WHERE 1=2 ";}

                ds = new DataSet(Tablename);
                da = SDDBConnection.GetAdapter(_conDb, this.Transaction, strSQL);
                da.Fill(ds);
                dt = ds.Tables[0];
                return dt;
            }
            catch (Exception ex) { this._clsExHandler.HandleException(ex, OnEx); return null; }
        }
        #endregion // Querys
    }
}
