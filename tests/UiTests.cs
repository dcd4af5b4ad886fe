/*
 * Drives the library's WinForms and DevExpress controls and dialogs on a live display and checks
 * what they show, return or store: SQL fragments, code-to-description lookups, empty dates, list
 * moves, ParamString form values, saved window sizes, layout paths, tool tips and Intrastat code
 * lists. Tests set properties, click buttons or, for the date picker, send real input through
 * xdotool and read the screen back. Each DriveDialog call comes before the Show it answers, since
 * Show returns only with the result. Three private helpers are shared: a message-pumping wait, a
 * fixed three-row table and a host form that stacks controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using Xunit;
using ZallaFen;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;
using ZallaFen.Intrastat;
using static ZallaFen.Tests.Helpers;

namespace ZallaFen.Tests
{
    /// <summary>The windows and controls, each run on its own STA thread under Xvfb.</summary>
    public class UiTests
    {
        /// <summary>
        /// Checks the condition first, so a condition that already holds returns without pumping.
        /// Otherwise it runs Application.DoEvents every 20 ms, so queued messages and Invoke calls
        /// aimed at this thread are handled. It fails through Assert.True once 20 seconds pass
        /// without the condition holding.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "condition not reached");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Returns a new table on every call, so a test that binds or changes it never affects
        /// another. IDs "1", "2" and "3" map to Alpha, Beta and Gamma, so list index 2 means ID "3"
        /// and name Gamma in the asserts below.
        /// </summary>
        private static DataTable Table()
        {
            DataTable dt = new DataTable("Items");
            dt.Columns.Add("ID", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Rows.Add("1", "Alpha");
            dt.Rows.Add("2", "Beta");
            dt.Rows.Add("3", "Gamma");
            return dt;
        }

        /// <summary>
        /// Stacks the controls top to bottom with 5 px gaps starting at 5; heights of 20 and 21,
        /// for example, put them at 5 and 30. It then shows the form and pumps once, so handles
        /// exist before a test opens popups, moves focus or maps points to the screen. The caller
        /// closes the form.
        /// </summary>
        private static Form ShowHost(params Control[] controls)
        {
            Form form = new Form();
            form.Name = "frmHost";
            form.Size = new Size(500, 400);
            int top = 5;
            foreach (Control c in controls)
            {
                c.Top = top;
                top += c.Height + 5;
                form.Controls.Add(c);
            }
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void WaitFormShownAndClosedFromAnotherThread()
        {
            RunSta(() =>
            {
                WaitForm.ShowWaitForm("", "Bitte warten", "Daten werden verarbeitet");
                WaitForm form = WaitForm.GetWaitForm();
                Assert.NotNull(form);
                WaitUntil(() => form.InvokeRequired);   // the form lives on its own thread (Mono marks that just after the handle)
                // The caption is read through Invoke on the form's own thread and polled, since
                // the new text may only arrive there after the form appears.
                WaitUntil(() => (string)form.Invoke((Func<string>)(() => form.Text)) == "Bitte warten");
                WaitForm.SetCaption("Fast fertig");
                WaitUntil(() => (string)form.Invoke((Func<string>)(() => form.Text)) == "Fast fertig");
                // After CloseForm, GetWaitForm already returns null, while the disposal on the
                // form's thread is only awaited afterwards.
                WaitForm.CloseForm();
                Assert.Null(WaitForm.GetWaitForm());
                WaitUntil(() => form.IsDisposed);
            });
        }

        [Fact]
        public void InputBoxLineLinesPickAndValidation()
        {
            RunSta(() =>
            {
                // The action fills the single-line box and clicks OK, so Show returns OK with
                // "Hallo".
                DriveDialog<frmInputBox>(f => { Find<TextBox>(f, "textBoxText").Text = "Hallo"; Find<Button>(f, "buttonOK").PerformClick(); });
                InputBoxResult line = frmInputBox.Show("Name:", "Eingabe", "", null);
                Assert.True(line.OK);
                Assert.Equal("Hallo", line.Text);

                DriveDialog<frmInputBox>(f => { Find<TextBox>(f, "multitextBoxText").Text = "Zeile 1\nZeile 2"; Find<Button>(f, "buttonOK").PerformClick(); });
                // With these arguments the dialog takes its result from the multi-line box, and
                // the "\n" between the lines comes back unchanged.
                InputBoxResult lines = frmInputBox.Show("Text:", "Eingabe", "", null, -1, -1, true, true);
                Assert.Equal("Zeile 1\nZeile 2", lines.Text);

                DriveDialog<frmInputBox>(f => { Find<ComboBox>(f, "comboBox").SelectedIndex = 2; Find<Button>(f, "buttonOK").PerformClick(); });
                // In pick mode the result is the ID of the chosen row, not its name, so index 2
                // (Gamma) yields "3".
                InputBoxResult pick = frmInputBox.Show("Wahl:", "Auswahl", "", null, Table(), "ID", "Name");
                Assert.Equal("3", pick.Text);
                // Clicking OK without touching the combo still reports OK.
                DriveDialog<frmInputBox>(f => Find<Button>(f, "buttonOK").PerformClick());
                Assert.True(frmInputBox.Show("Wahl:", "Auswahl", "", null, Table(), "ID", "Name").OK);

                // stayedOpen is set by the second action, which only runs if the dialog survived
                // the first OK. Reading Visible there proves the cancel kept the dialog on screen.
                bool stayedOpen = false;
                // The validator cancels exactly the text "bad" and attaches a message; any other
                // text is accepted.
                InputBoxValidatingHandler validator = (s, e) => { if (e.Text == "bad") { e.Cancel = true; e.Message = "ungültig"; } };
                DriveDialog<frmInputBox>(
                    f => { Find<TextBox>(f, "textBoxText").Text = "bad"; Find<Button>(f, "buttonOK").PerformClick(); },
                    f => { stayedOpen = f.Visible; Find<TextBox>(f, "textBoxText").Text = "good"; Find<Button>(f, "buttonOK").PerformClick(); });
                // The returned text is the second, accepted entry.
                InputBoxResult checkedResult = frmInputBox.Show("Wert:", "Prüfung", "", validator);
                Assert.True(stayedOpen);
                Assert.Equal("good", checkedResult.Text);
            });
        }

        /// <summary>
        /// Makes the protected DrawText callable, so the owner's caption can be painted into any
        /// Graphics, here a bitmap. The font name is passed to the base painter.
        /// </summary>
        private class CaptionPainter : XtraFormPainter
        {
            public CaptionPainter(Control owner) : base(owner, UserLookAndFeel.Default, "DejaVu Sans") { }
            public void Paint(GraphicsCache cache) { DrawText(cache); }
        }

        [Fact]
        public void SkinColoursCaptionPainterAndSkinInfo()
        {
            RunSta(() =>
            {
                // Fixed foreground and background colours are expected for the default look and
                // feel with the flag false.
                AppearanceDefault highlight = SkinHelper.GetHighlightSearchAppearance(UserLookAndFeel.Default, false);
                Assert.Equal(Color.Black, highlight.ForeColor);
                Assert.Equal(Color.FromArgb(255, 210, 0), highlight.BackColor);

                using (Form owner = new Form { Text = "Rechnung 4711", Width = 300 })
                using (Bitmap bmp = new Bitmap(300, 40))
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // The bitmap is filled with a distinct background and scanned column by column
                    // until the first differing pixel. Any such pixel means the painter drew
                    // caption text; none means the test fails.
                    Color back = Color.FromArgb(12, 34, 56);
                    g.Clear(back);
                    new CaptionPainter(owner).Paint(new GraphicsCache(g));
                    bool drawn = false;
                    for (int x = 0; x < 300 && !drawn; x++)
                        for (int y = 0; y < 40 && !drawn; y++)
                            drawn = bmp.GetPixel(x, y).ToArgb() != back.ToArgb();
                    Assert.True(drawn);
                }
            });
        }

        [Fact]
        public void CheckedItemsGiveSqlInList()
        {
            RunSta(() =>
            {
                SDCheckedComboBox cmb = new SDCheckedComboBox();
                cmb.DataField = "Code";
                cmb.TypeCode = (int)DataTypes.enuPeldaTix.TypeString;
                // The item values carry a backslash and a single quote so that the escaping rules
                // of each database show in the results.
                cmb.Properties.Items.Add("A\\1", "Erster");
                cmb.Properties.Items.Add("B", "Zweiter");
                cmb.Properties.Items.Add("O'C", "Dritter");
                // With nothing checked the IN fragment is an empty string, not an empty list.
                Assert.Equal("", cmb.SqlInString(false));
                cmb.Properties.Items[0].CheckState = CheckState.Checked;
                cmb.Properties.Items[2].CheckState = CheckState.Checked;
                // Text joins the descriptions of the checked items with ", " in item order.
                Assert.Equal("Erster, Dritter", cmb.Text);

                cmb.DataBaseType = DataHandler.SupportedDatabases.MariaDB;
                // For MariaDB both the backslash and the quote are doubled, so A\1 becomes 'A\\1'
                // and O'C becomes 'O''C'. SqlInString(false) gives only the " IN (...)" part with
                // a leading space, and SqlString(true) wraps the field in IFNULL(Code,'').
                Assert.Equal(" IN ('A\\\\1','O''C')", cmb.SqlInString(false));
                Assert.Equal("IFNULL(Code,'') IN ('A\\\\1','O''C')", cmb.SqlString(true));
                // For SQL Server only the quote is doubled and the backslash stays single.
                // GetSqlString prefixes the field name, and SqlString(true) uses ISNULL instead.
                cmb.DataBaseType = DataHandler.SupportedDatabases.MicrosoftSqlServer;
                Assert.Equal("Code IN ('A\\1','O''C')", cmb.GetSqlString);
                Assert.Equal("ISNULL(Code,'') IN ('A\\1','O''C')", cmb.SqlString(true));

                Form form = ShowHost(cmb);
                cmb.ShowPopup();
                // The checked list is reached by position in the popup's control tree, as the
                // first child of its first control.
                CheckedListBoxControl list = (CheckedListBoxControl)cmb.PopupWindow.Controls[0].Controls[0];
                Assert.True(list.HotTrackItems);
                // The popup list mirrors the item states set above.
                Assert.Equal(CheckState.Checked, list.GetItemCheckState(2));
                // Checking item 1 in the popup is reflected in the combo, so 'B' joins the IN list
                // in item order. The database type is still SQL Server, so the backslash stays
                // single.
                list.SetItemChecked(1, true);
                Assert.Equal(" IN ('A\\1','B','O''C')", cmb.SqlInString(false));
                form.Close();
            });
        }

        [Fact]
        public void CombiBoxKeyAndLookupRow()
        {
            RunSta(() =>
            {
                // changes counts Text_Changed events. The control is shown before binding, and
                // DisplayMember and ValueMember are set before DataSource.
                SDCombiBox combi = new SDCombiBox();
                int changes = 0;
                combi.Text_Changed += (s, e) => changes++;
                Form form = ShowHost(combi);
                combi.DisplayMember = "Name";
                combi.ValueMember = "ID";
                combi.DataSource = Table();

                // Typing a known code into the text box selects the matching row, so the lookup
                // shows Beta and Text_Changed fires exactly once.
                combi.TextBox.Text = "2";
                Assert.Equal("Beta", combi.LookUpEdit.Text);
                Assert.Equal(1, changes);

                combi.LookUpEdit.Focus();
                Application.DoEvents();
                // Choosing a row in the focused lookup writes its ID into Text, and ItemIndex -1
                // empties Text.
                combi.LookUpEdit.ItemIndex = 2;
                Assert.Equal("3", combi.Text);
                combi.LookUpEdit.ItemIndex = -1;
                Assert.Equal("", combi.Text);

                // An unknown code and clearing leave the list on no row; its context menu offers the data source.
                combi.TextBox.Focus();
                Application.DoEvents();
                // Modified is reset first so the assert shows that typing the unknown code sets
                // it.
                combi.Modified = false;
                combi.TextBox.Text = "XX";
                Assert.True(combi.Modified);
                Assert.Equal(-1, combi.LookUpEdit.SelectedIndex);
                Assert.Equal("", combi.LookUpEdit.Text);
                // A known code is entered first so that ControlClear has a selected row to clear.
                combi.TextBox.Text = "1";
                ScreenHandler.ControlClear(combi);
                Assert.Equal(-1, combi.LookUpEdit.SelectedIndex);
                Assert.Equal("Datenquelle anzeigen", combi.LookUpEdit.ContextMenuStrip.Items[0].Text);
                form.Close();
            });
        }

        [Fact]
        public void EmptyDateStaysEmpty()
        {
            RunSta(() =>
            {
                SDDateTimePicker dat = new SDDateTimePicker();
                Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);       // the thread keeps its culture
                // A new picker starts with a null value, empty text and no modification.
                Assert.Null(dat.EditValue);
                Assert.Equal("", dat.Text);
                Assert.False(dat.Modified);

                // Setting a real date marks the control as modified.
                dat.EditValue = new DateTime(2024, 3, 5);
                Assert.True(dat.Modified);
                Assert.Equal(new DateTime(2024, 3, 5), dat.DateTime);

                // DateTime.MinValue counts as empty: the value reads back as null and the text as
                // blank.
                dat.EditValue = DateTime.MinValue;
                Assert.Null(dat.EditValue);
                Assert.Equal("", dat.Text);
                dat.EditValue = new DateTime(2024, 3, 5);
                // After ControlClear the value is null, while DateTime reports DateTime.MinValue.
                ScreenHandler.ControlClear(dat);
                Assert.Null(dat.EditValue);
                Assert.Equal(DateTime.MinValue, dat.DateTime);

                // On screen (inside the border, left of the button): the date shows; a click on it and Delete blank the field, also after focus leaves.
                TextBox other = new TextBox();
                Form form = ShowHost(dat, other);
                dat.EditValue = new DateTime(2024, 3, 6);
                Assert.Equal("06.03.2024", dat.Text);                                         // shown by German rules
                // Runs one xdotool command and waits for it, then pumps messages 25 times with 20
                // ms pauses so the control repaints. It copies the screen area starting 2 px
                // inside the picker, 24 px narrower and 4 px shorter than the control (76 by 16
                // for a 100 by 20 control), and returns how many pixels have brightness under 0.3.
                Func<string, int> darkAfter = xdotool =>
                {
                    System.Diagnostics.Process.Start("xdotool", xdotool).WaitForExit();
                    for (int i = 0; i < 25; i++) { Application.DoEvents(); Thread.Sleep(20); }
                    using (Bitmap screen = new Bitmap(dat.Width - 24, dat.Height - 4))
                    {
                        using (Graphics g = Graphics.FromImage(screen)) g.CopyFromScreen(dat.PointToScreen(new Point(2, 2)), Point.Empty, screen.Size);
                        int dark = 0;
                        for (int x = 0; x < screen.Width; x++) for (int y = 0; y < screen.Height; y++) if (screen.GetPixel(x, y).GetBrightness() < 0.3f) dark++;
                        return dark;
                    }
                };
                // at lies 10 px into the picker at half its height, on the date text. away lies
                // inside the other text box, so a click there moves focus off the picker.
                Point at = dat.PointToScreen(new Point(10, dat.Height / 2)), away = other.PointToScreen(new Point(5, 5));
                Assert.True(darkAfter("mousemove " + at.X + " " + at.Y + " click 1") > 0);
                // Delete followed by a click elsewhere must leave no dark pixels and a null value,
                // so the blank survives the focus change.
                Assert.Equal(0, darkAfter("key Delete mousemove " + away.X + " " + away.Y + " click 1"));
                Assert.Null(dat.EditValue);
                form.Close();
            }, "en-US");
        }

        [Fact]
        public void DoubleListBoxMovesWithoutDuplicates()
        {
            RunSta(() =>
            {
                SDDoubleListBox dbl = new SDDoubleListBox();
                Form form = ShowHost(dbl);
                dbl.displayMember = "Name";
                dbl.valueMember = "ID";
                dbl.dataTable = Table();
                Button add = Find<Button>(dbl, "btnAddItem");

                dbl.ListBox1.ClearSelected();
                // Rows 0 and 2 (Alpha and Gamma) are selected. The second click on add must not
                // duplicate them, so the selected table keeps 2 rows, with Gamma second.
                dbl.ListBox1.SetSelected(0, true);
                dbl.ListBox1.SetSelected(2, true);
                add.PerformClick();
                add.PerformClick();
                Assert.Equal(2, dbl.dataTableSelectedItems.Rows.Count);
                Assert.Equal("Gamma", dbl.dataTableSelectedItems.Rows[1]["Name"]);

                // Add all only adds the missing Beta, giving 3 rows.
                Find<Button>(dbl, "btnAddAll").PerformClick();
                Assert.Equal(3, dbl.dataTableSelectedItems.Rows.Count);

                dbl.ListBox2.ClearSelected();
                // Removing the first selected row leaves 2 rows, and remove all empties the table.
                dbl.ListBox2.SetSelected(0, true);
                Find<Button>(dbl, "btnRemoveItem").PerformClick();
                Assert.Equal(2, dbl.dataTableSelectedItems.Rows.Count);
                Find<Button>(dbl, "btnRemoveAll").PerformClick();
                Assert.Equal(0, dbl.dataTableSelectedItems.Rows.Count);
                form.Close();
            });
        }

        [Fact]
        public void ComparatorsGiveWhereFragments()
        {
            RunSta(() =>
            {
                // German culture lets the date values below be typed as dd.MM.yyyy.
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                SDSelect sel = new SDSelect();
                sel.DatabaseType = DataHandler.SupportedDatabases.MariaDB;
                // Each SelectItem gives a caption, the field expression used in the SQL and a
                // type; DefaultItem later picks an item by that expression.
                sel.DataSource = new ArrayList
                {
                    new SelectItem("Name", "t.Name", (int)DataTypes.enuPeldaTix.TypeString),
                    new SelectItem("Menge", "Qty", (int)DataTypes.enuPeldaTix.TypeInt32),
                    new SelectItem("Datum", "DocDate", (int)DataTypes.enuPeldaTix.TypeDate),
                };
                Form form = ShowHost(sel);
                // Sets item, comparator and both values as defaults, then reads back SqlWhere.
                // Text values are quoted, integers are not, and dates go out quoted as yyyy-MM-dd.
                Func<string, SDSelect.enuComparators, string, string, string> where = (field, cmp, value, valueTo) =>
                {
                    sel.DefaultItem = field;
                    sel.DefaultComparator = cmp;
                    sel.DefaultValue = value;
                    sel.DefaultValueTo = valueTo;
                    return sel.SqlWhere;
                };
                Assert.Equal("t.Name = 'Mei'", where("t.Name", SDSelect.enuComparators.Equal, "Mei", ""));
                Assert.Equal("t.Name <> 'Mei'", where("t.Name", SDSelect.enuComparators.NotEqual, "Mei", ""));
                // BeginsWith appends % to the value, while Contains and ContainsNot wrap it in %
                // on both sides.
                Assert.Equal("t.Name LIKE 'Mei%'", where("t.Name", SDSelect.enuComparators.BeginsWith, "Mei", ""));
                Assert.Equal("t.Name LIKE '%Mei%'", where("t.Name", SDSelect.enuComparators.Contains, "Mei", ""));
                Assert.Equal("t.Name NOT LIKE '%Mei%'", where("t.Name", SDSelect.enuComparators.ContainsNot, "Mei", ""));
                // IsBetween uses both values, the second taken from DefaultValueTo.
                Assert.Equal("t.Name BETWEEN 'A' AND 'M'", where("t.Name", SDSelect.enuComparators.IsBetween, "A", "M"));
                Assert.Equal("Qty > 5", where("Qty", SDSelect.enuComparators.IsBigger, "5", ""));
                Assert.Equal("Qty >= 5", where("Qty", SDSelect.enuComparators.IsBiggerOrEqual, "5", ""));
                Assert.Equal("Qty < 5", where("Qty", SDSelect.enuComparators.IsLess, "5", ""));
                Assert.Equal("Qty <= 5", where("Qty", SDSelect.enuComparators.IsLessOrEqual, "5", ""));
                Assert.Equal("Qty BETWEEN 1 AND 9", where("Qty", SDSelect.enuComparators.IsBetween, "1", "9"));
                // The German dates 01.03.2024 and 31.03.2024 become '2024-03-01' and '2024-03-31'.
                Assert.Equal("DocDate BETWEEN '2024-03-01' AND '2024-03-31'",
                    where("DocDate", SDSelect.enuComparators.IsBetween, "01.03.2024", "31.03.2024"));

                // Values ticked in the possible-values list give the IN list.
                DataTable status = new DataTable();
                // An item given a table of possible values offers them in a checked combo. With
                // Contains, the ticked values give an IN list instead of LIKE.
                status.Columns.Add("Status", typeof(string));
                foreach (string code in new[] { "A", "R", "L" }) status.Rows.Add(code);
                sel.DataSource = new ArrayList { new SelectItem("Status", "d.Status", (int)DataTypes.enuPeldaTix.TypeString, status) };
                sel.DefaultItem = "d.Status";
                sel.DefaultComparator = SDSelect.enuComparators.Contains;
                // The value combo is found by name anywhere inside the control.
                SDCheckedComboBox values = (SDCheckedComboBox)sel.Controls.Find("cmbContent2", true)[0];
                values.ShowPopup();
                CheckedListBoxControl list = (CheckedListBoxControl)values.PopupWindow.Controls[0].Controls[0];
                // Ticking rows 0 and 2 selects A and L and skips R.
                list.SetItemChecked(0, true);
                list.SetItemChecked(2, true);
                Assert.Equal("d.Status IN ('A','L')", sel.SqlWhere);
                form.Close();
            });
        }

        [Fact]
        public void ListsPositionsAndParamStrings()
        {
            RunSta(() =>
            {
                SDComboBox cmb = new SDComboBox { Name = "cmbCountry", DataField = "Country" };
                SDListBox lst = new SDListBox { Name = "lstItems", Height = 60 };
                SDTextBox txt = new SDTextBox { Name = "txtCity", DataField = "City" };
                SDCheckBox chk = new SDCheckBox { Name = "chkActive", DataField = "Active" };
                SDMultiLineTextBox memo = new SDMultiLineTextBox { Name = "txtNotes", DataField = "Notes" };
                SimpleButton ok = new SimpleButton { Name = "btnOk", Size = new Size(24, 24) };
                XtraForm form = new XtraForm { Name = "frmAddress", Size = new Size(500, 400), StartPosition = FormStartPosition.Manual, Location = new Point(40, 30) };
                // Each control's top is the number of controls already on the form times 70, so
                // they sit at 0, 70, and so on up to 350.
                foreach (Control c in new Control[] { cmb, lst, txt, chk, memo, ok }) { c.Top = form.Controls.Count * 70; form.Controls.Add(c); }
                form.Show();

                ScreenHandler.ListControlFill(cmb, Table(), "Name", "ID");
                ScreenHandler.ListControlFill(lst, Table(), "Name", "ID");
                Assert.Equal(3, lst.ItemCount);
                // ComboLocate selects by value, and AcceptFromComboBox returns the selected value,
                // not the shown name.
                ScreenHandler.ComboLocate(cmb, "2");
                Assert.Equal("2", ScreenHandler.AcceptFromComboBox(cmb));

                lst.SelectedIndex = 0;
                // SearchList asks for the search text through frmInputBox. Starting from row 0,
                // "amm" only occurs in Gamma, so the selection moves to index 2.
                DriveDialog<frmInputBox>(f => { Find<TextBox>(f, "textBoxText").Text = "amm"; Find<Button>(f, "buttonOK").PerformClick(); });
                ScreenHandler.SearchList(lst);
                Assert.Equal(2, lst.SelectedIndex);

                txt.Text = "Berlin";
                chk.Checked = true;
                memo.Text = "Zeile";
                // Values are collected under each control's DataField, so Country holds the
                // combo's value "2".
                ParamString ps = ScreenHandler.AcceptParamStringFromForm(form, new ParamString(""));
                Assert.Equal("2", ps.GetValue("Country").ToString());
                // Clearing and then displaying the ParamString restores every control, and
                // displaying leaves the form unmodified.
                ScreenHandler.ControlClear(form);
                Assert.Equal("", txt.Text);
                ScreenHandler.DisplayParamStringAtForm(form, ps);
                Assert.Equal("Berlin", txt.Text);
                Assert.True(chk.Checked);
                Assert.Equal("Zeile", memo.Text);
                Assert.Equal("2", ScreenHandler.AcceptFromComboBox(cmb));
                Assert.False(ScreenHandler.IsModified(form));
                TextBox plain = new TextBox();   // a standard text box is locked as well
                // With these arguments the plain box becomes read-only and IsEditable reports
                // false.
                ScreenHandler.SetEditMode(plain, false, true);
                Assert.True(plain.ReadOnly && !ScreenHandler.IsEditable(plain));

                // A unique temp folder keeps runs apart. Neither ini file exists yet when it is
                // read, and the Ignore handling lets the test go on.
                string dir = Path.Combine(Path.GetTempPath(), "zf-ui-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                IniFileHandler ini = new IniFileHandler();
                ini.Read(Path.Combine(dir, "app.ini"), IniFileHandler.enuExHandling.Ignore);
                IniFileHandler screens = new IniFileHandler();
                screens.Read(Path.Combine(dir, "screens.ini"), IniFileHandler.enuExHandling.Ignore);
                ImageList images = SDImages.ImageLoader.GetImageList16;
                // SetupControl gives the ok button an image from the list.
                ScreenHandler.SetupControl(form, ini, images, images);
                Assert.NotNull(ok.Image);
                // New bounds are set before saving, so the stored size of 420 by 310 differs from
                // the starting 500 by 400.
                form.Bounds = new Rectangle(60, 50, 420, 310);
                // The position is written to screens.ini under the form name, "_Position_" and the
                // suffix, as the file check after Close shows.
                ScreenHandler.SetIniFormValues(form, ini, screens, "AB");
                form.Close();
                Assert.Contains("frmAddress_Position_AB=", File.ReadAllText(Path.Combine(dir, "screens.ini")));

                XtraForm again = new XtraForm { Name = "frmAddress" };
                // screens.ini is read again so that the new form sees what was written.
                screens.Read(Path.Combine(dir, "screens.ini"), IniFileHandler.enuExHandling.Ignore);
                // A new form with the same Name and suffix gets the saved size and a manual start
                // position.
                ScreenHandler.RestoreFormMeasures(again, ini, screens, "AB");
                Assert.Equal(FormStartPosition.Manual, again.StartPosition);
                Assert.Equal(new Size(420, 310), again.Size);
                Directory.Delete(dir, true);
            });
        }

        [Fact]
        public void LayoutSavedAndRestoredPerUser()
        {
            RunSta(() =>
            {
                string dir = Path.Combine(Path.GetTempPath(), "zf-layout-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(dir, "Layout"));
                // Builds a form named frmLayout holding a LayoutControl named layoutControl1 with
                // one button; both names end up in the layout path.
                Func<Form> build = () =>
                {
                    Form f = new Form { Name = "frmLayout" };
                    LayoutControl lc = new LayoutControl { Name = "layoutControl1", Dock = DockStyle.Fill };
                    lc.Controls.Add(new Button { Name = "txtA", Bounds = new Rectangle(5, 5, 100, 20) });
                    f.Controls.Add(lc);
                    return f;
                };
                Form form = build();
                LayoutControl ctl = (LayoutControl)form.Controls[0];
                SDLayoutHelper.SetupLayoutControl(ctl, new SDLayoutHelper.LayoutHelperItem(dir, "u7"));
                // The path joins the folder's Layout subfolder with the control name, form name
                // and user, for example layoutControl1_frmLayout_u7.xml, using a backslash
                // separator as the assert expects.
                string path = SDLayoutHelper.GetDefaultLayoutPath(ctl, dir, "u7");
                Assert.EndsWith("Layout\\layoutControl1_frmLayout_u7.xml", path);
                Directory.Delete(dir, true);
            });
        }

        [Fact]
        public void SuperTipTitleContentFooterAndIcon()
        {
            // This test runs on the calling thread, not through RunSta.
            SuperToolTip tip = new SuperToolTip();
            SuperTipHelper.SetTitleItem(tip, "Titel");
            SuperTipHelper.SetContentItem(tip, "Inhalt");
            SuperTipHelper.SetFooterItem(tip, "Fuß");
            // Setting the title a second time replaces it, so the tip keeps three items: title,
            // content and footer.
            SuperTipHelper.SetTitleItem(tip, "Neuer Titel");
            Assert.Equal(3, tip.Items.Count);
            Assert.Equal("Neuer Titel", ((ToolTipTitleItem)tip.Items[0]).Text);
            Assert.Equal("Inhalt", ((ToolTipItem)tip.Items[1]).Text);
            Assert.Equal("Fuß", ((ToolTipTitleItem)tip.Items[2]).Text);
            // ClearFooterItem keeps the footer item but empties its text.
            SuperTipHelper.ClearFooterItem(tip);
            Assert.Equal("", ((ToolTipTitleItem)tip.Items[2]).Text);
            SuperTipHelper.SetIcon(tip, GraphicsHelper.SystemIconType.Warning);
            // GetIcon returns the same SystemIcons.Warning instance that SetIcon selected by type.
            Assert.Same(SystemIcons.Warning, SuperTipHelper.GetIcon(tip));
            SuperTipHelper.AssignFont(tip, GlobalSettings.WinFormsDefaultFontName);
            // AssignFont makes the title bold.
            Assert.True(tip.Items[0].Appearance.Font.Bold);
        }

        [Fact]
        public void IntrastatCodeListsFillComboBox()
        {
            RunSta(() =>
            {
                SDComboBox cmb = new SDComboBox();
                // The list starts with an empty entry before the codes, 19 entries in all, and
                // index 1 has the value "11".
                new SDIntrastat().FillListControl(KindOfTable.KindOfBusiness, cmb, "");
                Assert.Equal(19, cmb.Properties.Items.Count);
                Assert.Equal("", cmb.Properties.Items[0].ToString());
                cmb.SelectedIndex = 1;
                Assert.Equal("11", cmb.SelectedValue.ToString());

                ComboBox plain = new ComboBox();
                // A plain ComboBox receives the item texts, here in English, with item 1 reading
                // "Return of commodity".
                new SDIntrastat(IntrastatLanguage.English, IntrastatVersion.Version1).FillListControl(KindOfTable.KindOfBusiness, plain, true);
                Assert.Equal("Return of commodity", plain.Items[1]);
            });
        }
    }
}
