/*
 * Static helpers for DevExpress grid and pivot controls. They cover saving and restoring view
 * layouts as XML, reading and setting selection, focus and search, copying rows out as DataTables
 * or tab-separated text, building ordinary and calculated columns, switching a grid between
 * banded, card and layout views, and colouring rows through format conditions. Most methods take a
 * GridControl and compare the runtime class name of its DefaultView with a fixed list of names.
 * They then cast to that class and call the same member in each branch. Save and restore share one
 * option set, and both reload and view switching go through restore. Errors are mostly caught and
 * either shown with SDMessageBox or dropped.
 */
namespace ZallaFen {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Container;

    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.BandedGrid;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Card;
    using DevExpress.XtraGrid.Views.Layout;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;

    using DevExpress.XtraEditors.ViewInfo;
    using DevExpress.XtraEditors.Repository;

    using DevExpress.Utils;
    using DevExpress.Utils.Paint;

    using DevExpress.XtraPivotGrid;

    using DevExpress.Skins;

    /// <summary>
    /// The class holds no fields, and every method works only on the controls, views and paths
    /// passed in, so the calls need no set-up order. Branches compare GetType().Name with literal
    /// names, so a view whose runtime class has any other name falls through every case, even a
    /// subclass of a handled view. Most methods then do nothing or return their starting value
    /// (null, 0, an empty string or -1). Wherever AdvBandedGridView is matched by name,
    /// SDAdvBandedGridView is matched too and cast to AdvBandedGridView, so that cast only works if
    /// it derives from it.
    /// </summary>
    public static class SDGridHelper {   
         /// <summary>
        /// Wird ein Dialog angezeigt
        /// </summary>
        /// <param name="frmX"></param>
        /// <param name="sText"></param>
        /// <param name="sCaption"></param>
        /// <returns></returns>
        static System.Windows.Forms.DialogResult DisplayDialog(System.Windows.Forms.IWin32Window frmX, string sText, string sCaption) {
             // Returns whatever SDMessageBox.Show gives back for a Yes/No question box.
             // SaveGridLayout treats DialogResult.No as cancel and any other result as consent to
             // delete the existing file, so closing the box some other way also counts as consent.
             return SDMessageBox.Show(frmX, sText, sCaption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);

        }

