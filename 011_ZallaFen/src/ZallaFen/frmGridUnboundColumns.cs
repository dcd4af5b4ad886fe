/*
 * Lets the user add, edit and delete expression-based unbound columns of either a DevExpress grid
 * or a pivot grid, whichever one was passed to the constructor. On load, the unbound columns are
 * read into a DataTable that feeds the list box on the left; each row's ColumnIndex is that
 * column's position in the cached list. Selecting an item first writes the editor fields onto
 * every column still tagged "New", then shows the selected column's caption, type, expression and
 * format. The expression editor, delete, add and accept actions all map the selected list row back
 * to the cached column through ColumnIndex.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using DevExpress.Skins;
using DevExpress.Skins.XtraForm;
using DevExpress.Data;


namespace ZallaFen
{
    /// <summary>
    /// Dialog that edits the unbound columns of one grid or one pivot grid; only the control handed
    /// to the constructor is used, and every branch below tests which of the two is set.
    /// </summary>
    public class frmGridUnboundColumns : DevExpress.XtraEditors.XtraForm
    {
        #region "Variables"

        /// <summary>
        /// Grid being edited; it stays null when the form was opened for a pivot grid, and the null
        /// test on it chooses the grid path in Load, Check and SaveUnsavedColumns.
        /// </summary>
        private DevExpress.XtraGrid.GridControl grdX;
        /// <summary>
        /// Pivot grid being edited; it stays null when the form was opened for a grid.
        /// </summary>
        private DevExpress.XtraPivotGrid.PivotGridControl pvtX;
        /// <summary>
        /// Unbound grid columns in list order; the list box's ColumnIndex values are indexes into
        /// this list, so it must be reloaded whenever the grid's columns change.
        /// </summary>
        private List<DevExpress.XtraGrid.Columns.GridColumn> colUnboundGridColumns;
        /// <summary>
        /// Pivot counterpart of colUnboundGridColumns; RefreshUnboundColumns fills only one of the
        /// two lists, so the other stays null.
        /// </summary>
        private List<DevExpress.XtraPivotGrid.PivotGridField> colUnboundPivotFields;
        /// <summary>
        /// Rebuilt by FillTable on every refresh and bound to lstItems, with one row per cached
        /// unbound column.
        /// </summary>
        private DataTable dtUnboundColumns;
        DevExpress.XtraGrid.Columns.GridColumnCollection colColumns;
        DevExpress.XtraPivotGrid.PivotGridFieldCollection colFields;
        /// <summary>
        /// True only while btnAdd_Click adds a column; during that time AcceptUnboundColumns
        /// returns at once, so selection changes raised by the add do not copy the editor fields
        /// onto columns.
        /// </summary>
        bool bIsAddMode;

        private DevExpress.XtraEditors.SimpleButton btnCheck;

        #endregion


        #region "Konstruktoren"

        /// <summary>
        /// Opens the dialog for a grid; pvtX stays null.
        /// </summary>
        internal frmGridUnboundColumns(DevExpress.XtraGrid.GridControl grd)
        {
            InitializeComponent();
            this.grdX = grd;
        }


        /// <summary>
        /// Opens the dialog for a pivot grid; grdX stays null.
        /// </summary>
        internal frmGridUnboundColumns(DevExpress.XtraPivotGrid.PivotGridControl pvt)
        {
            InitializeComponent();
            this.pvtX = pvt;
        }

        #endregion


        #region "Methoden"

        #region "öffentliche"

        /// <summary>
        /// Loads the cached column list before binding the type combo, so that ShowDetails can find
        /// the selected column and locate its type in the combo. Any exception is swallowed, and
        /// the form then opens with whatever was filled so far.
        /// </summary>
        private void frmGridUnboundColumns_Load(object sender, EventArgs e)
        {
            try
            {
                if (grdX != null)
                {
                    colColumns = SDGridHelper.GetAllColumns(grdX);
                }
                else
                {
                    colFields = pvtX.Fields;
                }
                RefreshUnboundColumns();

                // Spaltentypen:
                cmbColumnType.DisplayMember = "Description";
                cmbColumnType.ValueMember = "Id";
                // The combo's values are the Id column of the enum table, and AcceptUnboundColumns
                // casts the selected value back to UnboundColumnType.
                cmbColumnType.DataSource = SDTableHelper.EnumToDataTable(typeof(UnboundColumnType));

                // erste Spalte anzeigen
                if (lstItems.ItemCount > 0)
                {
                    ShowDetails();
                }
            }
            catch (Exception)
            {
            }
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Writes the editor fields onto the selected column and closes the dialog. If nothing is
        /// selected, the cast of SelectedItem throws, the exception is swallowed and the form stays
        /// open.
        /// </summary>
        private void btnCheck_Click(object sender, EventArgs e)
        {
            try
            {
                object objColumn = null;

                if (grdX != null)
                {
                    objColumn = colUnboundGridColumns[DataHandler.CInt(((DataRowView)lstItems.SelectedItem)["ColumnIndex"])];
                }
                if (pvtX != null)
                {
                    objColumn = colUnboundPivotFields[DataHandler.CInt(((DataRowView)lstItems.SelectedItem)["ColumnIndex"])];
                }

                if (objColumn != null)
                {
                    this.AcceptUnboundColumns(objColumn);
                    this.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Saves pending "New" columns before the details are replaced, because ShowDetails
        /// overwrites the text boxes that SaveUnsavedColumns reads.
        /// </summary>
        private void lstItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            SaveUnsavedColumns();
            ShowDetails();
        }


        private void btnExpressionEditor_Click(object sender, EventArgs e)
        {
            EditExpression();
        }

        /// <summary>
        /// neue Gridunboundcolumn in Grid anlegen
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Runs before the add mode is switched on, so that fields typed for a column still
            // tagged "New" are written before the list is rebuilt.
            SaveUnsavedColumns();

            bIsAddMode = true;
            AddUnboundColumn();
            bIsAddMode = false;
        }

        /// <summary>
        /// Gridcolumn löschen
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            DeleteCalculatedColumn();
        }

        /// <summary>
        /// Wired to the column-type combo but does nothing; the chosen type is read only when
        /// AcceptUnboundColumns runs.
        /// </summary>
        private void cmbCondition_SelectedValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Draws the form border with the application-wide default font name from GlobalSettings.
        /// </summary>
        protected override FormPainter CreateFormBorderPainter()
        {
            return new XtraFormPainter(this, this.LookAndFeel, GlobalSettings.WinFormsDefaultFontName);
        }


        #endregion


        #region "interne"


        #region "Dispose"

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion


        /// <summary>
        /// Reloads the unbound columns from whichever control is set and rebinds the list to a
        /// fresh table. Every add or delete must call this, or ColumnIndex values would point into
        /// a stale list.
        /// </summary>
        private void RefreshUnboundColumns()
        {
            try
            {
                if (grdX != null)
                {
                    colUnboundGridColumns = SDGridHelper.GetAllUnboundColumns(grdX);
                }
                else
                {
                    colUnboundPivotFields = SDGridHelper.GetAllUnboundColumns(pvtX);
                }
                FillTable();

                lstItems.DisplayMember = "Caption";
                lstItems.ValueMember = "ColumnIndex";
                lstItems.DataSource = dtUnboundColumns;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Builds the table behind the list box with one row per cached column. ColumnIndex is the
        /// running position, so with three unbound grid columns the rows get 0, 1 and 2, and
        /// selecting the row with 1 resolves to colUnboundGridColumns[1].
        /// </summary>
        private void FillTable()
        {
            dtUnboundColumns = new DataTable("Columns");
            dtUnboundColumns.Columns.Add(new DataColumn("ColumnIndex", System.Type.GetType("System.Int32")));
            dtUnboundColumns.Columns.Add(new DataColumn("Caption", System.Type.GetType("System.String")));
            dtUnboundColumns.Columns.Add(new DataColumn("FieldName", System.Type.GetType("System.String")));
            dtUnboundColumns.Columns.Add(new DataColumn("UnboundType", System.Type.GetType("System.Int32")));
            dtUnboundColumns.Columns.Add(new DataColumn("UnboundExpression", System.Type.GetType("System.String")));
            dtUnboundColumns.Columns.Add(new DataColumn("ColumnTag", System.Type.GetType("System.String")));
            dtUnboundColumns.Columns.Add(new DataColumn("FormatString", System.Type.GetType("System.String")));

            // The counter carries across both loops, but only one list is non-null, so the indexes
            // start at 0 for whichever list is filled.
            int i = 0;

            if (colUnboundGridColumns != null)
            {
                foreach (DevExpress.XtraGrid.Columns.GridColumn oCol in colUnboundGridColumns)
                {
                    DataRow theNewRow = dtUnboundColumns.NewRow();
                    theNewRow["ColumnIndex"] = i;
                    // Tag goes through CString, so the "New" marker or a GUID string is kept as
                    // text in the row.
                    theNewRow["ColumnTag"] = DataHandler.CString(oCol.Tag);
                    theNewRow["Caption"] = oCol.Caption;
                    theNewRow["UnboundType"] = (int)oCol.UnboundType;
                    theNewRow["FieldName"] = oCol.FieldName;
                    theNewRow["UnboundExpression"] = oCol.UnboundExpression;
                    theNewRow["FormatString"] = oCol.DisplayFormat.FormatString;
                    dtUnboundColumns.Rows.Add(theNewRow);
                    i++;
                }
            }

            if (colUnboundPivotFields != null)
            {
                foreach (DevExpress.XtraPivotGrid.PivotGridField oCol in colUnboundPivotFields)
                {
                    DataRow theNewRow = dtUnboundColumns.NewRow();
                    theNewRow["ColumnIndex"] = i;
                    theNewRow["ColumnTag"] = DataHandler.CString(oCol.Tag);
                    theNewRow["Caption"] = oCol.Caption;
                    theNewRow["UnboundType"] = (int)oCol.UnboundType;
                    theNewRow["FieldName"] = oCol.FieldName;
                    theNewRow["UnboundExpression"] = oCol.UnboundExpression;
                    // Pivot fields keep their format in CellFormat, whereas grid columns use
                    // DisplayFormat.
                    theNewRow["FormatString"] = oCol.CellFormat.FormatString;
                    dtUnboundColumns.Rows.Add(theNewRow);
                    i++;
                }
            }
        }



        /// <summary>
        /// Opens the DevExpress unbound-expression editor on the selected column. On OK, the
        /// expression is put into the text box and also written straight onto the column, so it
        /// applies even without pressing accept.
        /// </summary>
        private void EditExpression()
        {
            try
            {
                int iIndex = DataHandler.CInt(((DataRowView)lstItems.SelectedItem)["ColumnIndex"]);
                object objColumn = null;

                if (colUnboundGridColumns != null)
                {
                    objColumn = colUnboundGridColumns[iIndex];
                }
                if (colUnboundPivotFields != null)
                {
                    objColumn = colUnboundPivotFields[iIndex];
                }


                if (objColumn != null)
                {

                    using (DevExpress.XtraEditors.Design.ExpressionEditorForm oForm = new DevExpress.XtraEditors.Design.UnboundColumnExpressionEditorForm(objColumn, null))
                    {
                        oForm.StartPosition = FormStartPosition.CenterParent;

                        if (oForm.ShowDialog(this) == DialogResult.OK)
                        {
                            this.ptxtExpression.Text = oForm.Expression;

                            // The match is on the exact class name, so a column of any other
                            // subclass gets the expression only in the text box.
                            switch (objColumn.GetType().Name)
                            {
                                case "GridColumn":
                                case "BandedGridColumn":
                                case "AdvBandedGridColumn":
                                    ((GridColumn)objColumn).UnboundExpression = oForm.Expression;
                                    break;
                                case "PivotGridField":
                                    ((DevExpress.XtraPivotGrid.PivotGridField)objColumn).UnboundExpression = oForm.Expression;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Condition mit dem Wert in der GridColumn wieder finden
        /// </summary>
        private void FocusListItemByTag(string sGuid)
        {
            // Walks the list items in order and selects the first one whose "ConditionTag" value
            // equals the given string; it returns without changing the selection if there is no
            // match.
            int i = 0;
            DataRowView CC;
            for (i = 0; (i < lstItems.ItemCount); i++)
            {
                CC = (DataRowView)lstItems.GetItem(i);
                if (DataHandler.CString(CC["ConditionTag"]) == sGuid)
                {
                    lstItems.SelectedItem = lstItems.GetItem(i);
                    return;
                }
            }
        }


        /// <summary>
        /// ungebundene Gridspalte anlegen
        /// </summary>
        private void AddUnboundColumn()
        {
            // Asks SDGridHelper to add a column to the active control, rebuilds the list and then
            // selects the index equal to the old item count. For example, with three items it
            // selects index 3, the first position after the previous last item.
            try
            {
                // letzte Spalte auswählen
                int iLastPos = lstItems.ItemCount;

                if (colUnboundGridColumns != null)
                {
                    SDGridHelper.AddUnboundColumn(grdX);
                }
                if (colUnboundPivotFields != null)
                {
                    SDGridHelper.AddUnboundColumn(pvtX);
                }

                RefreshUnboundColumns();
                // letzte Spalte auswählen
                lstItems.SelectedIndex = iLastPos;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// ausgewählte berechnete Spalte löschen
        /// </summary>
        private void DeleteCalculatedColumn()
        {
            // Removes the selected column after a yes/no confirmation that shows its caption;
            // answering no leaves everything unchanged. Nothing happens when no item is selected.
            try
            {
                if (lstItems.SelectedItem != null)
                {
                    int iIndex = DataHandler.CInt(((DataRowView)lstItems.SelectedItem)["ColumnIndex"]);
                    object objColumn = null;

                    if (colUnboundGridColumns != null)
                    {
                        objColumn = colUnboundGridColumns[iIndex];
                    }
                    if (colUnboundPivotFields != null)
                    {
                        objColumn = colUnboundPivotFields[iIndex];
                    }

                    if (objColumn != null)
                    {
                        if (SDMessageBox.Show(this, "Wollen Sie diese Spalte wirklich löschen:" + Environment.NewLine + ((DataRowView)lstItems.SelectedItem)["Caption"], "Löschen...", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            if (colUnboundGridColumns != null)
                            {
                                // The switch is on the class name of the column's own view, while
                                // the removal goes through grdX.DefaultView cast to that type. If
                                // the view class name is none of the five cases, nothing is
                                // removed, but the list is still refreshed.
                                switch (((GridColumn)objColumn).View.GetType().Name)
                                {
                                    case "AdvBandedGridView":
                                        ((DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grdX.DefaultView).Columns.Remove((GridColumn)objColumn);
                                        break;
                                    case "BandedGridView":
                                        ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grdX.DefaultView).Columns.Remove((GridColumn)objColumn);
                                        break;
                                    case "GridView":
                                        ((DevExpress.XtraGrid.Views.Grid.GridView)grdX.DefaultView).Columns.Remove((GridColumn)objColumn);
                                        break;
                                    case "CardView":
                                        ((DevExpress.XtraGrid.Views.Card.CardView)grdX.DefaultView).Columns.Remove((GridColumn)objColumn);
                                        break;
                                    case "LayoutView":
                                        ((DevExpress.XtraGrid.Views.Layout.LayoutView)grdX.DefaultView).Columns.Remove((GridColumn)objColumn);
                                        break;
                                }
                            }
                            if (colUnboundPivotFields != null)
                            {
                                pvtX.Fields.Remove((DevExpress.XtraPivotGrid.PivotGridField)objColumn);
                            }
                            // Rebuilds the cached list and the table, because the removed column's
                            // position shifts every later ColumnIndex down by one.
                            RefreshUnboundColumns();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// unsaved Columns speichern
        /// </summary>
        private void SaveUnsavedColumns()
        {
            // Every column whose Tag reads "New" receives the current editor fields, and
            // AcceptUnboundColumns then replaces that Tag with a GUID, so each column is written
            // this way only once. If the cached list is null, the loop throws and the exception is
            // swallowed.
            try
            {
                if (grdX != null)
                {
                    for (int i = 0; i < colUnboundGridColumns.Count; i++)
                    {
                        if (DataHandler.CString(colUnboundGridColumns[i].Tag) == "New")
                        {
                            AcceptUnboundColumns(colUnboundGridColumns[i]);
                        }
                    }
                }
                if (pvtX != null)
                {
                    for (int i = 0; i < colUnboundPivotFields.Count; i++)
                    {
                        if (DataHandler.CString(colUnboundPivotFields[i].Tag) == "New")
                        {
                            AcceptUnboundColumns(colUnboundPivotFields[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Details der ausgewählten Spalte anzeigen
        /// Ausdruck, Bezeichnung, Format, Spaltentyp
        /// </summary>
        private void ShowDetails()
        {
            // Clears the editor first, so that with no selection or an unmatched column type the
            // fields stay blank and the combo shows String. It then loads caption, expression,
            // format string and type from the column that ColumnIndex points to.
            try
            {
                ClearDetails();

                if (lstItems.SelectedItem != null)
                {
                    int iIndex = DataHandler.CInt(((DataRowView)lstItems.SelectedItem)["ColumnIndex"]);
                    object objColumn = null;

                    if (colUnboundGridColumns != null)
                    {
                        objColumn = colUnboundGridColumns[iIndex];
                    }
                    if (colUnboundPivotFields != null)
                    {
                        objColumn = colUnboundPivotFields[iIndex];
                    }

                    if (objColumn != null)
                    {
                        switch (objColumn.GetType().Name)
                        {
                            case "GridColumn":
                            case "BandedGridColumn":
                            case "AdvBandedGridColumn":

                                GridColumn oGridCol = (GridColumn)objColumn;
                                ptxtExpression.Text = oGridCol.UnboundExpression;
                                ptxtCaption.Text = oGridCol.Caption;
                                ptxtFormatstring.Text = oGridCol.DisplayFormat.FormatString;
                                SDGridHelpers.InternalHelper.ComboLocate(cmbColumnType, (int)oGridCol.UnboundType);
                                break;

                            case "PivotGridField":

                                DevExpress.XtraPivotGrid.PivotGridField oPivotCol = (DevExpress.XtraPivotGrid.PivotGridField)objColumn;
                                ptxtExpression.Text = oPivotCol.UnboundExpression;
                                ptxtCaption.Text = oPivotCol.Caption;
                                ptxtFormatstring.Text = oPivotCol.CellFormat.FormatString;
                                SDGridHelpers.InternalHelper.ComboLocate(cmbColumnType, (int)oPivotCol.UnboundType);
                                break;
                        }
                    }
                }
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resets the three text boxes and selects the String entry in the type combo.
        /// </summary>
        private void ClearDetails()
        {


            this.ptxtFormatstring.Text = "";
            this.ptxtExpression.Text = "";
            this.ptxtCaption.Text = "";

            SDGridHelpers.InternalHelper.ComboLocate(cmbColumnType, (int)UnboundColumnType.String);
        }



        /// <summary>
        /// neue Eigenschaften der angezeigten Spalte zuweisen
        /// </summary>
        private void AcceptUnboundColumns(object columnItem)
        {
            // Copies the editor fields onto a grid column or pivot field, matched by exact class
            // name. The format type is reset to None and is set again only when a format string is
            // present: Decimal with "n2" becomes Numeric "n2", String with "n2" stays None with
            // "n2", and an empty format gives None with an empty string.
            try
            {
                if (bIsAddMode)
                {
                    return;
                }
                string sType = columnItem.GetType().Name;

                if (sType == "GridColumn" || sType == "BandedGridColumn" || sType == "AdvBandedGridColumn")
                {

                    DevExpress.XtraGrid.Columns.GridColumn theColumn = (DevExpress.XtraGrid.Columns.GridColumn)columnItem;

                    // With no type selected, the column keeps its existing UnboundType, and the
                    // format switch below uses that kept type.
                    if (cmbColumnType.SelectedValue != null)
                    {
                        theColumn.UnboundType = (DevExpress.Data.UnboundColumnType)cmbColumnType.SelectedValue;
                    }
                    theColumn.Caption = ptxtCaption.Text;
                    theColumn.UnboundExpression = ptxtExpression.Text;
                    theColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.None;

                    if (!string.IsNullOrEmpty(ptxtFormatstring.Text))
                    {
                        switch (theColumn.UnboundType)
                        {
                            case UnboundColumnType.DateTime:
                                theColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                                break;

                            case UnboundColumnType.Integer:
                            case UnboundColumnType.Decimal:
                                theColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                                break;
                        }
                    }

                    theColumn.DisplayFormat.FormatString = ptxtFormatstring.Text;

                    // Swapping the "New" marker for a GUID stops SaveUnsavedColumns from writing
                    // the editor fields onto this column again.
                    if (DataHandler.CString(theColumn.Tag) == "New")
                    {
                        theColumn.Tag = GuidHelper.NewGuid().ToString();
                    }
                }

                if (sType == "PivotGridField")
                {
                    DevExpress.XtraPivotGrid.PivotGridField theColumn = (DevExpress.XtraPivotGrid.PivotGridField)columnItem;

                    if (cmbColumnType.SelectedValue != null)
                    {
                        theColumn.UnboundType = (DevExpress.Data.UnboundColumnType)cmbColumnType.SelectedValue;
                    }
                    theColumn.Caption = ptxtCaption.Text;
                    theColumn.UnboundExpression = ptxtExpression.Text;
                    theColumn.CellFormat.FormatType = DevExpress.Utils.FormatType.None;

                    if (!string.IsNullOrEmpty(ptxtFormatstring.Text))
                    {
                        switch (theColumn.UnboundType)
                        {
                            case UnboundColumnType.DateTime:
                                theColumn.CellFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
                                break;

                            case UnboundColumnType.Integer:
                            case UnboundColumnType.Decimal:
                                theColumn.CellFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                                break;
                        }
                    }

                    theColumn.CellFormat.FormatString = ptxtFormatstring.Text;

                    // Same marker swap as for grid columns, so a pivot field is also written only
                    // once by SaveUnsavedColumns.
                    if (DataHandler.CString(theColumn.Tag) == "New")
                    {
                        theColumn.Tag = GuidHelper.NewGuid().ToString();
                    }

                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Turns text into a typed value by matching a type-name string such as those from
        /// GetColumnType. Int16, Int32 and Int64 all go through CInt, the three floating types go
        /// through CDouble, and any other name, including an empty one, returns the text unchanged.
        /// </summary>
        private object GetObjectValue(string sFieldText, string sDataType)
        {
            object objValue = null;

            switch (sDataType)
            {
                case "System.Int16":
                case "System.Int32":
                case "System.Int64":
                    objValue = DataHandler.CInt(sFieldText);
                    break;
                case "System.Single":
                case "System.Double":
                case "System.Decimal":
                    objValue = DataHandler.CDouble(sFieldText);
                    break;
                case "System.Datetime":
                    objValue = DataHandler.CDate(sFieldText);
                    break;
                default:
                    objValue = sFieldText;
                    break;
            }
            return objValue;
        }


        /// <summary>
        /// DataColumn über FieldName im DataSource des Grids bzw. Pivotgrids ermitteln.
        /// Der Datentyp wird als String zurückgegeben
        /// </summary>
        private string GetColumnType(string FieldName)
        {
            // An empty string is returned when there is no DataTable source or the field name is
            // not one of its columns.
            string sColType = "";

            DataTable dtX = null;

            if (grdX != null)
            {
                // This is a direct cast, so a data source that is not a DataTable throws here and
                // the exception reaches the caller.
                dtX = (DataTable)grdX.DataSource;
            }
            if (pvtX != null)
            {
                dtX = (DataTable)pvtX.DataSource;
            }

            if (dtX != null)
            {
                DataColumn theColumn = dtX.Columns[FieldName];
                if (theColumn != null)
                {
                    sColType = theColumn.DataType.ToString();
                }
            }
            return sColType;
        }

        #endregion

        #endregion

        #region "Designer"

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraEditors.SimpleButton btnDelete;
        private ZallaFen.Controls.IO.SDListBox lstItems;


        private ZallaFen.Controls.IO.SDComboBox cmbColumnType;

        private DevExpress.XtraEditors.LabelControl lblCondition;
        private DevExpress.XtraEditors.SimpleButton btnExpressionEditor;
        private DevExpress.XtraEditors.LabelControl lblExpression;
        private ZallaFen.Controls.IO.SDTextBox ptxtExpression;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private ZallaFen.Controls.IO.SDTextBox ptxtFormatstring;
        private ZallaFen.Controls.IO.SDTextBox ptxtCaption;

        /// <summary>
        /// Builds the list on the left and the caption, type, expression and format editors on the
        /// right of a split container. Typing in the caption, expression and format boxes is capped
        /// at 15 characters, and the form is set TopMost.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem1 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem2 = new DevExpress.Utils.ToolTipTitleItem();
            DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipTitleItem toolTipTitleItem3 = new DevExpress.Utils.ToolTipTitleItem();
            this.btnCheck = new DevExpress.XtraEditors.SimpleButton();
            this.lstItems = new ZallaFen.Controls.IO.SDListBox();
            this.splitContainerControl = new DevExpress.XtraEditors.SplitContainerControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.ptxtCaption = new ZallaFen.Controls.IO.SDTextBox();
            this.btnExpressionEditor = new DevExpress.XtraEditors.SimpleButton();
            this.lblExpression = new DevExpress.XtraEditors.LabelControl();
            this.ptxtExpression = new ZallaFen.Controls.IO.SDTextBox();
            this.cmbColumnType = new ZallaFen.Controls.IO.SDComboBox();
            this.lblCondition = new DevExpress.XtraEditors.LabelControl();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.ptxtFormatstring = new ZallaFen.Controls.IO.SDTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.lstItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl)).BeginInit();
            this.splitContainerControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ptxtCaption.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptxtExpression.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(((DevExpress.XtraEditors.ComboBoxEdit)this.cmbColumnType).Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptxtFormatstring.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCheck
            // 
            this.btnCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCheck.Location = new System.Drawing.Point(411, 177);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(75, 23);
            this.btnCheck.TabIndex = 3;
            this.btnCheck.Text = "Übernehmen";
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // lstItems
            // 
            this.lstItems.AutoItemSize = false;
            this.lstItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstItems.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Standard;
            this.lstItems.HotTrackSelectMode = DevExpress.XtraEditors.HotTrackSelectMode.SelectItemOnHotTrackEx;
            this.lstItems.Location = new System.Drawing.Point(0, 0);
            this.lstItems.Name = "lstItems";
            this.lstItems.Size = new System.Drawing.Size(185, 159);
            this.lstItems.TabIndex = 0;
            this.lstItems.SelectedIndexChanged += new System.EventHandler(this.lstItems_SelectedIndexChanged);
            // 
            // splitContainerControl
            // 
            this.splitContainerControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerControl.Location = new System.Drawing.Point(12, 12);
            this.splitContainerControl.Name = "splitContainerControl";
            this.splitContainerControl.Panel1.Controls.Add(this.lstItems);
            this.splitContainerControl.Panel1.Text = "Panel1";
            this.splitContainerControl.Panel2.Controls.Add(this.labelControl2);
            this.splitContainerControl.Panel2.Controls.Add(this.ptxtFormatstring);
            this.splitContainerControl.Panel2.Controls.Add(this.labelControl1);
            this.splitContainerControl.Panel2.Controls.Add(this.ptxtCaption);
            this.splitContainerControl.Panel2.Controls.Add(this.btnExpressionEditor);
            this.splitContainerControl.Panel2.Controls.Add(this.lblExpression);
            this.splitContainerControl.Panel2.Controls.Add(this.ptxtExpression);
            this.splitContainerControl.Panel2.Controls.Add(this.cmbColumnType);
            this.splitContainerControl.Panel2.Controls.Add(this.lblCondition);
            this.splitContainerControl.Panel2.Text = "Panel2";
            this.splitContainerControl.Size = new System.Drawing.Size(480, 159);
            this.splitContainerControl.SplitterPosition = 185;
            this.splitContainerControl.TabIndex = 0;
            this.splitContainerControl.Text = "splitContainerControl1";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(18, 17);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(60, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Bezeichnung";
            // 
            // ptxtCaption
            // 
            this.ptxtCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ptxtCaption.DataField = "";
            this.ptxtCaption.Location = new System.Drawing.Point(90, 14);
            this.ptxtCaption.MaxLength = 15;
            this.ptxtCaption.Name = "ptxtCaption";
            this.ptxtCaption.Properties.MaxLength = 15;
            this.ptxtCaption.Size = new System.Drawing.Size(162, 20);
            this.ptxtCaption.TabIndex = 1;
            this.ptxtCaption.TypeCode = 0;
            // 
            // btnExpressionEditor
            // 
            this.btnExpressionEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExpressionEditor.Location = new System.Drawing.Point(258, 79);
            this.btnExpressionEditor.Name = "btnExpressionEditor";
            this.btnExpressionEditor.Size = new System.Drawing.Size(20, 20);
            toolTipTitleItem1.Text = "Ausdruck im Editor bearbeiten";
            superToolTip1.Items.Add(toolTipTitleItem1);
            this.btnExpressionEditor.SuperTip = superToolTip1;
            this.btnExpressionEditor.TabIndex = 5;
            this.btnExpressionEditor.Text = "...";
            this.btnExpressionEditor.Click += new System.EventHandler(this.btnExpressionEditor_Click);
            // 
            // lblExpression
            // 
            this.lblExpression.Location = new System.Drawing.Point(18, 83);
            this.lblExpression.Name = "lblExpression";
            this.lblExpression.Size = new System.Drawing.Size(50, 13);
            this.lblExpression.TabIndex = 4;
            this.lblExpression.Text = "Bedingung";
            // 
            // ptxtExpression
            // 
            this.ptxtExpression.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ptxtExpression.DataField = "";
            this.ptxtExpression.Location = new System.Drawing.Point(90, 80);
            this.ptxtExpression.MaxLength = 15;
            this.ptxtExpression.Name = "ptxtExpression";
            this.ptxtExpression.Properties.MaxLength = 15;
            this.ptxtExpression.Size = new System.Drawing.Size(162, 20);
            this.ptxtExpression.TabIndex = 6;
            this.ptxtExpression.TypeCode = 0;
            // 
            // cmbColumnType
            // 
            this.cmbColumnType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbColumnType.DataField = "";
            this.cmbColumnType.DataSource = null;
            this.cmbColumnType.DisplayMember = "";
            this.cmbColumnType.EditValueAsSelected = false;
            this.cmbColumnType.Location = new System.Drawing.Point(90, 47);
            this.cmbColumnType.MaxLength = 40;
            this.cmbColumnType.Name = "cmbColumnType";
            ((DevExpress.XtraEditors.ComboBoxEdit)this.cmbColumnType).Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            ((DevExpress.XtraEditors.ComboBoxEdit)this.cmbColumnType).Properties.MaxLength = 40;
            this.cmbColumnType.ReadOnly = false;
            this.cmbColumnType.Size = new System.Drawing.Size(162, 20);
            this.cmbColumnType.TabIndex = 3;
            this.cmbColumnType.TypeCode = 0;
            this.cmbColumnType.ValueMember = "";
            ((DevExpress.XtraEditors.ComboBoxEdit)this.cmbColumnType).SelectedValueChanged += new System.EventHandler(this.cmbCondition_SelectedValueChanged);
            // 
            // lblCondition
            // 
            this.lblCondition.Location = new System.Drawing.Point(18, 50);
            this.lblCondition.Name = "lblCondition";
            this.lblCondition.Size = new System.Drawing.Size(52, 13);
            this.lblCondition.TabIndex = 2;
            this.lblCondition.Text = "Spaltentyp";
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAdd.Location = new System.Drawing.Point(12, 177);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(20, 20);
            toolTipTitleItem2.Text = "berechnete Spalte hinzufügen";
            superToolTip2.Items.Add(toolTipTitleItem2);
            this.btnAdd.SuperTip = superToolTip2;
            this.btnAdd.TabIndex = 1;
            this.btnAdd.Text = "+";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.Location = new System.Drawing.Point(38, 177);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(20, 20);
            toolTipTitleItem3.Text = "berechnete Spalte löschen";
            superToolTip3.Items.Add(toolTipTitleItem3);
            this.btnDelete.SuperTip = superToolTip3;
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "-";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(18, 116);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(34, 13);
            this.labelControl2.TabIndex = 7;
            this.labelControl2.Text = "Format";
            // 
            // ptxtFormatstring
            // 
            this.ptxtFormatstring.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ptxtFormatstring.DataField = "";
            this.ptxtFormatstring.Location = new System.Drawing.Point(90, 113);
            this.ptxtFormatstring.MaxLength = 15;
            this.ptxtFormatstring.Name = "ptxtFormatstring";
            this.ptxtFormatstring.Properties.MaxLength = 15;
            this.ptxtFormatstring.Size = new System.Drawing.Size(162, 20);
            this.ptxtFormatstring.TabIndex = 8;
            this.ptxtFormatstring.TypeCode = 0;
            // 
            // frmGridUnboundColumns
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(504, 207);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.splitContainerControl);
            this.Controls.Add(this.btnCheck);
            this.Name = "frmGridUnboundColumns";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "berechnete Spalten";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.frmGridUnboundColumns_Load);
            ((System.ComponentModel.ISupportInitialize)(this.lstItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl)).EndInit();
            this.splitContainerControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ptxtCaption.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptxtExpression.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(((DevExpress.XtraEditors.ComboBoxEdit)this.cmbColumnType).Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ptxtFormatstring.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
