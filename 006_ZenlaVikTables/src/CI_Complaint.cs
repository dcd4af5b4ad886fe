/*
 * Wraps three database tables for complaints: a complaint record, its team rows and its action
 * rows, each as a TableHandlerDb bound to one table name through Init. Complaint is the parent
 * handler. On each access, its Team, Actions and FileAttachments properties lazily create child
 * handlers on the same connection and copy its current transaction into them, and Team and Actions
 * also receive its IdComplaint. Child rows are found, counted and removed by IdComplaint through
 * Query, Count and DeleteAll, which build SQL text for the database dialect in use.
 * Complaint.Delete removes action and team rows before the complaint row, and Complaint.Copy
 * clones a complaint together with its actions and team rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using ZallaFen;
using ZallaFen.DBConnection;


namespace ZenlaVik.Tables
{
    /// <summary>
    /// Complaint_Team
    /// </summary>
    public class Complaint_Team : TableHandlerDb
    {

        /// <summary>
        /// Both constructors pass the connection, and optionally a transaction, to the base class
        /// and then call Init, so the handler is bound to its table before any property is used.
        /// </summary>
        public Complaint_Team(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        public Complaint_Team(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }
        /// <summary>
        /// Binds this handler to tblComplaint_Team; the accessors below read and write fields of
        /// that table by column name.
        /// </summary>
        private void Init()
        {
            Init("tblComplaint_Team");
        }

        #region "Properties"

        /// <summary>
        /// Has no setter, so IdAuto can only be read through this class.
        /// </summary>
        public object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }
        /// <summary>
        /// Links a team row to its complaint; DeleteAll, Query and Count all filter on this column.
        /// </summary>
        public object IdComplaint
        {
            get { return FieldValGet("IdComplaint"); }
            set { FieldValSet("IdComplaint", value); }
        }
        public object IdEmployee
        {
            get { return FieldValGet("IdEmployee"); }
            set { FieldValSet("IdEmployee", value); }
        }
        public object Role
        {
            get { return FieldValGet("Role"); }
            set { FieldValSet("Role", value); }
        }
        #endregion

        /// <summary>
        /// delete all records of the complaint from the database
        /// </summary>
        public bool DeleteAll(int IdComplaint)
        {
            // Removes every team row of the given complaint in one statement. On failure the error
            // message is shown and false is returned, and CommandClear runs in finally in both
            // cases so the shared Command is left empty.
            bool succeeded = false;
            try
            {
                string strSqlInstruction = "DELETE FROM " + Tablename;
                strSqlInstruction += " WHERE IdComplaint=" + IdComplaint;
                // Uses the inherited Command object rather than a new one, which is why it must be
                // cleared afterwards.
                Command.CommandText = strSqlInstruction;
                Command.ExecuteNonQuery();
                succeeded = true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, (ExHandler.enuExHandling.ShowErrorMessage));
            }
            finally
            {
                CommandClear();
            }

            return succeeded;
        }




        /// <summary>
        /// Shortcut for the plain query, without the computed Employee column.
        /// </summary>
        public DataTable Query(int IdComplaint, string sOrderBy, ExHandler.enuExHandling OnEx)
        {
            return Query(IdComplaint, sOrderBy, false, OnEx);
        }

        /// <summary>
        /// Loads the team rows of one complaint into a DataTable. With bExtended the table is
        /// aliased T, and each row gets an extra Employee column from a correlated subquery on
        /// tblEmployees. On any exception the handler reacts as OnEx says and null is returned, so
        /// callers must check for null.
        /// </summary>
        public DataTable Query(int IdComplaint, string sOrderBy, bool bExtended, ExHandler.enuExHandling OnEx)
        {
            try
            {
                string strSQL = "";
                if (bExtended)
                {
                    string sEmp = "";
                    // Only the concatenation syntax differs by dialect: MySql uses CONCAT, while
                    // MSAccess, SQL Server and any other type use '+'. ISNULLCondition is given
                    // the same dialect for both name columns.
                    switch (mDatabaseType)
                    {
                        case DataHandler.SupportedDatabases.MySql:
                            // The column reads as surname, comma and space, then forename, in the
                            // form "Surname, Forename".
                            sEmp = "(SELECT CONCAT(" + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + ",', '," + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + ") From tblEmployees AS EM WHERE EM.ID=T.IdEmployee) AS Employee";
                            break;
                        case DataHandler.SupportedDatabases.MSAccess:
                            sEmp = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + " + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=T.IdEmployee) AS Employee";
                            break;
                        case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        default:
                            sEmp = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + " + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=T.IdEmployee) AS Employee";
                            break;
                    };

                    // The alias T is required here because the Employee subquery refers to
                    // T.IdEmployee.
                    strSQL = "SELECT *, " + sEmp + " FROM " + Tablename + " AS T WHERE IdComplaint=" + IdComplaint;
                }
                else strSQL = "SELECT * FROM " + Tablename + " WHERE IdComplaint=" + IdComplaint;

                // sOrderBy may be given with or without its keywords. "Role" becomes "... ORDER BY
                // Role", while "order by Role" passes the case-insensitive check and is appended
                // as it stands. A null or empty value leaves the rows unsorted.
                if (!string.IsNullOrEmpty(sOrderBy))
                {
                    if (!sOrderBy.ToUpper().StartsWith("ORDER BY")) strSQL += " ORDER BY ";
                    strSQL += " " + sOrderBy;
                }

                // The DataSet is named after the table; Fill puts the result into its first table,
                // which is the one returned.
                DataSet ds = new DataSet(Tablename);
                // The adapter is built with this handler's current Transaction, so the read runs
                // within the same transaction as its writes.
                IDataAdapter da = SDDBConnection.GetAdapter(_conDb, Transaction, strSQL);
                da.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }
        }

        /// <summary>
        /// Counts the team rows of a complaint. Any error is ignored and 0 is returned, so a result
        /// of 0 can also mean that the query failed.
        /// </summary>
        private int Count(int IdComplaint)
        {
            int iResult = 0;
            try
            {
                string strSQL = "SELECT Count(IdAuto) FROM " + Tablename + " AS D WHERE D.IdComplaint=" + IdComplaint;
                Command.CommandText = strSQL;
                // ExecuteScalar returns the single COUNT value as an object, and DataHandler.CInt
                // turns it into an int.
                iResult = DataHandler.CInt(Command.ExecuteScalar());
                return iResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
                return iResult;
            }
            finally
            {
                CommandClear();
            }
        }


    }


    /// <summary>
    /// Complaint_Action
    /// </summary>
    public class Complaint_Action : TableHandlerDb
    {
        /// <summary>
        /// The numbering matches IdActionType in tblComplaint_Action and the labels chosen in
        /// ExtendedQuery. No member has the value 0, which the private Query and Count overloads
        /// take to mean any type.
        /// </summary>
        public enum ComplaintActionType { Immediate = 1, Planed = 2, Introduced = 3, Prevention = 4 };

        public Complaint_Action(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        public Complaint_Action(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }
        /// <summary>
        /// Binds this handler to tblComplaint_Action.
        /// </summary>
        private void Init()
        {
            Init("tblComplaint_Action");
        }

        #region "Properties"
        public object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }
        public object IdComplaint
        {
            get { return FieldValGet("IdComplaint"); }
            set { FieldValSet("IdComplaint", value); }
        }
        /// <summary>
        /// Holds a ComplaintActionType number; Query and Count filter on it when a type greater
        /// than 0 is given.
        /// </summary>
        public object IdActionType
        {
            get { return FieldValGet("IdActionType"); }
            set { FieldValSet("IdActionType", value); }
        }
        public object StartDate
        {
            get { return FieldValGet("StartDate"); }
            set { FieldValSet("StartDate", value); }
        }
        public object EndDate
        {
            get { return FieldValGet("EndDate"); }
            set { FieldValSet("EndDate", value); }
        }
        public object PosNr
        {
            get { return FieldValGet("PosNr"); }
            set { FieldValSet("PosNr", value); }
        }
        public object IdEmployee
        {
            get { return FieldValGet("IdEmployee"); }
            set { FieldValSet("IdEmployee", value); }
        }
        /// <summary>
        /// Copy resets this to false on every cloned action.
        /// </summary>
        public object CompletelyProcessed
        {
            get { return FieldValGet("CompletelyProcessed"); }
            set { FieldValSet("CompletelyProcessed", value); }
        }
        public object ImplementedDate
        {
            get { return FieldValGet("ImplementedDate"); }
            set { FieldValSet("ImplementedDate", value); }
        }
        public object Description
        {
            get { return FieldValGet("Description"); }
            set { FieldValSet("Description", value); }
        }

        #endregion
        /// <summary>
        /// Builds a SELECT with no WHERE or ORDER BY, so callers can append their own filter and
        /// sort. It yields one row per action, carrying the columns of its complaint, article and
        /// address. It is static and depends only on the dialect, so it needs no handler instance.
        /// </summary>
        public static string ExtendedQuery(ZallaFen.DataHandler.SupportedDatabases mDatabaseType)
        {
            string sAttachmentCount = "";
            string sEmp = "";
            string sActionType = "";

            // Each branch writes the same three expressions in its own dialect's syntax: a
            // conditional (CASE or IIF), a text conversion of the complaint id, and name
            // concatenation.
            switch (mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MySql:
                    // AttachmentCount is a 0/1 flag, not the count; for example, 3 matching
                    // attachment rows give 1 and none give 0. Attachments are matched by fixed
                    // source table and field names, and by the complaint id converted to text,
                    // since SourceId is compared as a string.
                    sAttachmentCount = "CAST(CASE WHEN (SELECT COUNT(IdAuto) FROM tblFileAttachments WHERE SourceTable='tblComplaint' AND SourceField='IdComplaint' AND SourceId=CAST(C.IdComplaint AS char))=0 THEN 0 ELSE 1 END AS signed integer) AS AttachmentCount";
                    sEmp = "(SELECT CONCAT(" + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + ",', '," + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + ") From tblEmployees AS EM WHERE EM.ID=CA.IdEmployee) AS Employee";
                    // IdActionType values 1, 2 and 3 each get their own label; any other value, 4
                    // included, falls to the ELSE label.
                    sActionType = "CASE CA.IdActionType WHEN 1 THEN 'Sofortmaßnahme' WHEN 2 THEN 'geplante Abstellmaßnahme' WHEN 3 THEN 'eingeführte Abstellmaßnahme' ELSE 'Vermeidung' END AS ActionType";
                    break;
                case DataHandler.SupportedDatabases.MSAccess:
                    sAttachmentCount = "IIF((SELECT COUNT(IdAuto) FROM tblFileAttachments WHERE SourceTable='tblComplaint' AND SourceField='IdComplaint' AND SourceId=CStr(C.IdComplaint))=0,0,1) AS AttachmentCount";
                    sEmp = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + " + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=CA.IdEmployee) AS Employee";
                    // Nested IIF calls reproduce the same mapping that the CASE expression gives
                    // in the other branches.
                    sActionType = "IIF(CA.IdActionType=1,'Sofortmaßnahme',IIF(CA.IdActionType=2,'geplante Abstellmaßnahme',IIF(CA.IdActionType=3,'eingeführte Abstellmaßnahme','Vermeidung'))) AS ActionType";
                    break;
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                default:
                    sAttachmentCount = "CASE WHEN (SELECT COUNT(IdAuto) FROM tblFileAttachments WHERE SourceTable='tblComplaint' AND SourceField='IdComplaint' AND SourceId=CONVERT(varchar,C.IdComplaint))=0 THEN 0 ELSE 1 END AS AttachmentCount";
                    sEmp = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + " + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=CA.IdEmployee) AS Employee";
                    sActionType = "CASE CA.IdActionType WHEN 1 THEN 'Sofortmaßnahme' WHEN 2 THEN 'geplante Abstellmaßnahme' WHEN 3 THEN 'eingeführte Abstellmaßnahme' ELSE 'Vermeidung' END AS ActionType";
                    break;
            };



            // ComplaintState is looked up among the tblConstants rows of grouping COMPSTATE whose
            // Nr equals the complaint's IdComplaintState. Action columns that would collide with
            // complaint columns get their own aliases: ActionStartDate, ActionEndDate and
            // IdAutoAction.
            string strSQL = "SELECT C.*, AR.DescriptionLine1, AD.CompanyName1, " + sAttachmentCount + "," + sActionType + ",  (SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants.Grouping='COMPSTATE' AND tblConstants.Nr=C.IdComplaintState) AS ComplaintState, CA.IdEmployee, " + sEmp + ", CA.StartDate AS ActionStartDate, CA.EndDate AS ActionEndDate, CA.Description, CA.CompletelyProcessed, CA.IdActionType, CA.PosNr , CA.IdAuto AS IdAutoAction ";
            // The RIGHT JOINs keep a complaint even when its address or article row is missing.
            // The INNER JOIN keeps only complaints with at least one action, and a complaint with
            // three actions yields three rows.
            strSQL += " FROM (tblArticles AS AR RIGHT JOIN (tblAdress AS AD RIGHT JOIN tblComplaint AS C ON AD.ID = C.IdAdress) ON AR.ID = C.IdArticle) INNER JOIN tblComplaint_Action AS CA ON C.IdComplaint = CA.IdComplaint ";
            return strSQL;
        }

        /// <summary>
        /// delete all records of the complaint from the database
        /// </summary>
        public bool DeleteAll(int IdComplaint)
        {
            // Removes every action row of the complaint. Errors are shown, false is returned, and
            // the Command is cleared in finally, as in Complaint_Team.DeleteAll.
            bool succeeded = false;
            try
            {
                string strSqlInstruction = "DELETE FROM " + Tablename;
                strSqlInstruction += " WHERE IdComplaint=" + IdComplaint;
                Command.CommandText = strSqlInstruction;
                Command.ExecuteNonQuery();
                succeeded = true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, (ExHandler.enuExHandling.ShowErrorMessage));
            }
            finally
            {
                CommandClear();
            }

            return succeeded;
        }



        /// <summary>
        /// Returns the complaint's actions of every type, since the type 0 turns off the type
        /// filter.
        /// </summary>
        public DataTable Query(int IdComplaint, ExHandler.enuExHandling OnEx)
        {
            return Query(IdComplaint, 0, "", OnEx);
        }
        /// <summary>
        /// The enum is passed as its number; for example, ComplaintActionType.Prevention becomes 4.
        /// </summary>
        public DataTable Query(int IdComplaint, ComplaintActionType type, ExHandler.enuExHandling OnEx)
        {
            return Query(IdComplaint, (int)type, "", OnEx);
        }
        public DataTable Query(int IdComplaint, ComplaintActionType type, string sOrderBy, ExHandler.enuExHandling OnEx)
        {
            return Query(IdComplaint, (int)type, sOrderBy, OnEx);
        }
        /// <summary>
        /// The worker behind the public overloads. It always adds the Employee column through the
        /// alias T, and adds the type filter only when IdActionType is greater than 0. For example,
        /// complaint 7 with type 2 gives "... WHERE T.IdComplaint=7 AND T.IdActionType=2". Errors
        /// are handled as OnEx says, and null is returned.
        /// </summary>
        private DataTable Query(int IdComplaint, int IdActionType, string sOrderBy, ExHandler.enuExHandling OnEx)
        {
            try
            {
                string sParam = "";
                // The same dialect switch as in Complaint_Team.Query: CONCAT for MySql and '+'
                // otherwise.
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MySql:
                        sParam = "(SELECT CONCAT(" + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + ",', '," + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + ") From tblEmployees AS EM WHERE EM.ID=T.IdEmployee) AS Employee";
                        break;
                    case DataHandler.SupportedDatabases.MSAccess:
                        sParam = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + " + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=T.IdEmployee) AS Employee";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    default:
                        sParam = "(SELECT " + SQLSearchHelper.ISNULLCondition("Surname", false, mDatabaseType) + " + ', ' + " + SQLSearchHelper.ISNULLCondition("Forename", false, mDatabaseType) + " From tblEmployees AS EM WHERE EM.ID=T.IdEmployee) AS Employee";
                        break;
                };
                string strSQL = "SELECT *, " + sParam + " FROM " + Tablename + " AS T WHERE T.IdComplaint=" + IdComplaint;
                if (IdActionType > 0) strSQL += " AND T.IdActionType=" + IdActionType;
                if (!string.IsNullOrEmpty(sOrderBy))
                {
                    if (!sOrderBy.ToUpper().StartsWith("ORDER BY")) strSQL += " ORDER BY ";
                    strSQL += " " + sOrderBy;
                }

                DataSet ds = new DataSet(Tablename);
                IDataAdapter da = SDDBConnection.GetAdapter(_conDb, Transaction, strSQL);
                da.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }
        }




        /// <summary>
        /// Counts all actions of a complaint; the type 0 means no filter.
        /// </summary>
        public int Count(int IdComplaint)
        {
            return Count(IdComplaint, 0);
        }
        public int Count(int IdComplaint, ComplaintActionType type)
        {
            return Count(IdComplaint, (int)type);
        }
        /// <summary>
        /// Any error is swallowed and 0 is returned. For example, if complaint 7 has actions of
        /// types 1, 1 and 3, then Count(7, Immediate) gives 2 and Count(7) gives 3.
        /// </summary>
        private int Count(int IdComplaint, int IdActionType)
        {
            int iResult = 0;
            try
            {
                string strSQL = "SELECT Count(IdAuto) FROM " + Tablename + " AS D WHERE D.IdComplaint=" + IdComplaint;
                if (IdActionType > 0) strSQL += " AND D.IdActionType=" + IdActionType;
                Command.CommandText = strSQL;
                iResult = DataHandler.CInt(Command.ExecuteScalar());
                return iResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
                return iResult;
            }
            finally
            {
                CommandClear();
            }
        }



    }


    /// <summary>
    /// Complaint
    /// </summary>
    public class Complaint : TableHandlerDb
    {

        /// <summary>
        /// Cached child handler, created on the first access of Team and reused after that.
        /// </summary>
        Complaint_Team mclsComplaint_Team = null;
        /// <summary>
        /// Each access refreshes the child's Transaction, so the child joins whatever transaction
        /// the complaint uses at that moment. It also keeps the child's IdComplaint in step with
        /// the loaded complaint.
        /// </summary>
        public Complaint_Team Team
        {
            get
            {
                if (mclsComplaint_Team == null)
                {
                    mclsComplaint_Team = new Complaint_Team(_conDb, Transaction);
                }
                else
                {
                    mclsComplaint_Team.Transaction = this.Transaction;
                }
                // When no complaint record is loaded (IsNothing), the child's IdComplaint is
                // cleared so that no earlier id is left on it.
                if (this.IsNothing)
                {
                    mclsComplaint_Team.IdComplaint = null;
                }
                else
                {
                    // The complaint id is copied only if the child has none yet (CInt gives 0) and
                    // the complaint has one. An id already set on the child is not overwritten
                    // here.
                    if (DataHandler.CInt(mclsComplaint_Team.IdComplaint) == 0 && DataHandler.CInt(this.IdComplaint) != 0)
                    {
                        mclsComplaint_Team.IdComplaint = this.IdComplaint;
                    }
                }
                return mclsComplaint_Team;
            }
        }




        /// <summary>
        /// The same lazy caching, transaction refresh and id handling as Team, applied to the
        /// action rows.
        /// </summary>
        Complaint_Action mclsComplaint_Action = null;
        public Complaint_Action Actions
        {
            get
            {
                if (mclsComplaint_Action == null)
                {
                    mclsComplaint_Action = new Complaint_Action(_conDb, Transaction);
                }
                else
                {
                    mclsComplaint_Action.Transaction = this.Transaction;
                }
                if (this.IsNothing)
                {
                    mclsComplaint_Action.IdComplaint = null;
                }
                else
                {
                    if (DataHandler.CInt(mclsComplaint_Action.IdComplaint) == 0 && DataHandler.CInt(this.IdComplaint) != 0)
                    {
                        mclsComplaint_Action.IdComplaint = this.IdComplaint;
                    }
                }
                return mclsComplaint_Action;
            }
        }


        /// <summary>
        /// Unlike Team and Actions, this handler only receives the transaction; no complaint id is
        /// pushed into it.
        /// </summary>
        FileAttachments mclsFileAttachments = null;
        /// <summary>
        /// FileAttachments-Container
        /// </summary>
        public FileAttachments FileAttachments
        {
            get
            {
                if (mclsFileAttachments == null)
                {
                    mclsFileAttachments = new FileAttachments(_conDb, Transaction);
                }
                else
                {
                    mclsFileAttachments.Transaction = this.Transaction;
                }
                return mclsFileAttachments;
            }
        }



        public Complaint(IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        public Complaint(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }
        private void Init()
        {
            Init("tblComplaint");
        }

        #region "Properties"

        /// <summary>
        /// Has no setter, so the complaint id can only be read through this class.
        /// </summary>
        public object IdComplaint
        {
            get { return FieldValGet("IdComplaint"); }
        }



        public object ComplaintNumber
        {
            get { return FieldValGet("ComplaintNumber"); }
            set { FieldValSet("ComplaintNumber", value); }
        }
        public object ReferToIdDocType
        {
            get { return FieldValGet("ReferToIdDocType"); }
            set { FieldValSet("ReferToIdDocType", value); }
        }
        public object ReferToIdDoc
        {
            get { return FieldValGet("ReferToIdDoc"); }
            set { FieldValSet("ReferToIdDoc", value); }
        }
        public object ReferToIdCompany
        {
            get { return FieldValGet("ReferToIdCompany"); }
            set { FieldValSet("ReferToIdCompany", value); }
        }
        public object IdAdress
        {
            get { return FieldValGet("IdAdress"); }
            set { FieldValSet("IdAdress", value); }
        }
        public object IdArticle
        {
            get { return FieldValGet("IdArticle"); }
            set { FieldValSet("IdArticle", value); }
        }
        public object StartDate
        {
            get { return FieldValGet("StartDate"); }
            set { FieldValSet("StartDate", value); }
        }
        public object EndDate
        {
            get { return FieldValGet("EndDate"); }
            set { FieldValSet("EndDate", value); }
        }
        public object IdComplaintState
        {
            get { return FieldValGet("IdComplaintState"); }
            set { FieldValSet("IdComplaintState", value); }
        }
        public object IdComplaintType
        {
            get { return FieldValGet("IdComplaintType"); }
            set { FieldValSet("IdComplaintType", value); }
        }
        public object IdComplaintResult
        {
            get { return FieldValGet("IdComplaintResult"); }
            set { FieldValSet("IdComplaintResult", value); }
        }
        public object InspectionNumber
        {
            get { return FieldValGet("InspectionNumber"); }
            set { FieldValSet("InspectionNumber", value); }
        }
        public object InspectionDate
        {
            get { return FieldValGet("InspectionDate"); }
            set { FieldValSet("InspectionDate", value); }
        }
        public object CauseOfFailure
        {
            get { return FieldValGet("CauseOfFailure"); }
            set { FieldValSet("CauseOfFailure", value); }
        }
        public object ErrorDescription
        {
            get { return FieldValGet("ErrorDescription"); }
            set { FieldValSet("ErrorDescription", value); }
        }
        public object TeamSuccess
        {
            get { return FieldValGet("TeamSuccess"); }
            set { FieldValSet("TeamSuccess", value); }
        }
        public object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            set { FieldValSet("IdCompany", value); }
        }
        public object CostsInternal
        {
            get { return FieldValGet("CostsInternal"); }
            set { FieldValSet("CostsInternal", value); }
        }
        public object CostsExternal
        {
            get { return FieldValGet("CostsExternal"); }
            set { FieldValSet("CostsExternal", value); }
        }
        /// <summary>
        /// Computed, not stored: both cost fields are converted by DataHandler.CDouble and added.
        /// For example, internal 100 and external 25.5 give 125.5.
        /// </summary>
        public double CostsTotal
        {
            get
            {
                return DataHandler.CDouble(CostsInternal) + DataHandler.CDouble(CostsExternal);
            }
        }
        #endregion


        /// <summary>
        /// delete record
        /// </summary>
        public override bool Delete(bool Dialog)
        {
            try
            {
                //delete
                DialogResult dlgreslt;
                // With Dialog set to true, the user is asked through DlgDeleteRecord with the
                // primary key value; with false, the delete goes ahead as if Yes had been chosen.
                if (Dialog)
                {
                    dlgreslt = _clsExHandler.DlgDeleteRecord(PrimaryKeyValue);
                }
                else dlgreslt = DialogResult.Yes;

                if (dlgreslt == DialogResult.Yes)
                {
                    // Action and team rows are deleted first, then the complaint row itself. The
                    // results of DeleteAll are not checked, so a failure there shows its own
                    // message while the complaint delete still runs.
                    Actions.DeleteAll(DataHandler.CInt(IdComplaint));
                    Team.DeleteAll(DataHandler.CInt(IdComplaint));
                    // SqlDelete is not declared in this class; it comes from the base handler.
                    Command.CommandText = SqlDelete;
                    Command.ExecuteNonQuery();
                    // Once the row is gone, pending edits are discarded and IsNothing is set. On
                    // their next access, this also makes Team and Actions clear their IdComplaint.
                    CancelUpdate();
                    IsNothing = true;
                    return (true);
                }
                return (false);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return (false);
            }
            finally
            {
                CommandClear();
            }
        }






        /// <summary>
        /// Clones this complaint as a new record, then clones each of its action rows and team rows
        /// under the new complaint id. Everything runs on this complaint's connection and
        /// transaction. An error at any step shows a message and stops the copy, and rows written
        /// before it remain.
        /// </summary>
        public void Copy()
        {
            try
            {
                // The permission check runs first, before any record is created.
                CheckPermission("MENU_A1");


                // A separate handler for the new record, sharing the connection and transaction of
                // this one.
                Complaint cCopyValue = new Complaint(Connection, Transaction);
                cCopyValue.Add();
                //datafields
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Primary key fields are skipped, so the new record keeps its own key; every
                    // other field is copied value for value from the loaded record.
                    if (_arrFields[i].PrimaryKey == false)
                    {
                        cCopyValue.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                    }
                }


                // The clone starts with an empty complaint number and no end date.
                cCopyValue.ComplaintNumber = "";
                cCopyValue.EndDate = null;
                cCopyValue.Update();


                //records kopieren
                Int32 iID = DataHandler.CInt(cCopyValue.IdComplaint);
                // If the new record's id reads as 0 after Update, MaxId is used as its id instead.
                if (DataHandler.CInt(cCopyValue.IdComplaint) == 0) iID = MaxId;


                // Reads the source actions of every type through this.Actions. The clones are
                // written through cCopyValue.Actions, which is a separate handler.
                DataTable dt = Actions.Query(DataHandler.CInt(this.IdComplaint), ExHandler.enuExHandling.ShowErrorMessage);
                foreach (DataRow dr in dt.Rows)
                {
                    cCopyValue.Actions.Add();
                    foreach (System.Data.DataColumn c in dr.Table.Columns)
                    {
                        // Columns are matched to fields by name. An index of -1 and primary key
                        // fields are skipped, so only known non-key fields are copied; for
                        // example, the computed Employee column is not copied unless the handler
                        // has a field of that name.
                        int iField = cCopyValue.Actions.FieldIndex(c.ColumnName);
                        if (iField != -1 && !cCopyValue.Actions.FieldIsPrimaryKey(iField))
                        {
                            cCopyValue.Actions.FieldValSet(iField, dr.ItemArray.GetValue(c.Ordinal));
                        }
                    }
                    // The link to the new complaint is set after the column loop, because the loop
                    // copied the source row's IdComplaint.
                    cCopyValue.Actions.IdComplaint = iID;
                    // Cloned actions start open again, with no end date and not marked as
                    // completely processed.
                    cCopyValue.Actions.EndDate = null;
                    cCopyValue.Actions.CompletelyProcessed = false;
                    cCopyValue.Actions.Update();
                }

                // A non-extended, unsorted query, so only the table's own columns come back.
                dt = Team.Query(DataHandler.CInt(this.IdComplaint), "", ExHandler.enuExHandling.ShowErrorMessage);
                foreach (DataRow dr in dt.Rows)
                {
                    cCopyValue.Team.Add();
                    foreach (System.Data.DataColumn c in dr.Table.Columns)
                    {
                        int iField = cCopyValue.Team.FieldIndex(c.ColumnName);
                        if (iField != -1 && !cCopyValue.Team.FieldIsPrimaryKey(iField))
                        {
                            cCopyValue.Team.FieldValSet(iField, dr.ItemArray.GetValue(c.Ordinal));
                        }
                    }
                    // Points each cloned team row to the new complaint before Update, replacing
                    // the source id copied by the loop.
                    cCopyValue.Team.IdComplaint = iID;
                    cCopyValue.Team.Update();
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }

        }



    }
}
