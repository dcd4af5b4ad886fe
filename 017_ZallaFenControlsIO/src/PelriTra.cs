/*
 * Hosts an editor for form letters in a WinForms user control: a TX Text Control editor with a
 * button bar, rulers, a status bar and an info label, plus a data model of named data fields and a
 * detail table whose rows mirror position data strings. FieldFileLoad (or DocumentLoad, which
 * calls it) must fill the field dictionaries before fields can be inserted or detail rows written.
 * The per-row strings in marrPosDatas are then kept in step with the table rows by the DetailRow*
 * and DetailCol* methods. Most table, field and navigation work is passed to PelriTraFunctions
 * together with the editor, the detail table ID and these dictionaries. Bulk edits set
 * mbSupressEvents so that DisplayInfo stays silent while they run. Documents print either page by
 * page through OnPrintPage or four pages per sheet through DocumentPrintHandout, and ServerControl
 * and AcceptFromServerControl copy content between the editor and a ServerTextControl.
 */
namespace ZallaFen.Controls.IO {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Printing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using TXTextControl;
    using TXTextControl.DataVisualization;

    /// <summary>
    /// User control that owns the editor and its bars and keeps the field and detail-row state that
    /// the public methods share; most public methods forward to PelriTraFunctions with this state
    /// as arguments.
    /// </summary>
    public class PelriTra : UserControl {
        /// <summary>
        /// Passed to HandleException, which forwards it with mbAdvancedErrorMessages to
        /// PelriTraFunctions.HandleException; how each value reacts to an exception is decided
        /// there. The values are distinct bits, and this class passes one value per call.
        /// </summary>
        public enum enuExHandling {
            ExIgnore = 0,
            ExThrow = 2,
            ExShow = 4,
            ExInternal = 0x400
        }

        /// <summary>
        /// Underline choices that DetailTableRowFormat passes unchanged to
        /// PelriTraFunctions.DetailTableRowFormat; the numeric values are handed on as they stand.
        /// </summary>
        public enum txFontUnderlineStyle {
            DoppeltNurWorte = 0x10c0,
            Doppelt = 0x1240,
            EinfachNurWorte = 0x4090,
            Einfach = 0x4210,
            Keine = 0x5200
        }

        /// <summary>
        /// Metafile snapshot of every page, created by DocumentPrintHandout before printing and
        /// read by pd_PrintPage; it stays null until the first handout print.
        /// </summary>
        private Metafile[] mfPageImages = null;
        /// <summary>
        /// Next page number, counted from 1, that OnPrintPage prints; DocumentPrint sets it before
        /// each run and OnPrintPage sets it back to 1 after the last page.
        /// </summary>
        private int miCurrentPage = 1;
        /// <summary>
        /// Last page number, inclusive, that OnPrintPage prints in the current run; it comes from
        /// the page count or from the range picked in the print dialog.
        /// </summary>
        private int miLastPage = 1;
        /// <summary>
        /// Field IDs that are passed as the skip list to PelriTraFunctions.DetailRowSet and
        /// DetailRowInsert; the list is public, so callers can change it before writing rows.
        /// </summary>
        public List<int> lstSkipFields = new List<int> { 0x3e9, 0x3ec, 0x3ed, 0x3ee, 0x3ef, 0x3f0, 0x3f1, 0x3f2, 0x3f4, 0x3f7, 0x3f8, 0x3f9, 0x3fa, 0x411, 
            0x412, 0x413, 0x414, 0x415, 0x416, 0x411, 0x41c, 0x41d, 0x421, 0x422, 0x44d, 0x44e };
        /// <summary>
        /// Index of the next page image in mfPageImages for handout printing; pd_BeginPrint resets
        /// it so that every print or preview run starts with the first image.
        /// </summary>
        private int iPrintPageCounter = 0;
        /// <summary>
        /// When true, pd_PrintPage draws a black frame around each page image on the handout sheet.
        /// </summary>
        private bool bPrintPageBorder = true;
        /// <summary>
        /// Margin used by pd_PrintPage, both to shrink the usable paper width and as the
        /// translation offset of the grid.
        /// </summary>
        private int iPageMargin = 20;
        /// <summary>
        /// Divisor that turns metafile sizes into drawing units in pd_PrintPage, and a factor in
        /// the thumbnail width.
        /// </summary>
        private float fDpi = 14.4f;
        /// <summary>
        /// Uniform scale that pd_PrintPage computes for each sheet so that one page image fills
        /// half of the usable paper width.
        /// </summary>
        private float dScaleFactor = 1.0f;
        /// <summary>
        /// Target width of one handout page image, computed again on every printed sheet.
        /// </summary>
        private int iThumbWidth = 0;
        private string msAppPath;
        /// <summary>
        /// ID of the table that holds detail rows; most detail methods without a table argument use
        /// this value.
        /// </summary>
        private int miDetailTableId = 0x3e8;
        /// <summary>
        /// Page-break rule for detail rows; the setter applies it to all existing rows and
        /// DetailRowInsert passes it on for new ones.
        /// </summary>
        private bool mbRowAllowPageBreak = true;
        /// <summary>
        /// Cache for the row HTML template, filled lazily by HtmlRowTemplateRaw from the table
        /// template.
        /// </summary>
        private string msHtmlRowTemplate = "";
        /// <summary>
        /// Cache for the HTML template of the detail table, filled lazily from the editor by
        /// HtmlTableTemplate.
        /// </summary>
        private string msHtmlTableTemplate = "";
        /// <summary>
        /// File name of the last loaded document whose extension is not "tx"; DocumentLoad reloads
        /// it from msTemplatesPath to read detail-table layout when a .tx document is opened.
        /// </summary>
        private string msTemplateName;
        private string msTemplatesPath;
        private string msCurrentPrinter;
        /// <summary>
        /// Path of the loaded or saved document; empty after DocumentNew; also the default name for
        /// the export dialog.
        /// </summary>
        private string msDocumentName = "";
        /// <summary>
        /// Folder that FieldFileLoad passes to PelriTraFunctions.FieldFileLoad to find field
        /// definitions.
        /// </summary>
        private string msFieldsPath;
        private bool mbAllowUndo = true;
        private bool mbAdvancedErrorMessages;
        private string msFormType;
        /// <summary>
        /// All loaded fields keyed by name; null until FieldFileLoad runs. FieldInsert writes the
        /// resolved column back into it.
        /// </summary>
        private Dictionary<string, TxControlDataField> marrDataFields = null;
        /// <summary>
        /// Subset of marrDataFields with IDs 1000 to 1999, built by FieldFileLoad; when it is set,
        /// the row writers use it instead of the full dictionary.
        /// </summary>
        private Dictionary<string, TxControlDataField> marrPosDataFields = null;
        /// <summary>
        /// Maps field ID to field name, so that FieldByID can reach marrDataFields in two steps.
        /// </summary>
        private Dictionary<int, string> marrDataFieldsIdToName = null;
        /// <summary>
        /// Detail-table column number mapped to the fields placed in that column, rebuilt by
        /// FieldFileLoad and DocumentLoad from the loaded layout.
        /// </summary>
        private Dictionary<int, List<TxControlDataField>> marrPosDataFieldColumns = null;
        /// <summary>
        /// One entry per detail row holding the parameter string of that row; DocumentLoad and
        /// DocumentNew replace it with an empty List&lt;string&gt;.
        /// </summary>
        private IList marrPosDatas = null;
        private bool mbIsModified;
        private bool mbHasVerticalRulerBar = true;
        private bool mbHasHorizontalRulerBar = true;
        private bool mbHasButtonBar = true;
        private bool mbHasStatusBar = true;
        /// <summary>
        /// Header or footer that is in edit mode now, kept current by the HeaderFooterActivated and
        /// HeaderFooterDeactivated handlers; null while the main text is being edited.
        /// </summary>
        private HeaderFooter mActiveHeaderFooter = null;
        /// <summary>
        /// Off-screen ServerTextControl created on first use by the ServerControl getter and
        /// disposed in Dispose.
        /// </summary>
        private ServerTextControl mServerControl = null;
        /// <summary>
        /// Buffer that carries the editor content in InternalUnicodeFormat between the editor and
        /// mServerControl in both directions.
        /// </summary>
        private byte[] mbTextControlByteDatas;
        /// <summary>
        /// Starts true, so DisplayInfo stays silent until the first load, field write or row insert
        /// sets it back to false.
        /// </summary>
        private bool mbSupressEvents = true;
        /// <summary>
        /// When true, the key handlers let typing, Delete and Backspace through inside tables with
        /// IDs of 1000 and above.
        /// </summary>
        private bool mbDetailTableEditable = false;
        private ButtonBar buttonBar1;
        private RulerBar horizontalRulerBar;
        private TextControl textControl1;
        private TXTextControl.StatusBar statusBar1;
        private System.Windows.Forms.Label lblInfo;
        private RulerBar verticalRulerBar;
        private Container components;

        /// <summary>
        /// Builds the child controls, sets relative default folders (fields under the templates
        /// folder) and attaches the bars to the editor. The vertical ruler is hidden from the
        /// start.
        /// </summary>
        public PelriTra() {
            this.InitializeComponent();
            this.msTemplatesPath = @"Templates\";
            this.msFieldsPath = this.msTemplatesPath + @"Fields\";
            this.msFormType = "";
            // The editor only drives bars that are assigned to it here; the Has* setters later set
            // these links to null or restore them.
            this.textControl1.RulerBar = this.horizontalRulerBar;
            this.textControl1.ButtonBar = this.buttonBar1;
            this.textControl1.StatusBar = this.statusBar1;
            this.textControl1.VerticalRulerBar = this.verticalRulerBar;
            // Runs the HasVerticalRulerBar setter, which detaches and hides the vertical ruler and
            // stretches the editor to the full control width.
            this.HasVerticalRulerBar = false;
            // These two handlers are the only place that keeps mActiveHeaderFooter current, which
            // the CursorPosIs* header checks and the toggle logic rely on.
            this.textControl1.HeaderFooterActivated += new HeaderFooterEventHandler(this.textControl1_HeaderFooterActivated);
            this.textControl1.HeaderFooterDeactivated += new HeaderFooterEventHandler(this.textControl1_HeaderFooterDeactivated);
            // The key handlers block edits inside detail tables and block undo shortcuts; see
            // textControl1_KeyDown and textControl1_KeyPress.
            this.textControl1.KeyDown += new KeyEventHandler(this.textControl1_KeyDown);
            this.textControl1.KeyPress += new KeyPressEventHandler(this.textControl1_KeyPress);
            // Localizer.Active is a static DevExpress setting, so this assignment changes the
            // localizer for every DevExpress editor in the process, not only for this control.
            DevExpress.XtraEditors.Controls.Localizer.Active = new ZallaFen.SDLocalizer();
        }


        /// <summary>
        /// Returns the shared ServerTextControl filled with the current editor content; each get
        /// serializes the whole editor again and loads it, so edits made on the returned control
        /// are lost at the next get unless AcceptFromServerControl is called first.
        /// </summary>
        public ServerTextControl ServerControl {
            get {
                // Created on first access only, and later reused; Create must run before the
                // server control can load content.
                if (this.mServerControl == null) {
                    this.mServerControl = new ServerTextControl();
                    this.mServerControl.Create();
                    // The formatting printer is copied once at creation, so changing
                    // FormattingPrinter later does not reach an existing server control.
                    this.mServerControl.FormattingPrinter = textControl1.FormattingPrinter;
                }
                // Save and Load in InternalUnicodeFormat through mbTextControlByteDatas move the
                // full document, not only the text, to the server control.
                this.textControl1.Save(out this.mbTextControlByteDatas, BinaryStreamType.InternalUnicodeFormat);
                this.mServerControl.Load(this.mbTextControlByteDatas, BinaryStreamType.InternalUnicodeFormat);
                return this.mServerControl;
            }
        }


        /// <summary>
        /// Only read by textControl1_KeyDown, where false suppresses Ctrl+Z and Ctrl+Y; undo
        /// through the button bar or by code is not affected here.
        /// </summary>
        public bool AllowUndo {
            get {
                return this.mbAllowUndo;
            }
            set {
                this.mbAllowUndo = value;
            }
        }


        public string AppPath {
            get {
                return this.msAppPath;
            }
            set {
                this.msAppPath = value;
            }
        }


        public string UsedPrinter {
            get {
                return this.msCurrentPrinter;
            }
            set {
                this.msCurrentPrinter = value;
            }
        }


        /// <summary>
        /// Passes straight through to the editor; ServerControl copies this value only when it
        /// first creates the server control.
        /// </summary>
        public string FormattingPrinter {
            get {
                return this.textControl1.FormattingPrinter;
            }
            set {
                this.textControl1.FormattingPrinter = value;
            }
        }


        public bool AdvancedErrorMessages {
            get {
                return this.mbAdvancedErrorMessages;
            }
            set {
                this.mbAdvancedErrorMessages = value;
            }
        }


        /// <summary>
        /// The setter stores the flag and at once applies it to every row of the table with
        /// DetailTableId; rows inserted later get it through DetailRowInsert.
        /// </summary>
        public bool RowAllowPageBreak {
            get {
                return this.mbRowAllowPageBreak;
            }
            set {
                this.mbRowAllowPageBreak = value;
                this.TableRowsSetPageBreak(this.DetailTableId, value);
            }
        }


        public RulerBar VerticalRuler {
            get {
                return this.verticalRulerBar;
            }
        }


        public RulerBar HorizontalRuler {
            get {
                return this.horizontalRulerBar;
            }
        }


        public ButtonBar ButtonBar {
            get {
                return this.buttonBar1;
            }
        }


        public TXTextControl.StatusBar StatusBar {
            get {
                return this.statusBar1;
            }
        }


        public System.Windows.Forms.Label InfoLabel {
            get {
                return this.lblInfo;
            }
        }


        /// <summary>
        /// Lays out the editor by hand beside the vertical ruler: when shown, the editor starts at
        /// the ruler width and loses that width; when hidden, it takes the full control width.
        /// </summary>
        public bool HasVerticalRulerBar {
            get {
                return this.mbHasVerticalRulerBar;
            }
            set {
                // Any exception from the layout change is swallowed, so the flag can be stored
                // while the layout stays unchanged.
                try {
                    this.mbHasVerticalRulerBar = value;
                    if (this.mbHasVerticalRulerBar) {
                        this.textControl1.VerticalRulerBar = this.verticalRulerBar;
                        this.verticalRulerBar.Visible = true;
                        this.textControl1.Left = this.verticalRulerBar.Width;
                        this.textControl1.Width = this.Width - this.verticalRulerBar.Width;
                    }
                    else {
                        this.textControl1.VerticalRulerBar = null;
                        this.verticalRulerBar.Visible = false;
                        this.textControl1.Left = 0;
                        this.textControl1.Width = this.Width;
                    }
                }
                catch { }
            }
        }


        /// <summary>
        /// True exactly when DetailTableImageColumn finds a column, that is when it does not return
        /// -1.
        /// </summary>
        public bool HasDetailTableImage {
            get {
                bool boR = false;
                if (this.DetailTableImageColumn != -1) {
                    boR = true;
                }
                return boR;
            }
        }


        /// <summary>
        /// Returns the stored column of field 0x577 when a table with ID 0x3e8 exists, and -1 when
        /// the table or the field is missing.
        /// </summary>
        public int DetailTableImageColumn {
            get {
                int iR = -1;
                // Looks up the literal table ID 0x3e8 and not DetailTableId, so changing
                // DetailTableId does not change this check.
                Table tt = this.TextControl.Tables.GetItem(0x3e8);
                if (tt != null) {
                    TxControlDataField fld = this.FieldByID(0x577);
                    if (fld != null) {
                        // Col is the value FieldInsert stored when the field was placed, or what
                        // the detail-table scan set; it is -1 for a field placed outside the
                        // detail field row.
                        iR = fld.Col;
                    }
                }
                return iR;
            }
        }


