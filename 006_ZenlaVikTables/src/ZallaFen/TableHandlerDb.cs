/*
 * Binds a table handler to one ADO.NET connection and an optional transaction. It turns the field
 * array kept by the base class into SQL for reading, moving between, counting, deleting, updating
 * and exporting single records. Most queries run through one shared command that the Command
 * property re-attaches to the current connection and transaction, and CommandClear resets that
 * command after each statement. Key values are formatted by DataHandler.CSqlVal. The SQL dialect
 * follows the database type read at construction, so row limiting uses TOP 1 for SQL Server,
 * Compact and Access and LIMIT 1 for MySQL and MariaDB. Errors go to the exception handler with a
 * mode chosen per call, and that mode decides whether a caller sees an exception or a fallback
 * value.
 */
using System;
using System.Xml;
using System.Text;
using System.Data;
using System.Windows.Forms;

using ZallaFen.DBConnection;


namespace ZallaFen
{
    /// <summary>
    /// Members that read _arrFields, PrimaryKeyIndex or PrimaryKeyName need the field array to
    /// describe the table, as Init builds it from the table schema.
    /// </summary>
    public class TableHandlerDb : TableHandler
    {
        #region Member
        /// <summary>
        /// Connection given at construction; every query in this class runs on it, including those
        /// of the permissions helper.
        /// </summary>
        protected IDbConnection _conDb;
        /// <summary>
        /// Transaction attached to each command; it stays null with the one-argument constructor
        /// until the Transaction property sets it.
        /// </summary>
        protected IDbTransaction mTransaction;
        /// <summary>
        /// Shared command handed out by the Command property; CommandClear either empties it or
        /// sets it to null so the next access creates a new one.
        /// </summary>
        protected IDbCommand mCmd;
        protected SDDBConnection.DBConnectionType mType;
        protected ZenlaVik.Tables.Employees_Permissions d;
        /// <summary>
        /// Result of the trigger query, filled on the first successful query and then kept for the
        /// life of the instance.
        /// </summary>
        private DataTable mdtTriggers;

        /// <summary>
        /// User id for CheckPermission; that check runs only when this and msMenuId are both
        /// non-empty.
        /// </summary>
        protected string msUserId = "";
        protected string msMenuId = "";
        #endregion

        #region Konstruktor

        /// <summary>
        /// Both the connection type and the database type are read from the connection, so the SQL
        /// dialect chosen later follows the provider behind conDb.
        /// </summary>
        public TableHandlerDb(IDbConnection conDb)            
        {
            _conDb = conDb;
            mType = SDDBConnection.GetConnectionType(conDb);
            mDatabaseType = SDDBConnection.GetDatabaseFromConnection(conDb);
        }

