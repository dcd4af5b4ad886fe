// Stand-in for TX Text Control (not served here): one text part – the main text or a header or
// footer. Its text and character formatting live in a RichTextBox; fields, tables and images are
// ranges of that text, moved along with every change (the stand-in's own and the user's typing).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TXTextControl
{
    /// <summary>A range of a part's text that belongs to a field, table or image.</summary>
    internal class Span
    {
        internal int Start;
        internal int Length;
        internal readonly object Item;
        /// <summary>Text put in at the start belongs to the range (tables: the first cell).</summary>
        internal readonly bool StickyStart;

        internal Span(object item, int start, int length, bool stickyStart)
        {
            Item = item; Start = start; Length = length; StickyStart = stickyStart;
        }

        internal int End { get { return Start + Length; } }
    }

    internal class TextPart
    {
        /// <summary>Stands for an image in the text.</summary>
        internal const char ImageChar = '\uFFFC';

        internal readonly TxDocument Doc;
        internal readonly RichTextBox Box;
        internal readonly HeaderFooter Owner;
        private readonly List<Span> mSpans = new List<Span>();
        private string msLast = "";
        private int miBusy;

        internal TextPart(TxDocument doc, HeaderFooter owner)
        {
            Doc = doc;
            Owner = owner;
            Box = new RichTextBox();
            Box.Dock = DockStyle.Fill;
            Box.AcceptsTab = true;
            Box.DetectUrls = false;
            Box.HideSelection = false;
            Box.WordWrap = true;
            Box.BorderStyle = BorderStyle.None;
            Box.Font = doc.BaseFont;
            Box.TextChanged += OnTextChanged;
        }

        internal string Text { get { return msLast; } }

        internal IEnumerable<T> Items<T>() where T : class
        {
            return mSpans.OrderBy(s => s.Start).Select(s => s.Item as T).Where(i => i != null).ToList();
        }

        internal Span SpanOf(object item)
        {
            return mSpans.FirstOrDefault(s => s.Item == item);
        }

        internal int CursorPos { get { return Box.SelectionStart; } }

        /// <summary>Puts text in at pos and makes it the item's range.</summary>
        internal Span Insert(object item, int pos, string text, bool stickyStart)
        {
            Replace(pos, 0, text, null);
            Span span = new Span(item, pos, text.Length, stickyStart);
            mSpans.Add(span);
            Doc.Changed();
            return span;
        }

        /// <summary>Drops the item; with removeText its text goes too.</summary>
        internal bool Remove(object item, bool removeText)
        {
            Span span = SpanOf(item);
            if (span == null) return false;
            mSpans.Remove(span);
            if (removeText && span.Length > 0) Replace(span.Start, span.Length, "", null);
            else Doc.Changed();
            return true;
        }

        internal void Attach(Span span)
        {
            mSpans.Add(span);
            Doc.Changed();
        }

        /// <summary>Replaces text; owner's range keeps text put in at its edges.</summary>
        internal void Replace(int start, int length, string text, object owner)
        {
            int selStart = Box.SelectionStart, selLength = Box.SelectionLength;
            bool readOnly = Box.ReadOnly;
            miBusy++;
            try
            {
                Box.ReadOnly = false;
                Box.Select(start, length);
                Box.SelectedText = text;
            }
            finally
            {
                Box.ReadOnly = readOnly;
                miBusy--;
            }
            Shift(start, length, text.Length, owner);
            msLast = Box.Text;
            int mappedStart = MapPoint(selStart, start, length, text.Length);
            int mappedEnd = MapPoint(selStart + selLength, start, length, text.Length);
            Box.Select(mappedStart, Math.Max(0, mappedEnd - mappedStart));
            Doc.Changed();
        }

        private static int MapPoint(int x, int p, int d, int n)
        {
            if (x <= p) return x;
            if (x < p + d) return p + n;
            return x + n - d;
        }

        /// <summary>New text and nothing else: fields, tables and images are gone.</summary>
        internal void SetText(string text)
        {
            mSpans.Clear();
            miBusy++;
            try { Box.Text = Normalize(text); }
            finally { miBusy--; }
            msLast = Box.Text;
            Doc.Changed();
        }

        internal void SetRtf(string rtf)
        {
            mSpans.Clear();
            miBusy++;
            try { Box.Rtf = rtf; }
            finally { miBusy--; }
            msLast = Box.Text;
            Doc.Changed();
        }

        /// <summary>After an RTF load: makes the box hold exactly this text (the RTF reader may differ in a character or a last line end).</summary>
        internal void FixText(string exact)
        {
            string now = Box.Text;
            if (now == exact) { msLast = now; return; }
            miBusy++;
            try
            {
                if (now.Length > exact.Length && now.StartsWith(exact))
                {
                    Box.Select(exact.Length, now.Length - exact.Length);
                    Box.SelectedText = "";
                }
                else if (now.Length == exact.Length)
                {
                    for (int i = 0; i < now.Length; i++)
                    {
                        if (now[i] == exact[i]) continue;
                        Box.Select(i, 1);
                        Box.SelectedText = exact[i].ToString();
                    }
                }
                else
                {
                    Box.Text = exact;
                }
            }
            finally { miBusy--; }
            msLast = Box.Text;
            Box.Select(0, 0);
        }

        internal static string Normalize(string text)
        {
            return (text ?? "").Replace("\r\n", "\n").Replace('\r', '\n');
        }

        /// <summary>Text for pos: inside a table tabs and line ends would make new cells and rows, so they become spaces.</summary>
        internal string Clean(int pos, string text)
        {
            text = Normalize(text);
            if (TableAt(pos) != null) text = text.Replace('\t', ' ').Replace('\n', ' ').Replace('\f', ' ');
            return text;
        }

        internal Table TableAt(int pos)
        {
            foreach (Span s in mSpans)
            {
                Table t = s.Item as Table;
                if (t != null && pos >= s.Start && pos < s.End) return t;
            }
            return null;
        }

        /// <summary>The user changed the text: the change is found by comparing old and new text.</summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (miBusy > 0) return;
            string now = Box.Text;
            string old = msLast;
            int min = Math.Min(old.Length, now.Length);
            int prefix = 0;
            while (prefix < min && old[prefix] == now[prefix]) prefix++;
            int suffix = 0;
            while (suffix < min - prefix && old[old.Length - 1 - suffix] == now[now.Length - 1 - suffix]) suffix++;
            int d = old.Length - prefix - suffix, n = now.Length - prefix - suffix;
            // Where equal characters make the place ambiguous, the caret tells where the typing ended.
            int p = prefix;
            int caret = Box.SelectionStart - n;
            if (caret >= 0 && caret < p && string.CompareOrdinal(old, caret + d, now, caret + n, int.MaxValue) == 0)
                p = caret;
            msLast = now;
            Shift(p, d, n, null);
            Doc.Changed();
        }

        /// <summary>Moves, grows and shrinks the ranges for d characters at p replaced by n.</summary>
        private void Shift(int p, int d, int n, object owner)
        {
            foreach (Span s in mSpans.ToList())
            {
                bool own = s.Item == owner;
                int oldLength = s.Length;
                int start, end;
                if (s.Length == 0)
                {
                    start = end = MapStart(s.Start, p, d, n, own || s.StickyStart);
                    if (own) end = start + n;
                }
                else
                {
                    start = MapStart(s.Start, p, d, n, own || s.StickyStart);
                    end = MapEnd(s.End, p, d, n, own);
                }
                s.Start = start;
                s.Length = Math.Max(0, end - start);
                if (!own && oldLength > 0 && s.Length == 0 && d > 0) mSpans.Remove(s);
            }
        }

        private static int MapStart(int s, int p, int d, int n, bool inside)
        {
            if (s < p) return s;
            if (s < p + d || s == p) return inside ? p : p + n;
            return s + n - d;
        }

        private static int MapEnd(int e, int p, int d, int n, bool inside)
        {
            if (e < p) return e;
            if (e == p) return inside ? e + n : e;
            if (e <= p + d) return inside ? p + n : p;
            return e + n - d;
        }
    }
}
