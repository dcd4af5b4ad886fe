/*
 * Turns the current document record into a two-column name/value table for a DataGrid, and decides
 * whether a field name belongs to the recipient or service-order sub-record. It also builds
 * single-row SQL to step through documents of the current company and document type, by id or by
 * date. Locate runs that SQL, loads the returned row into the field array and then reads or
 * creates the attached Recipients and, for service orders, ServiceOrder records. PreviousIdDoc
 * runs the same MovePrevious query but keeps only the id. Both use the shared Command and call
 * CommandClear in their finally blocks, so the next query starts from a cleared command.
 */
using System;
using System.Data;
using ZallaFen;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using System.Diagnostics;

namespace ZenlaVik.Tables
{
    public partial class DocsMerchandise : TableHandlerDb
    {
        /// <summary>
        /// Rows are appended in a fixed order, and compact mode drops the address and delivery
        /// blocks. If anything throws, for example a grid without table styles making
        /// TableStyles[0] fail, ShowException reports it and the grid keeps its previous
        /// DataSource.
        /// </summary>
        public void FillIntoGrid(DataGrid grdX, Boolean compact)
        {
            try
            {
                // The table is named after the first table style's MappingName, because a DataGrid
                // applies a table style only to a table whose name matches it.
                DataTable oTable = new DataTable(grdX.TableStyles[0].MappingName);
                DataRow oDRow;

                // Both columns are strings, so every value, including numbers and dates, is
                // converted to text before it is stored.
                DataColumn oDCol = new DataColumn("Fieldname", System.Type.GetType("System.String"));
                oTable.Columns.Add(oDCol);

                oDCol = new DataColumn("Fieldvalue", System.Type.GetType("System.String"));
                oTable.Columns.Add(oDCol);

                oDRow = oTable.NewRow();
                oDRow["Fieldname"] = DocText();
                // With IdCompany 1 and IdDoc 4711 this gives "1/4711". A specification id above 0
                // appends its text in parentheses, e.g. "1/4711 (text)".
                oDRow["Fieldvalue"] = IdCompany.ToString() + "/" + IdDoc.ToString();
                if (Convert.ToInt32(IdDocSpecification) > 0) oDRow["Fieldvalue"] += " ("+DocSpecificationText(Convert.ToInt32(IdDocSpecification))+")";
                oTable.Rows.Add(oDRow);

                oDRow = oTable.NewRow();
                oDRow["Fieldname"] = "vom";
                oDRow["Fieldvalue"] = DataHandler.FormatValue(DocDate, "d");
                oTable.Rows.Add(oDRow);

                // The recipient block appears only in full mode. It always shows id, both company
                // lines, street and zip/city, and between them either e-mail addresses or an
                // attention line.
                if (!compact)
                {
                    oDRow = oTable.NewRow();
                    oDRow["Fieldname"] = "Empfänger-ID";
                    oDRow["Fieldvalue"] = IdAdress.ToString();
                    oTable.Rows.Add(oDRow);

                    oDRow = oTable.NewRow();
                    oDRow["Fieldname"] = "Empfänger-Firma1";
                    oDRow["Fieldvalue"] = CompanyName1.ToString();
                    oTable.Rows.Add(oDRow);

                    oDRow = oTable.NewRow();
                    oDRow["Fieldname"] = "Empfänger-Firma2";
                    oDRow["Fieldvalue"] = CompanyName2.ToString();
                    oTable.Rows.Add(oDRow);

                    // Both incoming and outgoing e-mail documents show the addresses held by
                    // Recipients instead of the AttentionTo line.
                    if ((int)IdDocType == cDocTypeEMail || (int)IdDocType == cDocTypeEMailIn)
                    {
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Empfänger eMail";
                        oDRow["Fieldvalue"] = Recipients.Email.ToString();
                        oTable.Rows.Add(oDRow);

                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Absender eMail";
                        oDRow["Fieldvalue"] = Recipients.EmailFrom.ToString();
                        oTable.Rows.Add(oDRow);
                    }
                    else
                    {
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Empfänger-Name";
                        oDRow["Fieldvalue"] = AttentionTo.ToString();
                        oTable.Rows.Add(oDRow);
                    }

                    oDRow = oTable.NewRow();
                    oDRow["Fieldname"] = "Empfänger-Strasse";
                    oDRow["Fieldvalue"] = Street.ToString();
                    oTable.Rows.Add(oDRow);

                    oDRow = oTable.NewRow();
                    oDRow["Fieldname"] = "Empfänger-Plz/Ort";
                    oDRow["Fieldvalue"] = Zip.ToString() + " " + City.ToString();
                    oTable.Rows.Add(oDRow);
                }

                // Delivery address rows need both conditions: the type must be an order, service
                // order or delivery note, and the mode must not be compact.
                if ((int)IdDocType == cDocTypeOrder ||
                    (int)IdDocType == cDocTypeOrderService ||
                    (int)IdDocType == cDocTypeDeliveryNote)
                {
                    if (!compact)
                    {
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Lieferanschrift-Firma1";
                        oDRow["Fieldvalue"] = DeliveryAdress1.ToString();
                        oTable.Rows.Add(oDRow);

                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Lieferanschrift-Firma2";
                        oDRow["Fieldvalue"] = DeliveryAdress2.ToString();
                        oTable.Rows.Add(oDRow);

                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Lieferanschrift-Strasse";
                        oDRow["Fieldvalue"] = DeliveryStreet.ToString();
                        oTable.Rows.Add(oDRow);

                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Lieferanschrift-Plz/Ort";
                        oDRow["Fieldvalue"] = DeliveryZip.ToString() + " " + DeliveryCity.ToString();
                        oTable.Rows.Add(oDRow);

                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Lieferanschrift-Land";
                        // The country id is converted with CInt and looked up by Country, so the
                        // grid shows its name rather than the id.
                        oDRow["Fieldvalue"] = Country(DataHandler.CInt(IdDeliveryCountry), "Country");
                        oTable.Rows.Add(oDRow);
                    }
                }

                // Only outgoing e-mails get a "Gesendet" row. It shows the last shipment date when
                // one is set and "Nein" otherwise; incoming e-mails get no such row.
                if ((int)IdDocType == cDocTypeEMail)
                {
                    oDRow = oTable.NewRow();
                    oDRow["Fieldname"] = "Gesendet";
                    if (DataHandler.IsDate(Recipients.LastDateOfShipment))
                    {
                        oDRow["Fieldvalue"] = Recipients.LastDateOfShipment.ToString();
                    }
                    else
                    {
                        oDRow["Fieldvalue"] = "Nein";
                    }
                    oTable.Rows.Add(oDRow);
                }

                {
                    // A source row is added only when SourceIdDoc converts to a non-zero number.
                    // It shows the source type text and its company/id pair.
                    if (DataHandler.CInt(SourceIdDoc) != 0)
                    {
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Quellbeleg";
                        oDRow["Fieldvalue"] = DocText((int)SourceIdDocType) + " Nr. " + SourceIdCompany.ToString() + "/" + SourceIdDoc.ToString();
                        oTable.Rows.Add(oDRow);
                    }

                    // Each row returned by TargetDocs becomes its own "Zielbeleg" line, and a null
                    // result adds none.
                    DataTable TargetRecords = TargetDocs();
                    if (TargetRecords != null)
                    {
                        foreach (DataRow TargetRecord in TargetRecords.Rows)
                        {
                            oDRow = oTable.NewRow();
                            oDRow["Fieldname"] = "Zielbeleg";
                            oDRow["Fieldvalue"] = TargetRecord["DocText"].ToString() + " Nr. " + TargetRecord["IdCompany"].ToString() + "/" + TargetRecord["IdDoc"].ToString() + " vom " + DataHandler.FormatValue(TargetRecord["DocDate"], "d");
                            // Description is appended only when the column is not DBNull, so
                            // documents without one show no empty parentheses.
                            if (!(TargetRecord["Description"] is DBNull)) oDRow["Fieldvalue"] += " (" + TargetRecord["Description"].ToString() + ")";
                            oTable.Rows.Add(oDRow);
                        }
                    }
                }

                oDRow = oTable.NewRow();
                oDRow["Fieldname"] = "Gedruckt";
                oDRow["Fieldvalue"] = DataHandler.CJaNein(PrintoutOk);
                oTable.Rows.Add(oDRow);

                // Each document type adds its own status rows. Types with no case here, and
                // service orders, add nothing between "Gedruckt" and "Erledigt".
                switch ((int)IdDocType)
                {
                    case cDocTypeOrder:
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Ausgeliefert";
                        // Delivery state comes from the two quantities. With 10 ordered, 0
                        // delivered gives "Nein", 4 gives "Teilweise", and 10 or more gives
                        // "Komplett".
                        if (QuantityDelivered == 0)
                        {
                            oDRow["Fieldvalue"] = "Nein";
                        }
                        else
                        {
                            oDRow["Fieldvalue"] = (QuantityDelivered>=QuantityOrdered)?"Komplett":"Teilweise";
                        }
                        oTable.Rows.Add(oDRow);
                        break;

                    // Invoices and credit advices share the stock, turnover, gross and paid rows.
                    case cDocTypeInvoice:
                    case cDocTypeCreditAdvice:
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Vom Lager abgebucht";
                        oDRow["Fieldvalue"] = DataHandler.CJaNein(StockUpdated);
                        oTable.Rows.Add(oDRow);
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Im Umsatz";
                        oDRow["Fieldvalue"] = DataHandler.CJaNein(MovementsUpdated);
                        oTable.Rows.Add(oDRow);
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Bruttobetrag";
                        // The gross amount shown is the total including VAT minus what partial
                        // invoices already covered. For example 119.00 minus 19.00 gives 100.00,
                        // formatted with group separators for the current culture.
                        oDRow["Fieldvalue"] = (SumInclVAT() - SumPartInvoicesInclVAT).ToString("#,##0.00");
                        oTable.Rows.Add(oDRow);
                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Bezahlt";
                        oDRow["Fieldvalue"] = (AmountOfPayment).ToString("#,##0.00");
                        oTable.Rows.Add(oDRow);
                        break;

                    // Supplier orders use the same quantity rule as customer orders, but under the
                    // label "Geliefert".
                    case cDocTypeSupplierOrder:

                        oDRow = oTable.NewRow();
                        oDRow["Fieldname"] = "Geliefert";
                        if (QuantityDelivered == 0)
                        {
                            oDRow["Fieldvalue"] = "Nein";
                        }
                        else
                        {
                            oDRow["Fieldvalue"] = (QuantityDelivered>=QuantityOrdered)?"Komplett":"Teilweise";
                        }
                        oTable.Rows.Add(oDRow);
                        break;

                    case cDocTypeOrderService:
                        break;
                }

                // "Erledigt" is added for every document type and is always the last row.
                oDRow = oTable.NewRow();
                oDRow["Fieldname"] = "Erledigt";
                oDRow["Fieldvalue"] = DataHandler.CJaNein(CompletelyProcessed);
                oTable.Rows.Add(oDRow);

                // The DataSource is set only after the whole table is built, so a failure part-way
                // leaves the grid unchanged.
                grdX.DataSource = oTable;
            }
            catch (Exception oEx)
            {
                _clsExHandler.ShowException(oEx);
            }
        }

