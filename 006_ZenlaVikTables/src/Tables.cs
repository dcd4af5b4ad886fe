/*
 * Wraps three database tables (calculation detail lines, cars and cash boxes) as TableHandlerDb
 * subclasses, each exposing columns as properties that read and write the inherited field array.
 * Each class calls Init with its table name from both constructors and then adjusts field
 * metadata, for example primary-key flags or types. Calculation lines are scoped to one document
 * through three key values held in private fields; every query, count and delete is filtered by
 * them, and they are written into the record before insert or update. Queries are built as SQL
 * text on the shared Command, which is cleared in a finally block after use.
 */
using System;
using System.Data;
using ZallaFen;
using ZallaFen.DBConnection;
using System.Windows.Forms;


namespace ZenlaVik.Tables
{

/// <summary>
/// Holds the lines of one calculation document, identified by company, document type and document
/// number. Line is the fourth key part and gives the order within that document.
/// </summary>
public class Calculations_Details : TableHandlerDb
{

  public Calculations_Details (IDbConnection conDb) : base (conDb) 
  {
    Init();
  }

  public Calculations_Details (IDbConnection conDb, IDbTransaction transaction) : base (conDb, transaction)
  {
    Init();
  }

  /// <summary>
  /// Created on first use by the Articles property and then reused.
  /// </summary>
  private Articles mclsArticles;


  /// <summary>
  /// Marks the four-part key so the base class can build statements from it. MaterialWeightKg gets
  /// the format string "0.000", which gives three decimal places.
  /// </summary>
  private void  Init()
  {
    
    Init("tblCalculations_Details");
    
    int intIdx = this.FieldIndex("IdCompany");
    this._arrFields[intIdx].PrimaryKey = true;
    intIdx = this.FieldIndex("IdDocType");
    this._arrFields[intIdx].PrimaryKey = true;
    intIdx = this.FieldIndex("IdDoc");
    this._arrFields[intIdx].PrimaryKey = true;
    intIdx = this.FieldIndex("Line");
    this._arrFields[intIdx].PrimaryKey = true;
    
    intIdx = this.FieldIndex("MaterialWeightKg");
    this._arrFields[intIdx].FormatString = "0.000";

  }
  
  
  public object DescriptionLine1
  {
    get
    {
      return this.FieldValGet("DescriptionLine1");
    }
    set
    {
      this.FieldValSet("DescriptionLine1", value);
    }
  }


  public object DescriptionLine2
  {
    get
    {
      return this.FieldValGet("DescriptionLine2");
    }
    set
    {
      this.FieldValSet("DescriptionLine2", value);
    }
  }


  public object DescriptionDetails
  {
    get
    {
      return this.FieldValGet("DescriptionDetails");
    }
    set
    {
      this.FieldValSet("DescriptionDetails", value);
    }
  }
  
  
  
  public object IdArticle
  {
    get
    {
      return this.FieldValGet("IdArticle");
    }
    set
    {
      this.FieldValSet("IdArticle", value);
    }
  }

  
  /// <summary>
  /// This field and miIdDocType and miIdDoc start at 0 and are set only through the write-only
  /// properties below. Set all three before any query, Add or save, because every statement in this
  /// class filters or keys on them.
  /// </summary>
  private int miIdCompany;
  
  public int IdCompany
  {
    set
    {
      this.miIdCompany = value;
    }
  }
  
  private int miIdDocType;
  
  public int IdDocType
  {
    set
    {
      this.miIdDocType = value;
    }
  }

  private int miIdDoc;

  public int IdDoc
  {
    set
    {
      this.miIdDoc = value;
    }
  }
  
  public object Indent 
  { 
    get
    {
      return this.FieldValGet("Indent");
    }
    set
    {
      this.FieldValSet("Indent", value);
    }
  }


  /// <summary>
  /// Returns the highest Line stored for the current document. If the query fails, the handler
  /// shows an error message and the property returns 0.
  /// </summary>
  public int LastLine
  {
    get
    {   
      string strSql;
      int functionReturnValue;
      
      try
      {
        strSql = "SELECT MAX(Line) FROM " + 
          this.Tablename + " WHERE IdCompany=" + 
          this.miIdCompany + " AND IdDocType=" + 
          this.miIdDocType + " AND IdDoc=" + 
          this.miIdDoc;
        
        this.Command.CommandText = strSql;
        functionReturnValue = DataHandler.CInt( this.Command.ExecuteScalar() );
      }
      catch (Exception ex)
      {
        this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
        functionReturnValue = 0;
      }
      finally
      {
        this.CommandClear();
      }

      return functionReturnValue;
    }
  }

