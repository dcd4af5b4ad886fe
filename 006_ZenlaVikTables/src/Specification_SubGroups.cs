/*
 * Reads, adds, copies, deletes and lists rows of tblSpecification_SubGroups, whose key is book,
 * group and subgroup number. The book and group strings given to the constructor are stored as a
 * default key. Calls that take only a subgroup number or position number use that default.
 * Successful reads and the IdBook and GroupNumber setters update the stored pair. Delete first
 * removes the subgroup's rows in tblSpecification_PositionsDetails and tblSpecification_Positions
 * inside one transaction. The Positions property hands out one reused Specification_Positions
 * handler for the current record.
 */
using System;
using System.Windows.Forms;
using System.Data;
using ZallaFen;
using enuExHandling = ZallaFen.ExHandler.enuExHandling;
using enuMsgNoPs = ZallaFen.ExHandler.enuMsgNoPs;
using ZallaFen.DBConnection;
using ZenlaVik.Tables;

namespace ZenlaVik.Tables
{
	/// <summary>
	/// Handler für den Zugriff auf die Tabelle "tblSpecification_SubGroups"
	/// </summary>
	public class Specification_SubGroups:TableHandlerDb
    {
        #region Members

        /// <summary>
        /// Child handler created on the first Positions call and reused afterwards; it is only
        /// re-pointed, never rebuilt.
        /// </summary>
        private Specification_Positions mclsPositions;
        /// <summary>
        /// Default book and group key used by the overloads that take no book or group argument.
        /// </summary>
        string msIdBook = "";  // KEY
        string msIdGroup = ""; // KEY

        #endregion

        #region Construct./Destruct.

        /// <summary>
        /// Init runs before the key strings are stored, so nothing in Init may depend on them.
        /// </summary>
        public Specification_SubGroups(string IdBook, string IdGroup, IDbConnection conDb)
            : base(conDb)
		{
			Init();
            msIdBook = IdBook;
            msIdGroup = IdGroup;
        }

		public Specification_SubGroups(string IdBook, string IdGroup, IDbConnection conDb, IDbTransaction transaction)
            : base(conDb, transaction)
		{
			Init();
            msIdBook = IdBook;
            msIdGroup = IdGroup;
        }

        private void Init()
        {
            msMenuId = "mnuDatas_Specifications";

			// The base Init call must come first: it builds _arrFields, which the FieldIndex
			// lookups below index into.
			Init("tblSpecification_SubGroups");

			// Primärschlüssel setzen
			int iPos = FieldIndex("IdBook");
			// The three flags make a composite primary key; Copy uses them to tell key fields from
			// data fields.
			_arrFields[iPos].PrimaryKey = true;

            iPos = FieldIndex("GroupNumber");
            _arrFields[iPos].PrimaryKey = true;

            iPos = FieldIndex("SubGroupNumber");
			_arrFields[iPos].PrimaryKey = true;
        }

        #endregion

        #region Properties

        public Specification_Positions Positions
        {
            get
            {
                // Every call passes the stored book and group strings; later calls take the
                // subgroup number from the current record.
                if (mclsPositions == null)
                {
                    // On the first call the handler opens on the current connection and shares
                    // this object's transaction.
                    mclsPositions = new Specification_Positions(
                        msIdBook, msIdGroup, SubGroupNumber.ToString(), _conDb, Transaction);
                }
                else
                {
                    // The transaction is handed on again each time, because Delete can set or
                    // clear it between calls.
                    mclsPositions.Transaction = Transaction;
                    mclsPositions.IdBook = msIdBook;
                    mclsPositions.GroupNumber = msIdGroup;
                    mclsPositions.SubGroupNumber = SubGroupNumber;
                }
                return mclsPositions;
            }
        }

        public object IdBook
        {
            get { return FieldValGet("IdBook"); }
            set
            {
                FieldValSet("IdBook", value);
                // Keeps the default book key equal to the record field, so later Exists, Read and
                // Query calls target the same book.
                msIdBook = value.ToString();
            }
        }

        public object GroupNumber
        {
            get { return FieldValGet("GroupNumber"); }
            set
            {
                FieldValSet("GroupNumber", value);
                // Same as IdBook: keeps the default group key in step with the field.
                msIdGroup = value.ToString();
            }
        }

        public object SubGroupNumber
        {
            get { return FieldValGet("SubGroupNumber"); }
            set { FieldValSet("SubGroupNumber", value); }
        }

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

        public object Version
        {
            get { return FieldValGet("Version"); }
            set { FieldValSet("Version", value); }
        }

        public object Description
        {
            get { return FieldValGet("Description"); }
            set { FieldValSet("Description", value); }
        }

        public object Comment
        {
            get { return FieldValGet("Comment"); }
            set { FieldValSet("Comment", value); }
        }

