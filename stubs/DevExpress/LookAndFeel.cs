// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.LookAndFeel,
// DevExpress.Skins, DevExpress.Skins.XtraForm and DevExpress.UserSkins: look-and-feel settings,
// skins and the form caption painter. Settings keep their values; skins hold no elements of their
// own, so colour look-ups find none; the painter draws only when its caller asks it to.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Office2003, Skin }

    public enum ActiveLookAndFeelStyle { Office2003, Skin }

    /// <summary>Skin name and style of a control, or the application's default.</summary>
    public class UserLookAndFeel : ISkinProvider
    {
        private static readonly UserLookAndFeel msDefault = new UserLookAndFeel(null) { UseDefaultLookAndFeel = false };
        private string msSkinName = "DevExpress Style";
        private LookAndFeelStyle mStyle = LookAndFeelStyle.Skin;

        public UserLookAndFeel(object owner)
        {
            Owner = owner;
            UseDefaultLookAndFeel = true;
        }

        /// <summary>The application's look and feel, which the others follow while UseDefaultLookAndFeel is on.</summary>
        public static UserLookAndFeel Default { get { return msDefault; } }

        public object Owner { get; private set; }
        public bool UseDefaultLookAndFeel { get; set; }

        public string SkinName
        {
            get { return msSkinName; }
            set { msSkinName = value; }
        }

        public LookAndFeelStyle Style
        {
            get { return mStyle; }
            set { mStyle = value; }
        }

        public string ActiveSkinName
        {
            get { return UseDefaultLookAndFeel && this != msDefault ? msDefault.ActiveSkinName : msSkinName; }
        }

        public ActiveLookAndFeelStyle ActiveStyle
        {
            get { return (ActiveLookAndFeelStyle)(UseDefaultLookAndFeel && this != msDefault ? msDefault.Style : mStyle); }
        }

        public void SetSkinStyle(string skinName)
        {
            UseDefaultLookAndFeel = false;
            mStyle = LookAndFeelStyle.Skin;
            msSkinName = skinName;
        }

        public void SetOffice2003Style()
        {
            UseDefaultLookAndFeel = false;
            mStyle = LookAndFeelStyle.Office2003;
        }
    }

    /// <summary>The component that carries the application's default look and feel.</summary>
    public class DefaultLookAndFeel : System.ComponentModel.Component
    {
        public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
    }
}

namespace DevExpress.Skins
{
    /// <summary>Something that names a skin (a look and feel).</summary>
    public interface ISkinProvider
    {
        string SkinName { get; }
    }

    public static class CommonColors
    {
        public const string Highlight = "Highlight";
        public const string HighligthText = "HighlightText";
    }

