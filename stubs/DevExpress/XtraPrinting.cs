// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraPrinting (the
// export options) and DevExpress.XtraPrintingLinks (here: the link that lays a grid view out on
// pages). A view's visible rows and columns are written as text, as Excel files through NPOI
// (.xls and .xlsx), as PDF through PDFsharp, and shown page by page in a preview window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using NPOI.SS.UserModel;

namespace DevExpress.XtraPrinting
{
    /// <summary>Text writes the cells' display texts, Value their values.</summary>
    public enum TextExportMode { Value, Text }

    public class TextExportOptions
    {
        public TextExportOptions()
        {
            Separator = "\t";
        }

        public string Separator { get; set; }
        /// <summary>Texts holding the separator (or a quote or line break) are put in double quotes.</summary>
        public bool QuoteStringsWithSeparators { get; set; }
    }

    public class XlsExportOptions
    {
        public string SheetName { get; set; }
        public TextExportMode TextExportMode { get; set; }
        /// <summary>The .xls limits are kept: wider or longer views are cut without a warning.</summary>
        public bool Suppress256ColumnsWarning { get; set; }
        public bool Suppress65536RowsWarning { get; set; }
    }

    public class XlsxExportOptions
    {
        public string SheetName { get; set; }
        public TextExportMode TextExportMode { get; set; }
    }

    /// <summary>Writes a view's visible columns (captions first) and rows to files.</summary>
    internal static class GridExport
    {
        public static void ToText(ColumnView view, string filePath, TextExportOptions options)
        {
            List<GridColumn> columns = view.ShownColumns();
            string separator = options.Separator ?? "\t";
            Func<string, string> quote = text =>
                options.QuoteStringsWithSeparators && (text.Contains(separator) || text.Contains("\"") || text.Contains("\n"))
                    ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Join(separator, columns.Select(c => quote(c.Caption)).ToArray())).Append("\r\n");
            for (int handle = 0; handle < view.RowCount; handle++)
            {
                int row = handle;
                sb.Append(string.Join(separator, columns.Select(c => quote(view.GetRowCellDisplayText(row, c))).ToArray())).Append("\r\n");
            }
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        public static void ToXls(ColumnView view, string filePath, bool xlsx, string sheetName, TextExportMode mode)
        {
            IWorkbook book = xlsx ? (IWorkbook)new NPOI.XSSF.UserModel.XSSFWorkbook() : new NPOI.HSSF.UserModel.HSSFWorkbook();
            ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(sheetName) ? "Sheet" : sheetName);
            List<GridColumn> columns = view.ShownColumns();
            int maxColumns = xlsx ? columns.Count : Math.Min(columns.Count, 256);
            int maxRows = xlsx ? view.RowCount : Math.Min(view.RowCount, 65535);
            ICellStyle headerStyle = book.CreateCellStyle();
            IFont bold = book.CreateFont();
            bold.IsBold = true;
            headerStyle.SetFont(bold);
            ICellStyle dateStyle = book.CreateCellStyle();
            dateStyle.DataFormat = book.CreateDataFormat().GetFormat("dd.mm.yyyy hh:mm");
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < maxColumns; c++)
            {
                ICell cell = header.CreateCell(c);
                cell.SetCellValue(columns[c].Caption);
                cell.CellStyle = headerStyle;
            }
            for (int handle = 0; handle < maxRows; handle++)
            {
                IRow row = sheet.CreateRow(handle + 1);
                for (int c = 0; c < maxColumns; c++)
                {
                    ICell cell = row.CreateCell(c);
                    object value = view.GetRowCellValue(handle, columns[c]);
                    if (mode == TextExportMode.Text || value == null || value is DBNull)
                    {
                        cell.SetCellValue(view.GetRowCellDisplayText(handle, columns[c]));
                    }
                    else if (value is DateTime)
                    {
                        cell.SetCellValue((DateTime)value);
                        cell.CellStyle = dateStyle;
                    }
                    else if (value is bool)
                    {
                        cell.SetCellValue((bool)value);
                    }
                    else if (value is IConvertible && !(value is string) && !(value is char))
                    {
                        cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        cell.SetCellValue(Convert.ToString(value, CultureInfo.CurrentCulture));
                    }
                }
            }
            using (FileStream stream = File.Create(filePath))
            {
                book.Write(stream);
            }
        }
    }
}

