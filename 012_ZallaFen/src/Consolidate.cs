/*
 * Drives an external desktop program by finding its executable and launching it with a command
 * file. ConsolidatePath tries user registry values, a machine registry entry and three fixed
 * install folders, in that order, and ConsolidateExePath turns the result into an executable path.
 * Each public action (mail, call, address, task, appointment) builds an XML document as a string,
 * writes it with WriteFile to a file in the application's startup folder, and starts the
 * executable with a short XML argument that names that file. The SendMail overloads all end in the
 * overload that takes a string array.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;
using static ZallaFen.RoutinesWin32;


namespace ZallaFen {
    /// <summary>
    /// Helper-Klasse f. Consolidate
    /// </summary>
    public class Consolidate {
        /// <summary>
        /// Pfad zu Consolidate ermitteln
        /// </summary>
        /// <returns>Pfad zu Consolidate.EXE</returns>
        public static string ConsolidatePath() {
            // 1. SUCHE USER GLOBALE EINTRÄGE
            string sKey = "Environment";
            // First probe: a value under the current user's Environment key. It is accepted only
            // if it is non-empty and names an existing file.
            string sExe = RoutinesWin32.Registry.GetValueFromRegistry(Microsoft.Win32.Registry.CurrentUser, sKey, "csProgram");
            if (!string.IsNullOrEmpty(sExe) && File.Exists(sExe)) {
                return sExe;
            }
            
            // 2. SUCHE USER LOKALE PFADE
            sKey = @"Software\VB and VBA Program Settings\Consolidate\Startup";
            // Second probe, with the same rule as the first. File.Exists returns false for a
            // directory, so a value that names a folder is skipped here.
            sExe = RoutinesWin32.Registry.GetValueFromRegistry(Microsoft.Win32.Registry.CurrentUser, sKey, "csDir");
            if (!string.IsNullOrEmpty(sExe) && File.Exists(sExe)) {
                return sExe;
            }

            // 3. SUCHE SYTEM-EINTRAG IN REGISTRY
            sExe = RoutinesWin32.Registry.GetValueFromRegistry("BRINENOR Win", "ConsolidatePath");
            // Unlike the two user probes, this machine entry is returned as soon as it is
            // non-empty, with no existence check. ConsolidateExePath then decides whether the
            // executable name must be appended.
            if (!string.IsNullOrEmpty(sExe)) { return sExe; }

            // 4. SUCHE ÜBLICHE STANDARD-PFADE
            // C:\Program Files(x86)
            sExe = @"C:\Program Files (x86)\Consolidate\C5.exe";
            // The fixed install folders are tried in this order. Each is accepted only if the file
            // exists, and the first hit wins.
            if (File.Exists(sExe)) {
                return sExe;
            }

            // C:\Program Files
            sExe = @"C:\Program Files\Consolidate\C5.exe";
            if (File.Exists(sExe)) {
                return sExe;
            }

            // C:\...\Consolidate\
            sExe = @"C:\Consolidate\C5.exe";
            if (File.Exists(sExe)) {
                return sExe;
            }
            // An empty string means no probe succeeded. Callers test with string.IsNullOrEmpty,
            // not for null.
            return "";
        }

        /// <summary>
        /// Konsorlidate Executeable zurückgeben
        /// </summary>
        /// <returns></returns>
        public static string ConsolidateExePath() {
            // Turns the probe result into an executable path. A probe that returns a full
            // executable path is returned unchanged. A probe that returns a folder gets the
            // executable name appended after Routines.AddSlashToPath has processed it.
            string sPath = ConsolidatePath();
            // An empty result is passed straight through, so every action can test for a missing
            // executable with one check.
            if (string.IsNullOrEmpty(sPath)) {
                return "";
            }

            // wenn bereits als Executeable hinterlegt
            if (sPath.EndsWith(@"C5.exe")) {
                // The suffix test uses the default String.EndsWith, which is case-sensitive. Only
                // the exact casing counts as already ending in the executable name; any other
                // casing gets the name appended.
                return sPath;
            }

            // ansonsten anhängen
            return Routines.AddSlashToPath(sPath, true) + @"C5.exe";
        }

        #region Consolidate-Funktionen
        /// <summary>
        /// E-Mail versenden - ohne benennung, aber mit öffnen des Aktivitäten-Dialoges
        /// </summary>
        /// <param name="To">E-Mail Empfänger</param>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        public static void SendMail(string To, string Subject, string Body) {
            // Shortest form, with empty CC and BCC. Through the five-argument overload this ends
            // with OpenWindow true and SendAsMail false, so the activity is opened for the user
            // but not sent.
            SendMail(To, "", "", Subject, Body);
        }

        /// <summary>
        /// E-Mail versenden - ohne Benennung
        /// </summary>
        /// <param name="To">E-Mail Empfänger</param>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        /// <param name="OpenWindow">Aktivitätenfenster mit öffnen (Ja/Nein)</param>
        /// <param name="SendAsMail">E-Mail versenden (bei Nein nur ablegen)</param>
        public static void SendMail(string To, string Subject, string Body, bool OpenWindow, bool SendAsMail) {
            // The cast to List<string> selects the list overload. A bare null would match both the
            // list and the array overloads, and the call would not compile.
            SendMail(To, "", "", Subject, Body, (List<string>)null, OpenWindow, SendAsMail);
        }

        /// <summary>
        /// E-Mail versenden - ohne benennung, aber mit öffnen des Aktivitäten-Dialoges
        /// </summary>
        /// <param name="To">E-Mail Empfänger</param>
        /// <param name="CC">CC-Empfänger</param>
        /// <param name="BCC">BCC-Empfänger</param>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        public static void SendMail(string To, string CC, string BCC, string Subject, string Body) {
            // Sets the defaults the shorter overloads rely on: no attachments, OpenWindow true,
            // SendAsMail false.
            SendMail(To, CC, BCC, Subject, Body, (List<string>)null, true, false);
        }

        /// <summary>
        /// E-Mail versenden - ohne benennung, aber mit öffnen des Aktivitäten-Dialoges
        /// </summary>
        /// <param name="To">E-Mail Empfänger</param>
        /// <param name="CC">CC-Empfänger</param>
        /// <param name="BCC">BCC-Empfänger</param>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        /// <param name="Attachments">Dateianhänge</param>
        public static void SendMail(string To, string CC, string BCC, string Subject, string Body, string[] Attachments) {
            // Array attachments go straight to the final overload, with the same window and send
            // defaults as the five-argument form.
            SendMail(To, CC, BCC, Subject, Body, Attachments, true, false);
        }

        /// <summary>
        /// E-Mail versenden - ohne benennung, aber mit öffnen des Aktivitäten-Dialoges
        /// </summary>
        /// <param name="To">E-Mail Empfänger</param>
        /// <param name="CC">CC-Empfänger</param>
        /// <param name="BCC">BCC-Empfänger</param>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        /// <param name="Attachments">Dateianhänge</param>
        /// <param name="OpenWindow">Aktivitätenfenster mit öffnen (Ja/Nein)</param>
        /// <param name="SendAsMail">E-Mail versenden (bei Nein nur ablegen)</param>
        public static void SendMail(string To, string CC, string BCC, string Subject, string Body, List<string> Attachments, bool OpenWindow, bool SendAsMail) {
            string[] aryAttachments = null;
            // A null or empty list leaves aryAttachments null. The final overload treats null as
            // no attachments and writes no param4 element.
            if (Attachments != null && Attachments.Count > 0) {
                aryAttachments = new string[Attachments.Count];
                for (int i = 0; i < Attachments.Count; i++) {
                    // Entries are copied by index, so the attachment order in the joined param4
                    // value matches the caller's list.
                    aryAttachments.SetValue(Attachments[i], i);
                }
            }
            SendMail(To, CC, BCC, Subject, Body, aryAttachments, OpenWindow, SendAsMail);
        }

        /// <summary>
        /// E-Mail versenden - ohne benennung, aber mit öffnen des Aktivitäten-Dialoges
        /// </summary>
        /// <param name="To">E-Mail Empfänger</param>
        /// <param name="CC">CC-Empfänger</param>
        /// <param name="BCC">BCC-Empfänger</param>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        /// <param name="Attachments">Dateianhänge</param>
        /// <param name="OpenWindow">Aktivitätenfenster mit öffnen (Ja/Nein)</param>
        /// <param name="SendAsMail">E-Mail versenden (bei Nein nur ablegen)</param>
        public static void SendMail(string To, string CC, string BCC, string Subject, string Body, string[] Attachments, bool OpenWindow, bool SendAsMail) {
            // Every failure, including a missing executable path, is caught below and rethrown as
            // a plain Exception that carries only the original message.
            try {
                // Pfad zu Consolidate ermitteln
                string sCon = ConsolidateExePath();
                // Stops before any file is deleted or written when no executable could be found.
                if (string.IsNullOrEmpty(sCon)) { throw new Exception("Der Pfad zu Consolidate konnte nicht ermittelt werden !"); }

                // The command file is written to the application's startup folder. WriteFile
                // throws if that folder cannot be written to, and the action then fails.
                string sPath = Routines.AddSlashToPath(Application.StartupPath, true);

                // Every action in this class uses this same file name. A call made before the
                // started program has read the previous file replaces that file.
                string sFile = sPath + "ConsolidateFile.xml";
                // The program receives only this short XML argument. It names the command file,
                // and the file's contents carry the actual request.
                string sParam = "<xml><cmd>filecommand</cmd><param1>" + sFile + "</param1></xml>";

                string sContent = "";

                // WriteFile appends. Without this delete, a file left over from an earlier call
                // would get the new XML document appended after the old one.
                if (File.Exists(sFile)) {
                    File.Delete(sFile);
                }

                // The document is built as plain text: a cmd element that selects the action, then
                // numbered param elements holding the values, each followed by a newline.
                sContent = "<xml>"+Environment.NewLine+"<cmd>newakt</cmd>" + Environment.NewLine;
                sContent += "<param1>" + Subject + "</param1>" + Environment.NewLine;
                // SendAsMail changes only param2. When true, param2 gets the same code as param3;
                // when false, it stays empty, which the parameter documentation describes as
                // filing the activity without sending it.
                if (SendAsMail) {
                    sContent += "<param2>12</param2>" + Environment.NewLine;
                } else {
                    sContent += "<param2></param2>" + Environment.NewLine;
                }

                sContent += "<param3>12</param3>" + Environment.NewLine; //E-Mail

                // Anlagen
                if (Attachments != null) {
                    // Attachments are joined with semicolons, with no leading or trailing
                    // separator. For example, {"a.pdf", "b.txt"} becomes "a.pdf;b.txt". An empty
                    // array writes no param4 element.
                    if (Attachments.Length > 0) {
                        string sFiles = "";
                        for (int i = 0; i < Attachments.Length; i++) {
                            if (sFiles != "") { sFiles += ";"; }
                            sFiles += Attachments[i];
                        }
                        sContent += "<param4>" + sFiles + "</param4>" + Environment.NewLine; // Dateien
                    }
                }
                // To, CC and BCC are each written as one string. Several recipients must already
                // be combined in the single string the caller passes.
                sContent += "<param5>" + To + "</param5>" + Environment.NewLine; // E-Mail Empfänger

                // E-Mail Body-Text (ggf. als HTML-Datei)
                if (Routines.IsHtmlMail(Body)) {
                    // HTML bodies are not placed inline. After Routines.RemoveHeadTagFromHtml they
                    // are written to Body.htm next to the command file, and param11 holds a file
                    // element that points there.
                    string sFileHtml = sPath + "Body.htm";
                    // Deleted first for the same reason as the command file: WriteFile appends.
                    if (File.Exists(sFileHtml)) { File.Delete(sFileHtml); }

                    WriteFile(Routines.RemoveHeadTagFromHtml(Body), sFileHtml);
                    sContent += "<param11><file>" + sFileHtml + "</file></param11>" + Environment.NewLine;
                } else {
                    // A body that Routines.IsHtmlMail does not report as HTML goes inline as the
                    // text of param11.
                    sContent += "<param11>" + Body + "</param11>" + Environment.NewLine; // Memo-Body
                }

                if (OpenWindow) {
                    sContent += "<param16>0</param16>" + Environment.NewLine; // Window anzeigen (0 = Ja)
                } else {
                    sContent += "<param16>1</param16>" + Environment.NewLine; // Window anzeigen (1 = Nein)
                }

                sContent += "<param28>" + CC + "</param28>" + Environment.NewLine; // E-Mail CC Empfänger
                sContent += "<param29>" + BCC + "</param29>" + Environment.NewLine; // E-Mail BCC Empfänger
                sContent += "</xml>";

                // The file must be complete before the process starts, because the program finds
                // its request only through the argument that names this file.
                WriteFile(sContent, sFile); // Content auf die Platte

                // Prozess ausführen
                using (var Proz = new Process()) {
                    // With UseShellExecute false, the executable is started directly, with the XML
                    // string as its command-line arguments.
                    Proz.StartInfo.FileName = sCon;
                    Proz.StartInfo.Arguments = sParam;
                    Proz.StartInfo.UseShellExecute = false;
                    // Start does not wait for the program to finish. Disposing the Process object
                    // at the end of the using block releases only the local handle; the started
                    // program keeps running.
                    Proz.Start();
                }
            } catch (Exception Exp) {
                // The new Exception keeps the message but not the original exception type or stack
                // trace, so callers can only catch Exception here.
                throw new Exception(Exp.Message);
            }
        }

        /// <summary>
        /// Telefoieren
        /// </summary>
        /// <param name="TelephoneNumber">Telefonnummer</param>
        public static void MakeCall(string TelephoneNumber) {
            // Same sequence as SendMail: find the executable, write a command file, then start the
            // program with the argument that names the file.
            try {
                // Pfad zu Consolidate ermitteln
                string sCon = ConsolidateExePath();
                if (string.IsNullOrEmpty(sCon)) { throw new Exception("Der Pfad zu Consolidate konnte nicht ermittelt werden !"); }

                string sPath = Routines.AddSlashToPath(Application.StartupPath, true);

                string sFile = sPath + "ConsolidateFile.xml";
                string sParam = "<xml><cmd>filecommand</cmd><param1>" + sFile + "</param1></xml>";

                string sContent = "";

                if (File.Exists(sFile)) {
                    File.Delete(sFile);
                }

                // The pmcall command carries only one value, param3. It has no window, attachment
                // or body fields.
                sContent = "<xml>" + Environment.NewLine + "<cmd>pmcall</cmd>" + Environment.NewLine;

                // The number is written exactly as the caller passed it, with no formatting
                // applied.
                sContent += "<param3>" + TelephoneNumber + "</param3>" + Environment.NewLine; // Telefonnummer
                sContent += "</xml>";
                WriteFile(sContent, sFile); // Content auf die Platte

                // Prozess ausführen
                using (var Proz = new Process()) {
                    Proz.StartInfo.FileName = sCon;
                    Proz.StartInfo.Arguments = sParam;
                    Proz.StartInfo.UseShellExecute = false;
                    Proz.Start();
                }

            } catch (Exception Exp) {
                throw new Exception(Exp.Message);
            }
        }

        /// <summary>
        /// Neue Adresse anlegen
        /// </summary>
        /// <param name="CompanyName">Firmenname</param>
        /// <param name="Street">Straße</param>
        /// <param name="Zip">PLZ</param>
        /// <param name="City">Ort</param>
        /// <param name="Country">Länderkennzeichen</param>
        /// <param name="AreaCode">Vorwahl</param>
        /// <param name="Telephone">Telefon</param>
        /// <param name="Email">E-Mail</param>
        /// <param name="Homepage">Homepage</param>
        public static void NewAdress(string CompanyName, string Street, string Zip, string City, string Country, string AreaCode, string Telephone, string Email, string Homepage) {
            // Same file-and-process sequence, using the newaddr command with nine fields.
            try {
                // Pfad zu Consolidate ermitteln
                string sCon = ConsolidateExePath();
                if (string.IsNullOrEmpty(sCon)) { throw new Exception("Der Pfad zu Consolidate konnte nicht ermittelt werden !"); }

                string sPath = Routines.AddSlashToPath(Application.StartupPath, true);

                string sFile = sPath + "ConsolidateFile.xml";
                string sParam = "<xml><cmd>filecommand</cmd><param1>" + sFile + "</param1></xml>";

                string sContent = "";

                if (File.Exists(sFile)) {
                    File.Delete(sFile);
                }

                sContent = "<xml>" + Environment.NewLine + "<cmd>newaddr</cmd>" + Environment.NewLine;
                sContent += "<param1>" + CompanyName + "</param1>" + Environment.NewLine; // Firmenname
                sContent += "<param2>" + Street + "</param2>" + Environment.NewLine; // Straße
                // City goes to param3 and Zip to param4, which is the reverse of the method's
                // parameter order. Keep this mapping if the signature changes.
                sContent += "<param3>" + City + "</param3>" + Environment.NewLine; // Ort
                sContent += "<param4>" + Zip + "</param4>" + Environment.NewLine; // PLZ
                sContent += "<param5>" + Country + "</param5>" + Environment.NewLine; // Länderkennzeichen
                sContent += "<param6>" + AreaCode + "</param6>" + Environment.NewLine; // Vorwahl
                sContent += "<param7>" + Telephone + "</param7>" + Environment.NewLine; // Telefon
                sContent += "<param8>" + Email + "</param8>" + Environment.NewLine; // E-Mail
                sContent += "<param9>" + Homepage + "</param9>" + Environment.NewLine; // Homepage
                sContent += "</xml>";

                WriteFile(sContent, sFile); // Content auf die Platte

                // Prozess ausführen
                using (var Proz = new Process()) {
                    Proz.StartInfo.FileName = sCon;
                    Proz.StartInfo.Arguments = sParam;
                    Proz.StartInfo.UseShellExecute = false;
                    Proz.Start();
                }

            } catch (Exception Exp) {
                throw new Exception(Exp.Message);
            }
        }

        /// <summary>
        /// Neue Aufgabe anlegen
        /// </summary>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        /// <param name="Attachments">Anhänge</param>
        /// <param name="OpenWindow">Aktivitätenfenster mit öffnen (Ja/Nein)</param>
        public static void CreateTask(string Subject, string Body, string[] Attachments, bool OpenWindow) {
            // Creates a task with the same newakt command as SendMail. Compared with SendMail,
            // param2 is always empty, param3 holds the task code, and there are no recipient, CC
            // or BCC fields.
            try {
                // Pfad zu Consolidate ermitteln
                string sCon = ConsolidateExePath();
                if (string.IsNullOrEmpty(sCon)) { throw new Exception("Der Pfad zu Consolidate konnte nicht ermittelt werden !"); }
                string sPath = Routines.AddSlashToPath(Application.StartupPath, true);

                string sFile = sPath + "ConsolidateFile.xml";
                string sParam = "<xml><cmd>filecommand</cmd><param1>" + sFile + "</param1></xml>";

                string sContent = "";

                if (File.Exists(sFile)) {
                    File.Delete(sFile);
                }

                sContent = "<xml>" + Environment.NewLine + "<cmd>newakt</cmd>" + Environment.NewLine;
                sContent += "<param1>" + Subject + "</param1>" + Environment.NewLine;
                // param2 is always empty here, the same value SendMail writes when SendAsMail is
                // false.
                sContent += "<param2></param2>" + Environment.NewLine;
                sContent += "<param3>21</param3>" + Environment.NewLine; //Aufgabe

                // Anlagen
                if (Attachments != null) {
                    if (Attachments.Length > 0) {
                        string sFiles = "";
                        for (int i = 0; i < Attachments.Length; i++) {
                            if (sFiles != "") { sFiles += ";"; }
                            sFiles += Attachments[i];
                        }
                        sContent += "<param4>" + sFiles + "</param4>" + Environment.NewLine; // Dateien
                    }
                }
                
                // E-Mail Body-Text (ggf. als HTML-Datei)
                if (Routines.IsHtmlMail(Body)) {
                    string sFileHtml = sPath + "Body.htm";
                    if (File.Exists(sFileHtml)) { File.Delete(sFileHtml); }

                    WriteFile(Routines.RemoveHeadTagFromHtml(Body), sFileHtml);
                    // Task bodies use the same Body.htm file as SendMail, so the HTML from an
                    // earlier action is replaced.
                    sContent += "<param11><file>" + sFileHtml + "</file></param11>" + Environment.NewLine;
                } else {
                    sContent += "<param11>" + Body + "</param11>" + Environment.NewLine; // Memo-Body
                }

                if (OpenWindow) {
                    sContent += "<param16>0</param16>" + Environment.NewLine; // Window anzeigen (0 = Ja)
                } else {
                    sContent += "<param16>1</param16>" + Environment.NewLine; // Window anzeigen (1 = Nein)
                }

                sContent += "</xml>";

                WriteFile(sContent, sFile); // Content auf die Platte

                // Prozess ausführen
                using (var Proz = new Process()) {
                    Proz.StartInfo.FileName = sCon;
                    Proz.StartInfo.Arguments = sParam;
                    Proz.StartInfo.UseShellExecute = false;
                    Proz.Start();
                }
            } catch (Exception Exp) {
                throw new Exception(Exp.Message);
            }
        }

        /// <summary>
        /// Neuen Termin anlegen
        /// </summary>
        /// <param name="Subject">Betreff</param>
        /// <param name="Body">Nachricht</param>
        /// <param name="Start">Beginn</param>
        /// <param name="End">Ende</param>
        /// <param name="Attachments">Anhänge</param>
        /// <param name="OpenWindow">Aktivitätenfenster mit öffnen (Ja/Nein)</param>
        public static void CreateAppointment(string Subject, string Body, DateTime Start, DateTime End, string[] Attachments, bool OpenWindow) {
            // Builds the same document as CreateTask, except for the appointment code in param3.
            try {
                // Pfad zu Consolidate ermitteln
                string sCon = ConsolidateExePath();
                if (string.IsNullOrEmpty(sCon)) { throw new Exception("Der Pfad zu Consolidate konnte nicht ermittelt werden !"); }
                string sPath = Routines.AddSlashToPath(Application.StartupPath, true);

                string sFile = sPath + "ConsolidateFile.xml";
                string sParam = "<xml><cmd>filecommand</cmd><param1>" + sFile + "</param1></xml>";

                string sContent = "";

                if (File.Exists(sFile)) {
                    File.Delete(sFile);
                }

                sContent = "<xml>" + Environment.NewLine + "<cmd>newakt</cmd>" + Environment.NewLine;
                sContent += "<param1>" + Subject + "</param1>" + Environment.NewLine;
                sContent += "<param2></param2>" + Environment.NewLine;
                sContent += "<param3>4</param3>" + Environment.NewLine; //Termin

                // Anlagen
                if (Attachments != null) {
                    if (Attachments.Length > 0) {
                        string sFiles = "";
                        for (int i = 0; i < Attachments.Length; i++) {
                            if (sFiles != "") { sFiles += ";"; }
                            sFiles += Attachments[i];
                        }
                        sContent += "<param4>" + sFiles + "</param4>" + Environment.NewLine; // Dateien
                    }
                }

                // E-Mail Body-Text (ggf. als HTML-Datei)
                if (Routines.IsHtmlMail(Body)) {
                    string sFileHtml = sPath + "Body.htm";
                    if (File.Exists(sFileHtml)) { File.Delete(sFileHtml); }

                    WriteFile(Routines.RemoveHeadTagFromHtml(Body), sFileHtml);
                    sContent += "<param11><file>" + sFileHtml + "</file></param11>" + Environment.NewLine;
                } else {
                    sContent += "<param11>" + Body + "</param11>" + Environment.NewLine; // Memo-Body
                }

                if (OpenWindow) {
                    sContent += "<param16>0</param16>" + Environment.NewLine; // Window anzeigen (0 = Ja)
                } else {
                    sContent += "<param16>1</param16>" + Environment.NewLine; // Window anzeigen (1 = Nein)
                }

                sContent += "</xml>";

                WriteFile(sContent, sFile); // Content auf die Platte

                // Prozess ausführen
                using (var Proz = new Process()) {
                    Proz.StartInfo.FileName = sCon;
                    Proz.StartInfo.Arguments = sParam;
                    Proz.StartInfo.UseShellExecute = false;
                    Proz.Start();
                }
            } catch (Exception Exp) {
                throw new Exception(Exp.Message);
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Appends sContent to sPath using Encoding.Default, whose code page depends on the runtime
        /// and system, and creates the file if it is missing. Any failure is rethrown as a plain
        /// Exception, so the method either returns true or throws and never returns false.
        /// </summary>
        private static bool WriteFile(string sContent, string sPath) {
            bool ret = false;
            try {
                StreamWriter Writer = new StreamWriter(sPath, true, Encoding.Default);
                // AutoFlush writes the text out on Write. Dispose then closes the file so that the
                // started program can open it.
                Writer.AutoFlush = true;
                Writer.Write(sContent);
                Writer.Dispose();
                ret = true;
            } catch (Exception Exp) {
                throw new Exception(Exp.Message);
            }
            // Reached only after a successful write, so ret is always true at this point.
            return ret;
        }
        #endregion
    }
}