  public object Line 
  { 
    get
    {
      return this.FieldValGet("Line");
    }
    set
    {
      this.FieldValSet("Line", value);
    }
  }


  public object Measure 
  { 
    get
    {
      return this.FieldValGet("Measure");
    }
    set
    {
      this.FieldValSet("Measure", value);
    }
  }


  public object Pieces 
  { 
    get
    {
      return this.FieldValGet("Pieces");
    }
    set
    {
      this.FieldValSet("Pieces", value);
    }
  }


  public object PiecePrice 
  { 
    get
    {
      return this.FieldValGet("PiecePrice");
    }
    set
    {
      this.FieldValSet("PiecePrice", value);
    }
  }


  public object PlusMinusPercent 
  { 
    get
    {
      return this.FieldValGet("PlusMinusPercent");
    }
    set
    {
      this.FieldValSet("PlusMinusPercent", value);
    }
  }
  
  
  public object PriceUnit
  { 
    get
    {
      return this.FieldValGet("PriceUnit");
    }
    set
    {
      this.FieldValSet("PriceUnit", value);
    }
  }


  public object PosType 
  { 
    get
    {
      return this.FieldValGet("PosType");
    }
    set
    {
      this.FieldValSet("PosType", value);
    }
  }


  public object PosNr 
  { 
    get
    {
      return this.FieldValGet("PosNr");
    }
    set
    {
      this.FieldValSet("PosNr", value);
    }
  }


  public object Quantity 
  { 
    get
    {
      return this.FieldValGet("Quantity");
    }
    set
    {
      this.FieldValSet("Quantity", value);
    }
  }


  public object QuantityDelivered
  { 
    get
    {
      return this.FieldValGet("QuantityDelivered");
    }
    set
    {
      this.FieldValSet("QuantityDelivered", value);
    }
  }

  /// <summary>
  /// Builds a DELETE statement that removes every line of the current document. DeleteAll runs it.
  /// </summary>
  public string SqlDeleteAll
  {
    get
    {
      return "DELETE FROM " + 
        this.Tablename + " WHERE IdCompany=" + 
        this.miIdCompany + " AND IdDocType=" + 
        this.miIdDocType + " AND IdDoc=" + 
        this.miIdDoc;
    }
  }

  /// <summary>
  /// Reading this property changes state. It copies the three document key values into the field
  /// array before the base class builds its statement, so any value that was loaded or edited in
  /// those key columns is replaced.
  /// </summary>
  public override string SqlCommand
  {
    get
    {
      // Primärschlüssel für Insert, Delete und Update überschreiben:
      this.FieldValSet("IdCompany", this.miIdCompany);
      this.FieldValSet("IdDocType", this.miIdDocType);
      this.FieldValSet("IdDoc", this.miIdDoc);
      
      return base.SqlCommand;
    }
  }


  /// <summary>
  /// Each character of sPosType is one position-type code, so "AB" filters on 'A' and 'B'. An empty
  /// string applies no type filter.
  /// </summary>
  public DataTable Query(
    string sLine,
    string sPosType,
    ExHandler.enuExHandling OnEx)
  {
    return Query(sLine, sPosType.ToCharArray(), OnEx);
  }
  
  
  /// <summary>
  /// Loads the current document's lines, sorted by Line, into a new DataTable. If the load fails,
  /// the handler is called with OnEx and the method returns null.
  /// </summary>
  public DataTable Query(
    string sLine,
    char[] arrPosType,
    ExHandler.enuExHandling OnEx)
  {
    string strSql;
    int intI;
    DataSet dtsX;
    IDataAdapter adaX;
    DataTable tblFunctionReturnValue;
    try
    {
      strSql = "SELECT * FROM " + 
        this.Tablename + " WHERE IdCompany=" + 
        this.miIdCompany + " AND IdDocType=" + 
        this.miIdDocType + " AND IdDoc=" +
        this.miIdDoc;
      
      // Passing an empty sLine returns every line. Any other value must parse as an int; otherwise
      // the FormatException goes to OnEx.
      if (sLine != "") strSql += " AND Line=" + int.Parse(sLine);
      
      if (arrPosType.Length > 0)
      {
        // For the codes {'A','B'} the loop appends "'A','B'," and the Substring removes the
        // trailing comma, giving " AND PosType IN ('A','B')". Single quotes inside a code are
        // doubled so they stay inside the literal.
        strSql += " AND PosType IN (";
        for (intI = 0; intI <= arrPosType.Length - 1; intI++)
        {
          strSql += "'" + System.Convert.ToString( arrPosType[intI]).Replace("'", "''") + "',";
        }
        strSql = strSql.Substring(0, strSql.Length - 1) + ")";
      }
        
      strSql += " ORDER BY Line ASC";
        
      dtsX = new DataSet();
      
      adaX = SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
      adaX.Fill(dtsX);
      
      tblFunctionReturnValue = dtsX.Tables[0];
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, OnEx);
      tblFunctionReturnValue = null;
    }
    
