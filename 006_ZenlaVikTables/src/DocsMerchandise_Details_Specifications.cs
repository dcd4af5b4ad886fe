/*
 * Wraps the table tblDocs_Details_Specifications, whose rows are keyed by SpecificationGuid plus
 * Line, on top of TableHandlerDb's field array and shared Command. A handler carries one
 * specification key in msSpecificationGuid, which a constructor or a successful Read sets. The
 * single-argument overloads of NextLine, Exists, Query and Read forward that key to the two-key
 * versions. Each database method builds its SQL text, runs it, passes errors to _clsExHandler and,
 * where it used Command, calls CommandClear in finally so the shared command is reset for the next
 * call. Query also returns salary and material totals that the database computes per line.
 */
using System;
using System.Data;

using ZallaFen;
using ZallaFen.DBConnection;
using static ZallaFen.ExHandler;

using static ZallaFen.DataTypes;
using static ZallaFen.DataHandler;

namespace ZenlaVik.Tables
{
	/// <summary>
	///   Tabelle DocsMerchandise_Details_Specifications
	/// </summary>
	public class DocsMerchandise_Details_Specifications : TableHandlerDb
	{
        /// <summary>
        /// Specification key used by the single-argument overloads and stamped by the Add override;
        /// the guid constructors set it, and Read replaces it once a row is found.
        /// </summary>
        private string msSpecificationGuid = "";
        public DocsMerchandise_Details_Specifications(string SpecificationGuid,  IDbConnection conDb) : base(conDb)
        {
            Init();
            msSpecificationGuid = SpecificationGuid;
        }

        public DocsMerchandise_Details_Specifications(string SpecificationGuid, IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
            msSpecificationGuid = SpecificationGuid;
        }
        /// <summary>
        /// This overload leaves msSpecificationGuid at its initial value; it changes only when Read
        /// finds a row.
        /// </summary>
        public DocsMerchandise_Details_Specifications(IDbConnection conDb) : base(conDb)
        {
        Init();
        }

