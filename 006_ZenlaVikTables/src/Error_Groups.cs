/*
 * Wraps tblError_Groups and reaches the matching error codes through an Error_Codes instance that
 * is built on first use and shares the same connection. GetDataTable reads every group with an "ID
 * - Description" label, FillListControl binds that result to a control, and Read2 loads one row
 * into the field buffer. Codes must be reached through its property so that it follows whatever
 * transaction this handler holds at that moment.
 */
using System;
using System.Data;
using ZallaFen;

namespace ZenlaVik.Tables
{
    public class Error_Groups : ZallaFen.TableHandlerDb
    {
        #region used classes

        /// <summary>
        /// Created by the Codes getter on first use and kept for later calls; the field itself may
        /// still be null, so only that getter should read it.
        /// </summary>
        private Error_Codes mclsCodes;

        #endregion

        #region constructors

        /// <summary>
        /// Constructor für Fehlergruppen ohne Transaction
        /// </summary>
        /// <param name="conDb"></param>
        public Error_Groups (IDbConnection conDb)	: base(conDb)
        {
			this.Init();
        }
        /// <summary>
        /// Constructor für Fehlergruppen mit Transaction
        /// </summary>
        /// <param name="conDb"></param>
        /// <param name="transaction"></param>
        public Error_Groups(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction) 
		{
			this.Init();
		}
		
		/// <summary>
		/// Only binds the table; unlike Error_Codes, no columns are flagged as primary key here.
		/// </summary>
		private void Init()
		{

			this.Init ("tblError_Groups");


		}
        #endregion

        #region fieldnames
        public object ID
        {
            get { return this.FieldValGet("ID"); }
            set { this.FieldValSet ("ID", value); }
        }

        public object Description
        {
            get { return this.FieldValGet("Description"); }
            set { this.FieldValSet("Description", value); }
        }

        public object Details
        {
            get { return this.FieldValGet("Details"); }
            set { this.FieldValSet("Details", value); }
        }

        #endregion
        #region table classes

        /// <summary>
        /// Pointer to error codes table instance
        /// </summary>
        public Error_Codes Codes
        {
            // The current transaction is passed on at every call, including the first.
            get
            {
                // The first call builds the instance; later calls only refresh its Transaction. A
                // transaction begun or ended on this handler after the first call therefore still
                // reaches the codes.
                if (this.mclsCodes == null)
                {
                    this.mclsCodes = new Error_Codes(this._conDb, this.Transaction);
                }
                else
                {
                    this.mclsCodes.Transaction = this.Transaction;
                }
                return this.mclsCodes;
            }
        }

        #endregion

        #region methods

        /// <summary>
        ///  Read all error groups from database
        /// </summary>
        public System.Data.DataTable GetDataTable()
        {
            // The DataSet is created before the try so that the catch block can still reach it.
            System.Data.DataSet ds = new DataSet();
            try
            {
                String sSql;

                // Es werden alle Error_Groups geholt

                sSql = "SELECT ID, Description, ";
                // Same label rule as in Error_Codes: ID NET with Description Network gives "NET -
                // Network", and a NULL description leaves "NET - ".
                if (this.mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sSql = sSql + "ID + ' - ' + IIF(Description IS NULL, '', Description) AS Lettering";
                }
				else if ((this.mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer) ||
					(this.mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress))
				{
					sSql = sSql + "ID + ' - ' + ISNULL(Description, '') AS Lettering";
				}
				else
                {
                    sSql = sSql + "CONCAT(ID, ' - ', IFNULL(Description, '')) AS Lettering";
                }
                // No filter: all groups are returned, sorted by ID.
                sSql = sSql + " FROM " + this.Tablename + " ORDER BY ID ASC";

                // Runs on this handler's connection and current transaction.
                IDataAdapter odaDataAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, sSql);
                odaDataAdapter.Fill(ds);

                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                // The ThrowException mode passed here decides what follows; the return after it
                // only runs if HandleException comes back.
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
                return ds.Tables[0];
            }
        }
        /// <summary>
        /// Fill the destinct ListControl control with the requested datas from database
        /// Label for item is taken from 'Lettering'. The value is taken from the 
        /// field 'ID' of actual record.
        /// </summary>
        public void FillListControl(System.Windows.Forms.Control ctlX, string emptyItem)
        {
            try
            {
                // Items are bound with useItemsAdd false, Lettering as text and ID as value.
                ZallaFen.ScreenHandler.ListControlFill(ctlX, this.GetDataTable(), "Lettering", "ID", false, emptyItem);
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }

        /// <summary>
        /// Read one row from actual table according MainGroup, IDSubGroup clause made from primary keys and set the
        /// internal pointer to start of read data
        /// </summary>
        /// <param name="onEx"(optional)>exception handling: default= enuExHandling.ThrowException</param>
        /// <returns>false if no record was found</returns>
        /// 
        public bool Read2(string MainGroup, string SubGroup, ZallaFen.ExHandler.enuExHandling onEx)
        {
            IDataReader dtrReader = null;
            try
            {
                String sSql;
                sSql = "";
                // This lookup filters on IdObjectMainGroup and IdObjectSubGroup rather than on ID.
                // At most one row is taken, by TOP 1 or LIMIT 1 depending on the database.
                switch (this.mDatabaseType)
                {
                    case (ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer):
                    case (ZallaFen.DataHandler.SupportedDatabases.MSAccess):
                    case (ZallaFen.DataHandler.SupportedDatabases.SqlServerExpress):

                        sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdObjectMainGroup='" +
                            SqlValue.Text(MainGroup, this.mDatabaseType) + "' AND IdObjectSubGroup = '" + SqlValue.Text(SubGroup, this.mDatabaseType) + "'";
                        break;
                    case (ZallaFen.DataHandler.SupportedDatabases.MySql):
                    case (ZallaFen.DataHandler.SupportedDatabases.MariaDB):

                        sSql = "SELECT * FROM " + Tablename + " WHERE IdObjectMainGroup='" +
                            SqlValue.Text(MainGroup, this.mDatabaseType) + "' AND IdObjectSubGroup = '" + SqlValue.Text(SubGroup, this.mDatabaseType) + "' LIMIT 1";
                        break;
                }
                this.Command.CommandText = sSql;

                dtrReader = this.Command.ExecuteReader();
                // A hit copies the row into the field buffer that ID, Description and Details read
                // from.
                if (dtrReader.Read())
                {
                    this.FillFieldArray(dtrReader);
                    return true;
                }
                else
                {
                    // The not-found key text joins both arguments, so A and B give "A - B".
                    _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, MainGroup + " - " + SubGroup);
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
                // The reader and Command are released on every exit path, as in Error_Codes.Read2.
                if (dtrReader != null)
                {
                    dtrReader.Close();
                    dtrReader.Dispose();
                }
                this.CommandClear();
            }
        }    

        #endregion
   
    }   // end class
}       // end namespace
