using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using MelroLix;

namespace ZallaFen
{
    /// <summary>
    /// Reads the text of a document by OCR when it is created: image files (tif with one or more
    /// pages, png, jpg, bmp, gif, told by their content) through TesseractHelper, a PDF page by page through page images
    /// that Debian's pdftoppm (poppler-utils) renders beside it. TextFromFile holds the text;
    /// where there is none, ErrorMessage says why. It does not throw for a file it can't read.
    /// </summary>
    public class SDTextAnalyzer
    {
        private readonly StreamWriter mLog;
        private string msTextFromFile = "";
        private string msErrorMessage = "";

        /// <param name="filePath">the document</param>
        /// <param name="useOCR">recognise the text by OCR (without it no text is read)</param>
        /// <param name="showMessages">show an error in a message box</param>
        /// <param name="showProgress">show the progress form over the pages</param>
        /// <param name="ocrExportPath">a folder (or .pdf file) that gets a searchable PDF of the pages; "" for none</param>
        /// <param name="deleteImageFiles">remove the page images rendered from a PDF afterwards</param>
        /// <param name="logWriter">gets the steps; may be null</param>
        public SDTextAnalyzer(string filePath, bool useOCR, bool showMessages, bool showProgress, string ocrExportPath, bool deleteImageFiles, StreamWriter logWriter)
        {
            mLog = logWriter;
            List<string> pageFiles = new List<string>();
            List<Bitmap> pages = new List<Bitmap>();
            try
            {
                if (!File.Exists(filePath))
                    throw new FileNotFoundException("Datei nicht gefunden: " + filePath);
                if (!useOCR)
                    throw new InvalidOperationException("Keine Texterkennung gewählt: " + filePath);
                string ext = Routines.FileExtension(filePath).ToLowerInvariant();
                if (ext == "pdf")
                {
                    pageFiles = RenderPdfPages(filePath);
                    foreach (string page in pageFiles) pages.Add(LoadBitmap(page));
                }
                else
                {
                    // Any other file is read as an image by its content; what no image reader takes is refused.
                    try { pages = LoadImagePages(filePath); }
                    catch (Exception) { throw new NotSupportedException("Dateiformat wird nicht unterstützt: " + filePath); }
                }
                Log(pages.Count + " Seite(n) zu erkennen");

                TesseractHelper helper = new TesseractHelper();
                if (!helper.IsInitialised)
                    throw new InvalidOperationException("Texterkennung nicht bereit: " + helper.InitialisationError);
                try
                {
                    msTextFromFile = Recognise(helper, pages, showProgress);
                    if (!string.IsNullOrEmpty(ocrExportPath))
                        ExportPdf(helper, filePath, ocrExportPath, pages);
                }
                finally
                {
                    helper.Dispose();
                }
                if (string.IsNullOrEmpty(msTextFromFile))
                    msErrorMessage = "Kein Text erkannt: " + filePath;
            }
            catch (Exception ex)
            {
                msTextFromFile = "";
                msErrorMessage = ex.Message;
                Log("Fehler: " + ex.Message);
                if (showMessages) SDMessageBox.Show(ex.Message);
            }
            finally
            {
                foreach (Bitmap page in pages) page.Dispose();
                if (deleteImageFiles)
                {
                    foreach (string page in pageFiles) File.Delete(page);
                }
            }
        }

        public string TextFromFile
        {
            get { return msTextFromFile; }
        }

        public string ErrorMessage
        {
            get { return msErrorMessage; }
        }

        private void Log(string line)
        {
            if (mLog != null) mLog.WriteLine(line);
        }

        private string Recognise(TesseractHelper helper, List<Bitmap> pages, bool showProgress)
        {
            StringBuilder text = new StringBuilder();
            ProgressForm progress = null;
            if (showProgress)
            {
                progress = new ProgressForm("OCR Texterkennung", "Texterkennung läuft ...", pages.Count);
                progress.Show();
            }
            try
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    if (progress != null) progress.StepAndStatus("Seite " + (i + 1) + " von " + pages.Count);
                    string pageText = helper.ProcessImage(pages[i], ExHandler.enuExHandling.ThrowException).Trim();
                    Log("Seite " + (i + 1) + ": " + pageText.Length + " Zeichen erkannt");
                    if (pageText.Length == 0) continue;
                    if (text.Length > 0) text.Append(Environment.NewLine);
                    text.Append(pageText);
                }
            }
            finally
            {
                if (progress != null) progress.CloseAndDispose();
            }
            return text.ToString();
        }

        /// <summary>Writes a searchable PDF of the pages to the export folder (named as the document) or the given .pdf file.</summary>
        private void ExportPdf(TesseractHelper helper, string filePath, string ocrExportPath, List<Bitmap> pages)
        {
            string target = ocrExportPath.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                ? ocrExportPath
                : Path.Combine(ocrExportPath, Routines.FileName(filePath, false) + ".pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            List<Image> images = new List<Image>(pages);
            if (helper.GenerateReadablePDF(target, Routines.FileName(filePath, true), images, ExHandler.enuExHandling.ThrowException))
                Log("Durchsuchbare PDF-Datei geschrieben: " + target);
            // The wait form that GenerateReadablePDF showed closes on its own thread at its next
            // timer tick: wait for it, so that the program never ends while that thread still draws.
            for (int i = 0; i < 40 && OpenWaitForms() > 0; i++) System.Threading.Thread.Sleep(50);
        }

        private static int OpenWaitForms()
        {
            int n = 0;
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                if (form is WaitForm) n++;
            return n;
        }

        /// <summary>The pages of an image file; a TIFF may hold several.</summary>
        private static List<Bitmap> LoadImagePages(string filePath)
        {
            List<Bitmap> pages = new List<Bitmap>();
            using (Image image = Image.FromFile(Path.GetFullPath(filePath)))
            {
                int count = 1;
                try { count = image.GetFrameCount(FrameDimension.Page); }
                catch (Exception) { }
                for (int i = 0; i < count; i++)
                {
                    if (count > 1) image.SelectActiveFrame(FrameDimension.Page, i);
                    pages.Add(new Bitmap(image));
                }
            }
            return pages;
        }

        private static Bitmap LoadBitmap(string file)
        {
            using (Image image = Image.FromFile(file)) return new Bitmap(image);
        }

        /// <summary>Renders each page of a PDF at 300 dpi to &lt;name&gt;_page-N.png beside it (pdftoppm).</summary>
        private List<string> RenderPdfPages(string filePath)
        {
            string full = Path.GetFullPath(filePath);
            string prefix = Path.Combine(Path.GetDirectoryName(full), Path.GetFileNameWithoutExtension(full) + "_page");
            ProcessStartInfo psi = new ProcessStartInfo("pdftoppm", "-r 300 -png \"" + full + "\" \"" + prefix + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true,
            };
            using (Process p = Process.Start(psi))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("PDF-Datei kann nicht gelesen werden: " + error.Trim());
            }
            List<string> files = new List<string>(Directory.GetFiles(Path.GetDirectoryName(prefix), Path.GetFileName(prefix) + "-*.png"));
            files.Sort((a, b) => PageNumber(a).CompareTo(PageNumber(b)));
            Log(files.Count + " Seite(n) aus PDF gelesen");
            return files;
        }

        private static int PageNumber(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            return DataHandler.CInt(name.Substring(name.LastIndexOf('-') + 1));
        }
    }
}
