/*
 * Wraps rows of tblAdress as a record object on top of TableHandlerDb: columns are exposed as
 * object properties that read and write through FieldValGet and FieldValSet, and Init gives the
 * base class the table name, the menu ID used for permission checks and a few field type
 * overrides. Add, Edit, Copy and Delete check a permission code first, Update validates the ID,
 * and Delete calls Contacts.DeleteAll before removing the record, inside the active or a newly
 * opened transaction. Helper tables for countries, constants, contacts, relations and privacy
 * permissions are created lazily on the same connection, and every getter hands them the current
 * Transaction so their lookups run inside it. The remaining methods build SQL for each database
 * dialect on the shared Command to total movements, payments, open items and document positions
 * per address, load a record by an external ID, and return query results as DataTable copies.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
 
using ZallaFen;
using static ZallaFen.ExHandler;
using static ZallaFen.DataTypes;
using static ZallaFen.DataHandler;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Record class for address rows; it uses _arrFields, Command, Transaction and EditMode from
	/// TableHandlerDb and adds permission checks, ID rules and aggregate queries.
	/// </summary>
	public class Adress : TableHandlerDb
	{

		/// <summary>
		/// Helper table objects, created on first use by the matching properties below and then
		/// reused; each is bound to this object's connection.
		/// </summary>
		private Countries mclsCountries;
		private Adress_Contacts mclsContacts;
		private Constants mclsConstants;
		private Relations mclsRelations;
		private Privacy_Permissions mclsPrivPermission;

		/// <summary>
		/// Creates the handler without a transaction and runs Init, which names the table and
		/// adjusts field types before any record is read.
		/// </summary>
		public Adress(IDbConnection conDb)
			:
			base(conDb)
		{
			Init();
		}


		/// <summary>
		/// Binds the handler to an existing transaction; Copy uses this so the copy is written
		/// inside the caller's transaction.
		/// </summary>
		public Adress(IDbConnection conDb, IDbTransaction transaction)
			:
			base(conDb, transaction)
		{
			Init();
		}


		/// <summary>
		/// Each column property passes its literal column name to FieldValGet and FieldValSet, so
		/// renaming a column means changing both strings; values are untyped objects, and callers
		/// convert them.
		/// </summary>
		public object ID
		{
			get { return FieldValGet("ID"); }
			set { FieldValSet("ID", value); }
		}


		public object CompanyName1
		{
			get { return FieldValGet("CompanyName1"); }
			set { FieldValSet("CompanyName1", value); }
		}


		public object CompanyName2
		{
			get { return FieldValGet("CompanyName2"); }
			set { FieldValSet("CompanyName2", value); }
		}


		/// <summary>
		/// Update sets this to false whenever the record is new or modified, so a value assigned
		/// here before Update is overwritten in those cases.
		/// </summary>
		public object ExportedToAccounting
		{
			get { return FieldValGet("ExportedToAccounting"); }
			set { FieldValSet("ExportedToAccounting", value); }
		}


		/// <summary>
		/// ReadEDIId finds a record by this column.
		/// </summary>
		public object EDIContactID
		{
			get { return FieldValGet("EDIContactID"); }
			set { FieldValSet("EDIContactID", value); }
		}


		public object IdPriceList
		{
			get { return FieldValGet("IdPriceList"); }
			set { FieldValSet("IdPriceList", value); }
		}


		public object IdTermsOfDelivery
		{
			get { return FieldValGet("IdTermsOfDelivery"); }
			set { FieldValSet("IdTermsOfDelivery", value); }
		}


		public object IdTermsOfPayment
		{
			get { return FieldValGet("IdTermsOfPayment"); }
			set { FieldValSet("IdTermsOfPayment", value); }
		}

		public object IdTermsOfPaymentInvoice
		{
			get { return FieldValGet("IdTermsOfPaymentInvoice"); }
			set { FieldValSet("IdTermsOfPaymentInvoice", value); }
		}


		/// <summary>
		/// ReadOutlookID matches on this column; Copy sets it to an empty string on the copy, so
		/// the copy does not carry the source's Outlook ID.
		/// </summary>
		public object IdOutlook
		{
			get { return FieldValGet("IdOutlook"); }
			set { FieldValSet("IdOutlook", value); }
		}


		public object IdVAT
		{
			get { return FieldValGet("IdVAT"); }
			set { FieldValSet("IdVAT", value); }
		}


		public object LastUser
		{
			get { return FieldValGet("LastUser"); }
			set { FieldValSet("LastUser", value); }
		}


		public object Title
		{
			get { return FieldValGet("Title"); }
			set { FieldValSet("Title", value); }
		}


		public object Salutation
		{
			get { return FieldValGet("Salutation"); }
			set { FieldValSet("Salutation", value); }
		}


		/// <summary>
		/// Init switches this field's type code to TypeDateTimeMs.
		/// </summary>
		public object LastUpdated
		{
			get { return FieldValGet("LastUpdated"); }
			set { FieldValSet("LastUpdated", value); }
		}
		

		public object IsClient
		{
			get { return FieldValGet("IsClient"); }
			set { FieldValSet("IsClient", value); }
		}


		public object IsObstructed
		{
			get { return FieldValGet("IsObstructed"); }
			set { FieldValSet("IsObstructed", value); }
		}


		public object IsSupplier
		{
			get { return FieldValGet("IsSupplier"); }
			set { FieldValSet("IsSupplier", value); }
		}
		
		
		public object Street
		{
			get { return FieldValGet("Street"); }
			set { FieldValSet("Street", value); }
		}


		/// <summary>
		/// Looks the text up in Constants under TypeDeliveryTerms on every read, returning
		/// Lettering on a hit and an empty string when Read reports failure, since errors are
		/// ignored. Convert.ToInt32 turns a null ID into 0; a value it cannot convert throws before
		/// Read runs.
		/// </summary>
		public string TermsOfDelivery
		{
			get
			{
				if (this.Constants.Read(this.Constants.TypeDeliveryTerms, Convert.ToInt32(IdTermsOfDelivery), enuExHandling.IgnoreException))
					return this.Constants.Lettering.ToString();
				return "";
			}
		}


		/// <summary>
		/// Same lookup as TermsOfDelivery, but in the TypePaymentTerms group with IdTermsOfPayment.
		/// </summary>
		public string TermsOfPayment
		{
			get
			{
				if (this.Constants.Read(this.Constants.TypePaymentTerms, Convert.ToInt32(IdTermsOfPayment), enuExHandling.IgnoreException))
					return this.Constants.Lettering.ToString();
				return "";
			}
		}


		/// <summary>
		/// Uses the same TypePaymentTerms group as TermsOfPayment; only the ID column,
		/// IdTermsOfPaymentInvoice, differs.
		/// </summary>
		public string TermsOfPaymentInvoice
		{
			get
			{
				if (this.Constants.Read(this.Constants.TypePaymentTerms, Convert.ToInt32(IdTermsOfPaymentInvoice), enuExHandling.IgnoreException))
					return this.Constants.Lettering.ToString();
				return "";
			}
		}


		public object Zip
		{
			get { return FieldValGet("Zip"); }
			set { FieldValSet("Zip", value); }
		}


		public object City
		{
			get { return FieldValGet("City"); }
			set { FieldValSet("City", value); }
		}


		public object Distance
		{
			get { return FieldValGet("Distance"); }
			set { FieldValSet("Distance", value); }
		}


		/// <summary>
		/// Add sets this to 0 on every new record.
		/// </summary>
		public object IdAccount
		{
			get { return FieldValGet("IdAccount"); }
			set { FieldValSet("IdAccount", value); }
		}


		/// <summary>
		/// MaxIdAccounting, NextFreeIdAccounting and IdAccountingExists query this column across
		/// the whole table.
		/// </summary>
		public object IdAccounting
		{
			get { return FieldValGet("IdAccounting"); }
			set { FieldValSet("IdAccounting", value); }
		}


		/// <summary>
		/// Country and CountryShortcut read tblCountries with this value converted by ToString.
		/// </summary>
		public object IdCountry
		{
			get { return FieldValGet("IdCountry"); }
			set { FieldValSet("IdCountry", value); }
		}


		public object IdRepresentative
		{
			get { return FieldValGet("IdRepresentative"); }
			set { FieldValSet("IdRepresentative", value); }
		}


		public object Phone
		{
			get { return FieldValGet("Phone"); }
			set { FieldValSet("Phone", value); }
		}


		public object Phone2
		{
			get { return FieldValGet("Phone2"); }
			set { FieldValSet("Phone2", value); }
		}


		public object CellPhone
		{
			get { return FieldValGet("CellPhone"); }
			set { FieldValSet("CellPhone", value); }
		}
		

		public object Email
		{
			get { return FieldValGet("Email"); }
			set { FieldValSet("Email", value); }
		}


		public object DisplayMessage
		{
			get { return FieldValGet("DisplayMessage"); }
			set { FieldValSet("DisplayMessage", value); }
		}


		public object AdressRebat
		{
			get { return FieldValGet("AdressRebat"); }
			set { FieldValSet("AdressRebat", value); }
		}


		public object IsEncrypted
		{
			get { return FieldValGet("IsEncrypted"); }
			set { FieldValSet("IsEncrypted", value); }
		}


		public object UserCreated
		{
			get { return FieldValGet("UserCreated"); }
			set { FieldValSet("UserCreated", value); }
		}


		public object DateCreated
		{
			get { return FieldValGet("DateCreated"); }
			set { FieldValSet("DateCreated", value); }
		}


		public object Appelation
		{
			get { return FieldValGet("Appelation"); }
			set { FieldValSet("Appelation", value); }
		}


		public object IBAN
		{
			get { return FieldValGet("IBAN"); }
			set { FieldValSet("IBAN", value); }
		}


		public object SWIFT
		{
			get { return FieldValGet("SWIFT"); }
			set { FieldValSet("SWIFT", value); }
		}


		public object BIC
		{
			get { return FieldValGet("BIC"); }
			set { FieldValSet("BIC", value); }
		}


		public object AccountingNumber
		{
			get { return FieldValGet("AccountingNumber"); }
			set { FieldValSet("AccountingNumber", value); }
		}


		public object BankNumber
		{
			get { return FieldValGet("BankNumber"); }
			set { FieldValSet("BankNumber", value); }
		}


		public object BankName
		{
			get { return FieldValGet("BankName"); }
			set { FieldValSet("BankName", value); }
		}


		public object Fax
		{
			get { return FieldValGet("Fax"); }
			set { FieldValSet("Fax", value); }
		}


		public object Homepage
		{
			get { return FieldValGet("Homepage"); }
			set { FieldValSet("Homepage", value); }
		}


		public object Matchcode
		{
			get { return FieldValGet("Matchcode"); }
			set { FieldValSet("Matchcode", value); }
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


		public object FreeTextField1
		{
			get { return FieldValGet("FreeTextField1"); }
			set { FieldValSet("FreeTextField1", value); }
		}


		public object FreeTextField2
		{
			get { return FieldValGet("FreeTextField2"); }
			set { FieldValSet("FreeTextField2", value); }
		}


		public object FreeTextField3
		{
			get { return FieldValGet("FreeTextField3"); }
			set { FieldValSet("FreeTextField3", value); }
		}


		public object FreeTextField4
		{
			get { return FieldValGet("FreeTextField4"); }
			set { FieldValSet("FreeTextField4", value); }
		}


		public object FreeTextField5
		{
			get { return FieldValGet("FreeTextField5"); }
			set { FieldValSet("FreeTextField5", value); }
		}


		public object YourIdForUs
		{
			get { return FieldValGet("YourIdForUs"); }
			set { FieldValSet("YourIdForUs", value); }
		}

		public object AssignedDirectory
		{
			get { return FieldValGet("AssignedDirectory"); }
			set { FieldValSet("AssignedDirectory", value); }
		}

		public object PaymentDays
		{
			get { return FieldValGet("PaymentDays"); }
			set { FieldValSet("PaymentDays", value); }
		}

		public object DatanormPraefix
		{
			get { return FieldValGet("DatanormPraefix"); }
			set { FieldValSet("DatanormPraefix", value); }
		}

		public object PaymentDiscountDays
		{
			get { return FieldValGet("PaymentDiscountDays"); }
			set { FieldValSet("PaymentDiscountDays", value); }
		}

		public object PaymentDiscount
		{
			get { return FieldValGet("PaymentDiscount"); }
			set { FieldValSet("PaymentDiscount", value); }
		}

		public object IdLanguage
		{
			get { return FieldValGet("IdLanguage"); }
			set { FieldValSet("IdLanguage", value); }
		}

		/// <summary>
		/// Init makes this and Longitude TypeDouble with the format string "0.000000000", nine
		/// decimal places.
		/// </summary>
		public object Latitude
		{
			get { return FieldValGet("Latitude"); }
			set { FieldValSet("Latitude", value); }
		}


		public object Longitude
		{
			get { return FieldValGet("Longitude"); }
			set { FieldValSet("Longitude", value); }
		}


		public object TaxID
		{
			get { return FieldValGet("TaxID"); }
			set { FieldValSet("TaxID", value); }
		}

		public object UseAlternateSalesPrice
		{
			get { return FieldValGet("UseAlternateSalesPrice"); }
			set { FieldValSet("UseAlternateSalesPrice", value); }
		}

		/// <summary>
		/// Creates the contacts helper on first access with this object's connection and
		/// transaction; later accesses copy the current Transaction onto it, so when Delete opens
		/// its own transaction, Contacts.DeleteAll runs inside that transaction.
		/// </summary>
		public Adress_Contacts Contacts
		{
			get
			{
				if (this.mclsContacts == null)
				{
					this.mclsContacts = new Adress_Contacts(this._conDb, this.Transaction);
				}
				else
				{
					this.mclsContacts.Transaction = this.Transaction;
				}
				return this.mclsContacts;
			}
		}


		/// <summary>
		/// Same lazy pattern as Contacts; the Terms properties go through this getter, so their
		/// lookups use whatever Transaction is current.
		/// </summary>
		public Constants Constants
		{
			get
			{
				if (this.mclsConstants == null)
				{
					this.mclsConstants = new Constants(this._conDb, this.Transaction);
				}
				else
				{
					this.mclsConstants.Transaction = this.Transaction;
				}
				return this.mclsConstants;
			}
		}


		/// <summary>
		/// Lazy countries helper, kept in step with Transaction on each access; Country and
		/// CountryShortcut use it.
		/// </summary>
		public Countries Countries
		{
			get
			{
				if (this.mclsCountries == null)
				{
					this.mclsCountries = new Countries(this._conDb, this.Transaction);
				}
				else
				{
					this.mclsCountries.Transaction = this.Transaction;
				}
				return this.mclsCountries;
			}
		}


		/// <summary>
		/// Lazy relations helper; Delete asks it whether other rows still refer to this address.
		/// </summary>
		public Relations Relations
		{
			get
			{
				if (this.mclsRelations == null) {
					this.mclsRelations = new Relations(this._conDb, this.Transaction);
				} else {
					this.mclsRelations.Transaction = this.Transaction;
				}
				return this.mclsRelations;
			}
		}


		/// <summary>
		/// Lazy privacy permissions helper, created and synchronized like the others.
		/// </summary>
		public Privacy_Permissions Privacy_Permission
		{
			get
			{
				if (this.mclsPrivPermission == null)
				{
					this.mclsPrivPermission = new Privacy_Permissions(this._conDb, this.Transaction);
				}
				else
				{
					this.mclsPrivPermission.Transaction = this.Transaction;
				}
				return this.mclsPrivPermission;
			}
		}


		/// <summary>
		/// Reads tblCountries by IdCountry on every access and returns Country, or an empty string
		/// when Read reports no match or an ignored error. IdCountry.ToString() throws
		/// NullReferenceException when the field value is null, before Read is reached.
		/// </summary>
		public string Country
		{
			get
			{
				if (this.Countries.Read(this.IdCountry.ToString(), enuExHandling.IgnoreException))
					return this.Countries.Country.ToString();
				return "";
			}
		}


		/// <summary>
		/// Same read as Country, returning Shortcut instead; calling both properties performs two
		/// separate reads.
		/// </summary>
		public string CountryShortcut
		{
			get
			{
				if (this.Countries.Read(this.IdCountry.ToString(), enuExHandling.IgnoreException))
					return this.Countries.Shortcut.ToString();
				return "";
			}
		}


		/// <summary>
		/// Passes the table name to the base Init, sets msMenuId for the permission codes checked
		/// below, and then overrides the type and format of three fields, finding each one's
		/// position with FieldIndex.
		/// </summary>
		private void Init()
		{
			
			//Namen an Elternklasse übergeben
			Init("tblAdress");
			
			// Der Menu-ID ist wichtig für die Rechtevergabe	
			msMenuId = "mnuDatas_Adress";

			//Felder einer speziellen Bearbeitung unterziehen
			int i;
			// The index found here is used for this field's settings only; each field below looks
			// up its own position.
			i = FieldIndex("LastUpdated");
			_arrFields[i].TypeCode = enuPeldaTix.TypeDateTimeMs;

			// Longitude and Latitude become doubles with nine decimal places; formatted with this
			// pattern the way .NET does, 8.5 gives 8.500000000.
			i = FieldIndex("Longitude");
			_arrFields[i].TypeCode = enuPeldaTix.TypeDouble;
			_arrFields[i].FormatString = "0.000000000";

			i = FieldIndex("Latitude");
			_arrFields[i].TypeCode = enuPeldaTix.TypeDouble;
			_arrFields[i].FormatString = "0.000000000";
		}


		/// <summary>
		/// Creates a record with a null ID, which skips the ID and duplicate checks in Add(string);
		/// the ID must be set before Update, which runs CheckId again.
		/// </summary>
		public override void Add()
		{
			Add(null);
		}


		/// <summary>
		/// Starts a new record under permission MENU_A1. A non-null id is validated and rejected if
		/// a record with it already exists; after base.Add the ID and the defaults are written, so
		/// they land on the new record.
		/// </summary>
		public void Add(string id)
		{
		
			//Rechteprüfung
			CheckPermission("MENU_A1");

			//ID Prüfen
			if (id != null) {
				// ThrowException makes an invalid id, for example one of 16 characters, abort Add
				// before base.Add runs.
				CheckId(id, enuExHandling.ThrowException);
				// Exists runs with errors ignored, so a failed lookup counts as not existing;
				// Update checks for a duplicate again in add mode.
				if (Exists(id, enuExHandling.IgnoreException)) {
					_clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, ID);
				}
			}

			//Add an Elternklasse
			base.Add();

			//Felder default initialisieren
			ID = id;
			// New records start with IdAccount 0, the creation time from the local clock
			// (DateTime.Now) and the user from msUserId.
			IdAccount = 0;
			DateCreated = DateTime.Now;
			UserCreated = msUserId;
		}


		/// <summary>
		/// An ID is valid only if it is 1 to 15 characters long.
		/// </summary>
		public bool CheckId(object id, enuExHandling onEx)
		{

			// CheckValue always runs with ThrowException, so any failure reaches the catch; onEx
			// is then passed to HandleException, and false is returned whenever control comes
			// back.
			try {
				CheckValue(id, enuPeldaTix.TypeString, 1, 15, enuExHandling.ThrowException, "ID");
				return true;
			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, onEx);
				return false;
			}

		}


		/// <summary>
		/// Copies the current record into a new one with the ID newID. A second Adress on the same
		/// connection and transaction runs Add(newID), which applies the permission, ID and
		/// duplicate checks, and then every field not flagged PrimaryKey is copied over; any
		/// default Add set on a non-key field is replaced by the source value.
		/// </summary>
		public void Copy(string newID)
		{

			try {

				//Rechteprüfung
				CheckPermission("MENU_A1");

				//Register  
				Adress clsAdr = new Adress(Connection, Transaction);

				//Dataset in Backcomponente übergeben
				clsAdr.Add(newID);
				// Loops over this record's field array; primary key fields are skipped so the new
				// ID that Add set stays.
				for (int i = 0; i < _arrFields.Length; i++) {
					if (!_arrFields[i].PrimaryKey) {
						clsAdr.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
					}
				}
				// The Outlook link is blanked on the copy after the loop, which would otherwise
				// have copied it.
				clsAdr.IdOutlook = "";

				//Update Tabelle
				clsAdr.Update();

			} catch (Exception oExc) {
				// Any failure, including one from Add or Update on the copy, goes to the handler
				// with ThrowException; CommandClear in finally resets this object's Command.
				_clsExHandler.HandleException(oExc, enuExHandling.ThrowException);
			} finally {
				CommandClear();
			}

		}



		/// <summary>
		/// Deletes the current record after three guards: permission MENU_A3, a refusal for the ID
		/// "99999", and a refusal when Relations finds rows referring to this table and ID. With
		/// dialog true the user confirms through DlgDeleteRecord; otherwise Yes is assumed. Returns
		/// true after deletion and false when not confirmed.
		/// </summary>
		public override bool Delete(bool dialog)
		{

			// Records whether this call opened the transaction, so that only that transaction is
			// committed, rolled back or released here; a caller's transaction is left for the
			// caller to finish.
			bool blnCreatedTransaction = false;

			try {

				//Rechteprüfung
				CheckPermission("MENU_A3");

				//Prüfen, ob VE Registrierung oder PU Registrierung -> Die nicht löschen!
				if (string.Compare(ID.ToString(), "99999", false) == 0) {
					// string.Compare with ignoreCase false is an exact, case-sensitive match, so
					// only the ID "99999" itself is refused here, unlike IsMiscellaneousAdress,
					// which tests for the substring.
					_clsExHandler.ThrowException(enuMsgNoPs.CantDeleteItem);
				}

				//Prüfen ob Relations
				if (Relations.Exists(this.Tablename, "", this.ID.ToString(), "", "", "", enuExHandling.IgnoreException)) {
					// The relation check runs before the dialog, so the user is not asked to
					// confirm a delete that would be refused; the message names
					// Relations.Tablename.
					_clsExHandler.ThrowException(enuMsgNoPs.CantDeleteItem, Relations.Tablename);
				}

				//Spezialdialog
				DialogResult eMsg;
				if (dialog) {
					eMsg = _clsExHandler.DlgDeleteRecord(ID.ToString());
				} else {
					eMsg = DialogResult.Yes;
				}

				if (eMsg == DialogResult.Yes) {

					//Make Transaction
					if (Transaction == null) {
						// A transaction is opened here only when none is active, so the contact
						// deletion and the record deletion succeed or fail together.
						Transaction = _conDb.BeginTransaction();
						blnCreatedTransaction = true;
					}

					//Adressen der Kontaktpersonen löschen
					Contacts.DeleteAll(ID.ToString());

					//Versuch zu löschen
					base.Delete(false);

					// The contacts are removed before base.Delete is called with false for dialog,
					// so the user sees no second prompt; the commit happens only for a transaction
					// opened here.
					if (blnCreatedTransaction) {
						Transaction.Commit();
					}

					return true;
				} else {
					return false;
				}

			} catch (Exception oExc) {

				// The rollback applies only to this call's own transaction; the error then goes to
				// the handler with ThrowException, and return false is reached only if the handler
				// comes back.
				if (blnCreatedTransaction) {
					Transaction.Rollback();
				}

				_clsExHandler.HandleException(oExc, enuExHandling.ThrowException);
				return false;

			} finally {

				CommandClear();
				// Transaction is reset to null only when this call created it, so the next
				// operation does not run in a committed or rolled-back transaction.
				if (blnCreatedTransaction) {
					Transaction = null;
				}

			}

		}



		/// <summary>
		/// Puts the current record into edit mode after checking permission MENU_A2.
		/// </summary>
		public override void Edit()
		{

			//Rechteprüfung 
			CheckPermission("MENU_A2");

			//Edit an Elternklasse
			base.Edit();

		}


		/// <summary>
		/// Returns true when the text contains "99999" anywhere: "99999" and "A99999" give true,
		/// "9999" gives false, and a null argument throws NullReferenceException.
		/// </summary>
		public bool IsMiscellaneousAdress(string IdAdress)
		{

			return (IdAdress.IndexOf("99999") != -1);

		}


		/// <summary>
		/// Validates before writing: CheckId throws for an ID outside 1 to 15 characters, and in
		/// add mode an existing ID throws RecordAlreadyExists. When the record is new or a field
		/// has changed, ExportedToAccounting is set to false before base.Update, so the stored
		/// record is marked as not exported.
		/// </summary>
		public override void Update()
		{

			CheckId(ID, enuExHandling.ThrowException);
			if (EditMode == enuEditModes.EditModeAdd && Exists(ID.ToString(), enuExHandling.IgnoreException)) {
				_clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, ID);
			}

			//Wenn etwas verändert wurde, dann ist der Datensatz noch nicht im Finanzbuchhaltungsprogramm verbucht (in der nächsten Zeile wird der Wert abgeändert!!!)
			if (this.IsModified || (this.EditMode == enuEditModes.EditModeAdd)) {
				// IsModified is evaluated before this assignment, so the flag change itself never
				// affects the condition.
				this.ExportedToAccounting = false;
			}

			base.Update();
		}


		/// <summary>
		/// Returns the highest IdAccounting in the whole table through ExecuteScalar, converted
		/// with CInt; an error is reported with ShowErrorMessage, and 0 is returned if the handler
		/// lets control return.
		/// </summary>
		public int MaxIdAccounting()
		{

			try {

				string strSQL;
				strSQL = "SELECT MAX(IdAccounting) From tblAdress";

				Command.CommandText = strSQL;
				int ret = DataHandler.CInt(Command.ExecuteScalar());

				return ret;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0;
			}

		}


		/// <summary>
		/// The first candidate is one above the current maximum when that maximum exceeds
		/// iStartValue, and otherwise iStartValue itself: a maximum of 120 with start 100 gives
		/// 121, a maximum of 50 with start 100 gives 100. The loop then steps up by one while the
		/// candidate is taken, so with 100 taken and 101 free the result is 101.
		/// </summary>
		public int NextFreeIdAccounting(int iStartValue)
		{

			try {

				// When MaxIdAccounting falls back to 0, any positive iStartValue becomes the first
				// candidate.
				int iMaxId = MaxIdAccounting();
				int iFree;

				if (iMaxId > iStartValue) {
					iFree = iMaxId + 1;
				} else {
					iFree = iStartValue;
				}

				// IdAccountingExists returns false on any error, which ends the loop at the
				// current candidate.
				while (IdAccountingExists(iFree.ToString(), "")) {
					iFree = iFree + 1;
				}

				return iFree;


			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0;
			}

		}


		/// <summary>
		/// Reports whether any row has IdAccounting equal to sIdAccounting, compared as quoted
		/// text. A non-empty sNotIncludedAdress excludes that address ID, so an address can check
		/// its own number without matching itself. Returns false on any error, the same as for no
		/// match.
		/// </summary>
		public bool IdAccountingExists(string sIdAccounting, string sNotIncludedAdress)
		{

			string strSQL;
			IDataReader idrData = null;

			try {

				//Daten lesen
				strSQL = "SELECT ID From tblAdress";

				if (!string.IsNullOrEmpty(sNotIncludedAdress)) {
					strSQL += " WHERE ID <> '" + EscapeSqlText(sNotIncludedAdress, mDatabaseType) + "' AND IdAccounting='" + EscapeSqlText(sIdAccounting, mDatabaseType) + "'";
				} else {
					strSQL += " WHERE IdAccounting='" + EscapeSqlText(sIdAccounting, mDatabaseType) + "'";
				}

				Command.CommandText = strSQL;
				idrData = Command.ExecuteReader();

				//If Record available -> Exists
				if (idrData.Read()) {
					return true;
				} else {
					return false;
				}

			} catch (Exception) {
				return false;
			} finally {
				// The reader is closed and disposed and the Command cleared on every path,
				// including the returns inside try.
				if (idrData != null) {
					idrData.Close();
					idrData.Dispose();
				}
				CommandClear();
			}

		}


		/// <summary>
		/// Sums cSumNetFormulaSimple over tblArticles_Movements rows dated from datFrom through
		/// datTo as given, both inclusive, where IsPurchase equals purchase; a null idAdress totals
		/// all addresses. Returns 0 after an error is reported.
		/// </summary>
		public double SalesFromMovements(string idAdress, DateTime datFrom, DateTime datTo, bool purchase)
		{

			string strSQLKey;

			try {

				strSQLKey = "SELECT SUM(" + cSumNetFormulaSimple + ") AS SumNet FROM tblArticles_Movements WHERE DateOfMovement >= " +
				CSqlVal(datFrom, enuPeldaTix.TypeDateTime, this.mDatabaseType) + " AND DateOfMovement <= " +
				CSqlVal(datTo, enuPeldaTix.TypeDateTime, this.mDatabaseType) + " AND IsPurchase=" + CSqlVal(purchase, enuPeldaTix.TypeBoolean, this.mDatabaseType);

				if (idAdress != null)
					strSQLKey += " AND IdAdress='" + EscapeSqlText(idAdress, mDatabaseType) + "'";

				Command.CommandText = strSQLKey;

				double sumItems = DataHandler.CDouble(Command.ExecuteScalar());

				return sumItems;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0f;
			}

		}


		/// <summary>
		/// Same total as the other overload, but datTo goes through EndOfDay, and a non-null
		/// idCompany adds an IdCompany filter via SqlIntegerText, which throws for non-integer text
		/// and so leads to 0 here.
		/// </summary>
		public double SalesFromMovements(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, bool purchase)
		{

			string strSQLKey;

			try {

				strSQLKey = "SELECT SUM(" + cSumNetFormulaSimple + ") AS SumNet FROM tblArticles_Movements WHERE DateOfMovement >= " +
				CSqlVal(datFrom, enuPeldaTix.TypeDateTime, this.mDatabaseType) + " AND DateOfMovement <= " +
				CSqlVal(DateTimeUtilities.EndOfDay(datTo), enuPeldaTix.TypeDateTime, this.mDatabaseType) + " AND IsPurchase=" + CSqlVal(purchase, enuPeldaTix.TypeBoolean, this.mDatabaseType);

				if (idAdress != null)
					strSQLKey += " AND IdAdress='" + EscapeSqlText(idAdress, mDatabaseType) + "'";
				if (idCompany != null)
					strSQLKey += " AND IdCompany=" + SqlIntegerText(idCompany);

				Command.CommandText = strSQLKey;

				double sumItems = DataHandler.CDouble(Command.ExecuteScalar());

				return sumItems;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0f;
			}

		}


		/// <summary>
		/// Shorthand for the current record's ID with no company or clerk filter; the next overload
		/// adds a company.
		/// </summary>
		public double SalesFromPayments(DateTime datFrom, DateTime datTo, bool purchase)
		{
			return SalesFromPayments(this.ID.ToString(), "", "", datFrom, datTo, purchase);
		}


		public double SalesFromPayments(string idCompany, DateTime datFrom, DateTime datTo, bool purchase)
		{
			return SalesFromPayments(this.ID.ToString(), idCompany, "", datFrom, datTo, purchase);
		}


		/// <summary>
		/// Returns index 0, the net total, of SumsFromPayments; if that method returns null after
		/// its own error handling, indexing throws and this catch returns 0.
		/// </summary>
		public double SalesFromPayments(string idAdress, string idCompany, string sSQLIdClerk, DateTime datFrom, DateTime datTo, bool purchase)
		{

			try {
			return SumsFromPayments(idAdress, idCompany, sSQLIdClerk, datFrom, datTo, purchase)[0];
			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0f;
			}

		}


		/// <summary>
		/// VAT counterparts of SalesFromPayments, built on the current record's ID.
		/// </summary>
		public double VATSumFromPayments(DateTime datFrom, DateTime datTo, bool purchase)
		{
			return VATSumFromPayments(this.ID.ToString(), "", "", datFrom, datTo, purchase);
		}


		public double VATSumFromPayments(string idCompany, DateTime datFrom, DateTime datTo, bool purchase)
		{
			return VATSumFromPayments(this.ID.ToString(), idCompany, "", datFrom, datTo, purchase);
		}


		public double VATSumFromPayments(string idAdress, string idCompany, string sSQLIdClerk, DateTime datFrom, DateTime datTo, bool purchase)
		{

			try {
				// Index 1 is the VAT total; an error, including a null result, yields 0.
				return SumsFromPayments(idAdress, idCompany, sSQLIdClerk, datFrom, datTo, purchase)[1];
			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0f;
			}

		}


		/// <summary>
		/// Shorthands for SumsFromPayments on the current record's ID, without and with a company
		/// filter.
		/// </summary>
		public double[] SumsFromPayments(DateTime datFrom, DateTime datTo, bool purchase)
		{
			return SumsFromPayments(this.ID.ToString(), "", "", datFrom, datTo, purchase);
		}


		public double[] SumsFromPayments(string idCompany, DateTime datFrom, DateTime datTo, bool purchase)
		{
			return SumsFromPayments(this.ID.ToString(), idCompany, "", datFrom, datTo, purchase);
		}


		/// <summary>
		/// Totals paid vouchers in tblVouchers for one address, with DateOfPayment from datFrom
		/// through EndOfDay(datTo), and returns [net, VAT]. A non-empty idCompany narrows by
		/// company, and sSQLIdClerk is inserted verbatim after AND, so it must be a complete SQL
		/// condition. Purchase reads doc type 59 through NegateValue; sales read types 30 and 45
		/// and then add type 35 through NegateValue. Returns null after an error is reported.
		/// </summary>
		public double[] SumsFromPayments(string idAdress, string idCompany, string sSQLIdClerk, DateTime datFrom, DateTime datTo, bool purchase)
		{

			IDataReader idrData = null;

			try {

				double[] SumValue = new double[2];

				string strSQLVATSum = "";
				// The VAT expression is built per SQL dialect: IIf for Access and CASE for the
				// other database types listed.
				switch (mDatabaseType) {
					case DataHandler.SupportedDatabases.MSAccess:
						// When GrossAmount equals AmountOfPayment, the stored difference
						// GrossAmount - NetAmount is used; otherwise the VAT is taken out of the
						// payment at the VAT1 rate. Example: a payment of 119 at VAT1 19 gives net
						// 100 and VAT 19.
						strSQLVATSum = "IIf(GrossAmount = AmountOfPayment, (GrossAmount - NetAmount), AmountOfPayment - (100 * AmountOfPayment / (100 + VAT1)))";
						break;
					case DataHandler.SupportedDatabases.MicrosoftSqlServer:
					case DataHandler.SupportedDatabases.Odbc:
					case DataHandler.SupportedDatabases.MySql:
					case DataHandler.SupportedDatabases.MariaDB:
					case DataHandler.SupportedDatabases.PostgreSQL:
						strSQLVATSum = "CASE WHEN GrossAmount = AmountOfPayment THEN (GrossAmount - NetAmount) ELSE AmountOfPayment - (100 * AmountOfPayment / (100 + VAT1)) END";
						break;
				}

				// NetSum always takes VAT1 out of the payment amount as 100 * amount / (100 +
				// VAT1), whichever branch the VAT expression takes; 50 paid at VAT1 0 stays 50.
				string strSQLSum = "SELECT SUM(100 * AmountOfPayment / (100 + VAT1)) AS NetSum, SUM(" + strSQLVATSum + ") AS VATSum " +
									 "FROM tblVouchers " +
									 "WHERE DateOfPayment >= " + CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) +
									 " AND DateOfPayment <= " + CSqlVal(DateTimeUtilities.EndOfDay(datTo), enuPeldaTix.TypeDateTime, mDatabaseType) +
									 " AND IdAdress='" + EscapeSqlText(idAdress, mDatabaseType) + "'";
				
				if (!string.IsNullOrEmpty(idCompany)) {
					strSQLSum = strSQLSum + " AND IdCompany=" + SqlIntegerText(idCompany);
				}
				if (!string.IsNullOrEmpty(sSQLIdClerk)) {
					strSQLSum = strSQLSum + " AND " + sSQLIdClerk;
				}

				//Invoices
				if (purchase) {
					// Purchase totals come from doc type 59 only, passed through NegateValue
					// before they are stored.
					Command.CommandText = strSQLSum + " AND IdDocType=59";
					idrData = Command.ExecuteReader();
					if (idrData.Read()) {
						SumValue[0] = NegateValue(DataHandler.CDouble(idrData[0]));
						SumValue[1] = NegateValue(DataHandler.CDouble(idrData[1]));
					}
				} else {
					// Sales first read doc types 30 and 45 as they are.
					Command.CommandText = strSQLSum + " AND IdDocType IN (30, 45)";
					idrData = Command.ExecuteReader();
					if (idrData.Read()) {
						SumValue[0] = DataHandler.CDouble(idrData[0]);
						SumValue[1] = DataHandler.CDouble(idrData[1]);	
					}

					// Closes the first reader and clears the Command before the second query
					// reuses the same Command.
					if (idrData != null)
					{
						idrData.Close();
						idrData.Dispose();
					}
					CommandClear();

					// Doc type 35 is then added to the same two totals through NegateValue.
					Command.CommandText = strSQLSum + " AND IdDocType=35";
					idrData = Command.ExecuteReader();
					if (idrData.Read()) {
						SumValue[0] += NegateValue(DataHandler.CDouble(idrData[0]));
						SumValue[1] += NegateValue(DataHandler.CDouble(idrData[1]));
					}
				}

				// Index 0 holds the net total and index 1 the VAT total, as read by
				// SalesFromPayments and VATSumFromPayments.
				return SumValue;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return null;
			} finally {

				//Close reader
				if (idrData != null) {
					idrData.Close();
					idrData.Dispose();
				}
				CommandClear();

			}

		}


		/// <summary>
		/// Open items for the current record's ID across all companies.
		/// </summary>
		public double[] OpenAmountOfPayment(bool purchase)
		{
			return OpenAmountOfPayment(this.ID.ToString(), "", purchase);

		}


		/// <summary>
		/// Totals unpaid vouchers (DateOfPayment IS NULL) for one address, regardless of date, and
		/// returns [gross, VAT, net], where VAT is GrossAmount - NetAmount per row. Purchase reads
		/// doc types 50 and 59 and then adds type 55 through NegateValue; sales read 30 and 45 and
		/// then add 35 through NegateValue. A non-empty idCompany narrows by company; null is
		/// returned after an error.
		/// </summary>
		public double[] OpenAmountOfPayment(string idAdress, string idCompany, bool purchase)
		{

			IDataReader idrData = null;

			try {

				double[] SumValue = new double[3];

				string strSQLSum = "SELECT SUM(GrossAmount) AS SumGross, SUM(GrossAmount - NetAmount) AS VATSum, " + 
				                          " SUM(NetAmount) AS SumNet " +
									 "FROM tblVouchers " +
									 "WHERE IdAdress='" + EscapeSqlText(idAdress, mDatabaseType) + "'" +
									 " AND DateOfPayment IS NULL";
				
				if (!string.IsNullOrEmpty(idCompany)) {
					strSQLSum = strSQLSum + " AND IdCompany=" + SqlIntegerText(idCompany);
				}

				//Invoices
				if (purchase) {
					Command.CommandText = strSQLSum + " AND IdDocType IN (50,59)";
					idrData = Command.ExecuteReader();
					if (idrData.Read()) {
						SumValue[0] = DataHandler.CDouble(idrData[0]);
						SumValue[1] = DataHandler.CDouble(idrData[1]);
						SumValue[2] = DataHandler.CDouble(idrData[2]);
					}

					// The same close-and-clear step as in SumsFromPayments, before the Command is
					// reused.
					if (idrData != null)
					{
						idrData.Close();
						idrData.Dispose();
					}
					CommandClear();

					Command.CommandText = strSQLSum + " AND IdDocType IN (55)";
					idrData = Command.ExecuteReader();
					if (idrData.Read()) {
						SumValue[0] += NegateValue(DataHandler.CDouble(idrData[0]));
						SumValue[1] += NegateValue(DataHandler.CDouble(idrData[1]));
						SumValue[2] += NegateValue(DataHandler.CDouble(idrData[2]));
					}
				} else {
					Command.CommandText = strSQLSum + " AND IdDocType IN (30, 45)";
					idrData = Command.ExecuteReader();
					if (idrData.Read()) {
						SumValue[0] = DataHandler.CDouble(idrData[0]);
						SumValue[1] = DataHandler.CDouble(idrData[1]);
						SumValue[2] = DataHandler.CDouble(idrData[2]);
					}

					// The reader is closed and the Command cleared before the doc type 35 query
					// runs on it.
					if (idrData != null)
					{
						idrData.Close();
						idrData.Dispose();
					}
					CommandClear();

					Command.CommandText = strSQLSum + " AND IdDocType=35";
					idrData = Command.ExecuteReader();
					if (idrData.Read()) {
						SumValue[0] += NegateValue(DataHandler.CDouble(idrData[0]));
						SumValue[1] += NegateValue(DataHandler.CDouble(idrData[1]));
						SumValue[2] += NegateValue(DataHandler.CDouble(idrData[2]));
					}
				}

				return SumValue;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return null;
			} finally {

				//Close reader
				if (idrData != null) {
					idrData.Close();
					idrData.Dispose();
				}
				CommandClear();

			}

		}


		/// <summary>
		/// These overloads fill in defaults: sourceIdDocType 0 (no source filter),
		/// useRemainingQuantity false, and empty representative and clerk conditions.
		/// </summary>
		public double SalesFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType)
		{
			return SalesFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, false, "", "");
		}


		public double SalesFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
		{
			return SalesFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
		}


		public double SalesFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sSQLIdClerk)
		{
			return SalesFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sSQLIdClerk);
		}


		/// <summary>
		/// Returns index 0, the net total, of SumsFromDocs; errors give 0.
		/// </summary>
		public double SalesFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sSQLIdClerk)
		{

			try {
				return SumsFromDocs(idAdress, idCompany, datFrom, datTo, docType, sourceIdDocType, useRemainingQuantity, sSQLRepresentative, sSQLIdClerk)[0];
			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0f;
			}

		}


		/// <summary>
		/// The VAT variants take index 1 of SumsFromDocs with the same defaults.
		/// </summary>
		public double VATSumFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType)
		{
			return VATSumFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, false, "", "");
		}


		public double VATSumFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
		{
			return VATSumFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
		}


		public double VATSumFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sSQLIdClerk)
		{
			return VATSumFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sSQLIdClerk);
		}


		public double VATSumFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sSQLIdClerk)
		{

			try {
				return SumsFromDocs(idAdress, idCompany, datFrom, datTo, docType, sourceIdDocType, useRemainingQuantity, sSQLRepresentative, sSQLIdClerk)[1];
			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return 0f;
			}

		}


		/// <summary>
		/// SumsFromDocs shorthands with the same defaults as SalesFromDocs.
		/// </summary>
		public double[] SumsFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType)
		{
			return SumsFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, false, "", "");
		}


		public double[] SumsFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
		{
			return SumsFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
		}


		public double[] SumsFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
		{
			return SumsFromDocs(idAdress, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sIdClerk);
		}


		/// <summary>
		/// Totals document positions for one company and doc type and returns [net, VAT, quantity,
		/// purchase value]. An inner query joins position D, document T and recipient R and
		/// computes four values per row, and the outer select sums them. Only position types A, M,
		/// G and R within the date window count, and G rows enter with the sign -1. When docType
		/// equals DocsMerchandise.cDocTypeInvoice, totals of linked documents are subtracted
		/// afterwards. Returns null after an error is reported.
		/// </summary>
		public double[] SumsFromDocs(string idAdress, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
		{

			IDataReader idrData = null;

			try {

				//Define variables
				string strSQLD, strSQLT, strSQLDate;
				double[] SumValue = new double[4];
				string sSQLVATPercent = "";
				string sSQLSum = "";
				string sSQLSumDelivery = "";
				string sSQLSumQuantity = "";
				string sSQLSumPurchase = "";
				string sSQLSelect = "";
				string sSQLSelectOffers = "";

				//Date selections
				strSQLD = "";
				strSQLT = "";
				// Restricts the rows to position types A, M, G and R; the empty assignment above
				// is replaced here.
				strSQLT = " AND D.PosType IN ('A','M','G','R')";
				// The date window applies to the expression IsNullCondition builds from T.DocDate
				// and T.DeliveryDate, from datFrom as a date through EndOfDay(datTo); strSQLDate
				// is kept separately because the invoice step removes it again.
				strSQLDate = " AND " + DataHandler.IsNullCondition("T.DocDate", "T.DeliveryDate", mDatabaseType) + " >= " + CSqlVal(datFrom, enuPeldaTix.TypeDate, mDatabaseType) + " AND " + 
										   DataHandler.IsNullCondition("T.DocDate", "T.DeliveryDate", mDatabaseType) + " <= " + CSqlVal(DateTimeUtilities.EndOfDay(datTo), enuPeldaTix.TypeDateTime, mDatabaseType);
				strSQLT = strSQLT + strSQLDate;
				
				//Prepare SQL for VAT
				if (this.mDatabaseType == ZallaFen.DataHandler.SupportedDatabases.MSAccess) {
					// VAT rate lookup for Access: the country is R.IdCountry when the
					// IsNullCondition of T.IdDeliveryAdress equals '', and otherwise
					// T.IdDeliveryCountry with "0" as the fallback; D.IdVAT 1 to 5 selects column
					// VAT1 to VAT5 of that country in tblCountries, and any other value gives 0.
					string strCountry = "(IIf(" + IsNullCondition("T.IdDeliveryAdress", mDatabaseType) + "='', R.IdCountry," + IsNullCondition("T.IdDeliveryCountry", "0", mDatabaseType) + "))";
					sSQLVATPercent = " * (IIf(D.IdVAT=1,(SELECT VAT1 FROM tblCountries Where " + strCountry + " = tblCountries.Nr),IIf(D.IdVAT=2,(SELECT VAT2 FROM tblCountries Where " + strCountry + " = tblCountries.Nr),IIf(D.IdVAT=3,(SELECT VAT3 FROM tblCountries Where " + strCountry + " = tblCountries.Nr),IIf(D.IdVAT=4,(SELECT VAT4 FROM tblCountries Where " + strCountry + " = tblCountries.Nr),IIf(D.IdVAT=5,(SELECT VAT5 FROM tblCountries Where " + strCountry + " = tblCountries.Nr),0)))))/100)";
				} else {
					// The CASE form of the same lookup for the other databases. Example: IdVAT 2
					// with VAT2 = 7 multiplies the position price by 7/100 = 0.07, giving that
					// position's VAT amount.
					string strCountry = "(CASE WHEN " + IsNullCondition("T.IdDeliveryAdress", mDatabaseType) + "='' THEN R.IdCountry ELSE " + IsNullCondition("T.IdDeliveryCountry", "0", mDatabaseType) + " END)";
					sSQLVATPercent = " * (CASE D.IdVat WHEN 1 THEN (SELECT VAT1 FROM tblCountries Where " + strCountry + " = tblCountries.Nr) WHEN 2 THEN (SELECT VAT2 FROM tblCountries Where " + strCountry + " = tblCountries.Nr) WHEN 3 THEN (SELECT VAT3 FROM tblCountries Where " + strCountry + " = tblCountries.Nr) WHEN 4 THEN (SELECT VAT4 FROM tblCountries Where " + strCountry + " = tblCountries.Nr) WHEN 5 THEN (SELECT VAT5 FROM tblCountries Where " + strCountry + " = tblCountries.Nr) ELSE 0 END / 100)";
				}

				//Create SQL
				sSQLSelect = "Select Sum(SumNet1) AS SumNet, SUM(SumVat1) AS SumVat, Sum(SumQuantity1) AS SumQuantity, Sum(SumPurchase1) AS SumPurchase From ";
				// The outer query sums SumNet1, SumVat1, SumQuantity1 and SumPurchase1 from this
				// inner query, which is aliased SourceQuery at the end.
				sSQLSelect = sSQLSelect + "(Select ";

				//Sums
				if (useRemainingQuantity) {

					// With useRemainingQuantity, only the undelivered quantity Quantity -
					// QuantityDelivered is valued, so 10 ordered and 4 delivered counts as 6, and
					// the ...FormulaR price constants are used; the purchase value multiplies that
					// quantity by PurchasePriceMisc rounded to 4 places and divides by PriceUnit.
					sSQLSumPurchase = sSQLSumPurchase + "(D.Quantity - D.QuantityDelivered) * Round(D.PurchasePriceMisc,4) / D.PriceUnit";
					sSQLSumQuantity = sSQLSumQuantity + "D.Quantity - D.QuantityDelivered";
					if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
					{
						// DocsShowRebatInPiecePrice true selects cPosPriceSimpleFormulaR and
						// otherwise cPosPriceFormulaR; the VAT column uses the same choice
						// multiplied by the VAT rate expression.
						sSQLSum = sSQLSum + "IIF(T.DocsShowRebatInPiecePrice=" + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + cPosPriceSimpleFormulaR + "," + cPosPriceFormulaR + ")";
						sSQLSumDelivery = sSQLSumDelivery + "IIF(T.DocsShowRebatInPiecePrice=" + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + cPosPriceSimpleFormulaR + sSQLVATPercent + "," + cPosPriceFormulaR + sSQLVATPercent + ")";
					} else {
						// In the CASE form, a DocsShowRebatInPiecePrice value matching neither
						// boolean literal yields SQL NULL for that row, which SUM skips.
						sSQLSum = sSQLSum + "(CASE T.DocsShowRebatInPiecePrice WHEN " + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceSimpleFormulaR + ") WHEN " + CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceFormulaR + ") END)";
						sSQLSumDelivery = sSQLSumDelivery + "(CASE T.DocsShowRebatInPiecePrice WHEN " + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceSimpleFormulaR + sSQLVATPercent + ") WHEN " + CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceFormulaR + sSQLVATPercent + ") END)";
					}
				} else {

					// Without useRemainingQuantity, the full Quantity is valued with the
					// ...FormulaD constants; quantity 3, PurchasePriceMisc 12.34567 and PriceUnit
					// 1 give 3 * 12.3457 = 37.0371 as the purchase value.
					sSQLSumPurchase = sSQLSumPurchase + "D.Quantity * Round(D.PurchasePriceMisc,4) / D.PriceUnit";
					sSQLSumQuantity = sSQLSumQuantity + "D.Quantity";
					if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess) {
						sSQLSum = sSQLSum + "IIF(T.DocsShowRebatInPiecePrice=" + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + cPosPriceSimpleFormulaD + "," + cPosPriceFormulaD + ")"; //Calculate
						// PosType G rows are multiplied by -1 so they reduce the totals; the VAT
						// column gets the same sign.
						sSQLSum = sSQLSum + " * IIF(D.PosType='G',-1,1)"; //Calculate
						sSQLSumDelivery = sSQLSumDelivery + "IIF(T.DocsShowRebatInPiecePrice=" + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + cPosPriceSimpleFormulaD + sSQLVATPercent + "," + cPosPriceFormulaD + sSQLVATPercent + ")"; //Calculate
						sSQLSumDelivery = sSQLSumDelivery + " * IIF(D.PosType='G',-1,1)"; //Calculate
					} else {
						sSQLSum = sSQLSum + "(CASE T.DocsShowRebatInPiecePrice WHEN " + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceSimpleFormulaD + ") WHEN " + CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceFormulaD + ") END)"; //Calculate
						sSQLSum = sSQLSum + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)"; //Calculate
						sSQLSumDelivery = sSQLSumDelivery + "(CASE T.DocsShowRebatInPiecePrice WHEN " + CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceSimpleFormulaD + sSQLVATPercent + ") WHEN " + CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + cPosPriceFormulaD + sSQLVATPercent + ") END)"; //Calculate
						sSQLSumDelivery = sSQLSumDelivery + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)"; //Calculate
					}
				}
				// Quantity and purchase value get the G sign in both branches.
				if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess) {
					sSQLSumPurchase = sSQLSumPurchase + " * IIF(D.PosType='G',-1,1)"; //Calculate
					sSQLSumQuantity = sSQLSumQuantity + " * IIF(D.PosType='G',-1,1)"; //Calculate
				} else {
					sSQLSumPurchase = sSQLSumPurchase + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)"; //Calculate
					sSQLSumQuantity = sSQLSumQuantity + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)"; //Calculate
				}
				// Every net and VAT value is scaled by (100 + T.AdditionalRebat)/100:
				// AdditionalRebat -5 gives 0.95, and 0 leaves the value unchanged.
				sSQLSum = sSQLSum + " * ((100 + T.AdditionalRebat)/100)";
				sSQLSumDelivery = sSQLSumDelivery + " * ((100 + T.AdditionalRebat)/100)";
				sSQLSumPurchase = sSQLSumPurchase + " AS SumPurchase1";
				sSQLSumQuantity = sSQLSumQuantity + " AS SumQuantity1";
				sSQLSum = sSQLSum + " AS SumNet1";
				sSQLSumDelivery = sSQLSumDelivery + " AS SumVat1";
				// The column order net, VAT, quantity, purchase matches SumValue indexes 0 to 3
				// read below.
				sSQLSelect = sSQLSelect + sSQLSum + ", ";
				sSQLSelect = sSQLSelect + sSQLSumDelivery + ", ";
				sSQLSelect = sSQLSelect + sSQLSumQuantity + ", ";
				sSQLSelect = sSQLSelect + sSQLSumPurchase;
				// Positions join their document on company, doc type and document number, and the
				// document joins its recipient the same way; R supplies IdAdress and the fallback
				// country.
				sSQLSelect = sSQLSelect + " FROM (tblDocs_Details D INNER JOIN tblDocs T ON (D.IdCompany = T.IdCompany) AND (D.IdDocType = T.IdDocType) AND (D.IdDoc = T.IdDoc)) INNER JOIN tblDocs_Recipients R ON (R.IdCompany = T.IdCompany) AND (R.IdDocType = T.IdDocType) AND (R.IdDoc = T.IdDoc) ";

				// A null idAdress drops the recipient filter and totals all addresses. idCompany
				// is always needed, because SqlIntegerText throws on null or non-integer text, and
				// then the error path returns null.
				if (idAdress != null) {
					strSQLD = " WHERE T.IdCompany=" + SqlIntegerText(idCompany) + " AND T.IdDocType=" + docType.ToString() + " " + strSQLT + " AND R.IdAdress='" + EscapeSqlText(idAdress, mDatabaseType) + "'";
				} else {
					strSQLD = " WHERE T.IdCompany=" + SqlIntegerText(idCompany) + " AND T.IdDocType=" + docType.ToString() + " " + strSQLT;
				}
				// sourceIdDocType 0 means no filter on T.SourceIdDocType; the representative and
				// clerk strings are raw SQL conditions appended after AND.
				if (sourceIdDocType != 0) {
					strSQLD = strSQLD + " AND T.SourceIdDocType=" + sourceIdDocType.ToString();
				}
				if (!string.IsNullOrEmpty(sSQLRepresentative)) {
					strSQLD = strSQLD + " AND " + sSQLRepresentative;
				}
				if (!string.IsNullOrEmpty(sIdClerk)) {
					strSQLD = strSQLD + " AND " + sIdClerk;
				}

				// strSQLD stays a whole string because the invoice step finds it again with
				// Replace.
				sSQLSelect = sSQLSelect + strSQLD + ") AS SourceQuery";

				//Define the SQL
				Command.CommandText = sSQLSelect;
				idrData = Command.ExecuteReader();
				// Reads the single aggregate row in array order: net, VAT, quantity, purchase.
				if (idrData.Read()) {
					SumValue[0] = DataHandler.CDouble(idrData[0]);
					SumValue[1] = DataHandler.CDouble(idrData[1]);
					SumValue[2] = DataHandler.CDouble(idrData[2]);
					SumValue[3] = DataHandler.CDouble(idrData[3]);
				}

				//Need to subtract the values from special warehouse
				if (docType == DocsMerchandise.cDocTypeInvoice) {

					//Close reader
					if (idrData != null)
					{
						// Invoice case: the first reader is closed and the Command cleared before
						// the extra queries.
						idrData.Close();
						idrData.Dispose();
					}
					CommandClear();

					// Collects the distinct IDs of invoices with IdDocSpecification 3012 for the
					// same company, address, dates and optional filters. A null idAdress produces
					// R.IdAdress='' here, since EscapeSqlText passes null through and string
					// concatenation treats null as empty.
					sSQLSelectOffers = "Select DISTINCT T.IdDoc " + 
								   "FROM tblDocs T INNER JOIN tblDocs_Recipients R ON (R.IdCompany = T.IdCompany) AND (R.IdDocType = T.IdDocType) AND (R.IdDoc = T.IdDoc) " +
								   "WHERE T.IdCompany=" + SqlIntegerText(idCompany) + " AND T.IdDocType=" + docType.ToString() + " AND R.IdAdress='" + EscapeSqlText(idAdress, mDatabaseType) + "'" + strSQLDate + " AND T.IdDocSpecification=3012";
					if (sourceIdDocType != 0) {
						sSQLSelectOffers = sSQLSelectOffers + " AND T.SourceIdDocType=" + sourceIdDocType.ToString();
					}
					if (!string.IsNullOrEmpty(sSQLRepresentative)) {
						sSQLSelectOffers = sSQLSelectOffers + " AND " + sSQLRepresentative;
					}
					if (!string.IsNullOrEmpty(sIdClerk)) {
						sSQLSelectOffers = sSQLSelectOffers + " AND " + sIdClerk;
					}
					string strIdOffer = "";

					// This query runs through a data adapter on the same connection and
					// transaction instead of the Command; SqlInString turns the IdDoc column into
					// the text placed after T.SourceIdDoc below, and an empty result skips the
					// subtraction.
					IDataAdapter datAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sSQLSelectOffers);
					DataSet datDataSet = new DataSet();
					datAdapter.Fill(datDataSet);
					strIdOffer = SDTableHelper.SqlInString(datDataSet.Tables[0], "IdDoc");
					datDataSet.Dispose();

					//Wenn Offers des Kommisionslagers vorhanden. Offer finden in Auftraegen und abziehen.
					if (!string.IsNullOrEmpty(strIdOffer)) {

						// Reruns the main query limited to documents with IdDocSpecification 3010
						// or 3011 whose SourceIdDoc is among those invoices: Replace on strSQLD
						// inserts the condition, and removing strSQLDate drops the date window, so
						// such documents count whatever their date. Their four totals are
						// subtracted; for example, net 1000 minus 200 from them leaves 800.
						sSQLSelect = sSQLSelect.Replace(strSQLD, strSQLD + " AND T.IdDocSpecification IN (3010, 3011) AND T.SourceIdDoc " + strIdOffer);

						Command.CommandText = sSQLSelect.Replace(strSQLDate, "");
						idrData = Command.ExecuteReader();
						if (idrData.Read()) {
							SumValue[0] = SumValue[0] - DataHandler.CDouble(idrData[0]);
							SumValue[1] = SumValue[1] - DataHandler.CDouble(idrData[1]);
							SumValue[2] = SumValue[2] - DataHandler.CDouble(idrData[2]);
							SumValue[3] = SumValue[3] - DataHandler.CDouble(idrData[3]);
						}
					}
				}

				// CommandClear also runs in finally; the array is returned with all four totals
				// after any subtraction.
				CommandClear();

				return SumValue;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return null;
			} finally {

				//Close reader
				if (idrData != null) {
					idrData.Close();
					idrData.Dispose();
				}
				CommandClear();

			}

		}


		/// <summary>
		/// Loads the first record whose IdOutlook equals idOutlook into this object with
		/// FillFieldArray and returns true; returns false when nothing matches or after an error
		/// handled according to onEx. SQL Server and Access use TOP 1, and every other database
		/// type uses LIMIT 1.
		/// </summary>
		public bool ReadOutlookID(string idOutlook, enuExHandling onEx)
		{

			IDataReader idrData = null;

			try {

				//Lesen
				string strSQL = "";
				if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.MSAccess) {
					//Select Top 1
					strSQL = "SELECT TOP 1 * FROM tblAdress WHERE IdOutlook='" + EscapeSqlText(idOutlook, mDatabaseType) + "'";
				} else {
					//MySQL
					strSQL = "SELECT * FROM tblAdress WHERE IdOutlook='" + EscapeSqlText(idOutlook, mDatabaseType) + "' LIMIT 1";
				}
				Command.CommandText = strSQL;
				idrData = Command.ExecuteReader();

				//If Record available -> Exists
				if (idrData.Read()) {
					// FillFieldArray overwrites the current field values with the found row.
					FillFieldArray(idrData);
					return true;
				} else {
					return false;
				}

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, onEx);
				return false;
			} finally {
				if (idrData != null) {
					idrData.Close();
					idrData.Dispose();
				}
				CommandClear();
			}

		}

		/// <summary>
		/// Works like ReadOutlookID but matches EDIContactID, with the same TOP 1 or LIMIT 1 choice
		/// and the same return values.
		/// </summary>
		public bool ReadEDIId(string idEDI, enuExHandling onEx)
		{

			IDataReader idrData = null;

			try {

				//Lesen
				string strSQL = "";
				if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.MSAccess) {
					//Select Top 1
					strSQL = "SELECT TOP 1 * FROM tblAdress WHERE EDIContactID='" + EscapeSqlText(idEDI, mDatabaseType) + "'";
				} else {
					//MySQL
					strSQL = "SELECT * FROM tblAdress WHERE EDIContactID='" + EscapeSqlText(idEDI, mDatabaseType) + "' LIMIT 1";
				}
				Command.CommandText = strSQL;
				idrData = Command.ExecuteReader();

				//If Record available -> Exists
				if (idrData.Read()) {
					FillFieldArray(idrData);
					return true;
				} else {
					return false;
				}

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, onEx);
				return false;
			} finally {
				if (idrData != null) {
					idrData.Close();
					idrData.Dispose();
				}
				CommandClear();
			}

		}

		/// <summary>
		/// Recurrence documents of the current record across all companies, for one doc type or,
		/// with -1, the default set used below.
		/// </summary>
		public DataTable QueryRecurrences(int iIdDocType, bool bUseOnlyOpen = false)
		{
			return QueryRecurrences(this.ID.ToString(), -1, iIdDocType, bUseOnlyOpen);
		}

		/// <summary>
		/// Returns one row per document sent to sIdAdress, with document and recipient columns,
		/// Matchcode from tblAdress, and three counts over tblDocs_Recurrences for the same
		/// document: all entries, entries with GeneratedOn set, and entries without it. iIdCompany
		/// -1 means all companies, iIdDocType -1 means doc types 85, 87 and 86, and bUseOnlyOpen
		/// keeps only documents with CompletelyProcessed false. Returns null after an error.
		/// </summary>
		public DataTable QueryRecurrences(string sIdAdress, int iIdCompany = -1, int iIdDocType = -1, bool bUseOnlyOpen = false)
		{

			DataTable datResult = null;

			try {

				string strSQL = "SELECT * FROM (" +
					"SELECT D.IdDocType,D.IdCompany,D.DocDate,D.IdDoc,D.Ordertext,D.CompletelyProcessed,D.Subject,D.PrintoutOk,R.IdAdress,R.CompanyName1,R.CompanyName2,R.Zip,R.City,R.Street, A.Matchcode,R.Email,R.LastDateOfShipment,R.EmailFrom,D.SentAsMail, " +
					"(Select COUNT(IdAuto) From tblDocs_Recurrences AS W Where W.IdDoc = D.IdDoc AND W.IdCompany=D.IdCompany AND W.IdDocType = D.IdDocType) AS ItemCount, " +
					"(Select COUNT(IdAuto) From tblDocs_Recurrences AS W Where W.IdDoc = D.IdDoc AND W.IdCompany=D.IdCompany AND W.IdDocType = D.IdDocType AND GeneratedOn Is Not Null) AS ItemDoneCount, " +
					"(Select COUNT(IdAuto) From tblDocs_Recurrences AS W Where W.IdDoc = D.IdDoc AND W.IdCompany=D.IdCompany AND W.IdDocType = D.IdDocType AND GeneratedOn Is Null) AS ItemOpenCount ";

				strSQL = strSQL + " FROM tblDocs D INNER JOIN (tblAdress A INNER JOIN  tblDocs_Recipients R ON A.ID = R.IdAdress) ON (D.IdDoc = R.IdDoc) AND (D.IdDocType = R.IdDocType) AND (D.IdCompany = R.IdCompany) WHERE R.IdAdress='" + EscapeSqlText(sIdAdress, mDatabaseType) + "'";
				if (iIdCompany != -1) {
					strSQL = strSQL + " AND D.IdCompany = " + iIdCompany.ToString();
				}
				if (iIdDocType != -1) {
					strSQL = string.Concat(strSQL, " AND D.IdDocType = ", iIdDocType.ToString());
				} else {
					// string.Concat turns the integers into text, giving IN (85,87,86).
					strSQL = string.Concat(strSQL, " AND D.IdDocType IN (", 85, ",", 87, ",", 86, ")");
				}
				if (bUseOnlyOpen) {
					strSQL = string.Concat(strSQL, " AND D.CompletelyProcessed=", CSqlBool(false, mDatabaseType));
				}
				strSQL = strSQL + ") AS BQ ";

				//Database
				DataSet datData = new DataSet(Tablename);
				IDataAdapter datAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, strSQL);
				datAdapter.Fill(datData);
				// The table is copied before the DataSet is disposed, so the caller gets a table
				// that does not belong to that DataSet.
				datResult = datData.Tables[0].Copy();
				datData.Dispose();

				return datResult;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return null;
			}

		}

		/// <summary>
		/// Finds addresses whose CompanyName1 or CompanyName2 contains the text anywhere and ranks
		/// them by CompanyName1. For the search "tec": "tec" ranks 0, "tecnic" 1, "hitecs" 2, and
		/// on SQL Server, ODBC and PostgreSQL "hitec" ranks 3. Access has only ranks 0, 1 and 2,
		/// and other database types get no ORDER BY. Case matching follows the database. Returns a
		/// table copy, or null after an error.
		/// </summary>
		public DataTable Query(string CompanyNameLike)
		{

			DataTable datResult = null;

			try {

				string strSQL;
				string sNameLike = EscapeSqlText(CompanyNameLike, mDatabaseType);

				strSQL = "SELECT * FROM " + Tablename + " AS A ";

				strSQL = strSQL + " WHERE CompanyName1 LIKE '%" + sNameLike + "%'";
				strSQL = strSQL + " OR CompanyName2 LIKE '%" + sNameLike + "%'";
				switch (mDatabaseType) {
					case DataHandler.SupportedDatabases.MSAccess:
						strSQL = strSQL + " ORDER BY IIF(A.CompanyName1 = '" + sNameLike + "',0,(IIF(A.CompanyName1 LIKE '" + sNameLike + "%',1,2)))";
						break;
					case DataHandler.SupportedDatabases.MicrosoftSqlServer:
					case DataHandler.SupportedDatabases.Odbc:
					case DataHandler.SupportedDatabases.PostgreSQL:
						strSQL = strSQL + " ORDER BY CASE WHEN A.CompanyName1 = '" + sNameLike + "' THEN 0 WHEN A.CompanyName1 LIKE '" + sNameLike + "%' THEN 1 WHEN A.CompanyName1 LIKE '%" + sNameLike + "' THEN 3 ELSE 2 END";
						break;
				}

				//Database
				DataSet datData = new DataSet(Tablename);
				IDataAdapter datAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, strSQL);
				datAdapter.Fill(datData);
				datResult = datData.Tables[0].Copy();
				datData.Dispose();

				return datResult;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return null;
			}

		}

		/// <summary>
		/// isClient true lists rows with IsClient true, while false lists suppliers (IsSupplier
		/// true) rather than all non-clients. isObstructed true also limits the list to obstructed
		/// rows, while false applies no obstruction filter at all.
		/// </summary>
		public DataTable Query(bool isClient, bool isObstructed)
		{

			DataTable datResult = null;

			try {

				string strSQL;

				strSQL = "SELECT * FROM " + Tablename;
				if (isClient) {
					strSQL = strSQL + " WHERE IsClient=" + CSqlBool(true, mDatabaseType);
				} else {
					strSQL = strSQL + " WHERE IsSupplier=" + CSqlBool(true, mDatabaseType);
				}
				if (isObstructed) {
                	strSQL = strSQL + " AND IsObstructed=" + CSqlBool(true, mDatabaseType);
				}

				//Database
				DataSet datData = new DataSet(Tablename);
				IDataAdapter datAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, strSQL);
				datAdapter.Fill(datData);
				datResult = datData.Tables[0].Copy();
				datData.Dispose();

				return datResult;

			} catch (Exception oExc) {
				_clsExHandler.HandleException(oExc, enuExHandling.ShowErrorMessage);
				return null;
			}

		}


		/// <summary>
		/// Doubles single quotes so the text can sit inside a quoted SQL literal: it's becomes
		/// it''s. A null input returns null.
		/// </summary>
		private static string EscapeSqlText(string value)
		{
			//Hochkommas verdoppeln
			if (value == null)
				return null;
			return value.Replace("'", "''");
		}


		/// <summary>
		/// For MySQL and MariaDB, backslashes are doubled as well after the quotes, so a\'b becomes
		/// a\\''b; other databases get only the quote doubling.
		/// </summary>
		private static string EscapeSqlText(string value, DataHandler.SupportedDatabases databaseType)
		{
			//Backslashes verdoppeln (MySQL/MariaDB)
			string escaped = EscapeSqlText(value);
			if (escaped != null && (databaseType == DataHandler.SupportedDatabases.MySql || databaseType == DataHandler.SupportedDatabases.MariaDB))
				escaped = escaped.Replace("\\", "\\\\");
			return escaped;
		}


		/// <summary>
		/// Parses with NumberStyles.Integer and the invariant culture and prints the int back, so "
		/// 42 " becomes "42" and "+7" becomes "7". Null throws ArgumentNullException, non-integer
		/// text FormatException and values outside the int range OverflowException, each before the
		/// SQL is built.
		/// </summary>
		private static string SqlIntegerText(string value)
		{
			return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

	}
}