    return tblFunctionReturnValue;
  }

  
  public object SourceIdDocType 
  { 
    get
    {
      return this.FieldValGet("SourceIdDocType");
    }
    set
    {
      this.FieldValSet("SourceIdDocType", value);
    }
  }


  public object SourceIdDoc 
  { 
    get
    {
      return this.FieldValGet("SourceIdDoc");
    }
    set
    {
      this.FieldValSet("SourceIdDoc", value);
    }
  }

  
  
  /// <summary>
  /// Creates the Articles helper lazily on the same connection. On later reads it copies the
  /// current transaction across, so the helper always uses this object's latest transaction.
  /// </summary>
  public Articles Articles
  {
    get
    {
      if (this.mclsArticles == null) 
      {
        this.mclsArticles = new Articles(this._conDb, this.Transaction);
      } 
      else 
      {
        this.mclsArticles.Transaction = this.Transaction;
      }
      
      return this.mclsArticles;
    }
  }


  /// <summary>
  /// The three document keys are written after base.Add has prepared the new record, so each new
  /// line belongs to the current document. Line itself is not set here.
  /// </summary>
  public override void  Add()
  {
    base.Add();
    
    base.FieldValSet("IdCompany", this.miIdCompany);
    base.FieldValSet("IdDocType", this.miIdDocType);
    base.FieldValSet("IdDoc", this.miIdDoc);
  }
  
  
  private void  CheckId(
    object IdCompany, 
    object DocType, 
    object IdDoc)
  {
    try
    {
      DataHandler.CheckValue(IdCompany, DataTypes.enuPeldaTix.TypeInt64, "1", "", ExHandler.enuExHandling.ThrowException);
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
    }
  }



  /// <summary>
  /// Removes all lines of the current document in one statement and then sets the edit mode to
  /// none. Failures are rethrown through the exception handler, and the command is cleared in every
  /// case.
  /// </summary>
  public void DeleteAll()
  {
    try
    {
      this.Command.CommandText = this.SqlDeleteAll;
      this.Command.ExecuteNonQuery();
      
      this._iEditMode = TableHandler.enuEditModes.EditModeNone;
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
    }
    finally
    {
      this.CommandClear();
    }
  }
  
  
  /// <summary>
  /// Returns true when the current document already has a row with this line number. Line must
  /// convert to Int32. Failures are passed on in ThrowException mode whatever OnEx is.
  /// </summary>
  public bool Exists(object Line, ExHandler.enuExHandling OnEx)
  {
    bool functionReturnValue = false;
    int intI;
    
    try
    {
      string strSql = "SELECT Count(*) FROM " +
        this.Tablename + " WHERE IdCompany=" + 
        this.miIdCompany + " AND IdDocType=" + 
        this.miIdDocType + " AND IdDoc=" +  
        this.miIdDoc + " AND Line=" + 
        System.Convert.ToInt32(Line);

      this.Command.CommandText = strSql;
      
      intI = System.Convert.ToInt32(this.Command.ExecuteScalar());
      if ( intI!= 0)
      {
        functionReturnValue = true;
      }
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
    }
    finally
    {
      this.CommandClear();
    }
    
    return functionReturnValue;
  }


