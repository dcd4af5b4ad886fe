/*
 * Exercises the library's helper classes through xUnit facts, each calling them as a program would
 * and checking the values they return or the files they write. Each instance gets its own
 * temporary directory: TempFile paths point into it and Dispose removes it, so tests that write
 * files never see each other's files. Culture-dependent checks run inside InGerman from the shared
 * test helpers, whose expected values show a comma decimal separator and day.month.year dates. The
 * scripting test compiles a separate host program and runs it in its own application domain, which
 * loads a copy of the library from the temporary directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZallaFen;
using ZallaFen.Encryption;
using ZallaFen.FTP;
using ZallaFen.Reflection;
using ZallaFen.XML;
using static ZallaFen.DataTypes;
using static ZallaFen.Tests.Helpers;

namespace ZallaFen.Tests
{
    /// <summary>The helpers and the core rules they rest on, called as a program would call them.</summary>
    public class HelperTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps repeated or parallel runs apart; xUnit builds a new
        /// instance for each fact, so each test starts with an empty folder, which the layout-file
        /// counts further down rely on.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "HelperTests_" + Guid.NewGuid().ToString("N"));

        public HelperTests() { Directory.CreateDirectory(mDir); }

        /// <summary>
        /// Cleanup errors are swallowed so that a file still held open cannot turn a passed test
        /// into a failure.
        /// </summary>
        public void Dispose() { try { Directory.Delete(mDir, true); } catch (Exception) { } }

        /// <summary>
        /// Only joins the name onto the per-test directory; no file is created.
        /// </summary>
        private string TempFile(string name) { return Path.Combine(mDir, name); }

        // core rules (012)
        [Fact]
        public void ParamStringReadsWithTheDelimiterSetAfterConstruction()
        {
            // The way Tables.CardSerialNumber reads and writes its '#'-delimited field.
            var ps = new ParamString("CardSerialNumber=4711#CertificateSerialNumber=0815");
            // The delimiter can change after construction and still governs the reads and writes
            // that follow; GetValue then matches the key without regard to case.
            ps.ParamDelimiter = "#";
            Assert.Equal("0815", ps.GetValue("certificateserialnumber"));
            // SetValue replaces the value in place, keeping the field order and the '#' delimiter,
            // so the other field is written back unchanged.
            ps.SetValue("CardSerialNumber", 42);
            Assert.Equal("CardSerialNumber=42#CertificateSerialNumber=0815", ps.String);

            // Here the default '|' delimiter applies. Each field splits at its first '=', so the
            // value a=b survives; the key ' Zip ' is trimmed; a field without '=' and an unknown
            // key both read as an empty string.
            var plain = new ParamString("Formula=a=b| Zip =10115|Flag");
            Assert.Equal("a=b", plain.GetValue("Formula"));
            Assert.Equal("10115", plain.GetValue("Zip"));
            Assert.Equal("", plain.GetValue("Flag"));
            Assert.Equal("", plain.GetValue("Unknown"));
            // Fieldnames lists the trimmed keys in their written order, including the one without
            // a value.
            Assert.Equal(new List<string> { "Formula", "Zip", "Flag" }, plain.Fieldnames);
        }

        [Fact]
        public void CheckValueHandlesAFailureAsItsFlagsSay()
        {
            // For string kinds the bounds 1 and 15 are lengths: 'A-100' has five characters and
            // passes, while sixteen X's are one too many and raise ArgumentOutOfRangeException.
            Assert.True(DataHandler.CheckValue("A-100", enuPeldaTix.TypeString, 1, 15, ExHandler.enuExHandling.ThrowException, "ID"));
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                DataHandler.CheckValue(new string('X', 16), enuPeldaTix.TypeString, 1, 15, ExHandler.enuExHandling.ThrowException, "ID"));
            // An empty string fails the minimum length of 1 for the upper-case kind as well.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                DataHandler.CheckValue("", enuPeldaTix.TypeUcaseString, 1, 15, ExHandler.enuExHandling.ThrowException, "ID"));
            // A value that does not parse as the type raises ArgumentException instead, and its
            // message carries the field name passed last; bounds may also be given as strings,
            // here with an empty upper bound.
            var ex = Assert.Throws<ArgumentException>(() =>
                DataHandler.CheckValue("12a", enuPeldaTix.TypeInt32, "1", "", ExHandler.enuExHandling.ThrowException, "Line"));
            Assert.Contains("Line", ex.Message);
            // The field name argument is optional; an unparseable date also gives
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => DataHandler.CheckValue("31.02.x", enuPeldaTix.TypeDate, "", ""
                , ExHandler.enuExHandling.ThrowException));
            // IgnoreException swallows and answers false.
            Assert.False(DataHandler.CheckValue("12a", enuPeldaTix.TypeInt32, 1, 999, ExHandler.enuExHandling.IgnoreException, "Line"));
            // A length outside the bounds is swallowed the same way as a parse failure, answering
            // false.
            Assert.False(DataHandler.CheckValue(new string('X', 16), enuPeldaTix.TypeString, 1, 15, ExHandler.enuExHandling.IgnoreException));

            // ThrowException rethrows the very exception; IgnoreException lets it go.
            var original = new InvalidOperationException("boom");
            var handler = new ExHandler("Test");
            // Assert.Same shows that the original instance is rethrown, not a wrapper, so callers
            // can still catch it by its own type.
            Assert.Same(original, Assert.Throws<InvalidOperationException>(() => handler.HandleException(original, ExHandler.enuExHandling.ThrowException)));
            // With IgnoreException the call returns normally; no assertion is needed, because any
            // throw would fail the test.
            handler.HandleException(original, ExHandler.enuExHandling.IgnoreException);
            // ThrowException builds an ApplicationException from a message number and fills the
            // passed record key into the text.
            var app = Assert.Throws<ApplicationException>(() => handler.ThrowException(ExHandler.enuMsgNoPs.RecordNotFound, "A1"));
            Assert.Equal("Der Datensatz A1 wurde nicht gefunden.", app.Message);
        }

        [Fact]
        public void EmptyValuesConvertToTheTypesEmptyValueOrNull()
        {
            // Empty inputs map per kind: DBNull becomes 0 for an integer, null becomes an empty
            // string for a memo, and an empty string becomes DBNull for a nullable date.
            Assert.Equal(0, DataHandler.CVal(DBNull.Value, enuPeldaTix.TypeInt32));
            Assert.Equal("", DataHandler.CVal(null, enuPeldaTix.TypeMemo));
            Assert.Equal(DBNull.Value, DataHandler.CVal("", enuPeldaTix.TypeDateOrNull));
            // A kind above 0xFF is stored as its low byte: CurrencyField is a decimal.
            Assert.Equal(12.5m, DataHandler.CVal("12.5", enuPeldaTix.CurrencyField));
            // CSqlVal turns the same empties into SQL literals: NULL for a DBNull number, '' for a
            // null string, and NULL for DateTime.MinValue when the kind allows null.
            Assert.Equal("NULL", DataHandler.CSqlVal(DBNull.Value, enuPeldaTix.TypeInt32, DataHandler.SupportedDatabases.MariaDB));
            Assert.Equal("''", DataHandler.CSqlVal(null, enuPeldaTix.TypeString, DataHandler.SupportedDatabases.MariaDB));
            Assert.Equal("NULL", DataHandler.CSqlVal(DateTime.MinValue, enuPeldaTix.TypeDateTimeOrNull, DataHandler.SupportedDatabases.MariaDB));
            // Upper-case kinds are upper-cased before quoting, and 'Ja' is read as true for a
            // boolean field.
            Assert.Equal("'ABC'", DataHandler.CSqlVal("abc", enuPeldaTix.TypeUcaseString, DataHandler.SupportedDatabases.PostgreSQL));
            Assert.Equal("TRUE", DataHandler.CSqlVal("Ja", enuPeldaTix.BooleanField, DataHandler.SupportedDatabases.PostgreSQL));
            InGerman(() =>
            {
                // Under this culture the dot groups thousands and the comma separates decimals, so
                // 1.234,5 is read as 1234.5.
                Assert.Equal(1234.5, DataHandler.CDouble("1.234,5"));
                // CInt rounds 2,5 up to 3 rather than to the even 2.
                Assert.Equal(3, DataHandler.CInt("2,5"));
                Assert.Equal(new DateTime(2024, 3, 5), DataHandler.CDate("05.03.2024"));
                // Even under the comma culture the SQL literal uses a point, while FormatValue
                // follows the culture and writes a comma.
                Assert.Equal("1234.5", DataHandler.CSqlVal(1234.5, enuPeldaTix.TypeDouble, DataHandler.SupportedDatabases.MariaDB));
                Assert.Equal("1234,5", DataHandler.FormatValue(1234.5, enuPeldaTix.TypeDouble));
            });
        }

        [Fact]
        public void IniFileHandlerReadsKeysAndWritesBackAtOnce()
        {
            // The commented line names the same key with another value; reading db1 shows that
            // lines starting with ';' are skipped and that spaces around '=' are trimmed.
            string path = TempFile("setup.ini");
            File.WriteAllLines(path, new[] { "[Database]", "; Server=old", "Server = db1", "Port=3306" });
            var ini = new IniFileHandler();
            Assert.True(ini.Read(path, IniFileHandler.enuExHandling.Throw));
            // Keys match without regard to case; the second argument is the default value.
            Assert.Equal("db1", ini.GetValue("server", ""));
            // A missing key returns the default, typed by that default.
            Assert.Equal(5, ini.GetValue("Timeout", 5));

            // Each SetValue writes the file at once: an existing key is changed on its own line, a
            // new key goes at the end, and the comment and spacing of the other lines stay as they
            // were.
            ini.SetValue("Port", "3307");
            ini.SetValue("User", "sa");
            Assert.Equal(new[] { "[Database]", "; Server=old", "Server = db1", "Port=3307", "User=sa" }, File.ReadAllLines(path));

            var missing = new IniFileHandler();
            // With Ignore, a missing file answers false and leaves every lookup on its default;
            // with Throw, the same call raises FileNotFoundException.
            Assert.False(missing.Read(TempFile("none.ini"), IniFileHandler.enuExHandling.Ignore));
            Assert.Equal("-", missing.GetValue("Server", "-"));
            Assert.Throws<FileNotFoundException>(() => missing.Read(TempFile("none.ini"), IniFileHandler.enuExHandling.Throw));
        }

        [Fact]
        public void RoutinesSplitPathsAndReadProgramArguments()
        {
            // Both kinds of separator are handled on any platform. With false only the last
            // extension is dropped, so archive.tar.gz gives archive.tar.
            Assert.Equal("scan.tif", Routines.FileName(@"C:\Daten\scan.tif", true));
            Assert.Equal("archive.tar", Routines.FileName("/srv/in/archive.tar.gz", false));
            // The extension comes without its dot and is only the last part; a name without a dot
            // has none.
            Assert.Equal("gz", Routines.FileExtension("/srv/in/archive.tar.gz"));
            Assert.Equal("", Routines.FileExtension(@"C:\Daten\README"));
            // FilePath keeps the trailing separator.
            Assert.Equal(@"C:\Daten\", Routines.FilePath(@"C:\Daten\scan.tif"));
            // With true the platform separator is appended; with false a path that already ends in
            // '/' is left as it is.
            Assert.Equal(@"C:\Daten" + Path.DirectorySeparatorChar, Routines.AddSlashToPath(@"C:\Daten", true));
            Assert.Equal("ftp://host/in/", Routines.AddSlashToPath("ftp://host/in/", false));

            // Arguments are Key=Value strings. Lookup ignores case and strips the surrounding
            // double quotes, so the space inside the quoted path survives; a missing key gives an
            // empty string.
            string[] args = { "IniPath=/etc/app.ini", "filepath=\"/tmp/my scan.tif\"", "Flag" };
            Assert.Equal("/tmp/my scan.tif", Routines.ValueFromArgs(args, "FilePath"));
            Assert.Equal("", Routines.ValueFromArgs(args, "SourceId"));
        }

        [Fact]
        public void FixedWidthFieldsAreFilledAndCut()
        {
            // Fill pads on the right up to the width or cuts from the end down to it; null becomes
            // a run of the fill character.
            Assert.Equal("AB   ", StringUtilities.Fill("AB", 5, ' '));
            Assert.Equal("ABC", StringUtilities.Fill("ABCDEFG", 3, ' '));
            Assert.Equal("00000", StringUtilities.Fill(null, 5, '0'));
            // PadRight puts the padding on the left, so 12345 at ten places gives five zeros
            // followed by 12345; when the text is too long it keeps the last characters, so 12345
            // cut to 3 is 345.
            Assert.Equal("0000012345", StringUtilities.PadRight("12345", "0", 10));
            Assert.Equal("345", StringUtilities.PadRight("12345", "0", 3));
        }

        [Fact]
        public void IsoWeeksAndTheirMondays()
        {
            // Weeks follow ISO rules: a Monday at a year's end counts as week 1 when the Thursday
            // of its week falls in the next year, and a Sunday that opens a year counts as week 53
            // when its week's Thursday lies in the year before.
            Assert.Equal(1, DateTimeUtilities.Week(new DateTime(2024, 12, 30)));
            Assert.Equal(53, DateTimeUtilities.Week(new DateTime(2021, 1, 3)));
            // FirstDayOfWeek can answer a day in the previous year. For week 10, nine weeks are
            // added to the Monday of week 1, whose week holds the year's first Thursday.
            Assert.Equal(new DateTime(2024, 12, 30), DateTimeUtilities.FirstDayOfWeek(2025, 1));
            Assert.Equal(new DateTime(2026, 3, 2), DateTimeUtilities.FirstDayOfWeek(2026, 10));
        }

        // Geo
        [Fact]
        public void GeoDistanceBearingAndOrder()
        {
            // The value is compared exactly, so the distance comes back already rounded to two
            // decimals; one degree of latitude along a meridian gives 111.29.
            Assert.Equal(111.29, GeoCoordinates.GetDistance(48.0, 9.0, 49.0, 9.0));
            var origin = new GeoCoordinates(0, 0);
            // Bearings are degrees clockwise from north: due east is 90 and due west is 270,
            // checked to six places.
            Assert.Equal(90, origin.GetBearing(0, 10), 6);
            Assert.Equal(270, origin.GetBearing(0, -10), 6);
            // The short way over the date line goes east.
            Assert.Equal(90, new GeoCoordinates(0, 170).GetBearing(0, -170), 6);

            // The comparer orders by latitude first and then by longitude, so (48,3) and (48,9)
            // come before (49,2); the list comparison relies on coordinates being equal by value.
            var list = new List<GeoCoordinates> { new GeoCoordinates(49, 2), new GeoCoordinates(48, 9), new GeoCoordinates(48, 3) };
            list.Sort(new CoordinatesBasedComparer());
            Assert.Equal(new[] { new GeoCoordinates(48, 3), new GeoCoordinates(48, 9), new GeoCoordinates(49, 2) }, list);
        }

        [Fact]
        public void TourFinderKeepsStartAndEndAndWritesTheTourFile()
        {
            // The four stops lie on one latitude at longitudes 9 to 12 and are passed out of
            // order; the tour must start at the first stop, end at the last, and visit the middle
            // ones by longitude.
            var a = new GeoCoordinates(48.0, 9.0, "Ulm", "89073", "Münsterplatz 1");
            var b = new GeoCoordinates(48.0, 10.0, "B", "1");
            var c = new GeoCoordinates(48.0, 11.0, "C", "2");
            var d = new GeoCoordinates(48.0, 12.0, "D", "3");
            var stops = new List<GeoCoordinates> { a, c, b, d };
            var finder = new GeoTourFinder(stops, 200);
            finder.FindTour(true);
            Assert.Equal(new[] { a, b, c, d }, finder.FoundTour.TourCoordinates);
            // Distance is the sum of the three legs in tour order, checked to six places.
            Assert.Equal(a.GetDistance(b) + b.GetDistance(c) + c.GetDistance(d), finder.FoundTour.Distance, 6);
            // The caller's list keeps its order, so the finder does not sort it in place.
            Assert.Equal(new[] { a, c, b, d }, stops);

            string path = TempFile("tour.sdmap");
            Assert.True(finder.FoundTour.GenerateFile(path, Color.Red, Color.Empty, false, false, "Office", 50, false, false, false));
            string[] lines = File.ReadAllLines(path);
            // The first line is the header: Color.Red is written as RGB(255,0,0), and the skin
            // name and the 50 passed in are recorded as SkinName and Iterations.
            Assert.Equal("SDMapConfigFile=1|Version=1|StartColor=RGB(255,0,0)|ShowRoute=False|SkinName=Office|DifferentColorFirstAndLast=False|Iterations=50", lines[0]);
            // One header line plus one line per stop gives 1 + 4 = 5.
            Assert.Equal(5, lines.Length);
            // Each stop line is itself a ParamString; the first carries StartCoordinate=true and
            // rebuilds a coordinate equal to the start, street included.
            var first = new ParamString(lines[1]);
            Assert.Equal("true", first.GetValue("StartCoordinate"));
            Assert.Equal(a, new GeoCoordinates(first));
            Assert.Equal("Münsterplatz 1", new GeoCoordinates(first).Street);
            // The last stop line carries EndCoordinate=true.
            Assert.Equal("true", new ParamString(lines[4]).GetValue("EndCoordinate"));
        }

        // Protocol
        [Fact]
        public void ProtocolFileStartsWithItsDescriptionAndAppends()
        {
            string path = TempFile("protocol.txt");
            // A new file begins with the description and an empty line, followed by the entries.
            var log = new ProtocolHandler("Import 2024-03-05", path, false, ProtocolHandler.enuExHandling.ExThrow);
            Assert.True(log.WriteLine("Article A1 imported"));
            log.Dispose();
            // With true the file is appended to, so the second run adds its own description block
            // after the first.
            var more = new ProtocolHandler("Second run", path, true, ProtocolHandler.enuExHandling.ExThrow);
            more.WriteLine("Article B2 imported");
            more.Dispose();
            Assert.Equal(new[] { "Import 2024-03-05", "", "Article A1 imported", "Second run", "", "Article B2 imported" }, File.ReadAllLines(path));

            // A closed file: false by default, a wrapped exception when asked to throw.
            Assert.False(more.WriteLine("late"));
            // Without a handling argument, WriteLine on the closed file answered false, even
            // though this handler was built with ExThrow; passing ExThrow explicitly throws a
            // plain Exception that carries the cause as InnerException.
            var ex = Assert.Throws<Exception>(() => more.WriteLine("late", ProtocolHandler.enuExHandling.ExThrow));
            Assert.NotNull(ex.InnerException);
            // A path inside a directory that does not exist cannot be opened: with ExIgnore the
            // handler is built but FileIsOpen stays false, and with ExThrow the constructor
            // throws.
            var nowhere = new ProtocolHandler("x", Path.Combine(mDir, "missing", "p.txt"), false, ProtocolHandler.enuExHandling.ExIgnore);
            Assert.False(nowhere.FileIsOpen);
            Assert.Throws<Exception>(() => new ProtocolHandler("x", Path.Combine(mDir, "missing", "p.txt"), false, ProtocolHandler.enuExHandling.ExThrow));
        }

        // XML
        [Fact]
        public void XmlFileIsCreatedFilledAndQueried()
        {
            string path = TempFile("transfer.xml");
            // NewDocument supplies the declaration, the root element and comments; the loop adds
            // two Article elements, each with two attributes from the ParamString and one Name
            // child.
            var sd = new SDXML(path);
            XmlDocument doc = sd.NewDocument();
            foreach (string id in new[] { "A1", "B2" })
            {
                XmlElement article = doc.CreateElement("Article");
                sd.SetAttributes(article, new ParamString("id=" + id + "|unit=pcs"));
                XmlElement name = doc.CreateElement("Name");
                name.InnerText = "Bolt " + id;
                article.AppendChild(name);
                doc.DocumentElement.AppendChild(article);
            }
            doc.Save(path);

            var read = new SDXML(path);
            // Read back from disk, the document is recognised by its root element and reports
            // version 1.0 and UTF-8.
            Assert.True(read.IsZenlaVikXmlDocument);
            Assert.Equal("1.0", read.GetVersion());
            Assert.Equal("utf-8", read.GetEncoding().WebName);
            XmlNodeList articles = read.NodeList("Article");
            Assert.Equal(2, articles.Count);
            Assert.Equal("B2", read.GetAttributes(articles[1]).GetValue("id"));
            // XPaths are built from the root down, and an attribute is addressed as @name on its
            // element's path.
            Assert.Equal("/BRINENOR-Win/Article/Name", read.GetXPath(articles[0].FirstChild));
            Assert.Equal("/BRINENOR-Win/Article/@unit", read.GetXPath(articles[0], "unit"));
            // The counts work out as follows: 5 elements are the root, two Articles and two Names;
            // 4 attributes are id and unit on each Article; the 3 comments come from NewDocument,
            // since the test adds none.
            ParamString check = read.CheckXMLFile();
            Assert.Equal("3", check.GetValue("Comments"));
            Assert.Equal("5", check.GetValue("Elements"));
            Assert.Equal("4", check.GetValue("Attributes"));

            // A document from the database: no path, the same queries.
            var fromDb = new SDXML(SDXML.GetXmlDocFromString("<Root><Item a=\"1\"/><Item a=\"2\"/></Root>"));
            // A document parsed from a string has a foreign root, so it is not recognised as the
            // library's own, yet NodeList works on it the same way.
            Assert.Equal(2, fromDb.NodeList("Item").Count);
            Assert.False(fromDb.IsZenlaVikXmlDocument);
            // The line-based queries read its text (declared utf-16); a box of theirs is closed, so they return.
            var closer = MariaDb.CloseBoxes();
            List<string> items = fromDb.lstElements("Item");
            ParamString dbCheck = fromDb.CheckXMLFile();
            closer.Stop();
            Assert.Equal(new[] { "Item", "Item" }, items);
            // Three elements: the root and the two Items.
            Assert.Equal("3", dbCheck.GetValue("Elements"));
            // Malformed XML with an unclosed root yields null rather than an exception.
            Assert.Null(SDXML.GetXmlDocFromString("<Root>"));
        }

        // Layout files
        [Fact]
        public void LayoutFileNamesAreBuiltParsedAndFound()
        {
            // Grid layout names read control_form_user.xml, while for barManager1 the user comes
            // before the control: form_user_control.xml.
            var grid = new SDXmlLayoutFile(mDir, "frmArticles", "grdArticles", "u7");
            Assert.Equal("grdArticles_frmArticles_u7.xml", grid.FileName);
            Assert.Equal("frmMain_u7_barManager1.xml", new SDXmlLayoutFile(mDir, "frmMain", "barManager1", "u7").FileName);

            // Parsing goes the other way: the card segment and its index sit between control and
            // form, and GridType comes back capitalised as Card.
            var card = new SDXmlLayoutFile(Path.Combine(mDir, "grdArticles_card_2_frmArticles_u7.xml"));
            Assert.Equal("frmArticles", card.FormName);
            Assert.Equal("Card", card.GridType);
            Assert.Equal("2", card.ControlIndex);
            Assert.Equal("u7", card.UserId);
            // The search pattern replaces the user id with a wildcard, so one user's file leads to
            // the files of the others.
            Assert.Equal("grdArticles_card_2_frmArticles*.xml", card.SearchPattern);
            var bar = new SDXmlLayoutFile(Path.Combine(mDir, "frmMain_u7_barManager1.xml"));
            Assert.Equal(SDLayoutType.LayoutTypeBar, bar.LayoutType);
            Assert.Equal("frmMain", bar.FormName);
            Assert.Equal("barManager1", bar.ControlName);
            // A name that fits no pattern is typed as unknown.
            Assert.Equal(SDLayoutType.LayoutTypeUnknown, SDLayoutFileHelpers.GetLayoutTypeFromFile("notes.txt"));

            // Of these five files, the first two share both control and form; the third differs in
            // control, the fifth in form, and the fourth is another control on the same form.
            string[] names = { "grdArticles_frmArticles_u1.xml", "grdArticles_frmArticles_u2.xml", "grdPrices_frmArticles_u1.xml",
                               "layoutControl1_frmArticles_u1.xml", "grdArticles_frmOther_u1.xml" };
            foreach (string n in names) File.WriteAllText(Path.Combine(mDir, n), "<x/>");
            string sample = Path.Combine(mDir, names[0]);
            Assert.Equal("frmArticles", SDLayoutFileHelpers.GetFormFromFile(sample));
            // GetAllFilesForControl returns both users' files for grdArticles on frmArticles; the
            // names are sorted because the order is not fixed.
            Assert.Equal(new[] { names[0], names[1] }, SDLayoutFileHelpers.GetAllFilesForControl(sample).Select(Path.GetFileName).OrderBy(s => s));
            // Four of the five files belong to frmArticles; the fifth belongs to frmOther.
            Assert.Equal(4, SDLayoutFileHelpers.GetAllFilesForForm(mDir, "frmArticles").Count);
            // An empty path gives null, not an empty list.
            Assert.Null(SDLayoutFileHelpers.GetAllFilesForControl(""));
        }

        // FTP settings
        [Fact]
        public void FtpSettingsRoundTripAsJson()
        {
            string path = TempFile("ftp.json");
            var settings = new FtpConnectionParams { HostName = "127.0.0.1", Username = "tomra", Password = "pw", Port = 2121,
                                                     HostDefaultPath = "/in", Protocol = ConnectionProtocol.Ftp };
            Assert.True(FtpConnectionHelper.SaveToJson(path, settings));
            // The protocol enum is stored as its number, not its name.
            Assert.Contains("\"Protocol\":2", File.ReadAllText(path));
            // Loading restores the port, default path and protocol; a missing file raises
            // FileNotFoundException.
            FtpConnectionParams back = FtpConnectionHelper.LoadFromJson(path);
            Assert.Equal(2121, back.Port);
            Assert.Equal("/in", back.HostDefaultPath);
            Assert.Equal(ConnectionProtocol.Ftp, back.Protocol);
            Assert.Throws<FileNotFoundException>(() => FtpConnectionHelper.LoadFromJson(TempFile("none.json")));
        }

        // SQL fragments
        [Fact]
        public void SqlSearchFragmentsPerWordAndDatabase()
        {
            // Each space-separated word becomes a LIKE with wildcards on both sides, and the words
            // are joined by AND or by OR; an apostrophe inside a word is doubled, as SQL string
            // literals require.
            Assert.Equal("(Name LIKE '%Bolt%' AND Name LIKE '%O''Neil%')", SQLSearchHelper.ANDCondition("Bolt O'Neil", "Name"));
            Assert.Equal("(Name LIKE '%Bolt%' OR Name LIKE '%M8%')", SQLSearchHelper.ORCondition("Bolt M8", "Name"));
            // The null-safe column expression depends on the database kind; with true and 10, the
            // column is first converted to a 10-character text before the trailing space is added.
            Assert.Equal("IIF(Zip Is NULL,' ',Zip + ' ')", SQLSearchHelper.ISNULLCondition("Zip", DataHandler.SupportedDatabases.MSAccess));
            Assert.Equal("CONCAT(IFNULL(Zip, ''), '')", SQLSearchHelper.ISNULLCondition("Zip", false, DataHandler.SupportedDatabases.MySql));
            Assert.Equal("ISNULL(CONVERT(char (10), Id) + ' ', ' ')",
                SQLSearchHelper.ISNULLCondition("Id", DataHandler.SupportedDatabases.MicrosoftSqlServer, true, 10));

            // Coordinates go into the SQL with a point, whatever the culture writes.
            InGerman(() =>
            {
                // The coordinates go into the query as literals with a point even under the comma
                // culture, where a comma would split each number into two select columns.
                string sql = GeoCoordinates.GetQuery(new GeoCoordinates(48.5, 9.25));
                Assert.Contains("48.5 AS LatDestination, 9.25 AS LongDestination FROM tblCities", sql);
                Assert.StartsWith("SELECT Country, City, Zip, State, Longitude, Latitude, ROUND(", sql);
            });
        }

        // Custom formats
        [Fact]
        public void CustomFormatsFillDefaultsAndReadMySqlValues()
        {
            // The format name picks the conversion: Umlaute replaces 'ue' with 'ü', KindOfRebat
            // turns 1 into a text and leaves 7 as its number, and NextID answers 1 for null.
            var f = new SDCustomFormatter();
            Assert.Equal("Grüße|MenüSteuerarten|Nettopreis|7|1",
                string.Format(f, "{0:Umlaute}|{1:Umlaute}|{2:KindOfRebat}|{3:KindOfRebat}|{4:NextID}", "Grueße", "MenueSteuerarten", 1, 7, null));
            InGerman(() =>
            {
                // Year-first database strings are rewritten as day.month.year in the current
                // culture, and the seconds are dropped from the time.
                Assert.Equal("05.03.2024 14:07", string.Format(f, "{0:MySqlDateTime}", "2024-03-05 14:07:09"));
                Assert.Equal("05.03.2024", string.Format(f, "{0:MySqlDate}", "2024-03-05"));
            });
        }

        // Property metadata
        public class ArticleInfo
        {
            /// <summary>
            /// These attributes feed the columns checked below, with StringLength supplying
            /// MaxLenght.
            /// </summary>
            [DisplayName("Artikelnummer"), Category("Stamm"), Description("Die Nummer"), DefaultValue("A-1")]
            [System.ComponentModel.DataAnnotations.StringLength(15)]
            public string Number { get; set; }

            /// <summary>
            /// Browsable(false) keeps this property out of the default table.
            /// </summary>
            [Browsable(false)]
            public int Internal { get; set; }
        }

        [Fact]
        public void PropertyMetadataAsTableAndParamString()
        {
            // The table is named after the type and holds one row per browsable property.
            var helper = new PropertyDescriptionHelper(new ArticleInfo());
            Assert.Equal("ArticleInfo", helper.Entries.TableName);
            Assert.Equal(1, helper.Entries.Rows.Count);
            var row = helper.Entries.Rows[0];
            Assert.Equal("Artikelnummer", row["DisplayName"]);
            Assert.Equal(15, row["MaxLenght"]);
            // Searchfield joins the name, display name, category and description with spaces.
            Assert.Equal("Number Artikelnummer Stamm Die Nummer", row["Searchfield"]);
            // Passing false includes non-browsable properties as well, so both properties appear.
            Assert.Equal(2, new PropertyDescriptionHelper(new ArticleInfo(), false).Entries.Rows.Count);

            Assert.Equal("A-1", helper.GetDefaultValue("Number"));
            // An unknown property gives an empty display name rather than an exception.
            Assert.Equal("", helper.GetDisplayName("NoSuchProperty"));
            // ParamStringFromItem writes the same metadata as text: MaxLenght as "15" and the type
            // by its full name.
            ParamString ps = helper.ParamStringFromItem(helper.Collection["Number"]);
            Assert.Equal("15", ps.GetValue("MaxLenght"));
            Assert.Equal("System.String", ps.GetValue("Type"));
        }

        // Reflection
        public class Sample
        {
            public string Name { get; set; }
            /// <summary>
            /// Calls tells which handler ran: each Click adds 1 and each Tick adds 10.
            /// </summary>
            public int Calls;
            public string mnuSave_Click() { Calls++; return "saved " + Name; }
            public int Add(int x, int y) { return x + y; }
            public void btnOpen_Tick(object sender, EventArgs e) { Calls += 10; }
        }

        public class SampleForm : Form { }

        [Fact]
        public void ReflectionReadsWritesAndInvokes()
        {
            var obj = new Sample();
            var r = new ReflectionHelper(obj);
            r.Set("Name", "A1");
            Assert.Equal("A1", r.Get("Name"));
            // InvokeMethod matches Click to mnuSave_Click and returns that method's result.
            Assert.Equal("saved A1", r.InvokeMethod("Click"));
            Assert.Equal(1, obj.Calls);
            // A name that matches no method answers null.
            Assert.Null(r.InvokeMethod("Nothing"));
            // Tick reaches btnOpen_Tick, which takes the event-handler parameters, and raises
            // Calls from 1 to 11.
            r.InvokeMethod("Tick");
            Assert.Equal(11, obj.Calls);
            // InvokeMember passes the binding flags and arguments through, so 2 + 3 gives 5.
            Assert.Equal(5, r.InvokeMember("Add", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, obj, new object[] { 2, 3 }));
            Assert.True(new ReflectionHelper(new SampleForm()).IsAssignableFrom(typeof(SampleForm)));

            // The form scans find the nested SampleForm in this test assembly.
            Assert.Contains("SampleForm", ReflectionHelper.GetAllFormsAsList(typeof(HelperTests).Assembly));
            Assert.Single(ReflectionHelper.GetAllFormsAsTable(typeof(HelperTests).Assembly).Select("FormName = 'SampleForm'"));
            Assert.Contains("enuPeldaTix", ReflectionHelper.GetAllEnumsAsList(typeof(DataHandler).Assembly));

            // Each CreateInstance call builds a new object.
            var create = new ObjectCreateMethod(typeof(Sample));
            object one = create.CreateInstance();
            Assert.IsType<Sample>(one);
            Assert.NotSame(one, create.CreateInstance());
        }

        // Assembly inspection
        [Fact]
        public void AssemblyFileIsInspected()
        {
            string dll = typeof(DataHandler).Assembly.Location;
            var helper = new AssemblyHelper(dll);
            // The helper loads the library's own file; MType reports I386 for it, while its
            // architecture reads MSIL and its PE kind includes ILOnly.
            Assert.True(helper.IsAssemblyLoaded);
            Assert.NotNull(helper.GetType("ZallaFen.ParamString"));
            Assert.Null(helper.GetType("ZallaFen.NoSuchType"));
            Assert.Equal("ZallaFen.GeoCoordinates", helper.CreateInstance("ZallaFen.GeoCoordinates").GetType().FullName);
            Assert.Equal(AssemblyHelper.MachineType.I386, helper.MType);
            Assert.Equal(ProcessorArchitecture.MSIL, AssemblyHelper.GetProcessorArchitecture(dll));
            Assert.True((AssemblyHelper.GetPEKind(dll) & PortableExecutableKinds.ILOnly) != 0);
            // MSIL counts as matching X86 but not Amd64.
            Assert.True(AssemblyHelper.IsSameArchitectureType(ProcessorArchitecture.MSIL, ProcessorArchitecture.X86));
            Assert.False(AssemblyHelper.IsSameArchitectureType(ProcessorArchitecture.MSIL, ProcessorArchitecture.Amd64));

            // A missing file leaves the helper unloaded and the architecture at None, without an
            // exception.
            Assert.False(new AssemblyHelper(TempFile("none.dll")).IsAssemblyLoaded);
            Assert.Equal(ProcessorArchitecture.None, AssemblyHelper.GetProcessorArchitecture(TempFile("none.dll")));
        }

        // C# scripting
        /// <summary>
        /// CSharpScripting also references the DLLs beside the entry assembly, so it is called from a
        /// small host program (the test runner has no entry assembly), run in its own domain.
        /// </summary>
        [Fact]
        public void ScriptIsCompiledAndRunByAHostProgram()
        {
            // The host returns 42 only when a valid script compiles without errors, a broken one
            // reports errors, and the compiled script runs once; 1, 2 and 3 mark the step that
            // failed.
            const string host = @"using System.Collections.Generic; using ZallaFen;
                public static class Host { public static int Main() {
                    const string script = ""using System.Collections.Generic; public class AddScript : ZallaFen.IScript ""
                        + ""{ public void Execute(object obj) { ((List<string>)obj).Add(\""run\""); } }"";
                    if (CSharpScripting.GetErrorsForSource(script).Count != 0) return 1;
                    if (CSharpScripting.GetErrorsForSource(""public class Broken { void X() { undefined(); } }"").Count == 0) return 2;
                    var calls = new List<string>();
                    ((IScript)CSharpScripting.GetAssemblyForSource(script).CreateInstance(""AddScript"")).Execute(calls);
                    return calls.Count == 1 && calls[0] == ""run"" ? 42 : 3; } }";
            // The library is copied beside the host executable so that the new domain, whose base
            // is this directory, loads it from there.
            string lib = TempFile("ZallaFen.dll");
            File.Copy(typeof(IScript).Assembly.Location, lib);
            var cp = new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll", lib }, TempFile("ScriptHost.exe"))
            { GenerateExecutable = true };
            var built = System.CodeDom.Compiler.CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(cp, host);
            Assert.Empty(built.Errors);
            AppDomain domain = AppDomain.CreateDomain("ScriptHost", null, new AppDomainSetup { ApplicationBase = mDir });
            // Unloading in finally releases the domain even when the assertion fails.
            try { Assert.Equal(42, domain.ExecuteAssembly(cp.OutputAssembly)); }
            finally { AppDomain.Unload(domain); }

            // a file compiles while a dynamic assembly is loaded
            AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("ScriptDyn"), System.Reflection.Emit.AssemblyBuilderAccess.Run);
            // The file must compile while a dynamic assembly is loaded; warnings are tolerated,
            // errors are not.
            string file = TempFile("FileScript.cs");
            File.WriteAllText(file, "public class FileScript { }");
            Assert.DoesNotContain(CSharpScripting.GetErrorsForFilename(file).Cast<System.CodeDom.Compiler.CompilerError>(), e => !e.IsWarning);
        }

        // Encryption
        [Fact]
        public void EncryptionAnswersEmptyUnderMono()
        {
            // CryptDeriveKey is Windows-only: the code's own catch answers "".
            Assert.Equal("", new SDEncryption().Encrypt("Passwort 123"));
        }

        // Fonts, colours, GUIDs
        [Fact]
        public void ColoursGuidsAndFonts()
        {
            // Three text forms are accepted: RGB(r,g,b), #RRGGBB and a colour name; anything else,
            // such as '1,2', gives Color.Empty.
            Assert.Equal(Color.FromArgb(10, 20, 30), ColorUtilities.ColorFromString("RGB(10,20,30)"));
            // ToArgb compares the channels only, because Color equality also compares the name and
            // known-colour state.
            Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), ColorUtilities.ColorFromString("#FF8000").ToArgb());
            // A name returns the known colour itself, so plain equality holds here.
            Assert.Equal(Color.Red, ColorUtilities.ColorFromString("Red"));
            Assert.Equal(Color.Empty, ColorUtilities.ColorFromString("1,2"));
            // IntToColor reads 0x123456 as red 0x12, green 0x34 and blue 0x56.
            Assert.Equal("#123456", ColorUtilities.ColorToHex(ColorUtilities.IntToColor(0x123456)));
            // RemoveTransparency drops the alpha of 9 and keeps the channels 1, 2 and 3.
            Assert.Equal("RGB(1,2,3)", ColorUtilities.ColorToRGB(ColorUtilities.RemoveTransparency(Color.FromArgb(9, 1, 2, 3))));

            Guid id = Guid.NewGuid();
            // The short form has 22 characters and no '/', and it converts back to the same GUID.
            string shortId = GuidHelper.UrlFriendlyGuid(id);
            Assert.Equal(22, shortId.Length);
            Assert.DoesNotContain("/", shortId);
            Assert.Equal(id, GuidHelper.ToGuidFromString(shortId));

            // Without a size the copy keeps the prototype's 12 points, and with one it takes 10;
            // both keep the bold style.
            using (Font proto = new Font(FontFamily.GenericSansSerif, 12f, FontStyle.Bold))
            using (Font copy = FontHelper.GetFontFromFont(proto, GlobalSettings.WinFormsDefaultFontName))
            using (Font sized = FontHelper.GetFontFromFont(proto, GlobalSettings.WinFormsDefaultFontName, 10f))
            {
                Assert.Equal(12f, copy.Size);
                Assert.Equal(FontStyle.Bold, copy.Style);
                Assert.Equal(10f, sized.Size);
                Assert.Equal(FontStyle.Bold, sized.Style);
            }
        }

        // Rich text
        [Fact]
        public void KeywordsAreColouredInARichTextBox()
        {
            using (var box = new RichTextBox())
            {
                // Character offsets: public is 0-5, Count is 11-15, // is 18-19 and Dictionary is
                // 21-30.
                box.Text = "public int Count; // Dictionary";
                Dictionary<string, Color> keywords = RichTextHelper.LanguageCDictionary();
                RichTextHelper.ColorKeywords(box, keywords);
                box.Select(0, 6);
                Assert.Equal(keywords["public"].ToArgb(), box.SelectionColor.ToArgb());
                box.Select(18, 2);
                Assert.Equal(keywords["//"].ToArgb(), box.SelectionColor.ToArgb());
                box.Select(21, 10);
                Assert.Equal(keywords["Dictionary"].ToArgb(), box.SelectionColor.ToArgb());
                // Count is not a keyword, so it does not take public's colour.
                box.Select(11, 5);
                Assert.NotEqual(keywords["public"].ToArgb(), box.SelectionColor.ToArgb());
            }
        }
    }
}
