/*
 * Wraps the tblAdress_Contacts table. Each instance holds one contact row in the base class's
 * field array, exposed through the properties, and also offers queries that return tables or fill
 * list controls for a given address id. Lazily created Constants, Countries and Adress helpers
 * share this object's connection and current transaction. They resolve salutation text and country
 * names, and, when a contact uses its company address, supply the street, zip and city of the
 * linked tblAdress row. A row is loaded with Read, changed through the setters and written with
 * Update, which first normalises the name and address fields. Values placed in quoted SQL literals
 * are passed through SqlText first.
 */
using System;
using System.Windows.Forms;
using System.Data;

using ZallaFen;
using ZallaFen.DBConnection;
using ZenlaVik.Tables;
using enuExHandling = ZallaFen.ExHandler.enuExHandling;
using enuMsgNoPs = ZallaFen.ExHandler.enuMsgNoPs;

namespace ZenlaVik.Tables
{
	public class Adress_Contacts : TableHandlerDb
	{
		/// <summary>
		/// These helpers are created on first use by the properties below and reused afterwards;
		/// each runs on this object's connection and is given the current Transaction on every
		/// access.
		/// </summary>
		private Constants mclsConstants;
		private Countries mclsCountries;
		private Adress mclsAdress;
		
		public Adress_Contacts(System.Data.IDbConnection conDb) : base(conDb)
		{
			Init();	
		}
		public Adress_Contacts(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction) : base(conDb, transaction)
		{
			Init();
		}
		/// <summary>
		/// Shared by both constructors: binds the handler to tblAdress_Contacts and flags IdAuto as
		/// the primary key in the field array.
		/// </summary>
		private void Init()
		{
			this.Init("tblAdress_Contacts");
            int iIndex = FieldIndex("IdAuto");
            _arrFields[iIndex].PrimaryKey = true;  
		}

