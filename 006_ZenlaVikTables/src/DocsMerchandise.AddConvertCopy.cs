using System;
using System.Data;
using System.Data.OleDb;
using ZallaFen;
using ZallaFen.DBConnection;
using System.Windows.Forms;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Document object : sales order, etc.
    /// </summary>
    public partial class DocsMerchandise : ZallaFen.TableHandlerDb
    {
        #region Properties

        #region Other properties

        /// <summary>
        /// Returns the document's purchase price
        /// </summary>
        public double PurchasePriceSalaryIndeed
        {
            get
            {
                string mSQL;
                double mReturn;

                try
                {
                    // Labour cost is the sum of hours times hourly cost over every working-time
                    // entry booked to this document. For example, 2 h at 40 plus 1.5 h at 50 gives
                    // 155. When there are no entries or a query error occurs, the result is 0.
                    mSQL = "SELECT SUM(DurationInHours * CostingPerHour) " +
                           "FROM tblEmployees_WorkingTimes " +
                           " WHERE ReferToIdDocType=" + this.IdDocType + " AND ReferToIdDoc=" + this.IdDoc;

                    Command.CommandText = mSQL;
                    mReturn = DataHandler.CDouble(Command.ExecuteScalar());
                }
                catch (Exception exc)
                {
                    this._clsExHandler.HandleException(exc, ExHandler.enuExHandling.IgnoreException);
                    mReturn = 0.00;
                }

                return mReturn;
            }
        }

        /// <summary>
        /// Returns the gross amount of all rendered partial invoices
        /// </summary>
        public double SumPartInvoicesInclVAT
        {
            get
            {
                double mSum;
                DataTable myDatatable;
                DocsMerchandise myDocsMerchandise;
                double mReturn;

                try
                {
                    mSum = 0.00;
                    // One reader object is reused for every part invoice and repointed to each
                    // row's company and type before Read.
                    myDocsMerchandise = new DocsMerchandise(Connection, Transaction , Convert.ToInt32(IdCompany), cDocTypeInvoice);
                    myDatatable = PartInvoices.Query();
                    if (myDatatable != null)
                    {
                        foreach (DataRow myDataRow in myDatatable.Rows)
                        {
                            myDocsMerchandise.IdCompany = myDataRow["IdCompany"];
                            myDocsMerchandise.IdDocType = myDataRow["IdDocType"];
                            myDocsMerchandise.Read(myDataRow["IdDoc"].ToString(), ExHandler.enuExHandling.ThrowException);
                            // The stored GrossAmountForFinalInvoice is added, not a freshly
                            // computed sum. ConvertTo sets this value when it links a part
                            // invoice. Any error makes the total 0.
                            mSum += DataHandler.CDouble(myDocsMerchandise.FieldValGet("GrossAmountForFinalInvoice"));
                        }
                    }

                    mReturn = mSum;
                }
                catch (Exception exc)
                {
                    this._clsExHandler.HandleException(exc, ExHandler.enuExHandling.IgnoreException);
                    mReturn = 0.00;
                }

                return mReturn;
            }
        }

        /// <summary>
        /// Determines whether an document can be converted to another. This is common in sales documents: An
        /// offer can be converted into an order, a delivery note into an invoice, etc.
        /// </summary>
        /// <returns>An int-array containing all kind of document type-ids</returns>
        public int[] TargetDocTypes
        {
            get
            {
                // Lists the document types this type may convert into. The result is null for
                // types that cannot be converted, so callers must check for null.
                switch (miIdDocType)
                {
                    case cDocTypeOffer:
                        return new int[] { cDocTypeOrder, cDocTypeOrderService };

                    case cDocTypeOrder:
                        return new int[] { cDocTypeDeliveryNote, cDocTypeInvoice, cDocTypeCashSale };

                    case cDocTypeOrderService:
                        return new int[] { cDocTypeDeliveryNote, cDocTypeInvoice };

                    case cDocTypeDeliveryNote:
                        return new int[] { cDocTypeInvoice };

                    case cDocTypeInvoice:
                    case cDocTypeCashSale:
                        return new int[] { cDocTypeCreditAdvice };

                    case cDocTypeSupplierOrder:
                        return new int[] { cDocTypeSupplierDeliveryNote };

                    case cDocTypeSupplierPriceRequest:
                        return new int[] { cDocTypeSupplierOrder, cDocTypeSupplierDeliveryNote };

                    case cDocTypeSupplierDeliveryNote:
                        return new int[] { cDocTypeSupplierInvoice };

                    case cDocTypeTemplateOrder:
                        return new int[] { cDocTypeOrder };

                    case cDocTypeTemplateOrderService:
                        return new int[] { cDocTypeOrderService };

                    case cDocTypeTemplateInvoice:
                        return new int[] { cDocTypeInvoice };

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Returns the name of the TXT- or PDF-template form of the actual docuemnt in the actual company.
        /// If the template form could not be found the name can be empty e.g. "".
        /// "Default" as template name is not supported anymore.
        /// </summary>
        public string TemplateForMailName
        {
            get
            {
                // Cached after the first read. An empty string stands for "not found" and is also
                // cached, so the lookup runs once.
                if (this.msTemplateForMailName == null)
                {
                    if (this.DocsIds.Read(this.miIdCompany, this.miIdDocType))
                        this.msTemplateForMailName = this.DocsIds.TemplateForMail.ToString();
                    else
                        this.msTemplateForMailName = "";
                }
                return this.msTemplateForMailName;
            }
        }

        /// <summary>
        /// Returns the name of the template form of the actual docuemnt in the actual company.
        /// If the template form could not be found the name is "Default".
        /// </summary>
        public string TemplateName
        {
            get
            {
                // Cached after the first read. It falls back to "Default" when the document type
                // settings cannot be read.
                if (this.msTemplateName == null)
                {
                    if (this.DocsIds.Read(this.miIdCompany, this.miIdDocType))
                        this.msTemplateName = this.DocsIds.Template.ToString();
                    else
                        this.msTemplateName = "Default";
                }
                return this.msTemplateName;
            }
        }

        /// <summary>
        /// Returns the template's type code of the current document type.
        /// This is a reference to the TemplateType-field in tblDocs_Types.
        /// </summary>
        public string TemplateType
        {
            get
            {
                IDataReader myDataReader = null;
                string mSQL;

                // Read once from tblDocs_Types. Errors are swallowed, so it stays null and is
                // retried on the next access. The command is cleared in every case.
                if (this.msTemplateType == null)
                {
                    try
                    {
                        mSQL = "SELECT * FROM tblDocs_Types WHERE ID=" + this.miIdDocType;
                        this.Command.CommandText = mSQL;
                        myDataReader = Command.ExecuteReader();
                        if (myDataReader.Read())
                            this.msTemplateType = myDataReader["TemplateType"].ToString();
                    }
                    catch { }
                    finally
                    {
                        if (myDataReader != null)
                        {
                            myDataReader.Close();
                            myDataReader.Dispose();
                        }
                        this.CommandClear();
                    }
                }
                return this.msTemplateType;
            }
        }

        /// <summary>
        /// Gets or sets the property document's delivery terms
        /// </summary>
        public object TermsOfDelivery
        {
            get
            {
                return FieldValGet("TermsOfDelivery");
            }
            set
            {
                FieldValSet("TermsOfDelivery", value);
            }
        }

        /// <summary>
        /// Gets or sets the user of the last update
        /// </summary>
        public object LastUser
        {
            get { return FieldValGet("LastUser"); }
            set { FieldValSet("LastUser", value); }
        }

        /// <summary>
        /// Returns the date of the last update
        /// </summary>
        public object LastUpdated
        {
            get { return FieldValGet("LastUpdated"); }
            set { FieldValSet("LastUpdated", value); }
        }


        /// <summary>
        /// Gets or sets the property document's payment terms
        /// </summary>
        public object TermsOfPayment
        {
            get
            {
                return FieldValGet("TermsOfPayment");
            }
            set
            {
                FieldValSet("TermsOfPayment", value);
            }
        }

        /// <summary>
        /// Gets or sets the document's VAT setting (field VAT1)
        /// </summary>
        public object VATSettings
        {
            get
            {
                return FieldValGet("VAT1");
            }
            set
            {
                FieldValSet("VAT1", value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the field "VoucherGenerated"
        /// </summary>
        public bool VoucherGenerated
        {
            get
            {
                return DataHandler.CBoolean(FieldValGet("VoucherGenerated"));
            }
            set
            {
                FieldValSet("VoucherGenerated", value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the field "XMLExported"
        /// </summary>
        public bool XMLExported
        {
            get
            {
                return DataHandler.CBoolean(FieldValGet("XMLExported"));
            }
            set
            {
                FieldValSet("XMLExported", value);
            }
        }

        /// <summary>
        /// Gets or sets the field FreeStatus1
        /// </summary>
        public bool FreeStatus1
        {
            get
            {
                return DataHandler.CBoolean(FieldValGet("FreeStatus1"));
            }
            set
            {
                FieldValSet("FreeStatus1", value);
            }
        }

        /// <summary>
        /// Gets or sets the field FreeStatus2
        /// </summary>
        public bool FreeStatus2
        {
            get
            {
                return DataHandler.CBoolean(FieldValGet("FreeStatus2"));
            }
            set
            {
                FieldValSet("FreeStatus2", value);
            }
        }

        /// <summary>
        /// Gets or sets the field FreeStatus3
        /// </summary>
        public bool FreeStatus3
        {
            get
            {
                return DataHandler.CBoolean(FieldValGet("FreeStatus3"));
            }
            set
            {
                FieldValSet("FreeStatus3", value);
            }
        }

        /// <summary>
        /// Returns the weights of all materials this document is based on.
        /// </summary>
        public DataTable WeightList
        {
            get
            {
                string mSql;
                DataSet myDataSet;
                IDataAdapter myAdapter;
                DataTable mReturn;

                try
                {
                    mSql =
                        "SELECT IdMaterial," +
                        " (SELECT Lettering FROM tblConstants" +
                        " WHERE " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + "='Materials'" +
                        " AND Nr=IdMaterial) AS Material," +
                        " SUM(TotalQuantity * MaterialWeightKg) AS WeightKg" +
                        " FROM tblDocs_Details" +
                        " WHERE IdCompany=" + this.miIdCompany +
                        " AND IdDocType=" + this.miIdDocType +
                        " AND IdDoc=" + this.IdDoc +
                        " AND IdMaterial <> 0" +
                        " GROUP BY IdMaterial";

                    myDataSet = new DataSet();
                    myAdapter = SDDBConnection.GetAdapter(this._conDb, this.Transaction, mSql);
                    myAdapter.Fill(myDataSet);
                    mReturn = myDataSet.Tables[0];
                }
                catch (Exception exc)
                {
                    this._clsExHandler.ShowException(exc);
                    mReturn = null;
                }

                return mReturn;
            }
        }

        /// <summary>
        /// Gets or sets the property Zip
        /// </summary>
        public object Zip
        {
            get
            {
                return FieldValGet("Zip");
            }
            set
            {
                FieldValSet("Zip", value);
            }
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Adds a document of the recent type to the actual company
        /// row to the datasource.
        /// </summary>
        public override void Add()
        {
            // Creates an unsaved document header with IdDoc 0, one recipient row on line 1, and
            // for service orders a service-order extension. Fails without the MENU_A1 permission.
            this.CheckPermission("MENU_A1");
            base.Add();
            base.FieldValSet("IdCompany", this.miIdCompany);
            base.FieldValSet("IdDocType", this.miIdDocType);
            base.FieldValSet("IdDoc", 0);
            this.DocDate = System.DateTime.Now;

            // Date of delivery
            if (this.HasDateOfDelivery)
            {
                // Has we delivery date?
                this.DeliveryYear = DataHandler.CDate(this.DocDate).Year;
                // The delivery year and week default to those of the document date.
                this.DeliveryWeek = DateTimeUtilities.Week(DataHandler.CDate(this.DocDate));
            }

            // As soon as we create a document, we want to have an entry for the recipient!
            Recipients.Add();
            Recipients.Line = 1;

            // When we add a service po, we add a service po extension as well
            if (miIdDocType == DocsMerchandise.cDocTypeOrderService || miIdDocType == cDocTypeTemplateOrderService)
                ServiceOrder.Add();
        }

        /// <summary>
        /// The document is added for an address
        /// </summary>
        /// <param name="idAdress">ID of the addressee</param>
        public void Add(string idAdress)
        {
            // Creates a new document for an address and takes over its name, postal address, terms
            // and account. Invoices use the address's invoice payment terms.
            Adress myAdress;
            Companies myCompanies;

            // Copy datafields
            myAdress = new Adress(Connection, Transaction);
            // The address is read before Add, so an unknown id throws before any document is
            // created.
            myAdress.Read(idAdress, ExHandler.enuExHandling.ThrowException);

            // Add a document
            this.Add();

            this.Recipient.IdAdress = idAdress;
            this.Recipient.FieldValSet("CompanyName1", myAdress.CompanyName1.ToString());
            this.Recipient.FieldValSet("CompanyName2", myAdress.CompanyName2.ToString());
            this.Recipient.FieldValSet("Street", myAdress.Street.ToString());
            this.Recipient.FieldValSet("Zip", myAdress.Zip.ToString());
            this.Recipient.FieldValSet("City", myAdress.City.ToString());
            this.Recipient.FieldValSet("IdCountry", myAdress.IdCountry.ToString());
            this.TermsOfDelivery = myAdress.TermsOfDelivery;
            this.PaymentDays = myAdress.PaymentDays;
            this.PaymentDiscount = myAdress.PaymentDiscount;
            this.PaymentDiscountDays = myAdress.PaymentDiscountDays;

            // What Terms of Payment does this add have?
            if (miIdDocType == DocsMerchandise.cDocTypeInvoice)
                this.TermsOfPayment = myAdress.TermsOfPaymentInvoice;
            else
                this.TermsOfPayment = myAdress.TermsOfPayment;

            this.IdAccount = myAdress.IdAccount;

            // Count: Address and Company in the same country?
            myCompanies = new Companies(Connection, Transaction);
            if (myCompanies.Read(DataHandler.CString(miIdCompany)))
            {
                // VAT1 is set from the company and address countries: same country, a different EU
                // country, or outside the EU. The values used are the numeric values of the named
                // document-type constants. If the company or country cannot be read, VAT1 keeps
                // its default.
                if (DataHandler.CInt(myCompanies.IdCountry) == DataHandler.CInt(myAdress.IdCountry))
                    this.VATSettings = DocsMerchandise.cDocTypeOffer; // Same country
                else if (this.Countries.Read(myAdress.IdCountry.ToString()))
                {
                    if (DataHandler.CBoolean(Countries.IsMemberOfEU))
                        this.VATSettings = DocsMerchandise.cDocTypeOrderService; // Different country but EU
                    else
                        this.VATSettings = DocsMerchandise.cDocTypeInvoice; // Different country and not EU
                }
            }

            this.IdRepresentative = myAdress.IdRepresentative;
        }

        /// <summary>
        /// Adds the given document to the recent document as a detail.
        /// In this way one can merge purchase orders etc.
        /// </summary>
        /// <param name='targetDocType'>The type of document being appended</param>
        /// <param name='targetIdDoc'>The ID of the document being appended</param>
        /// <returns>The document's ID</returns>
        public int Append(int targetDocType, int targetIdDoc)
        {
            // targetDocType may be a specification id; values of 1000 and above are divided by 100
            // to get the document type, so 1234 becomes 12.
            int mCDIDT = this.CIdDocSpecification2IdDocType(targetDocType);
            bool iStartedHere = false;
            int mLastId = 0;
            DataTable myTable;
            DocsMerchandise myDocsMerchandise;
            int mLineCounter;
            DataRow myDataRow;
            int miCounter;

            try
            {
                // -------------------------
                // Sourcedokument drucken
                // -------------------------
                if (!this.PrintoutOk)
                    this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.DocumentMustBePrintedFirst);

                // Sind dort schon die Specifikation enthalten?
                this.CommandClear();

                // Das Fremddokument aufmachen
                myDocsMerchandise = new DocsMerchandise(this.Connection, Convert.ToInt32(IdCompany), mCDIDT);
                myDocsMerchandise.AppPath = this.AppPath;
                myDocsMerchandise.Read(targetIdDoc.ToString(), ExHandler.enuExHandling.ThrowException);

                if (myDocsMerchandise.PrintoutOk || myDocsMerchandise.CompletelyProcessed)
                    this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.DocumentPrintedCannotProcessFurther);

                // Transaktion am Foreign-Dokument setzen
                if (this.Transaction == null)
                {
                    // A transaction is started only when none is open. iStartedHere marks
                    // ownership so that only this method commits, rolls back or clears a
                    // transaction it began itself.
                    this.Transaction = this._conDb.BeginTransaction();
                    iStartedHere = true;
                }
                myDocsMerchandise.Transaction = this.Transaction;

                // Positionen kopieren
                myTable = Details.Query("", "", ExHandler.enuExHandling.ThrowException);
                // Appended lines are numbered after the target's existing last line, so a target
                // whose last line is 7 gets new lines 8, 9 and so on.
                mLineCounter = myDocsMerchandise.Details.LastLine + 1;

                foreach (DataRow myDataRow_loopVariable in myTable.Rows)
                {
                    myDataRow = myDataRow_loopVariable;
                    myDocsMerchandise.Details.Add();
                    foreach (DataColumn myDataColumn in myDataRow.Table.Columns)
                    {
                        // Columns are matched by name. Columns the target details do not have are
                        // skipped, and primary-key fields are never copied, so each new line keeps
                        // its own key.
                        miCounter = myDocsMerchandise.Details.FieldIndex(myDataColumn.ColumnName);
                        if (miCounter != -1 && !myDocsMerchandise.Details.FieldIsPrimaryKey(miCounter))
                            myDocsMerchandise.Details.FieldValSet(miCounter, myDataRow.ItemArray.GetValue(myDataColumn.Ordinal));
                    }
                    // Each copied line records the document it came from.
                    myDocsMerchandise.Details.SourceIdDocType = IdDocType;
                    myDocsMerchandise.Details.SourceIdDoc = IdDoc;
                    myDocsMerchandise.Details.Line = mLineCounter;
                    // Delivered quantity starts again at zero on the copy.
                    myDocsMerchandise.Details.QuantityDelivered = 0;
                    myDocsMerchandise.Details.Update();
                    mLineCounter += 1;
                }

                // The source is marked as completely processed in the same transaction, so it
                // cannot be merged a second time.
                this.UpdateStatus("CompletelyProcessed", true);
                if (iStartedHere)
                    Transaction.Commit();

                mLastId = Convert.ToInt32(myDocsMerchandise.IdDoc);
            }
            catch (Exception exc)
            {
                // Rollback happens only for a transaction opened here. If the caller owns the
                // transaction, the caller must roll it back when the rethrown exception reaches
                // it.
                if (iStartedHere)
                    this.Transaction.Rollback();

                this._clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                if (iStartedHere)
                    this.Transaction = null;

                this.CommandClear();
            }

            return mLastId;
        }

        /// <summary>
        /// Changes information of the current document.
        /// Note that the current data row as well as fields will be updated.
        /// </summary>
        public override void Edit()
        {
            // Fails without the MENU_A2 permission. The recipient, and for service orders the
            // service-order extension, are put into edit mode together with the header.
            this.CheckPermission("MENU_A2");
            base.Edit();
            Recipients.Edit();

            if ((int)IdDocType == cDocTypeOrderService || (int)IdDocType == cDocTypeTemplateOrderService)
                ServiceOrder.Edit();
        }

        /// <summary>
        /// Delivers the recent document.
        /// </summary>
        public void BookOut()
        {
            // Only sets CompletelyProcessed.
            this.UpdateStatus("CompletelyProcessed", true);
        }

        /// <summary>
        /// Checks the given value on the basis of the defined datatype
        /// </summary>
        /// <param name='IdDoc'>The id to check</param>
        private void CheckId(object IdDoc)
        {
            try
            {
                // The id must be an integer of at least 1; otherwise this throws.
                DataHandler.CheckValue(IdDoc, DataTypes.enuPeldaTix.TypeInt32, "1", "", ExHandler.enuExHandling.ThrowException, "ID");
            }
            catch (Exception exc)
            {
                this._clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
            }
        }

        /// <summary>
        /// Returns a names of country when the country ID is known
        /// </summary>
        /// <param name="IdCountry">Country id</param>
        /// <param name="FieldName">Name of the country in the desired language</param>
        /// <returns>Name of the country</returns>
        private string Country(int IdCountry, string FieldName = "Country")
        {
            string mCountry = "";

            // Any error or unknown country yields an empty string.
            try
            {
                if (this.Countries.Read(IdCountry.ToString()))
                    mCountry = this.Countries.FieldValGet(FieldName).ToString();
            }
            catch { }

            return mCountry;
        }

        /// <summary>
        /// Converts an IdDocSpecification to an IdDocType.
        /// </summary>
        /// <param name='idDocType'>The ID of the docuemnt type</param>
        /// <returns>An IdDocType-id</returns>
        public int CIdDocSpecification2IdDocType(int idDocType)
        {
            // Specification ids are the document type times 100 plus a suffix, so 1234 becomes 12
            // through integer division. Values below 1000 are returned unchanged.
            if (idDocType >= 1000)
                return idDocType / 100;
            else
                return idDocType;
        }

        /// <summary>
        /// Converts a document to a document of another type.
        /// </summary>
        /// <param name='targetDocType'>The desired document type</param>
        /// <param name='fillDeliveryDate'>Defines if the delivery date should be promp withthe system timestamp</param>
        /// <param name='bUseSplitVouchers'>Specifies, if the split-mode should be activated</param>
        /// <param name='bStockBookingMainArticle'>defines, whether the stock transaction should only contain tblarticles-references (TRUE) or use all other articles as well.</param>
        /// <returns>The ID of the target document.</returns>
        public int ConvertTo(int targetDocType, bool fillDeliveryDate, bool bUseSplitVouchers, bool bStockBookingMainArticle)
        {
            // Creates a new document of the target type from this one. It copies the header,
            // recipient fields, lines, assemblies, specifications and additional addresses, links
            // part invoices when the target is a final invoice, and then marks this document as
            // processed. Returns the new IdDoc.
            int mCDIDT = this.CIdDocSpecification2IdDocType(targetDocType);
            bool iStartedHere = false;
            int mLastId = 0;
            DataTable myTable;
            int mLineCounter;
            DataRow myDataRow;
            int miCounter;
            DataTable myTablePartInvoices = null;
            DocsMerchandise myDocsMerchandise;
            DataTable dtAdditionalAdresses;
            DataRow dataRow2;
            string AssemblyVersionId;
            string SpecificationGuid;
            DataTable dtAssembly;
            int i;

            try
            {
                // Sind dort schon die Specifikation enthalten?
                this.CommandClear();

                myDocsMerchandise = new DocsMerchandise(this.Connection, Transaction, miIdCompany, mCDIDT);
                myDocsMerchandise.AppPath = this.AppPath;

                // Transaktion am Foreign-Dokument setzen
                if (this.Transaction == null)
                {
                    this.Transaction = this._conDb.BeginTransaction();
                    iStartedHere = true;
                }
                myDocsMerchandise.Transaction = this.Transaction;

                // Dokumentkopf kopieren
                myDocsMerchandise.Add();
                // Part invoices are read from the source before any lines are written, and are
                // linked to the new final invoice further down.
                if (targetDocType == cDocSpecIncvoiceFinal)
                    myTablePartInvoices = this.PartInvoices.Query();

                // Daten-Felder, sofern vorhanden und nicht der Primärschüssel sind
                for (miCounter = 0; miCounter < this._arrFields.Length; miCounter++)
                {
                    if (this._arrFields[miCounter].PrimaryKey == false)
                        myDocsMerchandise.FieldValSet(this._arrFields[miCounter].Fieldname, this._arrFields[miCounter].Val);
                }

                // Felder des Datenempfängers, sofern vorhanden und nicht der Primärschüssel sind
                for (miCounter = 0; miCounter < Recipients.FieldArray.Length; miCounter++)
                {
                    if (Recipients.FieldArray[miCounter].PrimaryKey == false)
                        myDocsMerchandise.FieldValSet(Recipients.FieldArray[miCounter].Fieldname, Recipients.FieldArray[miCounter].Val);
                }
                myDocsMerchandise.SourceIdCompany = IdCompany;
                myDocsMerchandise.SourceIdDocType = IdDocType;
                myDocsMerchandise.SourceIdDoc = IdDoc;
                // Status flags copied from the source are cleared, so the new document starts
                // unprinted, unsent and unprocessed.
                myDocsMerchandise.FreeStatus1 = false;
                myDocsMerchandise.FreeStatus2 = false;
                myDocsMerchandise.FreeStatus3 = false;
                myDocsMerchandise.CompletelyProcessed = false;
                myDocsMerchandise.PrintoutOk = false;
                myDocsMerchandise.VoucherGenerated = false;
                myDocsMerchandise.SentAsMail = false;
                myDocsMerchandise.IdClerk = UserId;
                if (targetDocType == cDocSpecIncvoiceFinal)
                    myDocsMerchandise.IdDocSpecification = targetDocType;
                if (targetDocType == cDocSpecIncvoicePart)
                    myDocsMerchandise.IdDocSpecification = targetDocType;
                if (targetDocType == cDocSpecIncvoiceDeposit)
                    myDocsMerchandise.IdDocSpecification = targetDocType;
                // A service order converted to an invoice uses the service term date as the
                // delivery date.
                if ((int)IdDocType == cDocTypeOrderService && targetDocType == cDocTypeInvoice)
                {
                    if (ServiceOrder.TermDate != null)
                        myDocsMerchandise.DeliveryDate = ServiceOrder.TermDate;
                }
                myDocsMerchandise.DocDate = System.DateTime.Now;
                // The header is saved before the lines so that it has an IdDoc for the lines and
                // additional addresses to refer to.
                myDocsMerchandise.Update();

                // Details kopieren
                myTable = Details.Query("", "", ExHandler.enuExHandling.ThrowException);
                // Lines are renumbered from 1 in source order, whatever the source line numbers
                // were.
                mLineCounter = 1;

                foreach (DataRow myDataRow_loopVariable in myTable.Rows)
                {
                    myDataRow = myDataRow_loopVariable;
                    myDocsMerchandise.Details.Add();
                    foreach (DataColumn myDataColumn in myDataRow.Table.Columns)
                    {
                        miCounter = myDocsMerchandise.Details.FieldIndex(myDataColumn.ColumnName);
                        if (miCounter != -1 && !myDocsMerchandise.Details.FieldIsPrimaryKey(miCounter))
                            myDocsMerchandise.Details.FieldValSet(miCounter, myDataRow.ItemArray.GetValue(myDataColumn.Ordinal));
                    }
                    myDocsMerchandise.Details.Line = mLineCounter;
                    myDocsMerchandise.Details.QuantityDelivered = 0;

                    // For storno: negative sign for all quantities needed!
                    if (targetDocType == cDocSpecIncvoiceReversal)
                    {
                        switch (DataHandler.CString(myDocsMerchandise.Details.PosType))
                        {
                            case "A":
                            case "M":
                            case "G":
                            case "R":
                                myDocsMerchandise.Details.Quantity = DataHandler.NegateValue(myDocsMerchandise.Details.Quantity);
                                break;
                        }
                    }
                    myDocsMerchandise.Details.SourceIdCompany = IdCompany;
                    myDocsMerchandise.Details.SourceIdDocType = IdDocType;
                    myDocsMerchandise.Details.SourceIdDoc = IdDoc;

                    // Check, if there's an Assemblies-Object
                    AssemblyVersionId = myDataRow["AssemblyVersion"].ToString();
                    // Both "0" and an empty value mean the line has no assembly.
                    if ((AssemblyVersionId != "0") && (AssemblyVersionId != ""))
                    {
                        // Create Head-Object - mandatory for a re-read
                        DocsMerchandise_Details_AssembliesHeader myOrigAssembliesHeader = new DocsMerchandise_Details_AssembliesHeader(this._conDb, this.Transaction);
                        DocsMerchandise_Details_AssembliesHeader myNewAssembliesHeader = new DocsMerchandise_Details_AssembliesHeader(this._conDb, this.Transaction);


                        // The copied line gets a new assembly version id. The header and assembled
                        // articles are then duplicated under that id, so the copy never shares
                        // assemblies with the source.
                        myDocsMerchandise.Details.AssemblyVersion = myOrigAssembliesHeader.FreeId;

                        if (myOrigAssembliesHeader.Read(AssemblyVersionId, ExHandler.enuExHandling.ShowErrorMessage))
                        {
                            myNewAssembliesHeader.Add();
                            myNewAssembliesHeader.ParamString = myOrigAssembliesHeader.ParamString; // Copy the header fields ...
                            myNewAssembliesHeader.AssemblyVersion = myDocsMerchandise.Details.AssemblyVersion;
                            myNewAssembliesHeader.Update();

                            // Retrieve all assembledArticles of the original version and add them to the copy of the version
                            dtAssembly = myOrigAssembliesHeader.Assembly.Query("", ExHandler.enuExHandling.ShowErrorMessage);
                            for (i = 0; i < dtAssembly.Rows.Count; i++)
                            {
                                // Add an article and fill with the art-id of the original assemly
                                myNewAssembliesHeader.Assembly.Transaction = this.Transaction;
                                myNewAssembliesHeader.Assembly.Add();
                                // Assigning the original row copies its values, and
                                // AssemblyVersion is then repointed to the new version.
                                myNewAssembliesHeader.Assembly.dataRow = dtAssembly.Rows[i];
                                myNewAssembliesHeader.Assembly.AssemblyVersion = myDocsMerchandise.Details.AssemblyVersion;
                                myNewAssembliesHeader.Assembly.Update();
                            }

                        }

                    }

                    // Check, if there's a Specification-Object
                    SpecificationGuid = myDataRow["SpecificationGuid"].ToString();
                    if (SpecificationGuid != "")
                    {
                        DocsMerchandise_Details_Specifications myOrigSpecification = new DocsMerchandise_Details_Specifications(this._conDb, this.Transaction);
                        // A new GUID keeps the copied specifications separate from the source's.
                        string newSpecificationGuid = Guid.NewGuid().ToString();

                        myDocsMerchandise.Details.SpecificationGuid = newSpecificationGuid;

                        // Reading all specifcations of a detail item and writing it to the new item
                        DataTable myOrigSpecifications= myOrigSpecification.Query(SpecificationGuid, "", ExHandler.enuExHandling.ShowErrorMessage);

                        for (i = 0; i < myOrigSpecifications.Rows.Count; i++)
                        {
                            myOrigSpecification.Transaction = this.Transaction;
                            myOrigSpecification.Add();
                            // One Specifications object serves both to query the originals and to
                            // insert the copies. The inserted rows take the original values under
                            // the new GUID.
                            myOrigSpecification.dataRow = myOrigSpecifications.Rows[i];
                            myOrigSpecification.SpecificationGuid = newSpecificationGuid;
                            myOrigSpecification.Update();
                        }
                    }

                    // Write detail(s) to the database
                    myDocsMerchandise.Details.Update();
                    mLineCounter += 1;
                }

                // Insert additional adresses
                dtAdditionalAdresses = AdditionAdresses.GetDataTable(DataHandler.CInt(this.IdDoc), miIdDocType, miIdCompany);
                
                if (dtAdditionalAdresses != null && dtAdditionalAdresses.Rows.Count > 0)
                {
                    // Insert all adresses stored in the DocsMerchandise_AdditionalAdress-object to the new object
                    foreach (DataRow dataRow_loopVariable in dtAdditionalAdresses.Rows)
                    {
                        dataRow2 = dataRow_loopVariable;
                        myDocsMerchandise.AdditionAdresses.Add();
                        myDocsMerchandise.AdditionAdresses.dataRow = dataRow2;
                        // The copied address rows are repointed to the new document's keys.
                        myDocsMerchandise.AdditionAdresses.IdDoc = myDocsMerchandise.IdDoc;
                        myDocsMerchandise.AdditionAdresses.IdDocType = myDocsMerchandise.IdDocType;
                        myDocsMerchandise.AdditionAdresses.IdCompany = myDocsMerchandise.IdCompany;
                        myDocsMerchandise.AdditionAdresses.Update();
                    }
                }

                // Record links to the partial invoices
                if (targetDocType == cDocSpecIncvoiceFinal)
                {
                    mLineCounter = 1;
                    if (myTablePartInvoices != null)
                    {
                        foreach (DataRow myDataRow_loopVariable in myTablePartInvoices.Rows)
                        {
                            myDataRow = myDataRow_loopVariable;
                            // A part-invoice row that already is the new document is skipped, so
                            // it never links to itself.
                            if (Convert.ToInt32(myDataRow["IdDoc"]) != DataHandler.CInt(myDocsMerchandise.IdDoc))
                            {
                                // Add new part invoices tablerow
                                myDocsMerchandise.PartInvoices.Add(Convert.ToInt32(myDataRow["IdCompany"]), Convert.ToInt32(myDataRow["IdDocType"]), Convert.ToInt32(myDataRow["IdDoc"]), mLineCounter);

                                // Reading part-document header and update it
                                DocsMerchandise myPartInvoice = new DocsMerchandise(this.Connection, Transaction, Convert.ToInt32(myDataRow["IdCompany"]) , Convert.ToInt32(myDataRow["IdDocType"]));

                                if (myPartInvoice.Read(myDataRow["IdDoc"].ToString()))
                                {
                                    myPartInvoice.Edit();
                                    // Each part invoice keeps its own gross amount, which
                                    // SumPartInvoicesInclVAT later adds up, and is re-tagged as a
                                    // part invoice whose source is the final invoice.
                                    myPartInvoice.GrossAmountForFinalInvoice = DataHandler.CSqlNum(myPartInvoice.SumInclVAT());
                                    myPartInvoice.IdDocSpecification = cDocSpecIncvoicePart;
                                    myPartInvoice.SourceIdCompany = myDocsMerchandise.IdCompany;
                                    myPartInvoice.SourceIdDoc = myDocsMerchandise.IdDoc;

                                    myPartInvoice.SourceIdDocType = myDocsMerchandise.IdDocType;
                                    myPartInvoice.Update();
                                }


                                mLineCounter += 1;
                            }
                        }
                    }
                }

                // Template documents (orders, service orders, invoices) stay templates. They
                // are neither marked as processed nor passed to Process, so they can be converted
                // again.
                switch (DataHandler.CInt(IdDocType))
                {
                    case cDocTypeTemplateOrder:
                    case cDocTypeTemplateOrderService:
                    case cDocTypeTemplateInvoice:
                        break;

                    default:
                        this.UpdateStatus("CompletelyProcessed", true);
                        this.Process(true, false, bUseSplitVouchers, bStockBookingMainArticle);
                        break;
                }

                // The delivery date is filled with the current time only when it is empty and the
                // caller asks for it. An existing date is never overwritten.
                if (string.IsNullOrEmpty(this.DeliveryDate.ToString()))
                {
                    if (fillDeliveryDate)
                    {
                        this.DeliveryDate = DateTime.Now;
                    }
                }

                if (iStartedHere)
                    Transaction.Commit();

                mLastId = Convert.ToInt32(myDocsMerchandise.IdDoc);
            }
            catch (Exception exc)
            {
                if (iStartedHere)
                    this.Transaction.Rollback();

                this._clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                if (iStartedHere)
                    this.Transaction = null;

                this.CommandClear();
            }

            return mLastId;
        }

        /// <summary>
        /// Converts each articles' serial-/partlist-relation into a std-position of a certain document
        /// </summary>
        /// <returns>An Int32, containing the doc id of the converted document.</returns>
        public int ConvertToPartList()
        {
            // Creates a calculation, with type code 5, from this document's A, T and H lines.
            // Fields are copied by name, indent levels are set from the position type, and this
            // document is then marked as processed. Returns the calculation's IdDoc.
            bool iStartedHere = false;
            int mLastId = 0;
            Calculations myCalculations;
            int miCounter;
            int miCounter2;
            char[] mPosTypes;
            DataTable myTable;
            DataRow myDataRow;
            string mPosType;
            int mLastLine;
            // Last Indent
            int mLastIndent;
            // Current Indent
            int mIndent;
            bool m_HasMainGroups;
            bool m_HasSubGroups;

            try
            {
                this.CommandClear();

                myCalculations = new Calculations(Connection, miIdCompany, 5);

                // Trans
                if (this.Transaction == null)
                {
                    this.Transaction = this._conDb.BeginTransaction();
                    iStartedHere = true;
                }
                myCalculations.Transaction = this.Transaction;
                myCalculations.Add();

                // Daten-Felder, sofern vorhanden und nicht der Primärschüssel sind
                for (miCounter = 0; miCounter < this._arrFields.Length; miCounter++)
                {
                    // Only fields that also exist on the calculation are copied.
                    miCounter2 = myCalculations.FieldIndex(this._arrFields[miCounter].Fieldname);
                    if (miCounter2 != -1 && this._arrFields[miCounter].PrimaryKey == false)
                        myCalculations.FieldValSet(this._arrFields[miCounter].Fieldname, this._arrFields[miCounter].Val);
                }

                // Number has to be counted again!
                myCalculations.DocDate = System.DateTime.Now;

                // Transfer additional rebat; Update negates it, and the lines' discount below, on
                // saving, so both are negated here first and keep the signs stored with this document.
                myCalculations.AdditionalRebat = DataHandler.NegateValue(AdditionalRebat);

                // Transfer recipient's idadress
                myCalculations.IdAdress = Recipient.IdAdress;
                myCalculations.DeliveryTimeInDays = 0;

                // A clerk is required, so an empty or zero clerk falls back to "ADMIN".
                if (myCalculations.IdClerk.ToString() == "" || myCalculations.IdClerk.ToString() == "0")
                {
                    // Kein Bearbeiter vorhanden, auf "ADMIN" setzen
                    myCalculations.IdClerk = "ADMIN";
                }

                if (myCalculations.FieldValGet("Remark").ToString().Trim() == "")
                {
                    myCalculations.FieldValSet("Remark", "Übernahme aus " + this.DisplayText(false));
                }

                if (myCalculations.FieldValGet("Subject").ToString().Trim() == "")
                {
                    myCalculations.FieldValSet("Subject", "...");
                }

                if (myCalculations.FieldValGet("IdDeliveryAdress").ToString().Trim() == "")
                {
                    myCalculations.FieldValSet("IdDeliveryAdress", "0");
                }

                // Felder, die in MySQL NOT NULL sein wollen aber nur eine "" enthalten, mit Leerstring
                //  belegen.
                if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql)
                {
                    for (miCounter = 0; miCounter < myCalculations.FieldArray.Length; miCounter++)
                    {
                        if (myCalculations.FieldArray[miCounter].TypeCode == DataTypes.enuPeldaTix.TypeDate)
                        {
                            if (DataHandler.CString(myCalculations.FieldArray[miCounter].Val) == "")
                                myCalculations.FieldArray[miCounter].Val = " ";
                        }
                    }
                }

                myCalculations.Update();

                mPosTypes = new char[3];
                mPosTypes[0] = 'A';
                mPosTypes[1] = 'T';
                mPosTypes[2] = 'H';

                myTable = Details.Query("", mPosTypes, ExHandler.enuExHandling.ThrowException);

                mLastLine = 1;
                mLastIndent = 1;
                mIndent = 1;
                mPosType = "A";
                m_HasMainGroups = this.HasMainGroups;
                m_HasSubGroups = this.HasSubGroups;

                foreach (DataRow myDataRow_loopVariable in myTable.Rows)
                {
                    myDataRow = myDataRow_loopVariable;
                    myCalculations.Details.Add();

                    mPosType = myDataRow["PosType"].ToString();

                    myCalculations.Details.IdArticle = myDataRow["IdArticle"];

                    // Daten-Felder, sofern vorhanden und nicht der Primärschüssel sind
                    foreach (DataColumn myDataColumn in myDataRow.Table.Columns)
                    {
                        miCounter = myCalculations.Details.FieldIndex(myDataColumn.ColumnName);
                        if (miCounter != -1 && !myCalculations.Details.FieldIsPrimaryKey(miCounter))
                            myCalculations.Details.FieldValSet(miCounter, myDataRow.ItemArray.GetValue(myDataColumn.Ordinal));
                    }
                    // Lines without an article get the placeholder article "999999".
                    if (myCalculations.Details.IdArticle.ToString() == "")
                    {
                        myCalculations.Details.IdArticle = "999999";
                    }

                    // Indent must be adjusted to article quantity
                    switch (mPosType)
                    {
                        // Headers turn into text lines at indent 1. Text lines go to indent 2 when
                        // main groups exist, otherwise to indent 1.
                        case "H":
                            mIndent = 1;
                            myCalculations.Details.PosType = "T";      // As a txt-line
                            break;

                        case "T":
                            if (m_HasMainGroups)
                                mIndent = 2;
                            else
                                mIndent = 1;
                            break;

                        default:
                            // Article lines aim for indent 3 with main groups or 2 with subgroups.
                            // Without either they keep the indent of the previous row. When the
                            // aim differs from the previous row's indent, the line goes one level
                            // below that row instead; after a text line at indent 2, for example,
                            // it gets indent 3.
                            if (m_HasMainGroups)
                                mIndent = 3;
                            else if (m_HasSubGroups)
                                mIndent = 2;

                            // Reset indentation to the one of the current relation
                            if (mIndent != mLastIndent)
                            {
                                mIndent = mLastIndent + 1;
                            }
                            break;
                    }
                    myCalculations.Details.Line = mLastLine;
                    myCalculations.Details.Indent = mIndent;
                    myCalculations.Details.Pieces = 1;
                    // The source quantity becomes TotalQuantity with Pieces set to 1.
                    myCalculations.Details.FieldValSet("TotalQuantity", myDataRow["Quantity"]);
                    myCalculations.Details.QuantityDelivered = 0;
                    myCalculations.Details.PlusMinusPercent = DataHandler.NegateValue(myCalculations.Details.PlusMinusPercent);

                    myCalculations.Details.Update();
                    mLastIndent = mIndent;
                    mLastLine += 1;
                }

                this.UpdateStatus("CompletelyProcessed", true);
                if (iStartedHere)
                {
                    this.Transaction.Commit();
                }

                mLastId = Convert.ToInt32(myCalculations.IdDoc);
            }
            catch (Exception exc)
            {
                if (iStartedHere)
                    this.Transaction.Rollback();

                this._clsExHandler.HandleException(exc, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                if (iStartedHere)
                    this.Transaction = null;

                this.CommandClear();
            }

            return mLastId;
        }

        /// <summary>
        /// Copies the current document
        /// </summary>
        public int Copy()
        {
            // Copies with today's date into the current company.
            return this.Copy(true);
        }

        /// <summary>
        /// Copies the current document
        /// </summary>
        /// <param name="UseNewDateOnCopy">Indiciates whether the receion date of the copy is the current date or the new date of the original document.</param>
        public int Copy(bool UseNewDateOnCopy)
        {
            return this.Copy(UseNewDateOnCopy, miIdCompany);
        }
        #endregion
    }
}
