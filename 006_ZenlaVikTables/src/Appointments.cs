/*
 * Maps the appointment table and its contact link table to record objects, and builds SQL for them
 * that differs between Access, SQL Server/Azure and the remaining database types. Appointments
 * reads and writes single appointment rows through the inherited field array, assembles list
 * queries with optional filters, finds due reminders, and links an appointment to a row in the
 * address history. Deleting an appointment first removes its contact rows through the Contacts
 * helper and then the appointment row, inside one transaction that the method opens and closes
 * only when none is active. The Contacts, Constants, Relations and Countries helpers are created
 * on first use and share this instance's connection; all but Countries also take its current
 * transaction. Text values are placed into SQL after quote escaping by SqlString, and numbers
 * after invariant formatting by SqlNumber.
 */
using System;
using System.Data;
using System.Globalization;
using ZallaFen;
using static ZallaFen.DataTypes;
using ZallaFen.DBConnection;
using System.Windows.Forms;
using SupportedDatabases = ZallaFen.DataHandler.SupportedDatabases;
using enuExHandling = ZallaFen.ExHandler.enuExHandling;
using enuMsgNoPs = ZallaFen.ExHandler.enuMsgNoPs;

namespace ZenlaVik.Tables
{
        /// <summary>
        /// Datenklasse für Tabelle Appointments (tblAppointments).
        /// </summary>
    public class Appointments:ZallaFen.TableHandlerDb
    {
        /// <summary>
        /// Helper instances created lazily by the matching properties below; each one is built on
        /// the same _conDb as this instance.
        /// </summary>
        private Countries mclsCountries;
        private Appointments_Contacts mclsContacts;
        private Constants mclsConstants;
        private Relations mclsRelations;

        /// <summary>
        /// Neue Instanz mit gewünschter Datenbankverbindung starten
        /// </summary>
        /// <param name="conDb">Datenbankverbindung (falls vorhanden)</param>
        public Appointments(IDbConnection conDb) : base(conDb)
        {
            // Both constructors end in Init, so every instance gets the same field type overrides
            // whichever connection and transaction were passed.
            Init();
        }

