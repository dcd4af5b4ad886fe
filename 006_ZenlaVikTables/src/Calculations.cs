/*
 * Manages one calculation header of tblCalculations at a time, keyed by company, document type and
 * number, together with its lines, which are reached through Details and queried with the same
 * SqlWhere. Child handlers are created on first use and re-bound to this handler's transaction on
 * each access. Add sets the keys with number 0; Update then reads the address, resets the status
 * flags, takes the next free number from DocsIds through SqlCommand and records it with
 * PrepareNextId. SalesPrice combines line sums with the header percentages, and Copy, ConvertTo
 * and Delete commit or roll back only transactions they opened themselves.
 */
namespace ZenlaVik.Tables
{
    
    #region Using directives

    using System;
    using System.Data;
    using System.Windows.Forms;


    using ZallaFen;
    using ZallaFen.DBConnection;
    using static ZallaFen.DataTypes;
    using static ZallaFen.ExHandler;

    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Views.BandedGrid;
    using DevExpress.XtraGrid.Columns;

    #endregion

    #region Calculations

    /// <summary>
    /// Holds the loaded header in the field array it inherits, while the mi fields keep company and
    /// type even when no record is loaded; SqlWhere, Locate, WeightList, Structure and TargetDocs
    /// build their filters from these in-memory ids rather than from the stored key fields.
    /// </summary>
    public class Calculations : TableHandlerDb
    {
        
        #region Definitions

        /// <summary>
        /// Set by the constructors and by the IdCompany setter, even when the record itself isn't
        /// updateable; Add writes it into the key field of a new record.
        /// </summary>
        public int miIdCompany;
        /// <summary>
        /// Selects the menu id in Init and the template name in TemplateType, and is the value
        /// IdDocType returns while no record is loaded; the IdDocType setter changes only this
        /// value, never the stored field.
        /// </summary>
        public int miIdDocType;
        public int miIdDocSpec;

        #region Child-Table-Handler-Classes

        /// <summary>
        /// Each child handler is created by its property below on first access and then reused,
        /// sharing this handler's connection.
        /// </summary>
        private Adress mclsAdress;
        private Calculations_Details mclsDetails;
        private DocsIds mclsDocsIds;
        private Employees mclsEmployees;
        private Countries mclsCountries;

        #endregion

        // =================================================================
        #endregion
        #region Constructor/Destructor

        // =================================================================
        public Calculations(IDbConnection conDb, int IdCompany, int IdDocType) : base(conDb)
        {
            // The ids must be stored before Init runs, because Init chooses the menu id from
            // miIdDocType.
            miIdCompany = IdCompany;
            miIdDocType = IdDocType;
            Init();
        }

        // =================================================================
        public Calculations(IDbConnection conDb, IDbTransaction transaction, int IdCompany, int IdDocType) : base(conDb, transaction)
        {
            // Same as the other constructor, but the handler starts inside the caller's
            // transaction, so Update, Copy, ConvertTo and Delete join it instead of opening,
            // committing and releasing one of their own.
            miIdCompany = IdCompany;
            miIdDocType = IdDocType;
            Init();
        }
        #endregion
        // =================================================================
        private void Init()
        {
            // The field lookups below run after this call, against the field array of
            // tblCalculations; document types other than 3 and 5 leave msMenuId as it is.
            Init("tblCalculations");
            switch (miIdDocType)
            {
                case 3:
                    msMenuId = "mnuManufacturing_CalcOrder";
                    break;
                case 5:
                    msMenuId = "mnuSale_Calc";
                    break;
            }

            // Flagging IdCompany, IdDocType and IdDoc as primary keys is what makes Copy and
            // ConvertTo skip them when they copy the other header fields, so the new document
            // keeps the keys its own Add set.
            int iIdx = FieldIndex("IdCompany");
            _arrFields[iIdx].PrimaryKey = true;
            iIdx = FieldIndex("IdDocType");
            _arrFields[iIdx].PrimaryKey = true;
            iIdx = FieldIndex("IdDoc");
            _arrFields[iIdx].PrimaryKey = true;
        }
        #region Child-Table-Handlers

        // =================================================================
        public Adress Adress
        {
            get
            {
                // Created on first access; on later ones only the transaction is refreshed, so
                // address reads run inside whatever transaction this handler holds at that moment,
                // including one opened by Update.
                if (mclsAdress == null)
                {
                    mclsAdress = new Adress(_conDb, Transaction);
                }
                else
                {
                    mclsAdress.Transaction = Transaction;
                }
                return mclsAdress;
            }
        }
        // =================================================================
        public Countries Countries
        {
            get
            {
                // Same lazy creation and transaction refresh as Adress; DeliveryCountry reads
                // through it.
                if (mclsCountries == null)
                {
                    mclsCountries = new Countries(_conDb, Transaction);
                }
                else
                {
                    mclsCountries.Transaction = Transaction;
                }
                return mclsCountries;
            }
        }
        // =================================================================
        public Calculations_Details Details
        {
            get
            {
                // Besides the lazy creation, every access stamps the current company, type and
                // document number on the line handler, so it always addresses the lines of the
                // record loaded now, and a number assigned by Update appears on the next access.
                if (mclsDetails == null)
                {
                    mclsDetails = new Calculations_Details(_conDb, Transaction);
                }
                else
                {
                    mclsDetails.Transaction = Transaction;
                }
                mclsDetails.IdCompany = miIdCompany;
                mclsDetails.IdDocType = miIdDocType;
                // In add mode this is still 0 until Update has assigned the real number through
                // SqlCommand.
                mclsDetails.IdDoc = Convert.ToInt32(IdDoc);
                return mclsDetails;
            }
        }
        // =================================================================
        public DocsIds DocsIds
        {
            get
            {
                // SqlCommand fetches the next number through this handler and PrepareNextId
                // records it, both inside the save's transaction.
                if (mclsDocsIds == null)
                {
                    mclsDocsIds = new DocsIds(_conDb, Transaction);
                }
                else
                {
                    mclsDocsIds.Transaction = Transaction;
                }
                return mclsDocsIds;
            }
        }
        // =================================================================
        public Employees Employees 
		{
			get 
			{
				// Loaded on demand by the Clerk properties, which keep the last employee read and
				// reread only when IdClerk points at a different one.
				if (mclsEmployees == null)
				{
					mclsEmployees = new Employees(_conDb, Transaction);
				}
				else
				{
                    mclsEmployees.Transaction = Transaction;
				}
				return mclsEmployees;
			}
		}
		#endregion
		#region Properties

