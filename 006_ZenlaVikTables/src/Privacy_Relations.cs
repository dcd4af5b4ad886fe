/*
 * Reads, navigates, adds, deletes and copies rows of tblPrivacy_Relations, one current record at a
 * time, through the TableHandlerDb base. Four child handlers (attachments, data types,
 * documentation, recipients) are created lazily and share this object's connection and
 * transaction. Locate builds a one-row query for each move direction in the syntax of the active
 * database and adds a company condition when a company id is set. Delete refuses while child rows
 * exist, whereas DeleteX removes the child rows first and then the record, inside one transaction.
 * Copy duplicates the record together with its recipients, data types and their relation rows in
 * one transaction.
 */
#region Imports Statements
using ZallaFen;
using System;
using System.Data;
using System.Windows.Forms;
#endregion
namespace ZenlaVik.Tables
{
    public class Privacy_Relations : TableHandlerDb
    {
        #region Variables
		/// <summary>
		/// Company scope; stays 0 when a constructor without IdCompany is used, and then Locate
		/// adds no company condition and Add stamps no company. The IdCompany setter also
		/// overwrites it.
		/// </summary>
		int miIdCompany;
        /// <summary>
        /// The four child handlers below are built on first access with this object's connection
        /// and current transaction. Each later access copies the current Transaction onto them, so
        /// a local transaction started by DeleteX or Copy is also used by the children.
        /// </summary>
        FileAttachments mclsAttachments = null;
		Privacy_DataTypes mclsDataTypes = null;
        Privacy_Documentation mclsDocumentation = null;
        Privacy_Recipients mclsRecipients = null;
		#endregion
		#region Access
        #region Prop's FileAttachments
        public FileAttachments Attachments
        {
			get
			{
				// if needed create a new one
				if (mclsAttachments == null)
				{
					mclsAttachments = new FileAttachments(_conDb, Transaction);
				}
				else
				{
					mclsAttachments.Transaction = this.Transaction;
				}
				return mclsAttachments;
			}
		}
		#endregion
		#region Prop's Privacy_DataTypes
		public Privacy_DataTypes DataTypesRecords
		{
			get
			{
				// if needed create a new one
				if (mclsDataTypes == null)
				{
					mclsDataTypes = new Privacy_DataTypes(_conDb, Transaction);
				}
				else
				{
					mclsDataTypes.Transaction = this.Transaction;
				}
				return mclsDataTypes;
			}
		}
		#endregion
		#region Prop's Privacy_Documentation
		public Privacy_Documentation Documentation
		{
			get
			{
				// if needed create a new one
				if (mclsDocumentation == null)
				{
					mclsDocumentation = new Privacy_Documentation(_conDb, Transaction);
				}
				else
				{
					mclsDocumentation.Transaction = this.Transaction;
				}
				return mclsDocumentation;
			}
		}
		#endregion
		#region Prop's Privacy_Recipients
		public Privacy_Recipients Recipients
		{
			get
			{
				// if needed create a new one
				if (mclsRecipients == null)
				{
					mclsRecipients = new Privacy_Recipients(_conDb, Transaction);
				}
				else
				{
					mclsRecipients.Transaction = this.Transaction;
				}
				return mclsRecipients;
			}
		}
		#endregion
		#endregion
		#region Constructors
		/// <summary>
		/// The IdCompany overloads set the company scope before Init runs; the two overloads
		/// without it leave miIdCompany at 0.
		/// </summary>
		public Privacy_Relations(IDbConnection conDb, int IdCompany) : base(conDb)
		{ 
            miIdCompany = IdCompany;
			Init();
		}
		public Privacy_Relations(IDbConnection conDb, IDbTransaction transaction, int IdCompany) : base(conDb, transaction)
		{ 
			miIdCompany = IdCompany;
			Init();
		}
        public Privacy_Relations(IDbConnection conDb) : base(conDb)
        {
            Init(); 
        }
        public Privacy_Relations(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
        {
            Init(); 
        }
        #region Init
        /// <summary>
        /// Runs after the base Init with the table name; StartDate and EndDate are then retyped as
        /// dates and LastUpdated as date-time, which is the TypeCode Locate passes to CSqlVal when
        /// the primary key is formatted.
        /// </summary>
        private void Init()
        {
            Init("tblPrivacy_Relations");
            msMenuId = "mnuDatas_PrivacyRelations";
            // change properties of fields

            int pFieldIndex = FieldIndex("StartDate");
            _arrFields[pFieldIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;
            pFieldIndex = FieldIndex("EndDate");
            _arrFields[pFieldIndex].TypeCode = DataTypes.enuPeldaTix.TypeDate;
            pFieldIndex = FieldIndex("LastUpdated");
            _arrFields[pFieldIndex].TypeCode = DataTypes.enuPeldaTix.TypeDateTime;

        }
        #endregion Init
        #endregion Constructors
        #region Prop's Tablefields
        public object IdAuto
        {
            get { return FieldValGet("IdAuto"); }
        }
        public object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            // The setter always updates miIdCompany, even when the record is not updateable, so
            // later Locate and Add calls use the new company. Convert.ToInt32 gives 0 for a null
            // value and throws for text that is not a number.
            set { miIdCompany = Convert.ToInt32(value); if (IsUpdateable) FieldValSet("IdCompany", value); }
        }
        public object ID
        {
            get { return FieldValGet("ID"); }
            set { FieldValSet("ID", value); }
        }
        public object IdParent
        {
            get { return FieldValGet("IdParent"); }
            set { FieldValSet("IdParent", value); }
        }
        public object IdEmployee
        {
            get { return FieldValGet("IdEmployee"); }
            set { FieldValSet("IdEmployee", value); }
        }
        public object IdEmployee2
        {
            get { return FieldValGet("IdEmployee2"); }
            set { FieldValSet("IdEmployee2", value); }
        }
        public object DescriptionLine1
        {
            get { return FieldValGet("DescriptionLine1"); }
            set { FieldValSet("DescriptionLine1", value); }
        }
        public object DescriptionLine2
        {
            get { return FieldValGet("DescriptionLine2"); }
            set { FieldValSet("DescriptionLine2", value); }
        }
        public object Version
        {
            get { return FieldValGet("Version"); }
            set { FieldValSet("Version", value); }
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
        public object InvolvedPersonsDescription
        {
            get { return FieldValGet("InvolvedPersonsDescription"); }
            set { FieldValSet("InvolvedPersonsDescription", value); }
        }
        public object ReasonText
        {
            get { return FieldValGet("ReasonText"); }
            set { FieldValSet("ReasonText", value); }
        }
        public object TimeForDeleting
        {
            get { return FieldValGet("TimeForDeleting"); }
            set { FieldValSet("TimeForDeleting", value); }
        }
        public object DeleteNotice
        {
            get { return FieldValGet("DeleteNotice"); }
            set { FieldValSet("DeleteNotice", value); }
        }
        public object Notice
        {
            get { return FieldValGet("Notice"); }
            set { FieldValSet("Notice", value); }
        }
        public object TypeOfContract
        {
            get { return FieldValGet("TypeOfContract"); }
            set { FieldValSet("TypeOfContract", value); }
        }
        public object IdContact2
        {
            get { return FieldValGet("IdContact2"); }
            set { FieldValSet("IdContact2", value); }
        }
        public bool HasSensibleDatas
        {
            // Reads go through DataHandler.CBoolean, so callers always get a bool whatever the
            // stored column value is; writes store the bool as given.
            get { return DataHandler.CBoolean(FieldValGet("HasSensibleDatas")); }
            set { FieldValSet("HasSensibleDatas", value); }
        }
        public bool IsTransmittedOutsideEU
        {
            get { return DataHandler.CBoolean(FieldValGet("IsTransmittedOutsideEU")); }
            set { FieldValSet("IsTransmittedOutsideEU", value); }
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
        #endregion
		#region Wrapper Methods
		#region Locate
		/// <summary>
		/// Fetches at most one row relative to sIdAuto in the chosen direction and loads it as the
		/// current record. For example, on SQL Server with MoveNext, a key formatted as 15 and
		/// miIdCompany 3, the query is SELECT TOP 1 * FROM tblPrivacy_Relations WHERE &lt;key&gt;
		/// &gt; 15 AND IdCompany=3 ORDER BY &lt;key&gt; ASC.
		/// </summary>
		public override bool Locate(string sIdAuto, TableHandler.enuMoveDirections Direction, ExHandler.enuExHandling OnEx)
		{
			IDataReader reader = null;
			try
			{
				string sql = "";
                string sFilter = "";
                

                // The filter starts with AND so that it can follow a key condition; it stays empty
                // when no company is set.
                if (miIdCompany > 0)
                    sFilter = sFilter + " AND IdCompany=" + miIdCompany;

				string pKeyname = this.PrimaryKeyName;
				// The key text is formatted by CSqlVal using the primary key's TypeCode and the
				// database type. It is computed for every direction but only used by those that
				// compare against the key.
				string sVal = DataHandler.CSqlVal(sIdAuto, _arrFields[this.PrimaryKeyIndex].TypeCode, mDatabaseType).ToString();
				switch (Direction)
				{
					// FindFirst takes the nearest key at or below the given value, so an exact
					// match wins and otherwise the next lower key is returned.
					case TableHandler.enuMoveDirections.FindFirst:
						switch (mDatabaseType)
						{
							case DataHandler.SupportedDatabases.MSAccess:
							case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlAzure:
								sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + pKeyname + " <= " + sVal + sFilter + " ORDER BY " + pKeyname + " DESC";
								break;
							case DataHandler.SupportedDatabases.MySql:
							case DataHandler.SupportedDatabases.MariaDB:
								sql = "SELECT * FROM " + Tablename + " WHERE " + pKeyname + " <= " + sVal + sFilter + " ORDER BY " + pKeyname + " DESC LIMIT 1";
								break;

						}

						break;
					// FindNext takes the nearest key at or above the given value.
					case TableHandler.enuMoveDirections.FindNext:
						switch (mDatabaseType)
						{
							case DataHandler.SupportedDatabases.MSAccess:
							case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlAzure:
								sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + pKeyname + " >= " + sVal + sFilter + " ORDER BY " + pKeyname + " ASC";
								break;
							case DataHandler.SupportedDatabases.MySql:
							case DataHandler.SupportedDatabases.MariaDB:
								sql = "SELECT * FROM " + Tablename + " WHERE " + pKeyname + " >= " + sVal + sFilter + " ORDER BY " + pKeyname + " ASC LIMIT 1";
								break;

						}

						break;
					// MoveFirst ignores sIdAuto. WHERE 1=1 only exists to give the AND filter
					// something to attach to, and it is added only when a company filter exists.
					case TableHandler.enuMoveDirections.MoveFirst:
						switch (mDatabaseType)
						{
							case DataHandler.SupportedDatabases.MSAccess:
							case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlAzure:

								sql = "SELECT TOP 1 * FROM " + Tablename;
								if (!string.IsNullOrEmpty(sFilter))
									sql = sql + " WHERE 1=1" + sFilter;
								sql = sql + " ORDER BY " + pKeyname + " ASC";
								break;
							case DataHandler.SupportedDatabases.MySql:
							case DataHandler.SupportedDatabases.MariaDB:
								sql = "SELECT * FROM " + Tablename;
								if (!string.IsNullOrEmpty(sFilter))
									sql = sql + " WHERE 1=1" + sFilter;
								sql = sql + " ORDER BY " + pKeyname + " ASC LIMIT 1" ;
								break;

						}
						break;
					// MovePrevious uses a strict less-than, so the current key itself is excluded.
					case TableHandler.enuMoveDirections.MovePrevious:
						switch (mDatabaseType)
						{
							case DataHandler.SupportedDatabases.MSAccess:
							case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlAzure:
								sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + pKeyname + " < " + sVal + sFilter + " ORDER BY " + pKeyname + " DESC";
								break;
							case DataHandler.SupportedDatabases.MySql:
							case DataHandler.SupportedDatabases.MariaDB:
								sql = "SELECT * FROM " + Tablename + " WHERE " + pKeyname + " < " + sVal + sFilter + " ORDER BY " + pKeyname + " DESC LIMIT 1";
								break;

						}
						break;
					case TableHandler.enuMoveDirections.MoveNext:
						switch (mDatabaseType)
						{
							case DataHandler.SupportedDatabases.MSAccess:
							case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlAzure:
								sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + pKeyname + " > " + sVal + sFilter + " ORDER BY " + pKeyname + " ASC";
								break;
							case DataHandler.SupportedDatabases.MySql:
							case DataHandler.SupportedDatabases.MariaDB:
								sql = "SELECT * FROM " + Tablename + " WHERE " + pKeyname + " > " + sVal + sFilter + " ORDER BY " + pKeyname + " ASC LIMIT 1";
								break;

						}
						break;
					// MoveLast mirrors MoveFirst with descending order, so the highest key comes
					// first.
					case TableHandler.enuMoveDirections.MoveLast:
						switch (mDatabaseType)
						{
							case DataHandler.SupportedDatabases.MSAccess:
							case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlAzure:

								sql = "SELECT TOP 1 * FROM " + Tablename;
								if (!string.IsNullOrEmpty(sFilter))
									sql = sql + " WHERE 1=1" + sFilter;
								sql = sql + " ORDER BY " + pKeyname + " DESC";
								break;

							case DataHandler.SupportedDatabases.MySql:
							case DataHandler.SupportedDatabases.MariaDB:
								sql = "SELECT * FROM " + Tablename;
								if (!string.IsNullOrEmpty(sFilter))
									sql = sql + " WHERE 1=1" + sFilter;
								sql = sql + " ORDER BY " + pKeyname + " DESC LIMIT 1";
								break;

						}
						break;
					// Any other direction is an exact key lookup.
					default:
						switch (mDatabaseType)
						{
							case DataHandler.SupportedDatabases.MSAccess:
							case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlAzure:
								sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + pKeyname + "=" + sVal + sFilter;
								break;
							case DataHandler.SupportedDatabases.MySql:
							case DataHandler.SupportedDatabases.MariaDB:
								sql = "SELECT * FROM " + Tablename + " WHERE " + pKeyname + "=" + sVal + sFilter + " LIMIT 1";
								break;

						}
						break;
                    }
				 Command.CommandText = sql;
				// On a hit, the row fills the field array, any pending edit is cancelled via
				// CancelUpdate, and IsNothing is cleared.
				reader = Command.ExecuteReader(CommandBehavior.SingleRow);
				if (reader.Read())
				{
					FillFieldArray(reader);
					CancelUpdate();
					IsNothing = false;

					reader.Close();
					return true;
				}
				else
				{
					// No row: FindFirst reports RecordNotFound with the key and table name, and
					// every other direction reports NoMoreRecords. The method returns false in
					// both cases.
					if (Direction == TableHandler.enuMoveDirections.FindFirst)
					{ //SEQUENCE_EX101 
						//"Record not found. ID="+sID+" in table "+ _Tablename +" not found. Class=" + this.ToString();
						_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sIdAuto, this.Tablename);
					}
					else
					{ //SEQUENCE_EX104 
						//"Beginning or end of file reached. Class=" + this.ToString();
						_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.NoMoreRecords);
					}
					return false;
				}

			}
			catch (Exception ex)
			{
				// Errors, including those raised by ThrowException above, are handed to the
				// handler with the caller's OnEx mode, and the method returns false.
				_clsExHandler.HandleException(ex, OnEx);
				return false;
			}
			finally
			{
				// Runs on every exit, including the early returns, so the reader is released and
				// the shared Command is cleared before the next query.
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}
				CommandClear();
			}
		}
		#endregion Locate
		#region Add
		/// <summary>
		/// With an empty id, Add(string) skips the duplicate check and leaves ID empty.
		/// </summary>
		public override void Add()
		{

			Add("");
			if (miIdCompany > 0) IdCompany = miIdCompany;
		}