        /// <summary>
        /// Neue Instanz mit gewünschter Datenbankverbindung starten
        /// </summary>
        /// <param name="conDb">Datenbankverbindung (falls vorhanden)</param>
            /// <param name="transaction">Aktiver Transaktions-Zeiger</param>.
        public Appointments(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
        {
            Init();
        }

        /// <summary>
        /// Sets up the field list for tblAppointments and then overrides the type codes of three
        /// date fields. The overrides come after Init("tblAppointments") so that FieldIndex looks
        /// the names up in the fields of that table.
        /// </summary>
        private void Init()
        {
            // Tabelle und Felder initialisieren
            Init("tblAppointments");

            // Begins and Ends get the millisecond date-time code and Remind the plain date-time
            // code; the list and reminder queries compare these columns against DateTime.Now
            // formatted with TypeDateTimeMs.
            int intFNr = this.FieldIndex("Begins");
            this._arrFields[intFNr].TypeCode = enuPeldaTix.TypeDateTimeMs;
            intFNr = this.FieldIndex("Ends");
            this._arrFields[intFNr].TypeCode = enuPeldaTix.TypeDateTimeMs;
            intFNr = this.FieldIndex("Remind");
            this._arrFields[intFNr].TypeCode = enuPeldaTix.TypeDateTime;
        }

        /// <summary>
        /// Text für die Verwendung in einem SQL-Stringliteral maskieren
        /// </summary>
        internal static string SqlString(string value, SupportedDatabases databaseType)
        {
            // A null value yields an empty string, so it ends up as '' between the quotes that
            // every caller adds around the result.
            if (value == null)
            {
                return "";
            }
            // Single quotes are doubled for every database type: O'Brien becomes O''Brien, which
            // the SQL literal reads back as O'Brien.
            string sRtn = value.Replace("'", "''");
            // Backslashes are doubled only for MySql, because MySQL treats a backslash inside a
            // string literal as an escape character: C:\temp becomes C:\\temp. All other types,
            // MariaDB included, keep backslashes unchanged.
            if (databaseType == SupportedDatabases.MySql)
            {
                sRtn = sRtn.Replace("\\", "\\\\");
            }
            return sRtn;
        }

        /// <summary>
        /// Wert als numerisches SQL-Literal ausgeben
        /// </summary>
        private static string SqlNumber(object value)
        {
            // Parses and prints with the invariant culture, so the decimal separator is always a
            // point whatever the machine culture: "1.5" gives 1.5, where a German culture would
            // print 1,5, which SQL reads as two separate values. A non-numeric value throws from
            // Convert.ToDecimal; a null value becomes 0.
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Zugriff auf Kontakte zu Terminen
        /// </summary>
        public Appointments_Contacts Contacts
        {
            get
            {
                // Created on first access with the transaction active at that moment. On later
                // accesses the current Transaction is copied over, so a transaction opened
                // afterwards, as in Delete, also covers the contact statements.
                if (this.mclsContacts == null)
                {
                    this.mclsContacts = new Appointments_Contacts(this._conDb, this.Transaction);
                }
                else
                {
                    this.mclsContacts.Transaction = this.Transaction;
                }
                return this.mclsContacts;
            }
        }

        /// <summary>
        /// Zugriff auf Konstantenwerte
        /// </summary>
        public Constants Constants
        {
            get
            {
                // Same lazy pattern as Contacts: after creation the helper's transaction is
                // brought in line with this instance on each access.
                if (this.mclsConstants == null)
                {
                    this.mclsConstants = new Constants(this._conDb, this.Transaction);
                }
                else
                {
                    this.mclsConstants.Transaction = this.Transaction;
                }
                return this.mclsConstants;
            }
        }

        /// <summary>
        /// Zugriff auf  Länder
        /// </summary>
        public Countries Countries
        {
            get
            {
                // Countries is built with the connection alone; no transaction is passed here or
                // copied on later accesses.
                if (this.mclsCountries == null)
                {
                    this.mclsCountries = new Countries(this._conDb);
                }
                return this.mclsCountries;
            }
        }

        /// <summary>
        /// Zugriff auf Relationen
        /// </summary>
        public Relations Relations
        {
            get
            {
                // Same lazy pattern as Contacts, with the transaction copied over on each access
                // after the first.
                if (this.mclsRelations == null)
                {
                    this.mclsRelations = new Relations(this._conDb, this.Transaction);
                }
                else
                {
                    this.mclsRelations.Transaction = this.Transaction;
                }
                return this.mclsRelations;
            }
        }

        /// <summary>
        ///Version überschrieben - neue ID generieren
        /// </summary>
        public override void Add()
        {
            // After the inherited add, the key is set to a new GUID in string form, so the ID is
            // produced on the client rather than by the database.
            base.Add();

            // neue ID generieren
            this.ID = System.Guid.NewGuid().ToString();
            // Begins gets the current time, and Ends is read back from the Begins field. The new
            // appointment therefore has zero length until the caller changes either value.
            this.Begins = DateTime.Now;
            this.Ends = this.Begins;
        }


        /// <summary>
        ///Version überschrieben - Appointment löschen und Kontakte dazu vorher löschen
        /// </summary>
        /// <param name="dialog">Dialog-Abfrage vor Löschvorgang anstossen?</param>
        public override bool Delete(bool dialog)
        {
            // bBegin records whether this call opened the transaction. Only in that case does the
            // method commit, roll back and clear it, so a transaction owned by a caller is left
            // for that caller to finish.
            bool bBegin = false;
            try
            {
                DialogResult mdrRes;
                // With dialog set, the exception handler asks the user for confirmation, showing
                // the ID. Without it the deletion goes ahead as if Yes had been answered. Any
                // other answer returns false and leaves the database untouched.
                if (dialog== true)
                {
                    mdrRes = this._clsExHandler.DlgDeleteRecord(this.ID.ToString());
                }
                else
                {
                    mdrRes  = DialogResult.Yes;
                }


                if (mdrRes == DialogResult.Yes)
                {
                    // A transaction is opened only when none is active, so the contact rows and
                    // the appointment row are removed together or not at all.
                    if (this.Transaction == null)
                    {
                        this.Transaction = this._conDb.BeginTransaction();
                        bBegin = true;
                    }

                    // Zuerst die Kontakte löschen
                    this.Contacts.DeleteAll(this.ID.ToString());
                    
                    // The contact rows were deleted just before through the Contacts property,
                    // which also passes on the transaction set above. base.Delete then gets false
                    // so the user is not asked a second time; this order removes the rows that
                    // point at the appointment before the appointment itself.
                    base.Delete(false);
                    if (bBegin == true)
                    {
                        this.Transaction.Commit();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // On failure only a transaction opened here is rolled back. The handler is called
                // with ShowAndThrow, and the return false after it is reached only if the handler
                // returns.
                if (bBegin == true)
                {
                    this.Transaction.Rollback();
                }
                this._clsExHandler.HandleException(ex, enuExHandling.ShowAndThrow);
                return false;
            }
            finally
            {
                // The command is cleared on every path. Transaction is reset to null only when
                // this call set it, so later operations do not run inside a transaction that has
                // already been committed or rolled back.
                this.CommandClear();
                if (bBegin == true)
                {
                    this.Transaction = null;
                }
            }
        }


        /// <summary>
        /// Verlinkung des Termins mit dem Eintrag in der Historie.
        /// </summary>
        public bool SetActivityEntry(string sIdAdressHistory)
        {
            // Writes this appointment's ID into the IdAppointment column of one history row. An
            // empty history ID skips the update and still returns true.
            bool bBegin = false;
            bool bRtn;
            try
            {
                if (sIdAdressHistory != "")
                {
                    if (this.Transaction == null)
                    {
                        this.Transaction = this._conDb.BeginTransaction();
                        bBegin = true;
                    }
                    // Both IDs are quote-escaped by SqlString. With appointment ID A1 and history
                    // ID H7 the statement reads UPDATE tblAdress_History SET IdAppointment='A1'
                    // WHERE ID='H7'.
                    this.Command.CommandText = "UPDATE tblAdress_History SET IdAppointment='" + SqlString(this.ID.ToString(), this.mDatabaseType) + "' WHERE ID='" + SqlString(sIdAdressHistory, this.mDatabaseType) + "'";
                    this.Command.ExecuteNonQuery();
                    if (bBegin == true)
                    {
                        this.Transaction.Commit();
                    }
                }
                bRtn = true;
            }
            catch (Exception ex)
            {
                // As in Delete: rollback only for a transaction opened here, ShowAndThrow to the
                // handler, and false only if the handler returns.
                if (bBegin == true)
                {
                    this.Transaction.Rollback();
                }
                this._clsExHandler.HandleException(ex, enuExHandling.ShowAndThrow);
                bRtn = false;
            }
            finally
            {
                // Clearing the command and resetting a self-opened transaction happen whether or
                // not the update ran.
                this.CommandClear();
                if (bBegin == true)
                {
                    this.Transaction = null;
                }
            }
            return bRtn;
        }


        /// <summary>
        /// Datenbankabfrage: Welche Select-Anweisung wird zur Generierung einer DataTable benötigt.
        /// </summary>
        public string GetDataTableSelect(string sIdEmployee, string bOnlyUndischarged, string bExport, bool ShowAppointmentsFromEmployees, string bOnlyApproved, string bCompletelyProcessed, string sIdAppointmentType)
        {
            // Passes an empty address ID, so the full overload leaves out the address join and the
            // address filter.
            return this.GetDataTableSelect(sIdEmployee, "", bOnlyUndischarged, bExport, ShowAppointmentsFromEmployees, bOnlyApproved, bCompletelyProcessed, sIdAppointmentType);
        }
        /// <summary>
        /// Datenbankabfrage: Welche Select-Anweisung wird zur Generierung einer DataTable benötigt.
        /// </summary>
        public string GetDataTableSelect(string sIdEmployee, string sIdAdress, string bOnlyUndischarged, string bExport, bool ShowAppointmentsFromEmployees, string bOnlyApproved, string bCompletelyProcessed, string sIdAppointmentType)
        {
            // The method builds an inner query in selSql and collects conditions and sort order in
            // sWhere. Both are then wrapped as derived table A, so that AppointmentTypeText can be
            // added by a correlated subquery on tblConstants. With ShowAppointmentsFromEmployees
            // the inner query is grouped and its filters go into HAVING; otherwise it is a plain
            // select filtered with WHERE.
            string selSql = "";
            string sWhere = "" ;
            string selSqlFinal;
            string sEmployee = "";
            // AppointmentTypeText zusammenbauen
            string sAppointmentTypeText = "";
            // Each dialect converts AppointmentType to an integer with its own cast so it can be
            // compared with tblConstants.Nr. The column is first passed through
            // DataHandler.IsNullCondition with "0". Access and SQL Server/Azure join the employee
            // name parts with +, while all other types use CONCAT.
            switch (this.mDatabaseType)
            {
                case SupportedDatabases.MSAccess:
                    sAppointmentTypeText = sAppointmentTypeText + " (SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='APPCLASS' AND tblConstants.Nr=CLng(" + DataHandler.IsNullCondition("AppointmentType", "0", this.mDatabaseType) + ")) AS AppointmentTypeText ";
                    sEmployee = "(E.Surname + ' ' + E.Forename) ";
                    break;
                case SupportedDatabases.MicrosoftSqlServer:
                case SupportedDatabases.SqlAzure:
                    sAppointmentTypeText = sAppointmentTypeText + " (SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='APPCLASS' AND tblConstants.Nr=CONVERT(int, " + DataHandler.IsNullCondition("AppointmentType", "0", this.mDatabaseType) + ")) AS AppointmentTypeText ";
                    sEmployee = "(E.Surname + ' ' + E.Forename) ";
                    break;
                default:
                    sAppointmentTypeText = sAppointmentTypeText + " (SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='APPCLASS' AND tblConstants.Nr=CAST(" + DataHandler.IsNullCondition("AppointmentType", "0", this.mDatabaseType) + " as unsigned)) AS AppointmentTypeText ";
                    sEmployee = "CONCAT(E.Surname,' ',E.Forename) ";
                    break;
            }

            // Grouped mode: the contact table is always joined, so an appointment can match
            // through its own IdEmployee or through an employee listed as a contact. DISTINCT with
            // GROUP BY collapses identical rows that the join produces.
            if (ShowAppointmentsFromEmployees == true)
            {
                selSql = "SELECT DISTINCT ";
                // TOP 100 PERCENT is added for Access and SQL Server/Azure because the inner query
                // ends in ORDER BY inside a derived table, which SQL Server accepts only together
                // with TOP.
                switch (this.mDatabaseType)
                {
                    case SupportedDatabases.MSAccess:
                    case SupportedDatabases.MicrosoftSqlServer:
                    case SupportedDatabases.SqlAzure:
                        selSql = selSql + " TOP 100 PERCENT ";
                        break;
                }
                selSql = selSql + "T.ID, T.IdEmployee, C.IdEmployee AS CIdEmployee, T.Subject, T.Location, T.ReferToIdCompany, T.ReferToIdDocType, T.Begins, T.Ends, C.IdAdress, T.Export,T.ReferToIdDoc, T.Repeat, T.AppointmentType, T.IdOutlook, T.IsApproved, T.IsProcessed,";
                // Remark is cast to 100 characters in the select list, and the same expression is
                // repeated in GROUP BY below. A grouped query may only select expressions that
                // also appear in its GROUP BY.
                switch (this.mDatabaseType)
                {
                    case SupportedDatabases.MSAccess:
                        selSql = selSql + "T.Remark ";
                        break;
                    case SupportedDatabases.MicrosoftSqlServer:
                    case SupportedDatabases.SqlAzure:
                        selSql = selSql + "CONVERT(varchar(100), T.Remark) AS Remark ";
                        break;
                    default:
                        selSql = selSql + "CAST(T.Remark as char(100)) AS Remark ";
                        break;
                }
                selSql = selSql + ", " + sEmployee + "AS Employee ";
                selSql = selSql + " FROM (tblAppointments T LEFT JOIN tblAppointments_Contacts C ON T.ID=C.IdAppointment) LEFT JOIN tblEmployees AS E ON T.IdEmployee = E.ID ";

                // The GROUP BY list has to cover every selected column and every column that the
                // HAVING conditions built later refer to.
                selSql = selSql + " GROUP BY T.Begins, T.IdEmployee, C.IdEmployee, T.AppointmentType, T.ID, C.IdAdress,"; 
                selSql = selSql + "T.IdEmployee, T.Subject, T.Location, T.ReferToIdCompany, T.ReferToIdDocType, T.Begins, T.Ends, T.Export, T.ReferToIdDoc, T.Repeat, T.AppointmentType, T.IdOutlook, T.IsApproved, T.IsProcessed, ";
                selSql = selSql + sEmployee + ", ";
                switch (this.mDatabaseType)
                {
                    case SupportedDatabases.MSAccess:
                        selSql = selSql + "T.Remark ";
                        break;
                    case SupportedDatabases.MicrosoftSqlServer:
                    case SupportedDatabases.SqlAzure:
                        selSql = selSql + "CONVERT(varchar(100), T.Remark) ";
                        break;
                    default:
                        selSql = selSql + "CAST(T.Remark as char(100)) ";
                        break;
                }
                // Remind and C.IdEmployee are added to the grouping when the matching filters
                // below are applied, so that the HAVING conditions can refer to them.
                if (DataHandler.CString(bOnlyUndischarged) != "")
                {
                    selSql = selSql + ",T.Remind ";
                }
                if (sIdEmployee != "")
                {
                    selSql = selSql + ",C.IdEmployee ";
                }
            }
            else
            {
                // Plain mode: the contact table is joined only when an address ID is given,
                // because only then is C.IdAdress selected and filtered.
                selSql = "SELECT ";
                switch (this.mDatabaseType)
                {
                    case SupportedDatabases.MSAccess:
                    case SupportedDatabases.MicrosoftSqlServer:
                    case SupportedDatabases.SqlAzure:
                        selSql = selSql + " TOP 100 PERCENT ";
                        break;
                }
                if (DataHandler.CString(sIdAdress) != "")
                {
                    selSql = selSql + " C.IdAdress,";
                }
                selSql = selSql + " T.ID, T.IdEmployee, T.Subject, T.Location, " + sEmployee + "AS Employee, T.ReferToIdCompany, T.ReferToIdDocType, T.Begins, T.Ends, T.Remark, T.Export, T.ReferToIdDoc, T.Repeat, T.AppointmentType, T.IdOutlook, T.IsApproved, T.IsProcessed ";
                selSql = selSql + "FROM (tblAppointments T LEFT JOIN tblEmployees AS E ON T.IdEmployee = E.ID) ";
                if (DataHandler.CString(sIdAdress) != "")
                {
                    selSql = selSql + "LEFT JOIN tblAppointments_Contacts AS C ON T.ID = C.IdAppointment ";
                }
            }

            // The first CheckWhereHaving call always starts from an empty sWhere, so it yields "
            // WHERE " in plain mode and " HAVING " in grouped mode. Each later call appends " AND
            // ".
            if (ShowAppointmentsFromEmployees == false)
            {
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                // The employee filter has three cases. An empty value selects appointments with no
                // employee, whether empty or NULL. A value containing "IN (" is appended unchanged
                // after the column name, e.g. IN ('E1','E2') gives T.IdEmployee IN ('E1','E2').
                // Any other value is compared as an escaped string literal.
                if (sIdEmployee == "")
                {
                    sWhere = sWhere +"(T.IdEmployee='' OR T.IdEmployee IS NULL)";
                }
                else if (sIdEmployee.Contains("IN ("))
                {
                    sWhere = sWhere + "T.IdEmployee " + sIdEmployee;
                }
                else
                {
                    sWhere = sWhere + "T.IdEmployee='" + SqlString(sIdEmployee, this.mDatabaseType) + "'";
                }
            }
            else
            {
                // In grouped mode the same three cases also match the contact's employee: E1 gives
                // (T.IdEmployee='E1' OR C.IdEmployee='E1'). The IN fragment is inserted once for
                // each of the two columns.
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                if (sIdEmployee == "")
                {
                    sWhere = sWhere + "((T.IdEmployee='' OR T.IdEmployee IS NULL))";
                }
                else  if (sIdEmployee.Contains("IN ("))
                {
                    sWhere = sWhere + "(T.IdEmployee " + sIdEmployee + " OR C.IdEmployee " + sIdEmployee + ")";
                }
                else
                {
                    sWhere = sWhere + "(T.IdEmployee='" + SqlString(sIdEmployee, this.mDatabaseType) + "' OR C.IdEmployee='" + SqlString(sIdEmployee, this.mDatabaseType) + "')";
                }
            }


            // Each optional filter is added only when its argument is non-empty after
            // DataHandler.CString, so passing "" switches that filter off.
            if (DataHandler.CString(bOnlyUndischarged) != "")
            {
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                // Keeps appointments that begin after now, or whose reminder lies after now. Both
                // comparisons use the current time formatted with the millisecond type code.
                sWhere = sWhere + " (Begins > " + DataHandler.CSqlVal( DateTime.Now, enuPeldaTix.TypeDateTimeMs,this.mDatabaseType) + " OR Remind > " + DataHandler.CSqlVal( DateTime.Now, enuPeldaTix.TypeDateTimeMs,this.mDatabaseType) + ")";
            }
            if (DataHandler.CString(bExport) != "")
            {
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                // The export flag is turned into a boolean SQL literal by DataHandler.CSqlVal, in
                // the form the active database type expects.
                sWhere = sWhere + " " + "Export" + "=" + DataHandler.CSqlVal(bExport, enuPeldaTix.TypeBoolean, this.mDatabaseType);
            }
            if (DataHandler.CString(bOnlyApproved) != "")
            {
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                sWhere = sWhere + " IsApproved" + "=" + DataHandler.CSqlVal(bOnlyApproved, enuPeldaTix.TypeBoolean, this.mDatabaseType);
            }
            // The flag is negated before the comparison. A value that DataHandler.CBoolean reads
            // as true filters on IsProcessed equal to false, and a false value filters on
            // IsProcessed equal to true.
            if (DataHandler.CString(bCompletelyProcessed) != "")
            {
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                bool bInverted = DataHandler.CBoolean(bCompletelyProcessed);
                sWhere = sWhere + " IsProcessed" + "=" + DataHandler.CSqlVal(!bInverted, enuPeldaTix.TypeBoolean, this.mDatabaseType);
            }
            if (DataHandler.CString(sIdAppointmentType) != "")
            {
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                // The type is inserted as a number through SqlNumber, so "3" yields
                // AppointmentType=3. A non-numeric value throws from this method.
                sWhere += " AppointmentType=" + SqlNumber(sIdAppointmentType);
            }
            if (DataHandler.CString(sIdAdress) != "")
            {
                sWhere = this.CheckWhereHaving(sWhere, ShowAppointmentsFromEmployees);
                // IdAdress comes only from the contact table, which both modes join whenever an
                // address ID is given.
                sWhere = sWhere + " IdAdress='" + SqlString(sIdAdress, this.mDatabaseType) + "'";
            }

            // The sort is placed inside the derived table; the outer SELECT A.* adds no ORDER BY
            // of its own.
            sWhere = sWhere + " ORDER BY Begins ASC";
            // Example in plain mode on SQL Server with employee E1 and no other filters: SELECT
            // A.*, (SELECT Lettering ...) AS AppointmentTypeText FROM (SELECT TOP 100 PERCENT
            // T.ID, ... FROM (...) WHERE T.IdEmployee='E1' ORDER BY Begins ASC) AS A.
            selSqlFinal = "SELECT A.*," + sAppointmentTypeText + " FROM (" + selSql + sWhere + ") AS A";
            return selSqlFinal;
        }

        /// <summary>
        /// Returns sWhere followed by the keyword needed before the next condition. If sWhere is
        /// still null or empty, that keyword is WHERE in plain mode and HAVING in grouped mode;
        /// otherwise it is AND.
        /// </summary>
        private string CheckWhereHaving(string sWhere, bool ShowAppointmentsFromEmployees)
        {
            if (ShowAppointmentsFromEmployees==false)
            {
                if (String.IsNullOrEmpty( sWhere ))
                {
                    sWhere = " WHERE ";
                }
                else
                {
                    sWhere = sWhere + " AND ";
                }
            }
            else
            {
                if (String.IsNullOrEmpty(sWhere))
                {
                    sWhere = " HAVING ";
                }
                else
                {
                    sWhere = sWhere + " AND ";
                }
            }
            return sWhere;
        }

        /// <summary>
        /// Datenbankabfrage: Abfrage der Termine, wobei die Eigenschaften gesetzt werden
        /// </summary>
        public System.Data.DataTable GetDataTable(string sIdEmployee, string bOnlyUndischarged, string bExport, bool ShowAppointmentsFromEmployees, string bOnlyApproved, string bCompletelyProcessed)
        {
            // Shortcut with neither an address filter nor an appointment type filter.
            return this.GetDataTable(sIdEmployee, "", bOnlyUndischarged, bExport, ShowAppointmentsFromEmployees, bOnlyApproved, bCompletelyProcessed, "");
        }

        /// <summary>
        /// Datenbankabfrage: Abfrage der Termine, wobei die Eigenschaften gesetzt werden
        /// </summary>
        public System.Data.DataTable GetDataTable(string sIdEmployee, string bOnlyUndischarged, string bExport, bool ShowAppointmentsFromEmployees, string bOnlyApproved, string bCompletelyProcessed, string sIdAppointmentType)
        {
            // Shortcut without an address filter.
            return this.GetDataTable(sIdEmployee, "", bOnlyUndischarged, bExport, ShowAppointmentsFromEmployees, bOnlyApproved, bCompletelyProcessed, sIdAppointmentType);
        }

        /// <summary>
        /// Datenbankabfrage: Abfrage der Termine, wobei die Eigenschaften gesetzt werden
        /// </summary>
        public System.Data.DataTable GetDataTable(string sIdEmployee, string sIdAdress, string bOnlyUndischarged, string bExport, bool ShowAppointmentsFromEmployees, string bOnlyApproved, string bCompletelyProcessed, string sIdAppointmentType)
        {
            // Returns the first table filled from the generated SQL. If building or running the
            // query fails, the handler is called with ShowErrorMessage and null is returned if it
            // returns.
            DataTable rtn = null;
            try
            {
                string sSql = this.GetDataTableSelect(sIdEmployee, sIdAdress, bOnlyUndischarged, bExport, ShowAppointmentsFromEmployees, bOnlyApproved, bCompletelyProcessed, sIdAppointmentType);
                // The adapter is obtained with the connection and the current transaction. The
                // DataSet is only named after the table, and the filled result is read as its
                // first table.
                IDataAdapter adapter = SDDBConnection.GetAdapter(this._conDb, this.Transaction, sSql);
                DataSet ds = new DataSet(this.Tablename);
                adapter.Fill(ds);
                rtn = ds.Tables[0];
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                // The command is cleared even though the query ran through the adapter, so no
                // command text is left behind for the next call.
                this.CommandClear();
            }
            return rtn;
        }

        /// <summary>
        /// Datenbankabfrage: Datensatz mit dem einem Reminder locaten. Sortieren aufsteigend nach Uhrzeit.
        /// </summary>
        /// <param name="idEmployee">ID des Mitarbeiters</param>
        /// <param name="iOnEx">Ausnahme-Behandlung</param>
        public bool LocateNextReminder(string idEmployee, enuExHandling iOnEx)
        {
            // Loads the due reminder with the earliest Remind time into the field array. A
            // reminder is due when Remind is set and not later than now.
            IDataReader dr= null;
            try
            {
                DateTime dtNow = DateTime.Now;
                string strSql = "";

                // Access and SQL Server/Azure limit the result with TOP 1, while MySql and MariaDB
                // get LIMIT 1 after ORDER BY. The parenthesis opened after WHERE is closed just
                // before ORDER BY.
                if (this.mDatabaseType == SupportedDatabases.MicrosoftSqlServer || this.mDatabaseType == SupportedDatabases.MSAccess || this.mDatabaseType == SupportedDatabases.SqlAzure)
                {
                    strSql = "SELECT TOP 1 * FROM " + this.Tablename + " WHERE ( Remind IS NOT NULL AND Remind <= " + DataHandler.CSqlVal(dtNow, enuPeldaTix.TypeDateTimeMs, this.mDatabaseType);
                }
                else
                {
                    strSql = "SELECT * FROM " + this.Tablename + " WHERE ( Remind IS NOT NULL AND Remind <= " + DataHandler.CSqlVal(dtNow, enuPeldaTix.TypeDateTimeMs, this.mDatabaseType);
                }
                // An empty employee ID matches only appointments without an employee. Otherwise an
                // appointment matches when the employee owns it or when a correlated COUNT over
                // the contact table finds at least one row with that employee.
                if (idEmployee=="")
                {
                    strSql = strSql + " AND (IdEmployee IS NULL OR IdEmployee='')";
                }
                else
                {
                    strSql = strSql + " AND (IdEmployee='" + SqlString(idEmployee, this.mDatabaseType) + "' OR ((SELECT COUNT(IdAuto) FROM tblAppointments_Contacts WHERE IdAppointment = ID AND IdEmployee = '" + SqlString(idEmployee, this.mDatabaseType) + "') > 0))";
                }
                strSql = strSql +") ORDER BY Remind ASC";
                if (this.mDatabaseType == SupportedDatabases.MySql || this.mDatabaseType == SupportedDatabases.MariaDB)
                {
                    strSql = strSql + " LIMIT 1";
                }
                this.Command.CommandText = strSql;
                // With SingleRow and ascending Remind order, only the earliest due reminder is
                // read. mbIsNothing is set to false so the record counts as loaded.
                dr = this.Command.ExecuteReader(CommandBehavior.SingleRow);
                if (dr.Read())
                {
                    this.FillFieldArray(dr);
                    this.mbIsNothing = false;
                    return true;
                }
                else
                {
                    // When no reminder is due, RecordNotFound is reported through the handler.
                    // Exceptions reaching the catch are passed on with the caller's iOnEx setting.
                    this._clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, iOnEx);
                return false;
            }
            finally
            {
                // The reader is closed and disposed on every path where it was opened, before the
                // command is cleared.
                if (dr!= null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                this.CommandClear();
            }
        }


        /// <summary>
        /// Datenbankabfrage: Datensatz zu Firma, Belegart und Beleg als einzigen Datensatz holen
        /// </summary>
        public bool Read2(object idCompany, object idDocType, object idDoc, enuExHandling onEx)
        {
            // Loads the first appointment that refers to the given company, document type and
            // document. All three IDs go into the SQL through SqlNumber, so a null ID becomes 0
            // and a non-numeric one throws inside the try and goes to the handler.
            IDataReader dr = null;
            try
            {
                string sSql = "";
                if (this.mDatabaseType == SupportedDatabases.MySql || this.mDatabaseType == SupportedDatabases.MariaDB)
                {
                    sSql = "SELECT * FROM tblAppointments WHERE ReferToIdCompany=" + SqlNumber(idCompany) + " AND ReferToIdDocType=" + SqlNumber(idDocType) + " AND ReferToIdDoc=" + SqlNumber(idDoc) + " LIMIT 1";
                }
                else
                {
                    sSql = "SELECT TOP 1 * FROM tblAppointments WHERE ReferToIdCompany=" + SqlNumber(idCompany) + " AND ReferToIdDocType=" + SqlNumber(idDocType) + " AND ReferToIdDoc=" + SqlNumber(idDoc);
                }
                this.Command.CommandText = sSql;
                dr = this.Command.ExecuteReader(CommandBehavior.SingleRow);
                if (dr.Read())
                {
                    this.FillFieldArray(dr);
                    return true;
                }
                else
                {
                    // The not-found message carries the three IDs joined by hyphens, e.g. 1-4-250
                    // for company 1, document type 4 and document 250.
                    this._clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, idCompany.ToString() +"-"+ idDocType.ToString() +"-"+ idDoc.ToString());
                    return false;
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                this.CommandClear();
            }
        }

        /// <summary>
        /// Datenbankabfrage: Datensatz mit gewünschter Outlook ID holen
        /// </summary>
        /// <param name="onEx">Ausnahmebehandlung</param>
        public bool ReadOutlookID(string idOutlook, enuExHandling onEx)
        {
            // Unlike Read2 and LocateNextReminder, a missing row only returns false and nothing is
            // reported; only exceptions go to the handler with onEx.
            IDataReader dr = null;
            try
            {
                string sSql = "";
                if (this.mDatabaseType == SupportedDatabases.MySql || this.mDatabaseType == SupportedDatabases.MariaDB)
                {
                    // The Outlook ID is quote-escaped by SqlString and compared as a string
                    // literal, limited to one row in each dialect.
                    sSql = "SELECT * FROM tblAppointments WHERE IdOutlook='" + SqlString(idOutlook, this.mDatabaseType) +"' LIMIT 1";
                }
                else
                {
                    sSql = "SELECT TOP 1 * FROM tblAppointments WHERE IdOutlook='" + SqlString(idOutlook, this.mDatabaseType) + "'";
                }
                this.Command.CommandText = sSql;
                dr = this.Command.ExecuteReader();
                if (dr.Read())
                {
                    this.FillFieldArray(dr);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                this.CommandClear();
            }
        }

        #region Deklaration der Felder

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.ID als Object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object ID
        {
            get
            {
                // Add sets this to a GUID string. Several queries call ID.ToString(), so ID must
                // not be null when they run.
                return this.FieldValGet("ID");
            }
            set
            {
                this.FieldValSet("ID", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.IdEmployee as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IdEmployee
        {
            get
            {
                return this.FieldValGet("IdEmployee");
            }
            set
            {
                this.FieldValSet("IdEmployee", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.Export as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Export
        {
            get
            {
                return this.FieldValGet("Export");
            }
            set
            {
                this.FieldValSet("Export", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.IsApproved as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IsApproved
        {
            get
            {
                return this.FieldValGet("IsApproved");
            }
            set
            {
                this.FieldValSet("IsApproved", value);
            }
        }

        /// <summary>
        /// Gibt die Id eines Eintrages in der History zum Appointment zurück.
        /// Wird nach dem Anlegen des Appointments gebraucht!
        /// </summary>
        public object IdAdressHistory
        {
            get
            {
                // Queries tblAdress_History on every read and returns the ID of the first row
                // linked to this appointment. It returns an empty string when no row is linked or
                // the query fails. No order is given, so with several linked rows any one of them
                // may be returned.
                string sHistoryId = "";
                IDataReader dr = null;
                try
                {
                    string sSql = "";
                    if (mDatabaseType == SupportedDatabases.MSAccess || mDatabaseType == SupportedDatabases.MicrosoftSqlServer || mDatabaseType == SupportedDatabases.SqlAzure)
                    {
                        sSql = "SELECT TOP 1 ID FROM tblAdress_History WHERE IdAppointment='" + SqlString(this.ID.ToString(), mDatabaseType) + "'";
                    }
                    else
                    {
                        sSql = "SELECT ID FROM tblAdress_History WHERE IdAppointment='" + SqlString(this.ID.ToString(), mDatabaseType) + "' LIMIT 1";
                    }
                    this.Command.CommandText = sSql;
                    dr = this.Command.ExecuteReader();
                    if (dr.Read())
                    {
                        // The ID column is converted with ToString, so the property always yields
                        // a string even though it is declared as object.
                        sHistoryId = dr["ID"].ToString();
                    }
                    return sHistoryId;
                }
                catch (Exception ex)
                {
                    this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                    return "";
                }
                finally
                {
                    if (dr != null)
                    {
                        dr.Close();
                        dr.Dispose();
                    }
                    this.CommandClear();
                }
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.IsProcessed as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IsProcessed
        {
            get
            {
                return this.FieldValGet("IsProcessed");
            }
            set
            {
                this.FieldValSet("IsProcessed", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.ReferToIdCompany as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object ReferToIdCompany
        {
            get
            {
                return this.FieldValGet("ReferToIdCompany");
            }
            set
            {
                this.FieldValSet("ReferToIdCompany", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.ReferToIdDocType as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object ReferToIdDocType
        {
            get
            {
                return this.FieldValGet("ReferToIdDocType");
            }
            set
            {
                this.FieldValSet("ReferToIdDocType", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.ReferToIdDoc as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object ReferToIdDoc
        {
            get
            {
                return this.FieldValGet("ReferToIdDoc");
            }
            set
            {
                this.FieldValSet("ReferToIdDoc", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.Subject as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Subject
        {
            get
            {
                return this.FieldValGet("Subject");
            }
            set
            {
                this.FieldValSet("Subject", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.Location as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Location
        {
            get
            {
                return this.FieldValGet("Location");
            }
            set
            {
                this.FieldValSet("Location", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.Begins as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Begins
        {
            get
            {
                // Begins uses the millisecond date-time type code set in Init.
                return this.FieldValGet("Begins");
            }
            set
            {
                this.FieldValSet("Begins", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.Ends as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Ends
        {
            get
            {
                return this.FieldValGet("Ends");
            }
            set
            {
                this.FieldValSet("Ends", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.Remind as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Remind
        {
            get
            {
                // Remind uses the plain date-time type code set in Init. LocateNextReminder treats
                // a NULL Remind as no reminder.
                return this.FieldValGet("Remind");
            }
            set
            {
                this.FieldValSet("Remind", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.Remark as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Remark
        {
            get
            {
                return this.FieldValGet("Remark");
            }
            set
            {
                this.FieldValSet("Remark", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.AppointmentType as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object AppointmentType
        {
            get
            {
                return this.FieldValGet("AppointmentType");
            }
            set
            {
                this.FieldValSet("AppointmentType", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments.IdOutlook as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IdOutlook
        {
            get
            {
                return this.FieldValGet("IdOutlook");
            }
            set
            {
                this.FieldValSet("IdOutlook", value);
            }
        }

        /// <summary>
        /// Wahr, wenn Mitarbeiter zugeordnet sind. Tabelle tblAppointments_Contacts wird befragt, nach den Einträgen mit idAppointment = ID
        /// </summary>
        public bool HasAddedEmployees
        {
            get
            {
                // bRtn stays false unless the count succeeds and is non-zero, so an error also
                // reads as no employees.
                bool bRtn = false;
                try
                {
                    int iCount = 0;
                    // Counts the contact rows of this appointment whose employee is not empty.
                    // Rows with a NULL IdEmployee are not counted either, because NULL <> '' is
                    // not true in SQL. The table name comes from the Contacts helper.
                    string strSql = "SELECT COUNT(*) FROM " + this.Contacts.Tablename + " WHERE IdAppointment='" + SqlString(this.ID.ToString(), this.mDatabaseType) + "' AND IdEmployee <> ''";
                    this.Command.CommandText = strSql;
                    iCount = DataHandler.CInt(this.Command.ExecuteScalar());
                    if (iCount != 0)
                    {
                        bRtn = true;
                    }
                    return bRtn;
                }
                catch (Exception ex)
                {
                    this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                    return bRtn;
                }
                finally
                {
                    this.CommandClear();
                }
            }
        }

        /// <summary>
        /// Wahr, wenn Adressen oder Mitarbeiter zugeordnet sind. Tabelle tblAppointments_Contacts wird befragt, nach den Einträgen mit idAppointment = ID
        /// </summary>
        public bool HasAddedContacts
        {
            get
            {
                // As in HasAddedEmployees, a failure is shown by the handler and false is
                // returned.
                bool bRtn = false;
                try
                {
                    int iCount = 0;
                    // Counts every contact row of this appointment, whether it holds an address or
                    // an employee. The result is therefore true whenever HasAddedEmployees is, and
                    // also for rows that only hold an address.
                    string strSql = "SELECT COUNT(*) FROM " + this.Contacts.Tablename + " WHERE IdAppointment='" + SqlString(this.ID.ToString(), this.mDatabaseType) + "'";
                    this.Command.CommandText = strSql;
                    iCount = DataHandler.CInt(this.Command.ExecuteScalar());
                    if (iCount != 0)
                    {
                        bRtn = true;
                    }
                    return bRtn;
                }
                catch (Exception ex)
                {
                    this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                    return bRtn;
                }
                finally
                {
                    this.CommandClear();
                }
            }
        }
        #endregion // Deklaration der Felder
    }

    #region AppointmentsContacts
    /// <summary>
    /// Datenklasse für Tabelle Appointments_Contacts (tblAppointments_Contacts).
    /// </summary>
    public class Appointments_Contacts:ZallaFen.TableHandlerDb
    {
        /// <summary>
        /// Constants helper created on first use by the Constants property below.
        /// </summary>
        private Constants mclsConstants;

        /// <summary>
        /// Neue Instanz mit gewünschter Datenbankverbindung starten
        /// </summary>
        /// <param name="conDb">Datenbankverbindung (falls vorhanden)</param>
        public Appointments_Contacts(IDbConnection conDb) : base(conDb)
        {
            // Both constructors end in Init, so IdAuto is always marked as the primary key.
            Init();
        }

        /// <summary>
        /// Neue Instanz mit gewünschter Datenbankverbindung starten
        /// </summary>
        /// <param name="conDb">Datenbankverbindung (falls vorhanden)</param>
        /// <param name="transaction">Aktive Transaktion (falls vorhanden)</param>
        public Appointments_Contacts(IDbConnection conDb, IDbTransaction transaction):base(conDb, transaction)
        {
            Init();
        }

        private void Init()
        {
            // Tabelle und Felder initialisieren
            Init("tblAppointments_Contacts");
            // Marks IdAuto as the primary key in the field array after the table fields have been
            // set up by Init("tblAppointments_Contacts").
            int intFNr = this.FieldIndex("IdAuto");
            this._arrFields[intFNr].PrimaryKey = true;
        }

        #region Deklaration der Felder

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.IdAdress as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IdAdress
        {
            get
            {
                return this.FieldValGet("IdAdress");
            }
            set
            {
                this.FieldValSet("IdAdress", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.IdAppointment as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IdAppointment
        {
            get
            {
                return this.FieldValGet("IdAppointment");
            }
            set
            {
                this.FieldValSet("IdAppointment", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointments_Contacts.IdContact as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IdContact
        {
            get
            {
                return this.FieldValGet("IdContact");
            }
            set
            {
                this.FieldValSet("IdContact", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.IdEmployee as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object IdEmployee
        {
            get
            {
                return this.FieldValGet("IdEmployee");
            }
            set
            {
                this.FieldValSet("IdEmployee", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.eMail as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object eMail
        {
            get
            {
                return this.FieldValGet("eMail");
            }
            set
            {
                this.FieldValSet("eMail", value);
            }
        }
        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.Phone as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Phone
        {
            get
            {
                return this.FieldValGet("Phone");
            }
            set
            {
                this.FieldValSet("Phone", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.Forename as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Forename
        {
            get
            {
                return this.FieldValGet("Forename");
            }
            set
            {
                this.FieldValSet("Forename", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.Surname as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object Surname
        {
            get
            {
                return this.FieldValGet("Surname");
            }
            set
            {
                this.FieldValSet("Surname", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.CompanyName1 as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object CompanyName1
        {
            get
            {
                return this.FieldValGet("CompanyName1");
            }
            set
            {
                this.FieldValSet("CompanyName1", value);
            }
        }

        /// <summary>
        /// Datenfeld/Datenbankspalte tblAppointment_Contacts.CompanyName2 as object (Typ wird aus Datenbankschema ermittelt)
        /// </summary>
        public object CompanyName2
        {
            get
            {
                return this.FieldValGet("CompanyName2");
            }
            set
            {
                this.FieldValSet("CompanyName2", value);
            }
        }
        #endregion // Deklaration der Felder

        #region weitere Datenklassen
        /// <summary>
        /// Zugriff auf Konstantenwerte
        /// </summary>
        public Constants Constants
        {
            get
            {
                // Unlike Appointments.Constants, the transaction is copied on every access,
                // including right after creation.
                if (this.mclsConstants == null)
                {
                    this.mclsConstants = new Constants(this._conDb, this.Transaction);
                }
                this.mclsConstants.Transaction = this.Transaction;
                return this.mclsConstants;
            }
        }
        #endregion // weitere Datenklassen

        /// <summary>
        /// Datenbankabfrage: Löschen aller Datensätze zum gewünschten Termin
        /// </summary>
        /// <param name="idAppointment">ID des Termins</param>
        public void DeleteAll(string idAppointment)
        {
            try
            {
                // Removes every contact row of the given appointment in one statement. The ID is
                // escaped with Appointments.SqlString using this instance's database type.
                // Appointments.Delete calls this before deleting the appointment row itself.
                this.Command.CommandText ="DELETE FROM " + this.Tablename + " WHERE IdAppointment='" + Appointments.SqlString(idAppointment, this.mDatabaseType) + "'";
                this.Command.ExecuteNonQuery();
                // The edit mode is reset only after a successful delete. On failure it keeps its
                // previous value and the handler is called with ShowAndThrow.
                this._iEditMode = TableHandler.enuEditModes.EditModeNone;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, enuExHandling.ShowAndThrow);
            }
            finally
            {
                // The command is cleared on both paths, so the DELETE text is not left in place
                // for the next use of this helper.
                this.CommandClear();
            }
        }
    }
    #endregion // AppointmentsContacts
}