        /// <summary>
        /// Returns true for "country" in any letter case. It also returns true for a name that the
        /// document itself lacks but the Recipients record has, so document fields take precedence
        /// over recipient fields of the same name. Errors go to the handler in throw mode.
        /// </summary>
        private Boolean IsRecipientField(String Fieldname)
        {
            Boolean functionReturnValue = false;
            try
            {
                if (Fieldname.ToLower() == "country" || (FieldExists(Fieldname) == false && Recipients.FieldExists(Fieldname)))
                    functionReturnValue = true;
            }
            catch (Exception oEx)
            {
                _clsExHandler.HandleException(oEx, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Only service-order and service-order template documents can claim a field for
        /// ServiceOrder, and only when the document itself lacks that field name.
        /// </summary>
        private Boolean IsServiceOrderField(String Fieldname)
        {
            Boolean functionReturnValue = false;
            try
            {
                if (miIdDocType == cDocTypeOrderService || miIdDocType == cDocTypeTemplateOrderService)
                    if (FieldExists(Fieldname) == false && ServiceOrder.FieldExists(Fieldname))
                        functionReturnValue = true;
            }
            catch (Exception oEx)
            {
                _clsExHandler.HandleException(oEx, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds a query for at most one document of the current company and type. The id text is
        /// parsed as Int64, and only the parsed number is written into the SQL. Non-numeric text
        /// becomes NULL, and a comparison with NULL matches no row in SQL, so such a query returns
        /// nothing.
        /// </summary>
        private String LocateSqlString(String idDoc, ZallaFen.TableHandler.enuMoveDirections Direction)
        {
            string strQuery = "";
            long numericIdDoc;
            string sqlIdDoc = Int64.TryParse(idDoc, out numericIdDoc) ? numericIdDoc.ToString() : "NULL";
            // SQL Server, ODBC and Access limit the result with TOP 1 at the front, while MySQL
            // and MariaDB get LIMIT 1 appended after the ORDER BY.
            switch (this.mDatabaseType) {
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case DataHandler.SupportedDatabases.ODBCwithSQLDriver:
                case DataHandler.SupportedDatabases.MSAccess:
                    strQuery = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType;
                    break;
                case DataHandler.SupportedDatabases.MySql:
                case DataHandler.SupportedDatabases.MariaDB:
                    strQuery = "SELECT * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType;
                    break;
            }
            // With ids 3, 5 and 8 and idDoc "6", FindFirst returns 5 and FindNext 8, the nearest
            // at or below and at or above. MovePrevious returns 5 and MoveNext 8 as well. With
            // "5", FindFirst returns 5 but MovePrevious returns 3.
            switch (Direction) {
                case ZallaFen.TableHandler.enuMoveDirections.FindFirst:
                    strQuery = strQuery + " AND IdDoc <= " + sqlIdDoc + " ORDER BY IdDoc DESC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.FindNext:
                    strQuery = strQuery + " AND IdDoc >= " + sqlIdDoc + " ORDER BY IdDoc ASC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MoveFirst:
                    strQuery += " ORDER BY IdDoc ASC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MovePrevious:
                    strQuery = strQuery + " AND IdDoc < " + sqlIdDoc + " ORDER BY IdDoc DESC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MoveNext:
                    strQuery = strQuery + " AND IdDoc > " + sqlIdDoc + " ORDER BY IdDoc ASC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MoveLast:
                    strQuery += " ORDER BY IdDoc DESC";
                    break;
                default:
                    // Any other direction, including None, is an exact-id lookup, and the id text
                    // is first passed to CheckId.
                    CheckId(idDoc);
                    strQuery = strQuery + " AND IdDoc=" + sqlIdDoc;
                    break;
            }
            if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql || this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB) {
                strQuery += " LIMIT 1";
            }
            return strQuery;
        }

        /// <summary>
        /// Uses the same direction scheme as the id overload, but on DocDate, with the date literal
        /// formatted by CSqlDateTime for the active database. When several documents share a date,
        /// ORDER BY DocDate alone does not fix which of them is returned.
        /// </summary>
        private String LocateSqlString(System.DateTime docDate, ZallaFen.TableHandler.enuMoveDirections Direction)
        {
            string strQuery = "";
            switch (this.mDatabaseType)
            {
                case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                case DataHandler.SupportedDatabases.ODBCwithSQLDriver:
                case DataHandler.SupportedDatabases.MSAccess:
                    strQuery = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType;
                    break;
                case DataHandler.SupportedDatabases.MySql:
                case DataHandler.SupportedDatabases.MariaDB:
                    strQuery = "SELECT * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType;
                    break;
            }
            switch (Direction)
            {
                case ZallaFen.TableHandler.enuMoveDirections.FindFirst:
                    strQuery = strQuery + " AND DocDate <= " + DataHandler.CSqlDateTime(docDate, this.mDatabaseType) + " ORDER BY DocDate DESC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.FindNext:
                    strQuery = strQuery + " AND DocDate >= " + DataHandler.CSqlDateTime(docDate, this.mDatabaseType) + " ORDER BY DocDate ASC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MoveFirst:
                    strQuery += " ORDER BY DocDate ASC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MovePrevious:
                    strQuery = strQuery + " AND DocDate < " + DataHandler.CSqlDateTime(docDate, this.mDatabaseType) + " ORDER BY DocDate DESC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MoveNext:
                    strQuery = strQuery + " AND DocDate > " + DataHandler.CSqlDateTime(docDate, this.mDatabaseType) + " ORDER BY DocDate ASC";
                    break;
                case ZallaFen.TableHandler.enuMoveDirections.MoveLast:
                    strQuery += " ORDER BY DocDate DESC";
                    break;
                default:
                    strQuery = strQuery + " AND DocDate=" + DataHandler.CSqlDateTime(docDate, this.mDatabaseType);
                    break;
            }
            if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql || this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
            {
                strQuery += " LIMIT 1";
            }
            return strQuery;
        }

        /// <summary>
        /// Returns the IdDoc of the closest document with a lower id, or 0 if there is none. It
        /// also returns 0 if an exception is handled without being rethrown. The current record's
        /// fields are not changed.
        /// </summary>
        public int PreviousIdDoc(String idDoc, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            int IdDoc=0;
            String SqlPrevious = LocateSqlString(idDoc, ZallaFen.TableHandler.enuMoveDirections.MovePrevious);
            IDataReader oReader = null;
            try
            {
                Command.CommandText = SqlPrevious;
                oReader = Command.ExecuteReader();
                // For MySQL and MariaDB a null reader triggers exactly one more execution of the
                // same command.
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB) {
                    if (oReader == null) {
                        oReader = Command.ExecuteReader();
                    }
                }
                if (oReader.Read()) {
                    IdDoc = DataHandler.CInt(oReader["IdDoc"]);
                }
            }
            catch (Exception oEx)
            {
                _clsExHandler.HandleException(oEx, OnEx);
            }
            finally {
                // The reader is closed and disposed and the command cleared on every path,
                // including after an exception, so the shared Command can be reused.
                if (oReader != null) {
                    oReader.Close();
                    oReader.Dispose();
                }
                CommandClear();
            }
            return IdDoc;
        }

        /// <summary>
        /// Returns the id of the document with the latest DocDate before docDate, or 0 when no such
        /// document exists or an exception is handled.
        /// </summary>
        public int PreviousIdDoc(System.DateTime docDate, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            int IdDoc = 0;
            String SqlPrevious = LocateSqlString(docDate, ZallaFen.TableHandler.enuMoveDirections.MovePrevious);
            IDataReader oReader = null;
            try
            {
                Command.CommandText = SqlPrevious;
                oReader = Command.ExecuteReader();
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    if (oReader == null)
                    {
                        oReader = Command.ExecuteReader();
                    }
                }
                if (oReader.Read())
                {
                    IdDoc = DataHandler.CInt(oReader["IdDoc"]);
                }
            }
            catch (Exception oEx)
            {
                _clsExHandler.HandleException(oEx, OnEx);
            }
            finally
            {
                if (oReader != null)
                {
                    oReader.Close();
                    oReader.Dispose();
                }
                CommandClear();
            }
            return IdDoc;
        }

        /// <summary>
        /// On success the row is copied into the field array and pending edits are discarded. The
        /// record is then marked as present, and its sub-records are loaded or created, all before
        /// returning true.
        /// </summary>
        public override Boolean Locate(String idDoc, ZallaFen.TableHandler.enuMoveDirections Direction, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            IDataReader oRead = null;
            try
            {
                String SqlLocate = LocateSqlString(idDoc, Direction);

                Command.CommandText = SqlLocate;
                oRead = Command.ExecuteReader();
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    if (oRead == null)
                    {
                        oRead = Command.ExecuteReader();
                    }
                }
                if (oRead.Read())
                {
                    FillFieldArray(oRead);
                    // CancelUpdate comes after FillFieldArray, so the freshly loaded values become
                    // the unedited state.
                    CancelUpdate();
                    IsNothing = false;

                    // The reader is closed before the sub-record reads start. The finally block
                    // closes it again.
                    oRead.Close();
                    // The recipient sub-record is read with key "1", ignoring errors. If the read
                    // fails, Add creates a new one, so Recipients is always filled after a
                    // successful Locate.
                    if (!Recipients.Read("1", ZallaFen.ExHandler.enuExHandling.IgnoreException))
                        Recipients.Add();

                    if ((int)IdDocType == cDocTypeOrderService || (int)IdDocType == cDocTypeTemplateOrderService)
                    {
                        // Service-order types read their ServiceOrder by the loaded IdDoc,
                        // creating a new one when the read fails.
                        if (!ServiceOrder.Read(IdDoc.ToString(), ZallaFen.ExHandler.enuExHandling.IgnoreException))
                            ServiceOrder.Add();
                    }

                    return true;
                }
                else
                {
                    // With no row, an exact lookup raises RecordNotFound using the company and the
                    // current IdDoc property, not the idDoc argument. Any navigation raises
                    // NoMoreRecords instead. Either one lands in the catch below, where OnEx
                    // decides whether it propagates, otherwise false is returned.
                    if (Direction == ZallaFen.TableHandler.enuMoveDirections.None)
                    {
                        _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, miIdCompany + "/" + IdDoc);
                    }
                    else
                    {
                        _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.NoMoreRecords);
                    }
                }
                return false;
            }
            catch (Exception oEx)
            {
                _clsExHandler.HandleException(oEx, OnEx);
                return false;
            }
            finally
            {
                if (oRead != null) {
                    oRead.Close();
                    oRead.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Hands the current company, document type and id, converted to int, to DocsIds.SetNextId.
        /// </summary>
        public void PrepareNextId() {
            DocsIds.SetNextId(miIdCompany, miIdDocType, Convert.ToInt32(IdDoc));
        }

        /// <summary>
        /// Forwards with empty voucher text and an empty sales account id.
        /// </summary>
        public void Process(Boolean updateStock, Boolean usePrintException, Boolean bUseSplitVouchers, Boolean bStockbookMainArticle)
        {
            Process(updateStock, usePrintException, bUseSplitVouchers, bStockbookMainArticle, "", "");
        }

        /// <summary>
        /// Forwards to the seven-argument overload with true as the last argument.
        /// </summary>
        public void Process(Boolean updateStock, Boolean usePrintException, Boolean bUseSplitVouchers, Boolean bStockbookMainArticle, String sVouchersText, String sIdSalesAccount)
        {
            Process(updateStock, usePrintException, bUseSplitVouchers, bStockbookMainArticle, sVouchersText, sIdSalesAccount, true);
        }
    }
}
