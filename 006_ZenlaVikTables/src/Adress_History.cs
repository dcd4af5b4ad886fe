/*
 * Two table handlers built on TableHandlerDb: one for address history records and one for a table
 * with only ID and Val columns. Each constructor calls Init, which names the table. For
 * Adress_History, Init also marks ID as primary key and types the two report dates as dates.
 * Column properties read and write the base field array as plain objects. Adress_History adds SQL
 * text queries on the shared Command, and each of them calls CommandClear in finally. Its Add
 * assigns an ID from FreeId, and its Update validates that ID and rejects duplicates while adding.
 */
using System;
using System.Data;
using System.Globalization;
using ZallaFen;
using ZenlaVik.Tables;


namespace ZenlaVik.Tables
{
	/// <summary>
	/// TableHandler for Table: Adress_History
	/// </summary>
	public class Adress_History : ZallaFen.TableHandlerDb
	{
        /// <summary>
        /// Cache for the Constants property: created on first access with this handler's connection
        /// and transaction, then reused.
        /// </summary>
        private Constants mclsConstants;

		#region "Public members"

        /// <summary>
        /// Create TableHandler for the Table
        /// </summary>
        /// <param name="conDb">Database connection</param>
        public Adress_History(IDbConnection conDb)
            : base(conDb)
        {
            // Both constructors end here, so the field setup in Init applies whichever
            // connection/transaction pair is used.
            this.Init();
        }

        /// <summary>
        /// Create TableHandler for the Table
        /// </summary>
        /// <param name="conDb">Database connection</param>
        /// <param name="transaction">Transaction to be used</param>
        public Adress_History(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            this.Init();
        }

        #region Fields and FieldStructure

