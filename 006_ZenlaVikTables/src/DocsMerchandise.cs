/*
 * Gives typed access to one document row of the tblDocs table, keyed by company, document type and
 * document number, and to the tables that hang off that row. The constructors store the company
 * and type, then run Init. Init picks a menu ID and adjusts the field metadata from the type known
 * at that moment. Child handlers for rows, recipients, service data, part invoices and lookup
 * tables are created lazily on the same connection. Each access hands them the current
 * transaction, and the document-bound ones also get the current keys. Field reads and writes pass
 * through FieldValGetX and FieldValSet, which send recipient and service-order fields to those
 * child handlers and turn country IDs into names or codes.
 */
using System;
using System.Data;
using System.Windows.Forms;

using ZallaFen;
using static ZallaFen.DataTypes;
using ZenlaVik.Tables;

namespace ZenlaVik.Tables 
{
    public partial class DocsMerchandise : TableHandlerDb
    {
		/// <summary>
		/// Document type numbers. Init, AmountOfPayment and HasDateOfDelivery compare them with the
		/// document type, and DocText looks up their display text in tblDocs_Types by the same
		/// number.
		/// </summary>
		public const int cDocTypeCashSale = 45;
        public const int cDocTypePartListManufacturing = 3;
        public const int cDocTypePartList = 5;
        public const int cDocTypeManufacturingReadyMessage = 23;
        public const int cDocTypeObject = 70;
        public const int cDocTypeOffer = 10;
        public const int cDocTypeOrder = 15;
        public const int cDocTypeOrderService = 20;
        public const int cDocTypeOrderManufacturing = 21;

        public const int cDocTypeDeliveryNote = 25;
        public const int cDocTypeInvoice = 30;
        public const int cDocTypeCreditAdvice = 35;
        public const int cDocTypeDunning = 40;
        public const int cDocTypeSupplierOrder = 50;
        public const int cDocTypeSupplierPriceRequest = 52;
        public const int cDocTypeSupplierBackShipment = 55;
        public const int cDocTypeSupplierDeliveryNote = 57;
        public const int cDocTypeSupplierInvoice = 59;
        public const int cDocTypeLetter = 90;
        public const int cDocTypeEMail = 95;
        public const int cDocTypeEMailIn = 96;
        public const int cDocTypeTemplateOrder = 85;
        public const int cDocTypeTemplateOrderService = 86;
        public const int cDocTypeTemplateInvoice = 87;
        /// <summary>
        /// Types that Process books and no other part names: a credit note (stock back in, Credit
        /// vouchers), operating costs (working hours, like a credit advice) and a sales document
        /// (a refund at the cash box). No number of tblDocs_Types is known for them, so they take
        /// numbers above the types above.
        /// </summary>
        public const int cDocTypeCreditNote = 101;
        public const int cDocTypeOperatingCost = 102;
        public const int cDocTypeSales = 103;
        /// <summary>
        /// Company and type keys of the document. They stand in for the record values while no
        /// record is loaded, and they are copied into the document-bound child handlers. Both stay
        /// 0 when a constructor without them is used.
        /// </summary>
        public int miIdCompany;
        public int miIdDocType;
        /// <summary>
        /// Mirrors the Line column and is set only through the IdLine setter.
        /// </summary>
        public int miLine;
        private string msTemplateType;
        private string msDocPath;
        private string msAttachmentPath;
        private string msTemplateName;
        private string msTemplateForMailName;
        /// <summary>
        /// Number of decimal places for sums. Init copies it from staticDocSumsDigits, and
        /// DocSumsDigits can change it for this instance only.
        /// </summary>
        private int miDocSumsDigits;

        /// <summary>
        /// Child handlers, each created on the first access of its property and then reused for the
        /// life of this instance. Each field is null until that first access.
        /// </summary>
        private Countries mclsCountries;
        private Companies mclsCompanies;
        private DocsRecipients mclsRecipients;
        private DocsMerchandise_Details mclsDetails;
        private DocsIds mclsDocsIds;
        private DocsMerchandise_PartInvoices mclsPartInvoices;
        private DocsService mclsServiceOrder;
        private DocsMerchandise_Recurrences mclsRecurrences;
        private Employees mclsEmployees;
        private FileAttachments mclsFileAttachments;
        private Accounts mclsAccounts;
        private DocsCalculation mclsCalculation;
        private Constants mclsConstants;
        private Articles mclsArticles;
        private VAT_Settings mclsVatSettings;
        private DocsMerchandise_Details_Specifications mclsSpecification_Positions;
        private DocsMerchandise_Details_AssembliesHeader mclsAssemblyHeaders;
        private DocsMerchandise_AdditionalAdress mclsAdditionalAdresses;

        public bool mbUseNextDocId = true;
        public const int cDocSpecIncvoiceService = 3001;
        public const int cDocSpecCashSale = 3002;
        public const int cDocSpecIncvoicePart = 3010;
        public const int cDocSpecIncvoiceDeposit = 3011;
        public const int cDocSpecIncvoiceFinal = 3012;
        public const int cDocSpecIncvoiceReversal = 3014;

        /// <summary>
        /// An empty value makes AppPath fall back to the start-up folder of the application.
        /// </summary>
        private string msAppPath = "";

        /// <summary>
        /// Binds the handler to a company and document type outside a transaction. Init needs the
        /// type at this point, because changing IdDocType later does not run Init again.
        /// </summary>
        public DocsMerchandise(System.Data.IDbConnection conDb, int IdCompany, int IdDocType)
            : base(conDb)
        {
            this.miIdCompany = IdCompany;
            this.miIdDocType = IdDocType;

            Init();
        }
        /// <summary>
        /// Same as the constructor above, but this handler's commands and every child handler it
        /// creates share the given transaction.
        /// </summary>
        public DocsMerchandise(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction, int IdCompany, int IdDocType)
            : base(conDb, transaction)
        {
            this.miIdCompany = IdCompany;
            this.miIdDocType = IdDocType;

            Init();
        }

