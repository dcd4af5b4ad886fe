using System;
using System.Collections.Generic;
using System.Text;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Generic table of constants.
    /// Fields ID, Nr and Lettering are mandatory.
    /// </summary>
    public class Constants : ZallaFen.TableHandlerDb
    {
        #region Constants

        /// <summary>
        /// Grouping codes stored in tblConstants; changing one orphans rows already saved under the
        /// old code, because the code is also the prefix of each record's ID.
        /// </summary>
        public const string cTypeAttentionTo = "ATT";
        public const string cTypeDeliveryTerms = "DELIVERY";
        public const string cTypeMeasures = "MEASURE";
        public const string cTypePaymentTerms = "PAYMENT";
        public const string cTypeTextBlock = "TEXTBLOCK";
        public const string cTypeSalutation = "SALUT";
        public const string cTypeArticlesSurcharges = "ARTSURCHARGE";
        public const string cTypeArticleClassification = "ARTCLASS";
        public const string cTypeMaterials = "MATERIALS";
        public const string cTypeAppointmentClassification = "APPCLASS";
        public const string cTypeStockRoom = "STOCK";
        public const string cTypeWageType = "WAGETYPE";
        public const string cTypeFormula = "FORMULA";
        public const string cTypeObject = "OBJECTTYPE";
        public const string cTypeMainObject = "MOBJECTTYPE";
        public const string cTypeDocsFreeSpec = "FREEDOCSPEC";
        public const string cTypeDocsDetailsField = "DOCSDETFLD";
        public const string cTypeDocsInvoiceGroupField = "DOCSINGFLD";
        public const string cTypeCostCenter = "COSTCENTER";
        /// <summary>
        /// The identifier is spelled Appleation, but the stored value is APPELATION, and
        /// TypeAppelation below returns this constant.
        /// </summary>
        public const string cTypeAppleation = "APPELATION";
        public const string cTypeDriverLog = "DRIVER";
        public const string cTypeCarClass = "CARTYPE";
        public const string cTypeRepresentative = "REPRES";
        public const string cTypeAccounting = "ACCOUNT";
        public const string cTypeAddress = "ADRCLASS";
        public const string cTypeAddressFree = "ADRFREECLASS";
        public const string cTypeAddressContacts = "ADRCONTACTCLASS";
        public const string cTypeKindOfWork = "WORK";
        public const string cTypeInstrument = "INSTRUMENT";
        public const string cTypeRoom = "ROOM";
        public const string cTypeInstrumentStatus = "INSTATUS";
        public const string cTypeRoomStatus = "ROOMSTATUS";
        /// <summary>
        /// The constant is spelled Adress, while the property TypeAddressHistory returns it under
        /// the other spelling.
        /// </summary>
        public const string cTypeAdressHistory = "ADDHISTTYPE";
        public const string cTypePrivacyDocumentation = "PRIVDOC";
        public const string cTypePrivacyContract = "PRIVCONTRACT";
        public const string cTypePrivacyPersonGroups = "PRIVPERSONGRP";
        public const string cTypePrivacyDataRecipient = "PRIVDATARCP";
        public const string cTypePrivacyPermission = "PRIVPERM";
        public const string cTypeDMSState = "DMSSTATE";
        public const string cTypeComplaintState = "COMPSTATE";
        public const string cTypeComplaintType = "COMPTYPE";
        public const string cTypeComplaintResult = "COMPRESULT";
        /// <summary>
        /// The value is a grouping key like the others; the name alone tells nothing more about how
        /// the group is used.
        /// </summary>
        public const string cTypeOpenAIPrompt = "OPENAIPROMPT";

        #endregion

        #region Subclasses
        #endregion

        #region Variables
        /// <summary>
        /// Contains the old primary Key of the record.
        /// </summary>
        private string msIdOld;
        #endregion

        #region Contructors

        /// <summary>
        /// Constructor: Initializes the main key.
        /// </summary>
        /// <param name="conDb">Connection to database.</param>
        public Constants(System.Data.IDbConnection conDb)
            : base(conDb)
        {
            // Both constructors share Init so the table name is set the same way with or without a
            // transaction.
            Init();
        }

        /// <summary>
        /// Constructor: Initializes the main key.
        /// </summary>
        /// <param name="conDb">Connection to database.</param>
        /// <param name="transaction">Transaktion.</param>
        public Constants(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }
        #endregion

        #region Initialization of the table

        /// <summary>
        /// Binds the handler to tblConstants; ID is built from Grouping and Nr by GenerateID, not
        /// entered directly.
        /// </summary>
        private void Init()
        {
            Init("tblConstants");
        }
        #endregion

        #region Properties

        public object Details
        {
            get { return this.FieldValGet("Details"); }
            set { this.FieldValSet("Details", value); }
        }
        /// <summary>
        /// Read-only because Update always rebuilds ID from Grouping and Nr.
        /// </summary>
        public object ID
        {
            get { return this.FieldValGet("ID"); }
        }
        public object Nr
        {
            get { return this.FieldValGet("Nr"); }
            set { this.FieldValSet("Nr", value); }
        }
        public object Lettering
        {
            get { return this.FieldValGet("Lettering"); }
            set { this.FieldValSet("Lettering", value); }
        }
        public object Grouping
        {
            get { return this.FieldValGet("Grouping"); }
            set { this.FieldValSet("Grouping", value); }
        }
        /// <summary>
        /// Hard-coded type accounting.
        /// </summary>
        public string TypeAccounting
        {
            get { return cTypeAccounting; }
        }
        /// <summary>
        /// Hard-coded type privacy documentation.
        /// </summary>
        public string TypePrivacyDocumentation
        {
            get { return cTypePrivacyDocumentation; }
        }
        /// <summary>
        /// Hard-coded type privacy contract.
        /// </summary>
        public string TypePrivacyContract
        {
            get { return cTypePrivacyContract; }
        }

        /// <summary>
        /// Hard-coded type DMS state.
        /// </summary>
        public string TypeDMSState
        {
            get { return cTypeDMSState; }
        }


        /// <summary>
        /// Hard-coded type privacy person groups.
        /// </summary>
        public string TypePrivacyPersonGroups
        {
            get { return cTypePrivacyPersonGroups; }
        }

        /// <summary>
        /// Hard-coded type OpenAI prompt.
        /// </summary>
        public string TypeOpenAIPrompt
        {
            get { return cTypeOpenAIPrompt; }
        }

        /// <summary>
        /// Hard-coded type privacy data recipient.
        /// </summary>
        public string TypePrivacyDataRecipient
        {
            get { return cTypePrivacyDataRecipient; }
        }
        /// <summary>
        /// Hard-coded type privacy permissions.
        /// </summary>
        public string TypePrivacyPermission
        {
            get { return cTypePrivacyPermission; }
        }
        /// <summary>
        /// Hard-coded type object.
        /// </summary>
        public string TypeObject
        {
            get { return cTypeObject; }
        }
        /// <summary>
        /// Hard-coded type complaint state.
        /// </summary>
        public string TypeComplaintState
        {
            get { return cTypeComplaintState; }
        }
        /// <summary>
        /// Hard-coded type complaint type.
        /// </summary>
        public string TypeComplaintType
        {
            get { return cTypeComplaintType; }
        }
        /// <summary>
        /// Hard-coded type complaint result.
        /// </summary>
        public string TypeComplaintResult
        {
            get { return cTypeComplaintResult; }
        }

        /// <summary>
        /// Hard-coded type mainobject.
        /// </summary>
        public string TypeMainObject
        {
            get { return cTypeMainObject; }
        }
        /// <summary>
        /// Hard-coded type textblock.
        /// </summary>
        public string TypeTextBlock
        {
            get { return cTypeTextBlock; }
        }
        /// <summary>
        /// Hard-coded type instrument.
        /// </summary>
        public string TypeInstrument
        {
            get { return cTypeInstrument; }
        }
        /// <summary>
        /// Hard-coded type address history.
        /// </summary>
        public string TypeAddressHistory
        {
            get { return cTypeAdressHistory; }
        }
        /// <summary>
        /// Hard-coded type room.
        /// </summary>
        public string TypeRoom
        {
            get { return cTypeRoom; }
        }
        /// <summary>
        /// Hard-coded type instrument status.
        /// </summary>
        public string TypeInstrumentStatus
        {
            get { return cTypeInstrumentStatus; }
        }
        /// <summary>
        /// Hard-coded type room status.
        /// </summary>
        public string TypeRoomStatus
        {
            get { return cTypeRoomStatus; }
        }
        /// <summary>
        /// Hard-coded type appelation.
        /// </summary>
        public string TypeAppelation
        {
            get { return cTypeAppleation; }
        }

        /// <summary>
        /// Hard-coded type kind of work.
        /// </summary>
        public string TypeKindOfWork
        {
            get { return cTypeKindOfWork; }
        }

        /// <summary>
        /// Type of address classification.
        /// </summary>
        public string TypeAdressClassification
        {
            get { return cTypeAddress; }
        }
        /// <summary>
        /// Type of free address classification.
        /// </summary>
        public string TypeFreeAdressClassification
        {
            get { return cTypeAddressFree; }
        }
        /// <summary>
        /// Type of address contact person classification.
        /// </summary>
        public string TypeAdressContactClassification
        {
            get { return cTypeAddressContacts; }
        }
        /// <summary>
        /// Type of free spec colums documents.
        /// </summary>
        public string TypeFreeDocsSpecification
        {
            get { return cTypeDocsFreeSpec; }
        }
        /// <summary>
        /// Type of appointment classification.
        /// </summary>
        public string TypeAppointmentClassification
        {
            get { return cTypeAppointmentClassification; }
        }
        /// <summary>
        /// Type of attention to.
        /// </summary>
        public string TypeAttentionTo
        {
            get { return cTypeAttentionTo; }
        }
        /// <summary>
        /// Type of article classification.
        /// </summary>
        public string TypeArticleClassification
        {
            get { return cTypeArticleClassification; }
        }
        /// <summary>
        /// Type of formula
        /// </summary>
        public string TypeFormula
        {
            get { return cTypeFormula; }
        }
        /// <summary>
        /// Type of car classification.
        /// </summary>
        public string TypeCarClassification
        {
            get { return cTypeCarClass; }
        }
        public string TypeCostCenter
        {
            get { return cTypeCostCenter; }
        }
        /// <summary>
        /// Type of meeting rooms.
        /// </summary>
        public string TypeMeetingRooms
        {
            // Returned as a literal; there is no cType constant for this group, so a search of the
            // constants will not find it.
            get { return "MEETROOM"; }
        }
        /// <summary>
        /// Type of driver log classification.
        /// </summary>
        public string TypeDriverLog
        {
            get { return cTypeDriverLog; }
        }
        public string TypeDepartment
        {
            // Returned as a literal with no matching cType constant.
            get { return "DEPART"; }
        }
        /// <summary>
        /// Type of measures.
        /// </summary>
        public string TypeMeasures
        {
            get { return cTypeMeasures; }
        }
        /// <summary>
        /// Type of materials.
        /// </summary>
        public string TypeMaterials
        {
            get { return cTypeMaterials; }
        }
        /// <summary>
        /// Type of payment terms.
        /// </summary>
        public string TypePaymentTerms
        {
            get { return cTypePaymentTerms; }
        }
        /// <summary>
        /// Type of salutation.
        /// </summary>
        public string TypeSalutation
        {
            get { return cTypeSalutation; }
        }
        public string TypeService
        {
            // Returned as a literal with no matching cType constant.
            get { return "SERVICE"; }
        }
        /// <summary>
        /// Type of stockrooms.
        /// </summary>
        public string TypeStockRooms
        {
            get { return cTypeStockRoom; }
        }
        /// <summary>
        /// Type of delivery terms.
        /// </summary>
        public string TypeDeliveryTerms
        {
            get { return cTypeDeliveryTerms; }
        }
        /// <summary>
        /// Type of representative.
        /// </summary>
        public string TypeRepresentative
        {
            get { return cTypeRepresentative; }
        }
        /// <summary>
        /// Type of document details position fields.
        /// </summary>
        public string TypeDocsDetailsPositionField
        {
            get { return cTypeDocsDetailsField; }
        }
        /// <summary>
        /// Type of document invoice group field.
        /// </summary>
        public string TypeDocsInvoiceGroupField
        {
            get { return cTypeDocsInvoiceGroupField; }
        }
        /// <summary>
        /// Type of wage.
        /// </summary>
        public string TypeWage
        {
            get { return cTypeWageType; }
        }
        #endregion

        #region Add-on methods
        /// <summary>
        /// Prepares for a change process for an existing record.
        /// </summary>
        public override void Edit()
        {
            // The ID is captured only after base.Edit, so it reflects the record as loaded before
            // any field is changed.
            base.Edit();
            //Old primary key
            this.msIdOld = base.FieldValGet("ID").ToString();
        }

        /// <summary>
        /// Fills List Boxes and Combo Boxes.
        /// </summary>
        /// <param name="Grouping">Value of Grouping.</param>
        /// <param name="ctlX">Combo Box.</param>
        public void FillListControl(string Grouping, System.Windows.Forms.Control ctlX)
        {
            // Leaves the emptyItem slot at false; with a string parameter, the overload chosen is
            // the one with the bool useItemsAdd.
            FillListControl(Grouping, ctlX, false);

        }

        /// <summary>
        /// Fills List Boxes and Combo Boxes.
        /// </summary>
        /// <param name="Grouping">Value of Grouping.</param>
        /// <param name="ctlX">Combo Box.</param>
        /// <param name="emptyItem">Optional. Item for empty selection. Only for system controls.</param>
        public void FillListControl(string Grouping, System.Windows.Forms.Control ctlX, string emptyItem)
        {
            this.FillListControl(Grouping, ctlX, emptyItem, false);
        }

        /// <summary>
        /// Fills List Boxes and Combo Boxes.
        /// Does not overwrite the existing items.
        /// </summary>
        /// <param name="Grouping">Value of Grouping.</param>
        /// <param name="ctlX">Combo Box.</param>
        /// <param name="useItemsAdd">Use the method Items.Add to fill, not DataBinding.</param>
        public void FillListControl(string Grouping, System.Windows.Forms.Control ctlX, bool useItemsAdd)
        {
            FillListControl(Grouping, ctlX, null, useItemsAdd);
        }

        /// <summary>
        /// Returns a data table with the given grouping.
        /// </summary>
        /// <param name="Grouping">Grouping value.</param>
        /// <returns></returns>
        public System.Data.DataTable GetDataTable(string Grouping)
        {
            // Created outside the try so the catch can still return its first table.
            System.Data.DataSet dsDataSet = new System.Data.DataSet();
            string strSql;
            try
            {
                //Query: Nr, Description
                strSql = "SELECT ID, " + ZallaFen.DataHandler.EscapeSqlField("Grouping", mDatabaseType) + ", Nr, Lettering, Details, ";
                // Description joins Nr and Lettering, for example Nr 5 with Lettering "Cash" gives
                // "5 - Cash"; a null Lettering gives "5 - ".
                switch (mDatabaseType)
                {
                    case ZallaFen.DataHandler.SupportedDatabases.MSAccess:
                        {
                            // Access has no ISNULL or CONCAT in this form, so IIF and CSTR are
                            // used.
                            strSql += "CSTR(Nr) + ' - ' + IIF(Lettering IS NULL, '', Lettering) AS Description";
                            break;
                        }
                    case ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case ZallaFen.DataHandler.SupportedDatabases.SqlAzure:
                        {
                            // A null Lettering would make the whole sum null in SQL Server, so it
                            // is replaced by an empty string.
                            strSql += "CAST(Nr AS nvarchar) + ' - ' + ISNULL(Lettering, '') AS Description";
                            break;
                        }
                    default:
                        {
                            // Every other database uses CONCAT and IFNULL, which assumes a
                            // MySQL-like dialect.
                            strSql += "CONCAT(CAST(Nr AS char), ' - ', IFNULL(Lettering, '')) AS Description";
                            break;

                        }
                }
                strSql +=
                    " FROM " + this.Tablename
                    + " WHERE " + ZallaFen.DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " = " + ZallaFen.DataHandler.CSqlString(Grouping, mDatabaseType)
                    + " ORDER BY Nr ASC";

                System.Data.IDataAdapter dapData = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                dapData.Fill(dsDataSet);
                // Rows are sorted by Nr, and the ID is not used for ordering.
                return dsDataSet.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
                // If the query fails before Fill adds a table, Tables[0] raises a new exception
                // from the catch block.
                return dsDataSet.Tables[0];
            }
        }

        /// <summary>
        /// Returns a data table for a given grouping for list and combo boxes.
        /// </summary>
        /// <param name="Grouping">Grouping value</param>
        /// <param name="DisplayMember">Display member attribute name, e.g. lettering.</param>
        /// <param name="ValueMember">Value member attribute name, e.g. ID.</param>
        /// <returns>DataTable.</returns>
        public System.Data.DataTable GetDataTable(string Grouping, string DisplayMember, string ValueMember)
        {
            // Created outside the try so the catch can still return its first table.
            System.Data.DataSet dsDataSet = new System.Data.DataSet();
            string strSql;
            try
            {
                //Query: Nr, Lettering
                strSql = "SELECT Nr AS " + ZallaFen.DataHandler.EscapeSqlField(ValueMember, mDatabaseType) + ", Lettering AS " + ZallaFen.DataHandler.EscapeSqlField(DisplayMember, mDatabaseType);
                strSql +=
                    " FROM " + this.Tablename
                    + " WHERE " + ZallaFen.DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " = " + ZallaFen.DataHandler.CSqlString(Grouping, mDatabaseType)
                    + " ORDER BY Nr ASC";
                System.Data.IDataAdapter dapData = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                dapData.Fill(dsDataSet);
                return dsDataSet.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
                return dsDataSet.Tables[0];
            }
        }

        /// <summary>
        /// Fills List and Combo Boxes.
        /// </summary>
        /// <param name="Grouping">Value of Grouping.</param>
        /// <param name="ctlX">Combo Box.</param>
        /// <param name="emptyItem">Optional. Item for empty selection. Only for system controls.</param>
        /// <param name="useItemsAdd">Use the method Items.Add to fill, not DataBinding.</param>
        public void FillListControl(string Grouping, System.Windows.Forms.Control ctlX, string emptyItem, bool useItemsAdd)
        {
            try
            {
                // Runs the query once; both the display and value columns come from the same
                // table.
                System.Data.DataTable dtbTable = GetDataTable(Grouping);
                string strDisplayMember = "";
                // Combo-type controls show only Lettering; list-type controls show the combined
                // "Nr - Lettering" Description.
                switch (ctlX.GetType().Name)
                {
                    case "ComboBox":
                    case "SDComboBox":
                    case "ComboBoxEdit":
                    case "SDCombiBox":
                        {
                            strDisplayMember = "Lettering";
                            break;
                        }
                    case "ListBoxControl":
                    case "CheckedListBoxControl":
                    case "ListBox":
                    case "SDListBox":
                    case "CheckedListBox":
                        {
                            strDisplayMember = "Description";
                            break;
                        }
                }
                // An unknown control type leaves strDisplayMember empty, and the result then
                // depends on how ListControlFill handles an empty display member.
                ZallaFen.ScreenHandler.ListControlFill(ctlX, dtbTable, strDisplayMember, "Nr", useItemsAdd, emptyItem);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }

        /// <summary>
        /// Generate the ID for a given grouping and number.
        /// </summary>
        /// <param name="Grouping">Grouping of the record.</param>
        /// <param name="Nr">Number of the record.</param>
        /// <returns>ID of the record.</returns>
        public string GenerateID(string Grouping, int Nr)
        {
            // Nr is padded to four digits, for example Grouping "PAYMENT" and Nr 7 give
            // "PAYMENT_0007"; Nr 12345 keeps all five digits.
            return string.Format(Grouping.ToString() + "_{0:0000}", System.Convert.ToInt32(Nr));
        }

        /// <summary>
        /// Reads the record with the given grouping and number.
        /// </summary>
        /// <param name="Grouping">Grouping of the record.</param>
        /// <param name="Nr">Number of the record.</param>
        /// <param name="iOnEx">On exception.</param>
        /// <returns></returns>
        public bool Read(string Grouping, int Nr, ZallaFen.ExHandler.enuExHandling iOnEx)
        {
            // Saves the current ID before reading, so Update can later detect a key change against
            // the record loaded before.
            object objID = FieldValGet("ID");
            if (objID != null)
            {
                this.msIdOld = objID.ToString();
            }
            else
            {
                this.msIdOld = "";
            }
            // Reads by generated ID, so Grouping must be spelled exactly as when the record was
            // stored.
            return base.Read(this.GenerateID(Grouping, Nr), iOnEx);
        }
        #endregion

        #region Update

        /// <summary>
        /// Writes a record to the table.
        /// </summary>
        public override void Update()
        {
            try
            {
                // ID is always derived from Grouping and Nr; both must be set before Update or the
                // conversion fails.
                string strID = GenerateID(Grouping.ToString(), System.Convert.ToInt32(Nr));
                base.FieldValSet("ID", strID);

                // An empty command means nothing is to be written, so the key check and execution
                // are skipped.
                string strCommand = base.SqlCommand;
                if (strCommand != "")
                {
                    //Primary key must not change in edit mode
                    if ((this.EditMode != ZallaFen.TableHandler.enuEditModes.EditModeAdd) && (strID != this.msIdOld))
                    {
                        _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.KeyNoChange);
                    }

                    this.Command.CommandText = strCommand;
                    this.Command.ExecuteNonQuery();
                    //Edit-Mode
                    this._iEditMode = ZallaFen.TableHandler.enuEditModes.EditModeUpdate;
                    this.msIdOld = strID;
                }
            }
            catch (Exception ex)
            {
                // Write failures are treated as critical, unlike the list methods, which use the
                // plain Exception level.
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                //Cleanup
                CommandClear();
            }

        }
        #endregion

        #region Static string replacements
        /// <summary>
        /// Replace variables for contact.
        /// </summary>
        /// <param name="Phrase">Phrase with variables.</param>
        /// <param name="Title">Title of the contact person.</param>
        /// <param name="Forename">Forename of the contact person.</param>
        /// <param name="Surname">Surname of the contact person.</param>
        /// <returns>New phrase.</returns>
        public static string ReplaceVarsContact(string Phrase, string Title, string Forename, string Surname)
        {
            // Errors are swallowed and an empty string is returned, so a null Phrase or name gives
            // "" rather than an exception.
            string strPhrase = "";
            try
            {
                string strFullName = "";

                //firstname, surname
                if (Title == "")
                {
                    strFullName = Forename;
                }
                else
                {
                    strFullName = Title + " " + Forename;
                }
                //surname
                if (strFullName == "")
                {
                    strFullName = Surname;
                }
                else
                {
                    strFullName = strFullName + " " + Surname;
                }

                //title, surname
                string strSalutation = "";
                if (Title == "")
                {
                    strSalutation = Surname;
                }
                else
                {
                    strSalutation = Title + " " + Surname;
                }
                // The order matters: {Titel} is replaced before {Titel+Name}, but since "{Titel}"
                // includes the closing brace it does not touch the combined placeholders.
                strPhrase = Phrase.Replace("{Vorname}", Forename);
                strPhrase = strPhrase.Replace("{Name}", Surname);
                strPhrase = strPhrase.Replace("{Titel}", Title);
                strPhrase = strPhrase.Replace("{Titel+Name}", strSalutation);
                strPhrase = strPhrase.Replace("{Titel+Vorname+Name}", strFullName);
            }
            catch
            {

            }
            return strPhrase;
        }

        /// <summary>
        /// Replace variables for payment.
        /// </summary>
        /// <param name="TermsOfPayment">Phrase with variables.</param>
        /// <param name="PayDays">Payment net days.</param>
        /// <param name="PayDiscDays">Payment discount days.</param>
        /// <param name="PayDisc">Discount percentage.</param>
        /// <param name="DocDate">Document date.</param>
        /// <param name="PayDiscVal">Payment discount value.</param>
        /// <returns>New phrase.</returns>
        public static string ReplaceVarsPayment(string TermsOfPayment, int PayDays, int PayDiscDays, float PayDisc,
            DateTime DocDate, double PayDiscVal)
        {
            // Errors are swallowed after partial replacement, so the caller gets whatever
            // replacements happened before the failure.
            System.Text.StringBuilder strPhrase = new StringBuilder(TermsOfPayment);
            try
            {
                //Net days
                strPhrase.Replace("{Nettotage}", PayDays.ToString());
                //Discount days
                strPhrase.Replace("{Skontotage}", PayDiscDays.ToString());
                //Discount percentage
                strPhrase.Replace("{Skonto%}", ZallaFen.DataHandler.FormatValue(PayDisc, "0.0"));
                //Net till date
                strPhrase.Replace("{Nettoziel}", ZallaFen.DataHandler.FormatValue(DocDate.AddDays(Convert.ToDouble(PayDays)),
                    ZallaFen.DataTypes.enuPeldaTix.TypeDate));
                //Discount till date
                strPhrase.Replace("{Skontoziel}", ZallaFen.DataHandler.FormatValue(DocDate.AddDays(Convert.ToDouble(PayDiscDays)),
                    ZallaFen.DataTypes.enuPeldaTix.TypeDate));
                //Discount amount
                strPhrase.Replace("{Skontowert}", ZallaFen.DataHandler.FormatValue(PayDiscVal,
                    ZallaFen.DataTypes.enuPeldaTix.TypeDecimal));
                // Gross amount is the discount value times 100 divided by the percent, then the
                // discount is taken off, for example 3 at 2 % gives 150, and 150 minus 3 gives
                // 147.
                double PayDiscVal1 = ZallaFen.DataHandler.NegateValue(PayDiscVal * 100 / (ZallaFen.DataHandler.CDouble(PayDisc))) *
                    ZallaFen.DataHandler.CDouble(-1);
                //Real discount amount
                PayDiscVal1 = PayDiscVal1 - PayDiscVal;
                //Payment amount with discount
                strPhrase.Replace("{Skontozahlungswert}", ZallaFen.DataHandler.FormatValue(PayDiscVal1,
                    ZallaFen.DataTypes.enuPeldaTix.TypeDecimal));
            }
            catch
            {
            }
            return strPhrase.ToString();
        }

        /// <summary>
        /// Replace variables for position field.
        /// </summary>
        /// <param name="lettering">Lettering of the position field.</param>
        /// <param name="clsDocs">Object containing all required items.</param>
        /// <returns>Replaced phrase.</returns>
        public static string ReplaceVarsPositionField(string lettering, DocsMerchandise_Details clsDocs)
        {
            return ReplaceVarsPositionField(lettering, clsDocs.ParamString);
        }

        /// <summary>
        /// Replace variables for documents position field.
        /// </summary>
        /// <param name="lettering">Lettering of the suchage.</param>
        /// <param name="clsDocs">Object containing all required items.</param>
        /// <returns>Replaced phrase.</returns>
        public static string ReplaceVarsPositionField(string lettering, ZallaFen.ParamString clsDocs)
        {
            // Any {Name} placeholder is looked up by name in the parameter string, so new
            // placeholders need no code change here.
            System.Text.StringBuilder strLettering = new StringBuilder(lettering);
            try
            {
                //Allowed variables
                string regexString = @"\{(.*?)\}";
                // The matches come from the original text, so values inserted during replacement
                // are never scanned again.
                System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(lettering, regexString);
                //Find variables
                string temp;
                foreach (System.Text.RegularExpressions.Match match in matches)
                {
                    //Find variables
                    temp = ZallaFen.DataHandler.CString(clsDocs.GetValue(match.Value.Replace("{", "").Replace("}", "")));
                    // A value that reads as "NULL" in any case is treated as missing and removes
                    // the placeholder.
                    if (temp.ToUpper() != "NULL")
                    {
                        // Replaces every occurrence at once, so repeated matches of the same
                        // placeholder later find nothing to replace.
                        strLettering.Replace(match.Value, temp);
                    }
                    else
                    {
                        //If no value set: empty string
                        strLettering.Replace(match.Value, "");
                    }
                }
            }
            catch
            {
            }
            return strLettering.ToString();
        }

        /// <summary>
        /// Replace variables for suchage.
        /// </summary>
        /// <param name="lettering">Lettering of the suchage.</param>
        /// <param name="quantity">Quantity.</param>
        /// <param name="netPrice">Net price.</param>
        /// <param name="grossPrice">Gross price.</param>
        /// <param name="priceUnit">Price unit.</param>
        /// <param name="materialWeightKg">Material weight in kg.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="lenghtmm">Length of the article in mm.</param>
        /// <param name="widthmm">Width of the article in mm.</param>
        /// <param name="heightmm">Height of the article in mm.</param>
        /// <returns>Replaces phrase.</returns>
        public static string ReplaceVarsSurcharge(string lettering, float quantity, double netPrice, double grossPrice,
            uint priceUnit, float materialWeightKg, double amount, double lenghtmm, double widthmm, double heightmm)
        {
            // All numbers use three decimals with the current culture's decimal separator, for
            // example 2.5 gives "2.500" in an English culture.
            System.Text.StringBuilder strLettering = new StringBuilder(lettering);
            try
            {
                string strFormat = "0.000";
                //Quantity
                strLettering.Replace("{Menge}", quantity.ToString(strFormat));
                //Net price
                strLettering.Replace("{Listenpreis}", netPrice.ToString(strFormat));
                //Gross price
                strLettering.Replace("{Verkaufspreis}", grossPrice.ToString(strFormat));
                //Purchase price
                strLettering.Replace("{Einkaufspreis}", grossPrice.ToString(strFormat));
                //Length
                strLettering.Replace("{Länge}", lenghtmm.ToString(strFormat));
                //Width
                strLettering.Replace("{Breite}", widthmm.ToString(strFormat));
                //Height
                strLettering.Replace("{Höhe}", heightmm.ToString(strFormat));
                //Price unit
                strLettering.Replace("{Preiseinheit}", priceUnit.ToString());
                //Weights
                strLettering.Replace("{Gewicht}", materialWeightKg.ToString(strFormat));
                //Amount
                strLettering.Replace("{Betrag}", amount.ToString(strFormat));
                //Alternative
                strLettering.Replace("{Stücklistenaufschlag}", amount.ToString(strFormat));
            }
            catch
            {
            }
            return strLettering.ToString();
        }

        /// <summary>
        /// Replace variables for suchage.
        /// </summary>
        /// <param name="lettering">Lettering of the suchage.</param>
        /// <param name="quantity">Quantity.</param>
        /// <param name="netPrice">Net price.</param>
        /// <param name="grossPrice">Gross price.</param>
        /// <param name="priceUnit">Price unit.</param>
        /// <param name="materialWeightKg">Material weight in kg.</param>
        /// <param name="amount">Amount.</param>
        /// <returns>Replaces phrase.</returns>
        public static string ReplaceVarsSurcharge(string lettering, float quantity, double netPrice, double grossPrice,
            uint priceUnit, float materialWeightKg, double amount)
        {
            // Without dimensions, length, width and height are replaced by 0.000.
            return ReplaceVarsSurcharge(lettering, quantity, netPrice, grossPrice, priceUnit, materialWeightKg, amount, 0, 0, 0);
        }
        #endregion
    }
}
