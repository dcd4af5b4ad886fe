/*
 * Maps rows of tblEmployees_WorkingTimes onto accessors over the base table handler's field buffer
 * and builds the listing query for them. Both constructors run Init, which binds the handler to
 * the table and retypes the two time columns. Add then seeds the columns that need a value on a
 * new row. GetSqlSelect builds one SELECT per database family that joins employees, documents and
 * addresses and can add an attachment flag. SqlSelect is the same query without that flag.
 */
using System;
using System.Data;
using ZallaFen;
using static ZallaFen.DataTypes;

namespace ZenlaVik.Tables
{
    public class Employees_WorkingTimes: ZallaFen.TableHandlerDb
    {
        #region constructors

        public Employees_WorkingTimes (IDbConnection conDb)	: base(conDb)
        {
			this.Init();
        }

        public Employees_WorkingTimes (IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction) 
		{
			this.Init();
		}

		/// <summary>
		/// Calls the base Init with the table name first, because FieldIndex and _arrFields are
		/// only read after that call; the two time columns are then switched to TypeTime.
		/// </summary>
		private void Init()
		{

			this.Init ("tblEmployees_WorkingTimes");
            int iIdx;
            iIdx = this.FieldIndex("BeginningTime");
            _arrFields[iIdx].TypeCode = enuPeldaTix.TypeTime;
            iIdx = FieldIndex("EndingTime");
            _arrFields[iIdx].TypeCode = enuPeldaTix.TypeTime;

		}
        #endregion
        #region fieldnames
         /// <summary>
         /// Read-only: IdAuto has no setter, so the key is only ever read from the buffer.
         /// </summary>
         public object IdAuto
        {
            get { return this.FieldValGet("IdAuto"); }
        }
        public object IdCompany
        {
            get { return this.FieldValGet("IdCompany"); }
            set { this.FieldValSet("IdCompany", value); }
        }
        public object IdEmployee
        {
            get { return this.FieldValGet("IdEmployee"); }
            set { this.FieldValSet("IdEmployee", value); }
        }
        public object IdKindOfWork
        {
            get { return this.FieldValGet("IdKindOfWork"); }
            set { this.FieldValSet("IdKindOfWork", value); }
        }
        public object IdAdress
        {
            get { return this.FieldValGet("IdAdress"); }
            set { this.FieldValSet("IdAdress", value); }
        }
        public object IdWageType
        {
            get { return this.FieldValGet("IdWageType"); }
            set { this.FieldValSet("IdWageType", value); }
        }
        public object IsCompletelyProcessed
        {
            get { return this.FieldValGet("IsCompletelyProcessed"); }
            set { this.FieldValSet("IsCompletelyProcessed", value); }
        }
        public object WorkingDescription
        {
            get { return this.FieldValGet("WorkingDescription"); }
            set { this.FieldValSet("WorkingDescription", value); }
        }
        public object BeginningTime
        {
            get { return this.FieldValGet("BeginningTime"); }
            set { this.FieldValSet("BeginningTime", value); }
        }
        public object DurationInHours
        {
            get { return this.FieldValGet("DurationInHours"); }
            set { this.FieldValSet("DurationInHours", value); }
        }
        public object EndingTime
        {
            get { return this.FieldValGet("EndingTime"); }
            set { this.FieldValSet("EndingTime", value); }
        }
        public object CostingPerHour
        {
            get { return this.FieldValGet("CostingPerHour"); }
            set { this.FieldValSet("CostingPerHour", value); }
        }
        public object ReferToIdCompany
        {
            get { return this.FieldValGet("ReferToIdCompany"); }
            set { this.FieldValSet("ReferToIdCompany", value); }
        }
        public object ReferToIdDocType
        {
            get { return this.FieldValGet("ReferToIdDocType"); }
            set { this.FieldValSet("ReferToIdDocType", value); }
        }
        public object ReferToIdDoc
        {
            get { return this.FieldValGet("ReferToIdDoc"); }
            set { this.FieldValSet("ReferToIdDoc", value); }
        }
        public object Workday
        {
            get { return this.FieldValGet("Workday"); }
            set { this.FieldValSet("Workday", value); }
        }
        /// <summary>
        /// The other accessors hand back the raw object, but this getter converts through
        /// DataHandler.CBoolean, so callers get a bool.
        /// </summary>
        public Boolean IsPlanned
        {
            get { return DataHandler.CBoolean(this.FieldValGet("IsPlanned")); }
            set { this.FieldValSet("IsPlanned", value); }
        }
        public object LastUser
        {
            get { return this.FieldValGet("LastUser"); }
            set { this.FieldValSet("LastUser", value); }
        }
        public object LastUpdated
        {
            get { return this.FieldValGet("LastUpdated"); }
            set { this.FieldValSet("LastUpdated", value); }
        }
        /// <summary>
        /// Query without the attachment column; call GetSqlSelect(true) to get AttachmentCount as
        /// well.
        /// </summary>
        public String SqlSelect
        {
            get { return GetSqlSelect(false); }
        }
        #endregion

        #region methods

        /// <summary>
        /// Add a new record and set the obligate fields to their default values
        /// </summary>
        public override void Add()
        {
            // The defaults are written after base.Add so that they go into the newly added record.
            // IdCostCentre has no accessor in this class and is set by name through the base
            // method, as the text "0".
            base.Add();
            // Set obligate fields default values
            this.BeginningTime = "00:00:00";
            this.EndingTime = "00:00:00";
            // IdKindOfWork starts at 0, and the KindOfWork lookup in GetSqlSelect matches that
            // value against tblConstants.Nr in group WORK.
            this.IdKindOfWork = 0;
            base.FieldValSet("IdCostCentre", "0");
        }

