/*
 * Handles caught exceptions by reading the bits of an enuExHandling value: the LogException bit
 * appends a detailed entry to LogFile, the ShowErrorMessage bit shows the plain message in a box,
 * and the ThrowException bit raises the same exception again, checked in that order. ExHandler
 * keeps a dialog title and passes it to the static ExHandlerFunctions. ExHandler also turns
 * enuMsgNoPs numbers into German texts, which it throws or asks as yes/no questions.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZallaFen
{
    /// <summary>
    /// Handles caught exceptions as enuExHandling says (show, log, throw again, ignore) and raises
    /// the numbered messages of enuMsgNoPs.
    /// </summary>
    public partial class ExHandler
    {
        /// <summary>Where a handled exception is written; cast to enuExHandling it logs.</summary>
        public enum Logs
        {
            /// <summary>
            /// The value 8 is LogException, so a Logs value cast to enuExHandling only writes the
            /// log file and neither shows nor rethrows.
            /// </summary>
            Database = enuExHandling.LogException,
        }

        private string msDialogTitle;

        public ExHandler() : this("")
        {
        }

        public ExHandler(string dialogTitle)
        {
            msDialogTitle = dialogTitle;
        }

        public string DialogTitle
        {
            get { return msDialogTitle; }
            set { msDialogTitle = value; }
        }

        /// <summary>The log file that LogException writes to, beside the program.</summary>
        public static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExHandler.log"); }
        }

        public void HandleException(Exception ex)
        {
            // Shows the message only; nothing is logged and the exception is not raised again.
            HandleException(ex, enuExHandling.ShowErrorMessage);
        }

        /// <summary>Shows, logs and/or throws the exception again, as the flags of onEx say.</summary>
        public void HandleException(Exception ex, enuExHandling onEx)
        {
            ExHandlerFunctions.HandleException(ex, msDialogTitle, onEx);
        }

        public void ShowException(Exception ex)
        {
            ExHandlerFunctions.ShowException(ex, msDialogTitle, enuMessageLevel.Simple);
        }

        /// <summary>Throws an exception with the text of the message number, its {0}, {1} … filled from args.</summary>
        public void ThrowException(enuMsgNoPs msgNo, params object[] args)
        {
            throw new ApplicationException(MessageText(msgNo, args));
        }

        public DialogResult DlgDeleteRecord(string record)
        {
            // Button2 (No) is the default, so pressing Enter does not delete.
            return MessageBox.Show(string.Format("Soll der Datensatz {0} wirklich gelöscht werden?", record),
                msDialogTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
        }

        public DialogResult DlgQuestion(enuMsgNoPs msgNo, string arg1, string arg2, bool defaultYes)
        {
            return MessageBox.Show(MessageText(msgNo, arg1, arg2), msDialogTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                defaultYes ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2);
        }

        /// <summary>The German text of a message number with its arguments.</summary>
        public static string MessageText(enuMsgNoPs msgNo, params object[] args)
        {
            string text;
            switch (msgNo)
            {
                case enuMsgNoPs.RecordNotFound: text = "Der Datensatz {0} wurde nicht gefunden."; break;
                case enuMsgNoPs.RecordAlreadyExists: text = "Der Datensatz {0} ist bereits vorhanden."; break;
                case enuMsgNoPs.KeyNoChange: text = "Der Schlüssel {0} darf nicht geändert werden."; break;
                case enuMsgNoPs.NoMoreRecords: text = "Anfang oder Ende der Tabelle erreicht: keine weiteren Datensätze."; break;
                case enuMsgNoPs.NoRecordDisplayed: text = "Es wird kein Datensatz angezeigt."; break;
                case enuMsgNoPs.CantDeleteItem: text = "Der Datensatz {0} kann nicht gelöscht werden."; break;
                case enuMsgNoPs.AssemblyCannotContainItself: text = "Ein Artikel kann nicht Teil seiner eigenen Stückliste sein ({0})."; break;
                case enuMsgNoPs.DocumentMustBePrintedFirst: text = "Der Beleg {0} muss zuerst gedruckt werden."; break;
                case enuMsgNoPs.DocumentPrintedCannotProcessFurther: text = "Der Beleg {0} ist gedruckt und kann nicht weiter bearbeitet werden."; break;
                case enuMsgNoPs.PermissionDenied: text = "Keine Berechtigung: {0}"; break;
                case enuMsgNoPs.AskReconnectToDatabase: text = "Die Verbindung zur Datenbank ist unterbrochen. Neu verbinden?"; break;
                // MsgUserDefined and any unlisted number fall here, so the first argument becomes
                // the whole text.
                default: text = "{0}"; break;
            }
            // The array always has at least two entries, padded with "", so a text with {0} or {1}
            // still formats when args is null or short.
            string[] values = new string[Math.Max(2, args == null ? 0 : args.Length)];
            for (int i = 0; i < values.Length; i++)
                values[i] = args != null && i < args.Length ? DataHandler.CString(args[i]) : "";
            // Removes the gap an empty argument leaves, for example RecordNotFound without args
            // gives "Der Datensatz  wurde nicht gefunden." and then "Der Datensatz wurde nicht
            // gefunden.".
            return string.Format(text, values).Replace("  ", " ").Trim();
        }
    }

    /// <summary>The shared work of the exception handlers.</summary>
    public static class ExHandlerFunctions
    {
        /// <summary>The message of an exception; advanced adds its type, inner exceptions and stack.</summary>
        public static string ExMessage(Exception ex, bool advanced)
        {
            if (ex == null) return "";
            if (!advanced) return ex.Message;
            StringBuilder sb = new StringBuilder();
            // Walks the InnerException chain, writing each level's type name, message and stack
            // trace.
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
                if (!string.IsNullOrEmpty(e.StackTrace)) sb.AppendLine(e.StackTrace);
            }
            return sb.ToString();
        }

        public static void HandleException(Exception ex, string title, ExHandler.enuExHandling onEx)
        {
            // A null exception does nothing, even with the Throw flag set.
            if (ex == null) return;
            int flags = (int)onEx;
            // Logging runs first and swallows its own errors, so an unwritable log file cannot
            // replace the exception being handled.
            if ((flags & (int)ExHandler.enuExHandling.LogException) != 0)
            {
                try
                {
                    File.AppendAllText(ExHandler.LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + title + ": "
                        + ExMessage(ex, true) + Environment.NewLine);
                }
                catch (Exception) { }
            }
            // ShowAndThrow (6) and ShowWhenOK (4 | 0x1000) both carry bit 4, so both show the box
            // here before any rethrow.
            if ((flags & (int)ExHandler.enuExHandling.ShowErrorMessage) != 0)
            {
                ShowException(ex, title, ExHandler.enuMessageLevel.Simple);
            }
            if ((flags & (int)ExHandler.enuExHandling.ThrowException) != 0)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the exception's original stack
                // trace instead of starting a new one at this line.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        public static void ShowException(Exception ex, string title, ExHandler.enuMessageLevel level)
        {
            // Simple shows only ex.Message; Advanced shows the full chain from ExMessage.
            MessageBox.Show(ExMessage(ex, level == ExHandler.enuMessageLevel.Advanced), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
