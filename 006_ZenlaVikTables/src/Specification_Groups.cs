using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using static ZallaFen.DataTypes;
using ZallaFen.DBConnection;


namespace ZenlaVik.Tables
{
    /// <summary>
    /// Handler for tblSpecification_Groups, keyed by the pair IdBook plus GroupNumber. msIdBook
    /// holds the book part, so single-key calls such as Read, Exists and Add work within one book.
    /// </summary>
    public class Specification_Groups : ZallaFen.TableHandlerDb
    {
        private String msIdBook = "";

        /// <summary>
        /// This is the class constructor
        /// Determines the Tablename and Fieldarray
        /// </summary>
        public Specification_Groups(System.String IdBook, System.Data.IDbConnection conDb) : base(conDb)
        {
            // Initialisieren
            this.Init();
            msIdBook = IdBook;

        }

        public Specification_Groups(System.String IdBook, System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction) : base(conDb, transaction)
        {
            // Initialisieren
            this.Init();
            msIdBook = IdBook;
        }

        private void Init()
        {
            msMenuId = "mnuDatas_Specifications";

            // Tabellenname
            this.Init("tblSpecification_Groups");

            // Set the Primarykey-property for PK-Fields!!!
            int i = this.FieldIndex("IdBook");
            // Both key fields are flagged, so Copy keeps the new book and group number and does
            // not copy them from the source.
            _arrFields[i].PrimaryKey = true;

            i = this.FieldIndex("GroupNumber");
            _arrFields[i].PrimaryKey = true;
        }


        private Specification_SubGroups mclsSubGroups;
        public Specification_SubGroups SubGroups
        {
            get
            {
                if (mclsSubGroups == null)
                {
                    // The book comes from msIdBook, not from the IdBook field, because the field
                    // may be empty before the first Read.
                    mclsSubGroups = new Specification_SubGroups(this.msIdBook, this.GroupNumber.ToString(), base._conDb, this.Transaction);
                }
                else
                {
                    mclsSubGroups.Transaction = this.Transaction;
                    // Later gets pass on the stored book and the current group and transaction,
                    // so the cached handler follows the current group.
                    mclsSubGroups.IdBook = this.msIdBook;
                    mclsSubGroups.GroupNumber = this.GroupNumber;
                }
                return mclsSubGroups;
            }
        }


        public Object IdBook  // IdBook char(50)
        {
            get
            {
                return this.FieldValGet("IdBook");
            }
            set
            {
                FieldValSet("IdBook", value);
                // This keeps msIdBook equal to the field. A null value throws here.
                msIdBook = value.ToString();
            }
        }
        public Object GroupNumber  // GroupNumber char(30)
        {
            get
            {
                return this.FieldValGet("GroupNumber");
            }
            set
            {
                FieldValSet("GroupNumber", value);
            }
        }
        public Object DescriptionLine1  // DescriptionLine1 char(255)
        {
            get
            {
                return this.FieldValGet("DescriptionLine1");
            }
            set
            {
                FieldValSet("DescriptionLine1", value);
            }
        }
        public Object DescriptionLine2  // DescriptionLine2 char(255)
        {
            get
            {
                return this.FieldValGet("DescriptionLine2");
            }
            set
            {
                FieldValSet("DescriptionLine2", value);
            }
        }
        public Object Version  // Version double
        {
            get
            {
                return this.FieldValGet("Version");
            }
            set
            {
                FieldValSet("Version", value);
            }
        }
        public Object Description  // Description NOTE
        {
            get
            {
                return this.FieldValGet("Description");
            }
            set
            {
                FieldValSet("Description", value);
            }
        }
        public Object Comment  // Comment NOTE
        {
            get
            {
                return this.FieldValGet("Comment");
            }
            set
            {
                FieldValSet("Comment", value);
            }
        }
        public Object MainGroupNumber    // MainGroupNumber char(50)
        {
            get
            {
                return this.FieldValGet("MainGroupNumber");
            }
            set
            {
                FieldValSet("MainGroupNumber", value);
            }
        }
        public Object UpperGroupNumber    // UpperGroupNumber char(50)
        {
            get
            {
                return this.FieldValGet("UpperGroupNumber");
            }
            set
            {
                FieldValSet("UpperGroupNumber", value);
            }
        }
        public Object PosNr    // PosNr char(50)
        {
            get
            {
                return this.FieldValGet("PosNr");
            }
            set
            {
                FieldValSet("PosNr", value);
            }
        }
        
        
        /// <summary>
        /// Clears all Fields and calls the BaseClass Function Add
        /// </summary>
        public override void Add()
        {
            // Add("") clears all fields and sets the book key from msIdBook.
            // GroupNumber stays empty.
            this.Add("");
        }

