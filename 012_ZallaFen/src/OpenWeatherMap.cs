/*
 * Downloads an OpenWeatherMap forecast as XML for one place and turns it into a list of ForeCast
 * objects. Either constructor stores the location and country, then Init builds the request URL,
 * downloads and parses the document, and calls FillList, so all the work happens during
 * construction. FillList reads each time entry of the first forecast element into shared scratch
 * fields, which ResetVariables clears before each entry, and copies them into a new ForeCast.
 * Callers then read ForeCasts or pick one entry per day with GetFirstItem or GetFirstItemAfter12.
 * When something fails, the list stays null or is only partly filled, and CurrentLocation returns
 * an error text instead of the location.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;

using System.Net;

namespace ZallaFen
{
    public class OpenWeatherMap : IDisposable
    {
        /*
         * Infos unter http://api.openweathermap.org/
         * 
         */
        private static string _msApiKey = "YOUR_OPENWEATHERMAP_API_KEY";

        /// <summary>
        /// Parsed forecast response. Init sets it, NodeList reads it, and Dispose drops the
        /// reference again.
        /// </summary>
        private XmlDocument _docForecast;
        /// <summary>
        /// Null until FillList runs. FillList creates the list before it parses any entry, so the
        /// list can be empty or partly filled when parsing stops on an exception.
        /// </summary>
        private List<ForeCast> _lstForeCasts;

        /// <summary>
        /// CurrentLocation returns this text when there is no forecast. Init replaces it with a
        /// download error text or a general error text when it fails.
        /// </summary>
        private string _sNoData = "Keine Daten vorhanden !";
        private Encoding _enc = Encoding.UTF8;
        private string _msUrlCity = "http://api.openweathermap.org/data/2.5/weather?q=";
        /// <summary>
        /// Init picks between the zip and city forecast endpoints, depending on whether the
        /// location is numeric.
        /// </summary>
        private string _msUrlCityForecast = "http://api.openweathermap.org/data/2.5/forecast?q=";
        private string _msUrlZip = "http://api.openweathermap.org/data/2.5/weather?zip=";
        private string _msUrlZipForecast = "http://api.openweathermap.org/data/2.5/forecast?zip=";
        /// <summary>
        /// Query suffixes are appended after the location in this order: XML output, the app id
        /// built from _msApiKey, German descriptions and metric units, which report wind speed in
        /// metres per second as CalcKmh expects.
        /// </summary>
        private string _msUrlMode = "&mode=xml"; //(oder html)
        private string _msAppID = "&APPID=" + _msApiKey;
        private string _msLanguageCode = "&lang=de";
        private string _msUnits = "&units=metric";
        private string _sLocation = "";
        private string _sCountry = "";
        /// <summary>
        /// Scratch fields for one forecast entry, filled by FillList and passed to the ForeCast
        /// constructor. Nothing in this class ever sets sDayOfWeek, so ForeCast derives the day
        /// name from the start time.
        /// </summary>
        private DateTime dDateFrom = DateTime.Parse("1900-01-01");
        private DateTime dDateTo = DateTime.Parse("1900-01-01");
        private double dTemperatureLow = 0;
        private double dTemperatureHigh = 0;
        private string sWind = "";
        private string sWindSpeed = "";
        private string sHumidity = "";
        private string sCondition = "";
        private string sPressure = "";
        private string sDayOfWeek = "";
        private string sIconPath = "";

        /// <summary>
        /// Initialisiert die OpenWeatherMap Klasse
        /// </summary>
        /// <param name="Place">Ort und Land (Bad Väslau, AT / 2547)</param>
        public OpenWeatherMap(string Place)//: Ort/Land bzw. ZipCode  (Bad Väslau, AT / 2547)
        {
            // Without a comma, the whole text is the location and the country defaults to AT. With
            // a comma, the part before it is the location and the part after it the country, e.g.
            // "2547,AT" gives location 2547 and country AT. Nothing is trimmed, and parts after a
            // second comma are ignored.
            if (!Place.Contains(","))
            {
                _sLocation = Place;
                _sCountry = "AT";
            }
            else
            {
                _sLocation = Place.Split(',')[0];
                _sCountry = Place.Split(',')[1];
            }
            // Init downloads and parses right away, so once the constructor returns the object is
            // either fully loaded or in its error state.
            Init();
        }

        /// <summary>
        /// Initialisiert die OpenWeatherMap Klasse
        /// </summary>
        /// <param name="Location">Ort</param>
        /// <param name="Country">Land</param>
        public OpenWeatherMap(string Location, string Country)//: Ort, Land
        {
            // Location and Country are stored as given. Unlike the one-argument constructor, this
            // one splits nothing.
            if (!Location.Contains(","))
            {
                _sLocation = Location;
                _sCountry = Country;
            }
            else
            {
                _sLocation = Location;
                _sCountry = Country;
            }
            Init();
        }

        private void Init()
        {
            string sDataUrl = "";
            // Example: location 2547 with country AT is numeric, so the zip forecast endpoint gets
            // "zip=2547,AT" followed by the mode, app id, language and unit suffixes. A city name
            // such as Wien goes to the city endpoint as "q=Wien,AT".
            if (DataHandler.IsNumeric(_sLocation))
            {
                sDataUrl = _msUrlZipForecast + _sLocation + "," + _sCountry + _msUrlMode + _msAppID + _msLanguageCode + _msUnits;
            }
            else
            {
                sDataUrl = _msUrlCityForecast + _sLocation + "," + _sCountry + _msUrlMode + _msAppID + _msLanguageCode + _msUnits;
            }
            RoutinesWin32.PrepareWebClientForSSL();
            WebClient webClient = new WebClient();
            try
            {
                byte[] bDoc = webClient.DownloadData(sDataUrl);
                // The bytes are always decoded as UTF-8 here, whatever the response headers say.
                // RSSReader, by contrast, reads the charset from the headers.
                string sDoc = _enc.GetString(bDoc);
                _docForecast = new XmlDocument();
                // With a null XmlResolver, LoadXml does not resolve external DTDs or entities
                // named in the response.
                _docForecast.XmlResolver = null;
                _docForecast.LoadXml(sDoc);
                webClient.Dispose();

                // FillList runs only after a successful download and parse, so _lstForeCasts stays
                // null when either of them fails.
                FillList();
            }
            catch (WebException)
            {
                // Download errors and other errors set different messages. Both leave
                // _lstForeCasts null, and CurrentLocation then reports the message.
                _sNoData = "Es trat ein Fehler beim Download auf !";
            }
            catch (Exception)
            {
                _sNoData = "Es trat ein Fehler auf !";
            }
        }

        /// <summary>
        /// Returns the list itself, not a copy. It is null when Init failed before FillList ran.
        /// </summary>
        public List<ForeCast> ForeCasts
        {
            get { return _lstForeCasts; }
        }
        public string CurrentLocation
        {
            get
            {
                string result = _sNoData;
                // Reports the location only when at least one entry was parsed. Otherwise it
                // returns the current _sNoData text, such as the download error message.
                if (_lstForeCasts != null && _lstForeCasts.Count > 0)
                {
                    result = _sLocation;
                }
                return result;
            }
        }

        /// <summary>
        /// Only drops the reference to the parsed document; the forecast list can still be read
        /// after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (_docForecast != null)
            {
                _docForecast = null;
            }
        }


        /// <summary>
        /// Null or empty input gives DateTime.MinValue instead of an exception. Any other text goes
        /// to DateTime.Parse, so an unparseable value throws into FillList's catch.
        /// </summary>
        private DateTime GetDateTime(string sDateString)
        {
            if (string.IsNullOrEmpty(sDateString))
            {
                return DateTime.MinValue;
            }
            else
            {
                return DateTime.Parse(sDateString);
            }
        }

        private void FillList()
        {
            ForeCast foreCastItem;
            try
            {
                // Only the first forecast element is read. Each of its child nodes is treated as
                // one time entry, and its first two attributes are the start and end times.
                XmlNodeList nodeListStart = NodeList("forecast");
                _lstForeCasts = new List<ForeCast>();
                if (nodeListStart.Count > 0)
                {
                    XmlNode result = nodeListStart[0];
                    // Attributes are read by position, so a missing attribute or an unparseable
                    // number throws. The empty catch then ends the loop and keeps the entries
                    // added so far.
                    for (int i = 0; i < result.ChildNodes.Count; i++)
                    {
                        // Clears the condition, wind direction, humidity, pressure, temperatures
                        // and icon path, so a child element missing from this entry leaves that
                        // value empty or zero instead of keeping the previous entry's value.
                        ResetVariables();
                        dDateFrom = GetDateTime(result.ChildNodes[i].Attributes[0].InnerText);
                        dDateTo = GetDateTime(result.ChildNodes[i].Attributes[1].InnerText);

                        foreach (XmlNode node in result.ChildNodes[i].ChildNodes)
                        {
                            // Children with any other name are ignored. Each case picks attributes
                            // by index, so the code depends on the attribute order in the
                            // response.
                            switch (node.Name)
                            {
                                case "symbol":
                                    sCondition = node.Attributes[1].InnerText; //Bedingungen, Beispiel: "Regenwolken"
                                    // The icon code in the third attribute becomes an image URL.
                                    // For example, the code 10d gives the 10d.png icon under the
                                    // img/w path.
                                    sIconPath = "http://openweathermap.org/img/w/" + node.Attributes[2].InnerText + ".png";   //Icon für den Tag, Beispiel: <Bildpfad>
                                    break;
                                case "windDirection":
                                    // The third attribute holds the English direction name,
                                    // translated by ReplaceWind, and the first holds the degrees,
                                    // rounded with DataHandler.CInt. The dot is replaced by a
                                    // comma before parsing with de-DE, so "210.5" is read as 210.5
                                    // and not as 2105.
                                    sWind = "Wind aus " + ReplaceWind(node.Attributes[2].InnerText) + " (" + DataHandler.CInt(Convert.ToDouble(node.Attributes[0].InnerText.Replace(".", ","), CultureInfo.GetCultureInfo("de-DE"))) + "°)"; //Windrichtung, Beispiel: "Wind aus Süd-Süd-West (210°)"
                                    break;
                                case "windSpeed":
                                    // The speed comes from the first attribute and is converted by
                                    // CalcKmh. For example, 6.1 m/s becomes 6.1 * 3600 / 1000 =
                                    // 21.96 km/h before it is formatted into the text.
                                    sWindSpeed = " mit " + CalcKmh(Convert.ToDouble(node.Attributes[0].InnerText.Replace(".", ","), CultureInfo.GetCultureInfo("de-DE"))) + " Km/h";  //Windgeschwindigkeit, Beispiel: "mit 22 km/h"
                                    break;
                                case "temperature":
                                    // The maximum is the fourth attribute and the minimum the
                                    // third. Both use the same dot-to-comma conversion as the wind
                                    // values.
                                    dTemperatureHigh = Convert.ToDouble(node.Attributes[3].InnerText.Replace(".", ","), CultureInfo.GetCultureInfo("de-DE"));    //Tageshöchsttemperatur, Beispiel: "14.0"°C
                                    dTemperatureLow = Convert.ToDouble(node.Attributes[2].InnerText.Replace(".", ","), CultureInfo.GetCultureInfo("de-DE"));     //Tagestiefsttemperatur, Beispiel: "8.0"°C
                                    break;
                                case "pressure":
                                    // Puts the unit (second attribute) before the value (first
                                    // attribute).
                                    sPressure = node.Attributes[1].InnerText + " " + node.Attributes[0].InnerText; //Luftdruck, Beispiel: hPa 1019
                                    break;
                                case "humidity":
                                    // Puts the value (first attribute) before the unit (second
                                    // attribute).
                                    sHumidity = "relative Luftfeuchtigkeit " + node.Attributes[0].InnerText + " " + node.Attributes[1].InnerText; //Luftfeuchtigkeit, Beispiel: "relative Luftfeuchtigkeit 53 %"
                                    break;

                            }

                        }
                        foreCastItem = new ForeCast(sCondition, dDateFrom, dDateTo, dTemperatureLow, dTemperatureHigh, sDayOfWeek, sWind, sWindSpeed, sHumidity, sPressure, sIconPath);
                        // Entries are added in document order. GetFirstItem and
                        // GetFirstItemAfter12 return the first match in that order.
                        _lstForeCasts.Add(foreCastItem);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Erste ForeCast eines Tages
        /// </summary>
        public ForeCast GetFirstItem(DateTime dDate)
        {
            // Compares only the calendar date of each start time, so any time on a given day finds
            // the first entry that starts that day. The result is null if no entry matches or the
            // list is null.
            ForeCast result = null;
            if (_lstForeCasts != null)
            {
                for (int i = 0; i < _lstForeCasts.Count; i++)
                {
                    if (DataHandler.CDateOnly(_lstForeCasts[i].DateFrom) == DataHandler.CDateOnly(dDate))
                    {
                        result = _lstForeCasts[i];
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// ForeCast ab 12 Uhr des Tages
        /// </summary>
        public ForeCast GetFirstItemAfter12(DateTime dDate)
        {
            // Returns the first entry that starts at or after noon of the given date. If that day
            // has no entry from noon on, the first entry of a later day is returned instead. The
            // result is null only when no entry starts after that noon.
            ForeCast result = null;
            if (_lstForeCasts != null)
            {
                for (int i = 0; i < _lstForeCasts.Count; i++)
                {
                    if (_lstForeCasts[i].DateFrom >= DataHandler.CDateOnly(dDate).AddHours(12))
                    {
                        result = _lstForeCasts[i];
                        break;
                    }
                }
            }
            return result;
        }

        private string ReplaceWind(string sWind)
        {
            // Lowercases the text and translates the English direction words; "west" is left as it
            // is. For example, "South-southwest" becomes "süd-südwest" before
            // StringUtilities.UppercaseFirst is applied.
            string result = sWind.ToLower().Replace("north", "nord").Replace("south", "süd").Replace("east", "ost");
            return StringUtilities.UppercaseFirst(result);
        }

        /// <summary>
        /// Rechnet Meter pro Sekunde in Kilometer pro Stunde um
        /// </summary>
        private double CalcKmh(double dblMpS)
        {
            //Meter pro Sekunde mal 3600, geteilt durch 1000
            return Math.Round(dblMpS * 3600 / 1000, 2);
        }

        private void ResetVariables()
        {
            sWind = "";
            sHumidity = "";
            sCondition = "";
            sPressure = "";
            dTemperatureLow = 0;
            dTemperatureHigh = 0;
            sIconPath = "";            
        }

        /// <summary>
        /// An empty name matches every element. With no parsed document, or on any exception, the
        /// result is null.
        /// </summary>
        private XmlNodeList NodeList(string sSearchName)
        {
            try
            {
                XmlNodeList result = null;
                if (_docForecast != null)
                {
                    if (sSearchName == "")
                    {
                        result = _docForecast.GetElementsByTagName("*");
                    }
                    else
                    {
                        result = _docForecast.GetElementsByTagName(sSearchName);
                    }
                }
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Treats a null list as having zero entries.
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

        /// <summary>
        /// One forecast time entry. Its values are set only in the constructor and read through
        /// getter-only properties.
        /// </summary>
        public class ForeCast
        {
            private string _Condition;
            private DateTime _DateFrom;
            private DateTime _DateTo;
            private double _TemperatureLow;
            private double _TemperatureHigh;
            private string _Wind;
            private string _WindSpeed;
            private string _DayOfWeek;
            private string _Humidity;
            private string _IconPath;
            private string _Pressure;

            public ForeCast(string Condition, DateTime dateFrom, DateTime dateTo, double TemperatureLow, double TemperatureHigh, string DayOfWeek, string Wind, string WindSpeed, string Humidity, string Pressure, string IconPath)
            {
                _Condition = Condition;
                _DateFrom = dateFrom;
                _DateTo = dateTo;
                // An empty DayOfWeek is replaced by the first two letters of
                // DateTimeUtilities.Dayname for the start date plus a dot, so a name starting with
                // "Mo" gives "Mo.". A name shorter than two characters would make Substring throw.
                if (DayOfWeek == "")
                {
                    _DayOfWeek = DateTimeUtilities.Dayname(dateFrom).Substring(0, 2) + ".";
                }
                else
                {
                    _DayOfWeek = DayOfWeek;
                }
                _Wind = Wind;
                _WindSpeed = WindSpeed;
                _TemperatureHigh = TemperatureHigh;
                _TemperatureLow = TemperatureLow;
                _Pressure = Pressure;
                _Humidity = Humidity;
                _IconPath = IconPath;
            }

            public string Condition
            {
                get { return _Condition; }
            }
            public string Humidity
            {
                get { return _Humidity; }
            }
            public string DayOfWeek
            {
                get { return _DayOfWeek; }
            }
            public string IconPath
            {
                get { return _IconPath; }
            }
            public string Wind
            {
                get { return _Wind; }
            }
            public string WindSpeed
            {
                get { return _WindSpeed; }
            }
            public DateTime DateFrom
            {
                get { return _DateFrom; }
            }
            public DateTime DateTo
            {
                get { return _DateTo; }
            }
            public double TemperatureLow
            {
                get { return _TemperatureLow; }
            }
            public double TemperatureHigh
            {
                get { return _TemperatureHigh; }
            }
        }
    }
}