        /// <summary>
        /// Places the editor below whichever top bars are shown and above the status area; iTop is
        /// the top offset and iH sums every other bar height. With the designer sizes (button bar
        /// 29, ruler 25, label 16, status bar 22, control 256) and all bars shown: Top = 29 + 25 =
        /// 54, Height = 256 - (25 + 29 + 38) = 164.
        /// </summary>
        public bool HasHorizontalRulerBar {
            get {
                return this.mbHasHorizontalRulerBar;
            }
            set {
                try {
                    this.mbHasHorizontalRulerBar = value;
                    int iTop = 0;
                    int iH = 0;
                    if (this.mbHasButtonBar) iTop += this.buttonBar1.Height;
                    iH = iTop;
                    // The info label and the status bar are shown and hidden together, so both
                    // heights are subtracted whenever the status area is on.
                    if (this.mbHasStatusBar) iH += (this.lblInfo.Height + this.statusBar1.Height);
                    if (this.mbHasHorizontalRulerBar) {
                        this.textControl1.RulerBar = this.horizontalRulerBar;
                        this.horizontalRulerBar.Visible = true;
                        iTop += this.horizontalRulerBar.Height;
                        this.textControl1.Top = iTop;
                        // Height already includes the ruler through this sum, so the editor fills
                        // exactly the space between the ruler and the status area.
                        this.textControl1.Height = Height - (this.horizontalRulerBar.Height + iH);

                    }
                    else {
                        this.textControl1.RulerBar = null;
                        this.horizontalRulerBar.Visible = false;
                        this.textControl1.Top = iTop;
                        this.textControl1.Height = Height - iH;
                    }
                }
                catch {
                }
            }
        }


        /// <summary>
        /// Same layout logic as HasHorizontalRulerBar, seen from the button bar: the ruler height
        /// is counted first, then the button bar is added on top when it is shown.
        /// </summary>
        public bool HasButtonBar {
            get {
                return this.mbHasButtonBar;
            }
            set {
                try {
                    this.mbHasButtonBar = value;
                    int iTop = 0;
                    int iH = 0;
                    if (this.mbHasHorizontalRulerBar) iTop += this.horizontalRulerBar.Height;
                    iH = iTop;
                    if (this.mbHasStatusBar) iH += (this.lblInfo.Height + this.statusBar1.Height);
                    if (this.mbHasButtonBar) {
                        this.textControl1.ButtonBar = this.buttonBar1;
                        this.buttonBar1.Visible = true;
                        iTop += this.buttonBar1.Height;
                        this.textControl1.Top = iTop;
                        // With all bars at the designer sizes: Top = 25 + 29 = 54 and Height = 256
                        // - (29 + 25 + 38) = 164, the same result as the ruler setter, so the
                        // order of toggling does not matter.
                        this.textControl1.Height = Height - (this.buttonBar1.Height + iH);

                    }
                    else {
                        this.textControl1.ButtonBar = null;
                        this.buttonBar1.Visible = false;
                        this.textControl1.Top = iTop;
                        this.textControl1.Height = Height - iH;
                    }
                }
                catch {
                }
            }
        }


        /// <summary>
        /// Returns the character count of each page, with array index 0 for page 1, because the
        /// PageCollection is read with indexes starting at 1.
        /// </summary>
        private int[] GetCharactersOnPages() {
            int[] pagesR = new int[this.textControl1.Pages];
            PageCollection pgs = this.textControl1.GetPages();
            for (int i = 1; i <= pgs.Count; i++) {
                pagesR[i - 1] = pgs[i].Length;
            }
            return pagesR;
        }


        /// <summary>
        /// Returns the table at the current input position, or null when there is none; any
        /// exception from the lookup is also turned into null, and most table commands below depend
        /// on that.
        /// </summary>
        private TXTextControl.Table GetCursorTable() {
            TXTextControl.Table ttbR = null;
            try {
                ttbR = this.TextControl.Tables.GetItem();
            }
            catch {
                ttbR = null;
            }
            return ttbR;
        }


        /// <summary>
        /// Same pattern as GetCursorTable for images: null when there is no image at the input
        /// position or when the lookup throws.
        /// </summary>
        private TXTextControl.Image GetCursorImage() {
            TXTextControl.Image imgR = null;
            try {
                imgR = this.TextControl.Images.GetItem();
            }
            catch {
                imgR = null;
            }
            return imgR;
        }


        /// <summary>
        /// Shows or hides the status bar and the info label together, then sizes the editor below
        /// the top bars. With both top bars shown and the status area on: Top = 54, Height = 256 -
        /// (22 + 16 + 54) = 164.
        /// </summary>
        public bool HasStatusBar {
            get {
                return this.mbHasStatusBar;
            }
            set {
                try {
                    this.mbHasStatusBar = value;
                    int iTop = 0;
                    int iH = 0;
                    if (this.mbHasHorizontalRulerBar) iTop += this.horizontalRulerBar.Height;
                    if (this.mbHasButtonBar) iTop += this.buttonBar1.Height;
                    iH = iTop;
                    if (this.mbHasStatusBar) {
                        this.textControl1.StatusBar = this.statusBar1;
                        this.statusBar1.Visible = true;
                        this.lblInfo.Visible = true;
                        this.textControl1.Top = iTop;
                        this.textControl1.Height = Height - (this.statusBar1.Height + this.lblInfo.Height + iH);
                    }
                    else {
                        this.textControl1.StatusBar = null;
                        this.lblInfo.Visible = false;
                        this.statusBar1.Visible = false;
                        this.textControl1.Top = iTop;
                        this.textControl1.Height = Height - iH;
                    }
                }
                catch {
                }
            }
        }


        /// <summary>
        /// Formats the running assembly's version as Major.Minor.Build, without the revision; any
        /// failure yields the text "?.?.?".
        /// </summary>
        public static string AssemblyVersion {
            get {
                Version ver;
                string sR;
                try {
                    ver = Assembly.GetExecutingAssembly().GetName().Version;
                    sR = ver.Major.ToString() + "." + ver.Minor.ToString() + "." + ver.Build.ToString();
                }
                catch {
                    sR = "?.?.?";
                }
                return sR;
            }
        }


        /// <summary>
        /// Set by the key handlers and most editing methods, cleared by DocumentLoad, DocumentNew
        /// and DocumentSave; DocumentSaveAs leaves it unchanged.
        /// </summary>
        public bool IsModified {
            get {
                return this.mbIsModified;
            }
            set {
                this.mbIsModified = value;
            }
        }


        public HeaderFooter ActiveHeaderFooter {
            get {
                return this.mActiveHeaderFooter;
            }
        }


        /// <summary>
        /// Copy is refused inside any allowed detail table and on any text or application field, so
        /// that fields and detail rows cannot be duplicated through the clipboard; a lookup error
        /// gives false.
        /// </summary>
        public bool CanCopy {
            get {
                try {
                    return this.TextControl.CanCopy && this.CursorPosIsDetailTable == false && this.CursorPosIsDataField == false;
                }
                catch (System.Exception ex) {
                    this.HandleException(ex, enuExHandling.ExInternal);
                    return false;
                }
            }
        }


        /// <summary>
        /// Cut follows exactly the same rules as copy.
        /// </summary>
        public bool CanCut {
            get {
                return this.CanCopy;
            }
        }


        /// <summary>
        /// Paste is refused at the same places as copy, so clipboard content cannot land inside a
        /// detail table or over a field.
        /// </summary>
        public bool CanPaste {
            get {
                try {
                    return this.TextControl.CanPaste && this.CursorPosIsDetailTable == false && this.CursorPosIsDataField == false;
                }
                catch (System.Exception ex) {
                    this.HandleException(ex, enuExHandling.ExInternal);
                    return false;
                }
            }
        }


        public bool CanUndo {
            get {
                return this.textControl1.CanUndo;
            }
        }


        public bool CanRedo {
            get {
                return this.textControl1.CanRedo;
            }
        }


        /// <summary>
        /// Landscape means the page is wider than it is tall; a square page counts as portrait.
        /// Both print paths use this to set landscape mode.
        /// </summary>
        public bool IsLandScape {
            get {
                return this.textControl1.PageSize.Width > this.textControl1.PageSize.Height;
            }
        }


        /// <summary>
        /// Zero-based column of the cell at the cursor in the table DetailTableId (TX columns start
        /// at 1); -1 when the table reports no current cell.
        /// </summary>
        public int DetailTableCol {
            get {
                TableCell cell = this.textControl1.Tables.GetItem(DetailTableId).Cells.GetItem();
                if (cell == null) return -1;
                return cell.Column - 1;
            }
        }


        public int DetailTableId {
            get {
                return this.miDetailTableId;
            }
            set {
                this.miDetailTableId = value;
            }
        }


        public bool DetailTableEditable {
            get {
                return mbDetailTableEditable;
            }
            set {
                mbDetailTableEditable = value;
            }
        }


        public string DocumentName {
            get {
                return this.msDocumentName;
            }
        }


        /// <summary>
        /// Builds new save settings on every access with the editor's current margins and page size
        /// and the current time as creation date; DocumentSave and DocumentSaveAs both use it.
        /// </summary>
        private SaveSettings DefaultSaveSettings {
            get {
                return new SaveSettings {
                    PageMargins = this.textControl1.PageMargins,
                    PageSize = this.textControl1.PageSize,
                    CreationDate = DateTime.Now,
                    CreatorApplication = "ZenlaVik Warenwirtschaft"
                };
            }
        }


        public string FormType {
            get {
                return msFormType;
            }
            set {
                msFormType = value;
            }
        }


        public string FieldsPath {
            get {
                return this.msFieldsPath;
            }
            set {
                this.msFieldsPath = value;
            }
        }


        /// <summary>
        /// Row template with the field placeholders resolved through the column map; when the raw
        /// template is empty or no column map is loaded yet, the raw template is returned as it is.
        /// </summary>
        public string HtmlRowTemplate {
            get {
                string sR = this.HtmlRowTemplateRaw;
                if (!String.IsNullOrEmpty(sR) && marrPosDataFieldColumns != null)
                    sR = PelriTraFunctions.DetailTableRowGetHtmlTemplate(sR, this.marrPosDataFieldColumns);
                return sR;
            }
        }


        /// <summary>
        /// Lazily extracts the row template from the table template and caches it; in design mode
        /// nothing is extracted. The cache keeps its value until the setter replaces it, including
        /// across DocumentLoad.
        /// </summary>
        [Browsable(false)]
        public string HtmlRowTemplateRaw {
            get {
                if (String.IsNullOrEmpty(this.msHtmlRowTemplate)) {
                    if (!DesignMode) {
                        string sHtmlTableTemplateRaw = this.HtmlTableTemplate;
                        if (!String.IsNullOrEmpty(sHtmlTableTemplateRaw))
                            this.msHtmlRowTemplate = PelriTraFunctions.DetailTableRowGetHtmlTemplateRaw(sHtmlTableTemplateRaw);
                    }
                }
                return this.msHtmlRowTemplate;
            }
            set { this.msHtmlRowTemplate = value; }
        }


        [Browsable(false)]
        public string HtmlTableTemplate {
            // Reads the template from the editor's current table DetailTableId only while the
            // cache is empty, so a later load does not refresh a cached value.
            get {
                if (!DesignMode && String.IsNullOrEmpty(this.msHtmlTableTemplate))
                    this.msHtmlTableTemplate = PelriTraFunctions.DetailTableGetHtmlTemplate(this.textControl1, this.DetailTableId);
                return this.msHtmlTableTemplate;
            }
            set { this.msHtmlTableTemplate = value; }
        }


        /// <summary>
        /// Row list shared with PelriTraFunctions; assigning a new list here changes which list
        /// DetailRowSet and DetailColSetValue write into.
        /// </summary>
        public IList PosDatas {
            get {
                return marrPosDatas;
            }
            set {
                marrPosDatas = value;
            }
        }


        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes by the caller are seen by
        /// FieldByName and FieldInsert; it is null until a field file is loaded.
        /// </summary>
        public Dictionary<string, TxControlDataField> DataFields {
            get {
                return this.marrDataFields;
            }
        }


        public Dictionary<int, string> DataFieldsConversion {
            get {
                return this.marrDataFieldsIdToName;
            }
        }


        public Dictionary<int, List<TxControlDataField>> PosDataFieldColumns {
            get {
                return this.marrPosDataFieldColumns;
            }
        }


        /// <summary>
        /// Merges every field listed in the column map into one dictionary by name; when the same
        /// name sits in several columns, the one read last wins. Returns null when no column map is
        /// loaded or the map is empty.
        /// </summary>
        public Dictionary<string, TxControlDataField> UsedDetailFields {
            get {
                Dictionary<string, TxControlDataField> dicR = null;
                if (marrPosDataFieldColumns != null && marrPosDataFieldColumns.Count > 0) {
                    dicR = new Dictionary<string, TxControlDataField>();
                    foreach (KeyValuePair<int, List<TxControlDataField>> kvp in this.marrPosDataFieldColumns) {
                        foreach (TxControlDataField fld in kvp.Value) {
                            if (dicR.ContainsKey(fld.Name))
                                dicR[fld.Name] = fld;
                            else
                                dicR.Add(fld.Name, fld);
                        }
                    }
                }
                return dicR;
            }
        }


        public bool IsDetailFieldRow(int iRow) {
            return this.IsDetailFieldRow(iRow, this.DetailTableId);
        }


        /// <summary>
        /// Delegates to PelriTraFunctions with the editor; the overload without a table ID uses
        /// DetailTableId.
        /// </summary>
        public bool IsDetailFieldRow(int iRow, int detailTableId) {
            return PelriTraFunctions.IsDetailFieldRow(this.textControl1, iRow, detailTableId);
        }


        public string TemplatesPath {
            get {
                return this.msTemplatesPath;
            }
            set {
                this.msTemplatesPath = value;
            }
        }


        public string TemplatesName {
            get {
                return this.msTemplateName;
            }
            set {
                this.msTemplateName = value;
            }
        }


        public TextControl TextControl {
            get {
                return this.textControl1;
            }
        }


        /// <summary>
        /// Turns spell checking on exactly when a checker component is assigned and off when null
        /// is assigned.
        /// </summary>
        public Component SpellChecker {
            get { return textControl1.SpellChecker; }
            set {
                textControl1.SpellChecker = value;
                if (textControl1.SpellChecker != null)
                    textControl1.IsSpellCheckingEnabled = true;
                else
                    textControl1.IsSpellCheckingEnabled = false;
            }
        }

        public BarcodeCollection Barcodes {
            get { return textControl1.Barcodes; }
        }

        /// <summary>
        /// Looks at text fields first and application fields second; returns the ID of the first
        /// field found at the cursor, or 0 when the cursor is on no field.
        /// </summary>
        public int FieldIDAtCursorPos {
            get {
                TextField txtfld = textControl1.TextFields.GetItem();
                if (txtfld != null)
                    return txtfld.ID;
                ApplicationField appfld = textControl1.ApplicationFields.GetItem();
                if (appfld != null)
                    return appfld.ID;
                return 0;
            }
        }


        public bool CursorPosIsImage() {
            TXTextControl.Image img = textControl1.Images.GetItem();
            if (img != null)
                return true;
            return false;
        }


        public bool CursorPosIsDetailCell() {
            return this.CursorPosIsDetailCell(this.DetailTableId);
        }


        /// <summary>
        /// True only when the cursor sits in the table with the given ID; any other table, or none,
        /// gives false.
        /// </summary>
        public bool CursorPosIsDetailCell(int detailTableId) {
            var ttb = this.GetCursorTable();
            if (ttb != null && ttb.ID == detailTableId)
                return true;
            return false;
        }


        /// <summary>
        /// Unlike CursorPosIsDetailCell, this accepts any table ID listed in
        /// PelriTraFunctions.AllowedDetailTableList, not only the current DetailTableId.
        /// </summary>
        public bool CursorPosIsDetailTable {
            get {
                bool boR = false;
                var ttb = this.GetCursorTable();
                if (ttb != null) {
                    int tableId = ttb.ID;
                    if (PelriTraFunctions.AllowedDetailTableList.Contains(tableId))
                        boR = true;
                }
                return boR;
            }
        }