        private void Init()
        {
            // The FieldIndex lookups below index into _arrFields, so the base table setup has to
            // run before them.
            this.Init("tblAdress_History");
            int iIndex;
            //Primary key field(s)
            iIndex = FieldIndex("ID");
            // ID is the only field flagged as primary key; Update and Exists work with this value.
            _arrFields[iIndex].PrimaryKey = true;

            //Type conversions needed because of ODBC specialities
            iIndex = FieldIndex("DateOfReport");
            // Forces the field type code to TypeDate regardless of what the base setup assigned.
            _arrFields[iIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;

            iIndex = FieldIndex("DateOfReportEnd");
            _arrFields[iIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;
        }
		#region Public properties, get/set fields form field array
		/// <summary>
		/// All column properties return object and pass values straight through
		/// FieldValGet/FieldValSet, so callers do their own conversion.
		/// </summary>
		public object IdEmployee1
		{
			get {return this.FieldValGet("IdEmployee1");}
			set {this.FieldValSet("IdEmployee1", value);}
        }
		public object IdEmployee2
		{
			get {return this.FieldValGet("IdEmployee2");}
			set {this.FieldValSet("IdEmployee2", value);}
        }
        public object IdEmployee3
        {
            get { return this.FieldValGet("IdEmployee3"); }
            set { this.FieldValSet("IdEmployee3", value); }
        }
        public object ID
		{
			get {return this.FieldValGet("ID");}
			set {this.FieldValSet("ID", value);}
        }
        public object IdAdress
        {
            get { return this.FieldValGet("IdAdress"); }
            set { this.FieldValSet("IdAdress", value); }
        }
        public object IdAdressContact
        {
            get { return this.FieldValGet("IdAdressContact"); }
            set { this.FieldValSet("IdAdressContact", value); }
        }
        public object Subject
        {
            get { return this.FieldValGet("Subject"); }
            set { this.FieldValSet("Subject", value); }
        }
        public object Report
        {
            get { return this.FieldValGet("Report"); }
            set { this.FieldValSet("Report", value); }
        }
        public object ReportPlain
        {
            get { return this.FieldValGet("ReportPlain"); }
            set { this.FieldValSet("ReportPlain", value); }
        }
        public object IdHistoryType
        {
            get { return this.FieldValGet("IdHistoryType"); }
            set { this.FieldValSet("IdHistoryType", value); }
        }
        public object DateOfReport
        {
            get { return this.FieldValGet("DateOfReport"); }
            set { this.FieldValSet("DateOfReport", value); }
        }
        public object DateOfReportEnd
        {
            get { return this.FieldValGet("DateOfReportEnd"); }
            set { this.FieldValSet("DateOfReportEnd", value); }
        }
        public object IdAppointment
        {
            get { return this.FieldValGet("IdAppointment"); }
            set { this.FieldValSet("IdAppointment", value); }
        }
        public object ReferToIdCompany
        {
            get { return this.FieldValGet("ReferToIdCompany"); }
            set { this.FieldValSet("ReferToIdCompany", value); }
        }
        public object ReferToIdDoc
        {
            get { return this.FieldValGet("ReferToIdDoc"); }
            set { this.FieldValSet("ReferToIdDoc", value); }
        }
        public object ReferToIdDocType
        {
            get { return this.FieldValGet("ReferToIdDocType"); }
            set { this.FieldValSet("ReferToIdDocType", value); }
        }
        public object IsCompletelyProcessed
        {
            get { return this.FieldValGet("IsCompletelyProcessed"); }
            set { this.FieldValSet("IsCompletelyProcessed", value); }
        }
        /// <summary>
        /// Runs a fresh COUNT query on every read, so repeated access hits the database each time;
        /// any error is reported through the exception handler and the property then returns false.
        /// </summary>
        public bool HasFileAttachment
        {
            get
            {
                bool bHasFileAttachment = false;
                try
                {
                    // The current ID goes through Convert.ToString and quote doubling and is
                    // compared as a string literal against SourceId, together with fixed
                    // SourceTable and SourceField values.
                    string sSql = "SELECT COUNT(IdAuto) FROM tblFileAttachments" +
                                    "	WHERE SourceTable='tblAdress_History' AND SourceField='ID' AND SourceId='" + EscapeSqlString(Convert.ToString(this.ID)) + "'";
                    this.Command.CommandText = sSql;
                    int iCountAtt = DataHandler.CInt(this.Command.ExecuteScalar());
                    if (iCountAtt > 0)
                        bHasFileAttachment = true;
                }
                catch (Exception ex)
                {
                    this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                }
                finally
                {
                    // Clearing in finally leaves the shared Command empty for the next method,
                    // even when the query failed.
                    this.CommandClear();
                }

                return bHasFileAttachment;
            }
        }

        /// <summary>
        /// The cached instance has its Transaction reassigned on every access, so it follows this
        /// handler's current transaction even if that changed after creation.
        /// </summary>
        public Constants Constants
        {
            get
            {
                if (mclsConstants == null)
                    mclsConstants = new Constants(_conDb, Transaction);

                mclsConstants.Transaction = this.Transaction;
                return mclsConstants;
            }
        }

		#endregion
		#endregion
		#endregion

		#region Add/Update/Delete/Get-Methods
        /// <summary>
        /// After the base add, ID is filled from FreeId so the new record has a key before Update,
        /// which then checks that key for duplicates.
        /// </summary>
        public override void Add()
        {
            base.Add();
            this.ID = this.FreeId;
        }

        /// <summary>
        /// Reads all records from table for a particular address Id
        /// </summary>
        /// <param name="sIdAdress"></param>
        /// <returns></returns>
        public DataTable GetDataTable(string sIdAdress)
        {
            // No employee, due-date or processed filter, sorted by ID ascending; an empty
            // sIdAdress returns every record.
            return GetDataTable(sIdAdress, "", false, false, "ORDER BY ID ASC");
        }

        /// <summary>
        /// Reads all records from table for a particular address and employee, at which the records must be due
        /// </summary>
        /// <param name="sIdAdress"></param>
        /// <param name="sIdEmployee"></param>
        /// <param name="bOnlyUndischarged">If true, inserts only such records, as have undischarged due date</param>
        /// <param name="bIsCompletelyProcessed">If true, quiries only an incompletely processed record, 
        /// else completely processed records</param>
        /// <returns></returns>
        public DataTable GetDataTable(string sIdAdress, string sIdEmployee, bool bOnlyUndischarged, bool bIsCompletelyProcessed, string sort)
        {
            // Builds H.* plus address columns and a history type text column, appends one WHERE
            // condition per active filter, appends sort, and fills a DataSet through an adapter;
            // on error the exception is handled with a message and null is returned.
            DataTable clsDt = null;
            IDataReader rstData = null;
            try
            {
                string sSql = "SELECT H.*,";
                string sHistoryTypeText = "";
                // The history type text is Lettering from tblConstants in group ADDHISTTYPE where
                // Nr equals IdHistoryType as a number; only the numeric conversion syntax differs
                // per database.
                switch (this.mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        // Access form: NULL and '' both become 0 before CLng, so '' looks up Nr=0
                        // and '3' looks up Nr=3.
                        sHistoryTypeText += " (SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='ADDHISTTYPE' AND tblConstants.Nr=CLng(IIF(IdHistoryType Is NULL,0,IIF(IdHistoryType='',0,IdHistoryType)))) AS HistoryTypeText ";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.SqlServerExpress:
                        sHistoryTypeText = sHistoryTypeText + " (SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='ADDHISTTYPE' AND tblConstants.Nr=CONVERT(int, " + DataHandler.IsNullCondition("IdHistoryType", "0", this.mDatabaseType) + ")) AS HistoryTypeText ";
                        break;
                    default:
                        sHistoryTypeText = sHistoryTypeText + " (SELECT Lettering FROM tblConstants WHERE tblConstants.Grouping='ADDHISTTYPE' AND tblConstants.Nr=CAST(" + DataHandler.IsNullCondition("IdHistoryType", "0", this.mDatabaseType) + " as unsigned)) AS HistoryTypeText ";
                        break;
                }

                // LEFT JOIN keeps history rows without a matching address; their address columns
                // come back null.
                sSql = sSql + "A.CompanyName1, A.CompanyName2," + sHistoryTypeText +
                        ", A.Street,A.Zip, A.City, A.IdCountry, A.Matchcode,A.Phone,A.Fax FROM tblAdress_History H LEFT JOIN tblAdress A ON A.ID=H.IdAdress";

                string sWhere = "";

                // Only the empty string skips this filter; null passes the test, EscapeSqlString
                // returns null, and concatenation turns it into IdAdress=''.
                if (sIdAdress != "")
                    sWhere = " WHERE H.IdAdress='" + EscapeSqlString(sIdAdress) + "'";

                // Each filter opens the WHERE clause if it is still empty, otherwise it is joined
                // with AND; e.g. address plus employee gives " WHERE H.IdAdress='7' AND (...)".
                if (sIdEmployee != "")
                {
                    if (sWhere == "")
                        sWhere = " WHERE ";
                    else
                        sWhere += " AND ";

                    // The employee is matched in IdEmployee1 or IdEmployee2.
                    sWhere += "(H.IdEmployee1='" + EscapeSqlString(sIdEmployee) + "' OR H.IdEmployee2='" + EscapeSqlString(sIdEmployee) + "')";
                }

                if (bOnlyUndischarged)
                {
                    if (sWhere == "")
                        sWhere = " WHERE ";
                    else
                        sWhere += " AND ";

                    // Keeps records whose DateOfReport lies after the current time, rendered as a
                    // date literal for the active database by CSqlVal.
                    sWhere += "(H.DateOfReport > " + DataHandler.CSqlVal(DateTime.Now, DataTypes.enuPeldaTix.TypeDate, this.mDatabaseType) + ")";
                }

                // When true, keeps rows whose IsCompletelyProcessed is 0 or null; when false no
                // condition is added, so processed and unprocessed rows both return.
                if (bIsCompletelyProcessed)
                {
                    if (sWhere == "")
                        sWhere = " WHERE ";
                    else
                        sWhere += " AND ";
                    sWhere += DataHandler.IsNullCondition("IsCompletelyProcessed", "0", this.mDatabaseType) + "=0";
                }

                // sort is appended verbatim after a space, so callers pass a full clause such as
                // "ORDER BY ID ASC"; an empty string leaves the order to the database.
                IDataAdapter clsDa = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, sSql + sWhere + " " + sort);
                DataSet clsDs = new DataSet(this.Tablename);
                clsDa.Fill(clsDs);
                // The query yields a single result set, which becomes the returned table.
                clsDt = clsDs.Tables[0];
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
                if (rstData != null)
                {
                    rstData.Close();
                    rstData.Dispose();
                }
            }
            return clsDt;
        }

        /// <summary>
        /// Loads the first record referring to the given company, document type and document into
        /// the field array and returns true; otherwise false, with any error handled according to
        /// onEx.
        /// </summary>
        public bool Read2(
          object idCompany,
          object idDocType,
          object idDoc,
          ExHandler.enuExHandling onEx)
        {
            IDataReader reader = null;
            try
            {
                string sSql;
                // Each id becomes an invariant-culture number and is embedded unquoted; a value
                // that cannot convert throws here and ends in the catch below.
                string sIdCompany = NumericSqlLiteral(idCompany);
                string sIdDocType = NumericSqlLiteral(idDocType);
                string sIdDoc = NumericSqlLiteral(idDoc);
                // MySQL and MariaDB limit with LIMIT 1, every other database type with TOP 1.
                if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql || this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                    sSql = "SELECT * FROM tblAdress_History WHERE ReferToIdCompany=" + sIdCompany + " AND ReferToIdDocType=" + sIdDocType + " AND ReferToIdDoc=" + sIdDoc + " LIMIT 1";
                else
                    sSql = "SELECT TOP 1 * FROM tblAdress_History WHERE ReferToIdCompany=" + sIdCompany + " AND ReferToIdDocType=" + sIdDocType + " AND ReferToIdDoc=" + sIdDoc;
                this.Command.CommandText = sSql;
                reader = this.Command.ExecuteReader();
                if (reader.Read())
                {
                    this.FillFieldArray(reader);
                    return true;
                }
                // The message key joins the three ids with dashes, e.g. 5, 2, 1007 gives
                // "5-2-1007"; false is returned either way.
                this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, idCompany.ToString() + "-" + idDocType.ToString() + "-" + idDoc.ToString());
                return false;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                this.CommandClear();
            }
        }

