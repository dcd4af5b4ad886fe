/*
 * Manages privacy permission rows for three kinds of owner: addresses, contacts and employees. The
 * kind is stored in TypeOfContact as 0, 1 or 2. Query, Count and Delete first normalise the owner
 * ID with SqlId. They then filter by type and add a type-specific owner condition: address and
 * employee IDs are compared as quoted text, contact IDs as numbers. FillListPrivacy shows the
 * PRIVPERM constants in a checked list box, checking those the given owner has granted. Each enum
 * overload casts to int and forwards to the int version.
 */
using System;
using System.Data;
using System.Windows.Forms;
// SD
using ZallaFen;
using ZallaFen.DBConnection;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;

namespace ZenlaVik.Tables
{
    public class Privacy_Permissions : TableHandlerDb
    {
        /// <summary>
        /// Lazily created by the Constants property; null until first accessed.
        /// </summary>
        private Constants mclsConstants;
        #region enu...
        /// <summary>
        /// The numeric values match the TypeOfContact column and the 0/1/2 cases in every switch
        /// below.
        /// </summary>
        public enum enuTypeOfContact : int { Adress = 0, Contact = 1, Employee = 2 }
        #endregion // enu...

        public Privacy_Permissions(IDbConnection conDb) : base(conDb) { Init(); }
        public Privacy_Permissions(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction) { Init(); }
        private void Init()
        {
            Init("tblPrivacy_Permissions");
        }

        #region Objekte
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
        public object IdAuto
        {
            get { return this.FieldValGet("IdAuto"); }
        }
        public object IdAdress
        {
            get { return this.FieldValGet("IdAdress"); }
            set { this.FieldValSet("IdAdress", value); }
        }
        public object IdContact
        {
            get { return this.FieldValGet("IdContact"); }
            set { this.FieldValSet("IdContact", value); }
        }
        public object IdEmployee
        {
            get { return this.FieldValGet("IdEmployee"); }
            set { this.FieldValSet("IdEmployee", value); }
        }
        public object PrivacyId
        {
            get { return this.FieldValGet("PrivacyId"); }
            set { this.FieldValSet("PrivacyId", value); }
        }
        public object TypeOfContact
        {
            get { return this.FieldValGet("TypeOfContact"); }
            set { this.FieldValSet("TypeOfContact", value); }
        }
        public object Description
        {
            get { return this.FieldValGet("Description"); }
            set { this.FieldValSet("Description", value); }
        }
        public object IsChecked
        {
            get { return this.FieldValGet("IsChecked"); }
            set { this.FieldValSet("IsChecked", value); }
        }
        #endregion //Felder

        #region Querys

        /// <summary>
        /// Das DataTable wird mit den Datenschutz-Berechtigungen des angegebenen Kontakttyps gefüllt.
        /// </summary>
        /// <param name="sOrderBy">Reiehnfolge z.B. "Surname DESC" für Absteigend sortierung nach Feld Surname</param>
        /// <param name="OnEx">Soll im Exceptionfall eine Messagebox angezeigt werden 
        /// oder soll die Exceptionmeldung nur zurückgegeben werden</param>
        /// <returns></returns>
        public DataTable Query(string sID, enuTypeOfContact eTypeOfContact, string sOrderBy, ExHandler.enuExHandling OnEx)
        {
            return Query(sID, (int)eTypeOfContact, sOrderBy, OnEx);
        }
        /// <summary>
        /// Builds a SELECT over the permissions of one contact type. When an owner ID is given, it
        /// also joins the owner's table and exposes two name columns as Name1 and Name2. On
        /// exception the handler acts per OnEx and null is returned.
        /// </summary>
        public DataTable Query(string sID, int iTypeOfContact, string sOrderBy, ExHandler.enuExHandling OnEx)
        {
            string strSQL;
            string strWhere;
            DataSet ds;
            IDataAdapter da;
            DataTable dt;
            try
            {
                // The ID is normalised first, so contact IDs are numeric or "NULL" and text IDs
                // have their quotes escaped before they are concatenated.
                sID = SqlId(sID, iTypeOfContact);
                strSQL = "SELECT D.*, ";
                strWhere = " WHERE TypeOfContact=" + iTypeOfContact.ToString();
                // With an empty ID no join or owner filter is added, and every row of the type is
                // returned.
                if (!string.IsNullOrEmpty(sID))
                {
                    switch (iTypeOfContact)
                    {
                        case 0:
                            // Addresses contribute CompanyName1/2 and are matched on A.ID as
                            // quoted text.
                            strSQL += "A.CompanyName1 AS Name1, A.CompanyName2 AS Name2 FROM " + Tablename + " AS D INNER JOIN tblAdress AS A ON D.IdAdress = A.ID ";
                            strWhere += " AND D.IdAdress='" + sID + "'";
                            break;
                        case 1:
                            // Contacts are joined on IdAuto, not ID, and compared unquoted,
                            // relying on SqlId having produced a number or "NULL".
                            strSQL += "A.Forename AS Name1, A.Surname AS Name2 FROM " + Tablename + " AS D INNER JOIN tblAdress_Contacts AS A ON D.IdContact = A.IdAuto ";
                            strWhere += " AND D.IdContact=" + sID;
                            break;
                        case 2:
                            strSQL += "A.Forename AS Name1, A.Surname AS Name2 FROM " + Tablename + " AS D INNER JOIN tblEmployees AS A ON D.IdEmployee = A.ID ";
                            strWhere += " AND D.IdEmployee='" + sID + "'";
                            break;
                    }
                }
                // If no case appended a join, the select still ends in "SELECT D.*, ". It is
                // replaced by a plain select. For example, an empty ID with type 1 gives "SELECT
                // D.* FROM <Tablename> AS D  WHERE TypeOfContact=1". A type outside 0–2 takes the
                // same path.
                if (strSQL.EndsWith(", ")) { strSQL = "SELECT D.* FROM " + Tablename + " AS D "; }
                strSQL = strSQL + strWhere;
                // The sort text is appended verbatim; Name1 and Name2 exist only when the join
                // branch ran.
                if (!string.IsNullOrEmpty(sOrderBy)) { strSQL += " ORDER BY " + sOrderBy; }
                ds = new DataSet(Tablename);
                da = SDDBConnection.GetAdapter(_conDb, this.Transaction, strSQL);
                da.Fill(ds);
                dt = ds.Tables[0];
                return dt;
            }
            catch (Exception ex) { this._clsExHandler.HandleException(ex, OnEx); return null; }
        }