  /// <summary>
  /// Reads one row of the current document, chosen by Direction relative to the line number in
  /// Line, into the field array. It returns true when a row was found.
  /// </summary>
  public override bool Locate(
    string Line, 
    TableHandler.enuMoveDirections Direction, 
    ExHandler.enuExHandling OnEx)
  {
    IDataReader datReader = null;
    string strSql;
    bool functionReturnValue;

    try
    {
      strSql = "";

      // The SQL Server types put TOP 1 in the SELECT. MySQL and MariaDB get LIMIT 1 appended after
      // the ORDER BY below.
      switch (this.mDatabaseType)
      {
        case DataHandler.SupportedDatabases.MicrosoftSqlServer:
        case DataHandler.SupportedDatabases.SqlServerExpress:
        case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
          strSql = "SELECT TOP 1 * FROM " + 
            this.Tablename + " WHERE IdCompany=" + 
            this.miIdCompany + " AND IdDocType=" + 
            this.miIdDocType + " AND IdDoc=" + 
            this.miIdDoc;
          break;
        case DataHandler.SupportedDatabases.MySql:
        case DataHandler.SupportedDatabases.MariaDB:
          strSql = "SELECT * FROM " + 
            this.Tablename + " WHERE IdCompany=" + 
            this.miIdCompany + " AND IdDocType=" + 
            this.miIdDocType + " AND IdDoc=" + 
            this.miIdDoc;
          break;
      }

      switch (Direction)
      {
        case TableHandler.enuMoveDirections.FindFirst:
          strSql += (" AND Line <= " + int.Parse(Line) + 
            " ORDER BY Line DESC");
          break;
        // Returns the given line if it exists, otherwise the nearest line above it.
        case TableHandler.enuMoveDirections.FindNext:
          strSql += (" AND Line >= " + int.Parse(Line) + 
            " ORDER BY Line ASC");
          break;
        // MoveFirst and MoveLast ignore Line. All other directions pass it to int.Parse, so a
        // non-numeric value fails and goes to OnEx.
        case TableHandler.enuMoveDirections.MoveFirst:
          strSql += (" ORDER BY Line ASC");
          break;
        case TableHandler.enuMoveDirections.MovePrevious:
          strSql += (" AND Line < " + int.Parse(Line) + 
            " ORDER BY Line DESC");
          break;
        case TableHandler.enuMoveDirections.MoveNext:
          strSql += (" AND Line > " + int.Parse(Line) + 
            " ORDER BY Line ASC");
          break;
        case TableHandler.enuMoveDirections.MoveLast:
          strSql += (" ORDER BY Line DESC");
          break;
        // Any other direction is an exact match on Line.
        default:
          strSql += (" AND Line=" + int.Parse(Line));
          break;
      }

      if (this.mDatabaseType == DataHandler.SupportedDatabases.MariaDB ||
        this.mDatabaseType == DataHandler.SupportedDatabases.MySql )
      {
        strSql += " LIMIT 1";
      }
      
      this.Command.CommandText = strSql;
      // Nur eine Zeile einlesen --> SingleRow, spart Zeit bei großen Datenmengen
      datReader = this.Command.ExecuteReader(CommandBehavior.SingleRow);
      
      if ( datReader.Read())
      {
        this.FillFieldArray(datReader);
        functionReturnValue = true;
      }
      else
      {
        // The not-found exceptions are raised inside the try, so they reach the catch below. They
        // are handled there according to OnEx, and the method returns false.
        if (Direction == TableHandler.enuMoveDirections.FindFirst) 
        {
          this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, Line);
        } 
        else 
        {
          this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.NoMoreRecords);
        }
        
        functionReturnValue = false;
      }
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, OnEx);
      functionReturnValue = false;
    }
    finally
    {
      if (datReader != null)
      {
        datReader.Close();
        datReader.Dispose();
      }
      
      this.CommandClear();
    }
    
    return functionReturnValue;
  }

  /// <summary>
  /// Korrektur der Prozente
  /// </summary>
  public override void Update()
  {
    // [+/-] in lClsCalcDetails.PlusMinusPercent bzw.
    //       CalcDetailposEK.PlusMinusPercent wird durch 
    //       den VB-Prozent-Wert = gewollt umgedreht
    //       -> also wieder zurückdrehen
    PlusMinusPercent = DataHandler.NegateValue(PlusMinusPercent);
    
    // Rows saved with PriceUnit 0 are stored with 1 instead. The percent negation above and this
    // substitution run on every save, before the base update.
    if( DataHandler.CInt(PriceUnit) == 0 ) PriceUnit = 1;
    
    base.Update();
  }
}


/// <summary>
/// Holds car master data. Adding, editing, deleting and copying each check a permission code first.
/// The class also sums mileage from the driver log book table.
/// </summary>
public class Cars : TableHandlerDb 
{

  public Cars (IDbConnection conDb) : base (conDb) 
  {
    Init();
  }

  public Cars (IDbConnection conDb, IDbTransaction transaction) : base (conDb, transaction) 
  {
    Init();
  }


  /// <summary>
  /// ID is the only key column. DateOfPurchase is retyped as a date.
  /// </summary>
  private void  Init()
  {
    
    Init("tblCars");
    
    int intIdx = this.FieldIndex("ID");
    this._arrFields[intIdx].PrimaryKey = true;
    intIdx = this.FieldIndex("DateOfPurchase");
    this._arrFields[intIdx].TypeCode = DataTypes.enuPeldaTix.TypeDate;
  }


