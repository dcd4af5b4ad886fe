/*
 * Maps the tblEmployees table onto the TableHandlerDb base. Typed properties read and write column
 * values through FieldValGet and FieldValSet. The overrides of Add, Edit and Delete check the
 * MENU_A1 to MENU_A3 permissions first, and Add and Update enforce a valid, unique ID. Other
 * methods build SQL for each database dialect to fill list controls, return DataTables, load one
 * record by Shortcut or Outlook ID, and count working-time rows to decide whether an employee is
 * free. Child handlers for permissions, privacy permissions and countries are created lazily on
 * the same connection and are kept on the current transaction.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using static ZallaFen.DataTypes;
using static ZallaFen.ExHandler;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    /// <summary>
    ///  
    /// <pre>   
    /// Historie: 
    /// 07.04.2010   Zu Methode "Add" den Parameter "id" hinzugefügt
    /// 07.04.2010   Zu Methode "CollectionGetOne" den Parameter "IdEmployee" hinzugefügt
    /// 10.09.2010   Copy-Methode hinzugefügt
    /// 01.11.2010   Methoden zum Füllen der Winform-Controls (Read, Write, Delete) 
    ///              überschrieben um die Rechte testen zu können
    /// 16.11.2010   Im ctor den 2. Parameter "DbTransaction" hinzugefügt.
    /// </pre>  
    /// </summary>
    public class Employees : TableHandlerDb
    {
        /// <summary>
        /// Diese Klasse dient der Datenbank-Tabelle "tblEmployees".
        /// </summary>

        private Employees_Permissions mclsPermissions;
        /// <summary>
        /// Cached object returned by Privacy_Permission; it stays null until that property is first
        /// read.
        /// </summary>
        private Privacy_Permissions mclsPrivPermission;
        /// <summary>
        /// Cached object returned by Countries, created on first access like the other child
        /// fields.
        /// </summary>
        private Countries mclsCountries;

        #region "Initialization"

        //Konstruktor
        public Employees(IDbConnection conDb) : base(conDb)
        {
            // Both constructors end in the same Init, so the table binding and the date field
            // types are the same with or without a transaction.
            Init();
        }


        /// <summary>
        /// This variant hands a transaction to the base class; Copy and the child properties pass
        /// this.Transaction on, so their commands run inside the same transaction.
        /// </summary>
        public Employees(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)        
        {
            Init();
        }


        private void Init()
        {
            // Binds the handler to tblEmployees; the FieldIndex lookups below run only after this
            // call.
            Init("tblEmployees");

            // für Berechtigungsabfrage
            msMenuId = "mnuDatas_Employees";

            // DateTimePicker
            int i;
            // Birthday, DateOfEntrance and DateOfDischarge are marked TypeDateTime in the field
            // array; each lookup stores the index in i and uses it at once on the same line.
            i = FieldIndex("Birthday"); _arrFields[i].TypeCode = enuPeldaTix.TypeDateTime;
            i = FieldIndex("DateOfEntrance"); _arrFields[i].TypeCode = enuPeldaTix.TypeDateTime;
            i = FieldIndex("DateOfDischarge"); _arrFields[i].TypeCode = enuPeldaTix.TypeDateTime;



        }

        #endregion
        #region "Felder"

        /// <summary>
        /// Each plain property reads and writes the column of the same name as an untyped object,
        /// so callers must convert the values themselves.
        /// </summary>
        public object Birthday { get { return FieldValGet("Birthday");} set{FieldValSet("Birthday", value);} }
        /// <summary>
        /// ID is the key that CheckId and Exists test in Add and in Update.
        /// </summary>
        public object ID { get { return FieldValGet("ID");} set{FieldValSet("ID", value);} }
        public object InActive { get { return FieldValGet("InActive");} set{FieldValSet("InActive", value);} }
        public object ArticleSearchString { get { return FieldValGet("ArticleSearchString");} set{FieldValSet("ArticleSearchString", value);} }
        public object Location { get { return FieldValGet("Location");} set{FieldValSet("Location", value);} }
        public object ShowToday { get { return FieldValGet("ShowToday");} set{FieldValSet("ShowToday", value);} }
        public object ShowPrivacyRequest { get { return FieldValGet("ShowPrivacyRequest");} set{FieldValSet("ShowPrivacyRequest", value);} }
        public object AutoScaleMode { get { return FieldValGet("AutoScaleMode");} set{FieldValSet("AutoScaleMode", value);} }
        public object City { get { return FieldValGet("City");} set{FieldValSet("City", value);} }
        public object CostingPerHour { get { return FieldValGet("CostingPerHour");} set{FieldValSet("CostingPerHour", value);} }
        public object DateOfEntrance { get { return FieldValGet("DateOfEntrance");} set{FieldValSet("DateOfEntrance", value);} }
        public object Forename { get { return FieldValGet("Forename");} set{FieldValSet("Forename", value);} }
        /// <summary>
        /// Holds the stored form of the password; PasswordDecrypted returns the readable text.
        /// </summary>
        public object Password { get { return FieldValGet("Password");} set{FieldValSet("Password", value);} }

        /// <summary>
        /// Prefers the business address: returns eMailBusiness when its text is not empty,
        /// otherwise eMailPrivat, which may itself be empty.
        /// </summary>
        public string Email
        {
            get
            {
                if (FieldValGet("eMailBusiness").ToString() != "")
                {
                    return FieldValGet("eMailBusiness").ToString();
                }
                else
                {
                    return FieldValGet("eMailPrivat").ToString();
                }
            }
        }



        /// <summary>
        /// Entschlüsseltes Passwort
        /// </summary>
        public string PasswordDecrypted
        {
            get
            {
                // Decrypts the raw Password column text on every read; the result is not cached.
                return DataHandler.DecryptString(FieldValGet("Password").ToString());
            }
        }
        public object PhoneBusiness { get { return FieldValGet("PhoneBusiness"); } set { FieldValSet("PhoneBusiness", value); } }
        public object CellPhoneBusiness { get { return FieldValGet("CellPhoneBusiness"); } set { FieldValSet("CellPhoneBusiness", value); } }
        public object CellPhonePrivat { get { return FieldValGet("CellPhonePrivat"); } set { FieldValSet("CellPhonePrivat", value); } } 
        public object Surname { get { return FieldValGet("Surname");} set{FieldValSet("Surname", value);} }
        public object Street { get { return FieldValGet("Street");} set{FieldValSet("Street", value);} }
        public object Sender { get { return FieldValGet("Sender"); } set { FieldValSet("Sender", value); } }
        public object Zip { get { return FieldValGet("Zip"); } set { FieldValSet("Zip", value); } }
        public object POP3ServerLogin { get { return FieldValGet("POP3ServerLogin"); } set { FieldValSet("POP3ServerLogin", value); } }
        public object POP3Password { get { return FieldValGet("POP3Password"); } set { FieldValSet("POP3Password", value); } }
        public object AccountingNumber { get { return FieldValGet("AccountingNumber");} set{FieldValSet("AccountingNumber", value);} }
        public object BankNumber { get { return FieldValGet("BankNumber");} set{FieldValSet("BankNumber", value);} }
        public object BankName { get { return FieldValGet("BankName"); } set { FieldValSet("BankName", value); } }
        public object SocialInsuranceNumber { get { return FieldValGet("SocialInsuranceNumber"); } set { FieldValSet("SocialInsuranceNumber", value); } }
        public object Shortcut { get { return FieldValGet("Shortcut"); } set { FieldValSet("Shortcut", value); } }
        /// <summary>
        /// Unlike the other properties, this one maps to the column SkinStyle, not to a column
        /// named OpticalStyle.
        /// </summary>
        public object OpticalStyle { get { return FieldValGet("SkinStyle"); } set { FieldValSet("SkinStyle", value); } }

        /// <summary>
        /// Builds "Surname, Forename" from trimmed values. Surname " Miller " with Forename "Anna"
        /// gives "Miller, Anna", a surname alone gives "Miller", and a forename alone gives ",
        /// Anna", because the separator is added together with the forename.
        /// </summary>
        public string SurnameForename
        {
            get
            {
                string q = "";
                // Surname
                if (!string.IsNullOrEmpty(DataHandler.CString(Surname)))
                {
                    q = DataHandler.CString(Surname).Trim();
                }
                // Forename
                if (!string.IsNullOrEmpty(DataHandler.CString(Forename)))
                {
                    q = q + ", " + DataHandler.CString(Forename).Trim();
                }
                return q;
            }
        }

        /// <summary>
        /// Builds "Forename Surname": "Anna" and "Miller" give "Anna Miller", while an empty
        /// forename gives " Miller", because the space is added together with the surname.
        /// </summary>
        public string ForenameSurname
        {
            get
            {
                string q = "";
                // Forename
                if (!string.IsNullOrEmpty(DataHandler.CString(Forename)))
                {
                    q = DataHandler.CString(Forename).Trim();
                }
                // Surname
                if (!string.IsNullOrEmpty(DataHandler.CString(Surname)))
                {
                    q = q + " " + DataHandler.CString(Surname).Trim();
                }
                return q;
            }
        }


        #endregion


        #region "TableHandler-Methoden"



        /// <summary>
        /// Hinzufügen
        /// </summary>
        public override void Add()
        {
            // 07.04.2010
            Add("");
        }


        /// <summary>
        /// Hinzufügen
        /// </summary>
        /// <param name="id">Initialer Inhalt des 2. Primärschlüssels ('ID')</param>       
        public void Add(string id)
        {
            // 01.11.2010
            CheckPermission("MENU_A1");

            // 07.04.2010, Prüfung des "Keys" vor dem Hinzufügen
            if (id != "")
            {
                // These checks run only for a non-empty id; an empty id skips both the format and
                // the duplicate check, and Update later validates whatever ID the record holds.
                this.CheckId(id, enuExHandling.ThrowException);

                // Exists is called with IgnoreException, so a lookup error counts as "not found"
                // and only a confirmed duplicate raises RecordAlreadyExists.
                if (Exists(id, enuExHandling.IgnoreException))
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, id);
                }
            }

            // Danach erst add()
            // Damit ist gewährleistet das Felder "Created" und "Created_ID" nur durchlaufen werden,
            // wenn der "Key" in Ordnung ist
            base.Add();

            // The key is written after base.Add, so the new record carries the given id; through
            // the parameterless Add it is the empty string.
            ID = id;
        }


        /// <summary>
        /// Prüfung Primärschlüssel
        /// </summary>       
        /// <param name="id">Zu prüfender 1. Primärschlüssels ("ID")</param>
        /// <param name="onEx">Bei einem Fehler</param>
        /// <returns>Gibt true zurück wenn die Prüfung ok ist</returns>
        public bool CheckId(object id,enuExHandling onEx )
        {
            // Validation goes to DataHandler.CheckValue as a string with bounds 1 and 15 and is
            // set to throw, so every failure lands in the catch and is then handled as onEx says.
            try
            {
                // 07.04.2010
                DataHandler.CheckValue(id, enuPeldaTix.TypeString, 1, 15, enuExHandling.ThrowException, "ID");
                return true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                // Reached only when onEx does not rethrow, for example with IgnoreException, so
                // the caller gets false instead of an exception.
                return false;

            }
        }


        /// <summary>
        /// Kopieren mit neuem Primärschlüssel
        /// </summary>
        /// <param name="newID">Neue ID</param>
        public void Copy(string newID)
        {
            try
            {
                // 10.09.2010
                CheckPermission("MENU_A1");

                // The copy uses the caller's connection and transaction, so it commits or rolls
                // back together with the caller's work.
                Employees clsNew = new Employees(Connection, this.Transaction);

                // Add(newID) checks the permission again and rejects an ID that fails CheckId or
                // already exists, before any field is copied.
                clsNew.Add(newID);

                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Primary-key fields are skipped so the new ID set by Add is kept; every other
                    // field value is taken from the current record.
                    if (_arrFields[i].PrimaryKey == false)
                    {
                        clsNew.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                    }
                }
                clsNew.Update();
            }
            catch (Exception ex)
            {
                // Any failure, including a refused permission or a duplicate ID, is rethrown to
                // the caller through the handler.
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                // Clears this instance's Command whether or not the copy succeeded.
                CommandClear();
            }
        }


        /// <summary>
        /// Löschen
        /// </summary>
        /// <param name="dialog">Mit Dialog</param>
        public override bool Delete(bool dialog)
        {
            // 01.11.2010
            CheckPermission("MENU_A3");

            // The delete proceeds only after the MENU_A3 check; the base result is passed back
            // unchanged.
            return base.Delete(dialog);
        }


        /// <summary>
        /// Ändern
        /// </summary>
        public override void Edit()
        {
            // 01.11.2010
            CheckPermission("MENU_A2");

            // Editing requires MENU_A2; the check runs before base.Edit is reached.
            base.Edit();
        }


        /// <summary>
        /// Füllt ein Combobox-Control
        /// </summary>
        /// <param name="ctlX">Combobox-Control</param>
        public void FillListControl(Control ctlX)
        {
            // Default overload: the concatenated "Employee" column, no empty item, and active
            // employees only.
            FillListControl(ctlX, "Employee", null, true);
        }


        /// <summary>
        /// Füllt ein Combobox-Control
        /// </summary>
        /// <param name="ctlX">Combobox-Control</param>
        /// <param name="displayMember">DisplayMember</param>
        public void FillListControl(Control ctlX, string displayMember)
        {
            // Keeps onlyActive true and adds no empty item.
            FillListControl(ctlX, displayMember, null, true);
        }


        /// <summary>
        /// Füllt ein Combobox-Control
        /// </summary>
        /// <param name="ctlX">Combobox-Control</param>
        /// <param name="displayMember">DisplayMember</param>
        /// <param name="emptyItem">Text, bzw. Leeres Item gesetzt wird</param>
        public void FillListControl(Control ctlX, string displayMember, string emptyItem)
        {
            // Adds only the empty-item text; the list still shows active employees only.
            FillListControl(ctlX, displayMember, emptyItem, true);
        }


        /// <summary>
        /// Füllt ein Combobox-Control
        /// </summary>
        /// <param name="ctlX">Combobox-Control</param>
        /// <param name="displayMember">DisplayMember</param>
        /// <param name="emptyItem">Text, bzw. Leeres Item gesetzt wird</param>
        /// <param name="onlyActive">Bei 'True' werden nur aktive Mitarbeiter angezeigt</param>
        public void FillListControl(Control ctlX, string displayMember, string emptyItem, bool onlyActive)
        {
            try
            {
                string sSQL;
                // Stays empty unless onlyActive is true, so by default the query carries a WHERE
                // clause.
                string sqlWhere = "";


                //Entsprechendes WHERE für die SQL-Abfrage erstellen.
                if (onlyActive == true)
                {
                    // A NULL in InActive counts as active, so rows never flagged are still listed;
                    // the false literal comes from CSqlBool for the current database type.
                    sqlWhere = " WHERE InActive=" + DataHandler.CSqlBool(false, mDatabaseType) + " OR InActive Is Null";
                }


                // The special name "Employee" builds the display column in SQL, so the text reads
                // "Surname, Forename" and the list is ordered by surname.
                if (displayMember == "Employee")
                {
                    //CONCAT nur unter MySql und MariaDB
                    if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                    {
                        // MySql and MariaDB use CONCAT; the else branch joins the names with the +
                        // operator for the other database types.
                        sSQL = "SELECT ID, CONCAT(Surname, ', ', Forename)" +
                            " AS Employee FROM " + Tablename + sqlWhere + " ORDER BY Surname ASC";
                    }
                    else
                    {
                        //unter andere Datenbanken SQL-Befehle können abweichen.
                        sSQL = "SELECT ID, (Surname + ', ' + Forename)" +
                            " AS Employee FROM " + Tablename + sqlWhere + " ORDER BY Surname ASC";
                    }

                }
                else
                {
                    // Any other displayMember is used as a raw column name in both the select list
                    // and ORDER BY, so it has to name a column of the table.
                    sSQL = "SELECT ID, " + displayMember + " FROM " + Tablename + sqlWhere + " ORDER BY " + displayMember +
                                        " ASC";
                }

                DataSet dataSet = new DataSet(Tablename);
                // The adapter runs on this handler's connection and transaction.
                IDataAdapter adapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, sSQL);
                adapter.Fill(dataSet);


                // ID is passed as the value member, so the selected value of the control is an
                // employee ID.
                ScreenHandler.ListControlFill(ctlX, dataSet.Tables[0], displayMember, "ID", false, emptyItem);

            }

            catch (Exception ex)
            {
                // Errors are shown to the user instead of being thrown, so the caller cannot tell
                // whether the control was filled.
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
        }


        /// <summary>
        /// Datatable erstellt über SQL-Statement
        /// (empfohlen für Suche und Filterung für Comboboxes in Winfom)
        /// </summary>
        public DataTable SelectDataTable()
        {
            // With no names given, the query falls back to ID, Forename, Surname and the
            // concatenated Employee column.
            return SelectDataTable("", "");
        }


        /// <summary>
        /// Datatable erstellt über SQL-Statement, die Spalte 'ID' wird 'ValueMember' zugewiesen.
        /// </summary>
        /// <param name="DisplayMember"></param>
        /// <param name="ValueMember"></param>
        public DataTable SelectDataTable(string DisplayMember, string ValueMember)
        {
            // Uses the ID column as the source of the value member.
            return SelectDataTable(DisplayMember, ValueMember, "ID");
        }


        /// <summary>
        /// Datatable erstellt über SQL-Statement
        /// (empfohlen für Suche und Filterung für Comboboxes in Winfom)
        /// </summary>
        /// <param name="DisplayMember"></param>
        /// <param name="ValueMember"></param>
        /// <param name="ValueColumn">Spalte für den ValueMember</param>
        public DataTable SelectDataTable(string DisplayMember, string ValueMember, string ValueColumn)
        {

            // 20.06.2015 Im Fehlerfalle
            DataTable dt = new DataTable(Tablename);

            // dt is created before the try so that an empty table named after the table is
            // returned if the query fails.
            try
            {
                string s;

                // If either name is empty, both are ignored and the fixed four-column query is
                // used; ValueColumn is then ignored too.
                if (string.IsNullOrEmpty(DisplayMember) || string.IsNullOrEmpty(ValueMember))
                {
                    if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                    {
                        s = "SELECT ID, Forename, Surname, CONCAT(Surname, ', ', Forename)" +
                              " AS Employee FROM " + Tablename + " ORDER BY Surname ASC";
                    }
                    else
                    {
                        s = "SELECT ID, Forename, Surname, (Surname + ', ' + Forename)" +
                              " AS Employee FROM " + Tablename + " ORDER BY Surname ASC";
                    }

                }
                else
                {

                    if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                    {
                        // Example: ("Name", "Key", "ID") on MySql gives "SELECT ID AS Key,
                        // CONCAT(Surname, ', ', Forename) AS Name FROM" plus the table name and "
                        // ORDER BY Surname ASC".
                        s = "SELECT " + ValueColumn + " AS " + ValueMember + ", CONCAT(Surname, ', ', Forename) AS " + DisplayMember +
                                          " FROM " + Tablename + " ORDER BY Surname ASC";
                    }
                    else
                    {
                        s = "SELECT " + ValueColumn + " AS " + ValueMember + ", (Surname + ', ' + Forename) AS " + DisplayMember +
                                          " FROM " + Tablename + " ORDER BY Surname ASC";
                    }
                }


                DataSet dataSet = new DataSet(Tablename);
                IDataAdapter adapter;

                adapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, s);
                adapter.Fill(dataSet);
                // Unlike FillListControl, no active filter is applied here, so inactive employees
                // are included.
                dt = dataSet.Tables[0];
                
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }

            // After a failure this is still the empty table created above, never null.
            return dt;

        }


        /// <summary>
        /// Liest anhand eines kommenden Primärschlüssels die dazugehörigen Felder aus
        /// </summary>
        /// <param name="shortcut">Primärschlüssel</param>
        /// <param name="onEx">Bei einem Fehler</param>
        /// <returns>Gibt true zurück wenn erfolgreich, ansonsten false</returns>
        public bool Read2(string shortcut, enuExHandling onEx)
        {
            IDataReader dataReader = null;
            string sSQL;

            try
            {

                sSQL = "";

                // Only the first match is read: TOP 1 for Access, Excel and SQL Server, LIMIT 1
                // for MySql and MariaDB; the shortcut is escaped by SqlText.
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.Excel:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        sSQL = "SELECT TOP 1 * FROM " +
                            Tablename + " WHERE Shortcut='" + SqlText(shortcut) + "'";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSQL = "SELECT * FROM " +
                            Tablename + " WHERE Shortcut='" + SqlText(shortcut) + "' LIMIT 1";
                        break;
                }



                Command.CommandText = sSQL;
                dataReader = Command.ExecuteReader();

                if (dataReader.Read())
                {
                    // The row's columns go into the field array, so the properties above now
                    // return this employee's values.
                    FillFieldArray(dataReader);
                    return true;
                }
                else
                {
                    // A missing row raises RecordNotFound with the shortcut; the catch passes it
                    // to onEx, so with IgnoreException the method simply returns false.
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, shortcut);
                    return false;
                }

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                // The reader is closed and the Command cleared on every path: success, not found
                // or error.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                CommandClear();
            }
        }


        /// <summary>
        /// Liest anhand der idOutlook-ID
        /// </summary>
        /// <param name="idOutlook">Zu suchende Outlook-ID</param>
        /// <param name="onEx">Bei einem Fehler</param>
        /// <returns>Gibt true zurück wenn erfolgreich, ansonsten false</returns>
        public bool ReadOutlookID(string idOutlook, enuExHandling onEx)
        {
            IDataReader dataReader = null;
            string sSQL;

            try
            {

                sSQL = "";

                // Same dialect choice as Read2, but keyed on the IdOutlook column instead of
                // Shortcut.
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.Excel:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        sSQL = "SELECT TOP 1 * FROM " +
                            Tablename + " WHERE IdOutlook='" + SqlText(idOutlook) + "'";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSQL = "SELECT * FROM " +
                            Tablename + " WHERE IdOutlook='" + SqlText(idOutlook) + "' LIMIT 1";
                        break;
                }



                Command.CommandText = sSQL;
                dataReader = Command.ExecuteReader();

                if (dataReader.Read())
                {
                    FillFieldArray(dataReader);
                    return true;
                }
                else
                {
                    // Unlike Read2, a missing row returns false directly without raising anything,
                    // so onEx plays no part in this case.
                    return false;
                }

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                CommandClear();
            }
        }


        /// <summary>
        /// Speichern
        /// </summary>
        public override void Update()
        {
            // 07.04.2010 Prüfung Id
            this.CheckId(ID, enuExHandling.ThrowException);

            // CheckId has already thrown if the ID is invalid; the duplicate check here applies
            // only in add mode, and Exists ignores its own lookup errors.
            if (EditMode == enuEditModes.EditModeAdd && Exists(ID.ToString(), enuExHandling.IgnoreException))
            {
                _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, ID);
            }
            // Reached only when both the format check and the duplicate check pass.
            base.Update();
        }


        /// <summary>
        /// Maskiert einen Text für ein SQL-Literal in Hochstrichen
        /// </summary>
        private string SqlText(string value)
        {
            // A null value passes through unchanged.
            if (value == null)
            {
                return null;
            }
            if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
            {
                // For MySql and MariaDB, where a backslash escapes characters inside string
                // literals, each backslash is doubled first, so a\b becomes a\\b.
                value = value.Replace("\\", "\\\\");
            }
            // Every single quote is then doubled for all databases, so O'Brien becomes O''Brien
            // inside the quoted literal.
            return value.Replace("'", "''");
        }
        #endregion


        #region "Child-Klassen"

        public Employees_Permissions Permissions
        {
            get
            {
                // Created on first access on the same connection; later reads reuse the object but
                // refresh its Transaction, so it follows a transaction started after it was
                // created.
                if (mclsPermissions == null)
                {
                    mclsPermissions = new Employees_Permissions(this._conDb, Transaction);
                }
                else
                {
                    mclsPermissions.Transaction = Transaction;
                }

                return mclsPermissions;
            }
        }


        public Privacy_Permissions Privacy_Permission
        {
            get
            {
                // Same lazy pattern as Permissions: one instance per Employees object, with the
                // transaction refreshed on every read.
                if (mclsPrivPermission == null)
                {
                    mclsPrivPermission = new Privacy_Permissions(this._conDb, Transaction);
                }
                else
                {
                    mclsPrivPermission.Transaction = Transaction;
                }

                return mclsPrivPermission;
            }
        }


        public Countries Countries
        {
            get
            {
                if (mclsCountries == null)
                {
                    // Countries follows the same pattern and shares _conDb with this handler.
                    mclsCountries = new Countries(_conDb, Transaction);
                }
                else
                {
                    mclsCountries.Transaction = Transaction;
                }

                return mclsCountries;
            }
        }


        #endregion


        #region "Zusatzfunktionen"


        #region "Prüfung freie Mitarbeiter"
        /// <summary>
        /// Prüft, ob für den Mitarbeiter an dem Tag keine Arbeitszeit eingetragen ist
        /// </summary>
        /// <param name="datWorkday">Zu prüfender Tag</param>
        /// <returns></returns>
        public bool IsEmployeeFree(System.DateTime datWorkday)
        {
            //Aufruf Methode mit "ID"
            return IsEmployeeFree(ID.ToString(), datWorkday, datWorkday);
        }
        /// <summary>
        /// Durchführen der Prüfung für die Arbeitszeit der Mitarbeiter
        /// </summary>
        /// <param name="datFrom">Dateparameter von : gehen zu prüfen</param>
        /// <param name="datTo">Dateparameter bis: gehen zu prüfen</param>
        /// <returns></returns>
        public bool IsEmployeeFree(DateTime datFrom, DateTime datTo)
        {
            //Aufruf Methode mit "ID"
            return IsEmployeeFree(ID.ToString(), datFrom, datTo);
        }
        /// <summary>
        /// Durchführen der Prüfung für die Arbeitszeit der Mitarbeiter
        /// </summary>
        /// <param name="idEmployee">ID Mitarbeiter</param>
        /// <param name="datFrom">Dateparameter von : gehen zu prüfen</param>
        /// <param name="datTo">Dateparameter bis: gehen zu prüfen</param>
        /// <returns></returns>
        public bool IsEmployeeFree(string idEmployee, System.DateTime datFrom, System.DateTime datTo)
        {
            // rc starts as false, so an error reports the employee as not free.
            bool rc = false;

            try
            {
                // Abfrage auf tblEmployees_WorkingTimes
                string sSQL = "SELECT Count(*) FROM tblEmployees_WorkingTimes";
                // sqlLink is the keyword before the date condition: WHERE when there is no
                // employee filter, AND after one.
                string sqlLink = " WHERE";
                // Only null drops the employee filter, which counts the working times of all
                // employees; an empty string still filters on IdEmployee=''. The overloads above
                // pass ID.ToString().
                if (idEmployee != null)
                {
                    sSQL += " WHERE IdEmployee='" + SqlText(idEmployee) + "'";
                    sqlLink = " AND";
                }
                // Both bounds are inclusive. For example, idEmployee "E1" with the same day d as
                // from and to yields "... WHERE IdEmployee='E1' AND (Workday >= d AND Workday <=
                // d)", which counts that one day's entries.
                sSQL += sqlLink + " (Workday >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType) +
                     " AND Workday <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDate, mDatabaseType) + ")";

                Command.CommandText = sSQL;
                int Anzahl = DataHandler.CInt(Command.ExecuteScalar());

                // Free means no matching row; any count above zero leaves rc false.
                if (Anzahl == 0)
                {
                    rc = true;
                }
                return rc;
            }
            catch (Exception ex)
            {
                // The error is shown to the user and the method returns false.
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return rc;
            }
        }

        #endregion


        #endregion
    }
}
