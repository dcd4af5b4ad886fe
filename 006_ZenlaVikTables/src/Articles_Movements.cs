/*
 * Reads and writes tblArticles_Movements, whose rows are keyed by IdCompany, IdDocType, IdDoc and
 * Line and carry article, quantity, price and account columns. The properties read and write the
 * columns of the loaded record through the base handler. Read looks a line up in the database
 * first and, when nothing matches, falls back to ReadInMemory, which searches DataTable(false)
 * with the same key. Query returns all lines of a document, or one line, as a detached DataTable,
 * while Count and Delete work by IdArticle through the shared Command. Update replaces a zero
 * PriceUnit with 1 before handing over to the base class.
 */
using System;
using System.Data;
using System.Globalization;

using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    public class Articles_Movements : TableHandlerDb
    {
        #region "Constructors"
        //Constructor 1
        public Articles_Movements(IDbConnection conDb)
            : base(conDb)
        {
            //Use fix tablename
            Init();
        }

        //Constructor 1b
        public Articles_Movements(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            //Use fix tablename
            Init();
        }

        /// <summary>
        /// Both constructors call this after the base constructor, binding the handler to
        /// tblArticles_Movements.
        /// </summary>
        private void Init()
        {
            Init("tblArticles_Movements");
        }
        #endregion "Constructors"

        /// <summary>
        /// Doubles single quotes so an article ID stays inside its quoted literal, for example it's
        /// becomes it''s.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a line number into text for SQL by parsing it with the invariant culture and
        /// printing it back, so only digits, sign, point and exponent reach the statement. For
        /// example, " 7 " becomes 7 and 1e2 becomes 100, while "1,5" or other text throws a
        /// FormatException, which the caller's catch handles according to onEx.
        /// </summary>
        private static string SqlNumber(string value)
        {
            return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        #region "Properties"
        //IdAuto
        public object IdAuto
        {
            // Getter only, so IdAuto can be read but not set through this class.
            get
            {
                return FieldValGet("IdAuto");
            }
        }

        //DateOfMovement
        public object DateOfMovement
        {
            get
            {
                return FieldValGet("DateOfMovement");
            }
            set
            {
                FieldValSet("DateOfMovement", value);
            }
        }

        //IdCompany
        public object IdCompany
        {
            get
            {
                return FieldValGet("IdCompany");
            }
            set
            {
                FieldValSet("IdCompany", value);
            }
        }

        //IdAdress
        public object IdAdress
        {
            get
            {
                return FieldValGet("IdAdress");
            }
            set
            {
                FieldValSet("IdAdress", value);
            }
        }

        //IdDocType
        public object IdDocType
        {
            get
            {
                return FieldValGet("IdDocType");
            }
            set
            {
                FieldValSet("IdDocType", value);
            }
        }

        //IdDoc
        public object IdDoc
        {
            get
            {
                return FieldValGet("IdDoc");
            }
            set
            {
                FieldValSet("IdDoc", value);
            }
        }

        //IdClerk
        public object IdClerk
        {
            get
            {
                return FieldValGet("IdClerk");
            }
            set
            {
                FieldValSet("IdClerk", value);
            }
        }

        //Line
        public object Line
        {
            get
            {
                return FieldValGet("Line");
            }
            set
            {
                FieldValSet("Line", value);
            }
        }

        //IdArticle
        public object IdArticle
        {
            get
            {
                return FieldValGet("IdArticle");
            }
            set
            {
                FieldValSet("IdArticle", value);
            }
        }

        //IdRepresentative
        public object IdRepresentative
        {
            get
            {
                return FieldValGet("IdRepresentative");
            }
            set
            {
                FieldValSet("IdRepresentative", value);
            }
        }

        //DescriptionLine1
        public object DescriptionLine1
        {
            get
            {
                return FieldValGet("DescriptionLine1");
            }
            set
            {
                FieldValSet("DescriptionLine1", value);
            }
        }

        //DescriptionLine2
        public object DescriptionLine2
        {
            get
            {
                return FieldValGet("DescriptionLine2");
            }
            set
            {
                FieldValSet("DescriptionLine2", value);
            }
        }

        //Quantity
        public object Quantity
        {
            get
            {
                return FieldValGet("Quantity");
            }
            set
            {
                FieldValSet("Quantity", value);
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

        //PiecePrice
        public object PiecePrice
        {
            get
            {
                return FieldValGet("PiecePrice");
            }
            set
            {
                FieldValSet("PiecePrice", value);
            }
        }

        //PlusMinusPercent
        public object PlusMinusPercent
        {
            get
            {
                return FieldValGet("PlusMinusPercent");
            }
            set
            {
                FieldValSet("PlusMinusPercent", value);
            }
        }

        //PlusMinusPercent2
        public object PlusMinusPercent2
        {
            get
            {
                return FieldValGet("PlusMinusPercent2");
            }
            set
            {
                FieldValSet("PlusMinusPercent2", value);
            }
        }

        //PriceUnit
        public object PriceUnit
        {
            // Update replaces a zero value here with 1 before the record is written.
            get
            {
                return FieldValGet("PriceUnit");
            }
            set
            {
                FieldValSet("PriceUnit", value);
            }
        }

        //Remark
        public object Remark
        {
            get
            {
                return FieldValGet("Remark");
            }
            set
            {
                FieldValSet("Remark", value);
            }
        }

        //Surcharge
        public object Surcharge
        {
            get
            {
                return FieldValGet("Surcharge");
            }
            set
            {
                FieldValSet("Surcharge", value);
            }
        }

        //AdditionalRebat
        public object AdditionalRebat
        {
            get
            {
                return FieldValGet("AdditionalRebat");
            }
            set
            {
                FieldValSet("AdditionalRebat", value);
            }
        }

        //IdAccount
        public object IdAccount
        {
            get
            {
                return FieldValGet("IdAccount");
            }
            set
            {
                FieldValSet("IdAccount", value);
            }
        }

        //IsPurchase
        public object IsPurchase
        {
            get
            {
                return FieldValGet("IsPurchase");
            }
            set
            {
                FieldValSet("IsPurchase", value);
            }
        }

        //IdStockRoom
        public object IdStockRoom
        {
            get
            {
                return FieldValGet("IdStockRoom");
            }
            set
            {
                FieldValSet("IdStockRoom", value);
            }
        }
        #endregion "Properties"

        #region "Methods"
        /// <summary>
        /// Counts the movements for one article. Errors are logged and give 0.
        /// </summary>
        public int Count(string sIdArticle)
        {
            try
            {
                string SqlStr;

                SqlStr = "SELECT Count(*) FROM " + Tablename + " WHERE IdArticle='" + SqlText(sIdArticle) + "'";
                Command.CommandText = SqlStr;

                return Convert.ToInt32(Command.ExecuteScalar());
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException); return 0; }
            finally { CommandClear(); }
        }

        /// <summary>
        /// Removes every movement of the article. Errors are handled with ThrowException rather
        /// than the LogException used by Count, and CommandClear runs in either case.
        /// </summary>
        public void Delete(string sIdArticle)
        {
            try
            {
                string SqlStr;

                SqlStr = "DELETE FROM " + Tablename + " WHERE IdArticle='" + SqlText(sIdArticle) + "'";
                Command.CommandText = SqlStr;

                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException); }
            finally { CommandClear(); }
        }

        public override void Update()
        {
            //Check if PrideUnit is not 0, as BRINENOR-Bib ignores zero value, only values <> 0 will be written into table
            if (DataHandler.CInt(PriceUnit) == 0)
            {
                PriceUnit = 1;
            }

            // base.Update writes the record, so the PriceUnit correction has to come before it;
            // for example, a PriceUnit of 0 is written as 1.
            base.Update();
        }

        /// <summary>
        /// Reading a MovementRecord from DB
        /// IdCompany + IdDoc + IdDocType + sLine have to be provided
        /// </summary>
        public bool Read(int IdCompany, int IdDoc, int IdDocType, string sLine, ExHandler.enuExHandling onEx)
        {
            IDataReader drReader = null;
            string cmdText;

            try
            {
                cmdText = "";
                // The line is converted once and spliced in unquoted, while the three int keys go
                // in as they are. For IdCompany 1, IdDocType 3, IdDoc 42 and sLine "2", the MySql
                // form ends with WHERE IdCompany=1 AND IdDocType=3 AND IdDoc=42 AND Line=2 LIMIT
                // 1.
                string line = SqlNumber(sLine);

                if (mDatabaseType == DataHandler.SupportedDatabases.MariaDB ||
                    mDatabaseType == DataHandler.SupportedDatabases.MySql)
                {
                    cmdText = "SELECT * FROM " + Tablename + " WHERE IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc=" + IdDoc + " AND Line=" + line + " LIMIT 1";
                }
                else
                {
                    cmdText = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc=" + IdDoc + " AND Line=" + line + "";
                }

                Command.CommandText = cmdText;

                drReader = Command.ExecuteReader();

                if (drReader.Read())
                {
                    // A database hit fills the field store through FillFieldArray and ends the
                    // lookup.
                    FillFieldArray(drReader);
                    return true;
                }
                else
                {
                    // Closes the reader and clears Command before the fallback runs; the finally
                    // block still runs after ReadInMemory returns.
                    drReader.Close();
                    drReader.Dispose();
                    CommandClear();

                    //hier In Memory Movement suchen

                    return ReadInMemory(IdCompany, IdDoc, IdDocType, sLine, onEx);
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
        /// Reading from memory object
        /// </summary>
        public bool ReadInMemory(int IdCompany, int IdDoc, int IdDocType, string sLine, ExHandler.enuExHandling onEx)
        {
            try
            {
                // Uses the same key as Read, written as a DataTable.Select expression, for example
                // IdCompany=1 AND IdDocType=3 AND IdDoc=42 AND Line=2.
                string sFilter = "IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc=" + IdDoc + " AND Line=" + SqlNumber(sLine);
                DataRow[] Rows = DataTable(false).Select(sFilter);

                if (Rows.Length > 0)
                {
                    // Points the handler's dataRow at the first match instead of copying the
                    // fields with FillFieldArray.
                    dataRow = Rows[0];
                    return true;
                }
                else //Satz nicht gefunden
                {
                    // The not-found message carries the company and the document, for example
                    // 1/42.
                    _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, IdCompany + "/" + IdDoc);

                    return false;
                }
            }
            catch (Exception ex)
            { _clsExHandler.HandleException(ex, onEx); return false; }
        }

        /// <summary>
        /// Query for movements of an order
        /// </summary>
        public DataTable Query(int IdCompany, int IdDoc, int IdDocType, string sLine, ExHandler.enuExHandling onEx)
        {
            try
            {
                string cmdText;

                cmdText = "SELECT * FROM " + Tablename + " WHERE IdCompany=" + IdCompany + " AND IdDocType=" + IdDocType + " AND IdDoc=" + IdDoc + "";

                // An empty sLine returns every line of the document; otherwise only the line
                // converted by SqlNumber is returned.
                if (sLine != "")
                {
                    cmdText = cmdText + " AND Line=" + SqlNumber(sLine);
                }

                // Lines come back in ascending order, whichever branch built the filter.
                cmdText = cmdText + " ORDER BY Line ASC";

                DataSet retDS = new DataSet();
                IDataAdapter dAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, cmdText);

                dAdapter.Fill(retDS);

                // Copies the table so it stays usable after the DataSet is disposed.
                DataTable retDt = retDS.Tables[0].Copy();

                retDS.Dispose();

                return retDt;
            }
            catch (Exception ex)
            {
                // After the handler has dealt with the error according to onEx, the method returns
                // null, so callers must check for it.
                _clsExHandler.HandleException(ex, onEx);
                return null;
            }
        }
        #endregion "Methods"
    }
}