        /// <summary>
        /// Works like the other constructor but also stores the transaction, so commands created
        /// from the start join it.
        /// </summary>
        public TableHandlerDb(IDbConnection conDb, IDbTransaction transaction)
        {
            _conDb = conDb;
            mTransaction = transaction;
            mType = SDDBConnection.GetConnectionType(conDb);
            mDatabaseType = SDDBConnection.GetDatabaseFromConnection(conDb);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each access re-assigns Transaction and Connection, so a command kept by CommandClear
        /// still follows a transaction set later. Callers set CommandText through one access and
        /// execute through another, which works because the same instance comes back until
        /// CommandClear drops it.
        /// </summary>
        protected IDbCommand Command
        {
            get
            {
                SDDBConnection.EnsureOpen(_conDb);

                if (mCmd == null)
                {
                    mCmd = _conDb.CreateCommand();
                }
                mCmd.Transaction = mTransaction;
                mCmd.Connection = _conDb;
                return mCmd;
            }
        }

        /// <summary>
        /// If the connection is still closed after EnsureOpen, the user is asked whether to
        /// reconnect; on any answer but Yes the closed connection is returned as it is.
        /// </summary>
        public IDbConnection Connection
        {
            get
            {
                SDDBConnection.EnsureOpen(_conDb);

                if (_conDb.State == ConnectionState.Closed)
                {
                    if (_clsExHandler.DlgQuestion(ExHandler.enuMsgNoPs.AskReconnectToDatabase, "", "", false) == DialogResult.Yes)
                    {
                        _conDb.Open();
                    }
                }
                return _conDb;
            }
        }

        /// <summary>
        /// Loads the schema of Tablename inside the current transaction; on error the exception is
        /// only logged and callers get null.
        /// </summary>
        public DataTable DataSchema
        {
            get
            {
                try
                {
                    return SDDBConnection.GetSchema(_conDb, Tablename, this.Transaction, true);
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
                    return null;
                }
            }
        }

        /// <summary>
        /// Queries trigger metadata once and caches it. SQL Server and Compact read sysobjects with
        /// OBJECTPROPERTY flags per trigger. MySQL reads information_schema.triggers, one row per
        /// trigger with 1 for its event and 0 for the other two. For any other database type no
        /// query runs, the cache stays null and null is returned on every call.
        /// </summary>
        public DataTable Triggers
        {
            get
            {
                try
                {
                    if (mdtTriggers == null)
                    {
                        string sSql = "";

                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                                sSql = "SELECT sysobjects.name AS trigger_name, OBJECT_NAME(parent_obj) AS table_name" +
                                   ", OBJECTPROPERTY( id, 'ExecIsInsertTrigger') AS isinsert" +
                                   ", OBJECTPROPERTY( id, 'ExecIsUpdateTrigger') AS isupdate" +
                                   ", OBJECTPROPERTY( id, 'ExecIsDeleteTrigger') AS isdelete " +
                                   "FROM sysobjects " +
                                   "INNER JOIN sys.tables t ON sysobjects.parent_obj = t.object_id " +
                                   "INNER JOIN sys.schemas s ON t.schema_id = s.schema_id " +
                                   "WHERE sysobjects.type = 'TR' AND OBJECT_NAME(parent_obj)='" + Tablename + "'";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "select TRIGGER_NAME AS trigger_name, EVENT_OBJECT_TABLE AS table_name, " +
                                   "CASE WHEN EVENT_MANIPULATION = 'INSERT' Then 1 else 0 end as isinsert, " +
                                   "CASE WHEN EVENT_MANIPULATION = 'UPDATE' Then 1 else 0 end as isupdate, " +
                                   "CASE WHEN EVENT_MANIPULATION = 'DELETE' Then 1 else 0 end as isdelete " +
                                   "from information_schema.triggers " +
                                   "Where EVENT_OBJECT_TABLE='" + Tablename + "'";
                                break;
                            default:
                                sSql = "";
                                break;
                        }

                        if (!string.IsNullOrEmpty(sSql))
                        {
                            DataSet ds = new DataSet();
                            IDataAdapter da = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                            da.Fill(ds);
                            if (ds == null)
                            {
                                da.Fill(ds);
                            }

                            // Copy detaches the table from the DataSet, so the set can be disposed
                            // while the cached table stays usable.
                            mdtTriggers = ds.Tables[0].Copy();
                            ds.Dispose();
                        }
                    }

                    return mdtTriggers;
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
                    return null;
                }
            }
        }

        /// <summary>
        /// Getter builds a row from the current field values on a fresh schema table; setter copies
        /// into the fields only the columns that exist as fields, so extra source columns are
        /// ignored and fields absent from the source keep their values.
        /// </summary>
        public virtual DataRow dataRow
        {
            get
            {
                DataTable dt = this.DataSchema;
                DataRow row = dt.NewRow();

                foreach (DataColumn c in dt.Columns)
                {
                    row[c] = FieldValGet(c.ColumnName);
                }

                dt.Rows.Add(row);

                // Rows[0] is the row just added when the schema table arrives without rows.
                return dt.Rows[0];
            }

            set
            {
                foreach (DataColumn c in value.Table.Columns)
                {
                    if (FieldExists(c.ColumnName))
                    {
                        FieldValSet(c.ColumnName, value[c.ColumnName]);
                    }
                }
            }
        }

        /// <summary>
        /// The three trigger flags all read the cached Triggers table, so whichever is read first
        /// runs the database query.
        /// </summary>
        public bool HasInsertTrigger
        {
            get
            {
                return GetValueFromTriggerTable("isinsert");
            }
        }

        public bool HasUpdateTrigger
        {
            get
            {
                return GetValueFromTriggerTable("isupdate");
            }
        }

        public bool HasDeleteTrigger
        {
            get
            {
                return GetValueFromTriggerTable("isdelete");
            }
        }

