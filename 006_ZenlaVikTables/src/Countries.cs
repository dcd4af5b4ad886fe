/*
 * Wraps the country table for reading and for binding to lists. The constructors bind the handler
 * to tblCountries, and the Object-typed properties read and write columns of the current row held
 * by the base handler. The methods either load the whole table, ordered by Nr, into a list control
 * or a detached DataTable, or load one row by its Shortcut into the current field values. Every
 * query runs on the connection and transaction passed at construction, and failures go to the
 * shared exception handler instead of the caller.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;

namespace ZenlaVik.Tables
{
   public class Countries : TableHandlerDb
   {
      #region overloaded constructor
      public Countries(IDbConnection conDb) : base(conDb)
      {
         Init();
      }
      /// <summary>
      /// Takes a transaction so reads run inside work already opened on the same connection; both
      /// constructors end in the same Init.
      /// </summary>
      public Countries(IDbConnection conDb, IDbTransaction transaction)
         : base(conDb, transaction)
      {
         Init();
      }
      #endregion

      #region Properties
      /// <summary>
      /// Binds the handler to tblCountries; unlike the document tables, no column is marked as
      /// primary key here.
      /// </summary>
      private void Init()
      {
         Init("tblCountries");
      }

      /// <summary>
      /// Each property reads or writes the named column of the row currently held in the field
      /// array, so a value only reflects the database after ReadISO has filled the row.
      /// </summary>
      public Object Nr
      {
         get { return FieldValGet("Nr"); }
         set { FieldValSet("Nr", value); }
      }

      public Object Country
      {
         get { return FieldValGet("Country"); }
         set { FieldValSet("Country", value); }
      }

      public Object IsMemberOfEU
      {
         get { return FieldValGet("IsMemberOfEU"); }
         set { FieldValSet("IsMemberOfEU", value); }
      }

      public Object Shortcut
      {
         get { return FieldValGet("Shortcut"); }
         set { FieldValSet("Shortcut", value); }
      }

      public Object VAT1
      {
         get { return FieldValGet("VAT1"); }
         set { FieldValSet("VAT1", value); }
      }

      public Object VAT2
      {
         get { return FieldValGet("VAT2"); }
         set { FieldValSet("VAT2", value); }
      }

      public Object VAT3
      {
         get { return FieldValGet("VAT3"); }
         set { FieldValSet("VAT3", value); }
      }

      public Object VAT4
      {
         get { return FieldValGet("VAT4"); }
         set { FieldValSet("VAT4", value); }
      }
      public Object VAT5
      {
         get { return FieldValGet("VAT5"); }
         set { FieldValSet("VAT5", value); }
      }
      #endregion

      #region Methods

      /// <summary>
      /// Füllen einer ListControl mit den Länderbezeichnungen. Wert = Länderkurzbezeichnung
      /// </summary>
      public void FillListControl(Control ctlX)
      {
         FillListControl(ctlX, null);
      }
      public void FillListControl(Control ctlX, string emptyItem)
      {
         try
         {
            string strSql = "SELECT * FROM " + Tablename + " ORDER BY Nr ASC";
            DataSet ds = new DataSet(Tablename);
            IDataAdapter daAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, strSql);
            daAdapter.Fill(ds);
            // Shows Country and stores Nr as the item value, so a selection yields the country
            // number, not the shortcut.
            ScreenHandler.ListControlFill(ctlX, ds.Tables[0], "Country", "Nr", false, emptyItem);
         }
         catch(Exception x)
         {
            _clsExHandler.HandleException(x, ExHandler.enuExHandling.IgnoreException);
         }
      }
      public void FillListControlISO(Control ctlX, string emptyItem)
      {
         try
         {
            string strSql = "SELECT * FROM " + Tablename + " ORDER BY Nr ASC";
            DataSet ds = new DataSet(Tablename);
            IDataAdapter daAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, strSql);
            daAdapter.Fill(ds);
            // Same query as FillListControl, but Shortcut becomes the item value, so the selection
            // yields the code that ReadISO looks up.
            ScreenHandler.ListControlFill(ctlX, ds.Tables[0], "Country", "Shortcut", false, emptyItem);
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x, ExHandler.enuExHandling.IgnoreException);
         }
      }

      public DataTable SelectDataTable()
      {
         return SelectDataTable("", "");
      }

      /// <summary>
      /// Länderdatentabelle zurückgeben
      /// DataTable hat als Standard die Spalten IdCountry und Land
      /// </summary>
      public DataTable SelectDataTable(string DisplayMember, string ValueMember)
      {
         DataTable dt = null;
         try
         {
            string strSql = "";
            // Three shapes: with no names the columns are IdCountry and Land; Nr plus Country
            // keeps every column under its own name; any other pair renames Nr and Country, e.g.
            // ("Name","Id") selects Nr AS Id, Country AS Name.
            if (string.IsNullOrEmpty(DisplayMember) || string.IsNullOrEmpty(ValueMember))
            {
               strSql = "SELECT Nr AS IdCountry, Country AS Land FROM " + Tablename + " ORDER BY Nr ASC";
            }
            else if (ValueMember == "Nr" && DisplayMember == "Country")
            {
               strSql = "SELECT * FROM " + Tablename + " ORDER BY Nr ASC";
            }
            else
            {
               strSql = "SELECT Nr AS " + ValueMember + ", Country AS " + DisplayMember + " FROM " + Tablename + " ORDER BY Nr ASC";
            }

            DataSet ds = new DataSet(Tablename);
            IDataAdapter daAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, Transaction, strSql);
            daAdapter.Fill(ds);
            // Copying detaches the table from the DataSet, so the DataSet can be disposed while
            // the caller keeps the rows; on any failure dt stays null and null is returned.
            dt = ds.Tables[0].Copy();
            ds.Dispose();
         }
         catch (Exception exSql)
         {
            _clsExHandler.HandleException(exSql, ExHandler.enuExHandling.IgnoreException);
         }
         return dt;
      }

      /// <summary>
      /// Land nach Landkürzel lesen
      /// </summary>
      public bool ReadISO(string sCountry, ExHandler.enuExHandling onEx)
      {
         IDataReader dr = null;
         try
         {
            string strSql = "";
            // A null code becomes empty, and each apostrophe is doubled so it stays inside the SQL
            // string literal.
            string sCountrySql = (sCountry ?? "").Replace("'", "''");
            // SQL Server and LocalDB take TOP 1; every other database type gets LIMIT 1 appended.
            if (mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer ||
                mDatabaseType == DataHandler.SupportedDatabases.SQLLocalDB)
            {
               strSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE Shortcut='" + sCountrySql + "'";
            }
            else
            {
               strSql = "SELECT * FROM " + Tablename + " WHERE Shortcut='" + sCountrySql + "' LIMIT 1";
            }

            Command.CommandText = strSql;
            dr = Command.ExecuteReader();
            if (dr.Read())
            {
               // Loads the found row into the field array so the properties return its values;
               // when no row matches, false comes back without calling the exception handler.
               FillFieldArray(dr);
               return true;
            }
            else
            {
               return false;
            }
         }
         catch (Exception x)
         {
            _clsExHandler.HandleException(x, onEx);
            return false;
         }
         finally
         {
            if (dr != null)
            {
               dr.Close();
               dr.Dispose();
            }
            // The reader is closed before CommandClear whether the read succeeded, found nothing
            // or failed.
            CommandClear();
         }
      }
      #endregion
   }
}
