/*
 * Maintains the calculation rows of one document in tblDocs_Calculation, keyed by company,
 * document type and document id, with the rows inside a document told apart by a Line column. The
 * three key values live in private fields set through write-only properties. SqlCommand, SqlWhere
 * and Add copy them into the field array, so statements built by the base handler carry the
 * current document key. Read and Locate step through the document's rows by Line and load the hit
 * into the field array, which the Object properties expose; DeleteAll removes the whole document
 * at once. Set IdCompany, IdDocType and IdDoc before any of these calls.
 */
using System;
using System.Data;
using ZallaFen;

namespace ZenlaVik.Tables
{
   public class DocsCalculation : TableHandlerDb
   {
      #region Class variables
      /// <summary>
      /// Key of the document being worked on; stays 0 until set through IdCompany, IdDocType and
      /// IdDoc, and is used in every query this class builds itself.
      /// </summary>
      int miIdCompany;
      int miIdDocType;
      int miIdDoc;
      #endregion
      #region overloaded constructor
      public DocsCalculation(IDbConnection conDb) : base(conDb)
      {
         Init();
      }
      public DocsCalculation(IDbConnection conDb, IDbTransaction transaction)
         : base(conDb, transaction)
      {
         Init();
      }
      #endregion

      #region Properties
      /// <summary>
      /// After binding to the table, marks the three key columns as primary key in the field array.
      /// </summary>
      private void Init()
      {
         Init("tblDocs_Calculation");
         int i = FieldIndex("IdCompany");
         _arrFields[i].PrimaryKey = true;
         i = FieldIndex("IdDocType");
         _arrFields[i].PrimaryKey = true;
         i = FieldIndex("IdDoc");
         _arrFields[i].PrimaryKey = true;
      }
      /// <summary>
      /// Each Object property maps one column of the current row in the field array; the value is
      /// whatever was read or set, with no conversion here.
      /// </summary>
      public Object ExternalPurchaseCosts
      {
         get { return FieldValGet("ExternalPurchaseCosts"); }
         set { FieldValSet("ExternalPurchaseCosts", value); }
      }

      public Object SurchargePrice
      {
         get { return FieldValGet("SurchargePrice"); }
         set { FieldValSet("SurchargePrice", value); }
      }

      public Object SurchargePercent
      {
         get { return FieldValGet("SurchargePercent"); }
         set { FieldValSet("SurchargePercent", value); }
      }

      public Object SurchargeText
      {
         get { return FieldValGet("SurchargeText"); }
         set { FieldValSet("SurchargeText", value); }
      }

      public Object HoursQuantity
      {
         get { return FieldValGet("HoursQuantity"); }
         set { FieldValSet("HoursQuantity", value); }
      }

      public Object HoursPrice
      {
         get { return FieldValGet("HoursPrice"); }
         set { FieldValSet("HoursPrice", value); }
      }

      public Object HoursText
      {
         get { return FieldValGet("HoursText"); }
         set { FieldValSet("HoursText", value); }
      }

      public Object HoursSurcharge
      {
         get { return FieldValGet("HoursSurcharge"); }
         set { FieldValSet("HoursSurcharge", value); }
      }

      public Object CostingPerHour
      {
         get { return FieldValGet("CostingPerHour"); }
         set { FieldValSet("CostingPerHour", value); }
      }
      /// <summary>
      /// Built from the key fields, not the field array; with IdCompany=1, IdDocType=3 and IdDoc=42
      /// it yields DELETE FROM ... WHERE IdCompany=1 AND IdDocType=3 AND IdDoc=42, removing every
      /// Line of that document.
      /// </summary>
      public string SqlDeleteAll
      {
         get { return "DELETE FROM " + Tablename + " WHERE IdCompany=" + miIdCompany + " AND IdDocType=" + miIdDocType + " AND IdDoc=" + miIdDoc; }
      }
      public Object ExternalText
      {
         get { return FieldValGet("ExternalText"); }
         set { FieldValSet("ExternalText", value); }
      }

      public Object ExternalSurcharge
      {
         get { return FieldValGet("ExternalSurcharge"); }
         set { FieldValSet("ExternalSurcharge", value); }
      }

      public Object SurchargeOverall1
      {
         get { return FieldValGet("SurchargeOverall1"); }
         set { FieldValSet("SurchargeOverall1", value); }
      }

