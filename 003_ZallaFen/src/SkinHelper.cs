using System;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;

namespace ZallaFen
{
	/// <summary>
	/// this class is used to retrieve skin colors by name. you can use the DevExpressColorElementType enum,
	/// or use the skin name string
	/// </summary>
    public class SkinHelper
    {
        #region Enums

        /// <summary>
        /// The numeric ranges choose the skin collection used for the lookup: below 100 common,
        /// 100-199 bar, 200-299 form, 300-399 grid, 400-499 editor, 500 and above nav bar. A new
        /// member must get a value inside its collection's range. Its exact value within the range
        /// does not matter.
        /// </summary>
        public enum DevExpressColorElementType
        {
            	/// <summary>
            	/// Every member name must start with the four characters "Skin". The rest of the
            	/// name is the element name looked up in the skin, so SkinGridRow is looked up as
            	/// "GridRow".
            	/// </summary>
            	SkinBackButton  = 1,
		SkinButton,
		SkinDropDownButton1,
		SkinDropDownButton2,
		SkinForm,
		SkinGroupPanel,
		SkinGroupPanelBottom,
		SkinGroupPanelCaptionBottom,
		SkinGroupPanelCaptionLeft,
		SkinGroupPanelCaptionRight,
		SkinGroupPanelCaptionTop,
		SkinGroupPanelExpandButton,
		SkinGroupPanelLeft,
		SkinGroupPanelRight,
		SkinGroupPanelTop,
		SkinHighlightedItem,
		SkinLabel,
		SkinLabelLine,
		SkinLayoutItemBackground,
		SkinScrollButton,
		SkinScrollButtonThumb,
		SkinScrollShaft,
		SkinSizeGrip,
		SkinSplitter,
		SkinSplitterHorz,
		SkinTextBorder,
		SkinToolTipItem,
		SkinToolTipSeparator,
		/// <summary>
		/// Explicit values are optional here. Only staying below 100 keeps these in the common
		/// skin.
		/// </summary>
		SkinToolTipTitleItem = 30,
		SkinToolTipWindow = 31,

		//
		// bar
		//
		SkinAlertWindow = 101,
		SkinBar = 102,
		SkinBarCustomize = 103,
		SkinBarDrag = 104,
		SkinBarSeparator = 105,
		SkinBarVertical = 106,
		SkinBarVerticalSeparator = 107,
		SkinDockWindowButtons = 108,
		SkinMainMenu = 109,
		SkinMainMenuCustomize = 110,
		SkinPopupMenu = 111,
		SkinPopupMenuCheck = 112,
		SkinPopupMenuSeparator = 113,
		SkinPopupMenuSplitButton = 114,
		SkinStatusBar = 115,

		//
		// form
		//
		SkinFormButtonClose = 201,
		SkinFormButtonHelp = 202,
		SkinFormButtonMaximize = 203,
		SkinFormButtonMinimize = 204,
		SkinFormCaption = 205,
		//
		// grid
		//
		SkinBorder = 301,
		SkinCard = 302,
		SkinCardCaption = 303,
		SkinFilterButton = 304,
		SkinFooterCell = 305,
		SkinFooterPanel = 306,
		SkinGridEmptyArea = 307,
		SkinGridEvenRow = 308,
		SkinGridFilterPanel = 309,
		SkinGridGroupPanel = 310,
		SkinGridGroupRow = 311,
		SkinGridLine = 312,
		SkinGridOddRow = 313,
		SkinGridPreview = 314,
		SkinGridRow = 315,
		SkinHeader = 316,
		SkinViewCaption = 317,

		//
		// editor
		//
		SkinCheckBox = 401,
		SkinCloseButton = 402,
		SkinComboButton = 403,
		SkinEditorButton = 404,
		SkinPopupFormBorder = 405,
		SkinProgressBorder = 406,
		SkinProgressChunk = 407,
		SkinRadioButton = 408,
		SkinSpinDown =409,

        //
		// nav bar
		//
		SkinBackground = 501,
		SkinGroupClient = 502,
		SkinGroupFooter = 503,
		SkinGroupHeader = 504,
		SkinGroupOpenButton = 505,
            }