        public bool CursorPosIsDetailTableFieldRow() {
            return CursorPosIsDetailTableFieldRow(DetailTableId);
        }


        /// <summary>
        /// The last row of the detail table is treated as its field row: true when the cursor row
        /// number equals the row count. With 5 rows and the cursor in row 5 it is true; in row 4 it
        /// is false.
        /// </summary>
        public bool CursorPosIsDetailTableFieldRow(int detailTableId) {
            Table tt = this.GetCursorTable();
            if (tt != null && tt.ID == detailTableId) {
                if (tt.Rows.GetItem().Row == tt.Rows.Count)
                    return true;
                return false;
            }
            return false;
        }


        public bool CursorPosIsTable {
            get {
                var ttb = this.GetCursorTable();
                if (ttb != null)
                    return true;
                return false;
            }
        }


        /// <summary>
        /// True when the cursor is on a text field or on an application field; CanCopy and CanPaste
        /// use this to protect fields.
        /// </summary>
        public bool CursorPosIsDataField {
            get {
                TextField txtfld = textControl1.TextFields.GetItem();
                if (txtfld != null)
                    return true;
                ApplicationField appfld = textControl1.ApplicationFields.GetItem();
                if (appfld != null)
                    return true;
                return false;
            }
        }


        public bool CursorPosIsHeaderFooter {
            get {
                if (this.mActiveHeaderFooter == null)
                    return false;
                return true;
            }
        }


        /// <summary>
        /// A header is one of the Header or HeaderFirstPage types or the raw type value 0x80; every
        /// other active header or footer type counts as not a header.
        /// </summary>
        public bool CursorPosIsHeader {
            get {
                if (this.mActiveHeaderFooter == null)
                    return false;
                if (this.mActiveHeaderFooter.Type == HeaderFooterType.Header
                        || this.mActiveHeaderFooter.Type == HeaderFooterType.HeaderFirstPage
                        || (int)this.mActiveHeaderFooter.Type == 0x80)
                    return true;
                return false;
            }
        }


        /// <summary>
        /// Mirrors CursorPosIsHeader for footers: Footer, FooterFirstPage or the raw type value
        /// 0x8000.
        /// </summary>
        public bool CursorPosIsFooter {
            get {
                if (this.mActiveHeaderFooter == null)
                    return false;
                if (this.mActiveHeaderFooter.Type == HeaderFooterType.Footer
                    || this.mActiveHeaderFooter.Type == HeaderFooterType.FooterFirstPage
                    || (int)this.mActiveHeaderFooter.Type == 0x8000)
                    return true;
                return false;
            }
        }




        /// <summary>
        /// Default export offers PDF and Word formats but not XML and suggests a name derived from
        /// DocumentName.
        /// </summary>
        public string DlgDocumentExport(SaveFileDialog FileDialog) {
            return this.DlgDocumentExport(FileDialog, "", true, true, false);
        }


        public string DlgDocumentExport(SaveFileDialog FileDialog, string sDefaultFileName) {
            return this.DlgDocumentExport(FileDialog, sDefaultFileName, true, true, false);
        }


        public string DlgDocumentExport(SaveFileDialog FileDialog, bool boPDF, bool boWord, bool boXML) {
            return this.DlgDocumentExport(FileDialog, "", boPDF, boWord, boXML);
        }


        /// <summary>
        /// Builds the file filter from the flags, shows the dialog and saves through DocumentSaveAs
        /// in the format given by the chosen file's extension. Returns the saved path, or "" when
        /// the user cancels; exceptions go to HandleException with ExThrow.
        /// </summary>
        public string DlgDocumentExport(SaveFileDialog FileDialog, string sDefaultFileName, bool boPDF, bool boWord, bool boXML) {
            string sR = "";
            try {
                FileDialog.Title = "Speichern unter";
                string sF = "";
                // Each filter entry is a "label|pattern" pair; HTML, RTF and plain text are always
                // offered, PDF, Word and XML only when their flags are set.
                if (boPDF)
                    sF = "PDF-Dokument (*.pdf)|*.pdf|HTML-Dokument (*.html)|*.html";
                else
                    sF += "HTML-Dokument (*.html)|*.html";

                if (boWord) {
                    sF += "|MS-Word (*.doc)|*.doc";
                }
                if (boWord) {
                    sF += "|MS-Word 2007 (*.docx)|*.docx";
                }
                if (boXML) {
                    sF += "|XML-Dokument(*.xml)|*.xml";
                }

                sF += "|RichText-Dokument (*.rtf)|*.rtf";
                sF += "|Text-Dokument (*.txt)|*.txt";

                FileDialog.Filter = sF;
                FileDialog.AddExtension = true;
                // Without a caller default, the suggested name comes from DocumentName through
                // Routines.FileName with false as its second argument.
                if (String.IsNullOrEmpty(sDefaultFileName))
                    FileDialog.FileName = ZallaFen.Routines.FileName(this.DocumentName, false);
                else
                    FileDialog.FileName = sDefaultFileName;
                string sFile = "";
                if (FileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    sFile = FileDialog.FileName;
                    StreamType option;
                    // The format is chosen from the lowercased extension of the typed name, not
                    // from the selected filter entry, so "Report.RTF" is saved as rich text
                    // whatever filter is active.
                    switch (ZallaFen.Routines.FileExtension(FileDialog.FileName.ToLower())) {
                        case "pdf":
                            option = StreamType.AdobePDF;
                            break;

                        case "html":
                            option = StreamType.HTMLFormat;
                            break;

                        case "doc":
                            option = StreamType.MSWord;
                            break;

                        case "docx":
                            option = StreamType.WordprocessingML;
                            break;

                        case "xml":
                            option = StreamType.XMLFormat;
                            break;

                        case "rtf":
                            option = StreamType.RichTextFormat;
                            break;

                        case "txt":
                            option = StreamType.PlainText;
                            break;

                        default:
                            // An extension that is not listed falls back to StreamType.All, and
                            // the editor's Save decides what to do with it.
                            option = StreamType.All;
                            break;
                    }
                    this.DocumentSaveAs(sFile, option);
                    sR = sFile;
                }
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
            return sR;
        }


        /// <summary>
        /// Opens the property dialog for the field; when the dialog reports changed data, the
        /// field's text in the document is reset to the placeholder from FieldDefaultValue so that
        /// it matches the new format.
        /// </summary>
        public void DlgFieldProperties(int FieldID) {
            try {
                TxControlDataField fld = this.FieldByID(FieldID);
                var dlg = new ZallaFen.frmFieldProperties(fld);
                dlg.ShowDialog();
                if (dlg.mbDatasChanged)
                    this.FieldTextSet(FieldID, this.FieldDefaultValue(FieldID));
                dlg.Dispose();
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
        }


        /// <summary>
        /// Refuses with an exception when the cursor is in the table DetailTableId, because tables
        /// may not be nested in the detail table; otherwise the editor adds a table through its own
        /// dialog.
        /// </summary>
        public void DlgInsertTable() {
            if (this.CursorPosIsDetailCell())
                throw new System.Exception("Keine Tabellen innerhalb der Detailtabelle möglich !");
            this.textControl1.Tables.Add();
        }


        public void DlgHeaderSettings() {
            // The using block disposes the header settings form once it closes.
            using (var frm = new ZallaFen.frmHeaderSettings(textControl1)) {
                frm.ShowDialog();
            }
        }


        public void DlgPageSetup() {
            var ps = new ZallaFen.PageSetup();
            ps.ShowDialog(this.textControl1);
        }


        /// <summary>
        /// Opens the editor's section format dialog on tab 0; the overload below lets the caller
        /// pick the tab.
        /// </summary>
        public void DlgSectionFormat() {
            this.textControl1.SectionFormatDialog(0);
        }


        public void DlgSectionFormat(int activeTab) {
            this.textControl1.SectionFormatDialog(activeTab);
        }


        public int DlgSelectField(bool DataFields, bool DetailFields, bool ExistingFields) {
            return this.DlgSelectField(DataFields, DetailFields, ExistingFields, false, false);
        }


        /// <summary>
        /// Shows the field picker over the loaded field dictionary and returns the chosen field ID;
        /// the flags pick which groups it lists. If an exception occurs before the dialog returns,
        /// the result stays 0.
        /// </summary>
        public int DlgSelectField(bool DataFields, bool DetailFields, bool ExistingFields, bool onlyHeaderFields, bool onlyFooterFields) {
            int iR = 0;
            try {
                var dlg = new ZallaFen.frmSelectField(this.textControl1, this.marrDataFields);
                dlg.ShowDataFields = DataFields;
                dlg.ShowDetailFields = DetailFields;
                dlg.ShowExistingFields = ExistingFields;
                dlg.ShowOnlyHeaderFields = onlyHeaderFields;
                dlg.ShowOnlyFooterFields = onlyFooterFields;
                dlg.ShowDialog();
                iR = dlg.SelectedFieldID;
                dlg.Dispose();
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
            return iR;
        }


        /// <summary>
        /// Same as the overload above, but the caller supplies the dictionary, so fields outside
        /// the loaded form can be offered.
        /// </summary>
        public int DlgSelectField(bool DataFields, bool DetailFields, bool ExistingFields, bool onlyHeaderFields, bool onlyFooterFields, Dictionary<string, TxControlDataField> ILDataFields) {
            int iR = 0;
            try {
                var dlg = new ZallaFen.frmSelectField(this.textControl1, ILDataFields);
                dlg.ShowDataFields = DataFields;
                dlg.ShowDetailFields = DetailFields;
                dlg.ShowExistingFields = ExistingFields;
                dlg.ShowOnlyHeaderFields = onlyHeaderFields;
                dlg.ShowOnlyFooterFields = onlyFooterFields;
                dlg.ShowDialog();
                iR = dlg.SelectedFieldID;
                dlg.Dispose();
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
            return iR;
        }


        public string DlgSelectTemplate(OpenFileDialog FileDialog, string formType, string defaultTemplate) {
            return this.DlgSelectTemplate(FileDialog, formType, "", defaultTemplate);
        }


        /// <summary>
        /// Builds a filter from the form types used as file extensions, opens in TemplatesPath and
        /// returns the chosen full path, or "" when cancelled. With formType "abc" the filter is
        /// "(*.abc)|*.abc".
        /// </summary>
        public string DlgSelectTemplate(OpenFileDialog FileDialog, string formType, string formType2, string defaultTemplate) {
            string sR = "";
            try {
                FileDialog.Title = "Formular wählen";
                string fileType = String.Format("(*.{0})|*.{0}", formType);
                // A second form type adds a second filter entry rather than a combined pattern.
                if (!String.IsNullOrEmpty(formType2))
                    fileType = fileType + "|" + String.Format("(*.{0})|*.{0}", formType2);
                FileDialog.Filter = fileType;
                FileDialog.InitialDirectory = this.TemplatesPath;
                FileDialog.AddExtension = true;
                FileDialog.CheckFileExists = true;
                FileDialog.FileName = defaultTemplate;
                if (FileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    sR = FileDialog.FileName;
                }
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
            return sR;
        }


        public bool DocumentPrintInBackground(string sPrinterName) {
            return this.DocumentPrintInBackground(sPrinterName, "");
        }


        /// <summary>
        /// Prints through DocumentPrint without preview and without the page-size option; only a
        /// non-empty printer name skips the print dialog, an empty one still shows it.
        /// </summary>
        public bool DocumentPrintInBackground(string sPrinterName, string sDocumentName) {
            return this.DocumentPrint(sDocumentName, false, false, sPrinterName);
        }


        /// <summary>
        /// Prints the document as handouts, four pages per sheet, from metafile snapshots of the
        /// pages; the page count is written into field 0x5b first so that the snapshots show it.
        /// </summary>
        public void DocumentPrintHandout(string sDialogTitle, bool bPreview) {
            try {
                // Any header or footer edit mode is left before field values are updated and page
                // images are taken.
                this.HeadersAndFootersDeactivate();
                // Field 0x5b in the main text, in the first-page footer and in the regular footer
                // receives the page count; headers are not updated in this path, unlike in
                // DocumentPrint.
                this.FieldTextSetF(0x5b, textControl1.Pages);
                HeaderFooter hfs = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.FooterFirstPage);
                if (hfs != null) {
                    TextField tfld = hfs.TextFields.GetItem(0x5b);
                    if (tfld != null)
                        tfld.Text = textControl1.Pages.ToString();
                }
                hfs = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Footer);
                if (hfs != null) {
                    TextField tfld = hfs.TextFields.GetItem(0x5b);
                    if (tfld != null)
                        tfld.Text = textControl1.Pages.ToString();
                }
                // One snapshot for each page, taken now; later edits do not reach the printout
                // until this method runs again.
                this.mfPageImages = new Metafile[textControl1.Pages];
                int pageNr = 0;
                foreach (Page page in textControl1.GetPages()) {
                    this.mfPageImages.SetValue(page.GetImage(Page.PageContent.All), pageNr);
                    pageNr++;
                }
                if (bPreview) {
                    var pd = new PrintDocument();
                    pd.DocumentName = sDialogTitle;
                    pd.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
                    // Paper size, per-page drawing and the counter reset are all supplied by the
                    // handlers below; the same wiring serves preview and printing.
                    pd.QueryPageSettings += new QueryPageSettingsEventHandler(this.pd_QueryPageSettings);
                    pd.BeginPrint += new PrintEventHandler(this.pd_BeginPrint);
                    var ppd = new PrintPreviewDialog();
                    ppd.Document = pd;
                    ppd.ShowInTaskbar = true;
                    ppd.WindowState = FormWindowState.Maximized;
                    ppd.UseAntiAlias = true;
                    ppd.ShowDialog();
                }
                else {
                    var printDialog1 = new PrintDialog();
                    var oPrintDocument = new PrintDocument();
                    oPrintDocument.DocumentName = sDialogTitle;
                    oPrintDocument.PrintPage += new PrintPageEventHandler(this.pd_PrintPage);
                    oPrintDocument.QueryPageSettings += new QueryPageSettingsEventHandler(this.pd_QueryPageSettings);
                    oPrintDocument.BeginPrint += new PrintEventHandler(this.pd_BeginPrint);
                    printDialog1.Document = oPrintDocument;
                    printDialog1.AllowSomePages = true;
                    // Landscape documents preselect landscape paper in the dialog.
                    if (this.IsLandScape) printDialog1.PrinterSettings.DefaultPageSettings.Landscape = true;
                    // On a 64-bit system the extended print dialog is used.
                    if (ZallaFen.RoutinesWin32.OSInfo.Bits == 64) {
                        printDialog1.UseEXDialog = true;
                    }
                    if (printDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                        printDialog1.Document.Print();
                        // The chosen printer name is remembered only after a confirmed print.
                        this.UsedPrinter = printDialog1.PrinterSettings.PrinterName;
                    }
                }
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
        }


        /// <summary>
        /// Resets the image index so that each print or preview run starts with the first page
        /// image.
        /// </summary>
        private void pd_BeginPrint(object sender, PrintEventArgs e) {
            iPrintPageCounter = 0;
        }


        /// <summary>
        /// Sets the paper for every handout sheet to the editor's page size, with the fractional
        /// part of each dimension dropped.
        /// </summary>
        private void pd_QueryPageSettings(object sender, QueryPageSettingsEventArgs e) {
            e.PageSettings.PaperSize = new PaperSize("Size",
                                (int)textControl1.PageSize.Width, (int)textControl1.PageSize.Height);
        }


        /// <summary>
        /// Draws up to four page images per sheet in a two-by-two grid and reports whether more
        /// sheets follow. The scale makes one image half the usable width: with a paper width of
        /// 827 and iPageMargin 20, iThumbWidth = (827 - 20) * 14.4 / 2 = 5810, and dScaleFactor =
        /// 5810 / width of the first image.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs e) {
            Graphics g = e.Graphics;
            this.iThumbWidth = (int)(((e.PageSettings.PaperSize.Width - iPageMargin) * fDpi / 2));
            // The scale is taken from the first page image, so later pages of another size are
            // drawn with that same scale.
            this.dScaleFactor = (float)this.iThumbWidth / mfPageImages[0].Size.Width;
            g.ScaleTransform(dScaleFactor, dScaleFactor);
            // The translation comes after the scale, so the margin is given in the scaled
            // coordinate space.
            g.TranslateTransform(iPageMargin, iPageMargin);
            for (int i = 0; i < 4; i++) {
                // Stops when every image has been drawn, which also covers a sheet that would
                // otherwise start past the end.
                if (iPrintPageCounter >= mfPageImages.Length) {
                    e.HasMorePages = false;
                    return;
                }
                Size sz = mfPageImages[iPrintPageCounter].Size;
                // Image sizes are divided by fDpi to get their size in the scaled drawing space.
                SizeF szF = new SizeF((float)(sz.Width / fDpi), (float)(mfPageImages[iPrintPageCounter].Size.Height / fDpi));
                g.DrawImage(mfPageImages[iPrintPageCounter], 0f, 0f, szF.Width, szF.Height);
                if (bPrintPageBorder) g.DrawRectangle(Pens.Black, 0f, 0f, szF.Width, szF.Height);
                // Moves the origin through the grid: after image 0 to the right, after image 1
                // back left and one image down, after image 2 to the right, giving top-left,
                // top-right, bottom-left, bottom-right.
                switch (i) {
                    case 0:
                        g.TranslateTransform(szF.Width, 0);
                        break;
                    case 1:
                        g.TranslateTransform(-szF.Width, szF.Height);
                        break;
                    case 2:
                        g.TranslateTransform(szF.Width, 0);
                        break;
                }
                // HasMorePages stays true after every drawn image unless the images have just run
                // out, which ends the document after this sheet.
                iPrintPageCounter++;
                e.HasMorePages = true;
                if (iPrintPageCounter >= mfPageImages.Length) {
                    e.HasMorePages = false;
                    return;
                }
            }
        }


        /// <summary>
        /// Preview or dialog print with the printer's own paper size.
        /// </summary>
        public bool DocumentPrint(string sDialogTitle, bool bPreview) {
            return this.DocumentPrint(sDialogTitle, bPreview, false, "");
        }


        public bool DocumentPrint(string sDialogTitle, bool bPreview, bool bUsePageSize) {
            return this.DocumentPrint(sDialogTitle, bPreview, bUsePageSize, "");
        }


        /// <summary>
        /// Prints page by page through OnPrintPage along one of three paths: a maximized preview
        /// when bPreview is set, the print dialog when no printer name is given, or a direct print
        /// to the named printer. Returns false when the dialog is cancelled or an exception reaches
        /// the catch block, which passes it to HandleException with ExThrow first.
        /// </summary>
        public bool DocumentPrint(string sDialogTitle, bool bPreview, bool bUsePageSize, string sPrintername) {
            bool boR = true;
            try {
                this.HeadersAndFootersDeactivate();
                // Writes the page count into field 0x5b in the body, the header, the first-page
                // footer and the regular footer, so that the printed pages show the current total.
                this.FieldTextSetF(0x5b, textControl1.Pages);
                HeaderFooter hfs = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Header);
                if (hfs != null) {
                    TextField tfld = hfs.TextFields.GetItem(0x5b);
                    if (tfld != null)
                        tfld.Text = textControl1.Pages.ToString();
                }
                hfs = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.FooterFirstPage);
                if (hfs != null) {
                    TextField tfld = hfs.TextFields.GetItem(0x5b);
                    if (tfld != null)
                        tfld.Text = textControl1.Pages.ToString();
                }
                hfs = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Footer);
                if (hfs != null) {
                    TextField tfld = hfs.TextFields.GetItem(0x5b);
                    if (tfld != null)
                        tfld.Text = textControl1.Pages.ToString();
                }
                if (bPreview) {
                    var pd = new PrintDocument();
                    var ppd = new PrintPreviewDialog();
                    pd.DocumentName = sDialogTitle;
                    // The preview prints every page: OnPrintPage runs from page 1 to the page
                    // count.
                    this.miCurrentPage = 1;
                    this.miLastPage = this.TextControl.Pages;
                    pd.PrintPage += new PrintPageEventHandler(this.OnPrintPage);
                    if (bUsePageSize) {
                        // With bUsePageSize the printer paper takes the editor's page dimensions
                        // under the name "PaperA4", whatever those dimensions are.
                        pd.DefaultPageSettings.PaperSize = new PaperSize("PaperA4", ((int)textControl1.PageSize.Width), ((int)textControl1.PageSize.Height));
                    }
                    pd.PrinterSettings.MinimumPage = 1;
                    pd.PrinterSettings.MaximumPage = this.miLastPage;
                    pd.PrinterSettings.FromPage = 1;
                    pd.PrinterSettings.ToPage = this.miLastPage;
                    ppd.UseAntiAlias = true;
                    if (this.IsLandScape) pd.DefaultPageSettings.Landscape = true;
                    else pd.DefaultPageSettings.Landscape = false;
                    ppd.Document = pd;
                    ppd.ShowInTaskbar = true;
                    ppd.WindowState = FormWindowState.Maximized;
                    ppd.ShowDialog();
                }
                else {
                    var printDialog1 = new PrintDialog();
                    var oPrintDocument = new PrintDocument();
                    // Brackets are removed and slashes replaced by underscores in the print job
                    // name, so "[Inv]/7" becomes "Inv_7".
                    oPrintDocument.DocumentName = sDialogTitle.Replace("[", "").Replace("]", "").Replace("/", "_");
                    this.miLastPage = this.TextControl.Pages;
                    this.miCurrentPage = 1;
                    oPrintDocument.PrinterSettings.MinimumPage = 1;
                    oPrintDocument.PrinterSettings.MaximumPage = this.TextControl.Pages;
                    oPrintDocument.PrinterSettings.FromPage = 1;
                    oPrintDocument.PrinterSettings.ToPage = this.TextControl.Pages;
                    // The editor's page size is applied only on the dialog path; a direct print to
                    // a named printer keeps that printer's paper.
                    if (String.IsNullOrEmpty(sPrintername)) {
                        if (bUsePageSize) {
                            oPrintDocument.DefaultPageSettings.PaperSize = new PaperSize("PaperA4", ((int)textControl1.PageSize.Width), ((int)textControl1.PageSize.Height));
                            printDialog1.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize("PaperA4", ((int)textControl1.PageSize.Width), ((int)textControl1.PageSize.Height));
                        }
                    }
                    if (this.IsLandScape) oPrintDocument.DefaultPageSettings.Landscape = true;
                    else oPrintDocument.DefaultPageSettings.Landscape = false;
                    oPrintDocument.PrintPage += new PrintPageEventHandler(this.OnPrintPage);
                    // Only the dialog path attaches the document to the dialog and allows choosing
                    // a page range.
                    if (String.IsNullOrEmpty(sPrintername)) {
                        printDialog1.AllowSomePages = true;
                        printDialog1.Document = oPrintDocument;
                    }
                    if (String.IsNullOrEmpty(sPrintername)) {
                        if (this.IsLandScape) printDialog1.PrinterSettings.DefaultPageSettings.Landscape = true;
                        printDialog1.PrinterSettings.FromPage = 1;
                        printDialog1.PrinterSettings.ToPage = this.textControl1.Pages;
                        if (ZallaFen.RoutinesWin32.OSInfo.Bits == 64) {
                            printDialog1.UseEXDialog = true;
                        }
                        if (printDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                            // The range picked in the dialog becomes the page counters, so
                            // OnPrintPage prints only those pages; from page 2 to page 3 prints
                            // exactly those two.
                            this.miCurrentPage = printDialog1.PrinterSettings.FromPage;
                            this.miLastPage = printDialog1.PrinterSettings.ToPage;
                            // The dialog's copy count is carried over to the document that is
                            // actually printed.
                            oPrintDocument.PrinterSettings.Copies = printDialog1.PrinterSettings.Copies;
                            oPrintDocument.Print();
                            this.UsedPrinter = printDialog1.PrinterSettings.PrinterName;
                        }
                        else {
                            boR = false;
                        }
                    }
                    else {
                        // A direct print always prints the whole document, from page 1 to the page
                        // count.
                        oPrintDocument.PrinterSettings.FromPage = 1;
                        oPrintDocument.PrinterSettings.ToPage = this.textControl1.Pages;
                        this.miCurrentPage = oPrintDocument.PrinterSettings.FromPage;
                        this.miLastPage = oPrintDocument.PrinterSettings.ToPage;
                        oPrintDocument.PrinterSettings.PrinterName = sPrintername;
                        if (this.IsLandScape) oPrintDocument.PrinterSettings.DefaultPageSettings.Landscape = true;
                        oPrintDocument.Print();
                        this.UsedPrinter = sPrintername;
                    }
                }
                return boR;
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
                return false;
            }
        }