        /// <summary>
        /// Construct SQL select statement and return it as string
        /// </summary>
        /// <param name="bUseAttachments"></param>
        /// <returns></returns>
        public String GetSqlSelect(Boolean bUseAttachments)
        {
            String sSql = "";
            String sSqlA = "";
            String sID = "";
            // sSqlA is only filled when attachments are requested; otherwise it stays empty and
            // the column list ends with the address names. The subquery yields a flag, not a
            // count: three attachments give 1, none give 0.
            if (bUseAttachments)
            {
                // Each dialect converts IdAuto to text in sID so it can be compared with SourceId,
                // then wraps the count in its own conditional: CASE with a signed cast here, IIF
                // for Access, and plain CASE in the last branch.
                if (this.mDatabaseType == DataHandler.SupportedDatabases.MySql)
                {
                    sID = "CAST(T.IdAuto AS char)";
                    sSqlA = ",CAST(CASE WHEN (SELECT COUNT(IdAuto) FROM tblFileAttachments WHERE " +
                        "SourceTable='tblEmployees_WorkingTimes' AND " +
                        "SourceField='IdAuto' AND " +
                        "SourceId=" + sID + ")" +
                        "=0 THEN 0 ELSE 1 END AS signed integer) AS AttachmentCount";
                }
                else if (this.mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sID = "CStr(T.IdAuto)";
                    sSqlA = ",IIF((SELECT COUNT(IdAuto) FROM tblFileAttachments WHERE " +
                        "SourceTable='tblEmployees_WorkingTimes' AND " +
                        "SourceField='IdAuto' AND " +
                        "SourceId=" + sID + ")" +
                        "=0,0,1) AS AttachmentCount";

                }
                else
                {
                    // MariaDB connections report MySql and take the CAST form above.
                    sID = "CONVERT(varchar,T.IdAuto)";
                    sSqlA = ",CASE WHEN (SELECT COUNT(IdAuto) FROM tblFileAttachments WHERE " +
                        "SourceTable='tblEmployees_WorkingTimes' AND " +
                        "SourceField='IdAuto' AND " +
                        "SourceId=" + sID + ")" +
                        "=0 THEN 0 ELSE 1 END AS AttachmentCount";

                }
            }

            // MySql and MariaDB get CONCAT for the Employee name and an escaped Grouping column;
            // every other type uses + for concatenation and writes Grouping unescaped.
            if ((this.mDatabaseType == DataHandler.SupportedDatabases.MySql) ||
                (this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB))
            {
                // Employees form the outer side of the LEFT JOIN, so an employee with no working
                // times still yields one row whose T columns are all NULL. A document matches only
                // on number, type and company together. LoanSum is duration times rate: 7.5 hours
                // at 40 per hour gives 300. WageType and KindOfWork look up Lettering in
                // tblConstants under the groups WAGETYPE and WORK.
                sSql = "SELECT T.*, E.Shortcut, E.Forename, E.Surname," +
                    "CONCAT(E.Surname,' ',E.Forename) AS Employee," +
                    "(SELECT tblDocs_Types.DocText FROM " +
                    " tblDocs_Types WHERE tblDocs_Types.ID=T.ReferToIdDocType) AS ReferToIdDocText, " +
                    "(SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants." +
                    DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) +
                    " ='WAGETYPE' AND tblConstants.Nr=T.IdWageType) AS WageType, " +
                    "(T.DurationInHours * T.CostingPerHour) AS LoanSum, " +
                    "(SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants." +
                    DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) +
                    " ='WORK' " +
                    "AND tblConstants.Nr=T.IdKindOfWork) AS KindOfWork, D.Subject, D.DocDate, A.CompanyName1, A.CompanyName2" + sSqlA +
                    " FROM (tblEmployees AS E LEFT JOIN (tblEmployees_WorkingTimes AS T " +
                    "LEFT JOIN tblDocs AS D ON (T.ReferToIdDoc = D.IdDoc) AND (T.ReferToIdDocType = D.IdDocType) AND (T.ReferToIdCompany = D.IdCompany)) " +
                    "ON E.ID = T.IdEmployee) LEFT JOIN tblAdress AS A ON T.IdAdress = A.ID";
            }
            else
            {
                // Same joins and columns as above. Employee is Surname, a space, then Forename, so
                // Surname X and Forename Y give "X Y".
                sSql = "SELECT T.*, E.Shortcut, E.Forename, E.Surname," +
                    "(E.Surname + ' ' + E.Forename) AS Employee," +
                    "(SELECT tblDocs_Types.DocText FROM " +
                    " tblDocs_Types WHERE tblDocs_Types.ID=T.ReferToIdDocType) AS ReferToIdDocText, " +
                    "(SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants.Grouping" +
                    "='WAGETYPE' AND tblConstants.Nr=T.IdWageType) AS WageType, " +
                    "(T.DurationInHours * T.CostingPerHour) AS LoanSum, " +
                    "(SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants.Grouping" +
                    "='WORK' " +
                    "AND tblConstants.Nr=T.IdKindOfWork) AS KindOfWork, D.Subject, D.DocDate, A.CompanyName1, A.CompanyName2" + sSqlA +
                    " FROM (tblEmployees AS E LEFT JOIN (tblEmployees_WorkingTimes AS T " +
                    "LEFT JOIN tblDocs AS D ON (T.ReferToIdDoc = D.IdDoc) AND (T.ReferToIdDocType = D.IdDocType) AND (T.ReferToIdCompany = D.IdCompany)) " +
                    "ON E.ID = T.IdEmployee) LEFT JOIN tblAdress AS A ON T.IdAdress = A.ID";
            }
            // Only the text is returned; the caller runs it.
            return sSql;
        }
        #endregion
   
    }   // end class
}       // end namespace