        /// <summary>
        /// Zählt die Datensätze des Kontakttyps, bei angegebener ID nur die Datensätze dieser ID.
        /// </summary>
        /// <returns>Gibt die Anzahl vorhandener  Datensätze zurück.</returns>
        public int Count(string sID, enuTypeOfContact eTypeOfContact)
        {
            return Count(sID, (int)eTypeOfContact);
        }
        /// <summary>
        /// Applies the same type and owner conditions as Query, without the join. Returns 0 if the
        /// count fails, and the exception is passed on with IgnoreException.
        /// </summary>
        public int Count(string sID, int iTypeOfContact)
        {
            int iCount = 0;
            string strSQL, strWhere;
            try
            {
                // Normalised exactly as in Query, so both methods match the same rows.
                sID = SqlId(sID, iTypeOfContact);
                strSQL = "SELECT Count(IdAuto) FROM " + Tablename + " AS D ";
                strWhere = "WHERE TypeOfContact=" + iTypeOfContact.ToString();
                if (!string.IsNullOrEmpty(sID))
                {
                    switch (iTypeOfContact)
                    {
                        case 0:
                            strWhere += " AND D.IdAdress='" + sID + "'";
                            break;
                        case 1:
                            strWhere += " AND D.IdContact=" + sID;
                            break;
                        case 2:
                            strWhere += " AND D.IdEmployee='" + sID + "'";
                            break;
                    }
                }
                Command.CommandText = strSQL + strWhere;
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

        #endregion // Querys

        #region Delete

        public void Delete(string sID, enuTypeOfContact eTypeOfContact)
        {
            Delete(sID, (int)eTypeOfContact);
        }

        /// <summary>
        /// Deletes the permissions of one type. With an owner ID, only that owner's rows go; with
        /// an empty or null ID, every row of the type is deleted. Errors are shown as a message and
        /// not rethrown.
        /// </summary>
        public void Delete(string sID, int iTypeOfContact)
        {
            string strSQL;
            try
            {
                sID = SqlId(sID, iTypeOfContact);
                strSQL = "DELETE FROM " + Tablename + " WHERE TypeOfContact=" + iTypeOfContact.ToString();
                // This check sees the normalised value. SqlId returns empty input unchanged, so an
                // empty ID still reaches the type-wide delete.
                if (!string.IsNullOrEmpty(sID))
                {
                    switch (iTypeOfContact)
                    {
                        case 0:
                            strSQL += " AND IdAdress='" + sID + "'";
                            break;
                        case 1:
                            strSQL += " AND IdContact=" + sID;
                            break;
                        case 2:
                            strSQL += " AND IdEmployee='" + sID + "'";
                            break;
                    }
                }
                Command.CommandText = strSQL;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
            finally { CommandClear(); }
        }

        #endregion // Delete

        #region Sonstiges
        public void FillListPrivacy(SDCheckedListBoxControl ctlX, string sID, enuTypeOfContact eTypeOfContact)
        {
            FillListPrivacy(ctlX, sID, (int)eTypeOfContact);
        }
        /// <summary>
        /// Refills the list with one item per tblConstants row of Grouping 'PRIVPERM', ordered by
        /// Nr. Each item is checked when the owner has a permission row for that constant with
        /// IsChecked true. BeginUpdate is paired with EndUpdate in the finally block.
        /// </summary>
        public void FillListPrivacy(SDCheckedListBoxControl ctlX, string sID, int iTypeOfContact)
        {
            SDCheckedListBoxItem chk;
            CheckState csChecked;
            string sqlStr;
            IDataReader rs;
            try
            {
                ctlX.BeginUpdate();
                // The old items are cleared before the query runs, so on error the list is left
                // empty.
                ctlX.Items.Clear();
                sID = SqlId(sID, iTypeOfContact);
                switch (iTypeOfContact)
                {
                    case 0: // Adress
                        // Each constant gets three correlated subqueries that take the first
                        // matching permission row's IdAuto, IsChecked and Description (as Tag).
                        // With duplicate rows for one owner and constant, only one of them is
                        // used.
                        sqlStr = "SELECT C.*, (SELECT TOP 1 R.IdAuto FROM tblPrivacy_Permissions R WHERE R.IdAdress='" + sID + "' AND C.Nr = R.PrivacyId) AS IdAuto, "
                        + "(SELECT TOP 1 R.IsChecked FROM tblPrivacy_Permissions R WHERE R.IdAdress='" + sID + "' AND C.Nr = R.PrivacyId) AS IsChecked, "
                        + "(SELECT TOP 1 R.Description FROM tblPrivacy_Permissions R WHERE R.IdAdress='" + sID + "' AND C.Nr = R.PrivacyId) AS Tag "
                        + "FROM tblConstants C WHERE C.Grouping='PRIVPERM' ORDER BY C.Nr ASC";
                        // MySQL and MariaDB use LIMIT 1 instead of TOP 1 and an escaped Grouping
                        // column. They also cast IsChecked to an unsigned integer, giving the
                        // boolean conversion below a number to read.
                        if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql || this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                        {
                            sqlStr = "SELECT C.*, "
                            + "(SELECT R.IdAuto FROM tblPrivacy_Permissions R WHERE R.IdAdress='" + sID + "' AND C.Nr = R.PrivacyId LIMIT 1) AS IdAuto, "
                            + "CAST((SELECT R.IsChecked FROM tblPrivacy_Permissions R WHERE R.IdAdress='" + sID + "' AND C.Nr = R.PrivacyId LIMIT 1) AS UNSIGNED INTEGER) AS IsChecked,  "
                            + "(SELECT R.Description FROM tblPrivacy_Permissions R WHERE R.IdAdress='" + sID + "' AND C.Nr = R.PrivacyId LIMIT 1) AS Tag "
                            + "FROM tblConstants C WHERE C." + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) + "='PRIVPERM' ORDER BY C.Nr ASC";
                        }
                        break;
                    case 1: // Contact
                        // An empty contact ID becomes the literal NULL so the unquoted comparison
                        // stays valid SQL. "R.IdContact=NULL" matches nothing, so every item comes
                        // out unchecked.
                        if (string.IsNullOrEmpty(sID)) { sID = "NULL"; }
                        sqlStr = "SELECT C.*, (SELECT TOP 1 R.IdAuto FROM tblPrivacy_Permissions R WHERE R.IdContact=" + sID + " AND C.Nr = R.PrivacyId) AS IdAuto, "
                        + "(SELECT TOP 1 R.IsChecked FROM tblPrivacy_Permissions R WHERE R.IdContact=" + sID + " AND C.Nr = R.PrivacyId) AS IsChecked, "
                        + "(SELECT TOP 1 R.Description FROM tblPrivacy_Permissions R WHERE R.IdContact=" + sID + " AND C.Nr = R.PrivacyId) AS Tag "
                        + "FROM tblConstants C WHERE C.Grouping='PRIVPERM' ORDER BY C.Nr ASC";
                        if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql || this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                        {
                            sqlStr = "SELECT C.*, "
                               + "(SELECT R.IdAuto FROM tblPrivacy_Permissions R WHERE R.IdContact=" + sID + " AND C.Nr = R.PrivacyId LIMIT 1) AS IdAuto, "
                               + "CAST((SELECT R.IsChecked FROM tblPrivacy_Permissions R WHERE R.IdContact=" + sID + " AND C.Nr = R.PrivacyId LIMIT 1) AS UNSIGNED INTEGER) AS IsChecked, "
                               + "(SELECT R.Description FROM tblPrivacy_Permissions R WHERE R.IdContact=" + sID + " AND C.Nr = R.PrivacyId LIMIT 1) AS Tag "
                               + "FROM tblConstants C WHERE C." + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) + "='PRIVPERM' ORDER BY C.Nr ASC";
                        }
                        break;
                    case 2: // Employee
                        // Employee IDs are quoted like address IDs; an empty ID here produces
                        // "R.IdEmployee=''".
                        sqlStr = "SELECT C.*, (SELECT TOP 1 R.IdAuto FROM tblPrivacy_Permissions R WHERE R.IdEmployee='" + sID + "' AND C.Nr = R.PrivacyId) AS IdAuto, "
                        + "(SELECT TOP 1 R.IsChecked FROM tblPrivacy_Permissions R WHERE R.IdEmployee='" + sID + "' AND C.Nr = R.PrivacyId) AS IsChecked, "
                        + "(SELECT TOP 1 R.Description FROM tblPrivacy_Permissions R WHERE R.IdEmployee='" + sID + "' AND C.Nr = R.PrivacyId) AS Tag "
                        + "FROM tblConstants C WHERE C.Grouping='PRIVPERM' ORDER BY C.Nr ASC";
                        if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql || this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                        {
                            sqlStr = "SELECT C.*, "
                           + "(SELECT R.IdAuto FROM tblPrivacy_Permissions R WHERE R.IdEmployee='" + sID + "' AND C.Nr = R.PrivacyId LIMIT 1) AS IdAuto, "
                           + "CAST((SELECT R.IsChecked FROM tblPrivacy_Permissions R WHERE R.IdEmployee='" + sID + "' AND C.Nr = R.PrivacyId LIMIT 1) AS UNSIGNED INTEGER) AS IsChecked, "
                           + "(SELECT R.Description FROM tblPrivacy_Permissions R WHERE R.IdEmployee='" + sID + "' AND C.Nr = R.PrivacyId LIMIT 1) AS Tag "
                           + "FROM tblConstants C WHERE C." + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) + "='PRIVPERM' ORDER BY C.Nr ASC";
                        }
                        break;
                    // An unknown type leaves the command text empty instead of building a query.
                    default:
                        sqlStr = "";
                        break;
                }

                Command.CommandText = sqlStr;
                rs = Command.ExecuteReader();
                while (rs.Read())
                {
                    // An item is checked only if a permission row exists (IdAuto not NULL) and its
                    // IsChecked converts to true. A row with IsChecked 0, or no row at all, both
                    // give Unchecked.
                    csChecked = CheckState.Unchecked;
                    if (Convert.IsDBNull(rs["IdAuto"]) == false)
                    {
                        if (DataHandler.CBoolean(rs["IsChecked"]) == true)
                        {
                            csChecked = CheckState.Checked;
                        }
                    }
                    // Value is the constant's Nr, text its Lettering, and the tag carries the
                    // permission's Description converted with CString.
                    chk = new SDCheckedListBoxItem(rs["Nr"].ToString(), rs["Lettering"].ToString(), csChecked, true, DataHandler.CString(rs["Tag"]));
                    ctlX.Items.Add(chk);
                }
                // The reader is closed before the finally block clears the shared command.
                rs.Close();
                rs.Dispose();
                // EndUpdate runs in the finally block, so the control also leaves update mode on error.
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                // The return still runs the finally block, so EndUpdate and CommandClear happen on
                // the error path as well.
                return;
            }
            finally { ctlX.EndUpdate(); CommandClear(); }
        }
        /// <summary>
        /// Copies the current row of an open reader into a ParamString, one entry per column, keyed
        /// by column name; the reader must already be positioned on a row.
        /// </summary>
        private static ParamString CDataReader2ParamString(IDataReader rs)
        {
            ParamString pcRecord = new ParamString("");
            for (int iField = 0; iField < rs.FieldCount; iField++)
            {
                pcRecord.SetValue(rs.GetName(iField), rs[iField]);
            }
            return pcRecord;
        }
        /// <summary>
        /// Prepares an owner ID for concatenation into SQL. Contact IDs (type 1) are parsed as
        /// long: "17" stays "17", "x" becomes "NULL". Other types have single quotes doubled, so
        /// "O'N" becomes "O''N". On MySQL and MariaDB backslashes are also doubled, because those
        /// databases treat a backslash in a string literal as an escape.
        /// </summary>
        private string SqlId(string sID, int iTypeOfContact)
        {
            // Null or empty is returned unchanged so callers can still detect the no-ID case with
            // IsNullOrEmpty.
            if (string.IsNullOrEmpty(sID)) { return sID; }
            if (iTypeOfContact == 1)
            {
                long lID;
                return long.TryParse(sID, out lID) ? lID.ToString() : "NULL";
            }
            string sResult = sID.Replace("'", "''");
            if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql || this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB) { sResult = sResult.Replace("\\", "\\\\"); }
            return sResult;
        }
        #endregion // Sonstiges
    }
}
