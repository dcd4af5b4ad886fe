/*
 * Downloads the daily euro exchange-rate XML from the address in Url, parses it, and offers the
 * rates as a list, as a lookup by currency code and as a DataTable. The constructor runs Init,
 * which stores the parsed document in _doc, and then FillList, which reads the Cube elements of
 * _doc into _lstCurrencies. That order matters because FillList reads only the stored document,
 * never the network. Display names come from the fixed German table built by Waehrungen, not from
 * the feed. Download and parse failures are swallowed, so a failed fetch leaves an empty list and
 * a default date rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Data;
using System.Net;

namespace ZallaFen
{
    /// <summary>
    /// Holds one snapshot of the rates per instance. To get newer rates, create a new instance,
    /// because nothing here fetches again once a list exists.
    /// </summary>
    public class EZBCurrencies : IDisposable
    {

        /// <summary>
        /// Parsed feed. It stays null until Init creates it, and Dispose sets it back to null.
        /// </summary>
        private XmlDocument _doc = null;
        /// <summary>
        /// Rates in document order. FillList replaces the whole list on every call.
        /// </summary>
        private List<EZBCurrency> _lstCurrencies = null;
        /// <summary>
        /// Stays default(DateTime) unless FillList reads a Cube element that has exactly one
        /// attribute.
        /// </summary>
        private DateTime _date;
        /// <summary>
        /// Cache filled by the first call to Waehrungen and reused by every later name lookup on
        /// this instance.
        /// </summary>
        private DataTable _dtCurrencyNames = null;
        /// <summary>
        /// The response bytes are always decoded with this encoding, whatever charset the server
        /// declares.
        /// </summary>
        private Encoding _enc = System.Text.Encoding.UTF8;

        /// <summary>The address of the ECB's daily rates (a setting: tests point it at this machine).</summary>
        public static string Url = "https://www.ecb.europa.eu/stats/eurofxref/eurofxref-daily.xml";

        /// <summary>
        /// Construction makes a synchronous network request. The instance is still usable if that
        /// request fails: the list is then empty.
        /// </summary>
        public EZBCurrencies()
        {
            Init();
            FillList();
        }

        /// <summary>
        /// Fills _doc from the current Url. It does not touch _lstCurrencies, so FillList must run
        /// afterwards for new data to become visible.
        /// </summary>
        private void Init()
        {
            // https://www.ecb.europa.eu/stats/eurofxref/eurofxref-daily.xml
            string sURL = GetURL();

            // Runs before the WebClient is created and before any download is made.
            RoutinesWin32.PrepareWebClientForSSL();
            WebClient wcClient = new WebClient();
            string sContent = "";
            try
            {
                // https
                byte[] raw = wcClient.DownloadData(sURL);
                // Decodes the whole response as UTF-8 before parsing, so the XML declaration's
                // encoding is not what picks the decoder.
                sContent = _enc.GetString(raw);

                // _doc is replaced before LoadXml runs. A malformed response therefore leaves an
                // empty document, not a previous one, and FillList then finds no Cube elements.
                _doc = new XmlDocument();
                _doc.LoadXml(sContent);

                wcClient.Dispose();

            }
            catch (WebException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Abrufdatum
        /// </summary>
        public DateTime Abrufdatum
        {
            // Gives the date read from the feed, or DateTime.MinValue when no dated element was
            // found.
            get { return _date; }
        }

        /// <summary>
        /// Waehrungsliste (List<EZBCurrency>)
        /// </summary>
        public List<EZBCurrency> Waehrungsliste
        {
            // Returns the live list, not a copy. Changes made by a caller are seen by
            // GetAktuellerKurs, FindInList and GetWaehrungsliste.
            get { return _lstCurrencies; }
        }

        /// <summary>
        /// Waehrungsdaten (DataTable)
        /// </summary>
        /// <returns></returns>
        public DataTable GetWaehrungsliste()
        {
            // Builds a new table on each call from the current list. Nothing is cached here,
            // unlike Waehrungen.
            DataTable dt = new DataTable("Waehrungen");
            DataRow drDataRow;
            DataColumn dc;

            dc = new DataColumn("Kuerzel", Type.GetType("System.String"));
            dt.Columns.Add(dc);
            // The true argument makes Kuerzel the primary key. A duplicate code in the list
            // therefore makes Rows.Add throw a ConstraintException.
            dt.Constraints.Add("ID", dc, true);
            dc = new DataColumn("Name", Type.GetType("System.String"));
            dt.Columns.Add(dc);
            dc = new DataColumn("Kurs", Type.GetType("System.Double"));
            dt.Columns.Add(dc);
            dc = new DataColumn("Description1", Type.GetType("System.String"));
            dt.Columns.Add(dc);
            dc = new DataColumn("Description2", Type.GetType("System.String"));
            dt.Columns.Add(dc);

            foreach (EZBCurrency c in _lstCurrencies)
            {
                drDataRow = dt.NewRow();
                drDataRow["Name"] = c.Name;
                drDataRow["Kuerzel"] = c.Kuerzel;
                drDataRow["Kurs"] = c.Kurs;
                // Kurs.ToString() uses the current culture. A rate of 1.0812 for USD gives "1 € =
                // 1.0812 USD", or "1 € = 1,0812 USD" under a German culture.
                drDataRow["Description1"] = "1 € = " + c.Kurs.ToString() + " " + c.Kuerzel;
                // Gives the inverse rate rounded to five decimals. For 1.0812, 1/1.0812 =
                // 0.924898…, which rounds to 0.9249, so the text is "1 USD = 0.9249 €".
                drDataRow["Description2"] = "1 " + c.Kuerzel + " = " + Math.Round(1 / c.Kurs, 5) + " €";
                dt.Rows.Add(drDataRow);
            }

            return dt;
        }

        /// <summary>
        /// Gibt den aktuellen Kurs einer Waehrung ohne Buchungskosten als Double zurueck
        /// Rueckgabewert: Kurs, 1 wenn die Waehrung nicht gefunden wurde
        /// </summary>
        /// <returns></returns>
        public double GetAktuellerKurs(string sWaehrung)
        {
            // Returned unchanged when the code is not in the list. A caller therefore cannot tell
            // a missing currency from a real rate of 1.
            double dRueckgabe = 1;

            // Reloads only when no list exists. An empty list left by a failed download counts as
            // existing, so no fetch is made here in that case.
            if (_lstCurrencies == null)
            {
                Init();
                FillList();
            }

            // The match is exact and case-sensitive: "usd" does not find "USD" and so yields 1.
            EZBCurrency c = FindInList(sWaehrung);
            if (c != null)
            {
                dRueckgabe = c.Kurs;
            }

            return dRueckgabe;
        }

        /// <summary>
        /// Vollstaendige Waehrungsliste abrufen
        /// </summary>
        /// <returns></returns>
        public DataTable Waehrungen()
        {
            // Later calls return this same table object, so rows a caller adds or edits change the
            // names FillList assigns afterwards.
            if (_dtCurrencyNames != null)
                return _dtCurrencyNames;
            
            _dtCurrencyNames = new DataTable("Waehrungen");

            DataRow drDataRow;

            DataColumn dc = new DataColumn("Name", Type.GetType("System.String"));
            _dtCurrencyNames.Columns.Add(dc);
            dc = new DataColumn("Kuerzel", Type.GetType("System.String"));
            _dtCurrencyNames.Columns.Add(dc);

            // Rows are lookup data only. A code listed here but absent from the feed produces no
            // rate, and a feed code missing here gets an empty Name.
            drDataRow = _dtCurrencyNames.NewRow(); // USD
            drDataRow["Name"] = "US Dollar";
            drDataRow["Kuerzel"] = "USD";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // JPY
            drDataRow["Name"] = "Japanischer Yen";
            drDataRow["Kuerzel"] = "JPY";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // BGN
            drDataRow["Name"] = "Bulgarischer Lew";
            drDataRow["Kuerzel"] = "BGN";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // CZK
            drDataRow["Name"] = "Tschechische Krone";
            drDataRow["Kuerzel"] = "CZK";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // DKK
            drDataRow["Name"] = "Dänische Krone";
            drDataRow["Kuerzel"] = "DKK";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // EEK
            drDataRow["Name"] = "Estnische Krone";
            drDataRow["Kuerzel"] = "EEK";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // GBP
            drDataRow["Name"] = "Pfund Sterling";
            drDataRow["Kuerzel"] = "GBP";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // HUF
            drDataRow["Name"] = "Ungarischer Forint";
            drDataRow["Kuerzel"] = "HUF";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // LTL
            drDataRow["Name"] = "Litauischer Litas";
            drDataRow["Kuerzel"] = "LTL";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // LVL
            drDataRow["Name"] = "Lettische Lats";
            drDataRow["Kuerzel"] = "LVL";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // PLN
            drDataRow["Name"] = "Polnischer Zloty";
            drDataRow["Kuerzel"] = "PLN";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // RON
            drDataRow["Name"] = "Rumänischer Leu";
            drDataRow["Kuerzel"] = "RON";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // SEK
            drDataRow["Name"] = "Schwedische Krone";
            drDataRow["Kuerzel"] = "SEK";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // SKK
            drDataRow["Name"] = "Slowakische Krone";
            drDataRow["Kuerzel"] = "SKK";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // CHF
            drDataRow["Name"] = "Schweizer Franken";
            drDataRow["Kuerzel"] = "CHF";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // ISK
            drDataRow["Name"] = "Isländische Krone";
            drDataRow["Kuerzel"] = "ISK";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // NOK
            drDataRow["Name"] = "Norwegische Krone";
            drDataRow["Kuerzel"] = "NOK";
            _dtCurrencyNames.Rows.Add(drDataRow);
             
            drDataRow = _dtCurrencyNames.NewRow(); // HRK
            drDataRow["Name"] = "Kroatische Kuna";
            drDataRow["Kuerzel"] = "HRK";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // RUB
            drDataRow["Name"] = "Russischer Rubel";
            drDataRow["Kuerzel"] = "RUB";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // TRY
            drDataRow["Name"] = "Türkische Lira";
            drDataRow["Kuerzel"] = "TRY";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // AUD
            drDataRow["Name"] = "Australischer Dollar";
            drDataRow["Kuerzel"] = "AUD";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // BRL
            drDataRow["Name"] = "Brasilianischer Real";
            drDataRow["Kuerzel"] = "BRL";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // CAD
            drDataRow["Name"] = "Kanadischer Dollar";
            drDataRow["Kuerzel"] = "CAD";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // CNY
            drDataRow["Name"] = "Chinesischer Yuan Renminbi";
            drDataRow["Kuerzel"] = "CNY";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // HKD
            drDataRow["Name"] = "Hong Kong Dollar";
            drDataRow["Kuerzel"] = "HKD";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // IDR
            drDataRow["Name"] = "Indonesische Rupien";
            drDataRow["Kuerzel"] = "IDR";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // KRW
            drDataRow["Name"] = "Südkoreanischer Won";
            drDataRow["Kuerzel"] = "KRW";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // MXN
            drDataRow["Name"] = "Mexikanischer Peso";
            drDataRow["Kuerzel"] = "MXN";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // MYR
            drDataRow["Name"] = "Malaysischer Ringgit";
            drDataRow["Kuerzel"] = "MYR";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // NZD
            drDataRow["Name"] = "Neuseeland Dollar";
            drDataRow["Kuerzel"] = "NZD";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // PHP
            drDataRow["Name"] = "Philippinischer Peso";
            drDataRow["Kuerzel"] = "PHP";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // SGD
            drDataRow["Name"] = "Singapur Dollar";
            drDataRow["Kuerzel"] = "SGD";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // THB
            drDataRow["Name"] = "Thailändisches Baht";
            drDataRow["Kuerzel"] = "THB";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // ZAR
            drDataRow["Name"] = "Südafrikanischer Rand";
            drDataRow["Kuerzel"] = "ZAR";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // Israeli New Sheqel
            drDataRow["Name"] = "Israelische Schekel";
            drDataRow["Kuerzel"] = "ILS";
            _dtCurrencyNames.Rows.Add(drDataRow);

            drDataRow = _dtCurrencyNames.NewRow(); // Indian Rupee
            drDataRow["Name"] = "Indische Rupien";
            drDataRow["Kuerzel"] = "INR";
            _dtCurrencyNames.Rows.Add(drDataRow);
           
            return _dtCurrencyNames;
        }

        #region "Private Functions"

        /// <summary>
        /// Eigenschaften der EZBCurrency-Klasse
        /// </summary>
        public class EZBCurrency
        {
            string _Name;
            string _Kuerzel;
            double _Kurs;

            /// <summary>
            /// All three values are fixed at construction, and the properties only read them back.
            /// </summary>
            public EZBCurrency(string Currencyname, string Kuerzel, double Kurs)
            {
                _Name = Currencyname;
                _Kuerzel = Kuerzel;
                _Kurs = Kurs;
            }

            public string Name
            {
                get { return _Name; }
            }

            public string Kuerzel
            {
                get { return _Kuerzel; }
            }

            public double Kurs
            {
                get { return _Kurs; }
            }
        }

        /// <summary>
        /// Wandelt das aus den Waehrungen sich ergebene Kuerzel in den vollstaendigen Namen um.
        /// </summary>
        /// <param name="sKuerzel"></param>
        /// <returns></returns>
        private string GetNameFromKuerzel(string sKuerzel)
        {
            string sRueckgabe = "";
            // Doubling single quotes keeps a code inside the Select filter literal, for example
            // O'X becomes Kuerzel='O''X'. A null code is searched as the empty string, which
            // matches no row.
            DataRow[] drFound = Waehrungen().Select("Kuerzel='" + (sKuerzel ?? "").Replace("'", "''") + "'");
            if (drFound.Length > 0)
            {
                // If a code appeared twice in the table, the first row would win. An unknown code
                // returns the empty string.
                sRueckgabe = drFound[0]["Name"].ToString();
            }

            return sRueckgabe;
        }

        /// <summary>
        /// Gibt das angeforderte Kuerzel zurueck
        /// </summary>
        /// <param name="sKuerzel"></param>
        /// <returns></returns>
        private EZBCurrency FindInList(string sKuerzel)
        {
            EZBCurrency c = null;
            EZBCurrency cRueckgabe = null;
            // Linear scan in list order that stops at the first match. It returns null when
            // nothing matches, and GetAktuellerKurs turns that null into its default of 1.
            for (int i = 0; i < _lstCurrencies.Count; i++)
            {
                c = _lstCurrencies[i];
                // String == compares ordinally and is case-sensitive, and a null sKuerzel matches
                // no currency because every listed code is non-empty.
                if (c.Kuerzel == sKuerzel)
                {
                    cRueckgabe = c;
                    break;
                }
            }

            return cRueckgabe;
        }

        /// <summary>
        /// Befuellt die Liste mit den einzelnen Waehrungseigenschaften
        /// </summary>
        private void FillList()
        {
            // A new list is built on every call, so references that callers got from
            // Waehrungsliste earlier keep the old entries.
            _lstCurrencies = new List<EZBCurrency>();
            _lstCurrencies.Clear();

            EZBCurrency vo_Currency;
            string sCurrencyname = "";
            string sKuerzel = "";
            double dKurs = 0;

            XmlNode currNode;
            // NodeList gives null when _doc is null. ListCount turns that into 0, so a failed
            // download ends with an empty list instead of an exception.
            XmlNodeList xnlList = NodeList("Cube");

            // handelt es sich um Fremdwaehrungen
            if (ListCount(xnlList) > 0)
            {
                for (int i = 0; i < xnlList.Count; i++)
                {
                    // Each Cube element is classified by its attribute count. Exactly one
                    // attribute is read as the time attribute, exactly two as currency and rate,
                    // and any other count, including none, is skipped.
                    currNode = xnlList.Item(i);

                    // Zeitangabe ist transportiert
                    if (currNode.Attributes.Count == 1)
                        _date = DataHandler.CDate(currNode.Attributes.GetNamedItem("time").Value);

                    // Waehrungseigenschaften
                    if (currNode.Attributes.Count == 2)
                    {
                        // The currency and rate attributes are read by name, so their order in the
                        // element does not matter.
                        sKuerzel = currNode.Attributes.GetNamedItem("currency").Value;
                        // The rate uses a dot as decimal separator, for example "1.0812", and is
                        // parsed with the invariant culture, independent of the current culture;
                        // a rate that does not parse gives 0.
                        double.TryParse(currNode.Attributes.GetNamedItem("rate").Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dKurs);
                        // The first lookup builds the Waehrungen table. When the code is not in
                        // that table, the name is the empty string, but the currency is still
                        // added.
                        sCurrencyname = GetNameFromKuerzel(sKuerzel);

                        // An element with an empty currency code is dropped, so every entry in the
                        // list has a non-empty Kuerzel.
                        if (!String.IsNullOrEmpty(sKuerzel))
                        {
                            vo_Currency = new EZBCurrency(sCurrencyname, sKuerzel, dKurs);
                            _lstCurrencies.Add(vo_Currency);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gibt die benoetigte URL zurueck
        /// </summary>
        /// <returns></returns>
        private string GetURL()
        {
            // Reads the static Url at call time, so a changed Url affects the next Init on any
            // instance.
            string sRueckgabe = Url;

            return sRueckgabe;
        }

        /// <summary>
        /// Returns the elements whose tag name matches, in document order, or null when no document
        /// is loaded or the search throws.
        /// </summary>
        private XmlNodeList NodeList(string sSearchName)
        {
            try
            {
                XmlNodeList xnlList = null;
                if (_doc != null)
                  {
                    // An empty search name means every element, through the "*" wildcard.
                    if (sSearchName == "")
                    {
                      xnlList = _doc.GetElementsByTagName("*");
                    }
                    else
                    {
                      xnlList = _doc.GetElementsByTagName(sSearchName);
                    }
                }
                
                return xnlList;
            }
            catch
            {
                // Any failure here becomes null, which callers treat the same as an empty result
                // through ListCount.
                return null;
            }
        }

        /// <summary>
        /// Treats a null list as having no nodes, so callers can test the count without checking
        /// for null first.
        /// </summary>
        private int ListCount(XmlNodeList list)
        {
            if (list != null)
            {
                return list.Count;
            }
            else
            {
                return 0;
            }
        }

        #endregion

        /// <summary>
        /// Only drops the parsed document. The rate list and the cached name table stay readable
        /// after Dispose.
        /// </summary>
        public void Dispose()
        {
          if (_doc != null)
          {
            _doc = null;
          }
        }
    }


}
