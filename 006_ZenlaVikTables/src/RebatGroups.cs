using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;

namespace ZenlaVik.Tables
{
    /// <summary>
    /// Rabatt-Gruppen
    /// </summary>
    public class RebatGroups : ZallaFen.TableHandlerDb
    {
        /// <summary>
        /// ID as read at Edit time or saved by the last Update; Update compares the recomputed ID against it to detect a change
        /// of Type or Groupname on an existing record.
        /// </summary>
        private string msIdOld;

        /// <summary>
        /// Klasaa için new komutu ile birlikte kullanılır.
        /// </summary>
        /// <param name="conDb">Açık veritabanı bağlantısı</param>
        public RebatGroups(System.Data.IDbConnection conDb)
            : base(conDb)
        {
            Init();
        }
        /// <summary>
        /// Klasaa için new komutu ile birlikte kullanılır.
        /// </summary>
        /// <param name="conDb">Açık veritabanı bağlantısı</param>
        /// <param name="transaction">Transaction, varsa)</param>
        public RebatGroups(System.Data.IDbConnection conDb, System.Data.IDbTransaction transaction)
            : base(conDb, transaction)
        {
            Init();
        }

        private void Init()
        {
            // All members of this class work on tblRebatGroups.
            Init("tblRebatGroups");
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null and is then written into the statement as an empty
        /// literal.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public object Amount
        {
            get
            {
                return FieldValGet("Amount");
            }
            set
            {
                FieldValSet("Amount", value);
            }
        }
        public object ID
        {
            get
            {
                return FieldValGet("ID");
            }
        }
        public object Groupname
        {
            get
            {
                return FieldValGet("Groupname");
            }
            set
            {
                FieldValSet("Groupname", value);
            }
        }
        public object Description
        {
            get
            {
                return FieldValGet("Description");
            }
            set
            {
                FieldValSet("Description", value);
            }
        }
        public object Type
        {
            get
            {
                return FieldValGet("Type");
            }
            set
            {
                FieldValSet("Type", value);
            }
        }
        /// <summary>
        /// Value stored in the Type column for purchase groups; it is also the prefix of the ID.
        /// </summary>
        public string TypePurchase
        {
            get
            {
                return "P";
            }
        }
        /// <summary>
        /// Value stored in the Type column for sales groups; it is also the prefix of the ID.
        /// </summary>
        public string TypeSales
        {
            get
            {
                return "S";
            }
        }


        #region Public Functions

        public override void Edit()
        {
            base.Edit();
            // Remembered after base.Edit so that Update can refuse a change of the key.
            msIdOld = base.FieldValGet("ID").ToString();
        }

        /// <summary>
        /// Gibt Rabatt-Gruppen zurück
        /// </summary>
        /// <param name="sType">(P)urchase, (S)ales</param>
        /// <returns></returns>
        public DataTable GetRecords(string sType)
        {
            // Empty display and value member names select the defaults: Lettering and Groupname.
            return GetRecords(sType, "", "");
        }
        /// <summary>
        /// Gibt Rabatt-Gruppen zurück
        /// </summary>
        /// <param name="sType">(P)urchase, (S)ales</param>
        /// <param name="sDisplayMember">Spaltenname, in den der Name (Groupname) und die Beschreibung (Description) geschrieben werden soll</param>
        /// <param name="sValueMember">Spaltenname, in den der Name geschrieben werden soll; Standard: Groupname</param>
        /// <returns>Datatable der Rabatt-Gruppen</returns>
        public DataTable GetRecords(string sType, string sDisplayMember, string sValueMember)
        {
            try
            {
                string sql = "SELECT ID,";
                if (string.IsNullOrEmpty(sValueMember))
                {
                    sql += "Groupname,";
                }
                else
                {
                    // The group name is then returned only under the caller's column name, so
                    // callers that expect Groupname must pass an empty value member.
                    sql += "Groupname AS " + sValueMember + ",";
                }

                if (string.IsNullOrEmpty(sDisplayMember))
                {
                    // Default display column; FillListControl relies on this name.
                    sDisplayMember = "Lettering";
                }
                // These database types join strings with +, the others with CONCAT. Any database
                // type added later lands in the CONCAT branch.
                if (mDatabaseType == DataHandler.SupportedDatabases.MSSQL2000 || mDatabaseType == DataHandler.SupportedDatabases.MSAccess || mDatabaseType == DataHandler.SupportedDatabases.MicrosoftSqlServer)
                {
                    sql += "Groupname + ' (' + Description + ')' AS " + sDisplayMember + " FROM " + this.Tablename;
                }
                else
                {
                    sql += "CONCAT(Groupname, ' (',  Description, ')') AS " + sDisplayMember + " FROM " + this.Tablename;
                }
                // An empty or null type returns the groups of both types.
                if (!string.IsNullOrEmpty(sType))
                {
                    sql += " WHERE Type = '" + SqlText(sType) + "'";
                }
                // Sorted by Type first, so with no type filter all purchase groups come before all
                // sales groups, or the reverse, depending on the stored letters.
                sql += " ORDER BY Type, Groupname ASC";
                System.Data.DataSet ds = new DataSet(this.Tablename);
                System.Data.IDataAdapter da;
                da = ZallaFen.DBConnection.SDDBConnection.GetAdapter(this._conDb, this.Transaction, sql);
                da.Fill(ds);

                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                // On failure the error is shown and null is returned; callers get no table.
                return null;
            }
        }


        /// <summary>
        /// Füllt eine ListView, ComboBox oder ListBox mit den Rabattgruppen. Benötigte Spalten: Lettering, Groupname
        /// </summary>
        /// <param name="Type">(P)urchase, (S)ales</param>
        /// <param name="ctlX">zu befüllendes Controll</param>
        public void FillListControl(string Type, Control ctlX)
        {
            FillListControl(Type, ctlX, null);
        }
        /// <summary>
        /// Füllt eine ListView, ComboBox oder ListBox mit den Rabattgruppen. Benötigte Spalten: Lettering, Groupname
        /// </summary>
        /// <param name="Type">(P)urchase, (S)ales</param>
        /// <param name="ctlX">zu befüllendes Controll</param>
        /// <param name="emptyItem">Erster Eintrag dann "", z.B. "kein"</param>
        public void FillListControl(string Type, Control ctlX, string emptyItem)
        {
            try
            {
                DataTable dt = GetRecords(Type);
                // With a type, group names are unique in the list and serve as values. Without a
                // type both types are listed, and the same name can appear in each, so the ID
                // (Type_Groupname) is used as value instead.
                if (!string.IsNullOrEmpty(Type))
                {
                    ZallaFen.ScreenHandler.ListControlFill(ctlX, dt, "Lettering", "Groupname", false, emptyItem);
                }
                else
                {
                    ZallaFen.ScreenHandler.ListControlFill(ctlX, dt, "Lettering", "ID", false, emptyItem);
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }
        public void FillComboBox(string Type, ComboBox ctlX)
        {
            IDataReader dr = null;
            try
            {
                // Cleared first so repeated calls do not append duplicates.
                ctlX.Items.Clear();
                string sql = "SELECT Groupname FROM " + this.Tablename + " WHERE Type = '" + SqlText(Type) + "' ORDER BY Groupname ASC";
                Command.CommandText = sql;
                dr = Command.ExecuteReader();
                while (dr.Read())
                {
                    ctlX.Items.Add(dr["Groupname"]);
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
            finally
            {
                // The reader is closed even after an error, because an open reader blocks further
                // commands on the same connection.
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
            }

        }

        /// <summary>
        /// Gibt ID = Type_Groupname zurück
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="Groupname"></param>
        /// <returns></returns>
        public string GenerateID(string Type, string Groupname)
        {
            // Example: Type "S" and Groupname "Gold" give "S_Gold". The ID is fully derived, never
            // entered.
            return Type + "_" + Groupname;
        }

        public bool Read(string Type, string Groupname, ExHandler.enuExHandling iOnEx)
        {
            return Read(GenerateID(Type, Groupname), iOnEx);
        }

        public override void Update()
        {
            try
            {
                // The ID is rebuilt from Type and Groupname on every save, so these two fields
                // must be set before Update.
                string new_ID = GenerateID(this.Type.ToString(), this.Groupname.ToString());
                this.FieldValSet("ID", new_ID);
                string sql = this.SqlCommand;
                if (sql != "")
                {
                    // An existing record may not change Type or Groupname, because that would
                    // change its key; only new records may set them freely.
                    if ((EditMode != TableHandler.enuEditModes.EditModeAdd) && new_ID != msIdOld)
                    {
                        _clsExHandler.ThrowException(ExHandler.enuMsgNoPs.KeyNoChange);
                    }
                    Command.CommandText = sql;
                    Command.ExecuteNonQuery();
                    // After a successful save the record stays in update mode, so a later Update
                    // writes to the same row.
                    _iEditMode = TableHandler.enuEditModes.EditModeUpdate;
                    msIdOld = new_ID;
                }
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ThrowException);
            }
            finally
            {
                // Runs also after an error, so the shared command does not keep this statement.
                this.CommandClear();
            }
        }
        #endregion //public functions
    }
}
