/*
 * Wraps the stock table, keyed by company, article and stock room, as a record object whose
 * properties read and write the base handler's named fields. Read loads one row for a full key;
 * Count and Delete work on all rows of an article. Query either lists one article's stock rows
 * together with stock-room and company names, or, in analysis mode, groups stock by article and
 * sets the stored total against summed movements. Text values are quoted by SqlText and numeric
 * ones checked by SqlNumber before they are concatenated into SQL; methods that set
 * Command.CommandText clear it in finally.
 */
using ZallaFen;
namespace ZenlaVik.Tables {
	public class Articles_Stock : TableHandlerDb {

	public Articles_Stock(System.Data.IDbConnection conDb): base(conDb){
		Init();
	}//Constructor
		
	public Articles_Stock(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction): base(conDb, transaction){
		Init();
	}//Constructor
		
	/// <summary>
	/// Company, article and stock room are all flagged as key fields, so one article has one row
	/// per company and stock room.
	/// </summary>
	private void Init() {
		Init("tblArticles_Stock");

		//Primary key fields
		int ibIndex = FieldIndex("IdCompany");
		_arrFields[ibIndex].PrimaryKey = true;
		
		ibIndex = FieldIndex("IdArticle");
		_arrFields[ibIndex].PrimaryKey = true;
		
		ibIndex = FieldIndex("IdStockRoom");
		_arrFields[ibIndex].PrimaryKey = true;
	}//Init
	
		//		IdCompany
		public object IdCompany {
			get {
				return (FieldValGet("IdCompany"));
			}
			set {
				FieldValSet("IdCompany", value);
			}
		}
		
		//		IdStockRoom
		public object IdStockRoom {
			get {
				return (FieldValGet("IdStockRoom"));
			}
			set {
				FieldValSet("IdStockRoom", value);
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
		
		//		Stock
		public object Stock {
			get {
				return (FieldValGet("Stock"));
			}
			set {
				FieldValSet("Stock", value);
			}
		}
		
	//		LastSale
	public object LastSale {
		get {
			return (FieldValGet("LastSale"));
		}
		set {
			FieldValSet("LastSale", value);
		}
	}

	//		LastPurchase
	public object LastPurchase {
		get {
			return (FieldValGet("LastPurchase"));
		}
		set {
			FieldValSet("LastPurchase", value);
		}
	}

	//		InventoryStock
	public object InventoryStock {
		get {
			return (FieldValGet("InventoryStock"));
		}
		set {
			FieldValSet("InventoryStock", value);
		}
	}

	//		InventoryStockLastYear
	public object InventoryStockLastYear {
		get {
			return (FieldValGet("InventoryStockLastYear"));
		}
		set {
			FieldValSet("InventoryStockLastYear", value);
		}
	}

	//		InventoryRating
	public object InventoryRating {
		get {
			return (FieldValGet("InventoryRating"));
		}
		set {
			FieldValSet("InventoryRating", value);
		}
	}

	//		InventoryRatingLastYear
	public object InventoryRatingLastYear {
		get {
			return (FieldValGet("InventoryRatingLastYear"));
		}
		set {
			FieldValSet("InventoryRatingLastYear", value);
		}
	}

	//		MinimumStock
	public object MinimumStock {
		get {
			return (FieldValGet("MinimumStock"));
		}
		set {
			FieldValSet("MinimumStock", value);
		}
	}

	/// <summary>
	/// Doubles single quotes for use inside a SQL literal, as in O'Neil to O''Neil; null stays null
	/// and concatenates as ''.
	/// </summary>
	private static string SqlText(string value) {
		return (value == null ? null : value.Replace("'", "''"));
	}//SqlText

	/// <summary>
	/// Returns the text unchanged if it parses as an invariant-culture number, e.g. "3" or "2.5";
	/// anything else, such as "3a", raises ArgumentException. Convert.ToString uses the current
	/// culture, so in a comma-decimal culture 2.5 becomes "2,5" and is rejected. Null becomes an
	/// empty string, which is returned as is.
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
	/// Counts the article's stock rows over all companies and rooms; errors are logged and give 0.
	/// </summary>
	public int Count(string sIdArticle) {
			
		string s;
		try
		{
			s = "SELECT Count(*) FROM " + Tablename + 
				" WHERE IdArticle='" + SqlText(sIdArticle) + "'";
			Command.CommandText = s;
				
			return(System.Convert.ToInt32(Command.ExecuteScalar()));
		}
		catch (System.Exception e)
		{
				
			_clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.LogException);
			return(0);
		}
		finally
		{
			CommandClear();
		}
	}//Count

