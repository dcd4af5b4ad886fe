// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.Utils, .Utils.Controls,
// .Utils.Drawing, .Utils.Paint, .Utils.Win and .Utils.Menu: appearances, formats, super tips,
// drawing helpers (a text with one part highlighted) and menu items.
// Appearances and tips keep the values set on them; the controls read only what they need.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum FormatType { None, Numeric, DateTime }

    public enum Trimming { Default, EllipsisCharacter }

    public enum GroupElementLocation { Default, AfterText }

    public enum EditorShowMode { Default }

    /// <summary>Format type and format string of an editor's display or edit text.</summary>
    public class FormatInfo
    {
        public FormatInfo()
        {
            Reset();
        }

        public FormatType FormatType { get; set; }
        public string FormatString { get; set; }

        public void Reset()
        {
            FormatType = FormatType.None;
            FormatString = "";
        }
    }

    /// <summary>Which of an appearance's values are in force; HighPriority puts them over selection colours.</summary>
    public class AppearanceOptions : Controls.BaseOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool HighPriority { get; set; }

        public override void Assign(Controls.BaseOptions options)
        {
            AppearanceOptions source = options as AppearanceOptions;
            if (source == null) return;
            UseFont = source.UseFont;
            UseForeColor = source.UseForeColor;
            UseBackColor = source.UseBackColor;
            UseTextOptions = source.UseTextOptions;
            HighPriority = source.HighPriority;
        }
    }

    public class TextOptions
    {
        public Trimming Trimming { get; set; }

        public void Assign(TextOptions source)
        {
            Trimming = source.Trimming;
        }
    }

    /// <summary>Fore and back colour an appearance starts from.</summary>
    public class AppearanceDefault
    {
        public AppearanceDefault(Color foreColor, Color backColor)
        {
            ForeColor = foreColor;
            BackColor = backColor;
        }

        public AppearanceDefault(Color foreColor, Color backColor, Font font)
            : this(foreColor, backColor)
        {
            Font = font;
        }

        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }
    }

    /// <summary>Font, colours and text options of a control part.</summary>
    public class AppearanceObject
    {
        private Font mFont;
        private int miUpdates;
        private readonly AppearanceOptions mOptions = new AppearanceOptions();
        private readonly TextOptions mTextOptions = new TextOptions();

        public AppearanceObject()
        {
        }

        public AppearanceObject(AppearanceDefault appearanceDefault)
        {
            if (appearanceDefault != null)
            {
                ForeColor = appearanceDefault.ForeColor;
                BackColor = appearanceDefault.BackColor;
                mFont = appearanceDefault.Font;
            }
        }

        /// <summary>The font set here, else the default font of Windows Forms.</summary>
        public Font Font
        {
            get { return mFont ?? Control.DefaultFont; }
            set { mFont = value; OnChanged(); }
        }

        /// <summary>Called when the font changes, outside the update brackets.</summary>
        internal Action Changed;

        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public AppearanceOptions Options { get { return mOptions; } }
        public TextOptions TextOptions { get { return mTextOptions; } }

        /// <summary>Changes within the update brackets are announced once, at the end.</summary>
        public void BeginUpdate()
        {
            miUpdates++;
        }

        public void EndUpdate()
        {
            if (miUpdates > 0 && --miUpdates == 0) OnChanged();
        }

        private void OnChanged()
        {
            if (miUpdates == 0 && Changed != null) Changed();
        }

        /// <summary>Fills the bounds with the back colour (the window colour where none is set).</summary>
        public void FillRectangle(Drawing.GraphicsCache cache, Rectangle bounds)
        {
            using (Brush brush = new SolidBrush(BackColor.IsEmpty ? SystemColors.Window : BackColor))
            {
                cache.Graphics.FillRectangle(brush, bounds);
            }
        }

        public void Assign(AppearanceObject source)
        {
            mFont = source.mFont;
            ForeColor = source.ForeColor;
            BackColor = source.BackColor;
            BackColor2 = source.BackColor2;
            mTextOptions.Assign(source.mTextOptions);
        }

        /// <summary>Size of one line of text in this appearance's font.</summary>
        public Size CalcDefaultTextSize(Graphics g)
        {
            return Size.Ceiling(g.MeasureString("Wg", Font));
        }

        public Brush GetForeBrush(Drawing.GraphicsCache cache)
        {
            return new SolidBrush(ForeColor.IsEmpty ? SystemColors.ControlText : ForeColor);
        }

        /// <summary>A string format that follows the trimming of the text options.</summary>
        public StringFormat GetStringFormat()
        {
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.LineAlignment = StringAlignment.Center;
            switch (mTextOptions.Trimming)
            {
                case Trimming.EllipsisCharacter: format.Trimming = StringTrimming.EllipsisCharacter; break;
                default: format.Trimming = StringTrimming.Character; break;
            }
            return format;
        }
    }

    public class AppearanceObjectEx : AppearanceObject
    {
    }

    /// <summary>A key combination, e.g. the key that closes a drop-down.</summary>
    public class KeyShortcut
    {
        public KeyShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; private set; }
    }

    /// <summary>An item of a super tip.</summary>
    public abstract class BaseToolTipItem
    {
        private readonly AppearanceObject mAppearance = new AppearanceObject();

        public AppearanceObject Appearance { get { return mAppearance; } }
    }

    public class ToolTipItem : BaseToolTipItem
    {
        public string Text { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem
    {
        public Icon Icon { get; set; }
    }

    public class ToolTipItemCollection : IEnumerable
    {
        private readonly List<BaseToolTipItem> mItems = new List<BaseToolTipItem>();

        public int Count { get { return mItems.Count; } }

        public BaseToolTipItem this[int index] { get { return mItems[index]; } }

        public BaseToolTipItem Add(BaseToolTipItem item)
        {
            mItems.Add(item);
            return item;
        }

        public ToolTipTitleItem AddTitle(string text)
        {
            ToolTipTitleItem item = new ToolTipTitleItem();
            item.Text = text;
            mItems.Add(item);
            return item;
        }

        public void Clear()
        {
            mItems.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    /// <summary>A tool tip made of title, content and footer items.</summary>
    public class SuperToolTip
    {
        private readonly ToolTipItemCollection mItems = new ToolTipItemCollection();

        public ToolTipItemCollection Items { get { return mItems; } }
    }
}

namespace DevExpress.Utils.Drawing
{
    public enum ObjectState { Normal }

    /// <summary>A graphics surface with the drawing calls of the painters.</summary>
    public class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics g)
        {
            Graphics = g;
        }

        public GraphicsCache(PaintEventArgs e)
            : this(e.Graphics)
        {
        }

        public Graphics Graphics { get; private set; }
        public DevExpress.Utils.Paint.XPaint Paint { get { return DevExpress.Utils.Paint.XPaint.Default; } }

        public void DrawString(string text, Font font, Brush foreBrush, Rectangle bounds, StringFormat format)
        {
            Graphics.DrawString(text, font, foreBrush, bounds, format);
        }

        public void Dispose()
        {
        }
    }

    public class ObjectInfoArgs
    {
        public ObjectInfoArgs()
        {
        }

        public ObjectInfoArgs(GraphicsCache cache, Rectangle bounds, ObjectState state)
        {
            Cache = cache;
            Bounds = bounds;
            State = state;
        }

        public GraphicsCache Cache { get; set; }
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
    }

    /// <summary>Paints an element's border; tells the outer bounds that hold a client area.</summary>
    public abstract class BorderPainter
    {
        public virtual Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e)
        {
            return e.Bounds;
        }
    }

    public static class RectangleHelper
    {
        /// <summary>A rectangle of the given size centred in the bounds.</summary>
        public static Rectangle GetCenterBounds(Rectangle bounds, Size size)
        {
            return new Rectangle(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
        }
    }
}

namespace DevExpress.Utils.Controls
{
    /// <summary>A set of options that can take over another set's values.</summary>
    public class BaseOptions
    {
        public virtual void Assign(BaseOptions options)
        {
        }
    }
}

namespace DevExpress.Utils.Paint
{
    using DevExpress.Utils.Drawing;

    /// <summary>What a text with coloured parts is drawn with.</summary>
    public class MultiColorDrawStringParams
    {
        private readonly AppearanceObject mAppearance = new AppearanceObject();

        public MultiColorDrawStringParams(AppearanceObject appearance)
        {
            if (appearance != null) mAppearance.Assign(appearance);
        }

        public AppearanceObject Appearance { get { return mAppearance; } }
        public Rectangle Bounds { get; set; }
        public string Text { get; set; }
    }

    /// <summary>Text painting.</summary>
    public class XPaint
    {
        private static readonly XPaint smDefault = new XPaint();

        internal static XPaint Default { get { return smDefault; } }

        /// <summary>
        /// Draws the text in the appearance's font and colour, the part of matchedText's length from
        /// startIndex in foreColor on backColor (invert swaps the two).
        /// </summary>
        public void DrawMultiColorString(GraphicsCache cache, Rectangle bounds, string text, string matchedText, AppearanceObject appearance,
            Color foreColor, Color backColor, bool invert, int startIndex)
        {
            System.Drawing.Graphics g = cache.Graphics;
            int length = Math.Max(0, Math.Min(matchedText.Length, text.Length - startIndex));
            string[] parts = { text.Substring(0, startIndex), text.Substring(startIndex, length), text.Substring(startIndex + length) };
            using (StringFormat format = new StringFormat(StringFormat.GenericTypographic))
            {
                format.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.MeasureTrailingSpaces;
                format.LineAlignment = StringAlignment.Center;
                float x = bounds.X + 2;
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i].Length == 0) continue;
                    float width = g.MeasureString(parts[i], appearance.Font, PointF.Empty, format).Width;
                    Color fore = i == 1 ? (invert ? backColor : foreColor) : (appearance.ForeColor.IsEmpty ? SystemColors.WindowText : appearance.ForeColor);
                    if (i == 1)
                    {
                        using (Brush back = new SolidBrush(invert ? foreColor : backColor))
                        {
                            g.FillRectangle(back, x, bounds.Y + 1, width, bounds.Height - 2);
                        }
                    }
                    using (Brush brush = new SolidBrush(fore))
                    {
                        g.DrawString(parts[i], appearance.Font, brush, new RectangleF(x, bounds.Y, Math.Max(1, bounds.Right - x), bounds.Height), format);
                    }
                    x += width;
                }
            }
        }
    }
}

namespace DevExpress.Utils.Win
{
    /// <summary>An editor that opens a drop-down window.</summary>
    public interface IPopupControl
    {
        Form PopupWindow { get; }
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem()
        {
        }

        public DXMenuItem(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
        public event EventHandler Click;

        /// <summary>Raises Click, as choosing the entry does.</summary>
        public void PerformClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }

    public class DXMenuItemCollection : IEnumerable
    {
        private readonly List<DXMenuItem> mItems = new List<DXMenuItem>();

        public int Count { get { return mItems.Count; } }
        public DXMenuItem this[int index] { get { return mItems[index]; } }

        public void Add(DXMenuItem item)
        {
            mItems.Add(item);
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    public class DXPopupMenu : DXMenuItem
    {
        private readonly DXMenuItemCollection mItems = new DXMenuItemCollection();

        public DXMenuItemCollection Items { get { return mItems; } }
    }
}
