// Stand-in for TX Text Control (not served here): tables. A table is a range of whole lines of its
// text part: one line a row, its cells parted by tabs. Rows, columns and cells are found in that
// text, so they follow the user's typing too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TXTextControl
{
    public class Table
    {
        internal TextPart Part;
        /// <summary>AllowPageBreak of each row.</summary>
        internal readonly List<bool> Breaks = new List<bool>();

        internal Table(int id)
        {
            ID = id;
            Rows = new TableRowCollection(this);
            Columns = new TableColumnCollection(this);
            Cells = new TableCellCollection(this);
        }

        public int ID { get; private set; }
        public TableRowCollection Rows { get; private set; }
        public TableColumnCollection Columns { get; private set; }
        public TableCellCollection Cells { get; private set; }

        internal Span Span { get { return Part == null ? null : Part.SpanOf(this); } }

        /// <summary>Start and end (its line end) of each row.</summary>
        internal List<int[]> RowRanges()
        {
            List<int[]> rows = new List<int[]>();
            Span s = Span;
            if (s == null) return rows;
            string text = Part.Text;
            for (int pos = s.Start; pos < s.End;)
            {
                int nl = text.IndexOf('\n', pos);
                if (nl < 0 || nl >= s.End) nl = s.End;
                rows.Add(new[] { pos, nl });
                pos = nl + 1;
            }
            return rows;
        }

        /// <summary>Start and end of each cell of a row range.</summary>
        internal List<int[]> CellRanges(int[] row)
        {
            List<int[]> cells = new List<int[]>();
            string text = Part.Text;
            int pos = row[0];
            while (true)
            {
                int tab = text.IndexOf('\t', pos, row[1] - pos);
                int end = tab < 0 ? row[1] : tab;
                cells.Add(new[] { pos, end });
                if (tab < 0) break;
                pos = tab + 1;
            }
            return cells;
        }

        /// <summary>Row and column (1-based) of a text position in the table; false outside it.</summary>
        internal bool Locate(int pos, out int row, out int col)
        {
            row = col = 0;
            List<int[]> rows = RowRanges();
            for (int r = 0; r < rows.Count; r++)
            {
                if (pos < rows[r][0] || pos > rows[r][1]) continue;
                List<int[]> cells = CellRanges(rows[r]);
                for (int c = 0; c < cells.Count; c++)
                {
                    if (pos >= cells[c][0] && pos <= cells[c][1]) { row = r + 1; col = c + 1; return true; }
                }
            }
            return false;
        }

        internal int[] CellRange(int row, int col)
        {
            List<int[]> rows = RowRanges();
            if (row < 1 || row > rows.Count) return null;
            List<int[]> cells = CellRanges(rows[row - 1]);
            return col < 1 || col > cells.Count ? null : cells[col - 1];
        }

        internal bool CursorCell(out int row, out int col)
        {
            row = col = 0;
            return Part != null && Locate(Part.CursorPos, out row, out col);
        }

        internal void SyncBreaks()
        {
            int count = RowRanges().Count;
            while (Breaks.Count < count) Breaks.Add(true);
            while (Breaks.Count > count) Breaks.RemoveAt(Breaks.Count - 1);
        }

        /// <summary>Parts the table at the cursor row: Before – above it, After – below it; a blank line comes between.</summary>
        public bool Split(TableAddPosition position)
        {
            int row, col;
            if (!CursorCell(out row, out col)) return false;
            List<int[]> rows = RowRanges();
            int first = position == TableAddPosition.Before ? row : row + 1;   // first row of the new table
            if (first < 2 || first > rows.Count) return false;
            SyncBreaks();
            Span s = Span;
            int end = s.End;
            int boundary = rows[first - 1][0];
            Part.Replace(boundary, 0, "\n", null);
            s.Length = boundary - s.Start;
            Table second = new Table(Part.Doc.FreeTableId(Part));
            second.Part = Part;
            second.Breaks.AddRange(Breaks.Skip(first - 1));
            Breaks.RemoveRange(first - 1, Breaks.Count - first + 1);
            Part.Attach(new Span(second, boundary + 1, end - boundary, true));
            return true;
        }

        public void Select()
        {
            Span s = Span;
            if (s != null) Part.Box.Select(s.Start, s.Length);
        }
    }

    public class TableRow
    {
        private readonly Table mTable;
        internal TableRow(Table table, int row) { mTable = table; Row = row; }

        public int Row { get; private set; }

        public bool AllowPageBreak
        {
            get { mTable.SyncBreaks(); return mTable.Breaks[Row - 1]; }
            set { mTable.SyncBreaks(); mTable.Breaks[Row - 1] = value; }
        }

        public void Select()
        {
            int[] r = mTable.RowRanges()[Row - 1];
            mTable.Part.Box.Select(r[0], r[1] - r[0]);
        }
    }

    public class TableCell
    {
        private readonly Table mTable;
        internal TableCell(Table table, int row, int column) { mTable = table; Row = row; Column = column; }

        internal int Row { get; private set; }
        public int Column { get; private set; }

        private int[] Range { get { return mTable.CellRange(Row, Column); } }

        /// <summary>Position of the first character, 1-based.</summary>
        public int Start { get { return Range[0] + 1; } }
        public int Length { get { int[] r = Range; return r[1] - r[0]; } }

        public string Text
        {
            get { int[] r = Range; return mTable.Part.Text.Substring(r[0], r[1] - r[0]); }
            set
            {
                int[] r = Range;
                mTable.Part.Replace(r[0], r[1] - r[0], mTable.Part.Clean(r[0], value ?? ""), mTable);
            }
        }

        public void Select()
        {
            int[] r = Range;
            mTable.Part.Box.Select(r[0], r[1] - r[0]);
        }
    }

    public class TableRowCollection : IEnumerable
    {
        private readonly Table mTable;
        internal TableRowCollection(Table table) { mTable = table; }

        public int Count { get { return mTable.RowRanges().Count; } }

        /// <summary>The row at the cursor, or null.</summary>
        public TableRow GetItem()
        {
            int row, col;
            return mTable.CursorCell(out row, out col) ? new TableRow(mTable, row) : null;
        }

        public TableRow GetItem(int row)
        {
            return row >= 1 && row <= Count ? new TableRow(mTable, row) : null;
        }

        /// <summary>Adds empty rows above or below the cursor row; they take its page break setting.</summary>
        public bool Add(TableAddPosition position, int numberOfRows)
        {
            int row, col;
            if (numberOfRows < 1 || !mTable.CursorCell(out row, out col)) return false;
            mTable.SyncBreaks();
            int[] range = mTable.RowRanges()[row - 1];
            int cells = mTable.CellRanges(range).Count;
            string line = new string('\t', cells - 1) + "\n";
            string text = string.Concat(Enumerable.Repeat(line, numberOfRows));
            int pos = position == TableAddPosition.Before ? range[0] : range[1] + 1;
            int at = position == TableAddPosition.Before ? row - 1 : row;
            mTable.Breaks.InsertRange(at, Enumerable.Repeat(mTable.Breaks[row - 1], numberOfRows));
            mTable.Part.Replace(pos, 0, text, mTable);
            return true;
        }

        /// <summary>Removes the cursor row; the only row goes with its table.</summary>
        public bool Remove()
        {
            int row, col;
            if (!mTable.CursorCell(out row, out col)) return false;
            List<int[]> rows = mTable.RowRanges();
            if (rows.Count == 1) return mTable.Part.Doc.RemoveTable(mTable);
            mTable.SyncBreaks();
            mTable.Breaks.RemoveAt(row - 1);
            int[] r = rows[row - 1];
            mTable.Part.Replace(r[0], r[1] + 1 - r[0], "", mTable);
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerable.Range(1, Count).Select(r => new TableRow(mTable, r)).ToList().GetEnumerator();
        }
    }

    public class TableColumnCollection
    {
        private readonly Table mTable;
        internal TableColumnCollection(Table table) { mTable = table; }

        public int Count
        {
            get
            {
                List<int[]> rows = mTable.RowRanges();
                return rows.Count == 0 ? 0 : mTable.CellRanges(rows[0]).Count;
            }
        }

        /// <summary>Adds an empty column left or right of the cursor column, in every row.</summary>
        public bool Add(TableAddPosition position)
        {
            int row, col;
            if (!mTable.CursorCell(out row, out col)) return false;
            List<int[]> rows = mTable.RowRanges();
            for (int r = rows.Count - 1; r >= 0; r--)
            {
                List<int[]> cells = mTable.CellRanges(rows[r]);
                int[] cell = cells[Math.Min(col, cells.Count) - 1];
                mTable.Part.Replace(position == TableAddPosition.Before ? cell[0] : cell[1], 0, "\t", mTable);
            }
            return true;
        }

        /// <summary>Removes the cursor column from every row; the only column goes with its table.</summary>
        public bool Remove()
        {
            int row, col;
            if (!mTable.CursorCell(out row, out col)) return false;
            if (Count == 1) return mTable.Part.Doc.RemoveTable(mTable);
            List<int[]> rows = mTable.RowRanges();
            for (int r = rows.Count - 1; r >= 0; r--)
            {
                List<int[]> cells = mTable.CellRanges(rows[r]);
                if (col > cells.Count) continue;
                int[] cell = cells[col - 1];
                // The cell goes with the tab after it, the last cell with the tab before it.
                int start = col < cells.Count ? cell[0] : cell[0] - 1;
                int end = col < cells.Count ? cell[1] + 1 : cell[1];
                mTable.Part.Replace(start, end - start, "", mTable);
            }
            return true;
        }
    }

    public class TableCellCollection
    {
        private readonly Table mTable;
        internal TableCellCollection(Table table) { mTable = table; }

        /// <summary>The cell at the cursor, or null when the cursor is not in this table.</summary>
        public TableCell GetItem()
        {
            int row, col;
            return mTable.CursorCell(out row, out col) ? new TableCell(mTable, row, col) : null;
        }

        public TableCell GetItem(int row, int column)
        {
            return mTable.CellRange(row, column) == null ? null : new TableCell(mTable, row, column);
        }
    }

    public class TableCollection
    {
        private readonly Func<TextPart> mPart;
        internal TableCollection(Func<TextPart> part) { mPart = part; }

        private IEnumerable<Table> All { get { return mPart().Items<Table>(); } }

        /// <summary>A table of two rows and two columns at the cursor (the stand-in has no insert dialog).</summary>
        public bool Add()
        {
            return Add(2, 2, 0);
        }

        /// <summary>A new table at the cursor, which goes to its first cell; id 0 takes the next free ID. Not inside a table.</summary>
        public bool Add(int rows, int columns, int id)
        {
            TextPart part = mPart();
            int pos = part.CursorPos;
            if (rows < 1 || columns < 1 || part.TableAt(pos) != null) return false;
            // A table starts a line of its own, apart from a table just before it.
            if (pos > 0 && (part.Text[pos - 1] != '\n' || part.TableAt(pos - 1) != null))
            {
                part.Replace(pos, 0, "\n", null);
                pos++;
            }
            Table table = new Table(id != 0 ? id : part.Doc.FreeTableId(part));
            table.Part = part;
            string line = new string('\t', columns - 1) + "\n";
            part.Insert(table, pos, string.Concat(Enumerable.Repeat(line, rows)), true);
            table.SyncBreaks();
            part.Box.Select(pos, 0);
            return true;
        }

        /// <summary>The table at the cursor; throws when the cursor is not in a table.</summary>
        public Table GetItem()
        {
            Table t = mPart().TableAt(mPart().CursorPos);
            if (t == null) throw new InvalidOperationException("The input position is not in a table.");
            return t;
        }

        /// <summary>The table with this ID, or null.</summary>
        public Table GetItem(int id)
        {
            return All.FirstOrDefault(t => t.ID == id);
        }

        /// <summary>Removes the table at the cursor with its text.</summary>
        public bool Remove()
        {
            Table t = mPart().TableAt(mPart().CursorPos);
            return t != null && mPart().Doc.RemoveTable(t);
        }
    }
}