        /// <summary>
        /// Prints the page in miCurrentPage through the editor and moves on; after the last page
        /// the counter goes back to 1 so that a print started from the preview begins again at page
        /// 1. With miLastPage 3, pages 1 and 2 set HasMorePages and page 3 ends the job.
        /// </summary>
        private void OnPrintPage(object sender, PrintPageEventArgs ppe) {
            // The landscape flag is applied again on every page, both to the page settings and to
            // the printer defaults.
            if (this.IsLandScape) {
                ppe.PageSettings.Landscape = true;
                ppe.PageSettings.PrinterSettings.DefaultPageSettings.Landscape = true;
            }
            this.textControl1.Print(this.miCurrentPage, ppe);
            this.miCurrentPage++;
            if (this.miCurrentPage > this.miLastPage) {
                this.miCurrentPage = 1;
            }
            else {
                ppe.HasMorePages = true;
            }
        }


        /// <summary>
        /// Delegates the image check and replacement for the given detail cell to PelriTraFunctions
        /// together with the editor.
        /// </summary>
        public void CheckAndReplaceImage(int iDetailTableId, int iRow, int iCol, string sPath) {
            TextControl tx = this.textControl1;
            PelriTraFunctions.CheckAndReplaceImage(tx, iDetailTableId, iRow, iCol, sPath);
        }


        public void CheckAndReplaceImage(int iRow, int iCol, string sPath) {
            CheckAndReplaceImage(DetailTableId, iRow, iCol, sPath);
        }

        public bool HasTableCellImage(int iRow, int iCol) {
            return HasTableCellImage(this.DetailTableId, iRow, iCol);
        }


        /// <summary>
        /// True when PelriTraFunctions finds an image in the given cell, false when it returns
        /// null.
        /// </summary>
        public bool HasTableCellImage(int iDetailTableId, int iRow, int iCol) {
            if (this.TableCellImage(iDetailTableId, iRow, iCol) == null)
                return false;
            return true;
        }


        /// <summary>
        /// Same test as HasTableCellImage, but for the row as a whole through TableRowImage.
        /// </summary>
        public bool HasTableRowImage(int iDetailTableId, int iRow) {
            if (this.TableRowImage(iDetailTableId, iRow) == null)
                return false;
            return true;
        }


        public TXTextControl.Image TableCellImage(int iRow, int iCol) {
            return this.TableCellImage(this.DetailTableId, iRow, iCol);
        }


        public TXTextControl.Image TableCellImage(int iDetailTableId, int iRow, int iCol) {
            return PelriTraFunctions.TableCellImage(this.textControl1, iDetailTableId, iRow, iCol);
        }


        public TXTextControl.Image TableRowImage(int iRow) {
            return this.TableRowImage(DetailTableId, iRow);
        }

        public TXTextControl.Image TableRowImage(int iDetailTableId, int iRow) {
            return PelriTraFunctions.TableRowImage(this.textControl1, iDetailTableId, iRow);

        }
        /// <summary>
        /// A table can be selected exactly when the cursor is in one.
        /// </summary>
        public bool TableCanSelect {
            get {
                return this.CursorPosIsTable;
            }
        }


        /// <summary>
        /// Delegates the deletion and marks the document as modified only when PelriTraFunctions
        /// reports success.
        /// </summary>
        public bool DetailTableFieldRowDelete(int detailTableId, enuExHandling onEx) {
            bool boR = PelriTraFunctions.DetailTableFieldRowDelete(this.textControl1, detailTableId, onEx);
            if (boR == true)
                this.mbIsModified = true;
            return boR;
        }


        public int DetailTableRow() {
            return DetailTableRow(DetailTableId);
        }


        public int DetailTableRow(int detailTableId) {
            return PelriTraFunctions.DetailTableRow(this.textControl1, detailTableId);
        }


        /// <summary>
        /// Zero-based row index of the cursor in whichever table holds it (TX rows start at 1); -1
        /// outside tables or when the lookup throws.
        /// </summary>
        public int TableRow() {
            try {
                var tt = this.GetCursorTable();
                if (tt != null)
                    return tt.Rows.GetItem().Row - 1;
                return -1;
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExInternal);
                return -1;
            }
        }


        public bool DetailTableExists() {
            return this.DetailTableExists(DetailTableId);
        }


        public bool DetailTableExists(int detailTableId) {
            return PelriTraFunctions.DetailTableExists(this.textControl1, detailTableId);
        }


        /// <summary>
        /// Writes a row's parameter string into marrPosDatas at Row and then lets PelriTraFunctions
        /// fill the detail table row; the entry at Row must already exist, so marrPosDatas must
        /// have been created by DocumentLoad or DocumentNew and grown to that row.
        /// </summary>
        public void DetailRowSet(int Row, TxControlParamString posDatas, bool Formated) {
            Dictionary<string, TxControlDataField> dcFields = null;
            // The position subset from FieldFileLoad is used when it exists; otherwise the full
            // field dictionary is used.
            if (this.marrPosDataFields != null)
                dcFields = this.marrPosDataFields;
            else
                dcFields = this.marrDataFields;
            // The list entry is updated before the table, so the helper sees the new data in
            // arrPosDatas as well as in posDatas.
            this.marrPosDatas[Row] = posDatas.String;
            PelriTraFunctions.DetailRowSet(this.textControl1, Row, posDatas, DetailTableId, dcFields, this.marrPosDatas, lstSkipFields, Formated, marrPosDataFieldColumns, false);
        }


        public void DetailRowSet(int Row, TxControlParamString posDatas) {
            this.DetailRowSet(Row, posDatas, false);
        }


        /// <summary>
        /// Variant with explicit table, field and row lists; it writes unformatted values and keeps
        /// the same order: list entry first, then table.
        /// </summary>
        public void DetailRowSet(int Row, TxControlParamString PosDatas, int detailTableId, Dictionary<string, TxControlDataField> arrDataFields, ref IList arrPosDatas, Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            arrPosDatas[Row] = PosDatas.String;
            PelriTraFunctions.DetailRowSet(this.textControl1, Row, PosDatas, detailTableId, arrDataFields, arrPosDatas, lstSkipFields, false, lstFieldsInColumns, false);
        }


        // --- POSITIONS-ROUTINES --- //
        /// <summary>
        /// Returns the Rows-Count of PositionTabel
        /// </summary>
        /// <returns>Int: Rows Count</returns>
        public int DetailRowsCount() {
            return DetailRowsCount(DetailTableId);
        }


        public int DetailRowsCount(int detailTableId) {
            return PelriTraFunctions.DetailRowsCount(this.textControl1, detailTableId);
        }


        /// <summary>
        /// Returns the value of a cell in the PositionTable in Unicode
        /// </summary>
        /// <param name="Row">The row, of which the value should be returned</param>
        /// <param name="Fieldname">The fieldname, of which the value should be returned</param>
        /// <returns>the string that was stored in the cell at the specified row</returns>
        public object DetailColGetValue(int Row, string Fieldname) {
            return this.DetailColGetValue(Row, Fieldname, this.marrPosDatas);
        }


        public object DetailColGetValue(int Row, string Fieldname, IList arrPosDatas) {
            return PelriTraFunctions.DetailColGetValue(Row, Fieldname, arrPosDatas);
        }


        /// <summary>
        /// Like DetailColGetValue, but formatted through the loaded field definitions in
        /// marrDataFields.
        /// </summary>
        public string DetailColGetValueF(int Row, string Fieldname) {
            return this.DetailColGetValueF(Row, Fieldname, this.marrPosDatas);
        }


