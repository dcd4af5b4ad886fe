/*
 * Keeps the planned recurrence dates of one document in tblDocs_Recurrences and tracks which of
 * them have already produced a new document. The caller first sets IdCompany, IdDocType and IdDoc.
 * Those three stored values then scope the deletes, counts, queries and the UpdateRecurrences
 * stamp, and the SqlCommand getter writes them into the record before the base class builds its
 * statement. A row counts as open while GeneratedOn is NULL and as closed once UpdateRecurrences
 * has filled GeneratedOn, the clerk and the RecurrenceId columns. The methods that run Command
 * clear it in a finally block, so the shared command is reset after success and failure alike.
 */
namespace ZenlaVik.Tables
{
    using System;
    using System.Data;
    using System.Data.SqlTypes;
    using System.Windows.Forms;
    using ZallaFen;
    using ZallaFen.DBConnection;
    using static ZallaFen.ExHandler;
    using static ZallaFen.DataTypes;
    using System.Collections.Generic;

    /// <summary>
    /// Subclass of TableHandlerDb bound to tblDocs_Recurrences. Single-record field access comes
    /// from the base class through FieldValGet and FieldValSet, while the set-based methods below
    /// work on every row of the selected document.
    /// </summary>
    public class DocsMerchandise_Recurrences : TableHandlerDb
    {
        /// <summary>
        /// Key of the owning document, kept outside the field array and set through the write-only
        /// properties below; each stays at the int default of 0 until its property is set.
        /// </summary>
        private int miIdCompany;
        private int miIdDocType;
        private int miIdDoc;

        public DocsMerchandise_Recurrences(IDbConnection conDb)
            : base(conDb)
        {
            this.Init();
        }


        public DocsMerchandise_Recurrences(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            this.Init();
        }


        /// <summary>
        /// Loads the field list for tblDocs_Recurrences, then overrides two type codes so
        /// PlanedDate is handled as a date only and GeneratedOn as a date with time. This must
        /// follow Init(string), which fills _arrFields.
        /// </summary>
        private void Init()
        {
            this.Init("tblDocs_Recurrences");
            int dTIndex= this.FieldIndex("PlanedDate");
            this._arrFields[dTIndex].TypeCode = enuPeldaTix.TypeDate;
            dTIndex = this.FieldIndex("GeneratedOn");
            this._arrFields[dTIndex].TypeCode = enuPeldaTix.TypeDateTime;
        }

        #region Fields

        /// <summary>
        /// Read-only here; UpdateRecurrences selects the rows it stamps by an inclusive range of
        /// IdAuto values.
        /// </summary>
        public object IdAuto
        {
            get
            {
                return FieldValGet("IdAuto");
            }
           
        }

        /// <summary>
        /// Write-only: the value lands in miIdCompany and reaches the record only when SqlCommand
        /// is read, besides being used by the SQL built in this class.
        /// </summary>
        public int IdCompany
        {
            set
            {
                this.miIdCompany = value;
            }
        }

        public int IdDocType
        {
            set
            {
                this.miIdDocType = value;
            }
        }

        public int IdDoc
        {
            set
            {
                this.miIdDoc = value;
            }
        }

        /// <summary>
        /// Typed as a date by Init; GetNextPlanedDate takes its minimum over open rows and GetQuery
        /// orders rows by it.
        /// </summary>
        public object PlanedDate
        {
            get
            {
                 return FieldValGet("PlanedDate");
            }
            set
            {
                FieldValSet("PlanedDate", value);
            }
        }

        /// <summary>
        /// Together with RecurrenceIdDocType and RecurrenceIdDoc this names the document generated
        /// from the row; UpdateRecurrences fills all three, and GetQuery looks up DocText through
        /// RecurrenceIdDocType.
        /// </summary>
        public object RecurrenceIdCompany
        {
            get
            {
                return FieldValGet("RecurrenceIdCompany");
            }
            set
            {
                FieldValSet("RecurrenceIdCompany", value);
            }
        }

        public object RecurrenceIdDocType
        {
            get
            {
                return FieldValGet("RecurrenceIdDocType");
            }
            set
            {
                FieldValSet("RecurrenceIdDocType", value);
            }
        }

        public object RecurrenceIdDoc
        {
            get
            {
                return FieldValGet("RecurrenceIdDoc");
            }
            set
            {
                FieldValSet("RecurrenceIdDoc", value);
            }
        }

