using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using static ZallaFen.ExHandler;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Diese Klasse dient der Datenbank-Tabelle "tblEmployees_Setup". Dort können input
    /// und print-Parameter für die Mitarbeiter gesetzt und ausgelesen werden.
    /// <pre>   
    /// Historie:                    
    /// 06.12.2010   Initial
    /// 19.01.2011   Zu den Methoden "SetContent" und "GetContent" je einen "SID"-Parameter ergänzt 
    /// 07.02.2011   Feld "IdEmployee" statt "SID" (Rückwärts-Kompatibilität -Umstellung auf VS2010-Konvertierung-)                
    ///              
    /// </pre>                
    /// </summary>
    public class Employees_Setup : TableHandlerDb
    {
        public Employees_Setup(IDbConnection conDb) : base(conDb)
        {
            Init();
        }

        public Employees_Setup(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
        {
            Init();
        }


        private void Init()
        {
            Init("tblEmployees_Setup");
        }


        #region "Felder"


        public object IdAuto { get { return FieldValGet("IdAuto"); } }
        public object IdEmployee { get { return FieldValGet("IdEmployee"); } set { FieldValSet("IdEmployee", value); } }
        public object Parameter { get { return FieldValGet("Parameter"); } set { FieldValSet("Parameter", value); } }
        public object Content { get { return FieldValGet("Content"); } set { FieldValSet("Content", value); } }

        #endregion
        #region "Weitere Methoden"


        /// <summary>
        /// Setzt ein Parameterwert für einen Parameter
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="content"></param>
        /// <param name="idEmployee"></param>
        public void SetContent(string idEmployee, string parameter, string content)
        {
            try
            {
                // Works as an upsert: an existing (idEmployee, parameter) row is edited, and a
                // missing one is added. Not-found is ignored here, so it only selects the branch.
                if (Read2(idEmployee, parameter, enuExHandling.IgnoreException) == true)
                {
                    Edit();
                }
                else
                {
                    Add();
                }

                // Set after Edit or Add has chosen the target record, so the values always go into
                // it, and a new row gets its key fields too.
                this.IdEmployee = idEmployee;
                this.Parameter = parameter;
                this.Content = content;

                Update();
            }
            catch (Exception ex)
            {
                // Errors are passed on to the caller as exceptions.
                _clsExHandler.HandleException(ex, enuExHandling.ThrowException);
            }
        }


        /// <summary>
        /// Liest einen Parameterwert aus
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public string GetContent(string idEmployee, string parameter, string defVal)
        {
            try
            {
                if (Read2(idEmployee, parameter, enuExHandling.IgnoreException) == true)
                {
                    // Returns the stored content of the matching row. defVal is used only when no
                    // row matches or the read fails.
                    return DataHandler.CString(Content);
                }
                else
                {
                    return defVal;
                }


            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
                return defVal;
            }
        }


        /// <summary>
        /// Liest anhand von Mitarbeiter-ID und Parameter die dazugehörigen Felder aus
        /// </summary>
        /// <param name="idEmployee">Mitarbeiter-ID</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="onEx">Bei einem Fehler</param>
        /// <returns>Gibt true zurück wenn erfolgreich, ansonsten false</returns>
        public bool Read2(string idEmployee, string parameter, enuExHandling onEx)
        {
            IDataReader dataReader = null;
            string sSQL;

            try
            {
                // Only the first row matching employee and parameter is used.
                sSQL = "SELECT * FROM " + Tablename + " WHERE IdEmployee='" + SqlText(idEmployee) +
                        "' AND parameter='" + SqlText(parameter) + "'";


                Command.CommandText = sSQL;
                dataReader = Command.ExecuteReader();

                if (dataReader.Read())
                {
                    FillFieldArray(dataReader);
                    // Marks the handler as holding a record, so a following Edit or Update works
                    // on this row.
                    mbIsNothing = false;

                    return true;
                }
                else
                {
                    // Raised inside the try, so onEx decides whether the caller sees an exception
                    // or just false. SetContent and GetContent pass IgnoreException.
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
