// Stand-in for TX Text Control (not served here): pages. The main text is broken into lines and
// pages of the page size less the margins, headers and footers; form feeds start a new page.
// Pages are drawn for printing, for page images and for the image view: text in the part's font,
// table rows as bordered cells, images at their scaled size, page number fields with the number
// of their page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace TXTextControl
{
    /// <summary>A line of text, a table row or an image, laid out; Y is from the top of its area.</summary>
    internal class Block
    {
        internal int Start, End;
        internal float Y, Height;
        internal bool PageBreak;
        internal Table Table;
        internal List<List<int[]>> CellLines;
        internal Image Image;
    }

    internal class PageLayout
    {
        internal int Number;
        internal readonly List<Block> Blocks = new List<Block>();
        internal int Start { get { return Blocks.Count == 0 ? 0 : Blocks[0].Start; } }
        internal int End { get { return Blocks.Count == 0 ? 0 : Blocks[Blocks.Count - 1].End; } }
    }

    internal partial class TxDocument
    {
        private const float Pad = 5;
        private static readonly Graphics Measure = CreateMeasure();
        private static readonly StringFormat Typographic = CreateFormat();
        private List<PageLayout> mPages;
        private int miPagesVersion = -1;

        private static readonly Dictionary<Font, Font> WorldFonts = new Dictionary<Font, Font>();

        private static Graphics CreateMeasure()
        {
            Graphics g = Graphics.FromImage(new Bitmap(1, 1));
            g.PageUnit = GraphicsUnit.Pixel;
            return g;
        }

        /// <summary>The font sized in world units of 1/100 inch (so it scales with the drawing's transform).</summary>
        private static Font World(Font font)
        {
            Font world;
            if (!WorldFonts.TryGetValue(font, out world))
            {
                world = new Font(font.FontFamily, font.SizeInPoints * 100f / 72f, font.Style, GraphicsUnit.World);
                WorldFonts[font] = world;
            }
            return world;
        }

        private static StringFormat CreateFormat()
        {
            StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone();
            f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return f;
        }

        private static float LineHeight(Font font) { return font.SizeInPoints * 100f / 72f * 1.2f; }

        private float TextWidth { get { return PageSize.Width - PageMargins.Left - PageMargins.Right; } }

        internal List<PageLayout> Pages
        {
            get
            {
                if (miPagesVersion != miVersion) { mPages = Paginate(); miPagesVersion = miVersion; }
                return mPages;
            }
        }

        internal HeaderFooter HeaderFooterOf(int page, bool header)
        {
            HeaderFooterType first = header ? HeaderFooterType.HeaderFirstPage : HeaderFooterType.FooterFirstPage;
            HeaderFooterType other = header ? HeaderFooterType.Header : HeaderFooterType.Footer;
            return (page == 1 ? HeadersFooters.FirstOrDefault(h => h.Type == first) : null)
                ?? HeadersFooters.FirstOrDefault(h => h.Type == other);
        }

        private float HeaderBottom(int page)
        {
            HeaderFooter hf = HeaderFooterOf(page, true);
            float top = PageMargins.Top / 2;
            float bottom = hf == null ? 0 : top + Flow(hf.Part, TextWidth).Sum(b => b.Height) + 10;
            return Math.Max(PageMargins.Top, bottom);
        }

        private float FooterTop(int page)
        {
            HeaderFooter hf = HeaderFooterOf(page, false);
            float bottom = PageSize.Height - PageMargins.Bottom / 2;
            float top = hf == null ? PageSize.Height : bottom - Flow(hf.Part, TextWidth).Sum(b => b.Height) - 10;
            return Math.Min(PageSize.Height - PageMargins.Bottom, top);
        }

        private List<PageLayout> Paginate()
        {
            List<PageLayout> pages = new List<PageLayout>();
            PageLayout page = new PageLayout { Number = 1 };
            pages.Add(page);
            float y = 0, room = FooterTop(1) - HeaderBottom(1);
            foreach (Block b in Flow(Main, TextWidth))
            {
                if (b.PageBreak || y + b.Height > room && page.Blocks.Count > 0)
                {
                    page = new PageLayout { Number = pages.Count + 1 };
                    pages.Add(page);
                    y = 0;
                    room = FooterTop(page.Number) - HeaderBottom(page.Number);
                    if (b.PageBreak) continue;
                }
                b.Y = y;
                y += b.Height;
                page.Blocks.Add(b);
            }
            return pages;
        }

        /// <summary>The part's text as blocks, one under the other.</summary>
        internal static List<Block> Flow(TextPart part, float width)
        {
            List<Block> blocks = new List<Block>();
            string text = part.Text;
            Font font = part.Box.Font;
            // All text of a part is measured and drawn in the box's one font, with a fixed line
            // height of 1.2 times its size in 1/100 inch (12 pt: 12 × 100 / 72 × 1.2 = 20). TX
            // Text Control lays text out with the formatting of each character and paragraph, so
            // its lines and page breaks can fall elsewhere.
            float lh = LineHeight(font);
            Dictionary<int, Table> tables = part.Items<Table>().ToDictionary(t => t.Span.Start);
            Dictionary<int, Image> images = part.Items<Image>().ToDictionary(i => part.SpanOf(i).Start);
            int pos = 0;
            while (pos <= text.Length)
            {
                Table table;
                if (tables.TryGetValue(pos, out table))
                {
                    foreach (int[] row in table.RowRanges())
                    {
                        List<int[]> cells = table.CellRanges(row);
                        // Each cell of a row gets an equal share of the width (three cells in 650:
                        // about 216.7 each), where TX Text Control keeps each cell's own width.
                        // DrawBlocks and the RTF writer split the width the same way.
                        float cw = width / cells.Count;
                        Block b = new Block { Start = row[0], End = row[1], Table = table, CellLines = new List<List<int[]>>() };
                        foreach (int[] cell in cells) b.CellLines.Add(Wrap(text, cell[0], cell[1], cw - 2 * Pad, font));
                        b.Height = b.CellLines.Max(l => l.Count) * lh + 2 * Pad;
                        blocks.Add(b);
                    }
                    pos = table.Span.End;
                    if (pos >= text.Length) break;
                    continue;
                }
                int end = text.IndexOfAny(new[] { '\n', '\f' }, pos);
                if (end < 0) end = text.Length;
                int from = pos;
                for (int i = pos; i <= end; i++)
                {
                    Image img;
                    if (i < end && !images.TryGetValue(i, out img)) continue;
                    if (i > from || i == end && from == pos)
                        foreach (int[] line in Wrap(text, from, i, width, font))
                            blocks.Add(new Block { Start = line[0], End = line[1], Height = lh });
                    if (i < end && images.TryGetValue(i, out img))
                    {
                        SizeF size = img.Size;
                        float scale = Math.Min(1, width / size.Width);
                        blocks.Add(new Block { Start = i, End = i + 1, Image = img, Height = size.Height * scale });
                    }
                    from = i + 1;
                }
                if (end < text.Length && text[end] == '\f') blocks.Add(new Block { Start = end, End = end + 1, PageBreak = true });
                pos = end + 1;
            }
            return blocks;
        }

        private static string Shown(string text)
        {
            // A tab is drawn as four spaces and a vertical tab as one space, so text after a tab
            // does not line up at tab stops as it does in TX Text Control.
            return text.Replace("\t", "    ").Replace('\v', ' ').Replace(TextPart.ImageChar.ToString(), "");
        }

        private static float Width(string text, Font font)
        {
            return Measure.MeasureString(Shown(text), World(font), PointF.Empty, Typographic).Width;
        }

        /// <summary>Lines of text[from..to) no wider than width, broken between words (within a word where it has to).</summary>
        private static List<int[]> Wrap(string text, int from, int to, float width, Font font)
        {
            List<int[]> lines = new List<int[]>();
            int start = from, i = from;
            while (i < to)
            {
                int j = i;
                while (j < to && text[j] == ' ') j++;
                while (j < to && text[j] != ' ') j++;
                if (Width(text.Substring(start, j - start), font) <= width) { i = j; continue; }
                if (i > start)
                {
                    lines.Add(new[] { start, i });
                    while (i < to && text[i] == ' ') i++;
                    start = i;
                    continue;
                }
                int k = start + 1;
                while (k < j && Width(text.Substring(start, k + 1 - start), font) <= width) k++;
                lines.Add(new[] { start, k });
                start = i = k;
            }
            if (start < to || lines.Count == 0) lines.Add(new[] { start, to });
            return lines;
        }

        /// <summary>Draws a page (1-based) into g, whose world units are 1/100 inch with the page's corner at 0,0.</summary>
        internal void DrawPage(Graphics g, int number)
        {
            PageLayout page = Pages[number - 1];
            float left = PageMargins.Left;
            HeaderFooter header = HeaderFooterOf(number, true), footer = HeaderFooterOf(number, false);
            if (header != null) DrawBlocks(g, header.Part, Flow(header.Part, TextWidth), left, PageMargins.Top / 2, number);
            DrawBlocks(g, Main, page.Blocks, left, HeaderBottom(number), number);
            if (footer != null) DrawBlocks(g, footer.Part, Flow(footer.Part, TextWidth), left, FooterTop(number) + 10, number);
        }

        private void DrawBlocks(Graphics g, TextPart part, List<Block> blocks, float x, float top, int number)
        {
            Font font = World(part.Box.Font);
            float lh = LineHeight(part.Box.Font);
            float y = top;
            Pen pen = new Pen(Color.Black, 0.5f);
            foreach (Block b in blocks)
            {
                if (part != Main) { b.Y = y - top; y += b.Height; }
                float by = top + b.Y;
                if (b.Image != null)
                {
                    SizeF size = b.Image.Size;
                    float scale = Math.Min(1, TextWidth / size.Width);
                    g.DrawImage(b.Image.Picture, x, by, size.Width * scale, size.Height * scale);
                }
                else if (b.Table != null)
                {
                    float cw = TextWidth / b.CellLines.Count;
                    for (int c = 0; c < b.CellLines.Count; c++)
                    {
                        g.DrawRectangle(pen, x + c * cw, by, cw, b.Height);
                        for (int l = 0; l < b.CellLines[c].Count; l++)
                        {
                            int[] line = b.CellLines[c][l];
                            g.DrawString(Shown(PageText(part, line[0], line[1], number)), font, Brushes.Black,
                                x + c * cw + Pad, by + Pad + l * lh, Typographic);
                        }
                    }
                }
                else if (!b.PageBreak)
                {
                    g.DrawString(Shown(PageText(part, b.Start, b.End, number)), font, Brushes.Black, x, by, Typographic);
                }
            }
        }

        /// <summary>The text from..to, page number fields showing the page number.</summary>
        private static string PageText(TextPart part, int from, int to, int number)
        {
            string text = part.Text;
            var fields = part.Items<PageNumberField>().Select(f => part.SpanOf(f)).Where(s => s.Start >= from && s.End <= to).ToList();
            if (fields.Count == 0) return text.Substring(from, to - from);
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int pos = from;
            foreach (Span s in fields)
            {
                sb.Append(text, pos, s.Start - pos).Append(number);
                pos = s.End;
            }
            return sb.Append(text, pos, to - pos).ToString();
        }

        /// <summary>The page image: a metafile of the page, its frame in twips (1/1440 inch).</summary>
        internal Metafile PageImage(int number)
        {
            Metafile mf;
            using (Bitmap reference = new Bitmap(1, 1))
            using (Graphics rg = Graphics.FromImage(reference))
            {
                IntPtr hdc = rg.GetHdc();
                try
                {
                    mf = new Metafile(hdc, new RectangleF(0, 0, PageSize.Width * 14.4f, PageSize.Height * 14.4f), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                }
                finally { rg.ReleaseHdc(hdc); }
            }
            using (Graphics g = Graphics.FromImage(mf))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                g.ScaleTransform(14.4f, 14.4f);
                DrawPage(g, number);
            }
            return mf;
        }
    }

    /// <summary>A page of the main text.</summary>
    public class Page
    {
        public enum PageContent { All }

        private readonly TxDocument mDoc;
        internal Page(TxDocument doc, int number) { mDoc = doc; Number = number; }

        public int Number { get; private set; }
        /// <summary>Position of the page's first character, 1-based.</summary>
        public int Start { get { return mDoc.Pages[Number - 1].Start + 1; } }
        public int Length { get { PageLayout p = mDoc.Pages[Number - 1]; return p.End - p.Start; } }

        public Metafile GetImage(PageContent content) { return mDoc.PageImage(Number); }
    }

    public class PageCollection : IEnumerable
    {
        private readonly TxDocument mDoc;
        internal PageCollection(TxDocument doc) { mDoc = doc; }

        public int Count { get { return mDoc.Pages.Count; } }

        /// <summary>Page by number, 1-based.</summary>
        public Page this[int number] { get { return new Page(mDoc, number); } }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Range(1, Count).Select(n => new Page(mDoc, n)).ToList().GetEnumerator();
        }
    }
}