        /// <summary>
        /// Leaves company and type at 0, so Init sets no menu ID and keeps the default type of
        /// DocDate. The keys then come only from the IdCompany and IdDocType setters.
        /// </summary>
        public DocsMerchandise(System.Data.IDbConnection conDb)
            : base(conDb)
        {

            Init();
        }
        /// <summary>
        /// Transaction variant of the constructor without keys, with the same zero company and type
        /// during Init.
        /// </summary>
        public DocsMerchandise(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction)
            : base(conDb, transaction)
        {

            Init();
        }
        private void Init()
        {
            // Binds the handler to tblDocs before the steps below, which look fields up by name
            // and change their entries in _arrFields.
            Init("tblDocs");
            // Each instance starts with the shared digit count; DocSumsDigits can override it for
            // this document only.
            miDocSumsDigits = staticDocSumsDigits;

			int i;
            // Chooses the menu ID for the document type. Types without a case leave msMenuId
            // untouched; among them are part lists, dunning letters, objects, supplier price
            // requests and back shipments, and the numbers above 100.
            switch (System.Convert.ToInt32(this.miIdDocType))
            {
                case cDocTypeOffer:
                    this.msMenuId = "mnuSale_Offer";
                    break;
                case cDocTypeOrder:
                    this.msMenuId = "mnuSale_Order";
                    break;
                case cDocTypeOrderService:
                    this.msMenuId = "mnuSale_ServiceOrder";
                    break;
                case cDocTypeOrderManufacturing:
                    this.msMenuId = "mnuManufacturing_Order";
                    break;
                case cDocTypeDeliveryNote:
                    this.msMenuId = "mnuSale_DeliveryNote";
                    break;
                case cDocTypeInvoice:
                    this.msMenuId = "mnuSale_Invoice";
                    break;
                case cDocTypeCashSale:
                    this.msMenuId = "mnuSale_CashSale";
                    break;
                case cDocTypeManufacturingReadyMessage:
                    this.msMenuId = "mnuManufacturing_ReadyMessage";
                    break;
                case cDocTypeCreditAdvice:
                    this.msMenuId = "mnuSale_CreditAdvice";
                    break;
                case cDocTypeSupplierOrder:
                    this.msMenuId = "mnuPurchase_Order";
                    break;
                case cDocTypeSupplierDeliveryNote:
                    this.msMenuId = "mnuPurchase_DeliveryNote";
                    break;
                case cDocTypeSupplierInvoice:
                    this.msMenuId = "mnuPurchase_Invoice";
                    break;
                case cDocTypeLetter:
                    this.msMenuId = "mnuCorrespondence_Letter";
                    break;
                case cDocTypeEMail:
                    this.msMenuId = "mnuCorrespondence_EMail";
                    break;
                case cDocTypeEMailIn:
                    this.msMenuId = "mnuCorrespondence_EMailIn";
                    break;
                case cDocTypeTemplateOrder:
                    this.msMenuId = "mnuSale_Template_Order";
                    break;
                case cDocTypeTemplateOrderService:
                    this.msMenuId = "mnuSale_Template_ServiceOrder";
                    break;
                case cDocTypeTemplateInvoice:
                    this.msMenuId = "mnuSale_Template_Invoice";
                    break;
            }

			// IdCompany, IdDocType and IdDoc together form the key, so a document number is unique
			// only within one company and one document type.
			i = FieldIndex("IdCompany");
			_arrFields[i].PrimaryKey = true;

			i = FieldIndex("IdDocType");
			_arrFields[i].PrimaryKey = true;

			i = FieldIndex("IdDoc");
			_arrFields[i].PrimaryKey = true;

			// Shows the currency rate with five decimals, for example 1.23456, so rates with more
			// precision than money amounts stay visible.
			i = FieldIndex("CurrencyRate");
			_arrFields[i].FormatString = "0.00000";
            
            // For mails, cash sales and credit advices, DocDate is switched to a date-time type so
            // the time of day is kept. IdDocType gives back miIdDocType while IsNothing holds.
            if (System.Convert.ToInt32(IdDocType) == cDocTypeEMail ||
                System.Convert.ToInt32(IdDocType) == cDocTypeEMailIn ||
                System.Convert.ToInt32(IdDocType) == cDocTypeCashSale ||
                System.Convert.ToInt32(IdDocType) == cDocTypeCreditAdvice
                )
            {

                i = FieldIndex("DocDate");
                _arrFields[i].TypeCode = enuPeldaTix.TypeDateTime;
            }

        }