        public string DetailColGetValueF(int Row, string Fieldname, IList arrPosDatas) {
            return PelriTraFunctions.DetailColGetValueF(Row, Fieldname, arrPosDatas, this.marrDataFields);
        }


        /// <summary>
        /// Sets the text into the specified cell in the PositionTable
        /// </summary>
        /// <param name="Row">Row, in where the text was inserted</param>
        /// <param name="Col">Col, in where the text was inserted</param>
        /// <param name="Text">Text, that should be inserted</param>
        public void DetailTableSetText(int Row, int Col, string Text) {
            // Writes the text into the given cell of the detail table DetailTableId through
            // PelriTraFunctions.
            PelriTraFunctions.DetailTableSetText(this.textControl1, Row, Col, Text, DetailTableId);
        }


        public void DetailTableSetText(int Row, int Col, string Text, int detailTableId) {
            PelriTraFunctions.DetailTableSetText(this.textControl1, Row, Col, Text, detailTableId);
        }


        public void DetailTableSetTextF(int Row, int Col, string Text, IList arrFieldsInCol) {
            this.DetailTableSetTextF(Row, Col, Text, DetailTableId, arrFieldsInCol);
        }


        /// <summary>
        /// Formatted variant: PelriTraFunctions receives the row list, the field dictionary and the
        /// fields of the column to build the cell text.
        /// </summary>
        public void DetailTableSetTextF(int Row, int Col, string Text, int detailTableId, IList arrFieldsInCol) {
            PelriTraFunctions.DetailTableSetTextF(this.textControl1, Row, Col, Text, detailTableId, this.marrPosDatas, this.marrDataFields, arrFieldsInCol);
        }


        /// <summary>
        /// Sets a tableCell to a value specified in a posData by a fieldname
        /// </summary>
        /// <param name="Row">The row, in which the value should be set</param>
        /// <param name="Fieldname">The fieldname, in which the value should be set</param>
        /// <param name="Value">The value, that should be inserted</param>
        public void DetailColSetValue(int Row, string Fieldname, object Value) {
            this.DetailColSetValue(Row, Fieldname, Value, false);
        }


        /// <summary>
        /// marrPosDatas goes by ref, so the helper may replace the list object itself, and this
        /// field then refers to the new list.
        /// </summary>
        public void DetailColSetValue(int Row, string Fieldname, object Value, bool Formated) {
            PelriTraFunctions.DetailColSetValue(this.textControl1, Row, Fieldname, Value, DetailTableId, this.marrDataFields, ref this.marrPosDatas, Formated, marrPosDataFieldColumns);
        }


        /// <summary>
        /// Takes the target control as an object, so the same call can be aimed at a control other
        /// than textControl1, with this control's fields and rows.
        /// </summary>
        public void DetailColSetValue(Object textcontrol, int Row, string Fieldname, Object Value, bool Formated) {
            PelriTraFunctions.DetailColSetValue(textcontrol, Row, Fieldname, Value, DetailTableId, this.marrDataFields, ref this.marrPosDatas, Formated, marrPosDataFieldColumns);
        }


        public void DetailColSetValue(Object textcontrol, int Row, string Fieldname, Object Value) {
            PelriTraFunctions.DetailColSetValue(textcontrol, Row, Fieldname, Value, DetailTableId, this.marrDataFields, ref this.marrPosDatas, false, marrPosDataFieldColumns);
        }


        public void DetailColSetValue(int Row, string Fieldname, object Value, int detailTableId, Dictionary<string, TxControlDataField> arrDataFields, ref IList arrPosDatas, Dictionary<int, List<TxControlDataField>> arrFieldsInColumns) {
            this.DetailColSetValue(Row, Fieldname, Value, detailTableId, arrDataFields, ref arrPosDatas, false, arrFieldsInColumns);
        }


        /// <summary>
        /// Fully explicit variant; the caller's lists are used in place of this control's state.
        /// </summary>
        public void DetailColSetValue(int Row, string Fieldname, object Value, int detailTableId, Dictionary<string, TxControlDataField> arrDataFields, ref IList arrPosDatas, bool Formated, Dictionary<int, List<TxControlDataField>> arrFieldsInColumns) {
            PelriTraFunctions.DetailColSetValue(this.textControl1, Row, Fieldname, Value, detailTableId, arrDataFields, ref arrPosDatas, Formated, arrFieldsInColumns);
        }


        public TXTextControl.Table DetailTable(enuExHandling onEx) {
            return this.DetailTable(DetailTableId, onEx);
        }


        /// <summary>
        /// Returns the detail table with the given ID through PelriTraFunctions, reacting to a
        /// missing table as onEx says.
        /// </summary>
        public TXTextControl.Table DetailTable(int detailTableId, enuExHandling onEx) {
            return PelriTraFunctions.DetailTable(this.textControl1, detailTableId, onEx);
        }


        /// <summary>
        /// Resets the PositionTable back to the defined table
        /// </summary>
        public void DetailTableFieldRowClear() {
            // Events are suppressed while the field row is reset; the inner overload sets and
            // clears the same flag, so the flag is false afterwards either way.
            this.mbSupressEvents = true;
            this.DetailTableFieldRowClear(this.DetailTableId);
            this.mbSupressEvents = false;
        }


        public void DetailTableFieldRowClear(int detailTableId) {
            this.mbSupressEvents = true;
            PelriTraFunctions.DetailTableFieldRowClear(this.textControl1, detailTableId);
            this.mbSupressEvents = false;
        }


        public int DetailRowInsert(int Row, TxControlParamString PosDatas, enuExHandling onEx) {
            return this.DetailRowInsert(Row, PosDatas, false, onEx);
        }


        /// <summary>
        /// Picks the position field subset when loaded, otherwise all fields, and inserts into
        /// DetailTableId with this control's row list and column map.
        /// </summary>
        public int DetailRowInsert(int Row, TxControlParamString PosDatas, bool Formated, enuExHandling onEx) {
            Dictionary<string, TxControlDataField> dcFields = null;
            if (this.marrPosDataFields != null)
                dcFields = this.marrPosDataFields;
            else
                dcFields = this.marrDataFields;
            return this.DetailRowInsert(Row, PosDatas, onEx, DetailTableId, dcFields, ref this.marrPosDatas, Formated, this.marrPosDataFieldColumns);
        }


        /// <summary>
        /// Inserts the row with events suppressed and returns the helper's result; the skip list
        /// and the current page-break rule go with every insert.
        /// </summary>
        public int DetailRowInsert(int Row, TxControlParamString PosDatas, enuExHandling OnEx, int detailTableId, Dictionary<string, TxControlDataField> arrDataFields, ref IList arrPosDatas, bool Formated, Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            this.mbSupressEvents = true;
            int iR = PelriTraFunctions.DetailRowInsert(this.textControl1, Row, PosDatas, OnEx, detailTableId, arrDataFields, ref arrPosDatas, this.lstSkipFields, Formated, this.mbRowAllowPageBreak, lstFieldsInColumns);
            this.mbSupressEvents = false;
            return iR;
        }



        /// <summary>
        /// Object-target variant of the insert; it uses the same field choice and this control's
        /// row list.
        /// </summary>
        public int DetailRowInsert(Object textcontrol, int Row, TxControlParamString PosDatas, bool Formated, enuExHandling onEx) {
            mbSupressEvents = true;
            Dictionary<string, TxControlDataField> dcFields = null;
            if (this.marrPosDataFields != null)
                dcFields = this.marrPosDataFields;
            else
                dcFields = this.marrDataFields;
            int iR = PelriTraFunctions.DetailRowInsert(textcontrol, Row, PosDatas, onEx, DetailTableId, dcFields, ref this.marrPosDatas, lstSkipFields, Formated, mbRowAllowPageBreak, marrPosDataFieldColumns);
            mbSupressEvents = false;
            return iR;
        }


        /// <summary>
        /// Fills the caller's dictionaries from the detail table layout; the same field dictionary
        /// goes in both as the ref argument and as the field source.
        /// </summary>
        public void DetailTableGetInfos(int detailTableId, ref Dictionary<string, TxControlDataField> arrDataFields, ref Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            PelriTraFunctions.DetailTableGetInfos(this.textControl1, detailTableId, false, ref arrDataFields, arrDataFields, ref lstFieldsInColumns);
        }


        public void TableRowsSetPageBreak(int detailTableId, bool bAllowPageBreak) {
            PelriTraFunctions.TableRowsSetPageBreak(this.textControl1, detailTableId, bAllowPageBreak);
        }


        public void TableRowSetPageBreak(int row, bool bAllowPageBreak) {
            this.TableRowSetPageBreak(this.DetailTableId, row, bAllowPageBreak);
        }


        /// <summary>
        /// Changes the page-break rule for a single row; when the table is missing, DetailTable
        /// reacts with ExShow and nothing is changed.
        /// </summary>
        public void TableRowSetPageBreak(int detailTableId, int row, bool bAllowPageBreak) {
            TXTextControl.Table tt = this.DetailTable(detailTableId, enuExHandling.ExShow);
            if (tt != null)
                PelriTraFunctions.TableRowSetPageBreak(tt, row, bAllowPageBreak);
        }


        public bool GotoDetailTableCell(int Row, int Col, bool bScrollTo, enuExHandling onEx) {
            return GotoDetailTableCell(Row, Col, bScrollTo, onEx, this.DetailTableId);
        }


        /// <summary>
        /// Moves the cursor into the given cell of the detail table and, through bScrollTo,
        /// controls whether the view follows.
        /// </summary>
        public bool GotoDetailTableCell(int Row, int Col, bool bScrollTo, enuExHandling onEx, int detailTableId) {
            return PelriTraFunctions.GotoDetailTableCell(this.textControl1, detailTableId, Row, Col, bScrollTo, onEx);
        }


        public bool GotoDetailTableCell(int Row, int Col, enuExHandling onEx) {
            return this.GotoDetailTableCell(Row, Col, onEx, this.DetailTableId);
        }


        public bool GotoDetailTableCell(int Row, int Col, enuExHandling onEx, int detailTableId) {
            return PelriTraFunctions.GotoDetailTableCell(this.textControl1, detailTableId, Row, Col, onEx);
        }


        public bool DetailTableRowFormat(int Row, bool Bold, bool Italic, txFontUnderlineStyle UnderlineStyle, enuExHandling onEx) {
            return this.DetailTableRowFormat(Row, Bold, Italic, UnderlineStyle, onEx, this.DetailTableId);
        }


        /// <summary>
        /// Formats a whole detail row and marks the document as modified only when formatting
        /// succeeded.
        /// </summary>
        public bool DetailTableRowFormat(int Row, bool Bold, bool Italic, txFontUnderlineStyle UnderlineStyle, enuExHandling onEx, int detailTableId) {
            bool boR = PelriTraFunctions.DetailTableRowFormat(this.textControl1, detailTableId, Row, Bold, Italic, UnderlineStyle, onEx);
            if (boR == true)
                this.mbIsModified = true;
            return boR;
        }


        /// <summary>
        /// Adds a new table with one row and six columns that carries the given ID; an existing
        /// table with that ID makes it throw instead.
        /// </summary>
        public void DetailTableInsert(int detailTableId) {
            if (this.DetailTableExists(detailTableId) == true)
                throw new System.Exception("Positionstabelle existiert bereits !");
            this.textControl1.Tables.Add(1, 6, detailTableId);
        }


        public void DetailTableInsert() {
            this.DetailTableInsert(this.DetailTableId);
        }


        public bool DetailRowExists(int Row, enuExHandling onEx) {
            return this.DetailRowExists(Row, this.DetailTableId, onEx);
        }


        /// <summary>
        /// Passes the check for the row and the reaction to a missing one (onEx) to
        /// PelriTraFunctions.
        /// </summary>
        public bool DetailRowExists(int Row, int DetailTableId, enuExHandling onEx) {
            return PelriTraFunctions.DetailRowExists(this.textControl1, Row, DetailTableId, onEx);
        }


        /// <summary>
        /// Returns the parameter string of the detail row under the cursor; outside the detail
        /// table, on its last (field) row, or on any error it returns an empty parameter string.
        /// </summary>
        public TxControlParamString DetailRowGet() {
            var posData = new TxControlParamString("");
            try {
                TXTextControl.Table tt = null;
                tt = this.GetCursorTable();
                if (tt != null) {
                    // The table's row number, which starts at 1, is passed unchanged as the index
                    // into marrPosDatas.
                    if (tt.ID == this.DetailTableId)
                        if (tt.Rows.GetItem().Row != tt.Rows.Count)
                            posData = this.DetailRowGet(tt.Rows.GetItem().Row);

                }
            }
            catch {
            }
            return posData;
        }


        /// <summary>
        /// Reads the row's entry from marrPosDatas and wraps it in a new parameter string; an index
        /// outside the list throws.
        /// </summary>
        public TxControlParamString DetailRowGet(int Row) {
            return new TxControlParamString(this.marrPosDatas[Row].ToString());
        }


        /// <summary>
        /// Deletes a row from the PositionTable and the PosDatas
        /// </summary>
        /// <param name="Row">The row in the PosTab. This row and the row in the PosDatas Array are both deleted.</param>
        public bool DetailTableRowDelete(int Row, enuExHandling onEx) {
            return this.DetailTableRowDelete(Row, onEx, DetailTableId, ref this.marrPosDatas);
        }


        /// <summary>
        /// Deletes the table row and its list entry through PelriTraFunctions and marks the
        /// document as modified when that succeeded.
        /// </summary>
        public bool DetailTableRowDelete(int Row, enuExHandling onEx, int detailTableId, ref IList arrPosDatas) {
            bool boR = PelriTraFunctions.DetailTableRowDelete(this.textControl1, Row, detailTableId, ref arrPosDatas, onEx);
            if (boR == true)
                this.mbIsModified = true;
            return boR;
        }


        /// <summary>
        /// Inserts a whole table column to the left side of the current column
        /// </summary>
        public void TableColAddToTheLeft() {
            // Adds a column before the current one in any table at the cursor; errors are
            // swallowed and IsModified is not set.
            try {
                var tt = this.GetCursorTable();
                if (tt != null)
                    tt.Columns.Add(TableAddPosition.Before);
            }
            catch {
            }
        }


        /// <summary>
        /// Inserts a whole table column to the right side of the current column
        /// </summary>
        public void TableColAddToTheRight() {
            // Adds a column after the current one; it behaves like TableColAddToTheLeft.
            try {
                var tt = this.GetCursorTable();
                if (tt != null)
                    tt.Columns.Add(TableAddPosition.After);
            }
            catch {
            }
        }


        /// <summary>
        /// Inserts a whole table row above the current row
        /// </summary>
        public void TableRowAddAbove() {
            // Adds one row above the cursor row of the table at the cursor; failures are ignored
            // silently.
            try {
                var tt = this.GetCursorTable();
                if (tt != null)
                    tt.Rows.Add(TableAddPosition.Before, 1);
            }
            catch {
            }
        }


        /// <summary>
        /// Inserts a whole table row below the current row
        /// </summary>
        public void TableRowAddBelow() {
            // Adds one row below the cursor row; failures are ignored silently.
            try {
                var tt = this.GetCursorTable();
                if (tt != null)
                    tt.Rows.Add(TableAddPosition.After, 1);
            }
            catch {
            }
        }


        /// <summary>
        /// Deletes the current table if exists
        /// </summary>
        public bool TableDelete() {
            return this.TableDelete(DetailTableId);
        }


        /// <summary>
        /// Removes the table at the cursor, but throws when the cursor is in the given detail table
        /// and the helper reports more than one row, so that detail rows are removed one at a time
        /// and stay in step with marrPosDatas.
        /// </summary>
        public bool TableDelete(int detailTableId) {
            if (CursorPosIsDetailCell(detailTableId) && DetailRowsCount(detailTableId) > 1)
                throw new System.Exception("Detailtabelle kann nicht gesamt gelöscht werden - Bitte alle Zeilen einzeln löschen !");
            this.textControl1.Tables.Remove();
            return true;
        }


