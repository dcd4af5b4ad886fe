/*
 * Wraps an OLE DB connection to a password-protected Access database file and reads either one
 * named table or the list of its user tables. Callers set AccessPath, AccessTable and
 * AccessPassword first. Every reader goes through the private ConnectionAccess property, which
 * reuses the cached connection while it is not closed and otherwise opens a new one through
 * GetAccessConnection, trying the Jet or the ACE provider first depending on the file extension. A
 * failed open leaves the cached connection null, so the caller's query then fails inside its own
 * try block. The connection stays open between calls until CloseConnection is called.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;

namespace ZallaFen
{
	/// <summary>
	/// Summary description for SDAccess.
	/// </summary>
	public class SDAccess
	{
		/// <summary>
		/// Cached connection shared by all readers; it is null after a failed open and is replaced
		/// by ConnectionAccess once its state is Closed.
		/// </summary>
		OleDbConnection mconAccess;
		//==========================
		private string mAccessPath = "";
		private string mDataTable = "";
		private string mPassword = "";
		//==========================
		ExHandler mclsExHandler= new ExHandler("MS Access Kommunikation");

		public SDAccess()
		{
		}

		public string AccessPath
		{
			get
			{
				return mAccessPath;
			}
			set
			{
				mAccessPath = value;
			}
		}

		public string AccessTable
		{
			get
			{
				return mDataTable;
			}
			set
			{
				mDataTable = value;
			}
		}

		public string AccessPassword
		{
			get
			{
				return mPassword;
			}
			set
			{
				mPassword = value;
			}
		}

		/// <summary>
		/// tests, if table exists within mda-database
		/// </summary>
		public bool TableExists
		{
			get
			{
				try
				{
					// Existence is tested by fetching the whole table, so any failure (a missing
					// table, an empty name or no connection) makes the property false rather than
					// throwing.
					string strSQL = @" SELECT * FROM " + this.AccessTable;

					using (OleDbCommand myCommand = new OleDbCommand(strSQL, this.ConnectionAccess))
					{
						using (OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand))
						{
							DataTable TempTable = new System.Data.DataTable("tblTemp");
							
							myAdapter.Fill( TempTable );
						}
					}
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		public System.Collections.Generic.List<string> TableNames
		{
            get
            {
                List<string> boxList = new List<string>();
                DataTable myTable;
				int iNumRows;

			    try 
			    {
                    // All restrictions are null, so the schema lists every object; the TABLE_TYPE
                    // test below keeps only rows typed exactly TABLE.
                    myTable = this.ConnectionAccess.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] {null, null, null, null});

				    for (iNumRows = 0;iNumRows<myTable.Rows.Count;iNumRows++)
				    {
					    if (myTable.Rows[iNumRows]["TABLE_TYPE"].ToString()== "TABLE")
					    {
						    boxList.Add(myTable.Rows[iNumRows]["TABLE_NAME"].ToString());
					    }
				    }
				    return boxList;
			    }
			    catch
			    {
				    // Returns the names gathered so far, so a failed connection yields an empty
				    // list instead of an exception.
				    return boxList;
			    }
            }
		}

		private OleDbConnection ConnectionAccess
		{
			get
			{
				try
				{
					// A connection in any state other than Closed is returned as is; a null or
					// closed one falls through to a fresh open.
					if(mconAccess != null)
					{
						if(mconAccess.State != System.Data.ConnectionState.Closed)
						{
							return mconAccess;
						}
					}
					
					// Whenever Routines.FileExtension does not return exactly mdb, ACE is tried
					// first and Jet second; for mdb the order is reversed.
					bool boolXLSX = Routines.FileExtension(this.AccessPath) != "mdb";

					//try office driver 12 first, if file does not end with mdb
					if(boolXLSX)
					{
						if (!this.GetAccessConnection(true, ExHandler.enuExHandling.IgnoreException))
						{
							// The second attempt's result is not checked; if both attempts fail,
							// mconAccess is null and that null is returned.
							this.GetAccessConnection(false, ExHandler.enuExHandling.IgnoreException);
						}					
					}
					else
					{
						if (!this.GetAccessConnection(false, ExHandler.enuExHandling.IgnoreException))
						{
							this.GetAccessConnection(true, ExHandler.enuExHandling.IgnoreException);
						}					
					}
					return mconAccess;
				}
				catch (Exception ex)
				{
					this.mclsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
					return mconAccess;
				}
			}
		}

		/// <summary>
		/// Builds the connection string for the chosen provider, opens it and caches it in
		/// mconAccess, returning true only if Open succeeded. On failure the exception goes to the
		/// handler in the given mode and the cache is reset to null, which lets ConnectionAccess
		/// try the other provider.
		/// </summary>
		private bool GetAccessConnection(bool boUseAce, ExHandler.enuExHandling exHandling)
		{
			bool boSuccessful = false;

			try
			{
				string strMDBPath = this.AccessPath;
				string strConnectionString = "";

				if(boUseAce == false)
				{
					// The two branches differ only in the Provider entry; the database password
					// from AccessPassword is appended last, and an empty value gives an empty
					// entry.
					strConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=False;User ID=Admin;" +
						"Data Source=" + strMDBPath + ";Mode=Share Exclusive";
					strConnectionString = strConnectionString + ";Jet OLEDB:Database Password=" + this.AccessPassword;
				}
				else
				{
					strConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Persist Security Info=False;User ID=Admin;" +
						"Data Source=" + strMDBPath + ";Mode=Share Exclusive";
					strConnectionString = strConnectionString + ";Jet OLEDB:Database Password=" + this.AccessPassword;
				}

				mconAccess = new OleDbConnection (strConnectionString);
				
				mconAccess.Open();

				boSuccessful = true;
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, exHandling);
				mconAccess = null;
			}

			return boSuccessful;
		}

		public void CloseConnection()
		{
			try
			{
				// There is nothing to close if no connection was ever opened or the last open
				// failed; errors from Close are swallowed below.
				if(mconAccess == null)
				{
					return;
				}

				mconAccess.Close();
			}
			catch {}
		}

		public DataTable Query(ExHandler.enuExHandling OnEx)
		{
			try
			{
				// Reads every row of AccessTable through the cached connection and returns a copy
				// named after the table; after any error the handler gets the exception and the
				// result is null.
				string strSQL = @" SELECT * FROM " + this.AccessTable;

				DataTable TempTable = new System.Data.DataTable(this.AccessTable);

				using (OleDbCommand myCommand = new OleDbCommand(strSQL, this.ConnectionAccess))
				{
					using (OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand))
					{
                        myAdapter.Fill(TempTable);
					}
				}

				return TempTable.Copy();
			}
			catch(Exception ex)
			{
				mclsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}

		public DataTable AllDataTables(ExHandler.enuExHandling OnEx)
		{
			try
			{
				DataTable myTable, dtTables;
				DataColumn myNewDatacolumn = null; 
				DataRow myNewDatarow = null;

				int iNumRows, iIndex = 0;
				
				// Builds a two-column table of user table names with an Index that counts only the
				// kept rows: if the schema lists a row of another type followed by tables A and B,
				// A gets 0 and B gets 1.
				myTable = this.ConnectionAccess.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new Object[]{null, null, null, null});

				dtTables = new DataTable("AllDataTables");

				myNewDatacolumn = new DataColumn();
				myNewDatacolumn.DataType = System.Type.GetType("System.String");
				myNewDatacolumn.ColumnName = "Tablename";
				dtTables.Columns.Add(myNewDatacolumn);

				myNewDatacolumn = new DataColumn();
				myNewDatacolumn.DataType = System.Type.GetType("System.Int32");
				myNewDatacolumn.ColumnName = "Index";
				dtTables.Columns.Add(myNewDatacolumn);

				for (iNumRows = 0;iNumRows<myTable.Rows.Count;iNumRows++)
				{
					if (myTable.Rows[iNumRows]["TABLE_TYPE"].ToString()== "TABLE")
					{
						myNewDatarow = dtTables.NewRow();
						myNewDatarow["Tablename"] = myTable.Rows[iNumRows]["TABLE_NAME"].ToString();
						myNewDatarow["Index"] = iIndex;
						dtTables.Rows.Add(myNewDatarow);
						iIndex++;
					}
				}
				
				return dtTables;
			}
			catch(Exception ex)
			{
				mclsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}
	}
}