        public object MainGroupNumber
        {
            get { return FieldValGet("MainGroupNumber"); }
            set { FieldValSet("MainGroupNumber", value); }
        }

        public object UpperGroupNumber
        {
            get { return FieldValGet("UpperGroupNumber"); }
            set { FieldValSet("UpperGroupNumber", value); }
        }

        public object PosNr
        {
            get { return FieldValGet("PosNr"); }
            set { FieldValSet("PosNr", value); }
        }


  #endregion

        #region CRUD
        /// <summary>
        /// The parameterless Add passes an empty id, which skips the id check and the duplicate
        /// test below.
        /// </summary>
        public override void Add()
        {
            Add("");
        }


		/// <summary>
		/// Datensatz hinzufügen
		/// </summary>
        public void Add(string id)
		{
            // Checked before any database access, so a user without this right gets neither a
            // check nor a new record.
            CheckPermission("MENU_A1");

            // An empty id skips validation and the duplicate lookup, and SubGroupNumber is later
            // set to "".
            if (id != "")
            {
                CheckId(id, enuExHandling.ThrowException);
                // The duplicate test uses the stored book and group, so "5" collides only with
                // subgroup 5 of the same book and group.
                if (Exists(id, enuExHandling.ThrowException))
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordAlreadyExists, id);
                }
            }
            
            // The record is opened first, and the key fields are written afterwards so that they
            // land in the new record.
            base.Add();

