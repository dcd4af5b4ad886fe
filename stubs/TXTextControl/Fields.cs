// Stand-in for TX Text Control (not served here): text fields, page number fields, application
// fields (Word MERGEFIELDs) and images, each a range of its text part, with their collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TXTextControl
{
    /// <summary>A marked piece of text with an ID and a name; its text can be set as a whole.</summary>
    public class TextField
    {
        private string msText = "";
        internal TextPart Part;

        public TextField() { Editable = true; }
        internal TextField(string text) : this() { msText = text ?? ""; }

        public int ID { get; set; }
        public string Name { get; set; }
        public bool Editable { get; set; }
        public bool DoubledInputPosition { get; set; }
        public HighlightMode HighlightMode { get; set; }

        /// <summary>Position of the first character, 1-based (0 while the field is not in a text).</summary>
        public int Start { get { Span s = Span; return s == null ? 0 : s.Start + 1; } }
        public int Length { get { Span s = Span; return s == null ? msText.Length : s.Length; } }

        internal Span Span { get { return Part == null ? null : Part.SpanOf(this); } }

        public string Text
        {
            get
            {
                Span s = Span;
                return s == null ? msText : Part.Text.Substring(s.Start, s.Length);
            }
            set
            {
                Span s = Span;
                if (s == null) { msText = value ?? ""; return; }
                Part.Replace(s.Start, s.Length, Part.Clean(s.Start, value ?? ""), this);
            }
        }
    }

    /// <summary>A field that shows the number of the page it is printed on.</summary>
    public class PageNumberField : TextField
    {
        public PageNumberField() : base("1") { }
        public NumberFormat NumberFormat { get; set; }
    }

    /// <summary>A field of a Word format, e.g. MERGEFIELD with its field name as parameter.</summary>
    public class ApplicationField : TextField
    {
        public ApplicationField(ApplicationFieldFormat format, string typeName, string text, string[] parameters) : base(text)
        {
            Format = format;
            TypeName = typeName ?? "";
            Parameters = parameters ?? new string[0];
        }

        internal ApplicationFieldFormat Format { get; private set; }
        internal string TypeName { get; private set; }
        internal string[] Parameters { get; private set; }
    }

    /// <summary>What the field collections share: put in at the cursor, found by cursor or ID, removed with their text.</summary>
    public abstract class FieldCollectionBase<T> : IEnumerable where T : TextField
    {
        private readonly Func<TextPart> mPart;
        internal FieldCollectionBase(Func<TextPart> part) { mPart = part; }
        internal TextPart Part { get { return mPart(); } }

        internal virtual IEnumerable<T> All { get { return Part.Items<TextField>().OfType<T>(); } }

        public int Count { get { return All.Count(); } }

        /// <summary>Puts the field in at the cursor; false if it is already in a text.</summary>
        protected bool AddField(T field)
        {
            if (field == null || field.Part != null) return false;
            TextPart part = Part;
            int pos = part.CursorPos;
            string text = part.Clean(pos, field.Text);
            field.Part = part;
            part.Insert(field, pos, text, false);
            part.Box.Select(pos + text.Length, 0);
            return true;
        }

        /// <summary>The field at the cursor, or null.</summary>
        public T GetItem()
        {
            int pos = Part.CursorPos;
            foreach (T f in All)
            {
                Span s = f.Span;
                if (pos >= s.Start && pos < s.End || s.Length == 0 && pos == s.Start) return f;
            }
            return null;
        }

        /// <summary>The first field with this ID, or null.</summary>
        public T GetItem(int id)
        {
            return All.FirstOrDefault(f => f.ID == id);
        }

        /// <summary>Takes the field and its text out.</summary>
        public bool Remove(T field)
        {
            if (field == null || field.Part != Part) return false;
            Part.Remove(field, true);
            field.Part = null;
            return true;
        }

        public IEnumerator GetEnumerator() { return All.ToList().GetEnumerator(); }
    }

    /// <summary>Text fields and page number fields (application fields are apart).</summary>
    public class TextFieldCollection : FieldCollectionBase<TextField>
    {
        internal TextFieldCollection(Func<TextPart> part) : base(part) { }
        internal override IEnumerable<TextField> All { get { return base.All.Where(f => !(f is ApplicationField)); } }
        public bool Add(TextField field) { return AddField(field); }
    }

    public class PageNumberFieldCollection : FieldCollectionBase<PageNumberField>
    {
        internal PageNumberFieldCollection(Func<TextPart> part) : base(part) { }
        public bool Add(PageNumberField field) { return AddField(field); }
    }

    public class ApplicationFieldCollection : FieldCollectionBase<ApplicationField>
    {
        internal ApplicationFieldCollection(Func<TextPart> part) : base(part) { }
        public bool Add(ApplicationField field) { return AddField(field); }
    }

    /// <summary>An image in the text, scaled in percent.</summary>
    public class Image
    {
        internal TextPart Part;

        public Image(System.Drawing.Image image)
        {
            Picture = image;
            HorizontalScaling = 100;
            VerticalScaling = 100;
        }

        internal System.Drawing.Image Picture { get; private set; }
        public int HorizontalScaling { get; set; }
        public int VerticalScaling { get; set; }
        public bool Sizeable { get; set; }
        public ImageSaveMode SaveMode { get; set; }

        /// <summary>Size in 1/100 inch, scaling applied.</summary>
        internal System.Drawing.SizeF Size
        {
            get
            {
                float dx = Picture.HorizontalResolution > 0 ? Picture.HorizontalResolution : 96;
                float dy = Picture.VerticalResolution > 0 ? Picture.VerticalResolution : 96;
                return new System.Drawing.SizeF(Picture.Width * 100f / dx * HorizontalScaling / 100f,
                                                Picture.Height * 100f / dy * VerticalScaling / 100f);
            }
        }
    }

    public class ImageCollection
    {
        private readonly Func<TextPart> mPart;
        internal ImageCollection(Func<TextPart> part) { mPart = part; }

        private IEnumerable<Image> All { get { return mPart().Items<Image>(); } }
        public int Count { get { return All.Count(); } }

        /// <summary>Puts the image in the text at textPosition (0-based; -1: the cursor).</summary>
        public bool Add(Image image, int textPosition)
        {
            if (image == null || image.Part != null) return false;
            TextPart part = mPart();
            int pos = textPosition < 0 ? part.CursorPos : Math.Min(textPosition, part.Text.Length);
            image.Part = part;
            part.Insert(image, pos, TextPart.ImageChar.ToString(), false);
            return true;
        }

        /// <summary>The image at the cursor, or null.</summary>
        public Image GetItem()
        {
            TextPart part = mPart();
            int pos = part.CursorPos;
            return All.FirstOrDefault(i => part.SpanOf(i).Start == pos);
        }

        public bool Remove(Image image)
        {
            if (image == null || image.Part != mPart()) return false;
            image.Part.Remove(image, true);
            image.Part = null;
            return true;
        }
    }
}
