using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using static ZallaFen.DataTypes;
using ZallaFen.DBConnection;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Handler for one row of tblSpecification_Books, keyed by ID alone. Deleting a book also
    /// removes its groups, subgroups, positions and position details.
    /// </summary>
    public class Specification_Books : ZallaFen.TableHandlerDb
    {
        /// <summary>
        /// This is the class constructor
        /// Determines the Tablename and Fieldarray
        /// </summary>
        public Specification_Books(System.Data.IDbConnection conDb) : base(conDb)
        {
            // Initialisieren
            this.Init();
        }

        public Specification_Books(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction) : base(conDb, transaction)
        {
            // Initialisieren
            this.Init();
        }

        /// <summary>
        /// Every constructor runs this before use. The "ID" field must be flagged as primary key
        /// here, because Copy skips primary-key fields and the base class uses them for the key
        /// value.
        /// </summary>
        private void Init()
        {
            msMenuId = "mnuDatas_Specifications";

            // Tabellenname
            this.Init("tblSpecification_Books");

            // Set the Primarykey-property for PK-Fields!!!
            int i = this.FieldIndex("ID");
            _arrFields[i].PrimaryKey = true; 

        }

        private Specification_Groups mclsGroups;
        /// <summary>
        /// Returns one cached groups handler per book object. Each get passes on the current
        /// transaction and book ID, so after reading another book the handler points at that book.
        /// Keep the same instance across calls.
        /// </summary>
        public Specification_Groups Groups
        {
            get
            {
                if (mclsGroups == null)
                {
                    mclsGroups = new Specification_Groups(this.ID.ToString(), _conDb, this.Transaction);
                }
                else
                {
                    mclsGroups.Transaction = this.Transaction;
                    // Without this, the cached handler would still filter by the book that was
                    // current when it was first created.
                    mclsGroups.IdBook = this.ID;
                }
                return mclsGroups;
            }
        }


        public Object ID  // ID char(50)
        {
            get
            {
                return this.FieldValGet("ID");
            }
            set
            {
                FieldValSet("ID", value);
            }
        }
        public Object DescriptionLine1  // DescriptionLine1 char(50)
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
        public Object DescriptionLine2  // DescriptionLine2 char(50)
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
        public Object SpecificationID  // SpecificationID char(50)
        {
            get
            {
                return this.FieldValGet("SpecificationID");
            }
            set
            {
                FieldValSet("SpecificationID", value);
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
        public Object VersionDate  // VersionDate char(50)
        {
            get
            {
                return this.FieldValGet("VersionDate");
            }
            set
            {
                FieldValSet("VersionDate", value);
            }
        }
        public Object Identifier  // Identifier char(50)
        {
            get
            {
                return this.FieldValGet("Identifier");
            }
            set
            {
                FieldValSet("Identifier", value);
            }
        }

        
        /// <summary>
        /// Clears all Fields and calls the BaseClass Function Add
        /// </summary>
        public override void Add()
        {
            // An empty key skips the ID check and the duplicate check in Add(String), so the
            // record starts with an empty ID that must be set before saving.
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
                    // The duplicate check runs before base.Add so that a taken key stops the add
                    // before any fields are cleared.
                    this._clsExHandler.ThrowException(ZallaFen.ExHandler.enuMsgNoPs.RecordAlreadyExists, id);
                }
            }

            // TableHandler.Add aufrufen
            base.Add();
            // Primärschlüssel setzen
            this.ID = id;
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
                // The ID must be a string of 1 to 50 characters, which matches the char(50)
                // column. Errors inside the check always stop here, and the caller's onEx decides
                // what happens next.
                ZallaFen.DataHandler.CheckValue(id, enuPeldaTix.TypeString, // <- Pass by Value
                    1, 50,
                    ZallaFen.ExHandler.enuExHandling.ThrowException, "ID");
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
                // Copying counts as adding, so it needs the same permission as Add.
                this.CheckPermission("MENU_A1");

                // create new object to add the databinding
                Specification_Books clsDataEx = new Specification_Books(this.Connection, this.Transaction);
                // Add(newID) checks the permission, validates the new key and rejects a duplicate
                // before any field is copied.
                clsDataEx.Add(newID);

                // copy Value of Fields
                for (int i = 0; i < _arrFields.Length; i++)
                {
                    // Primary-key fields are skipped so the copy keeps newID and not the source
                    // ID.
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
                // The shared command is cleared even on failure, so the next statement on it
                // starts clean.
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

                // Any dialog answer other than Yes leaves the data untouched and returns false.
                if (diaResult == DialogResult.Yes)
                {
                    // If a caller supplied a transaction, the deletes join it and the caller
                    // commits. Only a transaction opened here is committed or rolled back here.
                    if (Transaction == null)
                    {
                        Transaction = _conDb.BeginTransaction();
                        bCommit = true;
                    }

                    // Sub-Objekte löschen
                    String sSql = "Delete From tblSpecification_PositionsDetails Where IdBook='" + SqlValue(this.ID.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    sSql = "Delete From tblSpecification_Positions Where IdBook='" + SqlValue(this.ID.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    sSql = "Delete From tblSpecification_SubGroups Where IdBook='" + SqlValue(this.ID.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    sSql = "Delete From tblSpecification_Groups Where IdBook='" + SqlValue(this.ID.ToString()) + "'";
                    base.Command.CommandText = sSql;
                    base.Command.ExecuteNonQuery();

                    // objekt löschen
                    base.Command.CommandText = this.SqlDelete;
                    base.Command.ExecuteNonQuery();

                    // The commit comes only after all five deletes succeed. A failure in any of
                    // them rolls back the whole set.
                    if (bCommit) Transaction.Commit();

                    // Update and Read Canceln
                    this.CancelUpdate();
                
                    // Objektzustand isNothing
                    IsNothing = true;

                    // The object is marked as deleted only after the commit, so a failed delete
                    // leaves the loaded record as it was.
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
                // The transaction is cleared only if it was opened here. A caller's transaction
                // stays attached.
                if (bCommit) Transaction = null;
            }
        }


        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// </summary>
        /// <param name="ctlX">List-Control as Control</param>
        public void FillListControl(System.Windows.Forms.Control ctlX)
        {
            this.FillListControl(ctlX, (String)null);
        }

        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// Optionally declare a emptyitem mode in which an emptyitem will be added once
        /// </summary>
        /// <param name="ctlX"></param>
        /// <param name="emptyItem"></param>
        public void FillListControl(System.Windows.Forms.Control ctlX, String emptyItem)
        {
            this.FillListControl(ctlX, emptyItem, false);
        }

        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// Uses parameter useItemsAdd for usage of .Add() method rather than .Fill()
        /// </summary>
        /// <param name="ctlX">List-Control as Control</param>
        /// <param name="useItemsAdd">Fill with .Items.Add() instead of .Fill()</param>
        public void FillListControl(System.Windows.Forms.Control ctlX, bool useItemsAdd)
        {
            FillListControl(ctlX, null, useItemsAdd);
        }

        /// <summary>
        /// Fills a List-Control with Items. Uses simple method of listcontrol.fill()
        /// Uses parameter useItemsAdd for usage of .Add() method rather than .Fill()
        /// Optionally declare a emptyitem mode in which an emptyitem will be added once
        /// </summary>
        /// <param name="ctlX">List-Control as Control</param>
        /// <param name="useItemsAdd">Fill with .Items.Add() instead of .Fill()</param>
        /// <param name="emptyItem"></param>
        public void FillListControl(System.Windows.Forms.Control ctlX, String emptyItem, bool useItemsAdd)
        {
            try
            {   
                // select for dataadapter
                String sSql = "SELECT * FROM " + Tablename;
                DataSet ds = new DataSet(Tablename);

                IDataAdapter sda = SDDBConnection.GetAdapter(_conDb, Transaction, sSql);
                sda.Fill(ds);

                // Datasource setzen und unsichtbare PK setzen
                ZallaFen.ScreenHandler.ListControlFill(ctlX, ds.Tables[0], "DescriptionLine1", "ID", useItemsAdd, emptyItem);
            }
            catch (Exception ex)
            {
                // Resume means a failed fill leaves the control as it is and does not stop the
                // caller.
                _clsExHandler.HandleException(ex, ZallaFen.ExHandler.enuExHandling.IgnoreException);
                return;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a SQL string literal
        /// </summary>
        private static String SqlValue(String value)
        {
            // The SQL in this class is built by joining strings, so every value placed inside
            // quotes goes through here. For example, O'Neil becomes O''Neil. Null stays null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
