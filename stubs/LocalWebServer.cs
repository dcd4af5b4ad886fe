// Stand-in for the web services the framework asks (not reachable here): the ECB's daily rates
// (EZBCurrencies), OpenWeatherMap's forecast (OpenWeatherMap), Google's geocoder (GoogleMaps),
// the LME metal prices of lme.gefi.at (MetalOnline) and any RSS feed (RSSReader).
// A small HTTP server on 127.0.0.1 that answers each request with a file of a data folder, found
// by the request's path or query, in the service's own format; what the folder lacks is answered
// as the service answers it (an unknown place, a day without prices). It also serves as the
// http proxy that OpenWeatherMap and MetalOnline are pointed at (absolute request targets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZallaFen.Stubs
{
    public sealed class LocalWebServer : IDisposable
    {
        /// <summary>Status, content type and body of an answer.</summary>
        public sealed class Answer
        {
            public int Status = 200;
            public string ContentType = "text/xml; charset=utf-8";
            public byte[] Body = new byte[0];
        }

        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Func<Uri, Answer> _answer;
        readonly Action<NetworkStream> _talk;
        readonly List<string> _requests = new List<string>();

        /// <summary>Starts the server on a free port of 127.0.0.1; answer turns a requested address into the answer.</summary>
        public LocalWebServer(Func<Uri, Answer> answer) : this(answer, null)
        {
        }

        /// <summary>The same listener; talk, where given, holds each connection in place of HTTP (SmtpSink).</summary>
        internal LocalWebServer(Func<Uri, Answer> answer, Action<NetworkStream> talk)
        {
            _answer = answer;
            _talk = talk ?? Handle;
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        /// <summary>http://127.0.0.1:port (no trailing slash).</summary>
        public string Address
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>The addresses asked so far, in order.</summary>
        public List<string> Requests
        {
            get { lock (_requests) return new List<string>(_requests); }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                using (client)
                {
                    try { _talk(client.GetStream()); }
                    catch (IOException) { }
                }
            }
        }

        void Handle(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            string host = "127.0.0.1";
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
            }
            if (requestLine.Length < 2) return;
            // A proxy request names the whole address, a direct one only path and query.
            string target = requestLine[1];
            Uri uri = new Uri(target.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? target : "http://" + host + target);
            lock (_requests) _requests.Add(uri.AbsoluteUri);

            Answer answer = _answer(uri);
            string head = "HTTP/1.1 " + answer.Status + " " + (answer.Status == 200 ? "OK" : "Not Found") + "\r\n"
                + "Content-Type: " + answer.ContentType + "\r\nContent-Length: " + answer.Body.Length + "\r\nConnection: close\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            if (requestLine[0] != "HEAD") stream.Write(answer.Body, 0, answer.Body.Length);
            stream.Flush();
        }

        /// <summary>The value of a query parameter as sent (only %xx undone), or null.</summary>
        public static string Query(Uri uri, string name)
        {
            foreach (string part in uri.Query.TrimStart('?').Split('&'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq) == name) return Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return null;
        }

        /// <summary>A server that answers with folder/fileName(uri), or with missing(uri) where there is no such file.</summary>
        public static LocalWebServer Files(string folder, Func<Uri, string> fileName, Func<Uri, Answer> missing)
        {
            return new LocalWebServer(uri =>
            {
                string name = fileName(uri);
                string path = name == null ? null : Path.Combine(folder, name);
                if (path == null || !File.Exists(path)) return missing(uri);
                return new Answer { Body = File.ReadAllBytes(path) };
            });
        }

        static Answer Text(int status, string text)
        {
            return new Answer { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }

        /// <summary>The ECB and feeds: the file named by the path's last part (/stats/eurofxref/eurofxref-daily.xml is eurofxref-daily.xml).</summary>
        public static LocalWebServer ByName(string folder)
        {
            return Files(folder, uri => Path.GetFileName(uri.AbsolutePath), uri => Text(404, "Not Found"));
        }

        /// <summary>OpenWeatherMap: /data/2.5/forecast?q=City,CC (or zip=Zip,CC) is forecast_City,CC.xml; an unknown place is 404 "city not found".</summary>
        public static LocalWebServer OpenWeatherMap(string folder)
        {
            return Files(folder, uri => "forecast_" + (Query(uri, "q") ?? Query(uri, "zip")) + ".xml",
                uri => Text(404, "<ClientError><cod>404</cod><message>city not found</message></ClientError>"));
        }

        /// <summary>The geocoder: ...geocode/xml?address=A+B is geocode_A+B.xml; an unknown address answers status ZERO_RESULTS.</summary>
        public static LocalWebServer Geocoder(string folder)
        {
            return Files(folder, uri => "geocode_" + Query(uri, "address") + ".xml",
                uri => Text(200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<GeocodeResponse>\n <status>ZERO_RESULTS</status>\n</GeocodeResponse>\n"));
        }

        /// <summary>The metal prices: /daily/Y/M/D/metallpreise.xml is metallpreise_Y-M-D.xml; a day without prices answers an empty list.</summary>
        public static LocalWebServer MetalPrices(string folder)
        {
            return Files(folder, uri =>
            {
                string[] parts = uri.AbsolutePath.Trim('/').Split('/');
                return parts.Length == 5 ? "metallpreise_" + parts[1] + "-" + parts[2] + "-" + parts[3] + ".xml" : null;
            }, uri => Text(200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<metallpreise/>\n"));
        }
    }
}
