/*
 * Wraps the serial-number table, keyed by article and serial number, as a record object whose
 * properties read and write named fields held by the base table handler. Read fills those fields
 * from one matching row, while Count, Delete, DeleteX, Exists and the Query overloads run their
 * own SQL, with text values quoted through SqlText. Each purchase and each sale reference is a
 * triple of document, document type and company; CheckDocExists reads one triple and then counts
 * matching rows in tblDocs. Every method that sets Command.CommandText clears the command in its
 * finally block, and errors go to the exception handler in a mode chosen per method or by the
 * caller.
 */
namespace ZenlaVik.Tables{
	public class Articles_Serialnumbers : ZallaFen.TableHandlerDb {
		
		/// <summary>
		/// Both constructors end in Init, so the key flags are set the same way whether or not a
		/// transaction is passed.
		/// </summary>
		public Articles_Serialnumbers(System.Data.IDbConnection conDb): base(conDb){
			Init();
		}//Constructor
		
		public Articles_Serialnumbers(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction): base(conDb, transaction){
			Init();
		}//Constructor
		
		//*********************************************************************
		///	<summary>
		///	Member initialisation
		///	</summary>
		//*********************************************************************
		private void Init() {
			// Runs before the key lookups below, which index into _arrFields by the positions
			// FieldIndex returns.
			Init("tblArticles_Serialnumbers");
			
			//Primary key fields
			int ibIndex = FieldIndex("IdArticle");
			// IdArticle and Serialnumber are both flagged as key fields, so a row is identified by
			// the pair, not by either field alone.
			_arrFields[ibIndex].PrimaryKey = true;
			
			ibIndex = FieldIndex("Serialnumber");
			_arrFields[ibIndex].PrimaryKey = true;
		}//Init
		
		/// <summary>
		/// Passes the current IdArticle back through FieldValSet just before delegating, so
		/// whatever FieldValSet records for that field is in place when the base builds its text.
		/// </summary>
		public override string SqlCommand 
		{
			get 
			{
				FieldValSet("IdArticle", IdArticle);
				return (base.SqlCommand);
			}
		}
		
		//		Serialnumber
		public object Serialnumber 
		{
			get 
			{
				return (FieldValGet("Serialnumber"));
			}
			set 
			{
				FieldValSet("Serialnumber", value);
			}
		}
		
		//		IdArticle
		public object IdArticle 
		{
			get 
			{
				return (FieldValGet("IdArticle"));
			}
			set 
			{
				FieldValSet("IdArticle", value);
			}
		}
		
		//		IdDocTypePurchase
		public object IdDocTypePurchase 
		{
			get 
			{
				return (FieldValGet("IdDocTypePurchase"));
			}
			set 
			{
				FieldValSet("IdDocTypePurchase", value);
			}
		}
		
		//		IdDocPurchase
		public object IdDocPurchase 
		{
			get 
			{
				return (FieldValGet("IdDocPurchase"));
			}
			set 
			{
				FieldValSet("IdDocPurchase", value);
			}
		}
		
		//		LinePurchase
		public object LinePurchase 
		{
			get 
			{
				return (FieldValGet("LinePurchase"));
			}
			set 
			{
				FieldValSet("LinePurchase", value);
			}
		}
		
		//		PosNrPurchase
		public object PosNrPurchase 
		{
			get 
			{
				return (FieldValGet("PosNrPurchase"));
			}
			set 
			{
				FieldValSet("PosNrPurchase", value);
			}
		}
		
		//		IdCompanyPurchase
		public object IdCompanyPurchase 
		{
			get 
			{
				return (FieldValGet("IdCompanyPurchase"));
			}
			set 
			{
				FieldValSet("IdCompanyPurchase", value);
			}
		}
		
		//		DescriptionPurchase
		public object DescriptionPurchase 
		{
			get 
			{
				return (FieldValGet("DescriptionPurchase"));
			}
			set 
			{
				FieldValSet("DescriptionPurchase", value);
			}
		}
		
		//		IdDocTypeSale
		public object IdDocTypeSale 
		{
			get 
			{
				return (FieldValGet("IdDocTypeSale"));
			}
			set 
			{
				FieldValSet("IdDocTypeSale", value);
			}
		}
		
		//		IdDocSale
		public object IdDocSale 
		{
			get 
			{
				return (FieldValGet("IdDocSale"));
			}
			set 
			{
				FieldValSet("IdDocSale", value);
			}
		}
		
