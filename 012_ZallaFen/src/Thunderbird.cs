using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace ZallaFen
{
    public class Thunderbird
    {
        #region Public Functions
        public static string ThunderbirdPath()
        {
            // Bei einer 64 Bit Installation ist hier der Pfad zum Emailclient unter HKLM\Software\Clients\Mail eingetragen !
            // Aus diesem Grund den Emailclient Thunderbird über App-Paths suchen...
            string strSubKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\thunderbird.exe";
            // The HKLM App Paths entry is tried first. The HKCU Mozilla entry comes next and the
            // application's own setting comes last. The first non-empty value wins.
            string strValue = RoutinesWin32.Registry.GetValueFromRegistry(Registry.LocalMachine, strSubKey, "Path");
            if (string.IsNullOrEmpty(strValue))
            {
                // nachdem nicht bei dem Emailclient Thunderbird über App-Paths gefunden wurde, kann über CurrentVersion
                // in HKCU\Software\Mozilla\Mozilla Thunderbird der Pfad zum Emailclient ermittelt werden ...
                strSubKey = @"Mozilla\Mozilla Thunderbird";
                string sCurrentVersion = RoutinesWin32.Registry.GetValueFromRegistry(strSubKey, "CurrentVersion");
                if (!string.IsNullOrEmpty(sCurrentVersion))
                {
                    // CurrentVersion is trimmed before it is used to build the per-version Main
                    // subkey.
                    strSubKey = @"Mozilla\Mozilla Thunderbird\" + sCurrentVersion.Trim() + @"\Main";
                    strValue = RoutinesWin32.Registry.GetValueFromRegistry(strSubKey, "PathToExe");
                    if (!string.IsNullOrEmpty(strValue))
                        return strValue;
                }

                // Wenn immer noch nicht gefunden, dann unseren Eintrag am Ende fragen...
                strValue = RoutinesWin32.Registry.GetValueFromRegistry("SD Win", "ThunderbirdPath");
            }
            return strValue;
        }

        public static string ThunderbirdExePath()
        {
            string sPath = ThunderbirdPath();
            if (string.IsNullOrEmpty(sPath))
                return "";

            // The comparison is case-sensitive, so a path ending in Thunderbird.exe gets the file
            // name appended a second time.
            if (sPath.EndsWith("thunderbird.exe"))
                return sPath;

            return Routines.AddSlashToPath(sPath, true) + @"thunderbird.exe";
        }

        // Nachricht mit Thunderbird versenden.
        public static void SendMail(string To, string Subject, string Body, bool HTMLFormat)
        {
            // No attachments are passed, and the attachment style is set to file URLs.
            List<string> sAttachments = null;
            SendMail(To, "", "", Subject, Body, sAttachments, true, HTMLFormat);
        }

        // Nachricht mit Thunderbird versenden.
        public static void SendMail(string To, string CC, string BCC, string Subject, string Body, bool HTMLFormat)
        {
            List<string> sAttachments = null;
            SendMail(To, CC, BCC, Subject, Body, sAttachments, true, HTMLFormat);
        }

        // Nachricht mit Thunderbird versenden.
        public static void SendMail(string To, string CC, string BCC, string Subject, string Body, List<string> Attachments, bool UseFileForAttachment, bool HTMLFormat)
        {
            // An empty list leaves the array null, which is handled the same as having no
            // attachments.
            string[] sAttachments = null;
            if (Attachments != null && Attachments.Count > 0)
            {
                sAttachments = new string[Attachments.Count];
                for (int i = 0; i < Attachments.Count; i++)
                    sAttachments.SetValue(Attachments[i], i);
            }
            SendMail(To, CC, BCC, Subject, Body, sAttachments, UseFileForAttachment, HTMLFormat);
        }

        // Nachricht mit Thunderbird versenden.
        public static void SendMail(string To, string CC, string BCC, string Subject, string Body,
                                  string[] Attachments, bool UseFileForAttachment, bool HTMLFormat)
        {
            try
            {
                string exeName = ThunderbirdExePath();
                if (string.IsNullOrEmpty(exeName))
                    throw new Exception("Der Pfad zum Emailclient Thunderbird konnte nicht ermittelt werden !");

                string attachments = "";
                string strArgs = "";
                if (Attachments != null)
                {
                    for (int i = 0; i < Attachments.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(Attachments[i]))
                        {
                            if (i > 0)
                            {
                                if (UseFileForAttachment)
                                    attachments += ",file:///";
                                else
                                    attachments += ",";
                            }
                            else
                            {
                                if (UseFileForAttachment)
                                    attachments = "file:///";
                            }

                            if (UseFileForAttachment)
                                attachments += Attachments[i].Trim().Replace(@"\", @"/");
                            else
                                attachments += Attachments[i].Trim();
                        }
                    }
                }

                string sFormat = "format='1'";    // text/html
                // 1: Nachricht wird im Format "text/html" verschickt.
                // 2: Nachricht wird im Format "text/plain" verschickt.
                if (!HTMLFormat)
                    sFormat = "format='2'";

                string sMarkForDouble = "\"";
                // The whole -compose value is wrapped in one pair of double quotes, and each field
                // inside it is wrapped in single quotes. Empty fields are still passed, for
                // example cc='' when CC is empty.
                strArgs += " -compose " + sMarkForDouble + "to='" + EscapeArgumentValue(To) + "',cc='" + EscapeArgumentValue(CC) + "',bcc='" + EscapeArgumentValue(BCC) +
                          "',subject='" + EscapeArgumentValue(Subject) + "'," + sFormat + ",body='" + EscapeArgumentValue(Body) +
                          "',attachment='" + EscapeArgumentValue(attachments) + "'" + sMarkForDouble;

                // bei den Attachments kann auch noch "file:///" verwendet werden, bei Bedarf...

                // Process-Objekt einrichten
                using (Process Process_Thunderbird = new Process())
                {
                    Process_Thunderbird.StartInfo.FileName = exeName;
                    Process_Thunderbird.StartInfo.Arguments = strArgs;
                    // UseShellExecute is false, so the executable is started directly with the
                    // built argument string.
                    Process_Thunderbird.StartInfo.UseShellExecute = false;
                    // Prozess starten
                    Process_Thunderbird.Start();
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept when the exception is thrown again. The original
                // exception type and stack trace are lost.
                throw new Exception(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Doubles each run of backslashes that comes before a double quote and escapes the quote
        /// itself, so a value cannot end the quoted -compose argument early. For example a\"b
        /// becomes a\\\"b. A single quote before a comma would end the field early, so it
        /// becomes the typographic apostrophe (\u2019). Null and empty values are returned unchanged.
        /// </summary>
        private static string EscapeArgumentValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return Regex.Replace(value, @"(\\*)""", "$1$1\\\"").Replace("',", "\u2019,");
        }
    }
}
