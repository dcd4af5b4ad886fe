/*
 * Reads named settings from the command line, runs the OCR text analyzer on image files and stores
 * the recognized text either in a text file or in the Details field of attachment records. Which
 * path runs depends on the arguments. With FilePath, one file is analyzed and its text is written
 * to a file, or to matching attachments of SourceId when IniPath is set. With SourceId and IniPath
 * but no FilePath, each attachment of that source is analyzed. With only IniPath, and after the
 * user confirms, every attachment with empty Details is processed. Every step is appended to
 * Logfile.txt in the application folder, and database access goes through a connection built from
 * the ini file.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using ZallaFen;
using ZallaFen.DBConnection;
using ZallaFen.Encryption;
using SDTextAnalyzerApp.Properties;
using DevExpress.LookAndFeel;
using ZenlaVik.Tables;
using Application = System.Windows.Forms.Application;

namespace SDTextAnalyzerApp
{
	static class Program
	{
		/// <summary>
		/// Der Haupteinstiegspunkt für die Anwendung.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Both calls must come before any window is created, since the confirmation box,
			// progress form and error box all open later.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			try
			{
				StreamWriter logFileHandler;
				// Each setting is read by name from args; the IsNullOrEmpty checks below treat a
				// missing one as not given.
				string sFilePath = Routines.ValueFromArgs(args, "FilePath");
				string sResultPath = Routines.ValueFromArgs(args, "ResultPath");
				string sIniPath = Routines.ValueFromArgs(args, "IniPath");
				string sOCRExportPath = Routines.ValueFromArgs(args, "OCRExportPath");
				string sSourceId = Routines.ValueFromArgs(args, "SourceId");
				string sSourceTable = Routines.ValueFromArgs(args, "SourceTable");
                if(String.IsNullOrEmpty(sSourceTable))
                {
                    sSourceTable = "tblDocs";
                }

                // Logfile im Anwendungsverzeichnis
                string sLogFilePath = Routines.AddSlashToPath(AppPath(), true) + "Logfile.txt";
				// ShowProgress goes straight to CBoolean with no default branch, while
				// ShowMessages and DeleteImageFiles fall back to true when absent.
				bool bShowProgress = DataHandler.CBoolean(Routines.ValueFromArgs(args, "ShowProgress"));

                bool bShowMessages = true;
                string sShowMessages = Routines.ValueFromArgs(args, "ShowMessages");
				if(!String.IsNullOrEmpty(sShowMessages))
				{
                    bShowMessages = DataHandler.CBoolean(sShowMessages);
                }
                bool bDeleteImageFiles = true;
                string sDeleteImageFiles = Routines.ValueFromArgs(args, "DeleteImageFiles");
                if (!String.IsNullOrEmpty(sDeleteImageFiles))
                {
                    bDeleteImageFiles = DataHandler.CBoolean(sDeleteImageFiles);
                }

                // The second argument appends to an existing log, written as UTF-16; AutoFlush
                // puts each entry on disk as soon as it is written.
                logFileHandler = new StreamWriter(sLogFilePath, true, Encoding.Unicode);
                logFileHandler.AutoFlush = true;

                ZallaFen.SDTextAnalyzer analyzer = null;
				// A given FilePath selects single-file mode; the else branch covers the two
				// database-driven modes.
				if(!String.IsNullOrEmpty(sFilePath))
				{
					analyzer = InitializeAnalyzer(sFilePath, bShowProgress, bShowMessages, sOCRExportPath, bDeleteImageFiles, logFileHandler);
					// An empty recognized text counts as failure, and only the analyzer's
					// ErrorMessage is logged.
					if (!String.IsNullOrEmpty(analyzer.TextFromFile))
					{
						logFileHandler.WriteLine("Erkannter Text: " + StringUtilities.Truncate(analyzer.TextFromFile, 40) + " ...");
						// Without IniPath there is no database, so the text can only go to a file.
						if (String.IsNullOrEmpty(sIniPath))
						{
							if (String.IsNullOrEmpty(sResultPath))
							{
								// Im Verzeichnis der Bilddatei als TextDatei speichern
								string sFileExtension = Routines.FileExtension(sFilePath);
								if (!sFileExtension.StartsWith(".") && sFileExtension != "")
								{
									sFileExtension = "." + sFileExtension;
								}
								// Puts _result.txt in place of the extension, e.g. C:\scan\a.tif
								// becomes C:\scan\a_result.txt. FileExtension may or may not
								// return the dot, so a dot is added first to a non-empty one to keep the length
								// right.
								sResultPath = StringUtilities.Truncate(sFilePath, sFilePath.Length - sFileExtension.Length) + "_result.txt";
							}
							// An existing result file is replaced.
							if (File.Exists(sResultPath))
							{
								File.Delete(sResultPath);
							}
							File.WriteAllText(sResultPath, analyzer.TextFromFile, Encoding.UTF8);
						}
						else
						{
							// With IniPath but no SourceId, nothing is stored for the recognized
							// text.
							if (!String.IsNullOrEmpty(sSourceId))
							{
								// False makes the first attempt use the Jet provider; ACE is tried
								// only if that fails.
								IDbConnection conn = ConnectionZenlaVik(sIniPath, false);
								if (conn != null)
								{
									logFileHandler.WriteLine("Datenbankverbindung hergestellt (" + conn.Database + ") ...");
									FileAttachments attachments = new FileAttachments(conn);
									// The source table and id narrow the rows; each row's IdAuto
									// is then used to load the full record.
									DataTable dt = attachments.Query(sSourceTable, "", sSourceId, ExHandler.enuExHandling.LogException);
									for (int i = 0; i < dt.Rows.Count; i++)
									{
										// Read fills the current-record properties of attachments;
										// a record that fails to load is skipped silently.
										if (attachments.Read(dt.Rows[i]["IdAuto"].ToString(), ExHandler.enuExHandling.IgnoreException))
										{
											// Only records whose stored file name equals the
											// analyzed file's name, both taken through FileName
											// with the same flag, are changed; each such match is
											// updated.
											if (Routines.FileName(attachments.FileName.ToString(), false) == Routines.FileName(sFilePath, false))
											{
												// Edit must precede changing Details, and Update
												// writes the record; SqlUpdate is logged before
												// Update runs.
												attachments.Edit();
												SetTextFileAttachment(attachments, analyzer.TextFromFile);
												logFileHandler.WriteLine("SQL Statement: " + StringUtilities.Truncate(attachments.SqlUpdate, 50));
												attachments.Update();
											}
										}
									}
									conn.Close();
									conn.Dispose();
								}
							}
						}
					}
					else
					{
						logFileHandler.WriteLine(analyzer.ErrorMessage);
					}
				}
				else
				{
					if (!String.IsNullOrEmpty(sSourceId) && !String.IsNullOrEmpty(sIniPath))
					{
						IDbConnection conn = ConnectionZenlaVik(sIniPath, false);
						if (conn != null)
						{
							logFileHandler.WriteLine("Datenbankverbindung hergestellt (" + conn.Database + ") ...");
							FileAttachments attachments = new FileAttachments(conn);
							DataTable dt = attachments.Query(sSourceTable, "", sSourceId, ExHandler.enuExHandling.LogException);
							for (int i = 0; i < dt.Rows.Count; i++)
							{
								if (attachments.Read(dt.Rows[i]["IdAuto"].ToString(), ExHandler.enuExHandling.IgnoreException))
								{
									// The path is built from the stored folder and file name; if
									// no file is there, AlternateFilePath in the same folder is
									// tried.
									sFilePath = Routines.AddSlashToPath(DataHandler.CString(attachments.FilePath), true) + DataHandler.CString(attachments.FileName);
									if (!File.Exists(sFilePath))
									{
										sFilePath = Routines.AddSlashToPath(attachments.FilePath.ToString(), true) + attachments.AlternateFilePath;
									}
									if (File.Exists(sFilePath))
									{
										analyzer = InitializeAnalyzer(sFilePath, bShowProgress, bShowMessages, sOCRExportPath, bDeleteImageFiles, logFileHandler);
										// Unlike batch mode, existing Details are not checked
										// here, so SetTextFileAttachment decides how old content
										// is kept.
										if (!String.IsNullOrEmpty(analyzer.TextFromFile))
										{
											logFileHandler.WriteLine("Erkannter Text: " + StringUtilities.Truncate(analyzer.TextFromFile, 40) + " ...");
											attachments.Edit();
											SetTextFileAttachment(attachments, analyzer.TextFromFile);
											logFileHandler.WriteLine("SQL Statement: " + StringUtilities.Truncate(attachments.SqlUpdate, 50));
											attachments.Update();
										}
										else
										{
											logFileHandler.WriteLine(analyzer.ErrorMessage);
										}
									}
									else
									{
										logFileHandler.WriteLine("Datei nicht gefunden: " + sFilePath);
									}
								}
							}
							conn.Close();
							conn.Dispose();
						}
					}
					else
					{
						// Batch mode needs IniPath and a Yes from the user; otherwise the run only
						// writes the closing log separator.
						if (!String.IsNullOrEmpty(sIniPath) && (SDMessageBox.Show(LookAndFeel, "Wollen Sie wirklich über alle noch nicht erkannten Dateien eine OCR Texterkennung durchführen lassen ?", "OCR Texterkennung", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes))
						{
							IDbConnection conn = ConnectionZenlaVik(sIniPath, false);
							if (conn != null)
							{
								logFileHandler.WriteLine("Datenbankverbindung hergestellt (" + conn.Database + ") ...");
								FileAttachments attachments = new FileAttachments(conn);
								// Empty table, second argument and id are passed here, unlike the
								// SourceId modes, which narrow by table and id.
								DataTable dt = attachments.Query("", "", "", ExHandler.enuExHandling.LogException);
								int iRows = dt.Rows.Count;
								int iRow = 0;
								ProgressForm progressForm = new ProgressForm("Erkenne fehlende Texte ...", "", iRows, 9f);
								progressForm.Show();
								for (int i = 0; i < iRows; i++)
								{
									if (attachments.Read(dt.Rows[i]["IdAuto"].ToString(), ExHandler.enuExHandling.IgnoreException))
									{
										// Records whose Details already hold text are skipped, so
										// a rerun does not analyze them again.
										if (String.IsNullOrEmpty(DataHandler.CString(attachments.Details)))
										{
											sFilePath = Routines.AddSlashToPath(DataHandler.CString(attachments.FilePath), true) + DataHandler.CString(attachments.FileName);
											if (!File.Exists(sFilePath))
											{
												sFilePath = Routines.AddSlashToPath(attachments.FilePath.ToString(), true) + attachments.AlternateFilePath;
											}
											if (File.Exists(sFilePath))
											{
												analyzer = InitializeAnalyzer(sFilePath, bShowProgress, bShowMessages, sOCRExportPath, bDeleteImageFiles, logFileHandler);
												if (!String.IsNullOrEmpty(analyzer.TextFromFile))
												{
													attachments.Edit();
													SetTextFileAttachment(attachments, analyzer.TextFromFile);
													logFileHandler.WriteLine("SQL Statement: " + StringUtilities.Truncate(attachments.SqlUpdate, 50));
													attachments.Update();
												}
												else
												{
													logFileHandler.WriteLine(analyzer.ErrorMessage);
												}
											}
											else
											{
												logFileHandler.WriteLine("Datei nicht gefunden: " + sFilePath);
											}
										}
									}
									// The progress form advances for every row, including skipped
									// or unreadable ones, so it reaches iRows.
									iRow++;
									progressForm.StepAndStatus("Datei " + (iRow + 1) + " von " + iRows);
									logFileHandler.WriteLine("--------------------------------------------------------------");
								}
								progressForm.CloseAndDispose();
								conn.Close();
								conn.Dispose();
							}
						}
					}
				}
				logFileHandler.WriteLine("--------------------------------------------------------------");
				logFileHandler.Close();
				logFileHandler.Dispose();
			}
			catch (Exception exception)
			{
				// Any exception that escapes the modes is shown to the user by its message.
				SDMessageBox.Show(LookAndFeel, exception.Message, "SDTextAnalyzer", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The second constructor argument is fixed to true; note the constructor takes the message
		/// flag before the progress flag, the reverse of this method's parameters.
		/// </summary>
		private static ZallaFen.SDTextAnalyzer InitializeAnalyzer(string sFilePath, bool bShowProgress, bool bShowMessage, string sOCRExportPath, bool bDeleteImageFiles, StreamWriter logFileHandler)
		{
			logFileHandler.WriteLine("Initialisiere Textanalyse: " + sFilePath);
			return new ZallaFen.SDTextAnalyzer(sFilePath, true, bShowMessage, bShowProgress, sOCRExportPath, bDeleteImageFiles, logFileHandler);
		}

		/// <summary>
		/// Each access builds a new look-and-feel object with a fixed skin, so all message boxes
		/// share one appearance.
		/// </summary>
		private static DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel
		{
			get
			{
				UserLookAndFeel userLookAndFeel = new UserLookAndFeel(null);
				userLookAndFeel.SetSkinStyle("Money Twins");
				return userLookAndFeel;
			}
		}

		private static string AppPath()
		{
			string path = "";
			// Zu den Ressourcen des Applikationsordners
			Assembly ass = Assembly.GetExecutingAssembly();
			string filename = ass.Location;
			// CodeBase is a file URI; Uri.LocalPath turns it into a file system path before its
			// directory is taken.
			Uri assdir = new Uri(ass.CodeBase);
			path = Path.GetDirectoryName(assdir.LocalPath.ToString());
			return path;
		}

		/// <summary>
		/// Merges OCR text into Details. With FileName scan.tif and text abc: empty Details gives
		/// OCRText=abc; ContentId=7 gives ContentId=7|OCRText=abc; scan.tif (fewer than two spaces
		/// and starting with the file name) gives ContentId=scan.tif|OCRText=abc; any other content
		/// is overwritten with OCRText=abc.
		/// </summary>
		static void SetTextFileAttachment(FileAttachments attachments, string sTextFromAnalyzer)
		{
			string sDetails = DataHandler.CString(attachments.Details);

			if (String.IsNullOrEmpty(sDetails))
			{
				attachments.Details = "OCRText=" + sTextFromAnalyzer;
			}
			else
			{
				if (sDetails.StartsWith("ContentId"))
				{
					attachments.Details = sDetails + "|OCRText=" + sTextFromAnalyzer;
				}
				else
				{
					int iCount = StringUtilities.CountChars(sDetails.Trim(), ' ');
					if ((iCount < 2) && (sDetails.StartsWith(DataHandler.CString(attachments.FileName))))
					{
						attachments.Details = "ContentId=" + sDetails + "|OCRText=" + sTextFromAnalyzer;
					}
					else
					{
						attachments.Details = "OCRText=" + sTextFromAnalyzer;
					}
				}
			}
		}

		private static IDbConnection ConnectionZenlaVik(string sIniPath, bool boUseACE)
		{
			// The 64-bit check only affects the error message shown after both providers fail.
			bool bProgram64Bit = (RoutinesWin32.OSInfo.Bits == 64);
			IDbConnection conn = null;
			IniFileHandler ini = new IniFileHandler();
			DataHandler.SupportedDatabases database = DataHandler.SupportedDatabases.MSAccess;
			try
			{
				// This Access file path is used only when the ini file has no DbConnect entry.
				string sFilePath = sIniPath + @"\Datas\ZenlaVik.mdb";
				ini.Read(sIniPath, IniFileHandler.enuExHandling.Log);
				string sConnectionType = ini.GetValue("ConnectionType", "ConnectionTypeNone").ToString();
				SDDBConnection.DBConnectionType connType = SDDBConnection.DBConnectionType.ConnectionTypeNone;
				// Parsing ignores case; an unknown name throws and is handled by the general
				// catch, which returns null.
				connType = (SDDBConnection.DBConnectionType)Enum.Parse(typeof(SDDBConnection.DBConnectionType), sConnectionType, true);
				string sConnectionString = ini.GetValue("DbConnect", "").ToString();
				// Without DbConnect, an OLE DB connection string to the local Access file is
				// built, with Jet or ACE 12.0 depending on boUseACE.
				if (String.IsNullOrEmpty(sConnectionString))
				{
					connType = SDDBConnection.DBConnectionType.ConnectionTypeOLEDB;
					if (!boUseACE)
					{
						sConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" + "Persist Security Info=False;" + "User ID=Admin;Data Source=" + sFilePath;
					}
					else
					{
						string sProvider = "12.0";
						sConnectionString = "Provider=Microsoft.ACE.OLEDB." + sProvider + ";" + "Persist Security Info=False;" + "User ID=Admin;Data Source=" + sFilePath;
					}
				}
				else
				{
					// The SQLOLEDB check ignores case, so any casing in the ini selects SQL Server
					// over OLE DB.
					if (sConnectionString.ToUpper().IndexOf("SQLOLEDB") != -1)
					{
						database = DataHandler.SupportedDatabases.MicrosoftSqlServer;
						connType = SDDBConnection.DBConnectionType.ConnectionTypeOLEDB;
					}
				}
				// An explicit DatabaseType entry overrides the type guessed above.
				string sDatabase = ini.GetValue("DatabaseType", "").ToString();
				if (!String.IsNullOrEmpty(sDatabase))
				{
					database = SDDBConnection.GetDatabaseFromString(sDatabase);
				}
				SDEncryption encrypt = new SDEncryption();
				// The stored password is decrypted and put in place of {PWD} or {Pwd}; other
				// casings of the placeholder stay as they are.
				string pwd = encrypt.Decrypt(ini.GetValue("DbPwd", "").ToString());
				sConnectionString = sConnectionString.Replace("{PWD}", pwd);
				sConnectionString = sConnectionString.Replace("{Pwd}", pwd);
				conn = SDDBConnection.GetConnection(sConnectionString, connType);
				// Opening here means a missing or failing provider surfaces in the catch blocks
				// rather than in the callers.
				conn.Open();
				return conn;
			}
			catch (InvalidOperationException)
			{
				// OLE DB raises InvalidOperationException when, for example, a provider isn't
				// registered; the first failure retries once with ACE, and since that call passes
				// true it cannot recurse further.
				if (!boUseACE)
				{
					return ConnectionZenlaVik(sIniPath, true);
				}
				else
				{
					string sExceptionUserMessage = "Datenbank kann nicht geöffnet werden!";
					// The Access driver hint and opening the address through the shell happen only
					// on a 64-bit system when the target is still Access.
					if (bProgram64Bit && database == DataHandler.SupportedDatabases.MSAccess)
					{
						sExceptionUserMessage = "Access " + sExceptionUserMessage + Environment.NewLine;
						sExceptionUserMessage += "Installieren Sie bitte den ACE Treiber für 64 Bit Systeme.";
						string msAccessDriverLink = "http://www.microsoft.com/downloads/details.aspx?FamilyID=C06B8369-60DD-4B64-A44B-84B371EDE16D&displayLang=de";
						Process.Start(msAccessDriverLink);
					}
					SDMessageBox.Show(LookAndFeel, sExceptionUserMessage);
				}
				return null;
			}
			catch(Exception exception)
			{
				// Other errors are logged and null is returned; every caller checks for null and
				// skips its database work.
				ExHandlerFunctions.HandleException(exception, "SDTextAnalyzer", ExHandler.enuExHandling.LogException);
				return null;
			}
		}
	}
}