        #endregion

        #region variables
        /// <summary>
        /// May be null, in which case every skin getter returns null and every colour getter
        /// returns Color.Empty.
        /// </summary>
        private DefaultLookAndFeel _mLookAndFeel;
        /// <summary>
        /// Each skin is fetched on first use and then kept. Changing the look and feel's skin name
        /// afterwards does not affect an instance that has already read that skin.
        /// </summary>
        private DevExpress.Skins.Skin _mCurrentCommonSkin;
        private DevExpress.Skins.Skin _mCurrentBarSkin;
        private DevExpress.Skins.Skin _mCurrentFormSkin;
        private DevExpress.Skins.Skin _mCurrentGridSkin;
        private DevExpress.Skins.Skin _mCurrentEditorSkin;
        private DevExpress.Skins.Skin _mCurrentNavBarSkin;
        /// <summary>
        /// Own look and feel used when the helper is built for a named skin.
        /// </summary>
        private UserLookAndFeel _mSkinLookAndFeel;

        private UserLookAndFeel ActiveLookAndFeel
        {
            get { return _mSkinLookAndFeel ?? _mLookAndFeel.LookAndFeel; }
        }
        #endregion

        #region constructor
        public SkinHelper(DefaultLookAndFeel lookAndFeel)
        {
            _mLookAndFeel = lookAndFeel;
        }

        /// <summary>
        /// Builds a separate look-and-feel component so colours can be read for a named skin. The
        /// skin name is used as given.
        /// </summary>
        public SkinHelper(string skinName)
        {
            DefaultLookAndFeel df = new DefaultLookAndFeel();
            _mSkinLookAndFeel = new UserLookAndFeel(this);
            _mSkinLookAndFeel.UseDefaultLookAndFeel = false;
            _mSkinLookAndFeel.SetSkinStyle(skinName);
            _mLookAndFeel = df;
        }
        #endregion

        #region retrieve skins
        
        /// <summary>
        /// current active common skin
        /// </summary>
        private Skin CommonSkin
        {
            get
            {
                // Without a look and feel the field stays null, so the check repeats on every
                // access.
                if (_mCurrentCommonSkin == null && _mLookAndFeel != null)
                {
                    // Only the first access reaches DevExpress. Later accesses return the stored
                    // skin, and the other five getters follow the same pattern.
                    _mCurrentCommonSkin = DevExpress.Skins.CommonSkins.GetSkin(ActiveLookAndFeel);
                }


                return _mCurrentCommonSkin;
            }
        }

        /// <summary>
        /// current active bar skin
        /// </summary>
        private Skin BarSkin
        {
            get
            {
                if (_mCurrentBarSkin == null && _mLookAndFeel != null)
                {
                    _mCurrentBarSkin = DevExpress.Skins.BarSkins.GetSkin(ActiveLookAndFeel);
                }


                return _mCurrentBarSkin;
            }
        }

        /// <summary>
        /// current active nav bar skin
        /// </summary>
        private Skin NavBarSkin
        {
            get
            {
                if (_mCurrentNavBarSkin == null && _mLookAndFeel != null)
                {
                    _mCurrentNavBarSkin = DevExpress.Skins.NavBarSkins.GetSkin(ActiveLookAndFeel);
                }


                return _mCurrentNavBarSkin;
            }
        }

        /// <summary>
        /// current active editor skin
        /// </summary>
        private Skin EditorSkin
        {
            get
            {
                if (_mCurrentEditorSkin == null && _mLookAndFeel != null)
                {
                    _mCurrentEditorSkin = DevExpress.Skins.EditorsSkins.GetSkin(ActiveLookAndFeel);
                }


                return _mCurrentEditorSkin;
            }
        }

        /// <summary>
        /// current active form skin
        /// </summary>
        private Skin FormSkin
        {
            get
            {
                if (_mCurrentFormSkin == null && _mLookAndFeel != null)
                {
                    _mCurrentFormSkin = DevExpress.Skins.FormSkins.GetSkin(ActiveLookAndFeel);
                }


                return _mCurrentFormSkin;
            }
        }