	/// <summary>
	/// Removes the article's stock rows for every company and stock room at once.
	/// </summary>
	public void Delete(string sIdArticle) {
		
		string s;
		try	{
			s = "DELETE FROM " + Tablename + 
				" WHERE IdArticle='" + SqlText(sIdArticle) + "'";
				
			Command.CommandText = s;
				
			Command.ExecuteNonQuery();
				
		}	
		catch (System.Exception e) {
			_clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
		}
		finally {
			CommandClear();
		}
	}//Delete

	/// <summary>
	/// By default errors are ignored and false returned. An ArgumentException from SqlNumber is
	/// raised inside the try, so it follows iOnEx like a failed query.
	/// </summary>
	public bool Read(int IdCompany, string IdArticle, object IdStockRoom, ZallaFen.ExHandler.enuExHandling iOnEx = ZallaFen.ExHandler.enuExHandling.IgnoreException) {
			
		System.Data.IDataReader dataReader = null;
		try {
			string sql;
			sql = "SELECT * FROM " + Tablename +
				" WHERE IdArticle='" + SqlText(IdArticle) + "' AND IdStockRoom=" + SqlNumber(IdStockRoom) + " AND IdCompany=" + IdCompany;
				
			Command.CommandText = sql;
			dataReader = Command.ExecuteReader();
				
			if (dataReader.Read()) {
				FillFieldArray(dataReader);
				mbIsNothing = false;
				return (true);
			}
			else {
				// Not-found is raised inside the try as well, so it too is handled by iOnEx.
				_clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound);
				return (false);
			}
		}
		catch (System.Exception e){
			_clsExHandler.HandleException(e, iOnEx);
			return (false);
		}
		finally {
			// Closes and disposes the reader on every path before the command is cleared.
			if (dataReader != null) {
				dataReader.Close();
				dataReader.Dispose();
			}
			CommandClear();
		}
	}//Read

	/// <summary>
	/// Builds a grouped inner query named BQ with one row per article, then an outer query that
	/// adds the computed stock and the deviation.
	/// </summary>
	private string GetArticleStockAnlysisString(string sIdArticle, string sIdCompany) {
		ZallaFen.DataHandler.SupportedDatabases db = mDatabaseType;
		
		string sWhere = "";
		
		// Each column of article data is fetched by a correlated subquery on tblArticles, matched
		// by A.ID = S.IdArticle.
		string sSql = "Select S.IdArticle, (Select DescriptionLine1 From tblArticles AS A Where A.ID = S.IdArticle) AS Bezeichnung, ";
		// Only the NULL-handling function differs between dialects; in each case a missing
		// MustHaveStock counts as 0 and gives 'Nein', anything else 'Ja'.
		switch (db) {
			case DataHandler.SupportedDatabases.MSAccess:
				sSql += "IIF(IIF((Select MustHaveStock From tblArticles AS A Where A.ID = S.IdArticle) IS NULL, 0, (Select MustHaveStock From tblArticles AS A Where A.ID = S.IdArticle )) = 0 , 'Nein', 'Ja' ) AS Lagerfaehig, ";
				break;
			case DataHandler.SupportedDatabases.SqlServerExpress:
			case DataHandler.SupportedDatabases.MicrosoftSqlServer:
				sSql += "Case When IsNull((Select MustHaveStock From tblArticles AS A Where A.ID = S.IdArticle), 0) = 0 Then 'Nein' ELSE 'Ja' END AS Lagerfaehig, ";
				break;
			case DataHandler.SupportedDatabases.MySql:
			case DataHandler.SupportedDatabases.MariaDB:
			case DataHandler.SupportedDatabases.MySqlOdbc:
				sSql += "Case When IfNull((Select MustHaveStock From tblArticles AS A Where A.ID = S.IdArticle), 0) = 0 Then 'Nein' ELSE 'Ja' END AS Lagerfaehig, ";
				break;
		}
		// Round-Function implementation
		sSql += "Round(SUM(S.Stock), 2) AS Lagerstand, ";
		// Movement types above 50 are summed as Zugang, types 1 to 49 as Abgang, and type 0 as
		// Lagerkorrektur; type 50 and negative types fall in none. These sums cover the article
		// across all companies, even when a company filter is given.
		sSql += "Round((Select SUM(Quantity) From tblArticles_Movements AS M Where M.IdArticle = S.IdArticle AND M.IdDocType > 50), 2) AS Zugang, ";
		sSql += "Round((Select SUM(Quantity) From tblArticles_Movements AS M Where M.IdArticle = S.IdArticle AND M.IdDocType < 50 AND M.IdDocType > 0), 2) AS Abgang, ";
		sSql += "Round((Select SUM(Quantity) From tblArticles_Movements AS M Where M.IdArticle = S.IdArticle AND M.IdDocType = 0), 2) AS Lagerkorrektur ";
		sSql += " From tblArticles_Stock AS S";
		if (string.IsNullOrEmpty(sIdCompany) == false) {
			// The company filter picks the stock rows before they are grouped by article.
			sSql = sSql + " Where S.IdCompany = " + SqlNumber(sIdCompany);
		}
		// The article filter uses Having, so it applies after grouping; the company filter above
		// works before it.
		sSql += " Group By IdArticle";
		if (string.IsNullOrEmpty(sIdArticle) == false) {
			sSql = sSql + " Having IdArticle = '" + SqlText(sIdArticle) + "'";
		}
		
		// Computed stock is Zugang minus Abgang plus Lagerkorrektur, with NULL sums taken as 0,
		// and Abweichung is Lagerstand minus that value. For example, Lagerstand 8, Zugang 10,
		// Abgang 3 and no corrections give 7 and a deviation of 1.
		sWhere = "Select *, " + DataHandler.IsNullCondition("Zugang", "0", db) + " - " + DataHandler.IsNullCondition("Abgang", "0", db) + " + " + DataHandler.IsNullCondition("Lagerkorrektur", "0", db) + " AS berechneter_Lagerstand" +
				  ",Lagerstand - (" + DataHandler.IsNullCondition("Zugang", "0", db) + " - " + DataHandler.IsNullCondition("Abgang", "0", db) + " + " + DataHandler.IsNullCondition("Lagerkorrektur", "0", db) + ") AS Abweichung " +
		   		  "From (" + sSql + ") AS BQ";
		return sWhere;
	}//GetArticleStockAnlysisString
	
