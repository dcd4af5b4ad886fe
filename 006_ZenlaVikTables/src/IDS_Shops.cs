/*
 * Manages tblIDS_Shops rows together with their user rows in tblIDS_Users. The users are reached
 * through an IDS_Users handler that is built on first use and shares the same connection. Add and
 * Edit call the same operation on both handlers, and the read methods load a shop and then its
 * first user. Delete removes the users before the shop inside one transaction. FillListControl
 * binds the whole shop list to one of four named control types. A shop and its users are linked by
 * the IdAutoShop column, which holds the shop's IdAuto.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace ZenlaVik.Tables
{
    public class IDS_Shops: ZallaFen.TableHandlerDb
    {
        #region used classes
        /// <summary>
        /// Built by the Users getter on first use; read it only through that getter so its
        /// Transaction is kept current.
        /// </summary>
        private IDS_Users mclsUsers;
        #endregion

        #region constructors

        public IDS_Shops (IDbConnection conDb)	: base(conDb)
        {
			this.Init();
        }

        public IDS_Shops (IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction) 
		{
			this.Init();
		}

        private void Init()
		{

			this.Init ("tblIDS_Shops");


		}
        #endregion

        #region table classes

        public IDS_Users Users
        {
            get
            {
                // On later calls only the transaction is copied, so the same user buffer survives
                // across reads.
                if (this.mclsUsers == null)
                {
                    this.mclsUsers = new IDS_Users(this._conDb, this.Transaction);
                }
                else
                {
                    this.mclsUsers.Transaction = this.Transaction;
                }
                return this.mclsUsers;
            }
        }

        #endregion


        #region fieldnames
        public object IdAuto
        {
            get { return this.FieldValGet("IdAuto"); }
        }

        public object IdShop
        {
            get { return this.FieldValGet("IdShop"); }
            set { this.FieldValSet("IdShop", value); }
        }

        public object WebShopUrl
        {
            get { return this.FieldValGet("WebShopUrl"); }
            set { this.FieldValSet("WebShopUrl", value); }
        }

        public object IDSShopUrl
        {
            get { return this.FieldValGet("IDSShopUrl"); }
            set { this.FieldValSet("IDSShopUrl", value); }
        }

        public object IdAdress
        {
            get { return this.FieldValGet("IdAdress"); }
            set { this.FieldValSet("IdAdress", value); }
        }

        public object PathUpload
        {
            get { return this.FieldValGet("PathUpload"); }
            set { this.FieldValSet("PathUpload", value); }
        }

        public object PathDownload
        {
            get { return this.FieldValGet("PathDownload"); }
            set { this.FieldValSet("PathDownload", value); }
        }

        public object Version
        {
            get { return this.FieldValGet("Version"); }
            set { this.FieldValSet("Version", value); }
        }

        public object Description
        {
            get { return this.FieldValGet("Description"); }
            set { this.FieldValSet("Description", value); }
        }

        #endregion

        #region methods

        public override void Add()
        {
            base.Add();
            // A new shop starts with Version "1.3", and Users.Add is called as well, so a user
            // record is added alongside the shop.
            this.Version = "1.3";
            this.Users.Add();
        }

        public override void Edit()
        {
            // Edit is mirrored on Users so that the shop and its loaded user can be changed
            // together.
            base.Edit();
            this.Users.Edit();
        }

        /// <summary>
        /// Delete current shop and its users from database tables
        /// </summary>
        /// <returns>false if error</returns>
        public override bool Delete(bool dialog)
        {
            Boolean sbTrans = false;
            try
            {
                DialogResult drsX;
                // Without a dialog the delete proceeds as if confirmed. With one, the prompt shows
                // IdShop, and any answer other than Yes returns false with nothing deleted.
                if (dialog)
                {
                    drsX = this._clsExHandler.DlgDeleteRecord((IdShop).ToString());
                }
                else
                    drsX = DialogResult.Yes;

                if (drsX != DialogResult.Yes)
                {
                    return false;
                }
                else
                {
                    // A transaction is opened only when none is running. sbTrans records that this
                    // call owns it, and only then is it committed, rolled back or cleared below; a
                    // caller's outer transaction is left to the caller.
                    if (this.Transaction == null)
                    {
                        this.Transaction = _conDb.BeginTransaction();
                        sbTrans = true;
                    }
                    // The shop's users are deleted first, matched by IdAutoShop equal to this
                    // shop's IdAuto; then the shop row itself is deleted through the base
                    // SqlWhere. Both statements run on this handler's Command and so in the same
                    // transaction.
                    this.Command.CommandText = "DELETE FROM " + this.Users.Tablename +
                        " WHERE IdAutoShop=" + this.IdAuto.ToString();
                        this.Command.ExecuteNonQuery();

                    this.Command.CommandText = "DELETE FROM " + this.Tablename + this.SqlWhere;
                    this.Command.ExecuteNonQuery();

					if (sbTrans)
					{
						Transaction.Commit();
					}
			        EditMode = ZallaFen.TableHandler.enuEditModes.EditModeNone;	// after delete no edit mode!
                    return true;
                }
            }
            catch (Exception ex)
            {
				// Only a transaction this call opened is rolled back, which undoes the user delete
				// if the shop delete failed.
				if (sbTrans)
				{
					Transaction.Rollback();
				}
                _clsExHandler.HandleException(ex);
                return false;
            }
            finally
            {
                this.CommandClear();
				// Clearing the self-opened transaction lets the next call begin a new one.
				if (sbTrans)
				{
					Transaction = null;
				}
            }
        }

        /// <summary>
        /// Read one row from actual table according where clause made from primary keys and set the
        /// internal pointer to start of read data
        /// </summary>
        /// <param name="onEx"(optional)>exception handling: default= enuExHandling.ThrowException</param>
        /// <returns>false if no record was found</returns>
		public override bool Read(string idAutoShop, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            IDataReader dtrReader = null;
            try
            {
                String sSql;
                // SqlValue.Number turns a non-numeric key into NULL: "12" stays 12, while "abc"
                // gives IdAuto=NULL, which matches no row.
                sSql = "SELECT * FROM " + Tablename + " WHERE IdAuto=" + SqlValue.Number(idAutoShop);
                this.Command.CommandText = sSql;

                dtrReader = this.Command.ExecuteReader();
                if ((this.mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MySql) || (this.mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MariaDB))
                {
                    // MySql provider does not handle disconnected datatable ;-(
                    if (dtrReader == null)
                        dtrReader = this.Command.ExecuteReader();
                }
                if (dtrReader.Read())
                {
                    this.FillFieldArray(dtrReader);
                    // The row is loaded first; CancelUpdate then resets edit mode, and IsNothing
                    // marks the buffer as holding a record.
                    this.CancelUpdate();		// cancel edit mode (field buffer reset)
                    this.IsNothing = false;

                    // The reader is closed before the users are read. The Users handler queries
                    // over the same connection, and providers that allow only one open reader per
                    // connection would reject the second query.
                    dtrReader.Close();
                    //Load users from database
                    if (!(this.Users.ReadIdShop(this.IdAuto.ToString(), ZallaFen.ExHandler.enuExHandling.ShowErrorMessage)))
                    {
                        // A shop without users gets a fresh user record, so after a found shop,
                        // Users holds either the shop's first user or a newly added one.
                        this.Users.Add();
                    }
                    return true;
                }

                else
                {
                    // A missing shop is reported with the key text; if this raises, the catch
                    // hands it to HandleException with OnEx.
                    _clsExHandler.ThrowException (ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, idAutoShop);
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
                if (dtrReader != null)
                {
					dtrReader.Close();
                    dtrReader.Dispose();
                }
                this.CommandClear();
            } 
        }

        /// <summary>
        /// Read one row from actual table according where clause made from primary keys and set the
        /// internal pointer to start of read data
        /// </summary>
        /// <param name="onEx"(optional)>exception handling: default= enuExHandling.ThrowException</param>
        /// <returns>false if no record was found</returns>
		public bool ReadIdSupplier(string idAdress, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            IDataReader dtrReader = null;
            try
            {
                String sSql;
                // Matches the address as text; if several shops share one IdAdress, the first row
                // the database returns is loaded.
                sSql = "SELECT * FROM " + Tablename + " WHERE IdAdress='" + SqlValue.Text(idAdress, this.mDatabaseType) + "'";
                this.Command.CommandText = sSql;

                dtrReader = this.Command.ExecuteReader();
                if ((this.mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MySql) || (this.mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MariaDB))
                {
                    // MySql provider does not handle disconnected datatable ;-(
                    if (dtrReader == null)
                        dtrReader = this.Command.ExecuteReader();
                }
                if (dtrReader.Read())
                {
                    this.FillFieldArray(dtrReader);
                    this.CancelUpdate();		// cancel edit mode (field buffer reset)
                    this.IsNothing = false;
                    dtrReader.Close();

                    // From here on the flow is the same as in Read: the user lookup uses the
                    // loaded shop's IdAuto, not the address.
                    if (!(this.Users.ReadIdShop(this.IdAuto.ToString(), ZallaFen.ExHandler.enuExHandling.ShowErrorMessage)))
                    {
                        this.Users.Add();
                    }

                    return true;
                }

                else
                {
                    _clsExHandler.ThrowException (ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, idAdress);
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
                if (dtrReader != null)
                {
					dtrReader.Close();
                    dtrReader.Dispose();
                }
                this.CommandClear();
            } 
        }

        /// <summary>
        /// Füllt die angegebene ListControl Liste mit den angeforderten Datenwerten aus der Datenbank
        /// Die Beschriftung wird aus dem Feld 'Description' gewonnen, der Wert aus dem Feld 'IdAuto'
        /// </summary>
        /// <param name="ctlX"></param>
        public void FillListControl(System.Windows.Forms.Control ctlX)
        {
            try
            {
                String sSql;
                // Every shop is loaded, sorted by IdShop; Description becomes the display text and
                // IdAuto the value.
                sSql = "SELECT * FROM " + this.Tablename + " ORDER BY IdShop ASC";
                System.Data.DataSet ds = new DataSet(this.Tablename);
                IDataAdapter odaDataAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, sSql);
                // After the fill, the control is matched by its exact runtime type name against
                // ComboBox, SDComboBox, SDCheckedComboBox and SDListBox. A derived control with
                // any other name gets no binding, and no error is raised. The ComboBox branch sets
                // DataSource before the member names; the SD controls set it after them.
                odaDataAdapter.Fill(ds);

                // Fill default combobox
                if (ctlX.GetType().Name == "ComboBox")
                {
                    (ctlX as ComboBox).DataSource = ds.Tables[0];
                    (ctlX as ComboBox).DisplayMember = "Description";
                    (ctlX as ComboBox).ValueMember = "IdAuto";
                }
                else if (ctlX.GetType().Name == "SDComboBox")
                {
                    (ctlX as ZallaFen.Controls.IO.SDComboBox).DisplayMember = "Description";
                    (ctlX as ZallaFen.Controls.IO.SDComboBox).ValueMember = "IdAuto";
                    (ctlX as ZallaFen.Controls.IO.SDComboBox).DataSource = ds.Tables[0];
                }
                else if (ctlX.GetType().Name == "SDCheckedComboBox")
                {
                    (ctlX as ZallaFen.Controls.IO.SDCheckedComboBox).DisplayMember = "Description";
                    (ctlX as ZallaFen.Controls.IO.SDCheckedComboBox).ValueMember = "IdAuto";
                    (ctlX as ZallaFen.Controls.IO.SDCheckedComboBox).DataSource = ds.Tables[0];
                }
                else if (ctlX.GetType().Name == "SDListBox")
                {
                    (ctlX as ZallaFen.Controls.IO.SDListBox).DisplayMember = "Description";
                    (ctlX as ZallaFen.Controls.IO.SDListBox).ValueMember = "IdAuto";
                    (ctlX as ZallaFen.Controls.IO.SDListBox).DataSource = ds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                // Errors are handed on in ThrowException mode.
                this._clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }
        #endregion
    }   // end class
}       // end namespace