        public DocsMerchandise_Details_Specifications(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
        {
            Init();
        }
        /// <summary>
        /// The base Init with the table name must come first so FieldIndex can find
        /// SpecificationGuid and Line. Both are then flagged as primary key, making the pair the
        /// record identity, and _bCanChangePrimaryKey is set so the base class allows key values to
        /// change.
        /// </summary>
        private void Init()
		{
			msMenuId = "mnuDatas_Specifications";

			Init("tblDocs_Details_Specifications");

			int s = FieldIndex("SpecificationGuid");
			_arrFields[s].PrimaryKey = true;

			s = FieldIndex("Line");
			_arrFields[s].PrimaryKey = true;

            _bCanChangePrimaryKey = true;
		}

        /// <summary>
        /// Doubles every single quote so the value stays inside the surrounding quoted literal,
        /// e.g. it's becomes it''s; null is passed through as null.
        /// </summary>
        private static string SqlText(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Parses the line as Int32 and writes it back with invariant culture, so "007" becomes 7
        /// in the SQL. A null string gives 0, and non-numeric text throws FormatException, which
        /// the calling method's catch handles.
        /// </summary>
        private static string SqlLine(string sLine)
        {
            return Convert.ToInt32(sLine).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

		#region Properties for database fields

		/// <summary>
		///   Property to access database field SpecificationGuid
		/// </summary>
		public object SpecificationGuid
		{
			// Each property passes its column name to FieldValGet or FieldValSet, so values go to
			// and from the current record's field array as untyped objects.
			get {return FieldValGet("SpecificationGuid");}
			set {FieldValSet("SpecificationGuid", value);}
		}

		/// <summary>
		///   Property to access database field Line
		/// </summary>
		public object Line
		{
			get {return FieldValGet("Line");}
			set {FieldValSet("Line", value);}
		}

		/// <summary>
		///   Property to access database field IdArticle
		/// </summary>
		public object IdArticle
		{
			get {return FieldValGet("IdArticle");}
			set {FieldValSet("IdArticle", value);}
		}

		/// <summary>
		///   Property to access database field DescriptionLine1
		/// </summary>
		public object DescriptionLine1
		{
			get {return FieldValGet("DescriptionLine1");}
			set {FieldValSet("DescriptionLine1", value);}
		}

		/// <summary>
		///   Property to access database field DescriptionLine2
		/// </summary>
		public object DescriptionLine2
		{
			get {return FieldValGet("DescriptionLine2");}
			set {FieldValSet("DescriptionLine2", value);}
		}

		/// <summary>
		///   Property to access database field Measure
		/// </summary>
		public object Measure
		{
			get {return FieldValGet("Measure");}
			set {FieldValSet("Measure", value);}
		}

		/// <summary>
		///   Property to access database field Quantity
		/// </summary>
		public object Quantity
		{
			get {return FieldValGet("Quantity");}
			set {FieldValSet("Quantity", value);}
		}

		/// <summary>
		///   Property to access database field Minutes
		/// </summary>
		public object Minutes
		{
			get {return FieldValGet("Minutes");}
			set {FieldValSet("Minutes", value);}
		}

		/// <summary>
		///   Property to access database field PiecePrice
		/// </summary>
		public object PiecePrice
		{
			get {return FieldValGet("PiecePrice");}
			set {FieldValSet("PiecePrice", value);}
		}

		/// <summary>
		///   Property to access database field PriceUnit
		/// </summary>
		public object PriceUnit
		{
			get {return FieldValGet("PriceUnit");}
			set {FieldValSet("PriceUnit", value);}
		}

		/// <summary>
		///   Property to access database field PosPrice
		/// </summary>
		public object PosPrice
		{
			get {return FieldValGet("PosPrice");}
			set {FieldValSet("PosPrice", value);}
		}

		/// <summary>
		///   Property to access database field SalaryPrice
		/// </summary>
		public object SalaryPrice
		{
			get {return FieldValGet("SalaryPrice");}
			set {FieldValSet("SalaryPrice", value);}
		}

		/// <summary>
		///   Property to access database field MaterialPrice
		/// </summary>
		public object MaterialPrice
		{
			get {return FieldValGet("MaterialPrice");}
			set {FieldValSet("MaterialPrice", value);}
		}

		/// <summary>
		///   Property to access database field SurchargeSalary
		/// </summary>
		public object SurchargeSalary
		{
			get {return FieldValGet("SurchargeSalary");}
			set {FieldValSet("SurchargeSalary", value);}
		}

		/// <summary>
		///   Property to access database field SurchargeMaterial
		/// </summary>
		public object SurchargeMaterial
		{
			get {return FieldValGet("SurchargeMaterial");}
			set {FieldValSet("SurchargeMaterial", value);}
		}
		#endregion

       
		#region Overrides of Add, Edit, Delete...
		/// <summary>
		///   Prepares the current handler for a data add operation and calls the
		///   base class method.
		/// </summary>
		public override void Add()
		{
			// Call baseclass first
			base.Add();

			// Initial values
            base.FieldValSet("SpecificationGuid", msSpecificationGuid);
		}

		#endregion

        public int NextLine()
        {
            return NextLine(msSpecificationGuid);
        }

        /// <summary>
        /// Returns the highest line + 1. With no lines, MAX is NULL, DataHandler.CInt turns it into
        /// 0, and the result is 1. If the query fails, the result is also 1.
        /// </summary>
        public int NextLine(string SpecificationGuid)
        {
            int iReturn = 1;

            try
            {
                string sCmd;

                sCmd = "SELECT MAX(Line) FROM " + Tablename + " WHERE SpecificationGuid='" + SqlText(SpecificationGuid) + "'";
                Command.CommandText = sCmd;
                iReturn = DataHandler.CInt(Command.ExecuteScalar());
                iReturn++;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc);
            }
            finally
            {
                CommandClear();
            }
            return iReturn;
        }

        /// <summary>
        /// Starts a new record through base.Add rather than the override, then copies every column
        /// of dr whose name is also a field of this table and ignores the rest. SpecificationGuid
        /// is set last, so sGuid wins over any guid carried in dr. Nothing is written to the
        /// database here; on an exception the error is handled and the record may be only partly
        /// filled.
        /// </summary>
        public void Add(string sGuid, DataRow dr)
        {
            try
            {
                base.Add();

                foreach (DataColumn dc in dr.Table.Columns)
                {
                    if (FieldExists(dc.ColumnName))
                    {
                        base.FieldValSet(dc.ColumnName, dr[dc.ColumnName]);
                    }
                }
                base.FieldValSet("SpecificationGuid", sGuid);
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc);
                return;
            }
        }

        #region Checking
        /// <summary>
        /// Checks the given line id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="onEx"></param>
        /// <returns></returns>
        public bool CheckId(object id, enuExHandling onEx)
        {
            // Line must be an Int32 from 1 to 999. The method returns true whenever CheckValue
            // does not throw; onEx only decides how a thrown exception is handled, and false is
            // then returned.
            try
            {
                CheckValue(id, enuPeldaTix.TypeInt32, 1, 999, enuExHandling.IgnoreException, "Line");
                return true;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, onEx);
            }

            return false;
        }

