/*
 * A DevExpress memo editor that stores a data field name, exposes its maximum length and modified
 * flag as its own members, and can fit its scroll bars to the content. When AutoScrollBar is on,
 * size changes, text changes and loss of focus each call CorrectScrollbars. That method measures
 * the text only while the editor has no focus, then queues the new scroll bar setting through
 * BeginInvoke. With WordWrap on, only the height is compared; without it, a measured text width is
 * compared as well.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using System.Data.SqlClient;

namespace ZallaFen
{
    public class SDMultiLineTextBox4Input : DevExpress.XtraEditors.MemoEdit
    {
        private int miTypeCode;
        private string msDataField = "";
        /// <summary>
        /// The IsModified getter returns only this field, so it reports the value last assigned
        /// through IsModified, not the base editor's own flag.
        /// </summary>
        private bool mbModified;
        /// <summary>
        /// Read by the size, text and focus handlers to decide whether CorrectScrollbars runs at
        /// all.
        /// </summary>
        private bool mbAutoScrollBar;
        private System.ComponentModel.IContainer components;

        //----------------------------------------------------------------------------
    
        public SDMultiLineTextBox4Input() {

            InitializeComponent();
    
            // CorrectScrollbars returns early while the editor has focus, so this handler triggers
            // the recalculation once focus leaves.
            this.LostFocus += new EventHandler(this.SDMultiLineTextBox_LostFocus);
        }
    
        public SDMultiLineTextBox4Input(System.ComponentModel.IContainer container) {

            // Registering with the container lets the container dispose this editor along with its
            // other components.
            container.Add(this);

            InitializeComponent();
    
            this.LostFocus += new EventHandler(this.SDMultiLineTextBox_LostFocus);
        }

        //----------------------------------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //----------------------------------------------------------------------------

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        //----------------------------------------------------------------------------

        [Description("get/set Referenziertes Datenbankfeld")]
        public string DataField {
            get { return this.msDataField; }
            set { msDataField = value; }
        }

        //----------------------------------------------------------------------------

        [Description("get/set Max. Anzahl Zeichen")]
        public new int MaxLength {
            // Declared with new, so the value is kept in Properties.MaxLength rather than in a
            // base member.
            set { this.Properties.MaxLength = value; }
            get { return this.Properties.MaxLength; }
        }

        //----------------------------------------------------------------------------

        public bool AutoScrollBar {
            get { return this.mbAutoScrollBar; }
            set {
                mbAutoScrollBar = value;
                // Turning the option on hides the scroll bars until the next correction. Turning
                // it off leaves the current ScrollBars setting unchanged.
                if (this.mbAutoScrollBar)
                this.Properties.ScrollBars = ScrollBars.None;
            }
        }

	    //----------------------------------------------------------------------------
	
	    new public bool IsModified {
		    get { 
			    return mbModified; 
		    }
		    set { 
			    mbModified = value; 
			    // Also passed to the base flag, so the base editor sees the same state.
			    base.IsModified = value;
		    }
	    }

        //----------------------------------------------------------------------------

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.mbAutoScrollBar) this.CorrectScrollbars();
        }

        //----------------------------------------------------------------------------

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (this.mbAutoScrollBar) this.CorrectScrollbars();
        }
    
        //----------------------------------------------------------------------------
    
        private void SDMultiLineTextBox_LostFocus(object sender, EventArgs e)
        {
            if (this.mbAutoScrollBar) this.CorrectScrollbars();
        }
    
        //---------------------------------------------------------------------------
    
        private void CorrectScrollbars()
        {
            // Any exception during measurement is swallowed, and the scroll bars keep their
            // previous setting.
            try
            {
                // Leaves the scroll bars alone while the user is editing, so they don't appear or
                // vanish as text is typed.
                if ((this.EditorContainsFocus) || (this.ContainsFocus)) return;

                // If the view info is not a MemoEditViewInfo, both branches skip measurement and
                // nothing is changed.
                MemoEditViewInfo viewInfo = ViewInfo as MemoEditViewInfo;

                if (this.Properties.WordWrap)
                {
                    // Mit Zeilenumbruch
                    GraphicsCache cache = new GraphicsCache(CreateGraphics());
                    if (viewInfo != null)
                    {
                        // Computes the height of the wrapped text at the width of the inner text
                        // area.
                        int height = (viewInfo as IHeightAdaptable).CalcHeight(cache, viewInfo.MaskBoxRect.Width);
                        ObjectInfoArgs args = new ObjectInfoArgs();
                        // The border painter turns this client-sized rectangle into outer bounds,
                        // so the comparison with Height includes the border.
                        args.Bounds = new Rectangle(0, 0, viewInfo.ClientRect.Width, height);
                        Rectangle rect = viewInfo.BorderPainter.CalcBoundsByClientRectangle(args);
                        cache.Dispose();
                        // The change is posted to run after the current event, not applied during
                        // it. For example, rect.Height 120 against Height 100 gives Vertical.
                        BeginInvoke((MethodInvoker)(() =>
                        {
                            ScrollBars scrollBars = rect.Height > Height ? ScrollBars.Vertical : ScrollBars.None;
                            if (this.Properties.ScrollBars != scrollBars) this.Properties.ScrollBars = scrollBars;
                        }));
                    }
                }
                else
                {
                    // Ohne Zeilenumbruch
                    Graphics graph = CreateGraphics();
                    GraphicsCache cache = new GraphicsCache(graph);
                    if (viewInfo != null)
                    {
                        int height = (viewInfo as IHeightAdaptable).CalcHeight(cache, viewInfo.MaskBoxRect.Width);
                        // Width 0 puts no width limit on the measurement, so lines stay unwrapped.
                        // Six pixels are added as a margin.
                        int width = (int)graph.MeasureString(this.Text, viewInfo.Appearance.Font, 0, viewInfo.Appearance.GetStringFormat()).Width + 6;

                        ObjectInfoArgs args = new ObjectInfoArgs(cache, new Rectangle(0, 0, width, height), ObjectState.Normal);
                        Rectangle rect = viewInfo.BorderPainter.CalcBoundsByClientRectangle(args);
                        cache.Dispose();
                        graph.Dispose();
                        BeginInvoke((MethodInvoker)(() =>
                        {
                            // Each axis is checked on its own. For example, bounds of 150x80 in a
                            // 120x100 control overflow only in width, which gives Horizontal.
                            ScrollBars scrollBars = rect.Height > Height ? (rect.Width > Width ? ScrollBars.Both : ScrollBars.Vertical) : (rect.Width > Width ? ScrollBars.Horizontal : ScrollBars.None);
                            if (this.Properties.ScrollBars != scrollBars) this.Properties.ScrollBars = scrollBars;
                        }));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //----------------------------------------------------------------------------

        public override bool Focused
        {
            get
            {
                // Also counts as focused when the inner editor holds focus while the control
                // itself does not.
                if ((base.Focused) || (base.EditorContainsFocus)) return true;
                else return false;
            }
        }
    }
}
