/*
 * Stores and queries link rows in tblRelations, each pairing a source (table, field, id) with a
 * target (table, field, id). SqlWhere turns any mix of the six values into a WHERE clause, and
 * DeleteX, Exists, Read and Query append that clause to their DELETE, COUNT or SELECT statements.
 * DeleteX, Exists and Read run on the inherited Command and clear it in finally, so each call
 * leaves it empty for the next one. Read loads one matching row into the inherited field array so
 * the property getters return its values, while Query returns all matches as a DataTable through
 * an adapter.
 */
using System;
using System.Data;
using ZallaFen;


namespace ZenlaVik.Tables
{
    /// <summary>
    /// Beziehungen zw. Artikeln und TreeNodes
    /// </summary>
    public class Relations : ZallaFen.TableHandlerDb
    {
        /// <summary>
        /// Klasaa für new komutu ile birlikte kullanılır.
        /// </summary>
        public Relations(System.Data.IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        /// <summary>
        /// Klasaa für new komutu ile birlikte kullanılır.
        /// </summary>
        public Relations(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction)
            : base(conDb,transaction)
        {
            Init();
        }

        /// <summary>
        /// Binds this handler to tblRelations; both constructors call it, so every instance works
        /// on that table.
        /// </summary>
        private void Init()
        {
            Init("tblRelations");
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; null stays null and concatenates as nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        #region Shortcuts1

        /// <summary>
        /// No setter: the value comes only from a loaded row.
        /// </summary>
        public object IdAuto
        {
            get
            {
                return FieldValGet("IdAuto");
            }
        }
        public object SourceTable
        {
            get
            {
                return FieldValGet("SourceTable");
            }
            set
            {
                FieldValSet("SourceTable", value);
            }
        }
        public object SourceField
        {
            get
            {
                return FieldValGet("SourceField");
            }
            set
            {
                FieldValSet("SourceField", value);
            }
        }
        public object SourceId
        {
            get
            {
                return FieldValGet("SourceId");
            }
            set
            {
                FieldValSet("SourceId", value);
            }
        }

        public object TargetTable
        {
            get
            {
                return FieldValGet("TargetTable");
            }
            set
            {
                FieldValSet("TargetTable", value);
            }
        }
        public object TargetField
        {
            get
            {
                return FieldValGet("TargetField");
            }
            set
            {
                FieldValSet("TargetField", value);
            }
        }
        public object TargetId
        {
            get
            {
                return FieldValGet("TargetId");
            }
            set
            {
                FieldValSet("TargetId", value);
            }
        }


        #endregion //shortcuts

        #region Public Functions


        /// <summary>
        /// Removes every relation whose source matches the given table, field and id; the target
        /// filters are passed empty and so left out. An empty argument drops its filter too, so
        /// DeleteX("T1","","") deletes all relations from source table T1, and three empty strings
        /// delete every row of the table.
        /// </summary>
        public void DeleteX(string sourceTable,string sourceField, string sourceId)
        {
            try
            {
                Command.CommandText = "DELETE FROM " + this.Tablename + SqlWhere(sourceTable, sourceField, sourceId, "","","");
                // The command is bound to the handler's current transaction before it runs, so the
                // delete commits or rolls back together with that transaction.
                Command.Transaction = Transaction;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Failures are rethrown through the handler; finally still clears the command.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                this.CommandClear();
            }
        }
        /// <summary>
        /// Counts matching rows with the filter rules of SqlWhere; any count other than zero gives
        /// true. Six empty strings test whether the table holds any row at all.
        /// </summary>
        public bool Exists(string sourceTable, string sourceField, string sourceId, string targetTable, string targetField, string targetId, ExHandler.enuExHandling OnEx)
        {
            bool ret = false;
            try
            {
                Command.CommandText = "SELECT Count(*) FROM " + this.Tablename + SqlWhere(sourceTable, sourceField, sourceId, targetTable, targetField, targetId);
                if (System.Convert.ToInt32(Command.ExecuteScalar()) != 0)
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are passed on with ThrowException, so ret is returned only after a query
                // that succeeded.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                this.CommandClear();
            }
            return ret;
        }

        /// <summary>
        /// Builds the WHERE part from the non-empty arguments, joined by AND in a fixed order; it
        /// starts with a space so callers append it right after the table name. With all six empty
        /// it returns an empty string and the statement covers the whole table. A null argument is
        /// not equal to "" and still adds a filter, comparing with an empty literal. Example:
        /// ("T1","","5","","","A%") gives " WHERE SourceTable='T1' AND SourceId='5' AND TargetId
        /// LIKE 'A%'".
        /// </summary>
        public string SqlWhere(string sourceTable, string sourceField, string sourceId, string targetTable, string targetField, string targetId)
        {
            string sql = "";
            if (sourceTable != "")
            {
                sql = " WHERE SourceTable='" + SqlText(sourceTable) + "'";
            }
            if (sourceField != "")
            {
                if (sql == "")
                {
                    sql = " WHERE ";
                }
                else
                {
                    sql += " AND ";
                }
                sql += "SourceField='" + SqlText(sourceField) + "'";
            }
            if (sourceId != "")
            {
                if (sql == "")
                {
                    sql = " WHERE ";
                }
                else
                {
                    sql += " AND ";
                }
                    sql += "SourceId='" + SqlText(sourceId) + "'";
            }
            if (targetTable != "")
            {
                if (sql == "")
                {
                    sql = " WHERE ";
                }
                else
                {
                    sql += " AND ";
                }
                    sql += "TargetTable='" + SqlText(targetTable) + "'";
            }
            if (targetField != "")
            {
                if (sql == "")
                {
                    sql = " WHERE ";
                }
                else
                {
                    sql += " AND ";
                }
                    sql += "TargetField='" + SqlText(targetField) + "'";
            }
            if (targetId != "")
            {
                if (sql == "")
                {
                    sql = " WHERE ";
                }
                else
                {
                    sql += " AND ";
                }
                // Only TargetId switches to LIKE when its value holds a %, so "12%" matches every
                // target id starting with 12; all other columns compare with =.
                if (targetId.IndexOf("%") < 0)
                {
                    sql += "TargetId='" + SqlText(targetId) + "'";
                }
                else
                {
                    sql += "TargetId LIKE '" + SqlText(targetId) + "'";
                }
            }
            return sql;
        }
        /// <summary>
        /// Loads the first row the query returns into the field array and returns true; no ORDER BY
        /// is given, so with several matches the database decides which row is loaded.
        /// </summary>
        public bool Read(string sourceTable, string sourceField, string sourceId, string targetTable, string targetField, string targetId, ZallaFen.ExHandler.enuExHandling onEx)
        {
            IDataReader dr = null;
            try
            {
                string sql = "SELECT * FROM " + this.Tablename + SqlWhere(sourceTable, sourceField, sourceId, targetTable, targetField, targetId);
                Command.CommandText = sql;
                dr = Command.ExecuteReader();
                if (dr.Read())
                {
                    FillFieldArray(dr);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // onEx decides whether the error is shown, ignored or rethrown; if control comes
                // back here the result is false.
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                // The reader is closed before CommandClear so the connection is free again for the
                // next command on it.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                this.CommandClear();
            }
        }
        /// <summary>
        /// Gibt einen Datatable zurück
        /// </summary>
        /// <returns>Datatable</returns>
        public DataTable Query(string sourceTable, string sourceField, string sourceId, string targetTable, string targetField, string targetId, ExHandler.enuExHandling OnEx)
        {
            // Runs the query with no sort suffix.
            return Query(sourceTable, sourceField, sourceId, targetTable, targetField, targetId, OnEx, "");
        }
        /// <summary>
        /// Gibt einen Datatable zurück
        /// </summary>
        /// <returns>Datatable</returns>
        public DataTable Query(string sourceTable, string sourceField, string sourceId, string targetTable, string targetField, string targetId, ExHandler.enuExHandling OnEx, string sort)
        {
            try
            {
                // sort is appended unchanged after the WHERE clause, so it must carry its own
                // leading space and ORDER BY, e.g. " ORDER BY SourceId".
                string sql = "SELECT * FROM " + this.Tablename + SqlWhere(sourceTable, sourceField, sourceId, targetTable, targetField, targetId) + sort;
                DataSet ds = new DataSet();
                // The adapter runs on the inherited connection and current transaction; Fill puts
                // the result into the first table of the DataSet.
                IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb,Transaction, sql);
                da.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                // When the handler mode does not throw, callers get null rather than an empty
                // table.
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }
        }
        #endregion //Public Functions
    }
}
