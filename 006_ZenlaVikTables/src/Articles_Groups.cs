/*
 * Reads and deletes rows of tblArticles_Groups and splits them into main groups, whose Grouping is
 * empty, and sub groups, whose Grouping holds a value. The properties read and write single
 * columns of the loaded record through the base handler's field store, and Read2 loads one row
 * into that store through the shared Command. Each list and query method builds a SELECT in the
 * current database's dialect with a combined "ID - Lettering" Description column. It fills a
 * DataSet through SDDBConnection.GetAdapter inside the current Transaction, then either binds the
 * result to a Windows Forms list control or returns it. Errors go to _clsExHandler, mostly with
 * LogException, after which queries return null and Read2 returns false.
 */
using System;
using System.Data;
using System.Windows.Forms;

using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Summary description for Articles_Groups.
    /// </summary>
    public class Articles_Groups : TableHandlerDb
    {
        //Constructor
        public Articles_Groups(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        public Articles_Groups(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }

        /// <summary>
        /// Both constructors end here, binding the handler to tblArticles_Groups after the base
        /// constructor has run; the queries below build their FROM clause from Tablename.
        /// </summary>
        private void Init()
        {
            Init("tblArticles_Groups");
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// it's becomes it''s. A null comes back as null, and string concatenation then writes
        /// nothing between the quotes.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        //PROPERTIES ***********************************************************************
        //ID
        public object ID
        {
            get
            {
                // Each property reads or writes the named column of the currently loaded record
                // through the base handler. The values are untyped objects, so callers convert
                // them themselves.
                return FieldValGet("ID");
            }
            set
            {
                FieldValSet("ID", value);
            }
        }

        //Lettering
        public object Lettering
        {
            get
            {
                return FieldValGet("Lettering");
            }
            set
            {
                FieldValSet("Lettering", value);
            }
        }

        //Grouping
        public object Grouping
        {
            get
            {
                return FieldValGet("Grouping");
            }
            set
            {
                FieldValSet("Grouping", value);
            }
        }

        //IdPurchaseAccount
        public object IdPurchaseAccount
        {
            get
            {
                return FieldValGet("IdPurchaseAccount");
            }
            set
            {
                FieldValSet("IdPurchaseAccount", value);
            }
        }

        //IdSalesAccount
        public object IdSalesAccount
        {
            get
            {
                return FieldValGet("IdSalesAccount");
            }
            set
            {
                FieldValSet("IdSalesAccount", value);
            }
        }

        //IsForCashBox
        public object IsForCashBox
        {
            // Query uses this column when bForCashBox is true and keeps only rows whose
            // IsForCashBox is true.
            get { return FieldValGet("IsForCashBox"); }
            set { FieldValSet("IsForCashBox", value); }
        }
        /// <summary>
        /// Binds the rows returned by the base DataTable() to ctlX, showing Lettering and using ID
        /// as the value. Unlike the methods below, there is no main or sub filter here.
        /// </summary>
        public void FillListControl(Control ctlX, string emptyItem)
        {
            try
            {
                //Fill list control...
                ScreenHandler.ListControlFill(ctlX, DataTable(), "Lettering", "ID", false, emptyItem);
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); }
        }

        /// <summary>
        /// Shortcut that shows the combined Description column, for example "A1 - Tools", as the
        /// visible text.
        /// </summary>
        public void FillListControlOnlyMain(Control ctlX, string emptyItem)
        {
            this.FillListControlOnlyMain(ctlX, emptyItem, "Description");

        }
        public void FillListControlOnlyMain(Control ctlX, string emptyItem, string DisplayMember)
        {
            try
            {
                // Builds Description from ID, " - " and Lettering in each dialect's syntax: IIF on
                // Access, ISNULL on SQL Server and Azure, and CONCAT with IFNULL on all others. A
                // null Lettering is turned into '', so ID A1 gives "A1 - " rather than a null
                // Description when the + operator meets a null.
                string sSQL = "SELECT ID, Lettering, ";

                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sSQL = sSQL + "ID + ' - ' + IIF(Lettering IS NULL, '', Lettering) AS Description";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    sSQL = sSQL + "ID + ' - ' + ISNULL(Lettering, '') AS Description";
                }
                else
                {
                    sSQL = sSQL + "CONCAT(ID, ' - ', IFNULL(Lettering, '')) AS Description";
                }

                // Main groups only: the Grouping column, escaped for the dialect and wrapped by
                // DataHandler.IsNullCondition, must equal ''. Rows are sorted by ID.
                sSQL = sSQL + " FROM " + Tablename + " WHERE " + DataHandler.IsNullCondition(DataHandler.EscapeSqlField("Grouping", mDatabaseType), mDatabaseType) + " = '' ORDER BY ID ASC";

                DataSet retDS = new DataSet(Tablename);
                IDataAdapter dAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSQL);

                dAdapter.Fill(retDS);

                // Binds the first table of the filled set. DisplayMember picks the shown column,
                // such as Description, ID or Lettering, and ID is always the value member.
                ScreenHandler.ListControlFill(ctlX, retDS.Tables[0], DisplayMember, "ID", false, emptyItem);
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); }
        }

        /// <summary>
        /// Same query as FillListControlOnlyMain but with the opposite filter, so only rows with a
        /// non-empty Grouping are listed.
        /// </summary>
        public void FillListControlOnlySub(Control ctlX, string emptyItem, string DisplayMember)
        {
            try
            {
                string sSQL = "SELECT ID, Lettering, ";

                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sSQL = sSQL + "ID + ' - ' + IIF(Lettering IS NULL, '', Lettering) AS Description";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    sSQL = sSQL + "ID + ' - ' + ISNULL(Lettering, '') AS Description";
                }
                else
                {
                    sSQL = sSQL + "CONCAT(ID, ' - ', IFNULL(Lettering, '')) AS Description";
                }

                sSQL = sSQL + " FROM " + Tablename + " WHERE " + DataHandler.IsNullCondition(DataHandler.EscapeSqlField("Grouping", mDatabaseType), mDatabaseType) + " <> '' ORDER BY ID ASC";

                DataSet retDS = new DataSet(Tablename);
                IDataAdapter dAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSQL);

                dAdapter.Fill(retDS);

                ScreenHandler.ListControlFill(ctlX, retDS.Tables[0], DisplayMember, "ID", false, emptyItem);
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); }
        }

        /// <summary>
        /// Mind the argument order: here the second string is the grouping value, while the
        /// three-argument overload takes emptyItem second. This overload passes '' as emptyItem and
        /// shows Description.
        /// </summary>
        public void FillListControlOnlySub(Control ctlX, string grouping)
        {
            this.FillListControlOnlySub(ctlX, grouping, "", "Description");
        }

        /// <summary>
        /// Lists only the rows whose Grouping exactly equals grouping, which are the same rows that
        /// DeleteSubs removes. The value is quoted through SqlText and compared without
        /// IsNullCondition.
        /// </summary>
        public void FillListControlOnlySub(Control ctlX, string grouping, string emptyItem, string DisplayMember)
        {
            try
            {
                string sSQL = "SELECT ID, Lettering, ";

                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sSQL = sSQL + "ID + ' - ' + IIF(Lettering IS NULL, '', Lettering) AS Description";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    sSQL = sSQL + "ID + ' - ' + ISNULL(Lettering, '') AS Description";
                }
                else
                {
                    sSQL = sSQL + "CONCAT(ID, ' - ', IFNULL(Lettering, '')) AS Description";
                }

                // For grouping G1 the filter reads Grouping = 'G1', with the column name escaped
                // for the current dialect.
                sSQL = sSQL + " FROM " + Tablename + " WHERE " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " = '" + SqlText(grouping) + "' ORDER BY ID ASC";

                DataSet retDS = new DataSet(Tablename);
                IDataAdapter dAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSQL);

                dAdapter.Fill(retDS);

                ScreenHandler.ListControlFill(ctlX, retDS.Tables[0], DisplayMember, "ID", false, emptyItem);
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); }
        }

        /// <summary>
        /// The shorter overloads fill in the defaults: no cash-box filter and no extra condition.
        /// </summary>
        public DataTable Query(bool bUseSubGroups)
        {
            return this.Query(bUseSubGroups, false, "");
        }

        public DataTable Query(bool bUseSubGroups, string sWhere)
        {
            return this.Query(bUseSubGroups, false, sWhere);
        }

        public DataTable Query(bool bUseSubGroups, bool bForCashBox)
        {
            return this.Query(bUseSubGroups, bForCashBox, "");
        }

        /// <summary>
        /// Returns ID, Lettering and Description for main groups when bUseSubGroups is false, or
        /// for sub groups when it is true, optionally narrowed by the cash-box flag and sWhere.
        /// </summary>
        public DataTable Query(bool bUseSubGroups, bool bForCashBox, string sWhere)
        {
            try
            {
                string sSQL = "SELECT ID, Lettering, ";

                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sSQL = sSQL + "ID + ' - ' + IIF(Lettering IS NULL, '', Lettering) AS Description";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlAzure)
                {
                    sSQL = sSQL + "ID + ' - ' + ISNULL(Lettering, '') AS Description";
                }
                else
                {
                    sSQL = sSQL + "CONCAT(ID, ' - ', IFNULL(Lettering, '')) AS Description";
                }

                sSQL = sSQL + " FROM " + Tablename;

                if (bUseSubGroups)
                {
                    sSQL = sSQL + " WHERE " + DataHandler.IsNullCondition(DataHandler.EscapeSqlField("Grouping", mDatabaseType), mDatabaseType) + " <> '' ";
                }
                else
                {
                    sSQL = sSQL + " WHERE " + DataHandler.IsNullCondition(DataHandler.EscapeSqlField("Grouping", mDatabaseType), mDatabaseType) + " = '' ";
                }

                if (bForCashBox)
                {
                    // The boolean literal comes from DataHandler.CSqlBool, because each database
                    // writes true differently.
                    sSQL = sSQL + " AND IsForCashBox=" + DataHandler.CSqlBool(true, mDatabaseType);
                }

                //Where
                if (!string.IsNullOrEmpty(sWhere))
                {
                    // sWhere is appended verbatim after AND, so it must be a complete condition in
                    // the current dialect, such as Lettering LIKE 'B%'. Null or empty adds
                    // nothing.
                    sSQL += " AND " + sWhere;
                }

                sSQL = sSQL + " ORDER BY ID ASC";

                DataSet retDS = new DataSet(Tablename);
                IDataAdapter dAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSQL);

                dAdapter.Fill(retDS);

                // Returns the table inside retDS directly; if anything above throws, the catch
                // logs it and returns null.
                return retDS.Tables[0];
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); return null; }
        }

        /// <summary>
        /// Returns only ID and Lettering, renamed to ValueMember and DisplayMember so a caller can
        /// bind them under its own column names. It uses the same main or sub filter as Query, and
        /// the result stays null when anything fails.
        /// </summary>
        public DataTable SelectDataTable(bool bUseSubGroups, string DisplayMember, string ValueMember)
        {
            DataTable retVal = null;

            try
            {
                string sSQL = "";

                if (bUseSubGroups)
                {
                    sSQL = "SELECT ID AS " + DataHandler.EscapeSqlField(ValueMember, mDatabaseType) + ", Lettering AS " + DisplayMember + " FROM " + Tablename;
                    sSQL = sSQL + " WHERE " + DataHandler.IsNullCondition(DataHandler.EscapeSqlField("Grouping", mDatabaseType), mDatabaseType) + " <> '' ";
                }
                else
                {
                    sSQL = "SELECT ID AS " + DataHandler.EscapeSqlField(ValueMember, mDatabaseType) + ", Lettering AS " + DisplayMember + " FROM " + Tablename;
                    sSQL = sSQL + " WHERE " + DataHandler.IsNullCondition(DataHandler.EscapeSqlField("Grouping", mDatabaseType), mDatabaseType) + " = '' ";
                }

                sSQL = sSQL + " ORDER BY ID ASC";

                DataSet retDS = new DataSet(Tablename);
                IDataAdapter dAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSQL);

                dAdapter.Fill(retDS);

                // Copies the table before the DataSet is disposed, so the caller gets a table that
                // no longer belongs to retDS.
                retVal = retDS.Tables[0].Copy();

                retDS.Dispose();

            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); }

            return retVal;
        }

        /// <summary>
        /// Loads the single row that matches both ID and Grouping, so one ID can be looked up under
        /// a given grouping. The finally block closes the reader and calls CommandClear on every
        /// path, including the early returns.
        /// </summary>
        public bool Read2(string id, string grouping, ExHandler.enuExHandling onEx)
        {
            IDataReader myReader = null;

            string cmdText;
            //Read single row *************************************************
            //It is assumed that property Comand was set

            //Construct cmdText
            cmdText = "SELECT * FROM " + Tablename + " WHERE ID = '" + SqlText(id) + "' AND " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " = '" + SqlText(grouping) + "'";

            try
            {
                //It is assumed that property Comand was set
                Command.CommandText = cmdText;
                myReader = Command.ExecuteReader();

                // On a hit, FillFieldArray copies the row and mbIsNothing is cleared to mark that
                // a record is loaded. On a miss, RecordNotFound is reported through the handler
                // and the method returns false.
                if (myReader.Read())
                {
                    FillFieldArray(myReader);
                    mbIsNothing = false;
                    return true;
                }
                else
                {
                    //Sätze: " wurde(n) in der Tabelle/Ansicht nicht gefunden."
                    _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);

                    return false;
                }
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, onEx); return false; }
            finally
            {
                if (myReader != null)
                {
                    myReader.Close();
                    myReader.Dispose();
                }
                CommandClear();
            }
        } //Read

        /// <summary>
        /// Deletes every row whose Grouping equals grouping. It uses a new command from _conDb
        /// rather than the shared Command, so Command's text is left untouched, and failures are
        /// only logged.
        /// </summary>
        public void DeleteSubs(string grouping)
        {
            try
            {
                string SQL = "DELETE FROM " + this.Tablename + " WHERE " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " = '" + SqlText(grouping) + "'";

                IDbCommand cmd = this._conDb.CreateCommand();

                // The command runs inside this handler's Transaction when one is set.
                cmd.Transaction = Transaction;
                cmd.CommandText = SQL;

                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); }
        }

    }
} //Namespace