        /// <summary>
        /// NULL marks an open row; every open or closed filter in this class tests this column.
        /// </summary>
        public object GeneratedOn
        {
            get
            {
                return FieldValGet("GeneratedOn");
            }
            set
            {
                FieldValSet("GeneratedOn", value);
            }
        }

        public object GeneratedIdClerk
        {
            get
            {
                return FieldValGet("GeneratedIdClerk");
            }
            set
            {
                FieldValSet("GeneratedIdClerk", value);
            }
        }

        /// <summary>
        /// Removes every recurrence row of the document, open or closed. The ids are concatenated
        /// as plain integers, so with IdCompany 1, IdDocType 3 and IdDoc 42 the text ends in WHERE
        /// IdCompany=1 AND IdDocType=3 AND IdDoc=42.
        /// </summary>
        public string SqlDeleteAll
        {
            get
            {
                return "DELETE FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc;
            }
        }

        /// <summary>
        /// Same scope as SqlDeleteAll, but the extra GeneratedOn IS NULL keeps closed rows and
        /// their links to generated documents.
        /// </summary>
        public string SqlDeleteAllEmpty
        {
            get
            {
                return "DELETE FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc+ " AND GeneratedOn IS NULL";
            }
        }
       
       
        /// <summary>
        /// Writes the three stored ids into the record each time the statement is requested, so
        /// base.SqlCommand works on the document the caller selected.
        /// </summary>
        public override string SqlCommand
        {
            get
            {
                FieldValSet("IdCompany", miIdCompany);
                FieldValSet("IdDocType", miIdDocType);
                FieldValSet("IdDoc", miIdDoc);
                return base.SqlCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Uses the stored ids; note the overload takes them in the order document, type, company.
        /// </summary>
        public DateTime GetNextPlanedDate()
        {
            return GetNextPlanedDate(miIdDoc,miIdDocType, miIdCompany);
        }

        /// <summary>
        /// Returns the earliest PlanedDate among open rows of the given document. With no open rows
        /// MIN yields NULL, and the result is whatever DataHandler.CDate makes of that. The
        /// fallback value in the catch block is reached only if HandleException returns instead of
        /// throwing.
        /// </summary>
        public DateTime GetNextPlanedDate(int iIdDoc,int iIdDocType,int iIdCompany)
        {
            DateTime dt;
            string sSql;
            try
            {
                sSql = "SELECT MIN(PlanedDate) FROM " + Tablename + " WHERE IdDoc=" + iIdDoc.ToString() + " AND IdDocType=" + iIdDocType.ToString() + " AND IdCompany=" + iIdCompany.ToString() + " AND GeneratedOn IS NULL";
                Command.CommandText = sSql;
                dt = DataHandler.CDate(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                dt =DataHandler.CDate("00:00:00");   
            }
            finally
            {
                CommandClear();
            }
            return dt;
        }

        public int Count()
        {
            return Count(this.miIdDoc, this.miIdDocType, this.miIdCompany);
        }

        /// <summary>
        /// Counts all rows of the document. Since GeneratedOn is either NULL or not, Count equals
        /// CountOpen plus CountClosed for the same document.
        /// </summary>
        public int Count(int iIdDoc, int iIdDocType, int iIdCompany)
        {
            string sSql;
            int iCount;
            try
            {
                sSql = "SELECT Count(*) FROM " + Tablename + " WHERE IdDoc=" + iIdDoc.ToString() + " AND IdDocType=" + iIdDocType.ToString() + " AND IdCompany=" + iIdCompany.ToString();
                Command.CommandText = sSql;
                iCount = Convert.ToInt32(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                iCount = 0;
            }
            finally
            {
                CommandClear();
            }
            return iCount;
        }

        public int CountOpen()
        {
            return CountOpen(this.miIdDoc, this.miIdDocType, this.miIdCompany);
        }

        /// <summary>
        /// Counts rows still waiting to be generated, that is, with GeneratedOn NULL.
        /// </summary>
        public int CountOpen(int iIdDoc, int iIdDocType, int iIdCompany)
        {
            string sSql;
            int iCount;
            try
            {
                sSql = "SELECT Count(*) FROM " + Tablename + " WHERE IdDoc=" + iIdDoc.ToString() + " AND IdDocType=" + iIdDocType.ToString() + " AND IdCompany=" + iIdCompany.ToString() + " AND GeneratedOn IS NULL";
                Command.CommandText = sSql;
                iCount = Convert.ToInt32(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                iCount = 0;
            }
            finally
            {
                CommandClear();
            }
            return iCount;
        }

        /// <summary>
        /// Counts open recurrences across documents of one company. The join to tblDocs on all
        /// three key columns keeps only documents whose CompletelyProcessed flag is false, and only
        /// rows planned on or before To are counted.
        /// </summary>
        public int CountOpen(List<int> IdDocTypes,int iIdCompany,DateTime To)
        {
            string sSql;
            int iCount;
            try
            {
                sSql = "SELECT Count(*) FROM " + Tablename +" AS R INNER JOIN tblDocs AS D ON R.IdDoc = D.IdDoc AND R.IdDocType = D.IdDocType AND R.IdCompany = D.IdCompany  WHERE R.IdCompany=" + iIdCompany.ToString() + " AND R.GeneratedOn IS NULL AND R.IdDocType IN (" ;
                // Commas go only between items: for IdDocTypes [3, 7] the clause becomes IN (3,7).
                // An empty list leaves the parentheses empty.
                for (int x = 0; x < IdDocTypes.Count;x++)
                {
                    sSql = sSql + IdDocTypes[x].ToString();
                    if (x < IdDocTypes.Count-1)
                    {
                        sSql = sSql + ",";
                    }
                }
                // Date and boolean literals are formatted by DataHandler for mDatabaseType, since
                // databases spell them differently.
                sSql = sSql + ") AND R.PlanedDate <=" + ZallaFen.DataHandler.CSqlDate(To, this.mDatabaseType);
                sSql += " AND D.CompletelyProcessed = " + ZallaFen.DataHandler.CSqlBool(false, this.mDatabaseType);
                Command.CommandText = sSql;
                iCount = Convert.ToInt32(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                iCount = 0;
            }
            finally
            {
                CommandClear();
            }
            return iCount;
        }

        public int CountClosed()
        {
            return CountClosed(this.miIdDoc, this.miIdDocType, this.miIdCompany);
        }

        public int CountClosed(int iIdDoc, int iIdDocType, int iIdCompany)
        {
            string sSql;
            int iCount;
            try
            {
                sSql = "SELECT Count(*) FROM " + Tablename + " WHERE IdDoc=" + iIdDoc.ToString() + " AND IdDocType=" + iIdDocType.ToString() + " AND IdCompany=" + iIdCompany.ToString() + " AND GeneratedOn IS NOT NULL";
                Command.CommandText = sSql;
                iCount = Convert.ToInt32(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                iCount = 0;
            }
            finally
            {
                CommandClear();
            }
            return iCount;
        }

        /// <summary>
        /// Marks open rows of the stored document as generated and returns the affected row count.
        /// The parameters name the newly generated document and go into the RecurrenceId columns,
        /// while the WHERE clause uses the stored ids. The IdAuto range is inclusive: first 10 and
        /// last 12 touches at most rows 10, 11 and 12, skipping any already closed.
        /// </summary>
        public int UpdateRecurrences(int iIdDoc,int iIdDocType,int iIdCompany,int iFirstIdAuto,int iLastIdAuto)
        {
            int iCount = 0;
            string sUsrId;
            string sSql;
            try
            {
                sUsrId = msUserId;
                // Without a user id the clerk is recorded as ADMIN.
                if (String.IsNullOrEmpty(sUsrId))
                {
                    sUsrId = "ADMIN";
                }
                // Single quotes in the clerk id are doubled to keep it inside the SQL string
                // literal; GeneratedOn receives DateTime.Now as formatted by CSqlDate.
                sSql = "Update tblDocs_Recurrences Set GeneratedOn=" + ZallaFen.DataHandler.CSqlDate(System.DateTime.Now, this.mDatabaseType) + ",RecurrenceIdCompany=" + iIdCompany.ToString() + ",RecurrenceIdDocType=" + iIdDocType.ToString() + ",RecurrenceIdDoc=" + iIdDoc.ToString() + ",GeneratedIdClerk='" + sUsrId.Replace("'", "''") + "' Where IdCompany=" + miIdCompany.ToString() + " AND IdDocType=" + miIdDocType.ToString() + " AND IdDoc=" + miIdDoc.ToString() + " AND GeneratedOn IS NULL AND IdAuto >= " + iFirstIdAuto.ToString() + " AND IdAuto <= " + iLastIdAuto.ToString();
                Command.CommandText = sSql;
                iCount = Convert.ToInt32(Command.ExecuteNonQuery());
                // The return inside try still runs the finally block, so the command is cleared on
                // success as well.
                return iCount;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Uses the stored ids; bOnlyOpen limits the result to rows with GeneratedOn NULL.
        /// </summary>
        public DataTable Query(bool bOnlyOpen, enuExHandling OnEx)
        {
            return Query(miIdDoc, miIdDocType, miIdCompany, bOnlyOpen, OnEx);
        }

        public DataTable Query(enuExHandling OnEx)
        {
            return Query(miIdDoc, miIdDocType, miIdCompany, false, OnEx);
        }

        /// <summary>
        /// Fills a DataSet through an adapter on the same connection and transaction and returns
        /// its first table. For MySql and SQLite a Fill that produced no table is repeated once. If
        /// there is still no table, Tables[0] throws inside the try, errors go to HandleException
        /// with OnEx, and null is returned when that handler returns.
        /// </summary>
        public DataTable Query(int iIdDoc, int iIdDocType, int iIdCompany, bool bOnlyOpen, enuExHandling OnEx)
        {
            string sSql;
            try
            {
                sSql = GetQuery(iIdDoc, iIdDocType, iIdCompany, bOnlyOpen);
                DataSet dataset = new DataSet();
                IDataAdapter adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb,Transaction, sSql);

                adapter.Fill(dataset);
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.SQLite)
                {
                    if (dataset.Tables.Count == 0)
                    {
                        adapter.Fill(dataset);
                    }
                }
                return dataset.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }
        }

        /// <summary>
        /// Builds the select for one document: all row columns, DocTextTemplate as the DocText of
        /// the row's own IdDocType, and DocText as the DocText of the generated document's type.
        /// Rows come ordered by PlanedDate ascending, and bOnlyOpen adds the open filter.
        /// </summary>
        public string GetQuery(int iIdDoc, int iIdDocType, int iIdCompany, bool bOnlyOpen)
        {
            string strSQL = "";
            string SSQL;
            switch (mDatabaseType)
            {
                case ZallaFen.DataHandler.SupportedDatabases.AccessOdbc:
                    strSQL = "IIF(" + DataHandler.IsNullCondition("RecurrenceIdDoc", "0", mDatabaseType) + " = 0,'',(SELECT DocText FROM tblDocs_Types AS T WHERE T.ID=R.RecurrenceIdDocType)) AS DocText";
                    break;
                case ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case ZallaFen.DataHandler.SupportedDatabases.Odbc:
                case ZallaFen.DataHandler.SupportedDatabases.Oracle:
                case ZallaFen.DataHandler.SupportedDatabases.MySql:
                case ZallaFen.DataHandler.SupportedDatabases.SQLite:
                    strSQL = "CASE WHEN " + DataHandler.IsNullCondition("RecurrenceIdDoc", "0", mDatabaseType) + " = 0 THEN '' ELSE (SELECT DocText FROM tblDocs_Types AS T WHERE T.ID=R.RecurrenceIdDocType) END AS DocText";
                    break;
            }

            SSQL = "SELECT R.*,(SELECT DocText FROM tblDocs_Types AS T WHERE T.ID=R.IdDocType) AS DocTextTemplate, " + strSQL + " FROM " + Tablename + " AS R "+
                " WHERE R.IdDoc=" + iIdDoc.ToString() + " AND R.IdDocType=" + iIdDocType.ToString() + " AND R.IdCompany=" + iIdCompany.ToString();
            if (bOnlyOpen)
            {
                SSQL += " AND R.GeneratedOn IS NULL";
            }
            SSQL += " ORDER BY R.PlanedDate ASC";
            return SSQL;
        }

        #endregion

        #region Events

        /// <summary>
        /// Errors go to HandleException with ShowErrorMessage, unlike the count methods, which use
        /// ThrowException. Edit mode is reset to none only after the delete ran.
        /// </summary>
        public void DeleteAll()
        {
            try
            {
                this.Command.CommandText = this.SqlDeleteAll;
                this.Command.ExecuteNonQuery();
                this._iEditMode = enuEditModes.EditModeNone;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Deletes only open rows, leaving closed rows with their generated-document links; error
        /// handling matches DeleteAll.
        /// </summary>
        public void DeleteAllEmpty()
        {
            try
            {
                this.Command.CommandText = this.SqlDeleteAllEmpty;
                this.Command.ExecuteNonQuery();
                this._iEditMode = enuEditModes.EditModeNone;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }
        }
        #endregion
    }
}
