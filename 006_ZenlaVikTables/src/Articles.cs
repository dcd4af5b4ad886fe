using System;
using System.Data;
using System.Globalization;
using ZallaFen;
using static ZallaFen.DataTypes;
using ZallaFen.DBConnection;
using static ZallaFen.ExHandler;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Holds one current article at a time; calculated members read the values held on this
    /// instance, so a record must be loaded or added before prices, stock or sub-table helpers are
    /// used.
    /// </summary>
    public class Articles : TableHandlerDb
    {
        /// <summary>
        /// Cached RebatGroups helper, null until the RebatGroups getter first builds it; later
        /// accesses reuse it and only swap in the current Transaction.
        /// </summary>
        private RebatGroups mclsRebatGroups;

        /// <summary>
        /// Cached assembly helper; unlike the plain caches below, its getter also rebinds IdArticle
        /// to the current ID on every access, so a stored reference follows whatever record is
        /// loaded.
        /// </summary>
        private Articles_Assemblies mclsAssemblies;
        private Articles_BulkPrices mclsBulkPrices;
        private Countries mclsCountries;
        private Articles_Stock mclsStock;
        private Articles_Movements mclsMovements;
        private Articles_Groups mclsArticleGroups;
        private Constants mclsConstants;
        private Articles_Types mclsArticleTypes;
        private Articles_Measures mclsArticleMeasures;
        /// <summary>
        /// Cached suppliers helper whose getter may replace the instance entirely when the assigned
        /// article id does not read back as the same value.
        /// </summary>
        private Articles_Suppliers mclsArticleSuppliers;
        private Articles_Serialnumbers mclsArticleSerialnumbers;
       

        /// <summary>
        /// Builds the handler without an explicit transaction; Init runs after the base constructor
        /// so the field array it formats already exists.
        /// </summary>
        public Articles(IDbConnection conDb) : base(conDb)
        {
            Init();
        }

        /// <summary>
        /// Same setup inside a transaction; every helper created later receives this Transaction,
        /// so their reads and writes join it.
        /// </summary>
        public Articles(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
        {
            Init();
        }

        /// <summary>
        /// Binds the handler to tblArticles and sets display formats on the three weight fields.
        /// </summary>
        private void Init()
        {
            // Must run before any FieldIndex lookup, since it is the call that fills _arrFields
            // and the field index used below.
            Init("tblArticles");
            //Formats definieren
            int iCounter = FieldIndex("MaterialWeightKg");
            // The "0.0000" pattern always shows four decimals, so a weight of 1.5 is shown as
            // 1.5000 and 0.12345 as 0.1235.
            _arrFields[iCounter].FormatString = "0.0000"; //Gewicht
            iCounter = FieldIndex("NetWeightKg");
            _arrFields[iCounter].FormatString = "0.0000"; //Gewicht
            iCounter = FieldIndex("GrossWeightKg");
            _arrFields[iCounter].FormatString = "0.0000"; //Gewicht
            msMenuId = "mnuDatas_Articles";
            
        }

        /// <summary>
        /// Adds a new record to the table
        /// </summary>
        public override void Add()
        {
            // Delegates with an empty id, which skips the id and duplicate checks; the caller must
            // set ID before Update, because Update's CheckId requires at least one character.
            Add("");
        }
        
        /// <summary>
        /// Adds a new record to the table
        /// </summary>
        /// <param name="id">Record Id</param>        
        public void Add(string id)
        {
            // The permission check runs before any id validation or record creation.
            CheckPermission("MENU_A1");
            // Only a non-empty id is validated here; an empty id is accepted and left for later
            // assignment.
            if (id != "")
            {
                // Throws when the id is shorter than one character or longer than the primary
                // key's MaxLength.
                CheckId(id, enuExHandling.ThrowException);
                // Exists is asked with IgnoreException, so only a true answer leads to the
                // RecordAlreadyExists exception with the offending id.
                if (Exists(id, enuExHandling.IgnoreException))
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, id);
                }
            }
            // ID and the unit defaults are written after base.Add so they land on the freshly
            // started record.
            base.Add();
            ID = id;
            // Both price units start at 1 so that later per-unit divisions, such as PurchasePrice
            // divided by PurchasePriceUnit, do not start from a zero divisor.
            PurchasePriceUnit = 1;
            SalesPriceUnit = 1;
        }

        /// <summary>
        /// Gets the Manufacturing Cost
        /// </summary>
        public double ManufacturingCosting
        {
            get
            {
                try
                {
                    // Base cost is the assembly purchase price including merchandise parts; for an
                    // article without assembly this is PurchasePrice divided by PurchasePriceUnit,
                    // and it is returned at once with no overhead or labour added.
                    double dblSum = PurchasePriceIncludingAssemblies(true);
                    if (!HasAssembly)
                    {
                        return dblSum;
                    }
                    // The material supplement is taken on the base cost, and then the fixed
                    // AdditionalMaterial amount is added on top.
                    double dblAmount = Routines.CalcDiscountSupplement(dblSum, DataHandler.CFloat(AdditionalMaterialPc));
                    dblSum = dblSum + dblAmount + DataHandler.CDouble(AdditionalMaterial);
                    // Overhead is taken on the running subtotal that already contains the material
                    // supplement and the fixed material, so the order of these two steps changes
                    // the result.
                    dblAmount = Routines.CalcDiscountSupplement(dblSum, DataHandler.CFloat(OverheadExpensePc));
                    dblSum = dblSum + dblAmount;
                    //Manufacturing
                    double dblTemp = 0;
                    //Dep 1-4
                    dblAmount = DataHandler.CFloat(Department1Hours) * DataHandler.CFloat(Department1CostingPerHour);
                    // Department labour is collected in dblTemp as hours times rate, for example 2
                    // h at 30 plus 1 h at 40 gives 100 before any supplement.
                    dblTemp = dblTemp + dblAmount;
                    dblAmount = DataHandler.CFloat(Department2Hours) * DataHandler.CFloat(Department2CostingPerHour);
                    dblTemp = dblTemp + dblAmount;
                    dblAmount = DataHandler.CFloat(Department3Hours) * DataHandler.CFloat(Department3CostingPerHour);
                    dblTemp = dblTemp + dblAmount;
                    dblAmount = DataHandler.CFloat(Department4Hours) * DataHandler.CFloat(Department4CostingPerHour);
                    dblTemp = dblTemp + dblAmount;
                    // The manufacturing expense percentage applies to the department labour total
                    // only, not to material or overhead.
                    dblAmount = Routines.CalcDiscountSupplement(dblTemp, DataHandler.CFloat(ManufacturingExpensePc));
                    dblTemp = dblTemp + dblAmount;
                    // Labour, including its supplement, is added to the material and overhead
                    // subtotal.
                    dblSum = dblSum + dblTemp;
                    //Extra 1-4
                    dblAmount = DataHandler.CFloat(ExtraExpense1Hours) * DataHandler.CFloat(ExtraExpense1CostingPerHour);
                    // Extra expenses 1 to 3 are hours times rate added with no percentage; for
                    // example 0.5 h at 60 adds 30.
                    dblSum = dblSum + dblAmount;
                    dblAmount = DataHandler.CFloat(ExtraExpense2Hours) * DataHandler.CFloat(ExtraExpense2CostingPerHour);
                    dblSum = dblSum + dblAmount;
                    dblAmount = DataHandler.CFloat(ExtraExpense3Hours) * DataHandler.CFloat(ExtraExpense3CostingPerHour);
                    dblSum = dblSum + dblAmount;
                    // ExtraExpense4 is a fixed amount added as is, with no hours involved.
                    dblAmount = DataHandler.CDouble(ExtraExpense4);
                    dblSum = dblSum + dblAmount;
                    return dblSum;
                }
                catch (Exception ex)
                {
                    // Any failure yields 0, so a zero costing may mean either an empty calculation
                    // or an error that was swallowed.
                    _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the merchandise articles
        /// </summary>
        public double MerchandiseArticles
        {
            get
            {
                try
                {
                    // Difference of the assembly price with and without merchandise parts; for
                    // example 120 with and 100 without gives 20, and an article without assembly
                    // yields 0 because both calls return the same per-unit price.
                    return PurchasePriceIncludingAssemblies(true) - PurchasePriceIncludingAssemblies(false);
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the merchandise articles percentage
        /// </summary>
        public object MerchandiseArticlesPc { get { return FieldValGet("MerchandiseArticlesPc"); } set { FieldValSet("MerchandiseArticlesPc", value); } }
        /// <summary>
        /// Gets or sets the additional purchase costs
        /// </summary>
        public object AdditionalPurchaseCosts { get { return FieldValGet("AdditionalPurchaseCosts"); } set { FieldValSet("AdditionalPurchaseCosts", value); } }
        /// <summary>
        /// Gets or sets the additional sales costs
        /// </summary>
        public object AdditionalSalesCosts { get { return FieldValGet("AdditionalSalesCosts"); } set { FieldValSet("AdditionalSalesCosts", value); } }
        /// <summary>
        /// Gets or sets if the article is already used
        /// </summary>
        public object IsAlreadyUsed { get { return FieldValGet("IsAlreadyUsed"); } set { FieldValSet("IsAlreadyUsed", value); } }

        /// <summary>
        /// Checks the Id
        /// </summary>
        /// <param name="id">Id to be checked</param>
        /// <param name="onEx">Exception handling</param>
        public bool CheckId(object id, enuExHandling onEx)
        {
            try
            {
                // The allowed length comes from the primary key field definition, not from a
                // constant.
                int iMaxLength = _arrFields[PrimaryKeyIndex].MaxLength;
                // CheckValue is told to throw, so the catch below alone decides, through onEx,
                // whether the caller sees an exception or just false.
                DataHandler.CheckValue(id, enuPeldaTix.TypeString, 1, iMaxLength, enuExHandling.ThrowException, "ID");
                return true;
            }
            catch (Exception ex)
            {
                // With IgnoreException the failure is only handled and false is returned, so
                // callers must check the result.
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
        }

        /// <summary>
        /// Copies the article from to another id without subcomponents
        /// </summary>
        public void Copy(string newID)
        {
            // Copies only the article row; assembly lines are not copied.
            Copy(newID, false);
        }

        /// <summary>
        /// Copies the article from to another id
        /// </summary>
        public void Copy(string newID, bool AssemblyIncluded)
        {
            try
            {
                // Add(newID) on the copy repeats this permission check and throws
                // RecordAlreadyExists when newID is already taken, so nothing is copied onto an
                // existing article.
                CheckPermission("MENU_A1");
                // A separate instance on the same Connection and Transaction receives the copy, so
                // this instance keeps its record loaded and both writes share one transaction.
                Articles connArticle = new Articles(Connection, Transaction);
                connArticle.Add(newID);
                // Every field except the primary key is copied, so the copy keeps newID and takes
                // all other values, including price units and bookkeeping fields, from the source.
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (!_arrFields[i].PrimaryKey)
                    {
                        connArticle.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                    }
                }
                // The article row is saved before any assembly line is added for it.
                connArticle.Update();
                if (AssemblyIncluded)
                {
                    // This instance's Assembly helper is bound to the source ID by its getter, so
                    // the query returns the source article's components.
                    DataTable dtCompnents = Assembly.Query("", enuExHandling.ThrowException);
                    int NewLineNo = 1;
                    foreach (DataRow dr in dtCompnents.Rows)
                    {
                        // The copy's Assembly getter rebinds the helper to newID, so each added
                        // line belongs to the new article.
                        connArticle.Assembly.Add();
                        foreach (DataColumn dc in dr.Table.Columns)
                        {
                            // Columns are matched by name; a column the helper has no field for
                            // (index -1) and primary key fields are skipped.
                            int iFieldIndex = connArticle.Assembly.FieldIndex(dc.ColumnName);
                            if (iFieldIndex != -1)
                            {
                                if (!connArticle.Assembly.FieldIsPrimaryKey(iFieldIndex))
                                {
                                    connArticle.Assembly.FieldValSet(iFieldIndex, dr.ItemArray.GetValue(dc.Ordinal));
                                }
                            }
                        }
                        // Lines are renumbered 1, 2, 3 in query order, whatever Line values the
                        // source rows carried.
                        connArticle.Assembly.Line = NewLineNo;
                        connArticle.Assembly.Update();
                        NewLineNo = NewLineNo + 1;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Unlike most members, errors here are rethrown, so a failed copy is visible to
                // the caller.
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Defaults of empty strings and -1 mean all articles, all companies, no extra filter and
        /// no row limit.
        /// </summary>
        public DataTable DispoTable()
        {
            return DispoTable("", "", "", -1);
        }

        public DataTable DispoTable(string sID)
        {
            return DispoTable(sID, "", "", -1);
        }
        public DataTable DispoTable(string sID, string sIdCompany)
        {
            return DispoTable(sID, sIdCompany, "", -1);
        }
        /// <summary>
        /// Returns one row per article with stock and open order quantities, then adds two computed
        /// availability columns; sID, when given, replaces sWhere as the filter.
        /// </summary>
        public DataTable DispoTable(string sID, string idCompany, string sWhere, int iMaxRecords)
        {
            DataTable dtResult = null;
            try
            {
                string sqltemp = "";
                sqltemp = "SELECT ";
                // TOP must follow SELECT directly for Access and SQL Server, so it is inserted
                // here; MySQL and MariaDB get a LIMIT at the end instead, and other database types
                // get no limit.
                if (iMaxRecords > -1)
                {
                    switch (mDatabaseType)
                    {
                        case DataHandler.SupportedDatabases.MSAccess:
                        case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                        case DataHandler.SupportedDatabases.SqlServerExpress:
                            sqltemp += "TOP " + iMaxRecords.ToString();
                            break;
                    }
                }
                // Each appended fragment ends with a comma except the last subquery,
                // SumNManuOrders, because FROM follows it directly.
                sqltemp = sqltemp + " A.ID, A.Matchcode, A.DescriptionLine1, A.DescriptionLine2, A.MustHaveStock, A.MinimumStock,";
                sqltemp = sqltemp + "A.FreeTextField1, A.FreeTextField2, A.FreeTextField3, A.FreeTextField4, A.FreeTextField5, A.EAN,";
                sqltemp = sqltemp + "T.Description, T.ArticleType,";

                // Measure is SalesMeasure, or PurchaseMeasure when SalesMeasure is NULL, written
                // in each dialect's null function.
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sqltemp = sqltemp + "IIF(A.SalesMeasure Is NULL,A.PurchaseMeasure,A.SalesMeasure) AS Measure,";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
                {
                    sqltemp = sqltemp + "ISNULL(A.SalesMeasure, A.PurchaseMeasure) AS Measure,";
                }
                else
                {
                    sqltemp = sqltemp + "IFNULL(A.SalesMeasure, A.PurchaseMeasure) AS Measure,";
                }
                // SUBQUERYS
                string sqlPartWhere = "";
                // The stock subquery reads only tblArticles_Stock, so the company column can stay
                // unqualified here.
                if (idCompany != "")
                {
                    sqlPartWhere = " AND (IdCompany=" + SqlInteger(idCompany) + ")";
                }
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // The Access branch repeats the subquery inside IIF ... Is NULL so an empty
                    // sum becomes 0; articles whose MustHaveStock is false always report 0 stock.
                    sqltemp = sqltemp + "IIF(A.MustHaveStock=" + DataHandler.CSqlBool(false, mDatabaseType) + ",0,IIF((SELECT SUM(Stock) AS SumTemp FROM tblArticles_Stock WHERE (A.ID = tblArticles_Stock.IdArticle)" + sqlPartWhere + ") Is NULL,0,(SELECT SUM(Stock) AS SumTemp FROM tblArticles_Stock WHERE (A.ID = tblArticles_Stock.IdArticle)" + sqlPartWhere + "))) AS SumStock,";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
                {
                    // SQL Server returns 0 for articles without stock keeping and ISNULL turns an
                    // empty stock sum into 0.
                    sqltemp = sqltemp + "CASE WHEN A.MustHaveStock=" + DataHandler.CSqlBool(false, mDatabaseType) + " THEN 0 ELSE (SELECT ISNULL(SUM(Stock), 0) AS SumTemp FROM tblArticles_Stock WHERE (A.ID = tblArticles_Stock.IdArticle)" + sqlPartWhere + ") END AS SumStock,";
                }
                else
                {
                    sqltemp = sqltemp + "CASE WHEN A.MustHaveStock=" + DataHandler.CSqlBool(false, mDatabaseType) + " THEN 0 ELSE (SELECT IFNULL(SUM(Stock), 0) AS SumTemp FROM tblArticles_Stock WHERE (A.ID = tblArticles_Stock.IdArticle)" + sqlPartWhere + ") END AS SumStock,";
                }

                //SUM Orders
                if (idCompany != "")
                {
                    // Reassigned with the D prefix because the following queries join
                    // tblDocs_Details and tblDocs, which both carry IdCompany; with no company the
                    // filter stays empty.
                    sqlPartWhere = " AND D.IdCompany=" + SqlInteger(idCompany);
                }
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // SumOrders is the open remaining quantity, Quantity minus QuantityDelivered,
                    // on document type 15 lines whose document is not CompletelyProcessed; a line
                    // of 10 with 4 delivered adds 6.
                    sqltemp = sqltemp + "IIF((SELECT SUM(P.Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=15 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") Is NULL,0,(SELECT SUM(P.Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=15 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ")) AS SumOrders,";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
                {
                    sqltemp = sqltemp + "(SELECT ISNULL(SUM(P.Quantity - QuantityDelivered), 0) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=15 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumOrders,";
                }
                else
                {
                    sqltemp = sqltemp + "(SELECT IFNULL(SUM(P.Quantity - QuantityDelivered), 0) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=15 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumOrders,";
                }

                //Sum POrders
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // SumPOrders applies the same remaining-quantity rule to document type 50.
                    sqltemp = sqltemp + "IIF((SELECT SUM(P.Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=50 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") Is NULL,0,(SELECT SUM(P.Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=50 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ")) AS SumPOrders,";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
                {
                    sqltemp = sqltemp + "(SELECT ISNULL(SUM(P.Quantity - QuantityDelivered), 0) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=50 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumPOrders,";
                }
                else
                {
                    sqltemp = sqltemp + "(SELECT IFNULL(SUM(P.Quantity - QuantityDelivered), 0) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=50 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumPOrders,";
                }

                //SumManuOrders
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // SumManuOrders sums the header QuantityProduction of open type 21 documents
                    // whose IdArticleProduction is this article.
                    sqltemp = sqltemp + "IIF((SELECT SUM(QuantityProduction) AS Qty FROM tblDocs D WHERE D.IdDocType=21 AND D.IdArticleProduction=A.ID AND D.CompletelyProcessed=0" + sqlPartWhere + ") Is NULL,0,(SELECT SUM(QuantityProduction) AS Qty FROM tblDocs D WHERE D.IdDocType=21 AND D.IdArticleProduction=A.ID AND D.CompletelyProcessed=0" + sqlPartWhere + ")) AS SumManuOrders,";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
                {
                    sqltemp = sqltemp + "(SELECT ISNULL(SUM(QuantityProduction), 0) AS Qty FROM tblDocs D WHERE D.IdDocType=21 AND D.IdArticleProduction=A.ID AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumManuOrders,";
                }
                else
                {
                    sqltemp = sqltemp + "(SELECT IFNULL(SUM(QuantityProduction), 0) AS Qty FROM tblDocs D WHERE D.IdDocType=21 AND D.IdArticleProduction=A.ID AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumManuOrders,";
                }

                //SumNManuOrders
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // SumNManuOrders counts this article as a line inside open type 21 documents,
                    // weighted by the header quantity; a remaining line quantity of 2 with
                    // QuantityProduction 5 adds 10.
                    sqltemp = sqltemp + "IIF((SELECT SUM((P.Quantity - P.QuantityDelivered) * QuantityProduction) AS Qty FROM tblDocs AS D INNER JOIN tblDocs_Details AS P ON D.IdDoc = P.IdDoc AND D.IdDocType = P.IdDocType AND D.IdCompany = P.IdCompany WHERE P.IdDocType=21 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") Is NULL,0,(SELECT SUM((P.Quantity - P.QuantityDelivered) * QuantityProduction) AS Qty FROM tblDocs AS D INNER JOIN tblDocs_Details AS P ON D.IdDoc = P.IdDoc AND D.IdDocType = P.IdDocType AND D.IdCompany = P.IdCompany WHERE P.IdDocType=21 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ")) AS SumNManuOrders";
                }
                else if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
                {
                    sqltemp = sqltemp + "(SELECT ISNULL(SUM((P.Quantity - P.QuantityDelivered) * QuantityProduction), 0) AS Qty FROM tblDocs AS D INNER JOIN tblDocs_Details AS P ON D.IdDoc = P.IdDoc AND D.IdDocType = P.IdDocType AND D.IdCompany = P.IdCompany WHERE P.IdDocType=21 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumNManuOrders";
                }
                else
                {
                    sqltemp = sqltemp + "(SELECT IFNULL(SUM((P.Quantity - P.QuantityDelivered) * QuantityProduction), 0) AS Qty FROM tblDocs AS D INNER JOIN tblDocs_Details AS P ON D.IdDoc = P.IdDoc AND D.IdDocType = P.IdDocType AND D.IdCompany = P.IdCompany WHERE P.IdDocType=21 AND P.IdArticle=A.ID AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0" + sqlPartWhere + ") AS SumNManuOrders";
                }
                //QUERY
                sqltemp = sqltemp + " From tblArticles AS A LEFT JOIN tblArticles_Types AS T ON A.ArticleType = T.ID";



                // A LEFT JOIN to the types table keeps articles without a type; a given sID
                // filters by exact id, and sWhere is then ignored.
                if (sID != "")
                {
                    sqltemp = sqltemp + " WHERE A.ID='" + EscapeSqlText(sID) + "'";
                }
                else if (sWhere != "")
                {
                    // sWhere may already start with WHERE after leading spaces and is then
                    // appended as is; otherwise " WHERE " is prefixed, so "ID LIKE 'A%'" becomes "
                    // WHERE ID LIKE 'A%'".
                    if (sWhere.TrimStart(" ".ToCharArray()).Substring(0, 5).ToUpper() == "WHERE")
                    {
                        sqltemp = sqltemp + " " + sWhere;
                    }
                    else
                    {
                        sqltemp = sqltemp + " WHERE " + sWhere;
                    }
                }
                // LIMIT is the MySQL and MariaDB counterpart of the TOP clause added after SELECT.
                if (iMaxRecords > -1)
                {
                    switch (mDatabaseType)
                    {
                        case DataHandler.SupportedDatabases.MySql:
                        case DataHandler.SupportedDatabases.MariaDB:
                            sqltemp = sqltemp + " LIMIT " + iMaxRecords.ToString();
                            break;
                    }
                }

                DataSet myDataSet = new DataSet();
                // This adapter is created on _conDb with no transaction argument, unlike Query and
                // CashBoxArticles.
                IDataAdapter conDbAdapter = SDDBConnection.GetAdapter(_conDb, sqltemp);
                // The longer adapter timeout of 120 gives the many correlated subqueries room to
                // finish.
                SDDBConnection.SetAdapterTimeout(conDbAdapter, 120);
                conDbAdapter.Fill(myDataSet);
                // The table is copied out of the DataSet before the DataSet is disposed, so the
                // result stands on its own.
                dtResult = myDataSet.Tables[0].Copy();
                myDataSet.Dispose();

                // Calculate
                DataColumn dcTemp = new DataColumn("DispStock", System.Type.GetType("System.Double"));
                // DataTable evaluates this expression per row; stock 100, orders 30, purchase
                // orders 20, production 10 and component use 5 give 95.
                dcTemp.Expression = "SumStock - SumOrders + SumPOrders + SumManuOrders - SumNManuOrders";
                dcTemp.Caption = "DispStock";
                dtResult.Columns.Add(dcTemp);

                dcTemp = new DataColumn("DispMinimumStock", System.Type.GetType("System.Double"));
                // Same balance minus MinimumStock; with the numbers above and a minimum of 40 the
                // column shows 55, and a negative value means availability below minimum.
                dcTemp.Expression = "SumStock - SumOrders + SumPOrders + SumManuOrders - SumNManuOrders - MinimumStock";
                dcTemp.Caption = "DispMinimumStock";
                dtResult.Columns.Add(dcTemp);
            }
            catch (Exception ex)
            {
                // On error the result stays null.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
            return dtResult;
        }

        /// <summary>
        /// Returns a Table of all dispo details
        /// </summary>
        public DataTable DispoDetailTable(string idCompany)
        {
            // Uses the ID of the loaded record; ID.ToString() fails when ID is null.
            return DispoDetailTable(ID.ToString(), idCompany);
        }

        /// <summary>
        /// Lists every open document movement for one article in date order with a running
        /// availability balance that starts from current stock.
        /// </summary>
        public DataTable DispoDetailTable(string sID, string idCompany)
        {
            DataTable dtResult = null;
            try
            {
                DataTable dt1 = null;
                string sqltemp = "";
                string sqlPartWhere = "";
                string sqlPartSelect = "";

                // The balance starts from the stock of all stock rooms for the company, or of all
                // companies when idCompany is empty; StockQuantity reports 0 for articles without
                // stock keeping.
                double dStock = DataHandler.CDouble(StockQuantity(sID, "", idCompany, ""));
                double dZwi = dStock;

                // The minimum stock is read by its own query for sID, because sID need not be the
                // loaded record; an empty value counts as 0.
                string sMinimumStock = GetSingleValueFromArticle(sID, "MinimumStock");
                if (sMinimumStock == "")
                {
                    sMinimumStock = "0";
                }
                double dAmt = DataHandler.CDouble(sMinimumStock);
                // UsedDate picks between DeliveryDate and DocDate through the null helper and is
                // the sort key for the running balance.
                sqlPartSelect = DataHandler.IsNullCondition("D.DeliveryDate", " D.DocDate", mDatabaseType) + " AS UsedDate,";

                if (idCompany != "")
                {
                    sqlPartWhere = " AND D.IdCompany=" + SqlInteger(idCompany);
                }

                // Order
                sqltemp = "SELECT D.IdCompany, D.IdDocType, D.IdDoc, D.DocDate, D.DeliveryDate, 'Abgang in Auftrag' AS Description, P.PosNr, P.Line, ";
                sqltemp = sqltemp + sqlPartSelect;
                // Open type 15 lines are negated with * -1.00 so they lower the balance; a NULL
                // QuantityDelivered counts as 0 in both the amount and the filter.
                sqltemp = sqltemp + "P.DescriptionLine1, P.DescriptionLine2, (SELECT CompanyName1 From tblDocs_Recipients AS R WHERE R.IdDoc=D.IdDoc AND R.IdCompany=D.IdCompany AND R.IdDocType=D.IdDocType) AS CompanyName1,(SELECT DocText FROM tblDocs_Types WHERE ID=D.IdDocType) AS DocText,(P.Quantity - " + DataHandler.IsNullCondition("P.QuantityDelivered", "0", mDatabaseType) + ")  * -1.00 AS Quantity FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=15 AND P.IdArticle='" + EscapeSqlText(sID) + "' AND P.Quantity > " + DataHandler.IsNullCondition("P.QuantityDelivered", "0", mDatabaseType) + " AND D.CompletelyProcessed=0" + sqlPartWhere;
                DataSet dsdt1 = new DataSet();
                IDataAdapter sqlAdapter = SDDBConnection.GetAdapter(_conDb, sqltemp);
                sqlAdapter.Fill(dsdt1);
                dt1 = dsdt1.Tables[0].Copy();
                dsdt1.Dispose();

                // PurchaseOrder
                DataTable dt2 = null;
                // Open type 50 lines keep their positive remaining quantity, so they raise the
                // balance.
                sqltemp = "SELECT D.IdCompany, D.IdDocType, D.IdDoc, D.DocDate, D.DeliveryDate, 'Zugang aus Bestellung' AS Description, P.PosNr, P.Line, ";
                sqltemp = sqltemp + sqlPartSelect;
                sqltemp = sqltemp + "P.DescriptionLine1, P.DescriptionLine2, (SELECT CompanyName1 From tblDocs_Recipients AS R WHERE R.IdDoc=D.IdDoc AND R.IdCompany=D.IdCompany AND R.IdDocType=D.IdDocType) AS CompanyName1,(SELECT DocText FROM tblDocs_Types WHERE ID=D.IdDocType) AS DocText,P.Quantity - " + DataHandler.IsNullCondition("P.QuantityDelivered", "0", mDatabaseType) + " AS Quantity FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=50 AND P.IdArticle='" + EscapeSqlText(sID) + "' AND P.Quantity > " + DataHandler.IsNullCondition("P.QuantityDelivered", "0", mDatabaseType) + " AND D.CompletelyProcessed=0" + sqlPartWhere;
                sqlAdapter = SDDBConnection.GetAdapter(_conDb, sqltemp);
                dsdt1 = new DataSet();
                sqlAdapter.Fill(dsdt1);
                dt2 = dsdt1.Tables[0].Copy();
                dsdt1.Dispose();
                // ImportRow relies on each query selecting the same column names in the same order
                // as the first one.
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    dt1.ImportRow(dt2.Rows[i]);
                }

                // ProdOrders
                string sqlManuOrders = "SELECT D.IdCompany, D.IdDocType, D.IdDoc, D.DocDate, D.DeliveryDate, 'Zugang aus Fertigungsauftrag' AS Description, '' AS PosNr, 1 AS Line, ";
                sqlManuOrders = sqlManuOrders + sqlPartSelect;
                // Header rows of open type 21 documents producing this article add their full
                // QuantityProduction; PosNr is empty and Line is 1 because no document line is
                // involved.
                sqlManuOrders = sqlManuOrders + "A.DescriptionLine1, A.DescriptionLine2, (SELECT CompanyName1 From tblDocs_Recipients AS R WHERE R.IdDoc=D.IdDoc AND R.IdCompany=D.IdCompany AND R.IdDocType=D.IdDocType) AS CompanyName1,(SELECT DocText FROM tblDocs_Types WHERE ID=D.IdDocType) AS DocText,D.QuantityProduction AS Quantity FROM tblDocs D INNER JOIN tblArticles A ON D.IdArticleProduction = A.ID WHERE D.IdDocType=21 AND D.IdArticleProduction='" + EscapeSqlText(sID) + "' AND D.CompletelyProcessed=0" + sqlPartWhere;

                dsdt1 = new DataSet();
                sqlAdapter = SDDBConnection.GetAdapter(_conDb, sqlManuOrders);
                sqlAdapter.Fill(dsdt1);
                DataTable dt3 = dsdt1.Tables[0].Copy();
                dsdt1.Dispose();
                for (int i2 = 0; i2 < dt3.Rows.Count; i2++)
                {
                    dt1.ImportRow(dt3.Rows[i2]);
                }

                // ProdOrders N
                sqlManuOrders = "SELECT D.IdCompany, D.IdDocType, D.IdDoc, D.DocDate, D.DeliveryDate, 'Abgang in Fertigung' AS Description, P.PosNr, P.Line, ";
                sqlManuOrders = sqlManuOrders + sqlPartSelect;
                // Type 21 lines using this article as a component lower the balance by remaining
                // quantity times the header QuantityProduction; 2 remaining with production 5
                // gives -10.
                sqlManuOrders = sqlManuOrders + "P.DescriptionLine1, P.DescriptionLine2, (SELECT CompanyName1 From tblDocs_Recipients AS R WHERE R.IdDoc=D.IdDoc AND R.IdCompany=D.IdCompany AND R.IdDocType=D.IdDocType) AS CompanyName1,(SELECT DocText FROM tblDocs_Types WHERE ID=D.IdDocType) AS DocText,((P.Quantity - " + DataHandler.IsNullCondition("P.QuantityDelivered", "0", mDatabaseType) + ") * D.QuantityProduction) * -1.00 AS Quantity FROM tblDocs AS D INNER JOIN tblDocs_Details AS P ON D.IdDoc = P.IdDoc AND D.IdDocType = P.IdDocType AND D.IdCompany = P.IdCompany WHERE P.IdDocType=21 AND P.IdArticle='" + EscapeSqlText(sID) + "' AND P.Quantity > " + DataHandler.IsNullCondition("P.QuantityDelivered", "0", mDatabaseType) + " AND D.CompletelyProcessed=0" + sqlPartWhere;
                dsdt1 = new DataSet();
                sqlAdapter = SDDBConnection.GetAdapter(_conDb, sqlManuOrders);
                sqlAdapter.Fill(dsdt1);
                DataTable dt4 = dsdt1.Tables[0].Copy();
                dsdt1.Dispose();
                for (int i3 = 0; i3 < dt4.Rows.Count; i3++)
                {
                    dt1.ImportRow(dt4.Rows[i3]);
                }


                // Neue Tabelle erstellen
                dtResult = dt1.Clone();
                // Clone copies only the schema, so dtResult starts empty before the two balance
                // columns are added.
                DataColumn dcTemp = new DataColumn("DispStock", System.Type.GetType("System.Double"));
                dcTemp.Caption = "DispStock";
                dtResult.Columns.Add(dcTemp);
                dcTemp = new DataColumn("DispMinimumStock", System.Type.GetType("System.Double"));
                dcTemp.Caption = "DispMinimumStock";
                dtResult.Columns.Add(dcTemp);

                // Bearbeiten
                DataRow[] drTemp = dt1.Select("", "UsedDate ASC");
                // Rows are processed in UsedDate order; with stock 20 and minimum 5, an order of
                // -8 then a purchase of +10 give DispStock 12 and 22 and DispMinimumStock 7 and
                // 17.
                for (int i4 = 0; i4 < drTemp.Length; i4++)
                {
                    dtResult.ImportRow(drTemp[i4]);
                    dZwi = dZwi + DataHandler.CDouble(drTemp[i4]["Quantity"]);
                    // Indexing with i4 works because each pass imports exactly one row into the
                    // initially empty table.
                    dtResult.Rows[i4]["DispStock"] = dZwi;
                    dtResult.Rows[i4]["DispMinimumStock"] = dZwi - dAmt;
                }
            }
            catch (Exception ex)
            {
                // A failure leaves dtResult null, or holding the schema and rows imported so far
                // when it happens inside the loop.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
            return dtResult;
        }

        /// <summary>
        /// Calc Salesprice
        /// </summary>
        public double CalcSalesPrice(int priceFormula, float defaultMulti1, float defaultMulti2)
        {
            // Hands the stored list, purchase and fixed prices with the record's two multipliers
            // and the caller's default multipliers to Routines.ArticleCalcSalesPrice, which
            // chooses by priceFormula.
            return Routines.ArticleCalcSalesPrice(DataHandler.CDouble(ListPrice), DataHandler.CDouble(PurchasePrice), DataHandler.CDouble(SalesPriceFixed), priceFormula, DataHandler.CFloat(SalesPriceMulti1), DataHandler.CFloat(SalesPriceMulti2), defaultMulti1, defaultMulti2);
        }

        /// <summary>
        /// Builds a sales price on a cost base in fixed order: administration and distribution,
        /// profit, a further percentage with fixed expenses, then gross-ups for discount,
        /// commission and AdditionalRebat.
        /// </summary>
        public double CalcSalesPrice(double manufacturingCosting, double merchandiseArticles)
        {
            try
            {
                double dblSubTotal = 0;
                // Administration and distribution are both taken on the plain manufacturing
                // costing, not on each other.
                double d2 = Routines.CalcDiscountSupplement(manufacturingCosting, DataHandler.CFloat(AdministrationPc));
                double d3 = Routines.CalcDiscountSupplement(manufacturingCosting, DataHandler.CFloat(DistributionPc));
                dblSubTotal = dblSubTotal + manufacturingCosting + d2 + d3;
                // Profit is taken on the subtotal that already holds administration and
                // distribution.
                d2 = Routines.CalcDiscountSupplement(dblSubTotal, DataHandler.CFloat(ProfitPc));
                dblSubTotal += d2;
                d2 = Routines.CalcDiscountSupplement(dblSubTotal, DataHandler.CFloat(AdditionalExpense4Pc));
                // The AdditionalExpense4Pc supplement is computed before the fixed expenses 1 to 3
                // are added, so those fixed amounts carry no percentage.
                dblSubTotal = dblSubTotal + DataHandler.CDouble(AdditionalExpense1) + DataHandler.CDouble(AdditionalExpense2) + DataHandler.CDouble(AdditionalExpense3) + d2;
                // Discount is grossed up so that taking it off returns the subtotal: subtotal 90
                // with 10 gives 10 * 90 / 90 = 10 and a price of 100; a percentage of 100 divides
                // by zero, which for double gives Infinity rather than an exception.
                d2 = DataHandler.CDouble(DiscountPc) * (dblSubTotal / (100.0 - DataHandler.CDouble(DiscountPc)));
                // Commission is grossed up from the same subtotal as the discount, so the two do
                // not compound on each other.
                d3 = DataHandler.CDouble(CommissionPc) * (dblSubTotal / (100.0 - DataHandler.CDouble(CommissionPc)));
                dblSubTotal = dblSubTotal + d2 + d3;
                // AdditionalRebat is grossed up last, on the total that already includes discount
                // and commission.
                d2 = DataHandler.CDouble(AdditionalRebat) * (dblSubTotal / (100.0 - DataHandler.CDouble(AdditionalRebat)));
                dblSubTotal = dblSubTotal + d2;
                return dblSubTotal;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }

        }

        public double CalcSalesPrice()
        {
            // The no-argument form still adds SurchargeIncludingAssemblies through the
            // zero-surcharge fallback inside the overload it calls.
            return CalcSalesPrice(false);
        }
        /// <summary>
        /// Price is the rebated purchase price plus a SalesPriceMulti1 percentage plus a surcharge.
        /// </summary>
        public double CalcSalesPrice(bool bIncludeSurcharge)
        {
            try
            {
                double dblResult = 0;
                //  USE SALES FORMULA
                double dblSalesFormulaM1 = DataHandler.CDouble(SalesPriceMulti1);
                double dblSurcharge = 0;
                double rebatSalesAmt = 0;
                double dblPurchase = 0;
                double dblPriceAfterRebat = 0;
                double dblSalesFormulaSurcharge = 0;

                // The sales rebate group is consulted only when one is set; a failed read leaves
                // the rebate at 0.
                if (SalesRebatGroup.ToString() != "")
                {
                    if (RebatGroups.Read(RebatGroups.TypeSales, SalesRebatGroup.ToString(), enuExHandling.IgnoreException))
                    {
                        rebatSalesAmt = DataHandler.CDouble(RebatGroups.Amount);
                    }
                }
                // Reads the stored PurchasePrice field, not the property, which for assemblies
                // returns calculated costing; a stored 0 falls back to ListPrice.
                if (DataHandler.CDouble(FieldValGet("PurchasePrice")) != 0)
                {
                    dblPurchase = DataHandler.CDouble(FieldValGet("PurchasePrice"));
                }
                else
                {
                    dblPurchase = DataHandler.CDouble(ListPrice);
                }
                if (rebatSalesAmt == 0)
                {
                    dblPriceAfterRebat = DataHandler.CDouble(dblPurchase);
                }
                else
                {
                    // With purchase 80 and a group rebate of 25, 80 minus 80 * 25 / 100 leaves 60.
                    dblPriceAfterRebat = DataHandler.CDouble(dblPurchase) - DataHandler.CDouble(dblPurchase) * rebatSalesAmt / 100;
                }
                // SalesPriceMulti1 acts as a percentage on the rebated price; 60 with 50 adds 30.
                if (dblSalesFormulaM1 != 0)
                {
                    dblSalesFormulaSurcharge = dblPriceAfterRebat * dblSalesFormulaM1 / 100;
                }

                //Surcharge
                if (bIncludeSurcharge)
                {
                    // With a surcharge id the formula stored in constant ARTSURCHARGE under that
                    // id is evaluated; with none the assembly or purchase surcharge is used.
                    if (IdSalesSurcharge.ToString() != "")
                    {
                        if (Constants.Read("ARTSURCHARGE", Convert.ToInt32(IdSalesSurcharge), enuExHandling.IgnoreException))
                        {
                            // Quantity and price unit come from SalesPriceUnit, the list and sales
                            // price slots receive the chosen purchase base, and the purchase slot
                            // receives the raw stored field.
                            dblSurcharge = Surcharge(DataHandler.CString(Constants.Details), DataHandler.CFloat(SalesPriceUnit), DataHandler.CDouble(dblPurchase), DataHandler.CDouble(FieldValGet("PurchasePrice")), DataHandler.CDouble(dblPurchase), (uint)DataHandler.CInt(SalesPriceUnit), DataHandler.CFloat(MaterialWeightKg), 0, DataHandler.CDouble(LengthMM), DataHandler.CDouble(WidthMM), DataHandler.CDouble(HeightMM), DataHandler.CInt(IdMaterial));
                        }
                    }
                    else
                    {
                        dblSurcharge = SurchargeIncludingAssemblies;
                    }
                }
                // Because dblSurcharge starts at 0, this fallback also runs when bIncludeSurcharge
                // is false or the formula evaluates to 0.
                if (dblSurcharge == 0)
                {
                    dblSurcharge = SurchargeIncludingAssemblies;
                }
                // With the numbers above and no surcharge the result is 60 + 30 = 90.
                dblResult = dblPriceAfterRebat + dblSalesFormulaSurcharge + dblSurcharge;
                return dblResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        public double CalcPurchasePrice()
        {
            // Without surcharge the result is rebated ListPrice plus AdditionalPurchaseCosts and
            // PurchaseFreight.
            return CalcPurchasePrice(false);
        }
        /// <summary>
        /// Starts from ListPrice, applies up to three rebates one after another, then adds an
        /// optional formula surcharge, additional purchase costs and freight.
        /// </summary>
        public double CalcPurchasePrice(bool bIncludeSurcharge)
        {
            try
            {
                double dblResult = 0;
                double dblPurchaseSurcharge = 0;
                double dblTemp = 0;
                // The base is ListPrice; PurchasePrice plays no part in this calculation.
                double dblSingleSave = DataHandler.CDouble(FieldValGet("ListPrice"));
                double dblRebat = 0;
                // PurchaseRebat2 and PurchaseRebat3 are applied afterwards to the already reduced
                // price, so rebates compound.
                double dblRebat1 = (double)DataHandler.CNum(FieldValGet("PurchaseRebat2"));
                double dblRebat2 = (double)DataHandler.CNum(FieldValGet("PurchaseRebat3"));
                //If not defined use purchase rebat
                if (PurchaseRebatGroup.ToString() == "")
                {
                    // Without a rebate group the record's own PurchaseRebat field is used.
                    dblRebat = (double)DataHandler.CNum(FieldValGet("PurchaseRebat"));
                }
                else
                {
                    // With a group set but not readable the rebate stays 0; the record's
                    // PurchaseRebat field is not used as a fallback.
                    if (RebatGroups.Read(RebatGroups.TypePurchase, PurchaseRebatGroup.ToString(), enuExHandling.IgnoreException))
                    {
                        dblRebat = (double)DataHandler.CNum(RebatGroups.Amount);
                    }

                }
                // Wenn kein Rabatt gefunden wurde, Preis gleich Einkaufspreis, ansonsten EK-Preis minus Rabatt
                if (dblRebat == 0)
                {
                    dblResult = DataHandler.CDouble(dblSingleSave);
                }
                else
                {
                    // List price 100 with rebate 10 gives 100 minus 10 = 90.
                    dblResult = DataHandler.CDouble(dblSingleSave) - DataHandler.CDouble(dblSingleSave) * dblRebat / 100;
                }
                if (dblRebat1 != 0)
                {
                    // A second rebate of 5 on 90 gives 85.5, not 85, since it is taken on the
                    // reduced price.
                    dblResult = DataHandler.CDouble(dblResult) - DataHandler.CDouble(dblResult) * dblRebat1 / 100;
                }
                if (dblRebat2 != 0)
                {
                    // The third rebate is taken on the result of the second.
                    dblResult = DataHandler.CDouble(dblResult) - DataHandler.CDouble(dblResult) * dblRebat2 / 100;
                }


                //Surcharge
                if (bIncludeSurcharge)
                {
                    // The formula surcharge is added only on request and only with a surcharge id;
                    // unlike the sales price there is no assembly fallback.
                    if (IdPurchaseSurcharge.ToString() != "")
                    {
                        if (Constants.Read("ARTSURCHARGE", Convert.ToInt32(IdPurchaseSurcharge), enuExHandling.IgnoreException))
                        {
                            // All three price slots receive ListPrice, and quantity and price unit
                            // come from PurchasePriceUnit.
                            dblPurchaseSurcharge = Surcharge(DataHandler.CString(Constants.Details), DataHandler.CFloat(PurchasePriceUnit), DataHandler.CDouble(dblSingleSave), DataHandler.CDouble(dblSingleSave), DataHandler.CDouble(dblSingleSave), (uint)DataHandler.CInt(PurchasePriceUnit), DataHandler.CFloat(MaterialWeightKg), 0, DataHandler.CDouble(LengthMM), DataHandler.CDouble(WidthMM), DataHandler.CDouble(HeightMM), DataHandler.CInt(IdMaterial));
                        }
                    }
                }
                // Continuing the example, 85.5 plus costs 2 and freight 3 gives 90.5.
                dblTemp = dblResult + dblPurchaseSurcharge + DataHandler.CDouble(FieldValGet("AdditionalPurchaseCosts")) + DataHandler.CDouble(FieldValGet("PurchaseFreight"));
                return dblTemp;
            }

            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        public override bool Delete(bool dialog)
        {
            // Deletion needs MENU_A3, while Add and Copy need MENU_A1 and Edit needs MENU_A2.
            CheckPermission("MENU_A3");
            return base.Delete(dialog);
        }

        /// <summary>
        /// Opens the record in edit mode
        /// </summary>
        public override void Edit()
        {
            // The permission check runs before the base switches into edit mode.
            CheckPermission("MENU_A2");
            base.Edit();

        }

        /// <summary>
        /// Returns the stock quantity that is already assigned in documents, manuorders or production orders/article assemblies
        /// </summary>
        public float AllocatedStock(string idCompany)
        {
            // Purchase-side quantities are not subtracted in this form.
            return AllocatedStock(idCompany, false);

        }

        /// <summary>
        /// Returns the stock quantity that is already assigned in documents, manuorders or production orders/article assemblies
        /// </summary>
        /// <param name="includePurchase">Include already ordered stock</param>
        public float AllocatedStock(string idCompany, bool includePurchase)
        {
            // Adds open outgoing quantities from several document types for the loaded ID and,
            // when asked, subtracts open incoming quantities; each query is optionally limited to
            // one company.
            float fResult = 0;
            try
            {
                // The loaded ID is escaped once and reused in every query.
                string sIdArticle = EscapeSqlText(Convert.ToString(ID));
                // Other articles
                string sql = "SELECT SUM(Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=15 AND IdArticle='" + sIdArticle + "' AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0";
                // An empty idCompany means all companies; a non-numeric one makes SqlInteger
                // throw, which the catch turns into 0.
                if (idCompany != "")
                {
                    sql = sql + " AND D.IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sql;
                // The first query sets the result, and the following ones add to or subtract from
                // it.
                fResult = DataHandler.CFloat(Command.ExecuteScalar());

                // Delivery notes
                sql = "SELECT SUM(Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=25 AND IdArticle='" + sIdArticle + "' AND D.CompletelyProcessed=0";
                if (idCompany != "")
                {
                    sql = sql + " AND D.IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sql;
                // Type 25 lines are summed without the Quantity > QuantityDelivered filter that
                // the type 15 query uses.
                fResult = fResult + DataHandler.CFloat(Command.ExecuteScalar());

                // Articles in prodution orders
                sql = "SELECT SUM((P.Quantity - P.QuantityDelivered) * L.TotalQuantity) AS Qty FROM (tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc)  INNER JOIN tblCalculations_Details L ON L.IdCompany=P.SourceIdCompany AND L.IdDocType= P.SourceIdDocType AND L.IdDoc=P.SourceIdDoc WHERE P.IdDocType=21 AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0 AND L.PosType='A' AND L.IdArticle='" + sIdArticle + "'";
                if (idCompany != "")
                {
                    sql = sql + " AND D.IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sql;
                // Components inside open type 21 lines come from tblCalculations_Details matched
                // through the line's Source keys with PosType 'A'; 3 remaining times a
                // TotalQuantity of 4 adds 12.
                fResult = fResult + DataHandler.CFloat(Command.ExecuteScalar());

                // Production orders
                sql = "SELECT SUM((P.Quantity - P.QuantityDelivered) * D.QuantityProduction) AS Qty FROM tblDocs AS D INNER JOIN tblDocs_Details AS P ON D.IdDoc = P.IdDoc AND D.IdDocType = P.IdDocType AND D.IdCompany = P.IdCompany WHERE P.IdDocType=21 AND P.IdArticle='" + sIdArticle + "' AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0 AND P.PosType='A'";
                if (idCompany != "")
                {
                    sql = sql + " AND D.IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sql;
                // Adds type 21 lines whose own article is this one with PosType 'A', weighted by
                // the header QuantityProduction.
                fResult = fResult + DataHandler.CFloat(Command.ExecuteScalar());

                // Open type 50 and type 57 quantities are subtracted, so 15 allocated with 6 on
                // order gives 9 and the result can turn negative.
                if (includePurchase)
                {
                    // Purchase orders
                    sql = "SELECT SUM(Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=50 AND IdArticle='" + sIdArticle + "' AND D.CompletelyProcessed=0";
                    if (idCompany != "")
                    {
                        sql = sql + " AND D.IdCompany=" + SqlInteger(idCompany);
                    }
                    Command.CommandText = sql;
                    fResult = fResult - DataHandler.CFloat(Command.ExecuteScalar());

                    // Delivery documents
                    sql = "SELECT SUM(Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType=57 AND IdArticle='" + sIdArticle + "' AND D.CompletelyProcessed=0";
                    if (idCompany != "")
                    {
                        sql = sql + " AND D.IdCompany=" + SqlInteger(idCompany);
                    }
                    Command.CommandText = sql;
                    fResult = fResult - DataHandler.CFloat(Command.ExecuteScalar());
                }
                // Float result; each scalar passes through DataHandler.CFloat before it is added.
                return fResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Gets or sets the customs tariff number
        /// </summary>
        public object CustomsTariffNumber { get { return FieldValGet("CustomsTariffNumber"); } set { FieldValSet("CustomsTariffNumber", value); } }
        /// <summary>
        /// Gets or sets the article id
        /// </summary>
        /// <returns>ArticleId</returns>
        public object ID { get { return FieldValGet("ID"); } set { FieldValSet("ID", value); } }
        /// <summary>
        /// Gets or sets the id article category
        /// </summary>
        public object IdCategory { get { return FieldValGet("IdCategory"); } set { FieldValSet("IdCategory", value); } }
        /// <summary>
        /// Obsoleted !! No longer used !! Gets or sets the Volume
        /// </summary>
        public object Volume { get { return FieldValGet("Volume"); } set { FieldValSet("Volume", value); } }
        /// <summary>
        /// Gets or sets the id vat
        /// </summary>
        public object IdVAT { get { return FieldValGet("IdVAT"); } set { FieldValSet("IdVAT", value); } }
        /// <summary>
        /// Gets or sets the id purchase account
        /// </summary>
        public object IdPurchaseAccount { get { return FieldValGet("IdPurchaseAccount"); } set { FieldValSet("IdPurchaseAccount", value); } }
        /// <summary>
        /// Gets or sets the id sales account
        /// </summary>
        public object IdSalesAccount { get { return FieldValGet("IdSalesAccount"); } set { FieldValSet("IdSalesAccount", value); } }
        /// <summary>
        /// Gets or sets the id stock room
        /// </summary>
        public object IdStockRoom { get { return FieldValGet("IdStockRoom"); } set { FieldValSet("IdStockRoom", value); } }
        /// <summary>
        /// Gets or sets the id supplier 1
        /// </summary>
        public object IdSupplier1 { get { return FieldValGet("IdSupplier1"); } set { FieldValSet("IdSupplier1", value); } }
        /// <summary>
        /// Gets or sets the article type
        /// </summary>
        public object ArticleType { get { return FieldValGet("ArticleType"); } set { FieldValSet("ArticleType", value); } }
        /// <summary>
        /// Gets or sets the manufacturer barcode
        /// </summary>
        public object EAN { get { return FieldValGet("EAN"); } set { FieldValSet("EAN", value); } }
        /// <summary>
        /// Gets or sets the custom barcode
        /// </summary>
        public object EAN2 { get { return FieldValGet("EAN2"); } set { FieldValSet("EAN2", value); } }
        /// <summary>
        /// Gets or sets the id material
        /// </summary>
        public object IdMaterial { get { return FieldValGet("IdMaterial"); } set { FieldValSet("IdMaterial", value); } }
        /// <summary>
        /// Gets or sets the last user
        /// </summary>
        public object LastUser { get { return FieldValGet("LastUser"); } set { FieldValSet("LastUser", value); } }
        /// <summary>
        /// Gets or sets the last update
        /// </summary>
        public object LastUpdated { get { return FieldValGet("LastUpdated"); } set { FieldValSet("LastUpdated", value); } }
        /// <summary>
        /// Checks if the article id is an miscellaneous article
        /// </summary>
        public bool IsMiscellaneousArticle(string IdArticle)
        {
            // True whenever "999999" appears anywhere in the id, so "A999999" and "9999990" match
            // while "99999" does not; a null id throws NullReferenceException.
            if (IdArticle.IndexOf("999999") == -1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gets or sets the article description line 1
        /// </summary>
        public object DescriptionLine1 { get { return FieldValGet("DescriptionLine1"); } set { FieldValSet("DescriptionLine1", value); } }
        /// <summary>
        /// Gets or sets KN8
        /// </summary>
        public object KN8 { get { return FieldValGet("KN8"); } set { FieldValSet("KN8", value); } }
        /// <summary>
        /// Gets or sets the article description line 2
        /// </summary>
        public object DescriptionLine2 { get { return FieldValGet("DescriptionLine2"); } set { FieldValSet("DescriptionLine2", value); } }
        public object DescriptionDetails { get { return FieldValGet("DescriptionDetails"); } set { FieldValSet("DescriptionDetails", value); } }
        public object Grouping { get { return FieldValGet("Grouping"); } set { FieldValSet("Grouping", value); } }
        public object GroupingSub { get { return FieldValGet("GroupingSub"); } set { FieldValSet("GroupingSub", value); } }
        public bool HasAssembly
        {
            // Goes through the Assembly getter, which rebinds to the loaded ID, and counts on
            // every access; the price members call this repeatedly.
            get { return Assembly.Count(ID.ToString()) > 0; }
        }
        public bool HasMeasures
        {
            // The Measures helper is not bound to an article, so the ID is passed to Count
            // explicitly.
            get { return Measures.Count(ID.ToString()) > 0; }
        }

        public bool IsLoanArticle
        {
            get
            {
                bool bIsLoanArticle = false;
                // True only when the article's type record can be read and its ArticleType
                // converts to 1; a missing type gives false.
                if (Types.Read(ArticleType.ToString(), enuExHandling.IgnoreException))
                {
                    if (DataHandler.CInt(Types.ArticleType) == 1)
                    {
                        bIsLoanArticle = true;
                    }
                }
                return bIsLoanArticle;
            }
        }

        public bool HasSerialnumbers
        {
            // The Serialnumbers getter rebinds the helper to the loaded ID before counting.
            get { return Serialnumbers.Count(ID.ToString()) > 0; }
        }
        public bool HasBulkPrices
        {
            // The BulkPrices getter rebinds the helper to the loaded ID before counting.
            get { return BulkPrices.Count(ID.ToString()) > 0; }
        }
        public object IdCountryOfOrigin { get { return FieldValGet("IdCountryOfOrigin"); } set { FieldValSet("IdCountryOfOrigin", value); } }
        public object IdPurchaseSurcharge { get { return FieldValGet("IdPurchaseSurcharge"); } set { FieldValSet("IdPurchaseSurcharge", value); } }
        public object IdSalesSurcharge { get { return FieldValGet("IdSalesSurcharge"); } set { FieldValSet("IdSalesSurcharge", value); } }
        public object ListPrice { get { return FieldValGet("ListPrice"); } set { FieldValSet("ListPrice", value); } }
        public object MaterialWeightKg { get { return FieldValGet("MaterialWeightKg"); } set { FieldValSet("MaterialWeightKg", value); } }
        public object Matchcode { get { return FieldValGet("Matchcode"); } set { FieldValSet("Matchcode", value); } }
        public object MerchandiseArticle { get { return FieldValGet("MerchandiseArticle"); } set { FieldValSet("MerchandiseArticle", value); } }
        public object NotForIntrastat { get { return FieldValGet("NotForIntrastat"); } set { FieldValSet("NotForIntrastat", value); } }
        public object IsObstructed { get { return FieldValGet("IsObstructed"); } set { FieldValSet("IsObstructed", value); } }
        public object IsSerialnumberable { get { return FieldValGet("IsSerialnumberable"); } set { FieldValSet("IsSerialnumberable", value); } }
        public object MustHaveStock { get { return FieldValGet("MustHaveStock"); } set { FieldValSet("MustHaveStock", value); } }
        public object MinutesForInstallation { get { return FieldValGet("MinutesForInstallation"); } set { FieldValSet("MinutesForInstallation", value); } }
        public object MinimumStock { get { return FieldValGet("MinimumStock"); } set { FieldValSet("MinimumStock", value); } }
        public object LengthMM { get { return FieldValGet("LengthMM"); } set { FieldValSet("LengthMM", value); } }
        public object WidthMM { get { return FieldValGet("WidthMM"); } set { FieldValSet("WidthMM", value); } }
        public object HeightMM { get { return FieldValGet("HeightMM"); } set { FieldValSet("HeightMM", value); } }
        public object NetWeightKg { get { return FieldValGet("NetWeightKg"); } set { FieldValSet("NetWeightKg", value); } }

        /// <summary>
        /// Returns the stock quantity that is already ordered in purchase and manufacturing orders
        /// </summary>
        public float OrderedStock(string idCompany)
        {
            // Sums open remaining quantities on type 21 and type 50 lines for the loaded ID;
            // company filtering and error handling follow AllocatedStock.
            float fResult = 0;
            try
            {
                string sql = "SELECT SUM(Quantity - QuantityDelivered) AS Qty FROM tblDocs_Details P INNER JOIN tblDocs D ON D.IdCompany=P.IdCompany AND D.IdDocType=P.IdDocType AND D.IdDoc=P.IdDoc WHERE P.IdDocType IN(21,50) AND IdArticle='" + EscapeSqlText(Convert.ToString(ID)) + "' AND P.Quantity > P.QuantityDelivered AND D.CompletelyProcessed=0";
                if (idCompany != "")
                {
                    sql = sql + " AND D.IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sql;
                fResult = DataHandler.CFloat(Command.ExecuteScalar());
                return fResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Gets or sets the purchase measure
        /// </summary>
        public object PurchaseMeasure { get { return FieldValGet("PurchaseMeasure"); } set { FieldValSet("PurchaseMeasure", value); } }
        /// <summary>
        /// Gets or sets the purchase freight
        /// </summary>
        public object PurchaseFreight { get { return FieldValGet("PurchaseFreight"); } set { FieldValSet("PurchaseFreight", value); } }
        /// <summary>
        /// Obsoleted !! No longer used !! Gets or sets the purchase packing unit
        /// </summary>
        public object PurchasePackingUnit { get { return FieldValGet("PurchasePackingUnit"); } set { FieldValSet("PurchasePackingUnit", value); } }
        /// <summary>
        /// Gets or sets the purchase price
        /// </summary>
        public object PurchasePrice
        {
            get
            {
                // For assemblies the getter returns the calculated costing, not the stored field,
                // so after setting a value reading it back can give a different number.
                if (HasAssembly)
                {
                    return ManufacturingCosting + MerchandiseArticles;
                }
                else
                {
                    return DataHandler.CDouble(FieldValGet("PurchasePrice"));
                }
            }
            set { FieldValSet("PurchasePrice", value); }
        }

        public double PurchasePriceIncludingAssemblies(bool includeMerchandiseArticles)
        {
            try
            {
                // Assemblies take their purchase price from the component helper, which receives
                // the merchandise switch.
                if (HasAssembly)
                {
                    return Assembly.PurchasePrice(includeMerchandiseArticles);
                }
                // A unit of 0 is treated as 1, so a price of 50 with unit 0 gives 50 and with unit
                // 10 gives 5.
                int dblP2 = Convert.ToInt32(PurchasePriceUnit);
                if (dblP2 == 0)
                {
                    dblP2 = 1;
                }
                // Since HasAssembly was false, the PurchasePrice property here returns the stored
                // field.
                return (Convert.ToDouble(PurchasePrice) / dblP2);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }


        }
        /// <summary>
        /// Searches both description lines for the text anywhere and orders the hits by how closely
        /// DescriptionLine1 matches.
        /// </summary>
        public DataTable Query(string DescriptionLineLike)
        {
            DataTable dt = null;
            try
            {
                // Only quotes are doubled; the text sits inside LIKE '%...%', so it matches as a
                // substring.
                string sLike = EscapeSqlText(DescriptionLineLike);
                string sql = "SELECT * FROM " + Tablename + " AS A ";
                //FILTER
                // Suchen nach DescrLike in Bschr 1 und 2
                sql = sql + " WHERE DescriptionLine1 LIKE '%" + sLike + "%' OR DescriptionLine2 LIKE '%" + sLike + "%'";
                // Orderstring
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        // Access ranks an exact DescriptionLine1 match 0, a prefix match 1 and
                        // everything else 2.
                        sql = sql + " ORDER BY IIF(A.DescriptionLine1 = '" + sLike + "',0,(IIF(A.DescriptionLine1 LIKE '" + sLike + "%',1,2)))";
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.SqlServerExpress:
                    case DataHandler.SupportedDatabases.MySql:
                        // CASE stops at the first match, so searching "bolt" ranks "bolt" 0, "bolt
                        // M6" 1, "a bolt set" 2 and "hex bolt" 3; MariaDB and other types get no
                        // ORDER BY.
                        sql = sql + " ORDER BY CASE WHEN A.DescriptionLine1 = '" + sLike + "' THEN 0 WHEN A.DescriptionLine1 LIKE '" + sLike + "%' THEN 1 WHEN A.DescriptionLine1 LIKE '%" + sLike + "' THEN 3 ELSE 2 END";
                        break;
                }
                DataSet dsp = new DataSet(Tablename);
                // This adapter runs inside the current Transaction.
                IDataAdapter sqlAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sql);
                sqlAdapter.Fill(dsp);
                // The table is copied out so the DataSet can be disposed; on error dt stays null.
                dt = dsp.Tables[0].Copy();
                dsp.Dispose();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
            return dt;

        }

        /// <summary>
        /// Returns the minutes
        /// </summary>
        public double MinutesIncludingAssemblies(bool onlyLoanArticles)
        {
            try
            {
                if (HasAssembly)
                {
                    // Assemblies sum installation minutes through the helper, which applies the
                    // loan filter itself.
                    return Assembly.TotalMinutes(onlyLoanArticles);
                }
                else
                {
                    if (onlyLoanArticles)
                    {
                        // With the loan filter a single article contributes its minutes only when
                        // IsLoanArticle is true, and 0 otherwise.
                        if (IsLoanArticle)
                        {
                            return Convert.ToDouble(MinutesForInstallation);
                        }
                        return 0;
                    }
                    return Convert.ToDouble(MinutesForInstallation);
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }
        /// <summary>
        /// Returns the surcharge based on the article and the assembly
        /// </summary>
        /// <returns>Surcharge value</returns>
        public double SurchargeIncludingAssemblies
        {
            get
            {
                // Assemblies take their surcharge from the component helper; for single articles
                // only the purchase surcharge id is used.
                if (HasAssembly)
                {
                    return Assembly.Surcharge;
                }
                else
                {
                    if (DataHandler.CString(IdPurchaseSurcharge) == "")
                    {
                        return 0;
                    }
                    else
                    {
                        // An id whose constant cannot be read counts as no surcharge.
                        if (!Constants.Read("ARTSURCHARGE", Convert.ToInt32(IdPurchaseSurcharge), enuExHandling.IgnoreException))
                        {
                            return 0;
                        }
                        else
                        {
                            // The eight-argument overload is used, so quantity is 1 and length,
                            // width, height and material id are 0.
                            return Surcharge(DataHandler.CString(Constants.Details), 1, DataHandler.CDouble(PurchasePrice), DataHandler.CDouble(PurchasePrice), DataHandler.CDouble(ListPrice), (uint)DataHandler.CInt(PurchasePriceUnit), DataHandler.CFloat(MaterialWeightKg), 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the article assembly as datatable
        /// </summary>
        public DataTable ResolveAssembly()
        {
            // Sub-assemblies appear as their own rows followed by their components.
            return ResolveAssembly(false);
        }

        /// <summary>
        /// Gets the article assembly as datatable
        /// </summary>
        public DataTable ResolveAssembly(bool onlyArticles)
        {
            // The schema is built before the HasAssembly check so callers always receive the same
            // columns, even for an article without components.
            DataTable dt = new DataTable();
            DataColumn newColumn = new DataColumn("Line", System.Type.GetType("System.Int32"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("PosNr", System.Type.GetType("System.String"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("IdArticle", System.Type.GetType("System.String"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("DescriptionLine1", System.Type.GetType("System.String"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("DescriptionLine2", System.Type.GetType("System.String"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("PurchaseMeasure", System.Type.GetType("System.String"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("PurchasePriceUnit", System.Type.GetType("System.Int32"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("ArticleType", System.Type.GetType("System.String"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("Quantity", System.Type.GetType("System.Double"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("TotalQuantity", System.Type.GetType("System.Double"));
            dt.Columns.Add(newColumn);
            newColumn = new DataColumn("MustHaveStock", System.Type.GetType("System.Boolean"));
            dt.Columns.Add(newColumn);

            if (!HasAssembly)
            {
                return dt;
            }
            try
            {
                // The line counter is passed by ref through the recursion, so every added row gets
                // the next number across all levels.
                int iStartLine = 1;
                DataTable dtTemp = Assembly.Query("", enuExHandling.ThrowException);
                for (int i = 0; i < dtTemp.Rows.Count; i++)
                {
                    // Top-level position numbers are 1, 2, 3 and their quantity and total quantity
                    // are both the component quantity.
                    AddArticleToAssembly(ref dt, ref iStartLine, dtTemp.Rows[i]["ArticleId"].ToString(), DataHandler.CDouble(dtTemp.Rows[i]["Quantity"]), DataHandler.CDouble(dtTemp.Rows[i]["Quantity"]), (i + 1).ToString(), onlyArticles);
                }

            }
            catch (Exception ex)
            {
                // A failure part-way returns the rows added so far instead of nothing.
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
            }
            return dt;
        }

        /// <summary>
        /// Adds the article datails to the assembly data table
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="line"></param>
        /// <param name="sIdArticle"></param>
        /// <param name="quantity"></param>
        /// <param name="totalQuantity"></param>
        /// <param name="posNr"></param>
        private void AddArticleToAssembly(ref DataTable dt, ref int line, string sIdArticle, double quantity, double totalQuantity, string posNr, bool onlyMaterial)
        {
            try
            {
                // A new instance per call keeps the caller's loaded record untouched during
                // recursion and reads on the same connection and transaction.
                Articles connArticle = new Articles(Connection, Transaction);
                // Read is told to throw, so an unknown component id aborts the whole resolve
                // through the rethrow below.
                if (connArticle.Read(sIdArticle, enuExHandling.ThrowException))
                {
                    if (connArticle.HasAssembly)
                    {
                        // With onlyMaterial the sub-assembly's own row is skipped, but its
                        // components are still listed.
                        if (!onlyMaterial)
                        {
                            //Add this article
                            DataRow dr = dt.NewRow();
                            dr["Line"] = line;
                            // "S" marks a row that has its own assembly, and "A" marks a plain
                            // article row.
                            dr["ArticleType"] = "S";
                            dr["DescriptionLine1"] = connArticle.DescriptionLine1.ToString();
                            dr["DescriptionLine2"] = connArticle.DescriptionLine2.ToString();
                            dr["PurchaseMeasure"] = connArticle.PurchaseMeasure.ToString();
                            dr["PurchasePriceUnit"] = DataHandler.CInt(connArticle.PurchasePriceUnit);
                            dr["IdArticle"] = connArticle.ID.ToString();
                            dr["PosNr"] = posNr;
                            dr["Quantity"] = quantity;
                            dr["TotalQuantity"] = totalQuantity;
                            dr["MustHaveStock"] = DataHandler.CBoolean(connArticle.MustHaveStock);
                            dt.Rows.Add(dr);
                            line = line + 1;
                        }
                        //Add assembly
                        DataTable dtAssembly = connArticle.Assembly.Query("", enuExHandling.ThrowException);
                        for (int i = 0; i < dtAssembly.Rows.Count; i++)
                        {
                            // Child totals multiply by the parent total, and position numbers
                            // extend with a dot: parent "2" with total 2 holding a component of 3
                            // gives "2.1" with Quantity 3 and TotalQuantity 6.
                            AddArticleToAssembly(ref dt, ref line, dtAssembly.Rows[i]["ArticleId"].ToString(), DataHandler.CDouble(dtAssembly.Rows[i]["Quantity"]), (DataHandler.CDouble(dtAssembly.Rows[i]["Quantity"]) * totalQuantity), posNr + "." + (i + 1).ToString(), onlyMaterial);
                        }
                    }
                    else
                    {
                        DataRow dr = dt.NewRow();
                        dr["Line"] = line;
                        dr["ArticleType"] = "A";
                        dr["DescriptionLine1"] = connArticle.DescriptionLine1.ToString();
                        dr["DescriptionLine2"] = connArticle.DescriptionLine2.ToString();
                        dr["PurchaseMeasure"] = connArticle.PurchaseMeasure.ToString();
                        dr["PurchasePriceUnit"] = DataHandler.CInt(connArticle.PurchasePriceUnit);
                        dr["IdArticle"] = connArticle.ID.ToString();
                        dr["PosNr"] = posNr;
                        dr["Quantity"] = quantity;
                        dr["TotalQuantity"] = totalQuantity;
                        dr["MustHaveStock"] = DataHandler.CBoolean(connArticle.MustHaveStock);
                        dt.Rows.Add(dr);
                        line = line + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown so the top-level caller decides what happens to the partial
                // table.
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
        }

        /// <summary>
        /// Returns all articles with single article group
        /// </summary>
        /// <param name="sIdArticleGroup"></param>
        public DataTable CashBoxArticles(string sIdArticleGroup)
        {
            // Defaults to no extra condition and ascending ID order.
            return CashBoxArticles(sIdArticleGroup, "", true);
        }

        public DataTable CashBoxArticles(string sIdArticleGroup, bool bOrderAsc)
        {
            return CashBoxArticles(sIdArticleGroup, "", bOrderAsc);
        }

        /// <summary>
        /// Returns all articles with single article group
        /// </summary>
        /// <param name="sIdArticleGroup">Article group</param>
        /// <param name="sWhere">Additional condition</param>
        public DataTable CashBoxArticles(string sIdArticleGroup, string sWhere)
        {
            return CashBoxArticles(sIdArticleGroup, sWhere, true);
        }

        public DataTable CashBoxArticles(string sIdArticleGroup, string sWhere, bool bOrderAsc)
        {
            try
            {
                string sql = "SELECT ID, DescriptionLine1 FROM " + Tablename;
                // Selects ID and DescriptionLine1 of articles in the group with MerchandiseArticle
                // true; the Grouping column name goes through EscapeSqlField for the dialect.
                sql = sql + " WHERE " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + "='" + EscapeSqlText(sIdArticleGroup) + "' AND MerchandiseArticle=" + DataHandler.CSqlBool(true, mDatabaseType);
                if (!string.IsNullOrEmpty(sWhere))
                {
                    // sWhere is appended after AND, so it must be a bare condition without WHERE.
                    sql = sql + " AND " + sWhere;
                }

                if (bOrderAsc)
                {
                    sql = sql + " ORDER BY ID ASC";
                }
                else
                {
                    sql = sql + " ORDER BY ID DESC";
                }
                DataSet myDataSet = new DataSet(Tablename);
                IDataAdapter conDbAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sql);
                conDbAdapter.Fill(myDataSet);
                // The DataSet's table is returned directly; on error null is returned.
                return myDataSet.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return null;
            }
        }

        /// <summary>
        /// Gets a table to display a matrix
        /// </summary>
        /// <param name="purchase">Purchase movement</param>
        public DataTable ArticlesUsedMatrix(bool purchase)
        {
            int year = DateTime.Now.Year;
            // Covers the current year and the two before it, so three year columns.
            return ArticlesUsedMatrix(purchase, false, year - 2, year);
        }

        /// <summary>
        /// Gets a table to display a matrix
        /// </summary>
        /// <param name="purchase">Purchase movement</param>
        /// <param name="useDocs">Use documents</param>
        public DataTable ArticlesUsedMatrix(bool purchase, bool useDocs)
        {
            int year = DateTime.Now.Year;
            return ArticlesUsedMatrix(purchase, useDocs, year - 2, year);
        }

        /// <summary>
        /// Gets a table to display a matrix
        /// </summary>
        /// <param name="purchase">Purchase movement</param>
        /// <param name="useDocs">Use documents</param>
        /// <param name="yearFrom">Movements from</param>
        /// <param name="yearTo">Movements to</param>
        public DataTable ArticlesUsedMatrix(bool purchase, bool useDocs, int yearFrom, int yearTo)
        {
            try
            {
                string sql = "";
                string sqlWhere = "";
                string sqlMultiplier = "";
                // Document mode sums type 59 lines for purchase and types 30, 35 and 45 otherwise;
                // type 35 quantities are negated.
                if (useDocs)
                {
                    if (purchase)
                    {
                        sqlWhere = " AND D.IdDocType IN (59) ";
                    }
                    else
                    {
                        sqlWhere = " AND D.IdDocType IN (30, 35, 45) ";
                    }

                    switch (mDatabaseType)
                    {
                        case DataHandler.SupportedDatabases.MSAccess:
                            sqlMultiplier = " Quantity * IIF(D.IdDocType = 35,-1,1)";
                            break;
                        default:
                            sqlMultiplier = " Quantity * CASE WHEN D.IdDocType = 35 THEN -1 ELSE 1 END";
                            break;
                    }

                    // Groups document lines by year and month of DocDate for the loaded ID within
                    // the inclusive year range.
                    sql = "SELECT YEAR(DocDate) AS MovementYear, MONTH(DocDate) AS MovementMonth, SUM(" + sqlMultiplier + ") AS MovementSum FROM tblDocs AS D INNER JOIN tblDocs_Details AS P ON D.IdCompany = P.IdCompany AND D.IdDocType = P.IdDocType AND D.IdDoc = P.IdDoc WHERE (IdArticle = '" + EscapeSqlText(Convert.ToString(ID)) + "') AND (YEAR(DocDate) >= " + yearFrom.ToString() + ") AND (YEAR(DocDate) <= " + yearTo.ToString() + ") " + sqlWhere + " GROUP BY YEAR(DocDate), MONTH(DocDate) ";
                }
                else
                {
                    // Movement mode reads tblArticles_Movements filtered by the IsPurchase flag,
                    // grouped the same way.
                    sql = "SELECT YEAR(DateOfMovement) AS MovementYear, MONTH(DateOfMovement) AS MovementMonth, SUM(Quantity) AS MovementSum FROM tblArticles_Movements WHERE (IdArticle = '" + EscapeSqlText(Convert.ToString(ID)) + "') AND IsPurchase=" + DataHandler.CSqlBool(purchase, mDatabaseType) + " AND (YEAR(DateOfMovement) >= " + yearFrom.ToString() + ") AND (YEAR(DateOfMovement) <= " + yearTo.ToString() + ") GROUP BY YEAR(DateOfMovement), MONTH(DateOfMovement) ";
                }

                DataSet ds = new DataSet(Tablename);
                IDataAdapter conDbAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sql);
                conDbAdapter.Fill(ds);
                DataTable dt = new DataTable("Records");

                //Columns anlegen
                dt.Columns.Add(new DataColumn("Description", System.Type.GetType("System.String")));
                // One Double column per year, named Year followed by the year; a yearFrom later
                // than yearTo yields no year columns.
                for (int i1 = yearFrom; i1 <= yearTo; i1++)
                {
                    dt.Columns.Add(new DataColumn("Year" + i1.ToString(), System.Type.GetType("System.Double")));
                }

                DataRow dr = null;
                // Twelve month rows, named by DateTimeUtilities.Monthname for months 1 to 12.
                for (int i2 = 1; i2 < 13; i2++)
                {
                    dr = dt.NewRow();
                    dr["Description"] = DateTimeUtilities.Monthname(i2);
                    for (int i3 = yearFrom; i3 <= yearTo; i3++)
                    {
                        // Compute sums the grouped rows matching year and month, at most one
                        // because of the GROUP BY.
                        dr["Year" + i3.ToString()] = DataHandler.CDouble(ds.Tables[0].Compute("SUM(MovementSum)", "MovementYear=" + i3.ToString() + " AND MovementMonth=" + i2.ToString()));
                    }
                    dt.Rows.Add(dr);
                }
                // The total row is computed before it is added, so it sums only the twelve month
                // rows.
                dr = dt.NewRow();
                dr["Description"] = "Gesamt";
                for (int i4 = yearFrom; i4 <= yearTo; i4++)
                {
                    dr["Year" + i4.ToString()] = DataHandler.CDouble(dt.Compute("SUM(Year" + i4.ToString() + ")", ""));
                }
                dt.Rows.Add(dr);
                return dt;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return null;
            }
        }

        /// <summary>
        /// Gets or sets purchase price unit
        /// </summary>
        public object PurchasePriceUnit { get { return FieldValGet("PurchasePriceUnit"); } set { FieldValSet("PurchasePriceUnit", value); } }

        public object PurchaseRebat
        {
            get
            {
                try
                {
                    // The rebate is read the same way as in CalcPurchasePrice: the group amount
                    // when a group is set, otherwise the record's field.
                    float fRebat = 0;
                    //If not defined use purchase rebat
                    if (PurchaseRebatGroup.ToString() == "")
                    {
                        fRebat = (float)DataHandler.CNum(FieldValGet("PurchaseRebat"));
                    }
                    else
                    {
                        if (RebatGroups.Read(RebatGroups.TypePurchase, PurchaseRebatGroup.ToString(), enuExHandling.IgnoreException))
                        {
                            fRebat = (float)DataHandler.CNum(RebatGroups.Amount);
                        }
                    }
                    // Positive rebates are returned negated, so 10 comes back as -10, while 0 and
                    // negative values pass unchanged.
                    if (fRebat > 0)
                    {
                        return fRebat * -1;
                    }
                    return fRebat;
                }
                catch (Exception ex)
                {
                    _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                    return 0;
                }
            }
            // The setter writes the record's field, which the getter ignores whenever a rebate
            // group is set.
            set { FieldValSet("PurchaseRebat", value); }
        }
        /// <summary>
        /// Gets or sets the purchase rebat 2 
        /// </summary>
        public object PurchaseRebat2 { get { return FieldValGet("PurchaseRebat2"); } set { FieldValSet("PurchaseRebat2", value); } }
        /// <summary>
        /// Gets or sets the purchase rebat 3 
        /// </summary>
        public object PurchaseRebat3 { get { return FieldValGet("PurchaseRebat3"); } set { FieldValSet("PurchaseRebat3", value); } }
        /// <summary>
        /// Gets or sets the purchase rebat group
        /// </summary>
        public object PurchaseRebatGroup { get { return FieldValGet("PurchaseRebatGroup"); } set { FieldValSet("PurchaseRebatGroup", value); } }
        /// <summary>
        /// Gets or sets the sales rebat group
        /// </summary>
        public object SalesRebatGroup { get { return FieldValGet("SalesRebatGroup"); } set { FieldValSet("SalesRebatGroup", value); } }
        /// <summary>
        /// Gets or sets the sales measure
        /// </summary>
        public object SalesMeasure { get { return FieldValGet("SalesMeasure"); } set { FieldValSet("SalesMeasure", value); } }

        public double SalesPriceCalculated
        {
            get
            {
                // Assemblies are priced from costing through the cost-based overload; single
                // articles use the rebate and multiplier overload.
                if (HasAssembly)
                {
                    return CalcSalesPrice(ManufacturingCosting, MerchandiseArticles);
                }
                else
                {
                    return CalcSalesPrice();
                }
            }
        }
        public double PurchaseSurcharge
        {
            get
            {
                try
                {
                    // Assemblies report no purchase surcharge here, unlike
                    // SurchargeIncludingAssemblies, which asks the helper.
                    if (HasAssembly)
                    {
                        return 0;
                    }
                    else
                    {
                        double dblPurchaseSurcharge = 0;
                        string stemp = DataHandler.CString(IdPurchaseSurcharge);
                        if (stemp != "")
                        {
                            // Read is told to throw, and the bare catch turns that or any formula
                            // error into 0.
                            Constants.Read("ARTSURCHARGE", Convert.ToInt32(stemp), enuExHandling.ThrowException);
                            dblPurchaseSurcharge = Surcharge(DataHandler.CString(Constants.Details), DataHandler.CFloat(PurchasePriceUnit), DataHandler.CDouble(PurchasePrice), DataHandler.CDouble(PurchasePrice), DataHandler.CDouble(ListPrice), (uint)DataHandler.CInt(PurchasePriceUnit), DataHandler.CFloat(MaterialWeightKg), 0, DataHandler.CDouble(LengthMM), DataHandler.CDouble(WidthMM), DataHandler.CDouble(HeightMM), DataHandler.CInt(IdMaterial));
                        }
                        return dblPurchaseSurcharge;
                    }
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets the sales price fixed
        /// </summary>
        public object SalesPriceFixed { get { return FieldValGet("SalesPriceFixed"); } set { FieldValSet("SalesPriceFixed", value); } }

        /// <summary>
        /// Gets or sets the sales price 1
        /// </summary>
        public object SalesPriceAlternate1 { get { return FieldValGet("SalesPriceAlternate1"); } set { FieldValSet("SalesPriceAlternate1", value); } }

        /// <summary>
        /// Gets or sets the sales price 2
        /// </summary>
        public object SalesPriceAlternate2 { get { return FieldValGet("SalesPriceAlternate2"); } set { FieldValSet("SalesPriceAlternate2", value); } }

        /// <summary>
        /// Gets or sets the sales price 3
        /// </summary>
        public object SalesPriceAlternate3 { get { return FieldValGet("SalesPriceAlternate3"); } set { FieldValSet("SalesPriceAlternate3", value); } }

        /// <summary>
        /// Gets or sets the sales price 4
        /// </summary>
        public object SalesPriceAlternate4 { get { return FieldValGet("SalesPriceAlternate4"); } set { FieldValSet("SalesPriceAlternate4", value); } }

        /// <summary>
        /// Gets the formated sales price fixed
        /// </summary>
        public string SalesPriceFixedF
        {
            // The pattern groups thousands and always keeps two decimals.
            get { return DataHandler.FormatValue(SalesPriceFixed, "#,##0.00"); }
        }

        /// <summary>
        /// Gets or sets the sales price factor 1
        /// </summary>
        public object SalesPriceMulti1 { get { return FieldValGet("SalesPriceMulti1"); } set { FieldValSet("SalesPriceMulti1", value); } }

        /// <summary>
        /// Gets or sets the sales price factor 2
        /// </summary>
        public object SalesPriceMulti2 { get { return FieldValGet("SalesPriceMulti2"); } set { FieldValSet("SalesPriceMulti2", value); } }
        /// <summary>
        /// Gets or sets the sales price unit
        /// </summary>
        public object SalesPriceUnit { get { return FieldValGet("SalesPriceUnit"); } set { FieldValSet("SalesPriceUnit", value); } }

        /// <summary>
        /// Gets the stock quantity for the given parameters
        /// </summary>
        /// <param name="fieldname">Field of stock quantities</param>
        /// <param name="idCompany">company id (may be empty)</param>
        /// <param name="idStockRoom">id stock room (may be empty)</param>
        public float StockQuantity(string fieldname, string idCompany, string idStockRoom)
        {
            string sSQl;
            float fRetVal;
            try
            {
                // Only articles with MustHaveStock set are summed; others return 0 without a
                // query.
                if (DataHandler.CBoolean(MustHaveStock))
                {
                    if (fieldname == "")
                    {
                        fieldname = "Stock";
                    }
                    // An empty field name means the Stock column; any other name is inserted as
                    // the summed column.
                    sSQl = "SELECT SUM(" + fieldname + ") FROM tblArticles_Stock WHERE IdArticle='" + EscapeSqlText(Convert.ToString(ID)) + "'";
                    if (idCompany != "")
                    {
                        // An empty company or stock room means no filter; non-numeric values make
                        // SqlInteger throw, which the catch turns into 0.
                        sSQl = sSQl + " AND IdCompany=" + SqlInteger(idCompany);
                    }
                    if (idStockRoom != "")
                    {
                        sSQl = sSQl + " AND IdStockRoom=" + SqlInteger(idStockRoom);
                    }
                    Command.CommandText = sSQl;
                    fRetVal = DataHandler.CFloat(Command.ExecuteScalar());

                }
                else
                {
                    fRetVal = DataHandler.CFloat(0);
                }
                return fRetVal;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Calculates the stock quantity
        /// </summary>
        public float StockQuantity(string sID, string fieldname, string idCompany, string idStockRoom)
        {
            string sSQl;
            float fRetVal;
            try
            {
                // The stock flag is the one of the article asked for, not of the loaded record.
                Command.CommandText = "SELECT MustHaveStock FROM " + Tablename + " WHERE ID=@ID";
                // The id travels as a parameter; the parameter list is cleared before the shared
                // Command runs the sum, so none is left attached to that statement.
                IDbDataParameter pID = Command.CreateParameter();
                pID.ParameterName = "@ID";
                pID.Value = sID;
                Command.Parameters.Add(pID);
                bool mustHaveStock = DataHandler.CBoolean(Command.ExecuteScalar());
                Command.Parameters.Clear();
                if (mustHaveStock)
                {
                    if (fieldname == "")
                    {
                        fieldname = "Stock";
                    }
                    // Same sum and filters as the overload above, but for sID rather than the
                    // loaded ID.
                    sSQl = "SELECT SUM(" + fieldname + ") FROM tblArticles_Stock WHERE IdArticle='" + EscapeSqlText(sID) + "'";
                    if (idCompany != "")
                    {
                        sSQl = sSQl + " AND IdCompany=" + SqlInteger(idCompany);
                    }
                    if (idStockRoom != "")
                    {
                        sSQl = sSQl + " AND IdStockRoom=" + SqlInteger(idStockRoom);
                    }
                    Command.CommandText = sSQl;
                    fRetVal = DataHandler.CFloat(Command.ExecuteScalar());
                }
                else
                {
                    fRetVal = DataHandler.CFloat(0);
                }
                return fRetVal;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// Liefert die Netto-Summe der Verkäufe in allen VKs (Mandantenübergreifend)
        /// </summary>
        /// <param name="datFrom">Startdatum</param>
        /// <param name="datTo">Enddatum</param>
        public double SalesAmount(bool purchase, DateTime datFrom, DateTime datTo, string idCompany)
        {
            string sNetFormulaSimple = "";
            // Net per movement uses TableHandler's piece price formula scaled by (100 +
            // AdditionalRebat) / 100 and rounded to 2 places, so -5 scales by 0.95 and 5 by 1.05.
            sNetFormulaSimple = "Round(" + TableHandler.cPiecePriceFormulaSimple + " * (100 + AdditionalRebat) / 100,2)";
            try
            {
                // Both date bounds are inclusive, and rows remarked 'INVENTORY' are excluded.
                string sSQl = "SELECT SUM(" + sNetFormulaSimple + ") AS SumNet FROM tblArticles_Movements WHERE DateOfMovement >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND DateOfMovement <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND IdArticle='" + EscapeSqlText(Convert.ToString(ID)) + "' AND IsPurchase=" + DataHandler.CSqlVal(purchase, enuPeldaTix.TypeBoolean, mDatabaseType) + " AND (Remark IS NULL OR Remark <> 'INVENTORY')";
                if (idCompany != "")
                {
                    sSQl = sSQl + " AND IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sSQl;
                return DataHandler.CDouble(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates the surcharge grid based on an formula
        /// </summary>
        /// <param name="formula">Formula with vars</param>
        /// <param name="quantity">System quantity</param>
        /// <param name="listPrice">shared list price</param>
        /// <param name="purchasePrice">shared purchase price</param>
        /// <param name="salesPrice">shared sales price</param>
        /// <param name="priceUnit">shared price unit</param>
        /// <param name="materialWeightKg">shared material weight</param>
        /// <param name="assemblySurcharge">shared assembly surcharge</param>
        public double Surcharge(string formula, float quantity, double listPrice, double purchasePrice, double salesPrice, uint priceUnit, float materialWeightKg, double assemblySurcharge)
        {
            // Passes 0 for the three dimensions and the material id.
            return Surcharge(formula, quantity, listPrice, purchasePrice, salesPrice, priceUnit, materialWeightKg, assemblySurcharge, 0, 0, 0, 0);
        }

        /// <summary>
        /// Calculates the surcharge grid based on an formula
        /// </summary>
        /// <param name="formula">Formula with vars</param>
        /// <param name="quantity">System quantity</param>
        /// <param name="listPrice">shared list price</param>
        /// <param name="purchasePrice">shared purchase price</param>
        /// <param name="salesPrice">shared sales price</param>
        /// <param name="priceUnit">shared price unit</param>
        /// <param name="materialWeightKg">shared material weight</param>
        /// <param name="assemblySurcharge">shared assembly surcharge</param>
        /// <param name="lenghtmm">shared lenghtmm</param>
        /// <param name="widthmm">shared widthmm</param>
        /// <param name="heightmm">shared heightmm</param>
        /// <param name="idMaterial">shared id material</param>
        public double Surcharge(string formula, float quantity, double listPrice, double purchasePrice, double salesPrice, uint priceUnit, float materialWeightKg, double assemblySurcharge, double lenghtmm, double widthmm, double heightmm, int idMaterial)
        {
            try
            {
                // Fills the formula's placeholders; an empty result counts as no surcharge.
                string sCalculation = SurchargeFormula(formula, quantity, listPrice, purchasePrice, salesPrice, priceUnit, materialWeightKg, assemblySurcharge, lenghtmm, widthmm, heightmm, idMaterial);
                if (sCalculation == "")
                {
                    return 0;
                }
                else
                {
                    // The database evaluates the expression, so formulas must use its SQL
                    // expression syntax; "{Gewicht} * 2" with weight 1.5 runs as SELECT (1.5 * 2)
                    // and yields 3.
                    string sSQL = "SELECT (" + sCalculation + ") AS Result";
                    Command.CommandText = sSQL;
                    return DataHandler.CDouble(Command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown, so a bad formula reaches callers unless they catch it.
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates the surcharge grid based on an formula
        /// </summary>
        /// <param name="formula">Formula with vars</param>
        /// <param name="quantity">System quantity</param>
        /// <param name="listPrice">shared list price</param>
        /// <param name="purchasePrice">shared purchase price</param>
        /// <param name="salesPrice">shared sales price</param>
        /// <param name="priceUnit">shared price unit</param>
        /// <param name="materialWeightKg">shared material weight</param>
        /// <param name="assemblySurcharge">shared assembly surcharge</param>
        /// <param name="lenghtmm">shared lenghtmm</param>
        /// <param name="widthmm">shared widthmm</param>
        /// <param name="heightmm">shared heightmm</param>
        /// <param name="idMaterial">shared id material</param>
        public string SurchargeFormula(string formula, float quantity, double listPrice, double purchasePrice, double salesPrice, uint priceUnit, float materialWeightKg, double assemblySurcharge, double lenghtmm, double widthmm, double heightmm, int idMaterial)
        {
            string sResult = "";
            try
            {
                // The system decimal sign is replaced by a point, so with a comma as decimal sign
                // "2,5" becomes "2.5".
                sResult = formula.Replace(DataHandler.SysDecimalSign, ".");
                string sqlMetalPrice = "";
                string sMetalPrice = "";
                // MySQL uses LIMIT 1 and the other types TOP 1 to take a single price row from the
                // latest MetalDate of the material.
                if (mDatabaseType == DataHandler.SupportedDatabases.MySql)
                {
                    sqlMetalPrice = "(SELECT a.PricePer1 AS Price FROM tblMetalPricing AS a WHERE a.Materialnumber=" + idMaterial.ToString() + " And a.Metaldate=(Select MAX(MetalDate) from tblMetalPricing Where Materialnumber=" + idMaterial.ToString() + ") LIMIT 1)";
                }
                else
                {
                    sqlMetalPrice = "(SELECT TOP 1 a.PricePer1 AS Price FROM tblMetalPricing AS a WHERE a.Materialnumber=" + idMaterial.ToString() + " And a.Metaldate=(Select MAX(MetalDate) from tblMetalPricing Where Materialnumber=" + idMaterial.ToString() + "))";
                }
                // The metal price is queried only when the formula uses the placeholder.
                if (sResult.Contains("{Metallpreis}"))
                {
                    Command.CommandText = sqlMetalPrice;
                    sMetalPrice = DataHandler.CSqlNum(DataHandler.CDouble(Command.ExecuteScalar()));
                }
                // Every value is inserted as a number through CSqlNum, so the SQL sees literals
                // rather than parameters.
                sResult = sResult.Replace("{Menge}", DataHandler.CSqlNum(quantity));
                sResult = sResult.Replace("{Listenpreis}", DataHandler.CSqlNum(listPrice));
                sResult = sResult.Replace("{Einkaufspreis}", DataHandler.CSqlNum(purchasePrice));
                sResult = sResult.Replace("{Verkaufspreis}", DataHandler.CSqlNum(salesPrice));
                sResult = sResult.Replace("{Länge}", DataHandler.CSqlNum(lenghtmm));
                sResult = sResult.Replace("{Breite}", DataHandler.CSqlNum(widthmm));
                sResult = sResult.Replace("{Höhe}", DataHandler.CSqlNum(heightmm));
                // The price unit is inserted with plain ToString, being an unsigned integer.
                sResult = sResult.Replace("{Preiseinheit}", priceUnit.ToString());
                sResult = sResult.Replace("{Gewichtsanteil}", DataHandler.CSqlNum(materialWeightKg));
                // Both weight placeholders receive the same material weight.
                sResult = sResult.Replace("{Gewicht}", DataHandler.CSqlNum(materialWeightKg));
                sResult = sResult.Replace("{Stücklistenaufschlag}", DataHandler.CSqlNum(assemblySurcharge));
                // {Betrag} is removed, not filled, so a formula using it must still be valid SQL
                // without it.
                sResult = sResult.Replace("{Betrag}", "");
                sResult = sResult.Replace("{Metallpreis}", sMetalPrice);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            return sResult;
        }

        /// <summary>
        /// Returns a single value from article
        /// </summary>
        /// <param name="sID">Article id</param>
        /// <param name="FieldName">Database fieldname</param>
        public string GetSingleValueFromArticle(string sID, string FieldName)
        {
            string val = "";
            try
            {
                // FieldName is inserted as the selected column; the id is escaped.
                string sql = "SELECT " + FieldName + " FROM tblArticles WHERE ID='" + EscapeSqlText(sID) + "'";
                Command.CommandText = sql;
                val = DataHandler.CString(Command.ExecuteScalar());
                return val;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                // Errors come back as an empty string, the same as an empty value.
                return "";
            }
        }

        /// <summary>
        /// Gets the current metall price acording to the configured material number
        /// </summary>
        public double CurrentMetalPrice()
        {
            try
            {
                string sqlMetalPrice = "";
                string sMetalPrice = IdMaterial.ToString();
                // A material id of empty or "0" means no material, so 0 is returned without a
                // query.
                if (sMetalPrice == "" || sMetalPrice == "0")
                {
                    return 0;
                }
                else
                {
                    if (mDatabaseType == DataHandler.SupportedDatabases.MySql)
                    {
                        // The price comes from the row with the latest MetalDate for the material.
                        sqlMetalPrice = "SELECT a.PricePer1 AS Price FROM tblMetalPricing AS a WHERE a.Materialnumber=" + sMetalPrice + " And a.Metaldate=(Select MAX(MetalDate) from tblMetalPricing Where Materialnumber=" + sMetalPrice + ") LIMIT 1";
                    }
                    else
                    {
                        sqlMetalPrice = "SELECT TOP 1 a.PricePer1 AS Price FROM tblMetalPricing AS a WHERE a.Materialnumber=" + sMetalPrice + " And a.Metaldate=(Select MAX(MetalDate) from tblMetalPricing Where Materialnumber=" + sMetalPrice + ")";
                    }
                    Command.CommandText = sqlMetalPrice;
                    return DataHandler.CDouble(Command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates the given formula based on parameters
        /// </summary>
        /// <param name="formula">Formula</param>
        /// <param name="weightNet">Net weight</param>
        /// <param name="weight">Gross weight</param>
        /// <param name="lenghtmm">Lenght</param>
        /// <param name="widthmm">Width</param>
        /// <param name="heightmm">Height</param>
        /// <returns>Calculated value</returns>
        public double CalcFormula(string formula, double weightNet, double weight, double lenghtmm, double widthmm, double heightmm)
        {
            try
            {
                // Same placeholder approach as SurchargeFormula, with weight, dimension and
                // constant placeholders instead.
                string sCalculation = formula.Replace(DataHandler.SysDecimalSign, ".");
                string pi = "3.141592653589793238462643383279502884197169399375105820974944592";
                sCalculation = sCalculation.Replace("{Nettogewicht}", DataHandler.CSqlNum(weightNet));
                sCalculation = sCalculation.Replace("{Bruttogewicht}", DataHandler.CSqlNum(weight));
                sCalculation = sCalculation.Replace("{Länge}", DataHandler.CSqlNum(lenghtmm));
                sCalculation = sCalculation.Replace("{Breite}", DataHandler.CSqlNum(widthmm));
                sCalculation = sCalculation.Replace("{Höhe}", DataHandler.CSqlNum(heightmm));
                // {Radius} takes the length value; no separate radius is passed.
                sCalculation = sCalculation.Replace("{Radius}", DataHandler.CSqlNum(lenghtmm));
                // Pi passes through CDouble, so only double precision remains of the long literal.
                sCalculation = sCalculation.Replace("{Pi}", DataHandler.CSqlNum(DataHandler.CDouble(pi)));
                // An empty formula gives 0 without a query; errors are rethrown.
                if (sCalculation == "")
                {
                    return 0;
                }
                else
                {
                    string sSQL = "SELECT (" + sCalculation + ") AS Result";
                    Command.CommandText = sSQL;
                    return DataHandler.CDouble(Command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
                return 0;
            }

        }

        /// <summary>
        /// Gets or sets the surface in qm
        /// </summary>
        public object SurfaceQm { get { return FieldValGet("SurfaceQm"); } set { FieldValSet("SurfaceQm", value); } }

        /// <summary>
        /// Liefert die Anzahl alle Verkäufe in allen VKs (Mandantenübergreifend). Ohne Inventurbuchungen
        /// </summary>
        /// <param name="datFrom">Startdatum</param>
        /// <param name="datTo">Enddatum</param>
        public float SalesQuantity(bool purchase, DateTime datFrom, DateTime datTo, string idCompany)
        {
            try
            {
                // Sums quantities for the loaded ID between both inclusive dates, without
                // INVENTORY rows; an empty idCompany means all companies.
                string sSQl = "SELECT SUM(Quantity) FROM tblArticles_Movements WHERE DateOfMovement >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND DateOfMovement <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND IdArticle='" + EscapeSqlText(Convert.ToString(ID)) + "' AND IsPurchase=" + DataHandler.CSqlVal(purchase, enuPeldaTix.TypeBoolean, mDatabaseType) + " AND (Remark IS NULL OR Remark <> 'INVENTORY')";
                if (idCompany != "")
                {
                    sSQl = sSQl + " AND IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sSQl;
                return DataHandler.CFloat(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Liefert die Anzahl alle Verkäufe des Artikels im Mandanten id (Mandantenübergreifend)
        /// </summary>
        /// <param name="datFrom">Startdatum</param>
        /// <param name="datTo">Enddatum</param>
        public double SalesQuantity(string idArticle, DateTime datFrom, DateTime datTo, bool purchase)
        {
            try
            {
                // A null idArticle sums across all articles; an empty string is treated as an id.
                string sSQl = "SELECT SUM(Quantity) FROM tblArticles_Movements WHERE DateOfMovement >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND DateOfMovement <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND IsPurchase=" + DataHandler.CSqlVal(purchase, enuPeldaTix.TypeBoolean, mDatabaseType) + " AND (Remark IS NULL OR Remark <> 'INVENTORY')";
                if (idArticle != null)
                {
                    sSQl = sSQl + " AND IdArticle='" + EscapeSqlText(idArticle) + "'";
                }
                Command.CommandText = sSQl;
                return DataHandler.CDouble(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Liefert die Anzahl alle Verkäufe des Artikels im Mandanten (Mandantenübergreifend)
        /// </summary>
        /// <param name="datFrom">Startdatum</param>
        /// <param name="datTo">Enddatum</param>
        public double SalesQuantity(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, bool purchase)
        {
            try
            {
                // Here a null idCompany, not an empty one, turns the company filter off.
                string sSQl = "SELECT SUM(Quantity) FROM tblArticles_Movements WHERE DateOfMovement >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND DateOfMovement <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND IsPurchase=" + DataHandler.CSqlVal(purchase, enuPeldaTix.TypeBoolean, mDatabaseType) + " AND (Remark IS NULL OR Remark <> 'INVENTORY')";
                if (idArticle != null)
                {
                    sSQl = sSQl + " AND IdArticle='" + EscapeSqlText(idArticle) + "'";
                }
                if (idCompany != null)
                {
                    sSQl = sSQl + " AND IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sSQl;
                return DataHandler.CDouble(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Verkauf, nach Artikel Filtern
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="datFrom">Startdatum</param>
        /// <param name="datTo">Enddatum</param>
        public double SalesFromMovements(string idArticle, DateTime datFrom, DateTime datTo, bool purchase)
        {
            try
            {
                // Sums net amounts with TableHandler's net formula; unlike SalesQuantity, rows
                // remarked INVENTORY are not filtered out.
                string sSQl = "SELECT SUM(" + TableHandler.cSumNetFormulaSimple + ") AS SumNet FROM tblArticles_Movements WHERE DateOfMovement >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND DateOfMovement <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND IsPurchase=" + DataHandler.CSqlVal(purchase, enuPeldaTix.TypeBoolean, mDatabaseType);
                if (idArticle != null)
                {
                    sSQl = sSQl + " AND IdArticle='" + EscapeSqlText(idArticle) + "'";
                }
                Command.CommandText = sSQl;
                return DataHandler.CDouble(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Verkauf, nach Artikel und Firma Filtern
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Startdatum</param>
        /// <param name="datTo">Enddatum</param>
        public double SalesFromMovements(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, bool purchase)
        {
            try
            {
                // Same as the overload above plus an optional company filter that null turns off.
                string sSQl = "SELECT SUM(" + TableHandler.cSumNetFormulaSimple + ") AS SumNet FROM tblArticles_Movements WHERE DateOfMovement >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND DateOfMovement <= " + DataHandler.CSqlVal(datTo, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND IsPurchase=" + DataHandler.CSqlVal(purchase, enuPeldaTix.TypeBoolean, mDatabaseType);
                if (idArticle != null)
                {
                    sSQl = sSQl + " AND IdArticle='" + EscapeSqlText(idArticle) + "'";
                }
                if (idCompany != null)
                {
                    sSQl = sSQl + " AND IdCompany=" + SqlInteger(idCompany);
                }
                Command.CommandText = sSQl;
                return DataHandler.CDouble(Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates Article sales
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <returns>Document sum</returns>
        public double SalesFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType)
        {
            // Defaults: no source document type filter, full quantities and no representative or
            // clerk condition.
            return SalesFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, false, "", "");
        }

        /// <summary>
        /// Calculates Article sales
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <returns>Document sum</returns>
        public double SalesFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
        {
            return SalesFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
        }

        /// <summary>
        /// Calculates Article sales
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <returns>Document sum</returns>
        public double SalesFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            return SalesFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sIdClerk);
        }

        public double SalesFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            try
            {
                // Takes element 0, the net sum; if SumsFromDocs returns null, indexing throws and
                // the catch returns 0.
                return SumsFromDocs(idArticle, idCompany, datFrom, datTo, docType, sourceIdDocType, useRemainingQuantity, sSQLRepresentative, sIdClerk)[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates Article sum vat from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <returns>Document sum</returns>
        public double VATSumFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType)
        {
            return VATSumFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, false, "", "");
        }

        /// <summary>
        /// Calculates Article sum vat from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <returns>Document sum</returns>
        public double VATSumFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
        {
            return VATSumFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
        }

        /// <summary>
        /// Calculates Article sum vat from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <returns>Document sum</returns>
        public double VATSumFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            return VATSumFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sIdClerk);
        }

        /// <summary>
        /// Calculates Article sum vat from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="sourceIdDocType">Source document type id</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <param name="sIdClerk">Clerk</param>
        /// <returns>Document sum</returns>
        public double VATSumFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            try
            {
                // Takes element 1, the VAT sum.
                return SumsFromDocs(idArticle, idCompany, datFrom, datTo, docType, sourceIdDocType, useRemainingQuantity, sSQLRepresentative, sIdClerk)[1];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates Article quantity from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <returns>Document sum</returns>
        public double QuantityFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType)
        {
            return QuantityFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, false, "", "");
        }

        /// <summary>
        /// Calculates Article quantity from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <returns>Document sum</returns>
        public double QuantityFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
        {
            return QuantityFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
        }

        /// <summary>
        /// Calculates Article quantity from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <param name="sSQLIdClerk">Clerk</param>
        /// <returns>Document sum</returns>
        public double QuantityFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sSQLIdClerk)
        {
            return QuantityFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sSQLIdClerk);
        }

        /// <summary>
        /// Calculates Article quantity from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="sourceIdDocType">Source document type id</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <returns>Document sum</returns>
        public double QuantityFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sSQLIdClerk)
        {
            try
            {
                // Takes element 2, the quantity sum.
                return SumsFromDocs(idArticle, idCompany, datFrom, datTo, docType, sourceIdDocType, useRemainingQuantity, sSQLRepresentative, sSQLIdClerk)[2];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates Article purchase from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <returns>Document sum</returns>
        public double PurchaseFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType)
        {
            return PurchaseFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, false, "", "");
        }

        /// <summary>
        /// Calculates Article purchase from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <returns>Document sum</returns>
        public double PurchaseFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
        {
            return PurchaseFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
        }

        /// <summary>
        /// Calculates Article purchase from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <returns>Document sum</returns>
        public double PurchaseFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            return PurchaseFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sIdClerk);
        }

        /// <summary>
        /// Calculates Article purchase from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="sourceIdDocType">Source document type id</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <returns>Document sum</returns>
        public double PurchaseFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            try
            {
                // Takes element 3, the purchase sum.
                return SumsFromDocs(idArticle, idCompany, datFrom, datTo, docType, sourceIdDocType, useRemainingQuantity, sSQLRepresentative, sIdClerk)[3];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                return 0;
            }
        }

        /// <summary>
        /// Calculates Sums from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <returns>(0)=NetSum,(1)=VATSum,(2)=Quantuty,(3)=Purchase</returns>
        public double[] SumsFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType)
        {
            return SumsFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, false, "", "");
        }

        /// <summary>
        /// Calculates Sums from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <returns>(0)=NetSum,(1)=VATSum,(2)=Quantity,(3)=Purchase</returns>
        public double[] SumsFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity)
        {
            return SumsFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, "", "");
        }

        /// <summary>
        /// Calculates Sums from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <returns>(0)=NetSum,(1)=VATSum,(2)=Quantity,(3)=Purchase</returns>
        public double[] SumsFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            return SumsFromDocs(idArticle, idCompany, datFrom, datTo, docType, 0, useRemainingQuantity, sSQLRepresentative, sIdClerk);
        }


        /// <summary>
        /// Calculates Sums from documents
        /// </summary>
        /// <param name="idArticle">Article id</param>
        /// <param name="idCompany">Company id</param>
        /// <param name="datFrom">Date from</param>
        /// <param name="datTo">Date to</param>
        /// <param name="docType">Document type</param>
        /// <param name="sourceIdDocType">Source document type id</param>
        /// <param name="useRemainingQuantity">Simulate ConvertTo with Remaining Quantity</param>
        /// <param name="sSQLRepresentative">Representative</param>
        /// <param name="sIdClerk">Clerk</param>
        /// <returns>(0)=NetSum,(1)=VATSum,(2)=Quantity,(3)=Purchase</returns>
        public double[] SumsFromDocs(string idArticle, string idCompany, DateTime datFrom, DateTime datTo, int docType, int sourceIdDocType, bool useRemainingQuantity, string sSQLRepresentative, string sIdClerk)
        {
            // Sums net, VAT, quantity and purchase value over document lines of one company and
            // document type, via an inner per-line query wrapped by an outer SUM query.
            IDataReader dr = null;
            try
            {
                double[] dblResult = new double[4];
                string sqlNet = "";
                string sqlVAT = "";
                string sqlPrice = "";
                string sqlQuantity = "";
                string sqlPurchase = "";
                string sWhere = "";
                string sqlVATFormula = "";
                // Only lines with PosType A, M, G or R are counted.
                sWhere = " AND D.PosType IN ('A','M','G','R')";

                string sqlPartDate = "";
                // The document date falls back to DeliveryDate through the null helper, and datTo
                // is extended to the end of its day, so the whole last day counts.
                sqlPartDate = " AND " + DataHandler.IsNullCondition("T.DocDate", "T.DeliveryDate", mDatabaseType) + " >= " + DataHandler.CSqlVal(datFrom, enuPeldaTix.TypeDateTime, mDatabaseType) + " AND " + DataHandler.IsNullCondition("T.DocDate", "T.DeliveryDate", mDatabaseType) + " <= " + DataHandler.CSqlVal(DateTimeUtilities.EndOfDay(datTo), enuPeldaTix.TypeDateTime, mDatabaseType);
                sWhere = sWhere + sqlPartDate;

                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // The VAT country is the recipient's IdCountry when no delivery address is
                    // set, otherwise the delivery country, defaulting to 0.
                    sqlVATFormula = "(IIf(" + DataHandler.IsNullCondition("T.IdDeliveryAdress", mDatabaseType) + "='', R.IdCountry," + DataHandler.IsNullCondition("T.IdDeliveryCountry","0",mDatabaseType)+"))";
                    // The line's IdVAT of 1 to 5 chooses the matching VAT column of that country;
                    // other values give 0, and the rate is divided by 100.
                    sqlPrice = " * (IIf(D.IdVAT=1,(SELECT VAT1 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr),IIf(D.IdVAT=2,(SELECT VAT2 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr),IIf(D.IdVAT=3,(SELECT VAT3 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr),IIf(D.IdVAT=4,(SELECT VAT4 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr),IIf(D.IdVAT=5,(SELECT VAT5 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr),0)))))/100)";
                }
                else
                {
                    sqlVATFormula = "(CASE WHEN " + DataHandler.IsNullCondition("T.IdDeliveryAdress", mDatabaseType) + "='' THEN R.IdCountry ELSE " + DataHandler.IsNullCondition("T.IdDeliveryCountry","0",mDatabaseType)+" END)";
                    sqlPrice = " * (CASE D.IdVat WHEN 1 THEN (SELECT VAT1 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr) WHEN 2 THEN (SELECT VAT2 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr) WHEN 3 THEN (SELECT VAT3 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr) WHEN 4 THEN (SELECT VAT4 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr) WHEN 5 THEN (SELECT VAT5 FROM tblCountries Where " + sqlVATFormula + " = tblCountries.Nr) ELSE 0 END / 100)";
                }

                // The outer query sums the per-line aliases SumNet1, SumVat1, SumQuantity1 and
                // SumPurchase1 of the inner query.
                string sql = "Select Sum(SumNet1) AS SumNet, SUM(SumVat1) AS SumVat, Sum(SumQuantity1) AS SumQuantity, Sum(SumPurchase1) AS SumPurchase From (Select ";
                if (useRemainingQuantity)
                {
                    // Remaining mode values only undelivered quantity: 10 ordered, 4 delivered, at
                    // 2.5 per unit 1 gives 15; in this branch net and VAT get no PosType sign.
                    sqlPurchase = sqlPurchase + "(D.Quantity - D.QuantityDelivered) * Round(D.PurchasePriceMisc,4) / D.PriceUnit";
                    sqlQuantity = sqlQuantity + "D.Quantity - D.QuantityDelivered";
                    if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                    {
                        sqlNet = sqlNet + "IIF(T.DocsShowRebatInPiecePrice=" + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + TableHandler.cPosPriceSimpleFormulaR + "," + TableHandler.cPosPriceFormulaR + ")";
                        sqlVAT = sqlVAT + "IIF(T.DocsShowRebatInPiecePrice=" + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + TableHandler.cPosPriceSimpleFormulaR + sqlPrice + "," + TableHandler.cPosPriceFormulaR + sqlPrice + ")";
                    }
                    else
                    {
                        sqlNet = sqlNet + "(CASE T.DocsShowRebatInPiecePrice WHEN " + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceSimpleFormulaR + ") WHEN " + DataHandler.CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceFormulaR + ") END)";
                        sqlVAT = sqlVAT + "(CASE T.DocsShowRebatInPiecePrice WHEN " + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceSimpleFormulaR + sqlPrice + ") WHEN " + DataHandler.CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceFormulaR + sqlPrice + ") END)";
                    }
                }
                else
                {
                    // Full mode uses the whole line quantity.
                    sqlPurchase = sqlPurchase + "D.Quantity * Round(D.PurchasePriceMisc,4) / D.PriceUnit";
                    sqlQuantity = sqlQuantity + "D.Quantity";
                    if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                    {
                        sqlNet = sqlNet + "IIF(T.DocsShowRebatInPiecePrice=" + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + TableHandler.cPosPriceSimpleFormulaD + "," + TableHandler.cPosPriceFormulaD + ")";
                        // PosType G lines are negated, so they reduce the net sum.
                        sqlNet = sqlNet + " * IIF(D.PosType='G',-1,1)";

                        sqlVAT = sqlVAT + "IIF(T.DocsShowRebatInPiecePrice=" + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + "," + TableHandler.cPosPriceSimpleFormulaD + sqlPrice + "," + TableHandler.cPosPriceFormulaD + sqlPrice + ")";
                        sqlVAT = sqlVAT + " * IIF(D.PosType='G',-1,1)";
                    }
                    else
                    {
                        sqlNet = sqlNet + "(CASE T.DocsShowRebatInPiecePrice WHEN " + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceSimpleFormulaD + ") WHEN " + DataHandler.CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceFormulaD + ") END)";
                        sqlNet = sqlNet + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)";

                        sqlVAT = sqlVAT + "(CASE T.DocsShowRebatInPiecePrice WHEN " + DataHandler.CSqlVal(true, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceSimpleFormulaD + sqlPrice + ") WHEN " + DataHandler.CSqlVal(false, enuPeldaTix.TypeBoolean, mDatabaseType) + " THEN (" + TableHandler.cPosPriceFormulaD + sqlPrice + ") END)";
                        sqlVAT = sqlVAT + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)";
                    }
                }
                // Purchase and quantity get the G sign in both quantity modes.
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sqlPurchase = sqlPurchase + " * IIF(D.PosType='G',-1,1)";
                    sqlQuantity = sqlQuantity + " * IIF(D.PosType='G',-1,1)";
                }
                else
                {
                    sqlPurchase = sqlPurchase + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)";
                    sqlQuantity = sqlQuantity + " * (CASE D.PosType WHEN 'G' THEN -1 ELSE 1 END)";
                }
                //Rabatt vom Preis abziehen
                sqlVAT = sqlVAT + " * ((100 + T.AdditionalRebat)/100)";
                // Net and VAT are both scaled by (100 + AdditionalRebat) / 100, so a document
                // rebate of -10 keeps 90 percent.
                sqlNet = sqlNet + " * ((100 + T.AdditionalRebat)/100)";


                sqlPurchase = sqlPurchase + " AS SumPurchase1";
                sqlQuantity = sqlQuantity + " AS SumQuantity1";
                sqlNet = sqlNet + " AS SumNet1";
                sqlVAT = sqlVAT + " AS SumVat1";
                sql = sql + sqlNet + ", ";
                sql = sql + sqlVAT + ", ";
                sql = sql + sqlQuantity + ", ";
                sql = sql + sqlPurchase;
                // A null idArticle sums over all articles of the document type.
                if (idArticle != null)
                {
                    // idCompany is mandatory here: an empty value makes SqlInteger throw, and the
                    // catch then returns null.
                    sql = sql + " FROM (tblDocs_Details D INNER JOIN tblDocs T ON (D.IdCompany = T.IdCompany) AND (D.IdDocType = T.IdDocType) AND (D.IdDoc = T.IdDoc)) INNER JOIN tblDocs_Recipients R ON (R.IdCompany = T.IdCompany) AND (R.IdDocType = T.IdDocType) AND (R.IdDoc = T.IdDoc) WHERE T.IdCompany=" + SqlInteger(idCompany) + " AND T.IdDocType=" + docType.ToString() + " " + sWhere + " AND D.IdArticle='" + EscapeSqlText(idArticle) + "'";
                }
                else
                {
                    sql = sql + " FROM (tblDocs_Details D INNER JOIN tblDocs T ON (D.IdCompany = T.IdCompany) AND (D.IdDocType = T.IdDocType) AND (D.IdDoc = T.IdDoc)) INNER JOIN tblDocs_Recipients R ON (R.IdCompany = T.IdCompany) AND (R.IdDocType = T.IdDocType) AND (R.IdDoc = T.IdDoc) WHERE T.IdCompany=" + SqlInteger(idCompany) + " AND T.IdDocType=" + docType.ToString() + " " + sWhere;
                }
                // A sourceIdDocType of 0 means no filter on the document's source type.
                if (sourceIdDocType != 0)
                {
                    sql = sql + " AND T.SourceIdDocType=" + sourceIdDocType.ToString();
                }
                // Representative and clerk are complete SQL conditions appended after AND.
                if (!string.IsNullOrEmpty(sSQLRepresentative))
                {
                    sql = sql + " AND " + sSQLRepresentative;
                }
                if (!string.IsNullOrEmpty(sIdClerk))
                {
                    sql = sql + " AND " + sIdClerk;
                }
                sql = sql + ") AS SourceQuery";
                Command.CommandText = sql;
                dr = Command.ExecuteReader();
                // The aggregate query returns one row, which is copied in the documented order:
                // net, VAT, quantity, purchase.
                if (dr.Read())
                {
                    dblResult[0] = DataHandler.CDouble(dr[0]);
                    dblResult[1] = DataHandler.CDouble(dr[1]);
                    dblResult[2] = DataHandler.CDouble(dr[2]);
                    dblResult[3] = DataHandler.CDouble(dr[3]);
                }
                return dblResult;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
                // Null signals failure to callers, who must check it before indexing.
                return null;
            }
            finally
            {
                // The reader is closed before CommandClear runs on the shared Command.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Gets or sets additional material
        /// </summary>
        public object AdditionalMaterial { get { return FieldValGet("AdditionalMaterial"); } set { FieldValSet("AdditionalMaterial", value); } }
        /// <summary>
        /// Gets or sets additional material percentage
        /// </summary>
        public object AdditionalMaterialPc { get { return FieldValGet("AdditionalMaterialPc"); } set { FieldValSet("AdditionalMaterialPc", value); } }
        /// <summary>
        /// Gets or sets overhead percentage
        /// </summary>
        public object OverheadExpensePc { get { return FieldValGet("OverheadExpensePc"); } set { FieldValSet("OverheadExpensePc", value); } }
        /// <summary>
        /// Gets or sets free text field 1
        /// </summary>
        public object FreeTextField1 { get { return FieldValGet("FreeTextField1"); } set { FieldValSet("FreeTextField1", value); } }
        /// <summary>
        /// Gets or sets free text field 2
        /// </summary>
        public object FreeTextField2 { get { return FieldValGet("FreeTextField2"); } set { FieldValSet("FreeTextField2", value); } }
        /// <summary>
        /// Gets or sets free text field 3
        /// </summary>
        public object FreeTextField3 { get { return FieldValGet("FreeTextField3"); } set { FieldValSet("FreeTextField3", value); } }
        /// <summary>
        /// Gets or sets free text field 4
        /// </summary>
        public object FreeTextField4 { get { return FieldValGet("FreeTextField4"); } set { FieldValSet("FreeTextField4", value); } }
        /// <summary>
        /// Gets or sets free text field 5
        /// </summary>
        public object FreeTextField5 { get { return FieldValGet("FreeTextField5"); } set { FieldValSet("FreeTextField5", value); } }
        /// <summary>
        /// Gets or sets department1
        /// </summary>
        public object Department1Text { get { return FieldValGet("Department1Text"); } set { FieldValSet("Department1Text", value); } }
        /// <summary>
        /// Gets or sets department1 costing per hour
        /// </summary>
        public object Department1CostingPerHour { get { return FieldValGet("Department1CostingPerHour"); } set { FieldValSet("Department1CostingPerHour", value); } }
        /// <summary>
        /// Gets or sets department1 hours
        /// </summary>
        public object Department1Hours { get { return FieldValGet("Department1Hours"); } set { FieldValSet("Department1Hours", value); } }
        /// <summary>
        /// Gets or sets department2
        /// </summary>
        public object Department2Text { get { return FieldValGet("Department2Text"); } set { FieldValSet("Department2Text", value); } }
        /// <summary>
        /// Gets or sets department2 costing per hour
        /// </summary>
        public object Department2CostingPerHour { get { return FieldValGet("Department2CostingPerHour"); } set { FieldValSet("Department2CostingPerHour", value); } }
        /// <summary>
        /// Gets or sets department2 hours
        /// </summary>
        public object Department2Hours { get { return FieldValGet("Department2Hours"); } set { FieldValSet("Department2Hours", value); } }
        /// <summary>
        /// Gets or sets department3
        /// </summary>
        public object Department3Text { get { return FieldValGet("Department3Text"); } set { FieldValSet("Department3Text", value); } }
        /// <summary>
        /// Gets or sets department3 costing per hour
        /// </summary>
        public object Department3CostingPerHour { get { return FieldValGet("Department3CostingPerHour"); } set { FieldValSet("Department3CostingPerHour", value); } }
        /// <summary>
        /// Gets or sets department3 hours
        /// </summary>
        public object Department3Hours { get { return FieldValGet("Department3Hours"); } set { FieldValSet("Department3Hours", value); } }
        /// <summary>
        /// Gets or sets department4 costing per hour
        /// </summary>
        public object Department4CostingPerHour { get { return FieldValGet("Department4CostingPerHour"); } set { FieldValSet("Department4CostingPerHour", value); } }
        /// <summary>
        /// Gets or sets department4 hours
        /// </summary>
        public object Department4Hours { get { return FieldValGet("Department4Hours"); } set { FieldValSet("Department4Hours", value); } }
        /// <summary>
        /// Gets or sets department4
        /// </summary>
        public object Department4Text { get { return FieldValGet("Department4Text"); } set { FieldValSet("Department4Text", value); } }
        /// <summary>
        /// Gets or sets manufactering expense percentage
        /// </summary>
        public object ManufacturingExpensePc { get { return FieldValGet("ManufacturingExpensePc"); } set { FieldValSet("ManufacturingExpensePc", value); } }
        /// <summary>
        /// Gets or sets extra expense 1
        /// </summary>
        public object ExtraExpense1Text { get { return FieldValGet("ExtraExpense1Text"); } set { FieldValSet("ExtraExpense1Text", value); } }
        /// <summary>
        /// Gets or sets extra expense 1 costings per hour
        /// </summary>
        public object ExtraExpense1CostingPerHour { get { return FieldValGet("ExtraExpense1CostingPerHour"); } set { FieldValSet("ExtraExpense1CostingPerHour", value); } }
        /// <summary>
        /// Gets or sets extra expense 1 hours
        /// </summary>
        public object ExtraExpense1Hours { get { return FieldValGet("ExtraExpense1Hours"); } set { FieldValSet("ExtraExpense1Hours", value); } }
        /// <summary>
        /// Gets or sets extra expense 2
        /// </summary>
        public object ExtraExpense2Text { get { return FieldValGet("ExtraExpense2Text"); } set { FieldValSet("ExtraExpense2Text", value); } }
        /// <summary>
        /// Gets or sets extra expense 2 costings per hour
        /// </summary>
        public object ExtraExpense2CostingPerHour { get { return FieldValGet("ExtraExpense2CostingPerHour"); } set { FieldValSet("ExtraExpense2CostingPerHour", value); } }
        /// <summary>
        /// Gets or sets extra expense 2 hours
        /// </summary>
        public object ExtraExpense2Hours { get { return FieldValGet("ExtraExpense2Hours"); } set { FieldValSet("ExtraExpense2Hours", value); } }
        /// <summary>
        /// Gets or sets extra expense 3
        /// </summary>
        public object ExtraExpense3Text { get { return FieldValGet("ExtraExpense3Text"); } set { FieldValSet("ExtraExpense3Text", value); } }
        /// <summary>
        /// Gets or sets extra expense 3 costings per hour
        /// </summary>
        public object ExtraExpense3CostingPerHour { get { return FieldValGet("ExtraExpense3CostingPerHour"); } set { FieldValSet("ExtraExpense3CostingPerHour", value); } }
        /// <summary>
        /// Gets or sets extra expense 3 hours
        /// </summary>
        public object ExtraExpense3Hours { get { return FieldValGet("ExtraExpense3Hours"); } set { FieldValSet("ExtraExpense3Hours", value); } }
        /// <summary>
        /// Gets or sets extra expense 4
        /// </summary>
        public object ExtraExpense4Text { get { return FieldValGet("ExtraExpense4Text"); } set { FieldValSet("ExtraExpense4Text", value); } }
        /// <summary>
        /// Gets or sets extra expense 4 costings
        /// </summary>
        public object ExtraExpense4 { get { return FieldValGet("ExtraExpense4"); } set { FieldValSet("ExtraExpense4", value); } }
        /// <summary>
        /// Gets or sets administration percentage
        /// </summary>
        public object AdministrationPc { get { return FieldValGet("AdministrationPc"); } set { FieldValSet("AdministrationPc", value); } }
        /// <summary>
        /// Gets or sets distribution percentage
        /// </summary>
        public object DistributionPc { get { return FieldValGet("DistributionPc"); } set { FieldValSet("DistributionPc", value); } }
        /// <summary>
        /// Gets or sets profit percentage
        /// </summary>
        public object ProfitPc { get { return FieldValGet("ProfitPc"); } set { FieldValSet("ProfitPc", value); } }
        /// <summary>
        /// Gets or sets additional expense 1
        /// </summary>
        public object AdditionalExpense1Text { get { return FieldValGet("AdditionalExpense1Text"); } set { FieldValSet("AdditionalExpense1Text", value); } }
        /// <summary>
        /// Gets or sets additional expense 1 costings
        /// </summary>
        public object AdditionalExpense1 { get { return FieldValGet("AdditionalExpense1"); } set { FieldValSet("AdditionalExpense1", value); } }
        /// <summary>
        /// Gets or sets additional expense 2
        /// </summary>
        public object AdditionalExpense2Text { get { return FieldValGet("AdditionalExpense2Text"); } set { FieldValSet("AdditionalExpense2Text", value); } }
        /// <summary>
        /// Gets or sets additional expense 2 costings
        /// </summary>
        public object AdditionalExpense2 { get { return FieldValGet("AdditionalExpense2"); } set { FieldValSet("AdditionalExpense2", value); } }
        /// <summary>
        /// Gets or sets additional expense 3
        /// </summary>
        public object AdditionalExpense3Text { get { return FieldValGet("AdditionalExpense3Text"); } set { FieldValSet("AdditionalExpense3Text", value); } }
        /// <summary>
        /// Gets or sets additional expense 3 costings
        /// </summary>
        public object AdditionalExpense3 { get { return FieldValGet("AdditionalExpense3"); } set { FieldValSet("AdditionalExpense3", value); } }
        /// <summary>
        /// Gets or sets additional expense 4
        /// </summary>
        public object AdditionalExpense4Text { get { return FieldValGet("AdditionalExpense4Text"); } set { FieldValSet("AdditionalExpense4Text", value); } }
        /// <summary>
        /// Gets or sets additional expense percenteage
        /// </summary>
        public object AdditionalExpense4Pc { get { return FieldValGet("AdditionalExpense4Pc"); } set { FieldValSet("AdditionalExpense4Pc", value); } }
        /// <summary>
        /// Gets or sets commission percentage
        /// </summary>
        public object CommissionPc { get { return FieldValGet("CommissionPc"); } set { FieldValSet("CommissionPc", value); } }
        /// <summary>
        /// Gets or sets discount percentage
        /// </summary>
        public object DiscountPc { get { return FieldValGet("DiscountPc"); } set { FieldValSet("DiscountPc", value); } }
        /// <summary>
        /// Gets or sets additional rebat percentage
        /// </summary>
        public object AdditionalRebat { get { return FieldValGet("AdditionalRebat"); } set { FieldValSet("AdditionalRebat", value); } }


        /// <summary>
        /// Returns an instance of the Articles_Assemblies class
        /// </summary>

        public Articles_Assemblies Assembly
        {
            get
            {
                // Created on first access; later accesses only hand over the current Transaction.
                if (mclsAssemblies == null)
                {
                    mclsAssemblies = new Articles_Assemblies(_conDb, Transaction);
                }
                else
                {
                    mclsAssemblies.Transaction = Transaction;
                }
                if (IsNothing)
                {
                    // With no record loaded the helper is bound to an empty article id.
                    mclsAssemblies.IdArticle = "";
                }
                else
                {
                    // Rebinding on every access keeps the helper on the loaded ID after a
                    // different record is read.
                    mclsAssemblies.IdArticle = ID.ToString();
                }
                return mclsAssemblies;
            }
        }

        /// <summary>
        /// Returns an instance of the Articles_BulkPrices class
        /// </summary>
        public Articles_BulkPrices BulkPrices
        {
            get
            {
                if (mclsBulkPrices == null)
                {
                    // Same lazy creation and rebinding as Assembly.
                    mclsBulkPrices = new Articles_BulkPrices(_conDb, Transaction);
                }
                else
                {
                    mclsBulkPrices.Transaction = Transaction;
                }
                if (IsNothing)
                {
                    mclsBulkPrices.IdArticle = "";
                }
                else
                {
                    mclsBulkPrices.IdArticle = ID.ToString();
                }
                return mclsBulkPrices;
            }
        }

        /// <summary>
        /// Returns an instance of the Countries class
        /// </summary>
        public Countries Countries
        {
            get
            {
                if (mclsCountries == null)
                {
                    // Countries, Groups, Measures, Types, Movements, RebatGroups, Stock and
                    // Constants are not bound to an article; only the transaction follows.
                    mclsCountries = new Countries(_conDb, Transaction);
                }
                else
                {
                    mclsCountries.Transaction = Transaction;
                }
                return mclsCountries;
            }
        }

        /// <summary>
        /// Returns an instance of the Articles_Groups class
        /// </summary>
        public Articles_Groups Groups
        {
            get
            {
                if (mclsArticleGroups == null)
                {
                    mclsArticleGroups = new Articles_Groups(_conDb, Transaction);
                }
                else
                {
                    mclsArticleGroups.Transaction = Transaction;
                }
                return mclsArticleGroups;
            }
        }

        /// <summary>
        /// Returns an instance of the Measures class
        /// </summary>
        public Articles_Measures Measures
        {
            get
            {
                if (mclsArticleMeasures == null)
                {
                    mclsArticleMeasures = new Articles_Measures(_conDb, Transaction);
                }
                else
                {
                    mclsArticleMeasures.Transaction = Transaction;
                }
                return mclsArticleMeasures;
            }
        }

        /// <summary>
        /// Returns an instance of the Articles_Types class
        /// </summary>
        public Articles_Types Types
        {
            get
            {
                if (mclsArticleTypes == null)
                {
                    mclsArticleTypes = new Articles_Types(_conDb, Transaction);
                }
                else
                {
                    mclsArticleTypes.Transaction = Transaction;
                }
                return mclsArticleTypes;
            }
        }

        /// <summary>
        /// Returns an instance of the Articles_Movements class
        /// </summary>
        public Articles_Movements Movements
        {
            get
            {
                if (mclsMovements == null)
                {
                    mclsMovements = new Articles_Movements(_conDb, Transaction);
                }
                else
                {
                    mclsMovements.Transaction = Transaction;
                }
                return mclsMovements;
            }
        }

        /// <summary>
        /// Returns an instance of the RebatGroups class
        /// </summary>
        public RebatGroups RebatGroups
        {
            get
            {
                if (mclsRebatGroups == null)
                {
                    mclsRebatGroups = new RebatGroups(_conDb, Transaction);
                }
                else
                {
                    mclsRebatGroups.Transaction = Transaction;
                }
                return mclsRebatGroups;
            }
        }

        /// <summary>
        /// Returns an instance of the Articles_Stock class
        /// </summary>
        public Articles_Stock Stock
        {
            get
            {
                if (mclsStock == null)
                {
                    mclsStock = new Articles_Stock(_conDb, Transaction);
                }
                else
                {
                    mclsStock.Transaction = Transaction;
                }
                return mclsStock;
            }
        }

        /// <summary>
        /// Returns an instance of the Constants class
        /// </summary>
        public Constants Constants
        {
            get
            {
                if (mclsConstants == null)
                {
                    mclsConstants = new Constants(_conDb, Transaction);
                }
                else
                {
                    mclsConstants.Transaction = Transaction;
                }
                return mclsConstants;
            }
        }

        /// <summary>
        /// Returns an instance of the Articles_Suppliers class
        /// </summary>
        public Articles_Suppliers Suppliers
        {
            get
            {
                if (mclsArticleSuppliers == null)
                {
                    mclsArticleSuppliers = new Articles_Suppliers(_conDb, Transaction);
                }
                else
                {
                    mclsArticleSuppliers.Transaction = Transaction;
                }
                if (IsNothing)
                {
                    mclsArticleSuppliers.IdArticle = "";
                }
                else
                {

                    // The object ID is assigned; if the helper's IdArticle then does not compare
                    // equal to ID (object !=, a reference comparison), a fresh helper replaces it
                    // and is bound to ID.
                    mclsArticleSuppliers.IdArticle = ID;
                    if (mclsArticleSuppliers.IdArticle != ID)
                    {
                        mclsArticleSuppliers = null;
                        mclsArticleSuppliers = new Articles_Suppliers(_conDb, Transaction);
                        mclsArticleSuppliers.IdArticle = ID;
                    }
                }
                return mclsArticleSuppliers;
            }
        }

        /// <summary>
        /// Returns an instance of the Articles_Serialnumbers class
        /// </summary>
        public Articles_Serialnumbers Serialnumbers
        {
            get
            {
                if (mclsArticleSerialnumbers == null)
                {
                    mclsArticleSerialnumbers = new Articles_Serialnumbers(_conDb, Transaction);
                }
                else
                {
                    mclsArticleSerialnumbers.Transaction = Transaction;
                }
                // Same rebinding as Assembly.
                if (IsNothing)
                {
                    mclsArticleSerialnumbers.IdArticle = "";
                }
                else
                {
                    mclsArticleSerialnumbers.IdArticle = ID.ToString();
                }
                return mclsArticleSerialnumbers;
            }
        }


        /// <summary>
        /// Saves the current record
        /// </summary>
        public override void Update()
        {
            // An empty or too long ID throws before anything is written.
            CheckId(ID, enuExHandling.ThrowException);
            // Zero price units are raised to 1 before saving, matching the defaults set in Add.
            if (DataHandler.CInt(PurchasePriceUnit) == 0)
            {
                PurchasePriceUnit = 1;
            }
            if (DataHandler.CInt(SalesPriceUnit) == 0)
            {
                SalesPriceUnit = 1;
            }
            // The duplicate check runs only for new records, since editing keeps the same id.
            if (EditMode == TableHandler.enuEditModes.EditModeAdd)
            {
                if (Exists(ID.ToString(), enuExHandling.IgnoreException))
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, ID);
                }
            }
            base.Update();
        }
        /// <summary>
        /// Reads one record relative to a key value or at an end of the table, in the dialect of
        /// the database type, and loads it as the current record.
        /// </summary>
        public bool LocateX(string sVal, string sWhere, TableHandler.enuMoveDirections iDirection, enuExHandling iOnEx)
        {
            IDataReader dr = null;
            try
            {
                string sql = "";
                string sqlfinal;
                string sqlKey = PrimaryKeyName;
                // The key is formatted as a literal of the primary key's type for the database.
                string key = DataHandler.CSqlVal(sVal, _arrFields[PrimaryKeyIndex].TypeCode, mDatabaseType).ToString();
                switch (iDirection)
                {
                    // FindFirst takes the nearest key at or below the value, for example "B12"
                    // when "B15" is missing.
                    case TableHandler.enuMoveDirections.FindFirst:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sqlKey + " <= " + key + sWhere + " ORDER BY " + sqlKey + " DESC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                sql = "SELECT * FROM " + Tablename + " WHERE " + sqlKey + " <= " + key + sWhere + " ORDER BY " + sqlKey + " DESC LIMIT 1";
                                break;
                        }
                        break;
                    // FindNext takes the nearest key at or above the value.
                    case TableHandler.enuMoveDirections.FindNext:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sqlKey + " >= " + key + sWhere + " ORDER BY " + sqlKey + " ASC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                sql = "SELECT * FROM " + Tablename + " WHERE " + sqlKey + " >= " + key + sWhere + " ORDER BY " + sqlKey + " ASC LIMIT 1";
                                break;
                        }
                        break;
                    // MoveFirst ignores the key; "WHERE 1=1" lets sWhere start with " AND".
                    case TableHandler.enuMoveDirections.MoveFirst:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE 1=1" + sWhere + " ORDER BY " + sqlKey + " ASC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                sql = "SELECT * FROM " + Tablename + " WHERE 1=1" + sWhere + " ORDER BY " + sqlKey + " ASC LIMIT 1";
                                break;
                        }
                        break;
                    // MovePrevious takes the largest key strictly below the value.
                    case TableHandler.enuMoveDirections.MovePrevious:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sqlKey + " < " + key + sWhere + " ORDER BY " + sqlKey + " DESC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                sql = "SELECT * FROM " + Tablename + " WHERE " + sqlKey + " < " + key + sWhere + " ORDER BY " + sqlKey + " DESC LIMIT 1";
                                break;
                        }
                        break;
                    // MoveNext takes the smallest key strictly above the value.
                    case TableHandler.enuMoveDirections.MoveNext:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sqlKey + " > " + key + sWhere + " ORDER BY " + sqlKey + " ASC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                sql = "SELECT * FROM " + Tablename + " WHERE " + sqlKey + " > " + key + sWhere + " ORDER BY " + sqlKey + " ASC LIMIT 1";
                                break;
                        }
                        break;
                    // MoveLast takes the largest key under the extra condition.
                    case TableHandler.enuMoveDirections.MoveLast:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE 1=1" + sWhere + " ORDER BY " + sqlKey + " DESC";
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                sql = "SELECT * FROM " + Tablename + " WHERE 1=1" + sWhere + " ORDER BY " + sqlKey + " DESC LIMIT 1";
                                break;
                        }
                        break;
                    // MoveTo and any other direction read an exact key, or with no key only
                    // sWhere, with or without a leading WHERE.
                    default:
                        switch (mDatabaseType)
                        {
                            case DataHandler.SupportedDatabases.MSAccess:
                            case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                            case DataHandler.SupportedDatabases.SqlServerExpress:
                                if (!string.IsNullOrEmpty(key))
                                {
                                    sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sqlKey + "=" + key + sWhere;
                                }
                                else
                                {
                                    if (sWhere.ToUpper().StartsWith("WHERE") || sWhere.ToUpper().StartsWith(" WHERE"))
                                    {
                                        sql = "SELECT TOP 1 * FROM " + Tablename + " " + sWhere;
                                    }
                                    else
                                    {
                                        sql = "SELECT TOP 1 * FROM " + Tablename + " WHERE " + sWhere;
                                    }
                                }
                                break;
                            case DataHandler.SupportedDatabases.MySql:
                            case DataHandler.SupportedDatabases.MariaDB:
                                if (!string.IsNullOrEmpty(key))
                                {
                                    sql = "SELECT * FROM " + Tablename + " WHERE " + sqlKey + "=" + key + sWhere + " LIMIT 1";
                                }
                                else
                                {
                                    if (sWhere.ToUpper().StartsWith("WHERE") || sWhere.ToUpper().StartsWith(" WHERE"))
                                    {
                                        sql = "SELECT * FROM " + Tablename + " " + sWhere + " LIMIT 1";
                                    }
                                    else
                                    {
                                        sql = "SELECT * FROM " + Tablename + " WHERE " + sWhere + " LIMIT 1";
                                    }
                                }
                                break;
                        }
                        break;
                }

                sqlfinal = sql;
                Command.CommandText = sqlfinal;
                // SingleRow suits the one record each statement can return.
                dr = Command.ExecuteReader(CommandBehavior.SingleRow);
                if (dr.Read())
                {
                    // The row fills the fields, and pending edits are dropped before the record
                    // counts as loaded.
                    FillFieldArray(dr);
                    CancelUpdate();
                    IsNothing = false;
                    dr.Close();
                    return true;
                }
                else
                {
                    // A MoveTo miss throws RecordNotFound with key and table; other directions
                    // throw NoMoreRecords, and iOnEx decides what the caller sees.
                    if (iDirection == TableHandler.enuMoveDirections.MoveTo)
                    {
                        _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, sVal, Tablename);
                    }
                    else
                    {
                        _clsExHandler.ThrowException(enuMsgNoPs.NoMoreRecords);
                    }
                    return false;

                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, iOnEx);
                return false;
            }
            finally
            {
                // The reader is closed here on every path.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                CommandClear();
            }
        }
        public bool MoveFirstX(string sWhere, enuExHandling iOnEx)
        {
            // Starts from the first key under the condition.
            return LocateX("", sWhere, TableHandler.enuMoveDirections.MoveFirst, iOnEx);
        }

        public bool MovePreviousX(string sID, string sWhere, enuExHandling iOnEx)
        {
            return LocateX(sID, sWhere, TableHandler.enuMoveDirections.MovePrevious, iOnEx);
        }

        public bool MoveNextX(string sID, string sWhere, enuExHandling iOnEx)
        {
            return LocateX(sID, sWhere, TableHandler.enuMoveDirections.MoveNext, iOnEx);
        }

        public bool MoveLastX(string sWhere, enuExHandling iOnEx)
        {
            return LocateX("", sWhere, TableHandler.enuMoveDirections.MoveLast, iOnEx);
        }

        public virtual bool ReadX(string sID, string sWhere, enuExHandling iOnEx)
        {
            // Reads by exact id, or with an empty id by condition only.
            return LocateX(sID, sWhere, TableHandler.enuMoveDirections.MoveTo, iOnEx);
        }

        /// <summary>
        /// Loads a record by a barcode value
        /// </summary>
        public bool ReadEAN(string sEAN, enuExHandling onEx)
        {
            IDataReader dr = null;
            try
            {
                string sql = "";
                if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress || mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    // Looks up EAN first and tries EAN2 only when no row matches.
                    sql = "SELECT TOP 1 * FROM tblArticles WHERE EAN='" + EscapeSqlText(sEAN) + "'";
                }
                else
                {
                    sql = "SELECT * FROM tblArticles WHERE EAN='" + EscapeSqlText(sEAN) + "' LIMIT 1";
                }
                Command.CommandText = sql;
                dr = Command.ExecuteReader();
                if (dr.Read())
                {
                    FillFieldArray(dr);
                    return true;
                }
                else
                {
                    // The first reader is closed before the same Command runs a second
                    // ExecuteReader.
                    dr.Close();
                    if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress  || mDatabaseType==DataHandler.SupportedDatabases.MSAccess)
                    {
                        sql = "SELECT TOP 1 * FROM tblArticles WHERE EAN2='" + EscapeSqlText(sEAN) + "'";
                    }
                    else
                    {
                        sql = "SELECT * FROM tblArticles WHERE EAN2='" + EscapeSqlText(sEAN) + "' LIMIT 1";
                    }
                    Command.CommandText = sql;
                    dr = Command.ExecuteReader();
                    if (dr.Read())
                    {
                        FillFieldArray(dr);
                        return true;
                    }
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
        /// Doubles single quotes so a text value can be placed inside a SQL string literal
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Null passes through; "it's" becomes "it''s" so it stays one SQL literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Formats a numeric id as an integer literal for use in SQL
        /// </summary>
        private static string SqlInteger(string value)
        {
            // " 12 " gives "12" and "+7" gives "7"; non-numeric text throws FormatException and
            // values outside long throw OverflowException.
            return long.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }
}
