/*
 * Wraps the article-supplier table, keyed by article and address, as a record object whose
 * properties read and write the base handler's named fields, plus an Adress helper built on the
 * same connection. Query, Delete and Exists run their own SQL, with text values quoted by SqlText;
 * DeleteAll and Exists take the article from the loaded IdArticle field rather than from a
 * parameter. Add keeps the current IdArticle across the base Add, and methods that set
 * Command.CommandText clear it in finally.
 */
using ZallaFen;
namespace ZenlaVik.Tables {
	public class Articles_Suppliers : TableHandlerDb {

		/// <summary>
		/// Created on first use of the Adress property and then reused.
		/// </summary>
		private Adress mclsAdress;

	public Articles_Suppliers(System.Data.IDbConnection conDb): base(conDb){
		Init();
	}//Constructor
		
	public Articles_Suppliers(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction): base(conDb, transaction){
		Init();
	}//Constructor
		
	private void Init() {
		Init("tblArticles_Supplier");

		//Primary key fields
		int ibIndex = FieldIndex("IdArticle");
		_arrFields[ibIndex].PrimaryKey = true;
		
		ibIndex = FieldIndex("IdAdress");
		_arrFields[ibIndex].PrimaryKey = true;
	}//Init
	
	/// <summary>
	/// Each access after the first copies this object's Transaction onto the helper, so it follows
	/// any later change of transaction.
	/// </summary>
	public Adress Adress {
		get {
			if(mclsAdress == null) {
				mclsAdress = new Adress(_conDb, Transaction);
			}
			else {
				mclsAdress.Transaction = this.Transaction;
			}
			
			return (mclsAdress);
		}
	}

	//		IdArticle
	public object IdArticle {
		get {
			return (FieldValGet("IdArticle"));
		}
		set {
			FieldValSet("IdArticle", value);
		}
	}
		
	//		IdCompany
	public object IdCompany {
		get {
			return (FieldValGet("IdCompany"));
		}
		set {
			FieldValSet("IdCompany", value);
		}
	}
		
	//		IdAdress
	public object IdAdress {
		get {
			return (FieldValGet("IdAdress"));
		}
		set {
			FieldValSet("IdAdress", value);
		}
	}
		
	//		SupplierArticleNr
	public object SupplierArticleNr {
		get {
			return (FieldValGet("SupplierArticleNr"));
		}
		set {
			FieldValSet("SupplierArticleNr", value);
		}
	}
		
	//		PurchaseMeasure
	public object PurchaseMeasure {
		get {
			return (FieldValGet("PurchaseMeasure"));
		}
		set {
			FieldValSet("PurchaseMeasure", value);
		}
	}
		
	//		PurchasePriceUnit
	public object PurchasePriceUnit {
		get {
			return (FieldValGet("PurchasePriceUnit"));
		}
		set {
			FieldValSet("PurchasePriceUnit", value);
		}
	}
		
	//		PurchaseRebatGroup
	public object PurchaseRebatGroup {
		get {
			return (FieldValGet("PurchaseRebatGroup"));
		}
		set {
			FieldValSet("PurchaseRebatGroup", value);
		}
	}
		
	//		PurchaseRebat
	public object PurchaseRebat {
		get {
			return (FieldValGet("PurchaseRebat"));
		}
		set {
			FieldValSet("PurchaseRebat", value);
		}
	}
		
	//		PurchasePrice
	public object PurchasePrice {
		get {
			return (FieldValGet("PurchasePrice"));
		}
		set {
			FieldValSet("PurchasePrice", value);
		}
	}

	private static string SqlText(string value) {
		return (value == null ? null : value.Replace("'", "''"));
	}//SqlText

	/// <summary>
	/// Passes a value through only if it parses as an invariant-culture number, such as "12";
	/// otherwise it raises ArgumentException. Null becomes "" and is returned as is.
	/// </summary>
	private static string SqlNumber(object value) {
		string s = System.Convert.ToString(value);
		decimal d;
		if (s != "" && !decimal.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d)) {
			throw new System.ArgumentException("Not a number: " + s);
		}
		return (s);
	}//SqlNumber

