/*
 * Reads and writes rows of tblMetalPricing, where each row holds prices for a material number on a
 * given MetalDate. Values are read and written by column name through the base table handler. Two
 * query methods read by material number: GetDataTable loads all of that material's rows into a
 * DataTable, and GetCurrentPrice returns PricePer1 from the row with the latest MetalDate. Both
 * send exceptions to the exception handler with IgnoreException and then return null or 0.
 */
using System;
using System.Data;

using ZallaFen;
using static ZallaFen.DataHandler;
using static ZallaFen.DataTypes;
using static ZallaFen.ExHandler;

namespace ZenlaVik.Tables
{
    public class MetalPricing : TableHandlerDb
    {
        /// <summary>
        /// Created on the first read of the Constants property and kept for the life of this
        /// handler.
        /// </summary>
        private Constants mclsConstants;

        /// <summary>
        /// Both constructors finish with Init, so the key and date settings are applied whichever
        /// connection or transaction form is used.
        /// </summary>
        public MetalPricing(IDbConnection conDb):base(conDb)
        {
            Init();
        }

        public MetalPricing(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }

        private void Init()
        {
            // Binds the handler to tblMetalPricing; the two lookups below then set flags on the
            // _arrFields entries at the positions FieldIndex returns.
            Init("tblMetalPricing");

            int n;
            //Set primary keys
            n = FieldIndex("IdAuto"); _arrFields[n].PrimaryKey = true;

            //Date
            n = FieldIndex("MetalDate"); _arrFields[n].TypeCode = enuPeldaTix.TypeDate;
        }

        public object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }

        public object Materialnumber
        {
            get
            {
                return FieldValGet("Materialnumber");
            }
            set
            {
                FieldValSet("Materialnumber", value);
            }
        }

        public object PricePer1000
        {
            get
            {
                return FieldValGet("PricePer1000");
            }
            set
            {
                FieldValSet("PricePer1000", value);
            }
        }

        public object PricePer100
        {
            get
            {
                return FieldValGet("PricePer100");
            }
            set
            {
                FieldValSet("PricePer100", value);
            }
        }

        public object PricePer1
        {
            get
            {
                return FieldValGet("PricePer1");
            }
            set
            {
                FieldValSet("PricePer1", value);
            }
        }

        public object MetalDate
        {
            get
            {
                return FieldValGet("MetalDate");
            }
            set
            {
                FieldValSet("MetalDate", value);
            }
        }

        /// <summary>
        /// Gets the class to handle constants
        /// </summary>
        public Constants Constants
        {
            get
            {
                // The helper is built once, and the line below then copies this handler's current
                // Transaction onto it on every read, so helper commands run in the same
                // transaction as this handler.
                if (mclsConstants == null)
                    mclsConstants = new Constants(_conDb, Transaction);

                mclsConstants.Transaction = Transaction;
                return mclsConstants;
            }
        }

        /// <summary>
        /// gets the DataTable with the metal prices of a given metal
        /// </summary>
        /// <param name="Materialnumber">Metal-Number to get</param>
        /// <returns>>DataTable with the Metalprices</returns>
        public DataTable GetDataTable(int Materialnumber)
        {
            DataTable Table = null;

            try
            {
                // Materialnumber is an int, so only its digits are placed in the SQL text; for
                // example, 7 gives "... Where Materialnumber=7".
                string strSQL = "SELECT * From " + this.Tablename + " Where Materialnumber=" + Materialnumber.ToString();
                IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSQL);
                DataSet ds = new DataSet(this.Tablename);
                da.Fill(ds);
                // Fill places the result set in the first table of the DataSet; if an exception is
                // handled, Table stays null and null is returned.
                Table = ds.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
            finally
            {
                // Runs on both success and failure, so the shared command is reset before the next
                // query uses it.
                this.CommandClear();
            }

            return Table;
        }

        /// <summary>
        /// Gets the price of the current month.
        /// </summary>
        /// <param name="Materialnumber">the metal</param>
        public double GetCurrentPrice(int Materialnumber)
        {
            string strQuery;
            double Result, retVal;

            try
            {
                strQuery = "";
                // MySql receives LIMIT 1 at the end of the query; every other database type
                // receives TOP 1 after SELECT.
                if (mDatabaseType == SupportedDatabases.MySql)
                {
                    // The subquery finds the latest MetalDate for this material. If several rows
                    // share that date, only one PricePer1 is returned, and because there is no
                    // ORDER BY, which one is not defined.
                    strQuery = "SELECT a.PricePer1 AS Price FROM tblMetalPricing AS a WHERE a.Materialnumber=" + Materialnumber.ToString() + " And a.Metaldate=(Select MAX(MetalDate) from tblMetalPricing Where Materialnumber=" + Materialnumber.ToString() + ") LIMIT 1";
                }
                else
                {
                    strQuery = "SELECT TOP 1 a.PricePer1 AS Price FROM tblMetalPricing AS a WHERE a.Materialnumber=" + Materialnumber.ToString() + " And a.Metaldate=(Select MAX(MetalDate) from tblMetalPricing Where Materialnumber=" + Materialnumber.ToString() + ")";
                }

                Command.CommandText = strQuery;
                Result = DataHandler.CDouble(Command.ExecuteScalar());

                retVal = Result;

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                // A handled exception returns 0.
                retVal = 0;
            }

            return retVal;
        }

    }
}