		/// <summary>
		/// Checks the permission code, rejects an id that already exists, then starts a new record
		/// with that ID and, when a company is set, stamps IdCompany.
		/// </summary>
		public void Add(string id)
		{
			CheckPermission("MENU_A1");
			// This if has no braces and governs the nested Exists check, so an empty id is never
			// looked up.
			if (id != "")

				if (base.Exists(id, ExHandler.enuExHandling.IgnoreException))
				{ //SEQUENCE_EX102 
					_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, id);
				}
			// ID and IdCompany are set after base.Add, so they apply to the new record.
			base.Add();
			ID = id;
			if (miIdCompany > 0) IdCompany = miIdCompany;
		}
		#endregion Add
		#region Edit
		/// <summary>
		/// The permission check runs before base.Edit, so editing never begins without it.
		/// </summary>
		public override void Edit()
		{
			CheckPermission("MENU_A2");
			base.Edit();
		}
		#endregion Edit
		#region DeleteX without dialog
		/// <summary>
		/// Delete without dependency checking
		/// </summary>
		public bool DeleteX(bool dialog)
		{
			// A transaction is begun here only when none is active. Only a local transaction is
			// committed, rolled back and reset by this method; an outer one is left to its owner.
			bool bLocalTransaction = false;

			try
			{
				CheckPermission("MENU_A3");

				DialogResult rc;
				// With dialog, the prompt shows the record's ID and DescriptionLine1; without it,
				// the answer is taken as Yes. Any other answer returns false before a transaction
				// is opened.
				if (dialog)
				{
					rc = _clsExHandler.DlgDeleteRecord(ID.ToString() + " [" + DescriptionLine1.ToString() + "]");
				}
				else
				{
					rc = DialogResult.Yes;
				}
				if (rc != DialogResult.Yes)
				{
				    return false;
				}

				if (Transaction == null)
				{
					Transaction = _conDb.BeginTransaction();
					bLocalTransaction = true;
				}

                // Child rows are deleted first, keyed by this record's IdAuto (attachments also by
                // table name), and the parent row only afterwards. Because the child getters hand
                // on the current Transaction, all deletes share one transaction.
                Attachments.DeleteX(Tablename, "", IdAuto.ToString());
                DataTypesRecords.DeleteX(IdAuto.ToString());
                Documentation.DeleteX(IdAuto.ToString());
                Recipients.DeleteX(IdAuto.ToString());

				Command.CommandText = "DELETE FROM " + Tablename + SqlWhere;
				Command.ExecuteNonQuery();
				if (bLocalTransaction)
				{
					Transaction.Commit();
				}
				// After the row is gone, the handler is taken out of any edit mode.
				EditMode = TableHandler.enuEditModes.EditModeNone;
				return true;
			}

			catch (Exception ex)
			{
				// On failure, only a local transaction is rolled back. The exception is always
				// ignored, so callers only see false.
				if (bLocalTransaction)
				{
					Transaction.Rollback();
				}
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
				return false;
			}
			finally
			{
				CommandClear();
				if (bLocalTransaction)
				{
					Transaction = null;
				}
			}
		}
		#endregion DeleteX without dialog
		/// <summary>
		/// Unlike DeleteX, this checks attachments, data types, documentation and recipients in
		/// turn and reports CantDeleteItem with the table name of the first child set that still
		/// has rows.
		/// </summary>
		public override bool Delete(bool Dialog)
		{
			CheckPermission("MENU_A3");

            if (Attachments.Exists(Tablename, "", IdAuto.ToString(), ExHandler.enuExHandling.IgnoreException))
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.CantDeleteItem, Attachments.Tablename);
            }

            if (DataTypesRecords.Count(DataHandler.CInt(IdAuto)) > 0)
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.CantDeleteItem, DataTypesRecords.Tablename);
            }

            if (Documentation.Count(DataHandler.CInt(IdAuto)) > 0)
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.CantDeleteItem, Documentation.Tablename);
            }

            if (Recipients.Count(DataHandler.CInt(IdAuto)) > 0)
            {
                _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.CantDeleteItem, Recipients.Tablename);
            }

			// The actual delete and its optional dialog are left to the base class.
			return base.Delete(Dialog);
		}
		#endregion Access
		
		#region Methods
		/// <summary>
		/// Returns the highest ID after copying the record or 0
		/// </summary>
		public int Copy()
		{
			// Same local-transaction rule as DeleteX: the new record and all copied child rows are
			// committed or rolled back together.
			bool bLocalTransaction = false;
            int NewId = 0;

			try
			{
				CheckPermission("MENU_A1");
				CommandClear();
				if (Transaction == null)
				{
					Transaction = _conDb.BeginTransaction();
					bLocalTransaction = true;
				}

                // tblPrivacy_Relations
                Privacy_Relations cls = new Privacy_Relations(Connection, Transaction);
                // The copy handler is built without a company id, so its Add stamps nothing.
                // IdCompany still arrives through the field loop below, because only primary key
                // fields are skipped.
                cls.Add();
				// Every non-key field is copied as is, including ID and IdParent; those two are
				// overwritten before the Update.
				for (int i = 0; i < _arrFields.Length; i++)
				{
					if (!_arrFields[i].PrimaryKey)
					{
						cls.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
					}
				}
                // The copy keeps a link to its source record through IdParent.
                cls.IdParent = IdAuto;
                // The new ID is one above the current MaxId; for example, MaxId 41 gives ID 42.
                cls.ID = (MaxId + 1);
                cls.Update();
                // NewId is read from MaxId after the insert and is then used as IdAutoPrivacy for
                // every copied child row.
                NewId = MaxId;

                // new IdData of the new record
                int IdData_New = 0;

                // do any dependencies
                System.Data.DataTable dtRowsDependency;

                // Recipients
                dtRowsDependency = Recipients.Query(DataHandler.CInt(IdAuto), ExHandler.enuExHandling.IgnoreException);
				// Each recipient row of the source is loaded into a new child record through
				// dataRow, repointed to NewId and saved.
				for (int i = 0; i < dtRowsDependency.Rows.Count; i++)
				{
					cls.Recipients.Add();
					cls.Recipients.dataRow = dtRowsDependency.Rows[i];
					cls.Recipients.IdAutoPrivacy = NewId;
					cls.Recipients.Update();
				}

                // DataTypesRecords
                dtRowsDependency = DataTypesRecords.Query(DataHandler.CInt(IdAuto), "", ExHandler.enuExHandling.IgnoreException);
				for (int i = 0; i < dtRowsDependency.Rows.Count; i++)
				{
                    // Each data type row is copied the same way. Its new key is taken from MaxId,
                    // so the relation rows of the source data type can be re-attached to the copy.
                    cls.DataTypesRecords.Add();
                    cls.DataTypesRecords.dataRow = dtRowsDependency.Rows[i];
                    cls.DataTypesRecords.IdAutoPrivacy = NewId;
                    cls.DataTypesRecords.Update();
                    IdData_New = cls.DataTypesRecords.MaxId;

                    // do the implicite relational table
                    System.Data.DataTable dtRows_PrivacyDataType_Relations = cls.DataTypesRecords.Relations.Query(
                        "tblPrivacy_DataTypes",
                        "class",
                        dtRowsDependency.Rows[i]["IdAuto"].ToString(),
                        "tblConstants",
                        "IdAuto",
                        "",
                        ExHandler.enuExHandling.IgnoreException);

                    // add the relation table for Constants
                    for (int iX = 0; iX < dtRows_PrivacyDataType_Relations.Rows.Count; iX++)
                    {
                        // Each relation row of the source data type is copied with SourceId set to
                        // the new data type key.
                        cls.DataTypesRecords.Relations.Add();
                        cls.DataTypesRecords.Relations.dataRow = dtRows_PrivacyDataType_Relations.Rows[iX];
                        cls.DataTypesRecords.Relations.SourceId = IdData_New;
                        cls.DataTypesRecords.Relations.Update();
                    }

				}


                // The commit only runs when no step above threw.
                if (bLocalTransaction)
                {
                    Transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                if (bLocalTransaction)
                {
                    Transaction.Rollback();
                }
                // On failure, NewId is reset to 0, so a return of 0 means the copy did not
                // complete.
                NewId = 0;
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
            }
            finally
            {
                if (bLocalTransaction)
                {
                    Transaction = null;
                }
                CommandClear();
            }
            return NewId;
        }
		#endregion Methods
    }
}