        /// <summary>
        /// Deletes the current table row if exists
        /// </summary>
        public bool TableDeleteRows() {
            return this.TableDeleteRows(DetailTableId, ref this.marrPosDatas);
        }


        /// <summary>
        /// In the detail table the row goes through DetailTableRowDelete with row -1 and ExIgnore,
        /// so the list is updated too; in any other table the current row is simply removed. Any
        /// error gives false.
        /// </summary>
        public bool TableDeleteRows(int detailTableId, ref IList arrPosDatas) {
            try {
                if (this.CursorPosIsDetailCell(detailTableId))
                    return this.DetailTableRowDelete(-1, enuExHandling.ExIgnore, detailTableId, ref arrPosDatas);
                TXTextControl.Table tt = this.GetCursorTable();
                if (tt != null) {
                    tt.Rows.Remove();
                    this.mbIsModified = true;
                    return true;
                }
                return false;
            }
            catch {
                return false;
            }
        }


        public bool DetailTableRowsClear(enuExHandling onEx) {
            return this.DetailTableRowsClear(DetailTableId, ref this.marrPosDatas, onEx);
        }


        /// <summary>
        /// Clears all rows of the detail table and the given row list through PelriTraFunctions.
        /// </summary>
        public bool DetailTableRowsClear(int detailTableId, ref IList arrPosDatas, enuExHandling onEx) {
            return PelriTraFunctions.DetailTableRowsClear(this.textControl1, detailTableId, ref arrPosDatas, onEx);
        }


        /// <summary>
        /// Deletes the current table column if exists
        /// </summary>
        public void TableDeleteCol() {
            // Removes the cursor column of the table at the cursor; errors are swallowed.
            try {
                TXTextControl.Table tt = this.GetCursorTable();
                if (tt != null)
                    tt.Columns.Remove();
            }
            catch {
            }
        }


        /// <summary>
        /// Show the table format dialog for the current table
        /// </summary>
        public void TableFormatDialog() {
            try {
                textControl1.TableFormatDialog();
            }
            catch {
            }
        }


        /// <summary>
        /// Split the current table above the curren row
        /// </summary>
        public void TableSplitAbove() {
            // Splits the table at the cursor above the current row, except for the table with ID
            // 1000, which is never split here.
            try {
                TXTextControl.Table tt = this.GetCursorTable();
                if (tt != null)
                    if (tt.ID != 1000) {
                        tt.Split(TableAddPosition.Before);
                        this.mbIsModified = true;
                    }

            }
            catch {
            }
        }


        /// <summary>
        /// Select the current table
        /// </summary>
        public bool TableSelect() {
            // Selects the whole table at the cursor; false outside tables or on error.
            try {
                TXTextControl.Table tt = this.GetCursorTable();
                if (tt != null) {
                    tt.Select();
                    return true;
                }
                return false;
            }
            catch {
                return false;
            }
        }


        /// <summary>
        /// Select the current table cell
        /// </summary>
        public bool TableSelectCell() {
            // Selects the cell at the cursor; false outside tables or on error.
            try {
                TXTextControl.Table tt = this.GetCursorTable();
                if (tt != null) {
                    tt.Cells.GetItem().Select();
                    return true;
                }
                return false;
            }
            catch {
                return false;
            }
        }


        /// <summary>
        /// Select the current table row
        /// </summary>
        public bool TableSelectRow() {
            // Selects the row at the cursor; false outside tables or on error.
            try {
                TXTextControl.Table tt = this.GetCursorTable();
                if (tt != null) {
                    tt.Rows.GetItem().Select();
                    return true;
                }
                return false;
            }
            catch {
                return false;
            }
        }


        /// <summary>
        /// Split the current table below the curren row
        /// </summary>
        public void TableSplitBelow() {
            // Splits below the current row; like TableSplitAbove it leaves the table with ID 1000
            // whole.
            try {
                TXTextControl.Table tt = this.GetCursorTable();
                if (tt != null)
                    if (tt.ID != 1000) {
                        tt.Split(TableAddPosition.After);
                        this.mbIsModified = true;
                    }

            }
            catch {
            }
        }


        /// <summary>
        /// Gets the field, that is defined by its positional ID
        /// </summary>
        /// <param name="FieldID"></param>
        /// <returns></returns>
        private TxControlDataField FieldByID(int FieldID) {
            // Resolves the ID to a name through marrDataFieldsIdToName and the name to a field
            // through marrDataFields, both inside PelriTraFunctions.
            return PelriTraFunctions.FieldByID(FieldID, this.marrDataFields, this.marrDataFieldsIdToName);
        }


        /// <summary>
        /// Inserts a DataField defined by its positional ID at the current position
        /// </summary>
        /// <param name="FieldID"></param>
        public void FieldInsert(int FieldID) {
            this.FieldInsert(FieldID, false);
        }


        /// <summary>
        /// Inserts a loaded field at the cursor as a page number field, a text field or a Word
        /// MERGEFIELD application field, with placeholder text taken from the field format. The
        /// column where it was placed is stored back in the field definition.
        /// </summary>
        public void FieldInsert(int FieldID, bool mbAsApplicationField) {
            int mCol = -1;
            try {
                // IDs of 1000 and above are detail fields and may only go into the last (field)
                // row of one of the allowed detail tables; elsewhere an exception is thrown and
                // passed to HandleException.
                if (FieldID >= 1000) {
                    bool bDetail = false;
                    foreach (int detailTableId in PelriTraFunctions.AllowedDetailTableList) {
                        bDetail = this.CursorPosIsDetailTableFieldRow(detailTableId);
                        if (bDetail == true) {
                            break;
                        }
                    }
                    if (bDetail == true) {
                        // mCol becomes the zero-based column from DetailTableCol; for ordinary
                        // fields it stays -1.
                        mCol = this.DetailTableCol;
                    }
                    else {
                        throw new System.Exception("Der Cursor befindet sich ausserhalb der Datenfeldzeile der Detailtabelle !");
                    }
                }
                // An ID without a loaded definition inserts nothing and raises no error.
                if (this.marrDataFieldsIdToName.ContainsKey(FieldID)) {
                    TxControlDataField fld = this.FieldByID(FieldID);
                    string sFormat;
                    // A format like "X(5)" becomes a placeholder: Substring(2, Length - 3) takes
                    // "5", which is passed as the count to StringUtilities.Fill with 'X'. Any
                    // other format is used as the placeholder text itself.
                    if (fld.Format.StartsWith("X(") && fld.Format.EndsWith(")")) {
                        object o = fld.Format.Substring(2, fld.Format.Length - 3);
                        sFormat = ZallaFen.StringUtilities.Fill("", Convert.ToInt32(o), 'X');
                    }
                    else {
                        sFormat = fld.Format;
                    }
                    // Field 0x5a is inserted as a page number field showing Arabic numbers, not as
                    // an ordinary text field.
                    if (FieldID == 0x5a) {
                        var PageNumberField = new PageNumberField();
                        PageNumberField.ID = FieldID;
                        PageNumberField.NumberFormat = NumberFormat.ArabicNumbers;
                        PageNumberField.Name = fld.Name;
                        PageNumberField.Text = sFormat;
                        PageNumberField.Editable = false;
                        PageNumberField.HighlightMode = HighlightMode.Always;
                        this.textControl1.TextFields.Add(PageNumberField);
                    }
                    else {
                        if (!mbAsApplicationField) {
                            // Text fields are read-only and always highlighted;
                            // DoubledInputPosition is set on them.
                            var newTextField = new TextField();
                            newTextField.ID = fld.ID;
                            newTextField.Name = fld.Name;
                            newTextField.Text = sFormat;
                            newTextField.Editable = false;
                            newTextField.DoubledInputPosition = true;
                            newTextField.HighlightMode = HighlightMode.Always;
                            this.textControl1.TextFields.Add(newTextField);
                        }
                        else {
                            string aFormat = "MERGEFIELD";
                            // Application fields are created in Word format as MERGEFIELD, with
                            // the field name as their parameter, and otherwise get the same
                            // settings as text fields.
                            var fldNA = new TXTextControl.ApplicationField(TXTextControl.ApplicationFieldFormat.MSWord, aFormat, sFormat, new string[] { fld.Name });
                            fldNA.ID = fld.ID;
                            fldNA.Name = fld.Name;
                            fldNA.Text = sFormat;
                            fldNA.Editable = false;
                            fldNA.DoubledInputPosition = true;
                            fldNA.HighlightMode = HighlightMode.Always;
                            this.textControl1.ApplicationFields.Add(fldNA);
                        }
                    }
                    // The column is written back into the shared dictionary, so
                    // DetailTableImageColumn and other Col readers see where the field now is.
                    fld.Col = mCol;
                    this.marrDataFields[fld.Name] = fld;
                    this.mbIsModified = true;
                }
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
        }


        /// <summary>
        /// Removes a selected DataField at the current position
        /// </summary>
        public bool FieldRemove() {
            // Removes the text field at the cursor or, when there is none, the application field
            // there; true only when a removal succeeded, and any exception gives false.
            bool boR = false;
            try {
                var fld = this.textControl1.TextFields.GetItem();
                if (fld != null) {
                    if (this.FieldRemove(fld.ID)) {
                        this.mbIsModified = true;
                        boR = true;
                    }
                }
                else {
                    var fldNA = this.textControl1.ApplicationFields.GetItem();
                    if (fldNA != null) {
                        if (this.FieldRemove(fldNA.ID)) {
                            this.mbIsModified = true;
                            boR = true;
                        }
                    }
                }
            }
            catch {
            }
            return boR;
        }


        /// <summary>
        /// Removes a specified DataField
        /// </summary>
        /// <param name="FieldID"></param>
        public bool FieldRemove(int FieldID) {
            // Removes the field with the given ID from the editor through PelriTraFunctions; this
            // overload does not set IsModified.
            return PelriTraFunctions.FieldRemove(this.textControl1, FieldID);
        }

        /// <summary>
        /// Loads the fileformat of a form
        /// </summary>
        /// <param name="FormType">The type of the form, which notation is to be loaded.</param>
        public void FieldFileLoad(string FormType) {
            // Resets the column map, loads the field file into this control's dictionaries and
            // builds marrPosDataFields from the fields with IDs 1000 to 1999. IDs from 2000 up are
            // not in that subset, although FieldsFillListBox lists them as detail fields.
            marrPosDataFieldColumns = new Dictionary<int, List<TxControlDataField>>();
            this.FieldFileLoad(FormType, ref this.marrDataFields, ref this.marrDataFieldsIdToName);
            this.marrPosDataFields = new Dictionary<string, TxControlDataField>();
            foreach (KeyValuePair<string, TxControlDataField> fld in this.marrDataFields)
            {
                if (fld.Value.ID >= 1000 && fld.Value.ID <= 1999)
                    this.marrPosDataFields.Add(fld.Key, fld.Value);
            }
        }


        /// <summary>
        /// Loads the fileformat of a form
        /// </summary>
        /// <param name="FormType">The type of the form, which notation is to be loaded.</param>
        /// <param name="arrDataFields">the DataField Dictionary</param>
        public void FieldFileLoad(string FormType, ref Dictionary<string, TxControlDataField> arrDataFields, ref Dictionary<int, string> arrDataFieldsToId) {
            // Loads the definitions for FormType from FieldsPath into the caller's dictionaries
            // and remembers FormType as the current form.
            PelriTraFunctions.FieldFileLoad(FormType, this.FieldsPath, ref arrDataFields, ref arrDataFieldsToId);
            this.msFormType = FormType;
        }


        /// <summary>
        /// Loads the fileformat of a form
        /// </summary>
        /// <param name="FormType"></param>
        /// <param name="arrDataFields"></param>
        public void FieldFileLoad(string FormType, ref Dictionary<string, TxControlDataField> arrDataFields) {
            // The ID-to-name map is loaded into a local variable and dropped, so only the name
            // dictionary reaches the caller.
            Dictionary<int, string> arrDataFieldsToId = null;
            PelriTraFunctions.FieldFileLoad(FormType, this.FieldsPath, ref arrDataFields, ref arrDataFieldsToId);
            this.msFormType = FormType;
        }


        /// <summary>
        /// Fills ListBox with Fields
        /// </summary>
        /// <param name="lstX"></param>
        /// <param name="DataFields"></param>
        /// <param name="DetailFields"></param>
        public void FieldsFillListBox(ListBox lstX, bool DataFields, bool DetailFields)
        {
            // Builds a two-column table (ID as an integer, field name as text) of the loaded
            // fields and binds the list box to it; IDs of 1000 and above are listed only with
            // DetailFields, all others only with DataFields.
            System.Data.DataTable tblFields = new System.Data.DataTable("Fields");
            DataColumn col = new DataColumn();
            col.DataType = System.Type.GetType("System.Int32");
            col.ColumnName = "ID";
            tblFields.Columns.Add(col);
            col = new DataColumn();
            col.DataType = System.Type.GetType("System.String");
            col.ColumnName = "Item";
            tblFields.Columns.Add(col);
            // --- DataFields ---
            DataRow row;
            foreach (KeyValuePair<string, TxControlDataField> kvp in this.marrDataFields)
            {
                TxControlDataField fld = kvp.Value;
                if (fld.ID >= 1000)
                {
                    if (DetailFields)
                    {
                        row = tblFields.NewRow();
                        row["ID"] = fld.ID;
                        row["Item"] = fld.Name;
                        tblFields.Rows.Add(row);
                    }
                }
                else
                {
                    if (DataFields)
                    {
                        row = tblFields.NewRow();
                        row["ID"] = fld.ID;
                        row["Item"] = fld.Name;
                        tblFields.Rows.Add(row);
                    }
                }
            }
            // The display and value members are set before the data source is assigned.
            lstX.DisplayMember = "Item";
            lstX.ValueMember = "ID";
            lstX.DataSource = tblFields;
        }

        /// <summary>
        /// Checks, if a Fieldformat of a field has been loaded
        /// </summary>
        /// <param name="Fieldname">Name of the field, that should be checked</param>
        /// <returns>true, if a format has been loaded for the specified field, otherwise false</returns>
        public bool IsFieldFormatLoaded(string Fieldname) {
            // True when the name resolves to a field whose Format is not null; an empty format
            // still counts as loaded.
            bool boR = false;
            TxControlDataField fld = this.FieldByName(Fieldname);
            if (fld != null)
                if (fld.Format != null)
                    boR = true;
            return boR;
        }

        /// <summary>
        /// Checks, if a Fieldformat of a field has been loaded
        /// </summary>
        /// <param name="FieldID">The fieldnummer (positional id), that should be checked</param>
        /// <returns>true, if a format has been loaded for the specified field, otherwise false</returns>
        public bool IsFieldFormatLoaded(int FieldID) {
            // Same check as the name overload, with the field found through its ID.
            bool boR = false;
            TxControlDataField fld = this.FieldByID(FieldID);
            if (fld != null)
                if (fld.Format != null)
                    boR = true;
            return boR;
        }


        /// <summary>
        /// Returns information about the DataField with the specified positional ID
        /// </summary>
        /// <param name="FieldId"></param>
        private string FieldInfo(int FieldId) {
            TxControlDataField fld = this.FieldByID(FieldId);
            return this.FieldInfo(fld);
        }


        /// <summary>
        /// Builds the text shown in the info label, e.g. "Detail-Field 1005 (Name - Description)"
        /// for IDs of 1000 and above and "Data-Field ..." below that; empty when the field is null
        /// or has no name.
        /// </summary>
        private string FieldInfo(TxControlDataField Field) {
            string sR = "";
            if (Field != null)
                if (!String.IsNullOrEmpty(Field.Name)) {
                    if (Field.ID >= 1000)
                        sR = "Detail-Field " + Field.ID + " (" + Field.Name + " - " + Field.Description + ")";
                    else
                        sR = "Data-Field " + Field.ID + " (" + Field.Name + " - " + Field.Description + ")";
                }
            return sR;
        }


        /// <summary>
        /// Returns a string with information about the DataField
        /// </summary>
        /// <returns>string with information about the DataField</returns>
        private string FieldInfo(string Fieldname) {
            TxControlDataField fld = this.FieldByName(Fieldname);
            return this.FieldInfo(fld);
        }


        public TxControlDataField FieldByName(string Fieldname) {
            return PelriTraFunctions.FieldByName(Fieldname, this.marrDataFields);
        }


        /// <summary>
        /// Returns the placeholder text for a field using the same "X(n)" rule as FieldInsert; ""
        /// for an unknown ID, and errors are passed to HandleException with ExInternal.
        /// </summary>
        public string FieldDefaultValue(int FieldID) {
            string sR = "";
            try {
                if (this.marrDataFieldsIdToName.ContainsKey(FieldID)) {
                    TxControlDataField fld = this.FieldByID(FieldID);
                    if (fld.Format.StartsWith("X(") && fld.Format.EndsWith(")")) {
                        object o = fld.Format.Substring(2, fld.Format.Length - 3);
                        sR = ZallaFen.StringUtilities.Fill("", Convert.ToInt32(o), 'X');
                    }
                    else
                        sR = fld.Format;
                }
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExInternal);
            }
            return sR;
        }

