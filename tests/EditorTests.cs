/*
 * Drives the document editor and the file preview through whole user flows, each on an STA thread
 * in a German culture and hosted by Host in a docked form. The editor test builds a letter from a
 * field file, fills fields and detail rows from parameter strings, and adds a header, a footer and
 * a second page. It then saves and reloads the letter and prints it through the preview.
 * PrintFromPreview arms a timer that prints the preview's document to a PostScript file, and
 * PdfText turns that file into text and word boxes for checks on content and placement. The
 * preview test writes sample files of several kinds into the test's folder and switches FilePath
 * between them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TXTextControl;
using Xunit;
using ZallaFen.Controls.IO;
using static ZallaFen.Tests.Helpers;

namespace ZallaFen.Tests
{
    /// <summary>
    /// The document editor (PelriTra) and the file preview (PelleTroControl) on the TX Text
    /// Control stand-in, each hosted in a form as a calling program does, on an STA thread under Xvfb.
    /// Printing needs the CUPS queue that .ci/run sets up.
    /// </summary>
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// Given to editor calls so that a failure throws and fails the test; with ExIgnore, as at
        /// the field-row delete below, a refused call returns false instead.
        /// </summary>
        private const PelriTra.enuExHandling ExThrow = PelriTra.enuExHandling.ExThrow;
        private static readonly string Fields = Path.Combine(FindRoot(), "017_ZallaFenControlsIO", "data", "Fields") + "/";
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder, made in
        /// the constructor and removed in Dispose.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "EditorTests_" + Guid.NewGuid().ToString("N"));

        public EditorTests() { Directory.CreateDirectory(mDir); }

        /// <summary>
        /// Cleanup errors are swallowed, so a file still held open never fails a test that passed.
        /// </summary>
        public void Dispose() { try { Directory.Delete(mDir, true); } catch (Exception) { } }

        private string TempFile(string name) { return Path.Combine(mDir, name); }

        /// <summary>
        /// DoEvents after Show runs the pending window messages, so the control has its handle and
        /// size before the test drives it.
        /// </summary>
        private static Form Host(Control control)
        {
            Form host = new Form { ClientSize = new Size(900, 650) };
            control.Dock = DockStyle.Fill;
            host.Controls.Add(control);
            host.Show();
            Application.DoEvents();
            return host;
        }

        /// <summary>
        /// Gesamtpreis is computed here, not by the editor: 1000 at 0.012 gives 12, which the table
        /// shows as 12,00.
        /// </summary>
        private static TxControlParamString Position(int id, int nr, string article, string text, double quantity, double price)
        {
            TxControlParamString ps = new TxControlParamString("");
            ps.SetValue("PosID", id);
            ps.SetValue("PosNr", nr);
            ps.SetValue("ArtikelNr", article);
            ps.SetValue("Bezeichnung", text);
            ps.SetValue("Menge", quantity);
            ps.SetValue("Einzelpreis", price);
            ps.SetValue("Gesamtpreis", quantity * price);
            return ps;
        }

        /// <summary>
        /// Table 1000 is the detail table, also passed to DetailTableGetInfos. Row and column are
        /// 1-based here, while the editor's row indexes start at 0, so Cell(tx, 2, 4) and
        /// DetailColSetValue(1, ...) name the same row.
        /// </summary>
        private static string Cell(TextControl tx, int row, int col)
        {
            return tx.Tables.GetItem(1000).Cells.GetItem(row, col).Text;
        }

        // The editor: new document, data fields from a parameter string, the detail table, a header with page
        // numbers, save and load, view state and printing through the preview.
        [Fact]
        public void FormLetterIsWrittenSavedLoadedExportedAndPrinted()
        {
            string doc = TempFile("R-4711.rechnung"), ps = TempFile("R-4711.ps");
            RunSta(() =>
            {
                PelriTra ed = new PelriTra();
                using (Form host = Host(ed))
                {
                    TextControl tx = ed.TextControl;
                    ed.FieldsPath = Fields;
                    ed.TemplatesPath = mDir;
                    ed.DocumentNew();
                    ed.FieldFileLoad("rechnung");
                    // The field file rechnung in the Fields folder defines 21 data fields, and the
                    // format of Summe decides how 1234.5 is shown further down.
                    Assert.Equal(21, ed.DataFields.Count);
                    Assert.Equal("#,##0.00", ed.DataFields["Summe"].Format);

                    // Data fields at the cursor, shown with their format as placeholder until set.
                    ed.FieldInsert(1);
                    tx.Selection.Text = "\n";
                    ed.FieldInsert(2);
                    tx.Selection.Text = "\n\nRechnung ";
                    ed.FieldInsert(10);
                    tx.Selection.Text = " vom ";
                    ed.FieldInsert(11);
                    tx.Selection.Text = "\n";
                    // Text field ids equal the numbers given to FieldInsert, which GetItem(10),
                    // GetItem(11) and GetItem(30) rely on.
                    Assert.Equal("XXXXXXXXXX", tx.TextFields.GetItem(10).Text);
                    Assert.Throws<Exception>(() => ed.FieldInsert(1002));   // detail fields only in the field row

                    // The detail table: one row of detail fields, the columns read from it.
                    ed.DetailTableInsert();
                    // Going by the values read back later, these are PosNr, ArtikelNr,
                    // Bezeichnung, Menge, Einzelpreis and Gesamtpreis, placed by 0-based column in
                    // row 0, the field row.
                    int[] detailFields = { 1002, 1003, 1011, 1013, 1019, 1020 };
                    for (int c = 0; c < detailFields.Length; c++)
                    {
                        Assert.True(ed.GotoDetailTableCell(0, c, ExThrow));
                        ed.FieldInsert(detailFields[c]);
                    }
                    Assert.True(ed.CursorPosIsDetailTableFieldRow());
                    // A second insert throws while the table exists and the cursor is still in its
                    // field row.
                    Assert.Throws<Exception>(() => ed.DetailTableInsert());
                    ed.CursorEnd();
                    tx.Selection.Text = "Summe: ";
                    ed.FieldInsert(30);
                    Dictionary<string, TxControlDataField> fields = ed.DataFields;
                    Dictionary<int, List<TxControlDataField>> columns = ed.PosDataFieldColumns;
                    // Once table 1000 has been read back, column index 2 holds only the third
                    // inserted field, 1011, named Bezeichnung.
                    ed.DetailTableGetInfos(1000, ref fields, ref columns);
                    Assert.Equal("Bezeichnung", ed.PosDataFieldColumns[2].Single().Name);

                    // Values from a parameter string, formatted as the field file says.
                    TxControlParamString data = new TxControlParamString("");
                    data.SetValue("Firma", "Muster GmbH");
                    data.SetValue("Name", "Frau Berg");
                    data.SetValue("BelegNr", "R-4711");
                    data.SetValue("Datum", new DateTime(2024, 3, 1));
                    data.SetValue("Summe", 1234.5);
                    ed.FieldTextSetF(data);
                    Assert.Equal("01.03.2024", tx.TextFields.GetItem(11).Text);
                    // Under de-DE the format #,##0.00 puts a period between thousands and a comma
                    // before decimals, so 1234.5 becomes 1.234,50.
                    Assert.Equal("1.234,50", tx.TextFields.GetItem(30).Text);
                    // Fields 1, 2, 10 and 11 were placed with literal text between them, so the
                    // filled values now read as the letter head.
                    Assert.StartsWith("Muster GmbH\nFrau Berg\n\nRechnung R-4711 vom 01.03.2024\n", tx.Text);

                    // Three rows filled above the field row, the second deleted again.
                    Assert.Equal(0, ed.DetailRowInsert(-1, Position(77, 1, "A-100", "Schraube", 100, 0.1), true, ExThrow));
                    Assert.Equal(1, ed.DetailRowInsert(-1, Position(78, 2, "A-200", "Mutter", 50, 0.2), true, ExThrow));
                    Assert.Equal(2, ed.DetailRowInsert(-1, Position(79, 3, "A-300", "Scheibe", 1000, 0.012), true, ExThrow));
                    Assert.Equal(4, ed.DetailRowsCount());
                    Assert.Equal("0,10", Cell(tx, 1, 5));
                    // Deleting index 1 removes Mutter, which moves Scheibe up to index 1 and the
                    // field row to index 2.
                    Assert.True(ed.DetailTableRowDelete(1, ExThrow));
                    Assert.False(ed.DetailTableRowDelete(2, PelriTra.enuExHandling.ExIgnore));   // the field row stays
                    Assert.Equal(3, ed.DetailRowsCount());
                    // Scheibe through the field formats: 1000 as 1.000, 0.012 rounded to 0,01, and
                    // 1000 × 0.012 = 12 as 12,00.
                    Assert.Equal(new[] { "3", "A-300", "Scheibe", "1.000", "0,01", "12,00" }, Enumerable.Range(1, 6).Select(c => Cell(tx, 2, c)));
                    Assert.Equal("79", ed.DetailColGetValue(1, "PosID"));   // kept in the row data, not shown (skip list)
                    // Setting Menge on row index 1 rewrites the shown cell (1-based row 2, column
                    // 4) in the field's format.
                    ed.DetailColSetValue(1, "Menge", 2000, true);
                    Assert.Equal("2.000", Cell(tx, 2, 4));
                    Assert.True(ed.IsDetailFieldRow(2));

                    // A header: page number field and the page count field 91.
                    ed.HeadersAndFootersActivate();
                    Assert.True(ed.CursorPosIsHeader);
                    tx.Selection.Text = "Seite ";
                    ed.PageNumberFieldInsertRemove();
                    tx.Selection.Text = " von ";
                    ed.FieldInsert(91);
                    ed.HeadersAndFootersToggle();
                    Assert.True(ed.CursorPosIsFooter);
                    tx.Selection.Text = "Zahlbar sofort";
                    ed.HeadersAndFootersDeactivate();
                    Assert.False(ed.CursorPosIsHeaderFooter);
                    // FieldExists looks only at the main text, so field 91, which sits in the
                    // header, is found only through FieldExistsInHeader.
                    Assert.False(ed.FieldExists(91));
                    Assert.True(ed.FieldExistsInHeader(91, ExThrow));
                    ed.CursorEnd();
                    ed.InsertFormFeed();
                    tx.Selection.Text = "Zweite Seite";
                    Assert.Equal(2, tx.Pages);

                    // Saved, a new document, loaded again: fields, table and header are back.
                    ed.DocumentSave(doc);
                    ed.DocumentNew();
                    Assert.Equal("", tx.Text);
                    // A missing file gives false, even with ExThrow.
                    Assert.False(ed.DocumentLoad(TempFile("fehlt.rechnung"), "rechnung", ExThrow));
                    Assert.True(ed.DocumentLoad(doc, "rechnung", ExThrow));
                    Assert.Equal("R-4711", tx.TextFields.GetItem(10).Text);
                    Assert.Equal(3, ed.DetailRowsCount());
                    Assert.Equal("Scheibe", Cell(tx, 2, 3));
                    Assert.Equal(6, ed.PosDataFieldColumns.Count);
                    Assert.Equal(1, tx.HeadersAndFooters.GetItem(HeaderFooterType.Header).PageNumberFields.Count);
                    Assert.Equal(2, tx.Pages);
                    // The loaded table has Scheibe at index 1 and the field row at index 2, so the
                    // new row takes index 2.
                    Assert.Equal(2, ed.DetailRowInsert(-1, Position(80, 4, "A-400", "Dübel", 10, 0.5), true, ExThrow));
                    Assert.Equal("80", ed.DetailColGetValue(2, "PosID"));   // the loaded rows have no row data
                    Assert.Equal("", ed.DetailColGetValue(0, "PosID"));
                    Assert.Equal("Dübel", Cell(tx, 3, 3));

                    // View state: read only, zoom to the page width.
                    ed.SwitchEditMode(false);
                    Assert.Equal(EditMode.ReadAndSelect, tx.EditMode);
                    ed.SwitchEditMode(true);
                    Assert.True(ed.FitToWidth(ExThrow));
                    // Only a plausible range is checked for the zoom that fits the page width into
                    // the 900-pixel host.
                    Assert.InRange(tx.ZoomFactor, 50, 150);

                    // Printed through the print preview: from it to a file, then the preview closes.
                    PrintFromPreview(ps);
                    Assert.True(ed.DocumentPrint("Rechnung R-4711", true));
                    host.Close();
                }
            }, "de-DE");   // a German culture, as the users' machines have it
            Assert.Contains("%%Pages: 2", File.ReadAllText(ps));
            string printed = PdfText(ps);
            // The page number field and field 91 fill the header of the second page.
            Assert.Contains("Seite 2 von 2", printed);
            Assert.Contains("A-300", printed);

            // Printed where the preview draws (1/100 inch = 0.72 pt): margins 72 pt, 10-pt text, the footer on the page.
            string boxes = PdfText(ps, "-bbox ");
            Func<string, float[]> box = word =>
            {
                // Takes the first occurrence of the word and parses its four coordinates in the
                // invariant culture, so the decimal point is read the same under any current
                // culture.
                Match m = Regex.Match(boxes, "xMin=\"([\\d.]+)\" yMin=\"([\\d.]+)\" xMax=\"([\\d.]+)\" yMax=\"([\\d.]+)\">" + word + "<");
                Assert.True(m.Success, word + " is not on the printed page");
                return Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
            };
            float[] body = box("Muster"), right = box("12,00"), footer = box("sofort");
            // A margin of 100 hundredths of an inch is 72 pt, and the text must start within a
            // point of it.
            Assert.InRange(body[0], 71, 73);
            Assert.InRange(box("Zweite")[0], 71, 73);   // page 2 as page 1
            Assert.InRange(body[3] - body[1], 8, 11);
            // 827 by 1169 hundredths of an inch is A4; with the 100 right margin, text must end by
            // (827 − 100) × 0.72 = 523.44 pt, less 3 pt of slack.
            Assert.InRange(right[2], 450, (827 - 100) * 0.72f - 3);
            // The page is 1169 × 0.72 = 841.68 pt high, so the footer's lower edge must fall
            // between 780 and 805.68, at least half an inch above the bottom.
            Assert.InRange(footer[3], 780, 1169 * 0.72f - 36);
        }

        /// <summary>When the preview is up: prints its document to the file (no status window), then closes it.</summary>
        private static void PrintFromPreview(string file)
        {
            // Polls every 300 ms. Because the || stops at a null dialog, ticks counts only the
            // ticks on which a visible preview exists, and printing waits for the third of them.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 300 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                PrintPreviewDialog ppd = Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault(f => f.Visible);
                if (ppd == null || ++ticks < 3) return;
                timer.Stop();
                PrintDocument document = ppd.Document;
                // PrintToFile with PrintFileName sends the printed output into the file instead of
                // to the queue.
                document.PrinterSettings.PrintToFile = true;
                document.PrinterSettings.PrintFileName = file;
                // StandardPrintController prints without the progress window that WinForms'
                // default controller shows.
                document.PrintController = new StandardPrintController();
                document.Print();
                ppd.Close();
            };
            timer.Start();
        }

        /// <summary>The text of a PostScript file, through ps2pdf and pdftotext.</summary>
        private static string PdfText(string ps, string options = "")
        {
            string pdf = Path.ChangeExtension(ps, ".pdf");
            // The PDF is written next to the PostScript file under the same name, and ps2pdf must
            // finish before pdftotext reads it.
            Process.Start("ps2pdf", "\"" + ps + "\" \"" + pdf + "\"").WaitForExit();
            // The trailing '-' makes pdftotext write to standard output; options such as '-bbox '
            // come before the file name and carry their own trailing space.
            Process p = Process.Start(new ProcessStartInfo("pdftotext", options + "\"" + pdf + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            // The output is read to the end before WaitForExit, so a full pipe buffer cannot leave
            // pdftotext blocked while this code waits.
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }

        // The preview shows text, RTF and images; for Outlook and unknown files it says why not.
        [Fact]
        public void PreviewShowsTextRtfAndImagesAndSaysWhyNot()
        {
            // The file is written with a byte order mark and CRLF line ends; the preview must drop
            // the mark and show plain \n line ends.
            File.WriteAllText(TempFile("brief.txt"), "Liebe Kundin,\r\nanbei die Rechnung über 1.234,50 €.\r\n", new UTF8Encoding(true));
            // The {\b ...} group makes Lieferschein bold, which the Selection.Bold check reads
            // from its first character.
            File.WriteAllText(TempFile("liefer.rtf"), @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs28 {\b Lieferschein} L-815\par\fs20 3 St\u252?ck\par}");
            using (Bitmap bmp = new Bitmap(320, 200))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.SkyBlue);
                bmp.Save(TempFile("bild.png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            // A few header bytes under a .msg name; the preview answers with a message that names
            // Redemption instead of showing content.
            File.WriteAllBytes(TempFile("mail.msg"), new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
            // The preview does not handle this extension, so it shows its German notice that the
            // content cannot be displayed.
            File.WriteAllText(TempFile("archiv.zip7"), "?");
            RunSta(() =>
            {
                PelleTro.PelleTroControl preview = new PelleTro.PelleTroControl();
                using (Form host = Host(preview))
                {
                    TextControl tx = preview.Controls.OfType<TextControl>().Single();
                    Assert.Equal(EditMode.ReadOnly, tx.EditMode);

                    preview.FilePath = TempFile("brief.txt");
                    Assert.Equal("Liebe Kundin,\nanbei die Rechnung über 1.234,50 €.\n", tx.Text);
                    Assert.Equal(ViewMode.UserMode, tx.ViewMode);

                    preview.FilePath = TempFile("liefer.rtf");
                    Assert.Equal("Lieferschein L-815\n3 Stück\n", tx.Text);
                    tx.Select(0, 1);
                    Assert.True(tx.Selection.Bold);
                    Assert.Equal(50, tx.ZoomFactor);

                    preview.FilePath = TempFile("bild.png");
                    // An image switches the view mode and shows as the only image, on a single
                    // page.
                    Assert.Equal(ViewMode.Image, tx.ViewMode);
                    Assert.Equal(1, tx.Images.Count);
                    Assert.Equal(1, tx.Pages);

                    preview.FilePath = TempFile("mail.msg");
                    Assert.Contains("Redemption", tx.Text);

                    preview.FilePath = TempFile("archiv.zip7");
                    Assert.Contains("Der Inhalt dieser Datei kann nicht angezeigt werden", tx.Text);

                    preview.FilePath = "";
                    Assert.Equal("", tx.Text);
                    host.Close();
                }
            }, "de-DE");
        }
    }
}