        /// <summary>
        /// current active grid skin
        /// </summary>
        private Skin GridSkin
        {
            get
            {
                if (_mCurrentGridSkin == null && _mLookAndFeel != null)
                {
                    _mCurrentGridSkin = DevExpress.Skins.GridSkins.GetSkin(ActiveLookAndFeel);
                }


                return _mCurrentGridSkin;
            }
        }
        #endregion

        #region utility methods

        /// <summary>
        /// translates the color from the current skin
        /// </summary>
        /// <param name="colDefault">color to translate</param>
        /// <returns>translated color</returns>
        public System.Drawing.Color TranslateColor(System.Drawing.Color colDefault)
        {
            // Color.Empty is returned when no skin is available, so callers can test with IsEmpty.
            System.Drawing.Color colReturn = System.Drawing.Color.Empty;
            Skin skin = this.CommonSkin;
            if (skin != null)
            {
                colReturn = skin.TranslateColor(colDefault);
            }
            return colReturn;
        }


        /// <summary>
        /// retrieves the center color of the specified element from the current skin
        /// </summary>
        /// <param name="colType">corresponding skin element type</param>
        /// <returns>center color</returns>
        public System.Drawing.Color GetCenterColor(DevExpressColorElementType colType)
        {
            System.Drawing.Color colReturn = System.Drawing.Color.Empty;

            // For every colour getter, a missing skin or element yields Color.Empty rather than an
            // exception.
            SkinElement sec = this.GetSkinElement(colType);
            if (sec != null)
            {
                colReturn = sec.Color.SolidImageCenterColor;
            }
           
            return colReturn;
        }

        /// <summary>
        /// retrieves the second center color of the specified element from the current skin
        /// </summary>
        /// <param name="colType">corresponding skin element type</param>
        /// <returns>second center color</returns>
        public System.Drawing.Color GetCenterColor2(DevExpressColorElementType colType)
        {
            System.Drawing.Color colReturn = System.Drawing.Color.Empty;

            SkinElement sec = this.GetSkinElement(colType);
            if (sec != null)
            {
                colReturn = sec.Color.SolidImageCenterColor2;
            }

            return colReturn;
        }

        /// <summary>
        /// retrieves the fore color of the specified element from the current skin
        /// </summary>
        /// <param name="colType">corresponding skin element type</param>
        /// <returns>fore color</returns>
        public System.Drawing.Color GetForeColor(DevExpressColorElementType colType)
        {
            System.Drawing.Color colReturn = System.Drawing.Color.Empty;

            SkinElement sec = this.GetSkinElement(colType);
            if (sec != null)
            {
                colReturn = sec.Color.ForeColor;
            }
            return colReturn;
        }

        /// <summary>
        /// retrieves the back color of the specified element from the current skin
        /// </summary>
        /// <param name="colType">corresponding skin element type</param>
        /// <returns>back color</returns>
        public System.Drawing.Color GetBackColor(DevExpressColorElementType colType)
        {
            System.Drawing.Color colReturn = System.Drawing.Color.Empty;

            SkinElement sec = this.GetSkinElement(colType);
            if (sec != null)
            {
                colReturn = sec.Color.BackColor;
            }
            return colReturn;
        }

        /// <summary>
        /// retrieves the skincolor for the specified element from the current skin
        /// </summary>
        /// <param name="colType">corresponding skin element type</param>
        /// <returns>skin color</returns>
        public SkinColor GetSkinColor(DevExpressColorElementType colType)
        {
            // Returns null, not an empty SkinColor, when the element cannot be found.
            SkinColor siReturn = null;

            SkinElement sec = this.GetSkinElement(colType);
            if (sec != null)
            {
                siReturn = sec.Color;
            }
            return siReturn;
        }

        #endregion

