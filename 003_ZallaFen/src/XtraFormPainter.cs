using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DevExpress.Utils.Drawing;
using DevExpress.Skins.XtraForm;

namespace ZallaFen
{
    /// <summary>
    /// Draws the form caption in a font named by the caller while keeping the skin's size, style,
    /// colour and shadow.
    /// </summary>
    public class XtraFormPainter : FormPainter
    {
        private string sFontName = "";

        /// <summary>
        /// Constructor used with Win Forms
        /// </summary>
        public XtraFormPainter(Control owner, ISkinProvider provider, string fontName)
            : base(owner, provider)
        {
            sFontName = fontName;
        }

        protected override void DrawText(GraphicsCache cache)
        {
            //abort if text is blank or the text bounds returned empty
            string displayText = this.Text;

            // With an empty caption or empty bounds nothing is drawn, not even the shadow.
            if ((displayText == null || displayText.Length == 0) ||
                (this.TextBounds.IsEmpty == true))
            {
                return;
            }

            // W I N F O R M S
            //grab the default appearance
            AppearanceObject appearanceObject = new AppearanceObject(this.GetDefaultAppearance());

            // now, replace the font with the first one that we find
            appearanceObject.Font = FontHelper.GetFontFromFont(appearanceObject.Font, sFontName);

            //set the trimming for the form text - i.e. ellipses to the right of 'end' of the caption
            appearanceObject.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;

            //create the bounding rect
            Rectangle boundingRect = RectangleHelper.GetCenterBounds(base.TextBounds,
                new Size(this.TextBounds.Width, appearanceObject.CalcDefaultTextSize(cache.Graphics).Height));

            //draw the text
            base.DrawTextShadow(cache, appearanceObject, boundingRect);
            // The text is centred vertically in the title area, using the height measured for the
            // replacement font; a caption that is too long ends in an ellipsis.
            cache.DrawString(displayText, appearanceObject.Font, appearanceObject.GetForeBrush(cache), boundingRect, appearanceObject.GetStringFormat());
        }
    }



}
