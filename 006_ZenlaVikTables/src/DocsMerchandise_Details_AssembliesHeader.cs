using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using ZenlaVik;

namespace ZenlaVik.Tables
{



		/// <summary>	
		/// Handler class for table DocsMerchandise_Details_AssembliesHeader.
		/// </summary>		
		public class DocsMerchandise_Details_AssembliesHeader : TableHandlerDb	
		{
			private Articles				mclsArticles;
			private DocsMerchandise_Details_Assemblies	mclsAssemblies;
			private Constants				mclsConstants;

			/// <summary>	
			/// Constructor - creates an instance of this class.
			/// </summary>	
			/// <param name="conDb">
			/// Any object that implements IDbConnection dor your main database connection (e. g. OleDbConnection).
			/// </param>
			public DocsMerchandise_Details_AssembliesHeader(IDbConnection conDb): base (conDb)
			{
				Init();	
			}	
	
			/// <summary>	
			/// Constructor - creates an instance of this class.
			/// </summary>	
			/// <param name="conDb">
			/// Any object that implements IDbConnection dor your main database connection (e. g. OleDbConnection).
			/// </param>
			/// <param name="transaction">
			/// A pending local transaction
			/// </param>
			public DocsMerchandise_Details_AssembliesHeader(IDbConnection conDb, IDbTransaction transaction): base (conDb, transaction)
			{
				Init();	
			}	
		
			// ---------------------------------------------------------------------	
			///<summary>
			/// Set some major database table properties: the table name and the primary key field.
			///</summary>
			// ---------------------------------------------------------------------
			private void Init()
			{	
				// Must run before FieldIndex, which looks up fields of the table set here.
				Init("tblDocs_Details_AssembliesHeader");	
	
				// ---------------------------------------------------------------------	
				// initialize primary key
				// ---------------------------------------------------------------------	
				int iPrimaryKeyFieldIdx = FieldIndex("AssemblyVersion");	
				// AssemblyVersion is the key. Count, Delete, DeleteAll and Exists all filter
				// assembly rows by it.
				_arrFields[iPrimaryKeyFieldIdx].PrimaryKey = true;	
			}	

			/// <summary>	
			/// Reference to assembly item.
			/// </summary>	
			public DocsMerchandise_Details_Assemblies Assembly
			{
				// The helper object is created once and reused. Each access hands it the current
				// transaction and copies IdArticle and AssemblyVersion only when those hold a
				// value, so an empty key never overwrites one set before.
				get 
				{
					if (mclsAssemblies == null)
					{
						mclsAssemblies = new DocsMerchandise_Details_Assemblies(_conDb, Transaction);	
						mclsAssemblies.IdArticle = this.IdArticle;
						mclsAssemblies.AssemblyVersion = this.AssemblyVersion;
					}
					else
					{
						mclsAssemblies.Transaction = Transaction;	
					}

					// When IdArticle is empty, the helper keeps the previous article ID.
					if (!string.IsNullOrEmpty(DataHandler.CString(this.IdArticle)))
					{
						mclsAssemblies.IdArticle = this.IdArticle;
					}

					if (DataHandler.CInt(this.AssemblyVersion) != 0)
					{
						mclsAssemblies.AssemblyVersion = this.AssemblyVersion;
					}

					return mclsAssemblies;
				}
			}	