        /// <summary>
        /// Looks up the attention-to constant whose number is IdAttentionTo. When Constants.Read
        /// finds it, its Lettering template is filled with this row's Title, Forename and Surname;
        /// otherwise the result is an empty string. The Read must come first because Lettering is
        /// taken from the record just loaded into the shared Constants helper.
        /// </summary>
        public string AttentionTo
		{
			get 
            {
                if (Constants.Read(Constants.TypeAttentionTo, Convert.ToInt32(IdAttentionTo), enuExHandling.IgnoreException)) 
                    return Constants.ReplaceVarsContact(Constants.Lettering.ToString(), Title.ToString(), Forename.ToString(), Surname.ToString()); 
                else 
                    return "";
            }
		}
		/// <summary>
		/// Each property below maps to the column named in its accessor and returns the untyped
		/// value from the field array. IdAuto has no setter, and the e-mail columns are spelled
		/// eMailBusiness and eMailPrivat.
		/// </summary>
		public object CompanyName1
		{
			get {return FieldValGet("CompanyName1");}
            set { FieldValSet("CompanyName1", value); }
		}
		public object CompanyName2
		{
            get { return FieldValGet("CompanyName2"); }
            set { FieldValSet("CompanyName2", value); }
          
		}
		public object IdOutlook
		{
            get { return FieldValGet("IdOutlook"); }
            set { FieldValSet("IdOutlook", value); }
           
		}
		public object Export
		{
            get { return FieldValGet("Export"); }
            set { FieldValSet("Export", value); }
          
		}
		public object EmailBusiness
		{
            get { return FieldValGet("eMailBusiness"); }
            set { FieldValSet("eMailBusiness", value); }
          
		}
		public object EmailPrivat
		{
			get {return FieldValGet("eMailPrivat");}
            set { FieldValSet("eMailPrivat", value); }
		}
		public object FaxBusiness
		{
			get {return FieldValGet("FaxBusiness");}
            set { FieldValSet("FaxBusiness", value); }
		}
		public object IdAuto
		{
            get { return FieldValGet("IdAuto"); }
         
		}
		public object IdAdress
		{
            get { return FieldValGet("IdAdress"); }
            set { FieldValSet("IdAdress", value); }
		}
		public object IdAttentionTo
		{
            get { return FieldValGet("IdAttentionTo"); }
            set { FieldValSet("IdAttentionTo", value); }         
		}
		public object IdEmployee
		{
            get { return FieldValGet("IdEmployee"); }
            set { FieldValSet("IdEmployee", value); }
          
		}
		public object IdContact
		{
			get {return FieldValGet("IdContact");}
            set { FieldValSet("IdContact", value); }
		}
		public object IdSalutation
		{
            get { return FieldValGet("IdSalutation"); }
            set { FieldValSet("IdSalutation", value); }
          
		}
		public object IsEncrypted
		{
            get { return FieldValGet("IsEncrypted"); }
            set { FieldValSet("IsEncrypted", value); }
            
		}
		public object PhoneBusiness
		{
            get { return FieldValGet("PhoneBusiness"); }
            set { FieldValSet("PhoneBusiness", value); }
           
		}
		public object PhonePrivat
		{
            get { return FieldValGet("PhonePrivat"); }
            set { FieldValSet("PhonePrivat", value); }
            
		}
		public object CellPhoneBusiness
		{
			get {return FieldValGet("CellPhoneBusiness");}
            set { FieldValSet("CellPhoneBusiness", value); }
		}
		public object CellPhonePrivat
		{
            get { return FieldValGet("CellPhonePrivat"); }
            set { FieldValSet("CellPhonePrivat", value); }
           
		}
		public object Role
		{
            get { return FieldValGet("Role"); }
            set { FieldValSet("Role", value); }
            
		}
        public object Birthday
        {
            get { return FieldValGet("Birthday"); }
            set { FieldValSet("Birthday", value); }

        }
        /// <summary>
        /// Same lookup as AttentionTo but in the salutation group, keyed by IdSalutation; a failed
        /// lookup is ignored and yields an empty string.
        /// </summary>
        public string Salutation
		{
            get { if (Constants.Read(Constants.TypeSalutation, Convert.ToInt32(IdSalutation), enuExHandling.IgnoreException)) return Constants.ReplaceVarsContact(Constants.Lettering.ToString(), Title.ToString(), Forename.ToString(), Surname.ToString()); else return ""; }
           		
		}
		public object Street
		{
            get { return FieldValGet("Street"); }
            set { FieldValSet("Street", value); }
            
		}
		public object Title
		{
            get { return FieldValGet("Title"); }
            set { FieldValSet("Title", value); }
           
		}
		/// <summary>
		/// The stored value is converted with DataHandler.CBoolean, so this property reads as a
		/// plain bool.
		/// </summary>
		public bool UseCompanyAdress
		{
            get { return DataHandler.CBoolean(FieldValGet("UseCompanyAdress")); }
            set { FieldValSet("UseCompanyAdress", value); }
            
		}
		public object City
		{
            get { return FieldValGet("City"); }
            set { FieldValSet("City", value); }
          
		}
		public object Forename
		{
            get { return FieldValGet("Forename"); }
            set { FieldValSet("Forename", value); }
            
		}
		public object Surname
		{
            get { return FieldValGet("Surname"); }
            set { FieldValSet("Surname", value); }
           
		}
		public object Zip
		{
            get { return FieldValGet("Zip"); }
            set { FieldValSet("Zip", value); }
            
		}
		#region Properties
		/// <summary>
		/// Creates the helper on first use, then re-assigns Transaction on each access, so a lookup
		/// made after a transaction begins runs inside it.
		/// </summary>
		public Constants Constants
		{
			get 
            { 
                if (mclsConstants == null) mclsConstants = new Constants(_conDb, Transaction);
				mclsConstants.Transaction = this.Transaction;
				return mclsConstants;
            }
			
		}
		
