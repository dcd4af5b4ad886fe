/*
 * Handles rows of tblPrivacy_Request. Init marks the request, end and answered dates as dates and
 * LastUpdated as date-time. SqlSelect returns a database-specific query that joins each request to
 * its employee, address and contact, and adds a display text that falls back to the contact's
 * name. Add pre-fills a new request with today's date and an end date one month later.
 */
#region Imports Statements
using ZallaFen;
using System;
using System.Data;
#endregion
namespace ZenlaVik.Tables
{
    public class Privacy_Request : TableHandlerDb
    {
        #region Constructors
        public Privacy_Request(IDbConnection conDb) : base(conDb)
        {
            Init();
        }
        public Privacy_Request(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
        {
            Init();
        }
        #region Init
        /// <summary>
        /// The base Init with the table name runs first; the four overrides after it retype
        /// RequestDate, EndDate and RequestAnsweredDate as dates and LastUpdated as date-time.
        /// </summary>
        private void Init()
        {
            Init("tblPrivacy_Request");
            // change properties of fields

			int pFieldIndex = FieldIndex("RequestDate");
			_arrFields[pFieldIndex].TypeCode= DataTypes.enuPeldaTix.TypeDate;
			pFieldIndex = FieldIndex("EndDate");
			_arrFields[pFieldIndex].TypeCode= DataTypes.enuPeldaTix.TypeDate;
			pFieldIndex = FieldIndex("RequestAnsweredDate");
			_arrFields[pFieldIndex].TypeCode= DataTypes.enuPeldaTix.TypeDate;
			pFieldIndex = FieldIndex("LastUpdated");
			_arrFields[pFieldIndex].TypeCode= DataTypes.enuPeldaTix.TypeDateTime;

		}
        #endregion Init
        #endregion Constructors
        #region Prop's Tablefields
        public object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }
        public object RequestDate
        {
            get { return FieldValGet("RequestDate"); }
            set { FieldValSet("RequestDate", value); }
        }
        public object LastUser
        {
            get { return FieldValGet("LastUser"); }
            set { FieldValSet("LastUser", value); }
        }
        public object LastUpdated
        {
            get { return FieldValGet("LastUpdated"); }
            set { FieldValSet("LastUpdated", value); }
        }
        public object EndDate
        {
            get { return FieldValGet("EndDate"); }
            set { FieldValSet("EndDate", value); }
        }
        public object DescriptionLine1
        {
            get { return FieldValGet("DescriptionLine1"); }
            set { FieldValSet("DescriptionLine1", value); }
        }
        public object IdEmployee
        {
            get { return FieldValGet("IdEmployee"); }
            set { FieldValSet("IdEmployee", value); }
        }
        public object IdAdress
        {
            get { return FieldValGet("IdAdress"); }
            set { FieldValSet("IdAdress", value); }
        }
        public object IdContact
        {
            get { return FieldValGet("IdContact"); }
            set { FieldValSet("IdContact", value); }
        }
        public object ContactDescription
        {
            get { return FieldValGet("ContactDescription"); }
            set { FieldValSet("ContactDescription", value); }
        }
        public object Notice
        {
            get { return FieldValGet("Notice"); }
            set { FieldValSet("Notice", value); }
        }
        public object NoticeInternal
        {
            get { return FieldValGet("NoticeInternal"); }
            set { FieldValSet("NoticeInternal", value); }
        }
        public object IsValidRequest
        {
            get { return FieldValGet("IsValidRequest"); }
            set { FieldValSet("IsValidRequest", value); }
        }
        public object IsCompletelyProcessed
		{
			get {  return FieldValGet("IsCompletelyProcessed"); }
			set {  FieldValSet("IsCompletelyProcessed", value); }
		}
        public object IdCompany
		{
			get {  return FieldValGet("IdCompany"); }
			set {  FieldValSet("IdCompany", value); }
		}
        public object RequestAnsweredDate
		{
			get {  return FieldValGet("RequestAnsweredDate"); }
			set {  FieldValSet("RequestAnsweredDate", value); }
		}
        #endregion
        #region properties