        /// <summary>
        /// Returns the raw maximum key as converted by DataHandler.CInt, without the +1 that
        /// NextIdAuto adds; in ThrowException mode the 0 is reached only if the handler returns
        /// instead of throwing.
        /// </summary>
        public int MaxId
        {
            get
            {
                try
                {
                    string sSql = "SELECT MAX(" + PrimaryKeyName + ") FROM " + Tablename;
                    this.Command.CommandText = sSql;
                    return DataHandler.CInt(this.Command.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                    return 0;
                }
                finally
                {
                    CommandClear();
                }
            }
        }

        /// <summary>
        /// Uses its own command rather than the shared one, so CommandClear is not involved.
        /// Example: a maximum key of 41 gives 42, and a maximum of 0 gives 1. The scalar goes
        /// straight to Convert.ToInt32, and the command is cancelled in finally.
        /// </summary>
        public int NextIdAuto
        {
            get
            {
                string sSql;
                IDbCommand cmd = null;

                try
                {
                    sSql = "SELECT MAX(" + PrimaryKeyName + ") FROM " + Tablename;
                    cmd = _conDb.CreateCommand();
                    cmd.Transaction = mTransaction;
                    cmd.CommandText = sSql;

                    int nextValue = Convert.ToInt32(cmd.ExecuteScalar());

                    if (nextValue == 0)
                    {
                        return 1;
                    }
                    else
                    {
                        return nextValue + 1;
                    }
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                    return -1;
                }
                finally
                {
                    if (cmd != null)
                    { cmd.Cancel(); }
                }
            }
        }

        /// <summary>
        /// A new value reaches the shared command on its next access and the permissions helper on
        /// its next use; commands already executed are not affected.
        /// </summary>
        public IDbTransaction Transaction
        {
            get
            {
                return mTransaction;
            }
            set
            {
                mTransaction = value;
            }
        }

        /// <summary>
        /// Der verwendete Verbindungstyp (Lokal oder SQL).
        /// </summary>
        public SDDBConnection.DBConnectionType ConnectionType
        {
            get
            {
                return mType;
            }
            set
            {
                mType = value;
            }
        }

        /// <summary>
        /// Diese Methode gibt die höchste freie Nummer aus einer Spalte in einer Tabelle zurück.
        /// </summary>
        /// <param name="maxId">Eine übergebene MaxID wird hier als Startwert zurückgegeben, so kann dieselbe ID nicht mehrfach vergeben werden.</param>
        /// <returns>Nummer</returns>
        public int NextFreeId(int maxId)
        {
            string sSql;
            try
            {
                // Example: keys 3, 57 and 120 with maxId 100 give a maximum below 100 of 57, so 58
                // is returned. With int.MaxValue, as FreeId passes, this is the overall maximum
                // plus one. The limit is formatted by CSqlVal from the primary key's type code.
                sSql = "SELECT MAX(" + PrimaryKeyName + ") FROM " + Tablename + " WHERE " + PrimaryKeyName + " < " + DataHandler.CSqlVal(maxId, this._arrFields[this.PrimaryKeyIndex].TypeCode, mDatabaseType);
                this.Command.CommandText = sSql;
                return DataHandler.CInt(this.Command.ExecuteScalar()) + 1;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Collects the names of fields flagged PrimaryKey in field-array order, joins them with
        /// '|' and splits them again. With no key field the result is an array holding one empty
        /// string, not an empty array.
        /// </summary>
        public string[] PrimaryKeyNames
        {
            get
            {
                string sKeys = "";
                for (int f = 0; f < this._arrFields.Length; f++)
                {
                    if (_arrFields[f].PrimaryKey)
                    {
                        if (!string.IsNullOrEmpty(sKeys)) { sKeys += "|"; }
                        sKeys += DataHandler.CString(_arrFields[f].Fieldname);
                    }
                }

                return sKeys.Split('|');
            }
        }

        /// <summary>
        /// Picks a start by key type and lets FreeIdStart step past ids that already exist.
        /// Integer-like keys start at NextFreeId(int.MaxValue), string keys at the largest numeric
        /// key, and Double, Single and any other type at 1. Example: string keys "3", "8" and "AB"
        /// give 8 from MaxNumericId; 8 exists and 9 does not, so 9 is returned.
        /// </summary>
        public int FreeId
        {
            get
            {
                int id = 1;

                switch (this._arrFields[PrimaryKeyIndex].TypeCode)
                {
                    case DataTypes.enuPeldaTix.TypeInt32:
                    case DataTypes.enuPeldaTix.TypeWord:
                    case DataTypes.enuPeldaTix.TypeInt16:
                    case DataTypes.enuPeldaTix.TypeByte:
                        id = NextFreeId(int.MaxValue);
                        break;
                    case DataTypes.enuPeldaTix.TypeString:
                        id = MaxNumericId();
                        break;
                    case DataTypes.enuPeldaTix.TypeDouble:
                    case DataTypes.enuPeldaTix.TypeSingle:
                    default:
                        break;
                }
                return FreeIdStart(id);
            }
        }

        /// <summary>
        /// Counts up from iStartvalue while Exists finds the id. Exists returns false both for a
        /// missing record and for a failed lookup (exceptions are ignored here), so a query error
        /// also ends the loop at the current value. Example: start 58, with 58 present and 59
        /// absent, returns 59.
        /// </summary>
        public int FreeIdStart(int iStartvalue)
        {
            int id = iStartvalue;
            try
            {
                for (; this.Exists(id.ToString(), ExHandler.enuExHandling.IgnoreException); id++) { }
                return id;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return 0;
            }
        }

        public int MaxNumericId()
        {
            return MaxNumericId("");
        }

        /// <summary>
        /// Limits MAX to keys that look numeric, with a test per database: Access IsNumeric yields
        /// -1 for true, MySQL uses a digits-only REGEXP, and SQL Server and all other types compare
        /// IsNumeric with 1. A result that converts to 0 becomes 1, otherwise the maximum itself is
        /// returned, with no +1.
        /// </summary>
        public int MaxNumericId(string sExcludedId)
        {
            IDbCommand cmd = null;
            try
            {
                string sSql = "";
                string sPrimaryKey = PrimaryKeyName;

                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        sSql = "SELECT MAX(" + sPrimaryKey + ") AS MaxNumeric FROM " + Tablename + " WHERE Isnumeric(" + sPrimaryKey + ") = -1";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                        sSql = "SELECT MAX(" + sPrimaryKey + ") AS MaxNumeric FROM " + Tablename + " WHERE " + sPrimaryKey + " REGEXP('(^[0-9]+$)')";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    default:
                        sSql = "SELECT MAX(" + sPrimaryKey + ") AS MaxNumeric FROM " + Tablename + " WHERE Isnumeric(" + sPrimaryKey + ") = 1";
                        break;
                }

                // For integer-like key types the excluded id is compared as a number, and
                // Convert.ToInt64 throws on text that is not digits, which then reaches the
                // handler. For other types it becomes a quoted literal with apostrophes doubled,
                // so O'Neil becomes 'O''Neil'.
                if (!string.IsNullOrEmpty(sExcludedId))
                {
                    switch (this._arrFields[PrimaryKeyIndex].TypeCode)
                    {
                        case DataTypes.enuPeldaTix.TypeInt32:
                        case DataTypes.enuPeldaTix.TypeWord:
                        case DataTypes.enuPeldaTix.TypeInt16:
                        case DataTypes.enuPeldaTix.TypeByte:
                            sSql += " AND " + sPrimaryKey + " <> " + Convert.ToInt64(sExcludedId);
                            break;
                        default:
                            sSql += " AND " + sPrimaryKey + " <> '" + sExcludedId.Replace("'", "''") + "'";
                            break;
                    }
                }

                cmd = _conDb.CreateCommand();
                cmd.Transaction = mTransaction;
                cmd.CommandText = sSql;
                int iValue = Convert.ToInt32(cmd.ExecuteScalar());

                if (iValue == 0)
                {
                    return 1;
                }
                else
                {
                    return iValue;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                return -1;
            }
            finally
            {
                if (cmd != null)
                {
                    cmd.Cancel();
                }
            }
        }

        public string UserId
        {
            set
            {
                msUserId = value;
            }
            get
            {
                return msUserId;
            }
        }

        /// <summary>
        /// The helper is created on first use with this connection and the current transaction;
        /// later reads only pass the current transaction on, so a changed Transaction reaches it.
        /// </summary>
        private ZenlaVik.Tables.Employees_Permissions Permissions
        {
            get
            {
                if (d == null)
                {
                    d = new ZenlaVik.Tables.Employees_Permissions(_conDb, this.Transaction);
                }
                else
                {
                    d.Transaction = this.Transaction;
                }
                return d;
            }
        }

        #endregion

        #region Methoden
        /// <summary>
        /// When both ids are set and IsAllowed refuses the category, PermissionDenied is raised
        /// through ThrowException; with either id empty no check is made.
        /// </summary>
        public void CheckPermission(string category)
        {
            if (msUserId != "" && msMenuId != "" && !this.Permissions.IsAllowed(msUserId, category, msMenuId))
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.PermissionDenied, "", "");
            }
        }

        /// <summary>
        /// Returns true if any trigger row has the named flag convertible to true; a null table, a
        /// missing column or any other exception gives false.
        /// </summary>
        bool GetValueFromTriggerTable(string sValue)
        {
            bool bHasTrigger = false;

            try
            {
                DataTable dt = Triggers;
                if (dt != null)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (DataHandler.CBoolean(dt.Rows[i][sValue]))
                        {
                            bHasTrigger = true;
                        }
                    }
                }
            }
            catch (Exception)
            { bHasTrigger = false; }