  public object ID 
  { 
    get
    {
      return this.FieldValGet("ID");
    }
    set
    {
      this.FieldValSet("ID", value);
    }
  }


  public object CarName1
  { 
    get
    {
      return this.FieldValGet("CarName1");
    }
    set
    {
      this.FieldValSet("CarName1", value);
    }
  }


  public object CarName2
  { 
    get
    {
      return this.FieldValGet("CarName2");
    }
    set
    {
      this.FieldValSet("CarName2", value);
    }
  }


  public object CarType 
  { 
    get
    {
      return this.FieldValGet("CarType");
    }
    set
    {
      this.FieldValSet("CarType", value);
    }
  }


  public object PurchasePrice 
  { 
    get
    {
      return this.FieldValGet("PurchasePrice");
    }
    set
    {
      this.FieldValSet("PurchasePrice", value);
    }
  }

  public object Model
  {
    get
    {
      return this.FieldValGet("Model");
    }

    set
    {
      this.FieldValSet("Model", value);
    }
  }


  public object Weight 
  { 
    get
    {
      return this.FieldValGet("Weight");
    }
    set
    {
      this.FieldValSet("Weight", value);
    }
  }


  public object PayLoad 
  { 
    get
    {
      return this.FieldValGet("PayLoad");
    }
    set
    {
      this.FieldValSet("PayLoad", value);
    }
  }


  public object GrossVehicleWeight 
  { 
    get
    {
      return this.FieldValGet("GrossVehicleWeight");
    }
    set
    {
      this.FieldValSet("GrossVehicleWeight", value);
    }
  }


  public object PersonsAllowed 
  { 
    get
    {
      return this.FieldValGet("PersonsAllowed");
    }
    set
    {
      this.FieldValSet("PersonsAllowed", value);
    }
  }


  public object ReinstatementValue 
  { 
    get
    {
      return this.FieldValGet("ReinstatementValue");
    }
    set
    {
      this.FieldValSet("ReinstatementValue", value);
    }
  }


  public object InsuranceCosts 
  { 
    get
    {
      return this.FieldValGet("InsuranceCosts");
    }
    set
    {
      this.FieldValSet("InsuranceCosts", value);
    }
  }


  public object PreTaxDeduction 
  { 
    get
    {
      return this.FieldValGet("PreTaxDeduction");
    }
    set
    {
      this.FieldValSet("PreTaxDeduction", value);
    }
  }


  public object HP 
  { 
    get
    {
      return this.FieldValGet("HP");
    }
    set
    {
      this.FieldValSet("HP", value);
    }
  }


  public object DateOfPurchase 
  { 
    get
    {
      return this.FieldValGet("DateOfPurchase");
    }
    set
    {
      this.FieldValSet("DateOfPurchase", value);
    }
  }


  public object Remark 
  { 
    get
    {
      return this.FieldValGet("Remark");
    }
    set
    {
      this.FieldValSet("Remark", value);
    }
  }


  public object YearOfManufactury 
  { 
    get
    {
      return this.FieldValGet("YearOfManufactury");
    }
    set
    {
      this.FieldValSet("YearOfManufactury", value);
    }
  }


  /// <summary>
  /// The parameterless Add starts a record with an empty ID and skips the ID checks.
  /// </summary>
  public override void  Add()
  {
    this.Add("");
  }


  /// <summary>
  /// A non-empty id must pass CheckId and must not exist already. The RecordAlreadyExists exception
  /// is not caught here, so it reaches the caller. The ID is assigned after base.Add has created
  /// the new record.
  /// </summary>
  public void  Add(string id)
  {
    this.CheckPermission("MENU_A1");

    // Funktionserweiterung 2: ID-Überprüfung
    if ( id != "" && id != null)
    {
      this.CheckId(id, ExHandler.enuExHandling.ThrowException);
      
      // IgnoreException is passed so that a failing existence check comes back to this code
      // instead of being raised.
      if ( this.Exists(id, ExHandler.enuExHandling.IgnoreException) )
      {
        this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordAlreadyExists, id);
      }
    }

    base.Add();

