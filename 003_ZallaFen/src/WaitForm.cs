using System;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices; //for DLLImport statement
using System.Windows;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Skins.XtraForm;
using DevExpress.LookAndFeel;
using DevExpress.UserSkins;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace ZallaFen
{
    /// <summary>
    /// This portion of the form is for the public items: constructors
    /// and exposed methods. 
    /// </summary>
    /// 

    /* Beispiele für Bittebewarten-Dialog:
     * 
     * Skinnamen kann auch leer gelassen werden. Dann wird der aktuelle Skin gewählt          
            WaitForm.ShowWaitForm("", "Bitte warten", "Die Daten werden verarbeitet");
         oder
         
            WaitForm.ShowWaitForm("Bitte warten", "Die Daten werden verarbeitet");
     */

    public partial class WaitForm : XtraForm
    {
        #region PRIVATE VARIABLES
        /// <summary>
        /// One wait form per process: these statics are shared by every call, and both the caller's
        /// thread and the form's own thread read and write them.
        /// </summary>
        private static WaitForm ms_frmWait = null;
        private static Thread ms_oThread = null;
        /// <summary>
        /// Static, so a skin set here, or by the public constructors, also applies to every wait
        /// form created later. Empty means keep the current skin.
        /// </summary>
        private static string ms_LookAndFeel = "";

        //this is the constant for how often the progress 
        //panel should be updated - once every 50 milliseconds
        private const int TIMER_INTERVAL = 50;

        //this is the flag to close the form.
        //this is the only way the form can be closed,
        //otherwise the user can't close it using alt+f4
        private bool mbCloseForm = false;

        //this is the private variable for the top 
        //most window.  since infinite progress bar
        //css command center can take a while to 
        //start up, we can't just use this.TopMost = true;
        private bool mbTopMost = false;

        //this is the current status text
        private string mStatusText = "";

        //this is the form title
        private string mFormCaption = "Bitte warten ...";

        //this is the status font height
        private float mStatusFontHeight = 12;

        //this is the pointer to the owner window
        private IntPtr mOwner = IntPtr.Zero;

        //set once the font from GlobalSettings has been applied to the status label
        private bool mbDefaultFontApplied = false;

        /// <summary>
        /// Passed as the argument to mStringAction when the form loads.
        /// </summary>
        private string msSql = "";

        /// <summary>
        /// Set only by the public constructors, which run the action on a pool thread from OnLoad
        /// and close the form once it finishes. Those constructors do not start UpdateTimer, so the
        /// status text given there is applied by Load only.
        /// </summary>
        private Action<string> mStringAction = null;
        private Action mDefaultAction = null;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Private constructor - the form is created by the static methods
        /// </summary>
        private WaitForm()
        {
            // Only the static Show methods use this constructor. The timer started here copies the
            // values written by the static setters onto the controls every TIMER_INTERVAL ms, on
            // the form's own thread.
            InitializeComponent();
            UpdateTimer.Interval = TIMER_INTERVAL;
            UpdateTimer.Start();
        }
        #endregion

        #region PRIVATE PROPERTIES
        /// <summary>
        /// Sets the status text font height
        /// </summary>
        private float StatusTextFontHeight
        {
            // The private setters below touch controls directly, so they must run on the thread
            // that owns the form.
            set
            {
                mStatusFontHeight = value;
                Font newFont = GetFont(mStatusFontHeight);
                lblStatusText.Font = newFont;
            }
        }

        /// <summary>
        /// Sets the status text
        /// </summary>
        private string StatusText
        {
            set
            {
                mStatusText = value;
                lblStatusText.Text = mStatusText;
                lblStatusText.Refresh();
            }
        }

        /// <summary>
        /// Sets the form caption
        /// </summary>
        private string FormCaption
        {
            set
            {
                mFormCaption = value;
                this.Text = mFormCaption;
                this.Refresh();
            }
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Initialize the form by setting the font, the look and feel,
        /// the status text and the caption
        /// </summary>
        private void InitValues()
        {
            // W I N F O R M S
            // this will use the font from GlobalSettings to set fonts
            if (!mbDefaultFontApplied)
            {
                lblStatusText.Font = FontHelper.GetFontFromFont(lblStatusText.Font, GlobalSettings.WinFormsDefaultFontName);
                mbDefaultFontApplied = true;
            }

            // Look'n'Feel (aus dem Übergabeparameter)
            AssignLookAndFeel(this, ms_LookAndFeel);

            //adjust the status text font only if we need to
            if (lblStatusText.Font.SizeInPoints != mStatusFontHeight)
            {
                Font newFont = GetFont(mStatusFontHeight);
                lblStatusText.Font = newFont;
            }

            //update the display text
            lblStatusText.Text = mStatusText;
            lblStatusText.Refresh();
            this.Text = mFormCaption;

            //refresh the form
            this.Refresh();
            // InitValues runs on every timer tick; pumping messages here lets the refreshed label
            // and caption paint before the tick returns.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Called on every tick, so it changes nothing when the name is empty or already active.
        /// </summary>
        private static void AssignLookAndFeel(XtraForm frmX, string lookAndFeel)
        {
            if (!string.IsNullOrEmpty(lookAndFeel) && (lookAndFeel != frmX.LookAndFeel.ActiveSkinName))
            {
                // Office 2003 is applied as a look-and-feel style rather than as a skin name.
                if (lookAndFeel == "Office 2003")
                {
                    frmX.LookAndFeel.SetOffice2003Style();
                    frmX.LookAndFeel.Style = LookAndFeelStyle.Office2003;
                }
                else
                {
                    // UseDefaultLookAndFeel must be off, otherwise the form follows the
                    // application default and SkinName has no effect.
                    frmX.LookAndFeel.UseDefaultLookAndFeel = false;
                    frmX.LookAndFeel.Style = LookAndFeelStyle.Skin;
                    frmX.LookAndFeel.SkinName = lookAndFeel;
                }
            }
        }

        /// <summary>
        /// Create a new font based on the given float font height
        /// </summary>
        /// <param name="fFontHeight">float: Font height</param>
        /// <returns>System.Drawing.Font: New font</returns>
        private Font GetFont(float fFontHeight)
        {
            //declare original & new font
            Font originalFont = lblStatusText.Font;
            // Family and style come from the label's current font; only the size changes, in
            // points.
            Font newFont = new Font(originalFont.FontFamily, fFontHeight, originalFont.Style);

            //return new font
            return newFont;
        }

        /// <summary>
        /// This is a private worker method
        /// </summary>
        private static void ShowForm()
        {
            // Runs on the dedicated STA thread. Skins are registered first so ms_LookAndFeel can
            // name an Office, bonus or ZenlaVikSkins skin. Application.Run keeps a message loop on
            // this thread until the form closes, and then the thread ends. Exceptions are
            // swallowed.
            try
            {
                DevExpress.Skins.SkinManager.EnableFormSkins();
                DevExpress.UserSkins.OfficeSkins.Register();
                DevExpress.UserSkins.BonusSkins.Register();
                DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(ZenlaVikSkins).Assembly);

                ms_frmWait = new WaitForm();
                if (ms_frmWait != null)
                {
                    AssignLookAndFeel(ms_frmWait, ms_LookAndFeel);
                    Application.Run(ms_frmWait);
                }
            }
            catch (Exception)
            {
                ms_frmWait = null;
            }
        }

        /// <summary>
        /// This is a private worker method
        /// </summary>
        private static void ShowFormInThread()
        {
            // Returns once the form exists and has a handle, so the static setters called next
            // find a non-null ms_frmWait, or once the form's thread has ended without one. A
            // second call while a form is open leaves that form unchanged.
            try
            {
                //abort if form is already displayed - could be multiple calls
                if (ms_frmWait != null)
                {
                    return;
                }

                //spin up a new thread
                ms_oThread = new Thread(new ThreadStart(ShowForm));
                // Background, so an open wait form never keeps the process alive. STA must be set
                // before Start for Windows Forms.
                ms_oThread.IsBackground = true;
                ms_oThread.SetApartmentState(ApartmentState.STA);
                ms_oThread.Start();

                //wait until the form propagates and creates a valid 
                //instance - TIMER_INTERVAL is the sleep time
                while (((ms_frmWait == null) || (!ms_frmWait.IsHandleCreated)) && ms_oThread.IsAlive)
                {
                    System.Threading.Thread.Sleep(TIMER_INTERVAL);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// This is an overriden XtraForm method
        /// </summary>
        protected override FormPainter CreateFormBorderPainter()
        {
            // Routes caption painting through XtraFormPainter so the title uses
            // GlobalSettings.WinFormsDefaultFontName.
            return new XtraFormPainter(this, LookAndFeel, GlobalSettings.WinFormsDefaultFontName);
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Use this method to show a wait form with no title and using the 
        /// default skin.
        /// </summary>
        public static void ShowWaitForm(IntPtr owner)
        {
            // ShowFormInThread must come first: every setter returns without effect while
            // ms_frmWait is null.
            ShowFormInThread();
            SetLookAndFeel(DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName);
            SetOwner(owner);
        }

        /// <summary>
        /// Use this method to show a wait form with the given skin and owner window.
        /// Highly recommended to use this method as it will
        /// guarantee that you will be able to close the wait form - i've seen in a few
        /// instances where the wait form would not close because the customer used the 
        /// method without already having a valid form instance.  calling it this way will
        /// guarantee that a new instance of the form is opened up.  i've also seen where 
        /// the caption and status text will not update properly if you have control 
        /// over your message loop (for example, reading a data file).  guaranteeing a 
        /// new process thread and running it in the wait form's application thread allows
        /// this to update properly.
        /// </summary>
        public static void ShowWaitForm(string skinName, IntPtr owner)
        {
            ShowFormInThread();
            // The form already applied the previous ms_LookAndFeel when it was created. This name
            // takes effect on the next timer tick and stays for later forms.
            SetLookAndFeel(skinName);
            SetOwner(owner);
        }

        /// <summary>
        /// Use this method to show a wait form with the default skin and a optional caption (text
        /// to the icon), and status text.  Highly recommended to use this method as it will
        /// guarantee that you will be able to close the wait form - i've seen in a few
        /// instances where the wait form would not close because the customer used the 
        /// method without already having a valid form instance.  calling it this way will
        /// guarantee that a new instance of the form is opened up.  i've also seen where 
        /// the caption and status text will not update properly if you have control 
        /// over your message loop (for example, reading a data file).  guaranteeing a 
        /// new process thread and running it in the wait form's application thread allows
        /// this to update properly.
        /// </summary>
        /// <param name="caption" /> - Optional caption (text to the icon)
        /// <param name="statusText" /> - Optional status text
        public static void ShowWaitForm(string caption, string statusText)
        {
            ShowFormInThread();
            SetLookAndFeel(DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName);
            SetStatus(statusText);
            SetCaption(caption);
        }

        /// <summary>
        /// This way allows you to set the skin, the icon caption text, and 
        /// the status text.  
        /// The windows form style will only be updated whenever this form
        /// is re-created - any settings set here will apply to all future
        /// instances of the form.  So set it once and forget it.
        /// </summary>
        /// <param name="skinName" />: examples are "Web Safe Black", "Web Default", "Money Twins", "Basic Dark", "Business Blue", "Pearl Aqua",  "Metro Dark", "Business Dark", "Sharp", "Valentine",  "Valentine Dark",   "Valentine Gray", "Alien Dark", "Alien Gray",  "Black White", "Blue & White", "Blue Neon", "Green & White", "Orange & White", "Purple & White",  "Metro", "Metro Calls", "Metro Green",  "Metro Green Dark", "Metro Mail",  "Metro Orange", "Metro Purple", "Metro Red", "Wave Dark", "Wave Red",  "Wave Yellow", "Amaranth", "Apricot", "Apricot 2", "Arctic Fox", "Aria", "Autumn", "Bittersweet Vegas", "Black", "Black Autumn",  "Ruby", "Blue", "Blue Dawn", "Blue Meme", "Blue Sky", "Caramel", "Chocolate", "Chocolate Diod", "Chocolate Red", "Crispy Bacon", "Dark Side",  "Dark Side Blue", "Dark Side Lime", "Dark Side Red", "Darkroom",  "Darkroom Blue", "Darkroom Lime", "Darkroom Vista", "DarkRoom Lime", "Darkroom Vista", "Dimmer Switch", "Dust", "Dust Blue", "Dust Blue 2", "Dust Red", "Dust Yellow", "Earth", "Earth Fire", "Earth Fire 2",
        /// "Echo Dark", "Fertile Greens", "Firestarter",  "Firestarter 2", "Firestarter 3", "Firestarter 4", "Glass Oceans", "Green Green", "Hawaiian", "Inner Sanctum", "Island", "Japan Rockmelon", "Java", "Lilac", "Metran Blue", "Metran Blue 2",  "Metran Green", "Metran Green 2",  "Metran Red", "Metran Red 2", "Metran Yellow", "Metran Yellow 2", "Mirc Black",  "Mirc Blue", "Mirc Dark", "Mirc Green",  "Mirc Red", "Mixed", "Mixed 2", "Mixed 3", "Mixed Green",  "Monochrome Lime", "Monochrome Lime 2", "Monochrome Red", "Monochrome Red 2", "Monochrome Teal", "Monochrome Teal 2", "Monochrome Yellow", "Monochrome Yellow 2", "Ocean", "Ocean Rain",  "Ozzy Apple", "Ozzy Three", "Ozzy Two", "Princess Pink", "Princess Pink 2", "Pumpkin",  "Re-Alien", "Royalties", "Royalties 2", "Royalties 3", "Royalties 4", "Royalties 5",  "Royalties Black", "Royalties Blue", "Royalties Green", 
        /// "Royalties Magenta", "Royalties Orange", "Royalties Pink", "Royalties Red", "Royalties Yellow", "Sahara",  "Sahara 2", "Sharky", "Sharky 2", "Sharky 3", "Sharky 4", "Shokolade",  "Shokolade 2", "Shokolade 3", "Space Dust", "Space Dust 2", "Space Dust 3", "Space Dust 4", "Steel Spike", "Stone", "Storm", "Tide",  "Turkish", "Vista Blue", "Vista Red",  "Vista Yellow", "Void", "Wild Cherry",  "Youtube", "Money Twins", "Springtime", "Summertime", "Wintertime", "Autumntime",  "Office 2007 Blue", "Office 2007 Black",  "Office 2007 Silver", "Office 2007 Green", "Office 2007 Pink", "Office 2007 Pink 2", etc
        /// 
        /// <param name="statusText" />: This is the initial status text
        /// <param name="caption" />: This is the initial title caption
        public static void ShowWaitForm(string skinName, string caption, string statusText)
        {
            ShowFormInThread();
            SetLookAndFeel(skinName);
            SetStatus(statusText);
            SetCaption(caption);
        }

        /// <summary>
        /// This way allows you to set the skin, the icon caption text, 
        /// the status text and the owner window.  
        /// The windows form style will only be updated whenever this form
        /// is re-created - any settings set here will apply to all future
        /// instances of the form.  So set it once and forget it.
        /// </summary>
        /// <param name="skinName" />: examples are "Web Safe Black", "Web Default", "Money Twins", "Basic Dark", "Business Blue", "Pearl Aqua",  "Metro Dark", "Business Dark", "Sharp", "Valentine",  "Valentine Dark",   "Valentine Gray", "Alien Dark", "Alien Gray",  "Black White", "Blue & White", "Blue Neon", "Green & White", "Orange & White", "Purple & White",  "Metro", "Metro Calls", "Metro Green",  "Metro Green Dark", "Metro Mail",  "Metro Orange", "Metro Purple", "Metro Red", "Wave Dark", "Wave Red",  "Wave Yellow", "Amaranth", "Apricot", "Apricot 2", "Arctic Fox", "Aria", "Autumn", "Bittersweet Vegas", "Black", "Black Autumn",  "Ruby", "Blue", "Blue Dawn", "Blue Meme", "Blue Sky", "Caramel", "Chocolate", "Chocolate Diod", "Chocolate Red", "Crispy Bacon", "Dark Side",  "Dark Side Blue", "Dark Side Lime", "Dark Side Red", "Darkroom",  "Darkroom Blue", "Darkroom Lime", "Darkroom Vista", "DarkRoom Lime", "Darkroom Vista", "Dimmer Switch", "Dust", "Dust Blue", "Dust Blue 2", "Dust Red", "Dust Yellow", "Earth", "Earth Fire", "Earth Fire 2",
        /// "Echo Dark", "Fertile Greens", "Firestarter",  "Firestarter 2", "Firestarter 3", "Firestarter 4", "Glass Oceans", "Green Green", "Hawaiian", "Inner Sanctum", "Island", "Japan Rockmelon", "Java", "Lilac", "Metran Blue", "Metran Blue 2",  "Metran Green", "Metran Green 2",  "Metran Red", "Metran Red 2", "Metran Yellow", "Metran Yellow 2", "Mirc Black",  "Mirc Blue", "Mirc Dark", "Mirc Green",  "Mirc Red", "Mixed", "Mixed 2", "Mixed 3", "Mixed Green",  "Monochrome Lime", "Monochrome Lime 2", "Monochrome Red", "Monochrome Red 2", "Monochrome Teal", "Monochrome Teal 2", "Monochrome Yellow", "Monochrome Yellow 2", "Ocean", "Ocean Rain",  "Ozzy Apple", "Ozzy Three", "Ozzy Two", "Princess Pink", "Princess Pink 2", "Pumpkin",  "Re-Alien", "Royalties", "Royalties 2", "Royalties 3", "Royalties 4", "Royalties 5",  "Royalties Black", "Royalties Blue", "Royalties Green", "Royalties Magenta", "Royalties Orange", "Royalties Pink", "Royalties Red", "Royalties Yellow", "Sahara",  "Sahara 2", "Sharky", "Sharky 2", "Sharky 3", "Sharky 4", "Shokolade",  "Shokolade 2", "Shokolade 3", "Space Dust", "Space Dust 2", "Space Dust 3", "Space Dust 4", "Steel Spike", "Stone", "Storm", "Tide",  "Turkish", "Vista Blue", "Vista Red",  "Vista Yellow", "Void", "Wild Cherry",  "Youtube", "Money Twins", "Office 2003", "Springtime", "Summertime", "Wintertime", "Autumntime",  "Office 2007 Blue", "Office 2007 Black",  "Office 2007 Silver", "Office 2007 Green", "Office 2007 Pink", "Office 2007 Pink 2", etc
        /// 
        /// <param name="statusText" />: This is the initial status text
        /// <param name="caption" />: This is the initial title caption
        /// <param name="owner" />: This forces the form to be owned by the input window handle allowing the title bar text to follow the parent form, and it always stays on top of its parent window.
        public static void ShowWaitForm(string skinName, string caption, string statusText, IntPtr owner)
        {
            ShowFormInThread();
            SetLookAndFeel(skinName);
            SetStatus(statusText);
            SetCaption(caption);
            SetOwner(owner);
        }

        /// <summary>
        /// Use this method to close the wait form
        /// </summary>
        public static void CloseForm()
        {
            // Does not close the window directly. It only sets the flag, and the form's timer
            // closes it on its own thread within about TIMER_INTERVAL ms.
            if (ms_frmWait == null)
            {
                return;
            }

            //setting this to true will allow the form to close
            ms_frmWait.mbCloseForm = true;

            try
            {
                // The statics are cleared at once, so a new ShowWaitForm can start another form
                // while the old one is still closing.
                ms_oThread = null;
                ms_frmWait = null;
            }
            catch
            { }
        }

        /// <summary>
        /// Use this method to set the status text
        /// </summary>
        /// <param name="newStatus" />
        public static void SetStatus(string newStatus)
        {
            if (ms_frmWait == null)
            {
                return;
            }
            // The setters only store values; the next tick copies them to the controls, so the
            // caller's thread never touches them. With no form open the value is discarded.
            ms_frmWait.mStatusText = newStatus;
        }

        /// <summary>
        /// Use this method to set the owner window handle
        /// </summary>
        /// <param name="newOwner" />
        public static void SetOwner(IntPtr newOwner)
        {
            if (ms_frmWait == null)
            {
                return;
            }
            // In the shown code this handle is used only after closing, to give focus back to that
            // window.
            ms_frmWait.mOwner = newOwner;
        }

        /// <summary>
        /// Use this method to set the project caption
        /// </summary>
        /// <param name="caption" />
        public static void SetCaption(string caption)
        {
            if (ms_frmWait == null)
            {
                return;
            }
            ms_frmWait.mFormCaption = caption;
        }

        /// <summary>
        /// Use this method to set the look and feel of a displayed wait form.
        /// the default look and feel is 'Money Twins'
        /// </summary>
        /// <param name="skinName" />
        public static void SetLookAndFeel(string skinName)
        {
            if (ms_frmWait == null)
            {
                return;
            }
            // Stored statically, so it also applies to wait forms created later, but only if a
            // form exists at the time of the call.
            ms_LookAndFeel = skinName;
        }

        /// <summary>
        /// Use this method to set the status font height
        /// </summary>
        /// <param name="height" />
        public static void SetStatusFontHeight(float height)
        {
            if (ms_frmWait == null)
            {
                return;
            }
            // Used as a point size when the next tick rebuilds the label font.
            ms_frmWait.mStatusFontHeight = height;
        }

        /// <summary>
        /// Use this method to return this fom from other forms not calling this static class
        /// </summary>
        public static WaitForm GetWaitForm()
        {
            // May be null. The instance lives on another thread, so its controls must be reached
            // through Invoke.
            return WaitForm.ms_frmWait;
        }
        #endregion

        #region EVENTS
        private void frmWait_Load(object sender, EventArgs e)
        {
            // Applies the stored values once before the form is first shown; the timer repeats
            // this on every tick.
            InitValues();
        }

        private void frmWait_Shown(object sender, EventArgs e)
        {
            // Lets the first paint finish right after the form appears.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Stop the update timer
        /// </summary>
        private void StopTimer()
        {
            if (UpdateTimer != null)
                UpdateTimer.Stop();
        }

        /// <summary>
        /// Event when timer ticks - update form & check whether we need to close
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            //if it's set, then close this form
            if (mbCloseForm == true)
            {
                //we turn off topmost to keep the user from closing any pending windows
                //if the form has already closed
                this.TopMost = false;

                // Stopped before Close so no further tick runs InitValues on a closing form.
                // Closing also ends Application.Run and with it the form's thread.
                StopTimer();

                //close this form
                Close();

                //if an owner was passed in, we need to force the wait
                //folder to activate.  for some reason, the owner window
                //comes back but doesn't automatically keep focus...
                //the below code will force the focus to return to the
                //owner window.
                if (mOwner != IntPtr.Zero)
                {
                    // mOwner stays zero unless SetOwner was called.
                    RoutinesWin32.Window owner = new RoutinesWin32.Window(mOwner);
                    owner.Activate();
                }
            }
            else
            {
                //otherwise, just reinitialize values
                this.InitValues();
            }
        }
        #endregion
    }
}
