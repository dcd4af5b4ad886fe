/*
 * Provides helpers that select a matching item in a combo box and switch a tree of WinForms
 * controls between editable and locked. SetEditMode walks the control tree recursively.
 * IsContainerControl decides whether to descend into a control's children, and for leaf controls
 * IsEditableControl decides whether the control is changed at all. Every classification compares
 * the runtime type's short name rather than using inheritance, so a subclass with a different name
 * falls to the default branches. ComboLocate stands apart from the others: it selects the first
 * item that matches a value, or leaves the box with no selection.
 */
using System;
using ZallaFen.Controls;
using ZallaFen.Controls.IO;
using System.Windows.Forms;
using ZallaFen;

namespace SDGridHelpers
{
    static class InternalHelper
    {
        /// <summary>
        /// Items of type SDComboBoxItem match when val's string equals the item's Value string or
        /// its Field. Any other item is tried by selecting it and comparing SelectedValue with
        /// DataHandler.CString(val). If any step throws, the empty catch returns with whatever
        /// selection was set at that moment.
        /// </summary>
        static internal void ComboLocate(SDComboBox cmbX, object val)
        {
            try
            {
                cmbX.SelectedIndex = -1;
                for (int l = 0; l < cmbX.Properties.Items.Count; l++)
                {
                    // This is an exact type-name test, so a class derived from SDComboBoxItem
                    // takes the else branch.
                    if (cmbX.Properties.Items[l].GetType().Name == "SDComboBoxItem")
                    {
                        SDComboBoxItem sc = (SDComboBoxItem)cmbX.Properties.Items[l];
                        // For an item with Value 5 and Field "Five", either val 5 or val "Five"
                        // selects it, because both sides are compared as strings.
                        if (val.ToString() == sc.Value.ToString() || val.ToString() == sc.Field)
                        {
                            cmbX.SelectedIndex = l;
                            return;
                        }
                    }
                    else
                    {
                        // The item has to be selected before its SelectedValue can be read, so
                        // this branch moves the selection through each item until one matches.
                        cmbX.SelectedIndex = l;
                        if (cmbX.SelectedValue.ToString() == DataHandler.CString(val))
                        {
                            return;
                        }
                    }
                }
                // The else branch leaves the last tried item selected, so the selection is cleared
                // again when nothing matched.
                cmbX.SelectedIndex = -1;
                return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// This is a whitelist of exact type names. Any other name, such as Label or a renamed
        /// TextBox subclass, returns false, and SetEditMode then leaves that control untouched.
        /// </summary>
        static internal bool IsEditableControl(Control ctlX)
        {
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
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The listed editors count as leaves even if they host inner child controls, so
        /// SetEditMode treats each one as a whole instead of recursing into its parts.
        /// SDCheckedComboBox, SDDoubleListBox, GridControl, SDSelect and PropertyGridControl are
        /// leaves here but are missing from IsEditableControl, so SetEditMode changes nothing on
        /// them.
        /// </summary>
        static internal bool IsContainerControl(Control ctlX)
        {
            bool isContainerControlRet = true;
            String strControlName;
            strControlName = ctlX.GetType().Name;
            switch (strControlName)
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
                    isContainerControlRet = false;
                    break;
                // BarDockControl is reported as a container even when it has no children.
                case "BarDockControl":
                    isContainerControlRet = true;
                    break;
                default:
                    // Any other type is a container exactly when it has children. For example, a
                    // Panel with three children returns true, while an empty Panel or a Label
                    // returns false.
                    if (ctlX.Controls.Count == 0)
                    {
                        isContainerControlRet = false;
                    }
                    break;
            }
            return isContainerControlRet;
        }

        /// <summary>
        /// A null control is ignored. A container is not changed itself; only its descendants are
        /// changed, at any depth.
        /// </summary>
        static internal void SetEditMode(Control ctlX, bool bAllowEdit)
        {
            //bAllowEdit = true to Enable control, 
            //bAllowEdit = false to Disable control
            if (ctlX != null)
            {
                if (IsContainerControl(ctlX))
                {
                    //if a container, check children
                    foreach (Control ctlL in ctlX.Controls)
                    {
                        SetEditMode(ctlL, bAllowEdit);
                    }
                }
                else
                {
                    if (IsEditableControl(ctlX) == true)
                    {
                        // Editors that expose Properties get both Enabled and Properties.ReadOnly
                        // set. Editable types without their own case, such as SDCheckBox, ListBox
                        // or DateTimePicker, reach the default branch and only have Enabled
                        // toggled.
                        switch (ctlX.GetType().Name)
                        {
                            case "SDComboBox":
                                SDComboBox cmbX = ctlX as SDComboBox;
                                // SDComboBox sets ReadOnly directly on the control rather than
                                // through Properties.
                                cmbX.ReadOnly = !bAllowEdit;
                                cmbX.Enabled = bAllowEdit;
                                break;
                            case "SDTextBox":
                            case "TextBox":
                                // A plain WinForms control named TextBox is not an SDTextBox, so
                                // the as-cast yields null and only Enabled is set.
                                SDTextBox txtx = ctlX as SDTextBox;
                                if (txtx == null)
                                {
                                    ctlX.Enabled = bAllowEdit;
                                    break;
                                }
                                txtx.Properties.ReadOnly = !bAllowEdit;
                                txtx.Enabled = bAllowEdit;
                                // Only SDTextBox and SDMultiLineTextBox also toggle TabStop along
                                // with Enabled.
                                txtx.TabStop = bAllowEdit;
                                break;
                            case "SDMultiLineTextBox":
                                SDMultiLineTextBox mltxt = ctlX as SDMultiLineTextBox;
                                mltxt.Properties.ReadOnly = !bAllowEdit;
                                mltxt.Enabled = bAllowEdit;
                                mltxt.TabStop = bAllowEdit;
                                break;
                            case "SDCalcEdit":
                                SDCalcEdit cecx = ctlX as SDCalcEdit;
                                cecx.Properties.ReadOnly = !bAllowEdit;
                                cecx.Enabled = bAllowEdit;
                                break;
                            case "DateEdit":
                                DevExpress.XtraEditors.DateEdit dex = ctlX as DevExpress.XtraEditors.DateEdit;
                                dex.Enabled = bAllowEdit;
                                dex.Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "TimeEdit":
                                DevExpress.XtraEditors.TimeEdit tix = ctlX as DevExpress.XtraEditors.TimeEdit;
                                tix.Enabled = bAllowEdit;
                                tix.Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "TextEdit":
                                DevExpress.XtraEditors.TextEdit txx = ctlX as DevExpress.XtraEditors.TextEdit;
                                txx.Enabled = bAllowEdit;
                                txx.Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "ComboBoxEdit":
                                DevExpress.XtraEditors.ComboBoxEdit cmbCex = ctlX as DevExpress.XtraEditors.ComboBoxEdit;
                                cmbCex.Enabled = bAllowEdit;
                                cmbCex.Properties.ReadOnly = !bAllowEdit;
                                break;
                            case "RadioGroup":
                                DevExpress.XtraEditors.RadioGroup rgx = ctlX as DevExpress.XtraEditors.RadioGroup;
                                rgx.Enabled = bAllowEdit;
                                rgx.Properties.ReadOnly = !bAllowEdit;
                                break;
                            default:
                                ctlX.Enabled = bAllowEdit;
                                break;
                        }
                    }
                }
            }
        }
    }
}
