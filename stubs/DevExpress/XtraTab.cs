// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraTab and
// DevExpress.XtraVerticalGrid: the tab control and the property grid on their Windows Forms
// counterparts; appearances and options keep their values.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
    }

    public class PageAppearance
    {
        private readonly AppearanceObject mHeader = new AppearanceObject();

        public AppearanceObject Header { get { return mHeader; } }
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        private readonly AppearanceObject mAppearance = new AppearanceObject();
        private readonly PageAppearance mAppearancePage = new PageAppearance();

        public new AppearanceObject Appearance { get { return mAppearance; } }
        public PageAppearance AppearancePage { get { return mAppearancePage; } }

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set { SelectedTab = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.XtraVerticalGrid
{
    /// <summary>The appearances of a property grid's parts.</summary>
    public class PGridAppearanceCollection : IEnumerable
    {
        /// <summary>
        /// There are only three unnamed appearances, reachable just by enumeration, where
        /// DevExpress exposes each appearance as a named property.
        /// </summary>
        private readonly List<AppearanceObject> mItems = new List<AppearanceObject>();

        public PGridAppearanceCollection()
        {
            // Category, row and value appearances.
            for (int i = 0; i < 3; i++) mItems.Add(new AppearanceObject());
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    public class PGridOptionsMenu
    {
        public PGridOptionsMenu()
        {
            EnableContextMenu = true;
        }

        public bool EnableContextMenu { get; set; }
    }

    public class PGridOptionsView
    {
        public bool AutoScaleBands { get; set; }
    }

    public class PropertyGridControl : PropertyGrid, ISupportInitialize
    {
        private readonly PGridAppearanceCollection mAppearance = new PGridAppearanceCollection();
        private readonly PGridOptionsMenu mOptionsMenu = new PGridOptionsMenu();
        private readonly PGridOptionsView mOptionsView = new PGridOptionsView();

        public PGridAppearanceCollection Appearance { get { return mAppearance; } }
        public PGridOptionsMenu OptionsMenu { get { return mOptionsMenu; } }
        public PGridOptionsView OptionsView { get { return mOptionsView; } }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