        /// <summary>
        /// Clears all Fields and calls the BaseClass Function Add
        /// and sets the PK-Parameter as PK
        /// </summary>
        /// <param name="id"></param>
        public void Add(String id)
        {
            // Check permission before action
            this.CheckPermission("MENU_A1");

            // PrimaryKey ungleich leer
            if (id != "")
            {
                // Checks for new ID/PK
                this.CheckId(id, ZallaFen.ExHandler.enuExHandling.ThrowException);

                // Ist Primarykey der Tabelle schon vorhanden?
                if (this.Exists(id, ZallaFen.ExHandler.enuExHandling.IgnoreException))
                {
                    // The duplicate check covers the pair msIdBook plus id, through the Exists
                    // override.
                    this._clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordAlreadyExists, id);
                }
            }

            // TableHandler.Add aufrufen
            base.Add();
            // Primärschlüssel setzen
            this.FieldValSet("IdBook", this.msIdBook);
            this.GroupNumber = id;
        }

        /// <summary>
        /// Checks for all mandatory fields as well as length of value and their data types
        /// </summary>
        /// <param name="id">Value NewID/Primarykey</param>
        /// <param name="onEx">Mode for Exception Handling</param>
        /// <returns></returns>
        public bool CheckId(
        object id,
        ZallaFen.ExHandler.enuExHandling onEx)
        {
            // Eingabeprüfungen für die angegebenen DB-Feldwerte.
            try
            {
                // GroupNumber must be a string of 1 to 30 characters, which matches its char(30)
                // column.
                ZallaFen.DataHandler.CheckValue(id, enuPeldaTix.TypeString, // <- Pass by Value
                    1, 30,
                    ZallaFen.ExHandler.enuExHandling.ThrowException, "GroupNumber");
                return true;
            }
            catch (Exception ex)
            {
                this._clsExHandler.HandleException(ex, onEx);
                return false;
            }
        }

