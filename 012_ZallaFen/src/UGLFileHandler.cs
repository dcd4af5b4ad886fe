/*
 * Reads and writes fixed-width UGL order and invoice files, in which every record is one line and
 * its first three characters (KOP, ADR, POA, POZ, POT, END, RGD) select its layout. Reader loads a
 * file, splits it into lines, checks that the first line is a KOP or RGD record and hands the
 * lines to UGLDocument. UGLDocument parses each line into a record object and attaches each
 * surcharge and text record to the position whose GH number it carries. Writer asks a UGLDocument
 * for its text and writes it to a path; each record class builds that text from its fields, using
 * the same column offsets it reads, and pads it to 200 characters. Static helpers shared by the
 * nested classes convert YYYYMMDD dates, implied-decimal numbers and price-unit codes in both
 * directions. UGLPositionenCollection, with its descriptor and converter, lets a property grid
 * list positions as expandable entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.ComponentModel;
using System.Globalization;

namespace ZallaFen
{
    /// <summary>
    /// Container for the static conversion helpers and the nested record, reader and writer
    /// classes; the nested classes call its private static members directly.
    /// </summary>
    public class UGLFileHandler
    {
        #region Enumerations
        /// <summary>
        /// Record types keyed by the three-letter prefix in GetSatzartFromLine. Unbekannt covers
        /// any other prefix and any line of three characters or fewer, and FillProperties skips
        /// such lines.
        /// </summary>
        private enum UGLSatzart
        {
            Kopfsatz = 1,
            Adressangaben = 2,
            Positionsangaben = 3,
            Zuschlagsangaben = 4,
            Textzeilen = 5,
            Endesatz = 6,
            Rechnungsdaten = 7,
            Unbekannt = 8
        }

        /// <summary>
        /// Position kind stored as one character at column 181; ReadPosition maps H, J and U to
        /// these values and GetString writes the same letters back.
        /// </summary>
        public enum UGLPositionstyp
        {
            Normalposition = 1,
            StuecklistenKopfPosition = 2,
            StuecklistenPosition = 3
        }

        /// <summary>
        /// Price flag at column 186, read as a digit and cast straight to this enum. Unbekannt (0)
        /// is written back as a blank, while a digit with no named member still casts and is
        /// written back as its number.
        /// </summary>
        public enum UGLPreisKennzeichen
        {
            ListenpreisAbzRabatte = 1,
            KeineRabatte = 2,
            NurPositionswert = 3,
            Unbekannt = 0,
        }

        /// <summary>
        /// Each member's value equals the one-digit code in the file, so casting to int gives the
        /// code: Per100 is 2.
        /// </summary>
        private enum UGLPreiseinheiten
        {
            Unbekannt = -1,
            Per1 = 0,
            Per10 = 1,
            Per100 = 2,
            Per1000 = 3
        }

        /// <summary>
        /// Maps a unit quantity back to its code enum: 100 gives Per100, whose value 2 is the file
        /// digit. Any other quantity gives Unbekannt, including the 0 that ReadPosition leaves for
        /// an unknown code.
        /// </summary>
        private static UGLPreiseinheiten GetUGLPreiseinheit(int iEinheit)
        {
            UGLPreiseinheiten eEinheit = UGLPreiseinheiten.Unbekannt;
            switch (iEinheit)
            {
                case 1:
                    eEinheit = UGLPreiseinheiten.Per1;
                    break;
                case 10:
                    eEinheit = UGLPreiseinheiten.Per10;
                    break;
                case 100:
                    eEinheit = UGLPreiseinheiten.Per100;
                    break;
                case 1000:
                    eEinheit = UGLPreiseinheiten.Per1000;
                    break;
            }
            return eEinheit;
        }
        #endregion

        #region Public Performance
        /// <summary>
        /// Builds a new table on every access, so callers may change the result without affecting
        /// later reads, and each lookup through GetAnfrageartDescription rebuilds it. ID holds the
        /// two-letter request type read from header column 23, and Description holds its German
        /// text.
        /// </summary>
        public static DataTable UGLAnfragearten
        {
            get
            {
                DataTable table = new DataTable("Anfragearten");
                table.Columns.Add("ID", System.Type.GetType("System.String"));
                table.Columns.Add("Description", System.Type.GetType("System.String"));
                table.Rows.Add(new object[] { "TB", "Abrufauftrag des HW beim GH"});
                table.Rows.Add(new object[] { "AN", "Anfrage des HW beim GH" });
                table.Rows.Add(new object[] { "BE", "Lieferauftrag des HW beim GH" });
                table.Rows.Add(new object[] { "A0", "Abruf des HW beim GH zur Lieferung aus einem Abrufauftrag" });
                table.Rows.Add(new object[] { "A1", "Abruf des HW beim GH zur Lieferung aus einem Angebot" });
                table.Rows.Add(new object[] { "A2", "Erstellen eines Abrufauftrags aus einem Angebot (HW beim GH)" });
                table.Rows.Add(new object[] { "PA", "Preisangebot des GH zum HW" });
                table.Rows.Add(new object[] { "AB", "Auftragsbestätigung des GH zum HW" });
                return table;
            }
        }

        /// <summary>
        /// Looks the description up through DataTable.Select. Single quotes are doubled so the id
        /// cannot break the filter expression, and null is treated as empty. Example: "AN" gives
        /// the second row's text, while an unknown or empty id gives an empty string.
        /// </summary>
        private static string GetAnfrageartDescription(string id)
        {
            string sDescription = "";
            DataRow[] rows = UGLFileHandler.UGLAnfragearten.Select("ID='" + (id ?? "").Replace("'", "''") + "'");
            if (rows.Length > 0)
            {
                sDescription = rows[0]["Description"].ToString();
            }
            return sDescription;
        }

        /// <summary>
        /// The first three characters decide the record type, and a line must be longer than three
        /// characters to be read at all. A bare "END" and the empty strings produced by the line
        /// split therefore come back as Unbekannt.
        /// </summary>
        private static UGLSatzart GetSatzartFromLine(string sLine)
        {
            UGLSatzart eSatzart = UGLSatzart.Unbekannt;

            if (sLine.Length > 3)
            {
                switch (sLine.Substring(0, 3))
                {
                    case "KOP":
                        eSatzart = UGLSatzart.Kopfsatz;
                        break;
                    case "ADR":
                        eSatzart = UGLSatzart.Adressangaben;
                        break;
                    case "POA":
                        eSatzart = UGLSatzart.Positionsangaben;
                        break;
                    case "POZ":
                        eSatzart = UGLSatzart.Zuschlagsangaben;
                        break;
                    case "POT":
                        eSatzart = UGLSatzart.Textzeilen;
                        break;
                    case "END":
                        eSatzart = UGLSatzart.Endesatz;
                        break;
                    case "RGD":
                        eSatzart = UGLSatzart.Rechnungsdaten;
                        break;
                }
            }
            return eSatzart;
        }

        /// <summary>
        /// Parses an eight-character YYYYMMDD field. Any value that is not eight numeric characters
        /// gives DateTime.MinValue. Digits that form no real date, such as month 13, make the
        /// DateTime constructor throw; the exception is caught, so they also give MinValue.
        /// </summary>
        private static DateTime GetUGLDatum(string sValue)
        {
            DateTime dtValue = DateTime.MinValue;

            try
            {
                // Format des Datums ist YYYYMMDD
                if (sValue.Length == 8 && DataHandler.IsNumeric(sValue))
                {
                    dtValue = new DateTime(DataHandler.CInt(sValue.Substring(0, 4)), DataHandler.CInt(sValue.Substring(4, 2)), DataHandler.CInt(sValue.Substring(6, 2)));
                }
            }
            catch (Exception)
            {
            }
            return dtValue;
        }

        /// <summary>
        /// Reverse of the parser. MinValue becomes an eight-character blank field through Fill, and
        /// any other date becomes the year followed by a two-digit month and a two-digit day.
        /// Either way the field keeps its column layout.
        /// </summary>
        private static string GetUGLDatum(DateTime dtValue)
        {
            string content = "";

            if (dtValue == DateTime.MinValue)
            {
                content = StringUtilities.Fill("", 8, ' ');
            }
            else
            {
                content = dtValue.Year.ToString() + dtValue.Month.ToString("00") + dtValue.Day.ToString("00");
            }
            return content;
        }

        /// <summary>
        /// Converts an implied-decimal field by dividing its digits by 10 to the power
        /// iAnzahlKomma. Example: "12345" with 2 places gives 123.45, and "1500" with 3 places, as
        /// used for Menge, gives 1.5. A field that DataHandler.IsNumeric rejects gives 0.
        /// </summary>
        private static double GetUGLWert(string sValue, int iAnzahlKomma)
        {
            double dValue = 0;
            if (DataHandler.IsNumeric(sValue))
            {
                dValue = DataHandler.CDouble(sValue) / Math.Pow(10, iAnzahlKomma);
            }
            return dValue;
        }

        /// <summary>
        /// Reverse of the parser: multiplies by 10, 100 or 1000 and converts through
        /// DataHandler.CInt, so 123.45 with 2 places gives "12345". Only 1 to 3 places are handled,
        /// and any other count returns an empty string. Callers pass the result to
        /// StringUtilities.PadRight with '0' to reach the field width.
        /// </summary>
        private static string GetUGLWert(double dblValue, int iAnzahlKomma)
        {
            string sValue = "";

            switch (iAnzahlKomma)
            {
                case 1:
                    sValue = DataHandler.CInt(dblValue * 10).ToString();
                    break;
                case 2:
                    sValue = DataHandler.CInt(dblValue * 100).ToString();
                    break;
                case 3:
                    sValue = DataHandler.CInt(dblValue * 1000).ToString();
                    break;
            }

            return sValue;
        }

        /// <summary>
        /// Replaces the full Environment.NewLine sequence with one space, so that a value cannot
        /// split a fixed-width record across lines. Null or empty input is returned unchanged. The
        /// free-text property setters route their values through here.
        /// </summary>
        private static string ReplaceSpecialChars(string sValue)
        {
            if (!string.IsNullOrEmpty(sValue))
            {
                return sValue.Replace(Environment.NewLine, " ");
            }
            return sValue;
        }

        /// <summary>
        /// Builds a position number of iAnzahlStellen characters. Dots are removed first. "Alt"
        /// then becomes "00999" plus iLine, a numeric value is multiplied by 1000 ("1.2" becomes
        /// "12" and then "12000"), and any other text becomes "999" plus iLine. The result is
        /// passed to StringUtilities.PadRight with '0'. An empty or null input gives a field of
        /// zeros.
        /// </summary>
        public static string GetUGLPositionsnummer(string sValue, int iAnzahlStellen, int iLine)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return StringUtilities.Fill("", iAnzahlStellen, '0');
            }
            else
            {
                string sPosnr = sValue.Replace(".", "");
                if (sPosnr == "Alt")
                {
                    sPosnr = "00999" + iLine.ToString();
                }
                else if (DataHandler.IsNumeric(sPosnr))
                {
                    sPosnr = (DataHandler.CInt(sPosnr) * 1000).ToString();
                }
                else
                {
                    sPosnr = "999" + iLine.ToString();
                }
                return StringUtilities.PadRight(sPosnr, "0", iAnzahlStellen);
            }
        }
        #endregion

        #region class Reader
        /// <summary>
        /// Loads a UGL file and parses it in the constructor. Lines, Content and Document then
        /// expose the split lines, the raw text and the parsed result, and the file is not read
        /// again.
        /// </summary>
        public class Reader
        {
            protected const string cMsgWrongFileFormat = "Diese Datei entspricht nicht den UGL Spezifikationen !";

            private string sFilePath = "";
            private string sContent = "";
            /// <summary>
            /// Result of splitting Content on each newline character separately, so a CRLF file
            /// yields an empty entry between records. Those entries are classed as Unbekannt and
            /// skipped during parsing.
            /// </summary>
            private string[] sArray;

            private UGLDocument clsDocument;
            #region Public Methods
            #region Public Property Performance

            public string[] Lines
            {
                get { return sArray; }
            }

            public string Content
            {
                get { return sContent; }
            }

            public string FilePath
            {
                get { return sFilePath; }
            }

            public UGLDocument Document
            {
                get { return clsDocument; }
            }

            #endregion

            #region Public Method Performance
            /// <summary>
            /// Throws if the file does not exist, reads it with Encoding.Default and rejects it
            /// unless the first entry is an RGD or KOP record. An empty file splits into one empty
            /// entry and is therefore rejected as a wrong format. Parse errors from UGLDocument
            /// propagate to the caller with the line index added.
            /// </summary>
            public Reader(string sFile)
            {

                #region Do some argument checks
                if (File.Exists(sFile))
                {
                    sFilePath = sFile;
                }
                else
                {
                    throw (new Exception(sFile + Environment.NewLine + "Datei existiert nicht !"));
                }
                #endregion
                ReadFile(Encoding.Default);
                // Only the first entry is checked here; UGLDocument classifies every line again
                // while parsing.
                UGLSatzart eSatz = GetSatzartFromLine(sArray[0]);
                if ((eSatz != UGLSatzart.Rechnungsdaten) && (eSatz != UGLSatzart.Kopfsatz))
                {
                    throw (new Exception(sFile + Environment.NewLine + cMsgWrongFileFormat));    
                }
                clsDocument = new UGLDocument(sArray);
            }

            /// <summary>
            /// Performs the same checks and parsing as the one-argument constructor, but reads the
            /// file with the caller's encoding instead of the system default.
            /// </summary>
            public Reader(string sFile, Encoding encoding)
            {

                #region Do some argument checks
                if (File.Exists(sFile))
                {
                    sFilePath = sFile;
                }
                else
                {
                    throw (new Exception(sFile + Environment.NewLine + "Datei existiert nicht !"));
                }
                #endregion
                ReadFile(encoding);
                UGLSatzart eSatz = GetSatzartFromLine(sArray[0]);
                if ((eSatz != UGLSatzart.Rechnungsdaten) && (eSatz != UGLSatzart.Kopfsatz))
                {
                    throw (new Exception(sFile + Environment.NewLine + cMsgWrongFileFormat));
                }
                clsDocument = new UGLDocument(sArray);
            }

            #endregion
            #endregion

            #region Private Methods
            /// <summary>
            /// Reads the whole file into Content and splits it only after the reader is disposed,
            /// so the file handle is released before parsing starts.
            /// </summary>
            private void ReadFile(Encoding enc)
            {
                using (StreamReader sr = new StreamReader(sFilePath, enc))
                {
                    sContent = sr.ReadToEnd();
                }
                sArray = sContent.Split(Environment.NewLine.ToCharArray());
            }

            private bool CheckCorrectFile(string sFile)
            {
                bool bReturn = false;
                try
                {
                    string sExt = Routines.FileExtension(sFile);
                    if (DataHandler.IsNumeric(sExt))
                    {
                        bReturn = true;
                    }
                }
                catch (Exception)
                {
                }
              return bReturn;
            }
            #endregion
            #region Private Property Performance
            #endregion
        }
        #endregion

        #region class Writer
        /// <summary>
        /// Writes one UGLDocument to mPath. Without a document argument it starts with an empty
        /// UGLDocument, which has no header or end record until the caller sets them through
        /// Document.
        /// </summary>
        public class Writer
        {
            private string mPath = "";
            /// <summary>
            /// Defaults to Encoding.Default, the same encoding that the one-argument Reader
            /// constructor uses.
            /// </summary>
            private Encoding mEncoding = Encoding.Default;
            private UGLDocument clsUGLDocument;

            public Writer(string path)
            {
                mPath = path;
                clsUGLDocument = new UGLDocument();
            }

            public Writer(string path, UGLDocument document)
            {
                mPath = path;
                clsUGLDocument = document;
            }

            public Writer(string path, UGLDocument document, Encoding encoding)
            {
                mPath = path;
                clsUGLDocument = document;
                mEncoding = encoding;
            }

            public UGLDocument Document
            {
                get { return clsUGLDocument; }
                set { clsUGLDocument = value; }
            }

            /// <summary>
            /// Returns true after writing and false when no document is set. Exceptions from
            /// building or writing the text reach the caller. An existing file is replaced, not
            /// extended, because it is deleted first and the writer opens with append set to false.
            /// </summary>
            public bool WriteFile()
            {
                bool bReturn = false;

                try
                {
                    if (clsUGLDocument != null)
	                {
                        // The content is built before the existing file is deleted. If the
                        // document's GetString throws, for example because of a missing header,
                        // the old file stays in place.
                        string sText = clsUGLDocument.GetString();
                        if (File.Exists(mPath))
                        {
                            File.Delete(mPath);
                        }
                        // The text is written as built, so the file ends right after the END
                        // record with no final line break.
                        using (System.IO.StreamWriter sw=new StreamWriter(mPath,false,mEncoding))
                        {
                            sw.AutoFlush = true;
                            sw.Write(sText);
                            sw.Close();
                        }
                        bReturn = true;
                    }
                }
                catch (Exception ex)
                {
		            throw(ex);
                }
                return bReturn;
            }
        }
        #endregion

        #region Containerclasses UGL

            #region class UGLDocument
            /// <summary>
            /// Holds the parsed records of one file. Header, address, end and invoice records are
            /// single objects, so when a file has several of one kind the last one read is kept.
            /// Positions are kept in file order and each carries its own surcharge and text
            /// records. The parsing constructor fills everything at once; the parameterless
            /// constructor is for building a document in code.
            /// </summary>
            [TypeConverter(typeof(ExpandableObjectConverter))]
            public class UGLDocument
            {
                /// <summary>
                /// Lines passed to the parsing constructor; only FillProperties reads them.
                /// </summary>
                string[] sLines;

                UGLKopfdaten clsKopfdaten;
                UGLAdressdaten clsAdresse;
                UGLPositionenCollection lstPositionen;
                /// <summary>
                /// Last surcharge record read. GetString does not write this field; it writes the
                /// copy stored on the matching position.
                /// </summary>
                UGLZuschlagsdaten clsZuschlag;
                UGLEndsatz clsEndsatz;
                /// <summary>
                /// Last text record read. As with clsZuschlag, what gets written is the text stored
                /// on the matching position.
                /// </summary>
                UGLTextPosition clsTexte;
                UGLRechnungsdaten clsRechnung;

                [DisplayName("Kopfdaten")]
                public UGLKopfdaten Kopfdaten
                {
                    get { return clsKopfdaten; }
                    set { clsKopfdaten = value; }
                }

                [DisplayName("zusätzliche Adressdaten")]
                public UGLAdressdaten Adressdaten
                {
                    get { return clsAdresse; }
                    set { clsAdresse = value; }
                }

                [DisplayName("Endsatz")]
                public UGLEndsatz Endsatz
                {
                    get { return clsEndsatz; }
                    set { clsEndsatz = value; }
                }

                /// <summary>
                /// The converter shows a position count in a property grid, and the collection's
                /// own type descriptor lists each position below it.
                /// </summary>
                [DisplayName("Positionen")]
                [TypeConverter(typeof(UGLPositionenCollectionConverter))]
                public UGLPositionenCollection Positionen
                {
                    get { return lstPositionen; }
                    set { lstPositionen = value; }
                }

                [DisplayName("zusätzliche Rechnungsdaten")]
                public UGLRechnungsdaten Rechnungsdaten
                {
                    get { return clsRechnung; }
                    set { clsRechnung = value; }
                }
                
                /// <summary>
                /// The positions collection is created before FillProperties runs, because parsing
                /// adds positions to it.
                /// </summary>
                public UGLDocument(string[] sArray)
                {
                    sLines = sArray;
                    lstPositionen = new UGLPositionenCollection();
                    FillProperties();
                }

                public UGLDocument()
                {
                    lstPositionen = new UGLPositionenCollection();
                }

                /// <summary>
                /// Walks the lines once in file order. Surcharge and text records are matched to an
                /// already parsed position through FindPosition, so they must follow their POA
                /// record. A record whose GH number matches no position is dropped. iLine is the
                /// 1-based index into the split array, and it appears in the error message.
                /// </summary>
                private void FillProperties()
                {
                  int iLine = 0;
		            try
		            {
                    UGLSatzart eSatz;
                    for (int i = 0; i < sLines.Length; i++)
                    {
                        iLine = i + 1;
                        eSatz = GetSatzartFromLine(sLines[i]);
                        switch (eSatz)
                        {
                            case UGLSatzart.Kopfsatz:
                                clsKopfdaten = new UGLKopfdaten(sLines[i]);
                                break;
                            case UGLSatzart.Adressangaben:
                                clsAdresse = new UGLAdressdaten(sLines[i]);
                                break;
                            case UGLSatzart.Positionsangaben:
                                UGLPosition clsPosition = new UGLPosition(sLines[i]);
                                lstPositionen.Add(clsPosition);
                                break;
                            case UGLSatzart.Zuschlagsangaben:
                                clsZuschlag = new UGLZuschlagsdaten(sLines[i]);
                                UGLPosition clsZPosition = FindPosition(clsZuschlag.PositionsnummerGH);
                                if (clsZPosition != null)
                                {
                                    clsZPosition.Zuschlag = clsZuschlag;
                                }
                                break;
                            case UGLSatzart.Textzeilen:
                                clsTexte = new UGLTextPosition(sLines[i]);
                                UGLPosition clsTPosition = FindPosition(clsTexte.PositionsnummerGH);
                                if (clsTPosition != null)
                                {
                                    clsTPosition.AddText(clsTexte);
                                }
                               break;
                            case UGLSatzart.Endesatz:
                                clsEndsatz = new UGLEndsatz(sLines[i]);
                                break;
                            case UGLSatzart.Rechnungsdaten:
                                clsRechnung = new UGLRechnungsdaten(sLines[i]);
                                break;
                            default:
                                break;
                        }
                    }
                    // When invoice data exists, the positions' net values are summed and compared
                    // with the invoice net amount, both rounded to cents. If they differ and the
                    // last position's first description contains "rabatt" in any case, that
                    // position's net value is negated. Example: positions of 100.00 and 10.00
                    // (named Rabatt) against an invoice net of 90.00 sum to 110.00, so the
                    // discount becomes -10.00 and the sum matches. The sum is not compared again
                    // afterwards.
                    if (clsRechnung != null)
                    {
                        double dblRechnungSumme = clsRechnung.RechnungsbetragNetto;
                        double dblPositionSumme = 0;
                        for (int i = 0; i < lstPositionen.Count; i++)
                        {
                            dblPositionSumme = dblPositionSumme + this.lstPositionen[i].PositionswertNetto;
                        }
                        if ((Math.Round(dblRechnungSumme, 2) != Math.Round(dblPositionSumme, 2))
                            && (lstPositionen.Count > 0)
                            && (lstPositionen[lstPositionen.Count - 1].Artikelbezeichnung1.ToLower().Contains("rabatt")))
                        {
                            lstPositionen[lstPositionen.Count - 1].PositionswertNetto = lstPositionen[lstPositionen.Count - 1].PositionswertNetto * -1;
                        }
                    }
		            }
                catch (Exception ex)
                {
		            // Wraps any parse error with the line index so the caller can see where the
		            // file broke; the original exception is kept as the inner exception.
		            Exception exc = new Exception("Fehler beim UGL Import in Zeile " + iLine.ToString() + Environment.NewLine + ex.Message, ex);
                    throw (exc);
                }
            }

                /// <summary>
                /// Linear search by GH position number in which the first match wins, so duplicate
                /// GH numbers send all surcharge and text records to the earliest of those
                /// positions. Returns null when no position matches.
                /// </summary>
                private UGLPosition FindPosition(string sPosNrGH)
                {
                    UGLPosition postion = null;
                    for (int i = 0; i < lstPositionen.Count; i++)
                    {
                        if (lstPositionen[i].PositionsnummerGH == sPosNrGH)
                        {
                            postion = lstPositionen[i];
                            break;
                        }
                    }
                    return postion;
                }

                /// <summary>
                /// Builds the file text in this order: the invoice record if present, the header,
                /// the address if present, every position with Auswahl set (each followed by its
                /// surcharge and text record), then the end record. Kopfdaten and Endsatz must be
                /// set, otherwise this throws a NullReferenceException. Records are joined by
                /// Environment.NewLine, with none after END.
                /// </summary>
                public string GetString()
                {
                    string sUGL = "";
                    if (clsRechnung != null)
                    {
                        sUGL = sUGL + this.clsRechnung.GetString() + Environment.NewLine;
                    }
                    sUGL = sUGL + clsKopfdaten.GetString() + Environment.NewLine;
                    if (clsAdresse != null)
                    {
                        sUGL = sUGL + clsAdresse.GetString() + Environment.NewLine;
                    }
                    for (int i = 0; i <= this.Positionen.Count - 1; i++)
                    {
                        // An unselected position is left out together with its surcharge and text
                        // records, because the position's own GetString writes those records.
                        if (this.Positionen[i].Auswahl)
                        {
                            sUGL = sUGL + this.Positionen[i].GetString() + Environment.NewLine;
                        }
                    }
                    sUGL = sUGL + this.clsEndsatz.GetString();
                    return sUGL;
                }
            }
            #endregion
        #region class UGLKopfdaten
        /// <summary>
        /// Header record holding the two account numbers, request type and number, order text,
        /// process number, dates, currency, version and clerk. Currency defaults to EUR and version
        /// to 04.00, so a header built in code still fills these columns.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class UGLKopfdaten
        {
            private string sKundennr = "";
            private string sLieferantennr = "";
            private string sAnfrageart = "";
            private string sAnfragenummer = "";
            private string sAuftragstext = "";
            private string sVorgangsnummer = "";
            private DateTime dLieferdatum = DateTime.MinValue;
            private string sWaehrung = "EUR";
            private string sVersion = "04.00";
            private string sSachbearbeiter = "";
            private DateTime dDokumentendatum = DateTime.MinValue;

            public string Kundennummer
            {
                get { return sKundennr; }
                set { sKundennr = value; }
            }
            public string Lieferantennummer
            {
                get { return sLieferantennr; }
                set { sLieferantennr = value; }
            }
            public string Anfrageart
            {
                get { return sAnfrageart; }
                set { sAnfrageart = value; }
            }

            /// <summary>
            /// Looked up from the UGLAnfragearten table on every read, so it is empty for a request
            /// type the table does not list.
            /// </summary>
            public string AnfrageartBezeichnung
            {
                get { return GetAnfrageartDescription(sAnfrageart); }
            }

            public string Anfragenummer
            {
                get { return sAnfragenummer; }
                set { sAnfragenummer = value; }
            }
            public string Auftragstext
            {
                get { return sAuftragstext; }
                set { sAuftragstext = ReplaceSpecialChars(value); }
            }

            public string Sachbearbeiter
            {
                get { return sSachbearbeiter; }
                set { sSachbearbeiter = value; }
            }
            public string Vorgangsnummer
            {
                get { return sVorgangsnummer; }
                set { sVorgangsnummer = value; }
            }
            public string Waehrung
            {
                get { return sWaehrung; }
                set { sWaehrung = value; }
            }
            public string Version
            {
                get { return sVersion; }
                set { sVersion = value; }
            }
            public DateTime Lieferdatum
            {
                get { return dLieferdatum; }
                set { dLieferdatum = value; }
            }
            public DateTime Dokumentdatum
            {
                get { return dDokumentendatum; }
                set { dDokumentendatum = value; }
            }

            public UGLKopfdaten(string sLine)
            {
                ReadKopfsatz(sLine);
            }

            public UGLKopfdaten()
            {
            }

            /// <summary>
            /// Columns are customer 3–12, supplier 13–22, request type 23–24, request number 25–39,
            /// order text 40–89, process number 90–104, delivery date 105–112, currency 113–115,
            /// version 116–120, clerk 121–160 and document date 161–168. A line shorter than 169
            /// characters makes Substring throw, and the error is rethrown with a header message.
            /// </summary>
            private void ReadKopfsatz(string sLine)
            {
		        try
		        {
                    this.sKundennr = sLine.Substring(3, 10).Trim();
                    this.sLieferantennr = sLine.Substring(13, 10).Trim();
                    this.sAnfrageart = sLine.Substring(23, 2).Trim();
                    this.sAnfragenummer = sLine.Substring(25, 15).Trim();
                    this.sAuftragstext = sLine.Substring(40, 50).Trim();
                    this.sVorgangsnummer = sLine.Substring(90, 15).Trim();
                    this.dLieferdatum = GetUGLDatum(sLine.Substring(105, 8));
                    this.sWaehrung = sLine.Substring(113, 3).Trim();
                    this.sVersion = sLine.Substring(116, 5).Trim();
                    this.sSachbearbeiter = sLine.Substring(121, 40).Trim();
                    this.dDokumentendatum = GetUGLDatum(sLine.Substring(161, 8));
		        }
		        catch (Exception ex)
		        {
                    Exception exc = new Exception("Fehler beim Lesen der Kopfzeile " + Environment.NewLine + ex.Message, ex);
                    throw (exc);
                }
            }

            public override string ToString()
            {
                return "Dokument " + Anfragenummer;
            }

            /// <summary>
            /// Writes the fields in the order and widths that ReadKopfsatz reads, so a record that
            /// is read and written again keeps its columns. Dates come from GetUGLDatum, and the
            /// whole record is brought to 200 characters at the end.
            /// </summary>
            public string GetString()
            {
                string sContent = "KOP";
                sContent = sContent + StringUtilities.Fill(sKundennr, 10, ' ');

                sContent = sContent + StringUtilities.Fill(sLieferantennr, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sAnfrageart, 2, ' ');
                sContent = sContent + StringUtilities.Fill(sAnfragenummer, 15, ' ');
                sContent = sContent + StringUtilities.Fill(sAuftragstext, 50, ' ');
                sContent = sContent + StringUtilities.Fill(sVorgangsnummer, 15, ' ');

                sContent = sContent + UGLFileHandler.GetUGLDatum(dLieferdatum);

                sContent = sContent + StringUtilities.Fill(sWaehrung, 3, ' ');
                sContent = sContent + StringUtilities.Fill(sVersion, 5, ' ');
                sContent = sContent + StringUtilities.Fill(sSachbearbeiter, 40, ' ');

                sContent = sContent + UGLFileHandler.GetUGLDatum(dDokumentendatum);
                sContent = StringUtilities.Fill(sContent, 200, ' ');

                return sContent;
            }
        }
        #endregion

        #region class UGLAdressdaten
        /// <summary>
        /// Extra address record. The name, street and town setters strip line breaks, while country
        /// and postcode are stored as given.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class UGLAdressdaten
        {
            private string sName1 = "";
            private string sName2 = "";
            private string sName3 = "";
            private string sStrasse = "";
            private string sLand = "";
            private string sPostleitzahl = "";
            private string sOrt = "";

            public string Name1
            {
                get { return sName1; }
                set { sName1 = ReplaceSpecialChars(value); }
            }
            public string Name2
            {
                get { return sName2; }
                set { sName2 = ReplaceSpecialChars(value); }
            }
            public string Name3
            {
                get { return sName3; }
                set { sName3 = ReplaceSpecialChars(value); }
            }
            public string Strasse
            {
                get { return sStrasse; }
                set { sStrasse = ReplaceSpecialChars(value); }
            }
            public string Land
            {
                get { return sLand; }
                set { sLand = value; }
            }
            public string Postleitzahl
            {
                get { return sPostleitzahl; }
                set { sPostleitzahl = value; }
            }
            public string Ort
            {
                get { return sOrt; }
                set { sOrt = ReplaceSpecialChars(value); }
            }

            public UGLAdressdaten(string sLine)
            {
                ReadAdressdaten(sLine);
            }

            public UGLAdressdaten()
            {
            }

            /// <summary>
            /// Three name lines at columns 3, 33 and 63 and the street at 93 are 30 characters
            /// each. Country at 123 (3), postcode at 126 (6) and town at 132 (30) follow, so the
            /// line needs at least 162 characters.
            /// </summary>
            private void ReadAdressdaten(string sLine)
            {
		        try
		        {
                    sName1 = sLine.Substring(3, 30).Trim();
                    sName2 = sLine.Substring(33, 30).Trim();
                    sName3 = sLine.Substring(63, 30).Trim();
                    sStrasse = sLine.Substring(93, 30).Trim();
                    sLand = sLine.Substring(123, 3).Trim();
                    sPostleitzahl = sLine.Substring(126, 6).Trim();
                    sOrt = sLine.Substring(132, 30).Trim();
                }
		        catch (Exception ex)
		        {
			        Exception exc = new Exception("Fehler beim Lesen der Adressdaten " + Environment.NewLine + ex.Message, ex);
                    throw (exc);
                }
            }

            public override string ToString()
            {
                return Name1;
            }

            public string GetString()
            {
                string sContent = "ADR";

                sContent = sContent + StringUtilities.Fill(sName1, 30, ' ');
                sContent = sContent + StringUtilities.Fill(sName2, 30, ' ');
                sContent = sContent + StringUtilities.Fill(sName3, 30, ' ');
                sContent = sContent + StringUtilities.Fill(sStrasse, 30, ' ');
                sContent = sContent + StringUtilities.Fill(sLand, 3, ' ');
                sContent = sContent + StringUtilities.Fill(sPostleitzahl, 6, ' ');
                sContent = sContent + StringUtilities.Fill(sOrt, 30, ' ');

                sContent = StringUtilities.Fill(sContent, 200, ' ');

                return sContent;
            }
        }
        #endregion

        #region class UGLPosition
        /// <summary>
        /// One article line with its optional surcharge and text. Quantity is a double with three
        /// implied decimals; prices, values and discounts use two. Auswahl defaults to true, so
        /// every parsed position is written unless a caller deselects it.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class UGLPosition
        {
            string sPositionsnummerHW = "";
            /// <summary>
            /// Key that FindPosition uses to attach surcharge and text records; both sides are
            /// trimmed when read, so the comparison ignores padding.
            /// </summary>
            string sPositionsnummerGH = "";
            string sPositionsnummerLV = "";
            string sArtikelnummer = "";
            string sArtikelbezeichnung1 = "";
            string sArtikelbezeichnung2 = "";
            string sMengeneinheit = "";
            string sAlternativ = "";
            bool bAuswahl = true;

            double dblMenge;
            double dblEinzelpreisBrutto;
            int iPreiseinheit;
            double dblPositionswertNetto;
            double dblRabatt1;
            double dblRabatt2;

            UGLPositionstyp ePositionstyp = UGLPositionstyp.Normalposition;
            UGLPreisKennzeichen ePreiskennzeichen;

            string sTechnischeKlaerung = "";
            string sLagerkennzeichen = "";

            UGLZuschlagsdaten clsZuschlag;
            UGLTextPosition clsTexte;

            #region Public Properties

            /// <summary>
            /// Not part of the record; the document's GetString reads it to decide whether this
            /// position is written.
            /// </summary>
            public bool Auswahl
            {
                get { return bAuswahl; }
                set { bAuswahl = value; }
            }

            public string PositionsnummerHW
            {
                get { return sPositionsnummerHW; }
                set { sPositionsnummerHW = value;}
            }
            public string PositionsnummerGH
            {
                get { return sPositionsnummerGH; }
                set { sPositionsnummerGH = value; }
            }

            public string PositionsnummerLV
            {
                get { return sPositionsnummerLV; }
                set { sPositionsnummerLV = value; }
            }
            public string Artikelnummer
            {
                get { return sArtikelnummer; }
                set { sArtikelnummer = value; }
            }


            public string Mengeneinheit
            {
                get { return sMengeneinheit; }
                set { sMengeneinheit = value; }
            }

            public UGLZuschlagsdaten Zuschlag
            {
                get { return clsZuschlag; }
                set { clsZuschlag = value; }
            }

            public UGLTextPosition Texte
            {
                get { return clsTexte; }
                set { clsTexte = value; }
            }

            /// <summary>
            /// Column 180 holds "A" for an alternative position and any other character reads as
            /// false. Setting false stores an empty string, which GetString writes as a blank
            /// through Fill.
            /// </summary>
            public bool IstAlternativ
            {
                get 
                {
                    if (sAlternativ == "A")
                    {
                        return true;
                    }
                    return false;
                }
                set 
                {
                    if (value)
                    {
                        sAlternativ = "A";
                    }
                    else
                    {
                        sAlternativ = "";
                    }
                }
            }

            public bool TechnischeKlaerung
            {
                get 
                {
                    // Only "J" reads as true. A blank column reads as false, and setting false
                    // writes blank again.
                    if (sTechnischeKlaerung == "J")
                    {
                        return true;
                    }
                    return false;
                }
                set 
                {
                    if (value)
                    {
                        sTechnischeKlaerung = "J";
                    }
                    else
                    {
                        sTechnischeKlaerung = "";
                    }
                }
            }

            public UGLPositionstyp Positionstyp
            {
                get { return ePositionstyp; }
                set { ePositionstyp = value; }
            }

            public UGLPreisKennzeichen PreisKennzeichen
            {
                get { return ePreiskennzeichen; }
                set { ePreiskennzeichen = value; }
            }

            public double Menge
            {
                get { return dblMenge; }
                set { dblMenge = value; }
            }

            public double EinzelpreisBrutto
            {
                get { return dblEinzelpreisBrutto; }
                set { dblEinzelpreisBrutto = value; }
            }

            public string Artikelbezeichnung1
            {
                get { return sArtikelbezeichnung1; }
                set { sArtikelbezeichnung1 = ReplaceSpecialChars(value); }
            }
            public string Artikelbezeichnung2
            {
                get { return sArtikelbezeichnung2; }
                set { sArtikelbezeichnung2 = ReplaceSpecialChars(value); }
            }

            public string Lagerkennzeichen
            {
                get { return sLagerkennzeichen; }
                set { sLagerkennzeichen = value; }
            }

            /// <summary>
            /// Holds the quantity the unit price refers to (1, 10, 100 or 1000), not the file code;
            /// ReadPosition and GetString convert between the two.
            /// </summary>
            public int Preiseinheit
            {
                get { return iPreiseinheit; }
                set { iPreiseinheit = value; }
            }

            public double PositionswertNetto
            {
                get { return dblPositionswertNetto; }
                set { dblPositionswertNetto = value; }
            }

            public double Rabatt1
            {
                get { return dblRabatt1; }
                set { dblRabatt1 = value; }
            }

            public double Rabatt2
            {
                get { return dblRabatt2; }
                set { dblRabatt2 = value; }
            }
            #endregion

            /// <summary>
            /// Parse errors are rethrown by ReadPosition and then wrapped again in FillProperties
            /// with the line index.
            /// </summary>
            public UGLPosition(string sLine)
            {
                ReadPosition(sLine);
            }

            public UGLPosition()
            {
            }

            /// <summary>
            /// Columns are HW number 3 (10), GH number 13 (10), article 23 (15), quantity 38 (11,
            /// three decimals), descriptions 49 and 89 (40 each), unit price 129 (11), unit code
            /// 140 and net value 141 (11). Discounts follow at 152 and 157 (5 each), then LV number
            /// 162 (18), alternative 180, type 181, clarification 182, unit 183 (3), price flag 186
            /// and stock flag 187. A line needs at least 188 characters.
            /// </summary>
            private void ReadPosition(string sLine)
            {
		        try
		        {
                    this.sPositionsnummerHW = sLine.Substring(3, 10).Trim();
                    this.sPositionsnummerGH = sLine.Substring(13, 10).Trim();
                    this.sArtikelnummer = sLine.Substring(23, 15).Trim();
                    this.dblMenge = GetUGLWert(sLine.Substring(38, 11).Trim(), 3);
                    this.sArtikelbezeichnung1 = sLine.Substring(49, 40).Trim();
                    this.sArtikelbezeichnung2 = sLine.Substring(89, 40).Trim();
                    this.dblEinzelpreisBrutto = GetUGLWert(sLine.Substring(129, 11).Trim(), 2);
                    string sValue = sLine.Substring(140, 1);
                    // Price unit digits 0 to 3 map to 1, 10, 100 and 1000. Any other digit leaves
                    // iPreiseinheit at 0, which GetUGLPreiseinheit maps to Unbekannt, so a blank
                    // is written into this one-character slot.
                    switch (DataHandler.CInt(sValue))
                    {
                        case 0:
                            this.iPreiseinheit = 1;
                            break;
                        case 1:
                            this.iPreiseinheit = 10;
                            break;
                        case 2:
                            this.iPreiseinheit = 100;
                            break;
                        case 3:
                            this.iPreiseinheit = 1000;
                            break;
                    }
                    this.dblPositionswertNetto = GetUGLWert(sLine.Substring(141, 11).Trim(), 2);
                    this.dblRabatt1 = GetUGLWert(sLine.Substring(152, 5).Trim(), 2);
                    this.dblRabatt2 = GetUGLWert(sLine.Substring(157, 5).Trim(), 2);
                    this.sPositionsnummerLV = sLine.Substring(162, 18).Trim();
                    sAlternativ = sLine.Substring(180, 1).Trim();
                    sValue = sLine.Substring(181, 1);
                    // An unknown type character leaves the default Normalposition in place.
                    switch (sValue)
                    {
                        case "H":
                            this.ePositionstyp = UGLPositionstyp.Normalposition;
                            break;
                        case "J":
                            this.ePositionstyp = UGLPositionstyp.StuecklistenKopfPosition;
                            break;
                        case "U":
                            this.ePositionstyp = UGLPositionstyp.StuecklistenPosition;
                            break;
                    }
                    // Stored untrimmed, so a blank stays a single blank and TechnischeKlaerung
                    // reads it as false.
                    this.sTechnischeKlaerung = sLine.Substring(182, 1);
                    this.sMengeneinheit = sLine.Substring(183, 3).Trim();
                    sValue = sLine.Substring(186, 1);
                    // The digit is cast without a range check. 0 gives Unbekannt, and a digit
                    // above 3 gives an unnamed value that GetString writes back as the same digit.
                    this.ePreiskennzeichen = (UGLPreisKennzeichen)DataHandler.CInt(sValue);
                    this.sLagerkennzeichen = sLine.Substring(187, 1);
		        }
		        catch (Exception ex)
		        {
                    Exception exc = new Exception("Fehler beim Lesen der Positionsdaten " + Environment.NewLine + ex.Message, ex);
                    throw (exc);
                }
            }

            /// <summary>
            /// Only the first text record is kept as an object. Its three info fields and the
            /// non-empty fields of later records are joined by single spaces and spread over the
            /// three 40-character slots; text beyond 120 characters is cut on write.
            /// </summary>
            public void AddText(UGLTextPosition textPos)
            {
                // On the first call the record's three slots are merged into Infotext1 with single
                // spaces and then assigned through the InfotextComplete setter, which splits them
                // again into 40-character slots. This closes the gaps left by trimming each slot:
                // "Kabel" in slot 1 and "grau" in slot 2 become "Kabel grau".
                if (Texte == null)
                {
                    Texte = textPos;
                    if (!string.IsNullOrEmpty(Texte.Infotext2))
                    {
                        Texte.Infotext1 += " " + Texte.Infotext2;
                    }
                    if (!string.IsNullOrEmpty(Texte.Infotext3))
                    {
                        Texte.Infotext1 += " " + Texte.Infotext3;
                    }
                    Texte.Infotext2 = "";
                    Texte.Infotext3 = "";
                    // Assigning the merged text splits it again, so a merged text longer than 40
                    // characters flows back into slots 2 and 3.
                    Texte.InfotextComplete = Texte.Infotext1;
                }
                else
                {
                    // Later records only extend InfotextComplete. Its getter joins the current
                    // slots, the new text is added after a space, and the setter splits the whole
                    // string again. Empty slots of the new record are skipped, so no double spaces
                    // appear.
                    if (!string.IsNullOrEmpty(DataHandler.CString(textPos.Infotext1)))
                    {
                        Texte.InfotextComplete += " " + DataHandler.CString(textPos.Infotext1);
                    }
                    if (!string.IsNullOrEmpty(DataHandler.CString(textPos.Infotext2)))
                    {
                        Texte.InfotextComplete += " " + DataHandler.CString(textPos.Infotext2);
                    }
                    if (!string.IsNullOrEmpty(DataHandler.CString(textPos.Infotext3)))
                    {
                        Texte.InfotextComplete += " " + DataHandler.CString(textPos.Infotext3);
                    }
                }
            }

            /// <summary>
            /// Uses the GH number when it converts to a positive integer, otherwise the HW number,
            /// followed by the first description when one is set.
            /// </summary>
            public override string ToString()
            {
                string sText = "";
                if (DataHandler.CInt(sPositionsnummerGH) > 0)
                {
                    sText = sText + sPositionsnummerGH.TrimEnd() + " ";
                }
                else
                {
                    sText = sText + sPositionsnummerHW.TrimEnd() + " ";
                }
                if (!string.IsNullOrEmpty(sArtikelbezeichnung1))
                {
                    sText = sText + sArtikelbezeichnung1.TrimEnd();
                }
                return sText;
            }

            /// <summary>
            /// Builds the POA record in ReadPosition's column order, with numeric fields converted
            /// by GetUGLWert and padded with '0'. It then appends the attached surcharge and text
            /// records on new lines, so one call can return up to three records.
            /// </summary>
            public string GetString()
            {
                string sContent = "POA";
                sContent = sContent + StringUtilities.Fill(sPositionsnummerHW, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sPositionsnummerGH, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sArtikelnummer, 15, ' ');

                // Quantity uses three implied decimals: 2.5 becomes "2500" before padding to 11
                // characters.
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblMenge, 3), "0", 11);
                sContent = sContent + StringUtilities.Fill(sArtikelbezeichnung1, 40, ' ');
                sContent = sContent + StringUtilities.Fill(sArtikelbezeichnung2, 40, ' ');
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblEinzelpreisBrutto, 2), "0", 11);
                // Writes the price unit as a code digit from the enum value (1 to 0, 10 to 1, 100
                // to 2, 1000 to 3), which reverses the read mapping.
                // An unknown unit is written as a blank.
                UGLPreiseinheiten ePreiseinheit = UGLFileHandler.GetUGLPreiseinheit(iPreiseinheit);
                if (ePreiseinheit != UGLPreiseinheiten.Unbekannt)
                {
                    sContent = sContent + ((int)ePreiseinheit).ToString();
                }
                else
                {
                    sContent = sContent + " ";
                }
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblPositionswertNetto, 2), "0", 11);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblRabatt1, 2), "0", 5);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblRabatt2, 2), "0", 5);

                sContent = sContent + StringUtilities.Fill(sPositionsnummerLV, 18, ' ');
                sContent = sContent + StringUtilities.Fill(sAlternativ, 1, ' ');
                // Each named type writes its letter at column 181, matching the letters
                // ReadPosition accepts.
                switch (ePositionstyp)
                {
                    case UGLPositionstyp.Normalposition:
                        sContent = sContent + "H";
                        break;
                    case UGLPositionstyp.StuecklistenKopfPosition:
                        sContent = sContent + "J";
                        break;
                    case UGLPositionstyp.StuecklistenPosition:
                        sContent = sContent + "U";
                        break;
                }
                sContent = sContent + StringUtilities.Fill(sTechnischeKlaerung, 1, ' ');

                sContent = sContent + StringUtilities.Fill(sMengeneinheit, 3, ' ');
                // Unbekannt (0) is written as a blank, so a flag read as 0 comes back as a blank
                // rather than as 0.
                if (ePreiskennzeichen != UGLPreisKennzeichen.Unbekannt)
                {
                    sContent = sContent + ((int)ePreiskennzeichen).ToString();
                }
                else
                {
                    sContent = sContent + " ";
                }
                sContent = sContent + StringUtilities.Fill(sLagerkennzeichen, 1, ' ');

                // Only the POA line is padded to 200 here; the appended surcharge and text records
                // pad themselves in their own GetString.
                sContent = StringUtilities.Fill(sContent, 200, ' ');


                if (clsZuschlag != null)
                {
                    sContent += Environment.NewLine + clsZuschlag.GetString();
                }

                if (clsTexte != null)
                {
                    sContent += Environment.NewLine + clsTexte.GetString();
                }

                return sContent;
            }
        }
        #endregion

        #region class UGLZuschlagsdaten
        /// <summary>
        /// Surcharge record for a position, matched to it by GH number. The raw line is kept so
        /// that Copy can build a separate object by parsing the line again.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class UGLZuschlagsdaten
        {
            string sTmpCopyLine = "";
            string sPositionsnummerHW = "";
            string sPositionsnummerGH = "";
            string sZuschlagstyp = "";
            string sBezeichnung = "";

            double dblTagespreis;
            double dblPositionswertNetto;

            #region Public Properties
            public string PositionsnummerHW
            {
                get { return sPositionsnummerHW; }
                set { sPositionsnummerHW = value; }
            }

            public string PositionsnummerGH
            {
                get { return sPositionsnummerGH; }
                set { sPositionsnummerGH = value; }
            }

            public string ZuschlagTyp
            {
                get { return sZuschlagstyp; }
                set { sZuschlagstyp = value; }
            }

            public string Bezeichnung
            {
                get { return sBezeichnung; }
                set { sBezeichnung = value; }
            }

            public double Tagespreis
            {
                get { return dblTagespreis; }
                set { dblTagespreis = value; }
            }

            public double PositionswertNetto
            {
                get { return dblPositionswertNetto; }
                set { dblPositionswertNetto = value; }
            }
            #endregion

            public UGLZuschlagsdaten(string sLine)
            {
                sTmpCopyLine = sLine;
                ReadZuschlagsdaten(sLine);
            }

            public UGLZuschlagsdaten()
            {
            }

            /// <summary>
            /// Columns are HW number 3 (10), GH number 13 (10), type 23 (2), description 25 (80),
            /// daily price 105 (11) and net value 116 (11), both prices with two implied decimals.
            /// The line needs at least 127 characters.
            /// </summary>
            private void ReadZuschlagsdaten(string sLine)
            {
		        try
		        {
                     this.sPositionsnummerHW = sLine.Substring(3, 10).Trim();
                     this.sPositionsnummerGH = sLine.Substring(13, 10).Trim();
                     this.sZuschlagstyp = sLine.Substring(23, 2).Trim();
                     this.sBezeichnung = sLine.Substring(25, 80).Trim();
                     this.dblTagespreis = GetUGLWert(sLine.Substring(105, 11).Trim(), 2);
                     this.dblPositionswertNetto = GetUGLWert(sLine.Substring(116, 11).Trim(), 2);
		        }
		        catch (Exception ex)
		        {
                    Exception exc = new Exception("Fehler beim Lesen der Zuschläge " + Environment.NewLine + ex.Message, ex);
                    throw (exc);
                }
            }
            /// <summary>
            /// Parses the stored line again, so changes made through the setters since reading are
            /// not in the copy. An instance built with the parameterless constructor stores an
            /// empty line, so Copy throws the wrapped read error.
            /// </summary>
            public UGLZuschlagsdaten Copy()
            {
                return new UGLZuschlagsdaten(sTmpCopyLine);
            }

            public override string ToString()
            {
                string sText = "Zuschlag";
                if (!string.IsNullOrEmpty(PositionsnummerGH))
                {
                    sText = sText + " für " + PositionsnummerGH;
                }
                return sText;
            }

            /// <summary>
            /// Writes the same columns that ReadZuschlagsdaten reads, with both amounts converted
            /// to two implied decimals.
            /// </summary>
            public string GetString()
            {
                string sContent = "POZ";
                sContent = sContent + StringUtilities.Fill(sPositionsnummerHW, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sPositionsnummerGH, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sZuschlagstyp, 2, ' ');
                sContent = sContent + StringUtilities.Fill(sBezeichnung, 80, ' ');
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblTagespreis, 2), "0", 11);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblPositionswertNetto, 2), "0", 11);
                sContent = StringUtilities.Fill(sContent, 200, ' ');

                return sContent;
            }
        }
        #endregion

        #region class UGLEndsatz
        /// <summary>
        /// End record holding one 160-character free text from column 3, so a parsed line must
        /// reach column 163.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class UGLEndsatz
        {
            private string sEndtext = "";

            public string Endtext
            {
                get { return sEndtext; }
                set { sEndtext = ReplaceSpecialChars(value); }
            }

            public UGLEndsatz(string sLine)
            {
                ReadEndtext(sLine);
            }

            public UGLEndsatz()
            {
            }

            private void ReadEndtext(string sLine)
            {
		        try
		        {
                    this.sEndtext = sLine.Substring(3, 160).Trim();
		        }
		        catch (Exception ex)
		        {
                    Exception exc = new Exception("Fehler beim Lesen des Endsatzes " + Environment.NewLine + ex.Message, ex);
                    throw (exc);
                }
            }

            public override string ToString()
            {
                return "Endsatz";
            }

            /// <summary>
            /// Writes the END prefix and the 160-character text, then pads the record to the common
            /// 200 characters.
            /// </summary>
            public string GetString()
            {
                string sContent = "END";
                sContent = sContent + StringUtilities.Fill(sEndtext, 160, ' ');
                sContent = StringUtilities.Fill(sContent, 200, ' ');

                return sContent;
            }
        }
        #endregion

        #region class UGLTextPositionen
        /// <summary>
        /// Text record for a position, with three 40-character slots. InfotextComplete presents the
        /// slots as one string and splits a new string back into them; AddText on UGLPosition
        /// relies on that round trip.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class UGLTextPosition
        {
            string sTmpCopyLine = "";
            string sPositionsnummerHW = "";
            string sPositionsnummerGH = "";
            string sPositionsnummerLV = "";
            string sInfoText1 = "";
            string sInfoText2 = "";
            string sInfoText3 = "";

            public string PositionsnummerHW
            {
                get { return sPositionsnummerHW; }
                set { sPositionsnummerHW = value; }
            }
            public string PositionsnummerGH
            {
                get { return sPositionsnummerGH; }
                set { sPositionsnummerGH = value; }
            }
            public string PositionsnummerLV
            {
                get { return sPositionsnummerLV; }
                set { sPositionsnummerLV = value; }
            }
            public string Infotext1
            {
                get { return sInfoText1; }
                set { sInfoText1 = ReplaceSpecialChars(value);}
            }
            public string Infotext2
            {
                get { return sInfoText2; }
                set { sInfoText2 = ReplaceSpecialChars(value); }
            }
            public string Infotext3
            {
                get { return sInfoText3; }
                set { sInfoText3 = ReplaceSpecialChars(value); }
            }
            public string InfotextComplete
            {
                // Joins the slots with no separator, so text split at a slot boundary by the
                // setter comes back unchanged.
                get { string text = Infotext1 + Infotext2 + Infotext3; return text; }
                set 
                {
                    string sText = ReplaceSpecialChars(value);
                    int iLen = sText.Length;
                    // Splits the text into up to three 40-character slots. Example: 95 characters
                    // give slots of 40, 40 and 15. Beyond 120 characters the third slot overflows
                    // its field, and when the text is short, slots not needed are cleared.
                    if (iLen <= 40)
	                {
                        sInfoText1 = sText;
                        sInfoText2 = "";
                        sInfoText3 = "";
	                }
                    else
                    {
                        sInfoText1 = sText.Substring(0, 40);
                        if (iLen <= 80)
                        {
                            sInfoText2 = sText.Substring(40, iLen - 40);
                            sInfoText3 = "";
                        }
                        else
                        {
                            sInfoText2 = sText.Substring(40, 40);
                            sInfoText3 = sText.Substring(80, iLen - 80);
                        }
                    }
                }
            }

            public UGLTextPosition(string sLine)
            {
                sTmpCopyLine = sLine;
                ReadPosition(sLine);
            }

            public UGLTextPosition()
            {
            }

            /// <summary>
            /// Columns are HW number 3 (10), GH number 13 (10), three texts at 23, 63 and 103 (40
            /// each) and LV number 143 (18), so the line must be at least 161 characters long.
            /// </summary>
            private void ReadPosition(string sLine)
            {
		        try
		        {
                    this.sPositionsnummerHW = sLine.Substring(3, 10).Trim();
                    this.sPositionsnummerGH = sLine.Substring(13, 10).Trim();
                    this.sInfoText1 = sLine.Substring(23, 40).Trim();
                    this.sInfoText2 = sLine.Substring(63, 40).Trim();
                    this.sInfoText3 = sLine.Substring(103, 40).Trim();
                    this.sPositionsnummerLV = sLine.Substring(143, 18).Trim();
		        }
		        catch (Exception ex)
		        {
                    Exception exc = new Exception("Fehler beim Lesen des Zusatztexte " + Environment.NewLine + ex.Message, ex);
                    throw (exc);
                }
            }

            /// <summary>
            /// Parses the stored original line again, as Zuschlag's Copy does. Edits made after
            /// reading, including text merged by AddText, are therefore not part of the copy.
            /// </summary>
            public UGLTextPosition Copy()
            {
                return new UGLTextPosition(sTmpCopyLine);
            }

            public override string ToString()
            {
                string sText = "Textposition";
                if (!string.IsNullOrEmpty(PositionsnummerGH))
                {
                    sText = sText + " für " + PositionsnummerGH;
                }
                return sText;
            }

            /// <summary>
            /// Writes the three slots at 40 characters each; the slots hold whatever the
            /// InfotextComplete setter left in them.
            /// </summary>
            public string GetString()
            {
                string sContent = "POT";
                sContent = sContent + StringUtilities.Fill(sPositionsnummerHW, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sPositionsnummerGH, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sInfoText1, 40, ' ');
                sContent = sContent + StringUtilities.Fill(sInfoText2, 40, ' ');
                sContent = sContent + StringUtilities.Fill(sInfoText3, 40, ' ');
                sContent = sContent + StringUtilities.Fill(sPositionsnummerLV, 18, ' ');
                
                sContent = StringUtilities.Fill(sContent, 200, ' ');

                return sContent;
            }
        }
        #endregion

        #region class UGLRechnungsdatein
        /// <summary>
        /// Invoice record, which GetString writes before the header. Its net amount drives the
        /// discount sign check in FillProperties. BelegartBezeichnung turns type GS into Gutschrift
        /// and anything else into Rechnung.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public class UGLRechnungsdaten
        {
            private string sRechnungsnummerGH = "";
            private string sBelegart = "";
            private DateTime dBelegdatum = DateTime.MinValue;
            private string sWaehrung = "";
            private double dblRechnungsbetragBrutto;
            private double dblMehrwertsteuerBetrag;
            private double dblMehrwertsteuerProzent;
            private double dblRechnungsbetragNetto;
            private double dblSkontobetrag1;
            private double dblSkontoprozent1;
            private DateTime dSkontoDatum1 = DateTime.MinValue;
            private double dblSkontobetrag2;
            private double dblSkontoprozent2;
            private DateTime dSkontoDatum2 = DateTime.MinValue;
            private DateTime dNettoDatum = DateTime.MinValue;
            private double dblSkontoGesamtBetrag;

            #region Public Properties
            public string RechnungsnummerGH
            {
                get { return sRechnungsnummerGH; }
                set { sRechnungsnummerGH = value; }
            }
            public string Belegart
            {
                get { return sBelegart; }
                set { sBelegart = value; }
            }
            public string BelegartBezeichnung
            {
                get 
                {
                    string sResult = "Rechnung";
                    if (sBelegart == "GS")
                    {
                        sResult = "Gutschrift";
                    }
                    return sResult; 
                }
            }
            public DateTime Belegdatum
            {
                get { return dBelegdatum; }
                set { dBelegdatum = value; }
            }
            public string Waehrung
            {
                get { return sWaehrung; }
                set { sWaehrung = value; }
            }
            public double RechnungsbetragBrutto
            {
                get { return dblRechnungsbetragBrutto; }
                set { dblRechnungsbetragBrutto = value; }
            }
            public double MehrwertsteuerBetrag
            {
                get { return dblMehrwertsteuerBetrag; }
                set { dblMehrwertsteuerBetrag = value; }
            }
            public double MehrwertsteuerProzent
            {
                get { return dblMehrwertsteuerProzent; }
                set { dblMehrwertsteuerProzent = value; }
            }
            public double RechnungsbetragNetto
            {
                get { return dblRechnungsbetragNetto; }
                set { dblRechnungsbetragNetto = value; }
            }
            public double SkontoBetrag1
            {
                get { return dblSkontobetrag1; }
                set { dblSkontobetrag1 = value; }
            }
            public double SkontoBetrag2
            {
                get { return dblSkontobetrag2; }
                set { dblSkontobetrag2 = value; }
            }
            public double SkontoProzent1
            {
                get { return dblSkontoprozent1; }
                set { dblSkontoprozent1 = value; }
            }
            public double SkontoProzent2
            {
                get { return dblSkontoprozent2; }
                set { dblSkontoprozent2 = value; }
            }
            public DateTime SkontoDatum1
            {
                get { return dSkontoDatum1; }
                set { dSkontoDatum1 = value; }
            }
            public DateTime SkontoDatum2
            {
                get { return dSkontoDatum2; }
                set { dSkontoDatum2 = value; }
            }

            public double SkontoGesamtbetrag
            {
                get { return dblSkontoGesamtBetrag; }
                set { dblSkontoGesamtBetrag = value; }
            }

            public DateTime NettoDatum
            {
                get { return dNettoDatum; }
                set { dNettoDatum = value; }
            }
            #endregion

            public UGLRechnungsdaten(string sLine)
            {
                ReadRechnungsdaten(sLine);
            }

            public UGLRechnungsdaten()
            {
            }

            /// <summary>
            /// Columns are invoice number 3 (10), type 13 (2), date 15 (8), currency 23 (3), gross
            /// 26 (11), VAT amount 37 (11), VAT percent 48 (5) and net 53 (11). Discount 1 follows
            /// at 64 (11) with percent 75 (5) and date 80, then discount 2 at 88 (11) with percent
            /// 99 (5) and date 104, net due date 112 and total discount 120 (11). Amounts and
            /// percentages have two implied decimals, and the line needs 131 characters.
            /// </summary>
            private void ReadRechnungsdaten(string sLine)
            {
		    try
		    {
                sRechnungsnummerGH = sLine.Substring(3, 10).Trim();
                sBelegart = sLine.Substring(13, 2).Trim();
                dBelegdatum = GetUGLDatum(sLine.Substring(15, 8));
                sWaehrung = sLine.Substring(23, 3).Trim();
                dblRechnungsbetragBrutto = GetUGLWert(sLine.Substring(26, 11).Trim(), 2);
                dblMehrwertsteuerBetrag = GetUGLWert(sLine.Substring(37, 11).Trim(), 2);
                dblMehrwertsteuerProzent = GetUGLWert(sLine.Substring(48, 5).Trim(), 2);
                dblRechnungsbetragNetto = GetUGLWert(sLine.Substring(53, 11).Trim(), 2);
                dblSkontobetrag1 = GetUGLWert(sLine.Substring(64, 11).Trim(), 2);
                dblSkontoprozent1 = GetUGLWert(sLine.Substring(75, 5).Trim(), 2);
                dSkontoDatum1 = GetUGLDatum(sLine.Substring(80, 8));
                dblSkontobetrag2 = GetUGLWert(sLine.Substring(88, 11).Trim(), 2);
                dblSkontoprozent2 = GetUGLWert(sLine.Substring(99, 5).Trim(), 2);
                dSkontoDatum2 = GetUGLDatum(sLine.Substring(104, 8));
                dNettoDatum = GetUGLDatum(sLine.Substring(112, 8));
                dblSkontoGesamtBetrag = GetUGLWert(sLine.Substring(120, 11).Trim(), 2);
		    }
		    catch (Exception ex)
		    {
                Exception exc = new Exception ("Fehler beim Lesen der Rechnungsdaten " + Environment.NewLine + ex.Message, ex);
		        throw (exc);
		    }
		    
		}

            public override string ToString()
            {
                return "Rechnungsdaten " + RechnungsnummerGH;
            }

            /// <summary>
            /// Writes the fields in the order and widths that ReadRechnungsdaten reads. Unset dates
            /// (MinValue) become eight blanks, so the offsets stay aligned.
            /// </summary>
            public string GetString()
            {
                string sContent = "RGD";
                sContent = sContent + StringUtilities.Fill(sRechnungsnummerGH, 10, ' ');
                sContent = sContent + StringUtilities.Fill(sBelegart, 2, ' ');

                sContent = sContent + UGLFileHandler.GetUGLDatum(dBelegdatum);

                sContent = sContent + StringUtilities.Fill(sWaehrung, 3, ' ');

                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblRechnungsbetragBrutto, 2), "0", 11);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblMehrwertsteuerBetrag, 2), "0", 11);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblMehrwertsteuerProzent, 2), "0", 5);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblRechnungsbetragNetto, 2), "0", 11);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblSkontobetrag1, 2), "0", 11);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblSkontoprozent1, 2), "0", 5);

                sContent = sContent + UGLFileHandler.GetUGLDatum(dSkontoDatum1);

                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblSkontobetrag2, 2), "0", 11);
                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblSkontoprozent2, 2), "0", 5);

                sContent = sContent + UGLFileHandler.GetUGLDatum(dSkontoDatum2);
                sContent = sContent + UGLFileHandler.GetUGLDatum(dNettoDatum);

                sContent = sContent + StringUtilities.PadRight(GetUGLWert(dblSkontoGesamtBetrag, 2), "0", 11);
                sContent = StringUtilities.Fill(sContent, 200, ' ');

                return sContent;
            }
        }
            #endregion

        #endregion

        #region Collectionclasses

        #region class UGLPositionenCollection
        /// <summary>
        /// Typed list of positions for UGLDocument. It implements ICustomTypeDescriptor so that a
        /// property grid shows each position as its own expandable entry instead of the
        /// collection's own properties. Most members forward to TypeDescriptor with
        /// noCustomTypeDesc set to true, which keeps those calls from coming back into this
        /// implementation.
        /// </summary>
        public class UGLPositionenCollection : System.Collections.CollectionBase, ICustomTypeDescriptor
            {
            #region Public Methods

            #region Public Property Performance

            #endregion

            #region Public Method Performance
            public void Add(UGLPosition item)
        {
                List.Add(item);
            }

            public void Remove(UGLPosition item)
            {
                this.List.Remove(item);
            }

            /// <summary>
            /// Read-only indexer that casts the stored object back to UGLPosition.
            /// </summary>
            public UGLPosition this[int index]
            {
                get { return (UGLPosition)(List[index]); }
            }
            #endregion
            #endregion

            #region Private Methods
            #region Private Property Performance
            #endregion

            #region Private Method Performance
            #endregion
            #endregion

            #region Implement Custom Type Descriptor
            public string GetClassName()
            {
                return TypeDescriptor.GetClassName(this, true);
            }

            public AttributeCollection GetAttributes()
            {
                return TypeDescriptor.GetAttributes(this, true);
            }

            public string GetComponentName()
            {
                return TypeDescriptor.GetComponentName(this, true);
            }

            public TypeConverter GetConverter()
            {
                return TypeDescriptor.GetConverter(this, true);
            }

            public EventDescriptor GetDefaultEvent()
            {
                return TypeDescriptor.GetDefaultEvent(this, true);
            }

            public PropertyDescriptor GetDefaultProperty()
            {
                return TypeDescriptor.GetDefaultProperty(this, true);
            }

            public object GetEditor(Type editorBaseType)
            {
                return TypeDescriptor.GetEditor(this, editorBaseType, true);
            }

            public EventDescriptorCollection GetEvents(Attribute[] attributes)
            {
                return TypeDescriptor.GetEvents(this, attributes, true);
            }

            public EventDescriptorCollection GetEvents()
            {
                return TypeDescriptor.GetEvents(this, true);
            }

            /// <summary>
            /// The collection owns every descriptor, because each descriptor reads its value
            /// through the collection by index.
            /// </summary>
            public object GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }

            /// <summary>
            /// The attribute filter is ignored, and the same per-position list is returned.
            /// </summary>
            public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return GetProperties();
            }

            /// <summary>
            /// Builds a new descriptor for each position on every call, and each descriptor keeps
            /// the index it had at that moment. After positions are added or removed, a grid
            /// showing the collection has to query again.
            /// </summary>
            public PropertyDescriptorCollection GetProperties()
            {
                // Create a collection object to hold property descriptors
                PropertyDescriptorCollection pds = new PropertyDescriptorCollection(null);

                // Iterate the list of positions
                for (int i = 0; i < List.Count; i++)
                {
                    // Create a property descriptor for the position and add to the property descriptor collection
                    UGLPositionenCollectionPropertyDescriptor pd = new UGLPositionenCollectionPropertyDescriptor(this, i);
                    pds.Add(pd);
                }
                // return the property descriptor collection
                return pds;
            }
            #endregion
        }
        #endregion

        #region class UGLPositionenCollectionPropertyDescriptor
        /// <summary>
        /// Presents one position as a property named "#" plus its index, with the display name
        /// "Position" plus index+1, so index 0 shows as Position 1. The value is fetched from the
        /// collection on each read.
        /// </summary>
        public class UGLPositionenCollectionPropertyDescriptor : PropertyDescriptor
        {
            private UGLPositionenCollection collection = null;
            private int index = -1;

            public UGLPositionenCollectionPropertyDescriptor(UGLPositionenCollection coll, int idx) : base("#" + idx.ToString(), null)
            {
                this.collection = coll;
                this.index = idx;
            }

            public override AttributeCollection Attributes
            {
                get
                {
                    return new AttributeCollection(null);
                }
            }

            public override bool CanResetValue(object component)
            {
                return true;
            }
            public override Type ComponentType
            {
                get
                {
                    return this.collection.GetType();
                }
            }

            public override string DisplayName
            {
                get
                {
                    UGLPosition position = this.collection[index];
                    string displayName = "Position " + (index+1).ToString();

                    return displayName;
                }
            }
            public override string Description
            {
                get
                {
                    return DisplayName;
                }
            }
            public override object GetValue(object component)
            {
                return this.collection[index];
            }
            public override bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
            public override string Name
            {
                get
                {
                    return "#" + index.ToString();
                }
            }
            /// <summary>
            /// Taken from the object stored at this index, so the grid can expand it with that
            /// object's own properties.
            /// </summary>
            public override Type PropertyType
            {
                get
                {
                    return this.collection[index].GetType();
                }
            }
            public override void ResetValue(object component) { }

            public override bool ShouldSerializeValue(object component)
            {
                return true;
            }

            /// <summary>
            /// Assignments through the grid do nothing here. Because GetValue returns the stored
            /// position object, edits reach it through its own expanded properties.
            /// </summary>
            public override void SetValue(object component, object value) { }
        }
        #endregion

        #region class UGLPositionenCollectionConverter
        /// <summary>
        /// Shows the collection's row in a property grid as a count, so three positions appear as
        /// "3 Position(en)". Every other conversion uses the expandable base behaviour.
        /// </summary>
        internal class UGLPositionenCollectionConverter : ExpandableObjectConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
            {
                if ((destType == typeof(string)) && (value is UGLPositionenCollection))
                {
                    UGLPositionenCollection cc = (UGLPositionenCollection)value;
                    return DataHandler.CString(cc.Count) + " Position(en)";
                }

                return base.ConvertTo(context, culture, value, destType);
            }
        }
        #endregion
        #endregion

        
    }

}
