/*
 * Runs the grid helper and the result window against a DevExpress grid on a real form, each test
 * on an STA thread through RunSta. GridForm builds the form the way the program's designer does:
 * one advanced banded view over the six-row Articles table. Tests check the view, the DataGridView
 * that Shown reads as the on-screen grid, or written files. Dialogs are driven by steps handed to
 * DriveDialog, or by DriveSaveDialog's timer, set up before the call that opens them. Clicks that
 * the grid handles itself are raised through Protected by reflection. Layouts and exports go to
 * one shared temporary folder that is never emptied.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Layout;
using Xunit;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;
using static ZallaFen.Tests.Helpers;

namespace ZallaFen.Tests
{
    /// <summary>The grid and the result window, on a form as the program builds it, under Xvfb.</summary>
    public class GridTests
    {
        /// <summary>
        /// The folder has a fixed name, is shared by all tests and is not cleaned, so the export
        /// test deletes each file before writing it.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "zallafen-grid");

        /// <summary>Types the path into Mono's save dialog (its file name box) and presses Save.</summary>
        private static void DriveSaveDialog(string path)
        {
            // Must be started before the call that opens the dialog. It polls every 150 ms until a
            // visible form whose type name contains DialogForm appears, then stops.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 150;
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().FullName.Contains("DialogForm"));
                if (dialog == null) return;
                timer.Stop();
                // The file name box is the combo box still showing the prefilled name Grid; the
                // path typed over it decides where the file goes.
                dialog.Controls.OfType<ComboBox>().First(c => c.Text == "Grid").Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
            };
            timer.Start();
        }

        private static void Click(Form form, string button)
        {
            // Find locates the button by its control name, such as btnAdd.
            Find<SimpleButton>(form, button).PerformClick();
        }

        /// <summary>
        /// The assertions count on these values. Qty &gt; 3 keeps Ids 1, 2, 5 and 6 (Qty 10, 50, 25
        /// and 4). Price descending orders the rows Shaft, Gear, Perlon cord, Bolt, Spring, Nut.
        /// </summary>
        private static DataTable Articles()
        {
            DataTable dt = new DataTable("Articles");
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("City", typeof(string));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Columns.Add("Qty", typeof(int));
            dt.Rows.Add(1, "Bolt", "Berlin", 2.50m, 10);
            dt.Rows.Add(2, "Nut", "Hamburg", 0.40m, 50);
            dt.Rows.Add(3, "Gear", "Berlin", 12.00m, 3);
            dt.Rows.Add(4, "Shaft", "Munich", 48.00m, 1);
            dt.Rows.Add(5, "Spring", "Hamburg", 1.20m, 25);
            dt.Rows.Add(6, "Perlon cord", "Bremen", 7.50m, 4);
            return dt;
        }

        /// <summary>A form with a grid on an advanced banded view with one band, as the program's designer builds it.</summary>
        private static Form GridForm(DataTable dt, out GridControl grid, out AdvBandedGridView view)
        {
            // Created here, so every test that builds a form can write layouts into the folder.
            Directory.CreateDirectory(Folder);
            Form form = new Form { Name = "frmArticles", Text = "Artikel", ClientSize = new Size(560, 260), StartPosition = FormStartPosition.Manual };
            grid = new GridControl { Name = "grdArticles", Dock = DockStyle.Fill };
            view = new AdvBandedGridView { Name = "gridView1" };
            view.Bands.AddRange(new[] { new GridBand { Name = "gridBand1", Caption = "Artikel" } });
            grid.MainView = view;
            grid.ViewCollection.AddRange(new BaseView[] { view });
            form.Controls.Add(grid);
            grid.DataSource = dt;
            // DoEvents after Show lets the grid build and lay out before the first assertion.
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static DataGridView Shown(GridControl grid)
        {
            // The grid control holds exactly one DataGridView, the part the tests read as the grid
            // on screen; Single throws if there is none or more than one.
            return grid.Controls.OfType<DataGridView>().Single();
        }

        /// <summary>The grid as drawn, and the bounds of a cell in it.</summary>
        private static Bitmap Drawn(GridControl grid, int row, string caption, out Rectangle cell)
        {
            DataGridView shown = Shown(grid);
            int column = shown.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == caption).Index;
            // Selection is cleared first, so the selection colour cannot cover the colour the
            // caller looks for in the cell.
            shown.ClearSelection();
            cell = shown.GetCellDisplayRectangle(column, row, false);
            Bitmap bitmap = new Bitmap(shown.Width, shown.Height);
            // The whole grid is drawn, and cell gives the cell's place in that bitmap.
            shown.DrawToBitmap(bitmap, new Rectangle(Point.Empty, shown.Size));
            return bitmap;
        }

        private static object Protected(object target, Type type, string method, params object[] args)
        {
            // Without DeclaredOnly, GetMethod also finds protected methods the given type
            // inherits. Invoke dispatches virtually, so an override in the DataGridView runs as if
            // the user had caused the event.
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        [Fact]
        public void LayoutSavedRestoredAndReloaded()
        {
            RunSta(() =>
            {
                GridControl grid; AdvBandedGridView view;
                Form form = GridForm(Articles(), out grid, out view);
                // The path joins the grid name, the form name and the key 7 under a Layout folder.
                string path = SDGridHelper.GetDefaultGridLayoutPath(grid, Folder, "7");
                Assert.EndsWith("Layout\\grdArticles_frmArticles_7.xml", path);
                Directory.CreateDirectory(Path.Combine(Folder, "Layout"));
                // No field matches this editor's name, so the reload below must pass over it
                // without failing.
                grid.RepositoryItems.Add(new RepositoryItemMemoEdit { Name = "rep_Gone" });   // no column of that field
                // The name is rep_ followed by the field name; after the reload the test checks
                // this editor on the Name column again.
                RepositoryItemMemoEdit memo = new RepositoryItemMemoEdit { Name = "rep_Name" };
                grid.RepositoryItems.Add(memo);
                view.Columns["Name"].ColumnEdit = memo;

                view.Columns["City"].Visible = false;
                view.Columns["Price"].VisibleIndex = 0;
                view.Columns["Qty"].Width = 120;
                view.ActiveFilterString = "[Qty] > 3";
                SDGridHelper.SaveGridLayout(grid, path, false);

                view.Columns["City"].Visible = true;
                view.Columns["Price"].VisibleIndex = 3;
                view.ActiveFilterString = "";
                // The changes are undone and the filter is gone, so all six rows are back and the
                // checks below can pass only through the restore.
                Assert.Equal(6, view.RowCount);

                SDGridHelper.RestoreGridLayout(grid, path, false);
                Assert.True(grid.Visible);
                Assert.False(view.Columns["City"].Visible);
                Assert.Equal(0, view.Columns["Price"].VisibleIndex);
                Assert.Equal(120, view.Columns["Qty"].Width);
                Assert.Equal("gridBand1", ((BandedGridColumn)view.Columns["Price"]).OwnerBand.Name);
                Assert.Equal("[Qty] > 3", view.ActiveFilter.Expression);
                // The restored filter Qty > 3 drops Gear (3) and Shaft (1), which leaves Ids 1, 2,
                // 5 and 6 in data order.
                Assert.Equal(new[] { 1, 2, 5, 6 }, Enumerable.Range(0, view.RowCount).Select(h => (int)view.GetRowCellValue(h, "Id")));

                // The reload puts the editor back on the column of its field.
                SDGridHelper.ReloadGridLayout(grid, "7", path);
                Assert.Equal("rep_Name", view.Columns["Name"].ColumnEdit.Name);
                Assert.IsType<RepositoryItemMemoEdit>(view.Columns["Name"].ColumnEdit);
                form.Close();
            });
        }

        [Fact]
        public void SelectionFilteredRowsSearchAndClipboard()
        {
            RunSta(() =>
            {
                GridControl grid; AdvBandedGridView view;
                Form form = GridForm(Articles(), out grid, out view);
                SDGridHelper.SelectRow(grid, 1);
                // This adds row 3 to the selection instead of replacing row 1: two rows are
                // selected, and the focus stays on row 1, Nut.
                SDGridHelper.SetSelectedRowIndex(grid, 3);
                Assert.Equal(2, SDGridHelper.SelectedRowsCount(grid));
                Assert.Equal(new[] { 1, 3 }, SDGridHelper.SelectedRowIndex(grid));
                DataTable selected = SDGridHelper.SelectedRowsFromGrid(grid);
                Assert.Equal(new[] { "Nut", "Shaft" }, selected.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
                Assert.Equal("Nut", SDGridHelper.GetFocusedRowCellValue(grid, "Name"));

                string clip = SDGridHelper.GetSelectedRowsClipboard(view, true);
                // A header line, then one tab-separated line per selected row, joined by CRLF with
                // none at the end. The decimals are built by string concatenation, so the
                // expectation follows the current culture.
                Assert.Equal("Id\tName\tCity\tPrice\tQty\r\n2\tNut\tHamburg\t" + 0.40m + "\t50\r\n4\tShaft\tMunich\t" + 48.00m + "\t1", clip);
                Assert.Equal(6, SDGridHelper.GetAllRowsClipboard(view).Split('\n').Length);

                view.Columns["Price"].SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
                // Sorted by Price descending, Bolt is row handle 3, and Perlon cord, searched
                // through column index 1 (Name), is handle 2.
                Assert.Equal(3, SDGridHelper.SearchRow(grid, "Name", "Bolt"));
                Assert.Equal(2, SDGridHelper.SearchRow(grid, 1, "Perlon cord"));
                view.ActiveFilterString = "[City] = 'Berlin' Or [City] = 'Bremen'";
                Assert.Equal(3, view.DataRowCount);
                // The filter keeps Gear, Perlon cord and Bolt in that price order, so Bolt moves
                // to 2, and Nut, filtered out, gives a negative result.
                Assert.Equal(2, SDGridHelper.SearchRow(grid, "Name", "Bolt"));
                Assert.True(SDGridHelper.SearchRow(grid, "Name", "Nut") < 0);
                DataTable filtered = SDGridHelper.FilterDataSource(grid);
                // FilterDataSource returns the rows that pass the filter; the test sorts them by
                // Id because the view orders them by price.
                Assert.Equal(new[] { 1, 3, 6 }, filtered.Rows.Cast<DataRow>().Select(r => (int)r["Id"]).OrderBy(i => i));
                form.Close();
            });
        }

        [Fact]
        public void ColumnsBuiltAndSet()
        {
            RunSta(() =>
            {
                GridControl grid; AdvBandedGridView view;
                Form form = GridForm(Articles(), out grid, out view);
                view.Columns.Remove(view.Columns["Qty"]);
                Assert.Null(view.Columns["Qty"]);
                // The column for field Qty is built on its own, with caption Menge, width 50 and
                // visible index 1, and then added to the band.
                BandedGridColumn qty = SDGridHelper.GetBandedGridColumn("Qty", "Menge", "colQty", false, true, false, true, true, 50, "", false, 1);
                SDGridHelper.AddGridColumn(view, view.Bands[0], qty);
                Assert.Equal(1, qty.VisibleIndex);
                Assert.Equal("Menge", view.VisibleColumns[1].Caption);
                Assert.Equal(50, qty.Width);
                Assert.True(qty.OptionsColumn.ReadOnly);
                // Row 0 is Bolt, so the re-added column shows its Qty of 10.
                Assert.Equal("10", view.GetRowCellDisplayText(0, qty));
                view.Columns["Price"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                view.Columns["Price"].DisplayFormat.FormatString = "n2";
                // The expected text is formatted with n2 in the current culture, as the view's
                // display text is, so the check holds under any culture.
                Assert.Equal(48m.ToString("n2"), view.GetRowCellDisplayText(3, view.Columns["Price"]));

                SDGridHelper.SetGridColumnProperties(view.Columns["City"], false, true, false, true, true, false, false);
                Assert.False(view.Columns["City"].Visible);
                // Five fields with City hidden leave four columns on the shown grid.
                Assert.Equal(4, Shown(grid).Columns.Count);

                SDGridHelper.SetFont(grid, "DejaVu Serif", 11f);
                Assert.Equal("DejaVu Serif", view.Columns["Name"].AppearanceCell.Font.Name);
                Assert.Equal(11f, view.Columns["Name"].AppearanceHeader.Font.Size);
                // On the shown grid a new font reaches the headers, and editing switched off then on lets a typed name reach the table.
                SDGridHelper.SetFont(grid, "DejaVu Sans Mono", 10f);
                Assert.Equal("DejaVu Sans Mono", Shown(grid).Columns[0].HeaderCell.InheritedStyle.Font.Name);
                SDGridHelper.SetEditModeOfDataGrids(grid, false);

                // The behaviour switches: filtering off shows every row, editing off locks the grid.
                view.ActiveFilterString = "[City] = 'Berlin'";
                // With filtering off, the stored filter stops applying and all six rows show; with
                // filtering back on, the same filter keeps Bolt and Gear.
                SDGridHelper.SetGridFunctions(grid, false, false);
                Assert.Equal(6, view.RowCount);
                Assert.False(view.OptionsMenu.EnableColumnMenu);
                SDGridHelper.SetGridFunctions(grid, true, true);
                Assert.Equal(2, view.RowCount);
                SDGridHelper.SetGridIncrementalSearch(grid, true);
                Assert.True(view.OptionsBehavior.AllowIncrementalSearch);
                SDGridHelper.SetEditModeOfDataGrids(grid, true);
                DataGridView shown = Shown(grid);
                // Under the Berlin filter, screen row 1 is Gear, which is row 2 of the table, the
                // row the edit must reach.
                shown.CurrentCell = shown[shown.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == "Name").Index, 1];
                Assert.True(shown.BeginEdit(true));
                shown.EditingControl.Text = "Berger";
                Assert.True(shown.EndEdit());
                Assert.Equal("Berger", ((DataTable)grid.DataSource).Rows[2]["Name"]);
                // Switching editing off changes both the view and each column's ReadOnly flag.
                SDGridHelper.SetEditModeOfDataGrids(grid, false);
                Assert.False(view.OptionsBehavior.Editable);
                Assert.True(view.Columns["Name"].OptionsColumn.ReadOnly);
                form.Close();
            });
        }

        [Fact]
        public void CardAndLayoutViewsAndBack()
        {
            RunSta(() =>
            {
                GridControl grid; AdvBandedGridView view;
                Form form = GridForm(Articles(), out grid, out view);
                // The layout is saved with City hidden and City is then shown again, so a hidden
                // City in the card view can come only from that file.
                view.Columns["City"].Visible = false;
                string cardLayout = Path.Combine(Folder, "card.xml");
                SDGridHelper.SaveGridLayout(grid, cardLayout, false);
                view.Columns["City"].Visible = true;
                // Row 2 is selected in the banded view, but after the switch only the row selected
                // in the card view counts.
                SDGridHelper.SelectRow(grid, 2);

                Assert.True(SDGridHelper.ChangeViewType(grid, "CardView", cardLayout));
                CardView card = Assert.IsType<CardView>(grid.MainView);
                Assert.Equal(view.Columns.Cast<GridColumn>().Select(c => c.FieldName), card.Columns.Cast<GridColumn>().Select(c => c.FieldName));
                Assert.False(card.Columns["City"].Visible);
                Assert.Equal(6, card.RowCount);
                // The default layout path now carries the view type, so each view type keeps its
                // own layout file.
                Assert.Contains("_Card_", SDGridHelper.GetDefaultGridLayoutPath(grid, Folder, "7"));
                SDGridHelper.SelectRow(grid, 4);
                Assert.Equal("Spring", SDGridHelper.GetFocusedRowCellValue(grid, "Name"));
                Assert.Equal(1, SDGridHelper.SelectedRowsFromGrid(grid).Rows.Count);

                // An empty layout path builds the layout view without a layout file; its column
                // names get a Layout prefix, as in LayoutcolPrice.
                Assert.True(SDGridHelper.ChangeViewType(grid, "LayoutView", ""));
                LayoutView layout = Assert.IsType<LayoutView>(grid.MainView);
                Assert.Equal("LayoutcolPrice", layout.Columns["Price"].Name);
                Assert.Equal(5, layout.Columns.Count);
                Assert.Equal(6, layout.DataRowCount);
                Assert.Equal("Gear", layout.GetDataRow(2)["Name"]);

                Assert.True(SDGridHelper.ChangeViewType(grid, "AdvBandedGridView", ""));
                // Switching back reuses the first view object, and the card and layout views stay
                // in the grid.
                Assert.Same(view, grid.MainView);
                Assert.Same(card, SDGridHelper.GetCardView(grid));
                Assert.True(SDGridHelper.HasLayoutView(grid));
                // The registry value name joins the form name, GridViewType and the key.
                Assert.Equal("frmArticles_GridViewType_7", SDGridHelper.GetDefaultRegistryValue(grid, "7"));
                form.Close();
            });
        }

        [Fact]
        public void CalculatedColumnsInTheirDialog()
        {
            RunSta(() =>
            {
                GridControl grid; AdvBandedGridView view;
                DataTable dt = Articles();
                Form form = GridForm(dt, out grid, out view);
                // These steps run in order once ShowUnboundColumnsDialog has the dialog open: add
                // a column and fill it, add a second and fill it, then btnCheck.
                DriveDialog<frmGridUnboundColumns>(
                    f => Click(f, "btnAdd"),
                    f =>
                    {
                        Find<SDTextBox>(f, "ptxtCaption").Text = "Wert";
                        Find<SDTextBox>(f, "ptxtExpression").Text = "[Price] * [Qty]";
                        Find<SDTextBox>(f, "ptxtFormatstring").Text = "n2";
                    },
                    f => Click(f, "btnAdd"),
                    f =>
                    {
                        Find<SDTextBox>(f, "ptxtCaption").Text = "Ort";
                        Find<SDTextBox>(f, "ptxtExpression").Text = "Concat([City], ' ', [Id])";
                        SDComboBox type = Find<SDComboBox>(f, "cmbColumnType");
                        // The combo box lists the column types in the enum's order, so the enum
                        // value serves as the index.
                        type.SelectedIndex = (int)DevExpress.Data.UnboundColumnType.String;
                    },
                    f => Click(f, "btnCheck"));
                SDGridHelper.ShowUnboundColumnsDialog(grid);

                Assert.True(SDGridHelper.HasUnboundColumn(grid));
                // Calculated columns are named Unbound0, Unbound1 and so on, in the order they
                // were added.
                GridColumn value = view.Columns["Unbound0"];
                GridColumn place = view.Columns["Unbound1"];
                Assert.Equal("Wert", value.Caption);
                Assert.Equal(DevExpress.Utils.FormatType.Numeric, value.DisplayFormat.FormatType);
                // Row 0, Bolt: 2.50 × 10 = 25.00.
                Assert.Equal(25.00m, view.GetRowCellValue(0, value));
                // Row 2, Gear: 12.00 × 3 = 36, shown with n2 in the current culture.
                Assert.Equal(36m.ToString("n2"), view.GetRowCellDisplayText(2, value));
                Assert.Equal(DevExpress.Data.UnboundColumnType.String, place.UnboundType);
                // Row 3 is Shaft, in Munich with Id 4, joined by a space.
                Assert.Equal("Munich 4", view.GetRowCellValue(3, place));
                // Calculated columns exist only in the view; the DataTable gets no column.
                Assert.False(dt.Columns.Contains("Unbound0"));
                // Five data columns plus the two calculated ones.
                Assert.Equal(7, view.VisibleColumns.Count);

                // The view filters and sorts on a calculated column too.
                view.ActiveFilterString = "[Unbound0] > 30";
                value.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
                // The values are 25, 20, 36, 48, 30 and 30; only Gear (36) and Shaft (48) exceed
                // 30, and descending order puts Shaft first.
                Assert.Equal(new[] { "Shaft", "Gear" }, Enumerable.Range(0, view.RowCount).Select(h => (string)view.GetRowCellValue(h, "Name")));
                // FilterDataSource applies the filter on the calculated column too.
                Assert.Equal(2, SDGridHelper.FilterDataSource(grid).Rows.Count);
                form.Close();
            });
        }

        [Fact]
        public void FormatConditionInItsDialog()
        {
            RunSta(() =>
            {
                GridControl grid; AdvBandedGridView view;
                Form form = GridForm(Articles(), out grid, out view);
                DriveDialog<frmGridStyleFormatCondition>(
                    f => Click(f, "btnAdd"),
                    f =>
                    {
                        SDComboBox columns = Find<SDComboBox>(f, "cmbColumns");
                        // The column combo box lists the columns by absolute index, so Price's
                        // index selects Price.
                        columns.SelectedIndex = view.Columns["Price"].AbsoluteIndex;
                        // The condition combo box follows the enum's order.
                        Find<SDComboBox>(f, "cmbCondition").SelectedIndex = (int)FormatConditionEnum.Greater;
                        Find<SDTextBox>(f, "ptxtValue1").Text = "5";
                        Find<ColorEdit>(f, "colorEditBackColor1").Color = Color.Red;
                        Find<SDCheckBox>(f, "pchkFormatCompleteRow").Checked = true;
                    },
                    f => Click(f, "btnCheck"));
                SDGridHelper.ShowStyleFormatDialog(grid);

                StyleFormatCondition condition = Assert.Single(SDGridHelper.GetStyleFormatConditions(grid).Cast<StyleFormatCondition>());
                Assert.Same(view.Columns["Price"], condition.Column);
                Assert.Equal(FormatConditionEnum.Greater, condition.Condition);
                // The typed 5 is stored as a double.
                Assert.Equal(5.0, condition.Value1);
                Assert.True(condition.ApplyToRow);
                // Colours are compared by ARGB, because Color equality also compares how the
                // colour was named.
                Assert.Equal(Color.Red.ToArgb(), condition.Appearance.BackColor.ToArgb());
                form.Close();
            });
        }

        [Fact]
        public void QuickSearchFiltersAndHighlights()
        {
            RunSta(() =>
            {
                GridControl grid; AdvBandedGridView view;
                Form form = GridForm(Articles(), out grid, out view);
                // A search for erl keeps each row that has the text in any column: Bolt and Gear
                // through Berlin, Perlon cord through its name.
                SDGridHelper.FilterSearch(grid, "erl");
                Assert.Equal(new[] { "Bolt", "Gear", "Perlon cord" }, Enumerable.Range(0, view.RowCount).Select(h => (string)view.GetRowCellValue(h, "Name")));
                Assert.Contains("Like '%erl%'", view.ActiveFilter.Expression);
                // A DataTable selection can read the filter expression the search builds, and it
                // gives the same three rows.
                Assert.Equal(3, SDTableHelper.Select((DataTable)grid.DataSource, view.ActiveFilter.Expression).Rows.Count);

                // The hit is drawn on the search colour: in "Berlin", not in "Bolt".
                Rectangle cell;
                Color highlight = SkinHelper.GetHighlightSearchAppearanceDefault().BackColor;
                // True when any pixel in the cell has exactly the search colour.
                Func<Bitmap, Rectangle, bool> hasHighlight = (bitmap, r) =>
                    Enumerable.Range(r.Left, r.Width).Any(x => Enumerable.Range(r.Top, r.Height).Any(y => bitmap.GetPixel(x, y).ToArgb() == highlight.ToArgb()));
                // Row 0 is Bolt in Berlin: the City cell holds the hit, and the Name cell does
                // not.
                using (Bitmap drawn = Drawn(grid, 0, "City", out cell)) Assert.True(hasHighlight(drawn, cell));
                using (Bitmap drawn = Drawn(grid, 0, "Name", out cell)) Assert.False(hasHighlight(drawn, cell));

                // An empty ActiveFilter set through the filter helper clears the search and brings
                // all six rows back.
                new SDGridHelper.GridViewFilterHelper(view).ActiveFilter = "";
                Assert.Equal(6, view.RowCount);
                form.Close();
            });
        }

        /// <summary>
        /// Rows shaped as document positions: the P row is followed by its T row and an indented S
        /// row, then come an S row at indent 0 and an H row.
        /// </summary>
        private static DataTable Positions()
        {
            DataTable dt = new DataTable("Positions");
            dt.Columns.Add("PosType", typeof(string));
            dt.Columns.Add("Indent", typeof(int));
            dt.Columns.Add("Text", typeof(string));
            dt.Rows.Add("A", 0, "Artikel");
            dt.Rows.Add("P", 0, "Paket");
            dt.Rows.Add("T", 0, "Text zum Paket");
            dt.Rows.Add("S", 1, "Teil, alt; neu");
            dt.Rows.Add("S", 0, "Fremde Position");
            dt.Rows.Add("H", 0, "Hauptgruppe");
            return dt;
        }

        [Fact]
        public void ResultWindowShowPickExportStatus()
        {
            RunSta(() =>
            {
                Directory.CreateDirectory(Folder);
                // This call does not wait for the window, which is then found among the open
                // forms.
                frmSelectResult.ShowSelectResult(Articles());
                frmSelectResult window = Application.OpenForms.OfType<frmSelectResult>().Single();
                Application.DoEvents();
                GridControl grid = Find<GridControl>(window, "gridRecords");
                AdvBandedGridView view = (AdvBandedGridView)grid.MainView;
                Assert.Equal(6, view.RowCount);
                // All five fields show as columns of the shown grid.
                Assert.Equal(5, Shown(grid).Columns.Count);

                // Each export of the rows shown (Shaft is filtered out) through the window's menu and
                // Mono's save dialog, read back.
                view.ActiveFilterString = "[Qty] > 1";
                // Qty > 1 drops Shaft, which leaves five rows for every format.
                foreach (string ext in new[] { "txt", "csv", "xls", "xlsx", "pdf" })
                {
                    string file = Path.Combine(Folder, "export." + ext);
                    File.Delete(file);
                    DriveSaveDialog(file);
                    // The click opens the save dialog that DriveSaveDialog, armed just before,
                    // fills in.
                    window.ContextMenue().Items["Export"].PerformClick();
                    Assert.True(File.Exists(file), ext);
                }
                Assert.Equal("Id;Name;City;Price;Qty", File.ReadAllLines(Path.Combine(Folder, "export.txt"))[0]);
                // A header plus five rows makes six lines.
                Assert.Equal(6, File.ReadAllLines(Path.Combine(Folder, "export.txt")).Length);
                // Index 5 is the fifth data row, Perlon cord; text values are quoted and numbers
                // are not.
                Assert.StartsWith("6;\"Perlon cord\";\"Bremen\";", File.ReadAllLines(Path.Combine(Folder, "export.csv"))[5]);
                foreach (string ext in new[] { "xls", "xlsx" })
                {
                    using (FileStream stream = File.OpenRead(Path.Combine(Folder, "export." + ext)))
                    {
                        NPOI.SS.UserModel.ISheet sheet = NPOI.SS.UserModel.WorkbookFactory.Create(stream).GetSheetAt(0);
                        Assert.Equal("Name", sheet.GetRow(0).GetCell(1).StringCellValue);
                        // Rows count from 0: row 0 is the header, row 4 the fourth data row
                        // (Spring), and LastRowNum 5 means six rows in all.
                        Assert.Equal("Spring", sheet.GetRow(4).GetCell(1).StringCellValue);
                        Assert.Equal(5, sheet.LastRowNum);
                    }
                }
                string pdfText = Path.Combine(Folder, "export-pdf.txt");
                // -layout keeps the page layout in the text file, and the wait is capped at 20
                // seconds.
                using (Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-layout " + Path.Combine(Folder, "export.pdf") + " " + pdfText) { UseShellExecute = false }))
                    pdftotext.WaitForExit(20000);
                Assert.Contains("Perlon cord", File.ReadAllText(pdfText));
                Assert.DoesNotContain("Shaft", File.ReadAllText(pdfText));
                // Closes the window that ShowSelectResult opened, before the dialogs below are
                // shown.
                frmSelectResult.CloseCurrentForm();

                // OK and Cancel of the dialog, the first through the controls' way in.
                DriveDialog<frmSelectResult>(f => Click(f, "btnOK"));
                Assert.Equal(DialogResult.OK, SDSelectResult.frmSelectResult.ShowSelectDialog(Articles(), null));
                DriveDialog<frmSelectResult>(f => Click(f, "btnCancel"));
                Assert.Equal(DialogResult.Cancel, frmSelectResult.ShowSelectDialog(Articles(), "Auswahl"));

                // The status column: a double-click toggles the row and the rows of its block, a click
                // on the switch a row alone; OK hands the table back.
                DataTable positions = Positions();
                DriveDialog<frmSelectResult>(
                    f =>
                    {
                        GridControl g = Find<GridControl>(f, "gridRecords");
                        ((ColumnView)g.MainView).FocusedRowHandle = 1;
                        // Row 1 is the P row, Paket. The double-click toggles it and its block,
                        // the T row and the indented S row, and leaves the S row at indent 0
                        // alone.
                        Protected(Shown(g), typeof(Control), "OnDoubleClick", EventArgs.Empty);
                        ((ColumnView)g.MainView).FocusedRowHandle = 0;
                        DataGridView shown = Shown(g);
                        int status = shown.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == "Status").Index;
                        // A left click at (5, 5) inside the Status cell of row 0 toggles Artikel
                        // alone.
                        Protected(shown, typeof(DataGridView), "OnCellMouseClick", new DataGridViewCellMouseEventArgs(status, 0, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
                    },
                    f => Click(f, "btnOK"));
                DataTable back = frmSelectResult.ShowSelectDialog(positions, "Positionen", IntPtr.Zero, true);
                // The dialog hands back the same table it was given, with Status added as its
                // first column.
                Assert.Same(positions, back);
                Assert.Equal("Status", back.Columns[0].ColumnName);
                // Rows 0 to 3 are marked, and unmarked rows read as empty through CString.
                Assert.Equal(new[] { "1", "1", "1", "1", "", "" }, back.Rows.Cast<DataRow>().Select(r => DataHandler.CString(r["Status"])));

                // Sorted by text, "Paket" is row 3 on screen; a double-click still toggles its block of the table.
                DriveDialog<frmSelectResult>(f =>
                {
                    ColumnView v = (ColumnView)Find<GridControl>(f, "gridRecords").MainView;
                    v.Columns["Text"].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                    // Ascending by text, the order starts Artikel, Fremde Position, Hauptgruppe,
                    // Paket, so Paket is handle 3.
                    v.FocusedRowHandle = 3;
                    Protected(Shown(v.GridControl), typeof(Control), "OnDoubleClick", EventArgs.Empty);
                }, f => Click(f, "btnOK"));
                back = frmSelectResult.ShowSelectDialog(Positions(), "Positionen", IntPtr.Zero, true);
                // Only Paket's block, table rows 1 to 3, is marked; row 0 stays empty because
                // nothing clicked it.
                Assert.Equal(new[] { "", "1", "1", "1", "", "" }, back.Rows.Cast<DataRow>().Select(r => DataHandler.CString(r["Status"])));
            });
        }
    }
}
