/*
 * Static helpers that drive WinForms and DevExpress screens. They walk control trees to set fonts,
 * images, currency labels and edit modes, and move values between bound controls and a ParamString
 * or DataRow. They also search and fill lists, activate open forms, and save, restore and scale
 * window geometry. The walkers recurse while IsContainerControl reports a container, then act on
 * each leaf by switching on GetType().Name, so only the exact type names listed are handled. Bound
 * editors are matched to data by their DataField, and the Display methods clear modified flags
 * after loading so IsModified reports only later edits. SetIniFormValues writes the per-user
 * position key that RestoreFormMeasures reads back.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using System.Threading;

using System.Drawing;
using System.Runtime.InteropServices;

using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraTab;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Mask;

using SDImages;

using static ZallaFen.RoutinesWin32;

namespace ZallaFen
{
    /// <summary>
    /// Sammlung von Methoden um Operationen am Bildschirm durchzuführen wie z.B. füllen von Kombinationsfeldern
    /// </summary>
    public partial class ScreenHandler
    {
        #region External Declares

        /// <summary>
        /// Win32 edit-control message that sets the hint text shown while the field is empty;
        /// SetPlaceHolder sends it with wParam 0 and the hint string as lParam.
        /// </summary>
        private const int EM_SETCUEBANNER = 0x1501;
        /// <summary>
        /// Declared with a string lParam marshalled as a wide UTF-16 pointer, because the
        /// cue-banner message expects a Unicode string.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private extern static int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);

        #endregion

        #region Combi Box 

        /// <summary>
        /// Methode: liefert Inhalt am SDComboBox
        /// </summary>
        /// <param name="cmbX">zu durchsuchender SDComboBox</param>
        /// <returns>value am Datensatz</returns>
        public static string AcceptFromComboBox(Controls.IO.SDComboBox cmbX)
        {
            // A selected entry is preferred: its bound SelectedValue first, then the text of the
            // item at that index for unbound item lists. With no selection the EditValue is used,
            // and an empty string stands for no value at all.
            if (cmbX.SelectedIndex >= 0)
            {
                if (cmbX.SelectedValue != null)
                {
                    return cmbX.SelectedValue.ToString();
                }
                else
                {
                    // Reached when the selected entry has no SelectedValue, as with items added
                    // straight to Properties.Items; the item's ToString then supplies the result.
                    if (cmbX.Properties.Items.Count > 0)
                    {
                        return cmbX.Properties.Items[cmbX.SelectedIndex].ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            else
            {
                // No index is selected, so free text typed into the editor, or a value put
                // directly into EditValue, is what the field holds.
                if (cmbX.EditValue != null)
                {
                    return cmbX.EditValue.ToString();
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Methode: SDComboBox suchen
        /// Sucht bei einem SDComboBox ein auf Clients bezogenem Value und markiert dies
        /// </summary>
        /// <param name="cmbX">SDComboBox in dem gesucht wird</param>
        /// <param name="val">Wert nach dem gesucht wird</param>
        public static void ComboLocate(Controls.IO.SDComboBox cmbX, object val)
        {
            // Selects the entry whose value matches val, or leaves the box with no selection
            // (index -1) when none matches; any exception during the search is swallowed.
            try
            {
                // Clearing the selection first means a failed search does not leave the previously
                // selected entry in place.
                cmbX.SelectedIndex = -1;
                for (int i = 0; i < cmbX.Properties.Items.Count; i++)
                {
                    // The item type is tested by name. SDComboBoxItem entries are compared without
                    // touching the selection, while any other kind of item needs the probing
                    // branch below.
                    if (cmbX.Properties.Items[i].GetType().Name == "SDComboBoxItem")
                    {
                        Controls.SDComboBoxItem itm = (Controls.SDComboBoxItem)cmbX.Properties.Items[i];
                        // Both sides are compared as strings, so val 5 matches an item whose Value
                        // is the integer 5 or the string "5". The item's Field string is accepted
                        // as a match as well, so callers can locate by either.
                        if (val.ToString() == itm.Value.ToString() || val.ToString() == itm.Field)
                        {
                            cmbX.SelectedIndex = i;
                            return;
                        }
                    }
                    else
                    {
                        // For other items the index is set before SelectedValue is read, so each
                        // candidate becomes the current selection while the loop runs; the loop
                        // stops at the first match.
                        cmbX.SelectedIndex = i;
                        if (cmbX.SelectedValue.ToString() == DataHandler.CString(val)) return;
                    }
                }
                // No item matched, so the last probed index is dropped again and the box ends with
                // no selection.
                cmbX.SelectedIndex = -1;
            }
            catch
            {
                // ignored
            }
        }
        #endregion


        #region Form

        /// <summary>
        /// Recurses through containers and, for every SDCombiBox found, sets each column caption
        /// from the resource dictionary, keyed by the column's field name. Each recursive call has
        /// its own catch, so a failure only skips that control.
        /// </summary>
        public static void TranslateSDCombiBox(Control ctlX, System.Resources.ResourceManager Dictionary)
        {
            try
            {
                if (IsContainerControl(ctlX))
                {
                    foreach (Control oCtlX in ctlX.Controls)
                    {
                        TranslateSDCombiBox(oCtlX, Dictionary);
                    }
                }
                else
                {
                    switch (ctlX.GetType().Name)
                    {
                        case "SDCombiBox":
                            Controls.IO.SDCombiBox cmbX = (Controls.IO.SDCombiBox)ctlX;
                            for (int i = 0; i < cmbX.Columns.Count; i++)
                            {
                                string fldname = cmbX.Columns[i].FieldName;
                                string transl = "";
                                // Only the exact spelling Zip is upper-cased here, since the
                                // comparison is case-sensitive. Together with the checks below,
                                // these keys are looked up as ZIP, CELLPHONE, TRUE and FALSE.
                                if (string.Compare(fldname, "Zip", false) == 0) 
                                    fldname = fldname.ToUpper();
                                if (fldname == "Cellphone" || fldname == "CellPhone") 
                                    fldname = fldname.ToUpper();
                                if (fldname == "true" || fldname == "True") 
                                    fldname = fldname.ToUpper();
                                if (fldname == "false" || fldname == "False") 
                                    fldname = fldname.ToUpper();

                                // With no dictionary, or when GetString finds no entry and returns
                                // null, the caption falls back to the field name as adjusted
                                // above. A missing ZIP entry therefore shows ZIP, not Zip.
                                if (Dictionary != null) transl = Dictionary.GetString(fldname);

                                if (string.IsNullOrEmpty(transl)) transl = fldname;
                                cmbX.Columns[i].Caption = transl;
                            }
                            break;
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        public static void AddReleaseToFormText(Form frmX)
        {
            try
            {
                System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                frmX.Text = frmX.Text + " " + version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// setzt Position aufgrund Übergabeform
        /// </summary>
        /// <param name="frmBack">Rückform, für Positionsmaße</param>
        /// <param name="frmFront">Formular, welches platziert wird</param>
        public static void AdjustToForm(Form frmBack, Form frmFront)
        {
            try
            {
                // A manual start position is required, otherwise the Left and Top set here would
                // be replaced when the form is shown.
                frmFront.StartPosition = FormStartPosition.Manual;
                frmFront.Left = frmBack.Left;
                // The form is placed 40 pixels below the back form. Its height is the back form's
                // height minus these 40 pixels.
                frmFront.Top = frmBack.Top + 40;

                // Worked example: a back form at Top 100 with Height 600 gives a front form at Top
                // 140 with Height 560, so both bottom edges sit at 700.
                frmFront.Height = frmBack.Height - 40;
                frmFront.Width = frmBack.Width;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Methode: prüft ob Formular bereits offen
        /// </summary>
        /// <param name="frmX">Formular</param>
        /// <returns>gibt true wenn gefunden</returns>
        public static bool IsFormOpen(DevExpress.XtraEditors.XtraForm frmX)
        {
            // Matches on both Name and Tag, each converted with DataHandler.CString. Two instances
            // of one form class that differ only in Tag count as different forms, and the passed
            // form itself matches once it is shown.
            bool nRet = false;

            try
            {
                foreach (Form oForm in Application.OpenForms)
                {
                    if (oForm.Name == frmX.Name && DataHandler.CString(oForm.Tag) == DataHandler.CString(frmX.Tag))
                    {
                        nRet = true;
                        break;	// Form gefunden
                    }
                }
            }
            catch
            {
                // ignored
            }

            return nRet;
        }

        /// <summary>
        /// Methode: prüft ob Formular bereits offen
        /// </summary>
        /// <param name="sFormName">Name des zu suchenden Formulares</param>
        /// <param name="sFormTag">Tag des zu suchenden Formular</param>
        /// <returns>gibt true wenn gefunden</returns>
        public static bool IsFormOpen(string sFormName, string sFormTag = "")
        {
            // An empty or null sFormTag matches by name alone, whatever Tag the open form has. A
            // non-empty one must equal the open form's Tag as text.
            bool nRet = false;

            try
            {
                foreach (Form oForm in Application.OpenForms)
                {
                    if (string.IsNullOrEmpty(sFormTag))
                    {
                        if (oForm.Name == sFormName)
                        {
                            nRet = true;
                            break;	// Form gefunden
                        }
                    }
                    else
                    {
                        if (oForm.Name == sFormName && DataHandler.CString(oForm.Tag) == sFormTag)
                        {
                            nRet = true;
                            break;	// Form gefunden
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }

            return nRet;
        }

        /// <summary>
        /// Holt offenes Formular
        /// </summary>
        /// <param name="sFormName">Name des zu suchenden Formulares</param>
        /// <param name="sFormTag">Tag des zu suchenden Formular</param>
        /// <returns>gibt gefundenes Formular</returns>
        public static DevExpress.XtraEditors.XtraForm GetOpenForm(string sFormName, string sFormTag = "")
        {
            // Returns the first open form, in Application.OpenForms order, that matches by name
            // and, when sFormTag is given, by Tag; null if none. There is no catch here, so an
            // exception from the loop or from the XtraForm cast reaches the caller.
            DevExpress.XtraEditors.XtraForm openForm = null;

            foreach (Form oForm in Application.OpenForms)
            {
                if (string.IsNullOrEmpty(sFormTag))
                {
                    if (oForm.Name == sFormName)
                    {
                        openForm = (DevExpress.XtraEditors.XtraForm)oForm;
                        break;	// Form gefunden
                    }
                }
                else
                {
                    if (oForm.Name == sFormName && DataHandler.CString(oForm.Tag) == sFormTag)
                    {
                        openForm = (DevExpress.XtraEditors.XtraForm)oForm;
                        break;	// Form gefunden
                    }
                }
            }

            return openForm;
        }

        /// <summary>
        /// Methode: Holt offenes Formular
        /// </summary>
        /// <param name="frmY">gesuchtes Formular</param>
        /// <returns>gibt gefundenes Formular</returns>
        public static DevExpress.XtraEditors.XtraForm GetOpenForm(DevExpress.XtraEditors.XtraForm frmY)
        {
            // Same matching as IsFormOpen for a form instance, but returns the open match, or
            // null. Callers can then act on the instance that is actually shown.
            DevExpress.XtraEditors.XtraForm openForm = null;

            foreach (Form oForm in Application.OpenForms)
            {
                if (oForm.Name == frmY.Name && DataHandler.CString(oForm.Tag) == DataHandler.CString(frmY.Tag))
                {
                    openForm = (DevExpress.XtraEditors.XtraForm)oForm;
                    break;	// Form gefunden
                }
            }

            return openForm;
        }

        /// <summary>
        /// bringt Formular in den Focus oder als letztes Form in den Vordergrund
        /// </summary>
        /// <param name="frmX">Zu suchendes Formular</param>
        public static void BringOpenFormToFront(DevExpress.XtraEditors.XtraForm frmX)
        {
            // Prefers an already open form with the same Name and Tag over the passed instance, so
            // an unshown second instance does not take the shown one's place. With no match, the
            // passed form is used as it is.
            DevExpress.XtraEditors.XtraForm mainForm = GetOpenForm(frmX);
            if (mainForm == null)
            {
                BringOpenFormToFrontInternal(frmX);
            }
            else
            {
                BringOpenFormToFrontInternal(mainForm);
            }

        }

        /// <summary>
        /// bringt Formular in den Focus oder als letztes Form in den Vordergrund
        /// </summary>
        /// <param name="sFormName">Name des zu suchenden Formulares</param>
        public static void BringOpenFormToFront(string sFormName)
        {
            // A null tag, not an empty string, is what the two-argument overload treats as
            // name-only matching.
            BringOpenFormToFront(sFormName, null);
        }

        /// <summary>
        /// bringt Formular in den Focus oder als letztes Form in den Vordergrund
        /// </summary>
        /// <param name="sFormName">Name des zu suchenden Formulares</param>
        /// <param name="tag">Tag des gesuchten Formulares</param>
        public static void BringOpenFormToFront(string sFormName, object tag)
        {
            try
            {
                DevExpress.XtraEditors.XtraForm openForm = null;

                // Stops at the first match in Application.OpenForms order. With name-only matching
                // and several instances open, only the earliest one is brought forward.
                foreach (Form oForm in Application.OpenForms)
                {
                    if (tag == null)
                    {
                        if (oForm.Name == sFormName)
                            openForm = (DevExpress.XtraEditors.XtraForm)oForm;
                    }
                    else
                    {
                        // Both tags go through DataHandler.CString before comparing, so a tag of 5
                        // matches an open form whose Tag is the string "5".
                        if (oForm.Name == sFormName && DataHandler.CString(oForm.Tag) == DataHandler.CString(tag))
                            openForm = (DevExpress.XtraEditors.XtraForm)oForm;
                    }

                    if (openForm != null)
                    {
                        BringOpenFormToFrontInternal(openForm);
                        break;	// Form gefunden
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Bringt ein geöffnetes Fenster in den Fokus.
        /// </summary>
        /// <param name="frmA">Zu suchendes Formular</param>
        private static void BringOpenFormToFrontInternal(DevExpress.XtraEditors.XtraForm frmA)
        {
            try
            {
                // Restoring a minimized form first lets the calls below show it at its normal
                // size.
                if (frmA.WindowState == FormWindowState.Minimized)
                    frmA.WindowState = FormWindowState.Normal;

                // The managed calls are tried first; the Win32 window wrapper and the repeated
                // Activate below are used only when the form is still not on top.
                frmA.BringToFront();
                frmA.Activate();

                // Falls das Formular noch immer nicht zuoberst ist, so funktioniert die WIN API Version eventll.
                Window oWindow = new Window(frmA.Handle);
                if (!oWindow.IsTopMostWindow)
                    oWindow.Activate();

                // Noch immer nicht, zur Sicherheit das Activate erneut aufrufen.
                if (!Window.IsForegroundWindow(frmA.Handle))
                {
                    frmA.Activate();
                    frmA.BringToFront();
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// gibt zuletzt, auf dem jeweiligem Rechner gespeicherte, Position wider
        /// </summary>
        /// <param name="frmX">Formular auf welches die Position angewendet wird</param>
        /// <param name="clsIniHandler">Ini-Datei Pfad</param>
        /// <param name="clsScreenHandler">Bildschirm-Positionen Datei</param>
        /// <param name="UserShortcut">Chiffre des Users</param>
        public static void RestoreFormMeasures(DevExpress.XtraEditors.XtraForm frmX, IniFileHandler clsIniHandler, IniFileHandler clsScreenHandler, string UserShortcut)
        {
            // Reads display options and this form's saved geometry for the user, and applies them
            // before the form is shown. The key is the form name, _Position_ and the user
            // shortcut. Its value is Maximized, Maximized_ plus a screen index, or
            // top:left:width:height, as written by SetIniFormValues. Any exception is swallowed,
            // leaving whatever was applied so far.
            try
            {
                int screenNumber = 0;
                // Both options come from the general ini: taskbar display defaults to true, and
                // opacity defaults to 1, which is fully opaque.
                frmX.ShowInTaskbar = DataHandler.CBoolean(clsIniHandler.GetValue("ShowFormsInTaskbar", true));
                frmX.Opacity = DataHandler.CDouble(clsIniHandler.GetValue("ShowFormsTransparancy", 1));
                string sPosition = clsScreenHandler.GetValue(frmX.Name.ToString() + "_Position_" + UserShortcut, "").ToString();
                // Saved geometry is used only if it exists and SaveWindowPositions is on;
                // otherwise the form opens centered on the screen.
                if (!string.IsNullOrEmpty(sPosition) && DataHandler.CBoolean(clsIniHandler.GetValue("SaveWindowPositions", true)))
                {
                    if (sPosition == "Maximized")
                    {
                        frmX.WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        if (sPosition.StartsWith("Maximized"))
                        {
                            // The text after the underscore is an index into Screen.AllScreens.
                            // Maximized_1 moves the form onto the working area of the second
                            // screen before maximizing, so it maximizes there. If that screen no
                            // longer exists, the index throws, the catch ends the method, and no
                            // position is restored.
                            screenNumber = DataHandler.CInt(sPosition.Split('_')[1]);
                            frmX.Location = Screen.AllScreens[screenNumber].WorkingArea.Location;
                            frmX.WindowState = FormWindowState.Maximized;
                        }
                        else
                        {
                            // Manual placement lets the stored Top and Left take effect when the
                            // form is shown.
                            frmX.StartPosition = FormStartPosition.Manual;
                            string[] sSplit;
                            // The fields are in the order top, left, width, height, so
                            // 120:40:800:600 puts the form at Top 120 and Left 40 with a size of
                            // 800 by 600.
                            sSplit = sPosition.Split(':');
                            // Each part is applied only when above zero, so 0 or a negative value
                            // keeps the designer value. A form saved at Top 0 therefore reopens at
                            // its designer Top.
                            if (DataHandler.CInt(sSplit[0]) > 0)
                            {
                                frmX.Top = DataHandler.CInt(sSplit[0]);
                            }

                            if (DataHandler.CInt(sSplit[1]) > 0)
                            {
                                frmX.Left = DataHandler.CInt(sSplit[1]);
                            }

                            // A saved string with fewer than four parts makes the missing index
                            // throw; the catch then ends the method with only the leading parts
                            // applied.
                            if (DataHandler.CInt(sSplit[2]) > 0) frmX.Width = DataHandler.CInt(sSplit[2]);
                            if (DataHandler.CInt(sSplit[3]) > 0) frmX.Height = DataHandler.CInt(sSplit[3]);
                        }
                    }
                }
                else
                {
                    frmX.StartPosition = FormStartPosition.CenterScreen;
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Speichert alle generellen Einstellungen
        /// </summary>
        /// <param name="frmX">Formular auf welches die Position angewendet wird</param>
        /// <param name="clsIniHandler">Ini-Datei Pfad</param>
        /// <param name="clsScreenHandler">Bildschirm-Positionen Datei</param>
        /// <param name="UserShortcut">Chiffre des Users</param>
        public static void SetIniFormValues(DevExpress.XtraEditors.XtraForm frmX, IniFileHandler clsIniHandler, IniFileHandler clsScreenHandler, string UserShortcut)
        {
            // Writes the current geometry under the same per-user key that RestoreFormMeasures
            // reads, but only while SaveWindowPositions is on; exceptions are swallowed.
            try
            {
                string frmName = frmX.Name.ToString();
                bool bSaveWindowPositions = DataHandler.CBoolean(clsIniHandler.GetValue("SaveWindowPositions", true));
                if (bSaveWindowPositions)
                {
                    switch (frmX.WindowState)
                    {
                        case FormWindowState.Normal:
                            // Stored as top:left:width:height, the order in which
                            // RestoreFormMeasures splits on colons.
                            clsScreenHandler.SetValue(frmName + "_Position_" + UserShortcut, frmX.Top.ToString() + ":" + frmX.Left.ToString() + ":" + frmX.Width.ToString() + ":" + frmX.Height.ToString());
                            break;
                        case FormWindowState.Minimized:
                            // A minimized form writes nothing, so the last stored normal or
                            // maximized geometry is kept.
                            break;
                        case FormWindowState.Maximized:
                            // With one screen, plain Maximized is stored. With several, the index
                            // of the screen holding the form is added: Maximized_1 for the second
                            // screen, which RestoreFormMeasures turns back into
                            // Screen.AllScreens[1].
                            if (ScreensCount() == 1)
                            {
                                clsScreenHandler.SetValue(frmName + "_Position_" + UserShortcut, "Maximized");
                            }
                            else
                            {
                                int screenNumber = FormIsOnScreen(frmX);
                                clsScreenHandler.SetValue(frmName + "_Position_" + UserShortcut, "Maximized_" + screenNumber.ToString());
                            }
                            break;
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// so stellt man einen Platzhalter auf ein TextEdit
        /// </summary>
        /// <param name="ctlX">Ziel-Control</param>
        /// <param name="PlaceHolder">Text des Platzhalters</param>
        public static void SetPlaceHolder(Control ctlX, string PlaceHolder)
        {
            // Reading Handle creates the window handle if it does not exist yet. The message only
            // has an effect on a window that handles edit-control cue banners.
            SendMessage(ctlX.Handle, EM_SETCUEBANNER, 0, PlaceHolder);
        }        

        #endregion

        #region Control

        /// <summary>
        /// Passes recursive false, so on a container only the container's own caption or tab
        /// appearance changes and its children keep their fonts.
        /// </summary>
        public static void AssignFontToControl(Control ctlX, string FontName)
        {
            AssignFontToControl(ctlX, FontName, false);
        }

        /// <summary>
        /// ändert an einem Control den Font für alle Sub-Controls
        /// </summary>
        /// <param name="ctlX">Control bei dem geändert wird</param>
        /// <param name="FontName">Font, welcher verwendet wird</param>
        /// <param name="recursive">gibt an ob alle Sub Objekte bearbeitet werden</param>
        public static void AssignFontToControl(Control ctlX, string FontName, bool recursive)
        {
            // Containers of type GroupControl and XtraTabControl get a caption or header font, and
            // children are visited only when recursive is set. Leaves get a font built by
            // FontHelper from their current font and FontName, and many also pass it to their
            // super tip. Each recursive call has its own catch, so a failing control only skips
            // itself and its remaining steps.
            try
            {
                if (IsContainerControl(ctlX))
                {
                    switch (ctlX.GetType().Name)
                    {
                        case "GroupControl":
                            DevExpress.XtraEditors.GroupControl grpbx = ctlX as DevExpress.XtraEditors.GroupControl;
                            grpbx.AppearanceCaption.Font = FontHelper.GetFontFromFont(grpbx.AppearanceCaption.Font, FontName);
                            // UseFont must be set for the DevExpress appearance to use the
                            // assigned font instead of the inherited one.
                            grpbx.AppearanceCaption.Options.UseFont = true;

                            break;
                        case "XtraTabControl":
                            var tctl = (ctlX as DevExpress.XtraTab.XtraTabControl);
                            // The base here is the control's own Font, not its current appearance
                            // font; the page headers then share the same font object.
                            tctl.Appearance.Font = FontHelper.GetFontFromFont(tctl.Font, FontName);
                            tctl.Appearance.Options.UseFont = true;
                            tctl.AppearancePage.Header.Font = tctl.Appearance.Font;
                            tctl.AppearancePage.Header.Options.UseFont = true;
                            break;
                    }
                    // Any other container keeps its own font; only its children are visited.
                    if (recursive)
                    {
                        foreach (Control oCtlX in ctlX.Controls)
                        {
                            // wenn es ein Container-Conntrol ist -> Rekursion
                            AssignFontToControl(oCtlX, FontName, recursive);
                        }
                    }
                }
                else
                {
                    // Leaves are matched by exact type name, so an unlisted type, or a subclass
                    // with a different name, keeps its font.
                    switch (ctlX.GetType().Name)
                    {
                        case "Label":
                            Label lbl = ctlX as Label;
                            lbl.Font = FontHelper.GetFontFromFont(lbl.Font, FontName);
                            break;
                        case "LinkLabel":
                            LinkLabel linklbl = ctlX as LinkLabel;
                            linklbl.Font = FontHelper.GetFontFromFont(linklbl.Font, FontName);
                            break;
                        case "LabelControl":
                            DevExpress.XtraEditors.LabelControl plbl = ctlX as DevExpress.XtraEditors.LabelControl;
                            plbl.Font = FontHelper.GetFontFromFont(plbl.Font, FontName);
                            // SuperTipHelper applies the same font name to the control's tooltip,
                            // so the hint text matches the field.
                            SuperTipHelper.AssignFont(plbl.SuperTip, FontName);
                            break;
                        case "RadioButton":
                            RadioButton optX = ctlX as RadioButton;
                            optX.Font = FontHelper.GetFontFromFont(optX.Font, FontName);
                            break;
                        case "SDDoubleListBox":
                            Controls.IO.SDDoubleListBox dlistX = ctlX as Controls.IO.SDDoubleListBox;
                            // SDDoubleListBox takes the new font through its own SetFont, not
                            // through the Font property.
                            dlistX.SetFont(FontHelper.GetFontFromFont(dlistX.Font, FontName));
                            break;
                        case "RichTextBox":
                            RichTextBox txt = ctlX as RichTextBox;
                            txt.Font = FontHelper.GetFontFromFont(txt.Font, FontName);
                            break;
                        case "TimeEdit":
                            DevExpress.XtraEditors.TimeEdit timeEdit = ctlX as DevExpress.XtraEditors.TimeEdit;
                            timeEdit.Font = FontHelper.GetFontFromFont(timeEdit.Font, FontName);

                            // The appearances for normal, disabled, focused and read-only states
                            // all receive the same font, so every state draws with it.
                            timeEdit.Properties.Appearance.Font = timeEdit.Font;
                            timeEdit.Properties.AppearanceDisabled.Font = timeEdit.Font;
                            timeEdit.Properties.AppearanceFocused.Font = timeEdit.Font;
                            timeEdit.Properties.AppearanceReadOnly.Font = timeEdit.Font;
                            SuperTipHelper.AssignFont(timeEdit.SuperTip, FontName);
                            break;
                        case "CheckBox":
                            CheckBox chkBx = ctlX as CheckBox;
                            chkBx.Font = FontHelper.GetFontFromFont(chkBx.Font, FontName);
                            break;
                        case "SDCheckBox":
                            Controls.IO.SDCheckBox tcChkB = ctlX as Controls.IO.SDCheckBox;
                            tcChkB.Font = FontHelper.GetFontFromFont(tcChkB.Font, FontName);
                            SuperTipHelper.AssignFont(tcChkB.SuperTip, FontName);
                            break;
                        case "CheckEdit":
                            CheckEdit chkEditX = ctlX as CheckEdit;
                            chkEditX.Font = FontHelper.GetFontFromFont(chkEditX.Font, FontName);
                            SuperTipHelper.AssignFont(chkEditX.SuperTip, FontName);
                            break;
                        case "RadioGroup":
                            DevExpress.XtraEditors.RadioGroup radX = ctlX as DevExpress.XtraEditors.RadioGroup;
                            radX.Font = FontHelper.GetFontFromFont(radX.Font, FontName);
                            radX.Properties.Appearance.Font = radX.Font;
                            SuperTipHelper.AssignFont(radX.SuperTip, FontName);
                            break;
                        case "SDTreeList":
                        case "TreeList":
                            // SDTreeList is cast to the DevExpress TreeList, so it must derive
                            // from it; rows, header panel and group footer then share the new
                            // font.
                            DevExpress.XtraTreeList.TreeList tclX = ctlX as DevExpress.XtraTreeList.TreeList;
                            tclX.Font = FontHelper.GetFontFromFont(tclX.Font, FontName);
                            tclX.Appearance.Row.Font = tclX.Font;
                            tclX.Appearance.HeaderPanel.Font = tclX.Font;
                            tclX.Appearance.GroupFooter.Font = tclX.Font;
                            break;
                        case "SDListBox":
                            Controls.IO.SDListBox tclbX = ctlX as Controls.IO.SDListBox;
                            tclbX.Font = FontHelper.GetFontFromFont(tclbX.Font, FontName);
                            tclbX.Appearance.Font = tclbX.Font;
                            SuperTipHelper.AssignFont(tclbX.SuperTip, FontName);
                            break;
                        case "SimpleButton":
                            SimpleButton btX = ctlX as SimpleButton;
                            btX.Font = FontHelper.GetFontFromFont(btX.Font, FontName);
                            SuperTipHelper.AssignFont(btX.SuperTip, FontName);
                            break;
                        case "DropDownButton":
                            DropDownButton ddbX = ctlX as DropDownButton;
                            ddbX.Font = FontHelper.GetFontFromFont(ddbX.Font, FontName);
                            SuperTipHelper.AssignFont(ddbX.SuperTip, FontName);
                            // When the drop-down is a PopupMenu, its menu and menu-bar appearances
                            // take the button's font. Every item of the menu's BarManager then
                            // gets it through AssignFontToBar, which also reaches items of that
                            // manager outside this menu.
                            if (ddbX.DropDownControl != null)
                            {
                                switch (ddbX.DropDownControl.GetType().Name)
                                {
                                    case "PopupMenu":
                                        PopupMenu ddbXMnu = ddbX.DropDownControl as PopupMenu;
                                        ddbXMnu.MenuAppearance.Menu.Font = ddbX.Font;
                                        ddbXMnu.MenuAppearance.Menu.Options.UseFont = true;
                                        ddbXMnu.MenuAppearance.MenuBar.Font = ddbX.Font;
                                        ddbXMnu.MenuAppearance.MenuBar.Options.UseFont = true;
                                        if (ddbXMnu.Manager != null)
                                            AssignFontToBar(ddbXMnu.Manager, ddbX.Font);
                                        break;
                                }
                            }
                            break;
                        case "DateEdit":
                        case "SDDateTimePicker":
                            DevExpress.XtraEditors.DateEdit datX = ctlX as DevExpress.XtraEditors.DateEdit;
                            datX.Font = FontHelper.GetFontFromFont(datX.Font, FontName);
                            // The drop-down calendar font is derived from its own current font,
                            // and the drop-down header reuses that result.
                            datX.Properties.AppearanceDropDown.Font = FontHelper.GetFontFromFont(datX.Properties.AppearanceDropDown.Font, FontName);
                            datX.Properties.AppearanceDropDownHeader.Font = datX.Properties.AppearanceDropDown.Font;
                            SuperTipHelper.AssignFont(datX.SuperTip, FontName);
                            break;
                        case "SDTextBox":
                            Controls.IO.SDTextBox txtdtx = ctlX as Controls.IO.SDTextBox;
                            txtdtx.Font = FontHelper.GetFontFromFont(txtdtx.Font, FontName);
                            SuperTipHelper.AssignFont(txtdtx.SuperTip, FontName);
                            break;
                        case "TextBox":
                            TextBox txtdt = ctlX as TextBox;
                            txtdt.Font = FontHelper.GetFontFromFont(txtdt.Font, FontName);
                            break;
                        case "SDCalcEdit":
                            Controls.IO.SDCalcEdit calcX = ctlX as Controls.IO.SDCalcEdit;
                            calcX.Font = FontHelper.GetFontFromFont(calcX.Font, FontName);
                            calcX.Properties.AppearanceDropDown.Font = FontHelper.GetFontFromFont(calcX.Properties.AppearanceDropDown.Font, FontName);
                            SuperTipHelper.AssignFont(calcX.SuperTip, FontName);
                            break;
                        case "SDMultiLineTextBox":
                            Controls.IO.SDMultiLineTextBox mltxtX = ctlX as Controls.IO.SDMultiLineTextBox;
                            mltxtX.Font = FontHelper.GetFontFromFont(mltxtX.Font, FontName);
                            SuperTipHelper.AssignFont(mltxtX.SuperTip, FontName);
                            break;
                        case "SDComboBox":
                            Controls.IO.SDComboBox cmbX = ctlX as Controls.IO.SDComboBox;
                            cmbX.Font = FontHelper.GetFontFromFont(cmbX.Font, FontName);
                            cmbX.Properties.AppearanceDropDown.Font = FontHelper.GetFontFromFont(cmbX.Properties.AppearanceDropDown.Font, FontName);
                            SuperTipHelper.AssignFont(cmbX.SuperTip, FontName);
                            break;
                        case "SDCheckedComboBox":
                            Controls.IO.SDCheckedComboBox chkCmbX = ctlX as Controls.IO.SDCheckedComboBox;
                            chkCmbX.Font = FontHelper.GetFontFromFont(chkCmbX.Font, FontName);
                            chkCmbX.Properties.AppearanceDropDown.Font = FontHelper.GetFontFromFont(chkCmbX.Properties.AppearanceDropDown.Font, FontName);
                            SuperTipHelper.AssignFont(chkCmbX.SuperTip, FontName);

                            break;
                        case "SDSelect":
                            ZallaFen.Controls.SDSelect selectX = ctlX as ZallaFen.Controls.SDSelect;
                            selectX.SetFont(FontName);
                            break;
                        case "SDCombiBox":
                            Controls.IO.SDCombiBox ccombX = ctlX as Controls.IO.SDCombiBox;
                            // The inner lookup editor is changed first. The inner text box then
                            // derives its font from the lookup editor's already changed font.
                            ccombX.LookUpEdit.Font = FontHelper.GetFontFromFont(ccombX.LookUpEdit.Font, FontName);
                            ccombX.LookUpEdit.Properties.AppearanceDropDown.Font = FontHelper.GetFontFromFont(ccombX.LookUpEdit.Properties.AppearanceDropDown.Font, FontName);
                            ccombX.LookUpEdit.Properties.AppearanceDropDownHeader.Font = FontHelper.GetFontFromFont(ccombX.LookUpEdit.Properties.AppearanceDropDownHeader.Font, FontName);
                            ccombX.TextBox.Font = FontHelper.GetFontFromFont(ccombX.LookUpEdit.Font, FontName);

                            break;
                        case "CheckedListBoxControl":
                        case "SDCheckedListBoxControl":
                            DevExpress.XtraEditors.CheckedListBoxControl clbX = ctlX as DevExpress.XtraEditors.CheckedListBoxControl;
                            // The checked list gets the font through its appearance with UseFont
                            // set, not through the Font property.
                            clbX.Appearance.Font = FontHelper.GetFontFromFont(clbX.Appearance.Font, FontName);
                            clbX.Appearance.Options.UseFont = true;
                            SuperTipHelper.AssignFont(clbX.SuperTip, FontName);
                            break;
                        case "PropertyGridControl":
                            DevExpress.XtraVerticalGrid.PropertyGridControl pgDX = ctlX as DevExpress.XtraVerticalGrid.PropertyGridControl;
                            pgDX.Font = FontHelper.GetFontFromFont(pgDX.Font, FontName);
                            // Every appearance object that the property grid exposes receives a
                            // font built from its own font and the new name.
                            foreach (DevExpress.Utils.AppearanceObject pScreenCategory in pgDX.Appearance)
                            {
                                pScreenCategory.Font = FontHelper.GetFontFromFont(pScreenCategory.Font, FontName);
                            }
                            break;
                    }
                }
            }
            catch
            {
                // ignored
            }
        }


        /// <summary>
        /// setzt die Control Grafik auf das jeweilige Control
        /// </summary>
        /// <param name="ctlX"></param>
        /// <param name="clsIniFileHandler">FileHandler der die Standard-infos liefert</param>
        /// <param name="ImageList16"></param>
        /// <param name="ImageList32"></param>
        public static void SetupControl(Control ctlX, IniFileHandler clsIniFileHandler, ImageList ImageList16, ImageList ImageList32)
        {
            // Shorthand that passes false for mbUseAccessibility.
            SetupControl(ctlX, clsIniFileHandler, ImageList16, ImageList32, false);
        }

        /// <summary>
        /// setzt die Control Grafik auf das jeweilige Control
        /// </summary>
        /// <param name="ctlX">Control welches eventuell erweitert wird</param>
        /// <param name="clsIniFileHandler">FileHandler der die Standard-infos liefert</param>
        /// <param name="ImageList16"></param>
        /// <param name="ImageList32"></param>
        /// <param name="mbUseAccessibility">wird nicht mehr Verwendet</param>
        public static void SetupControl(Control ctlX, IniFileHandler clsIniFileHandler, ImageList ImageList16, ImageList ImageList32, bool mbUseAccessibility)
        {
            // Currency symbols default to empty, which leaves the placeholder labels unchanged.
            // Black disabled text defaults to off, and the empty font name skips the font pass.
            SetupControl(ctlX, clsIniFileHandler.GetValue("CurrencySymbol1", "").ToString(), clsIniFileHandler.GetValue("CurrencySymbol2", "").ToString(), DataHandler.CBoolean(clsIniFileHandler.GetValue("UseBlackColorAsDefaultDisabledFont", false)), "", ImageList16, ImageList32, mbUseAccessibility);
        }

        /// <summary>
        /// setzt die Control Grafik auf das jeweilige Control
        /// </summary>
        /// <param name="ctlX">Control welches eventuell erweitert wird; Container werden durchlaufen</param>
        /// <param name="sCurrencySymbol1">Währungssymbol 1, ersetzt an Labels den Text "CurrencySymbol1"</param>
        /// <param name="sCurrencySymbol2">Währungssymbol 2, ersetzt an Labels den Text "CurrencySymbol2"</param>
        /// <param name="bUseBlackColorAsDefaultDisabledFont">gesperrte Eingabefelder schreiben schwarz statt grau</param>
        /// <param name="sFontName">Schrift, welche gesetzt wird ("" = unverändert)</param>
        /// <param name="ImageList16"></param>
        /// <param name="ImageList32"></param>
        /// <param name="mbUseAccessibility">wird nicht mehr Verwendet</param>
        public static void SetupControl(Control ctlX, string sCurrencySymbol1, string sCurrencySymbol2, bool bUseBlackColorAsDefaultDisabledFont, string sFontName, ImageList ImageList16, ImageList ImageList32, bool mbUseAccessibility)
        {
            try
            {
                // The font is set once for the whole tree, the rest per leaf.
                if (!string.IsNullOrEmpty(sFontName))
                {
                    AssignFontToControl(ctlX, sFontName, true);
                }
                // Runs after the font pass and has no catch of its own, so the first failing leaf
                // ends the graphics pass for all controls after it.
                SetupControlGraphics(ctlX, sCurrencySymbol1, sCurrencySymbol2, bUseBlackColorAsDefaultDisabledFont, ImageList16, ImageList32);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Recurses through containers and then handles one leaf. A SimpleButton is offered an
        /// image, a currency placeholder label gets its symbol, and the listed input editors can
        /// get black disabled text.
        /// </summary>
        private static void SetupControlGraphics(Control ctlX, string sCurrencySymbol1, string sCurrencySymbol2, bool bUseBlackColorAsDefaultDisabledFont, ImageList ImageList16, ImageList ImageList32)
        {
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    SetupControlGraphics(oCtlX, sCurrencySymbol1, sCurrencySymbol2, bUseBlackColorAsDefaultDisabledFont, ImageList16, ImageList32);
                }
                return;
            }

            switch (ctlX.GetType().Name)
            {
                case "SimpleButton":
                    AssignImageToButton((SimpleButton)ctlX, ImageList16, ImageList32);
                    break;
                case "Label":
                case "LabelControl":
                    // A label that holds the placeholder shows the currency of the installation.
                    if (ctlX.Text == "CurrencySymbol1" && !string.IsNullOrEmpty(sCurrencySymbol1))
                    {
                        // Example: with sCurrencySymbol1 set to EUR, a label whose text is exactly
                        // CurrencySymbol1 now reads EUR; an empty symbol leaves the placeholder
                        // text visible.
                        ctlX.Text = sCurrencySymbol1;
                    }
                    else if (ctlX.Text == "CurrencySymbol2" && !string.IsNullOrEmpty(sCurrencySymbol2))
                    {
                        ctlX.Text = sCurrencySymbol2;
                    }
                    break;
                case "SDTextBox":
                case "SDCalcEdit":
                case "SDMultiLineTextBox":
                case "SDComboBox":
                case "SDDateTimePicker":
                    if (bUseBlackColorAsDefaultDisabledFont)
                    {
                        // TextEdit is tested first, then DateEdit; otherwise the control is cast
                        // to ComboBoxEdit, and a control that is none of these makes the cast
                        // throw. All three expose their settings as a RepositoryItem, whose
                        // disabled appearance is set below.
                        RepositoryItem properties = ctlX is TextEdit ? ((TextEdit)ctlX).Properties : ctlX is DateEdit ? ((DateEdit)ctlX).Properties : (RepositoryItem)((ComboBoxEdit)ctlX).Properties;
                        properties.AppearanceDisabled.ForeColor = Color.Black;
                        // UseForeColor makes the disabled appearance use the black colour instead
                        // of the default one.
                        properties.AppearanceDisabled.Options.UseForeColor = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Methode: Controles entleeren
        /// </summary>
        public static void ControlClear(Control ctlX)
        {
            // Empties user input for the listed editor types below each container. Labels and
            // unlisted types are left alone, and there is no catch, so an error reaches the
            // caller.
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    ControlClear(oCtlX);
                }
            }
            else
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDCombiBox":
                    case "SDComboBox":
                    case "SDTextBox":
                    case "SDCalcEdit":
                    case "SDMultiLineTextBox":
                        // Setting Text to empty clears these editors whatever their data type.
                        ctlX.Text = "";
                        break;
                    case "SDCheckBox":
                        ((ZallaFen.Controls.IO.SDCheckBox)ctlX).Checked = false;
                        break;
                    case "SDDateTimePicker":
                        // A date editor that does not allow null gets the current date and time.
                        // Any other AllowNullInput setting, including Default, empties it.
                        if (((ZallaFen.Controls.SDDateTimePicker)ctlX).Properties.AllowNullInput == DevExpress.Utils.DefaultBoolean.False)
                        {
                            ((ZallaFen.Controls.SDDateTimePicker)ctlX).DateTime = DateTime.Now;
                        }
                        else
                        {
                            ((ZallaFen.Controls.SDDateTimePicker)ctlX).EditValue = null;
                        }
                        break;
                    case "DateEdit":
                        if (((DevExpress.XtraEditors.DateEdit)ctlX).Properties.AllowNullInput == DevExpress.Utils.DefaultBoolean.False)
                        {
                            ((DevExpress.XtraEditors.DateEdit)ctlX).DateTime = DateTime.Now;
                        }
                        else
                        {
                            ((DevExpress.XtraEditors.DateEdit)ctlX).EditValue = null;
                        }
                        break;

                    // The track bar is reset through its inner editor to zero.
                    case ("SDTrackBar"):
                        ((Controls.IO.SDTrackBar)ctlX).TrackBar.EditValue = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Controls anzeigen
        /// </summary>
        public static void ControlRefresh(Control ctlX)
        {
            // Forces a repaint of the listed editors below each container. For SDTrackBar, both
            // the slider and its label are refreshed, as they are separate parts.
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    ControlRefresh(oCtlX);
                }
            }
            else
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDCombiBox":
                    case "SDComboBox":
                    case "SDTextBox":
                    case "SDMultiLineTextBox":
                        ctlX.Refresh();
                        break;
                    case "SDCalcEdit":
                        ((Controls.IO.SDCalcEdit)ctlX).Refresh();
                        break;
                    case "SDCheckBox":
                        ((Controls.IO.SDCheckBox)ctlX).Refresh();
                        break;
                    case "SDDateTimePicker":
                        ((Controls.SDDateTimePicker)ctlX).Refresh();
                        break;
                    case "DateEdit":
                        ((DevExpress.XtraEditors.DateEdit)ctlX).Refresh();
                        break;
                    case "SDTrackBar":
                        Controls.IO.SDTrackBar trackX = (Controls.IO.SDTrackBar)ctlX;
                        trackX.TrackBar.Refresh();
                        trackX.Label.Refresh();
                        break;
                }
            }
        }

        /// <summary>
        /// Methode: Control mit gewünschten Namen suchen
        /// </summary>
        /// <param name="container">Container in dem gesucht wird</param>
        /// <param name="ctlName">Name des zu suchenden Controls</param>
        /// <param name="ctlFound">Gefundenes Objekt</param>
        public static void SearchControl(Control container, string ctlName, ref Control ctlFound)
        {
            try
            {
                // Once a control has been found, every further call returns at once, which ends
                // the search in nested containers.
                if (ctlFound != null) return;
                foreach (Control oCtlX in container.Controls)
                {
                    // Only leaves are compared by name, so a panel or other container with the
                    // wanted name is searched into but never returned. After a nested match the
                    // outer loops keep running, and a later leaf with the same name at an outer
                    // level replaces the result.
                    if (IsContainerControl(oCtlX))
                    {
                        SearchControl(oCtlX, ctlName, ref ctlFound);
                    }
                    else
                    {
                        if (oCtlX.Name == ctlName)
                        {
                            ctlFound = oCtlX;
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// gibt den Name des jeweiligen Controls
        /// </summary>
        /// <param name="ctlX"></param>
        /// <returns></returns>
        public static string GetControlDescription(Control ctlX)
        {
            // Returns the text of the label that belongs to the control, falling back to its
            // DataField or Name. The label name is built from the control name: txtCustomer and
            // ptxtCustomer both lead to lblCustomer.
            string sRet = ctlX.Name;

            try
            {
                //wenn das aktuelle Objekt existiert, wird der zugehörige Text aus den Header abgerufen
                //Dies setzt jedoch vorraus, dass um jedes Text- bzw. Kombinationsfeld ein Captionfeld ist
                string sLabelName;
                // The four-letter prefixes ptxt and pcmb are dropped whole, and any other name
                // loses its first three characters. A name shorter than three characters throws,
                // and the catch returns the plain Name.
                if (ctlX.Name.StartsWith("ptxt") || ctlX.Name.StartsWith("pcmb"))
                {
                    sLabelName = "lbl" + ctlX.Name.Substring(4);
                }
                else
                {
                    sLabelName = "lbl" + ctlX.Name.Substring(3);
                }

                Control ctlFound = null;
                // The search covers the whole top-level form. For a control not placed on a form,
                // the inner search swallows the resulting error and the fallback below applies.
                SearchControl(ctlX.TopLevelControl, sLabelName, ref ctlFound);
                if (ctlFound != null)
                {
                    return ctlFound.Text;
                }
                else
                {
                    // Without a label, an SDComboBox or SDTextBox is described by its DataField
                    // and any other type by its Name.
                    switch (ctlX.GetType().Name)
                    {
                        case "SDComboBox":
                        {
                            ZallaFen.Controls.IO.SDComboBox cmbX = ctlX as ZallaFen.Controls.IO.SDComboBox;
                            return cmbX.DataField;
                        }
                        case "SDTextBox":
                        {
                            ZallaFen.Controls.IO.SDTextBox txtX = ctlX as ZallaFen.Controls.IO.SDTextBox;
                            sRet = txtX.DataField;

                            break;
                        }
                        default:
                            return sRet;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return sRet;
        }

        /// <summary>
        /// prüft ob Control editierbar ist/bzw. im Datenkontest erstellt wird
        /// </summary>
        /// <param name="ctlX">etsch control</param>
        /// <returns>true wenn Control an den Datastore gesendet werden soll</returns>
        public static bool IsEditableControl(Control ctlX)
        {
            // Type-name list of input controls. FindFirstControl, both SetEditMode paths,
            // ClearModifiedFlag and IsEditable act only on controls in this list.
            bool isEditableControl = false;
            switch (ctlX.GetType().Name)
            {
                case "SDComboBox":
                case "SDCombiBox":
                case "SDCheckBox":
                case "SDTextBox":
                case "SDCalcEdit":
                case "SDDateTimePicker":

                case "ComboBox":
                case "ComboBoxEdit":
                case "CheckedListBox":
                case "CheckedListBoxControl":
                case "SDCheckedListBoxControl":
                case "ListBox":
                case "SDListBox":
                case "SDTreeList":
                case "RadioButton":

                case "TextBox":
                case "TimeEdit":
                case "CheckEdit":

                case "DateTimePicker":
                case "DateEdit":
                case "SDTrackBar":

                case "TextEdit":
                case "RadioGroup":
                case "SDMultiLineTextBox":
                    isEditableControl = true;
                    break;
            }

            return isEditableControl;
        }

        /// <summary>
        /// prüft ob Control "Container-Control"
        /// </summary>
        /// <param name="ctlX"></param>
        /// <returns></returns>
        public static bool IsContainerControl(Control ctlX)
        {
            // Starts as container and turns into a leaf for the listed editor types, even if they
            // own child controls, so walkers treat each editor as one unit. BarDockControl is
            // always a container. Any other type is a container exactly when it has children, so
            // an empty Panel is a leaf and matches no leaf case in the walkers.
            bool isContainerControl = true;
            switch (ctlX.GetType().Name)
            {
                case "SDComboBox":
                case "SDCombiBox":
                case "DateEdit":
                case "SDDateTimePicker":
                case "SDTextBox":
                case "SDCalcEdit":
                case "SDListBox":
                case "SDMultiLineTextBox":
                case "ComboBoxEdit":
                case "SDCheckedComboBox":
                case "SDCheckBox":
                case "TimeEdit":
                case "CheckEdit":
                case "SDTrackBar":
                case "CheckedListBoxControl":
                case "SDCheckedListBoxControl":
                case "SDDoubleListBox":
                case "GridControl":
                case "RadioGroup":
                case "SDTreeList":
                case "SDSelect":
                case "TextEdit":
                case "RadioButton":
                case "PropertyGridControl":
                    isContainerControl = false;
                    break;
                case "BarDockControl":
                    isContainerControl = true;
                    break;
                default:
                {
                    if (ctlX.Controls.Count == 0)
                    {
                        isContainerControl = false;
                    }

                    break;
                }
            }

            return isContainerControl;
        }

        /// <summary>
        /// prüft ob Inhalt von Control geändert wurde
        /// </summary>
        /// <param name="ctlX">Control welches geprüft werden soll</param>
        /// <returns>true wenn Inhalt geändert wurde</returns>
        public static bool IsModified(Control ctlX)
        {
            // Stops at the first modified leaf in child order. Only the listed types report, each
            // through its own flag property, and every other control counts as unmodified.
            bool blRet = false;
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    blRet = IsModified(oCtlX);
                    if (blRet)
                    {
                        break;
                    }
                }
            }
            else
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDCheckBox":
                        blRet = ((Controls.IO.SDCheckBox)ctlX).IsModified;
                        break;
                    case "SDCombiBox":
                        blRet = ((Controls.IO.SDCombiBox)ctlX).Modified;
                        break;
                    case "SDComboBox":
                        blRet = ((Controls.IO.SDComboBox)ctlX).IsModified;
                        break;
                    case "SDTextBox":
                        blRet = ((Controls.IO.SDTextBox)ctlX).IsModified;
                        break;
                    case "SDCalcEdit":
                        blRet = ((Controls.IO.SDCalcEdit)ctlX).IsModified;
                        break;
                    case "SDMultiLineTextBox":
                        blRet = ((Controls.IO.SDMultiLineTextBox)ctlX).IsModified;
                        break;
                    case "SDDateTimePicker":
                        blRet = ((Controls.SDDateTimePicker)ctlX).Modified;
                        break;
                }
            }
            return blRet;
        }

        /// <summary>
        /// Finds the qualifying leaf with the smallest TabIndex above zero. TabIndex values are
        /// compared as raw numbers across different parents, so TabIndex 1 inside a nested panel
        /// wins over TabIndex 3 directly on the page. A control with TabIndex 0 is never chosen.
        /// </summary>
        private static Control FindFirstControl(Control ctlX)
        {
            Control ctlFirstFind = null;
            Control ctlFind = null;
            int lastTabIndex = 0;

            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    ctlFind = FindFirstControl(oCtlX);

                    if (ctlFind != null)
                    {
                        // Children that return null, or a candidate with TabIndex 0, are ignored.
                        if (ctlFind.TabIndex > 0)
                        {
                            if (ctlFirstFind == null)
                            {
                                ctlFirstFind = ctlFind;
                            }
                            else
                            {
                                // A later candidate replaces the current one only when its
                                // TabIndex is strictly smaller, so on equal values the first one
                                // found stays.
                                if (ctlFirstFind.TabIndex > ctlFind.TabIndex)
                                {
                                    ctlFirstFind = ctlFind;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A leaf qualifies only when IsEditable is true, its type is in the switch below,
                // and TabStop is set; lastTabIndex stays 0 otherwise.
                if (IsEditableControl(ctlX))
                {
                    if (IsEditable(ctlX))
                    {
                        switch (ctlX.GetType().Name)
                        {
                            case "SDCheckBox":
                                if (((ZallaFen.Controls.IO.SDCheckBox)ctlX).TabStop)
                                {
                                    lastTabIndex = ctlX.TabIndex;
                                }
                                break;
                            case "SDCombiBox":
                                if (((ZallaFen.Controls.IO.SDCombiBox) ctlX).TabStop)
                                {
                                    lastTabIndex = ctlX.TabIndex;
                                }
                                break;
                            case "SDComboBox":
                                if (((ZallaFen.Controls.IO.SDComboBox)ctlX).TabStop)
                                {
                                    lastTabIndex = ctlX.TabIndex;
                                }
                                break;
                            case "SDTextBox":
                                if (((ZallaFen.Controls.IO.SDTextBox)ctlX).TabStop)
                                {
                                    lastTabIndex = ctlX.TabIndex;
                                }
                                break;
                            case "SDCalcEdit":
                                if (((ZallaFen.Controls.IO.SDCalcEdit)ctlX).TabStop)
                                {
                                    lastTabIndex = ctlX.TabIndex;
                                }
                                break;
                            case "SDMultiLineTextBox":
                                if (((ZallaFen.Controls.IO.SDMultiLineTextBox)ctlX).TabStop)
                                {
                                    lastTabIndex = ctlX.TabIndex;
                                }
                                break;
                            case "SDDateTimePicker":
                                if (((ZallaFen.Controls.SDDateTimePicker)ctlX).TabStop)
                                {
                                    lastTabIndex = ctlX.TabIndex;
                                }
                                break;
                        }
                    }
                }
                // A leaf returns itself when it qualified with a TabIndex above zero, otherwise
                // null.
                if (lastTabIndex > 0)
                {
                    if (ctlFirstFind == null)
                    {
                        ctlFirstFind = ctlX;
                    }
                    else
                    {
                        if (ctlFirstFind.TabIndex > lastTabIndex)
                        {
                            ctlFirstFind = ctlX;
                        }
                    }
                }
            }
            return ctlFirstFind;
        }

        /// <summary>
        /// gibt Darstellungsformat für Währungswerte an
        /// </summary>
        /// <param name="ctlX">Ziel Control</param>
        public static void SetCurrencyDisplayFormat(Control ctlX)
        {
            // Uses the .NET standard format C2, a currency value with two decimals in the current
            // culture; in en-US, 1234.5 displays as $1,234.50. Only the display format changes,
            // the edit format is left as it is, and null or unlisted controls are ignored.
            string sCurrencyFormat = "C2";
            if (ctlX != null)
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDCalcEdit":
                        var calcX = ctlX as Controls.IO.SDCalcEdit;
                        // Numeric format type is needed so the format string is applied to the
                        // value as a number.
                        calcX.Properties.DisplayFormat.FormatType = FormatType.Numeric;
                        calcX.Properties.DisplayFormat.FormatString = sCurrencyFormat;
                        break;
                    case "CalcEdit":
                        var calcXX = ctlX as DevExpress.XtraEditors.CalcEdit;
                        calcXX.Properties.DisplayFormat.FormatType = FormatType.Numeric;
                        calcXX.Properties.DisplayFormat.FormatString = sCurrencyFormat;
                        break;
                    case "SDTextBox":
                        var txtX = ctlX as Controls.IO.SDTextBox;
                        txtX.Properties.DisplayFormat.FormatType = FormatType.Numeric;
                        txtX.Properties.DisplayFormat.FormatString = sCurrencyFormat;
                        break;
                    case "SDMultiLineTextBox":
                        var mltxtX = ctlX as Controls.IO.SDMultiLineTextBox;
                        mltxtX.Properties.DisplayFormat.FormatType = FormatType.Numeric;
                        mltxtX.Properties.DisplayFormat.FormatString = sCurrencyFormat;
                        break;
                }
            }
        }

        /// <summary>
        /// Methode: Editmodus der Control setzen/lösen
        /// </summary>
        /// <param name="ctlX">zu durchsuchender Container</param>
        /// <param name="bAllowEdit">Datenbearbeitung erlauben</param>
        public static void SetEditMode(Control ctlX, bool bAllowEdit)
        {
            // Locks controls and also disables them through SetEditMode1; a null control is
            // ignored.
            if (ctlX != null)
            {
                SetEditMode1(ctlX, bAllowEdit);
            }
        }

        /// <summary>
        /// Methode: Editmodus der Control setzen/lösen
        /// </summary>
        /// <param name="ctlX">zu durchsuchender Container</param>
        /// <param name="bAllowEdit">Datenbearbeitung erlauben</param>
        /// <param name="bUseCopyInDisabled">bei Sperre - Feld bleibt lesbar, ausser wenn auf LockKB gesetzt</param>
        public static void SetEditMode(Control ctlX, bool bAllowEdit, bool bUseCopyInDisabled)
        {
            if (ctlX != null)
            {
                // With bUseCopyInDisabled the controls only become read-only and stay enabled, so
                // their text can still be selected; without it they are also disabled.
                if (bUseCopyInDisabled)
                {
                    SetEditMode2(ctlX, bAllowEdit);
                }
                else
                {
                    SetEditMode1(ctlX, bAllowEdit);
                }
            }
        }

        /// <summary>
        /// Methode: Editmodus der Control setzen/lösen
        /// </summary>
        /// <param name="ctlX">zu durchsuchender Container</param>
        /// <param name="bAllowEdit">Datenbearbeitung erlauben</param>
        private static void SetEditMode1(Control ctlX, bool bAllowEdit)
        {
            // Recurses through the public SetEditMode overload, which leads back here, so the
            // whole tree uses this mode. Listed editors get both ReadOnly and Enabled, and text
            // boxes also get TabStop. Other editable types such as check boxes or list boxes are
            // only enabled or disabled, and labels and buttons are untouched.
            if (ctlX != null)
            {
                if (IsContainerControl(ctlX))
                {
                    foreach (Control oCtlX in ctlX.Controls)
                    {
                        SetEditMode(oCtlX, bAllowEdit);
                    }
                }
                else
                {
                    if (IsEditableControl(ctlX))
                    {
                        switch (ctlX.GetType().Name)
                        {
                            case "SDCombiBox":
                                ((Controls.IO.SDCombiBox)ctlX).ReadOnly = !bAllowEdit;
                                ((Controls.IO.SDCombiBox)ctlX).Enabled = bAllowEdit;
                                break;
                            case "SDComboBox":
                                ((Controls.IO.SDComboBox)ctlX).ReadOnly = !bAllowEdit;
                                ((Controls.IO.SDComboBox)ctlX).Enabled = bAllowEdit;           
                                break;
                            case "SDTextBox":
                                ((Controls.IO.SDTextBox)ctlX).Properties.ReadOnly = !bAllowEdit;
                                ((Controls.IO.SDTextBox)ctlX).Enabled = bAllowEdit;
                                ((Controls.IO.SDTextBox)ctlX).TabStop = bAllowEdit;
                                break;
                            case "TextBox":
                                ((TextBox)ctlX).ReadOnly = !bAllowEdit;
                                ((TextBox)ctlX).Enabled = bAllowEdit;
                                ((TextBox)ctlX).TabStop = bAllowEdit;
                                break;
                            case "SDMultiLineTextBox":
                                ((Controls.IO.SDMultiLineTextBox)ctlX).Properties.ReadOnly = !bAllowEdit;
                                ((Controls.IO.SDMultiLineTextBox)ctlX).Enabled = bAllowEdit;
                                ((Controls.IO.SDMultiLineTextBox)ctlX).TabStop = bAllowEdit;
                                break;
                            case "SDCalcEdit":
                                ((Controls.IO.SDCalcEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                                ((Controls.IO.SDCalcEdit)ctlX).Enabled = bAllowEdit;
                                break;
                            case "SDDateTimePicker":
                                ((Controls.SDDateTimePicker)ctlX).Enabled = bAllowEdit;
                                ((Controls.SDDateTimePicker)ctlX).Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "DateEdit":
                                ((DevExpress.XtraEditors.DateEdit)ctlX).Enabled = bAllowEdit;
                                ((DevExpress.XtraEditors.DateEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "TimeEdit":
                                ((DevExpress.XtraEditors.TimeEdit)ctlX).Enabled = bAllowEdit;
                                ((DevExpress.XtraEditors.TimeEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "TextEdit":
                                ((DevExpress.XtraEditors.TextEdit)ctlX).Enabled = bAllowEdit;
                                ((DevExpress.XtraEditors.TextEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "ComboBoxEdit":
                                ((DevExpress.XtraEditors.ComboBoxEdit)ctlX).Enabled = bAllowEdit;
                                ((DevExpress.XtraEditors.ComboBoxEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "RadioGroup":
                                ((DevExpress.XtraEditors.RadioGroup)ctlX).Enabled = bAllowEdit;
                                ((DevExpress.XtraEditors.RadioGroup)ctlX).Properties.ReadOnly = !bAllowEdit;
                                break;
                            default:
                                // Editable types without a read-only property here, such as check
                                // boxes and list boxes, are simply enabled or disabled.
                                ctlX.Enabled = bAllowEdit;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// setzt den Text im Control auf selektiert
        /// </summary>
        /// <param name="ctlX"></param>
        public static void SelectEntireText(Control ctlX)
        {
            // Selects from position 0 to the end of the text; an empty text is skipped, as is any
            // type not listed.
            if (!string.IsNullOrEmpty(ctlX.Text))
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDTextBox":
                    case "TextBox":
                    case "TextEdit":
                        ((Controls.IO.SDTextBox)ctlX).SelectionStart = 0;
                        ((Controls.IO.SDTextBox)ctlX).SelectionLength = ctlX.Text.Length;
                        break;
                    case "SDMultiLineTextBox":
                        ((Controls.IO.SDMultiLineTextBox)ctlX).SelectionStart = 0;
                        ((Controls.IO.SDMultiLineTextBox)ctlX).SelectionLength = ctlX.Text.Length;
                        break;
                }
            }
        }

        /// <summary>
        /// entfernt die Selektion wieder vom Text
        /// </summary>
        public static void UnSelectText(Control ctlX)
        {
            // Collapses the selection to position 0, which puts the caret at the start of the
            // text.
            if (!string.IsNullOrEmpty(ctlX.Text))
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDTextBox":
                    case "TextBox":
                    case "TextEdit":
                        ((Controls.IO.SDTextBox)ctlX).SelectionStart = 0;
                        ((Controls.IO.SDTextBox)ctlX).SelectionLength = 0;
                        break;
                    case "SDMultiLineTextBox":
                        ((Controls.IO.SDMultiLineTextBox)ctlX).SelectionStart = 0;
                        ((Controls.IO.SDMultiLineTextBox)ctlX).SelectionLength = 0;
                        break;
                }
            }
        }

        /// <summary>
        /// Methode: Editmodus der Control setzen/lösen
        /// </summary>
        /// <param name="ctlX">zu durchsuchender Container</param>
        /// <param name="bAllowEdit">Datenbearbeitung erlauben</param>
        private static void SetEditMode2(Control ctlX, bool bAllowEdit)
        {
            // Recurses into itself and only toggles ReadOnly, so listed editors stay enabled; text
            // boxes also lose or regain TabStop.
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    SetEditMode2(oCtlX, bAllowEdit);
                }
            }
            else
            {
                if (IsEditableControl(ctlX))
                {
                    switch (ctlX.GetType().Name)
                    {
                        case "SDCombiBox":
                            ((Controls.IO.SDCombiBox)ctlX).ReadOnly = !bAllowEdit;
                            break;
                        case "SDComboBox":
                            ((Controls.IO.SDComboBox)ctlX).ReadOnly = !bAllowEdit;
                            break;
                        case "SDCalcEdit":
                            ((Controls.IO.SDCalcEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                            break;
                        case "SDTextBox":
                            ((Controls.IO.SDTextBox)ctlX).Properties.ReadOnly = !bAllowEdit;
                            ((Controls.IO.SDTextBox)ctlX).TabStop = bAllowEdit;
                            break;
                        case "TextBox":
                            ((TextBox)ctlX).ReadOnly = !bAllowEdit;
                            ((TextBox)ctlX).TabStop = bAllowEdit;
                            break;
                        case "SDMultiLineTextBox":
                            ((Controls.IO.SDMultiLineTextBox)ctlX).Properties.ReadOnly = !bAllowEdit;
                            ((Controls.IO.SDMultiLineTextBox)ctlX).TabStop = bAllowEdit;
                            break;
                        case "SDDateTimePicker":
                            ((Controls.SDDateTimePicker)ctlX).Properties.ReadOnly = !bAllowEdit;
                            break;
                        case "DateEdit":
                            ((DevExpress.XtraEditors.DateEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                            break;
                        case "TimeEdit":
                            ((DevExpress.XtraEditors.TimeEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                            break;
                        case "ComboBoxEdit":
                            ((DevExpress.XtraEditors.ComboBoxEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                            break;
                        case "TextEdit":
                            ((DevExpress.XtraEditors.TextEdit)ctlX).Properties.ReadOnly = !bAllowEdit;
                            break;
                        case "RadioGroup":
                            ((DevExpress.XtraEditors.RadioGroup)ctlX).Properties.ReadOnly = !bAllowEdit;
                            break;
                        default:
                            // Editable types without a read-only state are still enabled or
                            // disabled in this mode.
                            ctlX.Enabled = bAllowEdit;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// prüft ob DataField gefüllt, Feld aber leer ist 
        /// </summary>
        /// <param name="ctlX">Control welches geprüft wird</param>
        public static void CheckInput(Control ctlX)
        {
            // Validates each listed leaf with a non-zero TypeCode through DataHandler.CheckValue,
            // using the ThrowException handling mode and the DataField as field name. There is no
            // catch, so an exception from any check ends the walk and reaches the caller. The
            // combo box is checked by SelectedValue, the text editors by their Text.
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    CheckInput(oCtlX);
                }
            }
            else
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDComboBox":
                        {
                            Controls.IO.SDComboBox cmbtlX = ctlX as Controls.IO.SDComboBox;
                            // A TypeCode of 0 skips the check for this control.
                            if (cmbtlX.TypeCode != 0)
                            {
                                DataHandler.CheckValue(cmbtlX.SelectedValue, DataHandler.CInt2SDType(cmbtlX.TypeCode), "", "", ExHandler.enuExHandling.ThrowException, cmbtlX.DataField);
                            }
                            break;
                        }
                    case "SDTextBox":
                        {
                            Controls.IO.SDTextBox txtX = ctlX as Controls.IO.SDTextBox;
                            if (txtX.TypeCode != 0)
                            {
                                DataHandler.CheckValue(ctlX.Text, DataHandler.CInt2SDType(txtX.TypeCode), "", "", ExHandler.enuExHandling.ThrowException, txtX.DataField);
                            }
                            break;
                        }
                    case "SDCalcEdit":
                        {
                            Controls.IO.SDCalcEdit clcX = ctlX as Controls.IO.SDCalcEdit;
                            if (clcX.TypeCode != 0)
                            {
                                DataHandler.CheckValue(clcX.Text, DataHandler.CInt2SDType(clcX.TypeCode), "", "", ExHandler.enuExHandling.ThrowException, clcX.DataField);
                            }
                            break;
                        }
                    case "SDMultiLineTextBox":
                        {
                            Controls.IO.SDMultiLineTextBox mltxtX = ctlX as Controls.IO.SDMultiLineTextBox;
                            if (mltxtX.TypeCode != 0)
                            {
                                DataHandler.CheckValue(ctlX.Text, DataHandler.CInt2SDType(mltxtX.TypeCode), "", "", ExHandler.enuExHandling.ThrowException, mltxtX.DataField);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// löscht das modifizierte Flag
        /// </summary>
        /// <param name="ctlX">control bei dem das Flag gelöscht wird</param>
        public static void ClearModifiedFlag(Control ctlX)
        {
            // Resets the modified flag of the listed editable leaves, the counterpart of
            // IsModified; other types have no flag to reset.
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    ClearModifiedFlag(oCtlX);
                }
            }
            else
            {
                if (IsEditableControl(ctlX))
                {
                    switch (ctlX.GetType().Name)
                    {
                        case "SDCheckBox":
                            ((Controls.IO.SDCheckBox)ctlX).IsModified = false;
                            break;
                        case "SDCombiBox":
                            ((Controls.IO.SDCombiBox)ctlX).Modified = false;
                            break;
                        case "SDComboBox":
                            ((Controls.IO.SDComboBox)ctlX).IsModified = false;
                            break;
                        case "SDTextBox":
                            ((Controls.IO.SDTextBox)ctlX).IsModified = false;
                            break;
                        case "SDCalcEdit":
                            ((Controls.IO.SDCalcEdit)ctlX).IsModified = false;
                            break;
                        case "SDMultiLineTextBox":
                            ((Controls.IO.SDMultiLineTextBox)ctlX).IsModified = false;
                            break;
                        case "SDDateTimePicker":
                            ((Controls.SDDateTimePicker)ctlX).Modified = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// prüft ob Control editierbar
        /// </summary>
        /// <param name="ctlX"></param>
        /// <returns></returns>
        public static bool IsEditable(Control ctlX)
        {
            // Returns false for types outside IsEditableControl and for disabled controls. After
            // that, only six text and combo types can return true, and only when not read-only, so
            // an enabled SDCheckBox still yields false.
            if (IsEditableControl(ctlX))
            {
                if (!ctlX.Enabled)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            bool isEditable = false;

            switch (ctlX.GetType().Name)
            {
                case "SDCombiBox":
                    isEditable = !((Controls.IO.SDCombiBox)ctlX).ReadOnly;
                    break;
                case "SDComboBox":
                    isEditable = !((Controls.IO.SDComboBox)ctlX).ReadOnly;
                    break;
                case "SDTextBox":
                    isEditable = !((Controls.IO.SDTextBox)ctlX).Properties.ReadOnly;
                    break;
                case "TextBox":
                    isEditable = !((TextBox)ctlX).ReadOnly;
                    break;
                case "SDCalcEdit":
                    isEditable = !((Controls.IO.SDCalcEdit)ctlX).Properties.ReadOnly;
                    break;
                case "SDMultiLineTextBox":
                    isEditable = !((Controls.IO.SDMultiLineTextBox)ctlX).Properties.ReadOnly;
                    break;
            }
            return isEditable;
        }

        #endregion


        #region CheckedListBox

        /// <summary>
        /// setzt die Editierfähigkeit am SDCheckedListBoxControl 
        /// </summary>
        /// <param name="ctlX">Control bei dem die Editierfähigkeit gesetzt wird</param>
        /// <param name="bAllowEdit">gibt ach, ob das Control editierbar sein soll</param>
        public static void SetEditModeCheckedListBox(DevExpress.XtraEditors.CheckedListBoxControl ctlX, bool bAllowEdit)
        {
            // Enables or disables the list and shows it on white when editable, or on the light
            // control colour when not. The derived SD control also has its item colours set.
            ctlX.Enabled = bAllowEdit;
            if (bAllowEdit)
            {
                ctlX.BackColor = System.Drawing.Color.White;
            }
            else
            {
                ctlX.BackColor = System.Drawing.SystemColors.ControlLight;
            }
            if (ctlX is Controls.IO.SDCheckedListBoxControl)
            {
                // nur wenn das Control vom Datentyp SDCheckedListBoxControl ist,
                // werden die für die Hinweise reservierten ForeColors abgefragt
                SetForeColors(ctlX as Controls.IO.SDCheckedListBoxControl, bAllowEdit);
            }
        }

        /// <summary>
        /// setzt die ForeColors am CheckedListBoxControl
        /// </summary>
        /// <param name="ctlX">Control, an dem die ForeColors gesetzt werden sollen</param>
        /// <param name="bAllowEdit">gibt an ob, das Control editierbar sein soll</param>
        public static void SetForeColors(Controls.IO.SDCheckedListBoxControl ctlX, bool bAllowEdit)
        {
            // Items that are not SDCheckedListBoxItem keep their colour. A non-empty Tag gives
            // DarkBlue in both modes; otherwise an item is Gray when not editable and Black when
            // editable. With editing off, items tagged A, empty, empty become DarkBlue, Gray,
            // Gray.
            for (int i = 0; i < ctlX.Items.Count; i++)
            {
                if (ctlX.Items[i] is Controls.IO.SDCheckedListBoxItem)
                {
                    // Für die Hinweise reservierte Farben abfragen.
                    // Auch wenn nicht editiert wird, die Hinweise sollen trotzdem farbig
                    // markiert werden. Es können jedoch Daten im Hintergrund abgefragt werden.
                    Controls.IO.SDCheckedListBoxItem itm = ctlX.Items[i] as Controls.IO.SDCheckedListBoxItem;
                    Color clr = System.Drawing.Color.Black;

                    if (DataHandler.CString(itm.Tag) != "")
                    {
                        // wenn es im "Hintergrund" einen Eintrag in der Tag-Property gibt
                        // wird der Eintrag DarkBlue -"markiert"
                        clr = System.Drawing.Color.DarkBlue;
                    }
                    else
                    {
                        // ist das aktuelle Control nicht editierbar,
                        // wird eine Eintrag mit der Farbe "Gray" dargestellt
                        if (!bAllowEdit)
                        {
                            clr = System.Drawing.Color.Gray;
                        }
                    }
                    itm.ForeColor = clr;
                }
            }
        }

        /// <summary>
        /// sucht den angeforderten Eintrag in der Liste des Controls
        /// </summary>
        /// <param name="ctlX">das zu durchsuchende Control</param>
        /// <param name="sDefault">Default Wert</param>
        public static void SearchList(DevExpress.XtraEditors.CheckedListBoxControl ctlX, string sDefault = "")
        {
            // das eigentlich Such-Logik steht im Überladungs-Member
            int IndexFound = -1;
            // Discards the found index and phrase, for callers that only want the selection moved.
            string UsedPhrase = "";
            SearchList(ctlX, out IndexFound, out UsedPhrase, sDefault);
        }

        /// <summary>
        /// findet ein Element in CheckedListBox und selektiert es
        /// </summary>
        /// <param name="ctlX">das zu durchsuchende Control</param>
        public static void SearchList(DevExpress.XtraEditors.CheckedListBoxControl ctlX, out int IndexFound, out string UsedPhrase, string sDefault = "")
        {
            // Both outputs start at -1 and empty, so cancelling the prompt or finding nothing
            // returns them unchanged.
            IndexFound = -1;
            UsedPhrase = "";

            if (ctlX != null)
            {
                int iStart, iFound;

                InputBoxResult result = frmInputBox.Show("Suchbegriff:", "Liste durchsuchen...", sDefault, null);
                // Nothing changes unless the prompt is confirmed; the phrase is reported even when
                // no item matches.
                if (result.OK)
                {
                    UsedPhrase = result.Text;
                    // Index des aktuell selektierten Eintrages ermitteln:
                    iStart = ctlX.SelectedIndex;

                    // Damit nicht der aktuell markierte Eintrag gefunden wird, also den nächsten Eintrag der die Suche erfüllt mitteilen!
                    // Ausnahme, letztes Element selektiert -> von Listenbeginn suchen
                    if (ctlX.ItemCount > (iStart + 1))
                        iStart++;

                    // Ersten Eintrag ermitteln, welcher den Suchtext enthält:
                    iFound = ctlX.FindItem(iStart, true, e => e.IsFound = e.DisplayText.Contains(result.Text));
                    // Worked example with 10 items: selection 3 starts the search at 4, and no
                    // selection (-1) starts at 0. Selection 9, the last item, stays at 9, so the
                    // last item is tested again. The match test is a case-sensitive Contains on
                    // the display text.
                    if (iFound >= 0)
                    {
                        // markieren:
                        ctlX.SelectedIndex = iFound;

                        IndexFound = iFound;
                    }
                    else
                    {
                        // Suche von Anfang beginnen.
                        // Anders als in der IDS-C2 Variante muss man die Suche nicht per Menü starten,
                        // da man diese abbrechen kann.
                        iFound = ctlX.FindItem(0, true, e => e.IsFound = e.DisplayText.Contains(result.Text));
                        // Wraps around once by starting again at 0. With the selection on item 3
                        // and the only match at item 1, the first pass fails and this pass selects
                        // item 1.
                        if (iFound >= 0)
                        {
                            // markieren:
                            ctlX.SelectedIndex = iFound;

                            IndexFound = iFound;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// sucht den angeforderten Eintrag in der Liste des Controls
        /// </summary>
        /// <param name="ctlX">das zu durchsuchende Control</param>
        /// <param name="sDefault">Default Wert</param>
        public static void SearchList(Controls.IO.SDCheckedListBoxControl ctlX, string sDefault = "")
        {
            int IndexFound = -1;
            string UsedPhrase = "";
            SearchList(ctlX, out IndexFound, out UsedPhrase, sDefault);
        }

        /// <summary>
        /// findet ein Element im SDCheckedListBoxControl und selektiert es
        /// </summary>
        /// <param name="ctlX">Control, welches durchsucht wird</param>
        public static void SearchList(Controls.IO.SDCheckedListBoxControl ctlX, out int IndexFound, out string UsedPhrase, string sDefault = "")
        {
            // Uses the CheckedListBoxControl search, which SDCheckedListBoxControl derives from.
            SearchList(ctlX as DevExpress.XtraEditors.CheckedListBoxControl, out IndexFound, out UsedPhrase, sDefault);
        }


        #endregion

        #region ListBox

        /// <summary>
        /// setzt den SelectionIndex nach der Übergebenen Value auf der am SDComboBox liegenden Collection 
        /// </summary>
        /// <param name="lstX">SDComboBox welche gesucht wird</param>
        /// <param name="val">gibt den Wert welcher gefunden werden soll</param>
        public static void ListBoxLocate(DevExpress.XtraEditors.ListBoxControl lstX, object val)
        {
            // Selects the entry whose value equals val as text, or leaves no selection; exceptions
            // are swallowed.
            try
            {
                lstX.SelectedIndex = -1;
                // Items added directly are probed by selecting each index and reading
                // SelectedValue. When Items is empty, as with a data source, values are read with
                // GetItemValue without changing the selection.
                if (lstX.Items.Count > 0)
                {
                    for (int i = 0; i < lstX.Items.Count; i++)
                    {
                        lstX.SelectedIndex = i;
                        if (lstX.SelectedValue.ToString() == DataHandler.CString(val))
                        {
                            return;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < lstX.ItemCount; i++)
                    {
                        string sValueListItem = DataHandler.CString(lstX.GetItemValue(i));
                        if (sValueListItem == DataHandler.CString(val))
                        {
                            lstX.SelectedIndex = i;
                            return;
                        }
                    }
                }
                // No match: the probing above may have left an item selected, so the selection is
                // cleared.
                lstX.SelectedIndex = -1;
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// sucht in der Doublelistbox nach dem gewünschten Eintrag 
        /// </summary>
        /// <param name="ctlX">die zu durchsuchende DoubleListBox</param>
        public static void SearchList(Controls.IO.SDDoubleListBox ctlX, out int IndexFound, out string UsedPhrase, string sDefault = "")
        {
            // Searches whichever inner list has focus: the second when ListBox2Focused is set,
            // otherwise the first.
            if (ctlX.ListBox2Focused)
                SearchList(ctlX.ListBox2, out IndexFound, out UsedPhrase, sDefault);
            else
                SearchList(ctlX.ListBox1, out IndexFound, out UsedPhrase, sDefault);
        }

        /// <summary>
        /// sucht in der Doublelistbox nach dem gewünschten Eintrag 
        /// </summary>
        /// <param name="ctlX">die zu durchsuchende DoubleListBox</param>
        public static void SearchList(Controls.IO.SDDoubleListBox ctlX, string sDefault = "")
        {
            // Discards the found index and phrase.
            string UsedPhrase = "";
            int IndexFound = -1;
            SearchList(ctlX, out IndexFound, out UsedPhrase, sDefault);
        }

        /// <summary>
        /// Suchroutine für die Standardformulare.
        /// </summary>
        /// <param name="ctlX">Das Control welches durchsucht wird</param>
        /// <param name="sDefault">Default-Wert in der Suche.</param>
        public static void SearchList(DevExpress.XtraEditors.ListBoxControl ctlX, string sDefault = "")
        {
            // das eigentlich Such-Logik steht im Überladungs-Member
            // andere Variante damit das Suchergebnis nicht im Rückgabedatentyp stehen muss.
            int IndexFound;
            string UsedPhrase;

            SearchList(ctlX, out IndexFound, out UsedPhrase, sDefault);
        }

        /// <summary>
        /// sucht in der ListBox nach dem gewünschten Eintrag 
        /// </summary>
        /// <param name="ctlX">die zu durchsuchende ListBox</param>
        public static void SearchList(DevExpress.XtraEditors.ListBoxControl ctlX, out int IndexFound, out string UsedPhrase, string sDefault = "")
        {
            // Same flow as the checked-list search. Outputs start at -1 and empty, the prompt
            // prefills sDefault, and the search begins after the current selection and wraps to
            // the start once. Matching is a case-sensitive Contains on the display text.
            IndexFound = -1;
            UsedPhrase = "";

            if (ctlX != null)
            {
                int iStart, iFound;

                InputBoxResult result = frmInputBox.Show("Suchbegriff:", "Liste durchsuchen...", sDefault, null);
                if (result.OK)
                {
                    UsedPhrase = result.Text;
                    // Index des aktuell selektierten Eintrages ermitteln:
                    iStart = ctlX.SelectedIndex;

                    // Damit nicht der aktuell markierte Eintrag gefunden wird, also den nächsten Eintrag der die Suche erfüllt mitteilen!
                    // Ausnahme, letztes Element selektiert -> von Listenbeginn suchen
                    if (ctlX.ItemCount > (iStart + 1))
                        iStart++;

                    // Ersten Eintrag ermitteln, welcher den Suchtext enthält:
                    iFound = ctlX.FindItem(iStart, true, e => e.IsFound = e.DisplayText.Contains(result.Text));
                    if (iFound >= 0)
                    {
                        // markieren:
                        ctlX.SelectedIndex = iFound;

                        IndexFound = iFound;
                    }
                    else
                    {
                        // Suche von Anfang beginnen.
                        // Anders als in der IDS-C2 Variante muss man die Suche nicht per Menü starten,
                        // da man diese abbrechen kann.
                        iFound = ctlX.FindItem(0, true, e => e.IsFound = e.DisplayText.Contains(result.Text));
                        if (iFound >= 0)
                        {
                            // markieren:
                            ctlX.SelectedIndex = iFound;

                            IndexFound = iFound;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Suchroutine für die Standardformulare.
        /// </summary>
        /// <param name="ctlX">Das Control welches durchsucht wird</param>
        /// <param name="sDefault">Default-Wert in der Suche.</param>
        public static void SearchList(Controls.IO.SDListBox ctlX, string sDefault = "")
        {
            // das eigentlich Such-Logik steht im Überladungs-Member
            // andere Variante damit das Suchergebnis nicht im Rückgabedatentyp stehen muss.
            int IndexFound;
            string UsedPhrase;

            SearchList(ctlX, out IndexFound, out UsedPhrase, sDefault);
        }

        /// <summary>
        /// Suchroutine für die Standardformulare.
        /// </summary>
        /// <param name="ctlX">Das Control welches durchsucht wird</param>
        /// <param name="sDefault">Default-Wert in der Suche.</param>
        public static void SearchList(Controls.IO.SDListBox ctlX, out int IndexFound, out string UsedPhrase, string sDefault = "")
        {
            // die DevExpress Suche verwenden.
            SearchList(ctlX as DevExpress.XtraEditors.ListBoxControl, out IndexFound, out UsedPhrase, sDefault);
        }

        /// <summary>
        /// Suchroutine für die Standardformulare.
        /// </summary>
        /// <param name="ctlX">Das Control welches durchsucht wird</param>
        /// <param name="UsedPhrase">verwendeter Suchbegriff</param>
        /// <param name="sDefault">Default-Wert in der Suche.</param>
        public static void SearchList(Controls.IO.SDTreeList ctlX, out string UsedPhrase, string sDefault = "")
        {
            // Prompts for a phrase, then selects and focuses the first node whose display-column
            // value contains it, case-sensitively. The search always starts at the first node, so
            // repeating the same phrase finds the same node again; with no match the selection is
            // unchanged.
            UsedPhrase = "";
            if (ctlX != null)
            {
                TreeListNode foundNode;
                InputBoxResult result = frmInputBox.Show("Suchbegriff:", "Liste durchsuchen...", sDefault, null);
                if (result.OK)
                {
                    UsedPhrase = result.Text;

                    foundNode = ctlX.FindNode(node => DataHandler.CString(node[ctlX.DisplayColumnFieldName]).Contains(result.Text));
                    if (foundNode != null)
                    {
                        ctlX.SelectedNode = foundNode;
                        // Both the selection and the focus move to the found node.
                        ctlX.SetFocusedNode(foundNode);
                    }
                }
            }
        }

        /// <summary>
        /// Suchroutine für die Standardformulare.
        /// </summary>
        /// <param name="ctlX">Das Control welches durchsucht wird</param>
        /// <param name="sDefault">Default-Wert in der Suche.</param>
        public static void SearchList(Controls.IO.SDTreeList ctlX, string sDefault = "")
        {
            string sUsedPhrase = "";
            SearchList(ctlX, out sUsedPhrase, sDefault);
        }
        #endregion

        #region TreeList

        /// <summary>
        /// filtert den Tree anhand des sFilter-Strings
        /// </summary>
        /// <param name="ctlX">zu filternder Tree</param>
        /// <param name="sFilter">Filterstring</param>
        public static void FilterList(Controls.IO.SDTreeList ctlX, string sFilter)
        {
            // Adds a NotContains condition comparing the display column with sFilter. Conditions
            // accumulate across calls until ClearFilter removes them.
            DevExpress.XtraTreeList.FilterCondition oFCnd = new DevExpress.XtraTreeList.FilterCondition(DevExpress.XtraTreeList.FilterConditionEnum.NotContains);
            oFCnd.Column = ctlX.Columns[ctlX.DisplayColumnFieldName];
            oFCnd.Value1 = sFilter;
            ctlX.FilterConditions.Add(oFCnd);
        }

        /// <summary>
        /// löscht den/die Filter am SDTreeList
        /// </summary>
        /// <param name="ctlX">TreeList an welcher der Filter entfernt wird</param>
        public static void ClearFilter(Controls.IO.SDTreeList ctlX)
        {
            // Removes every filter condition, including any not added by FilterList.
            ctlX.FilterConditions.Clear();
        }

        #endregion

        #region XtraTabControlEx 

        /// <summary>
        /// selektiert das erste Control im angezeigtem Tab
        /// </summary>
        /// <param name="ctlX">TabControl in dem, das erste Element gefunden werden soll</param>
        public static void SelectFirstControl(XtraTabControl ctlX)
        {
            // Focuses the first input control of the visible tab page, as chosen by
            // FindFirstControl. Nothing happens if none qualifies, and errors such as a missing
            // selected page are swallowed.
            try
            {
                Control ctlFirst = FindFirstControl(ctlX.SelectedTabPage);
                if (ctlFirst != null)
                {
                    ctlFirst.Focus();
                }
            }
            catch
            {
                // ignored
            }
        }

        #endregion


        #region DateEdit

        /// <summary>
        /// methode: setzt das Format bei DateEdits auf SQL oder Vista
        /// </summary>
        /// <param name="datX">DateEdit / dt.Edit</param>
        /// <param name="boVistaMode">gibt an ob Format VISTA oder SQL sein soll</param>
        public static void SetupDateEdit(DevExpress.XtraEditors.DateEdit datX, bool boVistaMode)
        {
            // When boVistaMode is false, sets a date-only dd.MM.yyyy format; when true, sets
            // dd.MM.yyyy HH:mm with time editing in the drop-down. In both modes the mask is used
            // as display format, and the calendar options at the end apply.
            string sFormat = "";
            if (!boVistaMode)
            {
                sFormat = "dd.MM.yyyy";
                // BeginUpdate and EndUpdate batch the property changes, so the editor applies them
                // together.
                datX.Properties.BeginUpdate();
                datX.Properties.DisplayFormat.FormatType = FormatType.DateTime;
                datX.Properties.DisplayFormat.FormatString = sFormat;
                datX.Properties.EditFormat.FormatType = FormatType.DateTime;
                datX.Properties.EditFormat.FormatString = sFormat;
                datX.Properties.EditMask = sFormat;
                datX.Properties.Mask.Culture = Thread.CurrentThread.CurrentCulture;
                datX.Properties.Mask.MaskType = MaskType.DateTime;
                datX.Properties.Mask.EditMask = sFormat;
                datX.Properties.Mask.UseMaskAsDisplayFormat = true;
                datX.Properties.VistaDisplayMode = DefaultBoolean.False;
                datX.Properties.VistaEditTime = DefaultBoolean.False;
                datX.Properties.EndUpdate();
            }
            else
            {
                sFormat = "dd.MM.yyyy HH:mm";
                datX.Properties.DisplayFormat.FormatType = FormatType.DateTime;
                datX.Properties.DisplayFormat.FormatString = sFormat;
                datX.Properties.EditFormat.FormatType = FormatType.DateTime;
                datX.Properties.EditFormat.FormatString = sFormat;
                datX.Properties.EditMask = sFormat;
                datX.Properties.Mask.Culture = Thread.CurrentThread.CurrentCulture;
                datX.Properties.Mask.MaskType = MaskType.DateTime;
                datX.Properties.Mask.ShowPlaceHolders = true;
                // This second MaskType assignment replaces the first, so the advancing-caret
                // date-time mask is what remains in this mode.
                datX.Properties.Mask.MaskType = MaskType.DateTimeAdvancingCaret;
                datX.Properties.Mask.EditMask = sFormat;
                datX.Properties.Mask.UseMaskAsDisplayFormat = true;
                datX.Properties.VistaDisplayMode = DefaultBoolean.True;
                datX.Properties.VistaEditTime = DefaultBoolean.True;
            }
            // Week numbers, the Today and Clear buttons and holiday highlighting are turned on in
            // both modes.
            datX.Properties.ShowWeekNumbers = true;
            datX.Properties.ShowToday = true;
            datX.Properties.ShowClear = true;
            datX.Properties.HighlightHolidays = true;
        }

        /// <summary>
        /// methode: setzt das Masken Feld des DateEdits anhand des Zuweisungsobjektes zurück
        /// </summary>
        /// <param name="datX">DateEdit / dt.Edit / welches gereinigt werden soll</param>
        public static void ClearDateEdit(DevExpress.XtraEditors.DateEdit datX)
        {
            // Resets display and edit formats to a date-only dd.MM.yyyy pattern.
            // UseMaskAsDisplayFormat is off, so the display format, not the mask, shapes the shown
            // value. The date value and the Vista options are not touched.
            string sFormat = "dd.MM.yyyy";
            datX.Properties.BeginUpdate();
            datX.Properties.DisplayFormat.Reset();
            datX.Properties.EditFormat.Reset();

            datX.Properties.DisplayFormat.FormatType = FormatType.DateTime;
            datX.Properties.DisplayFormat.FormatString = sFormat;
            datX.Properties.EditFormat.FormatType = FormatType.DateTime;
            datX.Properties.EditFormat.FormatString = sFormat;

            // The mask changes are batched inside the properties batch and closed in reverse
            // order.
            datX.Properties.Mask.BeginUpdate();
            datX.Properties.Mask.MaskType = MaskType.DateTime;
            datX.Properties.Mask.EditMask = sFormat;
            datX.Properties.Mask.UseMaskAsDisplayFormat = false;

            datX.Properties.Mask.EndUpdate();
            datX.Properties.EndUpdate();
        }
        #endregion
        
        #region XtraBar

        /// <summary>
        /// methode: setzt den Standard-Font an die Menü-Einträge (alle möglichen) des Main-Menüs
        /// </summary>
        public static void AssignFontToContextMenuStrip(ContextMenuStrip mnuStrip, Font font)
        {
            // Sets the given font on each top-level item; items in sub-menus are not visited.
            // Errors go to ExHandlerFunctions with the ShowErrorMessage mode.
            try
            {
                for (int i = 0; i < mnuStrip.Items.Count; i++)
                {
                    mnuStrip.Items[i].Font = font;
                }
            }
            catch (Exception ex)
            {
                ExHandlerFunctions.HandleException(ex, nameof(ScreenHandler), ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Builds one font from the first item's font, fontName and, when given, fontSize, and
        /// reuses it for every item. The value -1 marks "no size", which selects the two-argument
        /// FontHelper call; an empty strip does nothing.
        /// </summary>
        public static void AssignFontToContextMenuStrip(ContextMenuStrip mnuStrip, string fontName, float fontSize = -1f)
        {
            try
            {
                Font oFont = null;
                for (int i = 0; i < mnuStrip.Items.Count; i++)
                {
                    if (oFont == null)
                    {
                        oFont = fontSize == -1f ? FontHelper.GetFontFromFont(mnuStrip.Items[i].Font, fontName) : FontHelper.GetFontFromFont(mnuStrip.Items[i].Font, fontName, fontSize);
                    }

                    mnuStrip.Items[i].Font = oFont;
                }
            }
            catch (Exception ex)
            {
                ExHandlerFunctions.HandleException(ex, nameof(ScreenHandler), ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// methode: setzt die Menu-Symbole an jeden Menu-Eintrag anhand der Benennung der Menu-Einträge
        /// </summary>
        /// <param name="mnuStrip">Menu-Strip welcher bearbeitet wird</param>
        /// <param name="ImageList16">Image liste mit 16 Pixel Bildern</param>
        public static void AssignImageToContextMenuStrip(ContextMenuStrip mnuStrip, ImageList ImageList16)
        {
            // Assigns an image from ImageList16 by item name. The first matching rule wins, items
            // without a match keep their image, and only top-level items are visited. IndexOf(...)
            // > 1 requires the fragment to start at position 2 or later: mnu_Save gives 3 and
            // matches, while a name starting with _Save gives 0 and does not.
            try
            {
                for (int i = 0; i < mnuStrip.Items.Count; i++)
                {
                    if (mnuStrip.Items[i].Name.IndexOf("_Save") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 49);
                    }
                    else if (string.Compare(mnuStrip.Items[i].Name, "mnuAttachment_Add", false) == 0)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 23);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Remove") > 1 || mnuStrip.Items[i].Name.IndexOf("_DeleteLine") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 92);
                    }
                    else if (mnuStrip.Items[i].Name == "cmnuDocEdit" || mnuStrip.Items[i].Name.IndexOf("_Edit") > 1)
                    {
                        // Because the rules are tried in order, cmnu_Edit_Copy matches this _Edit
                        // rule and never reaches the _Copy rule further down.
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 22);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("Decrease") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 66);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("Increase") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 67);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Article") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 94);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Assembly") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 68);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Calculation") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 7);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Object") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 65);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("Character") > 1 || mnuStrip.Items[i].Name.IndexOf("Charakter") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 87);
                    }
                    else if (mnuStrip.Items[i].Name == "cmnuView_Change")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 96);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Cut") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 85);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Paste") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 86);
                    }
                    else if (mnuStrip.Items[i].Name.IndexOf("_Copy") > 1)
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 18);
                    }
                    else if (mnuStrip.Items[i].Name == "Export")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 25);
                    }
                    else if (mnuStrip.Items[i].Name == "Print")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 45);
                    }
                    else if (mnuStrip.Items[i].Name == "SaveLayout")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 35);
                    }
                    else if (mnuStrip.Items[i].Name == "RestoreLayout")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 30);
                    }
                    else if (mnuStrip.Items[i].Name == "DeleteLayout")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 56);
                    }
                    else if (mnuStrip.Items[i].Name == "DMSFileAttachment")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 128);
                    }
                    else if (mnuStrip.Items[i].Name == "DMSFreeFile")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 36);
                    }
                    else if (mnuStrip.Items[i].Name == "DMSEditFile")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 22);
                    }
                    else if (mnuStrip.Items[i].Name == "RefreshTree")
                    {
                        mnuStrip.Items[i].Image = ImageLoader.GetImageFromList(ImageList16, 46);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped together with the method name and shown through
                // ExHandlerFunctions instead of being thrown.
                ItemNotNotFoundException e = new ItemNotNotFoundException(
                    "AssignImageToContextMenuStrip - GetImageFromList", ex);
                ExHandlerFunctions.HandleException(e, nameof(ScreenHandler), ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// gibt die richtige Größe an Image aufgrund der aktuellen Button-Größe
        /// </summary>
        /// <param name="button">zu überprüfender Button</param>
        /// <param name="imageIndex">Für Auswahl der Grafik benötigter Index</param>
        /// <param name="ImageList16">Image Liste mit Grafiken in 16 x 16 Pixel Größe</param>
        /// <param name="ImageList32">Image Liste mit Grafiken in 32 x 32 Pixel Größe</param>
        /// <returns>Grafik</returns>
        private static Image GetCorrectImage(DevExpress.XtraEditors.SimpleButton button, int imageIndex, ImageList ImageList16, ImageList ImageList32)
        {
            // The 16-pixel list is used when either side is 39 or less, and the 32-pixel list only
            // when both sides are 40 or more: 40 by 40 gets the large image, 80 by 30 the small
            // one. The same index is used in both lists, so they must hold matching images at the
            // same positions.
            Image bimg = null;
            if ((button.Width <= 39) || (button.Height <= 39))
                bimg = ImageLoader.GetImageFromList(ImageList16, imageIndex);
            else
                bimg = ImageLoader.GetImageFromList(ImageList32, imageIndex);

            return bimg;
        }

        /// <summary>
        /// methode: setzt die Grafik am Button - abhängig von der Button Größe aus den ImageListen auf das Control
        /// </summary>
        /// <param name="btnX">zu prüfendes Button Control</param>
        /// <param name="ImageList16">Image Liste mit Grafiken in 16 x 16 Pixel Größe</param>
        /// <param name="ImageList32">Image Liste mit Grafiken in 32 x 32 Pixel Größe</param>
        public static void AssignImageToButton(DevExpress.XtraEditors.SimpleButton btnX, ImageList ImageList16, ImageList ImageList32)
        {
            // Buttons with a caption are skipped, so only image-only buttons receive an image. The
            // image is picked by exact, case-sensitive button name, several names may share one
            // index, and an unknown name keeps its image.
            try
            {
                if (!string.IsNullOrEmpty(btnX.Text))
                {
                    return;
                }

                switch (btnX.Name)
                {
                    case "btnNew1":
                    case "btnNew2":
                    case "btnNew3":
                    case "btnNew4":
                    case "btnNew":
                    case "btnNewObject":
                        btnX.Image = GetCorrectImage(btnX, 38, ImageList16, ImageList32);
                        break;

                    case "btnArticleDeeplink":
                        btnX.Image = GetCorrectImage(btnX, 61, ImageList16, ImageList32);
                        break;

                    case "btnAssembly":
                        btnX.Image = GetCorrectImage(btnX, 78, ImageList16, ImageList32);
                        break;
                    case "btnPrintDocs":
                        btnX.Image = GetCorrectImage(btnX, 105, ImageList16, ImageList32);
                        break;
                    case "btnSDMap":
                        btnX.Image = GetCorrectImage(btnX, 132, ImageList16, ImageList32);
                        break;

                    case "btnEdit1":
                    case "btnEdit2":
                    case "btnEdit3":
                    case "btnEdit4":
                    case "btnEdit":
                        btnX.Image = GetCorrectImage(btnX, 22, ImageList16, ImageList32);
                        break;

                    case "btnDelete1":
                    case "btnDelete2":
                    case "btnDelete3":
                    case "btnDelete4":
                    case "btnDelete":
                        btnX.Image = GetCorrectImage(btnX, 56, ImageList16, ImageList32);
                        break;

                    case "btnCopy":
                    case "btnCopy1":
                    case "btnCopy2":
                    case "btnCopy3":
                    case "btnCopy4":
                        btnX.Image = GetCorrectImage(btnX, 18, ImageList16, ImageList32);
                        break;

                    case "btnCheck":
                    case "btnCheck1":
                    case "btnCheck2":
                    case "btnOk":
                        btnX.Image = GetCorrectImage(btnX, 40, ImageList16, ImageList32);
                        break;

                    case "btnOkAndNew":
                        btnX.Image = GetCorrectImage(btnX, 105, ImageList16, ImageList32);
                        break;

                    case "btnAdd":
                    case "btnAdd1":
                        btnX.Image = GetCorrectImage(btnX, 101, ImageList16, ImageList32);
                        break;
                    case "btnCancel":
                        btnX.Image = GetCorrectImage(btnX, 15, ImageList16, ImageList32);
                        break;

                    case "btnDocConvertTo":
                        btnX.Image = GetCorrectImage(btnX, 107, ImageList16, ImageList32);
                        break;

                    case "btnContacts":
                        btnX.Image = GetCorrectImage(btnX, 59, ImageList16, ImageList32);
                        break;

                    case "btnRefresh":
                        btnX.Image = GetCorrectImage(btnX, 46, ImageList16, ImageList32);
                        break;

                    case "btnSearch":
                    case "btnFind":
                    case "btnFilter":
                        btnX.Image = GetCorrectImage(btnX, 50, ImageList16, ImageList32);
                        break;

                    case "btnInfo":
                        btnX.Image = GetCorrectImage(btnX, 31, ImageList16, ImageList32);
                        break;

                    case "btnNext":
                        btnX.Image = GetCorrectImage(btnX, 27, ImageList16, ImageList32);
                        break;

                    case "btnPrevious":
                        btnX.Image = GetCorrectImage(btnX, 3, ImageList16, ImageList32);
                        break;

                    case "btnPrint":
                    case "btnPrint2":
                    case "btnPrint3":
                    case "btnFinishCashSale":
                        btnX.Image = GetCorrectImage(btnX, 45, ImageList16, ImageList32);
                        break;

                    case "btnDocumentHistory":
                        btnX.Image = GetCorrectImage(btnX, 28, ImageList16, ImageList32);
                        break;

                    case "btnStandardSupplier":
                        btnX.Image = GetCorrectImage(btnX, 1, ImageList16, ImageList32);
                        break;

                    case "btnAnalyse":
                        btnX.Image = GetCorrectImage(btnX, 14, ImageList16, ImageList32);
                        break;

                    case "btnArrowLeft":
                        btnX.Image = GetCorrectImage(btnX, 66, ImageList16, ImageList32);
                        break;

                    case "btnArrowRight":
                        btnX.Image = GetCorrectImage(btnX, 67, ImageList16, ImageList32);
                        break;

                    case "btnEuro":
                        btnX.Image = GetCorrectImage(btnX, 16, ImageList16, ImageList32);
                        break;
                    case "btnAppointment":
                    case "btnCalendar":
                        btnX.Image = GetCorrectImage(btnX, 2, ImageList16, ImageList32);
                        break;

                    case "btnSend":
                        btnX.Image = GetCorrectImage(btnX, 52, ImageList16, ImageList32);
                        break;

                    case "btnCollectDeliveryNotes":
                        btnX.Image = GetCorrectImage(btnX, 105, ImageList16, ImageList32);
                        break;

                    case "btnPreview":
                    case "btnShowDoc":
                    case "btnShowDoc1":
                    case "btnShowDoc2":
                    case "btnShowDoc3":
                        btnX.Image = GetCorrectImage(btnX, 76, ImageList16, ImageList32);
                        break;

                    case "btnPocketPC":
                        btnX.Image = GetCorrectImage(btnX, 42, ImageList16, ImageList32);
                        break;

                    case "btnRecieve":
                        btnX.Image = GetCorrectImage(btnX, 80, ImageList16, ImageList32);
                        break;

                    case "btnChangeSum":
                        btnX.Image = GetCorrectImage(btnX, 7, ImageList16, ImageList32);
                        break;

                    case "btnCouldbe":
                        btnX.Image = GetCorrectImage(btnX, 83, ImageList16, ImageList32);
                        break;

                    case "btnCharts":
                        btnX.Image = GetCorrectImage(btnX, 29, ImageList16, ImageList32);
                        break;

                    case "btnToday":
                        btnX.Image = GetCorrectImage(btnX, 8, ImageList16, ImageList32);
                        break;

                    case "btnWorkWeek":
                        btnX.Image = GetCorrectImage(btnX, 11, ImageList16, ImageList32);
                        break;

                    case "btnWholeWeek":
                        btnX.Image = GetCorrectImage(btnX, 10, ImageList16, ImageList32);
                        break;

                    case "btnScheduler":
                        btnX.Image = GetCorrectImage(btnX, 32, ImageList16, ImageList32);
                        break;

                    case "btnMonth":
                        btnX.Image = GetCorrectImage(btnX, 9, ImageList16, ImageList32);
                        break;

                    case "btnAddLine":
                        btnX.Image = GetCorrectImage(btnX, 101, ImageList16, ImageList32);
                        break;

                    case "btnCreateDataSheet":
                    case "btnCreateStatusSheet":
                        btnX.Image = GetCorrectImage(btnX, 60, ImageList16, ImageList32);
                        break;

                    case "btnOpenFile":
                        btnX.Image = GetCorrectImage(btnX, 41, ImageList16, ImageList32);
                        break;

                    case "btnNullAll":
                        btnX.Image = GetCorrectImage(btnX, 103, ImageList16, ImageList32);
                        break;

                    case "btnCheckFile":
                        btnX.Image = GetCorrectImage(btnX, 88, ImageList16, ImageList32);
                        break;

                    case "btnXMLExport":
                        btnX.Image = GetCorrectImage(btnX, 25, ImageList16, ImageList32);
                        break;

                    case "btnXMLImport":
                        btnX.Image = GetCorrectImage(btnX, 30, ImageList16, ImageList32);
                        break;

                    case "btnShowArticle":
                        btnX.Image = GetCorrectImage(btnX, 64, ImageList16, ImageList32);
                        break;

                    case "btnShowAdress":
                    case "btnShowAdressAlternate":
                    case "btnShowAlternateAdress":
                    case "btnShowAdressTransmitted":
                        btnX.Image = GetCorrectImage(btnX, 17, ImageList16, ImageList32);
                        break;

                    case "btnShowSpecification":
                        btnX.Image = GetCorrectImage(btnX, 116, ImageList16, ImageList32);
                        break;

                    case "btnDocumentOptions":
                    case "btnOptions":
                    case "btnRecurrenceDetails":
                        btnX.Image = GetCorrectImage(btnX, 74, ImageList16, ImageList32);
                        break;

                    case "btnAdditionalFunctions":
                        btnX.Image = GetCorrectImage(btnX, 73, ImageList16, ImageList32);
                        break;

                    case "btnGenerateServiceOrder":
                        btnX.Image = GetCorrectImage(btnX, 33, ImageList16, ImageList32);
                        break;

                    case "btnSelectUnselect":
                        btnX.Image = GetCorrectImage(btnX, 96, ImageList16, ImageList32);
                        break;

                    case "btnShowObject":
                    case "btnObjectDetails":
                        btnX.Image = GetCorrectImage(btnX, 65, ImageList16, ImageList32);
                        break;

                    case "btnExport":
                        btnX.Image = GetCorrectImage(btnX, 94, ImageList16, ImageList32);
                        break;

                    case "btnScanner":
                        btnX.Image = GetCorrectImage(btnX, 127, ImageList16, ImageList32);
                        break;

                    case "btnPivotGrid":
                        btnX.Image = GetCorrectImage(btnX, 113, ImageList16, ImageList32);
                        break;

                    case "btnArticleList":
                        btnX.Image = GetCorrectImage(btnX, 68, ImageList16, ImageList32);
                        break;

                    case "btnActivity":
                        btnX.Image = GetCorrectImage(btnX, 115, ImageList16, ImageList32);
                        break;

                    case "btnGenerateAES":
                        btnX.Image = GetCorrectImage(btnX, 34, ImageList16, ImageList32);
                        break;

                    case "btnGetCertificate":
                        btnX.Image = GetCorrectImage(btnX, 75, ImageList16, ImageList32);
                        break;

                    case "btnLabelsPrint":
                        btnX.Image = GetCorrectImage(btnX, 71, ImageList16, ImageList32);
                        break;

                    case "btnSHKConnect":
                        btnX.Image = GetCorrectImage(btnX, 126, ImageList16, ImageList32);
                        break;
                    case "btnShowDirectory":
                        btnX.Image = GetCorrectImage(btnX, 41, ImageList16, ImageList32);
                        break;

                    default:

                        // Names outside the list that contain btnFont, such as btnFontBold, share
                        // one image.
                        if (btnX.Name.Contains("btnFont"))
                        {
                            btnX.Image = GetCorrectImage(btnX, 97, ImageList16, ImageList32);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are wrapped together with the method name and shown through
                // ExHandlerFunctions instead of being thrown.
                ItemNotNotFoundException e = new ItemNotNotFoundException(
                    "AssignImageToButton - GetCorrectImage", ex);
                ExHandlerFunctions.HandleException(e, nameof(ScreenHandler), ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// methode: setzt den Standard-Font an die Menü-Einträge (aller möglichen) des Main-Menüs
        /// </summary>
        /// <param name="bMX">BarManager, an dessen Einträgen der Font gesetzt wird</param>
        /// <param name="font">zu setzender Font</param>
        public static void AssignFontToBar(BarManager bMX, Font font)
        {
            // Gives every item of the bar manager the same font object, for both its normal and
            // its disabled appearance.
            try
            {
                for (int i = 0; i < bMX.Items.Count; i++)
                {
                    bMX.Items[i].Appearance.Font = font;
                    bMX.Items[i].AppearanceDisabled.Font = font;
                }
            }
            catch (Exception ex)
            {
                ExHandlerFunctions.HandleException(ex, nameof(ScreenHandler), ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// Derives one font from the first item's appearance font, using the global default name
        /// and size, then shares it across all items; an empty manager is left alone.
        /// </summary>
        public static void AssignFontToBar(BarManager bMX)
        {
            try
            {
                Font font = null;

                for (int i = 0; i < bMX.Items.Count; i++)
                {
                    if (font == null)
                    {
                        font = FontHelper.GetFontFromFont(bMX.Items[i].Appearance.Font, GlobalSettings.WinFormsDefaultFontName, GlobalSettings.WinFormsDefaultFontSize);
                    }

                    bMX.Items[i].Appearance.Font = font;
                    bMX.Items[i].AppearanceDisabled.Font = font;
                }
            }
            catch (Exception ex)
            {
                ExHandlerFunctions.HandleException(ex, nameof(ScreenHandler), ExHandler.enuExHandling.ShowErrorMessage);
            }
        }

        /// <summary>
        /// methode: setzt die Menu-Symbole an jeden Menu-Eintrag anhand der Benennung der Menu-Einträge
        /// </summary>
        /// <param name="bMX">BarManager des Hauptmenüs</param>
        /// <param name="ImageList16">Image liste mit 16 Pixel Bildern</param>
        public static void AssignImageToBar(BarManager bMX, ImageList ImageList16)
        {
            // Sets each bar item's ImageIndex from ImageList16 by name fragment, with the same
            // position-2-or-later rule as the context-menu version. The first chain is exclusive.
            // In its final branch, the _Export test stands alone, so later tests can still replace
            // its index, and the same holds for _Article.
            try
            {
                for (int i = 0; i < bMX.Items.Count; i++)
                {
                    if (bMX.Items[i].Name.IndexOf("_New") > 1)
                    {
                        bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 69);
                    }
                    else if (bMX.Items[i].Name.IndexOf("_Search") > 1)
                    {
                        bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 50);
                    }
                    else if (bMX.Items[i].Name.IndexOf("_Edit") > 1)
                    {
                        bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 22);
                    }
                    else if (bMX.Items[i].Name.IndexOf("_Copy") > 1)
                    {
                        bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 18);
                    }
                    else if (bMX.Items[i].Name == "mnuDoc_Delete" || bMX.Items[i].Name == "mnuTable_Delete" || bMX.Items[i].Name == "mnuEdit_DeleteLine" || bMX.Items[i].Name == "mnu_SpecificationBooks_Delete")
                    {
                        bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 92);
                    }
                    else if (bMX.Items[i].Name == "mnuDoc_XmlInvoice")
                    {
                        bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 117);
                    }
                    else if (bMX.Items[i].Name.IndexOf("_Save") > 1)
                    {
                        bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 49);
                    }
                    else
                    {
                        if (bMX.Items[i].Name.IndexOf("_Export") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 48);
                        }
                        // Worked example: mnu_ExportEDI first gets the export index, then falls
                        // through the tests below to the _ExportEDI test, which replaces it.
                        // mnuFile_Export matches nothing further and keeps the export index.
                        if (bMX.Items[i].Name.IndexOf("_Preview") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 76);
                        }
                        else if (bMX.Items[i].Name.IndexOf("_Object") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 65);
                        }
                        else if (bMX.Items[i].Name.IndexOf("_Background") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 98);
                        }
                        else if (bMX.Items[i].Name.IndexOf("_Print") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 45);
                        }
                        else if (bMX.Items[i].Name.IndexOf("_PrintLabels") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 71);
                        }
                        else if (bMX.Items[i].Name.IndexOf("_Close") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 15);
                        }
                        else if (bMX.Items[i].Name.IndexOf("_InfoWin") > 1)
                        {
                            bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 31);
                        }
                        else
                        {
                            if (bMX.Items[i].Name.IndexOf("_Article") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 94);
                            }
                            // A name containing _ArticleDispo also matched the _Article test
                            // above, and this test then replaces that index.
                            if (bMX.Items[i].Name.IndexOf("_ArticleDispo") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 119);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Assembly") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 68);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Calculation") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 7);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Appointment") > 1 || bMX.Items[i].Name.IndexOf("_Calendar") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 2);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Activity") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 115);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_OrderDetails") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 7);
                            }
                            else if (bMX.Items[i].Name == "mnuView_Zoom")
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 84);
                            }
                            else if (bMX.Items[i].Name == "mnuOptions_DocHistory")
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 28);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Cut") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 85);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Paste") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 86);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Character") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 87);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Attachment") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 23);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Table") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 32);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Delete_Rows") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 90);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Insert_Row") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 89);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_PageSetup") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 35);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Properties") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 73);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_Image") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 91);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_IndentIncrease") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 67);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_IndentDecrease") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 66);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_BookOut") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 95);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_SaveGridLayout") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 35);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_RestoreGridLayout") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 30);
                            }
                            else if (bMX.Items[i].Name.IndexOf("_ExportEDI") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 121);
                            }
                            else if (bMX.Items[i].Name.IndexOf("File_UGL") > 1 || bMX.Items[i].Name.IndexOf("ExportUGL") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 122);
                            }
                            else if (bMX.Items[i].Name.IndexOf("File_GAEB") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 123);
                            }
                            else if (bMX.Items[i].Name.IndexOf("File_Oenorm") > 1 || bMX.Items[i].Name.IndexOf("ImportOenorm") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 125);
                            }
                            else if (bMX.Items[i].Name.IndexOf("IDSInterface") > 1)
                            {
                                bMX.Items[i].ImageIndex = ImageLoader.GetImageIndexFromList(ImageList16, 126);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ItemNotNotFoundException e = new ItemNotNotFoundException(
                    "AssignImageToBar - GetImageIndexFromList", ex);
                ExHandlerFunctions.HandleException(e, nameof(ScreenHandler), ExHandler.enuExHandling.ShowErrorMessage);
            }
        }
        #endregion

        #region Bind form
        /// <summary>
        /// holt den benötigten String für Funktionsaufruf von Form 
        /// </summary>
        /// <param name="frmX">zu durchsuchendes Form</param>
        public static ParamString AcceptParamStringFromForm(DevExpress.XtraEditors.XtraForm frmX, ParamString Param)
        {
            // Walks the form's controls and writes each bound leaf's value into Param under its
            // DataField, returning the same Param instance. The inner walk has no catch, so the
            // first error ends it, and values written so far stay in Param.
            try
            {
                foreach (Control oCtlX in frmX.Controls)
                {
                    AcceptParamStringFromControl(oCtlX, Param);
                }
            }
            catch
            {
                // ignored
            }
            return Param;
        }

        /// <summary>
        /// holt den benötigten String für Funktionsaufruf von Form
        /// </summary>
        /// <param name="ctlX">zu durchsuchendes Control</param>
        private static void AcceptParamStringFromControl(Control ctlX, ParamString ParamX)
        {
            // Leaves with an empty DataField are skipped. Check boxes write Checked as True or
            // False text, combo boxes the result of AcceptFromComboBox, text editors their Text,
            // and the date picker its EditValue object.
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    AcceptParamStringFromControl(oCtlX, ParamX);
                }
            }
            else
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDCheckBox":
                    {
                        Controls.IO.SDCheckBox chkX = ctlX as Controls.IO.SDCheckBox;

                        if (chkX.DataField.Length > 0)
                        {
                            ParamX.SetValue(chkX.DataField, chkX.Checked.ToString());
                        }

                        break;
                    }
                    case "SDCombiBox":
                    {
                        Controls.IO.SDCombiBox cmbbr = ctlX as Controls.IO.SDCombiBox;

                        if (cmbbr.DataField.Length > 0)
                        {
                            ParamX.SetValue(cmbbr.DataField, cmbbr.Text);
                        }

                        break;
                    }
                    case "SDComboBox":
                    {
                        Controls.IO.SDComboBox cmbX = ctlX as Controls.IO.SDComboBox;

                        if (cmbX.DataField.Length > 0)
                        {
                            // Combo boxes go through AcceptFromComboBox, so a selected value takes
                            // precedence over the displayed text.
                            ParamX.SetValue(cmbX.DataField, AcceptFromComboBox(cmbX));
                        }

                        break;
                    }
                    case "SDTextBox":
                    {
                        Controls.IO.SDTextBox txtX = ctlX as Controls.IO.SDTextBox;

                        if (txtX.DataField.Length > 0)
                        {
                            ParamX.SetValue(txtX.DataField, ctlX.Text);
                        }

                        break;
                    }
                    case "SDCalcEdit":
                    {
                        Controls.IO.SDCalcEdit calcX = ctlX as Controls.IO.SDCalcEdit;

                        if (calcX.DataField.Length > 0)
                        {
                            ParamX.SetValue(calcX.DataField, ctlX.Text);
                        }

                        break;
                    }
                    case "SDMultiLineTextBox":
                    {
                        Controls.IO.SDMultiLineTextBox mtxtX = ctlX as Controls.IO.SDMultiLineTextBox;
                        if (mtxtX.DataField.Length > 0)
                        {
                            ParamX.SetValue(mtxtX.DataField, ctlX.Text);
                        }
                        break;
                    }
                    case "SDDateTimePicker":
                    {
                        Controls.SDDateTimePicker dttmCtlX = ctlX as Controls.SDDateTimePicker;
                        if (dttmCtlX.DataField.Length > 0)
                        {
                            // The date picker writes its EditValue object, which may be a DateTime
                            // or null, not a string.
                            ParamX.SetValue(dttmCtlX.DataField, dttmCtlX.EditValue);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// holt den benötigten DataRow für Funktionsaufruf von Form 
        /// </summary>
        /// <param name="frmX">zu durchsuchendes Form</param>
        public static DataRow AcceptDataRowFromForm(Form frmX, DataRow dr)
        {
            // Writes each bound leaf's value into dr by DataField and returns dr. A failure, such
            // as a DataField that is not a column of the table, ends the walk and its message is
            // shown; columns set before it keep their new values.
            try
            {
                foreach (Control oCtlX in frmX.Controls)
                {
                    AcceptDataRowFromControl(oCtlX, dr);
                }
            }
            catch (Exception ex)
            {
                SDMessageBox.Show(ex.Message);
            }

            return dr;
        }

        /// <summary>
        /// holt den benötigten DataRow für Funktionsaufruf von Control
        /// </summary>
        /// <param name="ctlX">zu durchsuchender Container</param>
        private static void AcceptDataRowFromControl(Control ctlX, DataRow dr)
        {
            if (IsContainerControl(ctlX))
            {
                foreach (Control oCtlX in ctlX.Controls)
                {
                    AcceptDataRowFromControl(oCtlX, dr);
                }
            }
            else
            {
                switch (ctlX.GetType().Name)
                {
                    case "SDCheckBox":
                    {
                        Controls.IO.SDCheckBox chkX = ctlX as Controls.IO.SDCheckBox;

                        if (chkX.DataField.Length > 0)
                        {
                            // Check box and combo box values are converted with DataHandler.CVal
                            // to the column's type, as mapped by CSystem2SDType. Text editors and
                            // the date picker assign their value as it is.
                            dr[chkX.DataField] = DataHandler.CVal(chkX.Checked, DataHandler.CSystem2SDType(dr.Table.Columns[chkX.DataField].DataType));
                        }

                        break;
                    }
                    case "SDCombiBox":
                    {
                        Controls.IO.SDCombiBox cmbbr = ctlX as Controls.IO.SDCombiBox;
                        if (cmbbr.DataField.Length > 0)
                        {
                            dr[cmbbr.DataField] = cmbbr.Text;
                        }

                        break;
                    }
                    case "SDComboBox":
                    {
                        Controls.IO.SDComboBox cmbX = ctlX as Controls.IO.SDComboBox;

                        if (cmbX.DataField.Length > 0)
                        {
                            dr[cmbX.DataField] = DataHandler.CVal(AcceptFromComboBox(cmbX), DataHandler.CSystem2SDType(dr.Table.Columns[cmbX.DataField].DataType));
                        }

                        break;
                    }
                    case "SDTextBox":
                    {
                            Controls.IO.SDTextBox txtX = ctlX as Controls.IO.SDTextBox;
                            if (txtX.DataField.Length > 0)
                            {
                                dr[txtX.DataField] = ctlX.Text;
                            }

                            break;
                        }
                    case "SDCalcEdit":
                    {
                        Controls.IO.SDCalcEdit calcX = ctlX as Controls.IO.SDCalcEdit;

                        if (calcX.DataField.Length > 0)
                        {
                            dr[calcX.DataField] = ctlX.Text;
                        }

                        break;
                    }
                    case "SDMultiLineTextBox":
                    {
                        Controls.IO.SDMultiLineTextBox mtxtX = ctlX as Controls.IO.SDMultiLineTextBox;
                        if (mtxtX.DataField.Length > 0)
                        {
                            dr[mtxtX.DataField] = ctlX.Text;
                        }

                        break;
                    }
                    case "SDDateTimePicker":
                    {
                        Controls.SDDateTimePicker dttmCtlX = ctlX as Controls.SDDateTimePicker;
                        if (dttmCtlX.DataField.Length > 0)
                        {
                            dr[dttmCtlX.DataField] = dttmCtlX.EditValue;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// übergibt Informationen aus Übergabedatenclass in das Formular 
        /// </summary>
        /// <param name="frmX">Zielform</param>
        /// <param name="Param">Übergabedatenclass</param>
        public static void DisplayParamStringAtForm(Form frmX, ParamString Param)
{
	// Fills the form's bound controls from Param; errors are swallowed.
	try
	{
		foreach (Control oCtlX in frmX.Controls)
		{
			DisplayParamStringAtControl(oCtlX, Param);
		}
	}
	catch
	{
		// ignored
	}
}

/// <summary>
/// übergibt Informationen aus Übergabedatenclass in das Control 
/// </summary>
/// <param name="ctlX">Zielcontainer</param>
/// <param name="Param">Übergabedatenclass</param>
public static void DisplayParamStringAtControl(Control ctlX, ParamString Param)
{
	// Each bound leaf gets Param's value for its DataField and then has its modified flag cleared,
	// so loaded values are not reported by IsModified. A calculator value that
	// DataHandler.IsNumeric accepts becomes a double EditValue; any other text is set as Text.
	if (IsContainerControl(ctlX))
	{
		foreach (Control oCtlX in ctlX.Controls)
		{
			DisplayParamStringAtControl(oCtlX, Param);
		}
	}
	else
	{
		switch (ctlX.GetType().Name)
		{
			case "SDCheckBox":
			{
				Controls.IO.SDCheckBox oChkX = ctlX as Controls.IO.SDCheckBox;

				if (oChkX.DataField.Length > 0)
				{
					oChkX.Checked = DataHandler.CBoolean(Param.GetValue(oChkX.DataField));
					oChkX.IsModified = false;
				}

				break;
			}
			case "SDCombiBox":
			{
				Controls.IO.SDCombiBox cmbbr = ctlX as Controls.IO.SDCombiBox;

				if (cmbbr.DataField.Length > 0)
				{
					ctlX.Text = DataHandler.CString(Param.GetValue(cmbbr.DataField));
					cmbbr.Modified = false;
				}

				break;
			}
			case "SDComboBox":
                        {
							Controls.IO.SDComboBox cmbX = ctlX as Controls.IO.SDComboBox;

							if (cmbX.DataField.Length > 0)
							{
								// Combo boxes are positioned by value through DisplayAtComboBox,
								// which leaves no selection when the value is not in the list.
								DisplayAtComboBox(cmbX, DataHandler.CString(Param.GetValue(cmbX.DataField)));
								cmbX.IsModified = false;
							}

							break;
						}
			case "SDTextBox":
            {
                        Controls.IO.SDTextBox txtX = ctlX as Controls.IO.SDTextBox;
                        if (txtX.DataField.Length > 0)
                        {
							ctlX.Text = DataHandler.CString(Param.GetValue(txtX.DataField));
							txtX.IsModified = false;
						}

						break;
					}
			case "SDCalcEdit":
			{
				Controls.IO.SDCalcEdit clcX = ctlX as Controls.IO.SDCalcEdit;
				if (clcX.DataField.Length > 0)
				{
					string strCalcWertAk = DataHandler.CString(Param.GetValue(clcX.DataField));
					if (DataHandler.IsNumeric(strCalcWertAk))
						clcX.EditValue = DataHandler.CDouble(strCalcWertAk);
					else
						ctlX.Text = strCalcWertAk;
					clcX.IsModified = false;
				}
				break;
			}
			case "SDMultiLineTextBox":
                       {
                            Controls.IO.SDMultiLineTextBox txtX = ctlX as Controls.IO.SDMultiLineTextBox;
                            if (txtX.DataField.Length > 0)
                            {
								ctlX.Text = DataHandler.CString(Param.GetValue(txtX.DataField));
								txtX.IsModified = false;
							}

							break;
						}
			case "SDDateTimePicker":
                        {
							Controls.SDDateTimePicker dttmX = ctlX as Controls.SDDateTimePicker;
							if (dttmX.DataField.Length > 0)
							{
								string tempwert = DataHandler.CString(Param.GetValue(dttmX.DataField));
								// A non-empty date sets EditValue, and also DateTime where null
								// input is not allowed; only this branch clears Modified. An empty
								// value empties the picker only when AllowNullInput is True; with
								// False or Default, the earlier date stays.
								if (!string.IsNullOrEmpty(tempwert))
								{
									dttmX.EditValue = DataHandler.CDate(tempwert);
									if (dttmX.Properties.AllowNullInput == DefaultBoolean.False)
									{
										dttmX.DateTime = DataHandler.CDate(tempwert);
									}
									dttmX.Modified = false;
								}
								else
								{
									if (dttmX.Properties.AllowNullInput == DefaultBoolean.True)
									{
										dttmX.EditValue = null;
									}
								}
							}

							break;
						}
		}
	}
}

/// <summary>
/// übergibt Informationen aus Übergabedatenclass in das Formular 
/// </summary>
/// <param name="frmX">Zielform</param>
/// <param name="dr">Datensatz mit den anzuzeigenden Werten</param>
public static void DisplayDataRowAtForm(Form frmX, DataRow dr)
{
	// Fills the form's bound controls from dr; the first error ends the walk and its message is
	// shown.
	try
	{
		foreach (Control oCtlX in frmX.Controls)
		{
			DisplayDataRowAtControl(oCtlX, dr);
		}
	}
	catch (Exception ex)
	{
		SDMessageBox.Show(ex.Message);
	}
}

/// <summary>
/// Selects the entry matching text through ComboLocate, so a value not in the list leaves the box
/// without a selection.
/// </summary>
public static void DisplayAtComboBox(Controls.IO.SDComboBox cmbX, string text)
{
	ComboLocate(cmbX, text);
}

/// <summary>
/// übergibt Informationen aus Übergabedatenclass in das Control 
/// </summary>
/// <param name="ctlX">Zielcontainer</param>
/// <param name="dr">Datensatz mit den anzuzeigenden Werten</param>
public static void DisplayDataRowAtControl(Control ctlX, DataRow dr)
{
	// Same mapping as DisplayParamStringAtControl, with values read from dr by DataField; a
	// DataField that is not a column of the table throws and ends the walk.
	if (IsContainerControl(ctlX))
	{
		foreach (Control oCtlX in ctlX.Controls)
		{
			DisplayDataRowAtControl(oCtlX, dr);
		}
	}
	else
	{
		switch (ctlX.GetType().Name)
		{
			case "SDCheckBox":
			{
				Controls.IO.SDCheckBox oChkX = ctlX as Controls.IO.SDCheckBox;

				if (oChkX.DataField.Length > 0)
				{
					oChkX.Checked = DataHandler.CBoolean(dr[oChkX.DataField]);
					oChkX.IsModified = false;
				}

				break;
			}
			case "SDCombiBox":
			{
				Controls.IO.SDCombiBox cmbbr = ctlX as Controls.IO.SDCombiBox;

				if (cmbbr.DataField.Length > 0)
				{
					ctlX.Text = DataHandler.CString(dr[cmbbr.DataField]);
					cmbbr.Modified = false;
				}

				break;
			}
			case "SDComboBox":
                        {
							Controls.IO.SDComboBox cmbX = ctlX as Controls.IO.SDComboBox;

							if (cmbX.DataField.Length > 0)
							{
								DisplayAtComboBox(cmbX, DataHandler.CString(dr[cmbX.DataField]));
								cmbX.IsModified = false;
							}

							break;
						}
			case "SDTextBox":
            {
                        Controls.IO.SDTextBox txtX = ctlX as Controls.IO.SDTextBox;
                        if (txtX.DataField.Length > 0)
                        {
							ctlX.Text = DataHandler.CString(dr[txtX.DataField]);
							txtX.IsModified = false;
						}

						break;
					}
			case "SDCalcEdit":
			{
				Controls.IO.SDCalcEdit clcX = ctlX as Controls.IO.SDCalcEdit;

				if (clcX.DataField.Length > 0)
				{
					string sVal = DataHandler.CString(dr[clcX.DataField]);
					if (DataHandler.IsNumeric(sVal))
						clcX.EditValue = DataHandler.CDouble(sVal);
					else
						ctlX.Text = sVal;
					clcX.IsModified = false;
				}

				break;
			}
			case "SDMultiLineTextBox":
                       {
                            Controls.IO.SDMultiLineTextBox txtX = ctlX as Controls.IO.SDMultiLineTextBox;
                            if (txtX.DataField.Length > 0)
                            {
								ctlX.Text = DataHandler.CString(dr[txtX.DataField]);
								txtX.IsModified = false;
							}

							break;
						}
			case "SDDateTimePicker":
                        {
							Controls.SDDateTimePicker dttmX = ctlX as Controls.SDDateTimePicker;
							if (dttmX.DataField.Length > 0)
							{
								string sVal = DataHandler.CString(dr[dttmX.DataField]);
								// Same date rules as the ParamString version: an empty value is
								// cleared only when AllowNullInput is True.
								if (!string.IsNullOrEmpty(sVal))
								{
									dttmX.EditValue = DataHandler.CDate(sVal);
									if (dttmX.Properties.AllowNullInput == DefaultBoolean.False)
									{
										dttmX.DateTime = DataHandler.CDate(sVal);
									}
									dttmX.Modified = false;
								}
								else
								{
									if (dttmX.Properties.AllowNullInput == DefaultBoolean.True)
									{
										dttmX.EditValue = null;
									}
								}
							}
							break;
						}
		}
	}
}

/// <summary>
/// bringt Tabelleninhalt in ListControl 
/// </summary>
/// <param name="ctlX">Controlobjekt in welchem die Daten geladen werden</param>
/// <param name="dt">Tabelle mit Daten</param>
/// <param name="displayMember">Spalte welche angezeigt wird</param>
/// <param name="valueMember">Spalte welche angezeigt wird</param>
public static void ListControlFill(Control ctlX, DataTable dt, string displayMember, string valueMember)
{
	// Binds through the data source, with no empty entry.
	ListControlFill(ctlX, dt, displayMember, valueMember, false, null);
}

/// <summary>
/// Fills a list control from dt, either by binding it as data source or, where useItemsAdd applies,
/// by adding items one by one. Errors are shown in a message box.
/// </summary>
public static void ListControlFill(Control ctlX, DataTable dt, string displayMember, string valueMember, bool useItemsAdd, string emptyItem)
{
	try
	{
		// A non-null emptyItem inserts a row at position 0 of the caller's own table, with a null
		// value and emptyItem as text. Each call adds another such row, and a value column that
		// disallows nulls makes the insert throw.
		if (emptyItem != null)
		{
			DataRow empty = dt.NewRow();
			empty[valueMember] = DBNull.Value;
			empty[displayMember] = emptyItem;
			dt.Rows.InsertAt(empty, 0);
		}

		switch (ctlX.GetType().Name)
		{
			case "ComboBox":
			{
				ComboBox cmbX = ctlX as ComboBox;

				// Item mode adds only the display text, so the values are not kept, while binding
				// mode keeps both. Items are appended, not cleared first.
				if (useItemsAdd)
				{
					foreach (DataRow oDr in dt.Rows)
					{
										cmbX.Items.Add(oDr[displayMember].ToString());
									}
				}
				else
				{
					// DisplayMember and ValueMember are set before DataSource, so the binding uses
					// them from the start.
					cmbX.DisplayMember = displayMember;
					cmbX.ValueMember = valueMember;
					cmbX.DataSource = dt;
				}
				break;
			}
			case "SDComboBox":
                        {
							Controls.IO.SDComboBox cmbX = ctlX as Controls.IO.SDComboBox;

							if (useItemsAdd)
							{
								foreach (DataRow oDr in dt.Rows)
								{
									// Each item carries both display text and value, which
									// ComboLocate later compares against.
									Controls.SDComboBoxItem cmbXI = new Controls.SDComboBoxItem(oDr[displayMember].ToString(), oDr[valueMember]);
									cmbX.Properties.Items.Add(cmbXI);
								}
							}
							else
							{
								cmbX.DisplayMember = displayMember;
								cmbX.ValueMember = valueMember;
								cmbX.DataSource = dt;
							}

							break;
						}
			case "ComboBoxEdit":
			{
				DevExpress.XtraEditors.ComboBoxEdit cmbX = ctlX as DevExpress.XtraEditors.ComboBoxEdit;

				// ComboBoxEdit always gets display text only, whatever useItemsAdd says, and the
				// values are not kept.
				foreach (DataRow oDr in dt.Rows)
				{
					cmbX.Properties.Items.Add(oDr[displayMember].ToString());
				}
				break;
			}

			case "ListBox":
			case "CheckedListBox":
			{
				// CheckedListBox derives from ListBox, so one cast serves both types.
				ListBox cmbX = ctlX as ListBox;
				cmbX.DisplayMember = displayMember;
				cmbX.ValueMember = valueMember;
				cmbX.DataSource = dt;
				break;
			}

			case "SDCombiBox":
            {
						Controls.IO.SDCombiBox cmbX = ctlX as Controls.IO.SDCombiBox;
						// Columns are cleared before the new source is bound, so columns of an
						// earlier source do not remain.
						cmbX.LookUpEdit.Properties.Columns.Clear();
						cmbX.DisplayMember = displayMember;
						cmbX.ValueMember = valueMember;
						cmbX.DataSource = dt;
						break;
					}

			case "ListBoxControl":
			case "SDListBox":
			{
				DevExpress.XtraEditors.ListBoxControl lstX = ctlX as DevExpress.XtraEditors.ListBoxControl;
				lstX.DisplayMember = displayMember;
				lstX.ValueMember = valueMember;
				lstX.DataSource = dt;
				break;
			}

			// Only the exact DevExpress type name is handled here; SDCheckedListBoxControl matches
			// no case and is left unfilled.
			case "CheckedListBoxControl":
			{
				DevExpress.XtraEditors.CheckedListBoxControl lstX = ctlX as DevExpress.XtraEditors.CheckedListBoxControl;
				lstX.DisplayMember = displayMember;
				lstX.ValueMember = valueMember;
				lstX.DataSource = dt;
				break;
			}
		}
	}
	catch (Exception ex)
	{
		SDMessageBox.Show(ex.Message);
	}
}
#endregion

#region Screen Routines

/// <summary>
/// gibt die Summe aller erkannten Bildschirme
/// </summary>
/// <returns></returns>
public static int ScreensCount()
{
	// Number of entries in Screen.AllScreens, whose order also defines the screen indexes stored
	// in window positions.
	return Screen.AllScreens.Length;

}

/// <summary>
/// holt den verwendeten Screen-Bildschirm (position) auf dem das angegebene Form ausgegeben wird
/// </summary>
/// <param name="frmX">zu prüfendes Formular</param>
/// <returns>Screennummer auf welcher das Formular geöffnet wird</returns>
public static int FormIsOnScreen(DevExpress.XtraEditors.XtraForm frmX)
{
	// Screen.FromControl picks the screen holding the largest part of the form. Its index in
	// Screen.AllScreens is found by comparing bounds, with 0 when none matches. This is the index
	// that SetIniFormValues stores and RestoreFormMeasures reads back.
	int nRet = 0;
	Screen screen = Screen.FromControl(frmX);
	Screen[] screens = Screen.AllScreens;
	for (int i = 0; i < screens.Length; i++)
	{
		if (screen.Bounds == screens[i].Bounds)
		{
			nRet = i;
			break;
		}
	}

	return nRet;
}


public static void ScaleForm(DevExpress.XtraEditors.XtraForm frmX)
{
	// Casts to the plain Form overload, which holds the logic.
	ScaleForm((System.Windows.Forms.Form)frmX);
}

public static void ScaleForm(System.Windows.Forms.Form frmX)
{
	// The factor is the horizontal DPI divided by 96: 144 DPI gives 1.5, 120 DPI gives 1.25, and
	// 96 or less stays at 1.
	float flFactor = 1;
	using (Graphics clsGraphic = frmX.CreateGraphics())
	{
		if (clsGraphic.DpiX > 96)
			flFactor = (clsGraphic.DpiX / 96);
		// The form is scaled only while its AutoScaleDimensions still equal the current ones, so a
		// form that WinForms has already auto-scaled is not scaled a second time.
		if (frmX.AutoScaleDimensions == frmX.CurrentAutoScaleDimensions)
            ScaleForm(frmX, flFactor); 
    }
}

public static void ScaleForm(DevExpress.XtraEditors.XtraForm frmX, float fFactor)
{
	ScaleForm((System.Windows.Forms.Form)frmX, fFactor);
}

public static void ScaleForm(System.Windows.Forms.Form frmX, float fFactor)
{
	// Control.Scale scales the form's size, and its children's positions and sizes, by the same
	// factor in both directions.
	frmX.Scale(new System.Drawing.SizeF(fFactor, fFactor));
}

public static void FormSetAutoScaleMode(DevExpress.XtraEditors.XtraForm frmX, AutoScaleMode mode)
{
	FormSetAutoScaleMode((System.Windows.Forms.Form)frmX, mode);
}

/// <summary>
/// Layout is suspended while the fixed design dimensions of 6 by 13, a font rebuilt by name and
/// size through FontHelper, and the scale mode are set. ResumeLayout(false) skips an immediate
/// layout, and PerformAutoScale then scales the form from these dimensions to the current ones in
/// one step.
/// </summary>
public static void FormSetAutoScaleMode(System.Windows.Forms.Form frmX, AutoScaleMode mode)
{
	frmX.SuspendLayout();
	frmX.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
	if (frmX.Font != null)
		frmX.Font = FontHelper.GetFontByName(frmX.Font.Name, frmX.Font.Size);
	frmX.AutoScaleMode = mode;
	frmX.ResumeLayout(false);
	frmX.PerformAutoScale();
}

#endregion
}
}
