// Stand-in for the Tesseract OCR .NET wrapper (namespace Tesseract), which is not served here.
// It hands the recognition to Debian's `tesseract` program (package tesseract-ocr with its
// language data): a page is written as an image file and tesseract reads it; the PDF renderer
// lets tesseract write its own searchable PDF of the pages.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Tesseract
{
    /// <summary>Tesseract's OCR engine mode (--oem is the value less one); Default lets tesseract choose.</summary>
    public enum EngineMode
    {
        Default = 0,
    }

    /// <summary>Tesseract's page segmentation mode (--psm).</summary>
    public enum PageSegMode
    {
        Auto = 3,
    }

    /// <summary>An engine for one data folder and language ("deu", "deu+eng").</summary>
    public class TesseractEngine : IDisposable
    {
        internal readonly string DataPath;
        internal readonly string Language;
        internal readonly EngineMode Mode;

        public TesseractEngine(string dataPath, string language, EngineMode engineMode)
        {
            DataPath = Path.GetFullPath(dataPath);
            Language = language;
            Mode = engineMode;
            foreach (string lang in language.Split('+'))
            {
                if (!File.Exists(Path.Combine(DataPath, lang + ".traineddata")))
                    throw new TesseractException(string.Format("Failed to initialise tesseract engine: no data for language '{0}' in {1}.", lang, DataPath));
            }
        }

        /// <summary>Recognises a bitmap.</summary>
        public Page Process(Bitmap image, PageSegMode pageSegMode)
        {
            // Unlike the wrapper, which throws InvalidOperationException when a page is processed
            // while an earlier page of the same engine is not yet disposed, this stub does not
            // check: each call writes its own temporary PNG, and several pages can be open at
            // once.
            string file = Path.Combine(Path.GetTempPath(), "tess_" + Guid.NewGuid().ToString("N") + ".png");
            image.Save(file, ImageFormat.Png);
            return new Page(this, file, pageSegMode, true);
        }

        /// <summary>Recognises an image loaded as Pix; the name identifies the page.</summary>
        public Page Process(Pix image, string inputName)
        {
            return new Page(this, image.FilePath, PageSegMode.Auto, false);
        }

        internal string Run(string input, string outputBase, PageSegMode psm, params string[] configs)
        {
            StringBuilder args = new StringBuilder();
            args.AppendFormat("\"{0}\" {1} -l {2} --tessdata-dir \"{3}\" --psm {4}", input,
                outputBase == null ? "stdout" : "\"" + outputBase + "\"", Language, DataPath, (int)psm);
            if (Mode != EngineMode.Default) args.AppendFormat(" --oem {0}", (int)Mode - 1);
            foreach (string c in configs) args.Append(' ').Append(c);
            ProcessStartInfo psi = new ProcessStartInfo("tesseract", args.ToString())
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                CreateNoWindow = true,
            };
            using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
            {
                string error = "";
                p.ErrorDataReceived += (s, e) => { if (e.Data != null) error += e.Data + "\n"; };
                p.BeginErrorReadLine();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new TesseractException("tesseract failed: " + error.Trim());
                return output;
            }
        }

        /// <summary>
        /// The body is empty in this stub, because each recognition runs a separate tesseract
        /// process and the engine holds nothing to free; the wrapper's Dispose releases its native
        /// engine.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>A recognised page.</summary>
    public class Page : IDisposable
    {
        internal readonly TesseractEngine Engine;
        internal readonly string ImageFile;
        private readonly PageSegMode mPageSegMode;
        private readonly bool mOwnsFile;
        private string mText;

        internal Page(TesseractEngine engine, string imageFile, PageSegMode pageSegMode, bool ownsFile)
        {
            Engine = engine;
            ImageFile = imageFile;
            mPageSegMode = pageSegMode;
            mOwnsFile = ownsFile;
        }

        public string GetText()
        {
            if (mText == null) mText = Engine.Run(ImageFile, null, mPageSegMode);
            return mText;
        }

        public void Dispose()
        {
            if (mOwnsFile && File.Exists(ImageFile)) File.Delete(ImageFile);
        }
    }

    /// <summary>An image loaded for the engine, kept as a TIFF file.</summary>
    public class Pix : IDisposable
    {
        internal readonly string FilePath;

        private Pix(string filePath)
        {
            FilePath = filePath;
        }

        public static Pix LoadTiffFromMemory(byte[] bytes)
        {
            string file = Path.Combine(Path.GetTempPath(), "tess_" + Guid.NewGuid().ToString("N") + ".tif");
            File.WriteAllBytes(file, bytes);
            return new Pix(file);
        }

        public void Dispose()
        {
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    public interface IResultRenderer : IDisposable
    {
        bool BeginDocument(string title);
        bool AddPage(Page page);
    }

    public static class ResultRenderer
    {
        /// <summary>A renderer that writes outputbase.pdf, a searchable PDF of the pages added (text only: no images).</summary>
        public static IResultRenderer CreatePdfRenderer(string outputbase, string dataPath, bool textonly)
        {
            // dataPath is ignored in this stub, unlike the wrapper, which passes it to tesseract
            // as the folder of the font it embeds in the PDF.
            return new PdfRenderer(outputbase, textonly);
        }

        private class PdfRenderer : IResultRenderer
        {
            private readonly string mOutputBase;
            private readonly bool mTextOnly;
            private readonly List<string> mPages = new List<string>();
            private TesseractEngine mEngine;
            private string mTitle = "";

            public PdfRenderer(string outputBase, bool textOnly)
            {
                mOutputBase = outputBase;
                mTextOnly = textOnly;
            }

            public bool BeginDocument(string title)
            {
                mTitle = title ?? "";
                return true;
            }

            public bool AddPage(Page page)
            {
                if (page == null || !File.Exists(page.ImageFile)) return false;
                string copy = Path.Combine(Path.GetTempPath(), "tess_" + Guid.NewGuid().ToString("N") + Path.GetExtension(page.ImageFile));
                File.Copy(page.ImageFile, copy);
                mPages.Add(copy);
                mEngine = page.Engine;
                return true;
            }

            public void Dispose()
            {
                if (mEngine == null || mPages.Count == 0) return;
                string list = Path.Combine(Path.GetTempPath(), "tess_" + Guid.NewGuid().ToString("N") + ".txt");
                try
                {
                    File.WriteAllLines(list, mPages.ToArray());
                    mEngine.Run(list, mOutputBase, PageSegMode.Auto, "-c", "textonly_pdf=" + (mTextOnly ? "1" : "0"),
                        "-c", "\"document_title=" + mTitle.Replace("\"", "") + "\"", "pdf");
                }
                finally
                {
                    File.Delete(list);
                    foreach (string p in mPages) File.Delete(p);
                    mPages.Clear();
                }
            }
        }
    }

    public class TesseractException : Exception
    {
        public TesseractException(string message) : base(message)
        {
        }
    }
}
