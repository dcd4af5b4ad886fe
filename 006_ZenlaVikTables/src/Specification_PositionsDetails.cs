/*
 * Reads and writes the detail lines of a specification position, each keyed by book, group,
 * subgroup, position number and line. The four outer keys are cached in fields that the
 * constructors, the key property setters and a successful Read all set. The shorter overloads of
 * Exists, Read, Query, DeleteAll and FillListControl take any key they are not given from that
 * cache. SQL is built as strings, with text passed through SqlText and line numbers through
 * SqlNumber. Query also returns computed salary and material cost columns.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using ZallaFen;

namespace ZenlaVik.Tables
{
	public class Specification_PositionsDetails: TableHandlerDb
	{
		/// <summary>
		/// Cached book key. Add, NextLine and the short overloads use it when no book is passed.
		/// </summary>
		string msIdBook="";
		string msIdGroup="";
		string msIdSubGroup="";
		string msIdPosNr="";

		/// <summary>
		/// Init runs before the keys are stored, so the table fields exist before any key is
		/// cached.
		/// </summary>
		public Specification_PositionsDetails(string IdBook, string IdGroup, string IdSubGroup, string PositionNumber, IDbConnection conDb):base(conDb)
		{
			Init();
			msIdBook = IdBook;
			msIdGroup = IdGroup;
			msIdSubGroup = IdSubGroup;
			msIdPosNr = PositionNumber;
		}

		public Specification_PositionsDetails(string IdBook, string IdGroup, string IdSubGroup, string PositionNumber, IDbConnection conDb, IDbTransaction transaction):base(conDb, transaction)
		{
			Init();
			msIdBook = IdBook;
			msIdGroup = IdGroup;
			msIdSubGroup = IdSubGroup;
			msIdPosNr = PositionNumber;
		}

		/// <summary>
		/// Binds the handler to its table and menu id, then marks the five columns that form the
		/// primary key: IdBook, GroupNumber, SubGroupNumber, PositionNumber and Line.
		/// </summary>
		private void Init()
		{
			msMenuId = "mnuDatas_Specifications";

			Init("tblSpecification_PositionsDetails");

			int i=FieldIndex("IdBook");
			_arrFields[i].PrimaryKey = true;

			i=FieldIndex("GroupNumber");
			_arrFields[i].PrimaryKey = true;

			i=FieldIndex("SubGroupNumber");
			_arrFields[i].PrimaryKey = true;

			i=FieldIndex("PositionNumber");
			_arrFields[i].PrimaryKey = true;

			i=FieldIndex("Line");
			_arrFields[i].PrimaryKey = true;
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted literal: O'Neil becomes
		/// O''Neil. Null stays null, and concatenation then adds nothing between the quotes.
		/// </summary>
		private static string SqlText(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Gives the invariant digits of an integer, or the text NULL when the value does not
		/// parse. "Line=NULL" then matches no row, so Exists gives false and Read finds nothing.
		/// </summary>
		private static string SqlNumber(string value)
		{
			int number;
			return int.TryParse(value, out number) ? number.ToString(CultureInfo.InvariantCulture) : "NULL";
		}

		/// <summary>
		/// Each key setter also updates the cached key, so later Add, NextLine and Exists calls
		/// work on the same position.
		/// </summary>
		public object IdBook{ set{ FieldValSet("IdBook", value);msIdBook = value.ToString();}
			get{ return FieldValGet("IdBook");} }
		public object GroupNumber{ set{ FieldValSet("GroupNumber", value);msIdGroup = value.ToString();}
			get{ return FieldValGet("GroupNumber");} }
		public object SubGroupNumber{ set{ FieldValSet("SubGroupNumber", value);msIdSubGroup = value.ToString();}
			get{ return FieldValGet("SubGroupNumber");} }
		public object PositionNumber{ set{ FieldValSet("PositionNumber", value);msIdPosNr = value.ToString();}
			get{ return FieldValGet("PositionNumber");} }
		/// <summary>
		/// Joins the three numbers with spaces; group 3, subgroup 2 and position 15 give "3 2 15".
		/// </summary>
		public string PosNr{get{return GroupNumber.ToString() + " " + SubGroupNumber.ToString() + " " + PositionNumber.ToString();}}
		public object Line{ set{ FieldValSet("Line", value);}
			get{ return FieldValGet("Line");} }
		public object IdArticle{ set{ FieldValSet("IdArticle", value);}
			get{ return FieldValGet("IdArticle");} }
		public object DescriptionLine1{ set{ FieldValSet("DescriptionLine1", value);}
			get{ return FieldValGet("DescriptionLine1");} }
		public object DescriptionLine2{ set{ FieldValSet("DescriptionLine2", value);}
			get{ return FieldValGet("DescriptionLine2");} }
		public object Measure{ set{ FieldValSet("Measure", value);}
			get{ return FieldValGet("Measure");} }
		public object Quantity{ set{ FieldValSet("Quantity", value);}
			get{ return FieldValGet("Quantity");} }
		public object Minutes{ set{ FieldValSet("Minutes", value);}
			get{ return FieldValGet("Minutes");} }
		public object PiecePrice{ set{ FieldValSet("PiecePrice", value);}
			get{ return FieldValGet("PiecePrice");} }
		public object PosPrice{ set{ FieldValSet("PosPrice", value);}
			get{ return FieldValGet("PosPrice");} }
		public object PriceUnit{ set{ FieldValSet("PriceUnit", value);}
			get{ return FieldValGet("PriceUnit");} }
		public object SalaryPrice{ set{ FieldValSet("SalaryPrice", value);}
			get{ return FieldValGet("SalaryPrice");} }
		public object MaterialPrice{ set{ FieldValSet("MaterialPrice", value);}
			get{ return FieldValGet("MaterialPrice");} }
		public object SurchargeSalary{ set{ FieldValSet("SurchargeSalary", value);}
			get{ return FieldValGet("SurchargeSalary");} }
		public object SurchargeMaterial{ set{ FieldValSet("SurchargeMaterial", value);}
			get{ return FieldValGet("SurchargeMaterial");} }

		/// <summary>
		/// The base Add starts the new record, and the four cached keys are then copied into it.
		/// Line is not set here; NextLine gives the next free number for the same position.
		/// </summary>
		public override void Add()
		{
			base.Add();
			FieldValSet("IdBook", msIdBook);
			FieldValSet("GroupNumber", msIdGroup);
			FieldValSet("SubGroupNumber", msIdSubGroup);
			FieldValSet("PositionNumber", msIdPosNr);
		}

		/// <summary>
		/// Looks only at lines of the cached position.
		/// </summary>
		public int NextLine()
		{
			int NextNr = 1;

			try
			{
				string sqlStr = "SELECT MAX(Line) FROM " + Tablename
					+ " WHERE IdBook='" + SqlText(msIdBook)
					+ "' AND GroupNumber='" + SqlText(msIdGroup) + "'"
					+ " AND SubGroupNumber='" + SqlText(msIdSubGroup) + "'"
					+ " AND PositionNumber='" + SqlText(msIdPosNr) + "'";
				Command.CommandText = sqlStr;
				// Gives the highest line plus one, e.g. lines 1, 2 and 7 give 8. With no lines,
				// MAX returns NULL, which counts as 0, so the first line of a position is 1.
				NextNr = DataHandler.CInt(Command.ExecuteScalar()) + 1;
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex);
			}
			finally
			{
				CommandClear();
			}
			return NextNr;
		}

		/// <summary>
		/// Accepts only an Int32 from 1 to 999, reported under the name Line. A failure is thrown
		/// inside, then handed to the handler with the caller's onEx, and the method returns false.
		/// </summary>
		public bool CheckId(object id, ExHandler.enuExHandling onEx)
		{
			try
			{
				DataHandler.CheckValue(id, DataTypes.enuPeldaTix.TypeInt32, 1, 999, ExHandler.enuExHandling.ThrowException , "Line");
				return true;
			}
			catch(Exception ex)
			{_clsExHandler.HandleException(ex, onEx); return false;}
		}
		

		/// <summary>
		/// The permission check runs first, so a denied user never enters edit mode.
		/// </summary>
		public override void Edit()
		{
			CheckPermission("MENU_A2");
			base.Edit();
		}
		/// <summary>
		/// The shorter Exists overloads fill the leading keys they lack from the cache, from book
		/// onward, and pass the rest on unchanged.
		/// </summary>
		public override  bool Exists(string Line, ExHandler.enuExHandling OnEx)
		{
			return Exists(msIdBook, msIdGroup, msIdSubGroup, msIdPosNr, Line, OnEx);
		}
		public bool Exists(string PositionNumber, string Line, ExHandler.enuExHandling OnEx)
		{
			return Exists(msIdBook, msIdGroup, msIdSubGroup, PositionNumber, Line, OnEx);
		}		
		public bool Exists(string SubGroupNumber, string PositionNumber, string Line, ExHandler.enuExHandling OnEx)
		{
			return Exists(msIdBook, msIdGroup, SubGroupNumber, PositionNumber, Line, OnEx);
		}		
		public bool Exists(string IdGroup, string SubGroupNumber, string PositionNumber, string Line, ExHandler.enuExHandling OnEx)
		{
			return Exists(msIdBook, IdGroup, SubGroupNumber, PositionNumber, Line, OnEx);
		}
		/// <summary>
		/// Counts the rows that match all five keys and gives true for any count other than zero.
		/// Errors are handed on in ThrowException mode.
		/// </summary>
		public bool Exists(string IdBook, string IdGroup, string SubGroupNumber, string PositionNumber, string Line, ExHandler.enuExHandling OnEx)
		{
			bool lbRet=false;

			try
			{
				string sqlStr = "SELECT Count(*) FROM " + Tablename
					+ " WHERE IdBook='"+SqlText(IdBook)
					+"' AND GroupNumber='"+SqlText(IdGroup)
					+"' AND SubGroupNumber='"+SqlText(SubGroupNumber)
					+"' AND PositionNumber='"+SqlText(PositionNumber)
					+"' AND Line="+SqlNumber(Line);
					Command.CommandText = sqlStr;

				if(Convert.ToInt32(Command.ExecuteScalar()) != 0)
				{
					lbRet = true;
				}
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
			}
			finally
			{
				CommandClear();
			}
			return lbRet;		
		}
		
		public void FillListControl(Control ctlX)
		{FillListControl(ctlX, msIdBook, msIdGroup, msIdSubGroup, msIdPosNr, null);}
		public void FillListControl(Control ctlX, string sIdSubGroup, string sPositionNumber)
		{FillListControl(ctlX, msIdBook, msIdGroup, sIdSubGroup, sPositionNumber, null);}
		/// <summary>
		/// Passes null as emptyItem and false as useItemsAdd. The overload taking only the bool
		/// passes a null emptyItem instead.
		/// </summary>
		public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string sIdSubGroup, string sPositionNumber, string emptyItem)
		{FillListControl(ctlX, sIdBook, sIdGroup, sIdSubGroup, sPositionNumber, emptyItem, false);}
		public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string sIdSubGroup, string sPositionNumber, bool useItemsAdd){FillListControl(ctlX, sIdBook, sIdGroup, sIdSubGroup, sPositionNumber, null, useItemsAdd);}
		/// <summary>
		/// Only the book is required. The group condition is added when the group is non-empty. The
		/// subgroup and position conditions are both added only when the subgroup is non-empty.
		/// </summary>
		public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string sIdSubGroup, string sPositionNumber, string emptyItem, bool useItemsAdd)
		{
			try
			{
				string sqlStr = "SELECT * FROM " + Tablename
					+ " WHERE IdBook='"+SqlText(sIdBook) +"'";
					if(sIdGroup!=null && sIdGroup!="") sqlStr = sqlStr + " AND GroupNumber='"+SqlText(sIdGroup)+"'";
					if(sIdSubGroup!=null && sIdSubGroup!="") sqlStr = sqlStr + " AND SubGroupNumber='"+SqlText(sIdSubGroup)+"'";
					if(sIdSubGroup!=null && sIdSubGroup!="") sqlStr = sqlStr + " AND PositionNumber='"+SqlText(sPositionNumber)+"'";

				DataSet ds = new DataSet(Tablename);
				IDataAdapter Adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sqlStr);
				Adapter.Fill (ds);
				// Shows DescriptionLine1 and uses the ID column as the value. Errors are handed on
				// in IgnoreException mode.
				ScreenHandler.ListControlFill(ctlX, ds.Tables[0], "DescriptionLine1", "ID", useItemsAdd, emptyItem);
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.IgnoreException  );				
			}
		}

		public DataTable Query(ExHandler.enuExHandling OnEx)
		{return Query(msIdBook, msIdGroup, msIdSubGroup, msIdPosNr, OnEx);}
		public DataTable Query(string sIdSubGroup, string sPositionNumber, ExHandler.enuExHandling OnEx)
		{return Query(msIdBook, msIdGroup, sIdSubGroup, sPositionNumber, OnEx);}
		/// <summary>
		/// Group is always part of the filter. Subgroup and position are both added only when the
		/// subgroup is non-empty.
		/// </summary>
		public DataTable Query(string sIdBook, string sIdGroup, string sIdSubGroup, string sPositionNumber, ExHandler.enuExHandling OnEx)
		{
			try
			{
				string SelSalaryCalculated="";
				string SelSalaryCalculatedExcl="";
				// Adds the percentage surcharge to the hourly rate, then scales by minutes over
				// 60. Rate 40, surcharge 10 and 30 minutes give (40 + 4) * 30 / 60 = 22.
				SelSalaryCalculated="(SalaryPrice + (SalaryPrice * (SurchargeSalary / 100))) * Minutes / 60 AS SalaryCalculated";				
				SelSalaryCalculatedExcl="(SalaryPrice * Minutes / 60) AS SalaryCalculatedExcl";
				// Price with surcharge, times quantity, over the price unit. Price 5, surcharge
				// 20, quantity 10 and unit 1 give (5 + 1) * 10 / 1 = 60.
				string SelMaterialCalculated="(MaterialPrice + (MaterialPrice * (SurchargeMaterial / 100))) * Quantity / PriceUnit AS MaterialCalculated";
				string SelMaterialCalculatedExcl="(MaterialPrice * Quantity / PriceUnit) AS MaterialCalculatedExcl";
				string sqlstr = "SELECT *, "+SelSalaryCalculated+", "+SelMaterialCalculated+", "+SelMaterialCalculatedExcl+", "+SelSalaryCalculatedExcl+" FROM " + Tablename
					+ " WHERE IdBook='"+SqlText(sIdBook)
					+"' AND GroupNumber='"+SqlText(sIdGroup)+"'";
					if(sIdSubGroup!=null && sIdSubGroup!="") sqlstr = sqlstr+" AND SubGroupNumber='"+SqlText(sIdSubGroup)+"'";
					if(sIdSubGroup!=null && sIdSubGroup!="") sqlstr = sqlstr+" AND PositionNumber='"+SqlText(sPositionNumber)+"'";

				DataSet ds = new DataSet(Tablename);
				IDataAdapter Adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sqlstr);
				Adapter.Fill (ds);
				// The first table of the filled DataSet holds the result. On error the handler
				// gets OnEx and the method returns null.
				return ds.Tables[0];
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}

		public void DeleteAll(ExHandler.enuExHandling OnEx)
		{DeleteAll(msIdBook, msIdGroup, msIdSubGroup, msIdPosNr, OnEx);}
		public void DeleteAll(string sIdSubGroup, string sPositionNumber, ExHandler.enuExHandling OnEx)
		{DeleteAll(msIdBook, msIdGroup, sIdSubGroup, sPositionNumber, OnEx);}
		/// <summary>
		/// Deletes every line that matches. Without a subgroup this removes the whole group in the
		/// book. Afterwards the handler leaves edit mode.
		/// </summary>
		public void DeleteAll(string sIdBook, string sIdGroup, string sIdSubGroup, string sPositionNumber, ExHandler.enuExHandling OnEx)
		{
			try
			{
				string sqlstr = "DELETE FROM " + Tablename
					+ " WHERE IdBook='"+SqlText(sIdBook)
					+"' AND GroupNumber='"+SqlText(sIdGroup)+"'";
					if(sIdSubGroup!=null && sIdSubGroup!="") sqlstr = sqlstr+" AND SubGroupNumber='"+SqlText(sIdSubGroup)+"'";
					if(sIdSubGroup!=null && sIdSubGroup!="") sqlstr = sqlstr+" AND PositionNumber='"+SqlText(sPositionNumber)+"'";
					Command.CommandText = sqlstr;
					Command.ExecuteNonQuery();
					_iEditMode = enuEditModes.EditModeNone;
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException  );
			}
			finally
			{
				CommandClear();
			}
		}		

		/// <summary>
		/// Reads one line of the cached position.
		/// </summary>
		public override bool Read(string sLine, ExHandler.enuExHandling iOnEx)
		{
			return Read(msIdBook, msIdGroup, msIdSubGroup, msIdPosNr, sLine, iOnEx);
		}

		public bool Read(string sIdBook, string sIdGroup, string sIdSubGroup, string sPositionNumber, string sLine, ExHandler.enuExHandling onEx)
		{
			IDataReader dtrX=null;
			string sqlstr="";
			try
			{
				// Both forms fetch at most one row. The SQL Server family uses TOP 1, and MySQL,
				// MariaDB and SQLite use LIMIT 1.
				switch(mDatabaseType)
				{
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
					case DataHandler.SupportedDatabases.SqlServerExpress:
						sqlstr = "SELECT TOP 1 * FROM " + Tablename
							+ " WHERE IdBook='"+SqlText(sIdBook)
							+"' AND GroupNumber = '"+SqlText(sIdGroup)
							+"' AND SubGroupNumber = '"+SqlText(sIdSubGroup)
							+"' AND PositionNumber='"+SqlText(sPositionNumber)+"' AND Line="+SqlNumber(sLine);
						break;
					case DataHandler.SupportedDatabases.MySql:
					case DataHandler.SupportedDatabases.MariaDB:
					case DataHandler.SupportedDatabases.SQLite:
						sqlstr = "SELECT * FROM " + Tablename
							+ " WHERE IdBook='"+SqlText(sIdBook)
							+"' AND GroupNumber = '"+SqlText(sIdGroup)
							+"' AND SubGroupNumber = '"+SqlText(sIdSubGroup)
							+"' AND PositionNumber='"+SqlText(sPositionNumber)+"' AND Line="+SqlNumber(sLine)
							+" LIMIT 1";
						break;					
				}

				Command.CommandText=sqlstr;
				dtrX = Command.ExecuteReader();
				// On a hit, the row loads into the field array and the keys are cached, so later
				// short calls act on this position.
				if (dtrX.Read ()==true)
				{
					FillFieldArray(dtrX);
					msIdBook = sIdBook;
					msIdGroup = sIdGroup;
					msIdSubGroup = sIdSubGroup;
					msIdPosNr = sPositionNumber;
					return true;
				}
				// A missing row is raised as RecordNotFound with the four keys. The catch below
				// passes it to the handler with onEx, and the method returns false.
				_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sIdBook + " - " + sIdGroup + " - " + sIdSubGroup + " - " + sPositionNumber);
				return false;
			}
			catch(Exception ex)
			{
				_clsExHandler.HandleException(ex, onEx);
				return false;
			}
			finally
			{
				// The reader is closed before CommandClear runs, on both success and failure.
				if(dtrX != null)
				{
					dtrX.Close();
					dtrX.Dispose();
				}
				CommandClear();
			}
		}
	}
}
