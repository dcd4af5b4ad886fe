// Stand-in for TX Text Control .NET for Windows Forms (not served here): the enumerations, the
// load and save settings, page size and margins, sections, the input position, the selection and
// the bars (plain controls) that PelriTra (017) and PelleTroControl (009) use.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TXTextControl
{
    public enum ApplicationFieldFormat { MSWord }
    public enum BinaryStreamType { InternalUnicodeFormat }
    public enum DocumentAccessPermissions { AllowAll }

    /// <summary>Edit: typing allowed; ReadAndSelect and ReadOnly: the text can't be changed by the user.</summary>
    public enum EditMode { Edit, ReadAndSelect, ReadOnly }

    /// <summary>Kinds of headers and footers (flag values; 0x80 and 0x8000 are not used here).</summary>
    public enum HeaderFooterType { Header = 0x1, HeaderFirstPage = 0x2, Footer = 0x100, FooterFirstPage = 0x200 }

    public enum HighlightMode { Always }
    public enum ImageSaveMode { SaveCompleteData }

    /// <summary>Unit of the page values shown to the user; sizes in the API stay in 1/100 inch.</summary>
    public enum MeasuringUnit { Point }

    public enum NumberFormat { ArabicNumbers }
    public enum RulerBarAlignment { Left }
    public enum FontUnderlineStyle { None, Single, Doubled }

    public enum StreamType
    {
        AdobePDF, All, BinaryText, HTMLFormat, InternalFormat, InternalUnicodeFormat, MSWord, PlainText,
        RichTextFormat, SpreadsheetML, WordprocessingML, XMLFormat
    }

    public enum StringStreamType { HTMLFormat, PlainText, RichTextFormat }
    public enum TableAddPosition { Before, After }

    /// <summary>Image: the pages as drawn for printing (images included); the other modes: the editable text.</summary>
    public enum ViewMode { Draft, Image, Page, UserMode }

    /// <summary>FitToPage50: the whole page in the window, at most 50 %.</summary>
    public enum ZoomOption { FitToPage, FitToPage50, FitToPageWidth }

    /// <summary>Page size in 1/100 inch (A4 by default).</summary>
    public class PageSize
    {
        public PageSize() : this(827, 1169) { }
        public PageSize(float width, float height) { Width = width; Height = height; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    /// <summary>Page margins in 1/100 inch (1 inch by default).</summary>
    public class PageMargins
    {
        public PageMargins() : this(100, 100, 100, 100) { }
        public PageMargins(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }

    /// <summary>How a file is loaded; after the load LoadedFile, PageSize and PageMargins tell what was read.</summary>
    public class LoadSettings
    {
        public LoadSettings() { LoadImages = true; LoadDocumentBackColor = true; }
        public DocumentAccessPermissions DocumentAccessPermissions { get; set; }
        public bool LoadDocumentBackColor { get; set; }
        public bool LoadImages { get; set; }
        public bool ValidateFormat { get; set; }
        public string LoadedFile { get; internal set; }
        public PageSize PageSize { get; internal set; }
        public PageMargins PageMargins { get; internal set; }
    }

    /// <summary>What a save writes besides the text: page size and margins, creation date and program.</summary>
    public class SaveSettings
    {
        public DateTime CreationDate { get; set; }
        public string CreatorApplication { get; set; }
        public PageSize PageSize { get; set; }
        public PageMargins PageMargins { get; set; }
    }

    /// <summary>The format of a section: its page size in twips (1/1440 inch).</summary>
    public class SectionFormat
    {
        internal SectionFormat(PageSize size) { PageSize = new PageSize(size.Width * 14.4f, size.Height * 14.4f); }
        public PageSize PageSize { get; private set; }
    }

    public class Section
    {
        internal Section(PageSize size) { Format = new SectionFormat(size); }
        public SectionFormat Format { get; private set; }
    }

    /// <summary>The document has one section.</summary>
    public class SectionCollection
    {
        private readonly TxDocument mDoc;
        internal SectionCollection(TxDocument doc) { mDoc = doc; }
        public Section GetItem() { return new Section(mDoc.PageSize); }
    }

    /// <summary>A place in the text: its 0-based text position and its page.</summary>
    public class InputPosition
    {
        public InputPosition(int textPosition) { TextPosition = textPosition; }
        internal InputPosition(int textPosition, int page) { TextPosition = textPosition; Page = page; }
        internal int TextPosition { get; private set; }
        public int Page { get; private set; }
    }

    /// <summary>The selection of the active text part; Text replaces it, the font switches format it.</summary>
    public class Selection
    {
        private readonly Func<TextPart> mPart;
        internal Selection(Func<TextPart> part) { mPart = part; }
        private RichTextBox Box { get { return mPart().Box; } }

        public int Start { get { return Box.SelectionStart; } }
        public int Length { get { return Box.SelectionLength; } }

        public string Text
        {
            get { return Box.SelectedText; }
            set
            {
                TextPart part = mPart();
                int start = Box.SelectionStart;
                part.Replace(start, Box.SelectionLength, part.Clean(start, value ?? ""), null);
                Box.Select(start + (value ?? "").Length, 0);
            }
        }

        public bool Bold { get { return Style(FontStyle.Bold); } set { Style(FontStyle.Bold, value); } }
        public bool Italic { get { return Style(FontStyle.Italic); } set { Style(FontStyle.Italic, value); } }

        public FontUnderlineStyle Underline
        {
            get { return Style(FontStyle.Underline) ? FontUnderlineStyle.Single : FontUnderlineStyle.None; }
            set { Style(FontStyle.Underline, value != FontUnderlineStyle.None); }
        }

        private bool Style(FontStyle style)
        {
            Font f = Box.SelectionFont;
            return f != null && (f.Style & style) != 0;
        }

        /// <summary>Sets or clears the style character by character, keeping each one's font and size.</summary>
        private void Style(FontStyle style, bool on)
        {
            int start = Box.SelectionStart, length = Box.SelectionLength;
            try
            {
                for (int i = start; i < start + length; i++)
                {
                    Box.Select(i, 1);
                    Font f = Box.SelectionFont ?? Box.Font;
                    Box.SelectionFont = new Font(f, on ? f.Style | style : f.Style & ~style);
                }
            }
            finally { Box.Select(start, length); }
        }
    }

    /// <summary>The button bar: a plain bar above the text.</summary>
    public class ButtonBar : Panel
    {
        public ButtonBar() { BorderStyle = BorderStyle.FixedSingle; }
    }

    /// <summary>A ruler: a plain bar beside the text.</summary>
    public class RulerBar : Panel
    {
        public RulerBar() { BorderStyle = BorderStyle.FixedSingle; BackColor = SystemColors.ControlLightLight; }
        public RulerBarAlignment Alignment { get; set; }
    }

    /// <summary>The status bar: a plain bar below the text.</summary>
    public class StatusBar : Panel
    {
        public StatusBar() { BorderStyle = BorderStyle.FixedSingle; }
    }
}

namespace TXTextControl.DataVisualization
{
    /// <summary>The barcodes of a document; the stand-in's documents have none.</summary>
    public class BarcodeCollection
    {
    }
}