		//		LineSale
		public object LineSale 
		{
			get 
			{
				return (FieldValGet("LineSale"));
			}
			set 
			{
				FieldValSet("LineSale", value);
			}
		}
		
		//		PosNrSale
		public object PosNrSale 
		{
			get 
			{
				return (FieldValGet("PosNrSale"));
			}
			set 
			{
				FieldValSet("PosNrSale", value);
			}
		}
		
		//		IdCompanySale
		public object IdCompanySale 
		{
			get 
			{
				return (FieldValGet("IdCompanySale"));
			}
			set 
			{
				FieldValSet("IdCompanySale", value);
			}
		}
		
		//		DescriptionSale
		public object DescriptionSale 
		{
			get 
			{
				return (FieldValGet("DescriptionSale"));
			}
			set 
			{
				FieldValSet("DescriptionSale", value);
			}
		}
		
		/// <summary>
		/// Doubles each single quote so a value can sit between the quotes of a SQL literal; for
		/// example O'Neil becomes O''Neil. A null input returns null, which string concatenation
		/// turns into the empty literal ''.
		/// </summary>
		private static string SqlText(string value) {
			return (value == null ? null : value.Replace("'", "''"));
		}//SqlText
		
		//if we only want to get the number we can use a simple quieres
		public int Count(string sIdArticle) {
			
			string s;
			try {
				// Counts every serial row of the article. On any error the exception is only
				// logged and 0 is returned, so a failure looks the same as an article without
				// serials.
				s = "SELECT Count(*) FROM " + Tablename + " WHERE IdArticle='" +
					SqlText(sIdArticle) + "'";
				Command.CommandText = s;
				
				// ExecuteScalar may hand back the count as different integer types depending on
				// the provider, so it is converted rather than cast.
				return (System.Convert.ToInt32(Command.ExecuteScalar()));
			}
			catch (System.Exception e)
			{
				_clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.LogException);
				return (0);
			}
			finally {
				CommandClear();
			}
		}//Count
		
		/// <summary>
		/// Removes the one row for the article and serial pair. Unlike Count, errors go to the
		/// handler in ThrowException mode instead of being logged.
		/// </summary>
		public void Delete(string sIdArticle, string sSerialnumber) {
			
			string s;
			try	{
				s = "DELETE FROM " + Tablename +
					" WHERE IdArticle='" + SqlText(sIdArticle) + "' AND Serialnumber='" + SqlText(sSerialnumber) + "'";
				Command.CommandText = s;
				
				Command.ExecuteNonQuery();
				
			}
			catch (System.Exception e)	{
				_clsExHandler.HandleException(e ,ZallaFen.ExHandler.enuExHandling.ThrowException);
			}
			finally {
				CommandClear();
			}
		}//Delete
		
		//*********************************************************************
		///	<summary>
		///	Check if there is a receipt of goods for this serial number.
		///	</summary>
		//*********************************************************************
		public bool HasPurchaseDoc(string sIdArticle, string sSerialnumber) {
			
			return (CheckDocExists(sIdArticle, sSerialnumber, true));
		}//HasPurchaseDoc
		
		//*********************************************************************
		///	<summary>
		///	Check if there is an invoice for this serial number.
		///	</summary>
		//*********************************************************************
		public bool HasSalesDoc(string sIdArticle, string sSerialnumber) {
			
			return (CheckDocExists(sIdArticle, sSerialnumber, false));
		}//HasSalesDoc
		
