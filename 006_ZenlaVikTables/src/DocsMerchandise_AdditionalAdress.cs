/*
 * Gives access to the additional addresses stored for a document in tblDocs_AdditionalAdress,
 * using the field-by-name storage of TableHandlerDb. Both constructors run Init, which binds the
 * table and marks IdAuto as the key. The properties read and write single fields, Adress hands out
 * a lazily made address object on the same connection, and GetDataTable loads all rows of one
 * document joined with their address data.
 */
using ZallaFen;
using ZallaFen.DBConnection;
using System;
using System.Data;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Klasse für Zusatzadress von Handelswaren
	/// </summary>
    public class DocsMerchandise_AdditionalAdress : TableHandlerDb 
	{
        #region Automat.Feldnamen / Eigenschaften

        public DocsMerchandise_AdditionalAdress(IDbConnection conDb)
            : base(conDb)
		{
            Init();
		}
        public DocsMerchandise_AdditionalAdress(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
		{
            Init();
		}

		private void Init()
		{
            Init("tblDocs_AdditionalAdress");
			//Pirmary-Key setzen
            int idx = FieldIndex("IdAuto");
			// IdAuto is the primary key and has only a getter below, so it cannot be set through
			// this class.
			_arrFields[idx].PrimaryKey = true;

		}


		/// <summary>
		/// Feldwert für tblDocs_AdditionalAdress.IdAuto
		/// </summary>
		public object IdAuto 
		{
			get{return FieldValGet("IdAuto");}
		}


		/// <summary>
		/// Feldwert für tblDocs_AdditionalAdress.IdAdress
		/// </summary>
		public object IdAdress 
		{
            get { return FieldValGet("IdAdress"); }
            set { FieldValSet("IdAdress", value); }
		}


		/// <summary>
		/// Feldwert für tblDocs_AdditionalAdress.IdDoc
		/// </summary>
		public object IdDoc
        {
            get { return FieldValGet("IdDoc"); }
            set { FieldValSet("IdDoc", value); }
		}


		/// <summary>
		/// Feldwert für tblDocs_AdditionalAdress.IdDocType
		/// </summary>
		public object IdDocType
        {
            get { return FieldValGet("IdDocType"); }
            set { FieldValSet("IdDocType", value); }
		}


		/// <summary>
		/// Feldwert für tblDocs_AdditionalAdress.IdCompany
		/// </summary>
		public object IdCompany
        {
            get { return FieldValGet("IdCompany"); }
            set { FieldValSet("IdCompany", value); }
		}


		/// <summary>
		/// Feldwert für tblDocs_AdditionalAdress.Description
		/// </summary>
		public object Description
        {
            get { return FieldValGet("Description"); }
            set { FieldValSet("Description", value); }
		}

        

        private Adress mclsAdress;
        /// <summary>
        /// Objekt für die Adresse der das Doc zugeordnet ist.
        /// </summary>
        public Adress Adress
        {
            get
            {
                // The address object is made once with the current transaction; later calls give
                // it this object's current Transaction so both work within the same one.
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
        #endregion 

        public DataTable GetDataTable(int IdDoc, int IdDocType, int IdCompany)
        {
            // Sorts by IdAuto.
            return GetDataTable(IdDoc, IdDocType, IdCompany, "ORDER BY IdAuto");

        }
        
        public DataTable GetDataTable(int IdDoc, int IdDocType, int IdCompany,string sort)
        {

            DataTable tbl = null;


            try
            {
                // The LEFT JOIN keeps entries whose IdAdress matches no address, with the address
                // columns null; the country name comes from a subquery on tblCountries.
                string sQry = "SELECT C.*, A.CompanyName1, A.CompanyName2,A.Street, A.Zip, A.City, A.IdCountry, A.Matchcode, A.CellPhone, A.Email,A.Phone, A.Fax, (SELECT Country FROM tblCountries WHERE Nr=A.IdCountry) AS Country FROM " + Tablename + " AS C LEFT JOIN tblAdress A ON A.ID=C.IdAdress ";
                string Criteria = "WHERE C.IdDoc=" + IdDoc.ToString() + " AND IdDocType=" + IdDocType.ToString() + " AND IdCompany=" + IdCompany.ToString();
                // sort is appended as is after the WHERE clause, so it must be a full clause such
                // as "ORDER BY IdAuto" or empty.
                Command.CommandText = sQry + Criteria + " " + sort;
                IDataAdapter adapter = SDDBConnection.GetAdapter(_conDb, Transaction, sQry + Criteria + " " + sort);

                DataSet ds = new DataSet(Tablename);
                adapter.Fill(ds);

                // The table is copied out before the DataSet is disposed.
                tbl = ds.Tables[0].Copy();
                ds.Dispose();
            }
            catch (Exception ex)
            {

                // On error the message is shown and null is returned.
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);

            }
            finally
            {
                // Runs on success and on failure, so Command is cleared either way.
                CommandClear();
            }
            return tbl;
        }
	}
}
