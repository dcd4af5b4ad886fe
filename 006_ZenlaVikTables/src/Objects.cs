/*
 * Handles tblObjects rows, which are keyed by IdCompany, IdDocType and IdDoc. The company and doc
 * type are kept in miIdCompany and miIdDocType, which are set by the constructor and used by
 * SqlWhere, Exists and Locate, while IdDoc comes from the loaded row. Helper handlers for
 * addresses, countries, details, groups, doc ids and constants are created on first use on the
 * same connection, and each access gives them this handler's current transaction. Locate and Read
 * build dialect-specific SELECTs and fill the field array. Update and Delete open their own
 * transaction if none is set, and Update on an add takes IdDoc from DocsIds, skipping ids already
 * in use.
 */
using System;
using System.Data;

using ZallaFen.DBConnection;
using ZallaFen;
using static ZallaFen.DataHandler;
using static ZallaFen.ExHandler;
using static ZallaFen.DataTypes;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Handles the description of a service table
    /// </summary>
    public class Objects : TableHandlerDb
    {
        /// <summary>
        /// Company and doc type that scope every key-based query this handler builds, whether or
        /// not a row is loaded.
        /// </summary>
        public int miIdCompany;
        public int miIdDocType;
        public int miIdDocSpec;
        /// <summary>
        /// Helper handlers, each created on the first access of its property.
        /// </summary>
        private Adress mclsAdress;
        private Objects_Details mclsDetails;
        private DocsIds mclsDocsIds;
        private Objects_Groups mclsObjectGroups;
        private Constants mclsConstants;
        private Countries mclsCountries;

        /// <summary>
        /// Initializes a new instance of the <see cref="Objects"/> class.
        /// </summary>
        /// <param name="conDb">Connection</param>
        /// <param name="IdCompany">Company-ID</param>
        public Objects(IDbConnection conDb, int IdCompany, int IdDocType) : base(conDb) 
        {
            // These values must be stored before any query runs, because SqlWhere, Exists and
            // Locate read them rather than the row's fields.
            miIdCompany = IdCompany;
            miIdDocType = IdDocType;
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Objects"/> class.
        /// </summary>
        /// <param name="conDb">Connection</param>
        /// <param name="transaction">Transaction</param>
        /// <param name="IdCompany">Company-ID</param>
        public Objects(IDbConnection conDb, IDbTransaction transaction, int IdCompany, int IdDocType) : base(conDb, transaction) 
        {
            miIdCompany = IdCompany;
            miIdDocType = IdDocType;
            Init();
        }

        /// <summary>
        /// Initializes Tablename, Fieldarray, ...
        /// </summary>
        private void Init()
        {
            Init("tblObjects");
            msMenuId = "mnuDatas_Objects";

            //Set primary keys
            //Company-ID
            int n = FieldIndex("IdCompany"); _arrFields[n].PrimaryKey = true;

            //Service type
            n = FieldIndex("IdDocType"); _arrFields[n].PrimaryKey = true;

            //Service-ID
            n = FieldIndex("IdDoc"); _arrFields[n].PrimaryKey = true;
        }

        /// <summary>
        /// Gets the class to handle adresses
        /// </summary>
        public Adress Adress
        {
            get
            {
                // The first access creates the helper with the current Transaction, and later
                // accesses re-point it, so address reads inside Update use Update's transaction.
                if (mclsAdress == null)
                    mclsAdress = new Adress(_conDb, Transaction);
                else
                    mclsAdress.Transaction = Transaction;
                return mclsAdress;
            }
        }

        /// <summary>
        /// Gets the class to handle countries
        /// </summary>
        public Countries Countries
        {
            get
            {
                if (mclsCountries == null)
                    mclsCountries = new Countries(_conDb, Transaction);
                else
                    mclsCountries.Transaction = Transaction;

                return mclsCountries;
            }
        }

        /// <summary>
        /// Gets the class to handle details
        /// </summary>
        public Objects_Details Details
        {
            get
            {
                // Besides sharing the transaction, the getter below re-scopes Details to the
                // loaded row on every access, so Delete's Details.DeleteAll targets, for example,
                // company 2, type 5, doc 17.
                if (mclsDetails == null)
                    mclsDetails = new Objects_Details(_conDb, Transaction);
                else
                    mclsDetails.Transaction = Transaction;

                mclsDetails.IdCompany = miIdCompany;
                mclsDetails.IdDocType = miIdDocType;
                mclsDetails.IdDoc = Convert.ToInt32(IdDoc);

                return mclsDetails;
            }
        }
        public Objects_Groups Groups
        {
            get
            {
                // Groups gets the same transaction handling but, unlike Details, is not re-scoped
                // to the current row.
                if (mclsObjectGroups == null) mclsObjectGroups = new Objects_Groups(_conDb, Transaction); else mclsObjectGroups.Transaction = Transaction;
                return mclsObjectGroups;
            }
        }

        /// <summary>
        /// Handles Doc-ID
        /// </summary>
        public DocsIds DocsIds
        {
            get
            {
                if (mclsDocsIds == null)
                    mclsDocsIds = new DocsIds(_conDb, Transaction);
                else
                    mclsDocsIds.Transaction = Transaction;

                return mclsDocsIds;
            }
        }

        /// <summary>
        /// Gets the class to handle constants
        /// </summary>
        public Constants Constants
        {
            get
            {
                if (mclsConstants == null)
                    mclsConstants = new Constants(_conDb, Transaction);
                else
                    mclsConstants.Transaction = Transaction;
                return mclsConstants;
            }
        }

        /// <summary>
        /// Property for the IdAdress
        /// </summary>
        public object IdAdress
        {
            get
            {
                return FieldValGet("IdAdress");
            }
            set
            {
                FieldValSet("IdAdress", value);
            }
        }

        /// <summary>
        /// Property for the FreeTextField1
        /// </summary>
        public object FreeTextField1
        {
            get
            {
                return FieldValGet("FreeTextField1");
            }
            set
            {
                FieldValSet("FreeTextField1", value);
            }
        }

        /// <summary>
        /// Property for the FreeTextField2
        /// </summary>
        public object FreeTextField2
        {
            get
            {
                return FieldValGet("FreeTextField2");
            }
            set
            {
                FieldValSet("FreeTextField2", value);
            }
        }

        /// <summary>
        /// Property for the FreeTextField3
        /// </summary>
        public object FreeTextField3
        {
            get
            {
                return FieldValGet("FreeTextField3");
            }
            set
            {
                FieldValSet("FreeTextField3", value);
            }
        }

        /// <summary>
        /// Property for the FreeTextField4
        /// </summary>
        public object FreeTextField4
        {
            get
            {
                return FieldValGet("FreeTextField4");
            }
            set
            {
                FieldValSet("FreeTextField4", value);
            }
        }

        /// <summary>
        /// Property for the FreeTextField5
        /// </summary>
        public object FreeTextField5
        {
            get
            {
                return FieldValGet("FreeTextField5");
            }
            set
            {
                FieldValSet("FreeTextField5", value);
            }
        }

        /// <summary>
        /// Property for the IdObjectType
        /// </summary>
        public object IdObjectType
        {
            get
            {
                return FieldValGet("IdObjectType");
            }
            set
            {
                FieldValSet("IdObjectType", value);
            }
        }

        /// <summary>
        /// Property for the LocationIdAdress
        /// </summary>
        public object LocationIdAdress
        {
            get
            {
                return FieldValGet("LocationIdAdress");
            }
            set
            {
                FieldValSet("LocationIdAdress", value);
            }
        }

        /// <summary>
        /// Property for the LocationAdress1
        /// </summary>
        public object LocationAdress1
        {
            get
            {
                return FieldValGet("LocationAdress1");
            }
            set
            {
                FieldValSet("LocationAdress1", value);
            }
        }

        /// <summary>
        /// Property for the LocationAdress2
        /// </summary>
        public object LocationAdress2
        {
            get
            {
                return FieldValGet("LocationAdress2");
            }
            set
            {
                FieldValSet("LocationAdress2", value);
            }
        }

        /// <summary>
        /// Property for the LocationStreet
        /// </summary>
        public object LocationStreet
        {
            get
            {
                return FieldValGet("LocationStreet");
            }
            set
            {
                FieldValSet("LocationStreet", value);
            }
        }

        /// <summary>
        /// Property for the LocationZip
        /// </summary>
        public object LocationZip
        {
            get
            {
                return FieldValGet("LocationZip");
            }
            set
            {
                FieldValSet("LocationZip", value);
            }
        }

        /// <summary>
        /// Property for the LocationIdCountry
        /// </summary>
        public object LocationIdCountry
        {
            get
            {
                return FieldValGet("LocationIdCountry");
            }
            set
            {
                FieldValSet("LocationIdCountry", value);
            }
        }

        /// <summary>
        /// Property for the ObjectName
        /// </summary>
        public object ObjectName
        {
            get
            {
                return FieldValGet("ObjectName");
            }
            set
            {
                FieldValSet("ObjectName", value);
            }
        }

        /// <summary>
        /// Property for the LastUser
        /// </summary>
        public object LastUser
        {
            get
            {
                return FieldValGet("LastUser");
            }
            set
            {
                FieldValSet("LastUser", value);
            }
        }

        /// <summary>
        /// Property for the LastUpdated
        /// </summary>
        public object LastUpdated
        {
            get
            {
                return FieldValGet("LastUpdated");
            }
            set
            {
                FieldValSet("LastUpdated", value);
            }
        }

        /// <summary>
        /// Property for the ObjectNumber
        /// </summary>
        public object ObjectNumber
        {
            get
            {
                return FieldValGet("ObjectNumber");
            }
            set
            {
                FieldValSet("ObjectNumber", value);
            }
        }

        /// <summary>
        /// Property for the ContactName
        /// </summary>
        public object ContactName
        {
            get
            {
                return FieldValGet("ContactName");
            }
            set
            {
                FieldValSet("ContactName", value);
            }
        }

        /// <summary>
        /// Property for the ContactPhone
        /// </summary>
        public object ContactPhone
        {
            get
            {
                return FieldValGet("ContactPhone");
            }
            set
            {
                FieldValSet("ContactPhone", value);
            }
        }

        /// <summary>
        /// Property for the ContactCellPhone
        /// </summary>
        public object ContactCellPhone
        {
            get
            {
                return FieldValGet("ContactCellPhone");
            }
            set
            {
                FieldValSet("ContactCellPhone", value);
            }
        }

        /// <summary>
        /// Property for the Remark
        /// </summary>
        public object Remark
        {
            get
            {
                return FieldValGet("Remark");
            }
            set
            {
                FieldValSet("Remark", value);
            }
        }

        public object IdCompany
        {
            get
            {
                return FieldValGet("IdCompany");
            }
            set
            {
                // miIdCompany always follows the new value, so queries switch company even when
                // IsUpdateable is false and the field itself is not written.
                miIdCompany = Convert.ToInt32(value); if (IsUpdateable) FieldValSet("IdCompany", value);
            }
        }

        /// <summary>
        /// Returns a Formatted display text
        /// </summary>
        /// <returns>
        /// Service (number) on success else an empty string
        /// </returns>
        public string DisplayText(bool idCompany)
        {
            // Builds the type text and then an id in brackets. With company 3 and doc 42, the
            // result is "Text [3/000042]"; with idCompany false, it is "Text [000042]". In add
            // mode, the doc part is left out and the text is "Text [3/0]", or "Text []" when
            // idCompany is false. Exceptions are swallowed, and the text is returned as built so
            // far.
            string text = DocText();
            try
            {
                if (IsNothing == false)
                {
                    text = text + " [";
                    // IdDoc gets its real value only when SqlCommand runs during Update, so a row
                    // being added has no doc number to show yet.
                    if (EditMode == enuEditModes.EditModeAdd)
                    {
                        if (idCompany) text = text + IdCompany.ToString() + "/0";
                    }
                    else
                    {
                        if (idCompany) text = text + IdCompany.ToString() + "/";
                        text += Convert.ToInt32(IdDoc).ToString("000000");
                    }
                    text += "]";
                }
            }
            catch
            {
            }
            return text;
        }

        /// <summary>
        /// Returns the Text of an IdDocType
        /// </summary>
        /// <returns>the Text or a ?</returns>
        public string DocText()
        {
            // IdDocType falls back to miIdDocType when no row is loaded, so this overload works
            // before any Read.
            return DocText(Convert.ToInt32(IdDocType));
        }

        /// <summary>
        /// Returns the Text of an IdDocType
        /// </summary>
        /// <param name="docType">the id of service type</param>
        /// <returns>the Text or a ?</returns>
        public string DocText(int docType)
        {

            IDataReader dr = null;
            string Type = "?";

            try
            {

                // docType is an int, so only a number reaches the SQL text.
                string strCommand = "SELECT DocText FROM tblDocs_Types WHERE ID=" + docType;
                Command.CommandText = strCommand;
                dr = Command.ExecuteReader();
                // Only the first row is used; "?" is returned when no row matches or when any
                // exception occurs.
                if (dr.Read())
                {
                    Type = dr["DocText"].ToString();
                }
            }
            catch
            {
            }
            finally
            {
                // The reader is closed and disposed before CommandClear, so the shared command and
                // connection are free for the next query.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                CommandClear();
            }
            return Type;
        }

        /// <summary>
        /// Property for the IdDocType
        /// </summary>
        public object IdDocType
        {
            get
            {
                // With no row loaded, the doc type given to the constructor, or the one last set,
                // is returned.
                if (IsNothing == true) return miIdDocType;
                return FieldValGet("IdDocType");
            }
            set
            {
                // The setter changes only miIdDocType and never the row's field, so it re-scopes
                // later queries without touching the loaded record.
                miIdDocType = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Returns the Country of the adresses
        /// </summary>
        /// <returns>The country</returns>
        public string LocationCountry
        {
            get
            {
                // Looks up the country through the Countries helper with exceptions ignored; an
                // empty string is returned when the read fails.
                if (this.Countries.Read(LocationIdCountry.ToString(), enuExHandling.IgnoreException))
                {
                    return this.Countries.Country.ToString();
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Property for the IdDoc
        /// </summary>
        public object IdDoc
        {
            get
            {
                return FieldValGet("IdDoc");
            }
            set
            {
                FieldValSet("IdDoc", value);
            }
        }

        /// <summary>
        /// Returns the formatted ID
        /// </summary>
        /// <returns>The formatted ID</returns>
        public string IdDocFormatted()
        {
            return IdDocFormatted(Convert.ToInt32(IdCompany), Convert.ToInt32(IdDoc));
        }

        /// <summary>
        /// Returns the formatted ID
        /// </summary>
        /// <param name="idCompany">Company-ID</param>
        /// <param name="idDoc">Service-ID</param>
        /// <returns>The formatted ID</returns>
        public string IdDocFormatted(int idCompany, int idDoc)
        {
            // The doc id is zero-padded to six digits, so 3 and 42 give "3/000042"; longer ids
            // keep all their digits, so 1 and 1234567 give "1/1234567".
            return idCompany.ToString() + "/" + idDoc.ToString("000000");
        }

        /// <summary>
        /// Prapares the Insert for the IDataAdapter
        /// </summary>
        /// <returns>The InserCommand</returns>
        public override string SqlCommand
        {
            get
            {
                // No edit mode gives an empty string, add mode gives the insert text, and any
                // other mode gives the update text.
                if (EditMode == enuEditModes.EditModeNone) return "";
                if (EditMode == enuEditModes.EditModeAdd)
                {
                    int Id;
                    // Starts from the stored next id and steps past any IdDoc already present for
                    // this company and type. For example, if GetNextId returns 10 and docs 10 and
                    // 11 exist, Id ends at 12. Exists is called with IgnoreException, so a missing
                    // row ends the loop instead of stopping it.
                    Id = DocsIds.GetNextId(miIdCompany, miIdDocType);
                    while (Exists(Id, enuExHandling.IgnoreException))
                        Id++;

                    // Reading SqlCommand in add mode therefore has a side effect: it writes the
                    // chosen id into IdDoc before the insert text is taken.
                    IdDoc = Id;
                    return SqlInsert;
                }

                return SqlUpdate;
            }
        }

        /// <summary>
        /// Prapares the where for the IDataAdapter
        /// </summary>
        /// <returns>The InserCommand</returns>
        public override string SqlWhere
        {
            get
            {
                // Company and doc type come from the fields this handler holds, not from the
                // loaded row, while IdDoc comes from the row.
                return " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + IdDoc;
            }
        }

        /// <summary>
        /// Adds a new record
        /// </summary>
        public override void Add()
        {
            // Adding needs MENU_A1, editing needs MENU_A2 and deleting needs MENU_A3.
            CheckPermission("MENU_A1");

            base.Add();

            // The key fields are set after base.Add, which starts the new record. The IdDoc of 0
            // is a placeholder until SqlCommand assigns the real id.
            base.FieldValSet("IdCompany", miIdCompany);
            base.FieldValSet("IdDocType", miIdDocType);
            base.FieldValSet("IdDoc", 0);
        }

        /// <summary>
        /// Adds a new record
        /// </summary>
        /// <param name="id">The id of the new service</param>
        public void Add(string id)
        {
            // Same as Add() but puts the given id into IdDoc.
            CheckPermission("MENU_A1");

            base.Add();

            base.FieldValSet("IdCompany", miIdCompany);
            base.FieldValSet("IdDocType", miIdDocType);
            base.FieldValSet("IdDoc", id);
        }

        /// <summary>
        /// Sets the table in edit-mode
        /// </summary>
        public override void Edit()
        {
            CheckPermission("MENU_A2");
            base.Edit();
        }

        /// <summary>
        /// copies a service to a new one.
        /// </summary>
        /// <param name="id">the id of the new service</param>
        public void Copy(string id)
        {
            try
            {
                CheckPermission("MENU_A1");

                // The new handler shares this connection, transaction, company and doc type. It
                // copies each non-key field value from the loaded row and then saves through its
                // own Update. Errors are shown as messages.
                Objects clsNew = new Objects(Connection, Transaction, miIdCompany, miIdDocType);
                clsNew.Add(id);
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (_arrFields[i].PrimaryKey == false)
                    {
                        clsNew.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                    }
                }
                clsNew.Update();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Check the ID
        /// </summary>
        /// <param name="IdDoc">ID to check</param>
        private void CheckId(object IdDoc)
        {
            try
            {
                // Validation errors are handled with ShowErrorMessage here, whichever exception
                // handling the caller passed.
                DataHandler.CheckValue(IdDoc, enuPeldaTix.TypeInt32, "1", "", enuExHandling.ShowErrorMessage, "ID");
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Returns a numeric id as SQL literal
        /// </summary>
        /// <param name="id">ID to convert</param>
        /// <returns>The id as number text</returns>
        private static string SqlId(object id)
        {
            // Parsing through Int64 means only a plain number reaches the SQL, for example " 42 "
            // becomes "42". Text that is not numeric, or null (which Convert.ToString turns into
            // an empty string), throws a FormatException, which the calling method's catch
            // handles.
            return Convert.ToInt64(Convert.ToString(id).Trim()).ToString();
        }

        /// <summary>
        /// Deletes the record
        /// </summary>
        /// <param name="dialog">Show dialog</param>
        /// <returns>True on success, false on fail</returns>
        public override bool Delete(bool dialog)
        {
            // Set only when this method opens the transaction; only then does the method commit,
            // roll back and clear it, so a transaction owned by the caller is left alone.
            bool definedTransaction = false;
            try
            {
                CheckPermission("MENU_A3");
                if (dialog)
                {
                    // The prompt names the doc type and formatted id; any answer other than Yes
                    // returns false with nothing deleted.
                    if (_clsExHandler.DlgDeleteRecord(DocText() + " " + IdDocFormatted()) != System.Windows.Forms.DialogResult.Yes) return false;
                }

                if (Transaction == null)
                {
                    Transaction = _conDb.BeginTransaction();
                    definedTransaction = true;
                }

                // Details are deleted before the main row, in the same transaction because the
                // Details getter passes the current Transaction; a rollback therefore undoes both
                // deletes.
                Details.DeleteAll();
                Command.CommandText = "DELETE FROM " + Tablename + SqlWhere;
                Command.ExecuteNonQuery();

                if (definedTransaction) Transaction.Commit();
                // After the delete, the handler leaves edit mode, so a later SqlCommand returns an
                // empty string.
                EditMode = enuEditModes.EditModeNone;
                return true;
            }
            catch (Exception ex)
            {
                if (definedTransaction) Transaction.Rollback();
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return false;
            }
            finally
            {
                CommandClear();
                if (definedTransaction)
                {
                    Transaction = null;
                }
            }
        }

        /// <summary>
        /// If record exists
        /// </summary>
        /// <param name="IdDoc">IdDoc to check</param>
        /// <param name="OnEx">How to handle exceptions</param>
        /// <returns>True=Exists, False=Exists not</returns>
        public bool Exists(object IdDoc, enuExHandling OnEx)
        {
            // Uses the company and doc type this handler is scoped to.
            return Exists(miIdCompany, miIdDocType, IdDoc, OnEx);
        }

        /// <summary>
        /// If record exists
        /// </summary>
        /// <param name="idCompany">IdCompany</param>
        /// <param name="idDocType">IdDocType</param>
        /// <param name="idDoc">IdDoc to check</param>
        /// <param name="OnEx">How to handle exceptions</param>
        /// <returns>True=Exists, False=Exists not</returns>
        public bool Exists(int idCompany, int idDocType, object idDoc, enuExHandling OnEx)
        {
            bool exists = false;
            string command;
            int records;

            try
            {
                // CheckId validates the id first, and SqlId turns it into a plain number for the
                // SQL text.
                CheckId(idDoc);
                command = "SELECT Count(*) FROM " + this.Tablename + " WHERE IdCompany=" + idCompany + " AND IdDocType=" + idDocType + " AND IdDoc=" + SqlId(idDoc);
                Command.CommandText = command;
                records = Convert.ToInt32(Command.ExecuteScalar());

                // A count of 0 is raised as RecordNotFound so that OnEx decides whether a message
                // appears; exists stays false whenever the exception handler returns.
                if (records == 0) _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, idDoc, Tablename);
                exists = true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
            }
            finally
            {
                CommandClear();
            }
            return exists;
        }

        public object AdressFieldValGet(string fieldname)
        {
            try
            {
                // Returns an empty string when no address id is set. The address is re-read only
                // when none is loaded or the loaded one has a different id, so repeated field
                // reads for the same address make one query.
                if (DataHandler.CString(IdAdress) == "") return "";

                if (Adress.IsNothing || Adress.ID.ToString() != IdAdress.ToString())
                    Adress.Read(IdAdress.ToString(), enuExHandling.IgnoreException);

                if (Adress.IsNothing == false)
                {
                    // The field name is compared in lower case, so "Country" and "country" both
                    // return Adress.Country; other names are read from the address fields. "?"
                    // means the address read failed.
                    if (fieldname.ToLower() == "country")
                        return Adress.Country;
                    else
                        return Adress.FieldValGet(fieldname);
                }
                else
                    return "?";
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return "";
            }
        }

        /// <summary>
        /// Locates a record
        /// </summary>
        /// <param name="idDoc">Current Id, or Id to find</param>
        /// <param name="Direction">Direction to locate</param>
        /// <param name="OnEx">How to handle exception</param>
        /// <returns>True on success else False</returns>
        public override bool Locate(string idDoc, enuMoveDirections Direction, enuExHandling OnEx)
        {
            IDataReader dr = null;
            string command;


            try
            {
                command = "";
                // SQL Server types put TOP 1 in the SELECT; for MySql and MariaDB, LIMIT 1 is
                // appended after the ORDER BY further down.
                switch (mDatabaseType)
                {
                    case SupportedDatabases.MSSQL2000:
                    case SupportedDatabases.MicrosoftSqlServer:
                    case SupportedDatabases.SqlServerExpress:
                        command = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType;
                        break;
                    case SupportedDatabases.MySql:
                    case SupportedDatabases.MariaDB:
                        command = "SELECT * FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType;
                        break;
                }
                switch (Direction)
                {
                    // Examples with docs 5, 8 and 12 and an idDoc of "9": FindFirst gets 8,
                    // FindNext gets 12, MovePrevious gets 8 and MoveNext gets 12. With "8",
                    // FindFirst and FindNext match 8 itself, while MovePrevious gets 5 and
                    // MoveNext gets 12.
                    case enuMoveDirections.FindFirst:
                        command = command + " AND IdDoc <= " + SqlId(idDoc) + " ORDER BY IdDoc DESC";
                        break;
                    case enuMoveDirections.FindNext:
                        command = command + " AND IdDoc >= " + SqlId(idDoc) + " ORDER BY IdDoc ASC";
                        break;
                    case enuMoveDirections.MoveFirst:
                        command = command + " ORDER BY IdDoc ASC";
                        break;
                    case enuMoveDirections.MovePrevious:
                        command = command + " AND IdDoc < " + SqlId(idDoc) + " ORDER BY IdDoc DESC";
                        break;
                    case enuMoveDirections.MoveNext:
                        command = command + " AND IdDoc > " + SqlId(idDoc) + " ORDER BY IdDoc ASC";
                        break;
                    case enuMoveDirections.MoveLast:
                        command = command + " ORDER BY IdDoc DESC";
                        break;
                    // Any other direction, including MoveTo, requires an exact IdDoc match, so the
                    // id is validated first.
                    default:
                        CheckId(idDoc);
                        command = command + " AND IdDoc=" + SqlId(idDoc);
                        break;
                }
                // LIMIT has to be the last clause, which is why it is added only after the
                // direction's ORDER BY.
                if (mDatabaseType == SupportedDatabases.MySql || mDatabaseType == SupportedDatabases.MariaDB)
                {
                    command = command + " LIMIT 1";
                }

                Command.CommandText = command;
                dr = Command.ExecuteReader();

                if (dr.Read())
                {
                    // Loads the row into the field array, calls CancelUpdate, and then marks a row
                    // as loaded.
                    FillFieldArray(dr);
                    CancelUpdate();
                    IsNothing = false;
                    return true;
                }
                else
                {
                    // MoveTo reports RecordNotFound; all other directions report NoMoreRecords.
                    // Both are handled according to OnEx, so the method returns false.
                    if (Direction == enuMoveDirections.MoveTo)
                        _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, miIdCompany + "/" + IdDoc);
                    else
                        _clsExHandler.ThrowException(enuMsgNoPs.NoMoreRecords);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Passes the current IdDoc to DocsIds for this company and type; Update calls this after
        /// inserting a new row.
        /// </summary>
        public void PrepareNextId()
        {
            DocsIds.SetNextId(miIdCompany, miIdDocType, Convert.ToInt32(IdDoc));
        }

        /// <summary>
        /// Fills all fields of the table-handler with the data of the data-reader
        /// </summary>
        /// <param name="id">Primary-ID to read data from</param>
        /// <param name="onEx">How to handle exceptions</param>
        /// <returns>True on success esle False</returns>
        public override bool Read(string id, enuExHandling onEx)
        {
            // Reading by id is an exact-match Locate.
            return Locate(id, enuMoveDirections.MoveTo, onEx);
        }

        /// <summary>
        /// Fills all fields of the table-handler with the data of the data-reader (access by adress-id)
        /// </summary>
        /// <param name="idAdress">Adress-ID to read data from</param>
        /// <param name="idCompany">Company-ID to read data from</param>
        /// <param name="onEx">How to handle exceptions</param>
        /// <returns>True on success esle False</returns>
        public bool Read(string idAdress, string idCompany, enuExHandling onEx)
        {
            IDataReader dr = null;
            string command;

            try
            {
                command = "";
                switch (mDatabaseType)
                {
                    case SupportedDatabases.MSSQL2000:
                    case SupportedDatabases.MicrosoftSqlServer:
                    case SupportedDatabases.SqlServerExpress:
                        // Finds a row of this handler's doc type by address within the given
                        // company; both ids go through SqlId. There is no ORDER BY, so when
                        // several rows match, which one is returned is not defined.
                        command = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdCompany=" + SqlId(idCompany) + " AND IdDocType=" + miIdDocType + " AND IdAdress=" + SqlId(idAdress);
                        break;
                    case SupportedDatabases.MySql:
                    case SupportedDatabases.MariaDB:
                        command = "SELECT * FROM " + Tablename + " WHERE IdCompany=" + SqlId(idCompany) + " AND IdDocType=" + miIdDocType +  " AND IdAdress=" + SqlId(idAdress) + " LIMIT 1";
                        break;
                }
                Command.CommandText = command;
                dr = Command.ExecuteReader();

                if (dr.Read())
                {
                    FillFieldArray(dr);
                    // Unlike Locate, CancelUpdate is not called here; only the loaded flag is set.
                    mbIsNothing = false;
                    return true;
                }
                else
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Handles the updating of data
        /// </summary>
        public override void Update()
        {
            bool definedTransaction = false;

            try
            {
                // The address is read first, with errors shown as messages; the result of the read
                // is not checked before saving.
                this.Adress.Read(DataHandler.CString(IdAdress), enuExHandling.ShowErrorMessage);

                if (Transaction == null)
                {
                    Transaction = _conDb.BeginTransaction();
                    definedTransaction = true;
                }

                // SqlCommand is read exactly once, because in add mode each read picks an id and
                // assigns IdDoc; an empty result skips execution.
                string InsertCommand = SqlCommand;
                if (InsertCommand != "")
                {
                    Command.CommandText = InsertCommand;
                    Command.ExecuteNonQuery();
                }

                // Still in add mode here, so the id counter is advanced with the inserted IdDoc
                // inside the same transaction as the insert.
                if (EditMode == enuEditModes.EditModeAdd)
                {
                    PrepareNextId();
                }

                if (definedTransaction) Transaction.Commit();
                // After saving, the handler switches to update mode, so the next Update writes to
                // this row instead of inserting a new one.
                _iEditMode = enuEditModes.EditModeUpdate;
            }
            catch (Exception ex)
            {
                // A transaction is rolled back only if this method opened it; a transaction owned
                // by the caller is left for the caller to roll back.
                if (definedTransaction)
                    Transaction.Rollback();
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
                if (definedTransaction)
                {
                    Transaction = null;
                }
            }
        }
    }
}
