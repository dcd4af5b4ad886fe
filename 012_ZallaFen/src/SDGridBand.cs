using DevExpress.XtraGrid.Views.BandedGrid;

namespace ZallaFen
{
    /// <summary>
    /// The band of the program's banded grids (frmSelectResult, the document lists); its width is
    /// that of its visible columns, which the result window uses to size itself.
    /// </summary>
    public class SDGridBand : GridBand
    {
        public SDGridBand()
        {
        }
    }
}
