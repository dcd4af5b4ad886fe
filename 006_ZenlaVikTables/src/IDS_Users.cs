/*
 * Maps rows of tblIDS_Users, which belong to a shop through IdAutoShop, onto accessors over the
 * base field buffer. Query returns a detached DataTable of users, either all of them or one
 * shop's. ReadIdShop loads the first user of a shop into the buffer, and IDS_Shops calls it after
 * reading a shop.
 */
using System;
using System.Data;

namespace ZenlaVik.Tables
{
    public class IDS_Users : ZallaFen.TableHandlerDb
    {
        #region constructors

        public IDS_Users (IDbConnection conDb)	: base(conDb)
        {
			this.Init();
        }

        public IDS_Users (IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction) 
		{
			this.Init();
		}
		
		private void Init()
		{

			this.Init ("tblIDS_Users");


		}
        #endregion
        #region fieldnames
        public object IdAuto
        {
            get { return this.FieldValGet("IdAuto"); }
        }

        public object IdAutoShop
        {
            get { return this.FieldValGet("IdAutoShop"); }
            set { this.FieldValSet("IdAutoShop", value); }
        }

        public object UserName
        {
            get { return this.FieldValGet("UserName"); }
            set { this.FieldValSet("UserName", value); }
        }

        public object Password
        {
            get { return this.FieldValGet("Password"); }
            set { this.FieldValSet("Password", value); }
        }

        public object CustomerId
        {
            get { return this.FieldValGet("CustomerId"); }
            set { this.FieldValSet("CustomerId", value); }
        }

        public object Description
        {
            get { return this.FieldValGet("Description"); }
            set { this.FieldValSet("Description", value); }
        }

        #endregion
        #region methods

        public DataTable Query(string sIdShop, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            try
            {
                String sSql;
                sSql = "SELECT * FROM " + Tablename;
                // An empty sIdShop returns every user; any other value filters by shop. A value
                // that is not an integer, null included, becomes IdAutoShop=NULL and returns no
                // rows.
                if (sIdShop != "")
                {
                    sSql = sSql + " WHERE IdAutoShop=" + SqlValue.Number(sIdShop);
                }

                DataSet dstx = new DataSet();
                // The adapter runs on the handler's connection and transaction; the filled table
                // is returned and not copied into the field buffer.
                IDataAdapter odaDataAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, this.Transaction, sSql);
                odaDataAdapter.Fill(dstx);
                return dstx.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                // When HandleException returns, the result is null, so callers must check before
                // using the table.
                return null;
            }
        }

        /// <summary>
        /// Read one row from actual table according where clause made from primary keys and set the
        /// internal pointer to start of read data
        /// </summary>
        /// <param name="onEx"(optional)>exception handling: default= enuExHandling.ThrowException</param>
        /// <returns>false if no record was found</returns>
		public bool ReadIdShop(string idAutoShop, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            IDataReader dtrReader = null;
            try
            {
                String sSql;
                // Loads the first user whose IdAutoShop equals the shop key; other users of the
                // same shop are not reached by this method.
                sSql = "SELECT * FROM " + Tablename + " WHERE IdAutoShop=" + SqlValue.Number(idAutoShop);
                this.Command.CommandText = sSql;

                dtrReader = this.Command.ExecuteReader();
                if ((this.mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MySql) || (this.mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MariaDB))
                {
                    // MySql provider does not handle disconnected datatable ;-(
                    if (dtrReader == null)
                        dtrReader = this.Command.ExecuteReader();
                }
                // A hit fills the buffer, and IsNothing = false marks it as holding a record.
                if (dtrReader.Read())
                {
                    this.FillFieldArray(dtrReader);
                    this.CancelUpdate();		// cancel edit mode (field buffer reset)
                    this.IsNothing = false;
                    return true;
                }
                else
                {
                    // Unlike the shop reads, no key text is passed here. IDS_Shops calls this with
                    // ShowErrorMessage and adds a fresh user when it gets false.
                    _clsExHandler.ThrowException (ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex) 
            {
                _clsExHandler.HandleException(ex, OnEx);
                return false;
            }
            finally 
            {
                // Runs on every exit, so the reader is closed and the Command cleared before
                // IDS_Shops issues its next statement.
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
