/*
 * Reads and writes rows of tblAccounts, holding one account's fields in the base class's field
 * store. The object-typed properties read and write that store by column name. The lookup methods
 * build SQL for the current database type, run it on the shared Command, and load the first row
 * into the store with FillFieldArray. The table methods fill DataTables through an adapter on the
 * same connection and transaction, and FillListControl binds one to a control. Errors go to the
 * inherited exception handler, after which callers get false, null or an empty table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using static ZallaFen.ExHandler;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{	
	public class Accounts:ZallaFen.TableHandlerDb
	{
		public Accounts(IDbConnection conDb):base(conDb)
		{
			// Binds the instance to tblAccounts before any query runs, because every SQL string
			// below is built from Tablename.
			Init();
		}

		public Accounts(IDbConnection conDb, IDbTransaction transaction):base(conDb, transaction)
		{
			Init();
		}

		/// <summary>
		/// Both constructors call this, so the table name is set the same way with or without a
		/// transaction.
		/// </summary>
		private void Init()
		{
			Init("tblAccounts");
		}

		public object ID
		{
			get{return this.FieldValGet("ID");}
			set{this.FieldValSet("ID",value);}
		}

		public object Lettering
		{
			get{return this.FieldValGet("Lettering");}
			set{this.FieldValSet("Lettering",value);}
		}

		public object VAT
		{
			get{return this.FieldValGet("VAT");}
			set{this.FieldValSet("VAT",value);}
		}

		public object IsCashAccount
		{
			get{return this.FieldValGet("IsCashAccount");}
			set{this.FieldValSet("IsCashAccount",value);}
		}

		public object VATCode
		{
			get{return this.FieldValGet("VATCode");}
			set{this.FieldValSet("VATCode",value);}
		}

		public DataTable GetCashAccountsTable()
		{
			// If the query throws before the assignment below, this empty table is returned
			// instead of null, unlike GetTable, which returns null.
			DataTable dtReturn = new DataTable("DocTypes");

			try
			{
				string strSql;
				// The boolean literal depends on the database type, so it comes from CSqlBool
				// instead of being hard-coded.
				strSql = "SELECT * FROM " + this.Tablename + " WHERE IsCashAccount=" + 
					DataHandler.CSqlBool(true, this.mDatabaseType) + 
					" ORDER BY ID ASC";
				IDataAdapter adapter =  SDDBConnection.GetAdapter(_conDb, Transaction, strSql);
				DataSet dataSet = new DataSet("CashAccounts");
				adapter.Fill(dataSet);

				dtReturn = dataSet.Tables[0];
			}
			catch (Exception eX)
			{
				this._clsExHandler.HandleException(eX, enuExHandling.IgnoreException);				
			}
			return dtReturn;
		}

		/// <summary>
		/// Loads the matching account with the smallest ID above sIdAccount, comparing IDs as
		/// strings. For example, with matching IDs '1000', '1200' and '2000', passing '1000' loads
		/// '1200' and passing '2000' returns false. Calling it again with the last loaded ID steps
		/// through the matches in ID order.
		/// </summary>
		public bool ReadNextAccount(string sIdAccount, double dblVat, bool bIsCashAccount, enuExHandling onEx = enuExHandling.IgnoreException)
		{
			IDataReader myDataReader = null;
			string strQuery;
			try
			{				
				// Doubling quotes keeps an apostrophe inside the literal, so O'B becomes O''B. A
				// null ID concatenates as empty, giving ID>'', which matches every non-empty ID.
				string sIdAccountSql = sIdAccount == null ? null : sIdAccount.Replace("'", "''");
				strQuery = "";
				// SQL Server needs TOP 1, while the other branch uses LIMIT 1 for the same
				// single-row result.
				if(this.mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || this.mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
				{
					strQuery = "SELECT TOP 1 * FROM " + this.Tablename + 
						" WHERE" + 
						" IsCashAccount=" + DataHandler.CSqlBool(bIsCashAccount, this.mDatabaseType) + 
						" AND VAT=" + DataHandler.CSqlNum(dblVat) + 
						" AND ID>'" + sIdAccountSql + "'" +
						" ORDER BY ID ASC";
				}
				else
				{
					strQuery = "SELECT * FROM " + this.Tablename + 
						" WHERE" + 
						" IsCashAccount=" + DataHandler.CSqlBool(bIsCashAccount, this.mDatabaseType) + 
						" AND VAT=" + DataHandler.CSqlNum(dblVat) + 
						" AND ID>'" + sIdAccountSql + "'" +
						" ORDER BY ID ASC LIMIT 1";
				}
				this.Command.CommandText	= strQuery;
				myDataReader				= this.Command.ExecuteReader();
				// Only the first row is used. FillFieldArray copies it into the field store, so
				// the properties return its values afterwards.
				if(myDataReader.Read())
				{
					FillFieldArray(myDataReader);					
					return true;
				}
				else
				{
					return false;
				}
			}
			catch(Exception ex)
			{
				this._clsExHandler.HandleException(ex, onEx);
				return false;
			}
			finally
			{
				// This cleanup runs on every path, including the returns inside try and the catch.
				if(myDataReader!=null)
				{
					myDataReader.Close();
					myDataReader.Dispose();
				}
				this.CommandClear();
			}
		}

		/// <summary>
		/// Tries the first cash account with the given VAT and, if there is none, falls back to the
		/// first cash account of any VAT. It returns false only when no cash account exists or a
		/// query fails.
		/// </summary>
		public bool ReadCashAccount(double dblVat, enuExHandling onEx = enuExHandling.IgnoreException)
		{
			IDataReader myDataReader = null;
			string strQuery;
			try
			{				
				strQuery = "";
				if(this.mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || this.mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
				{
					strQuery = "SELECT TOP 1 * FROM " + this.Tablename + 
						" WHERE" + 
						" IsCashAccount=" + DataHandler.CSqlBool(true, this.mDatabaseType) + 
						" AND VAT=" + DataHandler.CSqlNum(dblVat) + 
						" ORDER BY ID ASC";
				}
				else
				{
					strQuery = "SELECT * FROM " + this.Tablename + 
						" WHERE" + 
						" IsCashAccount=" + DataHandler.CSqlBool(true, this.mDatabaseType) + 
						" AND VAT=" + DataHandler.CSqlNum(dblVat) +
						" ORDER BY ID ASC LIMIT 1";
				}

				this.Command.CommandText	= strQuery;
				myDataReader				= this.Command.ExecuteReader();
				if(myDataReader.Read())
				{
					FillFieldArray(myDataReader);
					return true;
				}
				else if(myDataReader!=null)
				{
					// The first reader is closed and the command cleared before the fallback query
					// reuses the same Command.
					myDataReader.Close();	
				}
				this.CommandClear();

				if(this.mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer || this.mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress)
				{
					strQuery = "SELECT TOP 1 * FROM "  + this.Tablename + 
						" WHERE" + 
						" IsCashAccount=" + DataHandler.CSqlBool(true, this.mDatabaseType) + 						
						" ORDER BY ID ASC";
				}
				else
				{
					strQuery = "SELECT * FROM " + this.Tablename + 
						" WHERE" + 
						" IsCashAccount=" + DataHandler.CSqlBool(true, this.mDatabaseType) + 						
						" ORDER BY ID ASC LIMIT 1";
				}

				this.Command.CommandText	= strQuery;
				myDataReader				= this.Command.ExecuteReader();
				if(myDataReader.Read())
				{
					FillFieldArray(myDataReader);					
					return true;
				}
				else
				{
					return false;
				}
			}
			catch(Exception ex)
			{
				this._clsExHandler.HandleException(ex, onEx);
				return false;
			}
			finally
			{
				if(myDataReader!=null)
				{
					myDataReader.Close();
					myDataReader.Dispose();
				}
				this.CommandClear();
			}
		}

		public void FillListControl(Control ctlX)
		{
			this.FillListControl(ctlX, null, false);
		}

		public void FillListControl(Control ctlX, string emptyItem)
		{
			this.FillListControl(ctlX, emptyItem, false);
		}

		/// <summary>
		/// Lettering is shown as the text and ID is used as the value. The other two overloads pass
		/// null and false.
		/// </summary>
		public void FillListControl(Control ctlX, string emptyItem, bool onlyCashAccounts)
		{
			try
			{
				ZallaFen.ScreenHandler.ListControlFill(ctlX, this.GetTable(onlyCashAccounts), "Lettering", "ID", false, emptyItem);
			}
			catch (Exception eX)
			{
				this._clsExHandler.HandleException(eX, enuExHandling.IgnoreException);				
			}
		}
        
		public DataTable GetTable()
		{
			return this.GetTable(false);
		}

		/// <summary>
		/// Returns null on failure, so callers must check for null before using the result.
		/// </summary>
		public DataTable GetTable(bool onlyCashAccounts)
		{
			try
			{
				string strSql;
				strSql = "SELECT * FROM " + this.Tablename +
					" ORDER BY ID ASC";

				if(onlyCashAccounts)
				{
					strSql = "SELECT * FROM " + this.Tablename + 
						" WHERE IsCashAccount=" + 
						DataHandler.CSqlBool(true, this.mDatabaseType) + 
						" ORDER BY ID ASC";
				}

				DataSet dataSet = new DataSet(this.Tablename);
				IDataAdapter MyDataAdapter =  SDDBConnection.GetAdapter(_conDb, Transaction, strSql);
				MyDataAdapter.Fill(dataSet);

				return dataSet.Tables[0];
			}
			catch (Exception eX)
			{
				this._clsExHandler.HandleException(eX, enuExHandling.IgnoreException);				
				return null;
			}			
		}

		public DataTable GetTable(string DisplayMember, string ValueMember)
		{
			return this.GetTable(DisplayMember, ValueMember, false);
		}
		public DataTable GetTable(string DisplayMember, string ValueMember, bool onlyCashAccounts)
		{
			DataTable dtReturn = null;

			try
			{
				string sSql;
				// The alias names are inserted unchanged, so they must be valid column identifiers
				// for the database.
				sSql = "SELECT ID AS " + ValueMember + ", Lettering AS " + DisplayMember + " FROM " + this.Tablename;

                if (onlyCashAccounts)
                {
                    sSql += " WHERE IsCashAccount=" + DataHandler.CSqlBool(true, this.mDatabaseType);
                }
				sSql += " ORDER BY ID ASC";

				DataSet dsTemp = new DataSet(this.Tablename);
				IDataAdapter MyDataAdapter =  SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				MyDataAdapter.Fill(dsTemp);

				// Copy gives a table that does not belong to dsTemp, so dsTemp can be disposed
				// while the copy is returned.
				dtReturn = dsTemp.Tables[0].Copy();
				dsTemp.Dispose();
			}
			catch (Exception eX)
			{
				this._clsExHandler.HandleException(eX, enuExHandling.IgnoreException);				
			}
			return dtReturn;
		}
	}
}