      public Object SurchargeOverall2
      {
         get { return FieldValGet("SurchargeOverall2"); }
         set { FieldValSet("SurchargeOverall2", value); }
      }

      public Object SurchargeOverall3
      {
         get { return FieldValGet("SurchargeOverall3"); }
         set { FieldValSet("SurchargeOverall3", value); }
      }
      public Object MaterialOverall1
      {
         get { return FieldValGet("MaterialOverall1"); }
         set { FieldValSet("MaterialOverall1", value); }
      }

      public Object MaterialOverall2
      {
         get { return FieldValGet("MaterialOverall2"); }
         set { FieldValSet("MaterialOverall2", value); }
      }

      public Object MaterialOverall3
      {
         get { return FieldValGet("MaterialOverall3"); }
         set { FieldValSet("MaterialOverall3", value); }
      }
      /// <summary>
      /// Write-only: the key is kept in miIdCompany and copied into the field array only by
      /// SqlCommand, SqlWhere and Add.
      /// </summary>
      public int IdCompany
      {
         set
         {
            miIdCompany = value;
         }
      }
      public int IdDocType
      {
         set
         {
            miIdDocType = value;
         }
      }
      public int IdDoc
      {
         set
         {
            miIdDoc = value;
         }
      }
      /// <summary>
      /// Refreshes the key columns from the private fields just before the base builds its
      /// statement, so a row read earlier cannot leave other key values in the SQL.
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
      /// <summary>
      /// Same key refresh as SqlCommand, for the WHERE clause the base builds.
      /// </summary>
      public override string SqlWhere
      {
         get
         {
            FieldValSet("IdCompany", miIdCompany);
            FieldValSet("IdDocType", miIdDocType);
            FieldValSet("IdDoc", miIdDoc);
            return base.SqlWhere;
         }
      }
      #endregion

      #region Methods
      /// <summary>
      /// The key is set after base.Add, so the new row starts with the current document key.
      /// </summary>
      public override void Add()
      {
         base.Add();
         FieldValSet("IdCompany", miIdCompany);
         FieldValSet("IdDocType", miIdDocType);
         FieldValSet("IdDoc", miIdDoc);
      }

