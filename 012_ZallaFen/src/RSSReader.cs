/*
 * Downloads an RSS or similar XML feed and collects its item elements into a DataTable of title,
 * link, description and category. Each constructor runs the whole pipeline in order. Init
 * downloads and parses the feed using the charset from the response headers. InitTable then
 * creates the empty table. FillList walks the chosen start elements and hands their items to
 * GetValuesFromNode. Download and parse errors are swallowed, so a feed that cannot be read gives
 * an empty table rather than an exception.
 */
using System;
using System.Xml;
using System.Text;
using System.Security.Policy;
using System.Net;
using System.Data;
using System.Collections.Specialized;

namespace ZallaFen
{
    public class RSSReader
    {
        /// <summary>
        /// Parsed feed. It stays null when Init fails; NodeList then returns null and FillList adds
        /// no rows.
        /// </summary>
        XmlDocument _doc;
        DataTable _dtValues;
        private Encoding _enc = Encoding.UTF8;
        private string _sPath = "";
        /// <summary>
        /// Name of the elements FillList starts from. It is "channel" by default; pass "item" to
        /// read items wherever they sit in the document.
        /// </summary>
        private string _sNodeElement = "";

        public RSSReader(string sRSSPath)
        {
            _sPath = sRSSPath;
            _sNodeElement = "channel";
            // Order matters: FillList reads the document that Init loads and writes into the table
            // that InitTable creates.
            Init();
            InitTable();
            FillList();
        }

        public RSSReader(string sRSSPath, string sNodeElement)
        {
            _sPath = sRSSPath;
            _sNodeElement = sNodeElement;
            Init();
            InitTable();
            FillList();
        }

