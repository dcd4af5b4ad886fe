/*
 * Reads a document by its Outlook id, writes single status, date and specification columns
 * straight to the database, recomputes delivered quantities of article lines, and builds
 * DataTables of linked documents: follow-up documents, source documents, vouchers, part invoices
 * and a document history. All of it runs through the shared Command, _conDb and Transaction, and
 * builds SQL text per mDatabaseType: IIF for Access and CASE for the other servers. The
 * single-field writers use SqlWhere for the loaded record and also set the in-memory field value,
 * so the object matches the row without a re-read. Update wraps the main record, its recipients
 * and, for service orders, the service order in one transaction. DocsHistoryTable first walks
 * source links upward, then grows its table through repeated rounds of AddHistoryDestinationRows
 * and AddHistorySourceRows.
 */
using System;
using System.Data;
using ZallaFen;
using ZallaFen.DBConnection;
using static ZallaFen.DataTypes;
using static ZallaFen.DataHandler;

namespace ZenlaVik.Tables
{
    public partial class DocsMerchandise : TableHandlerDb
    {
        /// <summary>
        /// Looks up the first document of the current company (miIdCompany) and doc type
        /// (miIdDocType) whose IdOutlook matches. On a hit it loads the fields, discards pending
        /// edits with CancelUpdate, marks the object as holding a record and ensures a recipient
        /// record exists. It returns true only on that path. Every failure goes through
        /// HandleException with onEx and returns false.
        /// </summary>
        public bool ReadOutlookID(string idOutlook, ExHandler.enuExHandling onEx) {
            IDataReader dr = null;
            try {
                string sCmd = "";
                // Quotes are doubled so the value stays inside the SQL literal, so a'b becomes
                // a''b. A null id becomes the empty string, which matches rows whose IdOutlook is
                // empty.
                string sIdOutlook = (idOutlook ?? "").Replace("'", "''");
                // Access and SQL Server limit the result with TOP 1, MySQL and MariaDB with LIMIT
                // 1. For any other database type sCmd stays empty.
                switch (mDatabaseType) { 
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases. SqlServerExpress:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        sCmd = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdOutlook='" + sIdOutlook + "'";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sCmd = "SELECT * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdOutlook='" + sIdOutlook + "' LIMIT 1";
                        break;
                    default:
                        break;
                }
                Command.CommandText = sCmd;
                dr = Command.ExecuteReader();
                if (dr.Read()) {
                    FillFieldArray(dr);
                    CancelUpdate();
                    IsNothing = false;
                    // The reader is closed here, before Recipients runs its own query, so that it
                    // is no longer open when that query starts. The finally block closes it a
                    // second time on this path.
                    dr.Close();
                    // If no recipient with key "1" can be read, one is added. Errors from that
                    // read are ignored, and the method still returns true.
                    if (! Recipients.Read("1", ExHandler.enuExHandling.IgnoreException)) {
                        Recipients.Add();
                    }
                    return true;
                }
                // The not-found case is reported through ThrowException. Any exception it raises
                // is caught below and handled according to onEx. The return false covers the case
                // where ThrowException returns normally.
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);
                return false;
            } catch (Exception ex) {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            } finally {
                if (dr != null) {
                    dr.Close();
                    dr.Dispose();
                }
                CommandClear();
            }            
        }

        /// <summary>
        /// Sets one boolean column of the loaded record, with statusField put into the SQL as the
        /// column name. Example: UpdateStatus("CompletelyProcessed", true) writes the flag, sets
        /// the field value, then recomputes QuantityDelivered on this document's lines. That
        /// recalculation runs for both true and false.
        /// </summary>
        public void UpdateStatus(string statusField, bool status) {
            Command.CommandText = "UPDATE " + Tablename + " SET " + statusField + "=" + CSqlVal(status, enuPeldaTix.TypeBoolean, mDatabaseType) + SqlWhere ;
            Command.ExecuteNonQuery();
            FieldValSet(statusField, status) ;
            if (statusField == "CompletelyProcessed") { 
                UpdateQuantityDelivered(miIdCompany, miIdDocType, CInt(IdDoc));
            }
        }   
        
        /// <summary>
        /// Same write for any document given by its three key parts. The field array is not
        /// touched, because the loaded record may be a different document.
        /// </summary>
        public void UpdateStatus(int iIdCompany, int iIdDocType, int iIdDoc, string statusField, bool status) {
            Command.CommandText = "UPDATE " + Tablename + " SET " + statusField + "=" + CSqlVal(status, enuPeldaTix.TypeBoolean, mDatabaseType) 
                + " WHERE IdCompany=" + iIdCompany + " AND IdDocType=" + iIdDocType + " AND IdDoc=" + iIdDoc;
            Command.ExecuteNonQuery();
            if (statusField == "CompletelyProcessed") { 
                UpdateQuantityDelivered(iIdCompany, iIdDocType, iIdDoc);
            }
        }  

