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
	/// Class for access to table tblObjects_Details.
	/// </summary>
	public class Objects_Details: ZallaFen.TableHandlerDb
	{
		/// <summary>
		/// Initializes Objects_Details class and defines its primary key.
		/// </summary>
		/// <param name="conDb">Database connection</param>
		public Objects_Details(System.Data.IDbConnection conDb): base(conDb)
		{
			Init();
		}
		/// <summary>
		/// Initializes Objects_Details class and defines its primary key.
		/// </summary>
		/// <param name="conDb">Database connection</param>
		/// <param name="transaction">Transaction object. Must be allocated for current connection.</param>
		public Objects_Details(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction): base(conDb, transaction)
		{
			Init();
		}
		private void Init()
		{
			// The detail key is company, document type, document and line; history rows extend it
			// with a report date.
			Init("tblObjects_Details");

			// Default menu
			msMenuId = "mnuDatas_Objects";

			// Primary key			
			int iIdx = FieldIndex("IdCompany");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("IdDocType");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("IdDoc");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("Line");
			_arrFields[iIdx].PrimaryKey = true;
		}
		/// <summary>
		/// Description (tblObjects_Details.Description)
		/// </summary>
		public object Description
		{
			get {return FieldValGet("Description");}
			set {FieldValSet("Description", value);}
		}
		/// <summary>
		/// DateOfPuttingIntoOperation (tblObjects_Details.DateOfPuttingIntoOperation)
		/// </summary>
		public object DateOfPuttingIntoOperation
		{
			get {return FieldValGet("DateOfPuttingIntoOperation");}
			set {FieldValSet("DateOfPuttingIntoOperation", value);}
		}
		/// <summary>
		/// GuaranteeUntil (tblObjects_Details.GuaranteeUntil)
		/// </summary>
		public object GuaranteeUntil
		{
			get {return FieldValGet("GuaranteeUntil");}
			set {FieldValSet("GuaranteeUntil", value);}
		}
		/// <summary>
		/// MonthsOfMaintenance (tblObjects_Details.MonthsOfMaintenance)
		/// </summary>
		public object MonthsOfMaintenance
		{
			get {return FieldValGet("MonthsOfMaintenance");}
			set {FieldValSet("MonthsOfMaintenance", value);}
		}
		/// <summary>
		/// MaintenanceSum (tblObjects_Details.MaintenanceSum)
		/// </summary>
		public object MaintenanceSum
		{
			get {return FieldValGet("MaintenanceSum");}
			set {FieldValSet("MaintenanceSum", value);}
		}
		/// <summary>
		/// IdSupplier (tblObjects_Details.IdSupplier)
		/// </summary>
		public object IdSupplier
		{
			get {return FieldValGet("IdSupplier");}
			set {FieldValSet("IdSupplier", value);}
		}
		/// <summary>
		/// LastMaintenance (tblObjects_Details.LastMaintenance)
		/// </summary>
		public object LastMaintenance
		{
			get {return FieldValGet("LastMaintenance");}
			set {FieldValSet("LastMaintenance", value);}
		}
		/// <summary>
		/// NextMaintenance (tblObjects_Details.NextMaintenance)
		/// </summary>
		public object NextMaintenance
		{
			get {return FieldValGet("NextMaintenance");}
			set {FieldValSet("NextMaintenance", value);}
		}
		/// <summary>
		/// MaintenanceRemark (tblObjects_Details.MaintenanceRemark)
		/// </summary>
		public object MaintenanceRemark
		{
			get {return FieldValGet("MaintenanceRemark");}
			set {FieldValSet("MaintenanceRemark", value);}
		}

		private int	miIdCompany;
		private int miLine;
		// Fixes the first part of a primary key
		public int IdCompany
		{
			set {miIdCompany = value;}
		}
		/// <summary>
		/// Scope fields default to zero until set; all queries and deletes of this class filter on
		/// them.
		/// </summary>
		private int miIdDocType;
		// Fixes a part of the primary key
		public int IdDocType
		{
			set {miIdDocType = value;}
		}
		private int miIdDoc;
		// Fixes a part of the primary key
		public int IdDoc
		{
			set {miIdDoc = value;}
		}
		/// <summary>
		/// Serial Number (tblObjects_Details.SerialNumber)
		/// </summary>
		public object SerialNumber
		{
			get {return FieldValGet("SerialNumber");}
			set {FieldValSet("SerialNumber", value);}
		}
		/// <summary>
		/// LastUser (tblObjects_Details.LastUser)
		/// </summary>
		public object LastUser
		{
			get {return FieldValGet("LastUser");}
			set {FieldValSet("LastUser", value);}
		}
		/// <summary>
		/// LastUpdated (tblObjects_Details.LastUpdated)
		/// </summary>
		public object LastUpdated
		{
			get {return FieldValGet("LastUpdated");}
			set {FieldValSet("LastUpdated", value);}
		}
		/// <summary>
		/// IdObjectType (tblObjects_Details.IdObjectType)
		/// </summary>
		public object IdObjectType
		{
			get {return FieldValGet("IdObjectType");}
			set {FieldValSet("IdObjectType", value);}
		}
		/// <summary>
		/// IdObjectMainGroup (tblObjects_Details.IdObjectMainGroup)
		/// </summary>
		public object IdObjectMainGroup
		{
			get {return FieldValGet("IdObjectMainGroup");}
			set {FieldValSet("IdObjectMainGroup", value);}
		}
		/// <summary>
		/// IdObjectSubGroup (tblObjects_Details.IdObjectSubGroup)
		/// </summary>
		public object IdObjectSubGroup
		{
			get {return FieldValGet("IdObjectSubGroup");}
			set {FieldValSet("IdObjectSubGroup", value);}
		}
		/// <summary>
		/// Returns last line for actual document.
		/// </summary>
		public int LastLine
		{
			// The int keys are turned into strings only to share GetLastLine with callers that
			// pass keys for another document.
			get {return GetLastLine(miIdCompany.ToString(), miIdDocType.ToString(), miIdDoc.ToString());}
		}
		public int GetLastLine(string IdCompany, string IdDocType, string IdDoc)
		{
			string	sSqlCmd;

			try
			{
				// MAX over no rows is NULL; the result is taken through CInt, so with no lines the
				// next line number comes out as 0 + 1.
				sSqlCmd = "SELECT MAX(Line) FROM " + Tablename +
					" WHERE IdCompany=" + SqlInt(IdCompany) + " AND IdDocType=" + SqlInt(IdDocType) + " AND IdDoc=" + SqlInt(IdDoc);
				Command.CommandText = sSqlCmd;
				return DataHandler.CInt(Command.ExecuteScalar());
			}
			catch(Exception ex)
			{
				// Errors are only logged and 0 is returned, so a failed lookup also leads to line
				// 1 being proposed.
				_clsExHandler.HandleException(ex, enuExHandling.LogException);
				return 0;
			}
			finally
			{
				CommandClear();
			}
		}
		/// <summary>
		/// Returns an integer key value as SQL literal. Throws if value is not an integer.
		/// </summary>
		private static string SqlInt(object value)
		{
			return long.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Sets and Gets the last line + 1
		/// </summary>
		public object Line
		{
			get {return FieldValGet("Line");}
			set
			{
				// The line is always kept for History even when there is no current row; the field
				// itself is written only when a row exists.
				miLine = DataHandler.CInt(value);
				if(!IsNothing) FieldValSet("Line", value);
			}
		}
		/// <summary>
		/// Remark (tblObjects_Details.Remark)
		/// </summary>
		public object Remark
		{
			get {return FieldValGet("Remark");}
			set {FieldValSet("Remark", value);}
		}
		/// <summary>
		/// Producer (tblObjects_Details.Producer)
		/// </summary>
		public object Producer
		{
			get {return FieldValGet("Producer");}
			set {FieldValSet("Producer", value);}
		}
		/// <summary>
		/// Supplier (tblObjects_Details.Supplier)
		/// </summary>
		public object Supplier
		{
			get {return FieldValGet("Supplier");}
			set {FieldValSet("Supplier", value);}
		}
		/// <summary>
		/// Type (tblObjects_Details.Type)
		/// </summary>
		public object Type
		{
			get {return FieldValGet("Type");}
			set {FieldValSet("Type", value);}
		}
		/// <summary>
		/// CostCenter (tblObjects_Details.CostCenter)
		/// </summary>
		public object CostCenter
		{
			get {return FieldValGet("CostCenter");}
			set {FieldValSet("CostCenter", value);}
		}
		/// <summary>
		/// Returns SQL delete all command for objects.
		/// </summary>
		public string SqlDeleteAll
		{
			get
			{
				// Deletes all detail lines of the document; their history rows are not touched by
				// this statement.
				return "DELETE FROM " + Tablename +
					" WHERE IdCompany=" + miIdCompany +
					" AND IdDocType=" + miIdDocType +
					" AND IdDoc=" + miIdDoc;
			}
		}
		/// <summary>
		/// Returns SQL command for actual object.
		/// </summary>
		public override string SqlCommand
		{
			get
			{
				// Line is not forced here, unlike the other keys, so the row keeps the Line value
				// written through the Line property.
				FieldValSet("IdCompany", miIdCompany);
				FieldValSet("IdDocType", miIdDocType);
				FieldValSet("IdDoc", miIdDoc);
				return base.SqlCommand;
			}
		}
		/// <summary>
		/// Query for details of object.
		/// </summary>
		/// <returns>Query result.</returns>
		public DataTable Query(string sLine, ZallaFen.ExHandler.enuExHandling OnEx)
		{
			string		sSqlCmd;
			DataSet		dstTemp;
			IDataAdapter 	dadCommand;

			try
			{
				sSqlCmd = "SELECT * FROM " + Tablename + 
					" WHERE IdCompany=" + miIdCompany +
					" AND IdDocType=" + miIdDocType +
					" AND IdDoc=" + miIdDoc;
				// An empty string returns all lines of the document, ordered by line.
				if (sLine != "") sSqlCmd += " AND Line=" + SqlInt(sLine);
				sSqlCmd += " ORDER BY Line ASC";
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
		private Objects_Details_History mclsHistory;
		public Objects_Details_History History
		{
			get 
			{ 
				// One history handler is reused; its transaction and key are refreshed on every
				// access so it follows the current line and any transaction begun later.
				if (mclsHistory == null)
				{
					mclsHistory = new Objects_Details_History(_conDb, Transaction);
				}
				else
				{
					mclsHistory.Transaction = Transaction;
				}
				mclsHistory.IdCompany = miIdCompany;
				mclsHistory.IdDocType = miIdDocType;
				mclsHistory.IdDoc = miIdDoc;
				mclsHistory.Line = miLine;
				return mclsHistory;
			}
		}
		/// <summary>
		/// Prepares dataRow to editing of data of a table. Based on current key values.
		/// If EOF=true or table is empty new row will be added, othewise current row will be changed.
		/// </summary>
		public override void Add()
		{
			base.Add();
			// The permission check runs after base.Add, so a new row is already prepared when the
			// check refuses.
			CheckPermission("MENU_A1");

			FieldValSet("IdCompany", miIdCompany);
			FieldValSet("IdDocType", miIdDocType);
			FieldValSet("IdDoc", miIdDoc);
		}
		/// <summary>
		/// Edit record in database. Changes can be proceeded by Update method
		/// </summary>
		public override void Edit()
		{
			CheckPermission("MENU_A2");
			base.Edit ();
		}
		/// <summary>
		/// Delete this record.
		/// </summary>
		/// <param name="Dialog">If true user must confirm.</param>
		/// <returns>True if deleted.</returns>
		public override bool Delete(bool Dialog)
		{
			CheckPermission("MENU_A3");		
			return base.Delete (Dialog);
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
		/// Copy actual record to new line.
		/// </summary>
		public int Copy()
		{
			int	iLine = 0;

			try
			{
				CheckPermission("MENU_A1");
				// The new line number is taken from MAX(Line) of the currently scoped document;
				// two copies running at once could compute the same number.
				int	iNewLine = LastLine + 1;
			
				Objects_Details	clsTemp = new Objects_Details(Connection, Transaction);
				clsTemp.Add();
				// Key values are set on the temporary object after Add; SqlCommand and Line push
				// them into the row when Update runs.
				clsTemp.Line = iNewLine;
				clsTemp.IdCompany = DataHandler.CInt(FieldValGet("IdCompany"));
				clsTemp.IdDoc = DataHandler.CInt(FieldValGet("IdDoc"));
				clsTemp.IdDocType = DataHandler.CInt(FieldValGet("IdDocType"));
				// Only non-key fields are copied; the history of the source line is not copied.
				for (int i=0; i<_arrFields.Length; i++)
				{
					if (! _arrFields[i].PrimaryKey)
					{
						clsTemp.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
					}
				}
				clsTemp.Update();
				iLine = iNewLine;
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);
			}
			finally
			{
				CommandClear();
			}
			return iLine;
		}
		/// <summary>
		/// Moves actual object from an object list to an new object.
		/// </summary>
		/// <returns>Line of new object.</returns>
		public int MoveToObject(string IdObject)
		{
			bool	bTransactionOwner = false;
			int	iLine = 0;

			try
			{
				string IdCompany = DataHandler.CString(FieldValGet("IdCompany"));			
				string IdDocType = DataHandler.CString(FieldValGet("IdDocType"));			
				string IdDoc= DataHandler.CString(FieldValGet("IdDoc"));			
				string Line = DataHandler.CString(FieldValGet("Line"));			

				// A transaction is started only when none is open, and only then committed, rolled
				// back and cleared here; otherwise the caller owns it.
				if (Transaction == null)
				{
					Transaction = _conDb.BeginTransaction();
					bTransactionOwner = true;
				}

				// Moves from list to object
				int	iNewLine = GetLastLine(IdCompany, IdDocType, IdObject)+1;
				
				// Parents
				Objects clsObject = new Objects(Connection, Transaction, DataHandler.CInt(IdCompany), DataHandler.CInt(IdDocType));
				// Throws if the target object does not exist, which rolls back an owned
				// transaction.
				clsObject.Read(IdObject, enuExHandling.ThrowException);
				clsObject.Details.Add();
				for (int i=0; i<_arrFields.Length; i++)
				{
					if (! _arrFields[i].PrimaryKey)
					{
						clsObject.Details.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
					}
				}
				// Key values are set after the field copy so the source keys cannot leak into the
				// new row.
				clsObject.Details.Line = iNewLine;
				clsObject.Details.IdCompany = DataHandler.CInt(IdCompany);
				clsObject.Details.IdDoc = DataHandler.CInt(IdObject);
				clsObject.Details.IdDocType = DataHandler.CInt(IdDocType);

				clsObject.Details.Update();

				// Version table
				DataTable dtbData = History.Query2(Line, enuExHandling.ThrowException);
				for(int i=0; i < dtbData.Rows.Count; i++)
				{
					clsObject.Details.History.Add();
					// Each copied row replaces the new data row and is then re-keyed to the target
					// document and new line before Update.
					clsObject.Details.History.dataRow = dtbData.Rows[i];
					clsObject.Details.History.IdCompany = DataHandler.CInt(IdCompany);
					clsObject.Details.History.IdDocType = DataHandler.CInt(IdDocType);
					clsObject.Details.History.IdDoc = DataHandler.CInt(IdObject);
					clsObject.Details.History.Line = iNewLine;
					clsObject.Details.History.Update();
				}

				// Service documents
				string sSqlCmd;
				// Service documents linked to the old object and line are pointed at the new ones;
				// this statement matches on object and line only, not on company or document type.
				sSqlCmd = "Update tblDocs_Service Set IdObject=" + SqlInt(IdObject) + ", IdLine=" + iNewLine.ToString() +
					" WHERE IdObject=" + IdDoc +
					" AND IdLine=" + Line;
				Command.CommandText = sSqlCmd;
				Command.ExecuteNonQuery();

				// Does not copies, but moves
					
				// Original object
				// History version
				sSqlCmd = "DELETE FROM tblObjects_Details_History WHERE IdCompany=" + IdCompany + 
					" AND IdDocType=" + IdDocType + " AND IdDoc=" + IdDoc +" AND Line=" + Line;
				Command.CommandText = sSqlCmd;
				Command.ExecuteNonQuery();

				// SqlDelete comes from the base class and targets the current row.
				Command.CommandText = SqlDelete;
				Command.ExecuteNonQuery();
				if (bTransactionOwner)
				{
					Transaction.Commit();
				}
				iLine = iNewLine;
			}
			catch (Exception ex)
			{
				if (bTransactionOwner)
				{
					Transaction.Rollback();
				}
				_clsExHandler.HandleException(ex);
			}
			finally
			{
				CommandClear();
				if (bTransactionOwner)
				{
					Transaction = null;
				}
			}
			// Returns 0 when the move failed and the exception was handled without rethrowing.
			return iLine;
		}
		/// <summary>
		/// Finds objecttype by specified Line.
		/// </summary>
		/// <param name="Line">Objecttype Line</param>
		/// <param name="OnEx">Type of action that will be executed on exception.</param>
		/// <returns>True if objecttype exists.</returns>
		/// <remarks>
		/// Arguments are values of primary identificator , but not number of record.
		/// </remarks>
		public bool Exists(object Line, enuExHandling OnEx)
		{
			bool	bRetVal = false;

			string	sSqlCmd;
			try
			{
				sSqlCmd = "SELECT Count(*) FROM " + Tablename +
					" WHERE IdCompany=" + miIdCompany + 
					" AND IdDocType=" + miIdDocType + 
					" AND IdDoc=" + miIdDoc +
					" AND Line=" + SqlInt(Line); 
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
		/// <param name="Line">Line</param>
		/// <param name="Direction">Direction from a record given arguments</param>
		/// <param name="OnEx">Type of action, that will be executed on exception.</param>
		/// <returns>True if record is found, otherwise false.</returns>
		public override bool Locate(string Line, enuMoveDirections Direction, enuExHandling OnEx)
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

						sSqlCmd = "SELECT TOP 1 * FROM " + Tablename + 
							" WHERE IdCompany=" + miIdCompany + 
							" AND IdDocType=" + miIdDocType +
							" AND IdDoc=" + miIdDoc;
						break;
					case DataHandler.SupportedDatabases.MariaDB:
					case DataHandler.SupportedDatabases.MySql:
						sSqlCmd = "SELECT * FROM " + Tablename +
							" WHERE IdCompany=" + miIdCompany + 
							" AND IdDocType=" + miIdDocType +
							" AND IdDoc=" + miIdDoc;
						break;
				}
				switch (Direction)
				{
					case enuMoveDirections.FindFirst:
						// FindFirst picks the highest line at or below the given one.
						sSqlCmd += " AND Line <= " + SqlInt(Line)  + " ORDER BY Line DESC";
						break;
					case enuMoveDirections.FindNext:
						sSqlCmd += " AND Line >= " + SqlInt(Line) + " ORDER BY Line ASC";
						break;
					case enuMoveDirections.MoveFirst:
						sSqlCmd += " ORDER BY Line ASC";
						break;
					case enuMoveDirections.MovePrevious:
						sSqlCmd += " AND Line < " + SqlInt(Line) + " ORDER BY Line DESC";
						break;
					case enuMoveDirections.MoveNext:
						sSqlCmd += " AND Line > " + SqlInt(Line) + " ORDER BY Line ASC";
						break;
					case enuMoveDirections.MoveLast:
						sSqlCmd += " ORDER BY Line DESC";
						break;
					default:
						sSqlCmd += " AND Line=" + SqlInt(Line);
						break;
				}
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
					if (Direction == enuMoveDirections.FindFirst)
					{
						_clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, Line);
					}
					else
					{
						// Unlike the history class, the line value is not passed into this
						// message.
						_clsExHandler.ThrowException(enuMsgNoPs.NoMoreRecords);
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