    public class SkinColor
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color SolidImageCenterColor { get; set; }
        public Color SolidImageCenterColor2 { get; set; }
    }

    public class SkinElement
    {
        private readonly SkinColor mColor = new SkinColor();

        public SkinElement(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public SkinColor Color { get { return mColor; } }
    }

    /// <summary>Named colours of a skin.</summary>
    public class SkinColors
    {
        private readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();

        public bool Contains(string name)
        {
            return mColors.ContainsKey(name);
        }

        public Color GetColor(string name)
        {
            Color color;
            return mColors.TryGetValue(name, out color) ? color : Color.Empty;
        }
    }

    /// <summary>The elements and colours one skin gives one group of controls.</summary>
    public class Skin
    {
        private readonly Dictionary<string, SkinElement> mElements = new Dictionary<string, SkinElement>();
        private readonly SkinColors mColors = new SkinColors();

        public Skin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public SkinColors Colors { get { return mColors; } }

        /// <summary>The element of that name, or null where the skin has none.</summary>
        public SkinElement this[string elementName]
        {
            get
            {
                SkinElement element;
                return mElements.TryGetValue(elementName, out element) ? element : null;
            }
        }

        /// <summary>A system colour as the skin shows it; a skin without its own colours keeps it.</summary>
        public Color TranslateColor(Color color)
        {
            return color;
        }
    }

    /// <summary>Skins per group of controls and skin name; the same object is returned for the same pair.</summary>
    public abstract class SkinCollectionBase
    {
        private static readonly Dictionary<string, Skin> msSkins = new Dictionary<string, Skin>();

        protected static Skin GetSkin(string group, ISkinProvider provider)
        {
            string name = provider == null ? UserLookAndFeelName() : provider.SkinName;
            string key = group + "|" + name;
            lock (msSkins)
            {
                Skin skin;
                if (!msSkins.TryGetValue(key, out skin))
                {
                    skin = new Skin(name);
                    msSkins[key] = skin;
                }
                return skin;
            }
        }

        private static string UserLookAndFeelName()
        {
            return DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName;
        }
    }

    public class CommonSkins : SkinCollectionBase
    {
        public static Skin GetSkin(ISkinProvider provider) { return GetSkin("Common", provider); }
    }

    public class BarSkins : SkinCollectionBase
    {
        public static Skin GetSkin(ISkinProvider provider) { return GetSkin("Bars", provider); }
    }

    public class FormSkins : SkinCollectionBase
    {
        public static Skin GetSkin(ISkinProvider provider) { return GetSkin("Form", provider); }
    }

    public class GridSkins : SkinCollectionBase
    {
        public static Skin GetSkin(ISkinProvider provider) { return GetSkin("Grid", provider); }
    }

    public class EditorsSkins : SkinCollectionBase
    {
        public static Skin GetSkin(ISkinProvider provider) { return GetSkin("Editors", provider); }
    }

    public class NavBarSkins : SkinCollectionBase
    {
        public static Skin GetSkin(ISkinProvider provider) { return GetSkin("NavBar", provider); }
    }

    /// <summary>Registered skin assemblies and the switch for skinned form borders.</summary>
    public class SkinManager
    {
        private static readonly SkinManager msDefault = new SkinManager();
        private readonly List<Assembly> mAssemblies = new List<Assembly>();

        public static SkinManager Default { get { return msDefault; } }

        /// <summary>Forms draw their borders themselves here, so there is nothing to switch on.</summary>
        public static void EnableFormSkins()
        {
        }

        public void RegisterAssembly(Assembly assembly)
        {
            lock (mAssemblies)
            {
                if (!mAssemblies.Contains(assembly)) mAssemblies.Add(assembly);
            }
        }
    }
}

namespace DevExpress.Skins.XtraForm
{
    /// <summary>
    /// Paints a form's caption. Text is the owner's text; TextBounds is the caption strip at the
    /// owner's width (a caption-bar high), so a derived painter can draw into it.
    /// </summary>
    public class FormPainter
    {
        public FormPainter(Control owner, ISkinProvider provider)
        {
            Owner = owner;
            Provider = provider;
        }

        public Control Owner { get; private set; }
        public ISkinProvider Provider { get; private set; }

        public string Text
        {
            get { return Owner == null ? "" : Owner.Text; }
        }

        public Rectangle TextBounds
        {
            get { return Owner == null ? Rectangle.Empty : new Rectangle(0, 0, Owner.Width, SystemInformation.CaptionHeight); }
        }

        public AppearanceDefault GetDefaultAppearance()
        {
            return new AppearanceDefault(SystemColors.ActiveCaptionText, SystemColors.ActiveCaption, SystemFonts.CaptionFont);
        }

        protected virtual void DrawText(GraphicsCache cache)
        {
            AppearanceObject appearance = new AppearanceObject(GetDefaultAppearance());
            cache.DrawString(Text, appearance.Font, appearance.GetForeBrush(cache), TextBounds, appearance.GetStringFormat());
        }

        /// <summary>The skins here have no text shadow, so nothing is drawn.</summary>
        protected void DrawTextShadow(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds)
        {
        }
    }
}

namespace DevExpress.UserSkins
{
    public static class OfficeSkins
    {
        public static void Register()
        {
            DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(OfficeSkins).Assembly);
        }
    }

    public static class BonusSkins
    {
        public static void Register()
        {
            DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(BonusSkins).Assembly);
        }
    }
}
