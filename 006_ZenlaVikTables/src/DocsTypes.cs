/*
 * Reads document types from tblDocs_Types and supplies them as DataTables or as filled list
 * controls. GetVisibleDocTypes and GetDocSpecifications run one query each, copy the result out of
 * a temporary DataSet, and can rename the two columns for data binding. The FillListControl
 * variants choose different sets of type IDs and all bind DocText as the display text and ID as
 * the value. Read2 loads a row by its text, and Exists checks an ID by counting rows. Failures go
 * to the shared exception handler.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen.DBConnection;


namespace ZenlaVik.Tables
{
	public class DocsTypes : ZallaFen.TableHandlerDb
    {
        public DocsTypes(IDbConnection conDb) :
            base(conDb)
		{
			Init();
		}

        public DocsTypes(IDbConnection conDb, IDbTransaction transaction) :
            base(conDb, transaction)
        {
            Init();
        }

        private void Init()
		{
			Init("tblDocs_Types");
        }

        public DataTable GetVisibleDocTypes()
        {
            return GetVisibleDocTypes("", "");
        }

        public DataTable GetVisibleDocTypes(string sValueMember, string sDisplayMember)
        {
            DataTable dtX = null;

            try
            {
                string qry = "";
                // If either alias is missing, both columns keep their names, ID and DocText;
                // aliases are used only when both are given.
                if (String.IsNullOrEmpty(sValueMember) || String.IsNullOrEmpty(sDisplayMember))
                {
                    // Only types whose ShowInDocsIds flag is true are returned, with the true
                    // literal written for the current database by CSqlBool.
                    qry = "SELECT ID, DocText FROM " + Tablename + " WHERE ShowInDocsIds=" + ZallaFen.DataHandler.CSqlBool(true, mDatabaseType) + " ORDER BY ID ASC";
                }
                else
                {
                    qry = "SELECT ID AS " + sValueMember + ", DocText AS " + sDisplayMember + " FROM " + Tablename + " WHERE ShowInDocsIds=" + ZallaFen.DataHandler.CSqlBool(true, mDatabaseType) + " ORDER BY ID ASC";
                }

                DataSet ds = new DataSet(Tablename);
                IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, this.Transaction, qry);
                da.Fill(ds);

                // The table is copied before the DataSet is disposed, so the caller gets a table
                // that does not depend on it; dtX stays null if the query fails and the handler
                // returns.
                dtX = ds.Tables[0].Copy();

                ds.Dispose();
            }

            catch (Exception e)
            {
                _clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }

            return dtX;
        }

        public DataTable GetDocSpecifications()
        {
            return GetDocSpecifications("", "");
        }

        public DataTable GetDocSpecifications(string sValueMember, string sDisplayMember)
        {
            DataTable dtX = null;

            try
            {
                string qry = "";
                // Same alias rule and copy pattern as GetVisibleDocTypes, but it reads
                // tblDocs_Specifications without any visibility filter.
                if (String.IsNullOrEmpty(sValueMember) || String.IsNullOrEmpty(sDisplayMember))
                {
                    qry = "SELECT ID, Description FROM tblDocs_Specifications ORDER BY ID ASC";
                }
                else
                {
                    qry = "SELECT ID AS " + sValueMember + ", Description AS " + sDisplayMember + " FROM tblDocs_Specifications ORDER BY ID ASC";
                }

                DataSet ds = new DataSet(Tablename);
                IDataAdapter da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(_conDb, this.Transaction, qry);
                da.Fill(ds);

                dtX = ds.Tables[0].Copy();

                ds.Dispose();
            }

            catch (Exception e)
            {
                _clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }

            return dtX;
        }

        public void FillListControl(Control ctlX, string emptyItem)
        {
            try
            {
                // Uses the overload without aliases, so the DocText and ID names passed to the
                // binder match the columns returned.
                ZallaFen.ScreenHandler.ListControlFill(ctlX, GetVisibleDocTypes(), "DocText", "ID", false, emptyItem);
            }

            catch (Exception e)
            {
                _clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }

        public void FillListControl2(Control ctlX, string emptyItem)
        {
            try
            {
                // Takes IDs from 1 to 59 except 40 and 55; 0 and 60 are left out.
                DataTable dtX = this.DataTable("ID, DocText", "ID > 0 AND ID < 60 AND ID <> 40 AND ID <> 55", "ID ASC");
                ZallaFen.ScreenHandler.ListControlFill(ctlX, dtX, "DocText", "ID", false, emptyItem);
            }

            catch (Exception e)
            {
                _clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }
        
        public void FillListControl3(Control ctlX, string emptyItem)
        {
            try
            {
                // Lists every type except the eight IDs named, in ascending order.
                DataTable dtX = this.DataTable("ID, DocText", "ID NOT IN (0, 23, 40, 55, 70, 80, 82, 83)", "ID ASC");
                ZallaFen.ScreenHandler.ListControlFill(ctlX, dtX, "DocText", "ID", false, emptyItem);
            }

            catch (Exception e)
            {
                _clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }

        public void FillListControlTemplates(Control ctlX, string emptyItem)
        {
            try
            {
                // Limited to exactly the three IDs listed.
                DataTable dtX = this.DataTable("ID, DocText", "ID IN (85, 86, 87)", "ID ASC");
                ZallaFen.ScreenHandler.ListControlFill(ctlX, dtX, "DocText", "ID", false, emptyItem);
            }

            catch (Exception e)
            {
                _clsExHandler.HandleException(e, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so the text fits inside a SQL string literal, for example
            // O'Neil becomes O''Neil; null gives an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }
        
        /// <summary>
        /// read a record with the given doc text
        /// </summary>
        /// <param name="DocText"></param>
        /// <param name="onEx">wie wird mit einem Fehler umgegangen</param>
        /// <returns></returns>
        public bool Read2(string DocText, ZallaFen.ExHandler.enuExHandling onEx)
        {
            IDataReader dReader = null;
            string sSQL;

            try
            {
                sSQL = "";

                // Only the first match is loaded when several rows share the same DocText.
                switch (mDatabaseType)
                {
                    case ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case ZallaFen.DataHandler.SupportedDatabases.SqlServerExpress:
                    case ZallaFen.DataHandler.SupportedDatabases.SqlAzure:
                        sSQL = "SELECT TOP 1 * FROM " + Tablename +
                            " WHERE DocText='" + SqlText(DocText) + "'";
                        break;
                    case ZallaFen.DataHandler.SupportedDatabases.MySql:
                    case ZallaFen.DataHandler.SupportedDatabases.MariaDB:
                        sSQL = "SELECT * FROM " + Tablename +
                            " WHERE DocText='" + SqlText(DocText) + "' LIMIT 1";
                        break;
                }

                Command.CommandText = sSQL;

                dReader = Command.ExecuteReader();

                if (dReader.Read())
                {
                    FillFieldArray(dReader);

                    return true;
                }
                else
                {
                    // A missing text is reported as RecordNotFound with the text itself and then
                    // handled per onEx.
                    _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, DocText);

                    return false;
                }
            }
            catch (Exception e)
            {
                _clsExHandler.HandleException(e, onEx);

                return false;
            }
            finally
            {
                if (dReader != null)
                {
                    dReader.Close();
                    dReader.Dispose();
                }

                CommandClear();
            }
        }

        

        public bool Exists(object idDocType, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            bool fExists = false;

            try
            {
                // The id is checked as a 32-bit integer before it is placed into the SQL; a failed
                // check goes to the catch and returns false.
                ZallaFen.DataHandler.CheckValue(idDocType, ZallaFen.DataTypes.enuPeldaTix.TypeInt32, 0, "", ZallaFen.ExHandler.enuExHandling.ThrowException);

                Command.CommandText = "SELECT COUNT(*) FROM " + Tablename + " WHERE ID=" + idDocType;

                int iNum = Convert.ToInt32(Command.ExecuteScalar());

                // No matching row raises RecordNotFound with the id and table name, so the result
                // is true only when at least one row has that ID.
                if (iNum == 0)
                {
                    _clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, idDocType, Tablename);
                }
                else
                {
                    fExists = true;
                }
            }

            catch (Exception e)
            {
                _clsExHandler.HandleException(e, OnEx);
            }

            finally
            {
                CommandClear();
            }


            return fExists;
        }


        /// <summary>
        /// Maps the DocTextAccountancy column straight to and from the field array.
        /// </summary>
        public object DocTextAccountancy
        {
            get
            {
                return this.FieldValGet("DocTextAccountancy");
            }
            set
            {
                this.FieldValSet("DocTextAccountancy", value);
            }
        }

    }
}
