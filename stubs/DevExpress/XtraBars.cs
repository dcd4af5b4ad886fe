// Stand-in for DevExpress WinForms (not served here), namespace DevExpress.XtraBars: the bar
// manager's items and the pop-up menu; their appearances and image indices keep their values.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    /// <summary>A menu or tool bar entry.</summary>
    public class BarItem : Component
    {
        private readonly AppearanceObject mAppearance = new AppearanceObject();
        private readonly AppearanceObject mAppearanceDisabled = new AppearanceObject();

        public BarItem()
        {
            ImageIndex = -1;
        }

        public string Name { get; set; }
        public string Caption { get; set; }
        public int ImageIndex { get; set; }
        public AppearanceObject Appearance { get { return mAppearance; } }
        public AppearanceObject AppearanceDisabled { get { return mAppearanceDisabled; } }
    }

    public class BarManagerItems : IEnumerable
    {
        private readonly List<BarItem> mItems = new List<BarItem>();

        public int Count { get { return mItems.Count; } }
        public BarItem this[int index] { get { return mItems[index]; } }

        public void Add(BarItem item)
        {
            mItems.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    /// <summary>Holds the bar items of a form.</summary>
    public class BarManager : Component
    {
        private readonly BarManagerItems mItems = new BarManagerItems();

        public BarManagerItems Items { get { return mItems; } }
    }

    public class MenuAppearance
    {
        private readonly AppearanceObject mMenu = new AppearanceObject();
        private readonly AppearanceObject mMenuBar = new AppearanceObject();

        public AppearanceObject Menu { get { return mMenu; } }
        public AppearanceObject MenuBar { get { return mMenuBar; } }
    }

    /// <summary>A menu of bar items, e.g. the drop-down of a button.</summary>
    public class PopupMenu : Component
    {
        private readonly MenuAppearance mMenuAppearance = new MenuAppearance();

        public PopupMenu()
        {
        }

        public PopupMenu(BarManager manager)
        {
            Manager = manager;
        }

        public BarManager Manager { get; set; }
        public MenuAppearance MenuAppearance { get { return mMenuAppearance; } }
    }
}