        /// <summary>
        /// An invalid ID throws before anything else; in add mode an existing ID raises
        /// RecordAlreadyExists, and only then is the base update run.
        /// </summary>
        public override void Update()
        {
            this.CheckId(this.ID, ExHandler.enuExHandling.ThrowException);
            if (this.EditMode == TableHandler.enuEditModes.EditModeAdd && this.Exists(this.ID.ToString(), ExHandler.enuExHandling.IgnoreException))
                this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, this.ID);
            base.Update();
        }

		/// <summary>
		/// Validates
		/// </summary>
		/// <param name="id"></param>
		/// <param name="onEx"></param>
		public bool CheckId(object id, ExHandler.enuExHandling onEx)
		{
            // The ID must be a string of 1 to 50 characters; failure returns false and is handled
            // per onEx.
            bool Res = true;
			try
			{
				// Field check
				DataHandler.CheckValue(id, DataTypes.enuPeldaTix.TypeString,
						1, 50, ExHandler.enuExHandling.ThrowException, "ID");
			}
			catch (Exception ex)
			{
                Res = false;
				this._clsExHandler.HandleException(ex, onEx);
			}

            return Res;
		}

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' literal, e.g. O'Neil becomes
        /// O''Neil; null is returned unchanged.
        /// </summary>
        private static string EscapeSqlString(string sValue)
        {
            if (sValue == null)
                return null;
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Convert.ToDecimal returns 0 for null, so null becomes "0"; 42 becomes "42" and 3.5
        /// becomes "3.5", always with a dot.
        /// </summary>
        private static string NumericSqlLiteral(object value)
        {
            decimal dValue = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            return dValue.ToString(CultureInfo.InvariantCulture);
        }
		#endregion
	}
}

