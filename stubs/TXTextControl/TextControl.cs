// Stand-in for TX Text Control (not served here): TextControl, the editor (a RichTextBox for the
// active text part, or the drawn pages in ViewMode.Image), and ServerTextControl, the same
// document without a window.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using TXTextControl.DataVisualization;

namespace TXTextControl
{
    public class TextControl : Control
    {
        private readonly TxDocument mDoc;
        private readonly PageView mPageView;
        private EditMode mEditMode = EditMode.Edit;
        private ViewMode mViewMode = ViewMode.Page;
        private int miZoom = 100;

        public TextControl()
        {
            mDoc = new TxDocument(base.Font);
            base.BackColor = SystemColors.Window;
            mPageView = new PageView(this);
            Controls.Add(mPageView);
            Hook(mDoc.Main);
            Controls.Add(mDoc.Main.Box);
            mDoc.ActiveChanged += OnActiveChanged;
            mDoc.ContentChanged += () => mPageView.UpdateView();
            TextFields = new TextFieldCollection(() => mDoc.Active);
            ApplicationFields = new ApplicationFieldCollection(() => mDoc.Active);
            Tables = new TableCollection(() => mDoc.Active);
            Images = new ImageCollection(() => mDoc.Active);
            Selection = new Selection(() => mDoc.Active);
            HeadersAndFooters = new HeaderFooterCollection(mDoc);
            Sections = new SectionCollection(mDoc);
            Barcodes = new BarcodeCollection();
            FormattingPrinter = "";
        }

        internal TxDocument Document { get { return mDoc; } }

        public event HeaderFooterEventHandler HeaderFooterActivated;
        public event HeaderFooterEventHandler HeaderFooterDeactivated;

        public TextFieldCollection TextFields { get; private set; }
        public ApplicationFieldCollection ApplicationFields { get; private set; }
        public TableCollection Tables { get; private set; }
        public ImageCollection Images { get; private set; }
        public Selection Selection { get; private set; }
        public HeaderFooterCollection HeadersAndFooters { get; private set; }
        public SectionCollection Sections { get; private set; }
        public BarcodeCollection Barcodes { get; private set; }

        /// <summary>
        /// ButtonBar, RulerBar, VerticalRulerBar and StatusBar only store the value in this stub.
        /// In TX Text Control, setting one of them connects that bar to the control, so it follows
        /// the text and the cursor.
        /// </summary>
        public ButtonBar ButtonBar { get; set; }
        public RulerBar RulerBar { get; set; }
        public RulerBar VerticalRulerBar { get; set; }
        public StatusBar StatusBar { get; set; }
        public string FormattingPrinter { get; set; }
        public bool DrawingMarkerLines { get; set; }
        public bool IsSpellCheckingEnabled { get; set; }
        public Component SpellChecker { get; set; }
        public string[] UserNames { get; set; }
        public MeasuringUnit PageUnit { get; set; }

        public PageSize PageSize
        {
            get { return mDoc.PageSize; }
            set { mDoc.PageSize = value ?? new PageSize(); mDoc.Changed(); }
        }

        public PageMargins PageMargins
        {
            get { return mDoc.PageMargins; }
            set { mDoc.PageMargins = value ?? new PageMargins(); mDoc.Changed(); }
        }

