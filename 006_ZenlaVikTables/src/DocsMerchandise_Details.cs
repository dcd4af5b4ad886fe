/*
 * Maps the detail lines of one document in table tblDocs_Details onto a record object built on
 * TableHandlerDb, keyed by company, document type, document id and line number. The three document
 * keys live in private fields set through write-only properties. LastLine, Count2, DeleteAll,
 * Exists, Locate, UpdateDetails and the line-filtered Query overloads build their WHERE clauses
 * from these fields, so callers must set IdCompany, IdDocType and IdDoc first. Add and SqlCommand
 * copy the keys into the current record's fields, while most other properties read or write one
 * column of that record through FieldValGet and FieldValSet.
 */
using System;
using System.Data;
using System.Globalization;
using ZallaFen;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Summary description for tblDocsMerchandise_Details.
	/// </summary>
	public class DocsMerchandise_Details : TableHandlerDb
	{
		#region Variablen (privat)
		/// <summary>
		/// Created on first access by the Articles property and reused afterwards; each access
		/// hands it this object's current transaction.
		/// </summary>
		private Articles mclsArticles;

		/// <summary>
		/// Document keys that are interpolated into the SQL text and copied into the record; each
		/// stays 0 until its property is set.
		/// </summary>
		private int miIdCompany;
		private int miIdDocType;
		private int miIdDoc;
		#endregion Variablen (privat)
		#region Konstruktoren/Destruktoren

		public DocsMerchandise_Details(IDbConnection conDb) : base(conDb)
		{
			Init();
		}

		public DocsMerchandise_Details(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
		{
			Init();
		}
		#endregion Konstruktoren/Destruktoren

		private void Init()
		{
			// Init must load the table's field list first, because every FieldIndex call below
			// looks up a column in that list.
			Init("tblDocs_Details");
			int iIdx;

			// The four key columns are flagged together as the composite primary key of a detail
			// line.
			iIdx = FieldIndex("IdCompany");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("IdDocType");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("IdDoc");
			_arrFields[iIdx].PrimaryKey = true;
			iIdx = FieldIndex("Line");
			_arrFields[iIdx].PrimaryKey = true;

			// Weight is formatted with three decimals and piece price with four; the two date
			// columns are typed as dates rather than left with their default type.
			iIdx = FieldIndex("MaterialWeightKg");
			_arrFields[iIdx].FormatString = "0.000";
			iIdx = FieldIndex("PiecePrice");
			_arrFields[iIdx].FormatString = "0.0000";
			iIdx = FieldIndex("DeviantDeliveryDate");
			_arrFields[iIdx].TypeCode = DataTypes.enuPeldaTix.TypeDate;
			iIdx = FieldIndex("Workday");
			_arrFields[iIdx].TypeCode = DataTypes.enuPeldaTix.TypeDate;
		}
		#region Eigenschaften

		public object DescriptionLine1
		{
			get { return FieldValGet("DescriptionLine1"); }
			set { FieldValSet("DescriptionLine1", value); }
		}

		public object DescriptionLine2
		{
			get { return FieldValGet("DescriptionLine2"); }
			set { FieldValSet("DescriptionLine2", value); }
		}

		public object IdSpecificationBook
		{
			get { return FieldValGet("IdSpecificationBook"); }
			set { FieldValSet("IdSpecificationBook", value); }
		}

		public object DescriptionDetails
		{
			get { return FieldValGet("DescriptionDetails"); }
			set { FieldValSet("DescriptionDetails", value); }
		}

		public object IdArticle
		{
			get { return FieldValGet("IdArticle"); }
			set { FieldValSet("IdArticle", value); }
		}
		#region Primary Keys

		/// <summary>
		/// Write-only: the values are read only when SQL is built here or when Add and SqlCommand
		/// copy them into the record.
		/// </summary>
		public int IdCompany
		{
			set { miIdCompany = value; }
		}

		public int IdDocType
		{
			set { miIdDocType = value; }
		}

		public int IdDoc
		{
			set { miIdDoc = value; }
		}
		#endregion Primary Keys

		public object IdMaterial
		{
			get { return FieldValGet("IdMaterial"); }
			set { FieldValSet("IdMaterial", value); }
		}

		public object IdAuto
		{
			get { return FieldValGet("IdAuto"); }
		}

		public object IdSurcharge
		{
			get { return FieldValGet("IdSurcharge"); }
			set { FieldValSet("IdSurcharge", value); }
		}

		public object Indent
		{
			get { return FieldValGet("Indent"); }
			set { FieldValSet("Indent", value); }
		}

		public object AssemblyVersion
		{
			get { return FieldValGet("AssemblyVersion"); }
			set { FieldValSet("AssemblyVersion", value); }
		}

		public object CalcNetPlusSurcharge
		{
			get { return FieldValGet("CalcNetPlusSurcharge"); }
			set { FieldValSet("CalcNetPlusSurcharge", value); }
		}

		public object PurchaseRebatMisc
		{
			get { return FieldValGet("PurchaseRebatMisc"); }
			set { FieldValSet("PurchaseRebatMisc", value); }
		}

		public int LastLine
		{
			get
			{
				try
				{
					string sSql = "SELECT MAX(Line) FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc;
					Command.CommandText = sSql;
					return DataHandler.CInt(Command.ExecuteScalar());
				}
				catch (Exception ex)
				{
					_clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
					return 0;
				}
				finally
				{
					// CommandClear runs on every path, so the shared Command holds no leftover
					// text for the next call.
					CommandClear();
				}
			}
		}

		public object Line
		{
			get { return FieldValGet("Line"); }
			set { FieldValSet("Line", value); }
		}

		public object IdAccount
		{
			get { return FieldValGet("IdAccount"); }
			set { FieldValSet("IdAccount", value); }
		}

		public object AdditionalCosts
		{
			get { return FieldValGet("AdditionalCosts"); }
			set { FieldValSet("AdditionalCosts", value); }
		}

		public object MaterialWeightKg
		{
			get { return FieldValGet("MaterialWeightKg"); }
			set { FieldValSet("MaterialWeightKg", value); }
		}

		public object LenghtMM
		{
			get { return FieldValGet("LenghtMM"); }
			set { FieldValSet("LenghtMM", value); }
		}

		public object WidthMM
		{
			get { return FieldValGet("WidthMM"); }
			set { FieldValSet("WidthMM", value); }
		}

		public object HeightMM
		{
			get { return FieldValGet("HeightMM"); }
			set { FieldValSet("HeightMM", value); }
		}

		public object Measure
		{
			get { return FieldValGet("Measure"); }
			set { FieldValSet("Measure", value); }
		}

		public object NotForIntrastat
		{
			get { return FieldValGet("NotForIntrastat"); }
			set { FieldValSet("NotForIntrastat", value); }
		}

		public object Minutes
		{
			get { return FieldValGet("Minutes"); }
			set { FieldValSet("Minutes", value); }
		}

		public object PiecePrice
		{
			get { return FieldValGet("PiecePrice"); }
			set { FieldValSet("PiecePrice", value); }
		}

		public object PlusMinusPercent
		{
			get { return FieldValGet("PlusMinusPercent"); }
			set { FieldValSet("PlusMinusPercent", value); }
		}

		public object PlusMinusPercent2
		{
			get { return FieldValGet("PlusMinusPercent2"); }
			set { FieldValSet("PlusMinusPercent2", value); }
		}

		public object SurchargePercent
		{
			get { return FieldValGet("SurchargePercent"); }
			set { FieldValSet("SurchargePercent", value); }
		}

		public object Workday
		{
			get { return FieldValGet("Workday"); }
			set { FieldValSet("Workday", value); }
		}

		public object DeviantDeliveryDate
		{
			get { return FieldValGet("DeviantDeliveryDate"); }
			set { FieldValSet("DeviantDeliveryDate", value); }
		}

		public object IdWageType
		{
			get { return FieldValGet("IdWageType"); }
			set { FieldValSet("IdWageType", value); }
		}

		public object IdVAT
		{
			get { return FieldValGet("IdVAT"); }
			set { FieldValSet("IdVAT", value); }
		}

		public object Pieces
		{
			get { return FieldValGet("Pieces"); }
			set { FieldValSet("Pieces", value); }
		}

		public object PriceUnit
		{
			get { return FieldValGet("PriceUnit"); }
			set { FieldValSet("PriceUnit", value); }
		}

		public object IdEmployee
		{
			get { return FieldValGet("IdEmployee"); }
			set { FieldValSet("IdEmployee", value); }
		}

		public object PosType
		{
			get { return FieldValGet("PosType"); }
			set { FieldValSet("PosType", value); }
		}

		public object PosNr
		{
			get { return FieldValGet("PosNr"); }
			set { FieldValSet("PosNr", value); }
		}

		public object Quantity
		{
			get { return FieldValGet("Quantity"); }
			set { FieldValSet("Quantity", value); }
		}

		public object SpecificationGuid
		{
			get { return FieldValGet("SpecificationGuid"); }
			set { FieldValSet("SpecificationGuid", value); }
		}

		public object QuantityDelivered
		{
			get { return FieldValGet("QuantityDelivered"); }
			set { FieldValSet("QuantityDelivered", value); }
		}

		public object PurchasePriceMisc
		{
			get { return FieldValGet("PurchasePriceMisc"); }
			set { FieldValSet("PurchasePriceMisc", value); }
		}

		public object SalesPriceMisc
		{
			get { return FieldValGet("SalesPriceMisc"); }
			set { FieldValSet("SalesPriceMisc", value); }
		}

		public object SalaryPerHour
		{
			get { return FieldValGet("SalaryPerHour"); }
			set { FieldValSet("SalaryPerHour", value); }
		}

		/// <summary>
		/// Only builds the statement text, which removes every line of the current document;
		/// DeleteAll executes it.
		/// </summary>
		public string SqlDeleteAll
		{
			get { return "DELETE FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc; }
		}

		/// <summary>
		/// Writes the three keys into the record before the base class builds its command, so the
		/// statement uses the keys set through the properties rather than values left from an
		/// earlier read. Reading this property therefore changes the record.
		/// </summary>
		public override string SqlCommand
		{
			get
			{
				FieldValSet("IdCompany", miIdCompany);
				FieldValSet("IdDocType", miIdDocType);
				FieldValSet("IdDoc", miIdDoc);
				return base.SqlCommand;
			}
		}
		#endregion Eigenschaften
		#region Methoden (public)

		/// <summary>
		/// The convenience overloads all end in the six-argument Query: a string of position types
		/// is split into single characters, -1 for IdVAT means no VAT filter, and an empty column
		/// list selects the default columns.
		/// </summary>
		public DataTable Query(
			string sLine,
			string sPosType,
			ExHandler.enuExHandling OnEx)
		{
			// sPosType must not be null, because ToCharArray is called outside any try block.
			return Query(sLine, sPosType.ToCharArray(), OnEx);
		}

		public DataTable Query(
			string sSelectColumns,
			string sLine,
			string sPosType,
			ExHandler.enuExHandling OnEx)
		{
			return Query(sSelectColumns, sLine, sPosType.ToCharArray(), -1, OnEx);
		}

		public DataTable Query(
			string sLine,
			string sPosType,
			int IdVAT,
			ExHandler.enuExHandling OnEx)
		{
			return Query(sLine, sPosType.ToCharArray(), IdVAT, OnEx);
		}

		public DataTable Query(
			string sLine,
			char[] arrPosType,
			ExHandler.enuExHandling OnEx)
		{
			return Query(sLine, arrPosType, -1, OnEx);
		}

		public DataTable Query(
			string sLine,
			char[] arrPosType,
			int IdVAT,
			ExHandler.enuExHandling OnEx)
		{
			return Query("", sLine, arrPosType, IdVAT, OnEx);
		}

		/// <summary>
		/// Builds the WHERE clause for the current document. With keys 1, 5, 7, sLine "3", position
		/// types {'A','B'} and IdVAT 2 it yields WHERE IdCompany=1 AND IdDocType=5 AND IdDoc=7 AND
		/// Line=3 AND PosType IN ('A','B') AND IdVAT=2.
		/// </summary>
		public DataTable Query(
			string sSelectColumns,
			string sLine,
			char[] arrPosType,
			int IdVAT,
			ExHandler.enuExHandling OnEx)
		{
			try
			{
				string sWhere = "";
				sWhere = " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc;
				if (!string.IsNullOrEmpty(sLine))
				{
					// LineValue throws on text that is not a whole number; the catch below handles
					// that according to OnEx and returns null.
					sWhere += " AND Line=" + LineValue(sLine);
				}
				// An empty array adds no PosType filter, so lines of every type are returned.
				if (arrPosType.Length > 0) {
					sWhere += " AND PosType IN (";
					for (int i = 0; i < arrPosType.Length; i++) {
						// Each character is quoted on its own, with a single quote doubled to stay
						// inside the literal.
						sWhere += "'" + arrPosType[i].ToString().Replace("'", "''") + "',";
					}
					// Drops the trailing comma left by the loop before the list is closed.
					sWhere = sWhere.Substring(0, sWhere.Length - 1) + ")";
				}
				if(IdVAT!=-1){
					sWhere	+= " AND IdVAT=" + IdVAT;
				}

				return Query(sSelectColumns, sWhere, true, OnEx);
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}

		/// <summary>
		/// General query: an empty column list selects the fixed default columns; text that already
		/// starts with SELECT (in any case) is used whole; anything else gets SELECT prefixed.
		/// sWhere gets WHERE prefixed unless it already begins with it after leading spaces. ORDER
		/// BY Line ASC is always appended, so sWhere must not carry its own ORDER BY.
		/// </summary>
		public DataTable Query
			(
			string sSelectColumns,
			string sWhere,
			bool bOnlyCurrentDoc,
			ExHandler.enuExHandling OnEx
			)
		{
			try
			{
				string sSql = "";
				if (String.IsNullOrEmpty(sSelectColumns))
				{
					sSql = "SELECT IdCompany, IdDocType, IdDoc, Line, PosType, PosNr, IdArticle, DescriptionLine1, DescriptionLine2, DescriptionDetails, Quantity, Measure, PiecePrice, PlusMinusPercent, PlusMinusPercent2, PriceUnit, QuantityDelivered, SourceIdDocType, SourceIdDoc, IdVAT, IdStockRoom, Indent, DrawingIndex, Pieces, SalesPriceArticle, SalaryPerHour, Minutes,SalesPriceSalary, PurchasePriceMisc, SalesPriceMisc, TotalQuantity, IdMaterial, MaterialWeightKg, SurfaceQm, SourceIdCompany, IdSurcharge, Surcharge, IdEmployee, SurchargePercent, CalcNetPlusSurcharge, IdAccount, Workday, IdWageType, AdditionalCosts, LengthMM, WidthMM, HeightMM, IdKindOfBusiness, IdStatisticImport, IdStatisticExport, IdKindOfTransport, AssemblyVersion, FreeTextField1, FreeTextField2, FreeTextField3, FreeTextField4, FreeTextField5, PurchaseRebatMisc, IdSpecificationBook, SpecificationGuid, NotForIntrastat, DeviantDeliveryDate";
				}
				else if (sSelectColumns.ToUpper().StartsWith("SELECT"))
				{
					sSql = sSelectColumns;
				}
				else
				{
					sSql = "SELECT " + sSelectColumns;
				}
				sSql += " FROM " + Tablename + " ";
				if (!string.IsNullOrEmpty(sWhere))
				{
					if (!sWhere.TrimStart(' ').ToLower().StartsWith("where")) {
						sSql += " WHERE ";
					}
					sSql += sWhere;
				}
				sSql += " ORDER BY Line ASC";
				DataSet ds = new DataSet();
				System.Data.IDataAdapter adapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				adapter.Fill(ds);
				if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB) {
					// Bei eDb kommt leider oft eine Fehlermeldung (COM: method Properties is not supported (-20001)), aber
					// in ds befinden sich trotzdem die Daten
					if (ds.Tables.Count == 0) {
						adapter.Fill(ds);
					}
				}
				// If neither fill produced a table, indexing throws, and the catch returns null
				// after handling the error according to OnEx.
				return ds.Tables[0];
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return null;
			}
		}

		public object SourceIdCompany
		{
			get { return FieldValGet("SourceIdCompany"); }
			set { FieldValSet("SourceIdCompany", value); }
		}

		public object SourceIdDocType
		{
			get { return FieldValGet("SourceIdDocType"); }
			set { FieldValSet("SourceIdDocType", value); }
		}

		public object SourceIdDoc
		{
			get { return FieldValGet("SourceIdDoc"); }
			set { FieldValSet("SourceIdDoc", value); }
		}

		public object Surcharge
		{
			get { return FieldValGet("Surcharge"); }
			set { FieldValSet("Surcharge", value); }
		}

		/// <summary>
		/// Lazy accessor: the Articles helper is built once on this connection, and every later
		/// read refreshes its transaction so both objects work inside the same transaction.
		/// </summary>
		public Articles Articles
		{
			get
			{
				if (mclsArticles == null) {
					mclsArticles = new Articles(_conDb, Transaction);
				} else {
					mclsArticles.Transaction = Transaction;
				}
				return mclsArticles;
			}
		}

		/// <summary>
		/// The keys are set after base.Add, so the new record carries the current document's keys.
		/// </summary>
		public override void Add()
		{
			base.Add();
			FieldValSet("IdCompany", miIdCompany);
			FieldValSet("IdDocType", miIdDocType);
			FieldValSet("IdDoc", miIdDoc);
		}

		private void CheckId(object IdCompany, object DocType, object IdDoc)
		{
			try
			{
				DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeInt16, "1", "", ExHandler.enuExHandling.ShowErrorMessage);
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
		}

		/// <summary>
		/// Anzahl Datensatze berechnen
		/// </summary>
		public int Count2()
		{
			// Counts the lines of the current document; on an error a message is shown and 0 is
			// returned.
			int iCount = 0;

			try
			{
				string sSql = "SELECT Count(*) FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc;
				Command.CommandText = sSql;
				iCount = Convert.ToInt32(Command.ExecuteScalar());
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
			finally
			{
				CommandClear();
			}
			return iCount;
		}

		/// <summary>
		/// Runs SqlDeleteAll and resets the edit mode to none; errors are shown as a message and
		/// not rethrown.
		/// </summary>
		public void DeleteAll()
		{
			try
			{
				Command.CommandText = SqlDeleteAll;
				Command.ExecuteNonQuery();
				_iEditMode = TableHandler.enuEditModes.EditModeNone;
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
			finally
			{
				CommandClear();
			}
		}
		/// <summary>
		/// Existiert Datensatz
		/// </summary>
		public bool Exists(object Line, ExHandler.enuExHandling OnEx)
		{
			// True when at least one row of the current document has the given line; a null Line
			// becomes 0 through LineValue, and errors give false.
			bool bFound = false;
			try
			{
				string sSql = "SELECT Count(*) FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc + " AND Line=" + LineValue(Line);
				Command.CommandText = sSql;
				if (Convert.ToInt32(Command.ExecuteScalar()) != 0)
				{
					bFound = true;
				}
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
			}
			finally
			{
				CommandClear();
			}
			return bFound;
		}

		public override bool Locate(string Line, TableHandler.enuMoveDirections Direction, ExHandler.enuExHandling OnEx)
		{
			System.Data.IDataReader reader = null;
			string sSql;
			try
			{
				sSql = "";
				switch (mDatabaseType)
				{
					case DataHandler.SupportedDatabases.MsSqlOledb:
					case DataHandler.SupportedDatabases.MicrosoftSqlServer:
					case DataHandler.SupportedDatabases.MsSqlNativeClient:
						sSql = "SELECT TOP 1 * " +
							   "FROM " + Tablename + " " +
							   "WHERE IdCompany=" + miIdCompany + " " +
							   "AND IdDocType=" + miIdDocType + " " +
							   "AND IdDoc=" + miIdDoc;
						break;
					case DataHandler.SupportedDatabases.MySql:
					case DataHandler.SupportedDatabases.MariaDB:
						sSql = "SELECT * " +
							   "FROM " + Tablename + " " +
							   "WHERE IdCompany=" + miIdCompany + " " +
							   "AND IdDocType=" + miIdDocType + " " +
							   "AND IdDoc=" + miIdDoc;
						break;
				}
				switch (Direction)
				{
					case TableHandler.enuMoveDirections.FindFirst:
						sSql += " AND Line <= " + LineValue(Line) + " ORDER BY Line DESC";
						break;
					case TableHandler.enuMoveDirections.FindNext:
						sSql += " AND Line >= " + LineValue(Line) + " ORDER BY Line ASC";
						break;
					case TableHandler.enuMoveDirections.MoveFirst:
						sSql += " ORDER BY Line ASC";
						break;
					case TableHandler.enuMoveDirections.MovePrevious:
						sSql += " AND Line < " + LineValue(Line) + " ORDER BY Line DESC";
						break;
					case TableHandler.enuMoveDirections.MoveNext:
						sSql += " AND Line > " + LineValue(Line) + " ORDER BY Line ASC";
						break;
					case TableHandler.enuMoveDirections.MoveLast:
						sSql += " ORDER BY Line DESC";
						break;
					default:
						sSql += " AND Line=" + LineValue(Line);
						break;
				}
				if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
				{
					sSql += " LIMIT 1";
				}
				Command.CommandText = sSql;
				reader = Command.ExecuteReader();
				// A found row is copied into the field array; otherwise RecordNotFound is reported
				// for FindFirst and NoMoreRecords for other directions, both passed to the catch
				// and handled according to OnEx, and the method returns false.
				if (reader.Read())
				{
					FillFieldArray(reader);
					return true;
				}
				else
				{
					if (Direction == TableHandler.enuMoveDirections.FindFirst)
					{
						_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, Line);
					}
					else
					{
						_clsExHandler.ThrowException(ExHandler.enuMsgNoPs.NoMoreRecords);
					}
					return false;
				}
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return false;
			}
			finally
			{
				// The reader is closed and disposed before CommandClear, so the command is reset
				// only after its reader is released.
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}
				CommandClear();
			}
		}

		/// <summary>
		/// Before saving, both percent values are passed through DataHandler.NegateValue, and a
		/// PriceUnit that DataHandler.CInt turns into 0 is stored as 1.
		/// </summary>
		public override void Update()
		{
			PlusMinusPercent = DataHandler.NegateValue(PlusMinusPercent);
			PlusMinusPercent2 = DataHandler.NegateValue(PlusMinusPercent2);
			if (DataHandler.CInt(PriceUnit) == 0)
			{
				PriceUnit = 1;
			}
			base.Update();
		}

		/// <summary>
		/// Sets one column on every line of the current document. Field must be a known column of
		/// this table, so only a real column name reaches the SET clause. A numeric Value is
		/// inserted as it is, e.g. Indent = 2; any other value is quoted with doubled quotes, e.g.
		/// 'abc', and a non-numeric null becomes ''.
		/// </summary>
		public bool UpdateDetails(string Field, string Value, ExHandler.enuExHandling OnEx)
		{
			try
			{
				if (FieldIndex(Field) < 0)
				{
					throw new ArgumentException("Unknown field: " + Field, "Field");
				}
				if (!DataHandler.IsNumeric(Value))
				{
					Value = "'" + (Value ?? "").Replace("'", "''") + "'";
				}
				string sSql = "UPDATE " + Tablename + " SET " + Field + " = " + Value + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc;
				Command.CommandText = sSql;
				Command.ExecuteNonQuery();
				return true;
			}
			catch (Exception ex)
			{
				_clsExHandler.HandleException(ex, OnEx);
				return false;
			}
		}

		/// <summary>
		/// Parses the line to Int64 with the invariant culture and writes it back as text, so only
		/// a whole number reaches the SQL. "12" stays 12, a double 1.5 rounds to 2, "1.5" as text
		/// throws FormatException, and null becomes 0.
		/// </summary>
		private static string LineValue(object Line)
		{
			return Convert.ToInt64(Line, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}
		#endregion Methoden (public)
	}
}