namespace ZenlaVik.Tables
{
    /// <summary>
    /// TableHandler for Table: Application
    /// </summary>
    public class Application : ZallaFen.TableHandlerDb
    {
        #region "Public members"

        /// <summary>
        /// Create TableHandler for the Table
        /// </summary>
        /// <param name="conDb">Database connection</param>
        public Application(IDbConnection conDb)
            : base(conDb)
        {
            // Runs the table setup below, as in the second constructor.
            this.Init();
        }

        /// <summary>
        /// Create TableHandler for the Table
        /// </summary>
        /// <param name="conDb">Database connection</param>
        /// <param name="transaction">Transaction to be used</param>
        public Application(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            this.Init();
        }

        #region Fields and FieldStructure

        private void Init()
        {
            // Only names the table: no primary key flag or type overrides are set here.
            this.Init("tblApplication");
        }
        #region Public properties, get/set fields form field array
        /// <summary>
        /// ID and Val pass straight through the base field array like the Adress_History
        /// properties.
        /// </summary>
        public object ID
        {
            get { return this.FieldValGet("ID"); }
            set { this.FieldValSet("ID", value); }
        }
        public object Val
        {
            get { return this.FieldValGet("Val"); }
            set { this.FieldValSet("Val", value); }
        }

        #endregion
        #endregion

    }
    #endregion
}