namespace DevExpress.XtraPrintingLinks
{
    using PdfSharp.Drawing;
    using PdfSharp.Fonts;
    using PdfSharp.Pdf;

    /// <summary>
    /// Lays a view's visible columns and rows out on A4 pages (landscape where the columns are
    /// wider than a portrait page, narrowed to the page where still too wide) and draws them in a
    /// preview window or into a PDF file.
    /// </summary>
    public sealed class GridPrintLink
    {
        /// <summary>
        /// Pages are always A4 with fixed 36-point margins and no settable paper, margins or
        /// orientation. DevExpress printing links expose PaperKind, Margins and Landscape for
        /// these.
        /// </summary>
        private const float PageWidth = 595f, PageHeight = 842f, Margin = 36f, RowHeight = 14f, FontSize = 8f;
        private readonly ColumnView mView;
        private readonly List<GridColumn> mColumns;
        private readonly float[] mWidths;
        private readonly bool mbLandscape;
        private readonly int miRowsPerPage;

        internal GridPrintLink(ColumnView view)
        {
            mView = view;
            mColumns = view.ShownColumns();
            float total = mColumns.Sum(c => c.Width * 0.75f);
            mbLandscape = total > PageWidth - 2 * Margin;
            float usable = Width - 2 * Margin;
            float scale = total > usable ? usable / total : 1f;
            mWidths = mColumns.Select(c => c.Width * 0.75f * scale).ToArray();
            miRowsPerPage = Math.Max(1, (int)((Height - 2 * Margin) / RowHeight) - 1);
        }

        private float Width { get { return mbLandscape ? PageHeight : PageWidth; } }
        private float Height { get { return mbLandscape ? PageWidth : PageHeight; } }
        internal int PageCount { get { return Math.Max(1, (mView.RowCount + miRowsPerPage - 1) / miRowsPerPage); } }

        /// <summary>Draws one page in points: drawText(text, x, y, width, bold), drawLine(x1, y1, x2, y2).</summary>
        private void DrawPage(int page, Action<string, float, float, float, bool> drawText, Action<float, float, float, float> drawLine)
        {
            float top = Margin;
            int first = page * miRowsPerPage, last = Math.Min(mView.RowCount, first + miRowsPerPage);
            float right = Margin + mWidths.Sum();
            for (int line = -1; line < last - first; line++)
            {
                float x = Margin, y = top + (line + 1) * RowHeight;
                for (int c = 0; c < mColumns.Count; c++)
                {
                    string text = line < 0 ? mColumns[c].Caption : mView.GetRowCellDisplayText(first + line, mColumns[c]);
                    drawText(text, x + 2, y + 2, mWidths[c] - 4, line < 0);
                    x += mWidths[c];
                }
                drawLine(Margin, y + RowHeight, right, y + RowHeight);
            }
            float bottom = top + (last - first + 1) * RowHeight;
            drawLine(Margin, top, right, top);
            float left = Margin;
            drawLine(left, top, left, bottom);
            foreach (float width in mWidths)
            {
                left += width;
                drawLine(left, top, left, bottom);
            }
            drawText((page + 1) + " / " + PageCount, Width - Margin - 40, Height - Margin + 6, 40, false);
        }