        // ColDefaultProp definition, subclass Accounts
        public Accounts Accounts
        {
            // Creates the handler on first use with this connection and transaction. Later reads
            // only pass on the current transaction, so a transaction started after creation is
            // still followed.
            get
            {
                if (mclsAccounts == null)
                {
                    mclsAccounts = new Accounts(this._conDb, this.Transaction);
                }
                else
                {
                    mclsAccounts.Transaction = this.Transaction;
                }
                return mclsAccounts;
            }
        }
        // ColDefaultProp definition, subclass Companies
        public Companies Companies
        {
            // Same lazy creation and transaction hand-over as Accounts.
            get
            {
                if (mclsCompanies == null)
                {
                    mclsCompanies = new Companies(this._conDb,this.Transaction);
                }
                else
                {
                    mclsCompanies.Transaction = this.Transaction;
                }
                return mclsCompanies;
            }
        }
        // ColDefaultProp definition, subclass Recurrences
        public DocsMerchandise_Recurrences Recurrences
        {
            // Lazy like Accounts. The keys below are pushed on every access, not only at creation,
            // so after moving to another document the child handler points at it.
            get
            {
                if (mclsRecurrences == null)
                {
                    mclsRecurrences = new DocsMerchandise_Recurrences(this._conDb,this.Transaction);
                }
                else
                {
                    mclsRecurrences.Transaction = this.Transaction;
                }
                mclsRecurrences.IdCompany = this.miIdCompany;
                mclsRecurrences.IdDocType = this.miIdDocType;
                // Convert.ToInt32 gives 0 for a null IdDoc and throws for DBNull or text that is
                // not a number.
                mclsRecurrences.IdDoc = System.Convert.ToInt32(this.IdDoc);
                return mclsRecurrences;
            }
        }
        // ColDefaultProp definition, subclass VATSettings
        public VAT_Settings VAT_Settings
        {
            // Same lazy creation and transaction hand-over as Accounts.
            get
            {
                if (mclsVatSettings == null)
                {
                    mclsVatSettings = new VAT_Settings(this._conDb,this.Transaction);
                }
                else
                {
                    mclsVatSettings.Transaction = this.Transaction;
                }
                return mclsVatSettings;
            }
        }
        // ColDefaultProp definition, subclass Countries
        public Countries Countries
        {
            // Same lazy creation and transaction hand-over as Accounts. FieldValGetX uses the
            // Country method for derived country fields.
            get
            {
                if (mclsCountries == null)
                {
                    mclsCountries = new Countries(this._conDb,this.Transaction);
                }
                else
                {
                    mclsCountries.Transaction = this.Transaction;
                }
                return mclsCountries;
            }
        }
        // ColDefaultProp definition, subclass Constants
        public Constants Constants
        {
            // Same lazy creation and transaction hand-over as Accounts.
            get
            {
                if (mclsConstants == null)
                {
                    mclsConstants = new Constants(this._conDb, this.Transaction);
                }
                else
                {
                    mclsConstants.Transaction = this.Transaction;
                }
                return mclsConstants;
            }
        }
        // ColDefaultProp definition, subclass DocRows
        public DocsMerchandise_Details Details
        {
            // Handler for the document rows. On every access it gets company, type and number, so
            // IsCompletelyDelivered and other callers always see the rows of the current document.
            get
            {
                if (mclsDetails == null)
                {
                    mclsDetails = new DocsMerchandise_Details(this._conDb,this.Transaction);
                }
                else
                {
                    mclsDetails.Transaction = this.Transaction;
                }
                mclsDetails.IdCompany = System.Convert.ToInt32(miIdCompany);
                mclsDetails.IdDocType = System.Convert.ToInt32(miIdDocType);
                mclsDetails.IdDoc = System.Convert.ToInt32(IdDoc);
                return mclsDetails;
            }
        }
        // ColDefaultProp definition, subclass Calculation
        public DocsCalculation Calculation
        {
            // Same key refresh on every access as Details, so the calculation always belongs to
            // the loaded document.
            get
            {
                if (mclsCalculation == null)
                {
                    mclsCalculation = new DocsCalculation(this._conDb,this.Transaction);
                }
                else
                {
                    mclsCalculation.Transaction = this.Transaction;
                }
                mclsCalculation.IdCompany = System.Convert.ToInt32(miIdCompany);
                mclsCalculation.IdDocType = System.Convert.ToInt32(miIdDocType);
                mclsCalculation.IdDoc = System.Convert.ToInt32(IdDoc);
                return mclsCalculation;
            }
        }
        // ColDefaultProp definition, subclass DocsIds
        public DocsIds DocsIds
        {
            // Lazy handler for document-type settings. DocPath reads it by company and type.
            get
            {
                if (mclsDocsIds == null)
                {
                    mclsDocsIds = new DocsIds(this._conDb,this.Transaction);
                }
                else
                {
                    mclsDocsIds.Transaction = Transaction;
                }
                return mclsDocsIds;
            }
        }
        // ColDefaultProp definition, subclass AdditionAdresses
        public DocsMerchandise_AdditionalAdress AdditionAdresses
        {
            // Same lazy creation and transaction hand-over as Accounts. No keys are pushed here,
            // unlike Details.
            get
            {
                if (mclsAdditionalAdresses == null)
                {
                    mclsAdditionalAdresses = new DocsMerchandise_AdditionalAdress(this._conDb,this.Transaction);
                }
                else
                {
                    mclsAdditionalAdresses.Transaction = this.Transaction;
                }
                return mclsAdditionalAdresses;
            }
        }
        // ColDefaultProp definition, subclass Articles
        public Articles Articles
        {
            // Same lazy creation and transaction hand-over as Accounts.
            get
            {
                if (mclsArticles == null)
                {
                    mclsArticles = new Articles(this._conDb,this.Transaction);
                }
                else
                {
                    mclsArticles.Transaction = Transaction;
                }
                return mclsArticles;
            }
        }
        // ColDefaultProp definition, subclass DocsMerchandise_Details_Specifications
        public DocsMerchandise_Details_Specifications Specification_Positions
        {
            // Same lazy creation and transaction hand-over as Accounts, with no document keys
            // pushed.
            get
            {
                if (mclsSpecification_Positions == null)
                {
                    mclsSpecification_Positions = new DocsMerchandise_Details_Specifications(this._conDb,this.Transaction);
                }
                else
                {
                    mclsSpecification_Positions.Transaction = this.Transaction;
                }
                return mclsSpecification_Positions;
            }
        }
        // ColDefaultProp definition, subclass Headers
        public DocsMerchandise_Details_AssembliesHeader AssemblyHeaders
        {
            // Same lazy creation and transaction hand-over as Accounts, with no document keys
            // pushed.
            get
            {
                if (mclsAssemblyHeaders == null)
                {
                    mclsAssemblyHeaders = new DocsMerchandise_Details_AssembliesHeader(this._conDb,this.Transaction);
                }
                else
                {
                    mclsAssemblyHeaders.Transaction = this.Transaction;
                }
                return mclsAssemblyHeaders;
            }
        }
        // ColDefaultProp definition, subclass Employees
        public Employees Employees
        {
            // A single shared Employees instance, which the Clerk properties use as a one-record
            // cache.
            get
            {
                if (mclsEmployees == null)
                {
                    mclsEmployees = new Employees(this._conDb, this.Transaction);
                }
                else
                {
                    mclsEmployees.Transaction = this.Transaction;
                }
                return mclsEmployees;
            }
        }
        // ColDefaultProp definition, subclass DocsMerchandise_PartInvoices
        public DocsMerchandise_PartInvoices PartInvoices
        {
            // Unlike the other handlers, this one also gets mType when it is created.
            get
            {
                if (mclsPartInvoices == null)
                {
                    mclsPartInvoices = new DocsMerchandise_PartInvoices(this._conDb, mType, this.Transaction);
                }
                else
                {
                    mclsPartInvoices.Transaction = Transaction;
                }
                // Besides its own three keys, this handler gets the number and type of the source
                // document on every access. Those two values pass through DataHandler.CInt instead
                // of Convert.ToInt32.
                mclsPartInvoices.IdCompany = System.Convert.ToInt32(miIdCompany);
                mclsPartInvoices.IdDocType = System.Convert.ToInt32(miIdDocType);
                mclsPartInvoices.IdDoc = System.Convert.ToInt32(IdDoc);
                mclsPartInvoices.SourceIdDoc = DataHandler.CInt(this.SourceIdDoc);
                mclsPartInvoices.SourceIdDocType = DataHandler.CInt(this.SourceIdDocType);
                return mclsPartInvoices;
            }
        }
        // ColDefaultProp definition, subclass Recipient
        public DocsRecipients Recipient
        {
            // Key refresh on every access, like Details. FieldValGetX and FieldValSet send all
            // recipient fields here.
            get
            {
                if (mclsRecipients == null)
                {
                    mclsRecipients = new DocsRecipients(this._conDb,this.Transaction);
                }
                else
                {
                    mclsRecipients.Transaction = Transaction;
                }
                mclsRecipients.IdCompany = System.Convert.ToInt32(miIdCompany);
                mclsRecipients.IdDocType = System.Convert.ToInt32(miIdDocType);
                mclsRecipients.IdDoc = System.Convert.ToInt32(IdDoc);
                return mclsRecipients;
            }
        }
        // ColDefaultProp definition, subclass Recipients ... to provide both names
        public DocsRecipients Recipients
        {
            // A second name for Recipient that returns the same instance with the same key
            // refresh.
            get
            {
				return Recipient;
            }
        }
        // ColDefaultProp definition, subclass ServiceOrder
        public DocsService ServiceOrder
        {
            // Key refresh on every access, like Details. FieldValGetX and FieldValSet send
            // service-order fields here.
            get
            {
                if (mclsServiceOrder == null)
                {
                    mclsServiceOrder = new DocsService(this._conDb,this.Transaction);
                }
                else
                {
                    mclsServiceOrder.Transaction = this.Transaction;
                }
                mclsServiceOrder.IdCompany = System.Convert.ToInt32(miIdCompany);
                mclsServiceOrder.IdDocType = System.Convert.ToInt32(miIdDocType);
                mclsServiceOrder.IdDoc = System.Convert.ToInt32(IdDoc);
                return mclsServiceOrder;
            }
        }
        // ColDefaultProp definition, subclass FileAttachment
        public FileAttachments FileAttachments
        {
            // Same lazy creation and transaction hand-over as Accounts. GetFileAttachments uses it
            // to build the attachment key.
            get
            {
                if (mclsFileAttachments == null)
                {
                    mclsFileAttachments = new FileAttachments(this._conDb,Transaction);
                }
                else
                {
                    mclsFileAttachments.Transaction = this.Transaction;
                }
                return mclsFileAttachments;
            }
        }
        // Anzahl der Nachkommastellen für Summen im Dokument.
        public int DocSumsDigits
        {
            get
            {
                return miDocSumsDigits;
            }
            set
            {
                miDocSumsDigits = value;
            }
        }
        public System.Data.DataTable GetFileAttachments
        {
            get
            {
                // Returns null while no record is loaded.
                System.Data.DataTable dt = null;
                if (!mbIsNothing)
                {
                    // Builds the attachment key from IdDoc, IdDocType and IdCompany, in the same
                    // order as the column list passed to Query.
                    string strDocID = this.FileAttachments.GenerateDocID(DataHandler.CInt(this.IdDoc), DataHandler.CInt(this.IdDocType), DataHandler.CInt(this.IdCompany));
                    dt = FileAttachments.Query(this.Tablename, "IdDoc|IdDocType|IdCompany", strDocID, ExHandler.enuExHandling.IgnoreException);
                    // A null result causes one more identical query. If that also yields null,
                    // null is returned, and exceptions are ignored in both calls.
                    if (dt == null)
                    {
                        dt = FileAttachments.Query(this.Tablename, "IdDoc|IdDocType|IdCompany", strDocID, ExHandler.enuExHandling.IgnoreException);
                    }
                }
                return dt;
            }
        }

