using System.ComponentModel;

namespace ZallaFen.Controls.IO
{
    /// <summary>
    /// The combo box of the forms: the input box's combo (SDComboBox4Input: DataField, data
    /// source, SelectedValue, items as SDComboBoxItem) with a type code for ScreenHandler.CheckInput.
    /// </summary>
    public class SDComboBox : ZallaFen.SDComboBox4Input
    {
        /// <summary>Type codes the designer sets.</summary>
        public static class ControlType
        {
            public const int Text = (int)DataTypes.enuPeldaTix.TypeString;
        }

        private int miTypeCode = 0;

        public SDComboBox()
        {
        }

        [Description("get/set TypeCode")]
        public int TypeCode
        {
            get { return miTypeCode; }
            set { miTypeCode = value; }
        }
    }
}
