/*
 * Geocodes one free-text place through an XML geocoding web service and exposes the reply's
 * status, coordinates and formatted address as strings. The constructor sends the request
 * synchronously and keeps the parsed XmlDocument. Each property then searches that document by
 * element name on first read and caches a non-empty result. When the request or parsing fails, the
 * document stays null and every property returns an empty string. Static helpers build or open map
 * links from one address to another.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Xml;

namespace ZallaFen
{
    public class GoogleMaps : IDisposable
    {
        /// <summary>
        /// Decrypted once, when the class is first used, and appended to every geocode request.
        /// </summary>
        public static string ApiKey = ZallaFen.Encryption.AESEncryption.DecryptText(@"<ENCRYPTED_API_KEY>", "<DECRYPTION_PASSPHRASE>");

        /// <summary>The geocoder's address (a setting: tests point it at this machine).</summary>
        public static string GeocodeUrl = "https://maps.google.com/maps/api/geocode/xml";


        private XmlDocument _doc = null;
        private Encoding _enc = Encoding.UTF8;
        /// <summary>
        /// Holds the address after ParseLocation, ready to be placed into the query string.
        /// </summary>
        private string _sLocation = "";

        private string _status = "";
        private string _latitude = "";
        private string _longitude = "";
        private string _adressFormated = "";

        /// <summary>
        /// Network access happens here, before any property is read; a failed request raises
        /// nothing and shows up only as empty properties.
        /// </summary>
        public GoogleMaps(string Place)
        {
            this._sLocation = ParseLocation(Place);
            this.Init();
        }
        private void Init()
        {
            // language=de asks the service for German-language results.
            string sUrl = GeocodeUrl + "?address=" + _sLocation + "&language=de&sensor=false&key="+ApiKey;

            RoutinesWin32.PrepareWebClientForSSL();

            WebClient webclient = new WebClient();
            string sResult = "";
            try
            {
                Byte[] raw = webclient.DownloadData(sUrl);
                // The raw bytes are decoded as UTF-8 and the resulting text is handed to LoadXml.
                sResult = _enc.GetString(raw);
                _doc = new XmlDocument();
                _doc.LoadXml(sResult);
                webclient.Dispose();
            }
            catch (WebException ex)
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Reads the status child of the last GeocodeResponse element. Only a non-empty value is
        /// cached, so while it is empty each read searches the document again; any exception yields
        /// "".
        /// </summary>
        public string Status
        {
            get { 
                if (String.IsNullOrEmpty(_status))
                {
                    try {
                        XmlNodeList nodeList = this.NodeList("GeocodeResponse");
                        if (this.ListCount(nodeList) > 0)
                        {

                            XmlNode xNode = nodeList.Item(nodeList.Count - 1);
                            foreach (XmlNode node in xNode.ChildNodes)
                            {
                                if (node.Name == "status")
                                {
                                    _status = node.InnerText;
                                    break;
                                }
                            }
                        }
                        return _status;
                    } catch (Exception ex)
                    {
                        this._status = "";
                        return "";
                    }
                }
                else
                {
                    return _status;
                }

            }
        }

        /// <summary>
        /// Takes lng from the last location element in document order, so when the reply holds
        /// several results the last one wins. The text is returned as written in the reply, without
        /// numeric parsing.
        /// </summary>
        public string Longitude
        {
            get {
                if (String.IsNullOrEmpty(_longitude))
                {
                    try {
                    XmlNodeList nodeList = this.NodeList("location");
                    if (this.ListCount(nodeList) > 0)
                    {

                        XmlNode xNode = nodeList.Item(nodeList.Count - 1);
                        foreach (XmlNode node in xNode.ChildNodes)
                        {
                            if (node.Name == "lng")
                            {
                                _longitude = node.InnerText;
                                break;
                            }
                        }
                    }
                    return _longitude;
                    } catch (Exception ex)
                    {
                        this._longitude = "";
                        return "";
                    }
                }
                else
                {
                    return _longitude;
                }
               }
        }

        /// <summary>
        /// Same lookup as Longitude, reading lat from the last location element.
        /// </summary>
        public string Latitude
        {
            get { 
                if (String.IsNullOrEmpty(_latitude))
                {
                    try {
                    XmlNodeList nodeList = this.NodeList("location");
                    if (this.ListCount(nodeList) > 0)
                    {

                        XmlNode xNode = nodeList.Item(nodeList.Count - 1);
                        foreach (XmlNode node in xNode.ChildNodes)
                        {
                            if (node.Name == "lat")
                            {
                                _latitude = node.InnerText;
                                break;
                            }
                        }
                    }
                    return _latitude;
                    } catch (Exception ex)
                    {
                        this._latitude = "";
                        return "";
                    }
                }
                else
                {
                    return _latitude;
                }
            }
        }

        /// <summary>
        /// Unlike the coordinates, this takes the first formatted_address element and has no try
        /// block of its own; NodeList and ListCount turn a missing document into an empty result.
        /// </summary>
        public string AdressFormated
        {
            get
            {
                if (String.IsNullOrEmpty(this._adressFormated))
                {
                    XmlNodeList nodeList = this.NodeList("formatted_address");
                    if (this.ListCount(nodeList) > 0)
                    {
                        this._adressFormated = nodeList.Item(0).InnerText;
                    }
                    return this._adressFormated;
                }
                else
                {
                    return this._adressFormated;
                }
            }
        }

        #region "Normal"
        /// <summary>
        /// Opens the point as a map start address in the default handler, only when Status is OK in
        /// any letter case.
        /// </summary>
        public void ShowInBrowser()
        {
            if (this.Status.ToUpper() == "OK")
            {
                string str = @"http://maps.google.de/?saddr=" + this.Latitude + "," + this.Longitude + "&language=de";
                Process.Start(str);
            }
        }
        public void ShowInBrowser(string ToAdress)
        {
            if (this.Status.ToUpper() == "OK")
            {
                // Passes "lat,lon" as the start address; ParseLocation then turns the comma into
                // +.
                ShowInBrowser(this.Latitude + "," + this.Longitude, ToAdress);
            }
        }
        public static void ShowInBrowser(string FromAdress, string ToAdress)
        {
            string str = @"http://maps.google.de/?saddr=" + ParseLocation(FromAdress) + "&daddr=" + ParseLocation(ToAdress) + "&language=de";
            Process.Start(str);
        }

        /// <summary>
        /// Returns "" when FromAdress is empty; without ToAdress the link carries only a start
        /// address.
        /// </summary>
        public static string GetGoogleUrl(string FromAdress, string ToAdress)
        {
            string str = "";
            if (FromAdress != "")
            {
                str = @"http://maps.google.de/?saddr=" + ParseLocation(FromAdress);
                if (ToAdress != "")
                {
                    str = str + "&daddr=" + ParseLocation(ToAdress) + "&language=de";
                }
                else
                {
                    str = str + "&language=de";
                }
            }
            return str;
        }
        #endregion

        #region "Privates"
        /// <summary>
        /// Replaces lowercase ä, ü and ö with ae, ue and oe, and spaces and commas with +, e.g.
        /// "Köln, Dom" becomes "Koeln++Dom". Uppercase umlauts and all other characters pass
        /// through unchanged.
        /// </summary>
        private static string ParseLocation(string Location)
        {
            string tempStr = Location;
            tempStr = tempStr.Replace("ä", "ae").Replace("ü", "ue").Replace("ö", "oe");
            tempStr = tempStr.Replace(" ", "+").Replace(",", "+");
            return tempStr;
        }
        private XmlNodeList NodeList(string sSearchName)
        {
            try
            {
                XmlNodeList nodeList = null;
                if (_doc != null)
                {
                    // An empty name selects every element through the * wildcard.
                    if (sSearchName == "")
                    {
                        nodeList = _doc.GetElementsByTagName("*");
                    }
                    else
                    {
                        nodeList = _doc.GetElementsByTagName(sSearchName);
                    }
                }
                return nodeList;
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// Treats a null list, which NodeList returns when there is no document, as empty.
        /// </summary>
        private int ListCount(XmlNodeList list)
        {
            if (list != null)
            {
                return list.Count;
            }
            return 0;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only drops the document: values already cached are still returned, while uncached ones
        /// come back as "".
        /// </summary>
        public void Dispose()
        {
            if (_doc != null)
            {
                _doc = null;
            }
        }

        #endregion

    }
}