	public System.Data.DataTable Query(string sIdArticle, string sIdCompany, bool bUseZeroStock, bool bAnalysis, ZallaFen.ExHandler.enuExHandling onEx) {
		
		try {
			string sSql;
			if (bAnalysis) {
				sSql = GetArticleStockAnlysisString(sIdArticle, sIdCompany);
				// The outer analysis query has no Where of its own yet, so the zero-stock filter
				// can be appended as a plain Where on Lagerstand.
				if (bUseZeroStock == false) {
					sSql = sSql + " Where Lagerstand <> 0";
				}
			}
				else {
				// Detail mode adds the stock-room label from tblConstants, group 'STOCK', matched
				// by room number, and the company label from tblCompanies.
				sSql = "Select S.*, (SELECT tblConstants.Lettering FROM tblConstants WHERE tblConstants.Grouping='STOCK' AND tblConstants.Nr=S.IdStockRoom) AS Stockroom, (Select Lettering From tblCompanies AS C WHERE C.Nr = S.IdCompany) AS CompanyName From " + Tablename + 
						" AS S Where S.IdArticle = '" + SqlText(sIdArticle) + "'";
				if (string.IsNullOrEmpty(sIdCompany) == false) {
					sSql = sSql + " AND S.IdCompany = " + SqlNumber(sIdCompany);
				}
				if (bUseZeroStock == false) {
					sSql = sSql + " AND S.Stock <> 0";
				}
			}
			
			System.Data.DataSet dataSet = new System.Data.DataSet();
			System.Data.IDataAdapter dataAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
			dataAdapter.Fill(dataSet);
			// The table is copied before the DataSet is disposed, so the caller gets a table that
			// does not belong to the disposed set.
			System.Data.DataTable dataTable = dataSet.Tables[0].Copy();
			dataSet.Dispose();
			return dataTable;
		}
		catch (System.Exception e) {
			_clsExHandler.HandleException(e, onEx);
			return null;
		}
	}//Query 2

	public System.Data.DataTable Query(string sIdArticle, string sIdCompany, bool bUseZeroStock, ZallaFen.ExHandler.enuExHandling onEx) {
		
		// Detail rows, never the analysis.
		return Query(sIdArticle, sIdCompany, bUseZeroStock, false, onEx);
	}//Query 3

	//*********************************************************************
	///	<summary>
	///	Query
	///	</summary>
	//*********************************************************************		
	public System.Data.DataTable Query(string sIdArticle, string sIdCompany, ZallaFen.ExHandler.enuExHandling onEx) {
		
		// Detail rows with zero stock left out.
		return Query(sIdArticle, sIdCompany, false, false, onEx);
	}//Query 4

}//clsArticles_Stock
}//namespace
