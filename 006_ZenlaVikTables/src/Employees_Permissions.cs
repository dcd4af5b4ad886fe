using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using static ZallaFen.DataTypes;
using static ZallaFen.ExHandler;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// <para>
    /// Diese Klasse dient der Datenbank-Tabelle "tblEmployees_Permissions". Sie wird verwendet für
    /// zu setzende Berechtigungen von Mitarbeitern.
    /// </para>
    /// <para>
    /// Beispiel zur Anwendung der Permissions-Klasse finden Sie in den Methoden der Klasse "MenuTree".
    /// </para> 
    /// <pre>
    /// Historie:    
    /// 06.12.2010   Konvertierung Code 2010
    /// 12.04.2011   Datatable wird in der "Query"-Methode in einer Variablen zurückgegeben.
    /// 30.01.2012   Im ctor den 2. Parameter "IDbTransaction transaction" hinzugefügt
    /// 27.09.2017   Merge mit SDData
    /// 
    /// </pre>  
    /// </summary>    
    public class Employees_Permissions : TableHandlerDb
    {
        /// <summary>
        /// Added to the checksum in both Update and the static IsAllowed. Both must use the same
        /// value, or every stored permission stops matching.
        /// </summary>
        public const int miPermissionConstant = 15;


        //Konstruktor
        public Employees_Permissions(IDbConnection conDb) : base(conDb)
        {
            Init();
        }


        public Employees_Permissions(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }

        private void Init()
        {
           Init("tblEmployees_Permissions");
        }   


        #region "Felder"


        /// <summary>
        /// Fixed category name for menu permissions. It is not read from the table.
        /// </summary>
        public string CategoryMenu { get {return "MENU";} }
        /// <summary>
        /// Read-only, since it is only ever read back from the record.
        /// </summary>
        public object IdAuto { get { return FieldValGet("IdAuto"); } }
        // 17.4.2023: Nullable 
        public object IdEmployee { get { return FieldValGet("IdEmployee"); } set { FieldValSet("IdEmployee", value); } }
        // 17.4.2023: Nullable 
        public object Category { get { return FieldValGet("Category"); } set { FieldValSet("Category", value); } }
        public object Check { get { return FieldValGet("Check"); } set { FieldValSet("Check", value); } }
        // 17.4.2023: Nullable 
        public object ID { get { return FieldValGet("ID"); } set { FieldValSet("ID", value); } }

        #endregion


        #region "Standardmethoden der Klasse TableHandler"

        /// <summary>
        /// Löschen anhand der "IdEmployee" (Mitarbeiter-ID)
        /// </summary>
        /// <param name="idEmployee">Mitarbeiter-ID</param>
        public void DeleteX(string idEmployee)
        {
            try
            {
                string sSQL;

                sSQL = "DELETE FROM " + Tablename;
                // Removes every permission row of the employee, whatever its category.
                sSQL = sSQL + " WHERE IdEmployee='" + SqlText(idEmployee) + "'";
               
                Command.CommandText = sSQL;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }


        /// <summary>
        /// Löschen anhand der IdEmployee (Mitarbeiter-ID) und
        /// Category (Kategorie).
        /// </summary>
        /// <param name="idEmployee">Mitarbeiter-ID</param>
        /// <param name="category">Kategorie</param>
        public void DeleteX(string idEmployee, string category)
        {
            try
            {
                string sSQL;

                sSQL = "DELETE FROM " + Tablename;
                // The category is matched as a substring, so "MENU" also deletes categories that
                // merely contain it.
                sSQL = sSQL + " WHERE IdEmployee='" + SqlText(idEmployee) + "' AND Category LIKE '%" + SqlText(category) + "%'";
      
                Command.CommandText = sSQL;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }


        /// <summary>
        /// Löschen anhand IdEmployee (Mitarbeiter-ID),
        /// Category (Kategorie) und ID ("Schlüssel") 
        /// </summary>
        /// <param name="idEmployee">Mitarbeiter-ID</param>
        /// <param name="category">Kategorie</param>
        /// <param name="id">Schlüssel</param>
        public void DeleteX(string idEmployee, string category, string id)
        {
            try
            {
                string sSQL;

                sSQL = "DELETE FROM " + Tablename;
                // For MS Access the employee id is put in double quotes, with embedded double
                // quotes doubled. Every other engine goes through SqlText.
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sSQL = sSQL + " WHERE IdEmployee=\"" + (idEmployee ?? "").Replace("\"", "\"\"") + "\" AND Category LIKE '" + SqlText(category) + "'";
          
                }
                else
                {
                    sSQL = sSQL + " WHERE IdEmployee='" + SqlText(idEmployee) + "' AND Category LIKE '" + SqlText(category) + "'";
                }
                sSQL = sSQL + " AND ID LIKE '" + SqlText(id) + "'";  

                Command.CommandText = sSQL;
                Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }


        #endregion


        #region "zufällige Table-Handler-Methoden"


        public string SqlWhere(string sourceIdEmployee, string sourceCategory, string sourceId)
        {
            // Empty or null arguments are left out. With all three empty the result is "" and
            // Query returns the whole table. Example: ("E1", "", "X") gives " WHERE
            // IdEmployee='E1' AND ID='X'".
            string q = "";

            // WHERE IdEmployee
            if (!string.IsNullOrEmpty(sourceIdEmployee))
            {
                q = " WHERE IdEmployee='" + SqlText(sourceIdEmployee) + "'";
            }

            // Category
            if (!string.IsNullOrEmpty(sourceCategory))
            {
                if (string.IsNullOrEmpty(q))
                {
                    q = " WHERE ";
                }
                else
                {
                    q = q + " AND ";
                }
                q = q + "Category='" + SqlText(sourceCategory) + "'";
            }

            // ID
            if (!string.IsNullOrEmpty(sourceId))
            {
                if (string.IsNullOrEmpty(q))
                {
                    q = " WHERE ";
                }
                else
                {
                    q = q + " AND ";
                }
                q = q + "ID='" + SqlText(sourceId) + "'";
            }
            return q;

        }

        /// <summary>
        /// Abfrage nach einer Kategorie, einer Id oder einem Mitarbeiter.
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable Query(string sourceIdEmployee, string sourceCategory, string sourceId, enuExHandling OnEx)
        {
            return Query(sourceIdEmployee, sourceCategory, sourceId, OnEx, "");
        }


        /// <summary>
        /// Abfrage nach einer Kategorie, einer Id oder einem Mitarbeiter.
        /// </summary>
        /// <param name="sourceIdEmployee">Mitarbeiter-ID</param>
        /// <param name="sourceCategory">Kategorie</param>
        /// <param name="sourceId">ID</param>
        /// <param name="OnEx">Stellt ein, was geschehen soll, wenn es bei der Abfrage zu einem Fehler kommt</param>
        /// <param name="sort">Sortierung</param>
        /// <returns>DataTable</returns>
        public DataTable Query(string sourceIdEmployee, string sourceCategory, string sourceId, enuExHandling OnEx, string sort)
        {
            DataSet dataSet;
            IDataAdapter dataAdapter;
            string sSQL;


            try
            {
                // sort is appended as it is, so it must carry its own leading space and ORDER BY.
                sSQL = "SELECT * FROM " + Tablename + SqlWhere(sourceIdEmployee, sourceCategory, sourceId) + sort;
             
                dataSet = new System.Data.DataSet(Tablename);
                dataAdapter = SDDBConnection.GetAdapter(_conDb, this.Transaction, sSQL);
                dataAdapter.Fill(dataSet);

                return dataSet.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                // Returns null, not an empty table, when onEx does not rethrow.
                return null;
            }
        }


        /// <summary>
        /// Prüfung berechtigt
        /// </summary>
        /// <returns>True wenn alle Prüfungen ok sind</returns>
        public bool IsAllowed(string idEmployee, string category, string id)
        {
            bool rc = false;
            IDataReader reader = null;

            try
            {
                string sSql = "";
                if (mDatabaseType == DataHandler.SupportedDatabases.MSAccess 
                    || mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer 
                    || mDatabaseType == DataHandler.SupportedDatabases.Excel)
                {
                    // ID and Check are bracket-quoted for MS Access, SQL Server and Excel, and
                    // backtick-quoted for the other engines.
                    sSql = "SELECT IdAuto,IdEmployee,Category,[ID],[Check] FROM " + Tablename + 
                        " WHERE IdEmployee='" + SqlText(idEmployee) + "' AND Category='" + SqlText(category) + "' AND ID='" +
                             SqlText(id) + "'";
                }
                else
                {
                    // Hochstrich wird bei der Check-Abfrage zum Problem, weil Check auch ein Abfragebefehl ist
                    sSql = "SELECT IdAuto,IdEmployee,Category,ID,`Check` FROM " + Tablename +
                        " WHERE IdEmployee='" + SqlText(idEmployee) + "' AND Category='" + SqlText(category) + "' AND ID='" +
                             SqlText(id) + "'";
                }

                Command.CommandText = sSql;
                reader = Command.ExecuteReader();

                if (reader == null)
                {
                    reader = Command.ExecuteReader();                      
                }

                // Only the first matching row is checked. With no row, rc stays false and access
                // is denied.
                if (reader.Read())
                {
                    // The stored Check value must equal the checksum of the row's own key fields,
                    // so a row changed outside Update is refused. A NULL Check fails the
                    // conversion and also ends up as false.
                    rc = IsAllowed(DataHandler.CString(reader["IdEmployee"]), DataHandler.CString(reader["Category"]),
                    DataHandler.CString(reader["ID"]), Convert.ToInt32(reader["Check"]));
                }

            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                CommandClear();
            }
            return rc;
        }


        public static bool IsAllowed(string idEmployee, string category, string id, int check)
        {
            // Prüfsummenberechnung um etwaige Manipulation mit der Datenbank zu verhindern.
            // Mit der Addition von "miPermissionConstant" ist gewährleistet,
            // das die Änderungen der Daten in der Datenbank auch ignoriert werden, 
            // wenn die Prüfsumme zufällig gleich kommt.

            int rc = (Routines.Crossfoot(idEmployee + category + id)) + miPermissionConstant;

            return (rc == check);
        }

        /// <summary>
        /// Liest anhand von Mitarbeiter-ID, Kategorie und ID die dazugehörigen Felder aus
        /// </summary>
        /// <param name="idEmployee">Mitarbeiter-ID</param>
        /// <param name="category">Kategorie</param>
        /// <param name="id">ID</param>
        /// <param name="onEx">Bei einem Fehler</param>
        /// <returns>Gibt true zurück wenn erfolgreich, ansonsten false</returns>
        public bool Read2(string idEmployee, string category, string id, enuExHandling onEx)
        {
            IDataReader dataReader = null;
            string sSQL;

            try
            {
                sSQL = "SELECT * FROM " + Tablename + " WHERE IdEmployee='" + SqlText(idEmployee) + "' AND Category='" +
                    SqlText(category) + "' AND ID='" + SqlText(id) + "'";
                

                Command.CommandText = sSQL;
                dataReader = Command.ExecuteReader();

                if (dataReader.Read())
                {
                    FillFieldArray(dataReader);
                    // Marks the handler as holding a record after a successful read.
                    mbIsNothing = false;

                    return true;
                }
                else
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                CommandClear();
            }
        }


        /// <summary>
        /// Speichern
        /// </summary>
        public override void Update()
        {
            // [12-Apr-2011] New implimentation
            Check = Routines.Crossfoot(DataHandler.CString(IdEmployee) + DataHandler.CString(Category)
                + DataHandler.CString(ID)) + miPermissionConstant;
            
            base.Update();
        }


        /// <summary>
        /// Maskiert einen Text für ein SQL-Literal in Hochstrichen
        /// </summary>
        private string SqlText(string value)
        {
            if (value == null)
            {
                return null;
            }
            if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
            {
                value = value.Replace("\\", "\\\\");
            }
            return value.Replace("'", "''");
        }


        #endregion
    }
}