		//*********************************************************************
		///	<summary>
		///	Check if the receipt of goods or sales document for this serial number still exists.
		///	</summary>
		//*********************************************************************
		private bool CheckDocExists(string sIdArticle, string sSerialnumber, bool boPurchase) {
			// Two queries run on the same Command: first the chosen reference triple of the serial
			// row, then a count of tblDocs rows with that triple.
			System.Data.IDataReader dataReader = null;
			
			bool result = false;
			try
			{
				string s = "";
				// The flag picks which triple is read; the column order is always document, type,
				// company, which the positional reads below rely on.
				if (boPurchase) {
					s = "Select IdDocPurchase, IdDocTypePurchase, IdCompanyPurchase";
				}
				else {
					s = "Select IdDocSale, IdDocTypeSale, IdCompanySale";
				}
				s += " FROM " + Tablename + 
					" WHERE IdArticle='" + SqlText(sIdArticle) + "' AND Serialnumber='" + SqlText(sSerialnumber) + "'";
				Command.CommandText = s;
				dataReader = Command.ExecuteReader();
				// No serial row means result stays false without querying tblDocs.
				if (dataReader.Read()) {
					// Read by position: 0 is the document, 1 the type, 2 the company, matching the
					// SELECT list above.
					int IdDocType = ZallaFen.DataHandler.CInt(dataReader.GetValue(1));
					int IdDoc = ZallaFen.DataHandler.CInt(dataReader.GetValue(0));
					int IdCompany = ZallaFen.DataHandler.CInt(dataReader.GetValue(2));
					// Closed before the same Command runs the count, since an open reader can keep
					// the connection busy.
					dataReader.Close();
					// The three ints are concatenated unquoted; for a purchase triple of document
					// 7, type 3, company 1 this gives "IdCompany=1 AND IdDoc=7 AND IdDocType=3".
					s = "SELECT Count(*) FROM tblDocs WHERE IdCompany=" + IdCompany + " AND IdDoc=" + IdDoc + " AND IdDocType=" + IdDocType;
					Command.CommandText = s;
					// Any non-zero count means the referenced document is still present.
					if (System.Convert.ToInt32(Command.ExecuteScalar()) != 0) {
						result = true;
					}
				}
				else {
					result = false;
				}
			}
			catch (System.Exception e)
			{
				_clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
			}
			finally {
				// The reader may already be closed by the step above, so it is only closed here if
				// still open.
				if (dataReader != null && !dataReader.IsClosed) {
					dataReader.Close();
				}
				CommandClear();
			}
			// If the handler returns instead of throwing, the method reports false.
			return (result);
		}//CheckDocExists
		
		/// <summary>
		/// Removes every serial row of the article, where Delete removes only one pair.
		/// </summary>
		public void DeleteX(string sIdArticle) {
			
			string s;
			try	{
				s = "DELETE FROM " + Tablename +
					" WHERE IdArticle='" + SqlText(sIdArticle) + "'";
				Command.CommandText = s;
				
				Command.ExecuteNonQuery();
				
			}
			catch (System.Exception e)	{
				_clsExHandler.HandleException(e ,ZallaFen.ExHandler.enuExHandling.ThrowException);
			}
			finally {
				CommandClear();
			}
		}//DeleteX
		
		//*********************************************************************
		///	<summary>
		///	Exists
		///	</summary>
		//*********************************************************************
		public bool Exists(string sIdArticle, string Serialnumber, ZallaFen.ExHandler.enuExHandling OnEx) {
			
			// Counts rows for the pair; the caller picks the error mode, and if the handler
			// returns, false is reported.
			bool result =false;
			try{
				string s;
				s = "SELECT Count(*) FROM " + Tablename + " WHERE IdArticle='" + 
					SqlText(sIdArticle) + "' AND Serialnumber='" + SqlText(Serialnumber) + "'";
				Command.CommandText = s;
				if (System.Convert.ToInt32(Command.ExecuteScalar()) != 0) {
					result = true;
				}
			}
			catch (System.Exception e){
				_clsExHandler.HandleException(e, OnEx);
			}
			finally {
				CommandClear();
			}
			return (result);
		}//Exists
		
		public System.Data.DataTable Query(string sIdArticle, ZallaFen.ExHandler.enuExHandling OnEx) {
			
			// Lists all serials of the article, sold or not.
			return (Query(sIdArticle, false, OnEx));
		}//Query 1
		
