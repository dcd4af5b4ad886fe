/*
 * Reads worksheets through OLE DB and creates new workbook files by late-bound COM automation of
 * Excel. Callers set ExcelPath, which also picks VersionExcel from the extension, then ExcelSheet
 * and the HDR, IMEX and Export options. The private ConnectionExcel property builds and caches the
 * one connection used by SheetNames, SheetExists, Query and the row inserts of
 * CreateExcelDataTable. CreateExcelDataTable first calls CreateExcelFileWithTableSchema to save a
 * workbook with a header row, then inserts each row with a generated INSERT, so the sheet and
 * column names in the SQL must match those written to the file. An optional ResourceManager
 * translates these names when useTranslation is true.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Resources;
using System.Collections.Generic;

namespace ZallaFen
{
	/// <summary>
	/// Summary description for SDExcel.
	/// </summary>
	public class SDExcel
	{
		/// <summary>
		/// Cached connection shared by all readers and the inserts; it is null after a failed open
		/// and is replaced once its state is Closed.
		/// </summary>
		OleDbConnection mconExcel;

		/// <summary>
		/// Written into Extended Properties as Excel &lt;n&gt;.0, and compared with 12 to choose
		/// which provider is tried first.
		/// </summary>
		private int mVersionExcel = 8;
		private string mExcelPath = "";
		private string mExcelSheet = "";
		/// <summary>
		/// Appended unchanged as the HDR entry of Extended Properties.
		/// </summary>
		private string mHDR = "Yes";
		/// <summary>
		/// Appended as the IMEX entry only when Export is false.
		/// </summary>
		private int mIMEX = 1;
		private int iMode = 3;
		private bool boExport;
		/// <summary>
		/// Optional translator; it stays null with the parameterless constructor, and Translate
		/// then returns its input, upper-casing only a few fixed words.
		/// </summary>
		private ResourceManager mDictionary;

		ExHandler mclsExHandler= new ExHandler("MS Excel Kommunikation");

		public SDExcel()
		{
		}

		public SDExcel(ResourceManager Translator)
		{
			mDictionary=Translator;
		}

		public int VersionExcel
		{
			get
			{
				return mVersionExcel;
			}
			set
			{
				mVersionExcel = value;
			}
		}
		public string ExcelPath
		{
			get
			{
				return mExcelPath;
			}
			set
			{
				mExcelPath = value;
				// Both checks run: a path ending in xlsx does not end in xls, so only the second
				// check sets 12. Any other ending keeps the previous version, and the checks are
				// case-sensitive, so a path ending in XLS changes nothing. A null path throws here
				// after the field has been set.
				if (mExcelPath.EndsWith("xls"))
				{
					mVersionExcel=8;
				}

				if (mExcelPath.EndsWith("xlsx"))
				{
					mVersionExcel = 12;
				}
			}
		}
		public string ExcelSheet
		{
			get
			{
				return mExcelSheet;
			}
			set
			{
				mExcelSheet = value;
			}
		}
		public string HDR
		{
			get
			{
				return mHDR;
			}
			set
			{
				mHDR = value;
			}
		}
		public int Mode
		{
			get
			{
				return iMode;
			}
			set
			{
				iMode = value;
			}
		}
		public bool Export
		{
			get
			{
				return boExport;
			}
			set
			{
				boExport = value;
			}
		}
		public int IMEX
		{
			get
			{
				return mIMEX;
			}
			set
			{
				mIMEX = value;
			}
		}

		public System.Collections.Generic.List<string> SheetNames
		{
			get
			{
				System.Collections.Generic.List<string> outList = new List<string>();
				try
				{
					// Only table names ending in $ are kept, and StringUtilities.Truncate is
					// called with Length - 1 to drop that last character, so Sheet1$ is listed as
					// Sheet1.
					DataTable dtSchema = this.ConnectionExcel.GetSchema("Tables");

					string strSheetname = "";

					if(dtSchema != null)
					{
						for(int i = 0; i < dtSchema.Rows.Count; i++)
						{
							strSheetname = dtSchema.Rows[i]["TABLE_NAME"].ToString();
							if(strSheetname.EndsWith("$"))
							{
								outList.Add(StringUtilities.Truncate(strSheetname, strSheetname.Length - 1));
							}
						}
					}

					return outList;
				}
                catch
                {
                    // Returns the names gathered before the failure; with no connection the list
                    // is empty.
                    return outList;
                }
			}
		}

		public bool SheetExists
		{
			get
			{
				try
				{
					string strSQL = "";
					// Sheets are addressed as [name$]. A name already ending in $ is used as is
					// and any other name gets $ appended, so Data and Data$ both query [Data$].
					if (ExcelSheet.EndsWith("$"))
					{
						strSQL = " SELECT * FROM [" + this.ExcelSheet + "]";
					}
					else
					{
						strSQL = " SELECT * FROM [" + this.ExcelSheet + "$]";
					}

					using (OleDbCommand myCommand = new OleDbCommand(strSQL, this.ConnectionExcel))
					{
						using (OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand))
						{
							DataTable TempTable = new System.Data.DataTable("tblTemp");
							
							myAdapter.Fill( TempTable );
						}
					}

					// Reached only if the SELECT filled without error; a missing sheet and a
					// failed connection both return false.
					return true;
				}
				catch
				{
					return false;
				}
			}
		}

		private OleDbConnection ConnectionExcel 
		{
			get
			{
				try
				{
					// A connection in any state other than Closed is reused; otherwise a new one
					// is opened below.
					if(mconExcel != null)
					{
						if(mconExcel.State != System.Data.ConnectionState.Closed)
						{
							return mconExcel;
						}
					}
					
					// Version 12 tries ACE first and Jet second; any other value, including the
					// default 8, tries Jet first.
					string strVersionXLSX = DataHandler.CString(VersionExcel);
					bool boolXLSX = strVersionXLSX == "12";

					//check if office driver 12 is present, if file version number is 12
					if(boolXLSX)
					{
						if (!this.GetExcelConnection(true, ExHandler.enuExHandling.IgnoreException))
						{
							// The second attempt's result is unchecked; if both fail, mconExcel is
							// null and that null is returned.
							this.GetExcelConnection(false, ExHandler.enuExHandling.IgnoreException);
						}					
					}
					else
					{
						if (!this.GetExcelConnection(false, ExHandler.enuExHandling.IgnoreException))
						{
							this.GetExcelConnection(true, ExHandler.enuExHandling.IgnoreException);
						}					
					}
					return mconExcel;
				}
				catch (Exception ex)
				{
					this.mclsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
					return mconExcel;
				}
			}
		}

		private bool GetExcelConnection(bool boUseAce, ExHandler.enuExHandling exHandling)
		{
			bool boSuccessful = false;

			try
			{
				string strExcelPath = this.ExcelPath;
				string strVersion = DataHandler.CString(VersionExcel);
				string strConnectionString = "";

				if(boUseAce == false)
				{
					// The Extended Properties value opens a quote here that one of the branches
					// below closes. For example, version 8 with HDR Yes, Export false and IMEX 1
					// gives Extended Properties="Excel 8.0;HDR=Yes;IMEX=1".
					strConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Persist Security Info=True;" +
						"Data Source=" + strExcelPath + ";Mode=3;Extended Properties=\"Excel " + strVersion + ".0;" + 
						"HDR=" + HDR;
				}
				else
				{
					strConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Persist Security Info=True;" +
						"Data Source=" + strExcelPath + ";Mode=3;Extended Properties=\"Excel " + strVersion + ".0;" + 
						"HDR=" + HDR;
				}

				// When Export is true, IMEX is left out and only the version and HDR entries
				// remain.
				if(this.Export == false)
				{
					strConnectionString = strConnectionString + ";IMEX=" + this.IMEX + "\"";
				}
				else
				{
					strConnectionString = strConnectionString + "\"";
				}

				mconExcel = new OleDbConnection (strConnectionString);

				mconExcel.Open();

				boSuccessful = true;
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, exHandling);
				// Resetting to null lets ConnectionExcel fall back to the other provider.
				mconExcel = null;
			}

			return boSuccessful;
		}

		public void CloseConnection()
		{
			try
			{
				if(mconExcel == null)
				{
					return;
				}

				// Errors from Close are swallowed, so this never throws.
				mconExcel.Close();
			}
			catch {}
		}

		/// <summary>
		/// Returns a copy of the sheet's rows in a table named after ExcelSheet exactly as given,
		/// with or without the $. After any error the handler gets the exception and the result is
		/// null.
		/// </summary>
		public DataTable Query(ExHandler.enuExHandling OnEx)
		{
			try
			{
				string strSQL = "";
				if (ExcelSheet.EndsWith("$"))
				{
					strSQL = " SELECT * FROM [" + this.ExcelSheet + "]";
				}
				else
				{
					strSQL = " SELECT * FROM [" + this.ExcelSheet + "$]";
				}

				DataTable TempTable = new System.Data.DataTable(this.ExcelSheet);

				using (OleDbCommand myCommand = new OleDbCommand(strSQL, this.ConnectionExcel))
				{
					using (OleDbDataAdapter myAdapter = new OleDbDataAdapter(myCommand))
					{
						myAdapter.Fill( TempTable );

                        return TempTable.Copy();
					}
				}
			}
			catch(Exception ex)
			{
				mclsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}

		/// <summary>
		/// Drives Excel through reflection: it adds a workbook and a sheet, renames that sheet to
		/// ExcelSheet and saves the workbook to ExcelPath, then releases the COM objects and quits.
		/// Returns true only if every step ran. On an exception the handler is called, the release
		/// and Quit calls are skipped and false is returned.
		/// </summary>
		public bool CreateExcelFile(ExHandler.enuExHandling OnEx)
		{
			bool boCreated = false;

			try
			{
				// GetTypeFromProgID returns null when no such class is registered, and
				// CreateInstance then throws, so a machine without Excel ends in the catch block.
				Type oExcelType= Type.GetTypeFromProgID("Excel.Application");

				object oExcel =
					System.Activator.CreateInstance(oExcelType);

				object oExcelWorkbooks = oExcel.GetType().InvokeMember(
					"Workbooks",
					System.Reflection.BindingFlags.GetProperty
					| System.Reflection.BindingFlags.IgnoreCase
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcel,
					new Object[0]);

				object oExcelWorkbook = oExcelWorkbooks.GetType().InvokeMember(
					"Add",
					System.Reflection.BindingFlags.InvokeMethod
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorkbooks,
					new Object[0]);

				object oExcelWorksheets = oExcelWorkbook.GetType().InvokeMember(
					"Sheets",
					System.Reflection.BindingFlags.GetProperty
					| System.Reflection.BindingFlags.IgnoreCase
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorkbook,
					new Object[0]);

				object oExcelWorksheet = oExcelWorksheets.GetType().InvokeMember(
					"Add",
					System.Reflection.BindingFlags.InvokeMethod
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorksheets,
					new Object[0] );

				oExcelWorksheet.GetType().InvokeMember(
					"Name",
					System.Reflection.BindingFlags.SetProperty,
					null,
					oExcelWorksheet,
					new Object[]{ExcelSheet});

				// SaveAs gets only the file name; OptionalParamBinding leaves its other parameters
				// at their defaults.
				oExcelWorkbook.GetType().InvokeMember(
					"SaveAs",
					System.Reflection.BindingFlags.InvokeMethod
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorkbook,
					new Object[]{ExcelPath});

				// The child objects are released first; the application is quit and released last.
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorksheet);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorksheets);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorkbook);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorkbooks);

				oExcel.GetType().InvokeMember(
					"Quit",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					oExcel,
					new Object[0] );

				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcel);

				boCreated = true;
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, OnEx);
			}

			return boCreated;
		}

		/// <summary>
		/// Creates the workbook in the same steps as CreateExcelFile, then writes each column name
		/// of the DataTable into row 1 from left to right. With useTranslation, the sheet name and
		/// the column names are translated and dots in column names become spaces.
		/// </summary>
		public bool CreateExcelFileWithTableSchema(DataTable table, bool useTranslation, ExHandler.enuExHandling OnEx)
		{
			bool boCreated = false;

			try
			{
				Type oExcelType= Type.GetTypeFromProgID("Excel.Application");

				object oExcel =
					System.Activator.CreateInstance(oExcelType);

				object oExcelWorkbooks = oExcel.GetType().InvokeMember(
					"Workbooks",
					System.Reflection.BindingFlags.GetProperty
					| System.Reflection.BindingFlags.IgnoreCase
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcel,
					new Object[0]);

				object oExcelWorkbook = oExcelWorkbooks.GetType().InvokeMember(
					"Add",
					System.Reflection.BindingFlags.InvokeMethod
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorkbooks,
					new Object[0]);

				object oExcelWorksheets = oExcelWorkbook.GetType().InvokeMember(
					"Sheets",
					System.Reflection.BindingFlags.GetProperty
					| System.Reflection.BindingFlags.IgnoreCase
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorkbook,
					new Object[0]);

				object oExcelWorksheet = oExcelWorksheets.GetType().InvokeMember(
					"Add",
					System.Reflection.BindingFlags.InvokeMethod
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorksheets,
					new Object[0] );

				string strSheetname = "";
				if(useTranslation == true)
				{
					strSheetname = Translate(ExcelSheet);
				}
				else
				{
					strSheetname = ExcelSheet;
				}

				oExcelWorksheet.GetType().InvokeMember(
					"Name",
					System.Reflection.BindingFlags.SetProperty,
					null,
					oExcelWorksheet,
					new Object[]{strSheetname});

				int iColNr = 0;
				string strColname = "";

				foreach (DataColumn item in table.Columns)
				{
					// Cells is one-based, so the counter is incremented before use and the first
					// column goes to Cells(1, 1).
					iColNr++;

					if(useTranslation == true)
					{
						strColname = Translate(item.ColumnName);
						strColname = strColname.Replace("." , " ");
					}
					else
					{
						strColname = item.ColumnName;
					}

					object oRange = oExcelWorksheet.GetType().InvokeMember(
						"Cells",
						System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.OptionalParamBinding,
						null,
						oExcelWorksheet,
						new Object[]{(1), (iColNr)});

					oRange.GetType().InvokeMember(
						"Value",
						System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.OptionalParamBinding,
						null,
						oRange,
						new Object[]{strColname});
				} 

				oExcelWorkbook.GetType().InvokeMember(
					"SaveAs",
					System.Reflection.BindingFlags.InvokeMethod
					| System.Reflection.BindingFlags.OptionalParamBinding,
					null,
					oExcelWorkbook,
					new Object[]{ExcelPath});

				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorksheet);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorksheets);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorkbook);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcelWorkbooks);

				oExcel.GetType().InvokeMember(
					"Quit",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					oExcel,
					new Object[0] );

				System.Runtime.InteropServices.Marshal.ReleaseComObject(oExcel);

				boCreated = true;
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, OnEx);
			}

			return boCreated;
		}

		/// <summary>
		/// Creates the file with its header row and, only if that succeeded, inserts every
		/// DataTable row through ConnectionExcel.
		/// </summary>
		public bool CreateExcelDataTable(DataTable table, bool useTranslation, ExHandler.enuExHandling OnEx)
		{
			bool boCreated = false;

			try
			{
				boCreated = this.CreateExcelFileWithTableSchema(table, useTranslation, OnEx);

				if(boCreated == true)
				{
					string strTable = "";
					// The sheet and column names are derived exactly as
					// CreateExcelFileWithTableSchema wrote them, so the INSERT matches the header
					// cells just created.
					strTable = useTranslation ? Translate(ExcelSheet) : ExcelSheet;

					string strSQL = "";
					if (strTable.EndsWith("$"))
					{
						strSQL = " INSERT INTO [" + strTable + "] (";
					}
					else
					{
						strSQL = " INSERT INTO [" + strTable + "$] (";
					}

					string strValues = "";
					string strVal = "";
					string strCommand = "";
					string strColname = "";

					//create column section
					for(int i=0; i < table.Columns.Count; i++)
					{
						if(useTranslation == true)
						{
							strColname = Translate(table.Columns[i].ColumnName.ToString());
							strColname = strColname.Replace(".", " ");
						}
						else
						{
							strColname = table.Columns[i].ColumnName.ToString();
						}

						strSQL = strSQL + "[" + strColname + "]";
						if (i < table.Columns.Count -1)
						{
							strSQL = strSQL + ",";
						}
					}
               
					// The column part is built once for all rows; without translation, columns
					// Name and Zip give INSERT INTO [Sheet$] ([Name],[Zip]) VALUES ( and each
					// row's values follow.
					strSQL = strSQL + ") VALUES (";

					//create row section
					for (int j=0; j < table.Rows.Count; j++)
					{
						strValues = "";

						//create values for one row
						for (int k=0; k < table.Columns.Count; k++)
						{
							strVal = table.Rows[j][k].ToString();
							// Each cell value is cut to its first 250 characters before it is
							// quoted.
							if(strVal.Length>250)
							{
								strVal=strVal.Substring(0,250);
							}

							// Values that DataHandler.IsNumeric accepts are written unquoted, with
							// the system decimal sign replaced by a dot; 3,5 under a comma decimal
							// sign becomes 3.5. Other values are quoted with each apostrophe
							// turned into a space, so O'Neil becomes 'O Neil'.
							if (DataHandler.IsNumeric(strVal))
							{
								//notwendig, wegen Access-Undichtigkeit
								strVal = strVal.Replace("'" , " ");
								strValues = strValues + strVal.Replace(DataHandler.SysDecimalSign , ".");
							}
							else
							{
								strValues = strValues + "'" + strVal.Replace("'" , " ") + "'";
							}

							if(k < table.Columns.Count-1)
							{
								strValues = strValues + ",";
							}
						}
               
						strCommand = strSQL + strValues +")";

						// Each row is sent as its own statement, in table order.
						OleDbCommand myCommand = new OleDbCommand(strCommand, ConnectionExcel);
						myCommand.ExecuteNonQuery();
					}
					boCreated = true;
				}
			}
			catch (Exception ex)
			{
				mclsExHandler.HandleException(ex, OnEx);
			}

			return boCreated;
		}

		/// <summary>
		/// Only checks that an Excel.Application key exists under HKEY_CLASSES_ROOT; any registry
		/// error counts as not installed.
		/// </summary>
		public static bool IsExcelInstalled() 
		{
			bool boIsInstalled = false;

			try
			{
				string strBase = "Excel.Application";
				Microsoft.Win32.RegistryKey rkCurrentUser = Microsoft.Win32.Registry.ClassesRoot;
				Microsoft.Win32.RegistryKey rkeyApp = rkCurrentUser.OpenSubKey(strBase, false);
				if (rkeyApp != null)
				{
					boIsInstalled = true;
					rkeyApp.Close();
				}
				rkCurrentUser.Close();
			}
			catch (Exception)
			{
				return false;
			}

			return boIsInstalled;
		}

		public static int InstalledExcelVersion() 
		{
			int iMajorVersion = 0;
			
			try
			{
				// Takes the first value under CurVer, strips the Excel.Application. prefix and
				// converts the rest with DataHandler.CInt, so Excel.Application.16 yields 16. A
				// missing key, a key without values or any other error yields 0.
				string strBase = @"Excel.Application\CurVer";
				Microsoft.Win32.RegistryKey rkCurrentUser = Microsoft.Win32.Registry.ClassesRoot;
				Microsoft.Win32.RegistryKey rkeyApp = rkCurrentUser.OpenSubKey(strBase, false);
				if (rkeyApp != null)
				{
					string[] strNames = rkeyApp.GetValueNames();
					string strExHandle = rkeyApp.GetValue(strNames[0]).ToString();
					
					iMajorVersion = DataHandler.CInt(strExHandle.Replace("Excel.Application.", ""));

					rkeyApp.Close();
				}
				rkCurrentUser.Close();
			}
			catch (Exception)
			{
				return iMajorVersion;
			}
			return iMajorVersion;
		}
		
		/// <summary>
		/// Looks the text up in the ResourceManager and returns the input when no dictionary is
		/// set, the entry is missing or empty, or the lookup throws. Zip, Cellphone, CellPhone,
		/// true, True, false and False are upper-cased first, so ZIP, CELLPHONE, TRUE or FALSE is
		/// both the looked-up key and the fallback.
		/// </summary>
		private string Translate(string textGerman)
		{
			try
			{
				string text=null;

				if(String.Compare(textGerman,"Zip",false)==0)
				{
					textGerman=textGerman.ToUpper();
				}

                        if(textGerman=="Cellphone" || textGerman=="CellPhone" )
                        {
                            textGerman=textGerman.ToUpper();
                        }

                        if(textGerman=="true" || textGerman=="True" )
                        {
                            textGerman=textGerman.ToUpper();
                        }
                        if(textGerman=="false" || textGerman=="False" )
                        {
                            textGerman=textGerman.ToUpper();
                        }


                        if(mDictionary!=null)
                        {
                            text=mDictionary.GetString(textGerman);
                        }

				if(String.IsNullOrEmpty(text))
				{
					return textGerman;
				}
				return text;
			}
			catch
			{
				return textGerman;
			}
		}

	}// end class SDExcel
} //end namespace
