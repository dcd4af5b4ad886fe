using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ZallaFen
{
    /// <summary>
    /// Helper Class to parse Tomra ler-Data to get deposit data.
    /// </summary>
    public class TomraFile
    {
        #region Private Variables

        /// <summary>
        /// _header stays null when the file has no line starting with "01#"; callers have to check
        /// it before use.
        /// </summary>
        TomraHeader _header;
        string _filePath = "";
        string _fileContent = "";
        /// <summary>
        /// UTF-8 unless the caller passes another encoding.
        /// </summary>
        Encoding _encoding = Encoding.UTF8;
        List<Exception> lstErrors = new List<Exception>();
        List<TomraLine> lstLines = new List<TomraLine>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a helper class for a Tomra data file
        /// </summary>
        /// <param name="sFilePath">Path of file</param>
        public TomraFile(string sFilePath)
        {
            // Reading and parsing happen in the constructor; failures only leave entries in
            // ErrorList, never an exception.
            _filePath = sFilePath;
            
            // init file
            this.InitFile();
        }

        /// <summary>
        /// Initialises a helper class for a Tomra data file
        /// </summary>
        /// <param name="sFilePath">Path of file</param>
        /// <param name="encoding">text encoding</param>
        public TomraFile(string sFilePath, Encoding encoding)
        {
            _filePath = sFilePath;
            _encoding = encoding;
            // init file
            this.InitFile();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the file header data
        /// </summary>
        public TomraHeader Header
        {
            get { return _header; }
        }

        /// <summary>
        /// Gets the file lines
        /// </summary>
        public List<TomraLine> Lines
        {
            get { return lstLines; }
        }

        /// <summary>
        /// Gets a list with all errors 
        /// </summary>
        public List<Exception> ErrorList
        {
            get { return lstErrors; }
        }

        /// <summary>
        /// Gets the error which occured as the last one
        /// </summary>
        public Exception LastError
        {
            get
            {
                if (lstErrors.Count > 0)
                {
                    return lstErrors[lstErrors.Count - 1];
                }

                return null;
            }
        }


        #endregion

        #region Private
        /// <summary>
        /// Reads and parses the file
        /// </summary>
        private void InitFile()
        {
            // read file
            this.ReadFileContent();

            // parse content
            this.ParseFileContent();
        }

        /// <summary>
        /// Reads the file content
        /// </summary>
        /// <returns>Returns value - true = success</returns>
        private bool ReadFileContent()
        {
            bool bRes = false;

            try
            {
                if (File.Exists(_filePath))
                {
                    // The whole file is held in memory as one string before it is split into
                    // lines.
                    _fileContent = File.ReadAllText(_filePath, _encoding);
                    bRes = true;
                }
            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }

            // The result is ignored by InitFile; a missing file simply leaves the content empty
            // and no lines are parsed.
            return bRes;
        }

        /// <summary>
        /// Parses the file content
        /// </summary>
        /// <returns>Returns value - true = success</returns>
        private bool ParseFileContent()
        {
            bool bRes = false;

            try
            {
                if (!string.IsNullOrEmpty(_fileContent))
                {
                    // Splitting on both CR and LF turns "\r\n" into an empty item between the two
                    // characters; the empty check below skips those items.
                    string[] lstLines = _fileContent.Split(new char[] { '\r', '\n' });
                    for (int i = 0; i < lstLines.Length; i++)
                    {
                        // no line should be empty
                        if (!string.IsNullOrEmpty(lstLines[i]))
                        {
                            // first line is document header
                            if (lstLines[i].StartsWith("01#"))
                            {
                                // Any line starting with "01#" counts as the header, wherever it
                                // appears; a later one replaces an earlier one.
                                _header = new TomraHeader(lstLines[i]);
                            }
                            // all other lines are articles
                            else
                            {
                                // Every other non-empty line becomes a TomraLine, even a malformed
                                // one, whose fields then stay empty.
                                TomraLine tl = new TomraLine(lstLines[i]);
                                this.lstLines.Add(tl);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lstErrors.Add(ex);
            }

            // Always false, since bRes is never set; callers cannot use the result to tell
            // success.
            return bRes;
        }
        #endregion
    }

    /// <summary>
    /// Helper Class to parse header data of Tomra ler-Files to get deposit data.
    /// </summary>
    public class TomraHeader
    {

        #region Private Variables

        string _line = "";
        string _SetupID = "";
        string _ReferenceId = "";
        string _DepositValue = "";
        string _TimeOfCreation = "";
        string _PositionCount = "";

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a helper class for a Tomra header
        /// </summary>
        /// <param name="sLine">String to be parsed</param>
        public TomraHeader(string sLine)
        {
            _line = sLine;

            this.ParseLineContent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the SetupID of Barcode
        /// </summary>
        public string SetupId
        {
            get { return _SetupID; }
        }

        /// <summary>
        /// Gets the ReferenceId of Barcode
        /// </summary>
        public string ReferenceId
        {
            get { return _ReferenceId; }
        }

        /// <summary>
        /// Gets the calculated deposit value of Barcode in Euro
        /// </summary>
        public double DepositValue
        {
            get
            {
                double dRes = 0;

                if (DataHandler.CInt(_DepositValue) > 0)
                {
                    // The raw value is in cents; for example "1250" becomes 12.50. Values that
                    // convert to 0 or less yield 0.
                    dRes = Math.Round(DataHandler.CDouble(_DepositValue) / 100, 2);
                }

                return dRes;
            }
        }

        /// <summary>
        /// Gets the file creation date.
        /// </summary>
        public DateTime TimeOfCreation
        {
            get
            {
                DateTime dtRes = DateTime.MinValue;

                if (!string.IsNullOrEmpty(_TimeOfCreation))
                {
                    // The format is yyMMddHHmmss with a two-digit year taken as 20yy; for example
                    // "231105143000" becomes 2023-11-05 14:30:00.
                    int year = 2000 + DataHandler.CInt(_TimeOfCreation.Substring(0, 2));
                    int month = DataHandler.CInt(_TimeOfCreation.Substring(2, 2));
                    int day = DataHandler.CInt(_TimeOfCreation.Substring(4, 2));
                    int hour = DataHandler.CInt(_TimeOfCreation.Substring(6, 2));
                    int minute = DataHandler.CInt(_TimeOfCreation.Substring(8, 2));
                    int second = DataHandler.CInt(_TimeOfCreation.Substring(10, 2));

                    // Strings shorter than 12 characters, or values out of range, make this getter
                    // throw, since it has no catch.
                    dtRes = new DateTime(year, month, day, hour, minute, second);
                }

                return dtRes;
            }
        }

        /// <summary>
        /// Gets the number of lines in the file
        /// </summary>
        public int PositionCount
        {
            get { return DataHandler.CInt(_PositionCount); }
        }

        #endregion

        #region Private

        /// <summary>
        /// Parses a line content
        /// </summary>
        /// <returns>Returns value - true = success</returns>
        private bool ParseLineContent()
        {
            bool bRes = false;

            try
            {
                if (!string.IsNullOrEmpty(_line) && _line.StartsWith("01#"))
                {
                    string[] arrPositions = _line.Split('#');

                    // Only an exact six-field layout is taken over; any other field count leaves
                    // every property empty or zero.
                    if (arrPositions.Length == 6)
                    {
                        // {01}#{SetupId}#{ReferenceId}#{DepositValue}#{TimeOfCreation}#{PositionCount}
                        _SetupID = arrPositions[1];
                        _ReferenceId = arrPositions[2];
                        _DepositValue = arrPositions[3];
                        _TimeOfCreation = arrPositions[4];
                        _PositionCount = arrPositions[5];
                    }
                }
            }
            catch (Exception)
            { }

            // The return value is always false and carries no meaning.
            return bRes;
        }
        #endregion

    }

    /// <summary>
    /// Helper Class to parse article lines of Tomra ler-Files to get deposit data.
    /// </summary>
    public class TomraLine
    {
        #region Private Variables
        string _line = "";
        string _articleNumber = "";
        string _depositValueArticle = "";
        string _depositValueTotal = "";
        string _articleCount = "";
        string _valueType = "";
        string _taxGroup = "";
        #endregion

        #region Constructors

        /// <param name="sLine">Line of Tomra data file</param>
        public TomraLine(string sLine)
        {
            _line = sLine;

            this.ParseLineContent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the article number in the line
        /// </summary>
        public string ArticleNumber
        {
            get { return _articleNumber; }
        }

        /// <summary>
        /// Gets the deposit value of one article in Euro
        /// </summary>
        public double DepositValue
        {
            get
            {
                double dRes = 0;

                // The value is in cents, e.g. "25" becomes 0.25 Euro; zero, negative or
                // non-numeric values yield 0.
                if (DataHandler.CInt(_depositValueArticle) > 0)
                {
                    dRes = Math.Round(DataHandler.CDouble(_depositValueArticle) / 100, 2);
                }

                return dRes;
            }
        }

        /// <summary>
        /// Gets the deposit value of the article line in Euro
        /// </summary>
        public double DepositValueTotal
        {
            get
            {
                double dRes = 0;

                if (DataHandler.CInt(_depositValueTotal) > 0)
                {
                    dRes = Math.Round(DataHandler.CDouble(_depositValueTotal) / 100, 2);
                }

                return dRes;
            }
        }

        /// <summary>
        /// Gets the number of articles in the line
        /// </summary>
        public int ArticleCount
        {
            get { return DataHandler.CInt(_articleCount); }
        }

        /// <summary>
        /// Gets the article type
        /// </summary>
        public string ArticleType
        {
            get
            {
                // Any value type other than "m" or "M", including an empty one, is reported as
                // Einweg.
                string sRes = "Einweg";

                if (_valueType.ToLower() == "m")
                {
                    sRes = "Mehrweg";
                }

                return sRes;
            }
        }

        /// <summary>
        /// Gets the type group
        /// </summary>
        public string TypeGroup
        {
            get { return _taxGroup; }
        }

        #endregion

        #region Private
        /// <summary>
        /// Parses a line content of Tomra data file
        /// </summary>
        /// <returns>Returns value - true = success</returns>
        private bool ParseLineContent()
        {
            bool bRes = false;

            try
            {
                if (!string.IsNullOrEmpty(_line))
                {
                    string[] arrPositions = _line.Split('#');

                    // Lines without exactly six '#'-separated fields leave all properties empty or
                    // zero.
                    if (arrPositions.Length == 6)
                    {
                        // {ArticleNumber}#{DepositValueArticle}#{DepositValueTotal}#{ArticleCount}#{ValueType}#{TaxGroup}
                        _articleNumber = arrPositions[0];
                        _depositValueArticle = arrPositions[1];
                        _depositValueTotal = arrPositions[2];
                        _articleCount = arrPositions[3];
                        _valueType = arrPositions[4];
                        _taxGroup = arrPositions[5];
                    }
                }
            }
            catch (Exception)
            { }

            return bRes;
        }
        #endregion

    }
}
