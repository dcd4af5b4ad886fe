/*
 * Runs the OCR program as a separate Mono process on page images drawn with System.Drawing. It
 * then checks the result text files, the log beside the program and, for the database runs, the
 * Details column of attachment rows in MariaDB. Each test instance gets a fresh temporary folder
 * with a tessdata link, and every run uses that folder as its working directory; Dispose deletes
 * it. Start builds the command line from key=value arguments and Run waits up to two minutes for
 * it to end. Page, Ini and Attachments prepare the input files, the connection settings and the
 * table rows before a run.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Xunit;

namespace ZallaFen.Tests
{
    /// <summary>The program SDTextAnalyzerApp started as a user starts it (OCR of a file into a text file).</summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Fixed system location of the Tesseract 5 language data; the constructor links it into
        /// the test folder instead of copying it.
        /// </summary>
        private const string TessData = "/usr/share/tesseract-ocr/5/tessdata";
        /// <summary>
        /// A new GUID per instance gives each test its own folder, since xUnit builds a new
        /// instance of the class for each fact, so result files such as rechnung_result.txt cannot
        /// carry over between tests.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "ProgramTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The program is expected in the test assembly's base directory, where it is started under
        /// Mono.
        /// </summary>
        private readonly string mExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SDTextAnalyzerApp.exe");

        public ProgramTests()
        {
            Directory.CreateDirectory(mDir);
            // TesseractHelper looks for ./tessdata: the program is started in a folder that has it.
            Process.Start("ln", "-s " + TessData + " \"" + Path.Combine(mDir, "tessdata") + "\"").WaitForExit();
        }

        /// <summary>
        /// Removes the folder with all inputs, results and the tessdata link; any error is
        /// swallowed so cleanup never fails a test.
        /// </summary>
        public void Dispose()
        {
            try { Directory.Delete(mDir, true); } catch (Exception) { }
        }

        /// <summary>
        /// The log lies in the program's base directory, not in the per-test folder, so it is not
        /// reset between runs or tests; the assertions therefore only look for contained text.
        /// </summary>
        private string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logfile.txt"); }
        }

        private string LogText()
        {
            // The log is read as UTF-16 (Encoding.Unicode); a missing log reads as empty, so a
            // Contains assertion fails with a message instead of throwing.
            return File.Exists(LogFile) ? File.ReadAllText(LogFile, Encoding.Unicode) : "";
        }

        private void Run(params string[] args)
        {
            // The 120000 ms limit turns a run that does not end into a failed assertion instead of
            // a test that waits forever.
            using (Process p = Start(args)) Assert.True(p.WaitForExit(120000), "the program did not end");
        }

        private Process Start(params string[] args)
        {
            // Arguments are joined with single spaces and not quoted, so a value that needs quotes
            // must carry them itself, as the SourceId arguments do.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + mExe + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                WorkingDirectory = mDir,
            };
            // MONO_IOMAP=all lets Mono map Windows-style backslashes and letter case in paths onto
            // the Linux file system.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        /// <summary>A page image with German text lines.</summary>
        private string Page(string name, params string[] lines)
        {
            string path = Path.Combine(mDir, name);
            // Height is 120 pixels plus 100 per line, e.g. two lines give 1400 x 320; line i is
            // drawn at y = 50 + 100 * i, so the lines stay 100 pixels apart.
            using (Bitmap bmp = new Bitmap(1400, 120 + 100 * lines.Length))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 40))
            {
                g.Clear(Color.White);
                for (int i = 0; i < lines.Length; i++) g.DrawString(lines[i], font, Brushes.Black, 40, 50 + 100 * i);
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void ImageTextIsWrittenBesideTheImage()
        {
            // The result name comes from the image name: rechnung.png gives rechnung_result.txt in
            // the same folder, and Müller checks that an umlaut survives recognition and writing.
            string image = Page("rechnung.png", "Rechnung Nummer 4711", "Müller Straße");
            Run("FilePath=" + image, "ShowMessages=false");
            string text = File.ReadAllText(Path.Combine(mDir, "rechnung_result.txt"));
            Assert.Contains("Rechnung Nummer 4711", text);
            Assert.Contains("Müller", text);
            // The log line must carry the full image path as it was passed on the command line.
            Assert.Contains("Initialisiere Textanalyse: " + image, LogText());
        }

        [Fact]
        public void ResultPathReplacesAnOldFileAndAFileWithoutExtensionKeepsItsName()
        {
            string image = Page("angebot.png", "Angebot Zweihundert");
            string result = Path.Combine(mDir, "out.txt");
            // A result file that already holds other text shows that the run overwrites it rather
            // than appending.
            File.WriteAllText(result, "alter Text");
            Run("FilePath=" + image, "ResultPath=" + result, "ShowMessages=false");
            Assert.Contains("Angebot", File.ReadAllText(result));
            Assert.DoesNotContain("alter Text", File.ReadAllText(result));

            // A copy with no extension: the result name is the whole file name plus _result.txt,
            // here lieferung_result.txt.
            string bare = Path.Combine(mDir, "lieferung");
            File.Copy(Page("lieferung.png", "Lieferung Montag"), bare);
            Run("FilePath=" + bare, "ShowMessages=false");
            Assert.Contains("Lieferung", File.ReadAllText(bare + "_result.txt"));
        }

        [Fact]
        public void PagesOfATiffAndAPdfAreReadAndThePdfIsExported()
        {
            string p1 = Page("p1.png", "Erste Seite Lieferschein");
            string p2 = Page("p2.png", "Zweite Seite Quittung");
            string tif = Path.Combine(mDir, "zwei.tif");
            // libgdiplus writes no multi-page TIFF: ImageMagick makes it.
            Process.Start("convert", "\"" + p1 + "\" \"" + p2 + "\" \"" + tif + "\"").WaitForExit();
            Run("FilePath=" + tif, "ShowMessages=false");
            string tifText = File.ReadAllText(Path.Combine(mDir, "zwei_result.txt"));
            // Both pages must be recognized and in page order, checked by the position of Zweite
            // being after that of Erste.
            Assert.True(tifText.IndexOf("Erste") >= 0 && tifText.IndexOf("Zweite") > tifText.IndexOf("Erste"), tifText);

            // A two-page PDF of the page images, made by tesseract itself.
            File.WriteAllLines(Path.Combine(mDir, "list.txt"), new[] { p1, p2 });
            // tesseract reads the two image paths from list.txt, recognizes them as German (-l
            // deu) and writes doc.pdf into the test folder.
            Process.Start(new ProcessStartInfo("tesseract", "list.txt doc -l deu pdf") { WorkingDirectory = mDir, UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            string export = Path.Combine(mDir, "export");
            Directory.CreateDirectory(export);
            // DeleteImageFiles=false keeps the rendered pages doc_page-1.png and doc_page-2.png,
            // and OCRExportPath receives a PDF under the input's name.
            Run("FilePath=" + Path.Combine(mDir, "doc.pdf"), "ShowMessages=false", "DeleteImageFiles=false", "OCRExportPath=" + export);
            Assert.Contains("Quittung", File.ReadAllText(Path.Combine(mDir, "doc_result.txt")));
            Assert.True(File.Exists(Path.Combine(mDir, "doc_page-1.png")) && File.Exists(Path.Combine(mDir, "doc_page-2.png")));
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(export, "doc.pdf")));

            // Without DeleteImageFiles=false, the run leaves no page images behind, so deletion is
            // the default.
            Run("FilePath=" + Path.Combine(mDir, "doc.pdf"), "ShowMessages=false");
            Assert.False(File.Exists(Path.Combine(mDir, "doc_page-1.png")));
        }

        [Fact]
        public void AMissingOrUnreadableFileWritesItsReasonAndNoResult()
        {
            // A missing file and a text file named .png give two different logged reasons, and
            // neither run writes a result file.
            string missing = Path.Combine(mDir, "fehlt.png");
            Run("FilePath=" + missing, "ShowMessages=false");
            Assert.Contains("Datei nicht gefunden: " + missing, LogText());
            Assert.False(File.Exists(Path.Combine(mDir, "fehlt_result.txt")));

            string broken = Path.Combine(mDir, "kaputt.png");
            File.WriteAllText(broken, "kein Bild");
            Run("FilePath=" + broken, "ShowMessages=false");
            Assert.Contains("Dateiformat wird nicht unterstützt: " + broken, LogText());
            Assert.False(File.Exists(Path.Combine(mDir, "kaputt_result.txt")));
        }

        // The runs with a database use the local MariaDB that .ci/run starts, on the shipped schema.
        private string Ini(string database)
        {
            // The settings file swaps the database name inside the shared connection string, so
            // Ini("fehlt_db") points the program at a database that does not exist.
            string ini = Path.Combine(mDir, "db.ini");
            File.WriteAllLines(ini, new[] { "ConnectionType=ConnectionTypeMySQL",
                "DbConnect=" + MariaDb.Connect.Replace(MariaDb.Database, database), "DatabaseType=MariaDB" });
            return ini;
        }

        private static object Sql(string sql, params object[] values)
        {
            return MariaDb.Sql(sql, values);
        }

        /// <summary>Leaves tblFileAttachments of the shipped schema with the given rows (SourceId, FileName, Details).</summary>
        private void Attachments(params string[][] rows)
        {
            MariaDb.LoadSchema();
            Sql("DELETE FROM tblFileAttachments");
            // Each row is SourceId, FileName, Details; FilePath is the test folder for every row,
            // so the program looks for the files there.
            foreach (string[] r in rows)
                Sql("INSERT INTO tblFileAttachments (SourceTable, SourceId, FilePath, FileName, Details) VALUES ('tblDocs', @p0, @p1, @p2, @p3)",
                    r[0], mDir, r[1], r[2]);
        }

        private static string Details(string fileName)
        {
            object d = Sql("SELECT Details FROM tblFileAttachments WHERE FileName = @p0", fileName);
            // A missing row (null) and a NULL column (DBNull) both come back as null, so tests can
            // assert Null for untouched rows.
            return d == null || d == DBNull.Value ? null : (string)d;
        }

        [Fact]
        public void TextOfAFileGoesIntoItsAttachmentRecord()
        {
            Page("auftrag.png", "Auftrag Nummer 815");
            // Both rows share the SourceId but only auftrag.png is passed as FilePath, so only its
            // Details change; the existing ContentId=ab12 stays in front and the OCRText part
            // follows after a '|'.
            Attachments(new[] { "1|10|815", "auftrag.png", "ContentId=ab12" }, new[] { "1|10|815", "anders.png", null });
            Run("FilePath=" + Path.Combine(mDir, "auftrag.png"), "IniPath=" + Ini(MariaDb.Database), "\"SourceId=1|10|815\"", "ShowMessages=false");
            Assert.StartsWith("ContentId=ab12|OCRText=Auftrag Nummer 815", Details("auftrag.png"));
            Assert.Null(Details("anders.png"));
            Assert.Contains("SQL Statement: UPDATE tblFileAttachments SET", LogText());

            // A SourceId without rows changes nothing; a database that isn't there ends the run quietly.
            Run("FilePath=" + Path.Combine(mDir, "auftrag.png"), "IniPath=" + Ini(MariaDb.Database), "\"SourceId=9|9|9\"", "ShowMessages=false");
            Run("FilePath=" + Path.Combine(mDir, "auftrag.png"), "IniPath=" + Ini("fehlt_db"), "\"SourceId=1|10|815\"", "ShowMessages=false");
            Assert.Null(Details("anders.png"));
            // After the unknown SourceId and the missing database, both rows are still as before:
            // anders.png NULL and auftrag.png starting with ContentId=ab12|OCRText=, so the count
            // is 2.
            Assert.Equal(2L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM tblFileAttachments WHERE Details IS NULL OR Details LIKE 'ContentId=ab12|OCRText=%'")));
        }

        [Fact]
        public void AttachmentsOfASourceAreFoundAlsoByTheirAlternatePath()
        {
            Page("gutschrift.png", "Gutschrift Kunde");
            // beleg.png exists only as 01_10_00000077_beleg.png, the SourceId parts 1|10|77 padded
            // to 2, 2 and 8 digits before the file name, and the program must find it under that
            // name.
            File.Move(Page("beleg.png", "Beleg Nummer 77"), Path.Combine(mDir, "01_10_00000077_beleg.png"));
            Attachments(new[] { "1|10|77", "gutschrift.png", null }, new[] { "1|10|77", "beleg.png", null }, new[] { "1|10|77", "fehlt.png", null });
            // Without FilePath, every attachment row of the SourceId is processed.
            Run("IniPath=" + Ini(MariaDb.Database), "\"SourceId=1|10|77\"", "ShowMessages=false");
            Assert.Equal("OCRText=Gutschrift Kunde", Details("gutschrift.png"));
            Assert.Equal("OCRText=Beleg Nummer 77", Details("beleg.png"));
            Assert.Null(Details("fehlt.png"));
            // fehlt.png exists under neither name, and the logged path is the padded alternate
            // one.
            Assert.Contains("Datei nicht gefunden: " + Path.Combine(mDir, "01_10_00000077_fehlt.png"), LogText());
        }

        [Fact]
        public void TheBatchFillsOnlyEmptyDetailsAfterYesOnItsPrompt()
        {
            Page("leer.png", "Rechnung ohne Text");
            Page("voll.png", "Rechnung mit Text");
            Attachments(new[] { "1|10|1", "leer.png", null }, new[] { "1|10|2", "voll.png", "schon erkannt" });
            // Neither FilePath nor SourceId is given, so the program opens a window titled OCR
            // Texterkennung before the batch runs.
            using (Process program = Start("IniPath=" + Ini(MariaDb.Database), "ShowMessages=false"))
            {
                // The prompt is answered as a user would: Return on its default button, Yes.
                string window = "";
                // xdotool is polled up to 120 times with 500 ms pauses, about a minute, until a
                // window with that title appears.
                for (int i = 0; i < 120 && window == ""; i++)
                {
                    Process search = Process.Start(new ProcessStartInfo("xdotool", "search --name \"OCR Texterkennung\"") { UseShellExecute = false, RedirectStandardOutput = true });
                    window = search.StandardOutput.ReadToEnd().Trim();
                    search.WaitForExit();
                    if (window == "") System.Threading.Thread.Sleep(500);
                }
                Assert.NotEqual("", window);
                // Only the first window id is used if several match; windowfocus --sync waits for
                // the focus before Return is pressed.
                Process.Start("xdotool", "windowfocus --sync " + window.Split('\n')[0] + " key Return").WaitForExit();
                Assert.True(program.WaitForExit(120000));
            }
            // Only the row whose Details was NULL is filled; the row that already had text keeps
            // it.
            Assert.Equal("OCRText=Rechnung ohne Text", Details("leer.png"));
            Assert.Equal("schon erkannt", Details("voll.png"));
        }
    }
}
