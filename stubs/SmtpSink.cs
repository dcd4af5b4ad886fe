// Stand-in for an SMTP mail server (Gmail, Outlook.com or GMX in SmtpMailMessage), which is not
// reachable here: a sink on 127.0.0.1 that takes every mail (no authentication, no TLS) and keeps
// its envelope and text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ZallaFen.Stubs
{
    public sealed class SmtpSink : IDisposable
    {
        /// <summary>One mail as received: sender and recipients of the envelope, and the text after DATA.</summary>
        public sealed class Mail
        {
            public string From = "";
            public List<string> Recipients = new List<string>();
            public string Data = "";
        }

        readonly LocalWebServer _server;
        readonly List<Mail> _mails = new List<Mail>();

        public SmtpSink()
        {
            _server = new LocalWebServer(null, Talk);
        }

        public int Port
        {
            get { return _server.Port; }
        }

        public List<Mail> Mails
        {
            get { lock (_mails) return new List<Mail>(_mails); }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        static string Address(string line)
        {
            string a = line.Substring(line.IndexOf(':') + 1).Trim();
            int lt = a.IndexOf('<'), gt = a.IndexOf('>');
            return lt >= 0 && gt > lt ? a.Substring(lt + 1, gt - lt - 1) : a;
        }

        void Talk(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
            writer.WriteLine("220 127.0.0.1 SMTP sink");
            Mail mail = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                switch (verb)
                {
                    case "EHLO":
                    case "HELO":
                        // EHLO gets a single 250 line that names no extensions, so a client is
                        // offered neither STARTTLS nor AUTH as a real mail server would offer
                        // them; if it sends them anyway, their first four letters ("STAR", "AUTH")
                        // fall to the 502 reply below.
                        writer.WriteLine("250 127.0.0.1");
                        break;
                    case "MAIL":
                        mail = new Mail { From = Address(line) };
                        writer.WriteLine("250 OK");
                        break;
                    case "RCPT":
                        if (mail == null) { writer.WriteLine("503 MAIL first"); break; }
                        mail.Recipients.Add(Address(line));
                        writer.WriteLine("250 OK");
                        break;
                    case "DATA":
                        if (mail == null || mail.Recipients.Count == 0) { writer.WriteLine("503 RCPT first"); break; }
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                        {
                            data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                        }
                        mail.Data = data.ToString();
                        lock (_mails) _mails.Add(mail);
                        mail = null;
                        writer.WriteLine("250 OK");
                        break;
                    case "RSET":
                        mail = null;
                        writer.WriteLine("250 OK");
                        break;
                    case "NOOP":
                        writer.WriteLine("250 OK");
                        break;
                    case "QUIT":
                        writer.WriteLine("221 Bye");
                        return;
                    default:
                        writer.WriteLine("502 Command not implemented");
                        break;
                }
            }
        }
    }
}
