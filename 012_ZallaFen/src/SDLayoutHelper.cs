/*
 * Wires a DevExpress LayoutControl so its user-customized layout is kept in an XML file named by
 * control, form and user under a "Layout" folder of an application path. SetupLayoutControl stores
 * a LayoutHelperItem in the control's Tag, enables the customization options, hooks the context
 * menu and registers a custom customization form, then restores any saved file. The custom form
 * swaps in a buttons panel whose Save and Load buttons work on that same file. A context-menu
 * entry deletes the file and resets the layout. Every handler reads the Tag back and derives the
 * path through GetDefaultLayoutPath, so the Tag must hold a LayoutHelperItem.
 */
using DevExpress.Utils.Menu;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Customization;
using DevExpress.XtraLayout.Customization.Controls;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ZallaFen
{
    public class SDLayoutHelper
    {
        #region Constructor
        public SDLayoutHelper()
        {
        }
        #endregion

        #region Public Classes
        /// <summary>
        /// Carries the settings the handlers need through the control's Tag. An empty AppPath makes
        /// the save, load and delete actions skip the file entirely. ContextMenuImage may stay
        /// null.
        /// </summary>
        public class LayoutHelperItem
        {
            private string msAppPath = "";
            private string msUserId = "";
            private Image mMenuImage;

            public LayoutHelperItem()
            {
            }

            public LayoutHelperItem(string sAppPath, string sUserId)
            {
                msAppPath = sAppPath;
                msUserId = sUserId;
            }

            public LayoutHelperItem(string sAppPath, string sUserId, Image imgMenue)
            {
                msAppPath = sAppPath;
                msUserId = sUserId;
                mMenuImage = imgMenue;
            }

            public string AppPath
            {
                get
                {
                    return msAppPath;
                }
                set
                {
                    msAppPath = value;
                }
            }

            public string UserId
            {
                get
                {
                    return msUserId;
                }
                set
                {
                    msUserId = value;
                }
            }

            public Image ContextMenuImage
            {
                get
                {
                    return mMenuImage;
                }
                set
                {
                    mMenuImage = value;
                }
            }
        }

        /// <summary>
        /// Runs the base OnLoad first, because the stock buttons panel and its layout item exist
        /// only after the form has been built.
        /// </summary>
        internal class MyCustomizationForm : CustomizationForm
        {
            protected override void OnLoad(System.EventArgs e)
            {
                base.OnLoad(e);
                //Find ButtonsPanel's LayoutControlItem
                LayoutControlItem findItem = layoutControl1.GetItemByControl(buttonsPanel1);

                Control oldControl = findItem.Control;
                //create an instance of the new derivedd ButtonsPanel
                MyButtonsPanel newButtonsPanel = new MyButtonsPanel();
                // The control swap is bracketed by BeginInit and EndInit. Register is called on
                // the new panel only after it has been placed in the layout item.
                findItem.BeginInit();
                //replace ButtonsPanel control with a new one
                findItem.Control = newButtonsPanel;
                //detach oldButtonsPanel form the current form
                oldControl.Parent = null;
                findItem.EndInit();
                newButtonsPanel.Register();
                findItem.Update();
            }
        }

        /// <summary>
        /// Neither override calls the base handler, so these buttons act only on the per-user file
        /// named from the Tag.
        /// </summary>
        internal class MyButtonsPanel : ButtonsPanel
        {
            protected override void OnSaveLayoutButtonClick(object sender, System.EventArgs e)
            {
                // A null Tag makes the click do nothing. A non-null Tag that is not a
                // LayoutHelperItem throws InvalidCastException at the cast below.
                LayoutControl ctlX = (LayoutControl)OwnerControl;
                if (ctlX.Tag == null)
                {
                    return;
                }
                LayoutHelperItem oItem = (LayoutHelperItem)ctlX.Tag;

                if (!string.IsNullOrEmpty(oItem.AppPath))
                {
                    string sPath = SDLayoutHelper.GetDefaultLayoutPath(ctlX, oItem.AppPath, oItem.UserId);
                    // When a file already exists, the user is asked first: No cancels the save,
                    // Yes deletes the file and then saves. When no file exists, the layout is
                    // saved directly.
                    if (File.Exists(sPath))
                    {
                        if (SDLayoutHelper.DisplayDialog(ctlX.FindForm(), "Bestehendes Layout löschen ?", "SD-Win") == System.Windows.Forms.DialogResult.No)
                        {
                            return;
                        }
                        File.Delete(sPath);
                    }
                    SDLayoutHelper.SaveLayout(ctlX, sPath);
                }
            }

            /// <summary>
            /// Loads only when the per-user file exists; otherwise the click has no effect.
            /// </summary>
            protected override void OnLoadLayoutButtonClick(object sender, System.EventArgs e)
            {
                LayoutControl ctlX = (LayoutControl)OwnerControl;
                if (ctlX.Tag == null)
                {
                    return;
                }
                LayoutHelperItem oItem = (LayoutHelperItem)ctlX.Tag;

                if (!string.IsNullOrEmpty(oItem.AppPath))
                {
                    string sPath = SDLayoutHelper.GetDefaultLayoutPath(ctlX, oItem.AppPath, oItem.UserId);
                    if (File.Exists(sPath))
                    {
                        SDLayoutHelper.LoadLayout(ctlX, sPath);
                    }
                }
            }
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Setup Layoutcontrol to store and restore customized layout
        /// </summary>
        /// <param name="ctlX"></param>
        /// <param name="item"></param>
        public static void SetupLayoutControl(LayoutControl ctlX, LayoutHelperItem item)
        {
            // The Tag is set first, since the button and menu handlers read it to find the
            // application path and user.
            ctlX.Tag = item;
            ctlX.AllowCustomizationMenu = true;
            ctlX.OptionsCustomizationForm.EnableUndoManager = true;
            ctlX.OptionsCustomizationForm.ShowLayoutTreeView = true;
            ctlX.OptionsCustomizationForm.ShowLoadButton = true;
            ctlX.OptionsCustomizationForm.ShowPropertyGrid = false;
            ctlX.OptionsCustomizationForm.ShowRedoButton = true;
            ctlX.OptionsCustomizationForm.ShowSaveButton = true;
            ctlX.OptionsCustomizationForm.ShowUndoButton = true;
            // Calling this method twice on one control attaches the handler twice. The caption
            // check in ctlX_ShowContextMenu still keeps the menu entry single.
            ctlX.ShowContextMenu += new LayoutMenuEventHandler(ctlX_ShowContextMenu);
            ctlX.RegisterUserCustomizatonForm(typeof(MyCustomizationForm));
            // Builds the same path as GetDefaultLayoutPath. For example, an AppPath of "C:\App", a
            // control "layoutControl1", a form "frmMain" and a user "u1" give
            // C:\App\Layout\layoutControl1_frmMain_u1.xml, provided AddSlashToPath supplies the
            // separator. FindForm() must not be null here.
            string sPath = Routines.AddSlashToPath(item.AppPath, true) + @"Layout\" + ctlX.Name + "_" + ctlX.FindForm().Name + "_" + item.UserId + ".xml";
            if (File.Exists(sPath))
            {
                LoadLayout(ctlX, sPath);
            }
        }

        /// <summary>
        /// Asks a yes/no question; only DialogResult.No is checked by the callers.
        /// </summary>
        private static DialogResult DisplayDialog(IWin32Window frmX, string sText, string sCaption)
        {
            return SDMessageBox.Show(frmX, sText, sCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        public static void SaveLayout(LayoutControl ctlX, string sPath)
        {
            ctlX.SaveLayoutToXml(sPath);
        }

        public static void LoadLayout(LayoutControl ctlX, string sPath)
        {
            ctlX.RestoreLayoutFromXml(sPath);
        }

        /// <summary>
        /// Uses the same name order as SDXmlLayoutFile composes for a layout-control type: control,
        /// form, user.
        /// </summary>
        public static string GetDefaultLayoutPath(LayoutControl ctlX, string sAppPath, string sUserId)
        {
            return Routines.AddSlashToPath(sAppPath, true) + @"Layout\" + ctlX.Name + "_" + ctlX.FindForm().Name + "_" + sUserId + ".xml";
        }

        public static void ResetLayout(LayoutControl ctlX)
        {
            ctlX.SetDefaultLayout();
            ctlX.RestoreDefaultLayout();
        }

        /// <summary>
        /// The menu is checked for an entry with this caption before one is added, so showing the
        /// menu again does not duplicate the entry. The new item's Tag holds the LayoutControl so
        /// the click handler can find it.
        /// </summary>
        private static void ctlX_ShowContextMenu(object sender, LayoutMenuEventArgs e)
        {
            bool bItemExists = false;
            for (int i = 0; i < e.Menu.Items.Count; i++)
            {
                if (e.Menu.Items[i].Caption == "Layout löschen")
                {
                    bItemExists = true;
                    break;
                }
            }
            if (!bItemExists)
            {
                LayoutControl ctlX = (LayoutControl)sender;
                LayoutHelperItem oItem = null;
                if (ctlX.Tag != null)
                {
                    oItem = (LayoutHelperItem)ctlX.Tag;
                }
                // The add is wrapped in BeginUpdate and EndUpdate.
                e.Menu.Items.BeginUpdate();
                DXMenuItem tsiClearLayout = new DXMenuItem("Layout löschen");
                tsiClearLayout.Tag = sender;
                if (oItem != null)
                {
                    tsiClearLayout.Image = oItem.ContextMenuImage;
                }
                tsiClearLayout.Click += new EventHandler(tsiXEntry_Click);
                e.Menu.Items.Add(tsiClearLayout);
                e.Menu.Items.EndUpdate();
            }
        }

        /// <summary>
        /// The sender is cast with "as" and dereferenced right away, so the handler expects a
        /// DXMenuItem. A LayoutControl with a null Tag returns before anything is reset.
        /// </summary>
        private static void tsiXEntry_Click(object sender, EventArgs e)
        {
            DXMenuItem miX = sender as DXMenuItem;

            if (miX.Tag != null)
            {
                LayoutControl ctlX = (LayoutControl)(miX.Tag);
                if (ctlX.Tag == null)
                {
                    return;
                }
                LayoutHelperItem oItem = (LayoutHelperItem)ctlX.Tag;
                if (!string.IsNullOrEmpty(oItem.AppPath))
                {
                    string sPath = GetDefaultLayoutPath(ctlX, oItem.AppPath, oItem.UserId);
                    // Answering No returns before the reset. With an empty AppPath or no saved
                    // file, no question is asked and the layout is reset straight away.
                    if (File.Exists(sPath))
                    {
                        if (DisplayDialog(ctlX.FindForm(), "Bestehendes Layout löschen ?", "SD-Win") == System.Windows.Forms.DialogResult.No)
                        {
                            return;
                        }
                        File.Delete(sPath);
                    }
                }
                ResetLayout(ctlX);
            }
        }
        #endregion
    }
}