	/// <summary>
	/// Built anew on each access from the loaded IdArticle and IdCompany, so it deletes that
	/// article's rows for that one company.
	/// </summary>
	public string SqlDeleteAll => "DELETE FROM " + Tablename + 
				" WHERE IdArticle='" + SqlText(System.Convert.ToString(IdArticle)) + "' AND IdCompany=" + SqlNumber(IdCompany);

	public override string SqlCommand {
		get {
			FieldValSet("IdArticle", IdArticle);
			return (base.SqlCommand);
		}
	}

	/// <summary>
	/// An empty sIdAdress lists every supplier of the article; null is not equal to "", so it adds
	/// the filter IdAdress=''.
	/// </summary>
	public System.Data.DataTable Query(string sIdArticle, string sIdAdress, ZallaFen.ExHandler.enuExHandling OnEx) {
		
		try	{
			string sql = "SELECT * FROM " + Tablename +
				" WHERE IdArticle='" + SqlText(sIdArticle) + "'";
			if (sIdAdress != "") {
				sql = sql + " AND IdAdress='" + SqlText(sIdAdress) + "'";
			}
			sql += " ORDER BY IdAdress ASC";
				
			System.Data.IDataAdapter adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sql);
			System.Data.DataSet ds = new System.Data.DataSet (Tablename);
				
			adapter.Fill(ds);
				
			return (ds.Tables[0]);
				
		}
		catch (System.Exception e) {
			
			_clsExHandler.HandleException(e, OnEx);
			return (null);
		}
	}//Query
	
	/// <summary>
	/// IdArticle is saved before base.Add and written back afterwards, so whatever base.Add does to
	/// the fields, the new entry keeps the same article.
	/// </summary>
	public override void Add() {
		
		object idArticle = IdArticle;
		base.Add();
		
		base.FieldValSet("IdArticle", idArticle);
	}//Add

	//*********************************************************************
	///	<summary>
	///		Alle Einträge löschen
	///	</summary>
	//*********************************************************************
	public void DeleteAll() {
		
		try	{
			Command.CommandText = SqlDeleteAll;
			Command.ExecuteNonQuery();
			// Reset only after the statement succeeds; on error the edit mode is left as it was.
			_iEditMode = ZallaFen.TableHandler.enuEditModes.EditModeNone;
		}	
		catch (System.Exception e) {
			_clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
			
		}
		finally {
			CommandClear();
		}
	}//DeleteAll

	/// <summary>
	/// Removes the article's supplier rows for every company, unlike DeleteAll, which is limited to
	/// one company.
	/// </summary>
	public void Delete(string sIdArticle) {
		
		string s;
		try	{
			s = "DELETE FROM " + Tablename +
				" WHERE IdArticle='" + SqlText(sIdArticle) + "'";
			Command.CommandText = s;
				
			Command.ExecuteNonQuery();
				
		}
		catch (System.Exception e)
		{
			_clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
		}
		finally
		{
			CommandClear();
		}
	}//Delete

	//*********************************************************************
	///	<summary>
	///		Prüfen ob eine Referenz mit der angegeben ID vorhanden ist
	///	</summary>
	//*********************************************************************
	public bool Exists(string sIdAdress, ZallaFen.ExHandler.enuExHandling OnEx) {
		
		// The article comes from the loaded IdArticle field; only the address is passed. If the
		// handler returns, false is reported.
		bool result = false;
		try	{
			string s;
			s = "SELECT Count(*) FROM " + Tablename + 
				" WHERE IdArticle='" + SqlText(System.Convert.ToString(IdArticle)) + "' AND IdAdress='" + SqlText(sIdAdress) + "'";
			Command.CommandText = s;
				
			if (System.Convert.ToInt32(Command.ExecuteScalar()) != 0) {
				result = true;
			}
			
		}
		catch (System.Exception e)
		{
			_clsExHandler.HandleException(e, OnEx);
		}
		finally
		{
			CommandClear();
		}
		return(result);
	}//Exists

}//clsArticles_Suppliers
}//namespace
