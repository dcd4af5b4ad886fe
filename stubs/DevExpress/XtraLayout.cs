// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraLayout,
// .XtraLayout.Utils, .XtraLayout.Customization and .XtraLayout.Customization.Controls: a layout
// control whose items are its child controls. The layout (name, bounds, visibility of each item) is
// saved to and restored from XML files; the right-click menu raises ShowContextMenu and offers the
// customization form, whose buttons panel saves and loads the layout. Base items and paddings are
// what a grid's layout view describes its card with.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils.Menu;
using DevExpress.XtraLayout.Customization;
using DevExpress.XtraLayout.Customization.Controls;

namespace DevExpress.XtraLayout.Utils
{
    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom)
            : this()
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; private set; }
        public int Right { get; private set; }
        public int Top { get; private set; }
        public int Bottom { get; private set; }
    }
}

namespace DevExpress.XtraLayout
{
    /// <summary>An item of a layout (the fields and cards of a grid's layout view).</summary>
    public class BaseLayoutItem
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string CustomizationFormText { get; set; }
        public Size Size { get; set; }
    }

    /// <summary>An item of a layout: one control and its place.</summary>
    public class LayoutControlItem
    {
        private Control mControl;

        public LayoutControlItem()
        {
        }

        public LayoutControlItem(LayoutControl owner, Control control)
        {
            Owner = owner;
            mControl = control;
        }

        public LayoutControl Owner { get; internal set; }
        public string Name { get; set; }
        public string Text { get; set; }

        /// <summary>The control; a new one takes the old one's place in the layout.</summary>
        public Control Control
        {
            get { return mControl; }
            set
            {
                Control old = mControl;
                mControl = value;
                if (value == null || old == null || old.Parent == null) return;
                value.Bounds = old.Bounds;
                value.Dock = old.Dock;
                if (value.Parent != old.Parent) old.Parent.Controls.Add(value);
            }
        }

        public void BeginInit()
        {
            if (mControl != null && mControl.Parent != null) mControl.Parent.SuspendLayout();
        }

        public void EndInit()
        {
            if (mControl != null && mControl.Parent != null) mControl.Parent.ResumeLayout(true);
        }

        public void Update()
        {
            if (mControl != null) mControl.Invalidate();
        }
    }

    /// <summary>
    /// None of these flags is read by this stub, so its customization form always shows Save and
    /// Load and never a tree view, property grid, undo or redo. In DevExpress these options decide
    /// which of those parts the customization form shows.
    /// </summary>
    public class OptionsCustomizationForm
    {
        public bool EnableUndoManager { get; set; }
        public bool ShowLayoutTreeView { get; set; }
        public bool ShowLoadButton { get; set; }
        public bool ShowPropertyGrid { get; set; }
        public bool ShowRedoButton { get; set; }
        public bool ShowSaveButton { get; set; }
        public bool ShowUndoButton { get; set; }
    }

    public class LayoutMenuEventArgs : EventArgs
    {
        public LayoutMenuEventArgs(DXPopupMenu menu, Point point)
        {
            Menu = menu;
            Point = point;
        }

        public DXPopupMenu Menu { get; private set; }
        public Point Point { get; private set; }
    }

    public delegate void LayoutMenuEventHandler(object sender, LayoutMenuEventArgs e);

    /// <summary>A panel that lays out its child controls as items.</summary>
    public class LayoutControl : Panel
    {
        private readonly List<LayoutControlItem> mItems = new List<LayoutControlItem>();
        private readonly OptionsCustomizationForm mOptionsCustomizationForm = new OptionsCustomizationForm();
        private Type mCustomizationFormType = typeof(CustomizationForm);
        private string msDefaultLayout;

        public LayoutControl()
        {
            AllowCustomizationMenu = true;
        }

        public event LayoutMenuEventHandler ShowContextMenu;

        public bool AllowCustomizationMenu { get; set; }
        public OptionsCustomizationForm OptionsCustomizationForm { get { return mOptionsCustomizationForm; } }
        public IList<LayoutControlItem> Items { get { return mItems; } }

        public LayoutControlItem GetItemByControl(Control control)
        {
            return mItems.Find(i => i.Control == control);
        }

        /// <summary>The form type opened to customize the layout.</summary>
        public void RegisterUserCustomizatonForm(Type customizationFormType)
        {
            mCustomizationFormType = customizationFormType;
        }

        public Form ShowCustomizationForm()
        {
            CustomizationForm form = (CustomizationForm)Activator.CreateInstance(mCustomizationFormType, true);
            form.OwnerControl = this;
            form.Show(FindForm());
            return form;
        }

        /// <summary>
        /// The XML written here holds only the layout's name and each control's name, bounds and
        /// visibility, in this stub's own elements. It does not match layout files saved by
        /// DevExpress, which use its XtraSerializer format, and RestoreLayoutFromXml reads back
        /// only this stub's shape.
        /// </summary>
        public void SaveLayoutToXml(string path)
        {
            File.WriteAllText(path, GetLayoutXml());
        }

        public void RestoreLayoutFromXml(string path)
        {
            ApplyLayoutXml(File.ReadAllText(path));
        }

        /// <summary>The current layout becomes the default one.</summary>
        public void SetDefaultLayout()
        {
            msDefaultLayout = GetLayoutXml();
        }

        public void RestoreDefaultLayout()
        {
            if (msDefaultLayout != null) ApplyLayoutXml(msDefaultLayout);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (GetItemByControl(e.Control) != null) return;
            LayoutControlItem item = new LayoutControlItem(this, e.Control);
            item.Name = "layoutControlItem" + (mItems.Count + 1).ToString(CultureInfo.InvariantCulture);
            mItems.Add(item);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && AllowCustomizationMenu) ShowMenu(e.Location);
        }

        /// <summary>
        /// The menu caption is fixed German text here, whereas DevExpress takes its menu captions
        /// from its localizer.
        /// </summary>
        private void ShowMenu(Point point)
        {
            DXPopupMenu menu = new DXPopupMenu();
            DXMenuItem customize = new DXMenuItem("Layout anpassen");
            customize.Click += (s, e) => ShowCustomizationForm();
            menu.Items.Add(customize);
            if (ShowContextMenu != null) ShowContextMenu(this, new LayoutMenuEventArgs(menu, point));
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (DXMenuItem item in menu.Items)
            {
                DXMenuItem source = item;
                ToolStripMenuItem entry = new ToolStripMenuItem(item.Caption, item.Image);
                entry.Click += (s, e) => source.PerformClick();
                strip.Items.Add(entry);
            }
            strip.Show(this, point);
        }

        private string GetLayoutXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Layout");
            root.SetAttribute("Name", Name);
            doc.AppendChild(root);
            foreach (LayoutControlItem item in mItems)
            {
                if (item.Control == null) continue;
                XmlElement element = doc.CreateElement("Item");
                element.SetAttribute("Name", item.Name);
                element.SetAttribute("Control", item.Control.Name);
                element.SetAttribute("Bounds", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", item.Control.Left, item.Control.Top, item.Control.Width, item.Control.Height));
                element.SetAttribute("Visible", item.Control.Visible ? "true" : "false");
                root.AppendChild(element);
            }
            return doc.OuterXml;
        }

        private void ApplyLayoutXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            SuspendLayout();
            foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("Item"))
            {
                string controlName = element.GetAttribute("Control");
                LayoutControlItem item = mItems.Find(i => i.Control != null && i.Control.Name == controlName);
                if (item == null || item.Control == null) continue;
                string[] b = element.GetAttribute("Bounds").Split(',');
                if (b.Length == 4)
                {
                    item.Control.Bounds = new Rectangle(int.Parse(b[0], CultureInfo.InvariantCulture), int.Parse(b[1], CultureInfo.InvariantCulture),
                        int.Parse(b[2], CultureInfo.InvariantCulture), int.Parse(b[3], CultureInfo.InvariantCulture));
                }
                item.Control.Visible = element.GetAttribute("Visible") != "false";
            }
            ResumeLayout(true);
        }
    }
}