        private Bitmap RenderPage(int page)
        {
            const float dpi = 96f;
            Bitmap bitmap = new Bitmap((int)(Width / 72f * dpi), (int)(Height / 72f * dpi));
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(System.Drawing.FontFamily.GenericSansSerif, FontSize, GraphicsUnit.World))
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                // Points by a scale (libgdiplus places text wrongly with PageUnit Point).
                g.Clear(Color.White);
                g.ScaleTransform(dpi / 72f, dpi / 72f);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                StringFormat format = new StringFormat(StringFormatFlags.NoWrap) { Trimming = StringTrimming.EllipsisCharacter };
                DrawPage(page,
                    (text, x, y, width, isBold) => g.DrawString(text, isBold ? bold : font, Brushes.Black, new RectangleF(x, y, Math.Max(1, width), RowHeight), format),
                    (x1, y1, x2, y2) => g.DrawLine(Pens.Gray, x1, y1, x2, y2));
            }
            return bitmap;
        }

        /// <summary>A window showing the pages, with buttons to leaf through them.</summary>
        internal void ShowPreview(IWin32Window owner)
        {
            Form form = new Form();
            form.Text = "Druckvorschau";
            form.Size = new Size(900, 720);
            form.StartPosition = FormStartPosition.CenterScreen;
            Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.DarkGray };
            PictureBox picture = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize, Location = new Point(20, 20) };
            panel.Controls.Add(picture);
            ToolStrip tools = new ToolStrip();
            ToolStripLabel pageLabel = new ToolStripLabel();
            int page = 0;
            Action show = () =>
            {
                Image old = picture.Image;
                picture.Image = RenderPage(page);
                if (old != null) old.Dispose();
                pageLabel.Text = "Seite " + (page + 1) + " von " + PageCount;
            };
            tools.Items.Add(new ToolStripButton("<", null, (s, e) => { if (page > 0) { page--; show(); } }));
            tools.Items.Add(pageLabel);
            tools.Items.Add(new ToolStripButton(">", null, (s, e) => { if (page < PageCount - 1) { page++; show(); } }));
            tools.Items.Add(new ToolStripButton("Schließen", null, (s, e) => form.Close()));
            form.Controls.Add(panel);
            form.Controls.Add(tools);
            form.FormClosed += (s, e) => { if (picture.Image != null) picture.Image.Dispose(); };
            show();
            form.Show(owner);
        }

        internal void ExportToPdf(string filePath)
        {
            StandInFontResolver.Register();
            using (PdfDocument document = new PdfDocument())
            {
                // Every cell is drawn in one fixed sans-serif font with gray lines. DevExpress
                // grid printing uses the view's print appearances instead.
                XFont font = new XFont("Sans", FontSize, XFontStyleEx.Regular);
                XFont bold = new XFont("Sans", FontSize, XFontStyleEx.Bold);
                XPen pen = new XPen(XColors.Gray, 0.5);
                for (int page = 0; page < PageCount; page++)
                {
                    PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(Width);
                    pdfPage.Height = XUnit.FromPoint(Height);
                    using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
                    {
                        DrawPage(page,
                            (text, x, y, width, isBold) => g.DrawString(Fit(g, text, isBold ? bold : font, width), isBold ? bold : font, XBrushes.Black, new XRect(x, y, Math.Max(1, width), RowHeight), XStringFormats.TopLeft),
                            (x1, y1, x2, y2) => g.DrawLine(pen, x1, y1, x2, y2));
                    }
                }
                document.Save(filePath);
            }
        }

        private static string Fit(XGraphics g, string text, XFont font, float width)
        {
            if (g.MeasureString(text, font).Width <= width) return text;
            while (text.Length > 0 && g.MeasureString(text + "…", font).Width > width) text = text.Substring(0, text.Length - 1);
            return text + "…";
        }

        /// <summary>PDFsharp's fonts: a sans-serif TrueType file of the system (DejaVu Sans here, Arial on Windows).</summary>
        private sealed class StandInFontResolver : IFontResolver
        {
            private static bool smRegistered;

            public static void Register()
            {
                if (smRegistered) return;
                smRegistered = true;
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new StandInFontResolver();
            }

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "Bold" : "Regular");
            }

            public byte[] GetFont(string faceName)
            {
                bool bold = faceName == "Bold";
                string windows = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
                string[] candidates =
                {
                    "/usr/share/fonts/truetype/dejavu/" + (bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf"),
                    string.IsNullOrEmpty(windows) ? "" : Path.Combine(windows, bold ? "arialbd.ttf" : "arial.ttf"),
                };
                string file = candidates.FirstOrDefault(File.Exists);
                if (file == null && Directory.Exists("/usr/share/fonts"))
                {
                    file = Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories).OrderBy(f => f).FirstOrDefault();
                }
                if (file == null) throw new FileNotFoundException("No TrueType font found for the PDF export.");
                return File.ReadAllBytes(file);
            }
        }
    }
}