		public System.Data.DataTable Query(string sIdArticle, bool boOnlyOpen, ZallaFen.ExHandler.enuExHandling OnEx) {
			
			try	{
				// Only an empty string falls back to the IdArticle of the loaded record; null is
				// not caught here and ends up as the literal ''.
				if (sIdArticle == "") {
					sIdArticle = IdArticle.ToString();
				}
				string sql = "SELECT * FROM " + Tablename +
					" WHERE IdArticle='" + SqlText(sIdArticle) + "'";
				// A serial counts as open only when all three sale columns equal 0; a row with
				// NULL in any of them is not returned, since NULL=0 is not true in SQL.
				if (boOnlyOpen) { //onlyOpen is used for serial number selection in stock movements
					sql += " AND IdCompanySale=0 AND IdDocTypeSale=0 AND IdDocSale=0";
				}
				sql += " ORDER BY Serialnumber ASC";
				
				System.Data.IDataAdapter adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sql);
				System.Data.DataSet ds = new System.Data.DataSet (Tablename);
				
				adapter.Fill(ds);
				
				// Fill puts the result in the first table of the new DataSet; on error null is
				// returned instead.
				return (ds.Tables[0]);
				
			}
			catch (System.Exception e) {
				_clsExHandler.HandleException(e, OnEx);
				return (null);
			}
		}//Query 2
		
		public System.Data.DataTable Query(int IdDoc, int IdDocType, int IdCompany, ZallaFen.ExHandler.enuExHandling OnEx) {
			
			try	{
				// The four supplier document types search the purchase columns; any other type,
				// including a number not listed, searches the sale columns.
				bool goingForPurchase = false;
				switch (IdDocType) {
					case DocsMerchandise.cDocTypeSupplierOrder:
					case DocsMerchandise.cDocTypeSupplierPriceRequest:
					case DocsMerchandise.cDocTypeSupplierDeliveryNote:
					case DocsMerchandise.cDocTypeSupplierInvoice:
						goingForPurchase = true;
						break;
				}
				
				string sql = "Select * FROM " + Tablename + " WHERE ";
				if (goingForPurchase) {
					// For a supplier invoice this matches IdDocPurchase, IdDocTypePurchase and
					// IdCompanyPurchase against the three arguments.
					sql += "IdDocPurchase=" + IdDoc + " AND IdDocTypePurchase=" + IdDocType + " AND IdCompanyPurchase=" + IdCompany;
				}
				else {
					sql += "IdDocSale=" + IdDoc + " AND IdDocTypeSale=" + IdDocType + " AND IdCompanySale=" + IdCompany;
				}
				// Rows come back sorted by article first, then serial number.
				sql += " ORDER BY IdArticle, Serialnumber ASC";
				
				System.Data.IDataAdapter adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sql);
				System.Data.DataSet ds = new System.Data.DataSet (Tablename);
				
				adapter.Fill(ds);
				
				return (ds.Tables[0]);
			}
			catch (System.Exception e) {
				_clsExHandler.HandleException(e, OnEx);
				return (null);
			}
		}//Query 3
		
		//*********************************************************************
		///	<summary>
		///	Read
		///	</summary>
		//*********************************************************************
		public bool Read(string IdArticle, string Serialnumber, ZallaFen.ExHandler.enuExHandling iOnEx) {
			
			// Only the first matching row is used; FillFieldArray loads it into the fields and
			// mbIsNothing=false marks the record as loaded.
			System.Data.IDataReader dataReader = null;
			try {
				string sql;
				sql = "SELECT * FROM " + Tablename +
					" WHERE IdArticle='" + SqlText(IdArticle) + "' AND Serialnumber='" + SqlText(Serialnumber) + "'";
				
				Command.CommandText = sql;
				dataReader = Command.ExecuteReader();
				
				if (dataReader.Read()) {
					FillFieldArray(dataReader);
					mbIsNothing = false;
					return(true);
				}
				else {
					// This call sits inside the try, so anything it throws lands in the catch
					// below and follows the caller's iOnEx; false is returned in both cases.
					_clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
					return (false);
				}
			}
			catch (System.Exception e) {
				_clsExHandler.HandleException(e, iOnEx);
				return (false);
			}
			finally {
				// Runs on every path, including the early returns, so the reader is closed and
				// disposed before the command is cleared.
				if (dataReader != null) {
					dataReader.Close();
					dataReader.Dispose();
				}
				CommandClear();
			}
		}//Read 1 subset
		
		//*********************************************************************
		///	<summary>
		///	Read
		///	</summary>
		//*********************************************************************
		public override bool Read(string Serialnumber, ZallaFen.ExHandler.enuExHandling iOnEx) {
			
			System.Data.IDataReader dataReader = null;
			try {
				string sql;
				sql = "SELECT * FROM " + Tablename +
					" WHERE IdArticle='" + SqlText(IdArticle.ToString()) + "' AND Serialnumber='" + SqlText(Serialnumber) + "'";
				
				Command.CommandText = sql;
				dataReader = Command.ExecuteReader();
				
				if (dataReader.Read()) {
					FillFieldArray(dataReader);
					mbIsNothing = false;
					return(true);
				}
				else {
					_clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
					return (false);
				}
			}
			catch (System.Exception e) {
				_clsExHandler.HandleException(e, iOnEx);
				return (false);
			}
			finally {
				if (dataReader != null) {
					dataReader.Close();
					dataReader.Dispose();
				}
				CommandClear();
			}
		}//Read overrides 1 base
	}//Articles_Serialnumbers
}//Namespace ZenlaVik.Tables