        #region utility methods for skin retrieval
        /// <summary>
        /// retrieves the skin element name, based on the selected skin element type
        /// </summary>
        /// <param name="colType">corresponding skin type</param>
        /// <returns></returns>
        private string GetElemtTypeFromEnum(DevExpressColorElementType colType)
        {
            // Strips the "Skin" prefix, so SkinSplitterHorz becomes "SplitterHorz". A value cast
            // from an int that matches no member has no name, and the Substring call then fails.
            return System.Enum.GetName(typeof(DevExpressColorElementType), colType).Substring(4);
        }

        /// <summary>
        /// retrieves the skin from the selected skincollection, based on the selected skin element type
        /// </summary>
        /// <param name="colType">corresponding skin type</param>
        /// <returns></returns>
        private Skin GetSkinFromEnum(DevExpressColorElementType colType)
        {
            Skin skinReturn = null;
            // Only the range is checked, not whether the value is a defined member. Negative
            // values fall into the common skin.
            int iEnumType = (int)colType;
            if (iEnumType < 100)
            {
                skinReturn = this.CommonSkin;
            }
            else if (iEnumType < 200)
            {
                skinReturn = this.BarSkin;
            }
            else if (iEnumType < 300)
            {
                skinReturn = this.FormSkin;
            }
            else if (iEnumType < 400)
            {
                skinReturn = this.GridSkin;
            }
            else if (iEnumType < 500)
            {
                skinReturn = this.EditorSkin;
            }
            else
            {
                skinReturn = this.NavBarSkin;
            }
            return skinReturn;
        }

        /// <summary>
        /// retrieves the skin element from the selected skincollection, based on the selected skin element type
        /// </summary>
        /// <param name="colType">corresponding skin type</param>
        /// <returns></returns>
        private SkinElement GetSkinElement(DevExpressColorElementType colType)
        {
            SkinElement seReturn = null;
            Skin skinReturn = this.GetSkinFromEnum(colType);
            if (skinReturn != null)
            {
                // The result may be null when the active skin has no element of that name. Callers
                // treat that as "no colour".
                seReturn = skinReturn[this.GetElemtTypeFromEnum(colType)];
            }
            return seReturn;
        }
        #endregion

        /// <summary>
        /// Returns the fixed default when regular highlighting is requested, when the provider is
        /// not a UserLookAndFeel, or when its style is not a skin. Otherwise the colours come from
        /// the skin.
        /// </summary>
        public static DevExpress.Utils.AppearanceDefault GetHighlightSearchAppearance(
            DevExpress.Skins.ISkinProvider provider,
            bool useRegularHighlight)
        {                                  
            DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel = provider as DevExpress.LookAndFeel.UserLookAndFeel;            
            if (useRegularHighlight || lookAndFeel == null || lookAndFeel.ActiveStyle != DevExpress.LookAndFeel.ActiveLookAndFeelStyle.Skin)
                return GetHighlightSearchAppearanceDefault();
            DevExpress.Skins.Skin skin = DevExpress.Skins.CommonSkins.GetSkin(provider);
            // This fallback uses the same colours as GetHighlightSearchAppearanceDefault, so the
            // two places must be changed together.
            if (!skin.Colors.Contains(DevExpress.Skins.CommonColors.Highlight))
                return new DevExpress.Utils.AppearanceDefault(
                    System.Drawing.Color.Black,
                    System.Drawing.Color.FromArgb( 255, 210, 0));
            System.Drawing.Color highlightColor = skin.Colors.GetColor(DevExpress.Skins.CommonColors.Highlight);
            // The constant name HighligthText is used as DevExpress spells it.
            System.Drawing.Color foreColor = skin.Colors.GetColor(DevExpress.Skins.CommonColors.HighligthText);
            return new DevExpress.Utils.AppearanceDefault(
                foreColor,
                highlightColor);
        }

        /// <summary>
        /// Black text on a (255, 210, 0) background. The first constructor argument is the fore
        /// colour and the second is the back colour.
        /// </summary>
        public static DevExpress.Utils.AppearanceDefault GetHighlightSearchAppearanceDefault()
        {
            return new DevExpress.Utils.AppearanceDefault(
                System.Drawing.Color.Black,
                System.Drawing.Color.FromArgb(255, 210, 0));
        }
    }
}
