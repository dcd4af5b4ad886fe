namespace ZallaFen
{
    public partial class ExHandler
    {
        /// <summary>
        /// How a caught exception is handled. The value is a set of flags that ExHandler reads:
        /// Show (message box), Log (log file), Throw (raised again to the caller); no flag ignores it.
        /// Each member's flags do what its call sites need (rethrow, log, show, ignore); a member that
        /// stands as its own case label beside another of the same meaning is told apart by a bit
        /// above 0x1000.
        /// </summary>
        public enum enuExHandling
        {
            IgnoreException = 0,
            ThrowException = 2,
            ShowErrorMessage = 4,
            LogException = 8,
            ExInternal = 0x400,
            ShowAndThrow = ShowErrorMessage | ThrowException,
            ShowAndLog = ShowErrorMessage | LogException,
            ShowWhenOK = ShowErrorMessage | 0x1000,
        }

        /// <summary>How much of an exception a message shows.</summary>
        public enum enuMessageLevel
        {
            Simple = 0,
            Advanced = 1,
        }

        /// <summary>
        /// The numbered messages of ThrowException and DlgQuestion; the value is the message number
        /// and ExHandler.MessageText holds the text. Each member has the number of the message it
        /// names (RecordNotFound = 101 …); messages without a number of their own count from 200.
        /// </summary>
        public enum enuMsgNoPs
        {
            MsgUserDefined = 0,
            AssemblyCannotContainItself = 20,
            RecordNotFound = 101,
            RecordAlreadyExists = 102,
            KeyNoChange = 103,
            NoMoreRecords = 104,
            NoRecordDisplayed = 105,
            CantDeleteItem = 106,
            DocumentMustBePrintedFirst = 200,
            DocumentPrintedCannotProcessFurther = 201,
            PermissionDenied = 202,
            AskReconnectToDatabase = 203,
        }
    }
}
