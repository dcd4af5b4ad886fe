/*
 * Wraps tblError_Codes, whose rows are identified by ID, Grouping and ErrorType together, and
 * offers lookups on that triple. The FillListControl overloads fill in their missing arguments and
 * meet in the five-argument version, which loads one group and type and binds them to a control
 * through ScreenHandler. Read2 loads a single code into the field buffer, and DeleteAll removes a
 * whole group in one statement. Text values are quoted through SqlValue.Text, and the Grouping
 * column name through DataHandler.EscapeSqlField.
 */
using System;
using System.Data;
using ZallaFen;

namespace ZenlaVik.Tables
{
    public class Error_Codes: ZallaFen.TableHandlerDb
    {
        #region constructors

        /// <summary>
        /// Constructor für Fehlercodes ohne Transaction
        /// </summary>
        /// <param name="conDb"></param>
        public Error_Codes (IDbConnection conDb)	: base(conDb)
        {
			this.Init();
        }
        /// <summary>
        /// Constructor für Fehlercodes mit Transaction
        /// </summary>
        /// <param name="conDb"></param>
        /// <param name="transaction"></param>
        public Error_Codes(IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction) 
		{
			this.Init();
		}
		
		/// <summary>
		/// After the base Init binds the table, all three columns are flagged as primary key. The
		/// key is the combination, not ID alone, so the same ID may appear under several groups or
		/// types.
		/// </summary>
		private void Init()
		{

			this.Init ("tblError_Codes");

            int iIdx;
            iIdx = FieldIndex("ID");
            _arrFields[iIdx].PrimaryKey = true;
            iIdx = FieldIndex("Grouping");
            _arrFields[iIdx].PrimaryKey = true;
            iIdx = FieldIndex("ErrorType");
            _arrFields[iIdx].PrimaryKey = true;
		}
        #endregion
        #region fieldnames
        public object ID
        {
            get { return this.FieldValGet("ID"); }
            set { this.FieldValSet ("ID", value); }
        }

        public object Grouping
        {
            get { return this.FieldValGet("Grouping"); }
            set { this.FieldValSet("Grouping", value); }
        }

        public object ErrorType
        {
            get { return this.FieldValGet("ErrorType"); }
            set { this.FieldValSet("ErrorType", value); }
        }

        public object Description
        {
            get { return this.FieldValGet("Description"); }
            set { this.FieldValSet("Description", value); }
        }

        public object Details
        {
            get { return this.FieldValGet("Details"); }
            set { this.FieldValSet("Details", value); }
        }

        #endregion
        #region methods

        /// <summary>
        /// Full the destinct ListControl control with the requested datas from database
        /// Label for item is taken from 'Lettering'. The value is taken from the 
        /// field 'ID' of actual record.
        /// </summary>
        public void FillListControl(string Grouping, string ErrorType, System.Windows.Forms.Control ctlX)
        {
            // Sets useItemsAdd to false; the next overload in the chain then supplies a null
            // emptyItem.
            this.FillListControl (Grouping, ErrorType, ctlX, false);
        }

        public void FillListControl(string Grouping, string ErrorType, System.Windows.Forms.Control ctlX, string emptyItem)
        {
            this.FillListControl(Grouping, ErrorType, ctlX, emptyItem, false);
        }

        public void FillListControl(string Grouping, string ErrorType, System.Windows.Forms.Control ctlX, bool useItemsAdd)
        {
            // A null emptyItem is passed on to ListControlFill unchanged.
            FillListControl(Grouping, ErrorType, ctlX, null, useItemsAdd);
        }
        /// <summary>
        /// Fill the destinct ListControl control with the requested datas from database
        /// Label for item is taken from 'Lettering'. The value is taken from the 
        /// field 'ID' of actual record.
        /// </summary>
        public void FillListControl(string Grouping, string ErrorType, System.Windows.Forms.Control ctlX, string emptyItem, bool useItemsAdd)
        {
            try
            {
                String sSql;

                // Es werden die Fehlercodes geholt, die eine bestimmte Gruppe haben!

                sSql = "SELECT ID, Description, ";
                // Lettering joins ID and Description with " - ", so ID E07 with Description Disk
                // full gives "E07 - Disk full". A NULL description becomes an empty string, giving
                // "E07 - " rather than NULL. Each database family uses its own null function: IIF
                // for Access, ISNULL for SQL Server, and IFNULL inside CONCAT for the rest.
                if (this.mDatabaseType == DataHandler.SupportedDatabases.MSAccess)
                {
                    sSql = sSql + "ID + ' - ' + IIF(Description IS NULL, '', Description) AS Lettering";
                }
                else if ((this.mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer) ||
					(this.mDatabaseType == DataHandler.SupportedDatabases.SqlServerExpress))
                {
                    sSql = sSql + "ID + ' - ' + ISNULL(Description, '') AS Lettering";
                }
                else
                {
                    sSql = sSql + "CONCAT(ID, ' - ', IFNULL(Description, '')) AS Lettering";
                }
                // Grouping and ErrorType both filter by equality, and rows are sorted by ID
                // ascending before binding.
                sSql = sSql + " FROM " + this.Tablename + " WHERE " +
                    DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) + 
                    " = '" + SqlValue.Text(Grouping, this.mDatabaseType) + "' AND ErrorType = '" +
                    SqlValue.Text(ErrorType, this.mDatabaseType) + "' ORDER BY ID ASC";

                System.Data.DataSet ds = new DataSet(this.Tablename);
                // The adapter runs on the handler's connection and its current transaction, so the
                // read takes part in that transaction.
                IDataAdapter odaDataAdapter = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, sSql);
                odaDataAdapter.Fill(ds);