        /// <summary>
        /// Writes LastRecurrenceDate for the loaded record, formatted for the current database by
        /// CSqlDateTime, and mirrors it into the field array.
        /// </summary>
        public void UpdateLastRecurrenceDate(DateTime dtValue) {
            Command.CommandText = "UPDATE " + Tablename + " SET LastRecurrenceDate=" + CSqlDateTime(dtValue, mDatabaseType) + SqlWhere;
            Command.ExecuteNonQuery();
            FieldValSet("LastRecurrenceDate", dtValue);
        }

        /// <summary>
        /// Sets QuantityDelivered on the article lines (PosType 'A') of a document to the total
        /// Quantity of follow-up detail lines that name this document as their source and carry the
        /// same IdArticle. That total is capped at the line's own Quantity. Example: line Quantity
        /// 10, follow-ups sum 12, result 10; follow-ups sum 4, result 4. The total is per article
        /// across the whole source document, so two lines with the same article receive the same
        /// sum.
        /// </summary>
        public void UpdateQuantityDelivered(int iIdCompany, int iIdDocType, int iIdDoc) {
            string sWhere = " WHERE IdCompany=" + iIdCompany + " AND IdDocType=" + iIdDocType + " AND IdDoc=" + iIdDoc;
            // First pass: the outstanding quantity over all article lines of the document.
            string s = "Select SUM(Quantity - QuantityDelivered) From " + Details.Tablename + sWhere + " AND PosType='A'"; 
            Command.CommandText = s;
            float f = CFloat(Command.ExecuteScalar());
            // Only a positive outstanding total leads to any update. Zero or a negative total
            // leaves every line as it is.
            if (f > 0) {
                // Access gets a read-then-update loop over IIF-computed values. Every other
                // database type gets a single UPDATE with CASE.
                switch (mDatabaseType) {
                    case DataHandler.SupportedDatabases.MSAccess :
                        DataTable dtbl = new DataTable("Data");
                        DataSet ds = new DataSet();

                        // QDelivered is the follow-up sum for the row's article, capped at the
                        // row's Quantity by the IIF.
                        s = "Select Line, PosNr, IdArticle, IdDoc, IdDocType, IdCompany, Quantity, QuantityDelivered,";
                        s += "IIF((Select SUM(Quantity) From " + Details.Tablename + " AS D Where D.SourceIdDoc=" + iIdDoc + " AND D.SourceIdCompany=" + iIdCompany;
                        s += " AND D.SourceIDDocType=" + iIdDocType + " AND D.IdArticle = " + Details.Tablename + ".IdArticle) > Quantity, ";
                        s += "Quantity, ";
                        s += "(Select SUM(Quantity) From " + Details.Tablename + " AS D Where D.SourceIdDoc=" + iIdDoc + " AND D.SourceIdCompany=" + iIdCompany;
                        s += " AND D.SourceIDDocType=" + iIdDocType + " AND D.IdArticle = " + Details.Tablename + ".IdArticle)) AS QDelivered ";
                        s += "From " + Details.Tablename + " " + sWhere + " AND PosType='A'";
                        IDataAdapter dadp = SDDBConnection.GetAdapter(_conDb, Transaction, s);
                        dadp.Fill(ds);
                        dtbl = ds.Tables[0].Copy();

                        // Only lines with Quantity greater than QuantityDelivered are written.
                        // Example: Quantity 10, delivered 3, QDelivered 6 writes 6. If QDelivered
                        // is 0 or empty, CDouble gives no positive value and the line gets its
                        // full Quantity of 10.
                        for (int i = 0; i < dtbl.Rows.Count; i++) {
                            if (CDouble(dtbl.Rows[i]["Quantity"]) > CDouble(dtbl.Rows[i]["QuantityDelivered"])) {
                                s = "Update " + Details.Tablename + " Set QuantityDelivered=";
                                if (CDouble(dtbl.Rows[i]["QDelivered"]) > 0) { 
                                    s += CSqlVal(CDouble(dtbl.Rows[i]["QDelivered"]), enuPeldaTix.TypeDouble, mDatabaseType);
                                } else {
                                    s += CSqlVal(CDouble(dtbl.Rows[i]["Quantity"]), enuPeldaTix.TypeDouble, mDatabaseType);
                                }
                                // The where clause limits the update to the given document, and Line
                                // picks the one row within it.
                                s += " " + sWhere + " AND Line=" + dtbl.Rows[i]["Line"].ToString(); 
                                Command.CommandText = s;
                                Command.ExecuteNonQuery();
                            }
                        }
                        break;
                    default:
                        s = "UPDATE " + Details.Tablename + " SET QuantityDelivered=";
                        // The CASE caps the follow-up sum at Quantity. The null guard only covers the
                        // comparison; in the ELSE branch a missing sum keeps the stored value,
                        // unlike the Access branch, which writes Quantity.
                        s += "CASE WHEN " + IsNullCondition("(Select SUM(Quantity) From " + Details.Tablename + " AS D Where D.SourceIdDoc=" + iIdDoc
                            + " AND D.SourceIdCompany=" + iIdCompany + " AND D.SourceIDDocType=" + iIdDocType + " AND D.IdArticle = " + Details.Tablename + ".IdArticle)", "0", mDatabaseType) + " > Quantity THEN Quantity ";
                        s += "ELSE COALESCE((Select SUM(Quantity) From " + Details.Tablename + " AS D Where D.SourceIdDoc=" + iIdDoc + " AND D.SourceIdCompany=" + iIdCompany;
                        s += " AND D.SourceIDDocType=" + iIdDocType + " AND D.IdArticle = " + Details.Tablename + ".IdArticle), QuantityDelivered) END";
                        s += " " + sWhere + " AND PosType='A'";
                        Command.CommandText = s;
                        Command.ExecuteNonQuery();
                        break;
                }
            }
        }

