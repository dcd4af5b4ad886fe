/*
 * Records protocol rows for voucher documents in tblVouchersCB_Protocoll and reads single rows
 * back into the field array inherited from TableHandlerDb. InsertNewRecord takes a DocsMerchandise
 * document and copies its keys and date into a new row. It derives gross and net amounts from the
 * document's Sums result, writes the row through Add and Update, and may then update the
 * document's voucher remark, all inside one transaction that it opens itself when none is set. The
 * Read methods build one of two SQL dialects (TOP 1 for Access and SQL Server, LIMIT 1 for MySQL
 * and MariaDB), load the first row returned into the fields and, in some methods, fall back to
 * wider filters when nothing matches. Query instead returns a detached DataTable, and errors in
 * the insert, read and query methods go to the inherited exception handler according to the
 * caller's handling mode.
 */
using System;
using System.Data;
using ZallaFen;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Zusammenfassung für VouchersCB_Protocoll.
	/// </summary>
    public class VouchersCB_Protocoll : ZallaFen.TableHandlerDb
    {
        private DocsMerchandise mclsDocs;
        /// <summary>
        /// Vouchers handler created on first use of the Vouchers property and then kept for the
        /// lifetime of this object.
        /// </summary>
        private Vouchers mclsVouchers=null;
        public VouchersCB_Protocoll(IDbConnection conDb)
            : base(conDb)
        {
            // Both constructors run the same Init, so the table binding and the date field types
            // are set whether or not a transaction is passed in.
            Init();
        }
        public VouchersCB_Protocoll(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }
        private void Init()
        {
            // The table name is bound before FieldIndex is used, since the two date fields are
            // looked up by name in this table's field array.
            Init("tblVouchersCB_Protocoll");
            int iFieldIndex = FieldIndex("DocDate");
            // Marks DocDate and DateOfBooking with the date type code; the other fields keep
            // whatever type they got from Init.
            _arrFields[iFieldIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;
            iFieldIndex = FieldIndex("DateOfBooking");
            _arrFields[iFieldIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;
        }
        public Vouchers Vouchers
        {
            get
            {
                // The handler shares this object's connection; on later calls only its Transaction
                // is re-synced, so it joins whatever transaction this object holds at that moment,
                // including one opened by InsertNewRecord, or null after that method has finished.
                if (mclsVouchers == null)
                {
                    mclsVouchers = new Vouchers(_conDb, this.Transaction);
                }
                else
                {
                    mclsVouchers.Transaction = this.Transaction;
                }
                return mclsVouchers;
            }
        }
        /// <summary>
        /// IdAuto has no setter here; the Read methods order by it and treat the highest value as
        /// the newest row.
        /// </summary>
        public System.Object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }
        public System.Object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            set { FieldValSet("IdCompany", value); }
        }
        public System.Object IdDocType
        {
            get { return FieldValGet("IdDocType"); }
            set { FieldValSet("IdDocType", value); }
        }
        public System.Object IdDoc
        {
            get { return FieldValGet("IdDoc"); }
            set { FieldValSet("IdDoc", value); }
        }
        public System.Object DateOfBooking
        {
            get { return FieldValGet("DateOfBooking"); }
            set { FieldValSet("DateOfBooking", value); }
        }
        public System.Object TypeOfBooking
        {
            get { return FieldValGet("TypeOfBooking"); }
            set { FieldValSet("TypeOfBooking", value); }
        }
        public System.Object IdClerk
        {
            get { return FieldValGet("IdClerk"); }
            set { FieldValSet("IdClerk", value); }
        }
        public System.Object IDCashBox
        {
            get { return FieldValGet("IDCashBox"); }
            set { FieldValSet("IDCashBox", value); }
        }
        public System.Object CurrentCounter
        {
            get { return FieldValGet("CurrentCounter"); }
            set { FieldValSet("CurrentCounter", value); }
        }
        public System.Object DocDate
        {
            get { return FieldValGet("DocDate"); }
            set { FieldValSet("DocDate", value); }
        }
        public System.Object GrossAmount
        {
            get { return FieldValGet("GrossAmount"); }
            set { FieldValSet("GrossAmount", value); }
        }
        public System.Object NetAmount
        {
            get { return FieldValGet("NetAmount"); }
            set { FieldValSet("NetAmount", value); }
        }
        public System.Object Description
        {
            get { return FieldValGet("Description"); }
            set { FieldValSet("Description", value); }
        }
        public System.Object JWSResult
        {
            get { return FieldValGet("JWSResult"); }
            set { FieldValSet("JWSResult", value); }
        }
        /// <summary>
        /// inserts new record in protocol table
        /// </summary>
        /// <param name="clsDocs"></param>
        /// <param name="iIdCashBox"></param>
        /// <returns></returns>
        public bool InsertNewRecord(DocsMerchandise clsDocs, int iIdCashBox, string sUserId, int iPaymentType, string sDescription, string sJWSResult, double dblCurrentCounter, double dblPaymentSum, ExHandler.enuExHandling OnEx)
        {
            // Stays false unless every step in the try block, including the commit, has completed.
            bool blnFlag=false;
            // True only when this method began the transaction; then it alone commits, rolls back
            // and clears it, while a transaction supplied by the caller is left for the caller to
            // finish.
            bool blnSetTransaction=false;
            // Set when clsDocs borrowed this object's transaction; it is reset in finally only
            // when blnSetTransaction is also true, so with a caller-owned transaction clsDocs
            // keeps that transaction after the call.
            bool blnSetDocsTransaction=false;

            try
            {
                if (this.Transaction == null)
                {
                    this.Transaction = this._conDb.BeginTransaction();
                    blnSetTransaction = true;
                }
                // Add starts a new record in the field array, so the property setters that follow
                // fill that new record, which Update later writes.
                this.Add();
                //--- sets values foreign table
                this.IdCompany = clsDocs.IdCompany;
                this.IdDocType = clsDocs.IdDocType;
                this.IdDoc = clsDocs.IdDoc;
                this.UserId = sUserId;
                this.IDCashBox = iIdCashBox;
                // IdClerk falls back to the literal ADMIN when msUserId is null or empty;
                // otherwise it takes msUserId.
                if (String.IsNullOrEmpty(this.msUserId))
                {
                    this.IdClerk = "ADMIN";
                }
                else
                {
                    this.IdClerk = this.msUserId;
                }
                //--- fill internal fields
                this.DateOfBooking = System.DateTime.Now;
                // Every row written by this method gets this fixed booking type.
                this.TypeOfBooking = "NEUANLAGE";
                this.Description = sDescription;

                //--- get DocDate and Grossamount of clsDocs
                if (clsDocs.Transaction==null)
                {
                    // Giving clsDocs the same transaction lets its Sums call and the later
                    // UpdateVouchersRemark run inside the protocol insert's transaction.
                    clsDocs.Transaction=this.Transaction;
                    blnSetDocsTransaction=true;
                }
                // Sums returns an array indexed by enuDocSum; the Ex entry is taken as the net
                // price and the Tax entry as the tax. Example: Ex 100.00 and Tax 19.00 give
                // NetAmount 100.00 and GrossAmount 119.00.
                double[] dblSumsArray = clsDocs.Sums(DocsMerchandise.enuSumsMethod.General);
                double dblPrice=dblSumsArray[(int)DocsMerchandise.enuDocSum.Ex];
                double dblTax = dblSumsArray[(int)DocsMerchandise.enuDocSum.Tax];

                this.DocDate = clsDocs.DocDate;
                this.GrossAmount=dblPrice+dblTax;
                this.NetAmount=dblPrice;
                // JWSResult and the counter are stored exactly as passed in; the method does not
                // compute them.
                this.JWSResult = sJWSResult;
                this.CurrentCounter = dblCurrentCounter;
                //--- saves record in protocol table
                this.Update();

                //--- sets description in Payment field of clsDocs only if description is written
                if (!string.IsNullOrEmpty(sDescription))
                {
                    // Runs only for a non-empty description and passes the gross amount (dblPrice
                    // + dblTax, the same value as GrossAmount) as its last argument; the protocol
                    // row has already been written by Update at this point.
                    clsDocs.UpdateVouchersRemark(iPaymentType, sDescription, dblPaymentSum, dblPrice + dblTax);
                }

                if (blnSetTransaction)
                {
                    // Commit comes after both the protocol Update and the remark update, so when
                    // this method owns the transaction both changes are kept or rolled back
                    // together.
                    this.Transaction.Commit();
                }

                blnFlag=true;
            }
            catch (Exception ex)
            {
                if (blnSetTransaction)
                {
                    // Only a transaction begun here is rolled back; with a caller-owned
                    // transaction the caller decides, and the inserted row stays pending in it.
                    this.Transaction.Rollback();
                }
                // HandleException acts according to OnEx; if it returns instead of throwing, the
                // method returns false.
                this._clsExHandler.HandleException(ex, OnEx);
            }
            finally
            {
                if (blnSetTransaction)
                {
                    // Clearing the transaction after commit or rollback lets the next call on this
                    // object begin a new one.
                    this.Transaction = null;
                    if (blnSetDocsTransaction)
                    {
                        clsDocs.Transaction = null;
                    }
                }
                // CommandClear runs on both the success and the failure path.
                this.CommandClear();
            }
            return blnFlag;
        }
        /// <summary>
        /// Read the first record to add
        /// </summary>
        /// <param name="IdCompany"></param>
        /// <param name="IdCashBox"></param>
        /// <param name="iOnEx"></param>
        /// <returns></returns>
        public bool ReadFirstRecord(Int32 IdCompany, Int32 IdCashBox, ExHandler.enuExHandling iOnEx)
        {
            // Looks up the company's oldest row (lowest IdAuto). If the company has none, it takes
            // the newest row (highest IdAuto) of the cash box under any company. When both queries
            // return nothing, RecordNotFound is raised inside the try, so anything it throws lands
            // in the catch below and is handled per iOnEx, and the method returns false.
            IDataReader drRecords = null;
            string sSql;

            try
            {
                sSql = "";
                //--- first try fo first company record
                switch (this.mDatabaseType)
                {
                    // Access, Access 2007 and SQL Server share the TOP 1 syntax, while MySQL and
                    // MariaDB use LIMIT 1; only these five database types get a statement.
                    case DataHandler.SupportedDatabases.MSAccess2007:
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        sSql = "SELECT TOP 1 * FROM " + this.Tablename +" WHERE IdCompany="+IdCompany.ToString()+" ORDER BY IdAuto ASC";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSql = "SELECT * FROM " + this.Tablename + " WHERE IdCompany=" + IdCompany.ToString() + " ORDER BY IdAuto ASC LIMIT 1";
                        break;
                }

                this.Command.CommandText = sSql;
                // SingleRow asks the provider for at most one row, which matches the TOP 1 or
                // LIMIT 1 in the SQL.
                drRecords = this.Command.ExecuteReader(CommandBehavior.SingleRow);

                if (drRecords.Read())
                {
                    // Same load sequence as in every read method here: copy the row into the field
                    // array, call CancelUpdate, then set IsNothing to false to mark the object as
                    // holding a record.
                    this.FillFieldArray(drRecords);
                    this.CancelUpdate();
                    this.IsNothing = false;
                    drRecords.Close();
                    return true;
                }
                else
                {
                    if (drRecords != null)
                    {
                        // The first reader is closed before the same Command runs the fallback
                        // query; the finally block closes whichever reader drRecords refers to
                        // last.
                        drRecords.Close();
                        drRecords.Dispose();
                    }
                    //--- if first try fails, then get last for cashbox
                    switch (this.mDatabaseType)
                    {
                        case DataHandler.SupportedDatabases.MSAccess2007:
                        case DataHandler.SupportedDatabases.MSAccess:
                        case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            sSql = "SELECT TOP 1 * FROM " + this.Tablename + " WHERE IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC";
                            break;
                        case DataHandler.SupportedDatabases.MySql:
                        case DataHandler.SupportedDatabases.MariaDB:
                            sSql = "SELECT * FROM " + this.Tablename + " WHERE IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC LIMIT 1";
                            break;
                    }

                    this.Command.CommandText = sSql;
                    drRecords = this.Command.ExecuteReader(CommandBehavior.SingleRow);

                    if (drRecords.Read())
                    {
                        this.FillFieldArray(drRecords);
                        this.CancelUpdate();
                        this.IsNothing = false;
                        drRecords.Close();
                        return true;
                    }
                    else
                    {
                        this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, iOnEx);
                return false;
            }
            finally
            {
                // Closes the reader on every exit path, including the returns inside the try and
                // exceptions, and then clears the command.
                if (drRecords != null)
                {
                    drRecords.Close();
                    drRecords.Dispose();
                }
                this.CommandClear();
            }
        }
        /// <summary>
        /// reads last record of protocol table
        /// </summary>
        /// <returns></returns>
        public bool ReadDestinctLastRecord(Int32 IdCompany, Int32 IdCashBox, ExHandler.enuExHandling iOnEx)
        {
            // Reads the newest row (highest IdAuto) for the exact pair of company and cash box,
            // with no fallback; when nothing matches, RecordNotFound is raised and the method
            // yields false.
            IDataReader drRecords = null;
            string sSql;

            try
            {
                sSql = "";
                switch (this.mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess2007:
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        sSql = "SELECT TOP 1 * FROM " + this.Tablename + " WHERE IdCompany=" + IdCompany.ToString() + " AND IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSql = "SELECT * FROM " + this.Tablename + " WHERE IdCompany=" + IdCompany.ToString() + " AND IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC LIMIT 1";
                        break;
                }
                this.Command.CommandText = sSql;
                drRecords = this.Command.ExecuteReader(CommandBehavior.SingleRow);

                if (drRecords.Read())
                {
                    this.FillFieldArray(drRecords);
                    this.CancelUpdate();
                    this.IsNothing = false;
                    drRecords.Close();
                    return true;
                }
                else
                {
                    // Raised inside the try, so it goes through the same HandleException call as
                    // any database error.
                    this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, iOnEx);
                return false;
            }
            finally
            {
                if (drRecords != null)
                {
                    drRecords.Close();
                    drRecords.Dispose();
                }
                this.CommandClear();
            }
        }
        /// <summary>
        /// Read last record of Protcol table
        /// </summary>
        /// <param name="IdCompany"></param>
        /// <param name="IdCashBox"></param>
        /// <param name="iOnEx"></param>
        /// <returns></returns>
        public bool ReadLastRecord(Int32 IdCompany, Int32 IdCashBox, ExHandler.enuExHandling iOnEx)
        {
            // Widens the search in three steps, each taking the newest row: company and cash box
            // together, then the company alone, then the cash box alone under any company.
            // Example: company 3 has rows only for cash box 5 and the call asks for cash box 7, so
            // the first query finds nothing and the second returns company 3's newest row, which
            // belongs to cash box 5.
            IDataReader drRecords = null;
            string sSql;

            try
            {
                sSql = "";
                //--- first try fo last company record
                switch (this.mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess2007:
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        sSql = "SELECT TOP 1 * FROM " + this.Tablename +" WHERE IdCompany=" + IdCompany.ToString() + " AND IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSql = "SELECT * FROM " + this.Tablename + " WHERE IdCompany=" + IdCompany.ToString() + " AND IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC LIMIT 1";
                        break;
                }

                this.Command.CommandText = sSql;
                drRecords = this.Command.ExecuteReader(CommandBehavior.SingleRow);

                if (drRecords.Read())
                {
                    this.FillFieldArray(drRecords);
                    this.CancelUpdate();
                    this.IsNothing = false;
                    drRecords.Close();
                    return true;
                }
                else
                {
                    if (drRecords != null)
                    {
                        drRecords.Close();
                        drRecords.Dispose();
                    }
                    //--- if first try fails, then get last for company
                    switch (this.mDatabaseType)
                    {
                        case DataHandler.SupportedDatabases.MSAccess2007:
                        case DataHandler.SupportedDatabases.MSAccess:
                        case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            sSql = "SELECT TOP 1 * FROM " + this.Tablename +" WHERE IdCompany=" + IdCompany.ToString() + " ORDER BY IdAuto DESC";
                            break;
                        case DataHandler.SupportedDatabases.MySql:
                        case DataHandler.SupportedDatabases.MariaDB:
                            sSql = "SELECT * FROM " + this.Tablename + " WHERE IdCompany=" + IdCompany.ToString() + " ORDER BY IdAuto DESC LIMIT 1";
                            break;
                    }

                    this.Command.CommandText = sSql;
                    drRecords = this.Command.ExecuteReader(CommandBehavior.SingleRow);

                    if (drRecords.Read())
                    {
                        this.FillFieldArray(drRecords);
                        this.CancelUpdate();
                        this.IsNothing = false;
                        drRecords.Close();
                        return true;
                    }
                    else
                    {
                        // Each empty reader is closed before the next query reuses the Command.
                        if (drRecords != null)
                        {
                            drRecords.Close();
                            drRecords.Dispose();
                        }
                        //--- if second try fails, then get last for cashbox
                        switch (this.mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess2007:
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                                sSql = "SELECT TOP 1 * FROM " + this.Tablename + " WHERE IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                sSql = "SELECT * FROM " + this.Tablename + " WHERE IDCashBox=" + IdCashBox.ToString() + " ORDER BY IdAuto DESC LIMIT 1";
                                break;
                        }

                        this.Command.CommandText = sSql;
                        drRecords = this.Command.ExecuteReader(CommandBehavior.SingleRow);

                        if (drRecords.Read())
                        {
                            this.FillFieldArray(drRecords);
                            this.CancelUpdate();
                            this.IsNothing = false;
                            drRecords.Close();
                            return true;
                        }
                        else
                        {
                            // Reached only when all three queries return no row.
                            this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, iOnEx);
                return false;
            }
            finally
            {
                if (drRecords != null)
                {
                    drRecords.Close();
                    drRecords.Dispose();
                }
                this.CommandClear();
            }
        }
        /// <summary>
        /// Read info about protocol of document
        /// </summary>
        /// <param name="IdCompany">
        /// Id of company
        /// </param>
        /// <param name="IdDoc">
        /// Id of document
        /// </param>
        /// <param name="IdDocType">
        /// Id doctype of document
        /// </param>
        /// <param name="iOnEx">
        /// Exhandling event
        /// </param>
        /// <returns>
        /// True if succeeded
        /// </returns>
        public bool Read(Int32 IdCompany, Int32 IdDoc, Int32 IdDocType, ExHandler.enuExHandling iOnEx)
        {
            // Several protocol rows can exist for one document; ORDER BY IdAuto DESC picks the
            // most recent one for the given company, document and document type.
            IDataReader drRecords = null;
            string sSql;

            try
            {
                sSql = "";
                switch (this.mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess2007:
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        sSql = "SELECT TOP 1 * FROM " + this.Tablename +" WHERE IdCompany=" + IdCompany.ToString() + " AND IdDoc=" + IdDoc.ToString() + " AND IdDocType=" + IdDocType.ToString() + " ORDER BY IdAuto DESC";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSql = "SELECT * FROM " + this.Tablename + " WHERE IdCompany=" + IdCompany.ToString() + " AND IdDoc=" + IdDoc.ToString() + " AND IdDocType=" + IdDocType.ToString() + " ORDER BY IdAuto DESC LIMIT 1";
                        break;
                }

                this.Command.CommandText = sSql;
                drRecords = this.Command.ExecuteReader(CommandBehavior.SingleRow);

                if (drRecords.Read())
                {
                    this.FillFieldArray(drRecords);
                    this.CancelUpdate();
                    this.IsNothing = false;
                    drRecords.Close();
                    return true;
                }
                else
                {
                    this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, iOnEx);
                return false;
            }
            finally
            {
                if (drRecords != null)
                {
                    drRecords.Close();
                    drRecords.Dispose();
                }
                this.CommandClear();
            }
        }
    /// <summary>
    /// Queries vouchers cb protocol by open days between two dates
    /// </summary>
    /// <param name="IdCompany"></param>
    /// <param name="IDCashBox"></param>
    /// <param name="dtFrom"></param>
    /// <param name="dtTo"></param>
    /// <param name="OnEx"></param>
    /// <returns></returns>
    public DataTable Query(string IdCompany, string IDCashBox, DateTime dtFrom, DateTime dtTo,ExHandler.enuExHandling OnEx)
    {
        // Unlike the read methods, this returns a detached table and leaves the field array
        // untouched.
        string sSql;
        string sSQL1;
        IDataAdapter adapDBAdapter;
        DataSet dstData;
        DataTable dtbQuery;
        int iIdCompany;

        try
        {
            // TryParse sets iIdCompany to 0 when the text is not a number, so for example "abc"
            // queries company 0 instead of failing.
            int.TryParse(IdCompany, out iIdCompany);
            sSQL1 = "SELECT * FROM "+this.Tablename;
            // BETWEEN includes both bounds; CSqlDateTime formats each date as a literal for the
            // current database type.
            sSql = " WHERE IdCompany="+iIdCompany.ToString()+" AND (DateOfBooking BETWEEN "+DataHandler.CSqlDateTime(dtFrom, this.mDatabaseType) + " AND "+DataHandler.CSqlDateTime(dtTo,this.mDatabaseType)+")";
            // A null or empty IDCashBox drops the cash box filter, so all cash boxes of the
            // company are returned; a non-numeric value parses to 0 and filters on cash box 0.
            if (!String.IsNullOrEmpty(IDCashBox))
            {
                int iIdCashBox;
                int.TryParse(IDCashBox, out iIdCashBox);
                sSql = sSql + " AND IDCashBox="+iIdCashBox.ToString();
            }
            // The adapter gets this object's current transaction, if any, so the select runs
            // inside that transaction.
            adapDBAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, sSQL1 + sSql);
            dstData = new DataSet();
            using (dstData)
            {
                adapDBAdapter.Fill(dstData);
                // The table is copied because the using block disposes the DataSet when the method
                // returns.
                dtbQuery = dstData.Tables[0].Copy();
                return dtbQuery;
            }
        }
        catch (Exception ex)
        {
            // Returns null when HandleException does not rethrow, so callers must check for null
            // before using the table.
            this._clsExHandler.HandleException(ex, OnEx);
            return null;
        }
    }
    }
}