            // Primärschlüssel schreiben
            FieldValSet("IdBook", msIdBook);
            FieldValSet("GroupNumber", msIdGroup);
            this.SubGroupNumber = id;
		}

        public bool CheckId(object id, enuExHandling onEx)
        {
            bool bReturn = false;
            try
            {
                // The value is checked as a string against the bounds 1 and 30. Any failure is
                // thrown here and then handled by the caller's onEx mode.
                DataHandler.CheckValue(id, DataTypes.enuPeldaTix.TypeString, 1, 30, enuExHandling.ThrowException, "SubGroupNumber");
                bReturn = true;
                return bReturn;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return bReturn;
            }
        }

        public void Copy(string newID)
        {
            try
            {
                CheckPermission("MENU_A1");
                // The copy shares this connection and transaction, and keeps the same book and
                // group; only the subgroup number changes.
                Specification_SubGroups clsTmp = new Specification_SubGroups(msIdBook, msIdGroup, Connection, Transaction);
                // Add runs the id check and duplicate test, so an existing newID ends the copy
                // through the catch block.
                clsTmp.Add(newID);
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Key fields are skipped so that the copy keeps the keys written by Add and
                    // does not take this record's keys.
                    if (!_arrFields[i].PrimaryKey)
                        clsTmp.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                }
                clsTmp.Update();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }
        }

		public override void Edit()
		{
            CheckPermission("MENU_A2");
			base.Edit();
		}

		/// <summary>
		/// Datensatz löschen. Untergeordnete Positionen werden mitgelöscht.
		/// </summary>
		/// <param name="dialog">true= Dialog soll angezeigt werden</param>
		/// <returns>true=gelöscht</returns>
		public override bool Delete(bool dialog)
		{
            CheckPermission("MENU_A3");

            bool bEigTransaction = false;
			// The DialogResult starts at 0 and is only set by the dialog or by the forced Yes.
			DialogResult		rc=0;

			try
			{
				
				if (dialog) rc=_clsExHandler.DlgDeleteRecord(PrimaryKeyValue);
									else rc=DialogResult.Yes;

				if (rc==DialogResult.Yes)
				{
					// Transaktion starten
					if (Transaction==null)
					{
						Transaction = _conDb.BeginTransaction();
						bEigTransaction=true;
					}
					// einfaches SQL-Kommando ohne Verwendung der Hilfsklassen,
					// da die alten auf den vorhandenen Transaktionen basieren
                    string sql = "Delete From tblSpecification_PositionsDetails Where IdBook='" + SqlText(IdBook.ToString()) + "'" +
                        " AND GroupNumber='" + SqlText(GroupNumber.ToString()) + "'" +
                                    " AND SubGroupNumber='" + SqlText(SubGroupNumber.ToString()) + "'";
					Command.CommandText =sql;                                            
					Command.ExecuteNonQuery();

                    sql = "Delete From tblSpecification_Positions Where IdBook='" + SqlText(IdBook.ToString()) + "'" +
                    " AND GroupNumber='" + SqlText(GroupNumber.ToString()) + "'" +
                        " AND SubGroupNumber='" + SqlText(SubGroupNumber.ToString()) + "'";

                    Command.CommandText = sql;
                    Command.ExecuteNonQuery();

                    sql = "Delete From tblSpecification_SubGroups Where IdBook='" + SqlText(IdBook.ToString()) + "'" +
                    " AND GroupNumber='" + SqlText(GroupNumber.ToString()) + "'" +
                                    " AND SubGroupNumber='" + SqlText(SubGroupNumber.ToString()) + "'";

					Command.CommandText = sql;
					Command.ExecuteNonQuery();

					// The commit happens only on a self-started transaction; under a caller's
					// transaction the three deletes stay uncommitted here.
					if (bEigTransaction)
					{
						Transaction.Commit();
					}
					// The pending edit is dropped and the object is marked empty, because its
					// record no longer exists.
					CancelUpdate();
					IsNothing = true;
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				// Only a self-started transaction is rolled back; a caller's transaction is left
				// to the caller.
				if (bEigTransaction)
				{
					Transaction.Rollback();
				}
				_clsExHandler.HandleException(ex,enuExHandling.ShowErrorMessage);
				return false;
			}
			finally
			{
				CommandClear();
				if (bEigTransaction)
				{
					// The cleared transaction is only one this method started, so later calls do
					// not reuse a finished transaction.
					Transaction=null;
				}
			}
		}

		public override bool Exists(string SubGroupNumber, enuExHandling OnEx)
		{
			// Uses the stored book and group defaults, so the result depends on the last read or
			// key setter.
			return Exists(msIdBook, msIdGroup, SubGroupNumber, OnEx);
		}

        public bool Exists(string IdBook, string IdGroup, string SubGroupNumber, enuExHandling OnEx)
        {
            bool bReturn = false;
            try
            {
                string sql = "SELECT Count(*) FROM " + Tablename + " WHERE IdBook='" + SqlText(IdBook) + "' " +
                    "AND GroupNumber='" + SqlText(IdGroup) + "' " +
                    "AND SubGroupNumber='" + SqlText(SubGroupNumber) + "'";

                Command.CommandText = sql;
                // Count(*) above 0 means the key exists; for example, a count of 1 gives true.
                if (Convert.ToInt32(Command.ExecuteScalar()) != 0)
                {
                    bReturn = true;
                }
            }
            catch (Exception ex)
            {
                // Any database error shows a message and leaves the result false.
                _clsExHandler.HandleException(ex, enuExHandling.ShowErrorMessage);
            }
            finally
            {
                CommandClear();
            }
            return bReturn;
        }

		/// <summary>
		/// Datensatz lesen
		/// </summary>
        public override bool Read(string sIdSubGroup, enuExHandling iOnEx)
        {
            // Only the subgroup number is given; book and group come from the stored defaults.
            return Read(msIdBook, msIdGroup, sIdSubGroup, iOnEx);
        }

		public bool Read(string sIdBook, string sIdGroup, string sIdSubGroup, enuExHandling onEx)
		{
            IDataReader idr = null;
            string sSQL;
			try
			{
                sSQL = "";
                // Access and SQL Server cut the result with TOP 1, while MySQL and MariaDB use
                // LIMIT 1.
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess: 
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MsSqlOledb:
                        sSQL = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdBook='" + SqlText(sIdBook) + "' AND GroupNumber = '" + SqlText(sIdGroup) + "' AND SubGroupNumber = '" + SqlText(sIdSubGroup) + "'"; 
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSQL = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlText(sIdBook) + "' AND GroupNumber = '" + SqlText(sIdGroup) + "' AND SubGroupNumber = '" + SqlText(sIdSubGroup) + "' LIMIT 1"; 
                        break;
                }
				Command.CommandText=sSQL;
				idr=Command.ExecuteReader();

				if(idr.Read())
				{
                    // The stored defaults are updated only after a row was found, so a failed read
                    // leaves the previous key in place.
                    FillFieldArray(idr);
                    msIdBook = sIdBook;
                    msIdGroup = sIdGroup;
					return true;
				}
				else
				{
					// A missing row is raised as an exception with the key joined by " - ", and
					// the catch below handles it per onEx.
					_clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, sIdBook + " - " + sIdGroup + " - " + sIdSubGroup);
					return false;
				}
			}
			catch(Exception ex) 
			{
				_clsExHandler.HandleException(ex,onEx);
				return false;
			}
			finally
			{
                if (idr != null)
                {
                    // The reader is closed in finally, so the shared Command is free again after
                    // success, miss or error.
                    idr.Close();
                    idr.Dispose();
                }
				CommandClear();
			}
		}

        /// <summary>
        /// Finds the subgroup through its PosNr column, using the stored book and group.
        /// </summary>
        public bool Read2(string sPosNr, enuExHandling iOnEx)
        {
            return Read2(msIdBook, msIdGroup, sPosNr, iOnEx);
        }

        /// <summary>
        /// Same flow as Read, but the lookup uses PosNr within a book and group instead of the
        /// subgroup number.
        /// </summary>
        public bool Read2(string sIdBook, string sIdGroup, string sPosNr, enuExHandling onEx)
        {
            IDataReader idr = null;
            string sSQL;
            try
            {
                sSQL = "";
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MsSqlOledb:
                        sSQL = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdBook='" + SqlText(sIdBook) + "' AND GroupNumber = '" + SqlText(sIdGroup) + "' AND PosNr = '" + SqlText(sPosNr) + "'";
                        break;
                    case DataHandler.SupportedDatabases.MySql:
                    case DataHandler.SupportedDatabases.MariaDB:
                        sSQL = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlText(sIdBook) + "' AND GroupNumber = '" + SqlText(sIdGroup) + "' AND PosNr = '" + SqlText(sPosNr) + "' LIMIT 1";
                        break;
                }
                Command.CommandText = sSQL;
                idr = Command.ExecuteReader();

                if (idr.Read())
                {
                    FillFieldArray(idr);
                    msIdBook = sIdBook;
                    msIdGroup = sIdGroup;
                    return true;
                }
                else
                {
                    _clsExHandler.ThrowException(enuMsgNoPs.RecordNotFound, sIdBook + " - " + sIdGroup + " - " + sPosNr);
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
                if (idr != null)
                {
                    idr.Close();
                    idr.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Wert für die Verwendung in einem SQL-Textliteral maskieren
        /// </summary>
        private string SqlText(string value)
        {
            // A null value becomes an empty literal, so the query compares against ''.
            if (value == null) return "";
            if (mDatabaseType == DataHandler.SupportedDatabases.MySql || mDatabaseType == DataHandler.SupportedDatabases.MariaDB)
                value = value.Replace("\\", "\\\\");
            // Single quotes are doubled for every database type, so O'Brien becomes O''Brien
            // inside the quoted literal.
            return value.Replace("'", "''");
        }


        #endregion

        #region Liste füllen

        public void FillListControl(Control ctlX)
        {
            // The short overloads fill in the stored defaults or null and pass on to the
            // five-argument version.
            FillListControl(ctlX, msIdBook, msIdGroup, null);
        }
        public void FillListControl(Control ctlX, string sIdGroup)
        {
            FillListControl(ctlX, msIdBook, sIdGroup, null);
        }
        public void FillListControl(Control ctlX, string sIdBook, string sIdGroup)
		{
            FillListControl(ctlX, sIdBook, sIdGroup, null);
        }
        public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string emptyItem)
        {
            FillListControl(ctlX, sIdBook, sIdGroup, emptyItem, false);
        }
        public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, bool useItemsAdd)
        {
            FillListControl(ctlX, sIdBook, sIdGroup, null, useItemsAdd);
        }

        /// <summary>
		/// Control mit Datensätzen füllen
		/// </summary>
		public void FillListControl(Control ctlX, string sIdBook, string sIdGroup, string emptyItem, bool useItemsAdd)
		{
			try
			{
                string sSql = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlText(sIdBook) + "'";
                // A null or empty group drops the group filter, so the control lists every
                // subgroup of the book.
                if (sIdGroup != null && sIdGroup != "")
                    sSql = sSql + " AND GroupNumber='" + SqlText(sIdGroup) + "'";

				DataSet dsSage = new DataSet(Tablename);
				IDataAdapter adSage = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
				adSage.Fill(dsSage);
								
                // DescriptionLine1 is shown, and SubGroupNumber is used as each item's value.
                ScreenHandler.ListControlFill(ctlX, dsSage.Tables[0], "DescriptionLine1", "SubGroupNumber", useItemsAdd, emptyItem);
			}
			catch (Exception ex)
			{
				// Errors are ignored, so on failure the control is left as it was.
				_clsExHandler.HandleException(ex, enuExHandling.IgnoreException);
			}
		}

		#endregion

        #region Query

        public DataTable Query(enuExHandling OnEx)
        {
            return Query(msIdBook, msIdGroup, OnEx);
        }

        public DataTable Query(string sIdGroup, enuExHandling OnEx)
        {
            return Query(msIdBook, sIdGroup, OnEx);
        }

        public DataTable Query(string sIdBook, string sIdGroup, enuExHandling OnEx)
        {
            string sSql;
            DataSet dsTmp;
            IDataAdapter adTmp;
            try
            {
                // The group filter is always applied, so an empty group matches only rows whose
                // GroupNumber is empty.
                sSql = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlText(sIdBook) + "' AND GroupNumber='" + SqlText(sIdGroup) + "'";
                dsTmp = new DataSet(Tablename);
                adTmp = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                adTmp.Fill(dsTmp);
                return dsTmp.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                // On error the caller gets null instead of an empty table.
                return null;
            }
        }

        #endregion
    }
}
