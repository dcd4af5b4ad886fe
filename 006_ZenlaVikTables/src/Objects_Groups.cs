/*
 * Reads and maintains the tblObjects_Groups table. It divides the rows into main groups, whose
 * Grouping is tested as empty, and sub groups, whose Grouping is non-empty or equal to a given
 * value. GetDataTable builds a SELECT written for each database type. Besides ID and Lettering, it
 * returns a column that joins the two as "ID - Lettering". The FillListControl variants pass that
 * table to ScreenHandler.ListControlFill and choose the shown column from the control's runtime
 * type name. DeleteSubs removes the rows of one Grouping. Failures are reported through the shared
 * exception handler as error messages instead of being thrown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using ZallaFen;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;
using ZallaFen.DBConnection;
using DevExpress.XtraEditors;

namespace ZenlaVik.Tables
{
    public class Objects_Groups : TableHandlerDb
    {
        public Objects_Groups(IDbConnection conDb) : base(conDb)
        {
            Init();
        }
        
        public Objects_Groups(IDbConnection conDb, IDbTransaction transaction) : base(conDb, transaction)
        {
            Init();   
        }

        /// <summary>
        /// Both constructors route through here, so the table name is bound in one place by the
        /// base Init(string) before any field access.
        /// </summary>
        private void Init()
        {
            Init("tblObjects_Groups");
        }

        /// <summary>
        /// ID, Lettering, Grouping and IdObjectType read and write the current record's field of
        /// the same name through FieldValGet and FieldValSet.
        /// </summary>
        public object ID 
        {
            get { return FieldValGet("ID"); } 
            set { FieldValSet("ID", value);}
        }
        public object Lettering
        {
            get { return FieldValGet("Lettering"); }
            set { FieldValSet("Lettering", value); }
        }
        public object Grouping
        {
            get { return FieldValGet("Grouping"); }
            set { FieldValSet("Grouping", value); }
        }
        public object IdObjectType
        {
            get { return FieldValGet("IdObjectType"); }
            set { FieldValSet("IdObjectType", value); }
        }
        public void FillListControl(Control ctlX, string emptyItem)
        {
            try
            {
                // Lists every row from the base DataTable(), showing Lettering and storing ID as
                // the item value.
                ScreenHandler.ListControlFill(ctlX, DataTable(), "Lettering", "ID", false, emptyItem);
            }
            catch(Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        public DataTable GetDataTable(string WHERE)
        {
            return GetDataTable(WHERE, "", "", false);
        }

        public DataTable GetDataTable(string WHERE, string DisplayMember, string ValueMember)
        {
            return GetDataTable(WHERE, DisplayMember, ValueMember, false);
        }

        /// <summary>
        /// The concatenated column is named "Description" by default. With UseConcateField true,
        /// the caller's DisplayMember names the concatenated column instead, and Lettering is
        /// aliased to "Description". For example, DisplayMember "Text" with the flag set yields
        /// "Lettering AS Description" and "... AS Text".
        /// </summary>
        public DataTable GetDataTable(string WHERE, string DisplayMember, string ValueMember, bool UseConcateField)
        {
            DataSet           dataSset;
            string            conncatField;
            string            SQL;
            IDataAdapter    adapter;

            dataSset = new DataSet();

            try
            {
                conncatField = "Description";
                if (UseConcateField)
                {
                    conncatField = DisplayMember;
                    DisplayMember = "Description";
                }
                // Empty ValueMember or DisplayMember leaves ID or Lettering under its own column
                // name.
                SQL = "SELECT ID";
                if (!string.IsNullOrEmpty(ValueMember))
                    SQL += " AS " + ValueMember;
                SQL += ", Lettering";
                if (!string.IsNullOrEmpty(DisplayMember))
                    SQL += " AS " + DisplayMember;
                SQL += ", ";
                // The string concatenation and the null replacement for Lettering are written per
                // dialect. For example, under CONCAT, ID 7 with a null Lettering gives "7 - ".
                switch (mDatabaseType)
                {
                    case DataHandler.SupportedDatabases.MSAccess:
                        SQL             += "ID + ' - ' + IIF(Lettering IS NULL, '', Lettering) AS " + conncatField;
                        break;
                    case DataHandler.SupportedDatabases.MicrosoftSqlServer:
                    case DataHandler.SupportedDatabases.MicrosoftSqlServerCompact:
                        SQL             += "ID + ' - ' + ISNULL(Lettering, '') AS " + conncatField;
                        break;
                    default:
                        SQL             += "CONCAT(ID, ' - ', IFNULL(Lettering, '')) AS " + conncatField;
                        break;
                }
                // WHERE is inserted verbatim between the table name and ORDER BY. Callers
                // therefore pass the whole clause including the keyword, or "" for all rows.
                SQL += " FROM " + Tablename + " " + WHERE + " ORDER BY ID ASC";        
                adapter             = SDDBConnection.GetAdapter(_conDb, Transaction, SQL);
                adapter.Fill(dataSset);

                // The adapter fills one result set, so the first table holds the query result. On
                // failure the message is shown and null is returned.
                return dataSset.Tables[0];
            }
            catch (System.Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
                return null;
            }
        }

        public void FillListControlOnlyMain(Control ctlX, string emptyItem)
        {
            try
            {
                // Main groups are the rows whose Grouping, wrapped by DataHandler.IsNullCondition,
                // equals ''.
                DataTable dt        = GetDataTable("WHERE " + DataHandler.IsNullCondition("Grouping", mDatabaseType) + " = ''");
                var fieldName       = "";
                // Combo-style controls show the bare Lettering, and list-style controls show the
                // "ID - Lettering" column that GetDataTable names "Description". Any other control
                // type leaves fieldName as "".
                switch (ctlX.GetType().Name)
                {
                    case "ComboBox":            fieldName = "Lettering";        break;
                    case "SDComboBox":          fieldName = "Lettering";        break;
                    case "ComboBoxEdit":        fieldName = "Lettering";        break;
                    case "SDCombiBox":          fieldName = "Lettering";        break;                    
                    case "ListBoxControl":      fieldName = "Description";      break;
                    case "SDListBox":           fieldName = "Description";      break;
                    case "CheckedListBoxControl": fieldName = "Description";    break;
                    case "ListBox":             fieldName = "Description";      break;
                    case "CheckedListBox":      fieldName = "Description";      break;
                }
                ScreenHandler.ListControlFill(ctlX, dt, fieldName, "ID", false, emptyItem);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        public void FillListControlOnlySub(Control ctlX, string emptyItem)
        {
            try
            {
                // Sub groups are the complement of the main-group filter, namely every row whose
                // wrapped Grouping is not ''.
                DataTable dt        = GetDataTable("WHERE " + DataHandler.IsNullCondition("Grouping", mDatabaseType) + " <> ''");
                var fieldName       = "";
                switch (ctlX.GetType().Name)
                {
                    case "ComboBox":            fieldName = "Lettering";        break;
                    case "SDComboBox":          fieldName = "Lettering";        break;
                    case "ComboBoxEdit":        fieldName = "Lettering";        break;
                    case "SDCombiBox":          fieldName = "Lettering";        break;                    
                    case "ListBoxControl":      fieldName = "Description";      break;
                    case "SDListBox":           fieldName = "Description";      break;
                    case "CheckedListBoxControl": fieldName = "Description";    break;
                    case "ListBox":             fieldName = "Description";      break;
                    case "CheckedListBox":      fieldName = "Description";      break;
                }
                ScreenHandler.ListControlFill(ctlX, dt, fieldName, "ID", false, emptyItem);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        public void FillListControlOnlySub(Control ctlX, string grouping, string emptyItem)
        {
            try
            {
                // Selects only the sub groups of one main group by exact Grouping match. The value
                // passes through SqlText, so a null grouping matches ''.
                DataTable dt        = GetDataTable("WHERE " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " = '" + SqlText(grouping) + "'");
                var fieldName       = "";
                switch (ctlX.GetType().Name)
                {
                    case "ComboBox":            fieldName = "Lettering";        break;
                    case "SDComboBox":          fieldName = "Lettering";        break;
                    case "ComboBoxEdit":        fieldName = "Lettering";        break;
                    case "SDCombiBox":          fieldName = "Lettering";        break;                    
                    case "ListBoxControl":      fieldName = "Description";      break;
                    case "SDListBox":           fieldName = "Description";      break;
                    case "CheckedListBoxControl": fieldName = "Description";    break;
                    case "ListBox":             fieldName = "Description";      break;
                    case "CheckedListBox":      fieldName = "Description";      break;
                }
                ScreenHandler.ListControlFill(ctlX, dt, fieldName, "ID", false, emptyItem);
            }
            catch (Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Lösch alle Unterobjektgruppen die zu Hauptobjektgruppe gehören.
        /// </summary>
        /// <param name="grouping">Hauptobjektgruppenidentifikation.</param>
        public void DeleteSubs(string grouping)
        {
            string            SQL;
            IDbCommand        command;

            try
            {
                // Runs on the connection within the current transaction, if any. A null grouping
                // deletes the rows whose Grouping is exactly ''.
                SQL = "DELETE FROM " + Tablename + " WHERE " + DataHandler.EscapeSqlField("Grouping", mDatabaseType) + " = '" + SqlText(grouping) + "'";
                command          = _conDb.CreateCommand();
                command.Transaction = Transaction;
                command.CommandText = SQL;
                command.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                _clsExHandler.HandleException(ex, ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Turns null into "" and doubles each single quote so the value can sit inside a '...' SQL
        /// literal. For example, O'Neil becomes O''Neil.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }
    }
}
