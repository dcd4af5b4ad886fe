// Stand-in for DevExpress WinForms (not served here), namespaces DevExpress.XtraGrid.Views.Base,
// .Views.Grid, .Views.Grid.ViewInfo, the views of .Views.BandedGrid, .Views.Card and .Views.Layout.
// A view works on the rows of its grid's DataTable: row handles index its rows as filtered (the
// filter string, in DataTable.Select syntax) and sorted (the columns' SortOrder); calculated
// columns are computed from their UnboundExpression on the row, the table keeps only its own
// columns; selection and focus follow the data rows. Layouts are written to and read from an XML
// file of the stand-in's own (columns, bands, sorting, filter). Card and layout views keep their
// settings and show their rows as the grid view does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>
    /// Only Default exists in this stub; DevExpress also offers modes such as ShowAlways and
    /// ShowForFocusedCell.
    /// </summary>
    public enum ShowButtonModeEnum { Default }

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        internal RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, string displayText, object cell)
        {
            Cache = cache;
            Bounds = bounds;
            Appearance = appearance;
            RowHandle = rowHandle;
            Column = column;
            DisplayText = displayText;
            Cell = cell;
        }

        public GraphicsCache Cache { get; private set; }
        public Graphics Graphics { get { return Cache.Graphics; } }
        public Rectangle Bounds { get; private set; }
        public AppearanceObject Appearance { get; private set; }
        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public string DisplayText { get; private set; }
        public object Cell { get; private set; }
        /// <summary>Set by a handler that drew the cell itself.</summary>
        public bool Handled { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public class RowObjectCustomDrawEventArgs : EventArgs
    {
        public int RowHandle { get; private set; }
        public object Info { get; private set; }
    }

    public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

    /// <summary>The view's filter: Expression in DataTable.Select syntax, Count 1 while there is one.</summary>
    public class ViewFilter
    {
        private readonly ColumnView mView;

        internal ViewFilter(ColumnView view)
        {
            mView = view;
        }

        /// <summary>
        /// Count is 1 for any non-empty filter string here, however many columns it tests, whereas
        /// in DevExpress the filter holds one entry for each filtered column.
        /// </summary>
        public int Count { get { return mView.ActiveFilterString.Length == 0 ? 0 : 1; } }
        public string Expression { get { return mView.ActiveFilterString; } }
    }

    public class ColumnViewOptionsBehavior
    {
        private bool mbEditable;

        /// <summary>Called when editing is switched, so the view's grid shows it.</summary>
        internal Action Changed;

        public ColumnViewOptionsBehavior()
        {
            Editable = true;
            AutoPopulateColumns = true;
        }

        public bool Editable
        {
            get { return mbEditable; }
            set { mbEditable = value; if (Changed != null) Changed(); }
        }

        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public EditorShowMode EditorShowMode { get; set; }
        /// <summary>A view without columns gets one per field when the data source is set.</summary>
        public bool AutoPopulateColumns { get; set; }
    }

    public class ColumnViewOptionsFilter
    {
        public ColumnViewOptionsFilter()
        {
            AllowFilterEditor = true;
            AllowColumnMRUFilterList = true;
            AllowMRUFilterList = true;
        }

        public bool AllowFilterEditor { get; set; }
        public bool AllowColumnMRUFilterList { get; set; }
        public bool AllowMRUFilterList { get; set; }
        public bool UseNewCustomFilterDialog { get; set; }
    }

    public abstract class BaseView : Component, ISupportInitialize
    {
        private readonly StyleFormatConditionCollection mFormatConditions;
        private int miUpdates;

        protected BaseView()
        {
            mFormatConditions = new StyleFormatConditionCollection(this);
        }

        public GridControl GridControl { get; set; }
        public string Name { get; set; }
        public StyleFormatConditionCollection FormatConditions { get { return mFormatConditions; } }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        public void BeginUpdate()
        {
            miUpdates++;
        }

        public void EndUpdate()
        {
            if (miUpdates > 0 && --miUpdates == 0) Refresh();
        }

        /// <summary>Shows the view again where it is the grid's main view.</summary>
        internal void Refresh()
        {
            if (miUpdates == 0 && GridControl != null) GridControl.RefreshView();
        }
    }

    /// <summary>A view of rows and columns; see the file's head for what it does.</summary>
    public abstract class ColumnView : BaseView
    {
        private const int InvalidRowHandle = int.MinValue;
        private readonly GridColumnCollection mColumns;
        private readonly List<GridColumn> mVisible = new List<GridColumn>();
        private readonly ColumnViewOptionsBehavior mOptionsBehavior;
        private readonly ColumnViewOptionsFilter mOptionsFilter = new ColumnViewOptionsFilter();
        private readonly List<DataRow> mSelected = new List<DataRow>();
        private readonly HashSet<GridColumn> mComputing = new HashSet<GridColumn>();
        private List<DataRow> mRows;
        private DataRow mFocused;
        private GridColumn mFocusedColumn;
        private string msFilter = "";
        private CriteriaOperator mCriteria;
        private bool mbFilterEnabled = true;

        protected ColumnView()
        {
            mColumns = CreateColumnCollection();
            mOptionsBehavior = CreateOptionsBehavior();
            mOptionsBehavior.Changed = Refresh;
        }

        public event EventHandler ColumnFilterChanged;

        public GridColumnCollection Columns { get { return mColumns; } }
        public ColumnViewOptionsBehavior OptionsBehavior { get { return mOptionsBehavior; } }
        public ColumnViewOptionsFilter OptionsFilter { get { return mOptionsFilter; } }
        public ViewFilter ActiveFilter { get { return new ViewFilter(this); } }

        internal virtual GridColumnCollection CreateColumnCollection()
        {
            return new GridColumnCollection(this);
        }

        internal virtual ColumnViewOptionsBehavior CreateOptionsBehavior()
        {
            return new ColumnViewOptionsBehavior();
        }

        internal virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        // ---- the filter

        /// <summary>The filter in DataTable.Select syntax; "" shows every row.</summary>
        public string ActiveFilterString
        {
            get { return msFilter; }
            set
            {
                msFilter = value ?? "";
                mCriteria = null;
                Invalidate();
                Refresh();
                if (ColumnFilterChanged != null) ColumnFilterChanged(this, EventArgs.Empty);
            }
        }

        public CriteriaOperator ActiveFilterCriteria
        {
            get { return mCriteria; }
            set
            {
                ActiveFilterString = value == null ? "" : value.ToString();
                mCriteria = value;
            }
        }

        /// <summary>Off keeps the filter but shows every row.</summary>
        public bool ActiveFilterEnabled
        {
            get { return mbFilterEnabled; }
            set { mbFilterEnabled = value; Invalidate(); Refresh(); }
        }

        // ---- rows

        internal void Invalidate()
        {
            mRows = null;
        }

        private DataTable SourceTable
        {
            get
            {
                object source = GridControl == null ? null : GridControl.DataSource;
                return source is DataView ? ((DataView)source).Table : source as DataTable;
            }
        }

        private List<DataRow> Rows
        {
            get
            {
                if (mRows == null) mRows = BuildRows();
                return mRows;
            }
        }

        private List<DataRow> BuildRows()
        {
            List<DataRow> rows = new List<DataRow>();
            object source = GridControl == null ? null : GridControl.DataSource;
            if (source is DataView)
            {
                foreach (DataRowView row in (DataView)source) rows.Add(row.Row);
            }
            else if (source is DataTable)
            {
                foreach (DataRow row in ((DataTable)source).Rows)
                {
                    if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached) rows.Add(row);
                }
            }
            if (mbFilterEnabled && msFilter.Length > 0)
            {
                try
                {
                    Expression filter = Expression.Parse(msFilter);
                    rows = rows.FindAll(row => filter.IsTrue(name => GetValue(row, name)));
                }
                catch (Exception)
                {
                    // A filter the stand-in cannot read filters nothing.
                }
            }
            List<GridColumn> sorted = mColumns.Cast<GridColumn>().Where(c => c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortSequence).ToList();
            if (sorted.Count > 0)
            {
                IOrderedEnumerable<DataRow> ordered = null;
                foreach (GridColumn column in sorted)
                {
                    GridColumn key = column;
                    Comparer<object> comparer = Comparer<object>.Create(Expression.CompareValues);
                    Func<DataRow, object> value = row => GetValue(row, key);
                    if (ordered == null)
                        ordered = key.SortOrder == ColumnSortOrder.Ascending ? rows.OrderBy(value, comparer) : rows.OrderByDescending(value, comparer);
                    else
                        ordered = key.SortOrder == ColumnSortOrder.Ascending ? ordered.ThenBy(value, comparer) : ordered.ThenByDescending(value, comparer);
                }
                rows = ordered.ToList();
            }
            return rows;
        }

        /// <summary>A field's value on a data row: the table's, or computed for a calculated column.</summary>
        private object GetValue(DataRow row, string name)
        {
            GridColumn column = mColumns.ColumnByFieldName(name);
            if (column != null) return GetValue(row, column);
            if (row.Table.Columns.Contains(name)) return row[name];
            throw new ArgumentException("No column " + name);
        }

        private object GetValue(DataRow row, GridColumn column)
        {
            if (column.UnboundType == UnboundColumnType.Bound)
            {
                return row.Table.Columns.Contains(column.FieldName) ? row[column.FieldName] : null;
            }
            if (column.UnboundExpression.Length == 0 || !mComputing.Add(column)) return null;
            try
            {
                object value = Expression.Parse(column.UnboundExpression).Evaluate(name => GetValue(row, name));
                if (Expression.IsNullValue(value)) return null;
                switch (column.UnboundType)
                {
                    case UnboundColumnType.Integer: return Convert.ToInt32(value, CultureInfo.CurrentCulture);
                    case UnboundColumnType.Decimal: return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
                    case UnboundColumnType.DateTime: return Convert.ToDateTime(value, CultureInfo.CurrentCulture);
                    case UnboundColumnType.String: return Convert.ToString(value, CultureInfo.CurrentCulture);
                    case UnboundColumnType.Boolean: return Convert.ToBoolean(value, CultureInfo.CurrentCulture);
                    default: return value;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                mComputing.Remove(column);
            }
        }

        private bool IsValid(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < Rows.Count;
        }

        /// <summary>
        /// RowCount and DataRowCount are always equal here because this stub makes no group rows;
        /// in DevExpress RowCount also counts group rows.
        /// </summary>
        public int RowCount { get { return Rows.Count; } }
        public int DataRowCount { get { return Rows.Count; } }

        public DataRow GetDataRow(int rowHandle)
        {
            return IsValid(rowHandle) ? Rows[rowHandle] : null;
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            return IsValid(rowHandle) ? GetValue(Rows[rowHandle], fieldName) : null;
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            return IsValid(rowHandle) && column != null ? GetValue(Rows[rowHandle], column) : null;
        }

        /// <summary>The value as the cell shows it, in the column's display format.</summary>
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object value = GetRowCellValue(rowHandle, column);
            if (Expression.IsNullValue(value)) return "";
            string format = column.DisplayFormat.FormatString;
            if (column.DisplayFormat.FormatType != FormatType.None && !string.IsNullOrEmpty(format))
            {
                try
                {
                    if (format.Contains("{0")) return string.Format(CultureInfo.CurrentCulture, format, value);
                    if (value is IFormattable) return ((IFormattable)value).ToString(format, CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            SetRowCellValue(rowHandle, mColumns.ColumnByFieldName(fieldName), value, fieldName);
        }

        internal void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            SetRowCellValue(rowHandle, column, value, column.FieldName);
        }

        private void SetRowCellValue(int rowHandle, GridColumn column, object value, string fieldName)
        {
            if (!IsValid(rowHandle) || (column != null && column.UnboundType != UnboundColumnType.Bound)) return;
            DataRow row = Rows[rowHandle];
            row[fieldName] = value ?? DBNull.Value;
        }

        public object GetFocusedRowCellValue(string fieldName)
        {
            return GetRowCellValue(FocusedRowHandle, fieldName);
        }

        /// <summary>The first row at or after the start whose cell equals the value; int.MinValue if none.</summary>
        public int LocateByValue(int startRowHandle, GridColumn column, object value)
        {
            for (int handle = Math.Max(0, startRowHandle); handle < Rows.Count; handle++)
            {
                object cell = GetValue(Rows[handle], column);
                if (!Expression.IsNullValue(cell) && !Expression.IsNullValue(value) && Expression.CompareValues(cell, value) == 0) return handle;
            }
            return InvalidRowHandle;
        }

        /// <summary>The visible rows (the table's own columns) as a DataView.</summary>
        public object DataSource
        {
            get
            {
                DataTable table = SourceTable;
                if (table == null) return null;
                // This makes a new table that holds a copy of the visible rows, so edits to it
                // never reach the grid's table; DevExpress's DataSource returns the bound source
                // object itself.
                DataTable shown = table.Clone();
                foreach (DataRow row in Rows) shown.ImportRow(row);
                return shown.DefaultView;
            }
        }

        // ---- focus and selection

        /// <summary>The focused row; the first row while none was focused. Setting it selects that row alone.</summary>
        public int FocusedRowHandle
        {
            get
            {
                int handle = mFocused == null ? -1 : Rows.IndexOf(mFocused);
                if (handle < 0) return Rows.Count > 0 ? 0 : InvalidRowHandle;
                return handle;
            }
            set
            {
                if (!IsValid(value)) return;
                mFocused = Rows[value];
                mSelected.Clear();
                mSelected.Add(mFocused);
                Refresh();
            }
        }

        /// <summary>The column of the grid's current cell; the first shown column before one was focused.</summary>
        public GridColumn FocusedColumn
        {
            get { return mFocusedColumn != null && mFocusedColumn.View == this ? mFocusedColumn : ShownColumns().FirstOrDefault(); }
            internal set { mFocusedColumn = value; }
        }

        /// <summary>Selected rows in the order they were selected; the focused row while none was.</summary>
        public int[] GetSelectedRows()
        {
            if (mSelected.Count == 0) return Rows.Count > 0 ? new[] { FocusedRowHandle } : new int[0];
            List<int> handles = new List<int>();
            foreach (DataRow row in mSelected)
            {
                int handle = Rows.IndexOf(row);
                if (handle >= 0) handles.Add(handle);
            }
            return handles.ToArray();
        }

        public int SelectedRowsCount { get { return GetSelectedRows().Length; } }

        /// <summary>Adds the row to the selection.</summary>
        public void SelectRow(int rowHandle)
        {
            if (!IsValid(rowHandle)) return;
            if (mSelected.Count == 0 && Rows.Count > 0) mSelected.Add(Rows[FocusedRowHandle]);
            if (!mSelected.Contains(Rows[rowHandle])) mSelected.Add(Rows[rowHandle]);
            Refresh();
        }

        /// <summary>The selection the user made in the grid.</summary>
        internal void SetSelection(int focused, List<int> handles)
        {
            if (IsValid(focused)) mFocused = Rows[focused];
            mSelected.Clear();
            foreach (int handle in handles)
            {
                if (IsValid(handle)) mSelected.Add(Rows[handle]);
            }
        }

        // ---- columns

        /// <summary>A column for each field of the data source, in the table's order; other columns go.</summary>
        public virtual void PopulateColumns()
        {
            DataTable table = SourceTable;
            BeginUpdate();
            mColumns.Clear();
            if (table != null)
            {
                foreach (DataColumn field in table.Columns)
                {
                    GridColumn column = CreateColumn();
                    column.FieldName = field.ColumnName;
                    column.Caption = field.Caption;
                    column.Name = "col" + field.ColumnName;
                    mColumns.Add(column);
                }
            }
            EndUpdate();
        }

        internal void OnDataSourceChanged()
        {
            Invalidate();
            mSelected.Clear();
            mFocused = null;
            if (mColumns.Count == 0 && mOptionsBehavior.AutoPopulateColumns && SourceTable != null) PopulateColumns();
        }

        internal virtual void OnColumnAdded(GridColumn column)
        {
            mVisible.Remove(column);
            SetColumnVisible(column, column.PlaceInView);
            Invalidate();
        }

        internal virtual void OnColumnRemoved(GridColumn column)
        {
            mVisible.Remove(column);
            Invalidate();
            Refresh();
        }

        internal bool IsColumnVisible(GridColumn column)
        {
            return mVisible.Contains(column);
        }

        internal int GetColumnVisibleIndex(GridColumn column)
        {
            return mVisible.IndexOf(column);
        }

        /// <summary>place: -1 hides, -2 shows (at the end where hidden), else moves to that place.</summary>
        internal void SetColumnVisible(GridColumn column, int place)
        {
            if (place == -2 && mVisible.Contains(column)) return;
            mVisible.Remove(column);
            if (place == -2) mVisible.Add(column);
            else if (place >= 0) mVisible.Insert(Math.Min(place, mVisible.Count), column);
            Refresh();
        }

        /// <summary>The columns shown, in their order.</summary>
        internal virtual List<GridColumn> ShownColumns()
        {
            return new List<GridColumn>(mVisible);
        }

        internal bool CanEdit(GridColumn column)
        {
            return mOptionsBehavior.Editable && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly && column.UnboundType == UnboundColumnType.Bound;
        }

        // ---- layout

        /// <summary>Writes the columns (and bands), with StoreDataSettings also sorting and filter.</summary>
        public void SaveLayoutToXml(string xmlFile, OptionsLayoutGrid options)
        {
            // StoreDataSettings is the only flag this method reads from the options, so appearance
            // and other view settings are never written, whatever OptionsLayoutGrid's other Store
            // flags say, unlike DevExpress, which saves them when those flags are set.
            XElement root = new XElement("XtraGridLayout", new XAttribute("View", GetType().Name));
            BandedGridView banded = this as BandedGridView;
            if (banded != null)
            {
                foreach (GridBand band in banded.Bands)
                {
                    root.Add(new XElement("Band", new XAttribute("Name", band.Name ?? ""), new XAttribute("Caption", band.Caption ?? ""), new XAttribute("Visible", band.Visible)));
                }
            }
            foreach (GridColumn column in mColumns)
            {
                XElement element = new XElement("Column",
                    new XAttribute("Name", column.Name ?? ""),
                    new XAttribute("FieldName", column.FieldName),
                    new XAttribute("Caption", column.Caption),
                    new XAttribute("Visible", column.Visible),
                    new XAttribute("VisibleIndex", column.VisibleIndex),
                    new XAttribute("Width", column.Width),
                    new XAttribute("UnboundType", column.UnboundType),
                    new XAttribute("UnboundExpression", column.UnboundExpression),
                    new XAttribute("FormatType", column.DisplayFormat.FormatType),
                    new XAttribute("FormatString", column.DisplayFormat.FormatString ?? ""));
                BandedGridColumn bandedColumn = column as BandedGridColumn;
                if (bandedColumn != null && bandedColumn.OwnerBand != null) element.Add(new XAttribute("Band", bandedColumn.OwnerBand.Name ?? ""));
                if (options.StoreDataSettings && column.SortOrder != ColumnSortOrder.None)
                {
                    element.Add(new XAttribute("SortOrder", column.SortOrder), new XAttribute("SortIndex", column.SortSequence));
                }
                root.Add(element);
            }
            if (options.StoreDataSettings) root.Add(new XElement("Filter", msFilter));
            new XDocument(root).Save(xmlFile);
        }

        /// <summary>
        /// Reads a file SaveLayoutToXml wrote; a file that is not there or not such a layout leaves
        /// the view as it is.
        /// </summary>
        public void RestoreLayoutFromXml(string xmlFile, OptionsLayoutGrid options)
        {
            XElement root;
            try
            {
                if (!File.Exists(xmlFile)) return;
                root = XDocument.Load(xmlFile).Root;
            }
            catch (System.Xml.XmlException)
            {
                return;
            }
            if (root == null || root.Name != "XtraGridLayout") return;
            BeginUpdate();
            List<GridColumn> inFile = new List<GridColumn>();
            List<KeyValuePair<int, GridColumn>> order = new List<KeyValuePair<int, GridColumn>>();
            List<Tuple<int, GridColumn, ColumnSortOrder>> sorting = new List<Tuple<int, GridColumn, ColumnSortOrder>>();
            BandedGridView banded = this as BandedGridView;
            foreach (XElement element in root.Elements("Column"))
            {
                string name = (string)element.Attribute("Name") ?? "";
                string fieldName = (string)element.Attribute("FieldName") ?? "";
                GridColumn column = mColumns.Cast<GridColumn>().FirstOrDefault(c => name.Length > 0 && c.Name == name) ?? mColumns.ColumnByFieldName(fieldName);
                if (column == null)
                {
                    if (options.Columns.RemoveOldColumns) continue;
                    column = CreateColumn();
                    column.Name = name;
                    column.FieldName = fieldName;
                    mColumns.Add(column);
                }
                inFile.Add(column);
                column.Caption = (string)element.Attribute("Caption") ?? "";
                column.Width = (int?)element.Attribute("Width") ?? column.Width;
                column.UnboundType = ParseEnum((string)element.Attribute("UnboundType"), UnboundColumnType.Bound);
                column.UnboundExpression = (string)element.Attribute("UnboundExpression") ?? "";
                column.DisplayFormat.FormatType = ParseEnum((string)element.Attribute("FormatType"), FormatType.None);
                column.DisplayFormat.FormatString = (string)element.Attribute("FormatString") ?? "";
                int visibleIndex = (int?)element.Attribute("VisibleIndex") ?? -1;
                if ((bool?)element.Attribute("Visible") == true && visibleIndex >= 0) order.Add(new KeyValuePair<int, GridColumn>(visibleIndex, column));
                if (options.StoreDataSettings)
                {
                    column.SortOrder = ColumnSortOrder.None;
                    ColumnSortOrder sortOrder = ParseEnum((string)element.Attribute("SortOrder"), ColumnSortOrder.None);
                    if (sortOrder != ColumnSortOrder.None) sorting.Add(Tuple.Create((int?)element.Attribute("SortIndex") ?? 0, column, sortOrder));
                }
                if (banded != null && column is BandedGridColumn)
                {
                    string bandName = (string)element.Attribute("Band");
                    GridBand band = banded.Bands.Cast<GridBand>().FirstOrDefault(b => b.Name == bandName) ?? (banded.Bands.Count > 0 ? banded.Bands[0] : null);
                    if (band != null) band.Columns.Add((BandedGridColumn)column);
                }
            }
            if (!options.Columns.AddNewColumns)
            {
                foreach (GridColumn column in mColumns.Cast<GridColumn>().Except(inFile).ToList()) mColumns.Remove(column);
            }
            List<GridColumn> kept = mVisible.Where(c => !inFile.Contains(c)).ToList();
            mVisible.Clear();
            mVisible.AddRange(order.OrderBy(p => p.Key).Select(p => p.Value));
            mVisible.AddRange(kept);
            foreach (Tuple<int, GridColumn, ColumnSortOrder> sort in sorting.OrderBy(t => t.Item1)) sort.Item2.SortOrder = sort.Item3;
            XElement filter = root.Element("Filter");
            if (options.StoreDataSettings && filter != null) ActiveFilterString = filter.Value;
            Invalidate();
            EndUpdate();
        }

        private static T ParseEnum<T>(string text, T fallback) where T : struct
        {
            T value;
            return text != null && Enum.TryParse(text, out value) ? value : fallback;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    using DevExpress.XtraGrid.Columns;

    public class GridCellInfo
    {
        internal GridCellInfo(Rectangle bounds, TextEditViewInfo viewInfo)
        {
            Bounds = bounds;
            ViewInfo = viewInfo;
        }

        public Rectangle Bounds { get; private set; }
        public TextEditViewInfo ViewInfo { get; private set; }
    }

    public class GridGroupRowInfo
    {
        public GridColumn Column { get; set; }
        public object EditValue { get; set; }
        public string GroupText { get; set; }
    }

    public class GridHitInfo
    {
        internal GridHitInfo(Point hitPoint)
        {
            HitPoint = hitPoint;
        }

        /// <summary>
        /// Only the point is kept in this stub; DevExpress's hit info also reports the row handle,
        /// the column and the kind of element under the point.
        /// </summary>
        public Point HitPoint { get; private set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;

    /// <summary>
    /// Only Column and Row exist in this stub; DevExpress also shows the grid menu for other areas
    /// such as the footer, the summary and the group panel.
    /// </summary>
    public enum GridMenuType { Column, Row }

    public class GridMenuEventArgs : EventArgs
    {
        internal GridMenuEventArgs(GridMenuType menuType, GridHitInfo hitInfo)
        {
            MenuType = menuType;
            HitInfo = hitInfo;
        }

        public GridMenuType MenuType { get; private set; }
        public GridHitInfo HitInfo { get; private set; }
    }

    public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);

    public class GridOptionsBehavior : ColumnViewOptionsBehavior
    {
        public bool AllowIncrementalSearch { get; set; }
    }

    public class GridOptionsView
    {
        public GridOptionsView()
        {
            ShowGroupPanel = true;
        }

        public bool ShowGroupPanel { get; set; }
        public bool ShowAutoFilterRow { get; set; }
    }

    public class GridOptionsMenu
    {
        public GridOptionsMenu()
        {
            EnableColumnMenu = true;
            EnableFooterMenu = true;
            EnableGroupPanelMenu = true;
        }

        public bool EnableColumnMenu { get; set; }
        public bool EnableFooterMenu { get; set; }
        public bool EnableGroupPanelMenu { get; set; }
    }

    public class GridOptionsCustomization
    {
        public GridOptionsCustomization()
        {
            AllowQuickHideColumns = true;
        }

        public bool AllowQuickHideColumns { get; set; }
    }

    /// <summary>The visible columns of a grid view, in their order.</summary>
    public class GridColumnReadOnlyCollection
    {
        private readonly List<GridColumn> mColumns;

        internal GridColumnReadOnlyCollection(List<GridColumn> columns)
        {
            mColumns = columns;
        }

        public int Count { get { return mColumns.Count; } }
        public GridColumn this[int index] { get { return mColumns[index]; } }
    }

    /// <summary>The table view: rows and columns, the grid's menu and custom drawing, exports.</summary>
    public class GridView : ColumnView
    {
        private readonly GridOptionsView mOptionsView;
        private readonly GridOptionsMenu mOptionsMenu = new GridOptionsMenu();
        private readonly GridOptionsCustomization mOptionsCustomization = new GridOptionsCustomization();

        public GridView()
        {
            mOptionsView = CreateOptionsView();
        }

        public GridView(GridControl grid)
            : this()
        {
            GridControl = grid;
        }

        public event RowCellCustomDrawEventHandler CustomDrawCell;
        public event GridMenuEventHandler ShowGridMenu;
        /// <summary>The stand-in does not group rows, so group rows are never drawn.</summary>
        public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;

        public new GridOptionsBehavior OptionsBehavior { get { return (GridOptionsBehavior)base.OptionsBehavior; } }
        public GridOptionsView OptionsView { get { return mOptionsView; } }
        public GridOptionsMenu OptionsMenu { get { return mOptionsMenu; } }
        public GridOptionsCustomization OptionsCustomization { get { return mOptionsCustomization; } }
        public GridColumnReadOnlyCollection VisibleColumns { get { return new GridColumnReadOnlyCollection(ShownColumns()); } }

        internal override ColumnViewOptionsBehavior CreateOptionsBehavior()
        {
            return new GridOptionsBehavior();
        }

        internal virtual GridOptionsView CreateOptionsView()
        {
            return new GridOptionsView();
        }

        internal void RaiseCustomDrawCell(RowCellCustomDrawEventArgs e)
        {
            if (CustomDrawCell != null) CustomDrawCell(this, e);
        }

        internal void RaiseShowGridMenu(GridMenuEventArgs e)
        {
            if (ShowGridMenu != null) ShowGridMenu(this, e);
        }

        /// <summary>Rows are not grouped here: every row is a data row.</summary>
        public bool IsGroupRow(int rowHandle)
        {
            return false;
        }

        public int GetChildRowCount(int rowHandle)
        {
            return 0;
        }

        /// <summary>The stand-in has no incremental search in progress to end.</summary>
        public void StopIncrementalSearch()
        {
        }

        /// <summary>Each shown column as wide as its caption and its widest cell text.</summary>
        public void BestFitColumns()
        {
            BeginUpdate();
            foreach (GridColumn column in ShownColumns())
            {
                int width = TextRenderer.MeasureText(column.Caption, column.AppearanceHeader.Font).Width;
                if (column.ColumnEdit is RepositoryItemCheckEdit)
                {
                    width = Math.Max(width, 20);
                }
                else
                {
                    for (int handle = 0; handle < RowCount; handle++)
                        width = Math.Max(width, TextRenderer.MeasureText(GetRowCellDisplayText(handle, column), column.AppearanceCell.Font).Width);
                }
                column.Width = width + 12;
            }
            EndUpdate();
        }

        /// <summary>A window listing the columns; checking one shows it.</summary>
        public void ColumnsCustomization()
        {
            // This stub lists every column allowed in the customization form, with a tick for its
            // visibility, while DevExpress's customization form lists the hidden columns so they
            // can be dragged back onto the view.
            Form form = new Form();
            form.Text = "Spaltenauswahl";
            form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            form.Size = new Size(220, 300);
            CheckedListBox list = new CheckedListBox();
            list.Dock = DockStyle.Fill;
            list.CheckOnClick = true;
            foreach (GridColumn column in Columns)
            {
                if (column.OptionsColumn.ShowInCustomizationForm) list.Items.Add(column, column.Visible);
            }
            list.ItemCheck += (s, e) => ((GridColumn)list.Items[e.Index]).Visible = e.NewValue == CheckState.Checked;
            form.Controls.Add(list);
            form.Show(GridControl == null ? null : GridControl.FindForm());
        }

        /// <summary>A dialog to edit the filter string.</summary>
        public void ShowFilterEditor(GridColumn defaultColumn)
        {
            // defaultColumn is ignored here and the filter is edited as plain text, whereas
            // DevExpress's filter editor builds conditions as a tree and starts with the given
            // column.
            using (Form form = new Form())
            {
                form.Text = "Filter";
                form.ClientSize = new Size(420, 70);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                TextBox text = new TextBox { Text = ActiveFilterString, Bounds = new Rectangle(8, 8, 404, 20) };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(256, 38, 75, 24) };
                Button cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(337, 38, 75, 24) };
                form.Controls.AddRange(new Control[] { text, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(GridControl == null ? null : GridControl.FindForm()) == DialogResult.OK) ActiveFilterString = text.Text;
            }
        }

        public void ExportToText(string filePath, TextExportOptions options)
        {
            GridExport.ToText(this, filePath, options);
        }

        public void ExportToXls(string filePath, XlsExportOptions options)
        {
            GridExport.ToXls(this, filePath, false, options.SheetName, options.TextExportMode);
        }

        public void ExportToXlsx(string filePath, XlsxExportOptions options)
        {
            GridExport.ToXls(this, filePath, true, options.SheetName, options.TextExportMode);
        }

        public void ExportToPdf(string filePath)
        {
            new XtraPrintingLinks.GridPrintLink(this).ExportToPdf(filePath);
        }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;

    public class BandedGridOptionsView : GridOptionsView
    {
        public bool ShowBands { get; set; }
    }

    /// <summary>A grid view whose columns are grouped in bands; a column shows while it is in a visible band.</summary>
    public class BandedGridView : GridView
    {
        private readonly GridBandCollection mBands;

        public BandedGridView()
        {
            mBands = new GridBandCollection(this);
        }

        public new BandedGridColumnCollection Columns { get { return (BandedGridColumnCollection)base.Columns; } }
        public GridBandCollection Bands { get { return mBands; } }
        public new BandedGridOptionsView OptionsView { get { return (BandedGridOptionsView)base.OptionsView; } }

        internal override GridColumnCollection CreateColumnCollection()
        {
            return new BandedGridColumnCollection(this);
        }

        internal override GridOptionsView CreateOptionsView()
        {
            return new BandedGridOptionsView();
        }

        internal override GridColumn CreateColumn()
        {
            return new BandedGridColumn();
        }

        /// <summary>The new columns go into the first band.</summary>
        public override void PopulateColumns()
        {
            BeginUpdate();
            base.PopulateColumns();
            if (mBands.Count > 0)
            {
                foreach (BandedGridColumn column in Columns) mBands[0].Columns.Add(column);
            }
            EndUpdate();
        }

        internal override void OnColumnRemoved(GridColumn column)
        {
            BandedGridColumn banded = column as BandedGridColumn;
            if (banded != null && banded.OwnerBand != null) banded.OwnerBand.Columns.Remove(banded);
            base.OnColumnRemoved(column);
        }

        internal override List<GridColumn> ShownColumns()
        {
            return base.ShownColumns().Where(c => c is BandedGridColumn && ((BandedGridColumn)c).OwnerBand != null && ((BandedGridColumn)c).OwnerBand.Visible).ToList();
        }
    }

    public class AdvBandedGridView : BandedGridView
    {
    }
}

namespace DevExpress.XtraGrid.Views.Card
{
    using DevExpress.XtraGrid.Views.Base;

    public class CardOptionsBehavior : ColumnViewOptionsBehavior
    {
        public bool FieldAutoHeight { get; set; }
        public bool AllowExpandCollapse { get; set; }
    }

    public class CardOptionsView
    {
        public bool ShowCardCaption { get; set; }
        public bool ShowCardExpandButton { get; set; }
        public bool ShowQuickCustomizeButton { get; set; }
    }

    /// <summary>Records as cards; here shown as rows like the grid view.</summary>
    public class CardView : ColumnView
    {
        private readonly CardOptionsView mOptionsView = new CardOptionsView();

        public CardView(GridControl grid)
        {
            GridControl = grid;
        }

        public new CardOptionsBehavior OptionsBehavior { get { return (CardOptionsBehavior)base.OptionsBehavior; } }
        public CardOptionsView OptionsView { get { return mOptionsView; } }
        public string CardCaptionFormat { get; set; }
        public int FocusedCardTopFieldIndex { get; set; }

        internal override ColumnViewOptionsBehavior CreateOptionsBehavior()
        {
            return new CardOptionsBehavior();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraLayout;

    /// <summary>
    /// Only Column exists in this stub; DevExpress also has view modes such as SingleRecord, Row,
    /// MultiRow and Carousel.
    /// </summary>
    public enum LayoutViewMode { Column }

    public class LayoutViewOptionsBehavior : ColumnViewOptionsBehavior
    {
        public bool AllowExpandCollapse { get; set; }
    }

    public class LayoutViewOptionsView
    {
        public bool ShowCardCaption { get; set; }
        public bool ShowCardExpandButton { get; set; }
        public LayoutViewMode ViewMode { get; set; }
    }

    public class LayoutViewOptionsCarouselMode
    {
        public bool StretchCardToViewHeight { get; set; }
    }

    public class LayoutViewOptionsCustomization
    {
        public bool UseAdvancedRuntimeCustomization { get; set; }
        public bool ShowSaveLoadLayoutButtons { get; set; }
    }

    public class LayoutViewOptionsItemText
    {
        public int TextToControlDistance { get; set; }
    }

    /// <summary>A column's place on the template card.</summary>
    public class LayoutViewField : BaseLayoutItem, ISupportInitialize
    {
        public XtraLayout.Utils.Padding Spacing { get; set; }
        public int TextToControlDistance { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class LayoutViewCardItems
    {
        private readonly List<BaseLayoutItem> mItems = new List<BaseLayoutItem>();

        public void AddRange(BaseLayoutItem[] items)
        {
            mItems.AddRange(items);
        }
    }

    /// <summary>The card every record of a layout view is laid out on.</summary>
    public class LayoutViewCard : BaseLayoutItem, ISupportInitialize
    {
        private readonly LayoutViewCardItems mItems = new LayoutViewCardItems();
        private readonly LayoutViewOptionsItemText mOptionsItemText = new LayoutViewOptionsItemText();

        public LayoutViewCardItems Items { get { return mItems; } }
        public LayoutViewOptionsItemText OptionsItemText { get { return mOptionsItemText; } }
        public GroupElementLocation ExpandButtonLocation { get; set; }
        public XtraLayout.Utils.Padding Padding { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>Records laid out on cards; here shown as rows like the grid view.</summary>
    public class LayoutView : ColumnView
    {
        private readonly LayoutViewOptionsView mOptionsView = new LayoutViewOptionsView();
        private readonly LayoutViewOptionsCarouselMode mOptionsCarouselMode = new LayoutViewOptionsCarouselMode();
        private readonly LayoutViewOptionsCustomization mOptionsCustomization = new LayoutViewOptionsCustomization();

        public LayoutView(GridControl grid)
        {
            GridControl = grid;
        }

        public new LayoutViewOptionsBehavior OptionsBehavior { get { return (LayoutViewOptionsBehavior)base.OptionsBehavior; } }
        public LayoutViewOptionsView OptionsView { get { return mOptionsView; } }
        public LayoutViewOptionsCarouselMode OptionsCarouselMode { get { return mOptionsCarouselMode; } }
        public LayoutViewOptionsCustomization OptionsCustomization { get { return mOptionsCustomization; } }
        public string CardCaptionFormat { get; set; }
        public int CardHorzInterval { get; set; }
        public int CardVertInterval { get; set; }
        public LayoutViewCard TemplateCard { get; set; }

        internal override ColumnViewOptionsBehavior CreateOptionsBehavior()
        {
            return new LayoutViewOptionsBehavior();
        }

        internal override GridColumn CreateColumn()
        {
            return new LayoutViewColumn();
        }
    }
}