        #endregion

        #region Database-Methods
        public override  void Edit()
        {
            // The MENU_A2 permission is checked before base.Edit switches the record to edit mode.
            CheckPermission("MENU_A2");
            base.Edit();
        }
        public override bool Exists(string Line, enuExHandling OnEx)
        {
            return Exists(msSpecificationGuid, Line, OnEx);
        }

        /// <summary>
        /// Counts rows for the key. A null or empty sLine drops the Line condition, so the result
        /// then says whether the specification has any line. Any error, including a non-numeric
        /// line, is handled with IgnoreException and yields false.
        /// </summary>
        public bool Exists(string SpecificationGuid, string sLine, enuExHandling OnEx)
        {
            bool bReturn = false;

            try
            {
                string sCmd;

                sCmd = "SELECT Count(*) FROM " + Tablename + " WHERE " +
                       "SpecificationGuid='" + SqlText(SpecificationGuid) + "'";

                if (sLine != null && !string.IsNullOrEmpty(sLine))
                { sCmd += " AND Line=" + SqlLine(sLine); }

                Command.CommandText = sCmd;
                if (Convert.ToInt32(Command.ExecuteScalar()) != 0) { bReturn = true; }
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, enuExHandling.IgnoreException);
            }
            finally
            {
                CommandClear();
            }

            return bReturn;
        }

        /// <summary>
        /// Sums Minutes over one line or, with a null or empty sLine, over all lines of the
        /// specification. The scalar is converted with CDouble, and any error leaves 0.
        /// </summary>
        public double GetCalculatedMinutes(string SpecificationGuid, string sLine)
        {
            double dReturn = 0;

            try
            {
                string sCmd;

                sCmd = "SELECT SUM(Minutes) FROM " + Tablename + " WHERE " +
                        "SpecificationGuid='" + SqlText(SpecificationGuid) + "'";

                if (sLine != null && !string.IsNullOrEmpty(sLine))
                { sCmd += " AND Line=" + SqlLine(sLine); }

                Command.CommandText = sCmd;
                dReturn = CDouble(Command.ExecuteScalar());
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, enuExHandling.IgnoreException);
            }
            finally
            {
                CommandClear();
            }

