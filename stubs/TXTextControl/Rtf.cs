// Stand-in for TX Text Control (not served here): the RTF writer. Character runs keep font, size,
// bold, italic and underline; the export also writes tables, headers and footers, page number and
// merge fields, images and the page format. (Mono's RichTextBox writes characters above 0xFF wrongly.)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TXTextControl
{
    internal partial class TxDocument
    {
        /// <summary>One text part as RTF, as the internal format keeps it: text and character formatting.</summary>
        internal static string PartRtf(TextPart part)
        {
            RtfWriter w = new RtfWriter(part, false);
            w.Range(0, part.Text.Length);
            return w.Document("");
        }

        /// <summary>The document as RTF for other programs.</summary>
        internal string ToRtf(SaveSettings settings)
        {
            PageSize size = settings != null && settings.PageSize != null ? settings.PageSize : PageSize;
            PageMargins m = settings != null && settings.PageMargins != null ? settings.PageMargins : PageMargins;
            StringBuilder head = new StringBuilder();
            head.AppendFormat(@"\paperw{0}\paperh{1}\margl{2}\margr{3}\margt{4}\margb{5}", Tw(size.Width), Tw(size.Height),
                Tw(m.Left), Tw(m.Right), Tw(m.Top), Tw(m.Bottom));
            if (settings != null && settings.CreatorApplication != null)
                head.Append(@"{\info{\author ").Append(RtfWriter.Escape(settings.CreatorApplication)).Append("}}");
            if (HeadersFooters.Any(h => h.Type == HeaderFooterType.HeaderFirstPage || h.Type == HeaderFooterType.FooterFirstPage))
                head.Append(@"\titlepg");
            RtfWriter w = new RtfWriter(Main, true);
            w.TextWidth = Tw(size.Width - m.Left - m.Right);
            foreach (HeaderFooter hf in HeadersFooters)
            {
                string word = hf.Type == HeaderFooterType.Header ? "header" : hf.Type == HeaderFooterType.HeaderFirstPage ? "headerf"
                    : hf.Type == HeaderFooterType.Footer ? "footer" : "footerf";
                RtfWriter hw = new RtfWriter(hf.Part, true, w);
                hw.Out.Append("{\\" + word + @"\pard ");
                hw.Range(0, hf.Part.Text.Length);
                hw.Out.Append(@"\par}").Append("\n");
            }
            // Only a bare \pard starts the text: no alignment, indents, spacing or tab stops are
            // written, and Run writes no colour, so paragraph formatting and text colours that TX
            // Text Control keeps in its RTF are lost here.
            w.Out.Append(@"\pard ");
            w.Range(0, Main.Text.Length);
            return w.Document(head.ToString());
        }

        internal static int Tw(float hundredths) { return (int)Math.Round(hundredths * 14.4f); }

        private class RtfWriter
        {
            private readonly TextPart mPart;
            private readonly bool mbExport;
            private readonly List<string> mFonts;
            private readonly Font[] mCharFonts;
            private string msRun;
            internal readonly StringBuilder Out;
            internal int TextWidth = 9000;

            internal RtfWriter(TextPart part, bool export) : this(part, export, null) { }

            /// <summary>A writer for another part that shares the font table and output of main.</summary>
            internal RtfWriter(TextPart part, bool export, RtfWriter main)
            {
                mPart = part;
                mbExport = export;
                mFonts = main != null ? main.mFonts : new List<string>();
                Out = main != null ? main.Out : new StringBuilder();
                mCharFonts = CharFonts(part);
            }

            /// <summary>The font of each character, read from the box.</summary>
            private static Font[] CharFonts(TextPart part)
            {
                RichTextBox box = part.Box;
                int selStart = box.SelectionStart, selLength = box.SelectionLength;
                Font[] fonts = new Font[part.Text.Length];
                for (int i = 0; i < fonts.Length; i++)
                {
                    box.Select(i, 1);
                    fonts[i] = box.SelectionFont ?? box.Font;
                }
                box.Select(selStart, selLength);
                return fonts;
            }

            internal string Document(string head)
            {
                StringBuilder sb = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl");
                for (int i = 0; i < mFonts.Count; i++) sb.Append(@"{\f").Append(i).Append(@"\fnil ").Append(Escape(mFonts[i])).Append(";}");
                if (mFonts.Count == 0) sb.Append(@"{\f0\fnil Arial;}");
                sb.Append("}\n").Append(head).Append(Out).Append("}");
                return sb.ToString();
            }

            internal static string Escape(string text)
            {
                StringBuilder sb = new StringBuilder();
                foreach (char c in text)
                {
                    if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                    else if (c < 0x80) sb.Append(c);
                    else sb.Append(@"\u").Append((short)c).Append('?');
                }
                return sb.ToString();
            }

            /// <summary>Writes the characters from..to; the export writes tables, fields and images as RTF has them.</summary>
            internal void Range(int from, int to)
            {
                string text = mPart.Text;
                Dictionary<int, object> starts = new Dictionary<int, object>();
                if (mbExport)
                    foreach (object item in mPart.Items<object>())
                    {
                        Span s = mPart.SpanOf(item);
                        if (s.Start >= from && s.End <= to && !starts.ContainsKey(s.Start)) starts[s.Start] = item;
                    }
                for (int i = from; i < to; i++)
                {
                    object item;
                    if (starts.TryGetValue(i, out item))
                    {
                        Span s = mPart.SpanOf(item);
                        if (item is Table) { WriteTable((Table)item); i = s.End - 1; continue; }
                        if (item is Image) { WriteImage((Image)item); continue; }
                        TextField f = item as TextField;
                        if (f is PageNumberField || f is ApplicationField)
                        {
                            string inst = f is PageNumberField ? "PAGE" : ((ApplicationField)f).TypeName + " " + string.Join(" ", ((ApplicationField)f).Parameters);
                            Out.Append(@"{\field{\*\fldinst ").Append(Escape(inst)).Append(@"}{\fldrslt ");
                            Chars(s.Start, s.End);
                            Out.Append("}}");
                            i = s.End - 1;
                            continue;
                        }
                    }
                    Chars(i, i + 1);
                }
            }

            private void Chars(int from, int to)
            {
                for (int i = from; i < to; i++)
                {
                    Run(mCharFonts[i]);
                    char c = mPart.Text[i];
                    switch (c)
                    {
                        case '\\': case '{': case '}': Out.Append('\\').Append(c); break;
                        case '\n': Out.Append("\\par\n"); break;
                        case '\t': Out.Append("\\tab "); break;
                        case '\f': Out.Append("\\page\n"); break;
                        case '\v': Out.Append("\\line "); break;
                        default:
                            if (c < 0x80) Out.Append(c);
                            else Out.Append(@"\u").Append((short)c).Append('?');
                            break;
                    }
                }
            }

            private void Run(Font f)
            {
                int index = mFonts.IndexOf(f.Name);
                if (index < 0) { mFonts.Add(f.Name); index = mFonts.Count - 1; }
                string run = @"\plain\f" + index + @"\fs" + (int)Math.Round(f.SizeInPoints * 2) + (f.Bold ? @"\b" : "")
                    + (f.Italic ? @"\i" : "") + (f.Underline ? @"\ul" : "") + " ";
                if (run == msRun) return;
                msRun = run;
                Out.Append(run);
            }

            private void WriteTable(Table t)
            {
                foreach (int[] row in t.RowRanges())
                {
                    List<int[]> cells = t.CellRanges(row);
                    Out.Append(@"\trowd\trgaph70");
                    for (int c = 1; c <= cells.Count; c++)
                        Out.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx").Append(TextWidth * c / cells.Count);
                    foreach (int[] cell in cells)
                    {
                        Out.Append(@"\pard\intbl ");
                        msRun = null;
                        Range(cell[0], cell[1]);
                        Out.Append(@"\cell ");
                    }
                    Out.Append("\\row\n");
                }
                Out.Append(@"\pard ");
                msRun = null;
            }

            private void WriteImage(Image img)
            {
                SizeF size = img.Size;
                Out.Append(@"{\pict\pngblip\picw").Append(img.Picture.Width).Append(@"\pich").Append(img.Picture.Height)
                   .Append(@"\picwgoal").Append(Tw(size.Width)).Append(@"\pichgoal").Append(Tw(size.Height)).Append("\n");
                foreach (byte b in Png(img.Picture)) Out.Append(b.ToString("x2"));
                Out.Append("}");
            }
        }
    }
}