        /// <summary>The main text; set, it replaces the main text with its fields, tables and images.</summary>
        [Browsable(true)]
        public override string Text
        {
            get { return mDoc == null ? base.Text : mDoc.Main.Text; }
            set { if (mDoc == null) base.Text = value; else mDoc.Main.SetText(value); }
        }

        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; if (mDoc != null) mDoc.SetFont(value); }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                if (mDoc != null) foreach (TextPart p in mDoc.Parts) p.Box.BackColor = value;
            }
        }

        public EditMode EditMode
        {
            get { return mEditMode; }
            set
            {
                mEditMode = value;
                foreach (TextPart p in mDoc.Parts)
                {
                    p.Box.ReadOnly = value != EditMode.Edit;
                    p.Box.BackColor = BackColor;
                }
            }
        }

        public ViewMode ViewMode
        {
            get { return mViewMode; }
            set
            {
                mViewMode = value;
                mPageView.Visible = value == ViewMode.Image;
                mDoc.Active.Box.Visible = value != ViewMode.Image;
                mPageView.UpdateView();
            }
        }

        /// <summary>Zoom in percent; it scales the drawn pages.</summary>
        public int ZoomFactor
        {
            get { return miZoom; }
            set { miZoom = Math.Max(10, Math.Min(400, value)); mPageView.UpdateView(); }
        }

        /// <summary>Sets ZoomFactor so that the page (or its width) fits the window.</summary>
        public void Zoom(ZoomOption option)
        {
            float dpi;
            using (Graphics g = CreateGraphics()) dpi = g.DpiX;
            float width = PageSize.Width / 100f * dpi, height = PageSize.Height / 100f * dpi;
            float byWidth = (ClientSize.Width - 30) * 100f / width;
            float byPage = Math.Min(byWidth, (ClientSize.Height - 20) * 100f / height);
            float zoom = option == ZoomOption.FitToPageWidth ? byWidth : option == ZoomOption.FitToPage ? byPage : Math.Min(50, byPage);
            ZoomFactor = (int)zoom;
        }

        public bool CanCopy { get { return mDoc.Active.Box.SelectionLength > 0; } }

        public bool CanPaste
        {
            get
            {
                try { return mEditMode == EditMode.Edit && Clipboard.ContainsText(); }
                catch (Exception) { return false; }
            }
        }

        public bool CanUndo { get { return mDoc.Active.Box.CanUndo; } }

        public bool CanRedo
        {
            get
            {
                try { return mDoc.Active.Box.CanRedo; }
                catch (NotImplementedException) { return false; }
            }
        }

        public int Pages { get { return mDoc.Pages.Count; } }

        public PageCollection GetPages() { return new PageCollection(mDoc); }

        /// <summary>The cursor: text position and page; set, the cursor goes there and is shown.</summary>
        public InputPosition InputPosition
        {
            get
            {
                TextPart part = mDoc.Active;
                int pos = part.CursorPos;
                int page = 1;
                if (part == mDoc.Main)
                    foreach (PageLayout p in mDoc.Pages)
                        if (p.Blocks.Count > 0 && pos >= p.Start) page = p.Number;
                return new InputPosition(pos, page);
            }
            set
            {
                mDoc.Active.Box.Select(Math.Max(0, Math.Min(value.TextPosition, mDoc.Active.Text.Length)), 0);
                mDoc.Active.Box.ScrollToCaret();
            }
        }

        /// <summary>Selects length characters from start (0-based) in the active text part.</summary>
        public void Select(int start, int length)
        {
            mDoc.Active.Box.Select(start, length);
        }

        public void ResetContents()
        {
            mDoc.ResetContents();
        }

        public void Load(string path, StreamType streamType, LoadSettings settings)
        {
            mDoc.Load(path, streamType, settings);
        }

        public void Load(string text, StringStreamType streamType)
        {
            mDoc.Load(text, streamType);
        }

        public void Load(byte[] data, BinaryStreamType streamType)
        {
            // The data always goes to mDoc.LoadInternal, and streamType is ignored. TX Text
            // Control instead reads the data in the binary format that streamType names.
            mDoc.LoadInternal(data, true);
        }

        public void Save(string path, StreamType streamType, SaveSettings settings)
        {
            mDoc.Save(path, streamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType streamType)
        {
            // The data is always written by mDoc.SaveInternal, and streamType is ignored. TX Text
            // Control instead writes the data in the binary format that streamType names.
            data = mDoc.SaveInternal(null);
        }

        /// <summary>
        /// Draws page (1-based) on the printer's page in 1/100 inch. Mono's printer graphics (at the
        /// printer's resolution; not the preview's) place and size text in points whatever the
        /// PageUnit: there the page is drawn in points, scaled to 1/100 inch.
        /// </summary>
        public void Print(int page, PrintPageEventArgs e)
        {
            if (page < 1 || page > Pages) return;
            System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
            if (e.Graphics.DpiX == e.PageSettings.PrinterResolution.X)
            {
                e.Graphics.PageUnit = GraphicsUnit.Point;
                e.Graphics.ScaleTransform(0.72f, 0.72f);
            }
            mDoc.DrawPage(e.Graphics, page);
            e.Graphics.Restore(state);
        }

        /// <summary>The page format dialog: page size and margins in centimetres (the first tab only).</summary>
        public void SectionFormatDialog(int activeTab)
        {
            // In this stub activeTab is ignored, and its own form shows only page size and
            // margins. TX Text Control opens its section format dialog at the given tab.
            using (SectionForm form = new SectionForm(this)) form.ShowDialog(FindForm());
        }

        /// <summary>The stand-in's tables have no formats to set.</summary>
        public void TableFormatDialog()
        {
            // TX Text Control shows its table format dialog here; this stub throws instead.
            throw new NotSupportedException("The TX Text Control stand-in has no table format dialog.");
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (mDoc.Active.Box.Visible) mDoc.Active.Box.Focus();
        }

        private void Hook(TextPart part)
        {
            RichTextBox box = part.Box;
            box.ReadOnly = mEditMode != EditMode.Edit;
            box.BackColor = BackColor;
            box.KeyDown += (s, e) =>
            {
                OnKeyDown(e);
                if (!e.Handled) Guard(part, e);
            };
            box.KeyPress += (s, e) =>
            {
                OnKeyPress(e);
                if (!e.Handled) Guard(part, e);
            };
        }

        /// <summary>Keeps the user from breaking tables (tab goes to the next cell) and from typing in fields that are not editable.</summary>
        private static void Guard(TextPart part, KeyEventArgs e)
        {
            RichTextBox box = part.Box;
            int pos = box.SelectionStart, length = box.SelectionLength;
            Table table = part.TableAt(pos);
            if (e.KeyCode == Keys.Tab && table != null && !e.Control)
            {
                int row, col;
                table.Locate(pos, out row, out col);
                TableCell next = table.Cells.GetItem(row, col + 1) ?? table.Cells.GetItem(row + 1, 1);
                if (next != null) box.Select(next.Start - 1, 0);
                e.Handled = e.SuppressKeyPress = true;
                return;
            }
            if (e.KeyCode != Keys.Delete && e.KeyCode != Keys.Back) return;
            int from = length > 0 ? pos : e.KeyCode == Keys.Back ? pos - 1 : pos;
            int to = length > 0 ? pos + length : from + 1;
            if (Protected(part, from, to)) e.Handled = e.SuppressKeyPress = true;
        }

        private static void Guard(TextPart part, KeyPressEventArgs e)
        {
            RichTextBox box = part.Box;
            int pos = box.SelectionStart, length = box.SelectionLength;
            bool inTable = part.TableAt(pos) != null;
            if (inTable && (e.KeyChar == '\r' || e.KeyChar == '\n' || e.KeyChar == '\t')) { e.Handled = true; return; }
            if (e.KeyChar >= ' ' && Protected(part, pos, pos + length)) e.Handled = true;
        }

        /// <summary>True where from..to holds a table's tab or line end, or lies in a field that is not editable.</summary>
        private static bool Protected(TextPart part, int from, int to)
        {
            string text = part.Text;
            for (int i = Math.Max(0, from); i < Math.Min(to, text.Length); i++)
                if ((text[i] == '\t' || text[i] == '\n') && part.TableAt(i) != null) return true;
            foreach (TextField f in part.Items<TextField>())
            {
                Span s = f.Span;
                if (f.Editable || s == null) continue;
                if (to > from ? from < s.End && to > s.Start : from > s.Start && from < s.End) return true;
            }
            return false;
        }

        private void OnActiveChanged(TextPart old, TextPart now)
        {
            if (!Controls.Contains(now.Box))
            {
                Hook(now);
                Controls.Add(now.Box);
            }
            now.Box.Visible = mViewMode != ViewMode.Image;
            old.Box.Visible = false;
            now.Box.BringToFront();
            if (old.Owner != null && HeaderFooterDeactivated != null) HeaderFooterDeactivated(this, new HeaderFooterEventArgs(old.Owner));
            if (now.Owner != null && HeaderFooterActivated != null) HeaderFooterActivated(this, new HeaderFooterEventArgs(now.Owner));
        }

        /// <summary>The pages as drawn for printing, at the zoom factor, one under the other.</summary>
        private class PageView : Panel
        {
            private readonly TextControl mOwner;

            internal PageView(TextControl owner)
            {
                mOwner = owner;
                Dock = DockStyle.Fill;
                AutoScroll = true;
                DoubleBuffered = true;
                BackColor = SystemColors.AppWorkspace;
                Visible = false;
            }

            private SizeF PagePixels(float dpi)
            {
                float scale = mOwner.ZoomFactor / 100f;
                return new SizeF(mOwner.PageSize.Width / 100f * dpi * scale, mOwner.PageSize.Height / 100f * dpi * scale);
            }

            internal void UpdateView()
            {
                if (!Visible) return;
                float dpi;
                using (Graphics g = CreateGraphics()) dpi = g.DpiX;
                SizeF page = PagePixels(dpi);
                AutoScrollMinSize = new Size((int)page.Width + 20, (int)((page.Height + 10) * mOwner.Pages) + 10);
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics g = e.Graphics;
                float dpi = g.DpiX;
                SizeF page = PagePixels(dpi);
                for (int n = 1; n <= mOwner.Pages; n++)
                {
                    float x = Math.Max(10, (ClientSize.Width - page.Width) / 2) + AutoScrollPosition.X;
                    float y = 10 + (n - 1) * (page.Height + 10) + AutoScrollPosition.Y;
                    if (y > ClientSize.Height || y + page.Height < 0) continue;
                    g.FillRectangle(Brushes.White, x, y, page.Width, page.Height);
                    g.DrawRectangle(Pens.DimGray, x, y, page.Width, page.Height);
                    System.Drawing.Drawing2D.GraphicsState state = g.Save();
                    g.TranslateTransform(x, y);
                    g.ScaleTransform(dpi / 100f * mOwner.ZoomFactor / 100f, dpi / 100f * mOwner.ZoomFactor / 100f);
                    g.SetClip(new RectangleF(0, 0, mOwner.PageSize.Width, mOwner.PageSize.Height));
                    mOwner.mDoc.DrawPage(g, n);
                    g.Restore(state);
                }
            }
        }

        /// <summary>Page width, height and margins in centimetres.</summary>
        private class SectionForm : Form
        {
            private readonly TextControl mOwner;
            private readonly NumericUpDown[] mValues = new NumericUpDown[6];

            internal SectionForm(TextControl owner)
            {
                mOwner = owner;
                Text = "Seite einrichten";
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MinimizeBox = MaximizeBox = false;
                StartPosition = FormStartPosition.CenterParent;
                ClientSize = new Size(260, 230);
                string[] names = { "Breite", "Höhe", "Rand links", "Rand oben", "Rand rechts", "Rand unten" };
                float[] values = { owner.PageSize.Width, owner.PageSize.Height, owner.PageMargins.Left, owner.PageMargins.Top,
                                   owner.PageMargins.Right, owner.PageMargins.Bottom };
                for (int i = 0; i < 6; i++)
                {
                    Controls.Add(new Label { Text = names[i] + " (cm)", Location = new Point(12, 14 + i * 28), AutoSize = true });
                    mValues[i] = new NumericUpDown { DecimalPlaces = 2, Maximum = 100, Location = new Point(140, 12 + i * 28), Width = 100,
                                                     Value = (decimal)Math.Round(values[i] * 0.0254f, 2) };
                    Controls.Add(mValues[i]);
                }
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(84, 196) };
                Button cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(168, 196), Width = 80 };
                Controls.Add(ok);
                Controls.Add(cancel);
                AcceptButton = ok;
                CancelButton = cancel;
            }

            protected override void OnFormClosed(FormClosedEventArgs e)
            {
                base.OnFormClosed(e);
                if (DialogResult != DialogResult.OK) return;
                float[] v = new float[6];
                for (int i = 0; i < 6; i++) v[i] = (float)mValues[i].Value / 0.0254f;
                mOwner.PageSize = new PageSize(v[0], v[1]);
                mOwner.PageMargins = new PageMargins(v[2], v[3], v[4], v[5]);
            }
        }
    }

    /// <summary>A document without a window, for loading, changing and saving in the background.</summary>
    public class ServerTextControl : Component
    {
        private readonly TxDocument mDoc = new TxDocument(new Font("Arial", 10f));

        public ServerTextControl()
        {
            TextFields = new TextFieldCollection(() => mDoc.Main);
            ApplicationFields = new ApplicationFieldCollection(() => mDoc.Main);
            Tables = new TableCollection(() => mDoc.Main);
        }

        public string FormattingPrinter { get; set; }
        public TextFieldCollection TextFields { get; private set; }
        public ApplicationFieldCollection ApplicationFields { get; private set; }
        public TableCollection Tables { get; private set; }

        /// <summary>
        /// This stub does nothing here and always returns true, so its ServerTextControl works
        /// without the call. In TX Text Control, a ServerTextControl must be created with Create
        /// before it can load, change or save a document.
        /// </summary>
        public bool Create() { return true; }

        public void Load(string path, StreamType streamType) { mDoc.Load(path, streamType, null); }
        public void Load(string path, StreamType streamType, LoadSettings settings) { mDoc.Load(path, streamType, settings); }
        /// <summary>
        /// As on TextControl, streamType is ignored here and the data always goes to
        /// mDoc.LoadInternal. TX Text Control reads the data in the binary format that streamType
        /// names.
        /// </summary>
        public void Load(byte[] data, BinaryStreamType streamType) { mDoc.LoadInternal(data, true); }
        /// <summary>
        /// streamType is ignored here and the data always comes from mDoc.SaveInternal. TX Text
        /// Control writes the data in the binary format that streamType names.
        /// </summary>
        public void Save(out byte[] data, BinaryStreamType streamType) { data = mDoc.SaveInternal(null); }
    }
}