            return dReturn;
        }
        /// <summary>
        ///   Deletes a given record
        /// </summary>
        public void DeleteX(string SpecificationGuid, string sLine)
        {
            try
            {
                string sCmd;

                sCmd = "DELETE FROM " + Tablename + " WHERE " +
                        "SpecificationGuid='" + SqlText(SpecificationGuid) + "'";
                if (sLine != null && !string.IsNullOrEmpty(sLine))
                { sCmd += " AND Line=" + SqlLine(sLine); }
                Command.CommandText = sCmd;
                Command.ExecuteNonQuery();

                _iEditMode = enuEditModes.EditModeNone;
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, enuExHandling.IgnoreException);
            }
            finally
            {
                CommandClear();
            }
        }

        public DataTable Query(enuExHandling OnEx)
        {
            return Query(msSpecificationGuid, null, OnEx);
        }

        public DataTable Query(string SpecificationGuid, string sLine, enuExHandling OnEx)
        {
            try
            {
                // The database evaluates these expressions per row. Example assuming decimal
                // arithmetic: SalaryPrice 40, SurchargeSalary 10 and Minutes 90 give (40 + 4) *
                // 1.5 = 66 for SalaryCalculated and 40 * 90 / 60 = 60 for SalaryCalculatedExcl.
                string sCalcedSalary = "(SalaryPrice + (SalaryPrice * (SurchargeSalary / 100))) * (Minutes / 60) AS SalaryCalculated";
                string sCalcedSalaryExcl = "(SalaryPrice * Minutes / 60) AS SalaryCalculatedExcl";

                // Example: MaterialPrice 12, SurchargeMaterial 25, Quantity 10 and PriceUnit 100
                // give (12 + 3) * 10 / 100 = 1.5 for MaterialCalculated and 12 * 10 / 100 = 1.2
                // for MaterialCalculatedExcl.
                string sCalcedMaterial = "(MaterialPrice + (MaterialPrice * (SurchargeMaterial / 100))) * Quantity / PriceUnit AS MaterialCalculated";
                string sCalcedMaterialExcl = "(MaterialPrice * Quantity / PriceUnit) AS MaterialCalculatedExcl";
                string sCmd;
                
                // SELECT * comes first, so the table fields keep their names and the four computed
                // columns follow them.
                sCmd = "SELECT *, "+ sCalcedSalary + ", " + sCalcedMaterial + ", " +  sCalcedMaterialExcl + ", " + sCalcedSalaryExcl + " FROM " + Tablename + " WHERE " +
                        "SpecificationGuid='" + SqlText(SpecificationGuid) + "'";

                if (sLine != null && !string.IsNullOrEmpty(sLine))
                { sCmd += " AND Line=" + SqlLine(sLine); }

                DataSet ds = new DataSet(Tablename);

                // The adapter is built on the connection and current transaction instead of
                // Command, so no CommandClear is needed. Only the first table of the filled
                // DataSet is returned; after an error handled per OnEx, null is returned.
                IDataAdapter IAdapter = SDDBConnection.GetAdapter(_conDb, Transaction, sCmd);
                IAdapter.Fill(ds);

                return ds.Tables[0];
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, OnEx);
                return null;
            }
        }

        /// <summary>
        ///   Reads one record from the database
        /// </summary>
        /// <returns>True on success, false on error</returns>
        public override bool Read(string sLine, enuExHandling iOnEx)
        {
            return Read(msSpecificationGuid, sLine, iOnEx);
        }

        /// <summary>
        /// Builds dialect-specific SQL that returns at most one row: TOP 1 for the SQL Server
        /// family, LIMIT 1 for MySQL and MariaDB. Unlike the other methods, this one always appends
        /// sLine, so a null line queries Line=0.
        /// </summary>
        public bool Read(string SpecificationGuid, string sLine, enuExHandling onEx)
        {
            IDataReader r = null;
            string sCmd;

            try
            {
                sCmd = "";
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                    case DataHandler.SupportedDatabases.MsSqlNativeClient:
                        sCmd = "SELECT TOP 1 * FROM " + Tablename + " WHERE " +
                                "SpecificationGuid='" + SqlText(SpecificationGuid) + "' AND Line=" + SqlLine(sLine);
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sCmd = "SELECT * FROM " + Tablename + " WHERE " +
                                "SpecificationGuid='" + SqlText(SpecificationGuid) + "' AND Line=" + SqlLine(sLine) + " LIMIT 1";
                        break;
                }

                Command.CommandText = sCmd;
                r = Command.ExecuteReader();
                // On a hit, the field array is filled from the reader and the key is stored, so
                // later single-argument calls work on this specification.
                if (r.Read())
                {
                    FillFieldArray(r);
                    msSpecificationGuid = SpecificationGuid;
                    return true;
                }
                else
                {
                    // A missing row is reported as RecordNotFound with the key pair in the text;
                    // any exception this raises reaches the catch below, which handles it per onEx
                    // and returns false.
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, SpecificationGuid + " - " + sLine);
                    return false;
                }
            }
            catch (Exception exc)
            {
                _clsExHandler.HandleException(exc, onEx);
                return false;
            }
            finally
            {
                // The reader is closed and disposed before CommandClear runs, whether the read
                // succeeded, missed or failed.
                if (r != null) { r.Close(); r.Dispose(); r = null; }
                CommandClear();
            }
        }

        #endregion

    }
}