        public object AdditionalRebat
        {
            get
            {
                return this.FieldValGet("AdditionalRebat");
            }
            set
            {
                this.FieldValSet("AdditionalRebat", value);
            }
        }
        public object IdPriceList
        {
            get
            {
                return this.FieldValGet("IdPriceList");
            }
            set
            {
                this.FieldValSet("IdPriceList", value);
            }
        }
        public object Probability
        {
            get
            {
                return this.FieldValGet("Probability");
            }
            set
            {
                this.FieldValSet("Probability", value);
            }
        }

        public object CurrentTemplateName
        {
            get
            {
                return this.FieldValGet("CurrentTemplateName");
            }
            set
            {
                this.FieldValSet("CurrentTemplateName", value);
            }
        }
        public object CurrencyRate
        {
            get
            {
                return this.FieldValGet("CurrencyRate");
            }
            set
            {
                this.FieldValSet("CurrencyRate", value);
            }
        }
        public object IdSpecificationBook
        {
            get
            {
                return this.FieldValGet("IdSpecificationBook");
            }
            set
            {
                this.FieldValSet("IdSpecificationBook", value);
            }
        }
		public object PartInvoiceSumFromPayments
		{
			get
			{
				return this.FieldValGet("PartInvoiceSumFromPayments");
			}
			set
			{
				this.FieldValSet("PartInvoiceSumFromPayments", value);
			}
		}
		public object AttentionTo
		{
			get
			{
				return this.FieldValGet("AttentionTo");
			}
			set
			{
				this.FieldValSet("AttentionTo", value);
			}
		}
        public object JWSResult
        {
            get
            {
                return this.FieldValGet("JWSResult");
            }
            set
            {
                this.FieldValSet("JWSResult", value);
            }
        }

