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

        /// <summary>
        /// The list is built as the input box's is; its entries then become SDComboBoxItem, the
        /// entries that the forms' code reads from an SDComboBox.
        /// </summary>
        [Browsable(false)]
        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                base.DataSource = value;
                for (int i = 0; i < Properties.Items.Count; i++)
                {
                    SDComboBoxItem4Input item = Properties.Items[i] as SDComboBoxItem4Input;
                    if (item != null) Properties.Items[i] = new SDComboBoxItem(item.Field, item.Value);
                }
            }
        }

        [Description("get/set TypeCode")]
        public int TypeCode
        {
            get { return miTypeCode; }
            set { miTypeCode = value; }
        }
    }
}
