/*
 * Wraps one XML document that lives either in a file at a given path or in an XmlDocument handed
 * in from outside, and every method picks its source by whether the path is empty. In file mode
 * nothing is cached: GetDocument, IsXmlDocument and GetXmlTextReader open and parse the file again
 * on each call, so a single property or method may read the file several times. In in-memory mode
 * the stored document is serialized to text by XmlDocumentString whenever a streaming reader or a
 * raw line is needed, so line numbers then refer to that serialized text. Tree methods such as
 * NodeList, GetAttributes and GetXPath work on the loaded document, while the line-based methods
 * and CheckXMLFile stream through an XmlTextReader, which is how version and encoding are still
 * sought when the whole document will not load. Failures mostly end in null, empty values or
 * false, and some are also passed to the ExHandler instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Xml;

namespace ZallaFen.XML
{
    /// <summary>
    /// Each instance keeps the mode chosen by its constructor: the path constructor leaves mDoc
    /// null, the XmlDocument constructor leaves mPath empty, and neither field can be changed later
    /// because XMLPath has no setter.
    /// </summary>
    public class SDXML
	{
        // Lokale Variablen
		private XmlDocument mDoc;
        /// <summary>
        /// An empty value selects the in-memory document in the methods below.
        /// </summary>
        private String mPath = "";
        /// <summary>
        /// Root element name written by NewDocument() and the name IsZenlaVikXmlDocument compares
        /// the loaded root against, case-sensitively.
        /// </summary>
        private String mDefaultRoot = "BRINENOR-Win";
        /// <summary>
        /// Used to write files created by NewDocument and as the fallback for decoding raw lines;
        /// GetValueFromLineF always uses it, while GetLineOriginal prefers the encoding declared in
        /// the document.
        /// </summary>
        private Encoding eXMLEncoding = System.Text.Encoding.UTF8;
        /// <summary>
        /// Starts empty, so the first read of Comments replaces it with the three default lines.
        /// </summary>
        private ParamString psComment = new ParamString("");

        // Error-Handler instanzieren
        ExHandler mclsExHandler = new ExHandler();

        /// <summary>
        /// Konstruktor 1-2 QVCS: 11.12.2006
        /// </summary>
        /// <param name="sPath">Vollständiger Pfad zur XML-Datei</param>
        public SDXML(String sPath)
        {
            // Only the path is stored; the file need not exist yet, and nothing is read until a
            // method or property is used.
            mPath = sPath;
            mclsExHandler.DialogTitle = "BRINENOR-Win XML Transfer";
        }
        /// <summary>
        /// Konstruktor 2-2 QVCS: 11.12.2006
        /// </summary>
        /// <param name="doc">Xml-Dokument aus dem Sql-Server</param>
        public SDXML(XmlDocument doc)
        {
            // mPath stays empty, so every method works on this document object instead of a file.
            mDoc = doc;
            mclsExHandler.DialogTitle = "BRINENOR-Win XML Transfer";
        }

        /// <summary>
        /// Parses the string into a new, independent document; any parse failure, such as malformed
        /// XML, yields null instead of an exception.
        /// </summary>
        public static XmlDocument GetXmlDocFromString(string xmlString)
        {
            // Create a new XmlDocument object.
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources such as a referenced DTD are not fetched
                // while loading.
                doc.XmlResolver = null;

                // Load an XML file into the XmlDocument object.
                doc.LoadXml(xmlString);
                return doc;
            }
            catch
            {
                return null;
            }
            
        }
        //-------------------------------------------------------
		#region Get / Set
        public String XMLPath
        {
            get
            {
                return mPath;
            }
        }

        public ParamString Comments
        {
            get
            {
                // Falls back to the defaults when the stored value has an empty String or no field
                // names, so setting an empty ParamString does not suppress comments; NewDocument
                // writes one XML comment per field, in field-name order.
                if (psComment.String == "" || psComment.Fieldnames.Count == 0)
                {
                    ParamString ps = new ParamString("");
                    ps.SetValue("FirstLine", "Diese Datei wurde mit dem Programm BRINENOR-Win erstellt.");
                    ps.SetValue("SecondLine", "Sie finden uns unter www.product-site.example");
                    ps.SetValue("ThirdLine", "");
                    // The default replaces the stored value, so later reads return this same
                    // object and changes made to it persist.
                    psComment = ps;
                }
                return psComment;
            }
            set
            {
                psComment = value;
            }
        }

        public Encoding XmlEncoding
        {
            get
            {
                return eXMLEncoding;
            }
            set
            {
                eXMLEncoding = value;
            }
        }

        /// <summary>
        /// In in-memory mode this is true without inspecting mDoc; in file mode the whole file is
        /// parsed on every access, and any load error, a missing file included, gives false.
        /// </summary>
        public bool IsXmlDocument
        {
            get
            {
                try
                {
                    if (String.IsNullOrEmpty(XMLPath))
                    {
                        return true;
                    }
                    else
                    { 
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(XMLPath);
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }
        public bool IsZenlaVikXmlDocument
        {
            get
            {
                bool IsZenlaVikXmlDoc = false;
                try
                {
                    // GetDocument loads the file a second time here; a document without a root
                    // element throws inside the try and therefore gives false.
                    if (IsXmlDocument)
                    {
                        // get the root element
                        XmlNode root = GetDocument().DocumentElement;
                        
                        // whether it is the root element
                        if ((root.Name == mDefaultRoot))
                        {
                            IsZenlaVikXmlDoc = true;
                        }
                    }
                    return IsZenlaVikXmlDoc;
                }
                catch
                {
                    return IsZenlaVikXmlDoc;
                }
            }
        }

        public bool IsCorruptXmlDocument
        {
            get 
            {
                try
                {
                    if (true == IsXmlDocument)
                    {
                        return false;
                    }
                    else
                    {
                        String s = GetVersion();
                        if(s == "")
                        {
                            return false;
                        }
                        return true;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsReadableXmlDocument
        { 
            get
            {
                try
                {
                    if (true == IsXmlDocument)
                    {
                        return true;
                    }
                    else if (GetVersion() != "")
                    {
                        XmlTextReader reader = GetXmlTextReader();
                        while (reader.Read())
                        {
                            // The name is read only to step through each node; the reader throws
                            // at the first malformed spot, which the catch turns into false.
                            String xn = reader.Name;
                        }
                        reader.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }
		//-------------------------------------------------------
		public XmlDocument GetDocument()
		{
            try
            {
                // In file mode a fresh document is parsed on each call, so changes made to a
                // returned document are not seen by later calls; any load error gives null.
                if (!String.IsNullOrEmpty(XMLPath))
                {
                    // ... aus der Datei laden
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(XMLPath);
                    return doc;
                }
                else
                {
                    // Doc wurde im Konstruktor übergeben (SQL)
                    return mDoc;
                }
            }
            catch(Exception exp)
            {
                return null;
            }
		}
        //-------------------------------------------------------
        public XmlDocument NewDocument()
        {
            // Creates the file with the default root element.
            return NewDocument(mDefaultRoot);
        }
        //-------------------------------------------------------
        public XmlDocument NewDocument(String sRoot)
        {
            // In-memory mode creates nothing and returns null.
            if (XMLPath != "")
            {
                // Neues Xml-Dokument schreiben
                XmlDocument doc = new XmlDocument();

                // Datei löschen
                if (File.Exists(XMLPath))
                {
                    // Any existing file at the path is deleted first, so its content is lost even
                    // if writing afterwards fails.
                    File.Delete(XMLPath);
                }

                // XML-Datei anlegen
                XmlTextWriter writer = new XmlTextWriter(XMLPath, XmlEncoding);

                // Formatierung der Textdatei anlegen
                writer.Formatting = Formatting.Indented;
                // Writes the XML declaration, whose encoding attribute comes from XmlEncoding.
                writer.WriteStartDocument();

                // Kommentare schreiben falls vorhanden
                for (int i = 0; i < Comments.Fieldnames.Count; i++)
                {
                    // Each comment field becomes its own XML comment before the root; the default
                    // Comments give three comments, the last one empty.
                    writer.WriteComment(Comments.GetValue(Comments.Fieldnames[i].ToString()).ToString());
                }

                // Damit die Datei gelesen werden kann, müssen auch Dokument-Elemente vorhanden sein
                writer.WriteStartElement(sRoot);
                // Closing the writer also closes the still-open root element, so the file holds an
                // empty root such as <BRINENOR-Win /> and loads as a document.
                writer.Close();

                // Geschriebenes Dokument in den XmlDoc laden
                doc.Load(XMLPath);
                // The returned document is a separate object loaded from the file; edits to it
                // reach the file only if the caller saves it.
                return doc;
            }
            else
            {
                // Es wird kein neues Dokument erzeugt, da es aus der DB gelesen wird
                return null;
            }
        }
        //-------------------------------------------------------
        public XmlNodeList NodeList(String sSearchName)
        {
            try
            {
                XmlNodeList nodelist;

                // An empty name becomes the wildcard, so every element of the document is returned
                // in document order; a null document from GetDocument throws into the catch and
                // gives null.
                if (sSearchName == "")
                {
                    // Elementlsite wird auf Document-Ebene erstellt
                    nodelist = GetDocument().GetElementsByTagName("*");
                }
                else
                {
                    // Elementlsite wird auf Document-Ebene erstellt
                    nodelist = GetDocument().GetElementsByTagName(sSearchName);
                }
                return nodelist;
            }
            catch
            {
                // Es gibt keine Knoten zu dieser Eigenschaft
                return null;
            }
        }

        /// <summary>
        /// Same as the one-argument form, but matches on local name and namespace URI rather than
        /// qualified name, so the prefix used in the file does not matter.
        /// </summary>
        public XmlNodeList NodeList(String sSearchName, String sNameSpace)
        {
            try
            {
                XmlNodeList nodelist;

                if (sSearchName == "")
                {
                    // Elementlsite wird auf Document-Ebene erstellt
                    nodelist = GetDocument().GetElementsByTagName("*", sNameSpace);
                }
                else
                {
                    // Elementlsite wird auf Document-Ebene erstellt
                    nodelist = GetDocument().GetElementsByTagName(sSearchName, sNameSpace);
                }
                return nodelist;
            }
            catch
            {
                // Es gibt keine Knoten zu dieser Eigenschaft
                return null;
            }
        }
        //-------------------------------------------------------
        public Encoding GetEncoding()
        {
            try
            {
                // A loadable document yields the encoding named in its declaration; a document
                // whose first child is not a declaration gives null.
                if (IsXmlDocument == true)
                {
                    XmlDocument doc = GetDocument();

                    // first Node should be a declaration of type XmlDeclaration otherwise there is no Encoding in this file
                    if (doc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                    {
                        XmlDeclaration dec = (XmlDeclaration)doc.FirstChild;
                        // dec.Encoding is empty when the declaration has no encoding attribute;
                        // Encoding.GetEncoding then throws and the catch returns null.
                        Encoding enc = Encoding.GetEncoding(dec.Encoding);

                        return enc;
                    }
                    return null;
                }
                else
                {
                    // Read attributes of the declaration line
                    ParamString ps = GetAttributes(1);
                    return Encoding.GetEncoding(ps.GetValue("encoding").ToString());
                }
            }
            catch
            {
                return null;
            }
        }
        //-------------------------------------------------------
        public String GetVersion()
        {
            try
            {
                if (IsXmlDocument == true)
                {
                    XmlDocument doc = GetDocument();

                    // first Node should be a declaration of type XmlDeclaration otherwise there is no version in this file
                    if (doc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                    {
                        XmlDeclaration dec = (XmlDeclaration)doc.FirstChild;
                        return dec.Version;
                    }
                    return "";
                }
                else
                {
                    // Read attributes of the declaration line
                    ParamString ps = GetAttributes(1);
                    return ps.GetValue("version").ToString();
                }
            }
            catch
            {
                return "";
            }
        }
        //-------------------------------------------------------
        public ParamString GetXmlNamespaces()
        {
            ParamString ps = new ParamString("");
            try
            {
                // Only the attributes of the root element are scanned, so namespaces declared on
                // deeper elements are not listed; a null document makes the loop throw and the
                // empty result is returned.
                XmlDocument doc = GetDocument();

                // Namespaces gibt es nur in der Zeile des Rootnodes
                foreach (XmlAttribute XA in doc.DocumentElement.Attributes)
                {
                    // Namespace ?
                    if (XA.Name.StartsWith("xmlns") == true)
                    {
                        // Istd das Default-Element?
                        if (XA.Name.IndexOf(":") == -1)
                        {
                            // An attribute named exactly xmlns holds the default namespace and is
                            // stored under the key Default.
                            ps.SetValue("Default", XA.Value);
                        }
                        else
                        {
                            // Namespaces haben einen Prefix, den wir uns holen
                            String s = XA.Name.Substring(XA.Name.IndexOf(":") + 1);
                            // The key is the text after the colon, e.g. xmlns:xsi gives the key
                            // xsi with the namespace URI as value.
                            ps.SetValue(s, XA.Value);
                        }
                    }
                }
                return ps;
            }
            catch
            {
                return ps;
            }
        }
        //-------------------------------------------------------
        public ParamString GetAttributes(XmlNode node)
        {
            // Copies every attribute of the node into a new ParamString keyed by attribute name;
            // nodes without an attribute collection, such as text nodes, throw inside the try and
            // give an empty result.
            ParamString ps = new ParamString("");
            try
            {
                // Alle Attribute suchen
                if (node.Attributes.Count > 0)
                {
                    foreach (XmlAttribute att in node.Attributes)
                    {
                        // Sie in einem params schreiben
                        ps.SetValue(att.Name, att.Value);
                    }
                }

                return ps;
            }
            catch
            {
                return ps;
            }
        }
        //-------------------------------------------------------
        public ParamString GetAttributes(XmlElement element)
        {
            // An element always has an attribute collection, so only a null element ends in the
            // catch with an empty result.
            ParamString ps = new ParamString("");
            try
            {
                // Alle Attribute suchen
                if (element.Attributes.Count > 0)
                {
                    foreach (XmlAttribute att in element.Attributes)
                    {
                        // Sie in einem params schreiben
                        ps.SetValue(att.Name, att.Value);
                    }
                }
                return ps;
            }
            catch
            {
                return ps;
            }
        }
        //-------------------------------------------------------
        public ParamString GetAttributes(Int32 Line)
        {
            // Line is 1-based, as XmlTextReader.LineNumber counts; the whole document is read, not
            // just up to the line, and attributes of every node reported on that line are added,
            // so two elements on one line share one result.
            ParamString ps = new ParamString("");
            try
            {
                XmlTextReader reader = GetXmlTextReader();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        // Zeile gefunden?
                        if (reader.LineNumber == Line)
                        {
                            int i;
                            for (i = 0; i < reader.AttributeCount; i++)
                            {
                                // Gehört das Attribut zu den angeforderten Elementen
                                reader.MoveToAttribute(i);
                                // MoveToAttribute leaves the reader on an attribute node; the next
                                // Read still advances to the following node of the document.
                                ps.SetValue(reader.Name, reader.Value);
                            }
                        }
                    }
                    reader.Close();
                }
                return ps;
            }
            catch
            {
                return ps;
            }
        }
        //-------------------------------------------------------
		public void SetAttributes(XmlElement element, ParamString ps)
		{
			try
			{
				// Each field is written with SetAttribute, which replaces the value of an existing
				// attribute of the same name; an error stops the loop, leaving earlier fields
				// applied, and is passed to the ExHandler.
				for (int i = 0; i < ps.Fieldnames.Count; i++)
				{
					element.SetAttribute (ps.Fieldnames[i].ToString(), ps.GetValue(ps.Fieldnames[i].ToString()).ToString ());
				}
			}
			catch(Exception exp)
			{
				mclsExHandler.ShowException ( exp );
			}
		}
        //-------------------------------------------------------
        public String XmlDocumentString()
        {
            // Serializes the current document with default writer settings, which add no
            // indentation, so the text may be a single line; this string is what in-memory mode
            // uses for line numbers and raw lines. It has no catch, so a null document throws to
            // the caller.
            using (StringWriter sw = new StringWriter())
            using (XmlWriter xw = XmlWriter.Create(sw))
            {
                GetDocument().WriteTo(xw);
                // Flushing before reading the builder puts all buffered output into the string.
                xw.Flush();
                return sw.GetStringBuilder().ToString();
            }
        }
        //-------------------------------------------------------
        public void SetAttributes(XmlNode node, ParamString ps)
        {
            try
            {
                XmlAttribute att;
                for (int i = 0; i < ps.Fieldnames.Count; i++)
                {
                    // Attributes must be created by the node's owner document before they can be
                    // appended; a node with no owner document, such as an XmlDocument itself,
                    // throws and the error goes to the ExHandler.
                    att = node.OwnerDocument.CreateAttribute(ps.Fieldnames[i].ToString());
                    att.Value = ps.GetValue(ps.Fieldnames[i].ToString()).ToString();
                    // Append removes an existing attribute of the same name before adding this
                    // one, so the node ends with one attribute per name.
                    node.Attributes.Append(att);
                }
            }
            catch (Exception exp)
            {
                mclsExHandler.ShowException(exp);
            }
        }
        //-------------------------------------------------------
        public XmlTextReader GetXmlTextReader()
        {
            XmlTextReader textreader = null;
            try
            {
                // File mode reads the path directly; in-memory mode reads the serialized text of
                // XmlDocumentString. The caller owns the returned reader and must close it.
                if (XMLPath != "")
                {
                    // ... aus Datei
                    textreader = new XmlTextReader(XMLPath);
                }
                else
                {
                    // ... aus DB
                    Stream s = StringUtilities.ToStream(XmlDocumentString());
                    textreader = new XmlTextReader(s);
                }
                // No resolver, so external DTDs or entities are not fetched while streaming.
                textreader.XmlResolver = null;
            }
            catch (Exception exp)
            {
                // Any failure, such as a null in-memory document, is reported and null is
                // returned.
                mclsExHandler.ShowException(exp);
            }
            return textreader;
        }
        //-------------------------------------------------------
        public String GetXPath(XmlNode node)
        {
            try
            {
                // Builds the path from the node upward: for an element b inside a inside the root,
                // the builder holds b, then a/b, then root/a/b, and the result is /root/a/b.
                StringBuilder builder = new StringBuilder();
                // Node-Name ermitteln
                builder.Append(node.Name);

                // Bis zum Root-Node selektieren
                while (node.ParentNode != null && node != node.OwnerDocument.DocumentElement)
                {
                    // The loop stops after prepending the document element, or at a node without
                    // parent; no position indexes are added, so siblings with the same name give
                    // the same path.
                    node = node.ParentNode;
                    builder.Insert(0, node.Name + "/");
                }
                return "/" + builder.ToString();
            }
            catch
            {
                // Any exception, such as a null node, gives an empty string.
                return "";
            }
        }
        //-------------------------------------------------------
        public String GetXPath(XmlNode node, String strAttribute)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                // Node-Name ermitteln
                builder.Append(node.Name);

                // Bis zum Root-Node selektieren
                XmlNode tmpNode = node;
                // A separate variable walks upward so that node still refers to the starting
                // element when its attribute is looked up.
                while (tmpNode.ParentNode != null && tmpNode != tmpNode.OwnerDocument.DocumentElement)
                {
                    tmpNode = tmpNode.ParentNode;
                    builder.Insert(0, tmpNode.Name + "/");
                }
                // Attribut anhängen
                builder.Append("/@" + node.Attributes[strAttribute].Name);
                // The attribute part uses the node's own attribute name, e.g. /root/a/b/@id; if
                // the node has no such attribute the lookup is null, the catch runs and the result
                // is empty.
                return "/" + builder.ToString();
            }
            catch
            {
                return "";
            }

        }
        //-------------------------------------------------------
        public List<String> lstElements(String sSearchName)
        {
            // Lists the names of start tags in document order, one entry per occurrence, so names
            // repeat; empty elements such as <a/> count too, since the reader reports them as
            // Element nodes.
            List<String> StringList;
            XmlTextReader textreader;

            try
            {
                StringList = new List<String>();

                // Reader erzeugen
                textreader = GetXmlTextReader();

                // Document durchsuchen
                while (textreader.Read())
                {
                    // Solange es Elemente gibt
                    switch (textreader.NodeType)
                    {
                        // An empty name or * selects every element; any other name must match the
                        // qualified name exactly, prefix included.
                        case XmlNodeType.Element:
                            // Sollen alle Elemente angezeigt werden?
                            if (sSearchName == "" || sSearchName == "*")
                            {
                                // Ja! Element in die Liste übernehmen
                                StringList.Add(textreader.Name);
                            }
                            else
                            {
                                // Gehört das Element zu den Angeforderten?
                                if (sSearchName == textreader.Name)
                                {
                                    //...Ja! Dann sichern
                                    StringList.Add(textreader.Name);
                                }
                            }
                            break;
                    }
                }
                textreader.Close();
                return StringList;
            }
            catch (Exception exp)
            {
                // A null reader or a parse error is reported and the whole result is dropped,
                // returning null even if some names were already found.
                mclsExHandler.ShowException(exp);
                return null;
            }
        }
        //-------------------------------------------------------
        public DataTable dtElements(String sSearchName)
        {
            // Same scan as lstElements, but each match becomes a row holding the element name and
            // the line of its start tag.
            DataTable dt;
            DataColumn dc;
            DataRow dr;
            XmlTextReader textreader;

            try
            {
                // Datentabelle und Spalten erzeugen
                dt = new DataTable("dtElements");

                dc = new DataColumn();
                dc.ColumnName = "Element";
                dc.DataType = System.Type.GetType("System.String");
                dt.Columns.Add(dc);

                dc = new DataColumn();
                dc.ColumnName = "Line";
                dc.DataType = System.Type.GetType("System.Int32");
                dt.Columns.Add(dc);

                // Reader erzeugen
                textreader = GetXmlTextReader();

                // Document durchsuchen
                while (textreader.Read())
                {
                    // Solange es Elemente gibt
                    switch (textreader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Sollen alle Elemente angezeigt werden?
                            if (sSearchName == "" || sSearchName == "*")
                            {
                                // Ja! Zeile mit diesen Eigenschaften anlegen
                                dr = dt.NewRow();
                                dr["Element"] = textreader.Name;
                                // LineNumber is the 1-based line where the start tag begins, the
                                // same numbering GetLineOriginal and the line-based lookups use.
                                dr["Line"] = textreader.LineNumber;
                                dt.Rows.Add(dr);
                            }
                            else
                            {
                                // Gehört das Element zu den Angeforderten?
                                if (sSearchName == textreader.Name)
                                {
                                    //...Ja! Dann sichern
                                    dr = dt.NewRow();
                                    dr["Element"] = textreader.Name;
                                    dr["Line"] = textreader.LineNumber;
                                    dt.Rows.Add(dr);
                                }
                            }
                            break;
                    }
                }
                textreader.Close();
                return dt;
            }
            catch (Exception exp)
            {
                mclsExHandler.ShowException(exp);
                return null;
            }
        }
        //-------------------------------------------------------
        public String GetLineOriginal(int iLine)
        {
            // Returns the raw text of a 1-based line, decoded with the declared encoding when
            // GetEncoding finds one and with XmlEncoding otherwise; in-memory mode reads the
            // serialized text from XmlDocumentString.
            String lstFilter = "";
            try
            {
                List<String> StringList = new List<String>();
                String line = null;
                Encoding DecEnc = XmlEncoding;

                // Besseres Encoding vorhanden, dann nehmen wir das!
                if (GetEncoding() != null)
                {
                    DecEnc = GetEncoding();
                }

                // In file mode a missing file leaves the list empty, so any line number from 1
                // upward yields an empty string.
                if (XMLPath != "")
                {
                    // Datei lesen
                    if (File.Exists (XMLPath))
                    {
                        StreamReader reader = new StreamReader(XMLPath, DecEnc);
                        while ((line = reader.ReadLine ()) != null)
                        {
                            StringList.Add(line);
                        }
                        reader.Close();
                    }
                }
                else
                {
                    // SQL-Variante
                    String s = XmlDocumentString();
                    Stream  st = StringUtilities.ToStream(s); 
                    StreamReader reader = new StreamReader(st);
                    while ((line = reader.ReadLine()) != null)
                    {
                        StringList.Add(line);
                    }
                    reader.Close();
                }

                if (iLine < StringList.Count + 1)
                {
                    lstFilter = StringList[iLine - 1];
                }
                else
                {
                    lstFilter = "";
                }
                return lstFilter;
            }
            catch (Exception exp)
            {
                mclsExHandler.ShowException(exp);
                return lstFilter;
            }
        }
        //-------------------------------------------------------
		public System.Xml.XmlNodeType GetNodeTypeFromLine(Int32 Line)
		{
			// Returns the type of the first node the reader reports on the line, or None if no
			// node is reported there; the using block disposes the reader on the early return as
			// well as after the loop.
			XmlNodeType Node = XmlNodeType.None ;
			try
			{       
				using (XmlTextReader reader = GetXmlTextReader ())
				while (reader.Read())
				{
					if (reader.LineNumber == Line)
					{
						return reader.NodeType;
					}
				}
				return Node;
			}
			catch (Exception exp)
			{
				mclsExHandler.ShowException ( exp );
				return Node;
			}
		}
        //-------------------------------------------------------
        public String GetValueFromLine(Int32 Line)
        {
            // Unlike GetNodeTypeFromLine, reading goes on to the end, so Value ends as the value
            // of the last node reported on the line.
            String Value = "";
            try
            {
                using (XmlTextReader reader = GetXmlTextReader())
                while (reader.Read())
                {
                    if (reader.LineNumber == Line)
                    {
                        Value = reader.Value;
                    }
                }

                // Value-Prüfung
                // "\n" kann bei zweizeiligen Datensätzen gefiltert sein
                if (Value.Length == 2 && Value == "\r\n")
                {
                    // A value that is exactly a carriage return and line feed, such as a line
                    // break between tags, is replaced by the text cut out of the raw line by
                    // GetValueFromLineF.
                    Value = GetValueFromLineF(Line);
                }
                return Value;
            }
            catch (Exception exp)
            {
                mclsExHandler.ShowException(exp);
                return Value;
            }
        }
        //-------------------------------------------------------
        public String GetValueFromLineF(int iLine)
        {
            // Cuts the text between the first > of a raw line and the next <; the lines are
            // decoded with XmlEncoding only, not the declared encoding, and in-memory mode uses
            // the serialized text.
            String lstValue = "";
            try
            {
                List<String> StringList = new List<String>();
                String line = null;
                String RecordLine = "";

                if (XMLPath != "")
                {
                    // Datei lesen
                    if (File.Exists(XMLPath))
                    {
                        StreamReader reader = new StreamReader(XMLPath, XmlEncoding);
                        while ((line = reader.ReadLine()) != null)
                        {
                            StringList.Add(line);
                        }
                        reader.Close();
                    }
                }
                else
                {
                    // SQL-Variante
                    String s = XmlDocumentString();
                    Stream st = StringUtilities.ToStream(s);
                    StreamReader reader = new StreamReader(st);
                    while ((line = reader.ReadLine()) != null)
                    {
                        StringList.Add(line);
                    }
                    reader.Close();
                }

                // Line numbers run from 1 to Count; larger numbers leave RecordLine empty and give
                // an empty result, while 0 or less throws and is reported.
                if (iLine < StringList.Count + 1)
                {
                    RecordLine = StringList[iLine - 1];
                }

                if (RecordLine.Length > 0)
                {
                    // The first > must be neither the first nor the last character, so a line
                    // holding only <Name> yields nothing.
                    if (RecordLine.IndexOf(">") > 0 && RecordLine.IndexOf(">") < RecordLine.Length - 1)
                    {
                        // Datensatz ist zweizeilig, In Zweiter Zeile bis zum nächsten "<" - Zeichen einlesen
                        int iChar = RecordLine.IndexOf(">");
                        String sCutted = RecordLine.Substring(iChar);
                        int iTag = sCutted.IndexOf("<");
                        if (iTag != -1 || sCutted == "")
                        {

                            // Example: for <Name>Mueller</Name> the first > is at 5, sCutted is
                            // >Mueller</Name>, the next < is at 8 and Substring(1, 7) gives
                            // Mueller. sCutted always starts with >, so it is never empty, and a
                            // missing < leaves the result empty.
                            lstValue = sCutted.Substring(1, iTag - 1);
                        }
                    }
                }
                return lstValue;
            }
            catch (Exception exp)
            {
                mclsExHandler.ShowException(exp);
                return lstValue;
            }
        }
        //-------------------------------------------------------
        public ParamString CheckXMLFile()
		{
			// Start
            ParamString ps = new ParamString("");
            // Counts node types in one streaming pass, then adds version and encoding; all values
            // are stored as strings.
            try
			{    
				// The using block below closes the reader even when a parse error aborts the pass;
				// the error is then reported and the ParamString comes back empty, since values
				// are only set after the loop.
				XmlTextReader reader = GetXmlTextReader ();
				
				// Alle Elementetypen filtern
				int DeclarationCount = 0;
				int ProcessCount = 0;
				int DocumentCount = 0;
				int CommentCount = 0;
				int ElementCount = 0;
				int AttributeCount = 0;
				int TextCount = 0;
				int WhiteCount = 0;

				using (reader)
				while (reader.Read())
				{
					// Wie gehts?
					switch (reader.NodeType)
					{
						// Node types not listed, such as end tags, CDATA sections and significant
						// whitespace, are read but not counted.
						case XmlNodeType.ProcessingInstruction:
							++ProcessCount;
							break;
						case XmlNodeType.DocumentType:
							++DocumentCount;
							break;
						case XmlNodeType.Comment:
							++CommentCount;
							break;
						case XmlNodeType.Element:
							++ElementCount;
							if (reader.HasAttributes)
							{
								// Only element attributes are summed, namespace declarations
								// included since the reader reports them as attributes; the
								// version and encoding the declaration reports are not counted.
								AttributeCount += reader.AttributeCount;
							}
							break;
						case XmlNodeType.Text:
							++TextCount;
							break;
						case XmlNodeType.Whitespace:
							++WhiteCount;
							break;
						case XmlNodeType.XmlDeclaration:
							++DeclarationCount;
							break;
					}
				}
                // Version is an empty string when none is found; the Encoding key is set only when
                // GetEncoding returns an encoding, and holds its display name rather than its web
                // name.
                ps.SetValue("Version", GetVersion());
                if(GetEncoding() != null)
                {
                    ps.SetValue("Encoding", GetEncoding().EncodingName);
                }
                ps.SetValue("Elements", ElementCount.ToString());
                ps.SetValue("Text", TextCount.ToString());
                ps.SetValue("WhiteSpaces", WhiteCount.ToString());
                ps.SetValue("ProcessInstructions", ProcessCount.ToString());
                ps.SetValue("Declaration", DeclarationCount.ToString());
                // The Document key counts document type declarations.
                ps.SetValue("Document", DocumentCount.ToString());
                ps.SetValue("Comments", CommentCount.ToString());
                ps.SetValue("Attributes", AttributeCount.ToString());
                return ps;
            }
            catch (Exception exp)
            {
                mclsExHandler.ShowException(exp);
                return ps;
            }
        }

        #endregion

    }//end Class SDXML

}//end namespace
