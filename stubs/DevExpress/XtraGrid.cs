// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraEditors.Container,
// DevExpress.XtraGrid, .XtraGrid.Columns, .XtraGrid.Views.Base/.Grid/.BandedGrid: for now the grid
// control (a DataGridView on a user control), its main view with the columns it shows, the column
// options and the bands that group columns.
using System.Collections;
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

        private DevExpress.XtraGrid.Views.Base.BaseView mMainView;

        public object DataSource
        {
            get { return mGrid.DataSource; }
            set { mGrid.DataSource = value; ShowColumns(); }
        }

        /// <summary>The view the grid shows its data in; a GridView until another is set.</summary>
        public DevExpress.XtraGrid.Views.Base.BaseView MainView
        {
            get
            {
                if (mMainView == null) MainView = new DevExpress.XtraGrid.Views.Grid.GridView();
                return mMainView;
            }
            set
            {
                mMainView = value;
                if (value != null) value.GridControl = this;
                ShowColumns();
            }
        }

        public DevExpress.XtraGrid.Views.Base.BaseView DefaultView
        {
            get { return MainView; }
        }

        /// <summary>
        /// A view with columns shows those that are visible (caption, width, field); a view without
        /// columns shows every field of the data source.
        /// </summary>
        private void ShowColumns()
        {
            var view = mMainView as DevExpress.XtraGrid.Views.Base.ColumnView;
            mGrid.AutoGenerateColumns = view == null || view.Columns.Count == 0;
            if (mGrid.AutoGenerateColumns) return;
            mGrid.Columns.Clear();
            foreach (DevExpress.XtraGrid.Columns.GridColumn column in view.Columns)
            {
                if (!column.Visible) continue;
                mGrid.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = column.Name,
                    DataPropertyName = column.FieldName,
                    HeaderText = column.Caption ?? column.FieldName,
                    Width = column.Width,
                });
            }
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

        private readonly OptionsColumn mOptionsColumn = new OptionsColumn();

        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int Width { get; set; }
        public OptionsColumn OptionsColumn { get { return mOptionsColumn; } }

        /// <summary>The width the column takes on screen: 0 while hidden.</summary>
        public int VisibleWidth { get { return Visible ? Width : 0; } }
    }

    /// <summary>What the user may do with a column.</summary>
    public class OptionsColumn
    {
        public OptionsColumn()
        {
            AllowEdit = true;
            AllowGroup = DevExpress.Utils.DefaultBoolean.Default;
            AllowSort = DevExpress.Utils.DefaultBoolean.Default;
        }

        public bool AllowEdit { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowGroup { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowSort { get; set; }
        public bool ReadOnly { get; set; }
    }

    /// <summary>The columns of a view.</summary>
    public class GridColumnCollection : CollectionBase
    {
        public GridColumn this[int index] { get { return (GridColumn)InnerList[index]; } }

        public void Add(GridColumn column)
        {
            InnerList.Add(column);
        }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            foreach (GridColumn column in InnerList)
                if (column.FieldName == fieldName) return column;
            return null;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    using DevExpress.XtraGrid.Columns;

    /// <summary>A way of showing a grid's data.</summary>
    public abstract class BaseView
    {
        public DevExpress.XtraGrid.GridControl GridControl { get; set; }
    }

    /// <summary>A view that shows the data in columns.</summary>
    public class ColumnView : BaseView
    {
        private readonly GridColumnCollection mColumns = new GridColumnCollection();

        public GridColumnCollection Columns { get { return mColumns; } }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>Rows and columns.</summary>
    public class GridView : DevExpress.XtraGrid.Views.Base.ColumnView
    {
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    using DevExpress.XtraGrid.Columns;

    public class BandedGridColumn : GridColumn
    {
    }

    public class GridBandColumnCollection : CollectionBase
    {
        public BandedGridColumn this[int index] { get { return (BandedGridColumn)InnerList[index]; } }

        public void Add(BandedGridColumn column)
        {
            InnerList.Add(column);
        }
    }

    /// <summary>The bands of a banded view.</summary>
    public class GridBandCollection : CollectionBase
    {
        public GridBand this[int index] { get { return (GridBand)InnerList[index]; } }

        public void Add(GridBand band)
        {
            InnerList.Add(band);
        }
    }

    /// <summary>A grid view whose columns stand in bands.</summary>
    public class BandedGridView : DevExpress.XtraGrid.Views.Grid.GridView
    {
        private readonly GridBandCollection mBands = new GridBandCollection();

        public GridBandCollection Bands { get { return mBands; } }
    }

    /// <summary>A banded view whose columns may be arranged freely within the bands.</summary>
    public class AdvBandedGridView : BandedGridView
    {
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