    this.ID = id;
  }
  
  
  public override void  Edit()
  {
    this.CheckPermission("MENU_A2");
    
    base.Edit();
  }


  public override bool  Delete(bool Dialog) 
  {
    this.CheckPermission("MENU_A3");
    
    return base.Delete(Dialog);
  }


  /// <summary>
  /// Checks id against the string type with the bounds 1 and 15 and returns true if it passes. Any
  /// failure goes to the handler with onEx, and the method returns false when the handler lets
  /// control return.
  /// </summary>
  public bool  CheckId(object id, ExHandler.enuExHandling onEx)
  {
    try
    {
      DataHandler.CheckValue(id, DataTypes.enuPeldaTix.TypeString, 1, 15, ExHandler.enuExHandling.ThrowException, "ID");
      return true;
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, onEx);
      return false;
    }
  }


  /// <summary>
  /// Copies the record currently loaded in this object to a new car with the ID newID. A record
  /// must therefore be loaded before calling Copy.
  /// </summary>
  public void  Copy(string newID)
  {
    try
    {
      this.CheckPermission("MENU_A1");
      
      Cars mclsTarget = new Cars(this.Connection, this.Transaction);

      // Add applies the permission, format and duplicate checks to newID before any data is
      // copied.
      mclsTarget.Add(newID);

      // Key fields are skipped so that the target keeps newID. Every other field value is copied
      // and then saved with a single Update.
      for (int intI = 0; intI <= this._arrFields.Length - 1; intI++)
      {
        if (!this._arrFields[intI].PrimaryKey)
        {
          mclsTarget.FieldValSet(this._arrFields[intI].Fieldname, this._arrFields[intI].Val);
        }
      }
      mclsTarget.Update();
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
    }
    finally
    {
      this.CommandClear();
    }
  }


  /// <summary>
  /// The FillListControl overloads all lead to the four-argument version, with no empty item and
  /// useItemsAdd false by default.
  /// </summary>
  public void FillListControl(Control ctlX)
  {
    // overload
    FillListControl(ctlX, null);
  }

  public void FillListControl(
    Control ctlX, 
    string emptyItem)
  {
    // overload
    FillListControl(ctlX, emptyItem, false);
  }

  public void FillListControl(
    Control ctlX, 
    bool useItemsAdd)
  {
    // overload
    FillListControl(ctlX, null, useItemsAdd);
  }

  /// <summary>
  /// Loads every car and fills ctlX, showing CarName1 and using ID as the value. Errors are
  /// ignored, so on failure the control is left as ScreenHandler left it or untouched.
  /// </summary>
  public void FillListControl(
    Control ctlX, 
    string emptyItem, 
    bool useItemsAdd)
  {
    string strSql;
    DataSet dtsX;
    IDataAdapter adaX;
    
    try
    {
      strSql = "SELECT * FROM " + this.Tablename;
      
      dtsX = new DataSet(this.Tablename);
      
      adaX = SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
      adaX.Fill(dtsX);
      
      ScreenHandler.ListControlFill(ctlX, dtsX.Tables[0], "CarName1", "ID", useItemsAdd, emptyItem);
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
    }
  }

  /// <summary>
  /// summiert die Differenz zwischen Endwert(EndKM) und Startwert(StartKM) aus dem Fahrtenbuch
  /// </summary>
  /// <param name="idCar">Kennzeichen</param>
  /// <returns>gefahrene Kilometer</returns>
  public double KMFromMovements(string idCar)
  {
    // Sums EndValue minus StartValue over the log book rows for one car, or over all cars when
    // idCar is null. Trips 100→150 and 150→230 give 50 + 80 = 130. On error the result is 0.
    try
    {
      string strSql = "SELECT SUM(EndValue - StartValue) AS SumKM FROM tblLogBook_Driver";
      if (idCar != null) strSql += " WHERE IdCar='" + idCar.Replace("'", "''") + "'";
      
      this.Command.CommandText = strSql;

      return DataHandler.CDouble(this.Command.ExecuteScalar());
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
      return 0;
    }
  }

  /// <summary>
  /// liefert den letzten EndWert(EndKM) eines Autos aus dem Fahrtenbuch
  /// </summary>
  /// <param name="idCar">Kennzeichen</param>
  public double MaxKMFromMovements(string idCar)
  {
    // Returns the largest EndValue for the car, or for all cars when idCar is null. With the trips
    // above this is 230. On error the result is 0.
    try
    {
      string strSql = "SELECT MAX(EndValue) AS MaxKM FROM tblLogBook_Driver";
      if (idCar != null) strSql += " WHERE IdCar='" + idCar.Replace("'", "''") + "'";
      
      this.Command.CommandText = strSql;

      return DataHandler.CDouble(this.Command.ExecuteScalar());
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
      return 0;
    }
  }
}


