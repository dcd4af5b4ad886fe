/*
 * Reads and edits the component lines of an article assembly, whose records are keyed by
 * AssemblyVersion, IdArticle and Line. Nearly every query filters on the AssemblyVersion currently
 * held in the record fields, so that field must be set before calling PurchasePrice, Surcharge,
 * DeleteAll, Exists, Query or the line-number properties. The price totals walk the article lines
 * of that version and load each referenced article through a shared Articles helper. That helper
 * runs on the same connection and transaction as this table. Each command-based query clears the
 * shared Command in a finally block so the next call starts fresh.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ZallaFen;
using static ZallaFen.ExHandler;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
  /// <summary>
  /// An instance of table tblDocs_Details_Assemblies  
  /// </summary>
  public class DocsMerchandise_Details_Assemblies : ZallaFen.TableHandlerDb
  {
    /// <summary>
    /// Created on first use by the Articles property and then reused for every row read in the
    /// price loops.
    /// </summary>
    private Articles mclsArticles;
    private int miIdCompany;
    /// <summary>
    /// Create a new instance of the table.
    /// </summary>
    /// <param name="conDb">DB connection</param>
    public DocsMerchandise_Details_Assemblies(IDbConnection conDb) : base(conDb)
    {
      Init();
    }
    /// <summary>
    /// Create a new instance of the table.
    /// </summary>
    /// <param name="conDb">DB connection</param>
    /// <param name="transaction">SQL transaction</param>
    public DocsMerchandise_Details_Assemblies(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
    {
      Init();
    }
    private void Init()
    {
      Init("tblDocs_Details_Assemblies");
      // The three fields together form the composite key, so an assembly line is identified by its
      // version, owning article and line number.
      int i = FieldIndex("AssemblyVersion"); _arrFields[i].PrimaryKey = true;
      i = FieldIndex("IdArticle"); _arrFields[i].PrimaryKey = true;
      i = FieldIndex("Line"); _arrFields[i].PrimaryKey = true;
    }
    public Articles Articles
    {
      get
      {
        // The helper is built once with the current connection and transaction, and later calls
        // only rebind its Transaction, so article reads follow whatever transaction this table is
        // using now.
        if(mclsArticles == null)
        {
          mclsArticles = new Articles(_conDb, Transaction);
        }
        else
        {
          mclsArticles.Transaction = Transaction;
        }
        return mclsArticles;
      }
    }


    // Public properties
    #region Fields
    /// <summary>
    /// Article ID
    /// </summary>
    public object IdArticle
    {
      get
      {
        return FieldValGet("IdArticle");
      }
      set
      {
        FieldValSet("IdArticle", value);
      }
    }
    /// <summary>
    /// Line counter
    /// </summary>
    public object Line
    {
      get
      {
        return FieldValGet("Line");
      }
      set
      {
        FieldValSet("Line", value);
      }
    }
    /// <summary>
    /// Indent
    /// </summary>
    public object Indent
    {
      get
      {
        return FieldValGet("Indent");
      }
      set
      {
        FieldValSet("Indent", value);
      }
    }
    /// <summary>
    /// Type
    /// 
    /// <para>
    /// Field description: <br>
    /// A=Articles, T=Text
    /// </para>
    /// </summary>
    public object PosType
    {
      get
      {
        return FieldValGet("PosType");
      }
      set
      {
        FieldValSet("PosType", value);
      }
    }
    /// <summary>
    /// Article ID
    /// </summary>
    public object ArticleId
    {
      get
      {
        return FieldValGet("ArticleId");
      }
      set
      {
        FieldValSet("ArticleId", value);
      }
    }
    /// <summary>
    /// Pieces
    /// </summary>
    public object Pieces
    {
      get
      {
        return FieldValGet("Pieces");
      }
      set
      {
        FieldValSet("Pieces", value);
      }
    }
    /// <summary>
    /// Quantity
    /// </summary>
    public object Quantity
    {
      get
      {
        return FieldValGet("Quantity");
      }
      set
      {
        FieldValSet("Quantity", value);
      }
    }
    /// <summary>
    /// Version (Timestamp)
    /// </summary>
    public object AssemblyVersion
    {
      get
      {
        return FieldValGet("AssemblyVersion");
      }
      set
      {
        FieldValSet("AssemblyVersion", value);
      }
    }

    /// <summary>
    /// Sums the cost of the article lines (PosType 'A') in the current assembly version, where each
    /// line contributes Pieces × Quantity × unit cost. With includeMerchandiseArticles false, the
    /// left join to tblArticles lets lines whose article has MerchandiseArticle set be filtered
    /// out. Text lines never count.
    /// </summary>
    public double PurchasePrice(bool includeMerchandiseArticles)
    {
      double doPrice = 0;

      try
      {
        string sql = "SELECT ArticleId,Pieces,Quantity FROM " + this.Tablename + " D LEFT JOIN tblArticles A ON A.ID=D.ArticleId" +
          " WHERE AssemblyVersion=" + this.AssemblyVersion + " AND PosType='A'";
        if (!includeMerchandiseArticles)
        {
          sql += " AND MerchandiseArticle=0";
        }

        IDataAdapter adapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, sql);
        System.Data.DataSet dsLie = new System.Data.DataSet();
        adapter.Fill(dsLie);
        foreach (System.Data.DataRow row in dsLie.Tables[0].Rows)
        {
          // Any exception raised while reading a line ends up in the catch below, which logs it
          // and returns 0 for the whole total rather than a partial sum.
          if (this.Articles.Read(row["ArticleId"].ToString(), enuExHandling.ThrowException))
          {
            // Pieces is converted to an integer before multiplying, so a fractional Pieces is
            // rounded first. For example, Pieces 2 and Quantity 1.5 give a factor of 3, held as a
            // float.
            float fPieces = Convert.ToSingle(Convert.ToInt32(row["Pieces"]) * Convert.ToSingle(row["Quantity"]));

            double manCosting = this.Articles.ManufacturingCosting;
            double merchandiseArticles = this.Articles.MerchandiseArticles;

            // An article with no manufacturing costing and no merchandise value falls back to its
            // own price including its sub-assemblies. Otherwise the two values are added, so
            // manCosting 10 and merchandise 4 with a factor of 3 add 42.
            if (manCosting == 0 && merchandiseArticles == 0)
            {
              doPrice += fPieces * this.Articles.PurchasePriceIncludingAssemblies(true);
            }
            else
            {
              doPrice += fPieces * (manCosting + merchandiseArticles);
            }
          }
        }
      }
      catch (Exception ex)
      {
        _clsExHandler.HandleException(ex, enuExHandling.LogException);
        return 0;
      }

      return doPrice;
    }

    /// <summary>
    /// Uses the same line selection as PurchasePrice without the merchandise filter or join, and
    /// multiplies each line's Pieces × Quantity factor by the article's surcharge including
    /// assemblies. Any error logs and yields 0.
    /// </summary>
    public double Surcharge
    {
      get
      {
        double doPrice = 0;

        try
        {
          string sql = "SELECT ArticleId,Pieces,Quantity FROM " + this.Tablename +
            " WHERE AssemblyVersion=" + this.AssemblyVersion + " AND PosType='A' ORDER BY Line ASC";

          IDataAdapter adapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, sql);
          System.Data.DataSet dsLie = new System.Data.DataSet();
          adapter.Fill(dsLie);
          foreach (System.Data.DataRow row in dsLie.Tables[0].Rows)
          {
            if (this.Articles.Read(row["ArticleId"].ToString(), enuExHandling.ThrowException))
            {
              float fPieces = Convert.ToSingle(Convert.ToInt32(row["Pieces"]) * Convert.ToSingle(row["Quantity"]));
              doPrice += fPieces * this.Articles.SurchargeIncludingAssemblies;
            }
          }
        }
        catch (Exception ex)
        {
          _clsExHandler.HandleException(ex, enuExHandling.LogException);
          return 0;
        }

        return doPrice;
      }
    }


    #endregion

    #region Public methods
    /// <summary>
    /// Adds a new record, keeping trace of default field values.
    /// 
    /// <para>If not previously initialized sets EditMode to edit new record mode, otherwise 
    /// emulates clearing of all fields of an empty new record.</para>
    /// </summary>
    override public void Add()
    {
      object assemblyVersion = this.AssemblyVersion;
      object idArticle = this.IdArticle;
      base.Add();
      // base.Add clears the fields, so the assembly version and owning article are read before it
      // through the properties and written again to keep the new line attached to the same
      // assembly.
      base.FieldValSet("AssemblyVersion", assemblyVersion);
      base.FieldValSet("IdArticle", idArticle);
    }

    /// <summary>
    /// Total number of existing records
    /// </summary>
    public int Count(string assemblyVersion)
    {
      try
      {
        // Counts lines for the version passed in, not the current field value. A non-numeric
        // argument makes long.Parse throw, which is logged and gives 0.
        string sql = "SELECT COUNT(*) FROM " + Tablename + " WHERE AssemblyVersion=" + long.Parse(assemblyVersion);
        Command.CommandText = sql;
        return DataHandler.CInt(Command.ExecuteScalar());
      }
      catch (Exception ex)
      {
        _clsExHandler.HandleException(ex, enuExHandling.LogException);
        return 0;
      }
      finally
      {
        // Runs whether or not the query failed, so a failed call does not leave its SQL on the
        // shared Command.
        CommandClear();
      }
    }

    public void DeleteAll()
    {
      // The value -1 acts as a sentinel meaning no line filter, so every line of the current
      // assembly version is deleted.
      DeleteAll(-1);
    }

    public void DeleteAll(int iLine)
    {
      try
      {
        string sql = "DELETE FROM " + this.Tablename + " WHERE AssemblyVersion=" + this.AssemblyVersion;
        if (iLine != -1)
        {
          sql += " AND Line=" + iLine;
        }

        Command.CommandText = sql;

        Command.ExecuteNonQuery();
        // After the rows are gone the record is no longer in add or edit mode.
        _iEditMode = enuEditModes.EditModeNone;
      }
      catch (Exception ex)
      {
        // Errors are reported through the handler and not rethrown, so callers get no signal that
        // the delete failed.
        _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
      }
      finally
      {
        CommandClear();
      }
    }

    /// <summary>
    /// Checks for existance of a record matching te current primary key
    /// </summary>
    public bool Exists(string Line, enuExHandling OnEx)
    {
      bool blnResult = false;
      try
      {
        // An empty Line asks whether the current version has any lines at all. Otherwise Line is
        // parsed as a number and only that line is checked.
        string SQLstring = "SELECT Count(*) FROM " + Tablename + " WHERE AssemblyVersion=" + this.AssemblyVersion;
        if (Line != "")
        {
          SQLstring = SQLstring + " AND Line=" + long.Parse(Line);
        }
        Command.CommandText = SQLstring;
        if (Convert.ToInt32(Command.ExecuteScalar()) != 0)
        {
          blnResult = true;
        }
      }
      catch (Exception ex)
      {
        // Failures are reported with ShowErrorMessage and the method returns false.
        _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
      }
      finally
      {
        CommandClear();
      }
      return blnResult;
    }

    /// <summary>
    /// Queries for records matching input parameter
    /// </summary>
    public DataTable Query(string line, enuExHandling OnEx = enuExHandling.IgnoreException)
    {
      try
      {
        // The inner join adds each article's MustHaveStock flag and leaves out lines whose
        // ArticleId has no matching article row. Rows come back ordered by Line.
        string sqlString = "SELECT S.*, A.MustHaveStock FROM "+Tablename+" AS S INNER JOIN tblArticles AS A ON S.ArticleId = A.ID " + " WHERE AssemblyVersion=" + this.AssemblyVersion;
        if (!String.IsNullOrEmpty(line))
        {
          sqlString += " AND S.Line=" + long.Parse(line);
        }
        sqlString += " ORDER BY S.Line ASC";
        IDataAdapter adapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, sqlString);
        System.Data.DataSet ds = new DataSet(Tablename);
        adapter.Fill(ds);
        return (ds.Tables[0]);
      }
      catch (Exception ex)
      {
        // Handling follows OnEx, and null is returned if the handler does not throw.
        this._clsExHandler.HandleException(ex, OnEx);
        return null;
      }
    }

    /// <summary>
    /// Update is overridden to exclude automatic setting of primary key
    /// </summary>
    public override void Update()
    {
      // Need to set given IdArticle to Key field to allow modification of IdArticle
      FieldValSet("IdArticle", IdArticle);

      // Compares the string forms of the two IDs and refuses a line that names its own owning
      // article. Only this direct self-reference is checked here.
      if (ArticleId.ToString() == IdArticle.ToString())
      {
        _clsExHandler.ThrowException(enuMsgNoPs.AssemblyCannotContainItself);
      }

      base.Update();
    }

    /// <summary>
    /// The max number number 
    /// </summary>
    public int LastLineNumber
    {
      get
      {
        try
        {
          // The highest line number in the current version. Errors go to the handler with
          // ThrowException, and 0 is returned only if the handler lets execution continue.
          string sqlString = "SELECT MAX(Line) FROM " + this.Tablename +
            " WHERE AssemblyVersion=" + this.AssemblyVersion;
          this.Command.CommandText = sqlString;
          return DataHandler.CInt(this.Command.ExecuteScalar());
        }
        catch (Exception ex)
        {
          this._clsExHandler.HandleException(ex, enuExHandling.ThrowException);
          return 0;
        }
        finally
        {
          this.CommandClear();
        }
      }
    }

    /// <summary>
    /// The min number number 
    /// </summary>
    public int FirstLineNumber
    {
      get
      {
        try
        {
          // Mirrors LastLineNumber using MIN, scoped to the same current AssemblyVersion.
          string sqlString = "SELECT MIN(Line) FROM " + this.Tablename +
            " WHERE AssemblyVersion=" + this.AssemblyVersion;
          this.Command.CommandText = sqlString;
          return DataHandler.CInt(this.Command.ExecuteScalar());
        }
        catch (Exception ex)
        {
          this._clsExHandler.HandleException(ex, enuExHandling.ThrowException);
          return 0;
        }
        finally
        {
          this.CommandClear();
        }
      }
    }

    #endregion

  }
}