        /// <summary>
        /// Copies All Fields but the PrimaryKey to a new Item with new PK NewID
        /// </summary>
        /// <param name="newID"></param>
        public void Copy(String newID)
        {
            try
            {
                this.CheckPermission("MENU_A1");

                // create new object to add the databinding
                Specification_Groups clsDataEx = new Specification_Groups(this.msIdBook, this.Connection, this.Transaction);
                // The copy goes into the same book, msIdBook, under the new group number.
                clsDataEx.Add(newID);

                // copy Value of Fields
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    if (!_arrFields[i].PrimaryKey)
                    {
                        clsDataEx.FieldValSet(_arrFields[i].Fieldname, _arrFields[i].Val);
                    }
                }
                clsDataEx.Update();
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }
        }

        /// <summary>
        /// This calls the Baseclass Edit Function
        /// and checks for the necessary edit permission
        /// </summary>
        public override void Edit()
        {
            // Check permission before action
            this.CheckPermission("MENU_A2");
            base.Edit();
        }


        
        /// <summary>
        /// Deletes Records from current Primarykey
        /// Warns before if dialog is True!!!
        /// </summary>
        /// <param name="dialog">enables and disables messagebox on delete</param>
        /// <returns>True, wenn Datensatz gelöscht wurde</returns>
        /// 
        public override bool Delete(Boolean dialog)
        {
            // Check permission before action
            this.CheckPermission("MENU_A3");

            // Variable definieren
            bool bCommit = false;

            try 
            { 
                DialogResult diaResult;
            // Dialog anzeigen?
                if (dialog)
                {
                    // wirklich löschen?
                    diaResult = _clsExHandler.DlgDeleteRecord(this.PrimaryKeyValue);
                }
                else
                {
                    diaResult = DialogResult.Yes;
                }

                if (diaResult == DialogResult.Yes)
                {
                    if (Transaction == null)
                    {
                        Transaction = _conDb.BeginTransaction();
                        bCommit = true;
                    }

                    // Sub-Objekte löschen
                    String sSql = "Delete From tblSpecification_PositionsDetails Where IdBook='" + SqlValue(this.IdBook.ToString()) + "' AND GroupNumber='" + SqlValue(this.GroupNumber.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    sSql = "Delete From tblSpecification_Positions Where IdBook='" + SqlValue(this.IdBook.ToString()) + "' AND GroupNumber='" + SqlValue(this.GroupNumber.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    sSql = "Delete From tblSpecification_SubGroups Where IdBook='" + SqlValue(this.IdBook.ToString()) + "' AND GroupNumber='" + SqlValue(this.GroupNumber.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    // objekt löschen
                    sSql = "Delete From tblSpecification_Groups Where IdBook='" + SqlValue(this.IdBook.ToString()) + "' AND GroupNumber='" + SqlValue(this.GroupNumber.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    if (bCommit) Transaction.Commit();

                    // Update and Read Canceln
                    this.CancelUpdate();

                    // Objektzustand isNothing
                    IsNothing = true;

                    return true;
                }

                return false;

            }
            catch(Exception ex)
            {
                if (bCommit) Transaction.Rollback();
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
                return false;
            }

            finally
            {
                CommandClear();
                if (bCommit) Transaction = null;
            }
        }

        /// <summary>
        /// Counts all records which have the same IdBook group.
        /// </summary>
        /// <param name="sIdBook"></param>
        /// <returns></returns>
        public int Count(String sIdBook)
        {
            try
            {
                String sSql = "SELECT COUNT(*) FROM " + Tablename + " WHERE IdBook='" + SqlValue(sIdBook) + "'";

                base.Command.CommandText = sSql;
                // A null or failed scalar gives 0 under Resume. A count of 0 can therefore also
                // mean the query failed.
                return ZallaFen.DataHandler.CInt(base.Command.ExecuteScalar());
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.IgnoreException);
                return 0;
            }
            finally
            {
                CommandClear();
            }
        }


        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// Needs IdBook set ( Ex:".IDBook=..." )
        /// </summary>
        /// <param name="ctlX">List-Control as Control</param>
        public void FillListControl(System.Windows.Forms.Control ctlX)
        {
            // This depends on msIdBook being set. An empty book matches no rows unless rows have
            // an empty IdBook.
            this.FillListControl(ctlX, msIdBook, null, (String)null);
        }

        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// </summary>
        /// <param name="ctlX"></param>
        /// <param name="sIdGroup"></param>
        public void FillListControl(System.Windows.Forms.Control ctlX, String sIdGroup)
        {
            this.FillListControl(ctlX, msIdBook, sIdGroup, (String)null);
        }

        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// </summary>
        /// <param name="ctlX"></param>
        /// <param name="sIdBook"></param>
        /// <param name="sIdGroup"></param>
        public void FillListControl(System.Windows.Forms.Control ctlX, String sIdBook, String sIdGroup)
        {
            this.FillListControl(ctlX, sIdBook, sIdGroup, (String)null);
        }
        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// Optionally declare a emptyitem mode in which an emptyitem will be added once
        /// </summary>
        /// <param name="ctlX"></param>
        /// <param name="sIdBook"></param>
        /// <param name="sIdGroup"></param>
        /// <param name="emptyItem"></param>
        public void FillListControl(System.Windows.Forms.Control ctlX, String sIdBook, String sIdGroup, String emptyItem)
        {
            this.FillListControl(ctlX, sIdBook, sIdGroup, emptyItem, false);
        }


        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// Uses parameter useItemsAdd for usage of .Add() method rather than .Fill()
        /// </summary>
        /// <param name="ctlX">List-Control as Control</param>
        /// <param name="sIdBook"></param>
        /// <param name="sIdGroup"></param>
        /// <param name="useItemsAdd">Fill with .Items.Add() instead of .Fill()</param>
        public void FillListControl(System.Windows.Forms.Control ctlX, String sIdBook, String sIdGroup, bool useItemsAdd)
        {
            this.FillListControl(ctlX, sIdBook, sIdGroup, null, useItemsAdd);
        }

        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// Uses parameter useItemsAdd for usage of .Add() method rather than .Fill()
        /// Optionally declare a emptyitem mode in which an emptyitem will be added once
        /// </summary>
        /// <param name="ctlX">List-Control as Control</param>
        /// <param name="sIdBook"></param>
        /// <param name="sIdGroup"></param>
        /// <param name="emptyItem"></param>
        /// <param name="useItemsAdd">Fill with .Items.Add() instead of .Fill()</param>
        public void FillListControl(System.Windows.Forms.Control ctlX, String sIdBook, String sIdGroup, String emptyItem, bool useItemsAdd)
        {
            try
            {
                // select for dataadapter
                String sSql = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlValue(sIdBook) + "'";
                // A null or empty group means every group of the book is listed. Otherwise only
                // the matching group is listed.
                if (sIdGroup != null && sIdGroup != "")
                {
                    sSql = sSql + " AND GroupNumber='" + SqlValue(sIdGroup) + "'";
                }
                DataSet ds = new DataSet(Tablename);
                IDataAdapter sda = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                sda.Fill(ds);

                // Datasource setzen und unsichtbare PK setzen
                ZallaFen.ScreenHandler.ListControlFill(ctlX, ds.Tables[0], "DescriptionLine1", "GroupNumber", useItemsAdd, emptyItem);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.IgnoreException);
                return;
            }
        }

        public DataTable Query(ZallaFen.ExHandler.enuExHandling OnEx)
        {
            return this.Query(msIdBook, OnEx);
        }
        public DataTable Query(String sIdBook, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            try
            {
                // select for dataadapter
                String sSql = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlValue(sIdBook) + "'";
                DataSet ds = new DataSet(Tablename);
                IDataAdapter sda = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                sda.Fill(ds);

                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, OnEx);
                // Returns null on failure when onEx lets execution continue, so callers must check
                // for null.
                return null;
            }
        }

        /// <summary>
        /// Checks if Record with Pk is set
        /// Override uses IdBook Value already set
        /// </summary>
        /// <param name="GroupNumber"></param>
        /// <returns></returns>
        public override bool Exists(String GroupNumber, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            // This override answers the base class's single-key question within the current book.
            return this.Exists(this.msIdBook, GroupNumber, OnEx);
        }

        /// <summary>
        /// Checks if Record with Pk is set
        /// </summary>
        /// <param name="IdBook"></param>
        /// <param name="GroupNumber"></param>
        /// <returns></returns>
        public bool Exists(String IdBook, String GroupNumber, ZallaFen.ExHandler.enuExHandling OnEx)
        {
            Boolean bTmp = false;

            // Variable definieren
            String sSql;

            try
            {
                // Sql definieren
                sSql = "SELECT Count(*) FROM " + Tablename + " WHERE IdBook='" + SqlValue(IdBook) + "' AND GroupNumber='" + SqlValue(GroupNumber) + "'";
                base.Command.CommandText = sSql;

                // Any non-zero count means the pair exists. Errors always stop, so the caller's
                // OnEx is not used here.
                if (Convert.ToInt32(base.Command.ExecuteScalar()) != 0) bTmp = true;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                CommandClear();
            }

            return bTmp;
        }


        /// <summary>
        /// Reads Data from DB and saves to this object
        /// </summary>
        /// <param name="sIdGroup">Primarykey</param>
        /// <param name="iOnEx">Mode for Exceptionhandling</param>
        /// <returns>True on success</returns>
        /// 
        public override bool Read(String sIdGroup, ZallaFen.ExHandler.enuExHandling iOnEx)
        {
            return this.Read(this.msIdBook, sIdGroup, iOnEx);
        }

        /// <summary>
        /// Reads Data from DB and saves to this object
        /// </summary>
        /// <param name="sIdBook">Primarykey</param>
        /// <param name="sIdGroup">Primarykey</param>
        /// <param name="onEx">Mode for Exceptionhandling</param>
        /// <returns>True on success</returns>
        /// 
        public bool Read(String sIdBook, String sIdGroup, ZallaFen.ExHandler.enuExHandling onEx)
        {
            // variable definieren
            IDataReader clsReader = null;

            try
            {
                // Command definieren
                String sSql = "";

                // The row limit uses TOP for MSSQL and Interbase and LIMIT for Firebird and MySQL.
                // Any other database type leaves sSql empty, so the command fails and is handled
                // by onEx.
                switch (mDatabaseType)
                {
                    case ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case ZallaFen.DataHandler.SupportedDatabases.MsSqlNativeClient:
                    case ZallaFen.DataHandler.SupportedDatabases.SqlServerExpress:
                        sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdBook='" + SqlValue(sIdBook) + "' AND GroupNumber = '" + SqlValue(sIdGroup) + "'";
                        break;
                    case ZallaFen.DataHandler.SupportedDatabases.MariaDB:
                    case ZallaFen.DataHandler.SupportedDatabases.MySql:
                        sSql = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlValue(sIdBook) + "' AND GroupNumber = '" + SqlValue(sIdGroup) + "' LIMIT 1";
                        break;
                }

                Command.CommandText = sSql;
                clsReader = Command.ExecuteReader();

                if (clsReader.Read() == true)
                {
                    // Feldertabelle aktualisieren
                    FillFieldArray(clsReader);
                    // After a successful read, the book given here becomes the current book for
                    // later single-key calls.
                    msIdBook = sIdBook;
                    return true;
                }
                else
                {
                    // No row means message msg101 with "book - group". onEx then decides whether
                    // this stops the caller or only returns false.
                    this._clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, sIdBook + " - " + sIdGroup);
                }

                return false;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }

            finally
            {
                if (clsReader != null)
                {
                    clsReader.Close();
                    clsReader.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Reads Data from DB PosNr and saves to this object
        /// Uses IdBook Value already set
        /// </summary>
        /// <param name="sPosNr">PosNr</param>
        /// <param name="onEx">Mode for Exceptionhandling</param>
        /// <returns>True on success</returns>
        /// 
        public bool Read2(String sPosNr, ZallaFen.ExHandler.enuExHandling onEx)
        {
            // variable definieren
            IDataReader clsReader = null;

            try
            {
                // Command definieren
                String sSql = "";

                // PosNr is not part of the key, so several rows may match. The limit takes the
                // first row the database returns.
                switch (mDatabaseType)
                {
                    case ZallaFen.DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case ZallaFen.DataHandler.SupportedDatabases.MsSqlNativeClient:
                    case ZallaFen.DataHandler.SupportedDatabases.SqlServerExpress:
                        sSql = "SELECT TOP 1 * FROM " + Tablename + " WHERE IdBook='" + SqlValue(this.msIdBook) + "' AND PosNr = '" + SqlValue(sPosNr) + "'";
                        break;
                    case ZallaFen.DataHandler.SupportedDatabases.MariaDB:
                    case ZallaFen.DataHandler.SupportedDatabases.MySql:
                        sSql = "SELECT * FROM " + Tablename + " WHERE IdBook='" + SqlValue(this.msIdBook) + "' AND PosNr = '" + SqlValue(sPosNr) + "' LIMIT 1";
                        break;
                }

                Command.CommandText = sSql;
                clsReader = Command.ExecuteReader();

                if (clsReader.Read() == true)
                {
                    // Feldertabelle aktualisieren
                    FillFieldArray(clsReader);

                    return true;
                }
                else
                {
                    // The book used by later calls is not changed here, because the read used
                    // msIdBook.
                    this._clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordNotFound, this.msIdBook + " - " + sPosNr);
                }

                return false;
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, onEx);
                return false;
            }

            finally
            {
                // The reader is closed before CommandClear, so the shared command is free for the
                // next statement.
                if (clsReader != null)
                {
                    clsReader.Close();
                    clsReader.Dispose();
                }
                CommandClear();
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a SQL string literal
        /// </summary>
        private static String SqlValue(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
