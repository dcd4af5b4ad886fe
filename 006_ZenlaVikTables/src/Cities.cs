/*
 * Wraps the tblCities table as a single-record accessor on top of TableHandlerDb. The constructor
 * binds the table and marks ID as key. The typed properties read and write the current record
 * through FieldValGet/FieldValSet. Each Read overload builds a SELECT, runs it on the shared base
 * Command, copies the first matching row into the field array with FillFieldArray, and always
 * closes the reader and clears the command in finally. Query and FillListControl do not touch the
 * current record: they return or bind a whole result set through a data adapter on the same
 * connection and transaction.
 */
using System;
using System.Collections.Generic;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Table cities.
    /// Country, Zip --&gt; City.
    /// </summary>
    public class Cities : ZallaFen.TableHandlerDb
    {
        #region Contructors

        public Cities(System.Data.IDbConnection conDb)
            : base(conDb)
        {
            // Init selects the table and then flags the key field; the properties and Read methods
            // below all depend on the field array that Init("tblCities") prepares.
            Init();
        }
        #endregion

        #region Initialization of the table

        private void Init()
        {
            //Table
            Init("tblCities");

            //primary key fields
            int i = FieldIndex("ID");
            // FieldIndex only works after Init("tblCities") has run, so the two steps in Init must
            // stay in this order. ID is the only key field; the Country/Zip/City lookups below are
            // plain filters and need not be unique.
            _arrFields[i].PrimaryKey = true;
        }
        #endregion

        #region Properties

        public object Country
        {
            get { return FieldValGet("Country"); }
            set { FieldValSet("Country", value); }
        }
        public object City
        {
            get { return FieldValGet("City"); }
            set { FieldValSet("City", value); }
        }
        public object Zip
        {
            get { return FieldValGet("Zip"); }
            set { FieldValSet("Zip", value); }
        }
        /// <summary>
        /// ID has a getter only, so this class never lets callers assign the key value.
        /// </summary>
        public object ID
        {
            get { return FieldValGet("ID"); }
        }
        public object State
        {
            get { return FieldValGet("State"); }
            set { FieldValSet("State", value); }

        }
        public object Longitude
        {
            get { return FieldValGet("Longitude"); }
            set { FieldValSet("Longitude", value); }

        }
        public object Latitude
        {
            get { return FieldValGet("Latitude"); }
            set { FieldValSet("Latitude", value); }

        }
        #endregion

        #region Additional record reading

        /// <summary>
        /// Read data record for country and zip.
        /// </summary>
        /// <param name="country">Value for country.</param>
        /// <param name="zip">Value for zip.</param>
        /// <param name="onEx">On exception</param>
        /// <returns>True: Succeeded, False: Error</returns>
        public bool Read(string country, string zip, ZallaFen.ExHandler.enuExHandling onEx)
        {
            // The reader is declared outside the try so that finally can close it even when
            // ExecuteReader or FillFieldArray throws.
            System.Data.IDataReader pclsReader = null;
            try
            {
                //SQL-String
                string strSql = "SELECT * FROM " + this.Tablename + " WHERE Country=" + ZallaFen.DataHandler.CSqlString(country, mDatabaseType) + " AND Zip=" +
                    ZallaFen.DataHandler.CSqlString(zip, mDatabaseType);
                // Command is shared by the base class, so its CommandText is overwritten here, and
                // CommandClear in finally releases it on every path, including early returns.
                this.Command.CommandText = strSql;
                //Query
                pclsReader = this.Command.ExecuteReader();
                //Record
                if (pclsReader.Read())
                {
                    //Fill fields array
                    FillFieldArray(pclsReader);
                    //Keep "NOTHING"-Status
                    mbIsNothing = false;
                    // Only the first row is used. When several rows match, the one returned first
                    // by the database is loaded, because the query has no ORDER BY.
                    return true;
                }
                else
                {
                    //No record
                    _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
                    // A missing row is reported through _clsExHandler.ThrowException. If that call
                    // throws, the catch below turns it into false or forwards it to
                    // HandleException according to onEx.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // With IgnoreException every error, including "record not found", silently yields
                // false. Every other mode passes the exception to HandleException, which decides
                // whether it propagates.
                if (onEx != ZallaFen.ExHandler.enuExHandling.IgnoreException)
                {
                    _clsExHandler.HandleException(ex, onEx);
                }
                return false;
            }
            finally
            {
                // Close and Dispose run before CommandClear, so the command is cleared only after
                // its reader is released.
                if (pclsReader != null)
                {
                    pclsReader.Close();
                    pclsReader.Dispose();
                }
                //Commando freigeben
                this.CommandClear();
            }
        }

        /// <summary>
        /// Read data record for country and city.
        /// </summary>
        /// <param name="country">Value for country.</param>
        /// <param name="city">Value for city.</param>
        /// <param name="onEx">On exception</param>
        /// <returns>True: Succeeded, False: Error</returns>
        public bool ReadCity(string country, string city, ZallaFen.ExHandler.enuExHandling onEx)
        {
            // Same pattern as Read(country, zip), but it filters on Country and City. A city with
            // several zips returns whichever matching row the database delivers first.
            System.Data.IDataReader pclsReader = null;
            try
            {
                //SQL-String
                string strSql = "SELECT * FROM " + this.Tablename + " WHERE Country=" + ZallaFen.DataHandler.CSqlString(country, mDatabaseType) + " AND City=" +
                    ZallaFen.DataHandler.CSqlString(city, mDatabaseType);
                this.Command.CommandText = strSql;
                //Query
                pclsReader = this.Command.ExecuteReader();
                //Record
                if (pclsReader.Read())
                {
                    //Fill fields array
                    FillFieldArray(pclsReader);
                    //Keep "NOTHING"-Status
                    mbIsNothing = false;
                    return true;
                }
                else
                {
                    //No record
                    _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (onEx != ZallaFen.ExHandler.enuExHandling.IgnoreException)
                {
                    _clsExHandler.HandleException(ex, onEx);
                }
                return false;
            }
            finally
            {
                if (pclsReader != null)
                {
                    pclsReader.Close();
                    pclsReader.Dispose();
                }
                //Commando freigeben
                this.CommandClear();
            }
        }
        /// <summary>
        /// Looks a record up by its numeric key. The conversion sits inside the try, so a
        /// non-numeric id such as "abc" raises FormatException and is handled according to onEx.
        /// "42" produces "WHERE ID=42", and a null string converts to 0.
        /// </summary>
        public bool Read(string id, ZallaFen.ExHandler.enuExHandling onEx)
        {
            System.Data.IDataReader pclsReader = null;

            try
            {
                //SQL-String
                string strSql = "SELECT * FROM " + this.Tablename + " WHERE ID=" + System.Convert.ToInt64(id);
                this.Command.CommandText = strSql;
                //Daten
                pclsReader = this.Command.ExecuteReader();
                //Datensatz
                if (pclsReader.Read())
                {
                    //Fill fields array
                    FillFieldArray(pclsReader);
                    //Keep "NOTHING"-Status
                    mbIsNothing = false;
                    return true;
                }
                else
                {
                    //No record
                    _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (onEx != ZallaFen.ExHandler.enuExHandling.IgnoreException)
                {
                    _clsExHandler.HandleException(ex, onEx);
                }
                return false;
            }
            finally
            {
                if (pclsReader != null)
                {
                    pclsReader.Close();
                    pclsReader.Dispose();
                }
                //Commando freigeben
                this.CommandClear();
            }
        }

        /// <summary>
        /// Read data record for country, city and zip.
        /// </summary>
        /// <param name="country">Value for country.</param>
        /// <param name="city">Value for city.</param>
        /// <param name="zip">Value for zip.</param>
        /// <param name="onEx">On exception</param>
        /// <returns>True: Succeeded, False: Error</returns>
        public bool Read(string country, string city, string zip, ZallaFen.ExHandler.enuExHandling onEx)
        {
            // The parameters are ordered country, city, zip, while the SQL tests Zip before City.
            // The order of the AND conditions does not change the result.
            System.Data.IDataReader pclsReader = null;
            try
            {
                //SQL-String
                string strSql = "SELECT * FROM " + this.Tablename + " WHERE Country=" + ZallaFen.DataHandler.CSqlString(country, mDatabaseType) + " AND Zip=" +
                    ZallaFen.DataHandler.CSqlString(zip, mDatabaseType) + " AND City=" + ZallaFen.DataHandler.CSqlString(city, mDatabaseType);
                this.Command.CommandText = strSql;
                //Query
                pclsReader = this.Command.ExecuteReader();
                //Record
                if (pclsReader.Read())
                {
                    //Fill fields array
                    FillFieldArray(pclsReader);
                    //Keep "NOTHING"-Status
                    mbIsNothing = false;
                    return true;
                }
                else
                {
                    //No record
                    _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (onEx != ZallaFen.ExHandler.enuExHandling.IgnoreException)
                {
                    _clsExHandler.HandleException(ex, onEx);
                }
                return false;
            }
            finally
            {
                if (pclsReader != null)
                {
                    pclsReader.Close();
                    pclsReader.Dispose();
                }
                //Commando freigeben
                this.CommandClear();
            }
        }

        /// <summary>
        /// Freie SQL-Anfrage auf diese Tabelle.
        /// </summary>
        /// <param name="sSql">SQL-String</param>
        /// <returns>DataTable</returns>
        public System.Data.DataTable Query(string sSql)
        {
            // Runs caller-supplied SQL through an adapter on this connection and the current
            // Transaction. It returns null if the exception handler does not rethrow.
            System.Data.DataTable dtbTable = null;
            try
            {
                //DataSet
                System.Data.DataSet dsDataSet = new System.Data.DataSet(this.Tablename);
                //DataAdapter
                System.Data.IDataAdapter dapData = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, Transaction, sSql);
                dapData.Fill(dsDataSet);
                // Copy gives a table that belongs to no DataSet, so it stays usable after
                // dsDataSet is disposed. It is renamed to the table name regardless of what the
                // SQL selected.
                dtbTable = dsDataSet.Tables[0].Copy();
                dtbTable.TableName = this.Tablename;
                dsDataSet.Dispose();
            }
            catch (Exception ex)
            {
                // Errors are passed on with enuExHandling.ThrowException, so the method returns null
                // only if that handler does not rethrow.
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
            return dtbTable;
        }

        /// <summary>
        /// Füllt Listen- und Combo-Boxen.
        /// </summary>
        /// <param name="ctlX">Combo Box oder List Box</param>
        /// <param name="country">Country</param>
        /// <param name="zip">Zip</param>
        /// <param name="emptyItem">Optional. Item for empty selection. Only for system controls.</param>
        public void FillListControl(System.Windows.Forms.Control ctlX, string country, string zip, string emptyItem)
        {
            try
            {

                // The LIKE pattern comes entirely from zip. Passing "80%" lists every city in that
                // country whose zip starts with 80, sorted by city name.
                string strSql = "SELECT Zip, City "
                    + " FROM " + this.Tablename
                    + " WHERE Country=" + ZallaFen.DataHandler.CSqlString(country, mDatabaseType)
                    + " AND Zip LIKE " + ZallaFen.DataHandler.CSqlString(zip, mDatabaseType)
                    + " ORDER BY City ASC";
                System.Data.DataSet dsDataSet = new System.Data.DataSet(this.Tablename);
                System.Data.IDataAdapter dapData = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                dapData.Fill(dsDataSet);

                // The list shows City and stores Zip as the value. The rows come from Query, which
                // runs the same SQL on the current transaction.
                ZallaFen.ScreenHandler.ListControlFill(ctlX, Query(strSql), "City", "Zip", false, null);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }
        #endregion
    }
}