                // Lettering becomes the visible text of each item and ID its value.
                ZallaFen.ScreenHandler.ListControlFill(ctlX, ds.Tables[0], "Lettering", "ID", useItemsAdd, emptyItem);
            }
            catch (Exception ex)
            {
                // Errors are handed on in ThrowException mode, whichever overload was called.
                this._clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
        }

        /// <summary>
        /// Read one row from actual table according where clause made from primary keys
        /// and set the internal pointer to start of read data.
        /// The calling app must cancel any edit mode.
        /// </summary>
        /// <param name="onEx"(optional)>exception handling: default= enuExHandling.ThrowException</param>
        /// <returns>false if no record was found</returns>
        /// 
        public bool Read2(string Grouping, string sID, string ErrorType, 
            ZallaFen.ExHandler.enuExHandling onEx)
        {
            IDataReader dtrReader = null;
            try
            {
                String sSql;
                sSql = "";
                // Access and SQL Server limit the result to one row with TOP 1, MySql and MariaDB
                // with LIMIT 1. The WHERE clause names all three key columns.
                switch (this.mDatabaseType)
                {
                    case (ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer):
                    case (ZallaFen.DataHandler.SupportedDatabases.MSAccess):
                    case (ZallaFen.DataHandler.SupportedDatabases.SqlServerExpress):

                        sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE ID='" +
                            SqlValue.Text(sID, this.mDatabaseType) + "' AND " + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) +
							" = '" + SqlValue.Text(Grouping, this.mDatabaseType) + "' AND ErrorType ='" + SqlValue.Text(ErrorType, this.mDatabaseType) + "'";
                        break;
                    case (ZallaFen.DataHandler.SupportedDatabases.MySql):
                    case (ZallaFen.DataHandler.SupportedDatabases.MariaDB):

                        sSql = "SELECT * FROM " + Tablename + " WHERE ID='" + 
                            SqlValue.Text(sID, this.mDatabaseType) + "' AND " + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) +
							" = '" + SqlValue.Text(Grouping, this.mDatabaseType) + "' AND ErrorType ='" + SqlValue.Text(ErrorType, this.mDatabaseType) + "' LIMIT 1";
                        break;

                }
                this.Command.CommandText = sSql;

                dtrReader = this.Command.ExecuteReader();
                // On success the first row is copied into the field array that the accessors read.
                if (dtrReader.Read())
                {
                    this.FillFieldArray(dtrReader);
                    return true;
                }
                else
                {
                    // A missing row is reported with sID alone as the key text. If ThrowException
                    // raises, the catch below passes that on with onEx, so the caller's mode
                    // decides how a missing record is handled.
                    _clsExHandler.ThrowException (ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, sID);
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
                // Runs on every path, including the early returns, so the reader is released and
                // the shared Command is cleared before the next method reuses it.
                if (dtrReader != null)
                {
                    dtrReader.Close();
                    dtrReader.Dispose();
                }
                this.CommandClear();
            } 
        }    

        /// <summary>
        /// Delete all Error_Codes with given Group
        /// </summary>
        /// <param name="Grouping">Error Group</param>
        public void DeleteAll(String Grouping)
        {
            try
            {
                // Removes every code whose Grouping equals the given value, whatever its ID or
                // ErrorType; an unknown group deletes nothing.
                this.Command.CommandText = "DELETE FROM " + Tablename +
                    " WHERE " + DataHandler.EscapeSqlField("Grouping", this.mDatabaseType) + "='" + SqlValue.Text(Grouping, this.mDatabaseType) + "'";
                this.Command.ExecuteNonQuery();
                // Edit mode is reset because the buffered record may have been one of the removed
                // rows.
                this._iEditMode = ZallaFen.TableHandler.enuEditModes.EditModeNone;
            }
            catch (Exception ex)
            {
                // Errors go to the one-argument HandleException, without an explicit mode.
                _clsExHandler.HandleException(ex);
            }
            finally
            {
                this.CommandClear();
            }
        }

#endregion
   
    }   // end class Error_Codes
}       // end namespace