		public double AmountOfPayment
		{
			get
			{
				// Starts at 0, which is also the result for any document type other than invoice
				// and credit advice.
				double dbl = 0;
                
				try
				{
                    // Only invoices and credit advices are summed; every other type returns 0
                    // without running a query.
                    if (miIdDocType == DocsMerchandise.cDocTypeInvoice || miIdDocType == DocsMerchandise.cDocTypeCreditAdvice) // outcoming payments only for invoices and creditAdvices
                    {
                        // The three keys select the vouchers booked against this document. IdDoc
                        // is quoted with its single quotes doubled, so a value 12'3 becomes
                        // '12''3' in the statement.
                        this.Command.CommandText = "SELECT SUM(AmountOfPayment) FROM tblVouchers WHERE IdCompany=" + this.IdCompany + " AND IdDocType=" + this.IdDocType +
                                                    " AND IdDoc='" + this.IdDoc.ToString().Replace("'", "''") + "'";
                        dbl = DataHandler.CDouble(this.Command.ExecuteScalar());
                    }
				}
				catch (System.Exception ex)
				{
					// Failures go to the exception handler in ThrowException mode; dbl stays 0 if
					// the handler returns.
					this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
				}
				return dbl;

			}

		}

        public string AppPath 
        { 
            get 
            {
                // A null or empty msAppPath falls back to the start-up folder of the Windows Forms
                // application, passed through AddSlashToPath, and is worked out again on each
                // read.
                if (string.IsNullOrEmpty(msAppPath))
                {
                    return Routines.AddSlashToPath(System.Windows.Forms.Application.StartupPath, true);
                }
                else
                {
                    return msAppPath;
                }

            } 
            set 
            {
                msAppPath = value; 
            }
        }
        public string AttachmentPath
        {
            get
            {
                // Only stored here; nothing in this class derives it, unlike DocPath.
                return this.msAttachmentPath;
            }
            set
            {
                this.msAttachmentPath = value;
            }
        }

        #region Field functions and Controls only for Document handling

        public bool IsCompletelyDelivered
        {
            get
            {
                // Starts false, so if the exception handler returns instead of throwing, the
                // document counts as not completely delivered.
                bool isCompletelyDelivered = false;
                try
                {
                    // Counts article rows (PosType 'A') of this document whose ordered quantity is
                    // higher than the delivered one. The document's own SqlWhere is reused on the
                    // rows table, so its key columns must exist there, and the appended AND needs
                    // SqlWhere to contain a WHERE. Example: rows with 5 ordered and 5 delivered
                    // and with 3 ordered and 2 delivered give a count of 1, so the result is
                    // false.
                    this.Command.CommandText = "SELECT Count(*) FROM " + this.Details.Tablename + " " + this.SqlWhere + 
                                                    " AND PosType='A' AND Quantity > QuantityDelivered";
                    // A document with no article rows at all also gives 0 and so counts as
                    // completely delivered.
                    if (Convert.ToInt32(this.Command.ExecuteScalar()) == 0)
                    {
                        isCompletelyDelivered = true;
                    }
                }
                catch (System.Exception ex)
                {
                    this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
                }

                return isCompletelyDelivered;
            }
        }

        public bool CompletelyProcessed
        {
            get
            {
                // DataHandler.CBoolean turns the stored value into a bool; the setter writes the
                // bool back unchanged.
                return DataHandler.CBoolean(FieldValGet("CompletelyProcessed"));
            }
            set
            {
                FieldValSet("CompletelyProcessed", value);
            }
        }

		public bool SentAsMail
		{
			get
			{
				return DataHandler.CBoolean(FieldValGet("SentAsMail"));
			}
			set
			{
				FieldValSet("SentAsMail", value);
			}
		}

        public bool HasInvoice
        {
            get
            {
                return DataHandler.CBoolean(FieldValGet("HasInvoice"));
            }
            set
            {
                FieldValSet("HasInvoice", value);
            }
        }
        public object CalcSurchargePercent
        {
            get
            {
                return this.FieldValGet("CalcSurchargePercent");
            }
            set
            {
                this.FieldValSet("CalcSurchargePercent", value);
            }
        }
        public object DocsShowRebatInPiecePrice
        {
            get
            {
                return this.FieldValGet("DocsShowRebatInPiecePrice");
            }
            set
            {
                this.FieldValSet("DocsShowRebatInPiecePrice", value);
            }
        }

