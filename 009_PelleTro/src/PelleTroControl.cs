/*
 * A read-only file preview built on a TX Text Control that fills the user control. Assigning
 * FilePath runs LoadFile, which clears the view and looks up the lowercased file extension in
 * ReadableFiles. A matching extension picks a load format and zoom, or loads images and message
 * bodies by hand; other listed types are read as plain text. Unlisted types get a fixed notice,
 * and any exception's message is shown instead of the document. The Resize handler zooms again
 * based on the ViewMode that LoadFile left behind, while FitToWindow and FitToWidth set the zoom
 * factor from the page size.
 */
using System;
using System.Windows.Forms;
using System.Text;

namespace PelleTro
{
    public partial class PelleTroControl : UserControl
    {
        /// <summary>
        /// Extensions that LoadFile will try to show, without a leading dot. The lookup is an
        /// exact, case-sensitive match, so the extension must be lowercased first.
        /// </summary>
        private string[] ReadableFiles
        {
            // The getter builds a new array on every access, so each lookup allocates a fresh
            // list.
            get { return new string[] { "txt", "vbs", "bas", "rtf", "doc", "docx", "pdf", "bat", "shtml", "htm", "html", "cs", "vb", "sql", "css", "js", "java", "cpp", "csv", "xml", "php", "conf", "xfd", "pl", "tsv", "ascii", "text", "lst", "manifest", "xsd", "xsl", "reg", "log", "tab", "cas", "asp", "asm", "cmd", "c", "h", "hpp", "cc", "diff", "patch", "shtm", "xhtml", "ini", "inf", "url", "iss", "nsi", "php3", "phtml", "ps", "wsdl", "aff", "dic", "dot", "tx", "docm", "dotx", "dotm", "xlsx", "xlsm", "bmp", "png", "tif", "jpg", "tiff", "jpeg", "wmf", "ico", "msg" }; }
                
        }

        public PelleTroControl()
        {
            InitializeComponent();

            this.textControl1.EditMode = TXTextControl.EditMode.ReadOnly;    
 
        }
        private string msFilePath = "";
        public string FilePath
        {
            set
            {
                // The field is set before LoadFile runs, because LoadFile reads the path from the
                // field and not from a parameter.
                msFilePath= value;
                // Every assignment reloads, even with the same path. Assigning null or an empty
                // string only clears the view.
                this.LoadFile();
            }
            get
            {
                return msFilePath;
            }
        }

        private void LoadFile()
        {
            try
            {

                // Clearing first means a failed or empty load never leaves the previous file's
                // content visible.
                this.RestoreDefault();

                if (!String.IsNullOrEmpty(msFilePath))
                {
                    TXTextControl.LoadSettings s = new TXTextControl.LoadSettings();
                    s.DocumentAccessPermissions = TXTextControl.DocumentAccessPermissions.AllowAll;
                    s.ValidateFormat = true;

                    // The lookup below only matches if FileExtension returns the bare extension
                    // with no dot, because the list holds entries like "docx".
                    string sFileExt = ZallaFen.Routines.FileExtension(msFilePath).ToLower();

                    if (Array.IndexOf<string>(ReadableFiles, sFileExt) >= 0)
                    {
                        // UserMode is the default for all listed types. The Resize handler reads
                        // it and refits to page width; the image branch switches to Image view
                        // instead.
                        this.textControl1.ViewMode = TXTextControl.ViewMode.UserMode;

                        switch (sFileExt)
                        {
                            case "rtf":
                                this.textControl1.Load(msFilePath, TXTextControl.StreamType.RichTextFormat, s);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage50);
                                break;

                            case "doc":
                                this.textControl1.Load(msFilePath, TXTextControl.StreamType.MSWord, s);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPageWidth);
                                break;

                            case "tx":
                                this.textControl1.Load(msFilePath, TXTextControl.StreamType.BinaryText, s);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPageWidth);
                                break;

                            case "docx":
                            case "docm":
                            case "dotx":
                                this.textControl1.Load(msFilePath, TXTextControl.StreamType.WordprocessingML, s);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPageWidth);
                                break;

                            case "xlsx":
                            case "xlsm":
                                // Spreadsheets are loaded without their images and without the
                                // document background colour.
                                s.LoadImages = false;
                                s.LoadDocumentBackColor = false;
                                this.textControl1.Load(msFilePath, TXTextControl.StreamType.SpreadsheetML, s);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPageWidth);
                                break;