/// <summary>
/// Holds cash-box records. A box can be looked up by IP address within a company, and two serial
/// numbers are stored together as named parameters in the CardSerial column.
/// </summary>
public class CashBox : TableHandlerDb 
{

  public CashBox(IDbConnection conDb) : base(conDb) 
  {
    Init();
  }

  public CashBox(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction) 
  {
    Init();
  }

  private void Init()
  {

    Init("tblCashBox");
  }
  
  public object IDCashBox
  {
    get
    {
      return this.FieldValGet("IDCashBox");
    }
    set
    {
      this.FieldValSet("IDCashBox", value);
    }
  }


  public object IdCompany
  {
    get
    {
      return this.FieldValGet("IdCompany");
    }
    set
    {
      this.FieldValSet("IdCompany", value);
    }
  }


  public object Description
  {
    get
    {
      return this.FieldValGet("Description");
    }
    set
    {
      this.FieldValSet("Description", value);
    }
  }
  
  
  public object IPAdress
  {
    get
    {
      return this.FieldValGet("IPAdress");
    }
    set
    {
      this.FieldValSet("IPAdress", value);
    }
  }

  
  public object CardPin
  {
    get
    {
      return this.FieldValGet("CardPin");
    }
    set
    {
      this.FieldValSet("CardPin", value);
    }
  }
  
  
  public object CardReader
  {
    get
    {
      return this.FieldValGet("CardReader");
    }
    set
    {
      this.FieldValSet("CardReader", value);
    }
  }
  
  
  public object CardSerial
  {
    get
    {
      return this.FieldValGet("CardSerial");
    }
    set
    {
      this.FieldValSet("CardSerial", value);
    }
  }
  
  /// <remarks>Funktionserweitung: Seriennummer des Cert in CardSerial</remarks>
  public string CertificateSerialNumber
  {
    // Reads the CardSerial column as a parameter string with "#" as the delimiter and returns the
    // value named CertificateSerialNumber.
    get
    {
      ParamString clsParams = new ParamString(DataHandler.CString(this.CardSerial));
      clsParams.ParamDelimiter = "#";
      return clsParams.GetValue("CertificateSerialNumber").ToString();
    }
    // Re-parses the current CardSerial, sets only this key and writes the whole string back.
    // CardSerialNumber uses the same column the same way.
    set
    {
      ParamString clsParams = new ParamString(DataHandler.CString(this.CardSerial));
      clsParams.ParamDelimiter = "#";
      clsParams.SetValue("CertificateSerialNumber", value);
      this.CardSerial = clsParams.String;
    }
  }
  /// <remarks>Funktionserweitung: Seriennummer des Kartz in CardSerial</remarks>
  public string CardSerialNumber
  {
    // Uses the same parameter string in CardSerial as CertificateSerialNumber, but reads and
    // writes the CardSerialNumber key.
    get
    {
      ParamString clsParams = new ParamString(DataHandler.CString(this.CardSerial));
      clsParams.ParamDelimiter = "#";
      return clsParams.GetValue("CardSerialNumber").ToString();
    }
    set
    {
      ParamString clsParams = new ParamString(DataHandler.CString(this.CardSerial));
      clsParams.ParamDelimiter = "#";
      clsParams.SetValue("CardSerialNumber", value);
      this.CardSerial = clsParams.String;
    }
  }

  public object CardCertificate
  {
    get
    {
      return this.FieldValGet("CardCertificate");
    }
    set
    {
      this.FieldValSet("CardCertificate", value);
    }
  }
  
  
  public object CardCertificateChain
  {
    get
    {
      return this.FieldValGet("CardCertificateChain");
    }
    set
    {
      this.FieldValSet("CardCertificateChain", value);
    }
  }
  
  
  public object AESKey
  {
    get
    {
      return this.FieldValGet("AESKey");
    }
    set
    {
      this.FieldValSet("AESKey", value);
    }
  }
  
  
  public object PasswordKey
  {
    get
    {
      return this.FieldValGet("PasswordKey");
    }
    set
    {
      this.FieldValSet("PasswordKey", value);
    }
  }
  
  
  public object IsActive
  {
    get
    {
      return this.FieldValGet("IsActive");
    }
    set
    {
      this.FieldValSet("IsActive", value);
    }
  }

