/*
 * Wraps the tblCompanies table. The constructors bind the table, optionally inside a caller's
 * transaction, and the properties map its fields. The Adress property lazily creates an Adress
 * table object that shares this connection and follows the current Transaction. Add(nr) validates
 * the number and rejects duplicates before starting a new record and setting Nr. FillListControl
 * binds all companies to supported combo controls, and SelectDataTable returns them as a detached
 * DataTable. Both sort by Nr, display Lettering and use Nr as the value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZallaFen;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Table of the companies.
    /// </summary>
    public class Companies : ZallaFen.TableHandlerDb
    {
        #region Subclasses

        /// <summary>
        /// Adress.
        /// </summary>
        private Adress mclsAdress;

        #endregion

        #region Properties

        public object Nr
        {
            get { return base.FieldValGet("Nr"); }
            set { base.FieldValSet("Nr", value); }
        }
        public object Lettering
        {
            get { return base.FieldValGet("Lettering"); }
            set { base.FieldValSet("Lettering", value); }
        }
        //foreign key
        public object IdCountry
        {
            get { return base.FieldValGet("IdCountry"); }
            set { base.FieldValSet("IdCountry", value); }
        }
        //foreign key
        public object IdAdress
        {
            get { return base.FieldValGet("IdAdress"); }
            set { base.FieldValSet("IdAdress", value); }
        }
        /// <summary>
        /// Adress.
        /// </summary>
        public Tables.Adress Adress
        {
            // The Adress object is created once and reused. On later accesses its Transaction is
            // re-synced, so it keeps working inside whatever transaction this object holds at that
            // moment.
            get
            {
                if (mclsAdress == null)
                {
                    //Instantiate address
                    mclsAdress = new Tables.Adress(this._conDb, this.Transaction);
                }
                else
                {
                    mclsAdress.Transaction = this.Transaction;
                }
                return mclsAdress;
            }
        }
        #endregion

        #region Construction

        /// <summary>
        /// Constructor: Initializes the main key.
        /// </summary>
        /// <param name="conDb">Connection to database.</param>
        public Companies(System.Data.IDbConnection conDb)
            : base(conDb)
        {
            Init("tblCompanies");
        }

        /// <summary>
        /// Constructor: Initializes the main key.
        /// </summary>
        /// <param name="conDb">Connection to database.</param>
        /// <param name="transaction">Transaction.</param>
        public Companies(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init("tblCompanies");
        }
        #endregion

        #region Z Additional

        public void Add(object nr)
        {
            // CheckValue runs in ThrowException mode, so an invalid nr stops Add before any lookup
            // or new record.
            ZallaFen.DataHandler.CheckValue(nr, ZallaFen.DataTypes.enuPeldaTix.TypeString, 1, 99, ZallaFen.ExHandler.enuExHandling.ThrowException);
            //Nr exists
            if (this.Exists(nr.ToString(), ZallaFen.ExHandler.enuExHandling.IgnoreException))
            {
                // A number that already exists raises RecordAlreadyExists with nr as its
                // parameter, so Add() and the Nr assignment below are skipped.
                _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordAlreadyExists, nr);
            }

            //Adds new record
            this.Add();
            //Value of number
            this.Nr = nr;

        }

        /// <summary>
        /// Fills List Boxes and Combo Boxes.
        /// </summary>
        /// <param name="ctlX">Combo Box oder List Box</param>
        public void FillListControl(Control ctlX)
        {
            try
            {
                //Query: Sort by Nr
                string strSql = "SELECT * FROM " + this.Tablename + " ORDER BY Nr ASC";
                //DataSet
                System.Data.DataSet dsDataSet = new System.Data.DataSet(this.Tablename);
                System.Data.IDataAdapter dapData = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                dapData.Fill(dsDataSet);
                // The cases compare the exact runtime type name. A control of any other type,
                // including a subclass with a different name, matches no case and is left
                // unchanged without an error.
                switch (ctlX.GetType().Name)
                {
                    case "ComboBox":
                        {
                            System.Windows.Forms.ComboBox cboX = ctlX as System.Windows.Forms.ComboBox;
                            cboX.DataSource = dsDataSet.Tables[0];
                            cboX.DisplayMember = "Lettering";
                            cboX.ValueMember = "Nr";
                            break;
                        }
                    case "SDComboBox":
                        {
                            ZallaFen.Controls.IO.SDComboBox cboX = ctlX as ZallaFen.Controls.IO.SDComboBox;
                            // For the SD controls, DisplayMember and ValueMember are assigned
                            // before DataSource. The plain ComboBox case above assigns DataSource
                            // first.
                            cboX.DisplayMember = "Lettering";
                            cboX.ValueMember = "Nr";
                            cboX.DataSource = dsDataSet.Tables[0];
                            break;
                        }
                    case "SDCheckedComboBox":
                        {
                            ZallaFen.Controls.IO.SDCheckedComboBox cboX = ctlX as ZallaFen.Controls.IO.SDCheckedComboBox;
                            cboX.DisplayMember = "Lettering";
                            cboX.ValueMember = "Nr";
                            cboX.DataSource = dsDataSet.Tables[0];
                            break;
                        }
                    case "SDCombiBox":
                        {
                            ZallaFen.Controls.IO.SDCombiBox cboX = ctlX as ZallaFen.Controls.IO.SDCombiBox;
                            cboX.DisplayMember = "Lettering";
                            cboX.ValueMember = "Nr";
                            cboX.DataSource = dsDataSet.Tables[0];
                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }

        /// <summary>
        /// Returns a DataTable for combo or list boxes.
        /// </summary>
        /// <param name="DisplayMember">Display member attribute name, e.g. lettering.</param>
        /// <param name="ValueMember">Value member attribute name, e.g. ID.</param>
        /// <returns>DataTable.</returns>
        public System.Data.DataTable SelectDataTable(string DisplayMember, string ValueMember)
        {
            // The result columns are renamed to the caller's names through EscapeSqlField.
            // ("Text", "Value") yields a column Value holding Nr and a column Text holding
            // Lettering, ordered by Nr.
            System.Data.DataTable dtbTable = null;
            try
            {
                //Query: Sort by Nr
                string strSql = "SELECT Nr AS " + ZallaFen.DataHandler.EscapeSqlField(ValueMember, mDatabaseType) + ", Lettering AS " + ZallaFen.DataHandler.EscapeSqlField(DisplayMember, mDatabaseType)
                + " FROM " + this.Tablename
                    + " ORDER BY Nr ASC";
                //DataSet
                System.Data.DataSet dsDataSet = new System.Data.DataSet(this.Tablename);
                System.Data.IDataAdapter dapData = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                dapData.Fill(dsDataSet);
                // Copy detaches the table from dsDataSet before it is disposed. If the handler
                // does not rethrow, the method returns null.
                dtbTable = dsDataSet.Tables[0].Copy();
                dsDataSet.Dispose();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
            return dtbTable;
        }
        #endregion
    }
}
