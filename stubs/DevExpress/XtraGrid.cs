// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraEditors.Container,
// DevExpress.XtraGrid, .XtraGrid.Columns and the columns and bands of .XtraGrid.Views.BandedGrid:
// the grid control, its columns, bands, format conditions and layout options. The grid shows its
// main view in a DataGridView on a user control: the view's visible columns and rows (sorted and
// filtered by the view), cells painted with the view's format conditions and custom drawing, the
// selection and focus kept in the view; card and layout views show their rows the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraEditors.Container
{
    /// <summary>The editors a control keeps for its cells.</summary>
    public class RepositoryItemCollection : IEnumerable
    {
        private readonly List<RepositoryItem> mItems = new List<RepositoryItem>();

        public int Count { get { return mItems.Count; } }
        public RepositoryItem this[int index] { get { return mItems[index]; } }

        public int Add(RepositoryItem item)
        {
            if (!mItems.Contains(item)) mItems.Add(item);
            return mItems.IndexOf(item);
        }

        /// <summary>A new editor of the named kind (e.g. "MemoEdit"), added to the collection.</summary>
        public RepositoryItem Add(string editorName)
        {
            RepositoryItem item;
            switch (editorName)
            {
                case "RichTextEdit": item = new RepositoryItemRichTextEdit(); break;
                case "MemoEdit": item = new RepositoryItemMemoEdit(); break;
                case "ProgressBarControl": item = new RepositoryItemProgressBar(); break;
                // Only these three editor names give an editor in this stub, and any other name
                // throws; DevExpress creates an item for any registered editor name, such as
                // TextEdit or CheckEdit.
                default: throw new ArgumentException("Unknown editor " + editorName);
            }
            mItems.Add(item);
            return item;
        }

        public void Remove(RepositoryItem item)
        {
            mItems.Remove(item);
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    /// <summary>A control that hosts editors.</summary>
    public class EditorContainer : UserControl
    {
        private readonly RepositoryItemCollection mRepositoryItems = new RepositoryItemCollection();

        public RepositoryItemCollection RepositoryItems { get { return mRepositoryItems; } }
    }
}

namespace DevExpress.XtraGrid
{
    public enum FormatConditionEnum { None, Equal, NotEqual, Between, NotBetween, Less, Greater, GreaterOrEqual, LessOrEqual, Expression }

    /// <summary>
    /// An appearance for the cells (or whole rows) whose value meets the condition: compared with
    /// Value1 (and Value2 for Between), or the Expression true on the row.
    /// </summary>
    public class StyleFormatCondition
    {
        private readonly AppearanceObjectEx mAppearance = new AppearanceObjectEx();

        public StyleFormatCondition()
        {
            Expression = "";
        }

        public AppearanceObjectEx Appearance { get { return mAppearance; } }
        public bool ApplyToRow { get; set; }
        public GridColumn Column { get; set; }
        public FormatConditionEnum Condition { get; set; }
        public string Expression { get; set; }
        public object Tag { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }

        internal bool IsMet(ColumnView view, int rowHandle)
        {
            try
            {
                if (Condition == FormatConditionEnum.Expression)
                {
                    return !string.IsNullOrEmpty(Expression) && Data.Filtering.Expression.Parse(Expression).IsTrue(name => view.GetRowCellValue(rowHandle, name));
                }
                if (Column == null || Condition == FormatConditionEnum.None) return false;
                object value = view.GetRowCellValue(rowHandle, Column);
                if (Data.Filtering.Expression.IsNullValue(value)) return false;
                int order1 = Data.Filtering.Expression.CompareValues(value, Value1);
                switch (Condition)
                {
                    case FormatConditionEnum.Equal: return order1 == 0;
                    case FormatConditionEnum.NotEqual: return order1 != 0;
                    case FormatConditionEnum.Less: return order1 < 0;
                    case FormatConditionEnum.Greater: return order1 > 0;
                    case FormatConditionEnum.GreaterOrEqual: return order1 >= 0;
                    case FormatConditionEnum.LessOrEqual: return order1 <= 0;
                    case FormatConditionEnum.Between:
                    case FormatConditionEnum.NotBetween:
                        bool between = order1 >= 0 && Data.Filtering.Expression.CompareValues(value, Value2) <= 0;
                        return between == (Condition == FormatConditionEnum.Between);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }

    public class StyleFormatConditionCollection : IEnumerable
    {
        private readonly List<StyleFormatCondition> mItems = new List<StyleFormatCondition>();
        private readonly BaseView mView;

        internal StyleFormatConditionCollection(BaseView view)
        {
            mView = view;
        }

        public int Count { get { return mItems.Count; } }
        public StyleFormatCondition this[int index] { get { return mItems[index]; } }

        public int Add(StyleFormatCondition condition)
        {
            mItems.Add(condition);
            mView.Refresh();
            return mItems.Count - 1;
        }

        public void Remove(StyleFormatCondition condition)
        {
            mItems.Remove(condition);
            mView.Refresh();
        }

        public IEnumerator GetEnumerator()
        {
            return mItems.GetEnumerator();
        }
    }

    public class OptionsColumnLayout
    {
        public OptionsColumnLayout()
        {
            StoreLayout = true;
            AddNewColumns = true;
            RemoveOldColumns = true;
        }

        public bool StoreAppearance { get; set; }
        public bool StoreLayout { get; set; }
        public bool StoreAllOptions { get; set; }
        /// <summary>Keep the view's columns that the layout lacks.</summary>
        public bool AddNewColumns { get; set; }
        /// <summary>Drop the layout's columns that the view lacks (else they are added).</summary>
        public bool RemoveOldColumns { get; set; }
    }

    /// <summary>What a layout file holds: columns always, the filter and sorting with StoreDataSettings.</summary>
    public class OptionsLayoutGrid
    {
        private readonly OptionsColumnLayout mColumns = new OptionsColumnLayout();

        public OptionsLayoutGrid()
        {
            StoreDataSettings = true;
        }

        public OptionsColumnLayout Columns { get { return mColumns; } }
        public bool StoreAllOptions { get; set; }
        public bool StoreVisualOptions { get; set; }
        public bool StoreDataSettings { get; set; }
        public bool StoreAppearance { get; set; }
    }

    public class ViewRepositoryCollection : IEnumerable
    {
        private readonly List<BaseView> mViews = new List<BaseView>();
        private readonly GridControl mGrid;

        internal ViewRepositoryCollection(GridControl grid)
        {
            mGrid = grid;
        }

        public int Count { get { return mViews.Count; } }
        public BaseView this[int index] { get { return mViews[index]; } }

        public void Add(BaseView view)
        {
            if (mViews.Contains(view)) return;
            mViews.Add(view);
            if (view.GridControl == null) view.GridControl = mGrid;
        }

        public void AddRange(BaseView[] views)
        {
            foreach (BaseView view in views) Add(view);
        }

        internal bool Contains(BaseView view)
        {
            return mViews.Contains(view);
        }

        public IEnumerator GetEnumerator()
        {
            return mViews.GetEnumerator();
        }
    }

    /// <summary>A grid showing its DataSource through its main view.</summary>
    public class GridControl : DevExpress.XtraEditors.Container.EditorContainer, ISupportInitialize
    {
        private readonly DataGridView mGrid = new DataGridView();
        private readonly ViewRepositoryCollection mViews;
        private object mDataSource;
        private DataTable mWatchedTable;
        private BaseView mMainView;
        private int miUpdates;
        private bool mbSyncing;

        public GridControl()
        {
            mViews = new ViewRepositoryCollection(this);
            mGrid.Dock = DockStyle.Fill;
            mGrid.VirtualMode = true;
            mGrid.AllowUserToAddRows = false;
            mGrid.AllowUserToDeleteRows = false;
            mGrid.AllowUserToOrderColumns = true;
            mGrid.AutoGenerateColumns = false;
            mGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mGrid.MultiSelect = true;
            mGrid.RowHeadersWidth = 24;
            mGrid.BackgroundColor = SystemColors.Window;
            mGrid.CellValueNeeded += Grid_CellValueNeeded;
            mGrid.CellValuePushed += Grid_CellValuePushed;
            mGrid.CellBeginEdit += (s, e) => e.Cancel = ShownView == null || ShownColumn(e.ColumnIndex) == null || !ShownView.CanEdit(ShownColumn(e.ColumnIndex));
            mGrid.CellPainting += Grid_CellPainting;
            mGrid.SelectionChanged += Grid_SelectionChanged;
            mGrid.CellMouseClick += Grid_CellMouseClick;
            mGrid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            mGrid.ColumnWidthChanged += Grid_ColumnWidthChanged;
            mGrid.ColumnDisplayIndexChanged += Grid_ColumnDisplayIndexChanged;
            mGrid.MouseUp += Grid_MouseUp;
            mGrid.DoubleClick += (s, e) => OnDoubleClick(e);
            Controls.Add(mGrid);
        }

        /// <summary>A DataTable, or a DataView of one.</summary>
        public object DataSource
        {
            get { return mDataSource; }
            set
            {
                mDataSource = value;
                WatchTable(value is DataView ? ((DataView)value).Table : value as DataTable);
                foreach (BaseView view in mViews)
                {
                    ColumnView columnView = view as ColumnView;
                    if (columnView != null) columnView.OnDataSourceChanged();
                }
                if (mMainView != null && !mViews.Contains(mMainView)) ((ColumnView)mMainView).OnDataSourceChanged();
                RefreshView();
            }
        }

        /// <summary>The view shown; a grid without one gets a GridView.</summary>
        public BaseView MainView
        {
            get
            {
                if (mMainView == null) MainView = new GridView(this);
                return mMainView;
            }
            set
            {
                mMainView = value;
                if (value != null && value.GridControl == null) value.GridControl = this;
                RefreshView();
            }
        }

        public BaseView DefaultView { get { return MainView; } }
        public ViewRepositoryCollection ViewCollection { get { return mViews; } }

        public void BeginUpdate()
        {
            miUpdates++;
        }

        public void EndUpdate()
        {
            if (miUpdates > 0 && --miUpdates == 0) RefreshView();
        }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        /// <summary>The grid is built as it is created: nothing is left to do.</summary>
        public void ForceInitialize()
        {
        }

        /// <summary>Reads the rows again (after changes the table did not announce).</summary>
        public void RefreshDataSource()
        {
            foreach (BaseView view in mViews)
            {
                if (view is ColumnView) ((ColumnView)view).Invalidate();
            }
            if (mMainView is ColumnView) ((ColumnView)mMainView).Invalidate();
            RefreshView();
        }

        /// <summary>A window with the main view's visible rows laid out on pages.</summary>
        public void ShowPrintPreview()
        {
            ColumnView view = MainView as ColumnView;
            if (view != null) new DevExpress.XtraPrintingLinks.GridPrintLink(view).ShowPreview(FindForm());
        }

        private void WatchTable(DataTable table)
        {
            if (mWatchedTable != null)
            {
                mWatchedTable.RowChanged -= Table_Changed;
                mWatchedTable.RowDeleted -= Table_Changed;
                mWatchedTable.TableCleared -= Table_Cleared;
            }
            mWatchedTable = table;
            if (table != null)
            {
                table.RowChanged += Table_Changed;
                table.RowDeleted += Table_Changed;
                table.TableCleared += Table_Cleared;
            }
        }

        private void Table_Changed(object sender, DataRowChangeEventArgs e)
        {
            RefreshDataSource();
        }

        private void Table_Cleared(object sender, DataTableClearEventArgs e)
        {
            RefreshDataSource();
        }

        // ---- the DataGridView that shows the main view

        /// <summary>Shows the main view again: its columns, rows, selection and focus.</summary>
        internal void RefreshView()
        {
            ColumnView view = mMainView as ColumnView;
            if (miUpdates > 0 || view == null || mbSyncing) return;
            mbSyncing = true;
            try
            {
                List<GridColumn> columns = view.ShownColumns();
                bool same = mGrid.Columns.Count == columns.Count;
                for (int i = 0; same && i < columns.Count; i++) same = mGrid.Columns[i].Tag == columns[i];
                if (!same)
                {
                    mGrid.RowCount = 0;
                    mGrid.Columns.Clear();
                    foreach (GridColumn column in columns)
                    {
                        DataGridViewTextBoxColumn shown = new DataGridViewTextBoxColumn();
                        shown.Tag = column;
                        shown.SortMode = DataGridViewColumnSortMode.Programmatic;
                        mGrid.Columns.Add(shown);
                    }
                }
                foreach (DataGridViewColumn shown in mGrid.Columns)
                {
                    GridColumn column = (GridColumn)shown.Tag;
                    shown.HeaderText = column.Caption;
                    shown.Width = Math.Max(column.Width, 5);
                    shown.ReadOnly = !view.CanEdit(column);
                    shown.HeaderCell.Style.Font = column.AppearanceHeader.Options.UseFont ? column.AppearanceHeader.Font : null;
                    shown.HeaderCell.SortGlyphDirection = column.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending
                        : column.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                }
                mGrid.ReadOnly = !view.OptionsBehavior.Editable;
                int rows = mGrid.Columns.Count == 0 ? 0 : view.RowCount;
                if (mGrid.RowCount != rows)
                {
                    mGrid.RowCount = 0;
                    mGrid.RowCount = rows;
                }
                mGrid.ClearSelection();
                int focused = view.FocusedRowHandle;
                if (focused >= 0 && focused < rows && mGrid.Columns.Count > 0)
                {
                    mGrid.CurrentCell = mGrid.Rows[focused].Cells[0];
                }
                mGrid.ClearSelection();
                foreach (int handle in view.GetSelectedRows())
                {
                    if (handle >= 0 && handle < rows) mGrid.Rows[handle].Selected = true;
                }
                mGrid.Invalidate();
            }
            finally
            {
                mbSyncing = false;
            }
        }

        private ColumnView ShownView { get { return mMainView as ColumnView; } }

        private GridColumn ShownColumn(int index)
        {
            return index >= 0 && index < mGrid.Columns.Count ? (GridColumn)mGrid.Columns[index].Tag : null;
        }

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            ColumnView view = ShownView;
            GridColumn column = ShownColumn(e.ColumnIndex);
            if (view != null && column != null) e.Value = view.GetRowCellDisplayText(e.RowIndex, column);
        }

        private void Grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            ColumnView view = ShownView;
            GridColumn column = ShownColumn(e.ColumnIndex);
            if (view != null && column != null && view.CanEdit(column)) view.SetRowCellValue(e.RowIndex, column, e.Value);
        }

        /// <summary>Cells are drawn with the column's font, the format conditions met, then CustomDrawCell.</summary>
        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            ColumnView view = ShownView;
            GridColumn column = ShownColumn(e.ColumnIndex);
            if (view == null || column == null || e.RowIndex < 0) return;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            AppearanceObject appearance = new AppearanceObject();
            appearance.Font = column.AppearanceCell.Options.UseFont ? column.AppearanceCell.Font : mGrid.Font;
            appearance.ForeColor = selected ? SystemColors.HighlightText : SystemColors.WindowText;
            appearance.BackColor = selected ? SystemColors.Highlight : SystemColors.Window;
            foreach (StyleFormatCondition condition in view.FormatConditions)
            {
                if ((condition.ApplyToRow || condition.Column == column) && (!selected || condition.Appearance.Options.HighPriority) && condition.IsMet(view, e.RowIndex))
                {
                    if (condition.Appearance.Options.UseBackColor) appearance.BackColor = condition.Appearance.BackColor;
                    if (condition.Appearance.Options.UseForeColor) appearance.ForeColor = condition.Appearance.ForeColor;
                    if (condition.Appearance.Options.UseFont) appearance.Font = condition.Appearance.Font;
                }
            }
            string text = view.GetRowCellDisplayText(e.RowIndex, column);
            using (GraphicsCache cache = new GraphicsCache(e.Graphics))
            {
                e.Handled = true;
                GridView gridView = view as GridView;
                if (gridView != null)
                {
                    GridCellInfo cell = new GridCellInfo(e.CellBounds, new XtraEditors.ViewInfo.TextEditViewInfo(appearance));
                    RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(cache, e.CellBounds, appearance, e.RowIndex, column, text, cell);
                    gridView.RaiseCustomDrawCell(args);
                    if (args.Handled) return;
                }
                appearance.FillRectangle(cache, e.CellBounds);
                RepositoryItemCheckEdit check = column.ColumnEdit as RepositoryItemCheckEdit;
                if (check != null)
                {
                    bool isChecked = check.IsChecked(view.GetRowCellValue(e.RowIndex, column));
                    Image picture = isChecked ? check.PictureChecked : check.PictureUnchecked;
                    if (picture != null)
                    {
                        e.Graphics.DrawImage(picture, RectangleHelper.GetCenterBounds(e.CellBounds, picture.Size));
                    }
                    else
                    {
                        ControlPaint.DrawCheckBox(e.Graphics, RectangleHelper.GetCenterBounds(e.CellBounds, new Size(13, 13)), isChecked ? ButtonState.Checked : ButtonState.Normal);
                    }
                }
                else
                {
                    Rectangle textBounds = Rectangle.Inflate(e.CellBounds, -2, 0);
                    using (Brush brush = new SolidBrush(appearance.ForeColor))
                    using (StringFormat format = appearance.GetStringFormat())
                    {
                        e.Graphics.DrawString(text, appearance.Font, brush, textBounds, format);
                    }
                }
                using (Pen pen = new Pen(mGrid.GridColor))
                {
                    e.Graphics.DrawLine(pen, e.CellBounds.Left, e.CellBounds.Bottom - 1, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
                    e.Graphics.DrawLine(pen, e.CellBounds.Right - 1, e.CellBounds.Top, e.CellBounds.Right - 1, e.CellBounds.Bottom - 1);
                }
            }
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            ColumnView view = ShownView;
            if (view == null || mbSyncing) return;
            List<int> handles = new List<int>();
            foreach (DataGridViewRow row in mGrid.SelectedRows) handles.Add(row.Index);
            handles.Sort();
            int focused = mGrid.CurrentCell != null ? mGrid.CurrentCell.RowIndex : (handles.Count > 0 ? handles[0] : -1);
            mbSyncing = true;
            try
            {
                if (mGrid.CurrentCell != null) view.FocusedColumn = ShownColumn(mGrid.CurrentCell.ColumnIndex);
                view.SetSelection(focused, handles);
            }
            finally
            {
                mbSyncing = false;
            }
        }

        /// <summary>A click on a check editor's cell switches its value, as the editor would.</summary>
        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            ColumnView view = ShownView;
            GridColumn column = ShownColumn(e.ColumnIndex);
            RepositoryItemCheckEdit check = column == null ? null : column.ColumnEdit as RepositoryItemCheckEdit;
            if (view == null || check == null || e.RowIndex < 0 || e.Button != MouseButtons.Left || !view.CanEdit(column)) return;
            bool isChecked = check.IsChecked(view.GetRowCellValue(e.RowIndex, column));
            object newValue = isChecked ? check.ValueUnchecked : check.ValueChecked;
            check.RaiseCheckStateChanged(column);
            view.SetRowCellValue(e.RowIndex, column, newValue);
        }

        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            GridColumn column = ShownColumn(e.ColumnIndex);
            if (column == null || e.Button != MouseButtons.Left || column.OptionsColumn.AllowSort == DefaultBoolean.False) return;
            ColumnSortOrder order = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            // Every other column's sorting is cleared on each header click in this stub; in
            // DevExpress a Shift-click keeps the existing sort columns and adds this one, so rows
            // can be sorted by several columns from the headers.
            foreach (GridColumn other in ShownView.Columns) other.SortOrder = ColumnSortOrder.None;
            column.SortOrder = order;
        }

        private void Grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (mbSyncing) return;
            GridColumn column = (GridColumn)e.Column.Tag;
            if (column != null) column.Width = e.Column.Width;
        }

        private void Grid_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (mbSyncing) return;
            GridColumn column = (GridColumn)e.Column.Tag;
            if (column == null || column.View == null) return;
            GridColumn before = null;
            foreach (DataGridViewColumn shown in mGrid.Columns)
            {
                if (shown.DisplayIndex == e.Column.DisplayIndex - 1) before = (GridColumn)shown.Tag;
            }
            BeginInvoke((MethodInvoker)delegate { column.VisibleIndex = before == null ? 0 : before.VisibleIndex + (before.VisibleIndex < column.VisibleIndex ? 1 : 0); });
        }

        /// <summary>A right click on a row or a column header asks the view for its menu.</summary>
        private void Grid_MouseUp(object sender, MouseEventArgs e)
        {
            GridView view = ShownView as GridView;
            if (view == null || e.Button != MouseButtons.Right) return;
            DataGridView.HitTestInfo hit = mGrid.HitTest(e.X, e.Y);
            GridMenuType type;
            // Only column headers and data cells open a menu in this stub, and a right click
            // anywhere else does nothing; DevExpress also raises its menu event for other parts of
            // the grid, such as the footer and the group panel, each with its own menu type.
            if (hit.Type == DataGridViewHitTestType.ColumnHeader) type = GridMenuType.Column;
            else if (hit.Type == DataGridViewHitTestType.Cell) type = GridMenuType.Row;
            else return;
            if (type == GridMenuType.Row && !mGrid.Rows[hit.RowIndex].Selected) view.FocusedRowHandle = hit.RowIndex;
            view.RaiseShowGridMenu(new GridMenuEventArgs(type, new GridHitInfo(PointToClient(mGrid.PointToScreen(e.Location)))));
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    using DevExpress.XtraGrid.Views.BandedGrid;

    /// <summary>
    /// Only two conditions exist in this stub; DevExpress's AutoFilterCondition has more, such as
    /// Like, Equals and BeginsWith.
    /// </summary>
    public enum AutoFilterCondition { Default, Contains }

    /// <summary>
    /// Only two modes exist in this stub; DevExpress's FilterPopupMode also offers others, such as
    /// List and the date modes.
    /// </summary>
    public enum FilterPopupMode { Default, CheckedList }

    /// <summary>
    /// Only None exists in this stub; DevExpress also has Left and Right, for columns pinned to one
    /// side of the grid.
    /// </summary>
    public enum FixedStyle { None }

    /// <summary>
    /// Only Value exists in this stub; DevExpress also has DisplayText, for filtering by the text
    /// shown in the cell.
    /// </summary>
    public enum ColumnFilterMode { Value }

    /// <summary>
    /// Only Default exists in this stub; DevExpress also has Value, DisplayText and Custom.
    /// </summary>
    public enum ColumnSortMode { Default }

    /// <summary>The filter set on a single column (the stand-in filters through the view's filter string).</summary>
    public class ColumnFilterInfo
    {
    }

    public class OptionsColumn
    {
        private bool mbAllowEdit;
        private bool mbReadOnly;

        /// <summary>Called when editing is switched, so the column's grid shows it.</summary>
        internal Action Changed;

        public OptionsColumn()
        {
            AllowEdit = true;
            AllowFocus = true;
            AllowMove = true;
            AllowShowHide = true;
            ShowCaption = true;
            ShowInCustomizationForm = true;
        }

        public bool AllowEdit
        {
            get { return mbAllowEdit; }
            set { mbAllowEdit = value; if (Changed != null) Changed(); }
        }

        public bool AllowFocus { get; set; }
        public DefaultBoolean AllowGroup { get; set; }
        public DefaultBoolean AllowMerge { get; set; }
        public bool AllowMove { get; set; }
        public bool AllowShowHide { get; set; }
        public DefaultBoolean AllowSort { get; set; }
        public bool ReadOnly
        {
            get { return mbReadOnly; }
            set { mbReadOnly = value; if (Changed != null) Changed(); }
        }

        public bool ShowCaption { get; set; }
        public bool ShowInCustomizationForm { get; set; }
    }

    public class OptionsColumnFilter
    {
        public OptionsColumnFilter()
        {
            AllowAutoFilter = true;
            AllowFilter = true;
        }

        public bool AllowAutoFilter { get; set; }
        public bool AllowFilter { get; set; }
        public AutoFilterCondition AutoFilterCondition { get; set; }
        public FilterPopupMode FilterPopupMode { get; set; }
    }

    /// <summary>
    /// A column of a view: a field of the data source, or (UnboundType other than Bound) a value
    /// the view computes from UnboundExpression. Visible and VisibleIndex follow the view's order of
    /// visible columns; a column outside a view keeps what was set until it is added.
    /// </summary>
    public class GridColumn
    {
        private readonly AppearanceObjectEx mAppearanceCell = new AppearanceObjectEx();
        private readonly AppearanceObjectEx mAppearanceHeader = new AppearanceObjectEx();
        private readonly FormatInfo mDisplayFormat = new FormatInfo();
        private readonly FormatInfo mGroupFormat = new FormatInfo();
        private readonly OptionsColumn mOptionsColumn = new OptionsColumn();
        private readonly OptionsColumnFilter mOptionsFilter = new OptionsColumnFilter();
        private static int smSortSequence;
        private bool mbVisible = true;
        private int miVisibleIndex = -1;
        private int miWidth = 75;
        private string msCaption = "";
        private string msFieldName = "";
        private string msUnboundExpression = "";
        private UnboundColumnType mUnboundType = UnboundColumnType.Bound;
        private ColumnSortOrder mSortOrder = ColumnSortOrder.None;

        public GridColumn()
        {
            FilterInfo = new ColumnFilterInfo();
            ColumnEditName = "";
            CustomizationCaption = "";
            mOptionsColumn.Changed = () => Changed(false);
            mAppearanceHeader.Changed = () => Changed(false);
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public AppearanceObjectEx AppearanceCell { get { return mAppearanceCell; } }
        public AppearanceObjectEx AppearanceHeader { get { return mAppearanceHeader; } }
        public FormatInfo DisplayFormat { get { return mDisplayFormat; } }
        public FormatInfo GroupFormat { get { return mGroupFormat; } }
        public OptionsColumn OptionsColumn { get { return mOptionsColumn; } }
        public OptionsColumnFilter OptionsFilter { get { return mOptionsFilter; } }
        public RepositoryItem ColumnEdit { get; set; }
        public string ColumnEditName { get; set; }
        public string CustomizationCaption { get; set; }
        public ColumnFilterInfo FilterInfo { get; set; }
        public ColumnFilterMode FilterMode { get; set; }
        public FixedStyle Fixed { get; set; }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public bool ShowUnboundExpressionMenu { get; set; }
        public ColumnSortMode SortMode { get; set; }

        /// <summary>The view whose Columns hold this column.</summary>
        public ColumnView View { get; internal set; }

        /// <summary>Position in the view's Columns, -1 outside a view.</summary>
        public int AbsoluteIndex { get { return View == null ? -1 : View.Columns.IndexOf(this); } }

        public string Caption
        {
            get { return msCaption; }
            set { msCaption = value ?? ""; Changed(false); }
        }

        public string FieldName
        {
            get { return msFieldName; }
            set { msFieldName = value ?? ""; Changed(true); }
        }

        public UnboundColumnType UnboundType
        {
            get { return mUnboundType; }
            set { mUnboundType = value; Changed(true); }
        }

        public string UnboundExpression
        {
            get { return msUnboundExpression; }
            set { msUnboundExpression = value ?? ""; Changed(true); }
        }

        public int Width
        {
            get { return miWidth; }
            set { miWidth = Math.Max(0, value); Changed(false); }
        }

        /// <summary>The width the column takes on screen: 0 while hidden.</summary>
        public int VisibleWidth { get { return Visible ? Width : 0; } }

        /// <summary>Sorting by several columns follows the order in which their SortOrder was set.</summary>
        public ColumnSortOrder SortOrder
        {
            get { return mSortOrder; }
            set
            {
                if (value != ColumnSortOrder.None && mSortOrder == ColumnSortOrder.None) SortSequence = ++smSortSequence;
                mSortOrder = value;
                Changed(true);
            }
        }

        internal int SortSequence { get; set; }

        public bool Visible
        {
            get { return View == null ? mbVisible : View.IsColumnVisible(this); }
            set
            {
                mbVisible = value;
                if (View != null) View.SetColumnVisible(this, value ? -2 : -1);
            }
        }

        /// <summary>Position among the visible columns; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get { return View == null ? (mbVisible ? miVisibleIndex : -1) : View.GetColumnVisibleIndex(this); }
            set
            {
                miVisibleIndex = value;
                mbVisible = value >= 0;
                if (View != null) View.SetColumnVisible(this, value);
            }
        }

        /// <summary>Where the column goes when added to a view: -1 hidden, -2 at the end, else that place.</summary>
        internal int PlaceInView { get { return !mbVisible ? -1 : (miVisibleIndex >= 0 ? miVisibleIndex : -2); } }

        public override string ToString()
        {
            return msCaption.Length > 0 ? msCaption : msFieldName;
        }

        private void Changed(bool data)
        {
            if (View == null) return;
            if (data) View.Invalidate();
            View.Refresh();
        }
    }

    public class GridColumnCollection : CollectionBase
    {
        private readonly ColumnView mView;

        internal GridColumnCollection(ColumnView view)
        {
            mView = view;
        }

        public GridColumn this[int index] { get { return (GridColumn)InnerList[index]; } }

        /// <summary>The column of the field, or null.</summary>
        public GridColumn this[string fieldName] { get { return ColumnByFieldName(fieldName); } }

        public GridColumn ColumnByFieldName(string fieldName)
        {
            foreach (GridColumn column in InnerList)
            {
                if (string.Equals(column.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)) return column;
            }
            return null;
        }

        public GridColumn Add(GridColumn column)
        {
            Insert(Count, column);
            return column;
        }

        public void Insert(int index, GridColumn column)
        {
            if (InnerList.Contains(column)) return;
            if (column.View != null) column.View.Columns.Remove(column);
            InnerList.Insert(Math.Max(0, Math.Min(index, Count)), column);
            column.View = mView;
            mView.OnColumnAdded(column);
        }

        public void Remove(GridColumn column)
        {
            if (!InnerList.Contains(column)) return;
            InnerList.Remove(column);
            mView.OnColumnRemoved(column);
            column.View = null;
        }

        /// <summary>Clear (also through CollectionBase) takes each column off the view.</summary>
        protected override void OnClear()
        {
            foreach (GridColumn column in InnerList.ToArray()) Remove(column);
        }

        internal int IndexOf(GridColumn column)
        {
            return InnerList.IndexOf(column);
        }
    }

    /// <summary>A column of a layout view, with its field on the template card.</summary>
    public class LayoutViewColumn : GridColumn
    {
        public DevExpress.XtraGrid.Views.Layout.LayoutViewField LayoutViewField { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    using DevExpress.XtraGrid.Columns;

    public class BandedGridColumn : GridColumn
    {
        /// <summary>The band that holds the column (one band at most).</summary>
        public GridBand OwnerBand { get; internal set; }

        /// <summary>Line of the column inside its band.</summary>
        public int RowIndex { get; set; }
    }

    public class BandedGridColumnCollection : GridColumnCollection
    {
        internal BandedGridColumnCollection(ColumnView view)
            : base(view)
        {
        }

        public new BandedGridColumn this[int index] { get { return (BandedGridColumn)base[index]; } }
        public new BandedGridColumn this[string fieldName] { get { return (BandedGridColumn)base[fieldName]; } }
    }

    /// <summary>The columns of a band; a column added to a band leaves the band it was in.</summary>
    public class GridBandColumnCollection : CollectionBase
    {
        private readonly GridBand mBand;

        internal GridBandColumnCollection(GridBand band)
        {
            mBand = band;
        }

        public BandedGridColumn this[int index] { get { return (BandedGridColumn)InnerList[index]; } }

        public void Add(BandedGridColumn column)
        {
            Insert(Count, column);
        }

        public void Insert(int index, BandedGridColumn column)
        {
            if (column.OwnerBand != null) column.OwnerBand.Columns.Remove(column);
            InnerList.Insert(Math.Max(0, Math.Min(index, Count)), column);
            column.OwnerBand = mBand;
            mBand.Changed();
        }

        public void Remove(BandedGridColumn column)
        {
            if (InnerList.Contains(column))
            {
                InnerList.Remove(column);
                column.OwnerBand = null;
            }
            mBand.Changed();
        }

        protected override void OnClear()
        {
            foreach (BandedGridColumn column in InnerList) column.OwnerBand = null;
        }

        protected override void OnClearComplete()
        {
            mBand.Changed();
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
        private readonly GridBandColumnCollection mColumns;
        private readonly OptionsBand mOptionsBand = new OptionsBand();
        private int miWidth = 75;
        private bool mbVisible = true;

        public GridBand()
        {
            mColumns = new GridBandColumnCollection(this);
        }

        public string Name { get; set; }
        public string Caption { get; set; }
        public GridBandColumnCollection Columns { get { return mColumns; } }
        public OptionsBand OptionsBand { get { return mOptionsBand; } }

        /// <summary>The view whose Bands hold this band.</summary>
        internal BandedGridView View { get; set; }

        /// <summary>A hidden band hides its columns.</summary>
        public bool Visible
        {
            get { return mbVisible; }
            set { mbVisible = value; Changed(); }
        }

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

        internal void Changed()
        {
            if (View != null) View.Refresh();
        }
    }

    public class GridBandCollection : CollectionBase
    {
        private readonly BandedGridView mView;

        internal GridBandCollection(BandedGridView view)
        {
            mView = view;
        }

        public GridBand this[int index] { get { return (GridBand)InnerList[index]; } }

        public GridBand Add(GridBand band)
        {
            AddRange(new[] { band });
            return band;
        }

        public void AddRange(GridBand[] bands)
        {
            foreach (GridBand band in bands)
            {
                InnerList.Add(band);
                band.View = mView;
            }
            mView.Refresh();
        }

        protected override void OnClear()
        {
            foreach (GridBand band in InnerList) band.View = null;
        }

        protected override void OnClearComplete()
        {
            mView.Refresh();
        }
    }
}
