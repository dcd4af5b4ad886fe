using System;
using System.Data;
using System.Data.Odbc;
using System.Globalization;

using ZallaFen;
using static ZallaFen.DataTypes;
using ZallaFen.DBConnection;
using static ZallaFen.ExHandler;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Class for access to table tblObjects_Details_History.
	/// </summary>
	public class Objects_Details_History: ZallaFen.TableHandlerDb
	{
		/// <summary>
		/// Initializes Objects_Details_History class and defines its primary key.
		/// </summary>
		/// <param name="conDb">Database connection</param>
		public Objects_Details_History(System.Data.IDbConnection conDb): base(conDb)
		{
			Init();
		}
		/// <summary>
		/// Initializes Objects_Details_History class and defines its primary key.
		/// </summary>
		/// <param name="conDb">Database connection</param>
		/// <param name="transaction">Transaction object. Must be allocated for current connection.</param>
		public Objects_Details_History(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction): base(conDb, transaction)
		{
			Init();
		}
		private void Init()
		{
			// The history key is the detail line key plus DateOfReport, so one line can hold at
			// most one report per date value.
			Init("tblObjects_Details_History");

			// Primary key			
			int iIdx = FieldIndex("IdCompany");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("IdDocType");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("IdDoc");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("Line");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("DateOfReport");
			_arrFields[iIdx].PrimaryKey = true;
			
			// Key fields may be rewritten, which lets a history row be re-keyed to another
			// document and line when a detail line is moved.
			_bCanChangePrimaryKey = true;
		}
		/// <summary>
		/// Date of Report (tblObjects_Details_History.DateOfReport)
		/// </summary>
		public object DateOfReport
		{
			get {return FieldValGet("DateOfReport");}
			set {FieldValSet("DateOfReport", value);}
		}
		/// <summary>
		/// IdEmployee1 (tblObjects_Details_History.IdEmployee1)
		/// </summary>
		public object IdEmployee1
		{
			get {return FieldValGet("IdEmployee1");}
			set {FieldValSet("IdEmployee1", value);}
		}
		/// <summary>
		/// ErrorCode1 (tblObjects_Details_History.ErrorCode1)
		/// </summary>
		public object ErrorCode1
		{
			get {return FieldValGet("ErrorCode1");}
			set {FieldValSet("ErrorCode1", value);}
		}
		/// <summary>
		/// ErrorCode2 (tblObjects_Details_History.ErrorCode2)
		/// </summary>
		public object ErrorCode2
		{
			get {return FieldValGet("ErrorCode2");}
			set {FieldValSet("ErrorCode2", value);}
		}
		/// <summary>
		/// IsObjectOk (tblObjects_Details_History.IsObjectOk)
		/// </summary>
		public object IsObjectOk
		{
			get {return FieldValGet("IsObjectOk");}
			set {FieldValSet("IsObjectOk", value);}
		}
		/// <summary>
		/// Security1 (tblObjects_Details_History.Security1)
		/// </summary>
		public object Security1
		{
			get {return FieldValGet("Security1");}
			set {FieldValSet("Security1", value);}
		}
		/// <summary>
		/// Security2 (tblObjects_Details_History.Security2)
		/// </summary>
		public object Security2
		{
			get {return FieldValGet("Security2");}
			set {FieldValSet("Security2", value);}
		}
		/// <summary>
		/// Security3 (tblObjects_Details_History.Security3)
		/// </summary>
		public object Security3
		{
			get {return FieldValGet("Security3");}
			set {FieldValSet("Security3", value);}
		}
		/// <summary>
		/// Security4 (tblObjects_Details_History.Security4)
		/// </summary>
		public object Security4
		{
			get {return FieldValGet("Security4");}
			set {FieldValSet("Security4", value);}
		}
		/// <summary>
		/// Security5 (tblObjects_Details_History.Security5)
		/// </summary>
		public object Security5
		{
			get {return FieldValGet("Security5");}
			set {FieldValSet("Security5", value);}
		}
		/// <summary>
		/// KMStart (tblObjects_Details_History.KMStart)
		/// </summary>
		public object KMStart
		{
			get {return FieldValGet("KMStart");}
			set {FieldValSet("KMStart", value);}
		}
		/// <summary>
		/// KMEnd (tblObjects_Details_History.KMEnd)
		/// </summary>
		public object KMEnd
		{
			get {return FieldValGet("KMEnd");}
			set {FieldValSet("KMEnd", value);}
		}
		/// <summary>
		/// KMAmount (tblObjects_Details_History.KMAmount)
		/// </summary>
		public object KMAmount
		{
			get {return FieldValGet("KMAmount");}
			set {FieldValSet("KMAmount", value);}
		}
		/// <summary>
		/// DrivingTime (tblObjects_Details_History.DrivingTime)
		/// </summary>
		public object DrivingTime
		{
			get {return FieldValGet("DrivingTime");}
			set {FieldValSet("DrivingTime", value);}
		}
		/// <summary>
		/// DrivingTimeIncluded (tblObjects_Details_History.DrivingTimeIncluded)
		/// </summary>
		public object DrivingTimeIncluded
		{
			get {return FieldValGet("DrivingTimeIncluded");}
			set {FieldValSet("DrivingTimeIncluded", value);}
		}
		/// <summary>
		/// QualityRemark (tblObjects_Details_History.QualityRemark)
		/// </summary>
		public object QualityRemark
		{
			get {return FieldValGet("QualityRemark");}
			set {FieldValSet("QualityRemark", value);}
		}
		/// <summary>
		/// IdDocService (tblObjects_Details_History.IdDocService)
		/// </summary>
		public object IdDocService
		{
			get {return FieldValGet("IdDocService");}
			set {FieldValSet("IdDocService", value);}
		}
		/// <summary>
		/// Begins (tblObjects_Details_History.Begins)
		/// </summary>
		public object Begins
		{
			get {return FieldValGet("Begins");}
			set {FieldValSet("Begins", value);}
		}
		/// <summary>
		/// Ends (tblObjects_Details_History.Ends)
		/// </summary>
		public object Ends
		{
			get {return FieldValGet("Ends");}
			set {FieldValSet("Ends", value);}
		}
		/// <summary>
		/// Report (tblObjects_Details_History.Report)
		/// </summary>
		public object Report
		{
			get {return FieldValGet("Report");}
			set {FieldValSet("Report", value);}
		}

		/// <summary>
		/// These four fields scope every query, delete and count in this class; they default to
		/// zero until set, so an unset owner matches only rows keyed with zeros.
		/// </summary>
		private int	miIdCompany;
		private int miIdDocType;
		private int miIdDoc;
		private int miLine;
		// Fixes the first part of a primary key
		public int IdCompany
		{
			// Write-only: the value is not pushed into the current row here, only when SqlCommand
			// is read or Add is called.
			set {miIdCompany = value;}
		}
		// Fixes a part of the primary key
		public int IdDocType
		{
			set {miIdDocType = value;}
		}
		// Fixes a part of the primary key
		public int IdDoc
		{
			set {miIdDoc = value;}
		}
		// Fixes a part of the primary key
		public int Line
		{
			set {miLine = value;}
		}
		/// <summary>
		/// Returns SQL delete all command for objects.
		/// </summary>
		public string SqlDeleteAll
		{
			get
			{
				// Removes every dated report of one detail line, not just the current row; the
				// four key values are ints, so they concatenate as plain numbers.
				return "DELETE FROM " + Tablename +
					" WHERE IdCompany=" + miIdCompany +
					" AND IdDocType=" + miIdDocType +
					" AND IdDoc=" + miIdDoc +
					" AND Line=" + miLine;
			}
		}
		/// <summary>
		/// Returns SQL command for actual object.
		/// </summary>
		public override string SqlCommand
		{
			get
			{
				// The owning key is copied into the row just before the base class builds its
				// statement, so a row loaded from elsewhere is saved under the currently set
				// document and line.
				FieldValSet("IdCompany", miIdCompany);
				FieldValSet("IdDocType", miIdDocType);
				FieldValSet("IdDoc", miIdDoc);
				FieldValSet("Line", miLine);
				return base.SqlCommand;
			}
		}
		/// <summary>
		/// Query for details of object.
		/// </summary>
		/// <returns>Query result.</returns>
		public DataTable Query(object sDateOfReport, ZallaFen.ExHandler.enuExHandling OnEx)
		{
			string		sSqlCmd;
			DataSet		dstTemp;
			IDataAdapter 	dadCommand;

			try
			{
				sSqlCmd = "SELECT * FROM " + Tablename + 
					" WHERE IdCompany=" + miIdCompany +
					" AND IdDocType=" + miIdDocType +
					" AND IdDoc=" + miIdDoc +
					" AND Line=" + miLine;
				// A null date returns the whole history of the line; any other value narrows the
				// result to one report.
				if (sDateOfReport != null)
				{
					sSqlCmd += " AND DateOfReport=" + DataHandler.CSqlDate(sDateOfReport, mDatabaseType);
				}
				
				// Rows come back oldest first.
				sSqlCmd += " ORDER BY DateOfReport ASC";
				
				dstTemp = new DataSet();
				dadCommand = SDDBConnection.GetAdapter(_conDb, Transaction, sSqlCmd);	
				dadCommand.Fill(dstTemp);
				// Returns null instead of a table when the exception is handled without
				// rethrowing, so callers must check for null.
				return dstTemp.Tables[0];
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}
		/// <summary>
		/// Query for details of object.
		/// </summary>
		/// <returns>Query result.</returns>
		public DataTable Query2(string sLine, ZallaFen.ExHandler.enuExHandling OnEx)
		{
			string		sSqlCmd;
			DataSet		dstTemp;
			IDataAdapter 	dadCommand;

			try
			{
				// Unlike Query, the line is taken from the argument rather than from the set Line,
				// so the history of another line of the same document can be read without
				// re-keying this object.
				sSqlCmd = "SELECT * FROM " + Tablename + 
					" WHERE IdCompany=" + miIdCompany +
					" AND IdDocType=" + miIdDocType +
					" AND IdDoc=" + miIdDoc +
					" AND Line=" + SqlInt(sLine);
				
				sSqlCmd += " ORDER BY DateOfReport ASC";
				
				dstTemp = new DataSet();
				dadCommand = SDDBConnection.GetAdapter(_conDb, Transaction, sSqlCmd);	
				dadCommand.Fill(dstTemp);
				return dstTemp.Tables[0];
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}
		/// <summary>
		/// Returns an integer key value as SQL literal. Throws if value is not an integer.
		/// </summary>
		private static string SqlInt(object value)
		{
			// Round-trips through long so only a plain integer reaches the SQL text; for example "
			// 42" becomes "42", while "4a" or "" throws a FormatException.
			return long.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Prepares dataRow to editing of data of a table. Based on current key values.
		/// If EOF=true or table is empty new row will be added, othewise current row will be changed.
		/// </summary>
		public override void Add()
		{
			// The key values are set after base.Add so they overwrite whatever the new row was
			// initialised with.
			base.Add();
			FieldValSet("IdCompany", miIdCompany);
			FieldValSet("IdDocType", miIdDocType);
			FieldValSet("IdDoc", miIdDoc);
			FieldValSet("Line", miLine);
		}
		private void CheckId(object IdCompany, object DocType, object IdDoc)
		{
			try
			{
				DataHandler.CheckValue(IdCompany, enuPeldaTix.TypeInt32, "1", "", enuExHandling.ThrowException);
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);
			}
		}
		/// <summary>
		/// Delete all objets.
		/// </summary>
		public void DeleteAll()
		{
			try
			{
				Command.CommandText = SqlDeleteAll;
				Command.ExecuteNonQuery();
				_iEditMode = enuEditModes.EditModeNone;
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);
			}
			finally
			{
				CommandClear();
			}
		}
		/// <summary>
		/// Finds ObjectHistory by specified Date.
		/// </summary>
		/// <param name="dateOfReport">Date of report</param>
		/// <param name="OnEx">Type of action that will be executed on exception.</param>
		/// <returns>True if history record exists.</returns>
		/// <remarks>
		/// Arguments are values of primary identificator , but not number of record.
		/// </remarks>
		public override bool Exists(string dateOfReport, ZallaFen.ExHandler.enuExHandling OnEx)
		{
			bool	bRetVal = false;

			string	sSqlCmd;
			try
			{
				// Counts rows for one exact report date of the current line; any count above zero
				// means it exists.
				sSqlCmd = "SELECT Count(*) FROM " + Tablename +
					" WHERE IdCompany=" + miIdCompany + 
					" AND IdDocType=" + miIdDocType + 
					" AND IdDoc=" + miIdDoc +
					" AND Line=" + miLine +
					" AND DateOfReport=" + DataHandler.CSqlDate(dateOfReport, mDatabaseType); 
				Command.CommandText = sSqlCmd;
				if (Convert.ToInt32(Command.ExecuteScalar()) != 0) 
				{
					bRetVal = true;
				}
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);
			}
			finally
			{
				CommandClear();
			}
			return bRetVal;
		}		
		/// <summary>
		/// Positions to record base on primary key. Lake of key or NULL argument give possibility
		/// to position to first or last record.
		/// </summary>
		/// <param name="dateOfReport">dateOfReport</param>
		/// <param name="Direction">Direction from a record given arguments</param>
		/// <param name="OnEx">Type of action, that will be executed on exception.</param>
		/// <returns>True if record is found, otherwise false.</returns>
		public override bool Locate(string dateOfReport, enuMoveDirections Direction, enuExHandling OnEx)
		{
			IDataReader rdrData = null;
			String sSqlCmd;
			bool bRetVal = false;

			try
			{
				sSqlCmd = "";
				switch (mDatabaseType)
				{
					case DataHandler.SupportedDatabases.MSAccess:
					case DataHandler.SupportedDatabases.MicrosoftSqlServer:
					case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:

						// These databases limit the result with TOP; PostgreSQL and MySQL get
						// LIMIT appended after ORDER BY further down, because LIMIT must come
						// last.
						sSqlCmd = "SELECT TOP 1 * FROM " + Tablename + 
							" WHERE IdCompany=" + miIdCompany + 
							" AND IdDocType=" + miIdDocType +
							" AND IdDoc=" + miIdDoc + 
							" AND Line=" + miLine;
						break;
					case DataHandler.SupportedDatabases.MariaDB:
					case DataHandler.SupportedDatabases.MySql:
						sSqlCmd = "SELECT * FROM " + Tablename +
							" WHERE IdCompany=" + miIdCompany + 
							" AND IdDocType=" + miIdDocType +
							" AND IdDoc=" + miIdDoc +
							" AND Line=" + miLine;
						break;
				}
				switch (Direction)
				{
					case enuMoveDirections.FindFirst:
						// FindFirst picks the latest report on or before the given date, falling
						// back to an earlier one when that date has none.
						sSqlCmd += " AND DateOfReport <= " + DataHandler.CSqlDate(dateOfReport, mDatabaseType)  + " ORDER BY DateOfReport DESC";
						break;
					case enuMoveDirections.FindNext:
						// FindNext picks the earliest report on or after the given date.
						sSqlCmd += " AND DateOfReport >= " + DataHandler.CSqlDate(dateOfReport, mDatabaseType) + " ORDER BY DateOfReport ASC";
						break;
					case enuMoveDirections.MoveFirst:
						sSqlCmd += " ORDER BY DateOfReport ASC";
						break;
					case enuMoveDirections.MovePrevious:
						sSqlCmd += " AND DateOfReport < " + DataHandler.CSqlDate(dateOfReport, mDatabaseType) + " ORDER BY DateOfReport DESC";
						break;
					case enuMoveDirections.MoveNext:
						sSqlCmd += " AND DateOfReport > " + DataHandler.CSqlDate(dateOfReport, mDatabaseType) + " ORDER BY DateOfReport ASC";
						break;
					case enuMoveDirections.MoveLast:
						sSqlCmd += " ORDER BY DateOfReport DESC";
						break;
					// Any other direction needs an exact date match.
					default:
						sSqlCmd += " AND DateOfReport=" + DataHandler.CSqlDate(dateOfReport, mDatabaseType);
						break;
				}
				// For any database not listed above the command text starts empty and the
				// statement is not valid.
				if (mDatabaseType == DataHandler.SupportedDatabases.MariaDB || mDatabaseType == DataHandler.SupportedDatabases.MySql) 
					sSqlCmd += " LIMIT 1";
				Command.CommandText = sSqlCmd;
				rdrData = Command.ExecuteReader();
				if (rdrData.Read())
				{
					FillFieldArray(rdrData);
					bRetVal = true;
				}
				else
				{
					// An empty result is reported through the exception handler; FindFirst and the
					// move directions use different message numbers.
					if (Direction == enuMoveDirections.FindFirst)
					{
						_clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, dateOfReport);
					}
					else
					{
						_clsExHandler.ThrowException(enuMsgNoPs.NoMoreRecords, dateOfReport);
					}
					bRetVal = false;
				}
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				bRetVal = false;
			}
			finally
			{
				// The reader is closed before CommandClear so the command can be reused on the
				// same connection.
				if (rdrData != null)
				{
					rdrData.Close();
					rdrData.Dispose();
				}
				CommandClear();
			}

			return bRetVal;
		}
		/// <summary>
		/// Proceeds changes in database table. Calls pre and post events.
		/// </summary>
		public override void Update()
		{
			base.Update();
		}
	}
}