        /// <summary>
        /// Checks, if a DataField is contained in the textControl
        /// </summary>
        /// <param name="FieldID"></param>
        /// <returns></returns>
        public bool FieldExists(int FieldID, enuExHandling onEx) {
            // Checks through PelriTraFunctions whether a field with this ID is in the document;
            // the overload below ignores errors.
            return PelriTraFunctions.FieldExists(this.textControl1, FieldID, onEx);
        }


        public bool FieldExists(int FieldID) {
            return this.FieldExists(FieldID, enuExHandling.ExIgnore);
        }


        /// <summary>
        /// Same check, limited to headers by PelriTraFunctions.
        /// </summary>
        public bool FieldExistsInHeader(int FieldID, enuExHandling onEx) {
            return PelriTraFunctions.FieldExistsInHeader(this.textControl1, FieldID, onEx);
        }


        /// <summary>
        /// Sets a DataField-Value defined by positional-ID of the DataField at the current position
        /// </summary>
        /// <param name="fieldID"></param>
        /// <param name="fieldValue"></param>
        public void FieldTextSet(int fieldID, object fieldValue) {
            // Sets the field text with events suppressed, so DisplayInfo does not react to the
            // change; the flag is false afterwards.
            mbSupressEvents = true;
            PelriTraFunctions.FieldTextSet(this.textControl1, fieldID, fieldValue);
            mbSupressEvents = false;
        }


        public void FieldTextSet(Object textcontrol, int fieldID, object fieldValue) {
            mbSupressEvents = true;
            PelriTraFunctions.FieldTextSet(textcontrol, fieldID, fieldValue);
            mbSupressEvents = false;
        }

        /// <summary>
        /// Sets a DataField-Value defined by positional-ID of the DataField at the current position
        /// </summary>
        /// <param name="FieldID"></param>
        /// <param name="Value"></param>
        public void FieldTextSetF(int FieldID, object Value) {
            // Formats the value according to the field's definition first and then sets the text,
            // as the page count writes in the print methods do.
            this.FieldTextSet(FieldID, this.FormatValue(FieldID, Value));
        }


        public void FieldTextSetF(Object textcontrol, int FieldID, object Value) {
            this.FieldTextSet(textcontrol, FieldID, this.FormatValue(FieldID, Value));
        }


        /// <summary>
        /// Formatted bulk variant: every field in the parameter string is set and formatted through
        /// marrDataFields.
        /// </summary>
        public void FieldTextSetF(TxControlParamString ParamString) {
            PelriTraFunctions.FieldTextSetF(this.textControl1, ParamString, this.marrDataFields);
        }