        /// <summary>
        /// Resets the document specification of the loaded record to 0 in the table and in the
        /// field array.
        /// </summary>
        public void ClearDocSpecification(){
            Command.CommandText = "UPDATE " + Tablename + " SET IdDocSpecification=0 " + SqlWhere ;
            Command.ExecuteNonQuery();
            FieldValSet("IdDocSpecification", 0);
        }
        
        /// <summary>
        /// Follow-up documents of the loaded record, using its company, doc type and IdDoc.
        /// </summary>
        public DataTable TargetDocs()
        {
            return TargetDocs(miIdCompany.ToString(), miIdDocType.ToString(), IdDoc.ToString());
        }
        
        /// <summary>
        /// Lists the documents that name the given document as their source, either in their header
        /// (D.Source*) or on any of their detail lines (P.Source*). Errors are ignored and give
        /// null instead of a table.
        /// </summary>
        public DataTable TargetDocs(string sIdCompany, string sIdDocType, string sIdDoc)
        {
            try
            {
                // The ids pass through CInt before being put into the SQL, so each becomes a plain
                // integer text.
                sIdCompany = CInt(sIdCompany).ToString();
                sIdDocType = CInt(sIdDocType).ToString();
                sIdDoc = CInt(sIdDoc).ToString();
                string sCmd = "SELECT DISTINCT D.IdCompany,D.IdDocType,D.IdDoc,D.IdDocSpecification,D.DocDate,T.DocText,D.CompletelyProcessed,S.Description, ";
                // The reported source is taken from the detail line, unless that line's
                // SourceIdDoc is 0, in which case the header's source is used. A document with no
                // detail lines has NULL in the P columns, so the CASE and IIF fall through to the
                // P value and the source columns come back NULL. DISTINCT folds the duplicates
                // that arise when several lines of one document give the same values.
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        sCmd += "IIF(P.SourceIdDoc=0,D.SourceIdDoc,P.SourceIdDoc) AS SourceIdDoc, IIF(P.SourceIdDocType=0,D.SourceIdDocType,P.SourceIdDocType) AS SourceIdDocType, IIF(P.SourceIdCompany=0,D.SourceIdCompany,P.SourceIdCompany) AS SourceIdCompany ";
                        break;
                    case DataHandler.SupportedDatabases. SqlServerExpress:
                    case DataHandler.SupportedDatabases.MariaDB:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MySql:
                        sCmd += "CASE WHEN P.SourceIdDoc=0 THEN D.SourceIdDoc ELSE P.SourceIdDoc END AS SourceIdDoc, CASE WHEN P.SourceIdDocType=0 THEN D.SourceIdDocType ELSE P.SourceIdDocType END AS SourceIdDocType, CASE WHEN P.SourceIdCompany=0 THEN D.SourceIdCompany ELSE P.SourceIdCompany END AS SourceIdCompany ";
                        break;
                    default:
                        break;
                }
                 // Doc types supply DocText, specifications supply Description, and detail lines
                 // supply the per-line sources. The result is ordered by doc type.
                 sCmd += "FROM (((tblDocs AS D LEFT JOIN tblDocs_Types AS T ON D.IdDocType = T.ID) LEFT JOIN tblDocs_Specifications AS S ON D.IdDocSpecification = S.ID) "
                    + "LEFT JOIN tblDocs_Details AS P ON (D.IdDoc = P.IdDoc) AND (D.IdDocType = P.IdDocType) AND (D.IdCompany = P.IdCompany)) "
                    + "WHERE (D.SourceIdCompany=" + sIdCompany + " AND D.SourceIdDocType=" + sIdDocType + " AND D.SourceIdDoc=" + sIdDoc + ") OR "
                    + "(P.SourceIdCompany=" + sIdCompany + " AND P.SourceIdDocType=" + sIdDocType + " AND P.SourceIdDoc=" + sIdDoc + ") "
                    + "ORDER BY D.IdDocType ASC";
                DataSet ds = new DataSet();
                IDataAdapter adap = SDDBConnection.GetAdapter(_conDb, Transaction, sCmd);
                adap.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
                return null;                
            }
        }

        /// <summary>
        /// Source documents of the loaded record, using its company, doc type and IdDoc.
        /// </summary>
        public DataTable SourceDocs()
        {
            return SourceDocs(miIdCompany.ToString(), miIdDocType.ToString(), IdDoc.ToString());
        }        

        /// <summary>
        /// Returns rows for the given document itself, one per distinct effective source. The
        /// source is line-level when the line's SourceIdDoc is non-zero, otherwise the header's.
        /// Correlated subqueries add the source's DocText, DocDate and CompletelyProcessed. A
        /// document without any source gives source ids of 0, or NULL when it has no detail lines.
        /// Errors are ignored and give null.
        /// </summary>
        public DataTable SourceDocs(string sIdCompany, string sIdDocType, string sIdDoc)
        {
            try
            {
                sIdCompany = CInt(sIdCompany).ToString();
                sIdDocType = CInt(sIdDocType).ToString();
                sIdDoc = CInt(sIdDoc).ToString();
                string sCmd = "SELECT DISTINCT D.IdCompany,D.IdDocType,D.IdDoc,D.IdDocSpecification, ";
                switch (mDatabaseType)
                {
                    // The same source choice is repeated inside each subquery, because the aliased
                    // SourceIdDoc columns cannot be referenced from the select list.
                    case DataHandler.SupportedDatabases.MSAccess:
                        sCmd += "IIF(P.SourceIdDoc=0,D.SourceIdDoc,P.SourceIdDoc) AS SourceIdDoc, IIF(P.SourceIdDocType=0,D.SourceIdDocType,P.SourceIdDocType) AS SourceIdDocType, IIF(P.SourceIdCompany=0,D.SourceIdCompany,P.SourceIdCompany) AS SourceIdCompany, ";
                        sCmd +=
                            "(SELECT DocText FROM tblDocs_Types WHERE ID = IIF(P.SourceIdDocType=0,D.SourceIdDocType,P.SourceIdDocType)) AS SourceDocText, ";
                        sCmd +=
                            "(SELECT DocDate FROM tblDocs WHERE IdDoc = IIF(P.SourceIdDoc=0,D.SourceIdDoc,P.SourceIdDoc) " +
                                                                "AND IdDocType = IIF(P.SourceIdDocType=0,D.SourceIdDocType,P.SourceIdDocType) " +
                                                                "AND IdCompany = IIF(P.SourceIdCompany=0,D.SourceIdCompany,P.SourceIdCompany)) AS SourceDocDate, ";
                        sCmd +=
                            "(SELECT CompletelyProcessed FROM tblDocs WHERE IdDoc = IIF(P.SourceIdDoc=0,D.SourceIdDoc,P.SourceIdDoc) " +
                                                                "AND IdDocType = IIF(P.SourceIdDocType=0,D.SourceIdDocType,P.SourceIdDocType) " +
                                                                "AND IdCompany = IIF(P.SourceIdCompany=0,D.SourceIdCompany,P.SourceIdCompany)) AS SourceCompletelyProcessed ";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases. SqlServerExpress:
                    case DataHandler.SupportedDatabases.MariaDB:
                    case DataHandler.SupportedDatabases.MySql:
                        sCmd += "CASE WHEN P.SourceIdDoc=0 THEN D.SourceIdDoc ELSE P.SourceIdDoc END AS SourceIdDoc, CASE WHEN P.SourceIdDocType=0 THEN D.SourceIdDocType ELSE P.SourceIdDocType END AS SourceIdDocType, CASE WHEN P.SourceIdCompany=0 THEN D.SourceIdCompany ELSE P.SourceIdCompany END AS SourceIdCompany, ";
                        sCmd += "(SELECT DocText FROM tblDocs_Types WHERE ID = CASE WHEN P.SourceIdDocType = 0 THEN D.SourceIdDocType ELSE P.SourceIdDocType END) AS SourceDocText, ";
                        sCmd += "(SELECT DocDate FROM tblDocs WHERE IdDoc = (CASE WHEN P.SourceIdDoc=0 THEN D.SourceIdDoc ELSE P.SourceIdDoc END) " +
                                                                "AND IdDocType = (CASE WHEN P.SourceIdDocType=0 THEN D.SourceIdDocType ELSE P.SourceIdDocType END) " +
                                                                "AND IdCompany = (CASE WHEN P.SourceIdCompany=0 THEN D.SourceIdCompany ELSE P.SourceIdCompany END)) AS SourceDocDate, ";
                        sCmd += "(SELECT CompletelyProcessed FROM tblDocs WHERE IdDoc = (CASE WHEN P.SourceIdDoc=0 THEN D.SourceIdDoc ELSE P.SourceIdDoc END) " +
                                                                "AND IdDocType = (CASE WHEN P.SourceIdDocType=0 THEN D.SourceIdDocType ELSE P.SourceIdDocType END) " +
                                                                "AND IdCompany = (CASE WHEN P.SourceIdCompany=0 THEN D.SourceIdCompany ELSE P.SourceIdCompany END)) AS SourceCompletelyProcessed ";
                        break;
                    default:
                        break;
                }
                sCmd += "FROM ((tblDocs AS D LEFT JOIN tblDocs_Types AS T ON D.IdDocType = T.ID) " +
                        "LEFT JOIN tblDocs_Details AS P ON (D.IdDoc = P.IdDoc) " +
                                    "AND (D.IdDocType = P.IdDocType) " +
                                    "AND (D.IdCompany = P.IdCompany)) " +
                    "WHERE D.IdCompany=" + sIdCompany + " AND D.IdDocType=" + sIdDocType + " AND D.IdDoc=" + sIdDoc + " " +
                    "ORDER BY D.IdDocType ASC";
                DataSet ds = new DataSet();
                IDataAdapter adap = SDDBConnection.GetAdapter(_conDb, Transaction, sCmd);
                adap.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex) {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
                return null;                
            }
        }

        /// <summary>
        /// Vouchers of the loaded record, using its company, doc type and IdDoc.
        /// </summary>
        public DataTable VouchersTable()
        {
            return VouchersTable(miIdCompany.ToString(), miIdDocType.ToString(), IdDoc.ToString());
        }

        /// <summary>
        /// Reads all tblVouchers rows of a document. Company and doc type pass through CInt, while
        /// IdDoc is compared as a quoted text with its quotes doubled. Errors are ignored and give
        /// null.
        /// </summary>
        public DataTable VouchersTable(string sIdCompany, string sIdDocType, string sIdDoc)
        {
            try
            {
                sIdCompany = CInt(sIdCompany).ToString();
                sIdDocType = CInt(sIdDocType).ToString();
                sIdDoc = (sIdDoc ?? "").Replace("'", "''");
                string sCmd = "SELECT * FROM tblVouchers WHERE IdCompany=" + sIdCompany
                    + " AND IdDocType=" + sIdDocType + " AND IdDoc='" + sIdDoc + "'";
                DataSet ds = new DataSet();
                IDataAdapter adap = SDDBConnection.GetAdapter(_conDb, Transaction, sCmd);
                adap.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex) {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
                return null;                
            }
        }
    

        /// <summary>
        /// Saves the document. Before any write it checks that the account exists for invoices and
        /// credit advices, which throws if it does not. It passes AdditionalRebat through
        /// NegateValue and IdClerk through Zero2Space. When delivery is given by week rather than
        /// by a fixed date, it checks the week and derives DeliveryDate from FirstDayOfWeek.
        /// </summary>
        public override void Update()
        {
            bool TransBegan = false;
            try
            {
                bool bDataChanged = false;
                if ((int)IdDocType == cDocTypeInvoice || (int)IdDocType == cDocTypeCreditAdvice)
                {
                    Accounts.Exists(CString(IdAccount), ExHandler.enuExHandling.ThrowException);
                }
                AdditionalRebat = NegateValue(AdditionalRebat);
                IdClerk = Zero2Space(IdClerk);
                if (HasDateOfDelivery && !HasFixDateOfDelivery)
                {
                    CheckWeek(DeliveryYear, DeliveryWeek, ExHandler.enuExHandling.ShowErrorMessage, "DeliveryWeek");
                    DeliveryDate = DateTimeUtilities.FirstDayOfWeek(Convert.ToInt32(DeliveryYear), Convert.ToInt32(DeliveryWeek));
                }
                // A transaction is opened only when the caller has none. TransBegan records this,
                // so only then does this method commit, roll back and reset Transaction to null,
                // and a caller's transaction is left to the caller.
                if (Transaction == null)
                {
                    Transaction = _conDb.BeginTransaction();
                    TransBegan = true;
                }
                // Both flags are cleared before the save runs.
                MovementsUpdated = false;
                StockUpdated = false;

                // An empty SqlCommand means the main record has nothing to write. bDataChanged
                // then stays false and the edit mode is kept.
                string sCmd = SqlCommand;
                if (!string.IsNullOrEmpty(sCmd))
                {
                    Command.CommandText = sCmd;
                    Command.ExecuteNonQuery();
                    bDataChanged = true;
                }
                
                // Recipients and the service order take the parent's edit mode, so they are
                // inserted or updated together with it inside the same transaction.
                Recipients.EditMode = EditMode;
                Recipients.Update();

                if ((int)IdDocType == cDocTypeOrderService || (int)IdDocType == cDocTypeTemplateOrderService)
                {
                    ServiceOrder.EditMode = EditMode ;
                    ServiceOrder.Update();
                }

                // PrepareNextId runs only after an insert.
                if (EditMode == TableHandler.enuEditModes.EditModeAdd) { 
                    PrepareNextId();
                }

                if (TransBegan)
                {
                    Transaction.Commit();
                }
                // After a write of the main record, the object switches to update mode, so the
                // next Update changes the row instead of adding it again.
                if (bDataChanged)
                {
                    _iEditMode = TableHandler.enuEditModes.EditModeUpdate;
                }
            }
            catch (Exception ex)
            {
                // Only a transaction opened here is rolled back. The exception is then passed on
                // with ThrowException.
                if (TransBegan)
                {
                    Transaction.Rollback();
                }
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);                
            }
            finally
            {
                CommandClear();
                if (TransBegan){
                    Transaction = null;
                }
            }
        }

        /// <summary>
        /// For invoices, returns one row per result of PartInvoices.Query, with Line numbered from
        /// 1. For any other doc type it returns the empty structure. Gross is net plus VAT, so
        /// SumNet 100 and SumVat 19 give SumInclRebatInclVat 119. VatPercent comes from
        /// CalcVatPercent on those two values. On error it returns null after HandleException with
        /// OnEx.
        /// </summary>
        public DataTable PartInvoicesTable(ExHandler.enuExHandling OnEx) {
            DataTable dTbl = PartInvoiceTableStructure();
            try { 
                if ((int)IdDocType == cDocTypeInvoice) { 
                    new DocsMerchandise(_conDb, CInt(IdCompany), cDocTypeInvoice);
                    int i = 0;
                    DataTable dtblPartInvoices = PartInvoices.Query();
                    foreach(DataRow r in dtblPartInvoices.Rows) { 
                        DataRow rPosition = dTbl.NewRow();
                        rPosition["Line"] = i+1;
                        rPosition["IdCompany"] = r["IdCompany"];
                        rPosition["IdDocType"] = r["IdDocType"];
                        rPosition["IdDoc"] = r["IdDoc"];
                        rPosition["DocDate"] = r["DocDate"];
                        rPosition["SumInclRebatExclVat"] = r["SumNet"];
                        rPosition["VatPercent"] = Routines.CalcVatPercent(CDouble(r["SumNet"]), CDouble(r["SumVat"]));
                        rPosition["VatAmount"] = r["SumVat"];
                        rPosition["SumInclRebatInclVat"] = CDouble(r["SumNet"]) + CDouble(r["SumVat"]);
                        rPosition["AmountOfPayment"] = r["AmountOfPayment"];
                        dTbl.Rows.Add(rPosition);
                        i ++;
                    }
                }
            } catch (Exception ex) {
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }
            return dTbl;
        }

        /// <summary>
        /// Builds the empty part-invoice table with fixed column types. AllowNew false on the
        /// default view stops views bound to it from offering a new-row entry.
        /// </summary>
        public DataTable PartInvoiceTableStructure()
        {
            DataTable dTbl = new DataTable("PartInvoices");
            dTbl.DefaultView.AllowNew = false;
            DataColumn dCol;
            dCol = new DataColumn("Line", Type.GetType("System.Int32"));  dTbl.Columns.Add(dCol);
            dCol = new DataColumn("IdCompany", Type.GetType("System.Int32")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("IdDocType", Type.GetType("System.Int32")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("IdDoc", Type.GetType("System.Int32")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("DocDate", Type.GetType("System.DateTime")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("SumInclRebatExclVat", Type.GetType("System.Double")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("VatPercent", Type.GetType("System.Single")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("VatAmount", Type.GetType("System.Double")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("SumInclRebatInclVat", Type.GetType("System.Double")); dTbl.Columns.Add(dCol);
            dCol = new DataColumn("AmountOfPayment", Type.GetType("System.Double")); dTbl.Columns.Add(dCol);
            return dTbl;
        }

        /// <summary>
        /// Builds the chain of linked documents around the loaded record. For any type other than
        /// invoices, it climbs to the topmost source, adds that one row, runs up to six rounds of
        /// AddHistoryDestinationRows and finishes with UpdateSourceRows(true). An invoice starts
        /// with its own row and source ids, then runs follow-up, source and follow-up rounds, and
        /// the result is sorted by doc type and date. Errors return null after HandleException with
        /// OnEx.
        /// </summary>
        public DataTable DocsHistoryTable(ExHandler.enuExHandling OnEx) {
            DataTable dtblHistory = HistoryTableStructure() ;
            try {
                string sIdDocType = IdDocType.ToString();
                string sIdDoc = IdDoc.ToString();
                string sIdCompany = IdCompany.ToString();
                string sIdDocSpecification = CString(IdDocSpecification);
                DateTime dtDocDate = CDate(DocDate);
                string sDocText = "" ;
                // The row text comes from the document specification when one is set, otherwise
                // from the doc type.
                if (CInt(sIdDocSpecification) > 0) {
                    sDocText = DocSpecificationText((CInt(sIdDocSpecification)));
                } else {
                    sDocText = DocText(CInt(sIdDocType));
                }
                bool bCompletelyProcessed = CompletelyProcessed ;

                if (CInt(IdDocType) != cDocTypeInvoice) { 
                    DocsMerchandise BwdDocs = new DocsMerchandise(_conDb, Transaction) ;
                    
                    // Climbs source links upward from the header source. Each pass reads the
                    // current ids. If that document has a source, the ids move on to it. Otherwise
                    // its values are taken and the loop stops. Example: delivery note, then order,
                    // then quote: the order is read, the ids move to the quote, the quote is read
                    // and has no source, so the row describes the quote. A failed Read also ends
                    // the loop, leaving the ids reached so far.
                    if (CInt(SourceIdDoc) > 0) {
                        sIdDocType = SourceIdDocType.ToString();
                        sIdDoc = SourceIdDoc.ToString();
                        sIdCompany = SourceIdCompany.ToString() ;
                        sDocText = DocText(CInt(sIdDocType));

                        while (BwdDocs.Read(sIdDoc, sIdDocType, sIdCompany, ExHandler.enuExHandling.IgnoreException) ) { 
                            if (CInt(BwdDocs.SourceIdDoc) > 0) {
                                sIdDocType = BwdDocs.SourceIdDocType.ToString();
                                sIdDoc = BwdDocs.SourceIdDoc.ToString() ;
                                sIdCompany = BwdDocs.SourceIdCompany.ToString();
                                dtDocDate = CDate(BwdDocs.DocDate);
                                sIdDocSpecification = CString(BwdDocs.IdDocSpecification);
                                sDocText = DocText(CInt(sIdDocType));
                                bCompletelyProcessed = BwdDocs.CompletelyProcessed;
                            } else {
                                //oberste Ebene ;
                                dtDocDate = CDate(BwdDocs.DocDate);
                                sIdDocSpecification = CString(BwdDocs.IdDocSpecification);
                                sDocText = DocText(CInt(sIdDocType));
                                bCompletelyProcessed = BwdDocs.CompletelyProcessed;
                                break ;
                            }
                        }
                    }
                    // The starting row has source ids of 0.
                    DataRow dr = dtblHistory.NewRow();
                    dr["IdCompany"] = CInt(sIdCompany);
                    dr["IdDoc"] = CInt(sIdDoc);
                    dr["IdDocType"] = CInt(sIdDocType) ;
                    dr["IdDocSpecification"] = CInt(sIdDocSpecification);
                    dr["SourceIdCompany"] = 0;
                    dr["SourceIdDoc"] = 0;
                    dr["SourceIdDocType"] = 0;
                    dr["DocDate"] = dtDocDate;
                    dr["DocText"] = sDocText;
                    dr["CompletelyProcessed"] = bCompletelyProcessed;
                    dtblHistory.Rows.Add(dr);
                    // At most six rounds run, and each loop stops early once a round returns
                    // false.
                    for (int i = 0; i < 6; i++) {
                        if (!AddHistoryDestinationRows(ref dtblHistory)) { 
                            break;
                        }
                    }
                    UpdateSourceRows(ref dtblHistory, true);
               } else { 

                    DataRow dr = dtblHistory.NewRow();
                    dr["IdCompany"] = CInt(sIdCompany);
                    dr["IdDoc"] = CInt(sIdDoc);
                    dr["IdDocType"] = CInt(sIdDocType) ;
                    dr["IdDocSpecification"] = CInt(sIdDocSpecification);
                    dr["SourceIdCompany"] = CInt(SourceIdCompany);
                    dr["SourceIdDoc"] = CInt(SourceIdDoc);
                    dr["SourceIdDocType"] = CInt(SourceIdDocType);
                    dr["DocDate"] = dtDocDate;
                    dr["DocText"] = sDocText;
                    dr["CompletelyProcessed"] = bCompletelyProcessed;
                    dtblHistory.Rows.Add(dr);

                    // Invoices get three separate rounds of lookups, each capped at the given
                    // count and each ending at the first round that returns false.
                    for (int i = 0; i < 4; i++) {
                        if (!AddHistoryDestinationRows(ref dtblHistory)) { 
                            break;
                        }
                    }            
                    for (int i = 0; i < 4; i++) {
                        if (!AddHistorySourceRows(ref dtblHistory)) { 
                            break;
                        }
                    }
                    for (int i = 0; i < 6; i++) {
                        if (!AddHistoryDestinationRows(ref dtblHistory)) { 
                            break;
                        }
                    }
                    UpdateSourceRows(ref dtblHistory, false);
                    // The result is sorted by doc type and then by date.
                    dtblHistory = SDTableHelper.OrderBy(dtblHistory, "IdDocType ASC, DocDate ASC"); 
                }
            } catch (Exception ex) { 
                _clsExHandler.HandleException(ex, OnEx);
                return null;
            }
            return dtblHistory;
        }

    /// <summary>
    /// Adds the sources of the rows already in the history table. For each row, SourceDocs is
    /// queried. Every result not found by DataTable_RowExists, which maps the Id columns to the
    /// Source columns, sets the return flag, even when SourceIdDoc is 0 and no row is added. New
    /// rows carry the source's date, text and processed flag, with their own source ids set to 0.
    /// Errors, including a null from SourceDocs, are ignored, and the flag gathered so far is
    /// returned.
    /// </summary>
    private bool AddHistorySourceRows(ref DataTable mdtblHistory)
    {
        bool bNewRecordsFound = false;
        try {
            // Rows.Count is read on every pass, so rows added in this round are also searched for
            // sources within the same call.
            for (int r = 0; r < mdtblHistory.Rows.Count; r++) {
                DataTable dtblOriginalDoc = SourceDocs(mdtblHistory.Rows[r]["IdCompany"].ToString(),
                                    mdtblHistory.Rows[r]["IdDocType"].ToString(),
                                    mdtblHistory.Rows[r]["IdDoc"].ToString());
                foreach (DataRow row in dtblOriginalDoc.Rows) {
                    if (!SDTableHelper.DataTable_RowExists(mdtblHistory, row,
                                new string[] { "IdCompany", "IdDocType", "IdDoc" },
                                new string[] { "SourceIdCompany", "SourceIdDocType", "SourceIdDoc" })) {
                        if (CInt(row["SourceIdDoc"]) > 0) { 
                            DataRow dr = mdtblHistory.NewRow();
                            dr["IdCompany"] = row["SourceIdCompany"];
                            dr["IdDoc"] = row["SourceIdDoc"];
                            dr["IdDocType"] = row["SourceIdDocType"];
                            dr["SourceIdCompany"] = 0;
                            dr["SourceIdDoc"] = 0;
                            dr["SourceIdDocType"] = 0 ;
                            dr["DocDate"] = row["SourceDocDate"];
                            dr["DocText"] = row["SourceDocText"];
                            dr["CompletelyProcessed"] = row["SourceCompletelyProcessed"];
                            mdtblHistory.Rows.Add(dr);
                        }
                        bNewRecordsFound = true;
                    }
                }
            }
        }
        catch (Exception ex) {
            _clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
        }
        return bNewRecordsFound;
    }
    }
}