		// =================================================================
        public object AdditionalRebat
		{ 
			// Stored with the sign Update gives it on every save; SalesPrice grosses the final
			// total up by it as a percentage.
			get{return FieldValGet("AdditionalRebat");} 
			set{FieldValSet("AdditionalRebat",value);}}
        // =================================================================
        public object AdditionalMaterial
        {
            get { return FieldValGet("AdditionalMaterial"); }
            set { FieldValSet("AdditionalMaterial", value); }
        }
        // =================================================================
        public object AdditionalMaterialPc
        {
            // Percentage passed to Routines.CalcDiscountSupplement together with the purchase sum
            // of non-merchandise lines in SalesPrice.
            get { return FieldValGet("AdditionalMaterialPc"); }
            set { FieldValSet("AdditionalMaterialPc", value); }
        }
        // =================================================================
        public object OverheadExpensePc
        {
            // Applied in SalesPrice to the material total, after AdditionalMaterial and its
            // percentage have been added.
            get { return FieldValGet("OverheadExpensePc"); }
            set { FieldValSet("OverheadExpensePc", value); }
        }
        // =================================================================
        public object Department1Text
        {
            // SalesPrice multiplies each department's hours by its costing per hour; departments 1
            // to 3 also carry a text, department 4 only rate and hours.
            get { return FieldValGet("Department1Text"); }
            set { FieldValSet("Department1Text", value); }
        }
        // =================================================================
        public object Department1CostingPerHour
        {
            get { return FieldValGet("Department1CostingPerHour"); }
            set { FieldValSet("Department1CostingPerHour", value); }
        }
        // =================================================================
        public object Department1Hours
        {
            get { return FieldValGet("Department1Hours"); }
            set { FieldValSet("Department1Hours", value); }
        }
        // =================================================================
        public object Department2Text
        {
            get { return FieldValGet("Department2Text"); }
            set { FieldValSet("Department2Text", value); }
        }
        // =================================================================
        public object Department2CostingPerHour
        {
            get { return FieldValGet("Department2CostingPerHour"); }
            set { FieldValSet("Department2CostingPerHour", value); }
        }
        // =================================================================
        public object Department2Hours
        {
            get { return FieldValGet("Department2Hours"); }
            set { FieldValSet("Department2Hours", value); }
        }
        // =================================================================
        public object Department3Text
        {
            get { return FieldValGet("Department3Text"); }
            set { FieldValSet("Department3Text", value); }
        }
        // =================================================================
        public object Department3CostingPerHour
        {
            get { return FieldValGet("Department3CostingPerHour"); }
            set { FieldValSet("Department3CostingPerHour", value); }
        }
        // =================================================================
        public object Department3Hours
        {
            get { return FieldValGet("Department3Hours"); }
            set { FieldValSet("Department3Hours", value); }
        }
        // =================================================================
        public object Department4CostingPerHour
        {
            get { return FieldValGet("Department4CostingPerHour"); }
            set { FieldValSet("Department4CostingPerHour", value); }
        }
        // =================================================================
        public object Department4Hours
        {
            get { return FieldValGet("Department4Hours"); }
            set { FieldValSet("Department4Hours", value); }
        }
        // =================================================================
        public object ManufacturingExpensePc
        {
            // Applied in SalesPrice to the department labour sum alone, not to materials or extra
            // expenses.
            get { return FieldValGet("ManufacturingExpensePc"); }
            set { FieldValSet("ManufacturingExpensePc", value); }
        }
        // =================================================================
        public object ExtraExpense1Text
        {
            // Extra expenses 1 to 3 are hours times costing per hour, while ExtraExpense4 is a
            // flat amount that SalesPrice adds unchanged.
            get { return FieldValGet("ExtraExpense1Text"); }
            set { FieldValSet("ExtraExpense1Text", value); }
        }
        // =================================================================
        public object ExtraExpense1CostingPerHour
        {
            get { return FieldValGet("ExtraExpense1CostingPerHour"); }
            set { FieldValSet("ExtraExpense1CostingPerHour", value); }
        }
        // =================================================================
        public object ExtraExpense1Hours
        {
            get { return FieldValGet("ExtraExpense1Hours"); }
            set { FieldValSet("ExtraExpense1Hours", value); }
        }
        // =================================================================
        public object ExtraExpense2Text
        {
            get { return FieldValGet("ExtraExpense2Text"); }
            set { FieldValSet("ExtraExpense2Text", value); }
        }
        // =================================================================
        public object ExtraExpense2CostingPerHour
        {
            get { return FieldValGet("ExtraExpense2CostingPerHour"); }
            set { FieldValSet("ExtraExpense2CostingPerHour", value); }
        }
        // =================================================================
        public object ExtraExpense2Hours
        {
            get { return FieldValGet("ExtraExpense2Hours"); }
            set { FieldValSet("ExtraExpense2Hours", value); }
        }
        // =================================================================
        public object ExtraExpense3Text
        {
            get { return FieldValGet("ExtraExpense3Text"); }
            set { FieldValSet("ExtraExpense3Text", value); }
        }
        // =================================================================
        public object ExtraExpense3CostingPerHour
        {
            get { return FieldValGet("ExtraExpense3CostingPerHour"); }
            set { FieldValSet("ExtraExpense3CostingPerHour", value); }
        }
        // =================================================================
        public object ExtraExpense3Hours
        {
            get { return FieldValGet("ExtraExpense3Hours"); }
            set { FieldValSet("ExtraExpense3Hours", value); }
        }
        // =================================================================
        public object ExtraExpense4Text
        {
            get { return FieldValGet("ExtraExpense4Text"); }
            set { FieldValSet("ExtraExpense4Text", value); }
        }
        // =================================================================
        public object ExtraExpense4
        {
            get { return FieldValGet("ExtraExpense4"); }
            set { FieldValSet("ExtraExpense4", value); }
        }
        // =================================================================
        public object AdministrationPc
        {
            // Administration and distribution percentages are both taken on the same subtotal in
            // SalesPrice, so neither is applied to the other's amount.
            get { return FieldValGet("AdministrationPc"); }
            set { FieldValSet("AdministrationPc", value); }
        }
        // =================================================================
        public object DistributionPc
        {
            get { return FieldValGet("DistributionPc"); }
            set { FieldValSet("DistributionPc", value); }
        }
        // =================================================================
        public object ProfitPc
        {
            // Taken in SalesPrice on the cost total after administration and distribution.
            get { return FieldValGet("ProfitPc"); }
            set { FieldValSet("ProfitPc", value); }
        }
        // =================================================================
        public object AdditionalExpense1Text
        {
            // Additional expenses 1 to 3 are flat amounts, while expense 4 is a percentage of the
            // running total in SalesPrice.
            get { return FieldValGet("AdditionalExpense1Text"); }
            set { FieldValSet("AdditionalExpense1Text", value); }
        }
        // =================================================================
        public object AdditionalExpense1
        {
            get { return FieldValGet("AdditionalExpense1"); }
            set { FieldValSet("AdditionalExpense1", value); }
        }
        // =================================================================
        public object AdditionalExpense2Text
        {
            get { return FieldValGet("AdditionalExpense2Text"); }
            set { FieldValSet("AdditionalExpense2Text", value); }
        }
        // =================================================================
        public object AdditionalExpense2
        {
            get { return FieldValGet("AdditionalExpense2"); }
            set { FieldValSet("AdditionalExpense2", value); }
        }
        // =================================================================
        public object AdditionalExpense3Text
        {
            get { return FieldValGet("AdditionalExpense3Text"); }
            set { FieldValSet("AdditionalExpense3Text", value); }
        }
        // =================================================================
        public object AdditionalExpense3
        {
            get { return FieldValGet("AdditionalExpense3"); }
            set { FieldValSet("AdditionalExpense3", value); }
        }
        // =================================================================
        public object AdditionalExpense4Text
        {
            get { return FieldValGet("AdditionalExpense4Text"); }
            set { FieldValSet("AdditionalExpense4Text", value); }
        }
        // =================================================================
        public object AdditionalExpense4Pc
        {
            get { return FieldValGet("AdditionalExpense4Pc"); }
            set { FieldValSet("AdditionalExpense4Pc", value); }
        }
        // =================================================================
        public object CommissionPc
        {
            // Commission, discount and AdditionalRebat are grossed up in SalesPrice as p × total /
            // (100 − p) instead of being added as a plain percentage of the total.
            get { return FieldValGet("CommissionPc"); }
            set { FieldValSet("CommissionPc", value); }
        }
        // =================================================================
        public object DiscountPc
        {
            get { return FieldValGet("DiscountPc"); }
            set { FieldValSet("DiscountPc", value); }
        }
        // =================================================================
        public object MerchandiseArticlesPc
        {
            // Applied only to the purchase sum of merchandise lines, which SalesPrice keeps
            // outside the overhead, labour, administration and profit chain.
            get { return FieldValGet("MerchandiseArticlesPc"); }
            set { FieldValSet("MerchandiseArticlesPc", value); }
        }
        // =================================================================
        public bool HasGroups
		{
			get
			{
				// A failed count is ignored and reports false.
				bool bOut = false;
				try 
				{
                    // Returns true when the calculation has at least one line of type 'T'.
                    Command.CommandText = "SELECT Count(*) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType='T'";
					if (Convert.ToInt32(Command.ExecuteScalar()) > 0)
					{
						bOut = true;
					}
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
				}
				return bOut;
			}
		}
        // =================================================================
        public int MaxGroupIndent
		{
			get
			{
				int iOut = 0;
				try 
				{
                    // With no 'T' line the MAX is NULL, Convert.ToInt32 of DBNull throws, and the
                    // ignored exception leaves the result at 0; a query error also gives 0.
                    Command.CommandText = "SELECT Max(Indent) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType='T'";
                    iOut = Convert.ToInt32(Command.ExecuteScalar());
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
				}
				return iOut;
			}
		}
        // =================================================================
        public int MaxIndent
        {
            get
            {
                int iOut = 0;
                try
                {
                    // Same as MaxGroupIndent, but over lines of every type.
                    Command.CommandText = "SELECT Max(Indent) FROM " + Details.Tablename + " " + SqlWhere;
                    iOut = Convert.ToInt32(Command.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                }
                return iOut;
            }
        }
        // =================================================================
        public bool IsCompletelyDelivered
		{
			get
			{
				bool bOut = false;
				try 
				{
                    // Counts article lines whose ordered quantity exceeds the delivered one; zero
                    // means delivered, which also holds when there are no 'A' lines at all.
                    // Example: lines with 5 of 5 and 3 of 2 delivered give a count of 1, so false.
                    // A failed query gives false.
                    Command.CommandText = "SELECT Count(*) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType='A' AND Quantity > QuantityDelivered";
					if (Convert.ToInt32(Command.ExecuteScalar()) == 0)
					{
						bOut = true;
					}
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
				}
				return bOut;
			}
		}
        // =================================================================
        public bool CompletelyProcessed
        {
            // BookOut and ConvertTo set this through UpdateStatus, while Update resets it to false
            // on every save.
            get { return DataHandler.CBoolean(FieldValGet("CompletelyProcessed")); }
            set { FieldValSet("CompletelyProcessed", value); }
        }
		// =================================================================
		public string ClerkShortcut
		{
			get
			{
                string sOut = "";
                // Nothing is looked up while Zero2Space of IdClerk is empty. The employee is
                // reread only when none is loaded or another id is, so several Clerk properties in
                // a row cost one read; a failed read is ignored and the id check below then yields
                // an empty string.
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        this.Employees.Read(IdClerk.ToString(), enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing && this.Employees.ID.ToString() == IdClerk.ToString())
                    {
                        sOut = this.Employees.Shortcut.ToString();
                    }
                }
				return sOut;
			}
		}
		// =================================================================
		public string ClerkSender
		{
			get
			{
                string sOut = "";
                // Same lookup as ClerkShortcut, returning the employee's Sender.
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        this.Employees.Read(IdClerk.ToString(), enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing && this.Employees.ID.ToString() == IdClerk.ToString())
                    {
                        sOut = this.Employees.Sender.ToString();
                    }
                }
				return sOut;
			}
		}
		// =================================================================
		public string ClerkPhoneBusiness
		{
			get
			{
                string sOut = "";
                // Same lookup as ClerkShortcut, returning the employee's business phone.
                if (DataHandler.Zero2Space(IdClerk) != "")
                {
                    if (this.Employees.IsNothing || this.Employees.ID.ToString() != IdClerk.ToString())
                    {
                        this.Employees.Read(IdClerk.ToString(), enuExHandling.IgnoreException);
                    }
                    if (!this.Employees.IsNothing && this.Employees.ID.ToString() == IdClerk.ToString())
                    {
                        sOut = this.Employees.PhoneBusiness.ToString();
                    }
                }
				return sOut;
			}
		}
		// =================================================================
		public object IdClerk
		{ 
			// Update replaces an empty value with ADMIN before saving.
			get{return FieldValGet("IdClerk");} 
			set{FieldValSet("IdClerk",value);}
		}
		// =================================================================
		public object IdCompany
		{
			get{return FieldValGet("IdCompany");}
			set
			{
				// miIdCompany changes in every case, so SqlWhere, Locate and Exists use the new
				// company even when the stored field is left untouched because the record isn't
				// updateable.
				miIdCompany = Convert.ToInt32(value);
				if (IsUpdateable)
				{
					FieldValSet("IdCompany",value);
				}
			}
		}
		// =================================================================
		public object IdAdress
		{
			get{return FieldValGet("IdAdress");}
			set{FieldValSet("IdAdress",value);}
		}
		// =================================================================
		public string DisplayText(bool idCompany)
		{
			// Starts from the type's text and adds the number in brackets only while a record is
			// loaded. In add mode the number is 0, so company 2 gives "[2/0]", or "[]" without the
			// company; otherwise IdDoc is padded to six digits, as in "[2/000042]". Any exception
			// leaves the text built so far.
			string sOut = this.DocText();
			try
			{
				if (!this.IsNothing)
				{
					sOut += " [";
					if (this.EditMode == enuEditModes.EditModeAdd)
					{
						if (idCompany)
						{
							sOut += this.IdCompany.ToString() + "/" + "0";
						}
					}
					else
					{
						if (idCompany)
						{
							sOut += this.IdCompany.ToString() + "/";
						}
						sOut += Convert.ToInt32(this.IdDoc).ToString("000000");
					}
					sOut += "]";
				}
			}
			catch {}
			return sOut;
		}
        // =================================================================
        public string DocText()
        {
            // Goes through the IdDocType property, so with no record loaded it uses miIdDocType.
            return DocText(Convert.ToInt32(IdDocType));
        }
        // =================================================================
        public string DocText(int docType)
        {
            IDataReader dr = null;
            // "?" is returned when the type id has no row or the query fails, since the catch
            // swallows every error. The finally closes the reader and clears the shared Command
            // for the next query.
            string sOut = "?";
            try
            {
                {
                    string strSql = "SELECT DocText FROM tblDocs_Types WHERE ID=" + docType;

                    this.Command.CommandText = strSql;
                    dr = this.Command.ExecuteReader();
                    if (dr.Read())
                    {
                        sOut = dr["DocText"].ToString();
                    }
                }
                ;
            }
            catch { }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                this.CommandClear();
            }
            return sOut;
        }
        // =================================================================
        public string DocSpecificationText(int docSpecification)
        {
            IDataReader dr = null;
            string sOut = "?";
            try
            {
                {
                    // Same pattern as DocText, reading a specification's description; "?" when
                    // missing or on error.
                    string strSql = "SELECT Description FROM tblDocs_Specifications WHERE ID=" + docSpecification;

                    this.Command.CommandText = strSql;
                    dr = this.Command.ExecuteReader();
                    if (dr.Read())
                    {
                        sOut = dr["Description"].ToString();
                    }
                }
                ;
            }
            catch { }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                this.CommandClear();
            }
            return sOut;
        }
        // =================================================================
        public object IdDocType
		{
			get
			{
				// With no record loaded the in-memory type is returned. The setter changes only
				// miIdDocType, so SqlWhere and the queries switch to the new type at once while
				// the loaded field keeps its old value.
				if (this.IsNothing)
					return miIdDocType;
				else
					return FieldValGet("IdDocType");}
			set{
				miIdDocType = Convert.ToInt32(value);
			}
		}
        // =================================================================
        public object IndividualLineNumbers
        {
            get { return FieldValGet("IndividualLineNumbers"); }
            set { FieldValSet("IndividualLineNumbers", value); }
        }
		// =================================================================
		public object DateOfOrder
		{
			get{return FieldValGet("DateOfOrder");}
			set{FieldValSet("DateOfOrder",value);}
		}
		// =================================================================
		public object DocDate
		{
			get{return FieldValGet("DocDate");}
			set{FieldValSet("DocDate",value);}
		}
		// =================================================================
		public object DeliveryAdress1
		{
			get{return FieldValGet("DeliveryAdress1");}
			set{FieldValSet("DeliveryAdress1",value);}
		}
		// =================================================================
		public object DeliveryAdress2
		{
			get{return FieldValGet("DeliveryAdress2");}
			set{FieldValSet("DeliveryAdress2",value);}
		}
		// =================================================================
		public object DeliveryStreet
		{
			get{return FieldValGet("DeliveryStreet");}
			set{FieldValSet("DeliveryStreet",value);}
		}
		// =================================================================
		public object DeliveryCity
		{
			get{return FieldValGet("DeliveryCity");}
			set{FieldValSet("DeliveryCity",value);}
		}
		// =================================================================
		public string DeliveryCountry
		{
			get
            {
                // The country is read again on every access, not cached by id, and a failed read
                // returns an empty string.
                if (this.Countries.Read(IdDeliveryCountry.ToString(), enuExHandling.IgnoreException))
                {
                    return this.Countries.Country.ToString();
                }
                else
                {
                    return "";
                }
            }
        }
		// =================================================================
		public object DeliveryDate
		{ 
			get{return FieldValGet("DeliveryDate");} 
			set{FieldValSet("DeliveryDate",value);}}
		// =================================================================
		public object DeliveryYear
		{
			get{return FieldValGet("DeliveryYear");} 
			set{FieldValSet("DeliveryYear",value);}}
		// =================================================================
		public object DeliveryTimeInDays
		{
			get{return FieldValGet("DeliveryTimeInDays");}
			set{FieldValSet("DeliveryTimeInDays",value);}
		}
		// =================================================================
		public object DeliveryWeek
		{
			get{return FieldValGet("DeliveryWeek");} 
			set{FieldValSet("DeliveryWeek",value);}
		}
		// =================================================================
		public string DateOfDelivery
		{
			get
			{
				// A valid DeliveryDate wins; otherwise year and week must both be above zero and
				// the week is padded to two digits, so week 7 shows as the year, a slash and 07.
				// Neither set gives an empty string.
				if (DataHandler.IsDate(this.DeliveryDate))
				{
					return DataHandler.FormatValue(this.DeliveryDate, enuPeldaTix.TypeDate);
				}
				else if (DataHandler.CInt(this.DeliveryYear) > 0 && DataHandler.CInt(this.DeliveryWeek) > 0)
				{
					return this.DeliveryYear.ToString() + "/" + DataHandler.FormatValue(this.DeliveryWeek, "00");
				}
				else
				{
					return "";
				}
			}
		}
		// =================================================================
		public object DeliveryZip
		{
			get{return FieldValGet("DeliveryZip");}
			set{FieldValSet("DeliveryZip",value);}
		}
        // =================================================================
        public override object FieldValGet(string Fieldname)
		{

			// FieldValGet, FieldValGetF and FieldValSet only pass through to the base class; every
			// header property here reads and writes through them.
			return base.FieldValGet(Fieldname);
		}

		// =================================================================
		public override string FieldValGetF(string Fieldname)
		{
			return base.FieldValGetF(Fieldname);
		}
		
		// =================================================================
		public override bool FieldValSet(string Fieldname, object Val)
		{

			return base.FieldValSet(Fieldname, Val);

		}

		// =================================================================
		public object IdDoc
		{
			// Holds 0 after Add; SqlCommand replaces it with the next free number when a new
			// record is saved.
			get{return FieldValGet("IdDoc");}
			set{FieldValSet("IdDoc",value);}
		}
		// =================================================================
		public string IdDocFormatted()
		{
            return IdDocFormatted(Convert.ToInt32(IdCompany), Convert.ToInt32(IdDoc));
		}
        // =================================================================
        public string IdDocFormatted(int idCompany, int idDoc)
        {
            // Company, a slash and the number padded to six digits: company 2 and document 42 give
            // "2/000042"; numbers longer than six digits are shown in full.
            return idCompany.ToString() + "/" + idDoc.ToString("000000");
        }
        // =================================================================
        public object IdDocSpecification
        {
            get { return FieldValGet("IdDocSpecification"); }
            set { FieldValSet("IdDocSpecification", value); }
        }
		// =================================================================
		public object IdDeliveryAdress
		{
			get{return FieldValGet("IdDeliveryAdress");}
			set{FieldValSet("IdDeliveryAdress",value);}
		}
		// =================================================================
		public object IdDeliveryCountry
		{
			get{return FieldValGet("IdDeliveryCountry");}
			set{FieldValSet("IdDeliveryCountry",value);}
		}
        // =================================================================
        public object Ordertext
        {
            get { return FieldValGet("Ordertext"); }
            set { FieldValSet("Ordertext", value); }
        }
        // =================================================================
        public override ParamString ParamString
		{
			get
			{
				// Each read returns a new ParamString built from the base's String; to change the
				// stored value, assign through the setter.
				return new ParamString(base.ParamString.String);
			}
			set{base.ParamString = value;}
		}

        // =================================================================
        public object PriceFormula
        {
            get { return FieldValGet("PriceFormula"); }
            set { FieldValSet("PriceFormula", value); }
        }
		// =================================================================
		public bool PrintoutOk
        { 
			// Update resets this flag and StockUpdated to false on every save.
			get{return DataHandler.CBoolean(FieldValGet("PrintoutOk"));} 
			set{FieldValSet("PrintoutOk",value);}
		}
		// =================================================================
        public bool StockUpdated
        {
			get{return DataHandler.CBoolean(FieldValGet("StockUpdated"));} 
			set{FieldValSet("StockUpdated",value);}
		}
		// =================================================================
        public object ReferToIdCompany
        {
            get { return FieldValGet("ReferToIdCompany"); }
            set { FieldValSet("ReferToIdCompany", value); }
        }
        // =================================================================
        public object ReferToIdDoc
        {
            get { return FieldValGet("ReferToIdDoc"); }
            set { FieldValSet("ReferToIdDoc", value); }
        }
        // =================================================================
        public object ReferToIdDocType
        {
            get { return FieldValGet("ReferToIdDocType"); }
            set { FieldValSet("ReferToIdDocType", value); }
        }
        // =================================================================
        public object Subject
		{
			get{return FieldValGet("Subject");}
			set{FieldValSet("Subject",value);}
		}
		// =================================================================
		public override string SqlCommand
		{
			get
			{
				// Reading this property has a side effect in add mode: it asks DocsIds for the
				// next number and steps up by one while Exists finds that number taken. Example:
				// GetNextId gives 42, 42 exists and 43 doesn't, so IdDoc becomes 43 and the INSERT
				// is returned. Exists reports a missing record through an ignored exception, which
				// ends the loop.
				switch (EditMode)
				{
					case enuEditModes.EditModeNone: return "";
					case enuEditModes.EditModeAdd:
						int lNextId = DocsIds.GetNextId(miIdCompany, miIdDocType);
						while (this.Exists(lNextId, enuExHandling.IgnoreException))
						{
							lNextId += 1;
						}
						this.IdDoc = lNextId;
						return SqlInsert;
					default: return SqlUpdate;
				}
			}
		}
		// =================================================================
		public override string SqlWhere
		{
            get
            {
                // Begins with a space and WHERE, so callers append it straight to a table name and
                // add conditions with AND. The lines table has the same three key columns, so the
                // line queries reuse it; IdDoc comes from the loaded record, company and type from
                // the in-memory ids.
                return " WHERE IdCompany="
                    + miIdCompany
                    + " AND IdDocType="
                    + miIdDocType
                    + " AND IdDoc="
                    + this.IdDoc
                    ;
            }
		}
        // =================================================================
        public double SumPurchase(bool includeMerchandiseArticles)
        {
            string strSql;
            double Val;

            try
            {
                // Per article line the cost is price per price unit, plus labour minutes at the
                // hourly rate, plus the miscellaneous purchase price, each times TotalQuantity.
                // Example: TotalQuantity 10, PiecePrice 50, PriceUnit 100, Minutes 6,
                // SalaryPerHour 60 and PurchasePriceMisc 2 give 5 + 60 + 20 = 85.
                strSql = "SELECT SUM((TotalQuantity"
                    + " * PiecePrice / PriceUnit)"
                    + " + (TotalQuantity"
                    + " * Minutes * (SalaryPerHour / 60))"
                    + " + (TotalQuantity"
                    + " * PurchasePriceMisc)) AS SumPurchase FROM "
                    + Details.Tablename
                    + " "
                    + this.SqlWhere
                    + " AND PosType='A'";

                // Excluding merchandise keeps only rows with MerchandiseArticle 0; SalesPrice
                // subtracts the two variants to get the merchandise part alone.
                if (!includeMerchandiseArticles)
                {
                    strSql += " AND MerchandiseArticle=0";
                }
                Command.CommandText = strSql;
                Val = DataHandler.CDouble(Command.ExecuteScalar());

                return Val;
            }
            catch (Exception ex)
            {
                // Errors are ignored and reported as 0, which SalesPrice then uses like any other
                // sum.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }
        // =================================================================
        public double SalesPrice
        {
            // The price is built in stages on a running total; each percentage becomes an amount
            // through Routines.CalcDiscountSupplement on the base given at that stage, so the
            // point where an amount joins the total decides which later percentages apply to it.
            // Any exception returns 0.
            get
            {
                try
                {
                    // Materials: purchase sum without merchandise lines, plus the
                    // AdditionalMaterialPc amount on it, plus the flat AdditionalMaterial.
                    double dTPTotal = SumPurchase(false);
                    double dTPTotalPc = Routines.CalcDiscountSupplement(dTPTotal, DataHandler.CFloat(AdditionalMaterialPc));
                    dTPTotal = dTPTotal + dTPTotalPc + DataHandler.CDouble(AdditionalMaterial);

                    // Overhead is taken on the material total including additional material.
                    dTPTotalPc = Routines.CalcDiscountSupplement(dTPTotal, DataHandler.CFloat(OverheadExpensePc));
                    dTPTotal = dTPTotal + dTPTotalPc;

                    // dTK3 collects labour as hours times costing rate for departments 1 to 4; for
                    // example 2 hours at 40 and 1.5 hours at 60 give 170.
                    double dTK3 = 0;
                    dTPTotalPc = DataHandler.CFloat(Department1Hours) * DataHandler.CFloat(Department1CostingPerHour);
                    dTK3 += dTPTotalPc;
                    dTPTotalPc = DataHandler.CFloat(Department2Hours) * DataHandler.CFloat(Department2CostingPerHour);
                    dTK3 += dTPTotalPc;
                    dTPTotalPc = DataHandler.CFloat(Department3Hours) * DataHandler.CFloat(Department3CostingPerHour);
                    dTK3 += dTPTotalPc;
                    dTPTotalPc = DataHandler.CFloat(Department4Hours) * DataHandler.CFloat(Department4CostingPerHour);
                    dTK3 += dTPTotalPc;

                    // The manufacturing percentage is taken on the labour sum alone, before labour
                    // joins the running total.
                    dTPTotalPc = Routines.CalcDiscountSupplement(dTK3, DataHandler.CFloat(ManufacturingExpensePc));
                    dTK3 = dTK3 + dTPTotalPc;
                    dTPTotal = dTPTotal + dTK3;

                    // Extra expenses 1 to 3 and the flat ExtraExpense4 are added after overhead
                    // and manufacturing, so neither of those percentages applies to them.
                    dTPTotalPc = DataHandler.CFloat(ExtraExpense1Hours) * DataHandler.CFloat(ExtraExpense1CostingPerHour);
                    dTPTotal += dTPTotalPc;
                    dTPTotalPc = DataHandler.CFloat(ExtraExpense2Hours) * DataHandler.CFloat(ExtraExpense2CostingPerHour);
                    dTPTotal += dTPTotalPc;
                    dTPTotalPc = DataHandler.CFloat(ExtraExpense3Hours) * DataHandler.CFloat(ExtraExpense3CostingPerHour);
                    dTPTotal += dTPTotalPc;
                    dTPTotal += DataHandler.CDouble(ExtraExpense4);

                    // Both amounts are computed from the same dTPTotal before either is added, so
                    // administration and distribution don't compound on each other.
                    double dTPTotalPcAdmin = Routines.CalcDiscountSupplement(dTPTotal, DataHandler.CFloat(AdministrationPc));
                    double dTPTotalPcDistribution = Routines.CalcDiscountSupplement(dTPTotal, DataHandler.CFloat(DistributionPc));
                    dTPTotal = dTPTotal + dTPTotalPcAdmin + dTPTotalPcDistribution;

                    // Profit is taken on the cost total that already includes administration and
                    // distribution.
                    dTPTotalPc = Routines.CalcDiscountSupplement(dTPTotal, DataHandler.CFloat(ProfitPc));
                    dTPTotal = dTPTotal + dTPTotalPc;
                    // Handelsartikel
                    double dTPTotalMerch = SumPurchase(true) - SumPurchase(false);
                    // The difference of the two sums is the purchase cost of merchandise lines
                    // only; it gets just MerchandiseArticlesPc and joins the total after profit.
                    dTPTotalPc = Routines.CalcDiscountSupplement(dTPTotalMerch, DataHandler.CFloat(MerchandiseArticlesPc));
                    dTPTotal += dTPTotalMerch + dTPTotalPc;
                    // AdditionalExpense4Pc is taken on the total including merchandise; the flat
                    // additional expenses 1 to 3 are added alongside it and so don't enter its
                    // base.
                    dTPTotalPc = Routines.CalcDiscountSupplement(dTPTotal, DataHandler.CFloat(AdditionalExpense4Pc));
                    dTPTotal = dTPTotal
                        + DataHandler.CDouble(AdditionalExpense1)
                        + DataHandler.CDouble(AdditionalExpense2)
                        + DataHandler.CDouble(AdditionalExpense3)
                        + dTPTotalPc;

                    // Discount and commission are grossed up: amount = p × total / (100 − p).
                    // Example: total 900 with DiscountPc 10 gives 100, and 10% off the resulting
                    // 1000 leaves 900. Both use the same base, and dTPTotalPcAdmin is reused here
                    // for the commission.
                    dTPTotalPc = DataHandler.CDouble(DiscountPc) * (dTPTotal / (100 - DataHandler.CDouble(DiscountPc)));
                    dTPTotalPcAdmin = DataHandler.CDouble(CommissionPc) * (dTPTotal / (100 - DataHandler.CDouble(CommissionPc)));
                    dTPTotal = dTPTotal + dTPTotalPc + dTPTotalPcAdmin;

                    // The rebate is grossed up last, on the total that already holds discount and
                    // commission, using AdditionalRebat as stored.
                    dTPTotalPc = DataHandler.CDouble(AdditionalRebat) * (dTPTotal / (100 - DataHandler.CDouble(AdditionalRebat)));
                    dTPTotal = dTPTotal + dTPTotalPc;

                    return dTPTotal;
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                    return 0;
                }
            }
        }
        // =================================================================
        public double SumSurcharge
        {
            get
            {
                string strSql;
                double Val;

                try
                {
                    // Each article line's surcharge is scaled by TotalQuantity over Pieces times
                    // Quantity; TotalQuantity 20 with 2 pieces and quantity 5 counts the surcharge
                    // twice. Lines where Pieces or Quantity is 0 are left out so the division
                    // never meets zero; ConvertTo puts the result on its single line.
                    strSql = "SELECT SUM((TotalQuantity / (Pieces * Quantity)) * Surcharge)"
                        + " FROM "
                        + this.Details.Tablename
                        + " "
                        + this.SqlWhere
                        + " AND PosType='A' AND Pieces <> 0 AND Quantity <> 0";
                    Command.CommandText = strSql;
                    Val = DataHandler.CDouble(Command.ExecuteScalar());

                    return Val;
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                    return 0;
                }
            }
        }

        // =====================================================================
        public string TemplateType
        {
            get
            {
                // Only type 3 gets its own template name; every other type uses calc.
                switch (this.miIdDocType)
                {
                    // Arbeitsbeleg
                    case 3:
                        return "man_calc";
                    default:
                        return "calc";
                }

            }
        }
        // =================================================================
        public DataTable WeightList
        {
            get
            {
                string strSql;
                try
                {
                    // One row per material used in the lines, with the material's lettering from
                    // tblConstants under the Materials grouping and the sum of TotalQuantity times
                    // MaterialWeightKg. The Grouping column name is escaped for the current
                    // database type, and lines with IdMaterial 0 are skipped.
                    strSql = "SELECT IdMaterial"
                        + ", (SELECT Lettering FROM tblConstants WHERE "
                        + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType)
                        + "='Materials' AND Nr=IdMaterial) AS Material"
                        + ", SUM(TotalQuantity * MaterialWeightKg) AS WeightKg"
                        + " FROM tblCalculations_Details"
                        + " WHERE IdCompany=" + miIdCompany
                        + " AND IdDocType=" + miIdDocType
                        + " AND IdDoc=" + this.IdDoc
                        + " AND IdMaterial <> 0"
                        + " GROUP BY IdMaterial";

                    System.Data.DataSet ds = new DataSet();
                    this.Command.CommandText = strSql;
                    // The adapter runs on this handler's connection and transaction, so lines
                    // written earlier in an open transaction are included; any error is shown and
                    // null returned.
                    IDataAdapter adapter = SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                    adapter.Fill(ds);

                    return ds.Tables[0];
                }
                catch (Exception ex)
                {
                    _clsExHandler.ShowException(ex);
                    return null;
                }
            }
        }
        // =================================================================
        public DataTable Structure
        {
            get
            {
                string strSql;
                try
                {
                    // Returns position number, line, first description line, indent and line type
                    // for every line of the current document; any error is shown and null
                    // returned.
                    strSql = "SELECT PosNr, Line, DescriptionLine1"
                        + ", Indent, PosType"
                        + " FROM tblCalculations_Details"
                        + " WHERE IdCompany=" + this.miIdCompany
                        + " AND IdDocType=" + this.miIdDocType
                        + " AND IdDoc=" + this.IdDoc
                        ;
                    System.Data.DataSet ds = new DataSet();
                    this.Command.CommandText = strSql;
                    IDataAdapter adapter = SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                    adapter.Fill(ds);
                    return ds.Tables[0];
                }
                catch (Exception ex)
                {
                    _clsExHandler.ShowException(ex);
                    return null;
                }
            }
        }
		
        #endregion
        #region Methods

        // =====================================================================
        public override void Add()
		{
			// MENU_A1 is checked before anything changes. IdDoc 0 stays until Update reads
			// SqlCommand, which assigns the real number.
			CheckPermission("MENU_A1");
			base.Add();
			base.FieldValSet("IdCompany", miIdCompany);
			base.FieldValSet("IdDocType", miIdDocType);
			base.FieldValSet("IdDoc", 0);
			// DocDate is stored as today's short date string and parsed back with
			// Convert.ToDateTime, both in the current culture; DeliveryYear and DeliveryWeek start
			// at that date's year and week.
			this.DocDate = DateTime.Now.ToShortDateString();
            this.DeliveryYear = Convert.ToDateTime(DocDate).Year;
            this.DeliveryWeek = DateTimeUtilities.Week(Convert.ToDateTime(DocDate));
		}
		// =================================================================
		public override void Edit()
		{
            // Only the MENU_A2 permission check is added to the base edit.
            CheckPermission("MENU_A2");
            base.Edit();
        }
        // =================================================================
        public void BookOut()
        {
            // Writes CompletelyProcessed straight to the database through UpdateStatus, outside
            // Update and its flag resets.
            this.UpdateStatus("CompletelyProcessed", true);
        }
        // =================================================================
        private void CheckId(object IdDoc)
        {
            try 
			{
				// Validates the id as an Int32 with the arguments "1" and ""; whatever CheckValue
				// raises is passed on by HandleException with ThrowException, so Exists2 and
				// Locate receive it in their own catch.
				DataHandler.CheckValue(IdDoc,
						enuPeldaTix.TypeInt32,
						"1",
						"",
						enuExHandling.ThrowException,
						"ID");
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex,enuExHandling.ThrowException);
			}
		}
        // =================================================================
        public int ConvertTo(int targetDocType)
        {
            // Converts with all lines copied, not a single summary line.
            return this.ConvertTo(targetDocType, false);
        }
        // =================================================================
        public int ConvertTo(int targetDocType, bool bUseOnlyOneRow)
        {
            // bTrans records whether this call opened the transaction; only then does it commit,
            // roll back and release it, so a caller's transaction stays under the caller's
            // control.
            bool bTrans = false;

            int iTargetDocNr = 0;

            try
            {
                this.CommandClear();

                // The target is a DocsMerchandise of targetDocType in the same company, joined to
                // this handler's transaction before anything is added.
                DocsMerchandise clsNew = new DocsMerchandise(this.Connection, this.miIdCompany, targetDocType);
			
                if (this.Transaction == null)
                {
                    this.Transaction = _conDb.BeginTransaction();
                    bTrans = true;
                }
                clsNew.Transaction = this.Transaction;

                // Add receives the address id; the loop then copies by name every header field not
                // flagged as a key in Init, leaving the target's own keys in place.
                clsNew.Add(this.IdAdress.ToString());

                int iIdx;
                for (iIdx=0; iIdx < this._arrFields.Length ; iIdx++)
                {
                    if (!this._arrFields[iIdx].PrimaryKey)
                    {
                        clsNew.FieldValSet(this._arrFields[iIdx].Fieldname,this._arrFields[iIdx].Val);
                    }
                }

                // The Source fields link the new document back to this calculation; TargetDocs
                // finds it through them.
                clsNew.SourceIdCompany = this.IdCompany;
                clsNew.SourceIdDocType = this.IdDocType;
                clsNew.SourceIdDoc = this.IdDoc;
                clsNew.DocDate = DateTime.Now.ToShortDateString();
                // Update negates the rebate, and the lines' discounts below, on saving; they are
                // negated here first, so the document keeps the signs stored with this calculation.
                clsNew.AdditionalRebat = DataHandler.NegateValue(this.AdditionalRebat);

                clsNew.Update();

                if (!bUseOnlyOneRow)
                {
                    // Full conversion: each line is copied column by column wherever the target
                    // line handler has a field of that name that isn't a key, then renumbered from
                    // 1 with nothing delivered.
                    DataTable dtList = this.Details.Query("", "", enuExHandling.ThrowException);
                    int Line = 1;
                    int iTemp;
                    foreach (DataRow dr in dtList.Rows)
                    {
                        clsNew.Details.Add();
                        foreach (DataColumn dc in dr.Table.Columns)
                        {
                            iTemp = clsNew.Details.FieldIndex(dc.ColumnName);
                            if (iTemp != -1)
                            {
                                if (!clsNew.Details.FieldIsPrimaryKey(iTemp))
                                {
                                    clsNew.Details.FieldValSet(iTemp, dr.ItemArray.GetValue(dc.Ordinal));
                                }
                            }
                        }
                        clsNew.Details.Line = Line;
                        clsNew.Details.QuantityDelivered = 0;
                        clsNew.Details.PlusMinusPercent = DataHandler.NegateValue(clsNew.Details.PlusMinusPercent);
                        clsNew.Details.PlusMinusPercent2 = DataHandler.NegateValue(clsNew.Details.PlusMinusPercent2);

                        clsNew.Details.Update();
                        Line += 1;
                    }
                }
                else
                {
                    // Single-row conversion: one article line at quantity 1, priced with this
                    // calculation's SalesPrice and SumSurcharge. It starts with article 999999 and
                    // takes article and descriptions from this calculation's line when
                    // Details.Read with "1" succeeds.
                    clsNew.Details.Add();
                    clsNew.Details.Line = 1;
                    clsNew.Details.PosType = "A";
                    clsNew.Details.IdArticle = "999999";
                    if (Details.Read("1", enuExHandling.IgnoreException))
                    {
                        clsNew.Details.IdArticle = Details.IdArticle;
                        clsNew.Details.DescriptionLine1 = Details.DescriptionLine1;
                        clsNew.Details.DescriptionLine2 = Details.DescriptionLine2;
                    }
                    clsNew.Details.SourceIdCompany = IdCompany;
                    clsNew.Details.SourceIdDoc = IdDoc;
                    clsNew.Details.SourceIdDocType = IdDocType;
                    clsNew.Details.Quantity = 1;
                    // SalesPrice and SumSurcharge query this calculation's lines through the same
                    // transaction.
                    clsNew.Details.PiecePrice = SalesPrice;
                    clsNew.Details.Surcharge = SumSurcharge;

                    clsNew.Details.Update();
                }

                // Als abgeschlossen kennzeichnen
                this.UpdateStatus("CompletelyProcessed", true);

                if (bTrans)
                {
                    this.Transaction.Commit();
                }
                // iTargetDocNr is set only after the commit; when the catch runs it stays 0.
                iTargetDocNr = Convert.ToInt32(clsNew.IdDoc);
            }
            catch (Exception ex)
            {
                // Only a transaction opened here is rolled back; the exception is then passed on
                // with ThrowException.
                if (bTrans)
                {
                    this.Transaction.Rollback();
                }
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                // The reference is released only if this call opened the transaction, so the next
                // save starts a fresh one.
                if (bTrans)
                {
                    this.Transaction = null;
                }
                this.CommandClear();
            }
            return iTargetDocNr;
        }
        // =================================================================
        public int Copy()
        {
            // Duplicates the loaded calculation as a new one of the same company and type, with
            // the same transaction ownership rules as ConvertTo, and returns the new number.
            bool bTrans = false;

            int iTargetDocNr = 0;

            try
            {
                this.CommandClear();

                Calculations oNew = new Calculations(this.Connection, this.miIdCompany, this.miIdDocType);

                // The new handler works under the same user id as this one.
                oNew.UserId = msUserId;

                if (this.Transaction == null)
                {
                    this.Transaction = _conDb.BeginTransaction();
                    bTrans = true;
                }
                oNew.Transaction = this.Transaction;

                // Add checks MENU_A1 on the new handler and sets its keys with IdDoc 0; the loop
                // copies every other header field.
                oNew.Add();

                int iIdx;
                for (iIdx = 0; iIdx < this._arrFields.Length; iIdx++)
                {
                    if (!this._arrFields[iIdx].PrimaryKey)
                    {
                        oNew.FieldValSet(this._arrFields[iIdx].Fieldname, this._arrFields[iIdx].Val);
                    }
                }

                // Status flags are cleared so the copy starts unprinted, without stock update and
                // not processed.
                oNew.StockUpdated = false;
                oNew.PrintoutOk = false;
                oNew.CompletelyProcessed = false;
                // Update negates the rebate, and the lines' discount below, on saving; negated here
                // first, the copy keeps the signs stored with this calculation.
                oNew.AdditionalRebat = DataHandler.NegateValue(oNew.AdditionalRebat);

                // The header must be saved before oNew.Details is used: the Details getter stamps
                // oNew.IdDoc on the line handler, and that number exists only after Update has run
                // SqlCommand.
                oNew.Update();

                // Lines are copied as in ConvertTo, renumbered from 1 with QuantityDelivered
                // reset; only PlusMinusPercent is negated here, not PlusMinusPercent2.
                DataTable dtList = this.Details.Query("", "", enuExHandling.ThrowException);
                int Line = 1;
                foreach (DataRow dr in dtList.Rows)
                {
                    oNew.Details.Add();
                    foreach (DataColumn dc in dr.Table.Columns)
                    {
                        int iTemp = oNew.Details.FieldIndex(dc.ColumnName);
                        if (iTemp != -1)
                        {
                            if (!oNew.Details.FieldIsPrimaryKey(iTemp))
                            {
                                oNew.Details.FieldValSet(iTemp, dr.ItemArray.GetValue(dc.Ordinal));
                            }
                        }
                    }
                    oNew.Details.Line = Line;
                    oNew.Details.QuantityDelivered = 0;
                    oNew.Details.PlusMinusPercent = DataHandler.NegateValue(oNew.Details.PlusMinusPercent);

                    oNew.Details.Update();
                    Line += 1;
                }
                if (bTrans)
                {
                    this.Transaction.Commit();
                }
                // The copy's number, or 0 when the catch ran.
                iTargetDocNr = Convert.ToInt32(oNew.IdDoc);
            }
            catch (Exception ex)
            {
                if (bTrans)
                {
                    this.Transaction.Rollback();
                }
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                if (bTrans)
                {
                    this.Transaction = null;
                }
                this.CommandClear();
            }
            return iTargetDocNr;
        }
        // =================================================================
        public override bool Delete(bool dialog)
        {
            // MENU_A3 is checked first, then confirmation is asked with type text and formatted
            // number unless dialog is false; any answer but Yes returns false without touching the
            // database.
            bool bTrans = false;
            try
            {
                this.CheckPermission("MENU_A3");

                DialogResult dlgReturn;
                if (dialog)
                {
                    dlgReturn = _clsExHandler.DlgDeleteRecord(this.DocText()+ " " + this.IdDocFormatted());
                }
                else
                {
                    dlgReturn = DialogResult.Yes;
                }

                if (dlgReturn != DialogResult.Yes)
                {
                    return false;
                }
                
                if (this.Transaction == null)
                { 
                    this.Transaction = _conDb.BeginTransaction();
                    bTrans = true;
                }

                // Lines are deleted before the header, inside one transaction, so when this call
                // opened it a failure rolls back both.
                this.Details.DeleteAll();

                // SqlWhere begins with a space, so it follows the table name directly.
                this.Command.CommandText = "DELETE FROM " + this.Tablename + this.SqlWhere;
				this.Command.ExecuteNonQuery();

                if (bTrans)
                {
                    this.Transaction.Commit();
                }

                // The handler holds no editable record after the delete.
                this.EditMode = enuEditModes.EditModeNone;
                return true;
            }
            catch (Exception ex)
            {
                if (bTrans)
                {
                    this.Transaction.Rollback();
                }
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                return false;
            }
            finally
            {
                // The command is cleared first, then the transaction reference, but only when this
                // call opened it.
                this.CommandClear();
                if (bTrans)
                {
                    this.Transaction = null;
                }
            }
        }
        // =================================================================
        public bool Exists(object IdDoc, enuExHandling OnEx)
        {
            // Checks a number within this handler's own company and type.
            return this.Exists2(miIdCompany, miIdDocType, IdDoc, OnEx);
        }
        // =================================================================
        public bool Exists2(int idCompany, int idDocType, object idDoc, enuExHandling OnEx)
        {
            bool bOut = false;
            try
            {
                // CheckId validates the id before it goes into the SQL text; a zero count is
                // reported through ThrowException with RecordNotFound, so bOut is set only when a
                // row exists. Every exception goes to HandleException with the caller's OnEx, and
                // with IgnoreException a missing record gives false.
                CheckId(idDoc);

                string strSql =
                    "SELECT Count(*) FROM "
                    +
                    Tablename
                    + " WHERE IdCompany=" + idCompany
                    + " AND IdDocType=" + idDocType
                    + " AND IdDoc=" + idDoc
                    ;

                this.Command.CommandText = strSql;
                int iCount = Convert.ToInt32(this.Command.ExecuteScalar());

                if (iCount == 0)
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, idDoc, this.Tablename);
                }
                bOut = true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
            }
            finally
            {
                this.CommandClear();
            }
            return bOut;
        }

        // =================================================================
        public void FillComboReferDocTypes(int docType, ComboBox ctlX)
        {
            try
            {
                // Builds a two-column table bound to the combo, value IdDocType and display Text;
                // its first row, 0 with empty text, stands for no reference and is the only row
                // for types other than 3.
                DataTable dtReferDocTypes = new DataTable("ReferDocTypes");
                // Columns
                DataColumn dcID = new DataColumn();
                dcID.DataType = System.Type.GetType("System.Int32");
                dcID.ColumnName = "IdDocType";
                dtReferDocTypes.Columns.Add(dcID);

                DataColumn dcText = new DataColumn();
                dcText.DataType = System.Type.GetType("System.String");
                dcText.ColumnName = "Text";
                dtReferDocTypes.Columns.Add(dcText);
				
                // Default: no reference
                DataRow dr = dtReferDocTypes.NewRow();
                dr["IdDocType"] = 0;
                dr["Text"] = "";
                dtReferDocTypes.Rows.Add(dr);

                switch (docType)
                {
                    // Calculation 'ticket'
                    case 3:
                        // Production order
                        dr = dtReferDocTypes.NewRow();
                        dr["IdDocType"] = 10;
                        // Texts come from DocText, so a type without a row in tblDocs_Types shows
                        // "?".
                        dr["Text"] = this.DocText(Convert.ToInt32(dr["IdDocType"]));
                        dtReferDocTypes.Rows.Add(dr);
						
                        // Production notification
                        dr = dtReferDocTypes.NewRow();
                        dr["IdDocType"] = 15;
                        dr["Text"] = this.DocText(Convert.ToInt32(dr["IdDocType"]));
                        dtReferDocTypes.Rows.Add(dr);

                        break;
                }
                ctlX.DataSource = dtReferDocTypes;
                ctlX.DisplayMember = "Text";
                ctlX.ValueMember = "IdDocType";
            }
            catch (Exception ex)
            {
                // Errors are ignored and the combo keeps its previous data source.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
        }
        // =================================================================
        public void FillIntoGrid(GridControl grdX, bool compact)
        {
            try
            {
                // The view is matched by type name; for the two banded view types the bands and
                // columns are cleared and rebuilt as one captionless band with read-only Fieldname
                // and Fieldvalue columns, while other views keep their layout and only get the new
                // data.
                switch (grdX.DefaultView.GetType().Name)
                {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        AdvBandedGridView bgvX = grdX.DefaultView as AdvBandedGridView;
                        GridBand gryB1 = new GridBand();

                        gryB1.Caption = "";
                        gryB1.Name = "gridBand1";
                        gryB1.OptionsBand.ShowCaption = false;

                        (gryB1.Columns as System.Collections.CollectionBase).Clear();
                        (bgvX.Bands as System.Collections.CollectionBase).Clear();
                        (bgvX.Columns as System.Collections.CollectionBase).Clear();

                        // Fieldname
                        BandedGridColumn bgvcFieldname = new BandedGridColumn();
                        bgvcFieldname.Caption = "Feldname";
                        bgvcFieldname.FieldName = "Fieldname";
                        bgvcFieldname.Name = "GridColumnFieldname";

                        bgvcFieldname.OptionsColumn.AllowEdit = false;
                        bgvcFieldname.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                        bgvcFieldname.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
                        bgvcFieldname.OptionsColumn.ReadOnly = true;
                        bgvcFieldname.Visible = true;
                        bgvcFieldname.Width = 80;

                        // Each column is added both to the band and to the view's column list.
                        gryB1.Columns.Add(bgvcFieldname);
                        bgvX.Columns.Add(bgvcFieldname);

                        // Fieldvalue
                        BandedGridColumn bgvcFieldvalue = new BandedGridColumn();
                        bgvcFieldvalue.Caption = "Feldinhalt";
                        bgvcFieldvalue.FieldName = "Fieldvalue";
                        bgvcFieldvalue.Name = "GridColumnFieldvalue";

                        bgvcFieldvalue.OptionsColumn.AllowEdit = false;
                        bgvcFieldvalue.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                        bgvcFieldvalue.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
                        bgvcFieldvalue.OptionsColumn.ReadOnly = true;
                        bgvcFieldvalue.Visible = true;
                        bgvcFieldvalue.Width = 130;

                        gryB1.Columns.Add(bgvcFieldvalue);
                        bgvX.Columns.Add(bgvcFieldvalue);

                        bgvX.Bands.Add(gryB1);

                        break;
                }
                // The grid data is a name/value list with one row per header item and German
                // captions.
                DataTable dtTemp = new DataTable("tbltemp");
                DataColumn dcX;
                DataRow dr;

                // Columns
                dcX = new DataColumn("Fieldname", System.Type.GetType("System.String"));
                dtTemp.Columns.Add(dcX);
                dcX = new DataColumn("Fieldvalue", System.Type.GetType("System.String"));
                dtTemp.Columns.Add(dcX);

                // Header-data
                dr = dtTemp.NewRow();
                dr["Fieldname"] = "Nr.";
                dr["Fieldvalue"] = IdDocFormatted();
                dtTemp.Rows.Add(dr);

                dr = dtTemp.NewRow();
				dr["Fieldname"] = "vom";
                dr["Fieldvalue"] = DataHandler.FormatValue(DocDate, "d");
				dtTemp.Rows.Add(dr);
				
				dr = dtTemp.NewRow();
                dr["Fieldname"] = "Empfänger-ID";
                dr["Fieldvalue"] = IdAdress.ToString();
                dtTemp.Rows.Add(dr);

                dr = dtTemp.NewRow();
				dr["Fieldname"] = "Empfänger-Firma1";
				// Address values come through AdressFieldValGet, which reads the address once and
				// reuses it for the following rows; an address that can't be read shows "?".
				dr["Fieldvalue"] = this.AdressFieldValGet("CompanyName1");
				dtTemp.Rows.Add(dr);

                dr = dtTemp.NewRow();
				dr["Fieldname"] = "Empfänger-Firma2";
				dr["Fieldvalue"] = this.AdressFieldValGet("CompanyName2");
				dtTemp.Rows.Add(dr);
				
				dr = dtTemp.NewRow();
				dr["Fieldname"] = "Empfänger-Strasse";
				dr["Fieldvalue"] = this.AdressFieldValGet("Street");
				dtTemp.Rows.Add(dr);

                dr = dtTemp.NewRow();
				dr["Fieldname"] = "Empfänger-Plz/Ort";
				// Zip and city share one row, separated by a space.
				dr["Fieldvalue"] = this.AdressFieldValGet("Zip") + " " + this.AdressFieldValGet("City");
				dtTemp.Rows.Add(dr);

                // Zielbelege
                DataTable dtTargets = TargetDocs();
                // TargetDocs returns null on error, which skips these rows. Each target shows type
                // text, Nr., company and unpadded number, so company 2 and document 42 read 2/42,
                // then the date, with the specification description in brackets when present.
                if (dtTargets != null)
                {
                    foreach (DataRow drDoc in dtTargets.Rows)
                    {
                        dr = dtTemp.NewRow();
                        dr["Fieldname"] = "Zielbeleg";
                        dr["Fieldvalue"] =
                            drDoc["DocText"].ToString()
                            + " Nr. " + drDoc["IdCompany"].ToString()
                            + "/" + drDoc["IdDoc"].ToString()
                            + " vom " + DataHandler.FormatValue(drDoc["DocDate"], "d");
                        if (!Convert.IsDBNull(drDoc["Description"]))
                        {
                            dr["Fieldvalue"] = dr["Fieldvalue"] + " (" + drDoc["Description"].ToString() + ")";
                        }
                        dtTemp.Rows.Add(dr);

                    }
                }

                dr = dtTemp.NewRow();
				dr["Fieldname"] = "Gedruckt";
                // CJaNein turns the flags into display text.
                dr["Fieldvalue"] = DataHandler.CJaNein(this.PrintoutOk);
				dtTemp.Rows.Add(dr);

                dr = dtTemp.NewRow();
                dr["Fieldname"] = "Erledigt";
                dr["Fieldvalue"] = DataHandler.CJaNein(this.CompletelyProcessed);
                dtTemp.Rows.Add(dr);

                grdX.DataSource = dtTemp;
            }
            catch (Exception ex)
            {
                // Any error is shown and the grid keeps its previous data source.
                _clsExHandler.ShowException(ex);
            }
        }
        // =================================================================
        public object AdressFieldValGet(string fieldname)
        {
            // Returns an empty string when CString of IdAdress is empty. The address is read only
            // if none is loaded or a different one is; "country" in any case returns
            // Adress.Country instead of a field value, a failed read gives "?", and any exception
            // gives an empty string.
            try
            {
                if (DataHandler.CString(this.IdAdress) == "")
                {
                    return "";
                }
                else 
                {
                    if (this.Adress.IsNothing || this.Adress.ID.ToString() != this.IdAdress.ToString())
                    {
                        this.Adress.Read(this.IdAdress.ToString(), enuExHandling.IgnoreException);
                    }
                    if (!this.Adress.IsNothing)
                    {
                        if (fieldname.ToLower() == "country")
                        {
                            return this.Adress.Country;
                        }
                        else
                        {
                            return this.Adress.FieldValGet(fieldname);
                        }
                    }
                    else
                    {
                        return "?";
                    }
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return "";
            }
        }
        // =================================================================
        public override bool Locate(string idDoc, enuMoveDirections Direction, enuExHandling OnEx)
        {
            IDataReader dr = null;
            string strSql;
            try
            {
                // Builds one query for the first row in the requested direction within this
                // company and type. SQL Server and Access limit with TOP 1 in front, while MariaDB
                // and MySQL get LIMIT 1 appended after the ORDER BY further down.
                strSql = "";
                switch (this.mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.SqlServerExpress:
                        strSql = "SELECT TOP 1 * FROM " + this.Tablename
                            + " WHERE IdCompany=" + this.miIdCompany
                            + " AND IdDocType=" + this.miIdDocType
                            ;
                        break;
                    case DataHandler.SupportedDatabases.MariaDB:
                    case DataHandler.SupportedDatabases.MySql:
                        strSql = "SELECT * FROM " + this.Tablename
                            + " WHERE IdCompany=" + this.miIdCompany
                            + " AND IdDocType=" + this.miIdDocType
                            ;
                        break;
                }
                switch (Direction)
                {
                    // With numbers 5, 8 and 12: FindFirst 10 gives 8, the nearest at or below;
                    // FindNext 10 gives 12, at or above; MovePrevious 8 gives 5, MoveNext 8 gives
                    // 12, MoveFirst 5 and MoveLast 12.
                    case enuMoveDirections.FindFirst:
                        strSql += " AND IdDoc <= " + Convert.ToInt64(idDoc) + " ORDER BY IdDoc DESC";
                        break;
                    case enuMoveDirections.FindNext:
                        strSql += " AND IdDoc >= " + Convert.ToInt64(idDoc) + " ORDER BY IdDoc ASC";
                        break;
                    case enuMoveDirections.MoveFirst:
                        strSql += " ORDER BY IdDoc ASC";
                        break;
                    case enuMoveDirections.MovePrevious:
                        strSql += " AND IdDoc < " + Convert.ToInt64(idDoc) + " ORDER BY IdDoc DESC";
                        break;
                    case enuMoveDirections.MoveNext:
                        strSql += " AND IdDoc > " + Convert.ToInt64(idDoc) + " ORDER BY IdDoc ASC";
                        break;
                    case enuMoveDirections.MoveLast:
                        strSql += " ORDER BY IdDoc DESC";
                        break;
                    // Every other direction, including MoveTo used by Read, validates the id with
                    // CheckId and asks for an exact match.
                    default:
                        this.CheckId(idDoc);
                        strSql += " AND IdDoc=" + idDoc;
                        break;
                }

                // LIMIT has to come last, after the ORDER BY appended above.
                if ((this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                    || (this.mDatabaseType == DataHandler.SupportedDatabases.MySql)
                    )
                {
                    strSql += " LIMIT 1";
                }
                this.Command.CommandText = strSql;
                dr = this.Command.ExecuteReader();
                if (dr.Read())
                {
                    // On a hit the row fills the field array, pending edits are dropped through
                    // CancelUpdate, and the handler is marked as holding a record.
                    this.FillFieldArray(dr);
                    this.CancelUpdate();
                    IsNothing = false;
                    return true;
                }
                // With no row, MoveTo reports RecordNotFound with company and current IdDoc and
                // other directions report NoMoreRecords, both through ThrowException, whose
                // exception reaches HandleException with OnEx.
                if (Direction == enuMoveDirections.MoveTo)
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, miIdCompany + "/" + this.IdDoc);
                }
                else
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.NoMoreRecords);
                }
                return false;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                return false;
            }
            finally
            {
                // The reader is closed and the command cleared whatever the outcome.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                this.CommandClear();
            }
        }
        // =================================================================
        public void PrepareNextId()
        {
            // Passes the just-saved number to DocsIds.SetNextId for this company and type; Update
            // calls it only for new records, after the INSERT, inside the same transaction.
            this.DocsIds.SetNextId(miIdCompany, miIdDocType, Convert.ToInt32(this.IdDoc));
        }
        // =================================================================
        public float QuantityDelivered
		{
			get
			{
                float fOut = 0;
				try 
				{
                    // Sums delivered quantities over article lines only; errors are ignored and
                    // leave 0.
                    Command.CommandText = "SELECT SUM(QuantityDelivered) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType='A'";
                    fOut = DataHandler.CFloat(Command.ExecuteScalar());
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
				}
                return fOut;
			}
		}
		// =================================================================
		public float QuantityOrdered
		{
			get
			{
				float fOut = 0;
				try 
				{
                    // Sums ordered quantities over article lines only; errors are ignored and
                    // leave 0.
                    Command.CommandText = "SELECT SUM(Quantity) FROM " + Details.Tablename + " " + SqlWhere + " AND PosType='A'";
                    fOut = DataHandler.CFloat(Command.ExecuteScalar());
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
				}
                return fOut;
			}
		}
        // =================================================================
        public override bool Read(string id, enuExHandling onEx)
        {
            // Reading by id is Locate with MoveTo, so a missing id is reported as RecordNotFound
            // through onEx.
            return this.Locate(id, enuMoveDirections.MoveTo, onEx);
        }
        // =================================================================
        public void UpdateStatus(string statusField, bool status)
        {
            // Writes one boolean column of the current record at once, outside Update and without
            // opening a transaction, then sets the field so the loaded values match the database.
            // statusField is inserted as the column name, and CSqlVal formats the boolean for the
            // database type.
            this.Command.CommandText = "UPDATE " + Tablename
                + " SET " + statusField + "=" + DataHandler.CSqlVal(status, enuPeldaTix.TypeBoolean,this.mDatabaseType)
                + this.SqlWhere;
            Command.ExecuteNonQuery();
            this.FieldValSet(statusField, status);
        }
        // =================================================================
        public DataTable TargetDocs()
        {
            string strSql;
            try
            {
                // Finds every document in tblDocs whose Source fields point at this calculation,
                // as ConvertTo sets them, with type text and specification description joined in.
                // The left joins keep documents whose type or specification has no row, leaving
                // those columns NULL; the first join is in parentheses, the form MS Access needs
                // for chained joins.
                strSql = "SELECT"
                    + " D.IdCompany,D.IdDocType,D.IdDoc,D.DocDate,T.DocText,S.Description"
                    + " FROM ( tblDocs D"
                    + " LEFT JOIN tblDocs_Types T ON T.ID=D.IdDocType)"
                    + " LEFT JOIN tblDocs_Specifications S ON S.ID=D.IdDocSpecification"
                    + " WHERE SourceIdCompany=" + this.miIdCompany
                    + " AND SourceIdDocType=" + this.miIdDocType
                    + " AND SourceIdDoc=" + this.IdDoc
                    + " ORDER BY D.IdDocType ASC";
                System.Data.DataSet ds = new DataSet();
                this.Command.CommandText = strSql;
                IDataAdapter adapter = SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
                adapter.Fill(ds);
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                // Errors are ignored and give null, which FillIntoGrid checks for.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return null;
            }
        }
        // =================================================================
        public override void Update()
		{
			// The customer address is read with ThrowException before anything else, so a missing
			// address stops the save before a transaction is opened or anything is written.
			bool bTrans = false;
			try 
			{
				// Kundendaten
				this.Adress.Read(DataHandler.CString(this.IdAdress),enuExHandling.ThrowException);

				// Inverse Zuschläge für EK-Brechnung
				this.AdditionalRebat		= DataHandler.NegateValue(this.AdditionalRebat);
	
				// Sachbearbeiter / Vertreter
				this.IdClerk					= DataHandler.Zero2Space(this.IdClerk);
                // After Zero2Space, an empty clerk id is saved as ADMIN.
                if (this.IdClerk.ToString() == "")
                {
                    this.IdClerk = "ADMIN";
                }

				// An empty order text is saved as a single space.
				if (this.Ordertext.ToString() == "")
                {
                    this.Ordertext = " ";
                }

                // A transaction is opened only if none is held, and bTrans marks it as owned by
                // this call.
                if (this.Transaction == null)
                {
                    this.Transaction = _conDb.BeginTransaction();
                    bTrans = true;
                }
				
                // Every save resets the printed, stock and processed flags to false, whatever they
                // held before; BookOut and ConvertTo set CompletelyProcessed later through
                // UpdateStatus.
                this.PrintoutOk = false;
                this.StockUpdated = false;
                this.CompletelyProcessed = false;
                
                string sqlTemp;
				// SqlCommand is read once: in add mode this assigns the next free IdDoc and yields
				// the INSERT, in edit mode the UPDATE, and with no edit mode an empty string, so
				// nothing is executed.
				sqlTemp = this.SqlCommand;
				if (sqlTemp	!= "")
				{
					this.Command.CommandText = sqlTemp;
					
					this.Command.ExecuteNonQuery();
				}
                // Still in add mode here, so the number just inserted is recorded in DocsIds
                // inside the same transaction.
                if (EditMode == enuEditModes.EditModeAdd)
				{
					this.PrepareNextId();
				}

                if (bTrans)
                {
                    this.Transaction.Commit();
                }
                // After success the handler is in update mode, so a further Update issues an
                // UPDATE instead of a second INSERT.
                this._iEditMode = enuEditModes.EditModeUpdate;
            
			}
			catch (Exception ex)
			{
				// Only an owned transaction is rolled back, and the exception goes on to the
				// caller through ThrowException.
				if (bTrans)
				{
                    this.Transaction.Rollback();
				}
				_clsExHandler.HandleException(ex,enuExHandling.ThrowException);
			}
			finally
			{
				// The command is cleared, and an owned transaction released, even after a failure.
				this.CommandClear();
				if (bTrans)
				{
					this.Transaction = null;
				}

			}
		}
        #endregion
    }
    #endregion
}