		/// <summary>
		/// Countries and Adress follow the same pattern: the transaction goes through the
		/// constructor on first use and is re-assigned on later accesses.
		/// </summary>
		public Countries Countries
		{
			get
            { 
                if (mclsCountries == null) { mclsCountries = new Countries(_conDb, this.Transaction); }
				else  mclsCountries.Transaction = this.Transaction;
				return mclsCountries;
            
			}
		}
		public Adress Adress
		{
			get
            { 
                if (mclsAdress == null) { mclsAdress  = new Adress(_conDb, this.Transaction); }
				else  mclsAdress.Transaction = this.Transaction;
				return mclsAdress;
			}
		}
		#endregion Properties
		#region Methods
		
		/// <summary>
		/// Escapes a value for a single-quoted SQL literal. Single quotes are doubled, and on MySQL
		/// or MariaDB backslashes are doubled too, because those servers treat backslash as an
		/// escape character by default. Example on MySQL: a\b'c becomes a\\b''c. Null passes
		/// through as null.
		/// </summary>
		private string SqlText(string value)
		{
			if (value == null) return null;
			if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
				value = value.Replace("\\", "\\\\");
			return value.Replace("'", "''");
		}
		
		/// <summary>
		/// With UseCompanyAdress set, the row's own City is used when it is not empty. Otherwise
		/// the tblAdress row named by IdAdress is read and its City used, and a failed read leaves
		/// an empty string. Without the flag, the CityPrivat column is returned. Update empties
		/// City whenever UseCompanyAdress is true, so saved company contacts normally take the
		/// tblAdress value.
		/// </summary>
		public string GetCity()
		{	
			string res = "";
			
			if (UseCompanyAdress)
			{
                res = DataHandler.CString(FieldValGet("City"));
                if (String.IsNullOrEmpty(res))
                {
                    if (this.Adress.Read(IdAdress.ToString(), enuExHandling.IgnoreException))
                        res = this.Adress.City.ToString();
                }
			}
			else
				res = DataHandler.CString(FieldValGet("CityPrivat"));
			
			return res;
		}
		/// <summary>
		/// Same rule as GetCity, using Zip, the linked address's Zip and ZipPrivat.
		/// </summary>
		public string GetZip()
		{
			string res = "";
			
			if (UseCompanyAdress)
			{
                res = DataHandler.CString(FieldValGet("Zip"));
                if (String.IsNullOrEmpty(res))
                {
                    if (this.Adress.Read(IdAdress.ToString(), enuExHandling.IgnoreException))
                        res = this.Adress.Zip.ToString();
                }
			}
			else
				res = DataHandler.CString(FieldValGet("ZipPrivat"));
			return res;
			
		}
		/// <summary>
		/// Same rule as GetCity, using Street, the linked address's Street and StreetPrivat.
		/// </summary>
		public string GetStreet()
		{
			string res = "";
			if (UseCompanyAdress)
			{
				
				res = DataHandler.CString(FieldValGet("Street"));
                if (String.IsNullOrEmpty(res))
                {
                    if (this.Adress.Read(IdAdress.ToString(), enuExHandling.IgnoreException))
                        res = this.Adress.Street.ToString();
                }
			}
			else
				res = DataHandler.CString(FieldValGet("StreetPrivat"));
			return res;
		}
		/// <summary>
		/// Picks a country id by the GetCity rule, from IdCountry, the linked address's IdCountry
		/// or IdCountryPrivat, then turns it into a name through Countries.Read. Any exception is
		/// passed to the handler and an empty string is returned, as it is when no country matches.
		/// </summary>
		public string GetCountry()
		{
			string res = "";
			try
			{
				string sValue="";
				if (UseCompanyAdress)
				{
					
					sValue = DataHandler.CString(FieldValGet("IdCountry"));
                    if (String.IsNullOrEmpty(sValue)) 
                    {
                        if (this.Adress.Read(IdAdress.ToString(), enuExHandling.IgnoreException))
                            sValue = this.Adress.IdCountry.ToString();
                    }
				}
				else
					sValue = DataHandler.CString(FieldValGet("IdCountryPrivat"));
						
				if ( this.Countries.Read(sValue))
					res = this.Countries.Country.ToString();					
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex);	
			}
			return res;
		}
		/// <summary>
		/// Lists the contacts of one address that have no IdEmployee, sorted by surname, showing
		/// each one's attention-to text with IdAuto as the item value. The LEFT JOIN picks the
		/// constant of group ATT numbered by IdAttentionTo, and the Grouping column name is escaped
		/// for the database type. A contact without a matching constant still appears, with a null
		/// Lettering that ToString turns into an empty template.
		/// </summary>
		public void FillListControlAttention(string IdAdress, Control ctlX)  
		{
			IDataReader dbReader = null;	
									
			try
			{					
				string sql    =  "SELECT AP.*,K.Lettering FROM " 
                                + this.Tablename + " AP LEFT JOIN tblConstants K ON (" 
                                + DataHandler.EscapeSqlField("K.Grouping", this.mDatabaseType) + "='ATT' AND K.Nr=AP.IdAttentionTo) "
								+ "WHERE AP.IdAdress='"
								+ SqlText(IdAdress) + "' AND (AP.IdEmployee='' OR AP.IdEmployee IS NULL) ORDER BY AP.Surname ASC"
								;	
				this.Command.CommandText = sql;
				dbReader = this.Command.ExecuteReader();
				
				System.Data.DataTable Datatable = new DataTable(this.Tablename);
				
				DataColumn myDataColumn;
				myDataColumn = new DataColumn();
				myDataColumn.DataType = System.Type.GetType("System.Int32");
				myDataColumn.ColumnName = "IdAuto";
				Datatable.Columns.Add(myDataColumn);
							
				myDataColumn = new DataColumn();
				myDataColumn.DataType = System.Type.GetType("System.String");
				myDataColumn.ColumnName = "AttentionTo";
				Datatable.Columns.Add(myDataColumn);
				
				while (dbReader.Read())
				{	
					DataRow myDataRow;	
					myDataRow = Datatable.NewRow();
					myDataRow["IdAuto"]= dbReader["IdAuto"];
					myDataRow["AttentionTo"] = Constants.ReplaceVarsContact(dbReader["Lettering"].ToString(), dbReader["Title"].ToString(), dbReader["Forename"].ToString(), dbReader["Surname"].ToString());
					Datatable.Rows.Add(myDataRow);	
				}				
					
				ScreenHandler.ListControlFill(ctlX, Datatable, "AttentionTo", "IdAuto");
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex );				
			}
			finally
			{			
				// Closing the reader in finally releases it even when filling the control fails.
				if (dbReader != null)
				{
					dbReader.Close();
					dbReader.Dispose();
				}	
			}
		}
		public DataTable GetDataTable(string sIdEmployee,string export)
		{
			return GetDataTable(sIdEmployee,export,"ORDER BY IdAuto ASC");	
		}
		/// <summary>
		/// Returns contacts joined with their tblAdress row, adding A_-prefixed company columns and
		/// country names from subqueries for the contact, private and company country. An empty
		/// sIdEmployee selects contacts with no employee; otherwise only that employee's contacts
		/// are selected. A non-empty export adds an Export filter converted with CSqlBool, and the
		/// sort text is appended as given.
		/// </summary>
		public DataTable GetDataTable(string sIdEmployee,string export,string sort)
		{	
			DataTable dTable= null;
			IDataReader dbReader = null;
			try
			{	
				string sql      = "SELECT C.*,A.CompanyName1 AS A_CompanyName1, A.CompanyName2 AS A_CompanyName2," +
								 "A.Street AS A_Street, A.Zip AS A_ZIP, A.City AS A_City,A.IdCountry AS A_IdCountry, A.Matchcode," +
								 "A.Phone AS A_Phone,A.Fax AS A_Fax," +
								 "(SELECT Country FROM tblCountries WHERE Nr=C.IdCountry) AS Country," +
								 "(SELECT Country FROM tblCountries WHERE Nr=C.IdCountryPrivat) AS CountryPrivat," +
								 "(SELECT Country FROM tblCountries WHERE Nr=A.IdCountry) AS A_Country " +
								 "FROM tblAdress_Contacts C " +
								 "LEFT JOIN tblAdress A ON A.ID=C.IdAdress " 
									;
				string sWhere = "";
				if (string.IsNullOrEmpty(sIdEmployee ))
				{
					sWhere = "WHERE (C.IdEmployee='' OR C.IdEmployee IS NULL)";
				}
				else
				{
					sWhere = "WHERE C.IdEmployee='" + SqlText(sIdEmployee)  + "'";
				}

                if (!string.IsNullOrEmpty(export))
                {
                    sWhere += " AND Export=" + ZallaFen.DataHandler.CSqlBool(export, mDatabaseType);
                }
				this.Command.CommandText = sql + sWhere + " " + sort;
				IDataAdapter dbAdapter= SDDBConnection.GetAdapter(this._conDb,(sql + sWhere + " " + sort));
				
				DataSet dSet = new DataSet(this.Tablename);
				dbAdapter.Fill( dSet );
				dTable = dSet.Tables[0];

				//zum Standard überschreiben oder restliche felder ergänen
				DataRow drtemp;
				DataRow dr;
				int i;
				string sFieldname="";
				// Each row is completed in place, because drTable, drtemp and dr all refer to the
				// same DataRow of dTable.
				foreach (DataRow drTable in dTable.Rows)
				{
					// A row that refers to another contact through IdContact is overwritten with
					// that contact's data. The same SELECT is rerun for C.IdAuto equal to
					// IdContact, and every column except IdAuto and IdContact is copied by name;
					// the names match because both queries share one SELECT list. Example: row 7
					// with IdContact 3 ends up with row 3's names, phones and address, but keeps
					// IdAuto 7 and IdContact 3.
					if (DataHandler.Zero2Space( drTable["IdContact"] ) != "")
					{
						this.Command.CommandText = sql + "WHERE C.IdAuto=" + drTable["IdContact"].ToString();
						dbReader = this.Command.ExecuteReader();
						
						if (dbReader.Read())
						{
							drtemp = drTable;

							for (i=0;i<dbReader.FieldCount;i++)
							{
								sFieldname = dbReader.GetName(i);
								if (String.Compare(sFieldname,"IdAuto",false)!=0 && String.Compare(sFieldname,"IdContact",false)!=0)
								{
									drtemp[sFieldname] =  dbReader[sFieldname] ;
								}
							}

							// When the referenced contact uses the company address, company names,
							// street, zip and country come from its joined tblAdress columns. An
							// empty business phone or fax then falls back to the company's Phone
							// or Fax.
							if ( DataHandler.CBoolean( dbReader["UseCompanyAdress"] ) == true)
							{
								drtemp["CompanyName1"] =  dbReader["A_CompanyName1"] ;
								drtemp["CompanyName2"] =  dbReader["A_CompanyName2"];
								drtemp["Street"] =  dbReader["A_Street"] ;
								drtemp["Zip"] =  dbReader["A_Zip"];
								drtemp["IdCountry"] =  dbReader["A_IdCountry"] ;
								drtemp["Country"] =  dbReader["A_Country"];
							}
							if (DataHandler.CString(drtemp["PhoneBusiness"])=="")
								drtemp["PhoneBusiness"] = dbReader["A_Phone"];
							if (DataHandler.CString(drtemp["FaxBusiness"])=="")
								drtemp["FaxBusiness"] = dbReader["A_Fax"];

						}
						// Closed here so the next row's ExecuteReader on the same command can open
						// a new reader.
						dbReader.Close();
					}
					else  // adresse verwenden
					{
						// Without IdContact, the row's own joined columns supply the same
						// company-address substitution and the same phone and fax fallbacks.
						dr = drTable;
						if (DataHandler.CBoolean( dr["UseCompanyAdress"]) == true)
						{
							dr["CompanyName1"] =  dr["A_CompanyName1"] ;
							dr["CompanyName2"] =  dr["A_CompanyName2"];
							dr["Street"] =  dr["A_Street"] ;
							dr["Zip"] =  dr["A_Zip"];
							dr["IdCountry"] =  dr["A_IdCountry"] ;
							dr["Country"] =  dr["A_Country"];
						}
						if (DataHandler.CString(dr["PhoneBusiness"])=="")
							dr["PhoneBusiness"] = dr["A_Phone"];
						if (DataHandler.CString(dr["FaxBusiness"])=="")
							dr["FaxBusiness"] = dr["A_Fax"];
					}
				}
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);								
			}
			finally
			{
				// The shared command is cleared whether or not the query succeeded; after a caught
				// error, dTable may be null or only partly completed.
				CommandClear();
				if (dbReader != null)
				{
					dbReader.Close();
					dbReader.Dispose();
				}
			}
			return dTable;
		}
		/// <summary>
		/// Lists the contacts that belong to this row's IdAdress, by way of GetDataTable(string).
		/// </summary>
		public DataTable Query()
		{
			return GetDataTable(IdAdress.ToString());
		}
		/// <summary>
		/// An empty or null sIdAdress leaves out the WHERE clause, so every contact in the table is
		/// returned. The filled table is copied before it is returned, and dTable stays null when
		/// an error is caught.
		/// </summary>
		public DataTable GetDataTable(string sIdAdress)
		{	
			//query with given criteria
			DataTable dTable=null;
			
			try
			{	
				string sql      = "SELECT * FROM tblAdress_Contacts " ;
				string sWhere		= "";
				if (!string.IsNullOrEmpty(sIdAdress)) sWhere = "WHERE IdAdress='" + SqlText(sIdAdress) + "'";
				

				this.Command.CommandText = sql;
				IDataAdapter dbAdapter= SDDBConnection.GetAdapter(this._conDb,(sql + sWhere));
				
				DataSet dSet = new DataSet(this.Tablename);
				dbAdapter.Fill( dSet );
                dTable = dSet.Tables[0].Copy();
            }
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);								
			}
			finally
			{			
				CommandClear();
			}
			return dTable;
			
		}
		/// <summary>
		/// Builds a list of e-mail addresses for one address. The company e-mail from tblAdress
		/// comes first, with item value 0. Then come the business e-mails of contacts without
		/// IdEmployee, sorted by surname, each with the contact's IdAuto as value. Empty addresses
		/// are skipped, so the list can end up empty.
		/// </summary>
		public void FillListControlEMails(string IdAdress, Control ctlX)
		{
			IDataReader dbReader = null;	
			
			
			try
			{		
				System.Data.DataTable Datatable = new DataTable(this.Tablename);
				
				DataColumn myDataColumn;
				myDataColumn = new DataColumn();
				myDataColumn.DataType = System.Type.GetType("System.Int32");
				myDataColumn.ColumnName = "IdAuto";
				Datatable.Columns.Add(myDataColumn);
				//
				myDataColumn = new DataColumn();
				myDataColumn.DataType = System.Type.GetType("System.String");
				myDataColumn.ColumnName = "eMail";
				Datatable.Columns.Add(myDataColumn);
				
				
				// firmen-Email einlesen
				DataRow myDataRow;
				string sql = "";
                sql = "SELECT ID,Email FROM tblAdress WHERE ID='" + SqlText(IdAdress) + "'";
				this.Command.CommandText = sql;
				dbReader = this.Command.ExecuteReader();
			
				while (dbReader.Read())
				{
					if (dbReader["Email"].ToString() != "")
					{
						myDataRow = Datatable.NewRow();
						myDataRow["IdAuto"]= "0";
						myDataRow["eMail"] = dbReader["Email"].ToString();
						Datatable.Rows.Add(myDataRow);
					}	
				}
				// The first reader must be closed before the same command runs the contacts query.
				dbReader.Close();
				
				//ansprechpartner
				sql    =  "SELECT AP.*  FROM " 
                                + this.Tablename + " AP "
                                + "WHERE AP.IdAdress='"
								+ SqlText(IdAdress) + "' AND (AP.IdEmployee='' OR AP.IdEmployee IS NULL) ORDER BY AP.Surname ASC"
								;	
				this.Command.CommandText = sql;
				dbReader = this.Command.ExecuteReader();
				
				
				while (dbReader.Read())
				{	
					if (DataHandler.CString(dbReader["eMailBusiness"]) != "")
					{
						myDataRow = Datatable.NewRow();
						myDataRow["IdAuto"]= dbReader["IdAuto"];
						myDataRow["eMail"] = dbReader["eMailBusiness"].ToString();
						Datatable.Rows.Add(myDataRow);
					}
				}				
				ScreenHandler.ListControlFill(ctlX, Datatable, "eMail", "IdAuto");
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);				
			}
			finally
			{			
				if (dbReader != null)
				{
					dbReader.Close();
					dbReader.Dispose();
				}	
			}
		}

		/// <summary>
		/// Same as the three-argument overload, with no empty item.
		/// </summary>
		public void FillListControlForeAndSurename(string IdAdress, Control ctlX)
		{
			this.FillListControlForeAndSurename(IdAdress, ctlX, null);
		}
		/// <summary>
		/// Lists the contacts of one address without IdEmployee, sorted by surname. Each is shown
		/// as Surname, Forename, or as the surname alone when Forename is empty; for example Smith,
		/// Ann or Smith. The contact's IdAuto is the item value, and emptyItem is handed on to
		/// ListControlFill.
		/// </summary>
		public void FillListControlForeAndSurename(string IdAdress, Control ctlX, string emptyItem)
		{
			IDataReader dbReader = null;	
			
			
			try
			{	
				
				string sql    =  "SELECT AP.IdAuto,AP.Forename,AP.Surname FROM " 
									+ this.Tablename + " AP WHERE AP.IdAdress='"
							+ SqlText(IdAdress) + "' AND (IdEmployee IS NULL OR IdEmployee = '') ORDER BY AP.Surname ASC"
							;	
				this.Command.CommandText = sql;
				dbReader = this.Command.ExecuteReader();
				
				
				System.Data.DataTable Datatable = new DataTable(this.Tablename);
				
				DataColumn myDataColumn;
				myDataColumn = new DataColumn();
				myDataColumn.DataType = System.Type.GetType("System.Int32");
				myDataColumn.ColumnName = "IdAuto";
				Datatable.Columns.Add(myDataColumn);
				
				myDataColumn = new DataColumn();
				myDataColumn.DataType = System.Type.GetType("System.String");
				myDataColumn.ColumnName = "Fullname";
				Datatable.Columns.Add(myDataColumn);
				
				while (dbReader.Read())
				{	
					DataRow myDataRow;	
					myDataRow = Datatable.NewRow();
					
					myDataRow["IdAuto"]= dbReader["IdAuto"];
					string sFullname;
					sFullname = DataHandler.CString(dbReader["Surname"]) ;
					if (DataHandler.CString(dbReader["Forename"]) != "")
						sFullname += ", " + dbReader["Forename"].ToString();

					myDataRow["Fullname"] = sFullname;	
					Datatable.Rows.Add(myDataRow);	
				}				
				
				ScreenHandler.ListControlFill(ctlX, Datatable, "Fullname", "IdAuto", false, emptyItem);
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);				
			}
			finally
			{			
				if (dbReader != null)
				{
					dbReader.Close();
					dbReader.Dispose();
				}	
			}
		}
		/// <summary>
		/// Loads into the field array the first contact whose surname and forename match exactly,
		/// limited to one address when sIdAdress is given. The one-row limit is written as LIMIT 1
		/// for MySQL and MariaDB and as TOP 1 for other databases.
		/// </summary>
		public bool Read(string sIdAdress, string sSurname, string sForename, enuExHandling onEx)
		{
			
			IDataReader dbReader = null;	
			try
			{	
				string sql    =  "" ;

				string sIdAdressFilter = "";
				if (!string.IsNullOrEmpty(sIdAdress))
				{
					sIdAdressFilter = " AND IdAdress='" + SqlText(sIdAdress) + "' ";
				}

				if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
				{
					sql = "SELECT * FROM " 
						+ this.Tablename 
						+ " WHERE Surname='"
						+ SqlText(sSurname) + "' AND Forename='" + SqlText(sForename) + "' "
						+ sIdAdressFilter
						+ " LIMIT 1"
						;
				}
				else
				{
					sql = "SELECT TOP 1 * FROM " 
						+ this.Tablename 
						+ " WHERE Surname='"
						+ SqlText(sSurname) + "' AND Forename='" + SqlText(sForename) + "' "
						+ sIdAdressFilter
						;
				}

				this.Command.CommandText = sql;
				dbReader = this.Command.ExecuteReader(CommandBehavior.SingleRow);
					
				if (dbReader.Read())
				{
					FillFieldArray(dbReader);
					return true;
				}
				else
				{
					// When nothing matches, a user-defined message built as
					// address-surname-forename, such as 12-Smith-Ann, is raised through the
					// handler. If that reaches the catch, onEx decides how it is handled, and the
					// result is false either way.
					this._clsExHandler.ThrowException(enuMsgNoPs.MsgUserDefined, (sIdAdress + "-" + sSurname + "-" + sForename));				
					return false;
				}
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, onEx);
				return false;
			}
			finally
			{	
				
				if (dbReader != null)
				{
					dbReader.Close();
					dbReader.Dispose();
				}
				CommandClear();	
			}
		}
		#endregion Methods
		/// <summary>
		/// Normalises the row before base.Update writes it. A non-empty IdContact, after
		/// Zero2Space, forces UseCompanyAdress on and clears Forename and Surname, since
		/// GetDataTable takes those from the referenced contact. Otherwise an IdAdress containing
		/// 99999 forces the flag off. Whenever UseCompanyAdress ends up true, company names,
		/// street, zip and city are cleared, so GetCity, GetZip and GetStreet fall back to the
		/// tblAdress row.
		/// </summary>
		public override void Update()
		{
			//klären ob automatisch als firmenadresse zusortiert wird
			//weil ein kontakt angegeben wurde
			if (string.Compare(DataHandler.Zero2Space(this.IdContact),"",false) != 0)
			{
				this.UseCompanyAdress = true;
				this.Forename		= "";
				this.Surname		= "";
			}
			else if (IdAdress.ToString().IndexOf("99999") != -1)
			{
				this.UseCompanyAdress = false;
			}

			if (UseCompanyAdress)
			{
				this.CompanyName1	= "";
				this.CompanyName2	= "";
				this.Street			= "";
				this.Zip			= "";
				this.City			= "";
			}

			//Update aller Felder
			base.Update();
		}
		
		/// <summary>
		/// Deletes every contact of the given address in one statement and resets the edit mode to
		/// none. Errors go to the handler in ThrowException mode, and the command is cleared in
		/// finally either way.
		/// </summary>
		public void DeleteAll(string idAdress)
		{
			try
			{	
				this.Command.CommandText = "DELETE FROM " + this.Tablename + " WHERE IdAdress='" + SqlText(idAdress) + "'";
				this.Command.ExecuteNonQuery();
				_iEditMode= TableHandler.enuEditModes.EditModeNone;
				return;
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, enuExHandling.ThrowException );				
			}
			finally
			{
				CommandClear();
			}

		}
	}
}