      private void CheckId(Object IdCompany, Object DocType, Object IdDoc)
      {
         try
         {
            DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeByte, "1");
            DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeInt32, "1");
            DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeWord, "1");
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x);
         }
      }
      public void DeleteAll()
      {
         try
         {
            Command.CommandText = SqlDeleteAll;
            Command.ExecuteNonQuery();
            // After the whole document is deleted no row is being edited, so the edit mode goes
            // back to none.
            _iEditMode = enuEditModes.EditModeNone;
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x);
         }
         finally
         {
            CommandClear();
         }
      }
      /// <summary>
      /// Loads one row of the current document regardless of Line; with no ORDER BY, which row
      /// comes back is up to the database.
      /// </summary>
      public bool Read2(ExHandler.enuExHandling OnEx)
      {
         IDataReader dr = null;
         try
         {
            string strSql = "";

            switch (mDatabaseType)
            {
               case DataHandler.SupportedDatabases.MicrosoftSqlServer:
               case DataHandler.SupportedDatabases.SQLLocalDB:
               case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                  strSql = "SELECT TOP 1 * FROM " + Tablename +
                            " WHERE IdCompany=" + miIdCompany +
                            " AND IdDocType=" + miIdDocType +
                            " AND IdDoc=" + miIdDoc;
                  break;
               case DataHandler.SupportedDatabases.MySql:
               case DataHandler.SupportedDatabases.MariaDB:	
                  strSql = "SELECT * FROM " + Tablename +
                           " WHERE IdCompany=" + miIdCompany +
                           " AND IdDocType=" + miIdDocType +
                           " AND IdDoc=" + miIdDoc;
                  break;
            }
            // MySQL and MariaDB limit the result with a trailing LIMIT 1 in place of TOP 1.
            if (mDatabaseType == DataHandler.SupportedDatabases.MySql
               || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
            {
               strSql += " LIMIT 1";
            }
            Command.CommandText = strSql;
            dr = Command.ExecuteReader();
            if (dr.Read())
            {
               FillFieldArray(dr);
               return true;
            }
            else
            {
               // If ThrowException raises, the catch hands it to HandleException with OnEx and
               // false is returned.
               _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound);
               return false;
            }
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x, OnEx);
            return false;
         }
         finally
         {
            if (dr != null)
            {
               dr.Close();
               dr.Dispose();
            }
            CommandClear();
         }
      }
      /// <summary>
      /// Finds one row of the current document relative to Line by adding a direction clause to the
      /// key filter and taking the first row of the ordered result.
      /// </summary>
      public override bool Locate(string Line, enuMoveDirections Direction, ExHandler.enuExHandling OnEx)
      {
         IDataReader dr = null;
         try
         {
            string strSql = "";
            switch (mDatabaseType)
            {
               case DataHandler.SupportedDatabases.MicrosoftSqlServer:
               case DataHandler.SupportedDatabases.SQLLocalDB:
               case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                  strSql = "SELECT TOP 1 * FROM " + Tablename +
                            " WHERE IdCompany=" + miIdCompany +
                            " AND IdDocType=" + miIdDocType +
                            " AND IdDoc=" + miIdDoc;
                  break;
               case DataHandler.SupportedDatabases.MySql:
               case DataHandler.SupportedDatabases.MariaDB:	
                  strSql = "SELECT * FROM " + Tablename +
                           " WHERE IdCompany=" + miIdCompany +
                           " AND IdDocType=" + miIdDocType +
                           " AND IdDoc=" + miIdDoc;
                  break;
            }

            // Den Movemode bestimmen
            bool bUseLine = true;
            switch (Direction)
            {
               case enuMoveDirections.FindFirst:
                  // FindFirst returns the highest line at or below the given one, FindNext the
                  // lowest at or above it.
                  strSql += " AND Line <= @Line ORDER BY Line DESC";
                  break;
               case enuMoveDirections.FindNext:
                  strSql += " AND Line >= @Line ORDER BY Line ASC";
                  break;
               case enuMoveDirections.MoveFirst:
                  strSql += " ORDER BY Line ASC";
                  bUseLine = false;
                  break;
               case enuMoveDirections.MovePrevious:
                  strSql += " AND Line < @Line ORDER BY Line DESC";
                  break;
               case enuMoveDirections.MoveNext:
                  strSql += " AND Line > @Line ORDER BY Line ASC";
                  break;
               case enuMoveDirections.MoveLast:
                  strSql += " ORDER BY Line DESC";
                  bUseLine = false;
                  break;
               default:
                  strSql += " AND Line=@Line";
                  break;
            }
            // LIMIT 1 has to follow the ORDER BY, so it is appended only after the direction
            // clause.
            if (mDatabaseType == DataHandler.SupportedDatabases.MySql
               || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
            {
               strSql += " LIMIT 1";
            }
            Command.CommandText = strSql;
            // MoveFirst and MoveLast have no @Line in the text, so no parameter is added; a null
            // Line is sent as DBNull.
            if (bUseLine)
            {
               IDbDataParameter pLine = Command.CreateParameter();
               pLine.ParameterName = "@Line";
               pLine.Value = (object)Line ?? DBNull.Value;
               Command.Parameters.Add(pLine);
            }
            dr = Command.ExecuteReader();
            if (dr.Read())
            {
               FillFieldArray(dr);
               return true;
            }
            // Only MoveTo reports the Line as not found; other directions report that no more
            // records exist, e.g. MoveNext past the last Line.
            if (Direction == enuMoveDirections.MoveTo)
            {
               _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, Line);
            }
            else
            {
               _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.NoMoreRecords);
            }
            return false;
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x, OnEx);
            return false;
         }
         finally
         {
            if (dr != null)
            {
               dr.Close();
               dr.Dispose();
            }
            // Clears the @Line parameter so the shared command starts empty on the next call.
            Command.Parameters.Clear();
            CommandClear();
         }
      }
      /// <summary>
      /// Reads the row with exactly this Line in the current document.
      /// </summary>
      public override bool Read(string Line, ExHandler.enuExHandling iOnEx)
      {
         return Locate(Line, enuMoveDirections.MoveTo, iOnEx);
      }
      public override void Update()
      {
         base.Update();
      }
      #endregion
   }
}