        /// <summary>
        /// Returns a SELECT without WHERE or ORDER BY, so callers can append their own conditions.
        /// LEFT JOINs keep requests that have no employee, address or contact, with the joined
        /// columns null. Any database type without a case below gets an empty string.
        /// </summary>
        public string SqlSelect
        {
            get
            {
                string sqlSelect = "";

                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        // Access uses + for concatenation and nested IIF to treat a null
                        // ContactDescription as empty. For example, with an empty description, a
                        // contact with Surname S and Forename F gives ContactDescriptionText "S
                        // F"; otherwise the stored description is used.
                        sqlSelect = "SELECT R.*, E.Shortcut, E.Forename, E.Surname, (E.Surname + ' ' + E.Forename) AS Employee, A.CompanyName1, A.CompanyName2, C.Forename AS Contact_Forename, C.Surname AS Contact_Surname, (C.Surname + ' ' + C.Forename) AS Contact, " +
                            "IIF(IIF(R.ContactDescription IS NULL, '', R.ContactDescription) = '', (C.Surname + ' ' + C.Forename),R.ContactDescription) AS ContactDescriptionText " +
                            "FROM ((tblPrivacy_Request AS R LEFT JOIN tblEmployees AS E ON R.IdEmployee = E.ID) " +
                            "LEFT JOIN tblAdress AS A ON R.IdAdress = A.ID) LEFT JOIN tblAdress_Contacts AS C ON R.IdContact = C.IdAuto";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.SqlAzure:
                        // SQL Server uses IsNull for the same fallback. With +, a null surname or
                        // forename makes the combined name null under the default
                        // null-concatenation setting.
                        sqlSelect = "SELECT R.*, E.Shortcut, E.Forename, E.Surname, (E.Surname + ' ' + E.Forename) AS Employee, A.CompanyName1, A.CompanyName2, C.Forename AS Contact_Forename, C.Surname AS Contact_Surname, (C.Surname + ' ' + C.Forename) AS Contact, " +
                        "CASE WHEN IsNull(R.ContactDescription,'')='' THEN (C.Surname + ' ' + C.Forename) ELSE R.ContactDescription END AS ContactDescriptionText " +
                        "FROM ((tblPrivacy_Request AS R LEFT JOIN tblEmployees AS E ON R.IdEmployee = E.ID) " +
                        "LEFT JOIN tblAdress AS A ON R.IdAdress = A.ID) LEFT JOIN tblAdress_Contacts AS C ON R.IdContact = C.IdAuto";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MySqlOdbc:
                    case DataHandler.SupportedDatabases.MariaDB:
                        // MySQL, MariaDB and MySqlOdbc use CONCAT and IFNULL. CONCAT also yields
                        // null when any part is null, so a request without a contact gets null for
                        // Contact and for the fallback text.
                        sqlSelect = "SELECT R.*, E.Shortcut, E.Forename, E.Surname, CONCAT(E.Surname,' ',E.Forename) AS Employee, A.CompanyName1, A.CompanyName2, C.Forename AS Contact_Forename, C.Surname AS Contact_Surname, CONCAT(C.Surname,' ',C.Forename) AS Contact, " +
                            "CASE WHEN IFNULL(R.ContactDescription,'')='' THEN CONCAT(C.Surname,' ',C.Forename) ELSE R.ContactDescription END AS ContactDescriptionText " +
                            "FROM ((tblPrivacy_Request AS R LEFT JOIN tblEmployees AS E ON R.IdEmployee = E.ID) " +
                            "LEFT JOIN tblAdress AS A ON R.IdAdress = A.ID) LEFT JOIN tblAdress_Contacts AS C ON R.IdContact = C.IdAuto";
                        break;

                }
                return sqlSelect;


            }
        }
        #endregion
		#region Wrapper Methods
		/// <summary>
		/// The dates are set after base.Add so that they land on the new record. Today has no time
		/// part. AddMonths clamps to the last day of a shorter following month, so a request
		/// created on the 31st ends on the 30th or earlier.
		/// </summary>
		public override void Add()
		{
			base.Add();
			RequestDate = System.DateTime.Today;
            EndDate = System.DateTime.Today.AddMonths(1);
		}
		#endregion Wrapper Methods
    }
}