namespace DevExpress.XtraLayout.Customization
{
    /// <summary>The window that customizes a layout control: its own layout holds a buttons panel.</summary>
    public class CustomizationForm : Form
    {
        protected LayoutControl layoutControl1;
        protected ButtonsPanel buttonsPanel1;

        /// <summary>
        /// This form holds only the Save and Load buttons, unlike the DevExpress customization
        /// form. That form also lists hidden items and lets the user rearrange items by drag and
        /// drop.
        /// </summary>
        public CustomizationForm()
        {
            Text = "Layout anpassen";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            layoutControl1 = new LayoutControl();
            layoutControl1.Dock = DockStyle.Fill;
            buttonsPanel1 = new ButtonsPanel();
            buttonsPanel1.Dock = DockStyle.Top;
            layoutControl1.Controls.Add(buttonsPanel1);
            Controls.Add(layoutControl1);
        }

        /// <summary>The layout control being customized.</summary>
        public LayoutControl OwnerControl { get; internal set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            buttonsPanel1.Register();
        }
    }
}

namespace DevExpress.XtraLayout.Customization.Controls
{
    /// <summary>The customization form's Save and Load buttons.</summary>
    public class ButtonsPanel : UserControl
    {
        public ButtonsPanel()
        {
            Height = 30;
            Button save = new Button();
            save.Text = "Speichern";
            save.SetBounds(2, 2, 90, 24);
            save.Click += (s, e) => OnSaveLayoutButtonClick(s, e);
            Button load = new Button();
            load.Text = "Laden";
            load.SetBounds(96, 2, 90, 24);
            load.Click += (s, e) => OnLoadLayoutButtonClick(s, e);
            Controls.Add(save);
            Controls.Add(load);
        }

        /// <summary>The layout control the panel's form customizes.</summary>
        public Control OwnerControl { get; private set; }

        /// <summary>Ties the panel to the layout control of the customization form it sits on.</summary>
        public void Register()
        {
            CustomizationForm form = FindForm() as CustomizationForm;
            if (form != null) OwnerControl = form.OwnerControl;
        }

        protected virtual void OnSaveLayoutButtonClick(object sender, EventArgs e)
        {
            LayoutControl owner = OwnerControl as LayoutControl;
            if (owner == null) return;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "XML|*.xml";
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) owner.SaveLayoutToXml(dialog.FileName);
            }
        }

        protected virtual void OnLoadLayoutButtonClick(object sender, EventArgs e)
        {
            LayoutControl owner = OwnerControl as LayoutControl;
            if (owner == null) return;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "XML|*.xml";
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK) owner.RestoreLayoutFromXml(dialog.FileName);
            }
        }
    }
}
