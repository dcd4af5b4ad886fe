// Stand-in for TX Text Control (not served here): headers and footers. Each is a text part of its
// own; activated, it takes the main text's place in the editor until it is deactivated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TXTextControl
{
    public class HeaderFooter
    {
        private readonly TxDocument mDoc;

        internal HeaderFooter(TxDocument doc, HeaderFooterType type)
        {
            mDoc = doc;
            Type = type;
            Part = new TextPart(doc, this);
            TextFields = new TextFieldCollection(() => Part);
            PageNumberFields = new PageNumberFieldCollection(() => Part);
        }

        internal TextPart Part { get; private set; }
        public HeaderFooterType Type { get; private set; }
        public TextFieldCollection TextFields { get; private set; }
        public PageNumberFieldCollection PageNumberFields { get; private set; }

        /// <summary>Puts the cursor into this header or footer.</summary>
        public void Activate() { mDoc.Activate(Part); }

        /// <summary>Back to the main text.</summary>
        public void Deactivate()
        {
            if (mDoc.Active == Part) mDoc.Activate(mDoc.Main);
        }
    }

    public class HeaderFooterEventArgs : EventArgs
    {
        internal HeaderFooterEventArgs(HeaderFooter headerFooter) { HeaderFooter = headerFooter; }
        public HeaderFooter HeaderFooter { get; private set; }
    }

    public delegate void HeaderFooterEventHandler(object sender, HeaderFooterEventArgs e);

    public class HeaderFooterCollection : IEnumerable
    {
        private readonly TxDocument mDoc;
        internal HeaderFooterCollection(TxDocument doc) { mDoc = doc; }

        public int Count { get { return mDoc.HeadersFooters.Count; } }

        /// <summary>Adds an empty header or footer of this type (none twice).</summary>
        public bool Add(HeaderFooterType type)
        {
            if (GetItem(type) != null) return false;
            mDoc.HeadersFooters.Add(new HeaderFooter(mDoc, type));
            mDoc.Changed();
            return true;
        }

        /// <summary>The header or footer of this type, or null.</summary>
        public HeaderFooter GetItem(HeaderFooterType type)
        {
            return mDoc.HeadersFooters.FirstOrDefault(h => h.Type == type);
        }

        public bool Remove(HeaderFooterType type)
        {
            HeaderFooter hf = GetItem(type);
            if (hf == null) return false;
            hf.Deactivate();
            mDoc.HeadersFooters.Remove(hf);
            mDoc.Changed();
            return true;
        }

        public IEnumerator GetEnumerator() { return mDoc.HeadersFooters.ToList().GetEnumerator(); }
    }
}
