using DevExpress.XtraEditors.Controls;

namespace ZallaFen
{
    /// <summary>
    /// German texts for the editors: set as Localizer.Active, e.g. by PelriTra before its dialogs
    /// open.
    /// </summary>
    public class SDLocalizer : Localizer
    {
        public override string Language
        {
            get { return "Deutsch"; }
        }
    }
}