        private void Init()
        {
            RoutinesWin32.PrepareWebClientForSSL();
            WebClient webClient = new WebClient();
            try
            {
                byte[] bDoc = webClient.DownloadData(_sPath);

                // The text is decoded with the charset from the Content-Type header, falling back
                // to UTF-8. LoadXml then receives an already decoded string.
                _enc = GetEncodingFrom(webClient.ResponseHeaders, Encoding.UTF8);

                string sDoc = _enc.GetString(bDoc);
                _doc = new XmlDocument();
                // With a null XmlResolver, LoadXml does not fetch external DTDs or entities.
                _doc.XmlResolver = null;
                _doc.LoadXml(sDoc);
                webClient.Dispose();

            }
            catch (WebException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gibt eine DataTable mit den Nachrichten aller aktiven Feeds wieder
        /// </summary>     
        public DataTable NewsTable
        {
            // Never null after construction, because InitTable always runs. It is empty when the
            // feed could not be read.
            get { return _dtValues; }
        }

        private Encoding GetEncodingFrom(NameValueCollection responseHeaders,
                                         Encoding defaultEncoding = null)
        {
            // Parses the charset parameter from Content-Type. Example: "text/xml;
            // charset=ISO-8859-1" splits into two parts at the semicolon. The second part starts
            // with charset after trimming and splits at "=" into exactly two pieces. "ISO-8859-1"
            // is then passed to Encoding.GetEncoding.
            if (responseHeaders == null)
            {
                throw new ArgumentNullException("responseHeaders");
            }

            string contentType = responseHeaders["Content-Type"];
            if (contentType == null)
            {
                return defaultEncoding;
            }

            string[] contentTypeComponents = contentType.Split(';');
            // A header holding only a media type, with no parameters, falls back to the default
            // encoding.
            if (contentTypeComponents.Length <= 1)
            {
                return defaultEncoding;
            }

            string charsetComponent = "";
            // Only the first charset parameter is used, and its name is matched without regard to
            // case.
            for (int i = 0; i < contentTypeComponents.Length; i++)
            {
                if (contentTypeComponents[i].TrimStart().StartsWith("charset", 
                                                                    StringComparison.InvariantCultureIgnoreCase))
                {
                    charsetComponent = contentTypeComponents[i];
                    break;
                }
            }

            if (string.IsNullOrEmpty(charsetComponent))
            {
                return defaultEncoding;
            }

            string[] charsetComponents = charsetComponent.Split('=');
            // Anything other than exactly one "=" falls back to the default.
            if (charsetComponents.Length != 2)
            {
                return defaultEncoding;
            }

            string encoding = charsetComponents[1].Trim();
            if (encoding == "")
            {
                return defaultEncoding;
            }

            try
            {
                return Encoding.GetEncoding(encoding);
            }
            catch (ArgumentException e)
            {
                // An unknown charset name is rethrown as a plain Exception. Init catches it, which
                // leaves the document null.
                throw new Exception("The server returned data in an unknown encoding: " + encoding, e);
            }
        }

        private void InitTable()
        {
            // Four string columns, which GetValuesFromNode fills by column name.
            _dtValues = new DataTable("Records");
            DataColumn dcId = new DataColumn("Title", System.Type.GetType("System.String"));
            _dtValues.Columns.Add(dcId);
            dcId = new DataColumn("Link", System.Type.GetType("System.String"));
            _dtValues.Columns.Add(dcId);
            dcId = new DataColumn("Description", System.Type.GetType("System.String"));
            _dtValues.Columns.Add(dcId);
            dcId = new DataColumn("Category", System.Type.GetType("System.String"));
            _dtValues.Columns.Add(dcId);
        }

        private void FillList()
        {
            XmlNodeList nodeListStart = NodeList(_sNodeElement);//"channel"
            if (nodeListStart != null && nodeListStart.Count > 0)
            {
                XmlNode channelNode;
                XmlNode itemNode;
                for (int l = 0; l < nodeListStart.Count; l++)
                {
                    channelNode = nodeListStart[l];
                    // Start elements that are items themselves are read directly. For any other
                    // start element only its direct children are passed on, and GetValuesFromNode
                    // ignores children that are not items.
                    if (channelNode.Name == "item")
                    {
                        GetValuesFromNode(channelNode);
                    }
                    else
                    {
                        for (int i = 0; i < channelNode.ChildNodes.Count; i++)
                        {
                            itemNode = channelNode.ChildNodes[i];
                            GetValuesFromNode(itemNode);
                        }
                    }
                }
            }
        }

        private void GetValuesFromNode(XmlNode node)
        {
            if (node.Name == "item")
            {
                DataRow dr = _dtValues.NewRow();
                for (int j = 0; j < node.ChildNodes.Count; j++)
                {
                    // Child elements are matched by exact name. When several of them map to the
                    // same column, such as category and dc:subject, the last one in document order
                    // wins.
                    switch (node.ChildNodes[j].Name)
                    {
                        case "title":
                            dr["Title"] = node.ChildNodes[j].InnerText;
                            break;
                        case "description":
                            string sDescription = node.ChildNodes[j].InnerText;
                            int iDescriptionLenght = sDescription.Length;
                            // Tags are stripped and the text is passed to StringUtilities.Truncate
                            // with 300. The ellipsis is added when the raw description, before
                            // stripping, is longer than 300 characters.
                            string sCleanDescription = StringUtilities.Truncate(StringUtilities.StripTags(sDescription), 300);
                            if (iDescriptionLenght > 300)
                            {
                                sCleanDescription = sCleanDescription + "...";
                            }
                            dr["Description"] = sCleanDescription;
                            break;
                        case "link":
                            dr["Link"] = node.ChildNodes[j].InnerText;
                            break;
                        case "category":
                            dr["Category"] = node.ChildNodes[j].InnerText;
                            break;
                        case "subject":
                        case "dc:subject":
                            dr["Category"] = node.ChildNodes[j].InnerText;
                            break;
                    }
                }
                // Items without a title are dropped. Items that are kept get the title as
                // description and "News" as category when those are empty.
                if (DataHandler.CString(dr["Title"]) != "")
                {
                    if (string.IsNullOrEmpty(DataHandler.CString(dr["Description"])))
                    {
                        dr["Description"] = dr["Title"];
                    }
                    if (string.IsNullOrEmpty(DataHandler.CString(dr["Category"])))
                    {
                        dr["Category"] = "News";
                    }
                
                    _dtValues.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Same lookup as in OpenWeatherMap: an empty name matches all elements, and a null
        /// document or any exception gives null.
        /// </summary>
        private XmlNodeList NodeList(string sSearchName)
        {
            try
            {
                XmlNodeList result = null;
                if (_doc != null)
                {
                    if (sSearchName == "")
                    {
                        result = _doc.GetElementsByTagName("*");
                    }
                    else
                    {
                        result = _doc.GetElementsByTagName(sSearchName);
                    }
                }
                return result;
            }
            catch
            {
                return null;
            }
        }
    }
}