                            case "pdf":
                                this.textControl1.Load(msFilePath, TXTextControl.StreamType.AdobePDF, s);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPageWidth);
                                break;

                            case "html":
                            case "phtml":
                            case "xhtml":
                            case "htm":
                                this.textControl1.Load(msFilePath, TXTextControl.StreamType.HTMLFormat, s);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage);
                                break;

                            case "bmp":
                            case "png":
                            case "jpg":
                            case "jpeg":
                            case "tif":
                            case "tiff":
                            case "ico":
                            case "wmf":
                                this.textControl1.ViewMode = TXTextControl.ViewMode.Image;

                                // The bytes are read into memory first, so the image is decoded
                                // from a MemoryStream rather than from an open file.
                                System.Drawing.Image image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(System.IO.File.ReadAllBytes(msFilePath)));

                                // create new image object   
                                TXTextControl.Image txImage = new TXTextControl.Image(image);

                                // make image sizeable
                                txImage.Sizeable = true;
                                txImage.SaveMode = TXTextControl.ImageSaveMode.SaveCompleteData; // set save mode

                                int iWidthInPixel = image.Width;
                                int iWidthInPixelOfControl = this.textControl1.Width;

                                // The scaling makes the image as wide as the control. For example,
                                // a 568-pixel-wide image in a 284-pixel control gives 284 / 568 *
                                // 100 = 50, so the image is scaled to 50 percent in both
                                // directions.
                                int iZoomFactor = ZallaFen.DataHandler.CInt((ZallaFen.DataHandler.CDouble(iWidthInPixelOfControl) / ZallaFen.DataHandler.CDouble(iWidthInPixel)) * 100.0);

                                txImage.VerticalScaling = iZoomFactor;
                                txImage.HorizontalScaling = iZoomFactor;

                                // insert image at the first position in text frame collection   
                                this.textControl1.Images.Add(txImage, 0);

                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage50);
                                break;

                            case "msg":

                                ZallaFen.RedemptionHelper oRed = new ZallaFen.RedemptionHelper();

                                // The body text is tested for HTML first, then RTF, and otherwise
                                // falls back to plain text.
                                string sBody = oRed.GetMessageBodyFromFile(msFilePath);

                                oRed.Dispose();

                                if (!String.IsNullOrEmpty(sBody))
                                {
                                    if (ZallaFen.Routines.IsHtmlMail(sBody))
                                    {
                                        this.textControl1.Load(sBody, TXTextControl.StringStreamType.HTMLFormat);
                                    }
                                    else if (ZallaFen.Routines.IsRTFMail(sBody))
                                    {
                                        this.textControl1.Load(sBody, TXTextControl.StringStreamType.RichTextFormat);
                                    }
                                    else
                                    {
                                        this.textControl1.Load(sBody, TXTextControl.StringStreamType.PlainText);
                                    }
                                    this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage);

                                    break;
                                }
                                // An empty body adds nothing and skips the zoom, so the view stays
                                // cleared from RestoreDefault.
                                break;

                            default:

                                
                                // Every listed extension without its own case lands here,
                                // including text-like types such as cs, xml and the Office
                                // template "dotm". If reading fails, GetTextFromFile returns an
                                // empty string.
                                this.textControl1.Load(GetTextFromFile(msFilePath), TXTextControl.StringStreamType.PlainText);
                                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage);
                                break;
                        } 
                    }
                    else
                    {
                        //nicht lesbare Dateien ...
                        this.textControl1.ResetContents();
                        // Unlisted extensions keep whatever ViewMode the previous load set, and
                        // that mode decides the zoom on resize.
                        this.textControl1.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Regular);
                        this.textControl1.Text = System.Environment.NewLine + System.Environment.NewLine + "Der Inhalt dieser Datei kann nicht angezeigt werden ...";
                        this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors from any branch are shown as text in the control instead of being passed
                // to the caller.
                this.textControl1.Text = ex.Message;
                this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage);
            }
        }

        /// <summary>
        /// Liest die Datei als pures Textfile ein
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <returns></returns>
        private string GetTextFromFile(string sFilePath)
        {
            string sData = "";
            try
            {
                // The StreamReader uses the system default encoding unless the file starts with a
                // byte order mark, which then decides the encoding.
                using (System.IO.StreamReader oReader = new System.IO.StreamReader(sFilePath, System.Text.Encoding.Default, true))
                {
                    sData = oReader.ReadToEnd();
                };
            }
            catch (Exception)
            { }

            // If any exception occurs, sData is still empty when it is returned, because it is
            // only assigned after ReadToEnd completes.
            return sData;
        }

        /// <summary>
        /// Resets the document, and falls back to clearing the text if the reset throws.
        /// </summary>
        public void RestoreDefault()
        {
            try
            {
                this.textControl1.ResetContents();
            }
            catch (Exception)
            {
                this.textControl1.Text = "";
            }
        }

        public void FitToWindow()
        {
            textControl1.PageUnit = TXTextControl.MeasuringUnit.Point;
            int iFakwFactor = 65;
           
            // The display's DPI turns the page size into an approximate screen width.
            System.Drawing.Graphics hDisplay = this.textControl1.CreateGraphics();
            // This gives the number of twips per pixel, truncated to an int. At 96 DPI it is 1440
            // / 96 = 15; at 144 DPI it is 10.
            int iDpi = (int)(1440.0 / hDisplay.DpiX);

            TXTextControl.SectionFormat f = textControl1.Sections.GetItem().Format;

            // Integer division truncates the result. For example, at 96 DPI with a page width of
            // 12240 and a 284-pixel control: 12240 / 15 = 816, plus 65 = 881, and 28400 / 881 =
            // 32.
            double dZoomFactorFitH = ((100 * textControl1.Width) / ((int)(f.PageSize.Width / iDpi) + iFakwFactor));

            double dZoomFactorFitV = ((100 * textControl1.Height) / ((int)(f.PageSize.Height / iDpi) + iFakwFactor));
            
            // The smaller of the two factors is used, so the whole page fits both horizontally and
            // vertically.
            if (dZoomFactorFitH < dZoomFactorFitV)
            {
                textControl1.ZoomFactor = (int)dZoomFactorFitH;
            }
            else
            {
                textControl1.ZoomFactor = (int)dZoomFactorFitV;
            }
        }

        public void FitToWidth()
        {
            textControl1.PageUnit =  TXTextControl.MeasuringUnit.Point;
            // This uses the same formula as FitToWindow but with a larger added margin, and only
            // the width is considered.
            int iFakwFactor = 200;

            System.Drawing.Graphics hDisplay = this.textControl1.CreateGraphics();
            int iDpi = (int)(1440.0 / hDisplay.DpiX);

            TXTextControl.SectionFormat f = textControl1.Sections.GetItem().Format;


            double dZoomFactorFitH2 = ((100 * textControl1.Width) / ((int)(f.PageSize.Width / iDpi) + iFakwFactor));

            textControl1.ZoomFactor = (int)dZoomFactorFitH2;

        }

        /// <summary>
        /// Attached to Resize in InitializeComponent, so the zoom is adjusted again each time the
        /// control's size changes.
        /// </summary>
        private void PelleTroControl_Resize(object sender, EventArgs e)
        {
            #region Resize - View Checken

            // Modes not listed here leave the zoom factor unchanged.
            switch (this.textControl1.ViewMode)
            {
                case TXTextControl.ViewMode.UserMode:
                    this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPageWidth);
                    break;
                case TXTextControl.ViewMode.Image:
                case TXTextControl.ViewMode.Draft:
                case TXTextControl.ViewMode.Page:
                    this.textControl1.Zoom(TXTextControl.ZoomOption.FitToPage);
                    break;
            } 


            #endregion
        }
    }
}