        public object IdFreeDocSpecification
        {
            get
            {
                return this.FieldValGet("IdFreeDocSpecification");
            }
            set
            {
                this.FieldValSet("IdFreeDocSpecification", value);
            }
        }
        public object StreetTaxes
        {
            get
            {
                return this.FieldValGet("StreetTaxes");
            }
            set
            {
                this.FieldValSet("StreetTaxes", value);
            }
        }
        public object Toll
        {
            get
            {
                return this.FieldValGet("Toll");
            }
            set
            {
                this.FieldValSet("Toll", value);
            }
        }
        public object PaymentBonus
        {
            get
            {
                return this.FieldValGet("PaymentBonus");
            }
            set
            {
                this.FieldValSet("PaymentBonus", value);
            }
        }

        public object IdOutlook
        {
            get
            {
                return this.FieldValGet("IdOutlook");
            }
            set
            {
                this.FieldValSet("IdOutlook", value);
            }
        }

        public string ClerkShortcut
        {
            get
            {
                string strResult = "";
                // Nothing is read when Zero2Space of IdClerk gives an empty string, and the result
                // is then empty.
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    // The shared Employees handler acts as a one-record cache. It is read again
                    // only when it is empty or holds another employee, so several Clerk properties
                    // in a row cost one read.
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        // Read errors are ignored. The ID check below then makes sure a missing
                        // record or another employee's record yields an empty string.
                        this.Employees.Read(IdClerk.ToString(), ExHandler.enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing)
                    {
                        // IDs are compared as strings, so IdClerk and Employees.ID must render the
                        // same text for the clerk to be found.
                        if (this.Employees.ID.ToString() == IdClerk.ToString())
                        {
                            strResult = this.Employees.Shortcut.ToString();
                        }
                    }
                }
                return strResult;
            }
        }
        public string ClerkSender
        {
            get
            {
                // Same lookup and cache as ClerkShortcut, returning the Sender value instead.
                string strResult = "";
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        this.Employees.Read(IdClerk.ToString(), ExHandler.enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing)
                    {
                        if (this.Employees.ID.ToString() == IdClerk.ToString())
                        {
                            strResult = this.Employees.Sender.ToString();
                        }
                    }
                }
                return strResult;
            }
        }
        public string ClerkEmail
        {
            get
            {
                // Same lookup and cache as ClerkShortcut. Email is returned as is, without
                // ToString.
                string strResult = "";
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        this.Employees.Read(IdClerk.ToString(), ExHandler.enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing)
                    {
                        if (this.Employees.ID.ToString() == IdClerk.ToString())
                        {
                            strResult = this.Employees.Email;
                        }
                    }
                }
                return strResult;
            }
        }
        public string ClerkFullName
        {
            get
            {
                // Same lookup and cache as ClerkShortcut.
                string strResult = "";
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        this.Employees.Read(IdClerk.ToString(), ExHandler.enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing)
                    {
                        if (this.Employees.ID.ToString() == IdClerk.ToString())
                        {
                            // Joins the names with one space; for example, forename A and surname
                            // B give "A B". An empty forename leaves a leading space.
                            strResult = this.Employees.Forename.ToString() + " " + this.Employees.Surname.ToString();
                        }
                    }
                }
                return strResult;
            }
        }
        public string ClerkPhoneBusiness
        {
            get
            {
                // Same lookup and cache as ClerkShortcut, returning the business phone number.
                string strResult = "";
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        this.Employees.Read(IdClerk.ToString(), ExHandler.enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing)
                    {
                        if (this.Employees.ID.ToString() == IdClerk.ToString())
                        {
                            strResult = this.Employees.PhoneBusiness.ToString();
                        }
                    }
                }
                return strResult;
            }
        }

        public object IdClerk
        {
            get
            {
                return this.FieldValGet("IdClerk");
            }
            set
            {
                this.FieldValSet("IdClerk", value);
            }
        }

        public object IdCompany
        {
            get
            {
                return this.FieldValGet("IdCompany");
            }
            set
            {
                // The member is always updated, so child handlers get the new company on their
                // next access, but the field is written only when IsUpdateable. Convert.ToInt32
                // throws on DBNull or text that is not a number, before anything is stored.
                this.miIdCompany = System.Convert.ToInt32(value);
                if (this.IsUpdateable)
                {
                    this.FieldValSet("IdCompany", value);
                }
            }
        }
        public object IdLine
        {
            get
            {
                // Maps to the Line column. The setter follows the same pattern as IdCompany.
                return this.FieldValGet("Line");
            }
            set
            {
                this.miLine = System.Convert.ToInt32(value);
                if (this.IsUpdateable)
                {
                    this.FieldValSet("Line", value);
                }
            }
        }
        public object IdContact
        {
            get
            {
                return this.FieldValGet("IdContact");
            }
            set
            {
                this.FieldValSet("IdContact", value);
            }
        }

        public object IdCashBox
        {
            get
            {
                return this.FieldValGet("IdCashBox");
            }
            set
            {
                this.FieldValSet("IdCashBox", value);
            }
        }

        public string DisplayText(bool idCompany)
        {
            // Always starts with the text of the document type, even when no record is loaded and
            // no brackets follow.
            string strResult = this.DocText();
            // Errors are swallowed, and the text built so far is returned; it may lack its closing
            // bracket.
            try
            {
                if (!this.IsNothing)
                {
                    strResult += " [";
                    // A document being added has no number yet, so only the company with /0 is
                    // shown, or empty brackets when idCompany is false. Example: company 2 and
                    // number 1234, with idCompany true and not in add mode, give "<type text>
                    // [2/001234]".
                    if (EditMode == enuEditModes.EditModeAdd)
                    {
                        if (idCompany == true)
                        {
                            strResult += IdCompany.ToString() + "/0";
                        }
                    }
                    else
                    {
                        if (idCompany == true)
                        {
                            strResult += IdCompany.ToString() + "/";
                        }
                        // Pads the number to six digits. Numbers above 999999 print in full.
                        strResult += (System.Convert.ToInt32(IdDoc).ToString("000000"));
                    }
                    strResult += "]";
                }
            }
            catch
            {
            }
            return strResult;
        }
		public string DocText()
		{
			// (int) is an unboxing cast, so IdDocType must hold a boxed int; any other boxed type
			// throws here, as nothing catches it.
			return this.DocText((int)IdDocType);
		}

        public string DocText(int docType)
        {
            System.Data.IDataReader rstRead = null;
            // Returns "?" when no row matches or any error occurs.
            string strText = "?";
            try
            {
                //' find doctext
                string strSQL = "SELECT DocText FROM tblDocs_Types WHERE ID=" + docType;
                this.Command.CommandText = strSQL;
                rstRead = this.Command.ExecuteReader();
                if (rstRead.Read())
                {
                    strText = rstRead["DocText"].ToString();
                }
            }
            catch
            {
            }
            finally
            {
                // The reader is closed and the shared Command cleared in every case, including a
                // failed query, so the next statement can reuse them.
                if (rstRead != null)
                {
                    rstRead.Close();
                    rstRead.Dispose();
                }
                this.CommandClear();
            }
            return strText;
        }
		public string DocSpecificationText(int docSpecification)
		{
			System.Data.IDataReader rstRead = null;
			// Same lookup as DocText(int), made against tblDocs_Specifications and its Description
			// column, with "?" when no row matches or on any error.
			string strText = "?";
			try
			{
				string strSQL = "SELECT Description FROM tblDocs_Specifications WHERE ID=" + docSpecification;
				this.Command.CommandText = strSQL;
				rstRead = this.Command.ExecuteReader();
				if (rstRead.Read())
				{
					strText = rstRead["Description"].ToString();
				}
			}
			catch
			{
			}
			finally
			{
				if (rstRead != null)
				{
					rstRead.Close();
					rstRead.Dispose();
				}
				this.CommandClear();
			}
			return strText;
		}
		public string DocSpecificationText()
		{
			string strText = "";
			// A specification ID of 0, or one that DataHandler.CInt turns into 0, falls back to
			// the text of the document type.
			int id = DataHandler.CInt(this.IdDocSpecification);
			if (id != 0)
			{
				strText = this.DocSpecificationText(id);
			}
			else
			{
				strText = this.DocText();
			}
			return strText;
		}

        public object IdDocType
        {
            get
            {
                // With no record loaded, the type from the constructor or setter is returned; with
                // a record loaded, the stored field is returned.
                if (IsNothing)
                {
                    return this.miIdDocType;
                }
                else
                {
                    return this.FieldValGet("IdDocType");
                }
            }
            set
            {
                // The setter changes only the member, not the field, and does not run Init again,
                // so the menu ID and the DocDate type stay as set at construction.
                this.miIdDocType = System.Convert.ToInt32(value);
            }
        }
        public object IdRepresentative
        {
            get
            {
                return this.FieldValGet("IdRepresentative");
            }
            set
            {
                this.FieldValSet("IdRepresentative", value);
            }
        }

        public object IndividualLineNumbers
        {
            get
            {
                return this.FieldValGet("IndividualLineNumbers");
            }
            set
            {
                this.FieldValSet("IndividualLineNumbers", value);
            }
        }
        public object DateOfOrder
        {
            get
            {
                return this.FieldValGet("DateOfOrder");
            }
            set
            {
                this.FieldValSet("DateOfOrder", value);
            }
        }
        public object DocDate
        {
            get
            {
                return this.FieldValGet("DocDate");
            }
            set
            {
                this.FieldValSet("DocDate", value);
            }
        }

        public string DocPath
        {
            get
            {
                // Worked out once per instance and cached. Later changes to AppPath, the company
                // or the type do not change it.
                if (msDocPath == null)
                {
                    string strDocPath; 
                    // Reads the DocsIds row for this company and type. If none can be read, the
                    // default folder template is used.
                    if (this.DocsIds.Read(IdCompany, IdDocType, ExHandler.enuExHandling.IgnoreException))
                    {
                        strDocPath = this.DocsIds.DocPath.ToString();
                    }
                    else
                    {
                        strDocPath = "{AppPath}\\Docs\\";
                    }
                    // Only the literal {AppPath}\ prefix is replaced; for example, with AppPath
                    // C:\App\ the default becomes C:\App\Docs\. A template without the prefix is
                    // returned unchanged.
                    msDocPath = strDocPath.Replace("{AppPath}\\", this.AppPath);
                }
                return this.msDocPath;
            }
        }
        public object DeliveryAdress1
        {
            get
            {
                return this.FieldValGet("DeliveryAdress1");
            }
            set
            {
                this.FieldValSet("DeliveryAdress1", value);
            }
        }
        public object DeliveryAdress2
        {
            get
            {
                return this.FieldValGet("DeliveryAdress2");
            }
            set
            {
                this.FieldValSet("DeliveryAdress2", value);
            }
        }

        public object DeliveryStreet
        {
            get
            {
                return this.FieldValGet("DeliveryStreet");
            }
            set
            {
                this.FieldValSet("DeliveryStreet", value);
            }
        }
        public object DeliveryCity
        {
            get
            {
                return this.FieldValGet("DeliveryCity");
            }
            set
            {
                this.FieldValSet("DeliveryCity", value);
            }
        }
        public object DeliveryDate
        {
            get
            {
                return this.FieldValGet("DeliveryDate");
            }
            set
            {
                this.FieldValSet("DeliveryDate", value);
            }
        }
        public object DeliveryYear
        {
            get
            {
                return this.FieldValGet("DeliveryYear");
            }
            set
            {
                this.FieldValSet("DeliveryYear", value);
            }
        }
		public object DeliveryTimeInDays
		{
			get
			{
				return this.FieldValGet("DeliveryTimeInDays");
			}
			set
			{
				this.FieldValSet("DeliveryTimeInDays", value);
			}
		}

		public object DeliveryWeek
		{
			get
			{
				return this.FieldValGet("DeliveryWeek");
			}
			set
			{
				this.FieldValSet("DeliveryWeek", value);
			}
		}
		public string DateOfDelivery
		{
			get
			{
				// A fixed date is formatted as a date. Otherwise year and week are shown as
				// year/week, with the week padded to two digits, so week 7 becomes 07.
				if (this.HasFixDateOfDelivery)
				{
					return DataHandler.FormatValue(DeliveryDate, enuPeldaTix.TypeDate);
				}
				else
				{
					// If only one of year and week is positive, HasFixDateOfDelivery is false, yet
					// this test fails, so an empty string is returned.
					if (DataHandler.CInt(DeliveryYear) > 0 && DataHandler.CInt(DeliveryWeek) >0)
					{
						return DeliveryYear.ToString() + "/" + DataHandler.FormatValue(DeliveryWeek, "00");
					}
					else
					{
						return "";
					}
				}
				
			}
		}

		public bool HasDifferentlyDeliveryAdress
		{
			get
			{
				// Any one of the five delivery fields that is not empty counts as a separate
				// delivery address; the delivery country is not checked.
				if (DataHandler.CString(this.DeliveryAdress1) == "" && DataHandler.CString(this.DeliveryAdress2) == "" && DataHandler.CString(this.DeliveryStreet) == "" &&
					DataHandler.CString(this.DeliveryZip) == "" && DataHandler.CString(this.DeliveryCity) == "")
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		public bool HasFixDateOfDelivery
		{
			get
			{
				// Fixed means neither year nor week is above 0. A positive year or week marks
				// delivery by calendar week instead, even when DeliveryDate is also filled.
				if (DataHandler.CInt(DeliveryYear) > 0 || DataHandler.CInt(DeliveryWeek) > 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		public bool HasDateOfDelivery
		{
			get
			{
				// Only offers, orders, manufacturing orders and supplier orders carry a delivery
				// date. The (int) unboxing needs IdDocType to hold an int.
				if ((int)this.IdDocType == cDocTypeOrder || (int)this.IdDocType == cDocTypeOrderManufacturing ||
					(int)this.IdDocType == cDocTypeSupplierOrder || (int)this.IdDocType == cDocTypeOffer)
				{
					return true;
				}
				else
				{
					return false;
				}


			}
		}
		
		public object DeliveryZip
        {
            get
            {
                return this.FieldValGet("DeliveryZip");
            }
            set
            {
                this.FieldValSet("DeliveryZip", value);
            }
        }
        public object IdAccount
        {
            get
            {
                return this.FieldValGet("IdAccount");
            }
            set
            {
                this.FieldValSet("IdAccount", value);
            }
        }
        public object IdAdress
        {
            get
            {
                return this.FieldValGet("IdAdress");
            }
            set
            {
                this.FieldValSet("IdAdress", value);
            }
        }
        public override object FieldValGet(string Fieldname)
		{
			// Every typed property above reads through here, so the routing in FieldValGetX
			// applies to all of them.
			return this.FieldValGetX(Fieldname, false);
        }

		public override string FieldValGetF(string Fieldname)
		{

			// Formatted variant. The routed result is turned into a string, so the derived country
			// fields come back as plain lookup text.
			return this.FieldValGetX(Fieldname, true).ToString();
		}
		private object FieldValGetX(string Fieldname, bool formatted)
		{
			// The order of the checks matters: recipient fields come before service-order fields,
			// and both come before columns of the same name in tblDocs.
			if (this.IsRecipientField(Fieldname))
			{
				if (formatted)
				{
					return this.Recipients.FieldValGetF(Fieldname);
				}
				else
				{
					return this.Recipients.FieldValGet(Fieldname);
				}
			}
			else if (this.IsServiceOrderField(Fieldname))
			{
				if (formatted)
				{
					return this.ServiceOrder.FieldValGetF(Fieldname);
				}
				else
				{
					return this.ServiceOrder.FieldValGet(Fieldname);
				}
			}
			else
			{
				// Country names and ISO codes are not columns of tblDocs. They are looked up from
				// IdDeliveryCountry or IdCountry through Country with a column name, and a null ID
				// becomes 0 through Convert.ToInt32.
				switch (Fieldname)
				{
					case "DeliveryCountry":
						return this.Country(System.Convert.ToInt32(IdDeliveryCountry), "Country");
					case "ISODeliveryCountry":
						return this.Country(System.Convert.ToInt32(IdDeliveryCountry), "Shortcut");
					case "ISOCountry":
						return this.Country(System.Convert.ToInt32(IdCountry), "Shortcut");
				}

				// Every other name goes to the base handler, in the formatted or raw form
				// requested.
				if (formatted)
				{
					return base.FieldValGetF(Fieldname);
				}
				else
				{
					return base.FieldValGet(Fieldname);
				}
			}

			
			
		} 
		public override bool FieldValSet(string Fieldname, object Val)
		{

			// Writes follow the same routing as reads, so setting a recipient or service field
			// changes the child handler's row, not tblDocs. The derived country names are not
			// handled here and go to the base.
			if (this.IsRecipientField(Fieldname))
			{
				return this.Recipients.FieldValSet(Fieldname, Val);
			}
			else if (this.IsServiceOrderField(Fieldname))
			{
				return this.ServiceOrder.FieldValSet(Fieldname, Val);
			}
			else
			{

				return base.FieldValSet(Fieldname, Val);
			}

		}  


        public object GrossAmountForFinalInvoice
        {
            get
            {
                return this.FieldValGet("GrossAmountForFinalInvoice");
            }
            set
            {
                this.FieldValSet("GrossAmountForFinalInvoice", value);
            }
        }
        public object IdCountry
        {
            get
            {
                return this.FieldValGet("IdCountry");
            }
            set
            {
                this.FieldValSet("IdCountry", value);
            }
        }

        #endregion

    }

}