  /// <remarks>
  /// Anzahl aller Kassen mit IsActive=True (unabhängig von den Mandanten)</remarks>
  public int ActiveCashBoxCount()  
  {
    // Stays 0 if the count fails, because errors are ignored.
    int intReturn = 0;

    try
    {
      // CSqlBool supplies the literal for true in the current database dialect.
      string strSql = "SELECT Count(IDCashBox) From " +
        this.Tablename + " Where IsActive=" +
        DataHandler.CSqlBool(true, this.mDatabaseType);;

      this.Command.CommandText = strSql;
      intReturn = DataHandler.CInt(this.Command.ExecuteScalar());
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
    }
    finally
    {
      this.CommandClear();
    }
    
    return intReturn;
  }


  /// <summary>
  /// Returns true when at least one cash box has this IP address in the given company. A null IP is
  /// searched as an empty string. sIdCompany must parse as an int.
  /// </summary>
  public bool Exists2(
    string sIPAdress, string sIdCompany,
    ExHandler.enuExHandling OnEx)
  {
    bool functionReturnValue = false;
    
    try
    {
      string strSql = "SELECT Count(*) FROM " + 
        this.Tablename + " WHERE IPAdress='" + 
        (sIPAdress ?? "").Replace("'", "''") + "' AND IdCompany=" +  
        int.Parse(sIdCompany);
            
      this.Command.CommandText = strSql;
      
      int intI = System.Convert.ToInt32(this.Command.ExecuteScalar());
      // This RecordNotFound exception is caught below and handled according to OnEx, so the method
      // then returns false.
      if (intI == 0)
      {
        // Fehlermeldung ausgeben
        this._clsExHandler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, sIPAdress, this.Tablename);
      }
      
      functionReturnValue = true;
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, OnEx);
    }
    finally
    {
      this.CommandClear();
    }
    
    return functionReturnValue;
  }

  /// <summary>
  /// Loads the first cash box with the IP address in the given company into the field array. Unlike
  /// Exists2, no match returns false without raising an exception.
  /// </summary>
  public bool ReadIPAdress(
      string sIPAdress, string sIdCompany, 
      ExHandler.enuExHandling onEx)
  {
    IDataReader datReader = null;
    string strSql;
    bool functionReturnValue;

    try
    {
      // Abfrage mit unique-suche auf das Feld IPAdress
      strSql = "";
      // SQL Server and SqlCompact take TOP 1, as in Calculations_Details.Locate; every other
      // database type gets LIMIT 1 appended.
      if (this.mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress || 
        this.mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer ||
        this.mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServerCompact)
      {
        strSql = "SELECT TOP 1 * FROM " + 
          this.Tablename + " WHERE IPAdress='" + 
          (sIPAdress ?? "").Replace("'", "''") + "' AND IdCompany=" +  
          int.Parse(sIdCompany);
          
      }
      else
      {
        strSql = "SELECT * FROM " + 
          this.Tablename + " WHERE IPAdress='" + 
          (sIPAdress ?? "").Replace("'", "''") + "' AND IdCompany=" +  
          int.Parse(sIdCompany) + 
          " LIMIT 1";
      }
            
      this.Command.CommandText = strSql;
      datReader = this.Command.ExecuteReader();
      
      if ( datReader.Read())
      {
        this.FillFieldArray(datReader);
        functionReturnValue = true;
      }
      else
      {
        functionReturnValue = false;
      }
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, onEx);
      functionReturnValue = false;
    }
    finally
    {
      if (datReader != null)
      {
        datReader.Close();
        datReader.Dispose();
      }      
      this.CommandClear();
    }
    
    return functionReturnValue;
  }

  /// <summary>
  /// This overload passes a null emptyItem.
  /// </summary>
  public void FillListControl(Control ctlX)
  {
    // overload
    FillListControl(ctlX, null);
  }

  public void FillListControl(
    Control ctlX, 
    string emptyItem)
  {

    string strSql;
    DataSet dtsX;
    IDataAdapter adaX;
    
    try
    {
      // Boxes are listed in IDCashBox order, showing Description with IDCashBox as the value. Load
      // errors are ignored.
      strSql = "SELECT * FROM " + this.Tablename + " ORDER BY IDCashBox ASC";
      
      dtsX = new DataSet(this.Tablename);
      
      adaX = SDDBConnection.GetAdapter(this._conDb, this.Transaction, strSql);
      adaX.Fill(dtsX);
      
      ScreenHandler.ListControlFill(ctlX, dtsX.Tables[0], "Description", "IDCashBox", false, emptyItem);
    }
    catch (Exception ex)
    {
      this._clsExHandler.HandleException(ex, ExHandler.enuExHandling.IgnoreException);
    }
  }
}
}
