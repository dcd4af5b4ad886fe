/*
 * Maps rows of tblDocs_Service, the service lines attached to a document, onto field accessors
 * from TableHandlerDb. The key is IdCompany, IdDocType and IdDoc; they are held in private ints
 * and written into the fields when Add or SqlCommand runs. Locate and Read use the company and
 * document type to pick one row by IdDoc, either an exact match or a step from a given id. Lookups
 * for accounting, kind of service and employee name go through lazily created Constants and
 * Employees helpers. Those helpers share this handler's connection and current transaction.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using ZallaFen;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Set IdCompany, IdDocType and IdDoc before calling Add, Locate, Read or anything that uses
	/// SqlCommand, because those members read the stored ints and not the field values.
	/// </summary>
	public class DocsService : TableHandlerDb
	{
        /// <summary>
        /// Lazily created helpers reused by the lookup properties; each getter hands its helper the
        /// current Transaction.
        /// </summary>
        private Constants mclsConstants = null;
        private Employees mclsEmployees = null;
        private Objects mclsObjects = null;

        /// <summary>
        /// Key values held apart from the field array and copied into it by Add and SqlCommand.
        /// </summary>
        private int miIdCompany;
        private int miIdDocType;
        private int miIdDoc;

        public DocsService(IDbConnection conDb) :
			base(conDb)
		{
			Init();
		}

        public DocsService(IDbConnection conDb, IDbTransaction transaction):
            base(conDb, transaction)
        {
            Init();
        }

        private void Init()
		{
			// The field settings below find entries of _arrFields by column name, so they come
			// after the table-level Init call.
			Init("tblDocs_Service");

            int i = FieldIndex("IdCompany");
            _arrFields[i].PrimaryKey = true;

            i = FieldIndex("IdDocType");
            _arrFields[i].PrimaryKey = true;

            i = FieldIndex("IdDoc");
            _arrFields[i].PrimaryKey = true;

            i = FieldIndex("TermTime");
            // TermTime is flagged as a time value rather than left at the type it gets by default.
            _arrFields[i].TypeCode = DataTypes.enuPeldaTix.TypeTime;
        }

        public Constants Constants
        {
            get
            {
                if (mclsConstants == null)
                {
                    mclsConstants = new Constants(_conDb, Transaction);
                }

                // The transaction is reassigned on every access, including the first, so the
                // helper always follows this handler's current transaction.
                mclsConstants.Transaction = Transaction;
                
                return mclsConstants;
            }
        }

        public Objects Objects
        {
            get
            {
                if (mclsObjects == null)
                {
                    // The helper is built for the IdCompany in effect on first access, and later
                    // changes to IdCompany do not rebuild it.
                    mclsObjects = new Objects(_conDb, Transaction, DataHandler.CInt(IdCompany), 70);
                }
                else
                {
                    mclsObjects.Transaction = Transaction;
                }

                return mclsObjects;
            }

        }

        public Employees Employees
        {
            get
            {
                if (this.mclsEmployees == null)
                {
                    this.mclsEmployees = new Employees(this._conDb, this.Transaction);
                }
                else
                {
                    this.mclsEmployees.Transaction = Transaction;
                }

                return this.mclsEmployees;
            }

        }

        /// <summary>
        /// Returns the employee record for IdEmployee, or null when there is none.
        /// </summary>
        private Employees Employee
        {
            get
            {
                // An IdEmployee that Zero2Space turns into an empty string counts as no employee.
                if (DataHandler.Zero2Space(IdEmployee) == "" )
                {
                    return null;
                }

                // Reads again only when the cached Employees does not already hold this ID; IDs
                // are compared as strings so the boxed field value and the ID compare by text.
                if (this.Employees.IsNothing || this.Employees.ID.ToString() != this.IdEmployee.ToString())
                {
                    this.Employees.Read(this.IdEmployee.ToString(), ExHandler.enuExHandling.IgnoreException);
                }
                
                // The read above ignores exceptions, so this second check catches a failed or
                // empty read and returns null instead of a stale record.
                if (this.Employees.IsNothing || this.Employees.ID.ToString() != this.IdEmployee.ToString())
                {
                    return null;
                }

                return this.Employees;
            }

        }
        public string Accounting
        {
            get
            {
                // Looks up IdAccounting among the accounting-type constants and returns its
                // Lettering; an empty string if the read fails.
                if (this.Constants.Read(this.Constants.TypeAccounting, DataHandler.CInt(this.FieldValGet("IdAccounting")), ExHandler.enuExHandling.IgnoreException))
                {
                    return this.Constants.Lettering.ToString();
                }

                return "";
            }
        }
        public string EmployeeSurAndForename
        {
            get
            {
                if (this.Employee == null)
                {
                    return "";
                }

                // Formats as "Surname, Forename", for example "Smith, Anna"; an empty string when
                // no employee is found.
                return this.Employee.Surname + ", " + this.Employee.Forename;
            }
        }

        public int IdCompany
        {
            get { return this.miIdCompany; }
            set { this.miIdCompany = value; }
        }

        /// <summary>
        /// IdDocType and IdDoc have setters only; the stored values are read back only by Add,
        /// SqlCommand and Locate.
        /// </summary>
        public int IdDocType
        {
            set { this.miIdDocType = value; }
        }

        public int IdDoc
        {
            set { this.miIdDoc = value; }
        }

        public object IdEmployee
        {
            get
            {
                return this.FieldValGet("IdEmployee");
            }
            set
            {
                FieldValSet("IdEmployee", value);
            }
        }

        public object IdObject
        {
            get
            {
                return FieldValGet("IdObject");
            }

            set
            {
                FieldValSet("IdObject", value);
            }
        }

        public object IdLine
        {
            get
            {
                return FieldValGet("IdLine");
            }

            set
            {
                FieldValSet("IdLine", value);
            }
        }

        public object Description
        {
            get
            {
                return FieldValGet("Description");
            }

            set
            {
                FieldValSet("Description", value);
            }
        }

        public string KindOfService
        {
            get
            {
                // Same lookup as Accounting, but for IdKindOfService against the service-type
                // constants.
                if (this.Constants.Read(this.Constants.TypeService, DataHandler.CInt(this.FieldValGet("IdKindOfService")), ExHandler.enuExHandling.IgnoreException))
                {
                    return this.Constants.Lettering.ToString();
                }

                return "";
            }
        }
        public override string SqlCommand
        {
            get
            {
                // The stored keys overwrite whatever key values the fields hold before the base
                // class builds its statement, so the row written is the one named by the setters.
                FieldValSet("IdCompany", miIdCompany);
                FieldValSet("IdDocType", miIdDocType);
                FieldValSet("IdDoc", miIdDoc);

                return base.SqlCommand;
            }
        }

        public object TermDate
        {
            get
            {
                return this.FieldValGet("TermDate");
            }
            set
            {
                this.FieldValSet("TermDate", value);
            }
        }

        public object TermTime
        {
            get
            {
                return this.FieldValGet("TermTime");
            }
            set
            {
                FieldValSet("TermTime", value);
            }
        }
        public override void Add()
        {
            // The keys are set after base.Add so that whatever base.Add leaves in the key fields
            // is replaced by the stored values.
            base.Add();

            //--> Übernahm IDs
			base.FieldValSet("IdCompany", this.miIdCompany);
            base.FieldValSet("IdDocType", this.miIdDocType);
            base.FieldValSet("IdDoc", this.miIdDoc);
        }

        private void CheckId(object IdCompany, object DocType, object IdDoc)
        {
            try
            {
                DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeInt32, "1", "", ExHandler.enuExHandling.ThrowException);
                DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeInt32, "1", "", ExHandler.enuExHandling.ThrowException);
                DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeInt32, "1", "", ExHandler.enuExHandling.ThrowException);
            }
            catch (Exception e)
            {
                _clsExHandler.HandleException(e, ExHandler.enuExHandling.ThrowException);
            }
        }

        private static string SqlNumber(string value)
        {
            long lValue;

            // Accepts only an optionally signed integer after trimming, under the invariant
            // culture; for example " 42 " gives "42", while "4a" or null throws ArgumentException.
            // Only this canonical digit form is joined into the SQL.
            if (value == null || !long.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
            {
                throw new ArgumentException("Invalid document id: " + value);
            }

            return lValue.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Locate(string IdDoc, TableHandler.enuMoveDirections Direction, ExHandler.enuExHandling OnEx)
        {
            IDataReader dReader = null;
            string sSQL;

            try
            {
                sSQL = "";

                // Both dialects filter on the stored company and document type; SQL Server
                // variants take one row with TOP 1, and MySQL/MariaDB get LIMIT 1 appended after
                // the ORDER BY further down.
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.SqlServerExpress:
                    case DataHandler.SupportedDatabases.SqlAzure:
                        sSQL = "SELECT TOP 1 * FROM " + Tablename +
                                            " WHERE IdCompany=" + this.miIdCompany +
                                            " AND IdDocType=" + this.miIdDocType;
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSQL = "SELECT * FROM " + Tablename +
                                            " WHERE IdCompany=" + this.miIdCompany +
                                            " AND IdDocType=" + this.miIdDocType;
                        break;
                }

                switch (Direction)
                {
                    // FindFirst returns the nearest IdDoc at or below the given one. For example,
                    // with ids 3, 7 and 9, asking for 8 yields 7. FindNext returns the nearest at
                    // or above, so 8 yields 9.
                    case enuMoveDirections.FindFirst:
                        sSQL = sSQL + " AND IdDoc <= " + SqlNumber(IdDoc) + " ORDER BY IdDoc DESC";
                        break;

                    case enuMoveDirections.FindNext:
                        sSQL = sSQL + " AND IdDoc >= " + SqlNumber(IdDoc) + " ORDER BY IdDoc ASC";
                        break;

                    // MoveFirst and MoveLast ignore IdDoc, so SqlNumber is not called and a null
                    // id is accepted there.
                    case enuMoveDirections.MoveFirst:
                        sSQL = sSQL + " ORDER BY IdDoc ASC";
                        break;

                    // MovePrevious and MoveNext exclude the given id. From 7 among 3, 7 and 9 they
                    // give 3 and 9.
                    case enuMoveDirections.MovePrevious:
                        sSQL = sSQL + " AND IdDoc < " + SqlNumber(IdDoc) + " ORDER BY IdDoc DESC";
                        break;

                    case enuMoveDirections.MoveNext:
                        sSQL = sSQL + " AND IdDoc > " + SqlNumber(IdDoc) + " ORDER BY IdDoc ASC";
                        break;

                    case enuMoveDirections.MoveLast:
                        sSQL = sSQL + " ORDER BY IdDoc DESC";
                        break;

                    default:
                        // MoveTo and any other direction need an exact IdDoc match.
                        sSQL = sSQL + " AND IdDoc=" + SqlNumber(IdDoc);
                        break;
                }

                // Added last because LIMIT must follow ORDER BY.
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                {
                    sSQL = sSQL + " LIMIT 1";
                }

                Command.CommandText = sSQL;

                dReader = Command.ExecuteReader();

                if (dReader.Read())
                {
                    FillFieldArray(dReader);

                    return true;
                }
                else
                {
                    // Only the exact-match case reports which key was missing, as company-doc, for
                    // example "5-1203".
                    if (Direction == enuMoveDirections.MoveTo)
                    {
                        _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, this.miIdCompany + "-" + IdDoc);
                    }
                    else
                    {
                        _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                // Errors from the query, from SqlNumber and from the not-found path above all end
                // here, and OnEx decides how they are handled; the method then returns false.
                _clsExHandler.HandleException(e, OnEx);

                return false;
            }
            finally
            {
                if (dReader != null)
                {
                    dReader.Close();
                    dReader.Dispose();
                }

                // The reader is closed before CommandClear so the command can be reused for the
                // next query.
                CommandClear();
            }
        }

        /// <summary>
        /// A plain read is an exact-match Locate within the stored company and document type.
        /// </summary>
        public override bool Read(string idDoc, ExHandler.enuExHandling iOnEx)
        {
            return Locate(idDoc, TableHandler.enuMoveDirections.MoveTo, iOnEx);
        }

        public override void Update()
        {
            base.Update();
        }
	}
}
