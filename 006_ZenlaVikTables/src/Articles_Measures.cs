/*
 * Looks up rows of tblArticles_Measures, each of which ties an ID and a Measure name to a Factor.
 * Rows are found either by ID plus Measure or by ID alone, and Count returns the number of rows
 * per ID. Reads go through the base handler's shared Command and copy the found row into the field
 * store with FillFieldArray, and each method clears Command afterwards. MariaDB and MySql get
 * LIMIT 1, while other databases get TOP 1.
 */
using System;
using System.Data;

using ZallaFen;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Overview of the definable measures for article management
    /// For each ID such as box, pallet, piece, ... there is a measure factor
    /// 
    ///   Example:
    ///    1 Pallet = 100 Box
    ///    1 Box = 1000 Piece
    ///    
    /// </summary>
    public class Articles_Measures : TableHandlerDb
    {
        #region "Constructors"
        //Constructor 1
        public Articles_Measures(IDbConnection conDb)
            : base(conDb)
        {
            //Use fix tablename
            Init();
        }

        //Constructor 1b
        public Articles_Measures(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            //Use fix tablename
            Init();
        }

        /// <summary>
        /// Both constructors call this after the base constructor, binding the handler to
        /// tblArticles_Measures.
        /// </summary>
        private void Init()
        {
            Init("tblArticles_Measures");
        }
        #endregion "Constructors"

        /// <summary>
        /// Doubles single quotes so IDs and measure names stay inside their quoted literals, for
        /// example Box's becomes Box''s.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region "Properties"
        //Read only
        //IdAuto
        public object IdAuto
        {
            // Getter only, so IdAuto can be read from a loaded record but not set through this
            // class.
            get
            {
                return FieldValGet("IdAuto");
            }
        }

        //ID
        public object ID
        {
            get
            {
                return FieldValGet("ID");
            }
            set
            {
                FieldValSet("ID", value);
            }
        }

        //Measure
        public object Measure
        {
            get
            {
                return FieldValGet("Measure");
            }
            set
            {
                FieldValSet("Measure", value);
            }
        }

        //Factor
        public object Factor
        {
            get
            {
                return FieldValGet("Factor");
            }
            set
            {
                FieldValSet("Factor", value);
            }
        }
        #endregion "Properties"

        #region "Methods"
        /// <summary>
        /// Loads the one row for a given ID and Measure, for example ID A1 with Measure Box. onEx
        /// defaults to IgnoreException, so without an argument a miss or a failure simply yields
        /// false.
        /// </summary>
        public bool Read2(string sID, string sMeasure, ExHandler.enuExHandling onEx = ExHandler.enuExHandling.IgnoreException)
        {
            IDataReader drReader = null;
            string cmdText;
            //Read record into memory *****************************************
            //It is assumed that property Comand was set

            try
            {
                cmdText = "";

                //Construct cmdText
                if (mDatabaseType == DataHandler.SupportedDatabases.MariaDB ||
                    mDatabaseType == DataHandler.SupportedDatabases.MySql)
                {
                    // MariaDB and MySql have no TOP, so the row limit moves to a trailing LIMIT 1.
                    cmdText = "SELECT * FROM tblArticles_Measures WHERE Measure='" + SqlText(sMeasure) + "' AND ID='" + SqlText(sID) + "' LIMIT 1";
                }
                else
                {
                    cmdText = "SELECT TOP 1 * FROM tblArticles_Measures WHERE Measure='" + SqlText(sMeasure) + "' AND ID='" + SqlText(sID) + "'";
                }

                Command.CommandText = cmdText;

                // SingleRow tells the provider that one row is wanted; together with the row
                // limit, at most one row is copied.
                drReader = Command.ExecuteReader(CommandBehavior.SingleRow);

                if (drReader.Read())
                {
                    FillFieldArray(drReader);
                    return true;
                }
                else //Satz nicht vorhanden
                {
                    //: " wurde(n) in der Tabelle/Ansicht nicht gefunden."
                    _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sMeasure);

                    return false;
                }
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, onEx); return false; }
            finally
            {
                if (drReader != null)
                {
                    drReader.Close();
                    drReader.Dispose();
                }

                CommandClear();
            }
        }

        /// <summary>
        /// Loads the first row stored for an ID, whatever its Measure. With no ORDER BY, the
        /// database decides which row counts as first.
        /// </summary>
        public bool ReadFirst(string sID, ExHandler.enuExHandling onEx)
        {
            IDataReader drReader = null;
            //Read record into memory *****************************************
            //It is assumed that property Comand was set

            try
            {
                string cmdText = "";

                //Construct cmdText
                if (mDatabaseType == DataHandler.SupportedDatabases.MariaDB ||
                    mDatabaseType == DataHandler.SupportedDatabases.MySql)
                {
                    cmdText = "SELECT * FROM tblArticles_Measures WHERE ID='" + SqlText(sID) + "' LIMIT 1";
                }
                else
                {
                    cmdText = "SELECT TOP 1 * FROM tblArticles_Measures WHERE ID='" + SqlText(sID) + "'";
                }

                Command.CommandText = cmdText;

                drReader = Command.ExecuteReader(CommandBehavior.SingleRow);

                if (drReader.Read())
                {
                    FillFieldArray(drReader);
                    return true;
                }
                else //Satz nicht gefunden
                {
                    _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sID);
                    return false;
                }
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, onEx); }
            finally
            {
                if (drReader != null)
                {
                    drReader.Close();
                    drReader.Dispose();
                }
                CommandClear();
            }

            // Reached only after the catch has handled an exception, because both branches of the
            // try return.
            return false;
        }

        /// <summary>
        /// Counts the measure rows for idArticle. Errors are logged and give 0, so a 0 result means
        /// either no rows or a failed query.
        /// </summary>
        public int Count(string idArticle)
        {
            try
            {
                string SqlStr;

                SqlStr = "SELECT COUNT(*) FROM " + Tablename + " WHERE ID='" + SqlText(idArticle) + "'";
                Command.CommandText = SqlStr;

                return DataHandler.CInt(Command.ExecuteScalar());
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); return 0; }
            finally { CommandClear(); }
        }
        #endregion "Methods"
    }
}
