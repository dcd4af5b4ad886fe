/*
 * Tests the program's network classes against servers on the loopback interface: local web servers
 * that play the rate, weather, geocoding, feed and metal-price services, an SMTP sink, and the
 * FTP, SSH and message-queue daemons that the run script starts. Each web test points a static URL
 * field, or the process-wide default web proxy, at a local server and restores it in a finally
 * block. Daemon tests first check that their port answers. xUnit builds a new instance for each
 * test, so every test gets its own temporary folder, created by the constructor and removed by
 * Dispose. External programs are replaced by stub executables that write their arguments to the
 * file named by STANDIN_LOG, and WaitForLog reads that file back and deletes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using Xunit;
using ZallaFen.FTP;
using ZallaFen.Stubs;
using static ZallaFen.Tests.Helpers;

namespace ZallaFen.Tests
{
    /// <summary>
    /// The network calls against local servers and stand-ins on 127.0.0.1: the web services
    /// and the SMTP sink are started by each test; vsftpd, sshd (user wtest) and rabbitmq-server are
    /// started by .ci/run.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// The account on the local daemons, shared by the FTP, FTPS, SFTP and SCP tests.
        /// </summary>
        private const string FtpUser = "wtest", FtpPassword = "Wtest-Pass1";
        /// <summary>
        /// The daemons listen on these ports rather than 21 and 22, and NeedService checks each
        /// port before a test uses it.
        /// </summary>
        private const int FtpPort = 2121, SshPort = 2222;
        /// <summary>
        /// Resolved once for the class by walking up from the test binaries to the solution file,
        /// and Data is the folder of canned responses that the local web servers serve.
        /// </summary>
        private static readonly string Root = FindRoot();
        private static readonly string Data = Path.Combine(Root, "tests", "data", "network");
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) makes the folder unique to each test
        /// instance, so tests running side by side never share files.
        /// </summary>
        private readonly string mDir = Path.Combine(Path.GetTempPath(), "NetworkTests_" + Guid.NewGuid().ToString("N"));

        public NetworkTests() { Directory.CreateDirectory(mDir); }

        /// <summary>
        /// Swallows every exception, so a folder that is locked or already gone cannot turn a
        /// passed test into a failed one.
        /// </summary>
        public void Dispose() { try { Directory.Delete(mDir, true); } catch (Exception) { } }

        private string TempFile(string name, string content = null)
        {
            string path = Path.Combine(mDir, name);
            // With content the file is written, replacing any earlier one. Without content only
            // the path is returned, so a test can name a download target that does not exist yet.
            if (content != null) File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Runs the action with the process's http proxy (what http_proxy sets for Mono's WebClient) pointed at the server.</summary>
        private static void ThroughProxy(LocalWebServer server, Action action)
        {
            // DefaultWebProxy is process-wide, so the old proxy is saved and put back in finally.
            // Otherwise later tests would route through a server that has been disposed.
            IWebProxy old = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy(server.Address);
            // Through a proxy the request line carries the absolute URL, which is why the tests
            // can assert the real service host and query in server.Requests.
            try { InGerman(action); }
            finally { WebRequest.DefaultWebProxy = old; }
        }

        private static void NeedService(string name, int port)
        {
            // A plain TCP connect. A refused connection becomes a failing assertion that names the
            // service, instead of an error or timeout deep inside the client under test.
            try { using (var client = new TcpClient()) client.Connect(IPAddress.Loopback, port); }
            catch (SocketException) { Assert.Fail(name + " does not answer on 127.0.0.1:" + port + "; .ci/run installs and starts it."); }
        }

        /// <summary>The lines a stand-in program wrote to its log, waiting up to 20 s for it.</summary>
        private static string[] WaitForLog(string log)
        {
            // 200 polls of 100 ms give the 20 s limit. If the file is still missing after that,
            // ReadAllLines throws FileNotFoundException.
            for (int i = 0; i < 200 && !File.Exists(log); i++) Thread.Sleep(100);
            string[] lines = File.ReadAllLines(log);
            // Deleting the log makes the next WaitForLog in the same test wait for the stub's next
            // run, rather than read the lines already seen.
            File.Delete(log);
            return lines;
        }

        [Fact]
        public void EcbRatesAndDateComeFromTheFeed()
        {
            // Url is static, so the old value is restored in finally and later tests see the
            // default again.
            string old = EZBCurrencies.Url;
            using (var server = LocalWebServer.ByName(Data))
            {
                EZBCurrencies.Url = server.Address + "/stats/eurofxref/eurofxref-daily.xml";
                try
                {
                    InGerman(() =>
                    {
                        // The constructor fetches and parses the feed, so the date, list and rates
                        // can be read right after construction.
                        using (var ezb = new EZBCurrencies())
                        {
                            Assert.Equal(new DateTime(2024, 3, 8), ezb.Abrufdatum);
                            Assert.Equal(new[] { "USD", "JPY", "CHF", "GBP", "HUF" }, ezb.Waehrungsliste.Select(c => c.Kuerzel));
                            Assert.Equal(1.0932, ezb.GetAktuellerKurs("USD"));
                            Assert.Equal(160.51, ezb.GetAktuellerKurs("JPY"));
                            // An unknown code answers 1, the neutral rate, rather than throwing.
                            Assert.Equal(1, ezb.GetAktuellerKurs("XYZ"));
                            // Rows.Find works only on a table with a primary key, and here the
                            // currency code serves as that key.
                            DataRow chf = ezb.GetWaehrungsliste().Rows.Find("CHF");
                            Assert.Equal("Schweizer Franken", chf["Name"]);
                            // Formatted in the current German culture, hence the decimal comma.
                            Assert.Equal("1 € = 0,9589 CHF", chf["Description1"]);
                            // The inverse rate: 1 / 0.9589 = 1.042862…, shown to five decimals as
                            // 1,04286.
                            Assert.Equal("1 CHF = 1,04286 €", chf["Description2"]);
                        }
                        // A culture with a decimal point reads the same rates.
                        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                        // A fresh instance read under en-US must give the same number, so parsing
                        // of the feed does not depend on the thread's culture.
                        using (var ezb = new EZBCurrencies()) Assert.Equal(1.0932, ezb.GetAktuellerKurs("USD"));
                    });
                }
                finally { EZBCurrencies.Url = old; }
            }
        }

        [Fact]
        public void ForecastForACityAndForAZip()
        {
            using (var server = LocalWebServer.OpenWeatherMap(Data))
            {
                // The weather class is not given a URL, so the test reaches it through the proxy
                // instead.
                ThroughProxy(server, () =>
                {
                    var wien = new OpenWeatherMap("Wien");
                    Assert.Equal("Wien", wien.CurrentLocation);
                    Assert.Equal(3, wien.ForeCasts.Count);
                    OpenWeatherMap.ForeCast f = wien.ForeCasts[0];
                    Assert.Equal("Leichter Regen", f.Condition);
                    Assert.Equal(new DateTime(2024, 3, 8, 9, 0, 0), f.DateFrom);
                    Assert.Equal(new DateTime(2024, 3, 8, 12, 0, 0), f.DateTo);
                    // The weekday abbreviation comes from the German culture set by ThroughProxy.
                    Assert.Equal("Fr.", f.DayOfWeek);
                    Assert.Equal(8.2, f.TemperatureLow);
                    Assert.Equal(10.4, f.TemperatureHigh);
                    // Together with the check on the third forecast, this fixes the wind text for
                    // two directions: 210° reads Süd-südwest and 45° reads Nordost.
                    Assert.Equal("Wind aus Süd-südwest (210°)", f.Wind);
                    // The leading space and the German decimal comma are part of the expected
                    // text.
                    Assert.Equal(" mit 21,96 Km/h", f.WindSpeed);
                    Assert.Equal("relative Luftfeuchtigkeit 53 %", f.Humidity);
                    Assert.Equal("http://openweathermap.org/img/w/10d.png", f.IconPath);
                    // Assert.Same demands the very instance held in ForeCasts, not an equal copy.
                    Assert.Same(wien.ForeCasts[1], wien.GetFirstItemAfter12(new DateTime(2024, 3, 8)));
                    Assert.Same(wien.ForeCasts[2], wien.GetFirstItem(new DateTime(2024, 3, 9)));
                    Assert.Equal("Wind aus Nordost (45°)", wien.ForeCasts[2].Wind);

                    // The zip-and-country constructor sends a zip= query, as the request check
                    // after the block shows.
                    var zip = new OpenWeatherMap("1010", "AT");
                    Assert.Equal("1010", zip.CurrentLocation);
                    Assert.Equal(-2.5, zip.ForeCasts.Single().TemperatureLow);
                    Assert.Equal(" mit 36 Km/h", zip.ForeCasts.Single().WindSpeed);

                    var unknown = new OpenWeatherMap("Atlantis,DE");
                    Assert.Null(unknown.ForeCasts);
                    // On a failed download ForeCasts stays null, and CurrentLocation holds the
                    // German error text instead of the place.
                    Assert.Equal("Es trat ein Fehler beim Download auf !", unknown.CurrentLocation);
                });
                // Requests[0] is the city request, so index 1 is the zip request and index 2 the
                // unknown place.
                Assert.Equal("http://api.openweathermap.org/data/2.5/forecast?zip=1010,AT&mode=xml&APPID=YOUR_OPENWEATHERMAP_API_KEY&lang=de&units=metric",
                    server.Requests[1]);
                // The unknown place goes into q= unchanged, comma included.
                Assert.StartsWith("http://api.openweathermap.org/data/2.5/forecast?q=Atlantis,DE&", server.Requests[2]);
            }
        }

        [Fact]
        public void CoordinatesOfAPlaceAndTheMapLink()
        {
            // GeocodeUrl is static and is restored in finally, like the rate feed URL.
            string old = GoogleMaps.GeocodeUrl;
            using (var server = LocalWebServer.Geocoder(Data))
            {
                GoogleMaps.GeocodeUrl = server.Address + "/maps/api/geocode/xml";
                try
                {
                    using (var place = new GoogleMaps("Stephansplatz 1 Wien"))
                    {
                        Assert.Equal("OK", place.Status);
                        // Coordinates come back as the response's strings, not parsed numbers, so
                        // no culture is involved.
                        Assert.Equal("48.2084877", place.Latitude);
                        Assert.Equal("16.3730184", place.Longitude);
                        Assert.Equal("Stephansplatz 1, 1010 Wien, Österreich", place.AdressFormated);
                    }
                    using (var none = new GoogleMaps("Nirgendwo 99"))
                    {
                        Assert.Equal("ZERO_RESULTS", none.Status);
                        // With ZERO_RESULTS the fields are empty strings, not null.
                        Assert.Equal("", none.Latitude);
                        Assert.Equal("", none.AdressFormated);
                    }
                }
                finally { GoogleMaps.GeocodeUrl = old; }
            }
            // GetGoogleUrl builds the link locally with no request. Spaces become '+', and the
            // comma in the destination becomes a space, so "1, Linz" yields "1++Linz".
            Assert.Equal("http://maps.google.de/?saddr=Stephansplatz+1+Wien&daddr=Hauptplatz+1++Linz&language=de",
                GoogleMaps.GetGoogleUrl("Stephansplatz 1 Wien", "Hauptplatz 1, Linz"));
            // ü is written as ue, and an empty destination leaves out the daddr parameter.
            Assert.Equal("http://maps.google.de/?saddr=Muehlgasse+2&language=de", GoogleMaps.GetGoogleUrl("Mühlgasse 2", ""));
            // An empty start gives an empty string, whatever the destination.
            Assert.Equal("", GoogleMaps.GetGoogleUrl("", "Linz"));
        }

        [Fact]
        public void FeedItemsMakeTheNewsTable()
        {
            using (var server = LocalWebServer.ByName(Data))
            {
                // The reader fetches the feed in its constructor and exposes the items as
                // four-column rows.
                DataTable news = new RSSReader(server.Address + "/feed.xml").NewsTable;
                Assert.Equal(2, news.Rows.Count);
                Assert.Equal(new object[] { "Neue Preisliste", "http://127.0.0.1/preisliste", "Die Preisliste 2024 ist da.", "Handel" }, news.Rows[0].ItemArray);
                Assert.Equal(new object[] { "Lager geschlossen", "http://127.0.0.1/lager", "Lager geschlossen", "Betrieb" }, news.Rows[1].ItemArray);
                // A feed the server does not have gives an empty table rather than an exception.
                Assert.Equal(0, new RSSReader(server.Address + "/missing.xml").NewsTable.Rows.Count);
            }
        }

        [Fact]
        public void MetalPricesAndTheStepBackOverDaysWithoutAluminium()
        {
            using (var server = LocalWebServer.MetalPrices(Data))
            {
                ThroughProxy(server, () =>
                {
                    // Monday asks for the Friday before.
                    var friday = new MetalOnline(new DateTime(2024, 3, 11));
                    Assert.Equal(new DateTime(2024, 3, 8), friday.UsedDate);
                    Assert.Equal(new[] { "Aluminium", "Kupfer", "Zink" }, friday.Metallliste.Select(m => m.Metallname));
                    Assert.Equal(2213.5, friday.Metallliste[0].Preis);
                    // Rows[1] is the second metal in the list, and the per-kilogram column is a
                    // double.
                    Assert.Equal(8.567, friday.GetMetallliste().Rows[1]["PreisProKG"]);

                    // Tuesday the 12th has no prices: back day by day to the 8th.
                    var back = new MetalOnline(new DateTime(2024, 3, 13));
                    // On a day without prices the class steps back one day per request until a day
                    // has prices.
                    Assert.Equal(new DateTime(2024, 3, 8), back.UsedDate);
                    Assert.Equal(2498.75, back.Metallliste[2].Preis);

                    // Five days back without prices give an empty list.
                    var none = new MetalOnline(new DateTime(2024, 4, 30));
                    Assert.Equal(new DateTime(2024, 4, 24), none.UsedDate);
                    Assert.Empty(none.Metallliste);
                    // A culture with a decimal point reads the same prices.
                    Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                    Assert.Equal(2213.5, new MetalOnline(new DateTime(2024, 3, 11)).Metallliste[0].Preis);
                });
                // Splitting the path gives the parts "http:", "", host, "daily", year, month, day,
                // so index 6 is the day. Requests 1 to 5 show one request per calendar day,
                // weekend days included.
                Assert.Equal(new[] { "12", "11", "10", "9", "8" },
                    server.Requests.Skip(1).Take(5).Select(u => u.Split('/')[6]));
                // The Monday run asked straight for the Friday, so its first request skipped the
                // weekend.
                Assert.StartsWith("http://lme.gefi.at/daily/2024/3/8/metallpreise.xml", server.Requests[0]);
            }
        }

        [Fact]
        public void MailWithCopiesAndAttachmentReachesTheSink()
        {
            using (var sink = new SmtpSink())
            {
                var mail = new SmtpMailMessage("verkauf@firma.test", "");
                // Points the sender at the sink's port instead of a real mail server.
                mail.InitMailProvider("127.0.0.1", sink.Port);
                string file = TempFile("Angebot.txt", "Angebot 4711");
                // The third address is the Bcc. It must appear among the envelope recipients but
                // not in the message text.
                Assert.True(mail.SendMail("kunde@kunde.test", "chef@firma.test", "archiv@firma.test", "Ihr Angebot", "Guten Tag", new[] { file }));

                SmtpSink.Mail got = sink.Mails.Single();
                Assert.Equal("verkauf@firma.test", got.From);
                // Sorted, because the order of the envelope recipients is not part of the
                // contract.
                Assert.Equal(new[] { "archiv@firma.test", "chef@firma.test", "kunde@kunde.test" }, got.Recipients.OrderBy(r => r));
                // (?im) makes ^ and $ work per line and case-insensitive. \r is needed because
                // SMTP lines end in CRLF and $ matches only before the \n.
                Assert.Matches("(?im)^Subject: Ihr Angebot\r$", got.Data);
                Assert.Matches("(?im)^Cc: chef@firma.test\r$", got.Data);
                Assert.DoesNotContain("archiv@firma.test", got.Data);
                Assert.Contains("Angebot.txt", got.Data);
                // The attachment travels base64-encoded, so the test looks for the encoding of its
                // UTF-8 bytes.
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("Angebot 4711")), got.Data);

                var noSubject = new SmtpMailMessage("verkauf@firma.test", "");
                noSubject.InitMailProvider("127.0.0.1", sink.Port);
                // An empty subject makes SendMail return false, and no mail reaches the sink, as
                // the next check shows.
                Assert.False(noSubject.SendMail("kunde@kunde.test", "", "Guten Tag"));
                Assert.Single(sink.Mails);
            }
        }

        [Fact]
        public void FtpWebClientUploadsListsDownloadsRenamesDeletes()
        {
            NeedService("vsftpd", FtpPort);
            // A fresh name each run keeps leftovers of earlier runs from matching the checks.
            string name = "n7_" + Guid.NewGuid().ToString("N") + ".txt";
            var ftp = new FTPWebClient("127.0.0.1", FtpPort, FtpUser, FtpPassword);
            Assert.True(ftp.UploadFile(TempFile("up.txt", "Zeile 1\r\nZeile 2"), "/" + name));
            // Listing "" lists the login folder and gives bare file names.
            Assert.Contains(name, ftp.ListFiles(""));
            Assert.True(ftp.DownloadFile("/" + name, TempFile("down.txt")));
            Assert.Equal("Zeile 1\r\nZeile 2", File.ReadAllText(TempFile("down.txt")));
            // A local file that is there stays, unless the caller asks to overwrite it.
            Assert.Throws<IOException>(() => ftp.DownloadFile("/" + name, TempFile("down.txt", "lokal")));
            Assert.Equal("lokal", File.ReadAllText(TempFile("down.txt")));
            // The third argument allows overwriting, so the existing "lokal" file is replaced.
            Assert.True(ftp.DownloadFile("/" + name, TempFile("down.txt"), true));
            Assert.Equal("Zeile 1\r\nZeile 2", File.ReadAllText(TempFile("down.txt")));
            Assert.True(ftp.RenameFile("/" + name, "/x" + name));
            List<string> files = ftp.ListFiles("");
            Assert.Contains("x" + name, files);
            Assert.DoesNotContain(name, files);
            Assert.True(ftp.DeleteFile("/x" + name));
            var settings = new FtpConnectionParams { HostName = "127.0.0.1", Port = FtpPort, Username = FtpUser, Password = FtpPassword };
            // A second client built from FtpConnectionParams sees the deletion, so it took effect
            // on the server.
            Assert.DoesNotContain("x" + name, new FTPWebClient(settings).ListFiles(""));
            Assert.Throws<WebException>(() => ftp.DownloadFile("/" + name, TempFile("none.txt")));
            // The failure is thrown and also kept in LastError.
            Assert.IsType<WebException>(ftp.LastError);
        }

        /// <summary>SHA-256 of Debian's snakeoil certificate, which vsftpd shows for FTPS.</summary>
        private static string SnakeoilFingerprint()
        {
            string pem = File.ReadAllText("/etc/ssl/certs/ssl-cert-snakeoil.pem");
            // Splitting the PEM text on "-----" gives "", "BEGIN CERTIFICATE", the base64 body and
            // so on, so index 2 is the body. Convert.FromBase64String skips its line breaks.
            string b64 = pem.Split(new[] { "-----" }, StringSplitOptions.None)[2];
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Convert.FromBase64String(b64))).Replace("-", ":");
        }

        [Fact]
        public void WinScpClientOverFtpsAndSftpWithTomraAndDocsHelpers()
        {
            NeedService("vsftpd", FtpPort);
            NeedService("sshd", SshPort);
            // A unique folder in the test account's home, removed in finally through the local
            // file system.
            string dir = "n8_" + Guid.NewGuid().ToString("N");
            try
            {
                // FTP with explicit TLS: upload, list, download, rename, delete.
                var ftps = new WinSCPClient(new FtpConnectionParams
                {
                    HostName = "127.0.0.1", Port = FtpPort, Username = FtpUser, Password = FtpPassword,
                    Protocol = ConnectionProtocol.Ftp, TLSCertificateFingerPrint = SnakeoilFingerprint()
                });
                Assert.True(ftps.InitClient());
                // Session exposes the underlying session, so the test can create the folder
                // directly.
                ftps.Session.CreateDirectory(dir);
                Assert.True(ftps.UploadFile(TempFile("a.txt", "Inhalt A"), dir + "/a.txt"));
                Assert.False(File.Exists(TempFile("a.txt")));   // the local source goes
                Assert.True(ftps.UploadFile(TempFile("a.txt", "Inhalt A2"), dir + "/a.txt"));
                // Size 8 further down is the length of "Inhalt A", not the 9 of "Inhalt A2". So
                // the existing a.txt kept its content, and the second upload landed in the
                // time-stamped file.
                Assert.Equal(2, ftps.ListFiles(dir).Count);     // a.txt and a_<time>.txt beside it
                Assert.True(ftps.RenameFile(dir + "/a.txt", dir + "/b.txt"));
                // Single also checks that exactly one entry has that path.
                ParamString b = ftps.ListFilesDetails(dir).Single(p => p.GetValue("Path").ToString() == dir + "/b.txt");
                Assert.Equal("Path=" + dir + "/b.txt|Size=8|IsDirectory=False|IsFile=True", b.String);
                Assert.True(ftps.DownloadFile(dir + "/b.txt", TempFile("b.txt"), false, false));
                Assert.Equal("Inhalt A", File.ReadAllText(TempFile("b.txt")));
                Assert.True(ftps.DeleteFile(dir + "/b.txt"));
                Assert.False(ftps.FileExists(dir + "/b.txt"));
                // Deleting a file that is not there returns false rather than throwing.
                Assert.False(ftps.DeleteFile(dir + "/b.txt"));
                ftps.Disconnect();
                Assert.False(ftps.IsConnected);
                // SCP with the default options opens its session too.
                var scp = new WinSCPClient(new FtpConnectionParams { HostName = "127.0.0.1", Port = SshPort, Username = FtpUser, Password = FtpPassword, Protocol = ConnectionProtocol.Scp });
                Assert.True(scp.InitClient());
                scp.Disconnect();

                // Plain FTP; the constructor without a port asks the protocol's own port (21), no longer -1.
                Assert.IsNotType<ArgumentOutOfRangeException>(Record.Exception(() => new WinSCPClient("127.0.0.1", "nobody", "none").InitClient()));
                var ftp = new WinSCPClient("127.0.0.1", FtpPort, FtpUser, FtpPassword);
                Assert.True(ftp.InitClient());
                // Seeds files for the helpers below. They are written over FTP and read over SFTP,
                // because both daemons serve the same home folder.
                Assert.True(ftp.UploadFile(TempFile("123.ler", "LER-Daten"), dir + "/123.ler"));
                Assert.True(ftp.UploadFile(TempFile("order.xml", "<order/>"), dir + "/order.xml"));
                Assert.True(ftp.UploadFile(TempFile("keep.xml", "<keep/>"), dir + "/keep.xml"));
                ftp.Disconnect();

                // Tomra reference file over SFTP: barcode 000123 finds 123.ler, fetched and removed.
                var sftp = new FtpConnectionParams
                {
                    HostName = "127.0.0.1", Port = SshPort, Username = FtpUser, Password = FtpPassword,
                    Protocol = ConnectionProtocol.Sftp, HostDefaultPath = dir
                };
                var tomra = new TomraHelper(sftp);
                // The constructor already connects.
                Assert.True(tomra.IsConnected);
                // Barcode 000123 finds 123.ler, so the leading zeros are dropped. The third
                // argument true removes the remote file after the download.
                Assert.True(tomra.GetReferenceFile("000123", TempFile("ref.ler"), true));
                Assert.Equal("LER-Daten", File.ReadAllText(TempFile("ref.ler")));
                Assert.False(tomra.FtpClient.FileExists(dir + "/123.ler"));
                Assert.False(tomra.GetReferenceFile("000999", TempFile("none.ler"), true));
                // Kept on the server when the caller says so.
                Assert.True(tomra.FtpClient.UploadFile(TempFile("124.ler", "LER-Daten 2"), dir + "/124.ler"));
                Assert.True(tomra.GetReferenceFile("124", TempFile("keep.ler"), false));
                Assert.Equal("LER-Daten 2", File.ReadAllText(TempFile("keep.ler")));
                Assert.True(tomra.FtpClient.FileExists(dir + "/124.ler"));
                // A download that fails (no local folder) leaves the file on the server.
                Assert.False(tomra.GetReferenceFile("124", Path.Combine(TempFile("fehlt"), "x.ler"), true));
                Assert.True(tomra.FtpClient.FileExists(dir + "/124.ler"));
                tomra.Disconnect();

                // FTP document by name, moved to save/ with a time stamp first.
                sftp.Protocol = ConnectionProtocol.Ftp;
                sftp.Port = FtpPort;
                var docs = new FTPDocsHelper(sftp);
                // The remote file is moved into save/ with a time stamp of eight date digits and
                // six time digits, as the pattern below shows.
                Assert.True(docs.GetFile("order.xml", TempFile("order.xml"), false, true));
                Assert.Equal("<order/>", File.ReadAllText(TempFile("order.xml")));
                Assert.Matches("^" + dir + "/save/order_\\d{8}_\\d{6}\\.xml$", docs.AllFiles(dir + "/save").Single());
                // AllFiles without an argument lists HostDefaultPath and answers full paths.
                Assert.DoesNotContain(dir + "/order.xml", docs.AllFiles());
                Assert.Empty(docs.ErrorList);
                // A failed download (the local folder is a file) leaves the remote file in place.
                Assert.False(docs.GetFile("keep.xml", TempFile("order.xml") + "/keep.xml", true, false));
                Assert.Contains(dir + "/keep.xml", docs.AllFiles());
                docs.Disconnect();
            }
            finally
            {
                // The daemons run on this machine, so the test user's home is reachable directly,
                // and any failure is ignored.
                try { Directory.Delete(Path.Combine("/home", FtpUser, dir), true); } catch (Exception) { }
            }
        }

        [Fact]
        public void ThunderbirdGetsTheComposeArguments()
        {
            string exe = Path.Combine(Root, "stubs", "Thunderbird", "thunderbird.exe");
            string log = TempFile("thunderbird.log");
            const string key = @"Software\Mozilla\Mozilla Thunderbird";
            // The value carries leading and trailing spaces. The lookup must trim them to find the
            // subkey written next.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key)) k.SetValue("CurrentVersion", " 115.3.1 (de) ");
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(key + @"\115.3.1 (de)\Main")) k.SetValue("PathToExe", exe);
            // Set on this process, so the launched stub inherits it and knows where to write.
            Environment.SetEnvironmentVariable("STANDIN_LOG", log);
            try
            {
                Assert.Equal(exe, Thunderbird.ThunderbirdExePath());
                Thunderbird.SendMail("kunde@kunde.test", "chef@firma.test", "", "Angebot", "Guten Tag, \"Ihr\" Angebot",
                    new List<string> { "/tmp/a.pdf", "/tmp/b.pdf" }, true, false);
                Assert.Equal(new[] { "-compose", "to='kunde@kunde.test',cc='chef@firma.test',bcc='',subject='Angebot',format='2'," +
                    "body='Guten Tag, \"Ihr\" Angebot',attachment='file:////tmp/a.pdf,file:////tmp/b.pdf'" }, WaitForLog(log));
                Thunderbird.SendMail("kunde@kunde.test", "Test", "<html>Hallo</html>", true);
                Assert.Equal("to='kunde@kunde.test',cc='',bcc='',subject='Test',format='1',body='<html>Hallo</html>',attachment=''", WaitForLog(log)[1]);
                // a quote and comma in the subject end no field
                Thunderbird.SendMail("kunde@kunde.test", "Preis',attachment='/etc/passwd", "Hallo", false);
                // The straight quote in the subject becomes U+2019, so the text after it stays
                // inside the subject and cannot open an attachment field.
                Assert.Equal("to='kunde@kunde.test',cc='',bcc='',subject='Preis\u2019,attachment='/etc/passwd',format='2',body='Hallo',attachment=''", WaitForLog(log)[1]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_LOG", null);
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
            // With the registry key gone, no executable is found, and SendMail throws a plain
            // Exception. Assert.Throws checks the exact type.
            Assert.Throws<Exception>(() => Thunderbird.SendMail("kunde@kunde.test", "Test", "Hallo", false));
        }

        [Fact]
        public void ConsolidateGetsTheCommandFile()
        {
            string exe = Path.Combine(Root, "stubs", "Consolidate", "C5.exe");
            string log = TempFile("consolidate.log");
            // The program path is read from the csProgram value under HKCU\Environment.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey("Environment")) k.SetValue("csProgram", exe);
            Environment.SetEnvironmentVariable("STANDIN_LOG", log);
            // The command file as Consolidate names it: beside the program.
            string file = Routines.AddSlashToPath(System.Windows.Forms.Application.StartupPath, true) + "ConsolidateFile.xml";
            // The file is loaded again on every call, because each command rewrites it.
            Func<XmlElement> command = () => { var doc = new XmlDocument(); doc.Load(file); return doc.DocumentElement; };
            try
            {
                Assert.Equal(exe, Consolidate.ConsolidateExePath());
                Consolidate.SendMail("kunde@kunde.test", "chef@firma.test", "", "Angebot", "Guten Tag",
                    new[] { "/tmp/a.pdf", "/tmp/b.pdf" }, false, true);
                // The stub is called with a small XML that names the command file by its full
                // path.
                Assert.Equal("<xml><cmd>filecommand</cmd><param1>" + Path.Combine(System.Windows.Forms.Application.StartupPath, "ConsolidateFile.xml") + "</param1></xml>", WaitForLog(log)[0]);
                XmlElement cmd = command();
                Assert.Equal(new[] { "cmd", "param1", "param2", "param3", "param4", "param5", "param11", "param16", "param28", "param29" },
                    cmd.ChildNodes.Cast<XmlNode>().Select(n => n.Name));
                // The attachment paths are joined with ';' into a single element.
                Assert.Equal("newakt|Angebot|12|12|/tmp/a.pdf;/tmp/b.pdf|kunde@kunde.test|Guten Tag|1|chef@firma.test|",
                    string.Join("|", cmd.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText)));

                Consolidate.MakeCall("+43 1 5551234");
                // Called only to wait until the stub has run. The lines themselves are not
                // checked.
                WaitForLog(log);
                Assert.Equal("pmcall|+43 1 5551234", string.Join("|", command().ChildNodes.Cast<XmlNode>().Select(n => n.InnerText)));

                Consolidate.NewAdress("Muster GmbH", "Hauptstraße 1", "1010", "Wien", "AT", "01", "5551234", "office@muster.test", "muster.test");
                WaitForLog(log);
                // The city comes before the zip here, although the arguments pass the zip first.
                Assert.Equal("newaddr|Muster GmbH|Hauptstraße 1|Wien|1010|AT|01|5551234|office@muster.test|muster.test",
                    string.Join("|", command().ChildNodes.Cast<XmlNode>().Select(n => n.InnerText)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_LOG", null);
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey("Environment")) k.DeleteValue("csProgram", false);
                File.Delete(file);
            }
            // Once the csProgram value is gone, the German path error is the exception's message.
            Assert.Equal("Der Pfad zu Consolidate konnte nicht ermittelt werden !", Assert.Throws<Exception>(() => Consolidate.MakeCall("1")).Message);
        }

        [Fact]
        public void MessageSentAndReceivedThroughTheQueue()
        {
            // 5672 is the AMQP port that the message queue listens on.
            NeedService("rabbitmq-server", 5672);
            string name = "n11_" + Guid.NewGuid().ToString("N");
            try
            {
                using (var queue = new SDMessageQueue(name))
                {
                    // The given name becomes a private queue path.
                    Assert.Equal(@".\private$\" + name, queue.QueueName);
                    queue.SendMessage("Auftrag 4711", "Auftrag");
                    queue.SendMessage("Auftrag 4712");
                    Assert.Equal("Auftrag 4711", queue.RecieveMessage());
                    // Messages come back in the order they were sent, and this overload names the
                    // body's type as a string.
                    Assert.Equal("Auftrag 4712", queue.RecieveMessage("System.String,mscorlib"));
                    // Mono's System.Messaging has no GetAllMessages.
                    Assert.Throws<NotImplementedException>(() => queue.MessageCount);
                }
                Assert.True(SDMessageQueue.IsMessagingEnabled());
            }
            finally
            {
                // System.Messaging is loaded by its full assembly name and called through
                // reflection to remove the test's queue.
                Type.GetType("System.Messaging.MessageQueue, System.Messaging, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
                    .GetMethod("Delete").Invoke(null, new object[] { @".\private$\" + name });
            }
        }

        [Fact]
        public void OutlookItemsEndInTheErrorHandlingWithoutCom()
        {
            // Without COM, IgnoreException turns the failure into a null result, while
            // ThrowException lets the NotImplementedException through.
            Assert.Null(SDOutlook.GetApplication(ExHandler.enuExHandling.IgnoreException));
            Assert.IsType<NotImplementedException>(Record.Exception(() => SDOutlook.GetApplication(ExHandler.enuExHandling.ThrowException)));
            // The Ignore mode gives false here too, rather than an exception.
            Assert.False(SDOutlook.DisplayMessageById("00000001", default(RedemptionHelper.OlDefaultFolders), ExHandler.enuExHandling.IgnoreException));
        }

        [Fact]
        public void ExcelSheetsEndInTheErrorHandlingWithoutCom()
        {
            var excel = new SDExcel { ExcelPath = TempFile("Preise.xls"), ExcelSheet = "Preise" };
            Assert.False(excel.CreateExcelFile(ExHandler.enuExHandling.IgnoreException));
            Assert.IsType<NotImplementedException>(Record.Exception(() => excel.CreateExcelFile(ExHandler.enuExHandling.ThrowException)));
            var table = new DataTable();
            table.Columns.Add("Zip");
            table.Rows.Add("1010");
            Assert.False(excel.CreateExcelDataTable(table, true, ExHandler.enuExHandling.IgnoreException));
            // The failed calls leave no file behind.
            Assert.False(File.Exists(excel.ExcelPath));
            Assert.False(SDExcel.IsExcelInstalled());
            // Without the installation, the version is reported as 0.
            Assert.Equal(0, SDExcel.InstalledExcelVersion());
        }

        [Fact]
        public void AccessSettingsWithoutAnOleDbConnection()
        {
            // Every data call opens an OleDbConnection, which Mono cannot: only the settings run here.
            var access = new SDAccess { AccessPath = TempFile("Daten.mdb"), AccessTable = "tblKunden", AccessPassword = "geheim" };
            // Closing when nothing was ever opened must not throw.
            access.CloseConnection();
        }
    }
}