            return bHasTrigger;
        }

        /// <summary>
        /// On MySQL and MariaDB the command is kept and only its text and transaction are emptied.
        /// Other providers cancel it and set mCmd to null, so the next Command access creates a new
        /// one. Each method here that runs a statement on Command calls this in its finally block.
        /// </summary>
        protected void CommandClear()
        {
            if (mCmd != null)
            {
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    mCmd.CommandText = "";
                    mCmd.Transaction = null;
                }
                else
                {
                    mCmd.Cancel();
                    mCmd = null;
                }
            }
        }

        /// <summary>
        /// Exceptions are only logged, so 0 comes back both for an empty table and for a failed
        /// query.
        /// </summary>
        public virtual int Count()
        {
            try
            {
                string sSql = "SELECT COUNT(*) FROM " + Tablename;
                Command.CommandText = sSql;
                return DataHandler.CInt(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Builds SELECT ... FROM Tablename and adds SELECT, WHERE or ORDER BY only when the given
        /// part does not already start with that keyword; the filter and order checks trim first
        /// and all checks ignore case. Example: ("Name", "Id &gt; 5", "Name") builds "SELECT Name
        /// FROM T  WHERE Id &gt; 5 ORDER BY Name". Rows are filled through a data adapter, copied
        /// out of the DataSet and renamed to Tablename. On error a message is shown and null
        /// returned.
        /// </summary>
        public virtual DataTable DataTable(string sSelect, string sFilter, string sOrderBy)
        {
            try
            {
                string sSql = ""; 

                if (!sSelect.ToUpper().StartsWith("SELECT")) 
                { sSql = "SELECT "; }

                sSql = sSql + sSelect + " FROM " + Tablename + " ";
                if (!string.IsNullOrEmpty(sFilter))
                {
                    if (!sFilter.Trim().ToUpper().StartsWith("WHERE"))
                    { sSql += " WHERE "; }
                    sSql += sFilter;
                }

                if (!string.IsNullOrEmpty(sOrderBy))
                {
                    if (!sOrderBy.Trim().ToUpper().StartsWith("ORDER"))
                    { sSql += " ORDER BY "; }
                    sSql += sOrderBy;
                }

                Command.CommandText = sSql;
                IDataAdapter da = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                DataSet ds = new DataSet();
                da.Fill(ds);
                DataTable dt = ds.Tables[0].Copy();
                dt.TableName = Tablename;
                ds.Dispose();

                return dt;
            }
            catch (Exception ex)
            {
                _clsExHandler.ShowException(ex);
                return null;
            }
        }

        public virtual DataTable DataTable(string sFilter, string sOrderBy)
        {
            return DataTable("SELECT * ", sFilter, sOrderBy);
        }

        /// <summary>
        /// The ORDER BY keyword is already part of the passed text, so the keyword check in the
        /// three-argument overload does not add it a second time.
        /// </summary>
        public virtual DataTable DataTable(string sFilter, bool bUseOrderBy)
        {
            if (bUseOrderBy)
            { return DataTable(sFilter, " ORDER BY " + PrimaryKeyName + " ASC"); }
            else
            { return DataTable(sFilter, ""); }
        }

        public virtual DataTable DataTable(bool bUseOrderBy)
        {
            return DataTable("", bUseOrderBy);
        }

        /// <summary>
        /// Without arguments every row is listed, sorted by primary key ascending.
        /// </summary>
        public virtual DataTable DataTable()
        {
            return DataTable("", true);
        }

        /// <summary>
        /// With Dialog false the record is deleted without asking. After SqlDelete runs,
        /// CancelUpdate and IsNothing = true mark the handler as holding no record. False means the
        /// user declined or an error was handled without throwing.
        /// </summary>
        public virtual bool Delete(bool Dialog)
        {
            try
            {
                DialogResult Dlg;

                if (Dialog)
                { Dlg = _clsExHandler.DlgDeleteRecord(this.PrimaryKeyValue); }
                else
                { Dlg = DialogResult.Yes; }

                if (Dlg == DialogResult.Yes)
                {
                    Command.CommandText = SqlDelete;
                    Command.ExecuteNonQuery();
                    this.CancelUpdate();
                    this.IsNothing = true;                    

                    return true;
                }
                else
                { return false; }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                return false;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// A missing record is reported by throwing RecordNotFound inside the try, so it passes
        /// through the same handler as a query error and also yields false; OnEx decides whether
        /// either one surfaces.
        /// </summary>
        public virtual bool Exists(string ID, ExHandler.enuExHandling OnEx)
        {

            try
            {
                string sVal = DataHandler.CSqlVal(ID, this._arrFields[this.PrimaryKeyIndex].TypeCode, mDatabaseType).ToString();
                string sSql = "SELECT COUNT(*) FROM " + Tablename + " WHERE " + PrimaryKeyName + "=" + sVal;
                Command.CommandText = sSql;
                int iCount = Convert.ToInt32(Command.ExecuteScalar());
                if (iCount == 0)
                { _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, ID, Tablename); }

                return true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                return false;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// FindPrevious uses FindFirst, the nearest key at or below sID, so an exact match wins
        /// over a smaller key; FindNext is the nearest key at or above.
        /// </summary>
        public bool FindPrevious(string sID, ExHandler.enuExHandling iOnEx)
        {
            return Locate(sID, enuMoveDirections.FindFirst, iOnEx);            
        }

        public bool FindNext(string sID, ExHandler.enuExHandling iOnEx)
        {
            return Locate(sID, enuMoveDirections.FindNext, iOnEx);            
        }

        /// <summary>
        /// Copies reader columns into _arrFields by position, so the reader must return columns in
        /// field-array order and no more than the array holds. Afterwards the change flags are
        /// cleared, edit mode is none and the handler holds a record.
        /// </summary>
        protected void FillFieldArray(IDataReader dr)
        {
            for (int i = 0; i < dr.FieldCount; i++)
            {
                AssignSqlValue(ref this._arrFields[i], dr, i);
                _arrFields[i].ValChanged = false;
            }
            _iEditMode = enuEditModes.EditModeNone;

            mbIsNothing = false;
        }

        /// <summary>
        /// DBNull becomes 0 for the listed integer and decimal type codes; other types, Double and
        /// Single among them, keep DBNull. Any exception is swallowed and the field keeps its
        /// earlier value.
        /// </summary>
        void AssignSqlValue(ref udtField field, IDataReader dr, int iColumn)
        {
            try
            {
                Object obj = dr.GetValue(iColumn);

                if (Convert.IsDBNull(obj))
                {
                    if (field.TypeCode == DataTypes.enuPeldaTix.TypeByte ||
                        field.TypeCode == DataTypes.enuPeldaTix.TypeInt32 ||
                        field.TypeCode == DataTypes.enuPeldaTix.TypeWord ||
                        field.TypeCode == DataTypes.enuPeldaTix.TypeInt16 ||
                        field.TypeCode == DataTypes.enuPeldaTix.TypeInt32 ||
                        field.TypeCode == DataTypes.enuPeldaTix.TypeInt64 ||
                        field.TypeCode == DataTypes.enuPeldaTix.TypeDecimal)
                    {
                        field.Val = 0;
                    }
                    else
                    {
                        field.Val = obj;
                    }
                }
                else
                {
                    field.Val = obj;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The table name is stored before the schema loads because the field array built from it
        /// is what later SQL takes key names and types from.
        /// </summary>
        public void Init(string Tablename)
        {
            _sTablename = Tablename;
            this.InitializeFieldArray(SDDBConnection.GetSchema(_conDb, Tablename, this.Transaction, true));
        }        

        /// <summary>
        /// Directions map as follows: FindFirst uses &lt;= with DESC, FindNext &gt;= with ASC,
        /// MovePrevious &lt; with DESC, MoveNext &gt; with ASC, MoveFirst and MoveLast have no
        /// filter, and any other direction, MoveTo among them, needs an exact match. Example: keys
        /// 10, 20 and 30 with sVal 20 give 10 for MovePrevious, 30 for MoveNext and 20 for
        /// FindFirst and FindNext. For a database type outside the listed ones the SQL text stays
        /// empty.
        /// </summary>
        public virtual bool Locate(string sVal, enuMoveDirections iDirection, ExHandler.enuExHandling iOnEx)
        {
            IDataReader dr = null;

            try
            {
                string sSql = "";
                string sPrimaryKey = PrimaryKeyName;

                // The key is formatted even for MoveFirst and MoveLast, whose queries do not use
                // it.
                string sKeyValue = DataHandler.CSqlVal(sVal, this._arrFields[this.PrimaryKeyIndex].TypeCode, mDatabaseType).ToString();

                switch (iDirection)
                {
                    case enuMoveDirections.FindFirst:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MSAccess:
                                sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sPrimaryKey + " <= " + sKeyValue + " ORDER BY " + sPrimaryKey + " DESC";
                                break;
                            case DataHandler.SupportedDatabases.MariaDB:
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "SELECT * FROM " + Tablename + " WHERE " + sPrimaryKey + " <= " + sKeyValue + " ORDER BY " + sPrimaryKey + " DESC LIMIT 1";
                                break;
                        }
                        break;
                    case enuMoveDirections.FindNext:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MSAccess:
                                sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sPrimaryKey + " >= " + sKeyValue + " ORDER BY " + sPrimaryKey + " ASC";
                                break;
                            case DataHandler.SupportedDatabases.MariaDB:
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "SELECT * FROM " + Tablename + " WHERE " + sPrimaryKey + " >= " + sKeyValue + " ORDER BY " + sPrimaryKey + " ASC LIMIT 1";
                                break;
                        }
                        break;
                    case enuMoveDirections.MoveFirst:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MSAccess:
                                sSql = "SELECT TOP 1 * FROM " + Tablename + " ORDER BY " + sPrimaryKey + " ASC";
                                break;
                            case DataHandler.SupportedDatabases.MariaDB:
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "SELECT * FROM " + Tablename + " ORDER BY " + sPrimaryKey + " ASC LIMIT 1";
                                break;
                        }
                        break;
                    case enuMoveDirections.MovePrevious:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MSAccess:
                                sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sPrimaryKey + " < " + sKeyValue + " ORDER BY " + sPrimaryKey + " DESC";
                                break;
                            case DataHandler.SupportedDatabases.MariaDB:
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "SELECT * FROM " + Tablename + " WHERE " + sPrimaryKey + " < " + sKeyValue + " ORDER BY " + sPrimaryKey + " DESC LIMIT 1";
                                break;
                        }
                        break;
                    case enuMoveDirections.MoveNext:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MSAccess:
                                sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sPrimaryKey + " > " + sKeyValue + " ORDER BY " + sPrimaryKey + " ASC";
                                break;
                            case DataHandler.SupportedDatabases.MariaDB:
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "SELECT * FROM " + Tablename + " WHERE " + sPrimaryKey + " > " + sKeyValue + " ORDER BY " + sPrimaryKey + " ASC LIMIT 1";
                                break;
                        }
                        break;
                    case enuMoveDirections.MoveLast:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MSAccess:
                                sSql = "SELECT TOP 1 * FROM " + Tablename + " ORDER BY " + sPrimaryKey + " DESC";
                                break;
                            case DataHandler.SupportedDatabases.MariaDB:
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "SELECT * FROM " + Tablename + " ORDER BY " + sPrimaryKey + " DESC LIMIT 1";
                                break;
                        }
                        break;
                    default:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.MSAccess:
                                sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sPrimaryKey + "=" + sKeyValue;
                                break;
                            case DataHandler.SupportedDatabases.MariaDB:
                            case DataHandler.SupportedDatabases.MySql:
                                sSql = "SELECT * FROM " + Tablename + " WHERE " + sPrimaryKey + "=" + sKeyValue + " LIMIT 1";
                                break;
                        }
                        break;
                }

                Command.CommandText = sSql;

                dr = Command.ExecuteReader(CommandBehavior.SingleRow);
                // Only the first row is read; the fields are filled from it before CancelUpdate
                // resets the pending edit state.
                if (dr.Read())
                {
                    FillFieldArray(dr);
                    CancelUpdate();
                    this.IsNothing = false;
                    dr.Close();
                    return true;
                }
                else
                {
                    // Without a row, MoveTo reports RecordNotFound with the value and table and
                    // every other direction reports NoMoreRecords; both are raised inside the try,
                    // go to the handler with iOnEx and end in false.
                    if (iDirection == enuMoveDirections.MoveTo)
                    { _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sVal, Tablename); }
                    else
                    { _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.NoMoreRecords); }

                    return false;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, iOnEx);
                return false;
            }
            finally
            {
                // The reader is closed before CommandClear cancels or reuses the shared command,
                // since an open reader keeps that command and its connection busy.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// An empty key is passed because the first and last queries have no key filter.
        /// </summary>
        public bool MoveFirst(ExHandler.enuExHandling iOnEx)
        {
            return Locate("", enuMoveDirections.MoveFirst, iOnEx);            
        }

        public bool MovePrevious(string sID, ExHandler.enuExHandling iOnEx)
        {
            return Locate(sID, enuMoveDirections.MovePrevious, iOnEx);            
        }

        public bool MoveNext(string sID, ExHandler.enuExHandling iOnEx)
        {
            return Locate(sID, enuMoveDirections.MoveNext, iOnEx);            
        }

        public bool MoveLast(ExHandler.enuExHandling iOnEx)
        {
            return Locate("", enuMoveDirections.MoveLast, iOnEx);            
        }

        /// <summary>
        /// The default IgnoreException mode lets a missing record simply return false.
        /// </summary>
        public virtual bool Read(string sID, ExHandler.enuExHandling iOnEx = ExHandler.enuExHandling.IgnoreException)
        {
            return Locate(sID, enuMoveDirections.MoveTo, iOnEx);            
        }

        public virtual void Update()
        {
            try
            {
                string sql = this.SqlCommand;

                // The statement comes from SqlCommand, and nothing runs when it is empty. Example
                // for the replacement below: "SET a=-unendlich, b='n. def.'" becomes "SET a=0,
                // b='n. def.'". Quoted literals are matched first, including doubled and
                // backslash-escaped quotes, and are returned unchanged.
                if (!string.IsNullOrEmpty(sql))
                {
                    //-unendlich und unendlich zu 0 ändern, da kann SQL nichts mit anfangen!
                    //Texte in Hochkommas bleiben, wie sie sind.
                    sql = System.Text.RegularExpressions.Regex.Replace(sql, @"'(?:[^'\\]|''|\\.)*'|-?unendlich|n\. def\.",
                        m => m.Value.StartsWith("'") ? m.Value : "0");

                    // With validation on, a statement flagged by CheckForSqlInjection is not
                    // executed; an exception carrying the statement text goes to the handler in
                    // ThrowException mode. Edit mode becomes EditModeUpdate only after the
                    // statement runs.
                    if (this.mbUseSqlValidation)
                    {
                        if (!TableHandler.CheckForSqlInjection(sql))
                        {
                            this.Command.CommandText = sql;
                            this.Command.ExecuteNonQuery();
                            this._iEditMode = enuEditModes.EditModeUpdate;
                        }
                        else
                        {
                            System.Exception ex = new System.Exception("SQL Injection Attack in Statement:" + Environment.NewLine + sql);
                            _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                        }
                    }
                    else
                    {
                        this.Command.CommandText = sql;
                        this.Command.ExecuteNonQuery();
                        this._iEditMode = enuEditModes.EditModeUpdate;
                    }
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Writes the current record's field values to an XML file, deleting any existing file
        /// first. The text writer emits the declaration, comments and the root start element, and
        /// Close ends that open element so the file loads as a document. A table-named element then
        /// gets MetaDatas, with one PrimaryKey element per key field whose attribute is named after
        /// the field, and Datas, with one element per field holding a Value attribute. Table and
        /// field names become XML names, so a name that is not valid in XML makes node creation
        /// throw into the handler.
        /// </summary>
        public virtual void ExportToXML(string Path)
        {
            XmlDocument xDoc = null;

            try
            {
                if (System.IO.File.Exists(Path))
                {
                    System.IO.File.Delete(Path);
                }

                xDoc = new XmlDocument();
                XmlTextWriter tWriter = new System.Xml.XmlTextWriter(Path, Encoding.UTF8);
                tWriter.Formatting = Formatting.Indented;
                tWriter.WriteStartDocument();
                tWriter.WriteComment("Diese Datei wurde mit dem Programm SD-Win erstellt.");
                tWriter.WriteComment("Sie finden uns unter www.vendor.example");
                tWriter.WriteComment("");
                tWriter.WriteStartElement("SD-Win");
                tWriter.Close();

                xDoc.Load(Path);
                XmlNode xRoot = xDoc.DocumentElement;
                XmlNode xElement = xDoc.CreateNode(XmlNodeType.Element, this.Tablename, "");
                xRoot.AppendChild(xElement);

                XmlNode xSub = xDoc.CreateNode(XmlNodeType.Element, "MetaDatas", "");
                xElement.AppendChild(xSub);
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (_arrFields[i].PrimaryKey)
                    {
                        XmlNode xNode = xDoc.CreateNode(XmlNodeType.Element, "PrimaryKey", "");
                        XmlAttribute xAttr = xDoc.CreateAttribute(_arrFields[i].Fieldname);
                        xAttr.Value = DataHandler.CString(_arrFields[i].Val);
                        xNode.Attributes.Append(xAttr);
                        xSub.AppendChild(xNode);
                    }
                }

                xSub = xDoc.CreateNode(XmlNodeType.Element, "Datas", "");
                xElement.AppendChild(xSub);
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    XmlNode xNode = xDoc.CreateNode(XmlNodeType.Element, _arrFields[i].Fieldname, "");
                    XmlAttribute xAttr = xDoc.CreateAttribute("Value");
                    xAttr.Value = DataHandler.CString(_arrFields[i].Val);
                    xNode.Attributes.Append(xAttr);
                    xSub.AppendChild(xNode);
                }

                xDoc.Save(Path);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                // The document is saved again here whenever it was created, including after an
                // exception.
                if (xDoc != null)
                { xDoc.Save(Path); }
            }
        }
        #endregion
    }
}
