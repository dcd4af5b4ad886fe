// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraEditors.Container,
// DevExpress.XtraGrid, .XtraGrid.Columns and .XtraGrid.Views.BandedGrid: for now only the grid
// control (a DataGridView on a user control), its columns and the bands that group them.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Container
{
    /// <summary>A control that hosts editors.</summary>
    public class EditorContainer : UserControl
    {
    }
}

namespace DevExpress.XtraGrid
{
    /// <summary>A grid showing its DataSource in a DataGridView.</summary>
    public class GridControl : DevExpress.XtraEditors.Container.EditorContainer
    {
        private readonly DataGridView mGrid = new DataGridView();

        public GridControl()
        {
            mGrid.Dock = DockStyle.Fill;
            mGrid.ReadOnly = true;
            mGrid.AllowUserToAddRows = false;
            Controls.Add(mGrid);
        }

        public object DataSource
        {
            get { return mGrid.DataSource; }
            set { mGrid.DataSource = value; }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public GridColumn()
        {
            Visible = true;
            Width = 75;
        }

        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }

        /// <summary>The width the column takes on screen: 0 while hidden.</summary>
        public int VisibleWidth { get { return Visible ? Width : 0; } }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    using DevExpress.XtraGrid.Columns;

    public class BandedGridColumn : GridColumn
    {
    }

    public class GridBandColumnCollection : IEnumerable
    {
        private readonly List<BandedGridColumn> mColumns = new List<BandedGridColumn>();

        public int Count { get { return mColumns.Count; } }
        public BandedGridColumn this[int index] { get { return mColumns[index]; } }

        public void Add(BandedGridColumn column)
        {
            mColumns.Add(column);
        }

        public void Clear()
        {
            mColumns.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return mColumns.GetEnumerator();
        }
    }

    public class OptionsBand
    {
        public OptionsBand()
        {
            ShowCaption = true;
        }

        public bool ShowCaption { get; set; }
    }

    /// <summary>A group of banded columns under one caption.</summary>
    public class GridBand
    {
        private readonly GridBandColumnCollection mColumns = new GridBandColumnCollection();
        private readonly OptionsBand mOptionsBand = new OptionsBand();
        private int miWidth = 75;

        public string Name { get; set; }
        public string Caption { get; set; }
        public GridBandColumnCollection Columns { get { return mColumns; } }
        public OptionsBand OptionsBand { get { return mOptionsBand; } }

        /// <summary>The sum of the visible columns' widths; a band without columns keeps the width set.</summary>
        public int Width
        {
            get
            {
                if (mColumns.Count == 0) return miWidth;
                int width = 0;
                foreach (BandedGridColumn column in mColumns) width += column.VisibleWidth;
                return width;
            }
            set { miWidth = value; }
        }
    }
}
