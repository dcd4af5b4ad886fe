// Stand-in for TX Text Control (not served here): the document behind TextControl and
// ServerTextControl – main text, headers and footers, page size and margins – and its load and
// save. Read and written here: plain text, RTF, and the stand-in's own internal format (XML that
// holds each text part as RTF with its exact text, fields, tables and images kept beside it).
// Word, PDF, HTML, XML, spreadsheets and TX's binary format are not read or written: such a load
// or save throws and says so.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace TXTextControl
{
    internal partial class TxDocument
    {
        private const string RootName = "TXTextControlStandIn";
        private int miVersion;

        internal TxDocument(Font baseFont)
        {
            BaseFont = baseFont;
            PageSize = new PageSize();
            PageMargins = new PageMargins();
            Main = new TextPart(this, null);
            Active = Main;
        }

        internal Font BaseFont;
        internal TextPart Main { get; private set; }
        internal TextPart Active { get; private set; }
        internal readonly List<HeaderFooter> HeadersFooters = new List<HeaderFooter>();
        internal PageSize PageSize;
        internal PageMargins PageMargins;

        /// <summary>Raised with the part left and the part entered.</summary>
        internal event Action<TextPart, TextPart> ActiveChanged;
        internal event Action ContentChanged;

        internal int Version { get { return miVersion; } }

        internal void Changed()
        {
            miVersion++;
            if (ContentChanged != null) ContentChanged();
        }

        internal IEnumerable<TextPart> Parts
        {
            get { return new[] { Main }.Concat(HeadersFooters.Select(h => h.Part)); }
        }

        internal void Activate(TextPart part)
        {
            if (part == Active) return;
            TextPart old = Active;
            Active = part;
            if (ActiveChanged != null) ActiveChanged(old, part);
        }

        internal int FreeTableId(TextPart part)
        {
            HashSet<int> used = new HashSet<int>(Parts.SelectMany(p => p.Items<Table>()).Select(t => t.ID));
            int id = 1;
            while (used.Contains(id)) id++;
            return id;
        }

        internal bool RemoveTable(Table table)
        {
            TextPart part = table.Part;
            if (part == null || !part.Remove(table, true)) return false;
            table.Part = null;
            return true;
        }

        internal void SetFont(Font font)
        {
            BaseFont = font;
            foreach (TextPart p in Parts) p.Box.Font = font;
            Changed();
        }

        /// <summary>Empty main text, no headers or footers.</summary>
        internal void ResetContents()
        {
            Activate(Main);
            HeadersFooters.Clear();
            Main.SetText("");
        }

        // ---- Load ----

        internal static NotSupportedException NotRead(object format)
        {
            return new NotSupportedException(string.Format("The TX Text Control stand-in does not read or write {0} documents.", Describe(format)));
        }

        private static string Describe(object format)
        {
            switch (format.ToString())
            {
                case "MSWord": return "Word (.doc)";
                case "WordprocessingML": return "Word (.docx)";
                case "AdobePDF": return "PDF";
                case "BinaryText": return "TX Text Control binary (.tx)";
                case "SpreadsheetML": return "Excel (.xlsx)";
                case "HTMLFormat": return "HTML";
                case "XMLFormat": return "XML";
                default: return format.ToString();
            }
        }

        internal void Load(string path, StreamType type, LoadSettings settings)
        {
            switch (type)
            {
                case StreamType.InternalFormat:
                case StreamType.InternalUnicodeFormat:
                    // Only the internal format honours LoadImages in this stub: an RTF load goes
                    // through the RichTextBox whatever the setting, so its pictures are not
                    // dropped, unlike TX Text Control, where LoadImages set to false also leaves
                    // images out of RTF and other formats.
                    LoadInternal(File.ReadAllBytes(path), settings == null || settings.LoadImages);
                    break;
                case StreamType.RichTextFormat:
                    LoadRtf(ReadText(File.ReadAllBytes(path)));
                    break;
                case StreamType.PlainText:
                    LoadPlain(ReadText(File.ReadAllBytes(path)));
                    break;
                case StreamType.All:
                    byte[] data = File.ReadAllBytes(path);
                    string text = ReadText(data);
                    if (IsInternal(text)) LoadInternal(data, settings == null || settings.LoadImages);
                    else if (IsRtf(text)) LoadRtf(text);
                    else LoadPlain(text);
                    break;
                default:
                    throw NotRead(type);
            }
            if (settings != null)
            {
                settings.LoadedFile = path;
                settings.PageSize = new PageSize(PageSize.Width, PageSize.Height);
                settings.PageMargins = new PageMargins(PageMargins.Left, PageMargins.Top, PageMargins.Right, PageMargins.Bottom);
            }
        }

        internal void Load(string text, StringStreamType type)
        {
            switch (type)
            {
                case StringStreamType.PlainText: LoadPlain(text); break;
                case StringStreamType.RichTextFormat: LoadRtf(text); break;
                default: throw NotRead(type);
            }
        }

        /// <summary>Text of a file: by its byte order mark, else UTF-8 where it is valid, else Windows-1252.</summary>
        private static string ReadText(byte[] data)
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(data), new UTF8Encoding(false, true), true))
            {
                try { return reader.ReadToEnd(); }
                catch (DecoderFallbackException) { return Encoding.GetEncoding(1252).GetString(data); }
            }
        }

        private static bool IsRtf(string text) { return text.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal); }
        private static bool IsInternal(string text) { return text.Contains("<" + RootName); }

        private void LoadPlain(string text)
        {
            ResetContents();
            Main.SetText(text ?? "");
        }

        private void LoadRtf(string rtf)
        {
            if (!IsRtf(rtf ?? "")) throw new FormatException("The text is not RTF.");
            ResetContents();
            Main.SetRtf(rtf);
        }

        internal void LoadInternal(byte[] data, bool loadImages)
        {
            XDocument xml;
            try
            {
                using (XmlReader reader = XmlReader.Create(new MemoryStream(data), new XmlReaderSettings { CheckCharacters = false }))
                    xml = XDocument.Load(reader);
            }
            catch (XmlException ex)
            {
                throw new FormatException("The file is not a document of the TX Text Control stand-in.", ex);
            }
            if (xml.Root == null || xml.Root.Name != RootName)
                throw new FormatException("The file is not a document of the TX Text Control stand-in.");
            ResetContents();
            XElement page = xml.Root.Element("Page");
            if (page != null)
            {
                PageSize = new PageSize(F(page, "Width"), F(page, "Height"));
                PageMargins = new PageMargins(F(page, "Left"), F(page, "Top"), F(page, "Right"), F(page, "Bottom"));
            }
            foreach (XElement xp in xml.Root.Elements("Part"))
            {
                TextPart part = Main;
                string type = (string)xp.Attribute("Type");
                if (type != "Main")
                {
                    HeaderFooterType hft = (HeaderFooterType)Enum.Parse(typeof(HeaderFooterType), type);
                    HeaderFooter hf = new HeaderFooter(this, hft);
                    HeadersFooters.Add(hf);
                    part = hf.Part;
                }
                part.SetRtf((string)xp.Element("Rtf"));
                part.FixText((string)xp.Element("Text") ?? "");
                foreach (XElement x in xp.Elements())
                {
                    if (x.Name == "Field") LoadField(part, x);
                    else if (x.Name == "Table") LoadTable(part, x);
                    else if (x.Name == "Image" && loadImages) LoadImage(part, x);
                }
            }
            Changed();
        }

        private static float F(XElement x, string name)
        {
            return float.Parse((string)x.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static int I(XElement x, string name)
        {
            return int.Parse((string)x.Attribute(name), CultureInfo.InvariantCulture);
        }

        private static void LoadField(TextPart part, XElement x)
        {
            TextField f;
            string kind = (string)x.Attribute("Kind");
            if (kind == "PageNumber") f = new PageNumberField();
            else if (kind == "Application")
                f = new ApplicationField(ApplicationFieldFormat.MSWord, (string)x.Attribute("TypeName"), "",
                    ((string)x.Attribute("Parameters") ?? "").Split(new[] { '\u001F' }, StringSplitOptions.RemoveEmptyEntries));
            else f = new TextField();
            f.ID = I(x, "ID");
            f.Name = (string)x.Attribute("Name");
            f.Editable = (bool)x.Attribute("Editable");
            f.DoubledInputPosition = (bool)x.Attribute("DoubledInputPosition");
            f.HighlightMode = (HighlightMode)Enum.Parse(typeof(HighlightMode), (string)x.Attribute("HighlightMode"));
            f.Part = part;
            part.Attach(new Span(f, I(x, "Start"), I(x, "Length"), false));
        }

        private static void LoadTable(TextPart part, XElement x)
        {
            Table t = new Table(I(x, "ID"));
            t.Part = part;
            t.Breaks.AddRange(((string)x.Attribute("AllowPageBreak") ?? "").Select(c => c == '1'));
            part.Attach(new Span(t, I(x, "Start"), I(x, "Length"), true));
        }

        private static void LoadImage(TextPart part, XElement x)
        {
            System.Drawing.Image picture = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(x.Value)));
            Image img = new Image(picture);
            img.HorizontalScaling = I(x, "HorizontalScaling");
            img.VerticalScaling = I(x, "VerticalScaling");
            img.Sizeable = (bool)x.Attribute("Sizeable");
            img.SaveMode = (ImageSaveMode)Enum.Parse(typeof(ImageSaveMode), (string)x.Attribute("SaveMode"));
            img.Part = part;
            part.Attach(new Span(img, I(x, "Start"), 1, false));
        }

        // ---- Save ----

        internal void Save(string path, StreamType type, SaveSettings settings)
        {
            switch (type)
            {
                case StreamType.InternalFormat:
                case StreamType.InternalUnicodeFormat:
                    File.WriteAllBytes(path, SaveInternal(settings));
                    break;
                case StreamType.RichTextFormat:
                    File.WriteAllText(path, ToRtf(settings), Encoding.ASCII);
                    break;
                case StreamType.PlainText:
                    File.WriteAllText(path, PlainText(Main).Replace("\n", Environment.NewLine), new UTF8Encoding(true));
                    break;
                default:
                    throw NotRead(type);
            }
        }

        /// <summary>The text as plain text: images left out, page breaks as line ends.</summary>
        internal static string PlainText(TextPart part)
        {
            return part.Text.Replace(TextPart.ImageChar.ToString(), "").Replace('\f', '\n').Replace('\v', '\n');
        }

        internal byte[] SaveInternal(SaveSettings settings)
        {
            PageSize size = settings != null && settings.PageSize != null ? settings.PageSize : PageSize;
            PageMargins margins = settings != null && settings.PageMargins != null ? settings.PageMargins : PageMargins;
            XElement root = new XElement(RootName, new XAttribute("Version", 1),
                new XElement("Page", A("Width", size.Width), A("Height", size.Height), A("Left", margins.Left),
                    A("Top", margins.Top), A("Right", margins.Right), A("Bottom", margins.Bottom)));
            if (settings != null)
            {
                root.Add(new XAttribute("Created", settings.CreationDate.ToString("s", CultureInfo.InvariantCulture)));
                root.Add(new XAttribute("Creator", settings.CreatorApplication ?? ""));
            }
            foreach (TextPart part in Parts)
            {
                XElement xp = new XElement("Part", new XAttribute("Type", part.Owner == null ? "Main" : part.Owner.Type.ToString()),
                    new XElement("Text", part.Text), new XElement("Rtf", PartRtf(part)));
                foreach (object item in part.Items<object>())
                {
                    Span s = part.SpanOf(item);
                    TextField f = item as TextField;
                    Table t = item as Table;
                    Image img = item as Image;
                    if (f != null)
                    {
                        ApplicationField af = f as ApplicationField;
                        XElement x = new XElement("Field", new XAttribute("Kind", af != null ? "Application" : f is PageNumberField ? "PageNumber" : "Text"),
                            A("ID", f.ID), new XAttribute("Name", f.Name ?? ""), A("Start", s.Start), A("Length", s.Length),
                            new XAttribute("Editable", f.Editable), new XAttribute("DoubledInputPosition", f.DoubledInputPosition),
                            new XAttribute("HighlightMode", f.HighlightMode));
                        if (af != null)
                        {
                            x.Add(new XAttribute("TypeName", af.TypeName));
                            x.Add(new XAttribute("Parameters", string.Join("\u001F", af.Parameters)));
                        }
                        xp.Add(x);
                    }
                    else if (t != null)
                    {
                        t.SyncBreaks();
                        xp.Add(new XElement("Table", A("ID", t.ID), A("Start", s.Start), A("Length", s.Length),
                            new XAttribute("AllowPageBreak", new string(t.Breaks.Select(b => b ? '1' : '0').ToArray()))));
                    }
                    else if (img != null)
                    {
                        xp.Add(new XElement("Image", A("Start", s.Start), A("HorizontalScaling", img.HorizontalScaling),
                            A("VerticalScaling", img.VerticalScaling), new XAttribute("Sizeable", img.Sizeable),
                            new XAttribute("SaveMode", img.SaveMode), Convert.ToBase64String(Png(img.Picture))));
                    }
                }
                root.Add(xp);
            }
            MemoryStream ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { CheckCharacters = false, Encoding = new UTF8Encoding(false), Indent = true }))
                new XDocument(root).Save(w);
            return ms.ToArray();
        }

        private static XAttribute A(string name, float value)
        {
            return new XAttribute(name, value.ToString(CultureInfo.InvariantCulture));
        }

        private static byte[] Png(System.Drawing.Image picture)
        {
            using (MemoryStream ms = new MemoryStream())
            using (Bitmap bmp = new Bitmap(picture))
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