        //==================================================================================================================
        public static void SaveGridLayout(DevExpress.XtraGrid.GridControl ctlX, string Path){
            // Shorthand that asks the user before an existing layout file at Path is replaced.
            SaveGridLayout(ctlX, Path, true);
        }
        public static void SaveGridLayout(DevExpress.XtraGrid.GridControl ctlX, string Path, bool UseDialog) {
            try {

                // Both switches below key on this name. For a view type outside the listed names
                // neither switch matches, so the file is neither deleted nor written, and no
                // message appears.
                string sGridViewType = ctlX.DefaultView.GetType().Name;
                switch (sGridViewType) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                    case "BandedGridView":
                    case "GridView":
                    case "CardView":
                    case "LayoutView": {
                            // An existing file is removed before the new layout is written. The
                            // old layout therefore survives only if the user answers No, or if an
                            // exception stops the method before the delete.
                            if (System.IO.File.Exists(Path)) {
                                if (UseDialog) {
                                    // Answering No returns straight away, skipping both the delete
                                    // and the second switch, so the call leaves the file exactly
                                    // as it was.
                                    if (DisplayDialog(ctlX.FindForm(), "Bestehendes Layout löschen ?", "SD-Win") == DialogResult.No) {
                                        return;
                                    } else {
                                        System.IO.File.Delete(Path);
                                    }
                                } else {
                                    // With UseDialog false the old file is removed without asking,
                                    // which is what callers that save silently rely on.
                                    System.IO.File.Delete(Path);
                                }
                            }
                        }
                        break;                        
                } //switch (sGridViewType) {

                // Each case casts to its concrete view class and calls SaveLayoutToXml with the
                // options from GetLayout. RestoreGridLayout reads with the same options, so what
                // is written here is what restore expects.
                switch (sGridViewType) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        ((DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)ctlX.DefaultView).SaveLayoutToXml(Path, GetLayout());
                        break;
                    case "BandedGridView":
                        ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)ctlX.DefaultView).SaveLayoutToXml(Path, GetLayout());
                        break;
                    case "GridView":
                        ((DevExpress.XtraGrid.Views.Grid.GridView)ctlX.DefaultView).SaveLayoutToXml(Path, GetLayout());
                        break;
                    case "CardView":
                        ((DevExpress.XtraGrid.Views.Card.CardView)ctlX.DefaultView).SaveLayoutToXml(Path, GetLayout());
                        break;
                    case "LayoutView":
                        ((DevExpress.XtraGrid.Views.Layout.LayoutView)ctlX.DefaultView).SaveLayoutToXml(Path, GetLayout());
                        break;                        
                } //switch (sGridViewType) {

            } catch (System.Exception exc) {
                // Any exception from the delete, the cast or the write ends here. Its message is
                // shown on the grid's form and nothing is rethrown, so the caller cannot tell
                // success from failure. If the delete already ran, the old layout file is gone.
                SDMessageBox.Show(ctlX.FindForm(), exc.Message);
            }
        }
        /// <summary>
        /// A new OptionsLayoutGrid is built on each call, and both SaveGridLayout and
        /// RestoreGridLayout use it. Changing a flag here changes what is stored and what is read
        /// back in the same way, but files written earlier keep their old content.
        /// </summary>
        static OptionsLayoutGrid GetLayout() {
            OptionsLayoutGrid opt = new OptionsLayoutGrid();
            opt.StoreAllOptions = true;
            opt.StoreVisualOptions = true;
            opt.Columns.StoreAppearance = true;
            opt.Columns.StoreLayout = true;
            opt.Columns.StoreAllOptions = true;
            // RemoveOldColumns false keeps columns the view has but the file lacks, so a layout
            // saved before a column existed does not remove that column on restore.
            opt.Columns.RemoveOldColumns = false;
            opt.Columns.AddNewColumns = true;
            // StoreDataSettings includes the view's data shaping, such as sorting, grouping and
            // filtering, in the stored layout, so a restore brings those back along with column
            // positions and appearance.
            opt.StoreDataSettings = true;
            opt.StoreAppearance = true;
            return opt;
        }

        //==================================================================================================================
        /// <summary>
        /// Alle Spalten werden entfernt und mit dem gespeicherten Layout, wieder hergestellt
        /// </summary>
        /// <param name="grd"></param>
        /// <param name="usrId"></param>
        /// <param name="sPathToXml"></param>
        public static void ReloadGridLayout(DevExpress.XtraGrid.GridControl grd, string usrId, string sPathToXml) {
            try {
                // Set when the grid holds any repository items at all. It then means those items
                // are recorded before the restore and rebuilt afterwards, keyed by field name.
                bool isNewCol = false;
                
                ParamString pm = null;

                // The path is taken as given. The layout is only reloaded when a file exists
                // there; otherwise the whole method does nothing.
                string SpalteXml = sPathToXml;
                string sFieldName = "";
                if (System.IO.File.Exists(SpalteXml)) {
                    // Each entry is a ParamString holding the field name and tag of one named
                    // repository item. They are recorded before RestoreGridLayout replaces the
                    // view's columns, because the columns found after the restore are new objects.
                    ArrayList alRepositoryItems = new ArrayList();
                    if (((EditorContainer)grd).RepositoryItems.Count > 0) {
                        isNewCol = true;
                        for (int i = 0; i < ((EditorContainer)grd).RepositoryItems.Count; i++) {
                            // Items with an empty or null Name are skipped. For the others, the
                            // part after the first underscore is taken as the field name, so
                            // "rep_Notes" gives "Notes" and "rep_Note_Text" gives "Note". A name
                            // with no underscore yields a one-element array, the index 1 access
                            // throws, and the outer catch shows the message.
                            if (!string.IsNullOrEmpty(((EditorContainer)grd).RepositoryItems[i].Name)) {
                                pm = new ParamString("");
                                pm.SetValue("FieldName", ((EditorContainer)grd).RepositoryItems[i].Name.Split('_')[1]);
                                pm.SetValue("ColumnTag", DataHandler.CString(((EditorContainer)grd).RepositoryItems[i].Tag));
                                alRepositoryItems.Add(pm);
                            }
                        }
                    }

                    // UseDialog false is passed because the Exists check above already covers the
                    // missing-file case. After this call the view's columns are the ones restored
                    // from the XML, and the loop below looks each recorded field up again by name.
                    RestoreGridLayout(grd, SpalteXml, false);

                    if (isNewCol) {
                        // Runs once per recorded field. Each pass takes the repository item
                        // currently at position 0, removes it, and, if the field still has a
                        // column, puts an item of the same kind named rep_<field> into the
                        // repository and makes it that column's editor.
                        for (int c = 0; c < alRepositoryItems.Count; c++) {
                            // The branch is chosen by the runtime class name of the item at
                            // position 0. Only rich text, memo, check and progress bar items are
                            // handled; for any other kind the pass removes nothing and assigns
                            // nothing.
                            string sRepositoryItemName = ((EditorContainer)grd).RepositoryItems[0].GetType().Name;
                            pm = (ParamString)alRepositoryItems[c];
                            // GetValue returns the value stored under FieldName above, so the name
                            // split from the item's Name is what gets looked up in the restored
                            // view.
                            sFieldName = pm.GetValue("FieldName").ToString();
                                switch (sRepositoryItemName) {
                                    case "RepositoryItemRichTextEdit": {
                                            RepositoryItemRichTextEdit r1 = ((EditorContainer)grd).RepositoryItems[0] as RepositoryItemRichTextEdit;
                                            ((EditorContainer)grd).RepositoryItems.Remove(r1);
                                            GridColumn col = GetGridColumn(grd, sFieldName);
                                            // When the restored layout no longer has a column for
                                            // this field, the removed item is not replaced. The
                                            // break leaves only the switch, and the loop goes on
                                            // with the next recorded field.
                                            if (col == null) {
                                                break;
                                            }
                                            //===================================
                                            RepositoryItemRichTextEdit reEditX2 = ((EditorContainer)grd).RepositoryItems.Add("RichTextEdit") as RepositoryItemRichTextEdit;
                                            // The new item gets the rep_<field> name, so a later
                                            // reload can split the field name off again the same
                                            // way.
                                            reEditX2.Name = string.Format("rep_{0}", sFieldName);
                                            // Exports use the cell's displayed text, and the
                                            // stored content is read as RTF when the cell is shown
                                            // or edited.
                                            reEditX2.ExportMode = ExportMode.DisplayText;
                                            reEditX2.DocumentFormat = DevExpress.XtraRichEdit.DocumentFormat.Rtf;
                                            col.ColumnEdit = reEditX2;
                                            ((EditorContainer)grd).RepositoryItems.Add(reEditX2);

                                        }
                                        break;
                                    case "RepositoryItemMemoEdit": {
                                            RepositoryItemMemoEdit r2 = ((EditorContainer)grd).RepositoryItems[0] as RepositoryItemMemoEdit;
                                            ((EditorContainer)grd).RepositoryItems.Remove(r2);
                                            GridColumn col = GetGridColumn(grd, sFieldName);
                                            // Same rule as the rich text branch: a field without a
                                            // restored column loses its memo item and gets none
                                            // back.
                                            if (col == null) {
                                                break;
                                            }
                                            //===================================
                                            RepositoryItemMemoEdit reEditX3 = ((EditorContainer)grd).RepositoryItems.Add("MemoEdit") as RepositoryItemMemoEdit;
                                            // Named like the rich text item, so the next reload
                                            // can map it back to its field.
                                            reEditX3.Name = string.Format("rep_{0}", sFieldName);
                                            reEditX3.ExportMode = ExportMode.DisplayText;
                                            col.ColumnEdit = reEditX3;
                                            ((EditorContainer)grd).RepositoryItems.Add(reEditX3);
                                        }
                                        break;
                                    case "RepositoryItemCheckEdit": {
                                            // Unlike the other branches, the same check item
                                            // object is renamed and put back rather than a new one
                                            // created, so any settings it carried, such as checked
                                            // and unchecked values, stay as they were.
                                            RepositoryItemCheckEdit r3 = ((EditorContainer)grd).RepositoryItems[0] as RepositoryItemCheckEdit;
                                            ((EditorContainer)grd).RepositoryItems.Remove(r3);
                                            GridColumn col = GetGridColumn(grd, sFieldName);
                                            if (col == null) {
                                                break;
                                            }
                                            //===================================
                                            
                                            r3.Name = string.Format("rep_{0}", sFieldName);                                            
                                            // Exports use the display text, as with the other
                                            // rebuilt items, rather than the raw boolean value.
                                            r3.ExportMode = ExportMode.DisplayText;
                                            col.ColumnEdit = r3;
                                            ((EditorContainer)grd).RepositoryItems.Add(r3);
                                        }
                                        break;
                                    case "RepositoryItemProgressBar": {
                                            // The progress bar item is removed here and a new one
                                            // is created below under the editor name
                                            // ProgressBarControl, then bound to the column like
                                            // the others.
                                            RepositoryItemProgressBar r6 = ((EditorContainer)grd).RepositoryItems[0] as RepositoryItemProgressBar;
                                            ((EditorContainer)grd).RepositoryItems.Remove(r6);
                                            GridColumn col = GetGridColumn(grd, sFieldName);
                                            if (col == null) {
                                                break;
                                            }
                                            //===================================
                                            RepositoryItemProgressBar reEditX7 = ((EditorContainer)grd).RepositoryItems.Add("ProgressBarControl") as RepositoryItemProgressBar;
                                            reEditX7.Name = string.Format("rep_{0}", sFieldName);
                                            reEditX7.ExportMode = ExportMode.DisplayText;
                                            col.ColumnEdit = reEditX7;
                                            ((EditorContainer)grd).RepositoryItems.Add(reEditX7);
                                        }
                                        break;  

                                } //switch (((EditorContainer)grd).RepositoryItems[0].GetType().Name) {

                        } //for (int c = 0; c < alRepositoryItems.Count; c++) {                   
                    } //if (isNewCol) {
                }
            } catch (Exception exc) {
                Exception ex2 = new Exception("Durch die Erweiterung an Spalten muss das Tabellenlayout neu erstellt werden!" + Environment.NewLine + exc.Message, exc.InnerException);
                // Only the message of the caught exception is shown, and nothing is rethrown. A
                // failure partway through leaves the grid and its repository in whatever state
                // they had reached.
                SDMessageBox.Show(grd.FindForm(), exc.Message);
            }
        }

        //==================================================================================================================
        /// <summary>
        /// Alle Spalten werden entfernt und mit dem gespeicherten Layout, wieder hergestellt 
        /// </summary>
        /// <param name="grd"></param>
        public static void RestoreGridLayout(DevExpress.XtraGrid.GridControl ctlX, string Path, bool UseDialog) {
            try {
                // With no file there is nothing to restore and the grid is left untouched. A note
                // is shown only when UseDialog is true, so ReloadGridLayout and ChangeViewType,
                // which check existence first, never reach the note.
                if (!System.IO.File.Exists(Path)) {
                    if (UseDialog == true) {
                        System.Windows.Forms.DialogResult drDia;
                        string sText = "Es wurde noch kein Layout gespeichert !";
                        drDia = SDMessageBox.Show(ctlX.FindForm(), sText, "SD-Win", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                } else {
                    // As in SaveGridLayout, only the listed class names are handled. For any other
                    // view the file exists but nothing is restored, and no message says so.
                    string sGridViewType = ctlX.DefaultView.GetType().Name;
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView gridViewAdvBandedX = null;
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView gridViewX = null;
                    DevExpress.XtraGrid.Views.Grid.GridView gridView1X = null;
                    DevExpress.XtraGrid.Views.Card.CardView cardViewX = null;
                    DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1X = null;

                    switch (sGridViewType) {
                        case "AdvBandedGridView":
                        case "SDAdvBandedGridView":
                            gridViewAdvBandedX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)ctlX.DefaultView;
                          // The control is hidden and updates are suspended while its columns are
                          // torn down and rebuilt, so no half-restored state is painted.
                          // ForceInitialize runs first so the view is fully set up before its
                          // column lists are cleared.
                          ctlX.Visible = false;
                          ctlX.ForceInitialize();
                            ctlX.BeginUpdate();
                            // Only bands with Visible set are emptied here, before the view's own
                            // column list is cleared below.
                            for (int ib = 0; ib < gridViewAdvBandedX.Bands.Count; ib++) {
                                if (gridViewAdvBandedX.Bands[ib].Visible) {
                                    gridViewAdvBandedX.Bands[ib].Columns.Clear();
                                }
                            }
                            gridViewAdvBandedX.Columns.Clear();

                            // Restoring into a view without columns means the file decides which
                            // columns exist. The options from GetLayout add columns that appear
                            // only in the file.
                            // EndUpdate and Visible = true run even if RestoreLayoutFromXml
                            // throws, so the grid does not stay hidden.
                            try {
                                gridViewAdvBandedX.RestoreLayoutFromXml(Path, GetLayout());
                            } finally {
                                ctlX.EndUpdate();
                                ctlX.Visible = true;
                            }
                            break;
                        case "BandedGridView":
                            // Same sequence as the advanced banded case, applied to the plain
                            // banded view class.
                            gridViewX = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)ctlX.DefaultView;
                            ctlX.Visible = false;
                            ctlX.ForceInitialize();
                            ctlX.BeginUpdate();
                            for (int ib = 0; ib < gridViewX.Bands.Count; ib++) {
                                if (gridViewX.Bands[ib].Visible) {
                                    gridViewX.Bands[ib].Columns.Clear();
                                }
                            }
                            gridViewX.Columns.Clear();

                            // An exception from RestoreLayoutFromXml passes through the finally,
                            // so the control is shown again, and then ends in the outer catch,
                            // which only shows its message.
                            try {
                                gridViewX.RestoreLayoutFromXml(Path, GetLayout());
                            } finally {
                                ctlX.EndUpdate();
                                ctlX.Visible = true;
                            }
                            break;
                        case "GridView":
                            // Plain grid views have no bands, so only the view's column list is
                            // cleared before restoring.
                            gridView1X = (DevExpress.XtraGrid.Views.Grid.GridView)ctlX.DefaultView;
                            ctlX.Visible = false;
                            ctlX.ForceInitialize();
                            ctlX.BeginUpdate();
                            gridView1X.Columns.Clear();

                            try {
                                gridView1X.RestoreLayoutFromXml(Path, GetLayout());
                            } finally {
                                ctlX.EndUpdate();
                                ctlX.Visible = true;
                            }
                            break;
                        case "CardView":
                            // Card views also lack bands; the same hide, clear, restore and show
                            // order applies.
                            cardViewX = (DevExpress.XtraGrid.Views.Card.CardView)ctlX.DefaultView;
                            ctlX.Visible = false;
                            ctlX.ForceInitialize();
                            ctlX.BeginUpdate();
                            cardViewX.Columns.Clear();

                            try {
                                cardViewX.RestoreLayoutFromXml(Path, GetLayout());
                            } finally {
                                ctlX.EndUpdate();
                                ctlX.Visible = true;
                            }
                            break;
                        case "LayoutView":
                            // Layout views follow the same order. Their columns are cleared like
                            // the others, and the XML decides which columns come back.
                            layoutView1X = (DevExpress.XtraGrid.Views.Layout.LayoutView)ctlX.DefaultView;
                        ctlX.Visible = false;
                        ctlX.ForceInitialize();
                            ctlX.BeginUpdate();
                            layoutView1X.Columns.Clear();

                            try {
                                layoutView1X.RestoreLayoutFromXml(Path, GetLayout());
                            } finally {
                                ctlX.EndUpdate();
                                ctlX.Visible = true;
                            }
                            break;
                    } //switch (sGridViewType) {
                }                
            } catch (System.Exception exc) {
                // Errors such as an unreadable or mismatched XML file, or a failed cast, are shown
                // on the grid's form and swallowed.
                SDMessageBox.Show(ctlX.FindForm(), exc.Message);
            }
        }

        //==================================================================================================================
        public static string GetDefaultGridLayoutPath(DevExpress.XtraGrid.GridControl grdX, string sAppPath, string sUserId) {
            // Passes the runtime class name of the current default view, so a card or layout view
            // gets its own file name and a banded or plain grid view gets the shared default one.
            string sViewType = grdX.DefaultView.GetType().Name;
            return GetDefaultGridLayoutPath(grdX, sAppPath, sUserId, sViewType);
        }
        /// <summary>
        /// Builds the path as the app path, then Layout\, then the grid name, an optional _Card or
        /// _Layout part, then _form_user.xml. Example: app path C:\App\, grid grdMain, form
        /// frmList, user 7, view CardView gives C:\App\Layout\grdMain_Card_frmList_7.xml. The grid
        /// must sit on a form, since FindForm returning null makes the Name access throw.
        /// </summary>
        public static string GetDefaultGridLayoutPath(DevExpress.XtraGrid.GridControl grdX, string sAppPath, string sUserId, string sViewType) {
            string sRetValue = "";
            // The path passes through Routines.AddSlashToPath before "Layout\\" is appended to it.
            sAppPath = Routines.AddSlashToPath(sAppPath, true);

            switch (sViewType) {
                case "CardView":
                    sRetValue = sAppPath+ "Layout\\" + grdX.Name + "_Card_" + grdX.FindForm().Name + "_" + sUserId + ".xml";
                    break;
                case "LayoutView":
                    sRetValue = sAppPath + "Layout\\" + grdX.Name + "_Layout_" + grdX.FindForm().Name + "_" + sUserId + ".xml";
                    break;
                default:
                    // Every view name other than CardView and LayoutView lands here, so all banded
                    // and plain grid views of one grid share a single file per form and user.
                    sRetValue = sAppPath + "Layout\\" + grdX.Name + "_" + grdX.FindForm().Name + "_" + sUserId + ".xml";
                    break;
            }
            return sRetValue;
        }
        public static string GetDefaultRegistryValue(DevExpress.XtraGrid.GridControl grdX, string sUserId) {
            // Joins the form name and user id, so form frmList and user 7 give
            // "frmList_GridViewType_7". The grid itself is not part of the key, so every grid on
            // one form shares it.
            return grdX.FindForm().Name + "_GridViewType_" + sUserId;
        }

        //==================================================================================================================
        public static DataTable SelectedRowsFromGrid(DevExpress.XtraGrid.GridControl grid) {
            // The result is null unless the data source is a DataTable. Otherwise it is an empty
            // clone of the source schema, filled with copies of the selected rows' values in the
            // order GetSelectedRows returns them.
            DataTable dt = null;
            if (grid.DataSource is DataTable) {
                // Clone copies the columns and constraints but no rows, so the result starts empty
                // with the same schema.
                dt = ((DataTable)grid.DataSource).Clone();

                switch (grid.DefaultView.GetType().Name) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advBandedGridView = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grid.DefaultView;
                        // Group rows are skipped because they have no DataRow behind them. The
                        // NewRow made just before the check is never added, so it does not appear
                        // in the result.
                        if (advBandedGridView.SelectedRowsCount > 0) {
                            int[] selectedIndex = advBandedGridView.GetSelectedRows();
                            for (int i = 0; i < selectedIndex.Length; i++) {
                                DataRow NewRow = dt.NewRow();
                                if (advBandedGridView.IsGroupRow(selectedIndex[i])) continue;
                                // GetDataRow maps the row handle to its source DataRow, and
                                // ItemArray copies the values into the new row. Later edits to the
                                // source do not reach the result.
                                NewRow.ItemArray = advBandedGridView.GetDataRow(selectedIndex[i]).ItemArray;
                                dt.Rows.Add(NewRow);
                            }
                        }
                        break;
                    case "BandedGridView":
                        DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.DefaultView;
                        if (bandedGridView.SelectedRowsCount > 0) {
                            int[] selectedIndex = bandedGridView.GetSelectedRows();
                            for (int i = 0; i < selectedIndex.Length; i++) {
                                DataRow NewRow = dt.NewRow();
                                if (bandedGridView.IsGroupRow(selectedIndex[i])) continue;
                                NewRow.ItemArray = bandedGridView.GetDataRow(selectedIndex[i]).ItemArray;
                                dt.Rows.Add(NewRow);
                            }
                        }
                        break;
                    case "GridView":
                        DevExpress.XtraGrid.Views.Grid.GridView gridView = (DevExpress.XtraGrid.Views.Grid.GridView)grid.DefaultView;
                        if (gridView.SelectedRowsCount > 0) {
                            int[] selectedIndex = gridView.GetSelectedRows();
                            for (int i = 0; i < selectedIndex.Length; i++) {
                                DataRow NewRow = dt.NewRow();
                                if (gridView.IsGroupRow(selectedIndex[i])) continue;
                                NewRow.ItemArray = gridView.GetDataRow(selectedIndex[i]).ItemArray;
                                dt.Rows.Add(NewRow);
                            }
                        }
                        break;
                    // Card and layout views do not group rows, so their branches copy every
                    // selected handle without a group-row check.
                    case "CardView":
                        DevExpress.XtraGrid.Views.Card.CardView cardView = (DevExpress.XtraGrid.Views.Card.CardView)grid.DefaultView;
                        if (cardView.SelectedRowsCount > 0) {
                            int[] selectedIndex = cardView.GetSelectedRows();
                            for (int i = 0; i < selectedIndex.Length; i++) {
                                DataRow NewRow = dt.NewRow();
                                NewRow.ItemArray = cardView.GetDataRow(selectedIndex[i]).ItemArray;
                                dt.Rows.Add(NewRow);
                            }
                        }
                        break;
                    case "LayoutView":
                        DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1View = (DevExpress.XtraGrid.Views.Layout.LayoutView)grid.DefaultView;
                        if (layoutView1View.SelectedRowsCount > 0) {
                            int[] selectedIndex = layoutView1View.GetSelectedRows();
                            for (int i = 0; i < selectedIndex.Length; i++) {
                                DataRow NewRow = dt.NewRow();
                                NewRow.ItemArray = layoutView1View.GetDataRow(selectedIndex[i]).ItemArray;
                                dt.Rows.Add(NewRow);
                            }
                        }
                        break;
                } //switch (grid.DefaultView.GetType().Name) {
            }
            // Returns null both for a non-DataTable source and, in effect, never for an unlisted
            // view, which gives the empty clone instead.
            return dt;
        }
       //==================================================================================================================
        public static string GetSelectedRowsClipboard(DevExpress.XtraGrid.Views.Grid.GridView view, bool includeHeader = false) {
            int SelectedRowCount = view.SelectedRowsCount;
            if (SelectedRowCount == 0) return "";
            // Only visible columns are written, in VisibleColumns order, so hidden columns never
            // reach the clipboard text.
            int ColumnCount = view.VisibleColumns.Count;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            if (includeHeader) {
                for (int i = 0; i < ColumnCount; i++) {
                    text.Append(view.VisibleColumns[i].Caption);
                    if (i != ColumnCount - 1)
                        text.Append("\t");
                }
                // The header line is always followed by CRLF, because the early return above
                // guarantees at least one row follows it.
                text.Append("\r\n");
            }
            for (int k = 0; k < SelectedRowCount; k++) {
                // The row handle comes from GetSelectedRows, read again on each pass, and the text
                // rows follow the order of that array.
                int rowHandle = view.GetSelectedRows()[k];
                for (int j = 0; j < ColumnCount; j++) {
                    // Cell display text is used, so formatted values come out as the user sees
                    // them. Each Environment.NewLine inside a cell becomes a space so that one
                    // grid row stays one text line. Tabs and lone line-feed characters inside a
                    // cell are not changed.
                    text.Append(view.GetRowCellDisplayText(rowHandle, view.VisibleColumns[j]).Replace(Environment.NewLine, " "));
                    if (j != ColumnCount - 1)
                        text.Append("\t");
                }
                // No CRLF after the last row, so pasting the text does not add an empty line.
                if (k != SelectedRowCount - 1) {
                    text.Append("\r\n");
                }
            }
            return text.ToString();
        }
        /// <summary>
        /// Same format as the selected-rows version, but it walks row handles 0 up to RowCount
        /// minus 1. With no rows it still writes the header line, with its trailing CRLF, when
        /// includeHeader is true.
        /// </summary>
        public static string GetAllRowsClipboard(DevExpress.XtraGrid.Views.Grid.GridView view, bool includeHeader = false) {
            int ColumnCount = view.VisibleColumns.Count;
            int RowCount = view.RowCount;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            if (includeHeader) {
                for (int i = 0; i < ColumnCount; i++) {
                    text.Append(view.VisibleColumns[i].Caption);
                    if (i != ColumnCount - 1)
                        text.Append("\t");
                }
                text.Append("\r\n");
            }
            for (int rowhandle = 0; rowhandle < RowCount; rowhandle++) {
                for (int i = 0; i < ColumnCount; i++) {
                    // Like the selected version, cell display text is used with line breaks turned
                    // into spaces, so each row handle becomes one line of tab-separated text.
                    text.Append(view.GetRowCellDisplayText(rowhandle, view.VisibleColumns[i]).Replace(Environment.NewLine, " "));
                    if (i != ColumnCount - 1)
                        text.Append("\t");
                }
                if (rowhandle != RowCount - 1) {
                    text.Append("\r\n");
                }
            }
            return text.ToString();
        }


        //==================================================================================================================
        public static int SelectedRowsCount(DevExpress.XtraGrid.GridControl grid) {
            // Returns 0 when the data source is not a DataTable or the view type is unlisted, the
            // same as for an empty selection, so callers cannot tell these cases apart.
            int nRetValue = 0;
            if (grid.DataSource is DataTable) {
                switch (grid.DefaultView.GetType().Name) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        nRetValue = ((DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grid.DefaultView).SelectedRowsCount;
                        break;
                    case "BandedGridView":
                        nRetValue = ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.DefaultView).SelectedRowsCount;
                        break;
                    case "GridView":
                        nRetValue = ((DevExpress.XtraGrid.Views.Grid.GridView)grid.DefaultView).SelectedRowsCount;
                        break;
                    case "CardView":
                        nRetValue = ((DevExpress.XtraGrid.Views.Card.CardView)grid.DefaultView).SelectedRowsCount;
                        break;        
                    case "LayoutView":
                        nRetValue = ((DevExpress.XtraGrid.Views.Layout.LayoutView)grid.DefaultView).SelectedRowsCount;
                        break;
                } //switch (grid.DefaultView.GetType().Name) {
            }
            return nRetValue;
        }

        //==================================================================================================================
        public static int[] SelectedRowIndex(DevExpress.XtraGrid.GridControl grid) {
            // Returns null rather than an empty array when the data source is not a DataTable or
            // the view type is unlisted. Callers must check for null before reading Length. The
            // values are row handles, not DataTable row indexes.
            int[] nRetValue = null;
            if (grid.DataSource is DataTable) {
                switch (grid.DefaultView.GetType().Name) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        nRetValue = ((DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grid.DefaultView).GetSelectedRows();
                        break;
                    case "BandedGridView":
                        nRetValue = ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.DefaultView).GetSelectedRows();
                        break;
                    case "GridView":
                        nRetValue = ((DevExpress.XtraGrid.Views.Grid.GridView)grid.DefaultView).GetSelectedRows();
                        break;
                    case "CardView":
                        nRetValue = ((DevExpress.XtraGrid.Views.Card.CardView)grid.DefaultView).GetSelectedRows();
                        break;
                    case "LayoutView":
                        nRetValue = ((DevExpress.XtraGrid.Views.Layout.LayoutView)grid.DefaultView).GetSelectedRows();
                        break;
                } //switch (grid.DefaultView.GetType().Name) {
            }
            return nRetValue;
        }
        //==================================================================================================================
        public static void SetSelectedRowIndex(DevExpress.XtraGrid.GridControl grid, int rowIndex) {
            // Passes the handle to SelectRow of the current view; moving focus is a separate call,
            // SelectRow(GridControl, int) further down. Any exception, for example from a bad
            // handle, is swallowed, so the call fails silently.
            try {
                switch (grid.DefaultView.GetType().Name) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        ((DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grid.DefaultView).SelectRow(rowIndex);
                        break;
                    case "BandedGridView":
                        ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.DefaultView).SelectRow(rowIndex);
                        break;
                    case "GridView":
                        ((DevExpress.XtraGrid.Views.Grid.GridView)grid.DefaultView).SelectRow(rowIndex);
                        break;
                    case "CardView":
                        ((DevExpress.XtraGrid.Views.Card.CardView)grid.DefaultView).SelectRow(rowIndex);
                        break;
                    case "LayoutView":
                        ((DevExpress.XtraGrid.Views.Layout.LayoutView)grid.DefaultView).SelectRow(rowIndex);
                        break;
                } //switch (grid.DefaultView.GetType().Name) {
            } catch {
            }
        }
        //==================================================================================================================
        /// <summary>
        /// Ermittelt den Wert einer Spalte in der gerade fokusierten Zeile
        /// </summary>
        /// <param name="grdX"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public static string GetFocusedRowCellValue(DevExpress.XtraGrid.GridControl grdX, string FieldName) {
            // Returns an empty string when the view type is unlisted, the data source is null, the
            // focused row is a group row, or anything throws. Otherwise it returns the focused
            // row's value for FieldName, passed through DataHandler.CString.
            string sRetValue = "";
            try {
                switch (grdX.DefaultView.GetType().Name) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                    case "BandedGridView":
                    case "GridView":
                        // All four grid-style names share one branch, since both banded view
                        // classes derive from GridView, so this single cast serves them all.
                        DevExpress.XtraGrid.Views.Grid.GridView gridViewX = (DevExpress.XtraGrid.Views.Grid.GridView)grdX.DefaultView;
                        // A group row has no cell values of its own, so it is excluded here; card
                        // and layout views do not group, so their branches check only the data
                        // source.
                        if (gridViewX.IsGroupRow(gridViewX.FocusedRowHandle) == false && grdX.DataSource != null) {
                            sRetValue = DataHandler.CString(gridViewX.GetFocusedRowCellValue(FieldName));
                        }
                        break;
                    case "CardView":
                        DevExpress.XtraGrid.Views.Card.CardView cardViewX = (DevExpress.XtraGrid.Views.Card.CardView)grdX.DefaultView;
                        if (grdX.DataSource != null) {
                            sRetValue = DataHandler.CString(cardViewX.GetFocusedRowCellValue(FieldName));
                        }
                        break;
                    case "LayoutView":
                        DevExpress.XtraGrid.Views.Layout.LayoutView layoutViewX = (DevExpress.XtraGrid.Views.Layout.LayoutView)grdX.DefaultView;
                        if (grdX.DataSource != null) {
                            sRetValue = DataHandler.CString(layoutViewX.GetFocusedRowCellValue(FieldName));
                        }
                        break;
                } //switch (grdX.DefaultView.GetType().Name) {
            } catch {
            }
            return sRetValue;
        }
        //==================================================================================================================
       /// <summary>
       /// Gibt eine Liste aller Spalten zurück
       /// </summary>
       /// <param name="grdX"></param>
       /// <returns></returns>
        public static GridColumnCollection GetAllColumns(DevExpress.XtraGrid.GridControl grdX) {
            // Returns the view's live column collection, not a copy, so adding or removing through
            // it changes the grid. The result is null for an unlisted view type or if the cast
            // throws.
            GridColumnCollection retValue = null;
            try {
                switch (grdX.DefaultView.GetType().Name) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                    case "BandedGridView":
                    case "GridView":
                        DevExpress.XtraGrid.Views.Grid.GridView gridViewX = (DevExpress.XtraGrid.Views.Grid.GridView)grdX.DefaultView;
                        retValue = gridViewX.Columns;
                        break;
                    case "CardView":
                        DevExpress.XtraGrid.Views.Card.CardView cardViewX = (DevExpress.XtraGrid.Views.Card.CardView)grdX.DefaultView;
                        retValue = cardViewX.Columns;
                        break;
                    case "LayoutView":
                        DevExpress.XtraGrid.Views.Layout.LayoutView layoutViewX = (DevExpress.XtraGrid.Views.Layout.LayoutView)grdX.DefaultView;
                        retValue = layoutViewX.Columns;
                        break;
                } //switch (grdX.DefaultView.GetType().Name) {
            } catch {
            }
            return retValue;
        }
        //==================================================================================================================
       /// <summary>
       /// Gibt eine Liste aller unbound Spalten zurück
       /// </summary>
       /// <param name="grdX"></param>
       /// <returns></returns>
       public static List<GridColumn> GetAllUnboundColumns(DevExpress.XtraGrid.GridControl grdX) {
           // Collects every column whose UnboundType is anything other than Bound, in the view's
           // column order. Unlisted views and exceptions give an empty list, never null, which
           // HasUnboundColumn and the numbering in AddUnboundColumn depend on.
           List<GridColumn> retValue = new List<GridColumn>();
            try {
                switch (grdX.DefaultView.GetType().Name) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                    case "BandedGridView":
                    case "GridView":
                        DevExpress.XtraGrid.Views.Grid.GridView gridViewX = (DevExpress.XtraGrid.Views.Grid.GridView)grdX.DefaultView;
                        for (int i = 0; i < gridViewX.Columns.Count; i++) {
                            if (gridViewX.Columns[i].UnboundType != DevExpress.Data.UnboundColumnType.Bound) {
                                retValue.Add(gridViewX.Columns[i]);
                            }
                        }
                        break;
                    case "CardView":
                        DevExpress.XtraGrid.Views.Card.CardView cardViewX = (DevExpress.XtraGrid.Views.Card.CardView)grdX.DefaultView;
                        for (int i = 0; i < cardViewX.Columns.Count; i++) {
                            if (cardViewX.Columns[i].UnboundType != DevExpress.Data.UnboundColumnType.Bound) {
                                retValue.Add(cardViewX.Columns[i]);
                            }
                        }
                        break;
                    case "LayoutView":
                        DevExpress.XtraGrid.Views.Layout.LayoutView layoutViewX = (DevExpress.XtraGrid.Views.Layout.LayoutView)grdX.DefaultView;
                        for (int i = 0; i < layoutViewX.Columns.Count; i++) {
                            if (layoutViewX.Columns[i].UnboundType != DevExpress.Data.UnboundColumnType.Bound) {
                                retValue.Add(layoutViewX.Columns[i]);
                            }
                        }
                        break;
                } //switch (grdX.DefaultView.GetType().Name) {
            } catch {
            }
            return retValue;
        }

        //==================================================================================================================
        /// <summary>
        /// Gibt eine Liste aller unbound Spalten zurück
        /// </summary>
        /// <param name="grdX"></param>
        /// <returns></returns>
        public static List<PivotGridField> GetAllUnboundColumns(DevExpress.XtraPivotGrid.PivotGridControl grdX) {
            // Same rule for pivot fields: any field not of UnboundType Bound is returned, and an
            // error leaves the list empty rather than null.
            List<PivotGridField> retValue = new List<PivotGridField>();
            try {
                for (int i = 0; i < grdX.Fields.Count; i++) {
                        if (grdX.Fields[i].UnboundType != DevExpress.Data.UnboundColumnType.Bound) {
                            retValue.Add(grdX.Fields[i]);
                        }
                    }
            } catch {
            }
            return retValue;
        }

        //==================================================================================================================
        /// <summary>
        /// Setzt die SortCommandMenu, Filtering und andere Funktionen für den Grid
        /// </summary>
        /// <param name="ctlX"></param>
        public static void SetGridFunctions(DevExpress.XtraGrid.GridControl ctlX, bool bEnableMenus, bool bEnableFiltering) {
            // Turns the active filter, the filter editor and the MRU filter lists on or off
            // together. For the three grid-style views it also switches the column, footer and
            // group panel menus. Card and layout views get only the filter part, so bEnableMenus
            // has no effect on them. An unlisted view type is left unchanged.
            switch (ctlX.DefaultView.GetType().Name) {
                case "AdvBandedGridView":
                case "SDAdvBandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView gridViewAdvBandedX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)ctlX.DefaultView;
                    // ActiveFilterEnabled false suspends the current filter without deleting it,
                    // so switching filtering back on restores the same rows.
                    gridViewAdvBandedX.ActiveFilterEnabled = bEnableFiltering;
                    gridViewAdvBandedX.OptionsFilter.AllowFilterEditor = bEnableFiltering;
                    gridViewAdvBandedX.OptionsFilter.AllowColumnMRUFilterList = bEnableFiltering;
                    gridViewAdvBandedX.OptionsFilter.AllowMRUFilterList = bEnableFiltering;
                    gridViewAdvBandedX.OptionsMenu.EnableColumnMenu = bEnableMenus;
                    gridViewAdvBandedX.OptionsMenu.EnableFooterMenu = bEnableMenus;
                    gridViewAdvBandedX.OptionsMenu.EnableGroupPanelMenu = bEnableMenus;
                    break;
                case "BandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridViewX = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)ctlX.DefaultView;
                    bandedGridViewX.ActiveFilterEnabled = bEnableFiltering;
                    bandedGridViewX.OptionsFilter.AllowFilterEditor = bEnableFiltering;
                    bandedGridViewX.OptionsFilter.AllowColumnMRUFilterList = bEnableFiltering;
                    bandedGridViewX.OptionsFilter.AllowMRUFilterList = bEnableFiltering;
                    bandedGridViewX.OptionsMenu.EnableColumnMenu = bEnableMenus;
                    bandedGridViewX.OptionsMenu.EnableFooterMenu = bEnableMenus;
                    bandedGridViewX.OptionsMenu.EnableGroupPanelMenu = bEnableMenus;
                    break;
                case "GridView":
                    DevExpress.XtraGrid.Views.Grid.GridView gridView1X = (DevExpress.XtraGrid.Views.Grid.GridView)ctlX.DefaultView;
                    gridView1X.ActiveFilterEnabled = bEnableFiltering;
                    gridView1X.OptionsFilter.AllowFilterEditor = bEnableFiltering;
                    gridView1X.OptionsFilter.AllowColumnMRUFilterList = bEnableFiltering;
                    gridView1X.OptionsFilter.AllowMRUFilterList = bEnableFiltering;
                    gridView1X.OptionsMenu.EnableColumnMenu = bEnableMenus;
                    gridView1X.OptionsMenu.EnableFooterMenu = bEnableMenus;
                    gridView1X.OptionsMenu.EnableGroupPanelMenu = bEnableMenus;
                    break;
                case "CardView":
                    DevExpress.XtraGrid.Views.Card.CardView cardViewX = (DevExpress.XtraGrid.Views.Card.CardView)ctlX.DefaultView;
                    cardViewX.ActiveFilterEnabled = bEnableFiltering;
                    cardViewX.OptionsFilter.AllowFilterEditor = bEnableFiltering;
                    cardViewX.OptionsFilter.AllowColumnMRUFilterList = bEnableFiltering;
                    cardViewX.OptionsFilter.AllowMRUFilterList = bEnableFiltering;
                    break;
                case "LayoutView":
                    DevExpress.XtraGrid.Views.Layout.LayoutView layoutViewX = (DevExpress.XtraGrid.Views.Layout.LayoutView)ctlX.DefaultView;
                    layoutViewX.ActiveFilterEnabled = bEnableFiltering;
                    layoutViewX.OptionsFilter.AllowFilterEditor = bEnableFiltering;
                    layoutViewX.OptionsFilter.AllowColumnMRUFilterList = bEnableFiltering;
                    layoutViewX.OptionsFilter.AllowMRUFilterList = bEnableFiltering;
                    break;
            } //switch (ctlX.DefaultView.GetType().Name) {
        }

        //==================================================================================================================
        /// <summary>
        /// Setzt die SortCommandMenu 
        /// </summary>
        /// <param name="ctlX"></param>
        public static void SetGridIncrementalSearch(DevExpress.XtraGrid.GridControl ctlX, bool bEnableSearch) {
            // Only the three grid-style views are handled. For card and layout views, and for any
            // unlisted type, the call does nothing.
            switch (ctlX.DefaultView.GetType().Name) {
                case "AdvBandedGridView":
                case "SDAdvBandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advBandedGridViewX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)ctlX.DefaultView;
                    advBandedGridViewX.OptionsBehavior.AllowIncrementalSearch = bEnableSearch;
                    // Turning search off also ends a search already in progress, so no half-typed
                    // search text stays active.
                    if (bEnableSearch == false) {
                        advBandedGridViewX.StopIncrementalSearch();
                    }
                    break;
                case "BandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridViewX = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)ctlX.DefaultView;
                    bandedGridViewX.OptionsBehavior.AllowIncrementalSearch = bEnableSearch;
                    if (bEnableSearch == false) {
                        bandedGridViewX.StopIncrementalSearch();
                    }
                    break;
                case "GridView":
                    DevExpress.XtraGrid.Views.Grid.GridView gridViewX = (DevExpress.XtraGrid.Views.Grid.GridView)ctlX.DefaultView;
                    gridViewX.OptionsBehavior.AllowIncrementalSearch = bEnableSearch;
                    if (bEnableSearch == false) {
                        gridViewX.StopIncrementalSearch();
                    }
                    break;
            } //switch (ctlX.DefaultView.GetType().Name) {
        }

        //==================================================================================================================
        public static void SetEditModeOfDataGrids(Control ctlX, bool bAllowEdit) {
            // The switch uses the control's own runtime class name, so only controls named
            // DataGrid, SDDataGrid or GridControl are touched. A subclass of GridControl with
            // another name is ignored, and an unlisted view inside a GridControl changes nothing.
            switch (ctlX.GetType().Name) {
                case "DataGrid":
                case "SDDataGrid":
                    System.Windows.Forms.DataGrid gridX = ctlX as System.Windows.Forms.DataGrid;
                    gridX.ReadOnly = !bAllowEdit;
                    if (bAllowEdit == true) {
                        // The WinForms DataGrid branch colours only the first table style, so the
                        // grid must have at least one. Alternating rows are set to the same
                        // colour, so a read-only grid looks uniformly grey and an editable one
                        // uniformly white.
                        gridX.TableStyles[0].BackColor = System.Drawing.Color.White;
                    } else {
                        gridX.TableStyles[0].BackColor = SystemColors.ControlLight;
                    }
                    gridX.TableStyles[0].AlternatingBackColor = gridX.TableStyles[0].BackColor;
                    break;
                case "GridControl":
                    DevExpress.XtraGrid.GridControl gridControlX = ctlX as DevExpress.XtraGrid.GridControl;
                    switch (gridControlX.DefaultView.GetType().Name) {
                        case "AdvBandedGridView":
                        case "SDAdvBandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advGridView1X = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)gridControlX.DefaultView;
                            // Editable on the view and AllowEdit and ReadOnly on each column are
                            // all set from the one flag, so afterwards no column keeps a separate
                            // editing rule. Row adding and deleting follow the same flag through
                            // DefaultBoolean.
                            advGridView1X.OptionsBehavior.Editable = bAllowEdit;
                            advGridView1X.OptionsBehavior.AllowDeleteRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            advGridView1X.OptionsBehavior.AllowAddRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            // Only columns present at the time of the call are changed; columns
                            // added later keep their own settings.
                            foreach (BandedGridColumn col in advGridView1X.Columns) {
                                col.OptionsColumn.AllowEdit = bAllowEdit;
                                col.OptionsColumn.ReadOnly = !bAllowEdit;
                            }
                            break;
                        case "BandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView1X = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)gridControlX.DefaultView;
                            bandedGridView1X.OptionsBehavior.Editable = bAllowEdit;
                            bandedGridView1X.OptionsBehavior.AllowDeleteRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            bandedGridView1X.OptionsBehavior.AllowAddRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            foreach (BandedGridColumn col in bandedGridView1X.Columns) {
                                col.OptionsColumn.AllowEdit = bAllowEdit;
                                col.OptionsColumn.ReadOnly = !bAllowEdit;
                            }
                            break; 
                        case "GridView":
                            DevExpress.XtraGrid.Views.Grid.GridView gridView1X = (DevExpress.XtraGrid.Views.Grid.GridView)gridControlX.DefaultView;
                            gridView1X.OptionsBehavior.Editable = bAllowEdit;
                            gridView1X.OptionsBehavior.AllowDeleteRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            gridView1X.OptionsBehavior.AllowAddRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            foreach (GridColumn col in gridView1X.Columns) {
                                col.OptionsColumn.AllowEdit = bAllowEdit;
                                col.OptionsColumn.ReadOnly = !bAllowEdit;
                            }
                            break;
                        case "CardView":
                            DevExpress.XtraGrid.Views.Card.CardView cardView1X = (DevExpress.XtraGrid.Views.Card.CardView)gridControlX.DefaultView;
                            cardView1X.OptionsBehavior.Editable = bAllowEdit;
                            cardView1X.OptionsBehavior.AllowDeleteRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            cardView1X.OptionsBehavior.AllowAddRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            foreach (GridColumn col in cardView1X.Columns) {
                                col.OptionsColumn.AllowEdit = bAllowEdit;
                                col.OptionsColumn.ReadOnly = !bAllowEdit;
                            }
                            break;
                        case "LayoutView":
                            DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1X = (DevExpress.XtraGrid.Views.Layout.LayoutView)gridControlX.DefaultView;
                            layoutView1X.OptionsBehavior.Editable = bAllowEdit;
                            layoutView1X.OptionsBehavior.AllowDeleteRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            layoutView1X.OptionsBehavior.AllowAddRows = bAllowEdit == true ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                            foreach (GridColumn col in layoutView1X.Columns) {
                                col.OptionsColumn.AllowEdit = bAllowEdit;
                                col.OptionsColumn.ReadOnly = !bAllowEdit;
                            }
                            break;
                    } //switch (gridControlX.DefaultView.GetType().Name) {
                    break;
            } //switch (ctlX.GetType().Name) {
        }

        //==================================================================================================================
       /// <summary>
       /// Ändert die Schriftart des Grids und der RepositoryItems
       /// </summary>
       /// <param name="ctlX"></param>
       /// <param name="fontName"></param>
        public static void SetFont(DevExpress.XtraGrid.GridControl ctlX, string fontName, float fontSize = -1) {

            // A request for the default font name returns at once, even if a different size is
            // passed. A fontSize of -1 selects the FontHelper overload without a size.
            if (fontName == GlobalSettings.WinFormsDefaultFontName)
                return;
            
            GridControl gridCtlX = ctlX;
            Font fontSD = null;
            
            // Column fonts are set per view type. The repository loop after the switch runs
            // whatever the view type, even when no case matched.
            switch (gridCtlX.DefaultView.GetType().Name) {
                case "AdvBandedGridView":
                case "SDAdvBandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advBandedGridViewX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)gridCtlX.DefaultView;
                    foreach (BandedGridColumn col in advBandedGridViewX.Columns) {
                        // One Font is built from the first column's cell font and then shared by
                        // every column's cell and header. With no columns, no font is built and
                        // only the repository items below change.
                        if (fontSD == null) {
                            fontSD = fontSize == -1 ? FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName) : FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName, fontSize);
                        }
                        // BeginUpdate and EndUpdate bundle the font and UseFont change into one
                        // update. UseFont must be true, or the appearance keeps using the view's
                        // font.
                        col.AppearanceCell.BeginUpdate();
                        col.AppearanceCell.Font = fontSD;
                        col.AppearanceCell.Options.UseFont = true;
                        col.AppearanceCell.EndUpdate();

                        col.AppearanceHeader.BeginUpdate();
                        col.AppearanceHeader.Font = fontSD;
                        col.AppearanceHeader.Options.UseFont = true;
                        col.AppearanceHeader.EndUpdate();
                    }
                    break;
                case "BandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView1X = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)gridCtlX.DefaultView;
                    foreach (BandedGridColumn col in bandedGridView1X.Columns) {
                        if (fontSD == null) {
                            fontSD = fontSize == -1 ? FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName) : FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName, fontSize);
                        }
                        col.AppearanceCell.BeginUpdate();
                        col.AppearanceCell.Font = fontSD;
                        col.AppearanceCell.Options.UseFont = true;
                        col.AppearanceCell.EndUpdate();

                        col.AppearanceHeader.BeginUpdate();
                        col.AppearanceHeader.Font = fontSD;
                        col.AppearanceHeader.Options.UseFont = true;
                        col.AppearanceHeader.EndUpdate();
                    }
                    break;
                case "GridView":
                    DevExpress.XtraGrid.Views.Grid.GridView gridView1X = (DevExpress.XtraGrid.Views.Grid.GridView)gridCtlX.DefaultView;
                    foreach (GridColumn col in gridView1X.Columns) {
                        if (fontSD == null) {
                            fontSD = fontSize == -1 ? FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName) : FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName, fontSize);
                        }
                        col.AppearanceCell.BeginUpdate();
                        col.AppearanceCell.Font = fontSD;
                        col.AppearanceCell.Options.UseFont = true;
                        col.AppearanceCell.EndUpdate();

                        col.AppearanceHeader.BeginUpdate();
                        col.AppearanceHeader.Font = fontSD;
                        col.AppearanceHeader.Options.UseFont = true;
                        col.AppearanceHeader.EndUpdate();
                    }
                    break;
                case "CardView":
                    DevExpress.XtraGrid.Views.Card.CardView cardView1X = (DevExpress.XtraGrid.Views.Card.CardView)gridCtlX.DefaultView;
                    foreach (GridColumn col in cardView1X.Columns) {
                        if (fontSD == null) {
                            fontSD = fontSize == -1 ? FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName) : FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName, fontSize);
                        }
                        col.AppearanceCell.BeginUpdate();
                        col.AppearanceCell.Font = fontSD;
                        col.AppearanceCell.Options.UseFont = true;
                        col.AppearanceCell.EndUpdate();

                        col.AppearanceHeader.BeginUpdate();
                        col.AppearanceHeader.Font = fontSD;
                        col.AppearanceHeader.Options.UseFont = true;
                        col.AppearanceHeader.EndUpdate();
                    }
                    break;    
                case "LayoutView":
                    DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1X = (DevExpress.XtraGrid.Views.Layout.LayoutView)gridCtlX.DefaultView;
                    foreach (GridColumn col in layoutView1X.Columns) {
                        if (fontSD == null) {
                            fontSD = fontSize == -1 ? FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName) : FontHelper.GetFontFromFont(col.AppearanceCell.Font, fontName, fontSize);
                        }
                        col.AppearanceCell.BeginUpdate();
                        col.AppearanceCell.Font = fontSD;
                        col.AppearanceCell.Options.UseFont = true;
                        col.AppearanceCell.EndUpdate();

                        col.AppearanceHeader.BeginUpdate();
                        col.AppearanceHeader.Font = fontSD;
                        col.AppearanceHeader.Options.UseFont = true;
                        col.AppearanceHeader.EndUpdate();
                    }
                    break;
            } //switch (gridCtlX.DefaultView.GetType().Name) {
            // Only combo box, date edit and look-up edit items are changed, in both the editor and
            // the drop-down. Each gets a font derived from its own current font, not the shared
            // column font, so their styles stay their own.
            foreach (RepositoryItem it in gridCtlX.RepositoryItems) {
                switch (it.GetType().Name) {
                    case "RepositoryItemComboBox":
                        RepositoryItemComboBox repComboBoxX = (RepositoryItemComboBox)it;
                        repComboBoxX.Appearance.BeginUpdate();
                        repComboBoxX.Appearance.Font = fontSize == -1 ? FontHelper.GetFontFromFont(repComboBoxX.Appearance.Font, fontName) : FontHelper.GetFontFromFont(repComboBoxX.Appearance.Font, fontName, fontSize);
                        repComboBoxX.Appearance.EndUpdate();
                        repComboBoxX.AppearanceDropDown.BeginUpdate();
                        repComboBoxX.AppearanceDropDown.Font = fontSize == -1 ? FontHelper.GetFontFromFont(repComboBoxX.AppearanceDropDown.Font, fontName) : FontHelper.GetFontFromFont(repComboBoxX.AppearanceDropDown.Font, fontName, fontSize);
                        repComboBoxX.AppearanceDropDown.EndUpdate();
                        break;
                    case "RepositoryItemDateEdit":
                        RepositoryItemDateEdit repDateTimeX = (RepositoryItemDateEdit)it;
                        repDateTimeX.Appearance.BeginUpdate();
                        repDateTimeX.Appearance.Font = fontSize == -1 ? FontHelper.GetFontFromFont(repDateTimeX.Appearance.Font, fontName) : FontHelper.GetFontFromFont(repDateTimeX.Appearance.Font, fontName, fontSize);
                        repDateTimeX.Appearance.EndUpdate();
                        repDateTimeX.AppearanceDropDown.BeginUpdate();
                        repDateTimeX.AppearanceDropDown.Font = fontSize == -1 ? FontHelper.GetFontFromFont(repDateTimeX.AppearanceDropDown.Font, fontName) : FontHelper.GetFontFromFont(repDateTimeX.AppearanceDropDown.Font, fontName, fontSize);
                        repDateTimeX.AppearanceDropDown.EndUpdate();
                        break;
                    case "RepositoryItemLookUpEdit":
                        RepositoryItemLookUpEdit repLookUpX = (RepositoryItemLookUpEdit)it;
                        repLookUpX.Appearance.BeginUpdate();
                        repLookUpX.Appearance.Font = fontSize == -1 ? FontHelper.GetFontFromFont(repLookUpX.Appearance.Font, fontName) : FontHelper.GetFontFromFont(repLookUpX.Appearance.Font, fontName, fontSize);
                        repLookUpX.Appearance.EndUpdate();
                        repLookUpX.AppearanceDropDown.BeginUpdate();
                        repLookUpX.AppearanceDropDown.Font = fontSize == -1 ? FontHelper.GetFontFromFont(repLookUpX.AppearanceDropDown.Font, fontName) : FontHelper.GetFontFromFont(repLookUpX.AppearanceDropDown.Font, fontName, fontSize);
                        repLookUpX.AppearanceDropDown.EndUpdate();
                        break;
                } //switch (((object)it).GetType().Name) {
            } //foreach (RepositoryItem it in gridCtlX.RepositoryItems) {
        }

       //==================================================================================================================
       /// <summary>
       /// Ändert das View des Grids
       /// </summary>
       /// <param name="grdX"></param>
       /// <param name="sViewType"></param>
       /// <param name="sReloadLayoutPath"></param>
        public static bool ChangeViewType(DevExpress.XtraGrid.GridControl grdX, string sViewType, string sReloadLayoutPath) {
            // Returns false and changes nothing unless the view collection holds an advanced
            // banded view. The result is also false for any sViewType other than the three kinds
            // handled, so true means the main view was set.
            bool retValue = false;

           DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView defaultViewX = null;
            // The search stops at the first view named AdvBandedGridView or SDAdvBandedGridView,
            // so with several such views the earliest in the collection is used.
            for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                if (grdX.ViewCollection[i].GetType().Name == "AdvBandedGridView" || grdX.ViewCollection[i].GetType().Name == "SDAdvBandedGridView") {
                    defaultViewX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grdX.ViewCollection[i];
                    break;
                }
            }

            if (defaultViewX != null) {
                switch (sViewType) {
                    case "AdvBandedGridView":
                    case "SDAdvBandedGridView":
                        // Switching back to the banded view only reassigns MainView; that view's
                        // columns and settings are as they were left.
                        grdX.MainView = defaultViewX;
                        retValue = true;
                        break;
                    case "CardView":
                        DevExpress.XtraGrid.Views.Card.CardView cardViewX = null;
                        // An existing card view is reused as it is, with no layout reload. Only a
                        // newly generated one is added to the collection and, if a layout path is
                        // given and the file exists, restored from it.
                        if (SDGridHelper.HasCardView(grdX) == true) {
                            cardViewX = SDGridHelper.GetCardView(grdX);
                            grdX.MainView = cardViewX;
                        } else {
                            // GenerateCardView cannot return null here, because the banded view
                            // was found above and no card view exists yet.
                            cardViewX = SDGridHelper.GenerateCardView(grdX);
                            grdX.ViewCollection.Add(cardViewX);
                            grdX.MainView = cardViewX;
                            if (string.IsNullOrEmpty(sReloadLayoutPath) == false && System.IO.File.Exists(sReloadLayoutPath)) {
                                // The restore runs after the MainView assignment, since
                                // RestoreGridLayout acts on the grid's DefaultView rather than on
                                // a view passed in.
                                RestoreGridLayout(grdX, sReloadLayoutPath, true);
                            }
                        }
                        retValue = true;
                        break;
                    case "LayoutView":
                        DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1X = null;
                        if (SDGridHelper.HasLayoutView(grdX) == true) {
                            layoutView1X = SDGridHelper.GetLayoutView(grdX);
                            grdX.MainView = layoutView1X;
                        } else {
                            // As with card views, only a layout view generated now gets the
                            // optional reload; an existing one keeps whatever layout it has.
                            layoutView1X = SDGridHelper.GenerateLayoutView(grdX);
                            grdX.ViewCollection.Add(layoutView1X);
                            grdX.MainView = layoutView1X;
                            if (string.IsNullOrEmpty(sReloadLayoutPath) == false && System.IO.File.Exists(sReloadLayoutPath)) {
                                RestoreGridLayout(grdX, sReloadLayoutPath, true);
                            }
                        }
                        retValue = true;
                        break;
                } //switch (sViewType) {
            }        
            return retValue;
        }

        //==================================================================================================================
        public static DevExpress.XtraGrid.Views.Card.CardView GenerateCardView(DevExpress.XtraGrid.GridControl grdX) {
            // Returns the first existing card view if there is one. Otherwise it builds a new one
            // from the first advanced banded view, or returns null when the collection is empty or
            // holds none. The new view is not added to ViewCollection here; ChangeViewType adds
            // it.
            DevExpress.XtraGrid.Views.Card.CardView cardDevX = null;
            if (grdX.ViewCollection.Count > 0) {
                if (HasCardView(grdX) == true) {
                    for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                        if (grdX.ViewCollection[i].GetType().Name == "CardView") {
                            cardDevX = (DevExpress.XtraGrid.Views.Card.CardView)grdX.ViewCollection[i];
                            break;
                        }
                    }
                    return cardDevX;
                } else {

                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView defaultViewX = null;
                    for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                        if (grdX.ViewCollection[i].GetType().Name == "AdvBandedGridView" || grdX.ViewCollection[i].GetType().Name == "SDAdvBandedGridView") {
                            defaultViewX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grdX.ViewCollection[i];
                            break;
                        }
                    }

                    if (defaultViewX != null) {
                        // Passing the grid to the constructor ties the view to this control.
                        // BeginInit and EndInit group all the settings, so the view initializes
                        // once at EndInit.
                        cardDevX = new DevExpress.XtraGrid.Views.Card.CardView(grdX);
                        cardDevX.BeginInit();
                        // Editing, adding and deleting rows follow the banded view, so a read-only
                        // list stays read-only as cards.
                        cardDevX.OptionsBehavior.Editable = defaultViewX.OptionsBehavior.Editable;
                        cardDevX.OptionsBehavior.AllowDeleteRows = defaultViewX.OptionsBehavior.AllowDeleteRows;
                        cardDevX.OptionsBehavior.AllowAddRows = defaultViewX.OptionsBehavior.AllowAddRows;
                        cardDevX.OptionsBehavior.FieldAutoHeight = true;
                        cardDevX.OptionsBehavior.AllowExpandCollapse = true;
                        cardDevX.OptionsBehavior.EditorShowMode = defaultViewX.OptionsBehavior.EditorShowMode;
                        cardDevX.OptionsView.ShowCardCaption = true;
                        cardDevX.OptionsView.ShowCardExpandButton = true;
                        // The quick-customize button on cards follows the banded view's
                        // quick-hide-columns permission.
                        cardDevX.OptionsView.ShowQuickCustomizeButton = defaultViewX.OptionsCustomization.AllowQuickHideColumns;
                        cardDevX.OptionsFilter.AllowFilterEditor = defaultViewX.OptionsFilter.AllowFilterEditor;
                        cardDevX.OptionsFilter.AllowColumnMRUFilterList = defaultViewX.OptionsFilter.AllowColumnMRUFilterList;
                        cardDevX.OptionsFilter.AllowMRUFilterList = defaultViewX.OptionsFilter.AllowMRUFilterList;
                        cardDevX.ActiveFilterEnabled = defaultViewX.ActiveFilterEnabled;
                        cardDevX.FocusedCardTopFieldIndex = 0;
                        // Every generated card view gets the same name, cardView1.
                        cardDevX.Name = "cardView1";
                        // The view fills {0} in the caption format with the record number, so each
                        // card is titled with its record number.
                        cardDevX.CardCaptionFormat = "Datensatz {0}";   

                        // Each banded column is copied property by property into a new GridColumn,
                        // because a column object can belong to only one view. The editor is
                        // carried by name through ColumnEditName, so it resolves against the
                        // grid's shared repository.
                        foreach (BandedGridColumn col in defaultViewX.Columns) {
                            GridColumn colNew = new GridColumn();
                            colNew.Caption = col.Caption;
                            colNew.ColumnEditName = col.ColumnEditName;
                            colNew.CustomizationCaption = col.CustomizationCaption;
                            colNew.DisplayFormat.FormatType = col.DisplayFormat.FormatType;
                            colNew.DisplayFormat.FormatString = col.DisplayFormat.FormatString;
                            colNew.FieldName = col.FieldName;
                            // FilterInfo is assigned the banded column's object, so both columns
                            // start with the same filter condition.
                            colNew.FilterInfo = col.FilterInfo;
                            colNew.FilterMode = col.FilterMode;
                            colNew.Fixed = col.Fixed;
                            colNew.GroupFormat.FormatString = col.GroupFormat.FormatString;
                            colNew.GroupFormat.FormatType = col.GroupFormat.FormatType;
                            colNew.Name = col.Name;
                            colNew.OptionsColumn.AllowEdit = col.OptionsColumn.AllowEdit;
                            colNew.OptionsColumn.AllowFocus = col.OptionsColumn.AllowFocus;
                            colNew.OptionsColumn.AllowGroup = col.OptionsColumn.AllowGroup;
                            colNew.OptionsColumn.AllowMerge = col.OptionsColumn.AllowMerge;
                            colNew.OptionsColumn.AllowMove = col.OptionsColumn.AllowMove;
                            colNew.OptionsColumn.AllowShowHide = col.OptionsColumn.AllowShowHide;
                            colNew.OptionsColumn.AllowSort = col.OptionsColumn.AllowSort;
                            colNew.OptionsFilter.AllowAutoFilter = col.OptionsFilter.AllowAutoFilter;
                            colNew.OptionsFilter.AllowFilter = col.OptionsFilter.AllowFilter;
                            colNew.OptionsFilter.AutoFilterCondition = col.OptionsFilter.AutoFilterCondition;
                            colNew.OptionsFilter.FilterPopupMode = col.OptionsFilter.FilterPopupMode;
                            colNew.ShowButtonMode = col.ShowButtonMode;
                            colNew.ShowUnboundExpressionMenu = col.ShowUnboundExpressionMenu;
                            colNew.SortMode = col.SortMode;
                            colNew.SortOrder = col.SortOrder;
                            // Visibility and position are taken from the banded column, so hidden
                            // columns stay hidden on the cards and the order matches.
                            colNew.Visible = col.Visible;
                            colNew.VisibleIndex = col.VisibleIndex;
                            colNew.Width = col.Width;
                            cardDevX.Columns.Add(colNew);
                        }

                        cardDevX.EndInit();
                    } //if (defaultViewX != null) {
                    
                } //if (HasCardView(grdX) == true) {
            }
            return cardDevX;
        }

        //==================================================================================================================
        public static DevExpress.XtraGrid.Views.Card.CardView GetCardView(DevExpress.XtraGrid.GridControl grdX) {
            // Thin typed wrapper over GetViewType. It returns null when no view in the collection
            // is named exactly CardView.
            DevExpress.XtraGrid.Views.Base.BaseView cardX = GetViewType(grdX, "CardView");
            DevExpress.XtraGrid.Views.Card.CardView retValue = null;
            if (cardX != null) {
                retValue = (DevExpress.XtraGrid.Views.Card.CardView)cardX;
            }
            return retValue;
        }

        //==================================================================================================================
        public static bool HasCardView(DevExpress.XtraGrid.GridControl grdX) {
            // Matches by exact class name, so a subclass of CardView is not detected and
            // GenerateCardView would build a second card view.
            bool blnRetValue = false;
            for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                if (grdX.ViewCollection[i].GetType().Name == "CardView") {
                    blnRetValue = true;
                    break;
                }
            }
            return blnRetValue;
        }

        //==================================================================================================================
        public static DevExpress.XtraGrid.Views.Layout.LayoutView GenerateLayoutView(DevExpress.XtraGrid.GridControl grdX) {
            // The default card is half the grid's width and 50 pixels less than its height. For
            // example, an 800x600 grid gives a 400x550 card.
            return GenerateLayoutView(grdX, new Size((grdX.Width / 2),(grdX.Height - 50)));
        }
        public static DevExpress.XtraGrid.Views.Layout.LayoutView GenerateLayoutView(DevExpress.XtraGrid.GridControl grdX, Size cardSize) {
            // Same contract as GenerateCardView, except that a plain BandedGridView is accepted as
            // the source too. Whichever of the two banded kinds comes first in the collection is
            // used. It also builds a template card with one layout field per copied column.
            DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1X = null;
            DevExpress.XtraGrid.Views.Layout.LayoutViewCard layoutViewCard1X = null;
            if (grdX.ViewCollection.Count > 0) {
                if (HasLayoutView(grdX) == true) {
                    for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                        if (grdX.ViewCollection[i].GetType().Name == "LayoutView") {
                            layoutView1X = (DevExpress.XtraGrid.Views.Layout.LayoutView)grdX.ViewCollection[i];
                            break;
                        }
                    }
                    return layoutView1X;
                } else {

                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView defaultViewX = null;
                    for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                        if (grdX.ViewCollection[i].GetType().Name == "AdvBandedGridView" || grdX.ViewCollection[i].GetType().Name == "SDAdvBandedGridView") {
                            // Both banded kinds derive from BandedGridView, so one variable of
                            // that type holds either source.
                            defaultViewX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grdX.ViewCollection[i];
                            break;
                        } else if (grdX.ViewCollection[i].GetType().Name == "BandedGridView") {
                            defaultViewX = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grdX.ViewCollection[i];
                            break;
                        }
                    }

                    if (defaultViewX != null) {
                        layoutView1X = new DevExpress.XtraGrid.Views.Layout.LayoutView(grdX);
                        layoutView1X.BeginInit();

                        //LayoutViewCard                        
                        layoutViewCard1X = new DevExpress.XtraGrid.Views.Layout.LayoutViewCard();
                        ((System.ComponentModel.ISupportInitialize)(layoutViewCard1X)).BeginInit();
                        layoutViewCard1X.CustomizationFormText = "TemplateCard";
                        layoutViewCard1X.ExpandButtonLocation = DevExpress.Utils.GroupElementLocation.AfterText;
                        layoutViewCard1X.Name = "layoutViewCard1";
                        layoutViewCard1X.OptionsItemText.TextToControlDistance = 5;
                        layoutViewCard1X.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 2);
                        // cardSize fixes the template card size, and each field below is sized
                        // from it.
                        layoutViewCard1X.Size = cardSize;
                        layoutViewCard1X.Text = "TemplateCard";    

                        // AutoPopulateColumns false keeps the view from creating columns of its
                        // own from the data source, so only the copied columns appear.
                        layoutView1X.OptionsBehavior.AutoPopulateColumns = false;
                        // As for card views, editing, adding and deleting rows, and filter
                        // options, follow the source banded view.
                        layoutView1X.OptionsBehavior.Editable = defaultViewX.OptionsBehavior.Editable;
                        layoutView1X.OptionsBehavior.AllowDeleteRows = defaultViewX.OptionsBehavior.AllowDeleteRows;
                        layoutView1X.OptionsBehavior.AllowAddRows = defaultViewX.OptionsBehavior.AllowAddRows;
                        layoutView1X.OptionsBehavior.AllowExpandCollapse = true;
                        layoutView1X.OptionsBehavior.EditorShowMode = defaultViewX.OptionsBehavior.EditorShowMode;
                        layoutView1X.OptionsView.ShowCardCaption = true;
                        layoutView1X.OptionsView.ShowCardExpandButton = true;
                        layoutView1X.OptionsFilter.AllowFilterEditor = defaultViewX.OptionsFilter.AllowFilterEditor;
                        layoutView1X.OptionsFilter.AllowColumnMRUFilterList = defaultViewX.OptionsFilter.AllowColumnMRUFilterList;
                        layoutView1X.OptionsFilter.AllowMRUFilterList = defaultViewX.OptionsFilter.AllowMRUFilterList;
                        layoutView1X.ActiveFilterEnabled = defaultViewX.ActiveFilterEnabled;
                        layoutView1X.OptionsCarouselMode.StretchCardToViewHeight = true;
                        layoutView1X.OptionsCustomization.UseAdvancedRuntimeCustomization = true;
                        layoutView1X.OptionsCustomization.ShowSaveLoadLayoutButtons = false;
                        layoutView1X.OptionsFilter.UseNewCustomFilterDialog = true;
                        layoutView1X.OptionsView.ViewMode = DevExpress.XtraGrid.Views.Layout.LayoutViewMode.Column;
                        // Every generated layout view is named layoutView1, and the card caption
                        // shows the record number like the card view's.
                        layoutView1X.Name = "layoutView1";
                        layoutView1X.CardCaptionFormat = "Datensatz {0}";
                        layoutView1X.CardHorzInterval = 5;
                        layoutView1X.CardVertInterval = 5;

                        // Each source column becomes a LayoutViewColumn with the same field,
                        // caption, formats and options, plus a LayoutViewField placed on the
                        // template card.
                        foreach (BandedGridColumn col in defaultViewX.Columns) {
                            DevExpress.XtraGrid.Columns.LayoutViewColumn colNew = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
                            colNew.Caption = col.Caption;
                            colNew.ColumnEditName = col.ColumnEditName;
                            colNew.CustomizationCaption = col.CustomizationCaption;
                            colNew.DisplayFormat.FormatType = col.DisplayFormat.FormatType;
                            colNew.DisplayFormat.FormatString = col.DisplayFormat.FormatString;
                            colNew.FieldName = col.FieldName;
                            colNew.FilterInfo = col.FilterInfo;
                            colNew.FilterMode = col.FilterMode;
                            colNew.Fixed = col.Fixed;
                            colNew.GroupFormat.FormatString = col.GroupFormat.FormatString;
                            colNew.GroupFormat.FormatType = col.GroupFormat.FormatType;
                            // Column names get a Layout prefix, so colName becomes LayoutcolName
                            // and its field layoutViewField_LayoutcolName. This keeps them
                            // distinct from the banded view's column names.
                            colNew.Name = "Layout" + col.Name;
                            colNew.OptionsColumn.AllowEdit = col.OptionsColumn.AllowEdit;
                            colNew.OptionsColumn.AllowFocus = col.OptionsColumn.AllowFocus;
                            colNew.OptionsColumn.AllowGroup = col.OptionsColumn.AllowGroup;
                            colNew.OptionsColumn.AllowMerge = col.OptionsColumn.AllowMerge;
                            colNew.OptionsColumn.AllowMove = col.OptionsColumn.AllowMove;
                            colNew.OptionsColumn.AllowShowHide = col.OptionsColumn.AllowShowHide;
                            colNew.OptionsColumn.AllowSort = col.OptionsColumn.AllowSort;
                            colNew.OptionsFilter.AllowAutoFilter = col.OptionsFilter.AllowAutoFilter;
                            colNew.OptionsFilter.AllowFilter = col.OptionsFilter.AllowFilter;
                            colNew.OptionsFilter.AutoFilterCondition = col.OptionsFilter.AutoFilterCondition;
                            colNew.OptionsFilter.FilterPopupMode = col.OptionsFilter.FilterPopupMode;
                            colNew.ShowButtonMode = col.ShowButtonMode;
                            colNew.ShowUnboundExpressionMenu = col.ShowUnboundExpressionMenu;
                            colNew.SortMode = col.SortMode;
                            colNew.SortOrder = col.SortOrder;
                            // Visibility and visible index are not copied here; the layout field
                            // on the template card decides where each column shows.
                            colNew.Width = col.Width;

                            // The column and its field are linked both ways: the field is added to
                            // the template card's items, and the column's LayoutViewField is set
                            // to it.
                            DevExpress.XtraGrid.Views.Layout.LayoutViewField colLayoutNew = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
                            ((System.ComponentModel.ISupportInitialize)(colLayoutNew)).BeginInit();
                            colLayoutNew.Name = "layoutViewField_" + colNew.Name;
                            colLayoutNew.TextToControlDistance = 5;
                            colLayoutNew.CustomizationFormText = col.CustomizationCaption;
                            colLayoutNew.Spacing = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 2);
                            // Fields are 10 pixels narrower than the card and 30 high, so a
                            // 400-wide card gives 390x30 fields.
                            colLayoutNew.Size = new Size(cardSize.Width - 10, 30);
                            colLayoutNew.EndInit();

                            layoutViewCard1X.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { colLayoutNew });
                            
                            colNew.LayoutViewField = colLayoutNew;
                            layoutView1X.Columns.Add(colNew);
                        } 

                        ((System.ComponentModel.ISupportInitialize)(layoutViewCard1X)).EndInit();

                        // The template card is assigned only after all fields are in it and its
                        // EndInit has run; the view's EndInit then completes the setup.
                        layoutView1X.TemplateCard = layoutViewCard1X;
                        layoutView1X.EndInit();
                    } //if (defaultViewX != null) {
                } //if (HasLayoutView(grdX) == true) {
            }
            return layoutView1X;
        }


        //==================================================================================================================
        public static DevExpress.XtraGrid.Views.Layout.LayoutView GetLayoutView(DevExpress.XtraGrid.GridControl grdX) {
            // Thin typed wrapper over GetViewType. It returns null when no view is named exactly
            // LayoutView.
            DevExpress.XtraGrid.Views.Base.BaseView layoutViewX = GetViewType(grdX, "LayoutView");
            DevExpress.XtraGrid.Views.Layout.LayoutView retValue = null;
            if (layoutViewX != null) {
                retValue = (DevExpress.XtraGrid.Views.Layout.LayoutView)layoutViewX;
            }
            return retValue;
        }

        //==================================================================================================================
        public static bool HasLayoutView(DevExpress.XtraGrid.GridControl grdX) {
            // Exact class-name match, as in HasCardView, so a LayoutView subclass is not detected.
            bool blnRetValue = false;
            for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                if (grdX.ViewCollection[i].GetType().Name == "LayoutView") {
                    blnRetValue = true;
                    break;
                }
            }
            return blnRetValue;
        }

        //==================================================================================================================
        public static DevExpress.XtraGrid.Views.Base.BaseView GetViewType(DevExpress.XtraGrid.GridControl grdX, string viewType) {
            // Linear search over ViewCollection comparing exact class names. It returns the first
            // match or null, and GetCardView and GetLayoutView cast its result.
            DevExpress.XtraGrid.Views.Base.BaseView viewX = null;
            for (int i = 0; i < grdX.ViewCollection.Count; i++) {
                if (grdX.ViewCollection[i].GetType().Name == viewType) {
                    viewX = grdX.ViewCollection[i];
                    break;
                }
            }
            return viewX;
        }
        //==================================================================================================================
       /// <summary>
       /// Fügt eine neue Spalte dem Grid hinzu
       /// </summary>
       /// <param name="col"></param>
        public static void AddGridColumn(DevExpress.XtraGrid.GridControl ctlX, GridColumn col) {
            // Unlisted view types ignore the call. For banded views the column must be a
            // BandedGridColumn: otherwise the band cast throws after the column has already been
            // added to the view.
            switch (ctlX.DefaultView.GetType().Name) {
                case "AdvBandedGridView":
                case "SDAdvBandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView gridViewAdBandedX = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)ctlX.DefaultView;
                    gridViewAdBandedX.Columns.Add(col);
                    // The column is offered to each band in turn, so one column is added to
                    // several bands.
                    for (int ib = 0; ib < gridViewAdBandedX.Bands.Count; ib++) {
                        gridViewAdBandedX.Bands[ib].Columns.Add((BandedGridColumn)col);
                    }
                    break;
                case "BandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView1X = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)ctlX.DefaultView;
                    bandedGridView1X.Columns.Add(col);
                    for (int ib = 0; ib < bandedGridView1X.Bands.Count; ib++) {
                        bandedGridView1X.Bands[ib].Columns.Add((BandedGridColumn)col);
                    }
                    break;
                case "GridView":
                    DevExpress.XtraGrid.Views.Grid.GridView gridView1X = (DevExpress.XtraGrid.Views.Grid.GridView)ctlX.DefaultView;
                    gridView1X.Columns.Add(col);
                    break;
                case "CardView":
                    DevExpress.XtraGrid.Views.Card.CardView cardView1X = (DevExpress.XtraGrid.Views.Card.CardView)ctlX.DefaultView;
                    cardView1X.Columns.Add(col);
                    break;
                case "LayoutView":
                    DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1X = (DevExpress.XtraGrid.Views.Layout.LayoutView)ctlX.DefaultView;
                    layoutView1X.Columns.Add(col);
                    break;
            } //switch (ctlX.DefaultView.GetType().Name) {
        }

        //==================================================================================================================
        /// <summary>
        /// Fügt einzelne Columns in die Spaltentypen
        /// </summary>
        /// <param name="view"></param>
        /// <param name="band"></param>
        /// <param name="col"></param>
        public static void AddGridColumn(DevExpress.XtraGrid.Views.Grid.GridView view, BandedGridColumn col) {
            // A null view is ignored. The column goes into the view's column list only, not into
            // any band.
            if (view != null) {
                view.Columns.Add(col);
            }
        }
        public static void AddGridColumn(DevExpress.XtraGrid.Views.Grid.GridView view, GridBand band, BandedGridColumn col) {
            // Either argument may be null. Each one that is not null gets the column, so passing
            // both puts it in the view and under that band.
            if (view != null) {
                view.Columns.Add(col);
            }
            if (band != null) {
                band.Columns.Add(col);
            }
        }
        public static void AddGridColumn(DevExpress.XtraGrid.Views.Grid.GridView view, GridColumn col) {
            if (view != null) {
                view.Columns.Add(col);
            }
        }
        //==================================================================================================================
        public static void ShowUnboundColumnsDialog(DevExpress.XtraGrid.GridControl grdX) {
            // Shown modally, so the call returns only after the dialog closes. The scaling mode is
            // cast from the integer in GlobalSettings.
            frmGridUnboundColumns frmX = new frmGridUnboundColumns(grdX);
            frmX.AutoScaleMode = (AutoScaleMode)GlobalSettings.WinFormsAutoScalingMode;
            frmX.ShowDialog();
        }
        public static void ShowUnboundColumnsDialog(DevExpress.XtraPivotGrid.PivotGridControl grdX) {
            frmGridUnboundColumns frmX = new frmGridUnboundColumns(grdX);
            frmX.AutoScaleMode = (AutoScaleMode)GlobalSettings.WinFormsAutoScalingMode;
            frmX.ShowDialog();
        }
        //==================================================================================================================
        public static bool HasUnboundColumn(DevExpress.XtraGrid.GridControl grd) {
            bool blnRetValue = false;
            // True when GetAllUnboundColumns finds at least one column. An unlisted view type also
            // gives false, because that list is then empty.
            if (GetAllUnboundColumns(grd).Count > 0) {
                blnRetValue = true;
            }
            return blnRetValue;
        }
        public static int AddUnboundColumn(PivotGridControl grd) {
            // Default overload: empty caption, which falls back to the fixed default text, and the
            // Decimal unbound type.
            return AddUnboundColumn(grd, "", DevExpress.Data.UnboundColumnType.Decimal);     
        }
        /// <summary>
        /// New fields are numbered by how many calculated fields already exist, moving past any
        /// number still in use. With two of them, the new field is "Unbound2" with the name
        /// "grdCol_Unbound_2".
        /// </summary>
        public static int AddUnboundColumn(PivotGridControl grd, string caption, DevExpress.Data.UnboundColumnType colType) {
            int nCount = GetAllUnboundColumns(grd).Count;
            // The lookup is by FieldName among all pivot fields, bound or not, so a bound field
            // named like "Unbound3" also pushes the number on.
            while (GetFieldByFieldName(grd, "Unbound" + nCount.ToString()) != null) {
                nCount++;
            }
            int nNewColIndex = -1;

            string sColCaption = caption;
            if (string.IsNullOrEmpty(sColCaption)) {
                // An empty or null caption is replaced by a fixed default caption.
                sColCaption = "berechnete Spalte";
            }

            DevExpress.XtraPivotGrid.PivotGridField col = new DevExpress.XtraPivotGrid.PivotGridField();
            col.UnboundType = colType;
            // The starting expression is the constant 0, so every cell shows 0 until the
            // expression is changed.
            col.UnboundExpression = "0";
            col.Width = 50;
            col.Name = "grdCol_Unbound_" + nCount.ToString();
            col.FieldName = "Unbound" + nCount.ToString();
            col.Caption = sColCaption;
            // The field is read-only and not editable, but sorting is allowed explicitly.
            col.Options.AllowEdit = false;
            col.Options.AllowSort = DefaultBoolean.True;
            col.Options.ReadOnly = true;
            col.Visible = true;
            // Tag "New" marks fields created here; the grid-column overload below sets the same
            // marker on its columns.
            col.Tag = "New";
            
            // The field is placed in the column area and made visible, so it appears as soon as it
            // is added.
            col.Area = PivotArea.ColumnArea;
            grd.Fields.Add(col);            
            // Returns the field's Index in grd.Fields after adding; with five fields already
            // there, the result is 5.
            nNewColIndex = col.Index;
            return nNewColIndex;
            
        }

        //==================================================================================================================
        public static int AddUnboundColumn(DevExpress.XtraGrid.GridControl grd) {
            // Default overload for grid controls: empty caption and the Decimal unbound type.
            return AddUnboundColumn(grd, "", DevExpress.Data.UnboundColumnType.Decimal);            
        }
        //==================================================================================================================
        public static int AddUnboundColumn(DevExpress.XtraGrid.GridControl grd, string caption, DevExpress.Data.UnboundColumnType colType) {
            // Numbering starts at the count of calculated columns and moves past any number whose
            // field name is still in use.
            int nCount = GetAllUnboundColumns(grd).Count;
            while (GetGridColumn(grd, "Unbound" + nCount.ToString()) != null) {
                nCount++;
            }
            int nNewColIndex = -1;
            DevExpress.XtraGrid.Columns.GridColumn colGrid = null;
            DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colBanded = null;

            string sColCaption = caption;
            if (string.IsNullOrEmpty(sColCaption)) {
                sColCaption = "berechnete Spalte";
            }

            // Banded views get a BandedGridColumn, since only that kind can be placed in bands; it
            // is appended to the view and to the end of each band. The other listed views get a
            // plain GridColumn appended at the end.
            switch (grd.DefaultView.GetType().Name) {
                case "AdvBandedGridView":
                case "SDAdvBandedGridView":
                    colBanded = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advBandedGridView1X = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grd.DefaultView;
                    advBandedGridView1X.Columns.Insert(advBandedGridView1X.Columns.Count, colBanded);
                    for (int ib = 0; ib < advBandedGridView1X.Bands.Count; ib++) {
                        advBandedGridView1X.Bands[ib].Columns.Insert(advBandedGridView1X.Bands[ib].Columns.Count, colBanded);
                    }
                    break;
                case "BandedGridView":
                    colBanded = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView1X = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grd.DefaultView;
                    bandedGridView1X.Columns.Insert(bandedGridView1X.Columns.Count, colBanded);
                    for (int ib = 0; ib < bandedGridView1X.Bands.Count; ib++) {
                        bandedGridView1X.Bands[ib].Columns.Insert(bandedGridView1X.Bands[ib].Columns.Count, colBanded);
                    }
                    break;
                case "GridView":
                    colGrid = new DevExpress.XtraGrid.Columns.GridColumn();
                    DevExpress.XtraGrid.Views.Grid.GridView gridView1X = (DevExpress.XtraGrid.Views.Grid.GridView)grd.DefaultView;
                    gridView1X.Columns.Insert(gridView1X.Columns.Count, colGrid);
                    break;
                case "CardView":
                    colGrid = new DevExpress.XtraGrid.Columns.GridColumn();
                    DevExpress.XtraGrid.Views.Card.CardView cardView1X = (DevExpress.XtraGrid.Views.Card.CardView)grd.DefaultView;
                    cardView1X.Columns.Insert(cardView1X.Columns.Count, colGrid);
                    break;
                case "LayoutView":
                    colGrid = new DevExpress.XtraGrid.Columns.GridColumn();
                    DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1X = (DevExpress.XtraGrid.Views.Layout.LayoutView)grd.DefaultView;
                    layoutView1X.Columns.Insert(layoutView1X.Columns.Count, colGrid);
                    break;
            } //switch (grd.DefaultView.GetType().Name) {

            // For a listed view exactly one of colGrid and colBanded is set. For an unlisted view
            // both stay null and -1 is returned, though RefreshDataSource still runs.
            if (colGrid != null) {
                // ShowUnboundExpressionMenu adds the expression editor to the column menu, which
                // is how the constant 0 below gets replaced.
                colGrid.ShowUnboundExpressionMenu = true;
                colGrid.UnboundType = colType;
                colGrid.UnboundExpression = "0";
                colGrid.Width = 50;
                colGrid.Name = "grdCol_Unbound_" + nCount.ToString();
                colGrid.FieldName = "Unbound" + nCount.ToString();
                colGrid.Caption = sColCaption;
                // The new column is read-only and cannot be grouped, only sorted.
                colGrid.OptionsColumn.AllowEdit = false;
                colGrid.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                colGrid.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
                colGrid.OptionsColumn.ReadOnly = true;
                colGrid.Visible = true;
                colGrid.Tag = "New";
                // Returns the column's VisibleIndex, its position among visible columns, not its
                // index in Columns; a caller using it as a Columns index can hit a different
                // column.
                nNewColIndex = colGrid.VisibleIndex;
            }

            // Same settings as for a plain column, applied to the banded one.
            if (colBanded != null) {
                colBanded.ShowUnboundExpressionMenu = true;
                colBanded.UnboundType = colType;
                colBanded.UnboundExpression = "0";
                colBanded.Width = 50;
                colBanded.Name = "grdCol_Unbound_" + nCount.ToString();
                colBanded.FieldName = "Unbound" + nCount.ToString();
                colBanded.Caption = sColCaption;
                colBanded.OptionsColumn.AllowEdit = false;
                colBanded.OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
                colBanded.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
                colBanded.OptionsColumn.ReadOnly = true;
                colBanded.Visible = true;
                colBanded.Tag = "New";
                nNewColIndex = colBanded.VisibleIndex;
            }
            // Refreshing the data source makes the grid evaluate the new unbound column for the
            // existing rows.
            grd.RefreshDataSource();
            return nNewColIndex;
        }

        //==================================================================================================================
        /// <summary>
        /// Erstellt eine neue Band Column und fügt Eigenschaften hinzu
        /// </summary>
        /// <param name="fieldname"></param>
        /// <param name="fontname"></param>
        /// <returns></returns>
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string caption, string fieldname, string fontname) {
            // Here the caption comes first in the parameter list, the reverse of the other
            // overloads.
            return GetBandedGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, false, true, true, 0, fontname);
        }
        /// <summary>
        /// The field name is used as the caption, and the column name is "GridColumn" plus the
        /// field name. The short overloads share these defaults: not editable, read-only, not
        /// groupable, sortable, visible, and width 0, which keeps the default width.
        /// </summary>
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string fontname) {
            return GetBandedGridColumn(fieldname, fieldname, "GridColumn" + fieldname, false, true, false, true, true, 0, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, int width, string fontname) {
            return GetBandedGridColumn(fieldname, fieldname, "GridColumn" + fieldname, false, true, false, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, int width) {
            // An empty font name here becomes the default font name in the full overload.
            return GetBandedGridColumn(fieldname, fieldname, "GridColumn" + fieldname, false, true, false, true, true, width, "");
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname, string fontname) {
            return GetBandedGridColumn(fieldname, caption, columnname, false, true, false, true, true, 0, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname, int width, string fontname) {
            return GetBandedGridColumn(fieldname, caption, columnname, false, true, false, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname, int width) {
            return GetBandedGridColumn(fieldname, caption, columnname, false, true, false, true, true, width, "");
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, int width, string fontname) {
            return GetBandedGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, false, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, int width) {
            return GetBandedGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, false, true, true, width, "");
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname, bool allowgroup, int width, string fontname) {
            // Only grouping is opened up; editing stays off, the column stays read-only, sortable
            // and visible.
            return GetBandedGridColumn(fieldname, caption, columnname, false, true, allowgroup, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname, bool allowgroup, bool allowsort, bool visible, int width, string fontname) {
            // Lets the caller set grouping, sorting and visibility, while editing stays off and
            // the column stays read-only.
            return GetBandedGridColumn(fieldname, caption, columnname, false, true, allowgroup, allowsort, visible, width, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname,  bool allowgroup, bool allowsort, bool visible, int width) {
            return GetBandedGridColumn(fieldname, caption, columnname, false, true, allowgroup, allowsort, visible, width, "");
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, bool allowgroup, bool allowsort, bool visible, int width, string fontname) {
            return GetBandedGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, allowgroup, allowsort, visible, width, fontname);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, bool allowgroup, bool allowsort, bool visible, int width) {
            return GetBandedGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, allowgroup, allowsort, visible, width, "");
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, bool allowedit, bool isreadonly, bool allowgroup, bool allowsort, bool visible, int width) {
            // The only short overload that passes allowedit and isreadonly through. The column
            // name is still "GridColumn" plus the field name.
            return GetBandedGridColumn(fieldname, caption, "GridColumn" + fieldname, allowedit, isreadonly, allowgroup, allowsort, visible, width, "");;
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname, bool allowedit, bool isreadonly, bool allowgroup, bool allowsort, bool visible, int width, string fontname) {
            return GetBandedGridColumn(fieldname, caption, "GridColumn" + fieldname, allowedit, isreadonly, allowgroup, allowsort, visible, width, fontname, false);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname, 
            bool allowedit, bool isreadonly, bool allowgroup, bool allowsort, bool visible, int width, string fontname, bool advancedFilter) {
                // visibleIndex -1 means VisibleIndex is left as Visible sets it.
                return GetBandedGridColumn(fieldname, caption, columnname, allowedit, isreadonly, allowgroup, allowsort, visible, width, fontname, advancedFilter, -1);
        }
        public static DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn GetBandedGridColumn(string fieldname, string caption, string columnname,
            bool allowedit, bool isreadonly, bool allowgroup, bool allowsort, bool visible, int width, string fontname, bool advancedFilter, int visibleIndex) {

        // Builds the column: the flags become DefaultBoolean True or False, merging is always off,
        // and the auto-filter row matches with Contains. Cell and header share one font made from
        // the given name, or the default name when empty, at the default size from GlobalSettings.
        DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colX = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            colX.Caption = caption;
            colX.FieldName = fieldname;
            colX.Name = columnname;
            colX.OptionsColumn.AllowEdit = allowedit;
            colX.OptionsColumn.AllowGroup = allowgroup ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.AllowSort = allowsort ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.ReadOnly = isreadonly;
            colX.OptionsColumn.ShowCaption = true;
            colX.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;
            colX.Visible = visible;
            // VisibleIndex is set after Visible, so an explicit position overrides the one Visible
            // assigns.
            if (visibleIndex != -1) {
                colX.VisibleIndex = visibleIndex;
            }
            if (advancedFilter) {
                // advancedFilter switches the column's filter popup to a checked list of values.
                colX.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.CheckedList;
            }
            // A width of zero or less leaves the column's own default width.
            if (width > 0) {
                colX.Width = width;
            }
            string sFontname = fontname;
            if (string.IsNullOrEmpty(sFontname)) {
                sFontname = GlobalSettings.WinFormsDefaultFontName;
            }
            // The size always comes from GlobalSettings.WinFormsDefaultFontSize; this method has
            // no size parameter.
            Font fontSD = FontHelper.GetFontFromFont(colX.AppearanceCell.Font, sFontname, GlobalSettings.WinFormsDefaultFontSize);
            // The new font is applied to cell and header, and each UseFont is set so the view's
            // font does not override it.
            colX.AppearanceCell.BeginUpdate();
            colX.AppearanceCell.Font = fontSD;
            colX.AppearanceCell.Options.UseFont = true;
            colX.AppearanceCell.EndUpdate();

            colX.AppearanceHeader.BeginUpdate();
            colX.AppearanceHeader.Font = fontSD;
            colX.AppearanceHeader.Options.UseFont = true;
            colX.AppearanceHeader.EndUpdate();
            return colX;
        }

        //==================================================================================================================
        /// <summary>
        /// Eine neue Column wird zurückgegeben
        /// </summary>
        /// <param name="dtbl"></param>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(DevExpress.XtraGrid.GridControl grd, string fieldname) {
            // Looks up a column of the default view by field name through Columns[fieldname] and
            // returns null when there is none or the view type is unlisted. ReloadGridLayout and
            // AddUnboundColumn depend on that null.
            GridColumn col = null;
            switch (grd.DefaultView.GetType().Name) {
                case "AdvBandedGridView":
                case "SDAdvBandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advBandedGridView0x = grd.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView;
                    col = advBandedGridView0x.Columns[fieldname];
                    break;
                case "BandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridViewX = grd.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView;
                    col = bandedGridViewX.Columns[fieldname];
                    break;
                case "GridView":
                 DevExpress.XtraGrid.Views.Grid.GridView  gridView1X = grd.DefaultView as DevExpress.XtraGrid.Views.Grid.GridView ;
                    col = gridView1X.Columns[fieldname];
                    break;
                case "CardView":
                 DevExpress.XtraGrid.Views.Card.CardView  cardView1X = grd.DefaultView as DevExpress.XtraGrid.Views.Card.CardView ;
                    col = cardView1X.Columns[fieldname];
                    break;
                case "LayoutView":
                 DevExpress.XtraGrid.Views.Layout.LayoutView  layoutView1X = grd.DefaultView as DevExpress.XtraGrid.Views.Layout.LayoutView ;
                    col = layoutView1X.Columns[fieldname];
                    break;
            } //switch (grd.DefaultView.GetType().Name) {
            return col;
        }

        //==================================================================================================================
        /// <summary>
        /// Erstellt eine neue Column und fügt Eigenschaften hinzu
        /// </summary>
        /// <param name="fieldname"></param>
        /// <param name="fontname"></param>
        /// <returns></returns>
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string caption, string fieldname, string fontname) {
            // As with GetBandedGridColumn, the caption comes first in the parameter list here.
            return GetGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, false, true, true, 0, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string fontname) {
            // Mirrors the GetBandedGridColumn family with the same defaults, but produces a plain
            // GridColumn for views without bands.
            return GetGridColumn(fieldname, fieldname, "GridColumn" + fieldname, false, true, false, true, true, 0, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, int width, string fontname) {
            return GetGridColumn(fieldname, fieldname, "GridColumn" + fieldname, false, true, false, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, int width) {
            // As in the banded family, an empty font name becomes the default font name in the
            // full overload.
            return GetGridColumn(fieldname, fieldname, "GridColumn" + fieldname, false, true, false, true, true, width, "");
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, string fontname) {
            return GetGridColumn(fieldname, caption, columnname, false, true, false, true, true, 0, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, int width, string fontname) {
            return GetGridColumn(fieldname, caption, columnname, false, true, false, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, int width) {
            return GetGridColumn(fieldname, caption, columnname, false, true, false, true, true, width, "");
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, int width, string fontname) {
            return GetGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, false, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption,  int width) {
            return GetGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, false, true, true, width, "");
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, bool allowgroup, int width, string fontname) {
            return GetGridColumn(fieldname, caption, columnname, false, true, allowgroup, true, true, width, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, bool allowgroup, bool allowsort, bool visible, int width, string fontname) {
            return GetGridColumn(fieldname, caption, columnname, false, true, allowgroup, allowsort, visible, width, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, bool allowgroup, bool allowsort, bool visible, int width) {
            return GetGridColumn(fieldname, caption, columnname, false, true, allowgroup, allowsort, visible, width, "");
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, bool allowgroup, bool allowsort, bool visible, int width, string fontname) {
            return GetGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, allowgroup, allowsort, visible, width, fontname);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, bool allowgroup, bool allowsort, bool visible, int width) {
            return GetGridColumn(fieldname, caption, "GridColumn" + fieldname, false, true, allowgroup, allowsort, visible, width, "");
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, bool allowedit, bool isreadonly, bool allowgroup, bool allowsort, bool visible, int width) {
            // The only short overload that passes allowedit and isreadonly through to the full
            // builder.
            return GetGridColumn(fieldname, caption, "GridColumn" + fieldname, allowedit, isreadonly, allowgroup, allowsort, visible, width, "");;
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, bool allowedit, bool isreadonly, bool allowgroup, bool allowsort, bool visible, int width, string fontname) {
            return GetGridColumn(fieldname, caption, "GridColumn" + fieldname, allowedit, isreadonly, allowgroup, allowsort, visible, width, fontname, false);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname, 
            bool allowedit, bool isreadonly, bool allowgroup, bool allowsort, bool visible, int width, string fontname, bool advancedFilter) {
                // visibleIndex -1 means the column's position is left to Visible.
                return GetGridColumn(fieldname, caption, columnname, allowedit, isreadonly, allowgroup, allowsort, visible, width, fontname, advancedFilter, -1);
        }
        public static DevExpress.XtraGrid.Columns.GridColumn GetGridColumn(string fieldname, string caption, string columnname,
            bool allowedit, bool isreadonly, bool allowgroup,  bool allowsort, bool visible, int width, string fontname, bool advancedFilter, int visibleIndex) {

            // Same steps as the banded builder; only the column class differs, so a change to one
            // builder usually belongs in the other as well.
            DevExpress.XtraGrid.Columns.GridColumn colX = new DevExpress.XtraGrid.Columns.GridColumn();
            colX.Caption = caption;
            colX.FieldName = fieldname;
            colX.Name = columnname;
            colX.OptionsColumn.AllowEdit = allowedit;
            colX.OptionsColumn.AllowGroup = allowgroup ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.AllowSort = allowsort ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.ReadOnly = isreadonly;
            colX.OptionsColumn.ShowCaption = true;
            colX.OptionsFilter.AutoFilterCondition = DevExpress.XtraGrid.Columns.AutoFilterCondition.Contains;

            colX.Visible = visible;
            if (visibleIndex != -1) {
                colX.VisibleIndex = visibleIndex;
            }
            if (advancedFilter) {
                colX.OptionsFilter.FilterPopupMode = DevExpress.XtraGrid.Columns.FilterPopupMode.CheckedList;
            }
            if (width > 0) {
                colX.Width = width;
            }
            string sFontname = fontname;
            if (string.IsNullOrEmpty(sFontname)) {
                sFontname = GlobalSettings.WinFormsDefaultFontName;
            }
            // Like the banded builder, the size is fixed to the default font size, whatever name
            // is given.
            Font fontSD = FontHelper.GetFontFromFont(colX.AppearanceCell.Font, sFontname, GlobalSettings.WinFormsDefaultFontSize);
            colX.AppearanceCell.BeginUpdate();
            colX.AppearanceCell.Font = fontSD;
            colX.AppearanceCell.Options.UseFont = true;
            colX.AppearanceCell.EndUpdate();

            colX.AppearanceHeader.BeginUpdate();
            colX.AppearanceHeader.Font = fontSD;
            colX.AppearanceHeader.Options.UseFont = true;
            colX.AppearanceHeader.EndUpdate();
            return colX;
        }

        //==================================================================================================================
        /// <summary>
        /// Setzt die Eigenschaften einer Column
        /// </summary>
        /// <param name="colX"></param>
        /// <param name="allowedit"></param>
        /// <param name="isreadonly"></param>
        /// <param name="allowgroup"></param>
        /// <param name="allowsort"></param>
        /// <param name="allowfilter"></param>
        /// <param name="allowmerge"></param>
        /// <param name="visible"></param>
        public static void SetGridColumnProperties(DevExpress.XtraGrid.Columns.GridColumn colX, bool allowedit, bool isreadonly, bool allowgroup, 
            bool allowsort, bool allowfilter, bool allowmerge, bool visible) {
            // Only the options named in each overload are set, and any other option keeps its
            // value. AllowEdit and ReadOnly are independent, so passing allowedit true with
            // isreadonly true lets the editor open while blocking changes.
            colX.OptionsColumn.AllowEdit = allowedit;
            colX.OptionsColumn.AllowGroup = allowgroup ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.AllowSort = allowsort ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsColumn.AllowMerge = allowmerge ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            colX.OptionsFilter.AllowFilter = allowfilter;
            colX.OptionsColumn.ReadOnly = isreadonly;
            colX.Visible = visible;
        }
        public static void SetGridColumnProperties(DevExpress.XtraGrid.Columns.GridColumn colX, bool allowedit, bool isreadonly, bool allowgroup,
            bool allowsort, bool allowfilter, bool allowmerge, bool visible, bool showCustomization) {
                colX.OptionsColumn.AllowEdit = allowedit;
                colX.OptionsColumn.AllowGroup = allowgroup ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                colX.OptionsColumn.AllowSort = allowsort ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                colX.OptionsColumn.AllowMerge = allowmerge ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
                colX.OptionsFilter.AllowFilter = allowfilter;
                colX.OptionsColumn.ReadOnly = isreadonly;
                colX.Visible = visible;
                // This overload also decides whether the column is listed in the customization
                // form.
                colX.OptionsColumn.ShowInCustomizationForm = showCustomization;
        }
        public static void SetGridColumnProperties(DevExpress.XtraGrid.Columns.GridColumn colX, bool allowedit, bool isreadonly, bool allowgroup, bool visible) {
            colX.OptionsColumn.AllowEdit = allowedit;
            colX.OptionsColumn.AllowGroup = allowgroup ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
            // Grouping is set here, but sorting, filtering and merging keep their current values.
            colX.OptionsColumn.ReadOnly = isreadonly;
            colX.Visible = visible;
        }
        public static void SetGridColumnProperties(DevExpress.XtraGrid.Columns.GridColumn colX, bool allowedit, bool isreadonly, bool visible) {
            colX.OptionsColumn.AllowEdit = allowedit;
            colX.OptionsColumn.ReadOnly = isreadonly;
            // Changes only the two editing flags and visibility.
            colX.Visible = visible;
        }
        public static void SetGridColumnProperties(DevExpress.XtraGrid.Columns.GridColumn colX, bool allowedit, bool isreadonly) {
            colX.OptionsColumn.AllowEdit = allowedit;
            // Changes only the two editing flags; visibility and all other options stay as they
            // are.
            colX.OptionsColumn.ReadOnly = isreadonly;
        }

         //==================================================================================================================
        /// <summary>
        /// Gibt eine Liste aller FormatCondition zurück
        /// </summary>
        /// <param name="grdX"></param>
        /// <returns></returns>
        public static StyleFormatConditionCollection GetStyleFormatConditions(DevExpress.XtraGrid.GridControl ctlX) {
            // Returns the live FormatConditions collection of the grid's default view, not a copy,
            // so conditions added to it take effect on that view.
            return GetStyleFormatConditions(ctlX.DefaultView);
        }
        public static StyleFormatConditionCollection GetStyleFormatConditions(DevExpress.XtraGrid.Views.Base.BaseView ctlX) {
            return ctlX.FormatConditions;
        }
        public static PivotGridFormatConditionCollection GetStyleFormatConditions(DevExpress.XtraPivotGrid.PivotGridControl ctlX) {
            // The pivot variant returns the pivot grid's own live condition collection.
            return ctlX.FormatConditions;
        }
        //==================================================================================================================
        //==================================================================================================================
        /// <summary>
        /// Gibt eine neue FormatCondition mit Farben zurück
        /// </summary>
        /// <param name="rowforecolor"></param>
        /// <param name="rowbackColor"></param>
        /// <returns></returns>
        public static DevExpress.XtraGrid.StyleFormatCondition GetStyleFormatCondition(Color rowforecolor) {
            // Only a foreground colour; Color.Empty as background means no background is set.
            return GetStyleFormatCondition(rowforecolor, Color.Empty);
        }
        public static DevExpress.XtraGrid.StyleFormatCondition GetStyleFormatCondition(Color rowforecolor, Color rowbackColor) {
            // Each condition gets a new GUID string as its Tag, which gives it an identity that
            // does not depend on its position in the collection.
            DevExpress.XtraGrid.StyleFormatCondition styleFormatConditionX = new DevExpress.XtraGrid.StyleFormatCondition();
            styleFormatConditionX.Tag = GuidHelper.NewGuid().ToString();
            // Only the exact Color.Empty value counts as no colour, because Color equality also
            // compares the name; a transparent colour made with FromArgb still gets applied.
            // ApplyToRow is turned on only when a colour is given.
            if (rowforecolor != Color.Empty) {
                styleFormatConditionX.Appearance.ForeColor = rowforecolor;
                styleFormatConditionX.Appearance.Options.UseForeColor = true;
                styleFormatConditionX.ApplyToRow = true;
            }
            if (rowbackColor != Color.Empty) {
                styleFormatConditionX.Appearance.BackColor = rowbackColor;
                styleFormatConditionX.Appearance.Options.UseBackColor = true;
                styleFormatConditionX.ApplyToRow = true;
            }
            // HighPriority lets this appearance take precedence over others on the same cell, such
            // as row or column appearances.
            styleFormatConditionX.Appearance.Options.HighPriority = true;
            return styleFormatConditionX;
        }
        public static DevExpress.XtraPivotGrid.PivotGridStyleFormatCondition GetPivotStyleFormatCondition(Color rowforecolor) {
            // Pivot variant with only a foreground colour.
            return GetPivotStyleFormatCondition(rowforecolor, Color.Empty);
        }
        public static DevExpress.XtraPivotGrid.PivotGridStyleFormatCondition GetPivotStyleFormatCondition(Color rowforecolor, Color rowbackColor) {
            // Same colours, GUID tag and priority as the grid version, but nothing here sets a
            // row-wide option.
            DevExpress.XtraPivotGrid.PivotGridStyleFormatCondition styleFormatConditionX = new DevExpress.XtraPivotGrid.PivotGridStyleFormatCondition();
            styleFormatConditionX.Tag = GuidHelper.NewGuid().ToString();
            if (rowforecolor != Color.Empty) {
                styleFormatConditionX.Appearance.ForeColor = rowforecolor;
                styleFormatConditionX.Appearance.Options.UseForeColor = true;
            }
            if (rowbackColor != Color.Empty) {
                styleFormatConditionX.Appearance.BackColor = rowbackColor;
                styleFormatConditionX.Appearance.Options.UseBackColor = true;
            }
            styleFormatConditionX.Appearance.Options.HighPriority = true;
            return styleFormatConditionX;
        }

        //==================================================================================================================
        public static DataTable FormatConditionEnumTable() {
            // Starts from SDTableHelper.EnumToDataTable for FormatConditionEnum and adds a
            // Translation column. It fills a German label for each known Description, so it needs
            // that table to have a Description column.
            DataTable tbl = SDTableHelper.EnumToDataTable(typeof(FormatConditionEnum));
            tbl.Columns.Add(new DataColumn("Translation", Type.GetType("System.String")));
            for (int i = 0; i < tbl.Rows.Count; i++) {
                // A Description not among these names leaves Translation as DBNull, since the new
                // column has no default value.
                switch (DataHandler.CString(tbl.Rows[i]["Description"])) {
                    case "None":
                        tbl.Rows[i]["Translation"] = "Keine";
                        break;
                    case "Equal":
                        tbl.Rows[i]["Translation"] = "Gleich";
                        break;
                    case "NotEqual":
                        tbl.Rows[i]["Translation"] = "Ungleich";
                        break;
                    case "Between":
                        tbl.Rows[i]["Translation"] = "Zwischen";
                        break;
                    case "NotBetween":
                        tbl.Rows[i]["Translation"] = "Nicht Zwischen";
                        break;
                    case "Less":
                        tbl.Rows[i]["Translation"] = "Kleiner als";
                        break;
                    case "Greater":
                        tbl.Rows[i]["Translation"] = "Größer als";
                        break;
                    case "GreaterOrEqual":
                        tbl.Rows[i]["Translation"] = "Größer oder gleich wie";
                        break;
                    case "LessOrEqual":
                        tbl.Rows[i]["Translation"] = "Kleiner oder gleich wie";
                        break;
                    case "Expression":
                        tbl.Rows[i]["Translation"] = "Ausdruck";
                        break;
                } //switch (DataHandler.CString(tbl.Rows[i]["Description"])) {
            } //for (int i = 0; i < tbl.Rows.Count; i++) {
            return tbl;
        }
        
        //==================================================================================================================
        /// <summary>
        /// Öffnet den Formatdialog
        /// </summary>
        /// <param name="grdX"></param>
        public static void ShowStyleFormatDialog(DevExpress.XtraGrid.GridControl grdX) {
            // Shown modally for the grid; the call returns when the dialog closes.
            frmGridStyleFormatCondition frmX = new frmGridStyleFormatCondition(grdX);
            frmX.AutoScaleMode = (AutoScaleMode)GlobalSettings.WinFormsAutoScalingMode;
            frmX.ShowDialog();
        }
        public static void ShowStyleFormatDialog(DevExpress.XtraPivotGrid.PivotGridControl grdX) {
            // Pivot version of the same dialog, with the same scaling setup.
            frmGridStyleFormatCondition frmX = new frmGridStyleFormatCondition(grdX);
            frmX.AutoScaleMode = (AutoScaleMode)GlobalSettings.WinFormsAutoScalingMode;
            frmX.ShowDialog();
        }

        //==================================================================================================================
        public static PivotGridField GetFieldByFieldName(PivotGridControl pvtX, string fieldName) {
            // Exact, case-sensitive comparison of FieldName. It returns the first match or null,
            // and AddUnboundColumn uses the null to find a free number.
            PivotGridField retValue = null;
            for (int i = 0; i < pvtX.Fields.Count; i++) {
                if (pvtX.Fields[i].FieldName == fieldName) {
                    retValue = pvtX.Fields[i];
                    break;
                }
            }
            return retValue;
        }


        //==================================================================================================================
        /// <summary>
        /// Datatable der Daten nach denn eingegebenen Filter-Kriterien
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        //==================================================================================================================
        public static DataTable FilterDataSource(DevExpress.XtraGrid.GridControl grid) {
            // Returns null when the data source is not a DataTable. Without a filter it returns a
            // full copy of the source. With a filter it asks SDTableHelper.Select to apply the
            // expression string to the source table. An expression containing IsOutlook, or any
            // failure, instead copies the rows the view itself currently shows.
            DataTable dt = null;
            if (grid.DataSource is DataTable) {
                try {
                    DataRow newRow;
                    switch (grid.DefaultView.GetType().Name) {
                        case "AdvBandedGridView":
                        case "SDAdvBandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advBandedGridView = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grid.DefaultView;
                            // A filter counts as active when it has conditions or a non-empty
                            // expression string.
                            if (advBandedGridView.ActiveFilter.Count > 0 || string.IsNullOrEmpty(advBandedGridView.ActiveFilter.Expression) == false) {
                                // Expressions containing IsOutlook are not passed to Select; the
                                // rows are copied from the view instead.
                                if (advBandedGridView.ActiveFilter.Expression.Contains("IsOutlook")) {
                                    dt = ((DataTable)grid.DataSource).Clone();
                                    // Handles 0 to DataRowCount minus 1 are the rows that pass the
                                    // view's filter, in view order, so the copy holds what the
                                    // user sees, without group rows.
                                    for (int i = 0; i < advBandedGridView.DataRowCount; i++) {
                                        newRow = dt.NewRow();
                                        newRow.ItemArray = advBandedGridView.GetDataRow(i).ItemArray;
                                        dt.Rows.Add(newRow);
                                    }
                                } else {
                                    // Select works on the source table with the view's expression
                                    // text, so the result follows the table's own order, not the
                                    // view's sorting.
                                    dt = SDTableHelper.Select((DataTable)grid.DataSource, advBandedGridView.ActiveFilter.Expression);
                                }
                            } else {
                                // Copy includes every row and value, detached from the grid's
                                // source table.
                                dt = ((DataTable)grid.DataSource).Copy();
                            }
                            break;
                        case "BandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.DefaultView;
                            if (bandedGridView.ActiveFilter.Count > 0 || string.IsNullOrEmpty(bandedGridView.ActiveFilter.Expression) == false) {
                                if (bandedGridView.ActiveFilter.Expression.Contains("IsOutlook")) {
                                    dt = ((DataTable)grid.DataSource).Clone();
                                    for (int i = 0; i < bandedGridView.DataRowCount; i++) {
                                        newRow = dt.NewRow();
                                        newRow.ItemArray = bandedGridView.GetDataRow(i).ItemArray;
                                        dt.Rows.Add(newRow);
                                    }
                                } else {
                                    dt = SDTableHelper.Select((DataTable)grid.DataSource, bandedGridView.ActiveFilter.Expression);
                                }
                            } else {
                                dt = ((DataTable)grid.DataSource).Copy();
                            }
                            break;
                        case "GridView":
                            DevExpress.XtraGrid.Views.Grid.GridView gridView = (DevExpress.XtraGrid.Views.Grid.GridView)grid.DefaultView;
                            if (gridView.ActiveFilter.Count > 0 || string.IsNullOrEmpty(gridView.ActiveFilter.Expression) == false) {
                                if (gridView.ActiveFilter.Expression.Contains("IsOutlook")) {
                                    dt = ((DataTable)grid.DataSource).Clone();
                                    for (int i = 0; i < gridView.DataRowCount; i++) {
                                        newRow = dt.NewRow();
                                        newRow.ItemArray = gridView.GetDataRow(i).ItemArray;
                                        dt.Rows.Add(newRow);
                                    }
                                } else {
                                    dt = SDTableHelper.Select((DataTable)grid.DataSource, gridView.ActiveFilter.Expression);
                                }
                            } else {
                                dt = ((DataTable)grid.DataSource).Copy();
                            }
                            break;
                        case "CardView":
                            DevExpress.XtraGrid.Views.Card.CardView cardView = (DevExpress.XtraGrid.Views.Card.CardView)grid.DefaultView;
                            if (cardView.ActiveFilter.Count > 0 || string.IsNullOrEmpty(cardView.ActiveFilter.Expression) == false) {
                                if (cardView.ActiveFilter.Expression.Contains("IsOutlook")) {
                                    dt = ((DataTable)grid.DataSource).Clone();
                                    for (int i = 0; i < cardView.DataRowCount; i++) {
                                        newRow = dt.NewRow();
                                        newRow.ItemArray = cardView.GetDataRow(i).ItemArray;
                                        dt.Rows.Add(newRow);
                                    }
                                } else {
                                    dt = SDTableHelper.Select((DataTable)grid.DataSource, cardView.ActiveFilter.Expression);
                                }
                            } else {
                                dt = ((DataTable)grid.DataSource).Copy();
                            }
                            break;
                        case "LayoutView":
                            DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1View = (DevExpress.XtraGrid.Views.Layout.LayoutView)grid.DefaultView;
                            if (layoutView1View.ActiveFilter.Count > 0 || string.IsNullOrEmpty(layoutView1View.ActiveFilter.Expression) == false) {
                                if (layoutView1View.ActiveFilter.Expression.Contains("IsOutlook")) {
                                    dt = ((DataTable)grid.DataSource).Clone();
                                    for (int i = 0; i < layoutView1View.DataRowCount; i++) {
                                        newRow = dt.NewRow();
                                        newRow.ItemArray = layoutView1View.GetDataRow(i).ItemArray;
                                        dt.Rows.Add(newRow);
                                    }
                                } else {
                                    dt = SDTableHelper.Select((DataTable)grid.DataSource, layoutView1View.ActiveFilter.Expression);
                                }
                            } else {
                                dt = ((DataTable)grid.DataSource).Copy();
                            }
                            break;
                    } //switch (grid.DefaultView.GetType().Name) {
                } catch {
                    // Any exception above, for example an expression Select cannot handle, falls
                    // back to copying the view's filtered rows. A failure inside this fallback is
                    // not caught and reaches the caller.
                    dt = ((DataTable)grid.DataSource).Clone();
                    DataRow newRow;
                    switch (grid.DefaultView.GetType().Name) {
                        case "AdvBandedGridView":
                        case "SDAdvBandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advBandedGridView = (DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)grid.DefaultView;
                            for (int i = 0; i < advBandedGridView.DataRowCount; i++) {
                                newRow = dt.NewRow();
                                newRow.ItemArray = advBandedGridView.GetDataRow(i).ItemArray;
                                dt.Rows.Add(newRow);
                            }
                            break;
                        case "BandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView = (DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)grid.DefaultView;
                            for (int i = 0; i < bandedGridView.DataRowCount; i++) {
                                newRow = dt.NewRow();
                                newRow.ItemArray = bandedGridView.GetDataRow(i).ItemArray;
                                dt.Rows.Add(newRow);
                            }
                            break;
                        case "GridView":
                            DevExpress.XtraGrid.Views.Grid.GridView gridView = (DevExpress.XtraGrid.Views.Grid.GridView)grid.DefaultView;
                            for (int i = 0; i < gridView.DataRowCount; i++) {
                                newRow = dt.NewRow();
                                newRow.ItemArray = gridView.GetDataRow(i).ItemArray;
                                dt.Rows.Add(newRow);
                            }
                            break;
                        case "CardView":
                            DevExpress.XtraGrid.Views.Card.CardView cardView = (DevExpress.XtraGrid.Views.Card.CardView)grid.DefaultView;
                            for (int i = 0; i < cardView.DataRowCount; i++) {
                                newRow = dt.NewRow();
                                newRow.ItemArray = cardView.GetDataRow(i).ItemArray;
                                dt.Rows.Add(newRow);
                            }
                            break;
                        case "LayoutView":
                            DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1View = (DevExpress.XtraGrid.Views.Layout.LayoutView)grid.DefaultView;
                            for (int i = 0; i < layoutView1View.DataRowCount; i++) {
                                newRow = dt.NewRow();
                                newRow.ItemArray = layoutView1View.GetDataRow(i).ItemArray;
                                dt.Rows.Add(newRow);
                            }
                            break;
                    } //switch (grid.DefaultView.GetType().Name) {
                }
            }
            // The table returned is a new object in every branch, so changing it never touches the
            // grid's data source.
            return dt;
        }

        //==================================================================================================================
        /// <summary>
        /// Return Zeile
        /// </summary>
        /// <param name="dgrd"></param>
        /// <param name="colname"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        //==================================================================================================================  
        public static int SearchRow(DevExpress.XtraGrid.GridControl grd, string col, object val) {
            // Resolves the column by field name to its AbsoluteIndex, then hands over to the
            // index-based SearchRow. An unknown field name ends with -1 as the final result.
            int nRow = -1;
            switch (grd.DefaultView.GetType().Name) {
                case "AdvBandedGridView":
                case "SDAdvBandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advView0x = grd.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView;
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colAdvView0x = advView0x.Columns[col];
                    if (colAdvView0x == null) {
                        break;
                    }
                    // AbsoluteIndex is the column's position in the view's Columns collection,
                    // which is what the index-based overload expects.
                    nRow = colAdvView0x.AbsoluteIndex;
                    break;
                case "BandedGridView":
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridView gridBandedView1x = grd.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView ;
                    DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colBandedView1x = gridBandedView1x.Columns[col];
                    if (colBandedView1x == null) {
                        break;
                    }
                    nRow = colBandedView1x.AbsoluteIndex;
                    break;
                case "GridView":
                    DevExpress.XtraGrid.Views.Grid.GridView gridView1x = grd.DefaultView as DevExpress.XtraGrid.Views.Grid.GridView;
                    DevExpress.XtraGrid.Columns.GridColumn colView1x = gridView1x.Columns[col];
                    if (colView1x == null) {
                        break;
                    }
                    nRow = colView1x.AbsoluteIndex;
                    break;
                case "CardView":
                    DevExpress.XtraGrid.Views.Card.CardView cardView1x = grd.DefaultView as DevExpress.XtraGrid.Views.Card.CardView;
                    DevExpress.XtraGrid.Columns.GridColumn colCardView1x = cardView1x.Columns[col];
                    if (colCardView1x == null) {
                        break;
                    }
                    nRow = colCardView1x.AbsoluteIndex;
                    break;
                case "LayoutView":
                    DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1x = grd.DefaultView as DevExpress.XtraGrid.Views.Layout.LayoutView;
                    DevExpress.XtraGrid.Columns.GridColumn colLayoutView1x = layoutView1x.Columns[col];
                    if (colLayoutView1x != null) {
                        nRow = colLayoutView1x.AbsoluteIndex;
                    }
                    break;
            } //switch (grd.DefaultView.GetType().Name) {
            // The value passed in is handed on unchanged; the index overload compares it with the
            // cell values.
            return SearchRow(grd, nRow, val);
        }
        //==================================================================================================================
        /// <summary>
        /// Return Zeile
        /// </summary>
        /// <param name="dgrd"></param>
        /// <param name="row"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        //==================================================================================================================  
        public static int SearchRow(DevExpress.XtraGrid.GridControl grd, int col, object val) {
            // Returns the row handle of the first row, from handle 0 on, whose value in the column
            // equals val, as found by LocateByValue. A null val, an unlisted view, a bad column
            // index or any exception gives -1. Callers should treat any negative result as not
            // found.
            int nRow = -1;

            try {
                // A null value is never searched for, so the result stays -1.
                if (val != null) {
                    switch (grd.DefaultView.GetType().Name) {
                        case "AdvBandedGridView":
                        case "SDAdvBandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView advView0x = grd.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView;
                            DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colAdvView0x = null;
                            if (col <= ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)advView0x).Columns.Count) {
                                colAdvView0x = ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)advView0x).Columns[col];
                            }
                            if (colAdvView0x == null) {
                                break;
                            }
                            // The search starts at row handle 0, the first data row, and runs in
                            // view order.
                            nRow = ((DevExpress.XtraGrid.Views.Base.ColumnView)advView0x).LocateByValue(0, colAdvView0x, val);
                            break;
                        case "BandedGridView":
                            DevExpress.XtraGrid.Views.BandedGrid.BandedGridView gridBandedView1x = grd.DefaultView as DevExpress.XtraGrid.Views.BandedGrid.BandedGridView;
                            DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn colBandedView1x = null;
                            if (col <= gridBandedView1x.Columns.Count) {
                                colBandedView1x = gridBandedView1x.Columns[col];
                            }
                            if (colBandedView1x == null) {
                                break;
                            }
                            nRow = gridBandedView1x.LocateByValue(0, colBandedView1x, val);
                            break;
                        case "GridView":
                            DevExpress.XtraGrid.Views.Grid.GridView gridView1x = grd.DefaultView as DevExpress.XtraGrid.Views.Grid.GridView;
                            DevExpress.XtraGrid.Columns.GridColumn colView1x = null;
                            if (col <= ((DevExpress.XtraGrid.Views.Base.ColumnView)gridView1x).Columns.Count) {
                                colView1x = ((DevExpress.XtraGrid.Views.Base.ColumnView)gridView1x).Columns[col];
                            }
                            if (colView1x == null) {
                                break;
                            }
                            nRow = ((DevExpress.XtraGrid.Views.Base.ColumnView)gridView1x).LocateByValue(0, colView1x, val);
                            break;
                        case "CardView":
                            DevExpress.XtraGrid.Views.Card.CardView cardView1x = grd.DefaultView as DevExpress.XtraGrid.Views.Card.CardView;
                            DevExpress.XtraGrid.Columns.GridColumn colCardView1x = null;
                            if (col <= ((DevExpress.XtraGrid.Views.Base.ColumnView)cardView1x).Columns.Count) {
                                colCardView1x = ((DevExpress.XtraGrid.Views.Base.ColumnView)cardView1x).Columns[col];
                            }
                            if (colCardView1x == null) {
                                break;
                            }
                            nRow = ((DevExpress.XtraGrid.Views.Base.ColumnView)cardView1x).LocateByValue(0, colCardView1x, val);
                            break;
                        case "LayoutView":
                            DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1x = grd.DefaultView as DevExpress.XtraGrid.Views.Layout.LayoutView;
                            DevExpress.XtraGrid.Columns.GridColumn colLayoutView1x = null;
                            if (col <= layoutView1x.Columns.Count) {
                                colLayoutView1x = layoutView1x.Columns[col];
                            }
                            if (colLayoutView1x != null) {
                                nRow = ((DevExpress.XtraGrid.Views.Base.ColumnView)layoutView1x).LocateByValue(0, colLayoutView1x, val);
                            }
                            break;
                    } //switch (grd.DefaultView.GetType().Name) {
                } //if (val != null) {
            } catch {
            }
            return nRow;
        }

        //==================================================================================================================
       /// <summary>
       /// Setzt die FocuedRowHandle und springt zur selektierten Reihe
       /// </summary>
       /// <param name="dgrd"></param>
       /// <param name="row"></param>
        public static void SelectRow(DevExpress.XtraGrid.GridControl dgrd, int row) {
            // Moves focus to the given row handle. Negative handles are skipped, including group
            // rows and not-found results from SearchRow, so a search result can be passed straight
            // in. Exceptions are swallowed.
            try {
                if (row >= 0) {
                    switch (dgrd.DefaultView.GetType().Name) {
                        case "AdvBandedGridView":
                        case "SDAdvBandedGridView":
                            ((DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView)dgrd.DefaultView).FocusedRowHandle = row;
                            break;
                        case "BandedGridView":
                            ((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)dgrd.DefaultView).FocusedRowHandle = row;
                            break;
                        case "GridView":
                            ((DevExpress.XtraGrid.Views.Grid.GridView)dgrd.DefaultView).FocusedRowHandle = row;
                            break;
                        case "CardView":
                            ((DevExpress.XtraGrid.Views.Card.CardView)dgrd.DefaultView).FocusedRowHandle = row;
                            break;
                        case "LayoutView":
                            ((DevExpress.XtraGrid.Views.Layout.LayoutView)dgrd.DefaultView).FocusedRowHandle = row;
                            break;
                    } //switch (dgrd.DefaultView.GetType().Name) {
                }
            } catch {
            }
        }

       //==================================================================================================================
       /// <summary>
        /// Öffnet einen InputBox und setzt den Filterwert. Sucht der Grid ID wird nur nach den Feldwert ID gefiltert
       /// </summary>
       /// <param name="grd"></param>
        public static void FilterSearch(DevExpress.XtraGrid.GridControl grd) {
            // An empty value makes the overload below ask the user for the search text.
            FilterSearch(grd, "");
        }
        public static void FilterSearch(DevExpress.XtraGrid.GridControl grd, string sFilterValue) {
            // Without a value an input box is shown over the grid. Cancelling it or entering
            // nothing leaves the grid's filter as it was.
            if (string.IsNullOrEmpty(sFilterValue)) {
                System.Drawing.Point ptFrm = grd.PointToScreen(grd.Location);
                System.Drawing.Size szFrm = new System.Drawing.Size(240, 110);
                // The 240x110 box is centred on the grid by adding half the spare width and height
                // to the base point. With base point 100,200 and a 600x400 grid, (600-240)/2 is
                // 180 and (400-110)/2 is 145, so it opens at 280,345.
                System.Drawing.Point ptInput = new System.Drawing.Point((ptFrm.X + (grd.Width - szFrm.Width) / 2), (ptFrm.Y + (grd.Height - szFrm.Height) / 2));
                InputBoxResult ipbX = frmInputBox.Show("Suchbegriff:", "Grid durchsuchen...", "", null, ptInput.X, ptInput.Y);
                if (ipbX.OK) {
                    sFilterValue = ipbX.Text;
                }
            }
            if (string.IsNullOrEmpty(sFilterValue) == false) {
                // Both banded classes derive from GridView, so these checks amount to one GridView
                // check. Card and layout main views are not searched. Unlike most methods here,
                // this one tests MainView.
                if (grd.MainView is DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView || grd.MainView is DevExpress.XtraGrid.Views.BandedGrid.BandedGridView || grd.MainView is DevExpress.XtraGrid.Views.Grid.GridView) {
                    // The helper stays reachable through the handlers it attaches to the view, so
                    // highlighting continues after this method returns.
                    GridViewFilterHelper hlp = new GridViewFilterHelper((DevExpress.XtraGrid.Views.Grid.GridView)grd.MainView);
                    hlp.ActiveFilter = sFilterValue;
                }
            }
        }

        //==================================================================================================================
        public class GridViewFilterHelper {

            /// <summary>
            /// The view this helper filters and paints; set once by the constructor and never
            /// replaced.
            /// </summary>
            DevExpress.XtraGrid.Views.Grid.GridView _View;
            /// <summary>
            /// Passed negated to SkinHelper.GetHighlightSearchAppearance when the highlight colours
            /// are picked; false unless the two-argument constructor sets it.
            /// </summary>
            bool _useSkinColor;
            /// <summary>
            /// The current search text. Empty means no filter from this helper and no highlighting.
            /// </summary>
            string _ActiveFilter = string.Empty;
            XPaint paint = new XPaint();
            public GridViewFilterHelper(DevExpress.XtraGrid.Views.Grid.GridView view) { 
                _View = view;
                // Init must run in each constructor so the drawing and filter-change handlers are
                // attached before ActiveFilter is set.
                Init();
            }
            public GridViewFilterHelper(DevExpress.XtraGrid.Views.Grid.GridView view, bool useSkinColor) { 
                _View = view;
                _useSkinColor = useSkinColor;
                Init();
            }

            void Init() {
                // Hooks cell drawing for the highlight and filter changes, so that clearing the
                // filter in the grid also clears the search text.
                _View.CustomDrawCell += new RowCellCustomDrawEventHandler(_View_CustomDrawCell);
                _View.ColumnFilterChanged += new EventHandler(_View_ColumnFilterChanged);
            }

            void _View_ColumnFilterChanged(object sender, EventArgs e) {
                // When the view's filter string becomes empty, by any means, the search text is
                // cleared too, which ends the highlighting. A changed but non-empty filter leaves
                // the search text in place.
                if (string.IsNullOrEmpty(_View.ActiveFilterString))
                    _ActiveFilter = "";
            }

            public string ActiveFilter {
                get { return _ActiveFilter; }
                set {
                    if (_ActiveFilter != value)
                        _ActiveFilter = value;
                    // The filter is applied on every assignment, even when the value is unchanged,
                    // so setting the same text again re-applies it to the view.
                    OnActiveFilterChanged();
                }
            }

            void _View_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e) {
                // With no search text, the cell is left to the grid's default drawing.
                if (_ActiveFilter == string.Empty) return;
                // IndexOf(string) is case-sensitive and culture-aware, so only the first
                // occurrence with matching case is highlighted.
                int index = e.DisplayText.IndexOf(_ActiveFilter);
                if (index < 0) return;
                // Measures the text before the match, so the check below can tell whether the
                // match starts inside the cell's width.
                SizeF size = e.Graphics.MeasureString(e.DisplayText.Substring(0, index), e.Appearance.Font);
                GridCellInfo ci = e.Cell as GridCellInfo;
                Rectangle r = ci.Bounds;
                // When the text before the match is wider than the cell, the match would be out of
                // sight, so default drawing is kept.
                if (r.Width < size.Width) return;
                // Handled true tells the grid not to draw the cell again over this custom
                // painting.
                e.Handled = true;
                TextEditViewInfo viewInfo = (TextEditViewInfo)ci.ViewInfo;
                // The background is filled first, because the multi-colour text call below draws
                // only the text.
                e.Appearance.FillRectangle(e.Cache, e.Bounds);
                MultiColorDrawStringParams param = new MultiColorDrawStringParams(e.Appearance); 
                param.Bounds = e.Bounds;
                param.Text = e.DisplayText;
                param.Appearance.Assign(e.Appearance);
                // The highlight colours come from the current skin, or from fixed defaults
                // depending on _useSkinColor.
                AppearanceDefault appearanceDefault = SkinHelper.GetHighlightSearchAppearance(viewInfo.LookAndFeel, !_useSkinColor);
                // Highlights the occurrence starting at index, the first match. Later matches in
                // the same cell are drawn in the normal colours.
                e.Cache.Paint.DrawMultiColorString(e.Cache, e .Bounds, e.DisplayText, _ActiveFilter, viewInfo.PaintAppearance, appearanceDefault.ForeColor, appearanceDefault.BackColor, false, index);
            }



            void OnActiveFilterChanged() {
                // Empty search text clears the view's filter string. Any other text replaces the
                // view's filter with the criteria built below.
                if (string.IsNullOrEmpty(_ActiveFilter)) {
                     _View.ActiveFilterString = "";
                    return;
                }
                _View.ActiveFilterCriteria = CreateFilterCriteria();
            }
            DevExpress.Data.Filtering.CriteriaOperator CreateFilterCriteria() {
                // Builds one Like test per visible column, with the search text wrapped in %,
                // joined by Or, so a row passes if any visible column contains the text. Searching
                // 12 over columns Nr and Name gives [Nr] Like '%12%' Or [Name] Like '%12%'. Hidden
                // columns are not searched, and % or _ typed by the user act as wildcards.
                DevExpress.Data.Filtering.CriteriaOperator[] operators = new DevExpress.Data.Filtering.CriteriaOperator[_View.VisibleColumns.Count];
                for (int i = 0; i < _View.VisibleColumns.Count; i++) {
                    operators[i] = new DevExpress.Data.Filtering.BinaryOperator( _View.VisibleColumns[i].FieldName, string.Format("%{0}%", _ActiveFilter), DevExpress.Data.Filtering.BinaryOperatorType.Like);
                }
                return new DevExpress.Data.Filtering.GroupOperator(DevExpress.Data.Filtering.GroupOperatorType.Or, operators);
            }
        }
    }
}