			/// <summary>	
			/// Reference to constants table.
			/// </summary>	
			public Constants Constants
			{
				// Created once, then given the current transaction on every access. The same
				// pattern is used for Articles.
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
			/// Reference to articles item.
			/// </summary>	
			public Articles Articles
			{
				get 
				{
					if (mclsArticles == null)
						mclsArticles = new Articles(_conDb, Transaction);	
					else
						mclsArticles.Transaction = Transaction;

					return mclsArticles;
				}
			}

	
			// ---------------------------------------------------------------------	
			// public properties	
			// ---------------------------------------------------------------------	
			/// <summary>	
			/// Public property for database field IdArticle.
			/// </summary>	
			public object IdArticle
			{	
 				get {return FieldValGet("IdArticle" );}	
				set {FieldValSet("IdArticle", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalMaterial.
			/// </summary>	
			public object AdditionalMaterial
			{	
 				get {return FieldValGet("AdditionalMaterial" );}	
				set {FieldValSet("AdditionalMaterial", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalMaterialPc.
			/// </summary>	
			public object AdditionalMaterialPc
			{	
 				get {return FieldValGet("AdditionalMaterialPc" );}	
				set {FieldValSet("AdditionalMaterialPc", value);}
			}	

			/// <summary>	
			/// Public property for database field OverheadExpensePc.
			/// </summary>	
			public object OverheadExpensePc
			{	
 				get {return FieldValGet("OverheadExpensePc" );}	
				set {FieldValSet("OverheadExpensePc", value);}
			}	

			/// <summary>	
			/// Public property for database field Department1Text.
			/// </summary>	
			public object Department1Text
			{	
 				get {return FieldValGet("Department1Text" );}	
				set {FieldValSet("Department1Text", value);}
			}	

			/// <summary>	
			/// Public property for database field Department1CostingPerHour.
			/// </summary>	
			public object Department1CostingPerHour
			{	
 				get {return FieldValGet("Department1CostingPerHour" );}	
				set {FieldValSet("Department1CostingPerHour", value);}
			}	

			/// <summary>	
			/// Public property for database field Department1Hours.
			/// </summary>	
			public object Department1Hours
			{	
 				get {return FieldValGet("Department1Hours" );}	
				set {FieldValSet("Department1Hours", value);}
			}	

			/// <summary>	
			/// Public property for database field Department2Text.
			/// </summary>	
			public object Department2Text
			{	
 				get {return FieldValGet("Department2Text" );}	
				set {FieldValSet("Department2Text", value);}
			}	

			/// <summary>	
			/// Public property for database field Department2CostingPerHour.
			/// </summary>	
			public object Department2CostingPerHour
			{	
 				get {return FieldValGet("Department2CostingPerHour" );}	
				set {FieldValSet("Department2CostingPerHour", value);}
			}	

			/// <summary>	
			/// Public property for database field Department2Hours.
			/// </summary>	
			public object Department2Hours
			{	
 				get {return FieldValGet("Department2Hours" );}	
				set {FieldValSet("Department2Hours", value);}
			}	

			/// <summary>	
			/// Public property for database field Department3Text.
			/// </summary>	
			public object Department3Text
			{	
 				get {return FieldValGet("Department3Text" );}	
				set {FieldValSet("Department3Text", value);}
			}	

			/// <summary>	
			/// Public property for database field Department3CostingPerHour.
			/// </summary>	
			public object Department3CostingPerHour
			{	
 				get {return FieldValGet("Department3CostingPerHour" );}	
				set {FieldValSet("Department3CostingPerHour", value);}
			}	

			/// <summary>	
			/// Public property for database field Department3Hours.
			/// </summary>	
			public object Department3Hours
			{	
 				get {return FieldValGet("Department3Hours" );}	
				set {FieldValSet("Department3Hours", value);}
			}	

			/// <summary>	
			/// Public property for database field Department4CostingPerHour.
			/// </summary>	
			public object Department4CostingPerHour
			{	
 				get {return FieldValGet("Department4CostingPerHour" );}	
				set {FieldValSet("Department4CostingPerHour", value);}
			}	

			/// <summary>	
			/// Public property for database field Department4Text.
			/// </summary>	
			public object Department4Text
			{	
 				get {return FieldValGet("Department4Text" );}	
				set {FieldValSet("Department4Text", value);}
			}	

			/// <summary>	
			/// Public property for database field Department4Hours.
			/// </summary>	
			public object Department4Hours
			{	
 				get {return FieldValGet("Department4Hours" );}	
				set {FieldValSet("Department4Hours", value);}
			}	

			/// <summary>	
			/// Public property for database field ManufacturingExpensePc.
			/// </summary>	
			public object ManufacturingExpensePc
			{	
 				get {return FieldValGet("ManufacturingExpensePc" );}	
				set {FieldValSet("ManufacturingExpensePc", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense1Text.
			/// </summary>	
			public object ExtraExpense1Text
			{	
 				get {return FieldValGet("ExtraExpense1Text" );}	
				set {FieldValSet("ExtraExpense1Text", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense1CostingPerHour.
			/// </summary>	
			public object ExtraExpense1CostingPerHour
			{	
 				get {return FieldValGet("ExtraExpense1CostingPerHour" );}	
				set {FieldValSet("ExtraExpense1CostingPerHour", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense1Hours.
			/// </summary>	
			public object ExtraExpense1Hours
			{	
 				get {return FieldValGet("ExtraExpense1Hours" );}	
				set {FieldValSet("ExtraExpense1Hours", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense2Text.
			/// </summary>	
			public object ExtraExpense2Text
			{	
 				get {return FieldValGet("ExtraExpense2Text" );}	
				set {FieldValSet("ExtraExpense2Text", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense2CostingPerHour.
			/// </summary>	
			public object ExtraExpense2CostingPerHour
			{	
 				get {return FieldValGet("ExtraExpense2CostingPerHour" );}	
				set {FieldValSet("ExtraExpense2CostingPerHour", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense2Hours.
			/// </summary>	
			public object ExtraExpense2Hours
			{	
 				get {return FieldValGet("ExtraExpense2Hours" );}	
				set {FieldValSet("ExtraExpense2Hours", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense3Text.
			/// </summary>	
			public object ExtraExpense3Text
			{	
 				get {return FieldValGet("ExtraExpense3Text" );}	
				set {FieldValSet("ExtraExpense3Text", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense3CostingPerHour.
			/// </summary>	
			public object ExtraExpense3CostingPerHour
			{	
 				get {return FieldValGet("ExtraExpense3CostingPerHour" );}	
				set {FieldValSet("ExtraExpense3CostingPerHour", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense3Hours.
			/// </summary>	
			public object ExtraExpense3Hours
			{	
 				get {return FieldValGet("ExtraExpense3Hours" );}	
				set {FieldValSet("ExtraExpense3Hours", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense4Text.
			/// </summary>	
			public object ExtraExpense4Text
			{	
 				get {return FieldValGet("ExtraExpense4Text" );}	
				set {FieldValSet("ExtraExpense4Text", value);}
			}	

			/// <summary>	
			/// Public property for database field ExtraExpense4.
			/// </summary>	
			public object ExtraExpense4
			{	
 				get {return FieldValGet("ExtraExpense4" );}	
				set {FieldValSet("ExtraExpense4", value);}
			}	

			/// <summary>	
			/// Public property for database field AdministrationPc.
			/// </summary>	
			public object AdministrationPc
			{	
 				get {return FieldValGet("AdministrationPc" );}	
				set {FieldValSet("AdministrationPc", value);}
			}	

			/// <summary>	
			/// Public property for database field DistributionPc.
			/// </summary>	
			public object DistributionPc
			{	
 				get {return FieldValGet("DistributionPc" );}	
				set {FieldValSet("DistributionPc", value);}
			}	

			/// <summary>	
			/// Public property for database field ProfitPc.
			/// </summary>	
			public object ProfitPc
			{	
 				get {return FieldValGet("ProfitPc" );}	
				set {FieldValSet("ProfitPc", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense1Text.
			/// </summary>	
			public object AdditionalExpense1Text
			{	
 				get {return FieldValGet("AdditionalExpense1Text" );}	
				set {FieldValSet("AdditionalExpense1Text", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense1.
			/// </summary>	
			public object AdditionalExpense1
			{	
 				get {return FieldValGet("AdditionalExpense1" );}	
				set {FieldValSet("AdditionalExpense1", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense2Text.
			/// </summary>	
			public object AdditionalExpense2Text
			{	
 				get {return FieldValGet("AdditionalExpense2Text" );}	
				set {FieldValSet("AdditionalExpense2Text", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense2.
			/// </summary>	
			public object AdditionalExpense2
			{	
 				get {return FieldValGet("AdditionalExpense2" );}	
				set {FieldValSet("AdditionalExpense2", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense3Text.
			/// </summary>	
			public object AdditionalExpense3Text
			{	
 				get {return FieldValGet("AdditionalExpense3Text" );}	
				set {FieldValSet("AdditionalExpense3Text", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense3.
			/// </summary>	
			public object AdditionalExpense3
			{	
 				get {return FieldValGet("AdditionalExpense3" );}	
				set {FieldValSet("AdditionalExpense3", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense4Text.
			/// </summary>	
			public object AdditionalExpense4Text
			{	
 				get {return FieldValGet("AdditionalExpense4Text" );}	
				set {FieldValSet("AdditionalExpense4Text", value);}
			}	

			/// <summary>	
			/// Public property for database field MerchandiseArticlesPc.
			/// </summary>	
			public object MerchandiseArticlesPc
			{	
 				get {return FieldValGet("MerchandiseArticlesPc" );}	
				set {FieldValSet("MerchandiseArticlesPc", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalExpense4Pc.
			/// </summary>	
			public object AdditionalExpense4Pc
			{	
 				get {return FieldValGet("AdditionalExpense4Pc" );}	
				set {FieldValSet("AdditionalExpense4Pc", value);}
			}	

			/// <summary>	
			/// Public property for database field CommissionPc.
			/// </summary>	
			public object CommissionPc
			{	
 				get {return FieldValGet("CommissionPc" );}	
				set {FieldValSet("CommissionPc", value);}
			}	

			/// <summary>	
			/// Public property for database field DiscountPc.
			/// </summary>	
			public object DiscountPc
			{	
 				get {return FieldValGet("DiscountPc" );}	
				set {FieldValSet("DiscountPc", value);}
			}	

			/// <summary>	
			/// Public property for database field AdditionalRebat.
			/// </summary>	
			public object AdditionalRebat
			{	
 				get {return FieldValGet("AdditionalRebat" );}	
				set {FieldValSet("AdditionalRebat", value);}
			}	
	
			/// <summary>	
			/// Public property for database field AssemblyVersion.
			/// </summary>	
			public object AssemblyVersion {
 				get {return FieldValGet("AssemblyVersion" );}	
				set {FieldValSet("AssemblyVersion", value);}
			}	

			/// <summary>	
			/// Retrieve true if article has a assembly.
			/// </summary>	
			public bool HasAssembly
			{
				get
				{
					// Each access runs a COUNT query through Assembly, so callers that read this
					// several times query several times.
					return (this.Assembly.Count(this.AssemblyVersion.ToString()) > 0);
				}
			}

			/// <summary>	
			/// Get purchase price unit.
			/// </summary>	
			public object PurchasePriceUnit
			{
				get
				{
					// Fixed at 1, so the division in PurchasePriceIncludingAssemblies leaves the
					// price as it is.
					return 1;
				}
			}

			/// <summary>	
			/// Get purchase price (/article.PurchasePriceUnit).
			/// </summary>	
			public object PurchasePrice
			{
				get
				{
					double baseValue = 0;

					// When the article cannot be read, this returns 0 and raises no error.
					// Surcharge and IdPurchaseSurcharge follow the same rule.
					if (this.Articles.Read(this.IdArticle.ToString(), ExHandler.enuExHandling.IgnoreException))
					{
						baseValue = DataHandler.CDouble(this.Articles.PurchasePrice);
					}

					return baseValue;
				}
			}

			/// <summary>	
			/// Get the manufacturing costing.
			/// </summary>	
			public double ManufacturingCosting
			{
				get
				{
					try
					{
						// Passing false leaves the merchandise share out. MerchandiseArticles
						// supplies that share separately.
						double baseValue = this.PurchasePriceIncludingAssemblies(false);

						// Without assembly items the bare purchase price is returned, and every
						// expense field is ignored.
						if (!this.HasAssembly)
						{
							return baseValue;
						}

						// Overhead is applied after additional material, so it also falls on the
						// material surcharge and the fixed AdditionalMaterial amount.
						double tempValue = Routines.CalcDiscountSupplement(baseValue, DataHandler.CFloat(this.AdditionalMaterialPc));

						baseValue += tempValue + DataHandler.CDouble(this.AdditionalMaterial);

						tempValue = Routines.CalcDiscountSupplement(baseValue, DataHandler.CFloat(this.OverheadExpensePc));

						baseValue += tempValue;

						double DepartmentExpense = 0;
						tempValue = DataHandler.CFloat(this.Department1Hours) * DataHandler.CFloat(this.Department1CostingPerHour);
						DepartmentExpense += tempValue;

						tempValue = DataHandler.CFloat(this.Department2Hours) * DataHandler.CFloat(this.Department2CostingPerHour);
						DepartmentExpense += tempValue;

						tempValue = DataHandler.CFloat(this.Department3Hours) * DataHandler.CFloat(this.Department3CostingPerHour);
						DepartmentExpense += tempValue;

						tempValue = DataHandler.CFloat(this.Department4Hours) * DataHandler.CFloat(this.Department4CostingPerHour);
						DepartmentExpense += tempValue;

						// ManufacturingExpensePc is a surcharge on the department labour total
						// only: 2 h at 50 plus 1 h at 30 with 10% gives 130 + 13 = 143.
						tempValue = Routines.CalcDiscountSupplement(DepartmentExpense, DataHandler.CFloat(this.ManufacturingExpensePc));

						DepartmentExpense += tempValue;

						baseValue += DepartmentExpense;

						// Extra expenses 1 to 3 are added after all percentage steps, so no
						// surcharge applies to them. ExtraExpense4 is a fixed amount.
						tempValue = DataHandler.CFloat(this.ExtraExpense1Hours) * DataHandler.CFloat(this.ExtraExpense1CostingPerHour);
						baseValue += tempValue;

						tempValue = DataHandler.CFloat(this.ExtraExpense2Hours) * DataHandler.CFloat(this.ExtraExpense2CostingPerHour);
						baseValue += tempValue;

						tempValue = DataHandler.CFloat(this.ExtraExpense3Hours) * DataHandler.CFloat(this.ExtraExpense3CostingPerHour);
						baseValue += tempValue;

						baseValue += DataHandler.CDouble(this.ExtraExpense4);

						return baseValue;
					}
					catch (Exception ex)
					{
						_clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
						return 0;
					}
				}
			}

			/// <summary>	
			/// Get the merchandise costing.
			/// </summary>	
			public double MerchandiseArticles
			{
				get
				{
					try
					{
						// This is the difference between the price with merchandise articles and
						// the price without them, so it is 0 when both calls agree. Each call
						// re-counts assembly items and may read the database again.
						double baseValue = this.PurchasePriceIncludingAssemblies(true) - this.PurchasePriceIncludingAssemblies(false);

						return baseValue;
					}
					catch (Exception ex)
					{
						_clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
						return 0;
					}
				}
			}

			/// <summary>	
			/// Retrieve the surcharge.
			/// </summary>	
			public object Surcharge
			{
				get
				{
					double result = 0;

					if (this.Articles.Read(this.IdArticle.ToString(), ExHandler.enuExHandling.IgnoreException))
					{
						result = DataHandler.CDouble(this.Articles.SurchargeIncludingAssemblies);
					}

					return result;
				}
			}

			/// <summary>	
			/// Retrieve the id for the purchase surcharge.
			/// </summary>	
			public object IdPurchaseSurcharge
			{
				get
				{
					int result = 0;

					if (this.Articles.Read(this.IdArticle.ToString(), ExHandler.enuExHandling.IgnoreException))
					{
						result = DataHandler.CInt(this.Articles.IdPurchaseSurcharge);
					}

					return result;
				}
			}

			/// <summary>	
			/// Calculate the surcharge for the assembly.
			/// </summary>	
			public double SurchargeIncludingAssemblies
			{
				get
				{
					// An assembly takes its surcharge from its items. The article surcharge
					// constant is used only without items.
					if (this.HasAssembly)
					{
						return this.Assembly.Surcharge;
					}

					if (DataHandler.CString(this.IdPurchaseSurcharge) == "")
						return 0;
					
					// Every failed lookup gives 0, so no surcharge is charged.
					if (!this.Constants.Read("ARTSURCHARGE", Convert.ToInt32(this.IdPurchaseSurcharge), ExHandler.enuExHandling.IgnoreException))
						return 0;
					
					if (!this.Articles.Read(this.IdArticle.ToString(), ExHandler.enuExHandling.IgnoreException))
						return 0;
					
					// Purchase price is passed twice and quantity 1 is fixed. The last argument is
					// 0.
					return this.Articles.Surcharge(DataHandler.CString(this.Constants.Details), 
						1, 
						DataHandler.CDouble(this.PurchasePrice), 
						DataHandler.CDouble(this.PurchasePrice), 
						DataHandler.CDouble(this.Articles.ListPrice), 
						(uint)DataHandler.CInt(this.PurchasePriceUnit), 
						DataHandler.CFloat(this.Articles.MaterialWeightKg),0);
						
				}
			}

			/// <summary>	
			/// Count assembly items.
			/// </summary>	
			public int Count()
			{
				string query;

				try
				{
					// AssemblyVersion is concatenated into the SQL unquoted, so it must hold a
					// numeric value.
					query = "SELECT COUNT(*) FROM " + this.Assembly.Tablename + " WHERE AssemblyVersion=" + this.AssemblyVersion;

					this.Command.CommandText = query;
					return DataHandler.CInt(this.Command.ExecuteScalar());
				}
				catch (Exception	ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
					return 0;
				}
				finally
				{
					// Resets the shared command even on failure, so no later query inherits this
					// text.
					this.CommandClear();
				}
			}

			/// <summary>	
			/// Resolve an assembly item.
			/// </summary>	
			public DataTable ResolveAssembly()
			{
				return this.ResolveAssembly(false);
			}

				/// <summary>	
			/// Resolve an assembly item.
			/// </summary>	
			public DataTable ResolveAssembly(bool onlyArticles)
			{
				DataTable dt = new DataTable();
				DataColumn column;

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.Int32");
				column.ColumnName = "Line";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.String");
				column.ColumnName = "PosNr";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.String");
				column.ColumnName = "IdArticle";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.String");
				column.ColumnName = "DescriptionLine1";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.String");
				column.ColumnName = "DescriptionLine2";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.String");
				column.ColumnName = "PurchaseMeasure";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.Int32");
				column.ColumnName = "PurchasePriceUnit";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.String");
				column.ColumnName = "ArticleType";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.Double");
				column.ColumnName = "Quantity";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.Double");
				column.ColumnName = "TotalQuantity";
				dt.Columns.Add(column);

				column = new DataColumn();
				column.DataType = System.Type.GetType("System.Boolean");
				column.ColumnName = "MustHaveStock";
				dt.Columns.Add(column);

				// The column layout is built before this check, so callers always get the same
				// schema, and with no items the table is empty.
				if (!this.HasAssembly)
				{
					return dt;
				}

				try
				{
					int line = 1;

					DataTable dtAssembly = this.Assembly.Query("", ExHandler.enuExHandling.ShowErrorMessage);

					for (int index = 0; index < dtAssembly.Rows.Count; index++)
					{
						// Top level rows pass the same quantity as both own and total quantity.
						// Position numbers start at "1".
						AddArticleToAssembly(ref  dt, ref line, dtAssembly.Rows[index]["ArticleId"].ToString(),
							DataHandler.CDouble(dtAssembly.Rows[index]["Quantity"]), 
							DataHandler.CDouble(dtAssembly.Rows[index]["Quantity"]), (index+1).ToString(), onlyArticles);
					}
				}
				catch (Exception	ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
				}

				return dt;
			}

			/// <summary>	
			/// Add all articles in an assembly.
			/// </summary>	
			void AddArticleToAssembly(ref DataTable dt, ref int line, string sIdArticle, double quantity, double totalQuantity, string posNr, bool onlyArticles)
			{
				try
				{
					// A new Articles object is used per call, because recursion would otherwise
					// overwrite the record being walked.
					Articles clsArticles = new Articles(this.Connection, this.Transaction);

					// An article that cannot be read adds no row and stops its branch. ExMessage
					// shows the error to the user.
					if (clsArticles.Read(sIdArticle, ExHandler.enuExHandling.ShowErrorMessage))
					{
						if (clsArticles.HasAssembly)
						{
							if (!onlyArticles)
							{
								DataRow row = dt.NewRow();

								row["Line"] = line;
								row["ArticleType"] = "S";
								row["DescriptionLine1"] = clsArticles.DescriptionLine1.ToString();
								row["DescriptionLine2"] = clsArticles.DescriptionLine2.ToString();
								row["PurchaseMeasure"] = clsArticles.PurchaseMeasure.ToString();
								row["PurchasePriceUnit"] = DataHandler.CInt(clsArticles.PurchasePriceUnit);
								row["IdArticle"] = clsArticles.ID.ToString();
								row["PosNr"] = posNr;
								row["Quantity"] = quantity;
								row["TotalQuantity"] = totalQuantity;
								row["MustHaveStock"] = DataHandler.CBoolean(clsArticles.MustHaveStock);

								dt.Rows.Add(row);

								line++;

							}

							DataTable dtArticleAssembly = clsArticles.Assembly.Query("", ExHandler.enuExHandling.ShowErrorMessage);

							for (int index = 0; index < dtArticleAssembly.Rows.Count; index++)
							{
								AddArticleToAssembly(ref dt, ref line, dtArticleAssembly.Rows[index]["ArticleId"].ToString(),
									DataHandler.CDouble(dtArticleAssembly.Rows[index]["Quantity"]), 
									DataHandler.CDouble(dtArticleAssembly.Rows[index]["Quantity"]) * totalQuantity, posNr + "." + (index+1).ToString(), onlyArticles);
							}
						}
						else
						{
							DataRow row = dt.NewRow();

							row["Line"] = line;
							row["ArticleType"] = "A";
							row["DescriptionLine1"] = clsArticles.DescriptionLine1.ToString();
							row["DescriptionLine2"] = clsArticles.DescriptionLine2.ToString();
							row["PurchaseMeasure"] = clsArticles.PurchaseMeasure.ToString();
							row["PurchasePriceUnit"] = DataHandler.CInt(clsArticles.PurchasePriceUnit);
							row["IdArticle"] = clsArticles.ID.ToString();
							row["PosNr"] = posNr;
							row["Quantity"] = quantity;
							row["TotalQuantity"] = totalQuantity;
							row["MustHaveStock"] = DataHandler.CBoolean(clsArticles.MustHaveStock);

							dt.Rows.Add(row);

							line++;
						}
					}
				}
				catch (Exception	ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
				}
			}

			/// <summary>	
			/// Retrieve the purchase price including assemblies for the purchase price uni.
			/// </summary>	
			public double PurchasePriceIncludingAssemblies(bool includeMerchandiseArticles)
			{
				try
				{
					if (this.HasAssembly)
					{
						return this.Assembly.PurchasePrice(includeMerchandiseArticles);
					}

					// Guards against division by zero.
					int unit = Convert.ToInt32(this.PurchasePriceUnit);

					if (unit == 0)
						unit = 1;
					
					return Convert.ToDouble(this.PurchasePrice) / unit;
				}
				catch (Exception ex)
				{
					this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
					return 0;
				}
			}

			/// <summary>	
			/// Calculate the sales prices.
			/// </summary>	
			public double CalcSalesPrice(double manufacturingCosting, double merchandiseArticles)
			{
				try
				{
					double baseValue  = 0.0;

					// Administration and distribution are both taken from the bare manufacturing
					// cost, not chained. Profit is then taken from the sum: with cost 100, 10%
					// admin, 5% dist and 20% profit the steps give 115, then 138.
					double tempAdmin = Routines.CalcDiscountSupplement(manufacturingCosting, DataHandler.CFloat(this.AdministrationPc));

					double tempDist = Routines.CalcDiscountSupplement(manufacturingCosting, DataHandler.CFloat(this.DistributionPc));

					baseValue += manufacturingCosting + tempAdmin + tempDist;
            
					double tempValue  = Routines.CalcDiscountSupplement(baseValue, DataHandler.CFloat(this.ProfitPc));
        	
					baseValue += tempValue;
            
					// Merchandise articles carry only their own percentage. They are added after
					// profit, so profit is never charged on them.
					tempValue  = Routines.CalcDiscountSupplement(merchandiseArticles, DataHandler.CFloat(this.MerchandiseArticlesPc));

					baseValue += merchandiseArticles + tempValue;

					// The AdditionalExpense4Pc supplement is taken from the base before expenses 1
					// to 3 are added, so those fixed amounts get no percentage surcharge.
					tempValue = Routines.CalcDiscountSupplement(baseValue, DataHandler.CFloat(this.AdditionalExpense4Pc));

					baseValue += DataHandler.CDouble(this.AdditionalExpense1) + DataHandler.CDouble(this.AdditionalExpense2) + 
						DataHandler.CDouble(this.AdditionalExpense3) + tempValue;

					// Discount is grossed up on the net base, so it equals its percentage of the
					// final price: with base 90 and DiscountPc 10, 10 * 90 / 90 = 10 is added,
					// giving 100, and 10% of 100 is the 10 added. A value of exactly 100 divides
					// by zero and gives infinity or NaN, not an exception.
					tempValue  = DataHandler.CDouble(this.DiscountPc) * (baseValue / (100.0 - DataHandler.CDouble(this.DiscountPc)));

					// Commission is grossed up on the same base as the discount, not on the base
					// plus discount, so the two do not compound with each other.
					double tempValue2 = DataHandler.CDouble(this.CommissionPc) * (baseValue / (100.0 - DataHandler.CDouble(this.CommissionPc)));

					baseValue += tempValue + tempValue2;
                
					// The additional rebate is grossed up last, on the total that already holds
					// discount and commission. Moving this step earlier changes the result.
					tempValue = DataHandler.CDouble(this.AdditionalRebat) * (baseValue / (100.0 - DataHandler.CDouble(this.AdditionalRebat)));
        
					baseValue += tempValue;
				
					return baseValue;
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);

					return 0;    
				}
			}

			/// <summary>
			/// Sums movement quantities for the article between the dates, both ends inclusive.
			/// Rows marked 'INVENTORY' are left out. Returns 0 when there are no rows or on error.
			/// Single quotes in IdArticle are doubled for the literal.
			/// </summary>
			public float SalesQuantity(bool purchase, DateTime datFrom, DateTime datTo, string idCompany)
			{
				string query;

				try
				{
					query = "SELECT SUM(Quantity) FROM tblArticles_Movements WHERE DateOfMovement >= "
						+ DataHandler.CSqlVal(datFrom, DataTypes.enuPeldaTix.TypeDate, mDatabaseType) 
						+ " AND DateOfMovement <= "
						+ DataHandler.CSqlVal(datTo, DataTypes.enuPeldaTix.TypeDate, mDatabaseType) 
						+ " AND IdArticle='" + Convert.ToString(this.IdArticle).Replace("'", "''") + "' AND IsPurchase="
						+ DataHandler.CSqlVal(purchase, DataTypes.enuPeldaTix.TypeBoolean, mDatabaseType)
						+ " AND (Remark IS NULL OR Remark <> 'INVENTORY')";

					// An empty idCompany means all companies. Any other value is turned into an
					// int first.
					if (idCompany != "")
					{
						query += " AND IdCompany=" + DataHandler.CInt(idCompany);

					}

					this.Command.CommandText = query;
					return DataHandler.CFloat(this.Command.ExecuteScalar());
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.LogException);
					return 0;
				}
			}

			/// <summary>	
			/// Load the assembly postions of the current article
			/// </summary>	
			public void LoadAssembly()
			{
				this.LoadAssembly(this.IdArticle.ToString());
			}

			/// <summary>	
			/// Load the assembly postions of the given article
			/// </summary>	
			public void LoadAssembly(string sArticleID)
			{
				try
				{
					string query;

					// Copies the article's master assembly rows under this header's
					// AssemblyVersion. Running it twice inserts the rows twice.
					query = "INSERT INTO " + this.Assembly.Tablename + " (AssemblyVersion, IdArticle, Line, Indent, PosType, ArticleId, Pieces, Quantity ) " 
						+ "SELECT " + this.AssemblyVersion + ", tblArticles_Assemblies.IdArticle, tblArticles_Assemblies.Line, tblArticles_Assemblies.Indent, tblArticles_Assemblies.PosType, tblArticles_Assemblies.ArticleId, tblArticles_Assemblies.Pieces, tblArticles_Assemblies.Quantity "
						+ "FROM tblArticles_Assemblies WHERE (tblArticles_Assemblies.IdArticle='" + (sArticleID ?? "").Replace("'", "''") + "')"
						+ "";

					this.Command.CommandText = query;
					this.Command.ExecuteNonQuery();

					this._iEditMode = TableHandler.enuEditModes.EditModeNone;
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
				}
				finally 
				{
					this.CommandClear();
				}
			}

			// ---------------------------------------------------------------------
			/// <summary>	
			/// Delete current embedded record.
			/// </summary>	
			/// <returns>
			/// bool
			/// </returns>
			/// <param name="dialog">
			/// True: Prompt user for confirmation, false: No confirmation needed.
			/// </param>
			// ---------------------------------------------------------------------
			public override bool Delete(bool dialog)
			{
				string query;
				bool rollbackOwn = false;

				try
				{
					DialogResult result;

					if (dialog)
						result = _clsExHandler.DlgDeleteRecord(this.AssemblyVersion.ToString());
					else
						result = DialogResult.Yes;

					if (result != DialogResult.Yes)
					{
						return false;
					}

					// A transaction is opened only when none is pending, and only an own one is
					// committed, rolled back or cleared. A caller's transaction is left for the
					// caller to finish.
					if (this.Transaction == null)
					{
						this.Transaction = this._conDb.BeginTransaction();
						rollbackOwn = true;
					}
		
					// Items are deleted before the header, so no item row keeps pointing to a
					// header that no longer exists.
					query = "DELETE FROM " + this.Assembly.Tablename + " WHERE AssemblyVersion=" + this.AssemblyVersion;
					this.Command.CommandText = query;
					this.Command.ExecuteNonQuery();

					this.Command.CommandText = "DELETE FROM " + Tablename + SqlWhere;
					this.Command.ExecuteNonQuery();

					if (rollbackOwn)
					{
						this.Transaction.Commit();
					}

					//after deleting no record is actuall - nothing is edited
					EditMode = enuEditModes.EditModeNone;
				
					return true;
				}
				catch (Exception	ex)
				{
					if (rollbackOwn)
					{
						this.Transaction.Rollback();
					}

					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
					return false;
				}
				finally 
				{
					this.CommandClear();
					
					if (rollbackOwn)
					{
						this.Transaction = null;
					}
				}

			}

			public void DeleteAll()
			{
				try
				{
					string query;

					// Removes only the items. The header row stays.
					query = "DELETE FROM " + this.Assembly.Tablename + " WHERE AssemblyVersion=" + this.AssemblyVersion;
					
					this.Command.CommandText = query;
					this.Command.ExecuteNonQuery();
					this._iEditMode = TableHandler.enuEditModes.EditModeNone;
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
				}
				finally 
				{
					this.CommandClear();
				}
			}
			/// <summary>	
			/// Check if Record in database exists.
			/// </summary>	
			/// <returns>
			/// true: Recordset exists in table.
			/// </returns>
			/// <param name="OnEx">
			/// Handling mode of exceptions.
			/// </param>
			// ---------------------------------------------------------------------
			public bool Exists(ExHandler.enuExHandling OnEx)
			{
				bool result = false;

				try
				{
					string query;

					// Counts header rows for AssemblyVersion. On error it reports false.
					query = "SELECT Count(*) FROM " + this.Tablename +
						" WHERE AssemblyVersion=" + this.AssemblyVersion;

					this.Command.CommandText = query;
					if (Convert.ToInt32(this.Command.ExecuteScalar()) != 0)
						result = true;
				}
				catch (Exception	ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
				}
				finally 
				{
					this.CommandClear();
				}
				return result;
			}
		}


}