        /// <summary>
        /// Sets a DataField-Value to a value specified in a posData by a field-name at the current position
        /// </summary>
        /// <param name="Fieldname"></param>
        /// <param name="Value"></param>
        public void FieldTextSet(string Fieldname, object Value) {
            // Sets a field by name only when its ID is positive; any exception, including one from
            // an unknown name, goes to HandleException with ExIgnore.
            try {
                TxControlDataField fld = this.FieldByName(Fieldname);
                if (fld.ID > 0)
                    this.FieldTextSet(fld.ID, Value);
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExIgnore);
            }
        }


        /// <summary>
        /// Sets the DataField-Values contained in the parameter string
        /// </summary>
        /// <param name="ParamString"></param>
        public void FieldTextSet(TxControlParamString ParamString) {
            // Unformatted bulk variant: PelriTraFunctions sets each field named in the parameter
            // string.
            PelriTraFunctions.FieldTextSet(this.textControl1, ParamString);
        }


        /// <summary>
        /// Gives every bar and the info label the named font family; FontHelper builds each new
        /// font from that control's current font.
        /// </summary>
        public void SetControlFont(string fontName) {
            this.statusBar1.Font = ZallaFen.FontHelper.GetFontFromFont(this.statusBar1.Font, fontName);
            this.lblInfo.Font = ZallaFen.FontHelper.GetFontFromFont(this.lblInfo.Font, fontName);
            this.buttonBar1.Font = ZallaFen.FontHelper.GetFontFromFont(this.buttonBar1.Font, fontName);
            this.horizontalRulerBar.Font = ZallaFen.FontHelper.GetFontFromFont(this.horizontalRulerBar.Font, fontName);
            this.verticalRulerBar.Font = ZallaFen.FontHelper.GetFontFromFont(this.verticalRulerBar.Font, fontName);
        }


        /// <summary>
        /// Insert a FormFeed
        /// </summary>
        public void InsertFormFeed() {
            // Inserts through PelriTraFunctions and marks the document as modified.
            PelriTraFunctions.InsertFormFeed(this.textControl1);
            this.IsModified = true;
        }


        /// <summary>
        /// Insert a LineFeed
        /// </summary>
        public void InsertLineFeed() {
            PelriTraFunctions.InsertLineFeed(this.textControl1);
            this.IsModified = true;
        }



        /// <summary>
        /// Copies the server control's content back into the editor in InternalUnicodeFormat with
        /// events suppressed; it does nothing when ServerControl was never read.
        /// </summary>
        public void AcceptFromServerControl() {
            if (this.mServerControl != null) {
                this.mbSupressEvents = true;
                this.mServerControl.Save(out mbTextControlByteDatas, BinaryStreamType.InternalUnicodeFormat);
                this.textControl1.Load(mbTextControlByteDatas, BinaryStreamType.InternalUnicodeFormat);
                this.mbSupressEvents = false;
            }
        }


        /// <summary>
        /// scrolls to the indicated line in the document.
        /// </summary>
        /// <param name="line">Zeile zu der navigiert werden soll</param>
        public void ScrollToLine(int line) {
            PelriTraFunctions.ScrollToLine(this.textControl1, line);
        }


        /// <summary>
        /// scrolls with the cursor to the indicated text position.
        /// </summary>
        /// <param name="textposition">Der Cursor und somit auch der Blickbereich werden auf diese Textposition ausgerichtet.</param>
        public void ScrollToTextPosition(int textposition) {
            PelriTraFunctions.ScrollToTextPosition(this.textControl1, textposition);
        }


        /// <summary>
        /// scroll to page in a specified direction
        /// </summary>
        /// <param name="direction">Fenster zugefügtauf/blättern in Scroll-Ansicht</param>
        public bool ScrollToPage(PelriTraFunctions.TXNavigationType direction, enuExHandling onEx) {
            // Pages in the given direction through PelriTraFunctions; onEx sets the reaction to
            // failure.
            return PelriTraFunctions.ScrollToPage(this.textControl1, direction, onEx);
        }


        /// <summary>
        /// Fits the selected page into the window
        /// </summary>
        /// <param name="onEx">Ausnahmebehandlung</param>
        /// <returns></returns>
        public bool FitToWindow(enuExHandling onEx) {
            // Zooms so that the whole page fits; the next method fits the page width instead.
            return PelriTraFunctions.FitToWindow(this.textControl1, onEx);
        }


        /// <summary>
        /// Fits the selected page width into the window
        /// </summary>
        /// <param name="onEx">Ausnahmebehandlung</param>
        /// <returns></returns>
        public bool FitToWidth(enuExHandling onEx) {
            return PelriTraFunctions.FitToWidth(this.textControl1, onEx);
        }


        public bool GotoDataField(int FieldID, enuExHandling onEx) {
            return PelriTraFunctions.GotoDataField(this.textControl1, FieldID, onEx);
        }


        public bool GotoDataField(int FieldID) {
            return PelriTraFunctions.GotoDataField(this.textControl1, FieldID, enuExHandling.ExIgnore);
        }


        /// <summary>
        /// Loads the file into the given control by trying formats in a fixed order (internal,
        /// internal Unicode, HTML, RTF, Word, WordprocessingML, plain text) and returns the format
        /// that loaded. The last try with StreamType.All has no catch, so its failure reaches the
        /// caller.
        /// </summary>
        private StreamType GetStreamType(Object textcontrol, string path, LoadSettings LoadSettings) {
            StreamType FormatOption;
            // A PelriTra argument is reduced to its inner TextControl; a ServerTextControl is
            // loaded directly.
            PelriTraFunctions.ControlType ctrlType = PelriTraFunctions.CheckType(textcontrol);
            TextControl tc = null;
            ServerTextControl stc = null;
            switch (ctrlType) {
                case PelriTraFunctions.ControlType.TextControlType:
                    tc = (TextControl)textcontrol;
                    break;
                case PelriTraFunctions.ControlType.ServerTextControlType:
                    stc = (ServerTextControl)textcontrol;
                    break;
                case PelriTraFunctions.ControlType.PelriTraType:
                    tc = ((ZallaFen.Controls.IO.PelriTra)textcontrol).TextControl;
                    break;
            }

            try {
                if (tc != null) {
                    tc.Load(path, StreamType.InternalFormat, LoadSettings);
                }
                else {
                    stc.Load(path, StreamType.InternalFormat, LoadSettings);
                }
                // Reached only when the load succeeded, so the result names the format actually
                // used.
                FormatOption = StreamType.InternalFormat;
            }
            catch {
                try {
                    if (tc != null) {
                        tc.Load(path, StreamType.InternalUnicodeFormat, LoadSettings);
                    }
                    else {
                        stc.Load(path, StreamType.InternalUnicodeFormat, LoadSettings);
                    }
                    FormatOption = StreamType.InternalUnicodeFormat;
                }
                catch {
                    try {
                        if (tc != null) {
                            tc.Load(path, StreamType.HTMLFormat, LoadSettings);
                        }
                        else {
                            stc.Load(path, StreamType.HTMLFormat, LoadSettings);
                        }
                        FormatOption = StreamType.HTMLFormat;
                    }
                    catch {
                        try {
                            if (tc != null) {
                                tc.Load(path, StreamType.RichTextFormat, LoadSettings);
                            }
                            else {
                                stc.Load(path, StreamType.RichTextFormat, LoadSettings);
                            }
                            FormatOption = StreamType.RichTextFormat;
                        }
                        catch {
                            try {
                                if (tc != null) {
                                    tc.Load(path, StreamType.MSWord, LoadSettings);
                                }
                                else {
                                    stc.Load(path, StreamType.MSWord, LoadSettings);
                                }
                                FormatOption = StreamType.MSWord;
                            }
                            catch {
                                try {
                                    if (tc != null) {
                                        tc.Load(path, StreamType.WordprocessingML, LoadSettings);
                                    }
                                    else {
                                        stc.Load(path, StreamType.WordprocessingML, LoadSettings);
                                    }
                                    FormatOption = StreamType.WordprocessingML;
                                }
                                catch {
                                    try {
                                        if (tc != null) {
                                            tc.Load(path, StreamType.PlainText, LoadSettings);
                                        }
                                        else {
                                            stc.Load(path, StreamType.PlainText, LoadSettings);
                                        }
                                        FormatOption = StreamType.PlainText;
                                    }
                                    catch {
                                        if (tc != null) {
                                            tc.Load(path, StreamType.All, LoadSettings);
                                        }
                                        else {
                                            stc.Load(path, StreamType.All, LoadSettings);
                                        }
                                        FormatOption = StreamType.All;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return FormatOption;
        }


        /// <summary>
        /// With useServerControl the load goes into ServerControl, whose getter first copies the
        /// current editor content into it before this load replaces that content.
        /// </summary>
        private StreamType GetStreamType(string path, LoadSettings LoadSettings, bool useServerControl = false) {
            if (useServerControl)
                return GetStreamType(this.ServerControl, path, LoadSettings);
            else
                return GetStreamType(this.textControl1, path, LoadSettings);
        }

        /// <summary>
        /// Loads a document into the control
        /// </summary>
        /// <param name="path">The path with the filename to be loaded</param>
        /// <returns>true on success</returns>
        public bool DocumentLoad(string path, string formtype, enuExHandling onEx) {
            // The field file is reloaded only when the form type differs from the current one,
            // ignoring case: "Invoice" after "invoice" keeps the loaded fields.
            bool reloadFieldFile = !(String.Compare(formtype, msFormType, true) == 0);
            return DocumentLoad(path, formtype, reloadFieldFile, true, onEx);
        }


        /// <summary>
        /// Loads a document into the control
        /// </summary>
        /// <param name="path">The path with the filename to be loaded</param>
        /// <param name="reloadFieldFile">Field-File has to be reloaded</param>
        /// <returns>true on success</returns>
        public bool DocumentLoad(string path, string formtype, bool reloadFieldFile, enuExHandling onEx) {
            return this.DocumentLoad(path, formtype, reloadFieldFile, true, onEx);
        }


        /// <summary>
        /// Loads a document into the control
        /// </summary>
        /// <param name="path">The path with the filename to be loaded</param>
        /// <param name="reloadFieldFile">Field-File has to be reloaded</param>
        /// <returns>true on success</returns>
        public bool DocumentLoad(string path, string formtype, bool reloadFieldFile, bool getDetailTableInfos, enuExHandling onEx) {
            // Loads a document into the editor, updates template name, page settings, field
            // definitions and detail-table layout, then resets row data, cursor and modified flag.
            // Returns true on success and false when the file is missing or loading fails; the
            // finally block clears mbSupressEvents on every path.
            this.mbSupressEvents = true;
            try {
                var LoadSettings = new LoadSettings();

                // Only try to load file when it exists
                if (!File.Exists(path))
                    return false;

                string sFileExtension = ZallaFen.Routines.FileExtension(path);
                string sFileName = ZallaFen.Routines.FileName(path, true);

                // GetStreamType does the actual loading; its result is not needed here, only the
                // fact that the editor now holds the file.
                this.GetStreamType(path, LoadSettings);
                if (this.msTemplateName == null) this.msTemplateName = "";
                // Only documents whose extension is not "tx" become the remembered template, for
                // example a form opened for design.
                if (sFileExtension != "tx") {
                    if (sFileName != this.msTemplateName)
                        this.msTemplateName = sFileName;
                }
                // When the load settings report a loaded file, the page margins and page size
                // stored in that file are applied to the editor.
                if (!String.IsNullOrEmpty(LoadSettings.LoadedFile)) {
                    this.textControl1.PageMargins = LoadSettings.PageMargins;
                    this.textControl1.PageSize = LoadSettings.PageSize;
                }

                // Field definitions load only for a non-empty form type, and only when asked to or
                // when none are loaded yet; the form type is stored even when it is empty.
                if (formtype.Length != 0)
                    if (reloadFieldFile || marrDataFields == null)
                        this.FieldFileLoad(formtype);
                this.msFormType = formtype;
                if (getDetailTableInfos) {
                    // For documents other than "tx" the detail layout is read from the loaded
                    // document itself into a fresh column map.
                    if (sFileExtension != "tx") {
                        marrPosDataFieldColumns = new Dictionary<int, List<TxControlDataField>>();
                        PelriTraFunctions.DetailTableGetInfos(this.textControl1, DetailTableId, true, ref this.marrDataFields, this.marrPosDataFields, this.marrDataFieldsIdToName, ref this.marrPosDataFieldColumns);
                    }
                    else if (ZallaFen.Routines.FileExtension(this.msTemplateName) != "tx") {
                        // For the "email" form type the file is loaded again in internal format
                        // through the server control and copied back, replacing what GetStreamType
                        // loaded into the editor.
                        if (formtype == "email") {
                            this.ServerControl.Load(path, StreamType.InternalFormat);
                            this.AcceptFromServerControl();
                        }
                        else if (!String.IsNullOrEmpty(this.msTemplateName)) {
                            // Other .tx documents take their detail layout from the remembered
                            // template, loaded from msTemplatesPath into the server control, so
                            // the editor content stays as loaded.
                            marrPosDataFieldColumns = new Dictionary<int, List<TxControlDataField>>();
                            this.ServerControl.Load(ZallaFen.Routines.AddSlashToPath(this.msTemplatesPath, true) + this.msTemplateName, StreamType.InternalFormat);
                            PelriTraFunctions.DetailTableGetInfos(this.mServerControl, DetailTableId, true, ref this.marrDataFields, this.marrPosDataFields, this.marrDataFieldsIdToName, ref this.marrPosDataFieldColumns);
                        }
                    }
                }
                // Row data starts empty after every successful load; callers must insert rows
                // before DetailRowSet or DetailRowGet can address them.
                this.marrPosDatas = new List<string>();
                this.msDocumentName = path;
                this.CursorHome();
                this.mbIsModified = false;
                return true;
            }
            catch (System.Exception ex) {
                this.HandleException(ex, onEx);
                return false;
            }
            finally {
                this.mbSupressEvents = false;
            }
        }


        /// <summary>
        /// Create a new empty document
        /// </summary>
        public void DocumentNew() {
            // Clears text, row list, modified flag and name; loaded field definitions, templates
            // and the form type stay.
            this.textControl1.Text = "";
            this.marrPosDatas = new List<string>();
            this.mbIsModified = false;
            this.msDocumentName = "";
        }


        /// <summary>
        /// Commonly saves a document - use DocumentSaveAs!
        /// </summary>
        /// <param name="Path"></param>
        public void DocumentSave(string Path) {
            // Saves in InternalUnicodeFormat with the default settings and, on success, takes the
            // path as the document name and clears the modified flag.
            try {
                var s = this.DefaultSaveSettings;
                this.textControl1.Save(Path, StreamType.InternalUnicodeFormat, s);
                this.msDocumentName = Path;
                this.mbIsModified = false;
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
        }


        /// <summary>
        /// Saves the document to various stream types.
        /// </summary>
        /// <param name="path">Path, where the file is to be created</param>
        /// <param name="streamType">Contains several file formats</param>
        public void DocumentSaveAs(string path, StreamType streamType) {
            // Saves in the given format without changing DocumentName or IsModified, which makes
            // it suited to exports.
            try {
                var settings = this.DefaultSaveSettings;
                this.textControl1.Save(path, streamType, settings);
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExThrow);
            }
        }


        // ##### USER-METHODS ##### ---

        // --- CURSOR --- //

        public void CursorEnd() {
            PelriTraFunctions.CursorEnd(this.textControl1);
        }


        public void CursorHome() {
            PelriTraFunctions.CursorHome(this.textControl1);
        }


        /// <summary>
        /// Displays an information text in the info label
        /// </summary>
        /// <param name="Info"></param>
        public void DisplayInfo(string Info) {
            // Refresh repaints the label at once, so the text shows even while a long operation
            // blocks the message loop.
            this.lblInfo.Text = Info;
            this.lblInfo.Refresh();
        }


        /// <summary>
        /// Disposes the designer components and the server control, if one was ever created.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null)
                    this.components.Dispose();
                if (this.mServerControl != null)
                    this.mServerControl.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Looks up the field by ID and lets PelriTraFunctions format the value by its definition;
        /// the private overload below looks up by name.
        /// </summary>
        public string FormatValue(int FieldID, object Value) {
            return PelriTraFunctions.FormatValue(this.FieldByID(FieldID), Value);
        }


        private string FormatValue(string Fieldname, object Value) {
            return PelriTraFunctions.FormatValue(this.FieldByName(Fieldname), Value);
        }


        private void HandleException(System.Exception ex, enuExHandling handling) {
            PelriTraFunctions.HandleException(ex, handling, this.mbAdvancedErrorMessages);
        }


        private string ExMessage(System.Exception ex) {
            return ZallaFen.ExHandlerFunctions.ExMessage(ex, this.AdvancedErrorMessages);
        }


        // --- Methoden --- //
        public void HeadersAndFootersActivate() {
            this.HeadersAndFootersActivate(false);
        }


        /// <summary>
        /// Enters edit mode for a header (or a footer when bFooter is set). On page 1 the
        /// first-page variant is chosen when it exists. A document without any headers or footers
        /// gets a header and a footer, and the header is activated whatever bFooter says.
        /// </summary>
        public void HeadersAndFootersActivate(bool bFooter) {
            try {
                HeaderFooter hfs = null;
                if (this.TextControl.HeadersAndFooters.Count == 0) {
                    this.TextControl.HeadersAndFooters.Add(HeaderFooterType.Header);
                    this.TextControl.HeadersAndFooters.Add(HeaderFooterType.Footer);
                    hfs = this.TextControl.HeadersAndFooters.GetItem(HeaderFooterType.Header);
                }
                else if (bFooter) {
                    if (this.TextControl.InputPosition.Page == 1 && this.TextControl.HeadersAndFooters.GetItem(HeaderFooterType.FooterFirstPage) != null)
                        hfs = this.TextControl.HeadersAndFooters.GetItem(HeaderFooterType.FooterFirstPage);
                    else
                        hfs = this.TextControl.HeadersAndFooters.GetItem(HeaderFooterType.Footer);
                }
                else {
                    if (this.TextControl.InputPosition.Page == 1 && this.TextControl.HeadersAndFooters.GetItem(HeaderFooterType.HeaderFirstPage) != null)
                        hfs = this.TextControl.HeadersAndFooters.GetItem(HeaderFooterType.HeaderFirstPage);
                    else
                        hfs = this.TextControl.HeadersAndFooters.GetItem(HeaderFooterType.Header);
                }
                // Activation fires HeaderFooterActivated, which records the part in
                // mActiveHeaderFooter; errors are swallowed.
                if (hfs != null)
                    hfs.Activate();
            }
            catch (System.Exception) {
            }
        }


        /// <summary>
        /// Leaves the header or footer now being edited; the Deactivated event then clears
        /// mActiveHeaderFooter.
        /// </summary>
        public void HeadersAndFootersDeactivate() {
            try {
                if (this.mActiveHeaderFooter != null) {
                    this.mActiveHeaderFooter.Deactivate();
                }
            }
            catch {
            }
        }


        /// <summary>
        /// Switches from the active header to the matching footer or back, using the same header
        /// test as CursorPosIsHeader; it does nothing when neither is active.
        /// </summary>
        public void HeadersAndFootersToggle() {
            try {
                if (this.mActiveHeaderFooter != null) {
                    if (this.mActiveHeaderFooter.Type == HeaderFooterType.Header
                         || this.mActiveHeaderFooter.Type == HeaderFooterType.HeaderFirstPage
                         || (int)this.mActiveHeaderFooter.Type == 0x80)
                        this.HeadersAndFootersActivate(true);
                    else
                        this.HeadersAndFootersActivate(false);
                }
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExInternal);
            }
        }


        /// <summary>
        /// In the active header or footer, removes the existing page number fields or, when there
        /// are none, adds a read-only Arabic page number field.
        /// </summary>
        public void PageNumberFieldInsertRemove() {
            try {
                if (this.ActiveHeaderFooter != null) {
                    // Gibt es schon Pagenumber-Felder im akt. Header/Footer ?
                    if (this.ActiveHeaderFooter.PageNumberFields.Count > 0) {
                        foreach (PageNumberField pnf in this.ActiveHeaderFooter.PageNumberFields) {
                            this.ActiveHeaderFooter.PageNumberFields.Remove(pnf);
                        }
                    }
                    else {
                        var pnfNew = new PageNumberField();
                        pnfNew.NumberFormat = NumberFormat.ArabicNumbers;
                        pnfNew.Editable = false;
                        pnfNew.DoubledInputPosition = true;
                        this.ActiveHeaderFooter.PageNumberFields.Add(pnfNew);
                    }
                }
            }
            catch (System.Exception ex) {
                this.HandleException(ex, enuExHandling.ExInternal);
            }
        }

        /// <summary>
        /// Changes edit-mode of the FormLetter
        /// </summary>
        /// <param name="bAllowEdit">true = Edit activated / false = only read-only</param>
        public void SwitchEditMode(bool bAllowEdit) {
            // Edit mode gives a white, editable editor; otherwise the document can only be read
            // and selected and the background turns ControlLight. The button bar and the
            // horizontal ruler follow the same switch.
            if (bAllowEdit) {
                this.textControl1.EditMode = TXTextControl.EditMode.Edit;
                this.textControl1.BackColor = System.Drawing.Color.White;
            }
            else {
                this.textControl1.EditMode = TXTextControl.EditMode.ReadAndSelect;
                this.textControl1.BackColor = System.Drawing.SystemColors.ControlLight;
            }
            this.buttonBar1.Enabled = bAllowEdit;
            this.horizontalRulerBar.Enabled = bAllowEdit;
        }


        // --- EVENT-HANDLER --- //
        public void DisplayInfo() {
            // Shows in the info label what lies at the cursor: field details for a text or
            // application field, or for example "Detail-Row 0007" for row 7 of the detail table
            // outside its field row. It does nothing while events are suppressed, and errors are
            // swallowed.
            try {
                if (mbSupressEvents) return;
                this.DisplayInfo("");
                TextField txtfld = null;
                txtfld = this.textControl1.TextFields.GetItem();
                if (txtfld != null)
                    this.DisplayInfo(this.FieldInfo(txtfld.ID));
                else {
                    ApplicationField appfld = null;
                    appfld = this.textControl1.ApplicationFields.GetItem();
                    if (appfld != null)
                        this.DisplayInfo(this.FieldInfo(appfld.ID));
                    else if (this.CursorPosIsDetailCell() && !this.CursorPosIsDetailTableFieldRow()) {
                        var tt = GetCursorTable();
                        if (tt != null)
                            if (tt.Rows != null)
                                this.DisplayInfo(String.Format("Detail-Row {0}", string.Format("{0:0000}", tt.Rows.GetItem().Row)));
                    }
                }
            }
            catch {
            }
        }


        /// <summary>
        /// Inside tables with IDs of 1000 and above, typed characters are discarded unless
        /// DetailTableEditable is set. Elsewhere only characters from the space upward mark the
        /// document as modified, so control characters such as Enter do not.
        /// </summary>
        private void textControl1_KeyPress(object sender, KeyPressEventArgs e) {
            try {
                TXTextControl.Table tt = GetCursorTable();
                if (DetailTableEditable || tt == null || tt.ID < 1000) {
                    if ((e.KeyChar >= ' '))
                        this.mbIsModified = true;
                }
                else {
                    e.Handled = true;
                }
            }
            catch {
            }
        }


        /// <summary>
        /// Delete and Backspace follow the same table rule as typing; when AllowUndo is false,
        /// Ctrl+Z and Ctrl+Y are swallowed.
        /// </summary>
        private void textControl1_KeyDown(object sender, KeyEventArgs e) {
            try {
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) {
                    TXTextControl.Table tt = null;
                    tt = GetCursorTable();
                    if (DetailTableEditable || tt == null || tt.ID < 1000){
                        this.mbIsModified = true;
                    }
                    else{
                        e.Handled = true;
                    }
                }
                else{
                    if (this.AllowUndo == false){
                        if (e.KeyCode == Keys.Z && e.Control)
                            e.Handled = true;
                        else if (e.KeyCode == Keys.Y && e.Control)
                            e.Handled = true;
                    }
                }
            }
            catch {
            }
        }


        /// <summary>
        /// Records the header or footer that just entered edit mode.
        /// </summary>
        private void textControl1_HeaderFooterActivated(object sender, HeaderFooterEventArgs e) {
            this.mActiveHeaderFooter = e.HeaderFooter;
        }


        /// <summary>
        /// Clears the record when editing returns to the main text.
        /// </summary>
        private void textControl1_HeaderFooterDeactivated(object sender, HeaderFooterEventArgs e) {
            this.mActiveHeaderFooter = null;
        }


        #region Windows-Code

        /// <summary>
        /// Designer layout: button bar and horizontal ruler docked at the top, status bar and info
        /// label at the bottom, vertical ruler on the left and the anchored editor in between. The
        /// bar heights here (29, 25, 22, 16) are the values the Has* setters use for their layout
        /// sums.
        /// </summary>
        private void InitializeComponent() {
            this.buttonBar1 = new TXTextControl.ButtonBar();
            this.horizontalRulerBar = new TXTextControl.RulerBar();
            this.textControl1 = new TXTextControl.TextControl();
            this.statusBar1 = new TXTextControl.StatusBar();
            this.lblInfo = new System.Windows.Forms.Label();
            this.verticalRulerBar = new TXTextControl.RulerBar();
            this.SuspendLayout();
            // 
            // buttonBar1
            // 
            this.buttonBar1.BackColor = System.Drawing.SystemColors.Control;
            this.buttonBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonBar1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonBar1.Location = new System.Drawing.Point(0, 0);
            this.buttonBar1.Name = "buttonBar1";
            this.buttonBar1.Size = new System.Drawing.Size(624, 29);
            this.buttonBar1.TabIndex = 0;
            this.buttonBar1.Text = "buttonBar1";
            // 
            // horizontalRulerBar
            // 
            this.horizontalRulerBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.horizontalRulerBar.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.horizontalRulerBar.Location = new System.Drawing.Point(0, 29);
            this.horizontalRulerBar.Name = "horizontalRulerBar";
            this.horizontalRulerBar.Size = new System.Drawing.Size(624, 25);
            this.horizontalRulerBar.TabIndex = 1;
            this.horizontalRulerBar.Text = "rulerBar1";
            // 
            // textControl1
            // 
            this.textControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textControl1.Font = new System.Drawing.Font("Arial", 10F);
            this.textControl1.FormattingPrinter = "Standard";
            this.textControl1.Location = new System.Drawing.Point(24, 53);
            this.textControl1.Name = "textControl1";
            this.textControl1.Size = new System.Drawing.Size(600, 165);
            this.textControl1.TabIndex = 0;
            this.textControl1.UserNames = null;
            // 
            // statusBar1
            // 
            this.statusBar1.BackColor = System.Drawing.SystemColors.Control;
            this.statusBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusBar1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.statusBar1.Location = new System.Drawing.Point(0, 234);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(624, 22);
            this.statusBar1.TabIndex = 3;
            // 
            // lblInfo
            // 
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblInfo.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblInfo.Location = new System.Drawing.Point(0, 218);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(624, 16);
            this.lblInfo.TabIndex = 4;
            // 
            // verticalRulerBar
            // 
            this.verticalRulerBar.Alignment = TXTextControl.RulerBarAlignment.Left;
            this.verticalRulerBar.Dock = System.Windows.Forms.DockStyle.Left;
            this.verticalRulerBar.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.verticalRulerBar.ForeColor = System.Drawing.SystemColors.ControlText;
            this.verticalRulerBar.Location = new System.Drawing.Point(0, 54);
            this.verticalRulerBar.Name = "verticalRulerBar";
            this.verticalRulerBar.Size = new System.Drawing.Size(25, 164);
            this.verticalRulerBar.TabIndex = 5;
            this.verticalRulerBar.Text = "rulerBar2";
            // 
            // PelriTra
            // 
            this.Controls.Add(this.verticalRulerBar);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.textControl1);
            this.Controls.Add(this.horizontalRulerBar);
            this.Controls.Add(this.buttonBar1);
            this.Name = "PelriTra";
            this.Size = new System.Drawing.Size(624, 256);
            this.ResumeLayout(false);

        }

        #endregion
    }

}
