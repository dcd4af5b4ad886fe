namespace ZallaFen.Controls.IO {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using TXTextControl;

    /// <summary>
    /// The work behind PelriTra: data fields, the detail table (its data rows above the field row,
    /// which holds the detail fields, one list of fields per column), tables, images, page breaks,
    /// navigation and the HTML templates. Rows and columns are 0-based here (table rows of the text
    /// control are 1-based); row data (PosDatas) are parameter strings, one per data row.
    /// Functions taking an object accept a TextControl, a ServerTextControl or a PelriTra.
    /// </summary>
    public static class PelriTraFunctions {
        public enum ControlType {
            PelriTraType,
            ServerTextControlType,
            TextControlType
        }

        public enum TXNavigationType {
            FirstPage,
            PreviousPage,
            NextPage,
            LastPage
        }

        private static readonly List<int> mlstAllowedDetailTables = Enumerable.Range(1000, 10).ToList();

        /// <summary>Table IDs that are detail tables: 1000 to 1009.</summary>
        public static List<int> AllowedDetailTableList {
            get { return mlstAllowedDetailTables; }
        }

        public static ControlType CheckType(object textcontrol) {
            if (textcontrol is PelriTra) return ControlType.PelriTraType;
            if (textcontrol is TextControl) return ControlType.TextControlType;
            if (textcontrol is ServerTextControl) return ControlType.ServerTextControlType;
            throw new ArgumentException("Kein Text-Control: " + (textcontrol == null ? "null" : textcontrol.GetType().Name));
        }

        private static TextFieldCollection TextFieldsOf(object tx) {
            switch (CheckType(tx)) {
                case ControlType.ServerTextControlType: return ((ServerTextControl)tx).TextFields;
                case ControlType.PelriTraType: return ((PelriTra)tx).TextControl.TextFields;
                default: return ((TextControl)tx).TextFields;
            }
        }

        private static ApplicationFieldCollection ApplicationFieldsOf(object tx) {
            switch (CheckType(tx)) {
                case ControlType.ServerTextControlType: return ((ServerTextControl)tx).ApplicationFields;
                case ControlType.PelriTraType: return ((PelriTra)tx).TextControl.ApplicationFields;
                default: return ((TextControl)tx).ApplicationFields;
            }
        }

        private static TableCollection TablesOf(object tx) {
            switch (CheckType(tx)) {
                case ControlType.ServerTextControlType: return ((ServerTextControl)tx).Tables;
                case ControlType.PelriTraType: return ((PelriTra)tx).TextControl.Tables;
                default: return ((TextControl)tx).Tables;
            }
        }

        /// <summary>Text fields and application fields together.</summary>
        private static IEnumerable<TextField> FieldsOf(object tx) {
            return TextFieldsOf(tx).Cast<TextField>().Concat(ApplicationFieldsOf(tx).Cast<TextField>());
        }

        /// <summary>Shows and/or throws the exception as the flags say; ExInternal and ExIgnore pass it over.</summary>
        public static void HandleException(Exception ex, PelriTra.enuExHandling handling, bool advancedErrorMessages) {
            if ((handling & PelriTra.enuExHandling.ExShow) != 0)
                MessageBox.Show(ExHandlerFunctions.ExMessage(ex, advancedErrorMessages), "PelriTra", MessageBoxButtons.OK, MessageBoxIcon.Error);
            if ((handling & PelriTra.enuExHandling.ExThrow) != 0)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
        }

        // --- Field file and field lookup --- //

        /// <summary>
        /// Reads FieldsPath + FormType + ".fld": one field a line, as a parameter string of
        /// TxControlDataField properties (ID=…|Name=…|Format=…|Description=…|AllowInHeader=…);
        /// empty lines and lines starting with ";" are left out.
        /// </summary>
        public static void FieldFileLoad(string FormType, string FieldsPath, ref Dictionary<string, TxControlDataField> arrDataFields, ref Dictionary<int, string> arrDataFieldsToId) {
            string path = ZallaFen.Routines.AddSlashToPath(FieldsPath, true) + FormType + ".fld";
            if (!File.Exists(path))
                throw new FileNotFoundException("Die Felddatei " + path + " existiert nicht !", path);
            var fields = new Dictionary<string, TxControlDataField>();
            var idToName = new Dictionary<int, string>();
            int lineNo = 0;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
                lineNo++;
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith(";")) continue;
                var ps = new ParamString(line);
                var fld = new TxControlDataField();
                foreach (string key in ps.Fieldnames) {
                    PropertyInfo prop = typeof(TxControlDataField).GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (prop == null || !prop.CanWrite)
                        throw new FormatException(String.Format("{0}, Zeile {1}: unbekannte Feldeigenschaft {2}", path, lineNo, key));
                    object value = ps.GetValue(key);
                    if (prop.PropertyType == typeof(int)) value = DataHandler.CInt(value);
                    else if (prop.PropertyType == typeof(bool)) value = DataHandler.CBoolean(value);
                    prop.SetValue(fld, value, null);
                }
                if (String.IsNullOrEmpty(fld.Name))
                    throw new FormatException(String.Format("{0}, Zeile {1}: Feld ohne Namen", path, lineNo));
                fields[fld.Name] = fld;
                idToName[fld.ID] = fld.Name;
            }
            arrDataFields = fields;
            arrDataFieldsToId = idToName;
        }

        public static TxControlDataField FieldByID(int FieldID, Dictionary<string, TxControlDataField> arrDataFields, Dictionary<int, string> arrDataFieldsIdToName) {
            if (arrDataFields == null) return null;
            string name;
            if (arrDataFieldsIdToName != null && arrDataFieldsIdToName.TryGetValue(FieldID, out name))
                return FieldByName(name, arrDataFields);
            return arrDataFields.Values.FirstOrDefault(f => f.ID == FieldID);
        }

        /// <summary>The field of this name; the name is matched without regard to case where it is not found as written.</summary>
        public static TxControlDataField FieldByName(string Fieldname, Dictionary<string, TxControlDataField> arrDataFields) {
            if (arrDataFields == null || Fieldname == null) return null;
            TxControlDataField fld;
            if (arrDataFields.TryGetValue(Fieldname, out fld)) return fld;
            return arrDataFields.Values.FirstOrDefault(f => String.Equals(f.Name, Fieldname, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The value as the field's format shows it: numbers with a number format (# and 0), dates
        /// with a date format (dd, MM, yy, HH); "X(n)" and an empty format leave the text as it is.
        /// </summary>
        public static string FormatValue(TxControlDataField fld, object Value) {
            if (Value == null || Value == DBNull.Value) return "";
            string format = fld == null ? null : fld.Format;
            if (String.IsNullOrEmpty(format) || format.StartsWith("X(")) return DataHandler.CString(Value);
            if (Value is DateTime) return ((DateTime)Value).ToString(format);
            if (format.IndexOfAny(new[] { '#', '0' }) >= 0) {
                if (DataHandler.CString(Value).Trim().Length == 0) return "";
                return DataHandler.CDouble(Value).ToString(format);
            }
            if (format.Contains("dd") || format.Contains("MM") || format.Contains("yy") || format.Contains("HH")) {
                DateTime d = DataHandler.CDate(Value);
                return d == DateTime.MinValue ? DataHandler.CString(Value) : d.ToString(format);
            }
            return DataHandler.CString(Value);
        }

        // --- Fields in the text --- //

        public static bool FieldExists(TextControl tx, int FieldID, PelriTra.enuExHandling onEx) {
            try {
                return FieldsOf(tx).Any(f => f.ID == FieldID);
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        /// <summary>True where a header or footer holds a field with this ID.</summary>
        public static bool FieldExistsInHeader(TextControl tx, int FieldID, PelriTra.enuExHandling onEx) {
            try {
                return tx.HeadersAndFooters.Cast<HeaderFooter>().Any(hf => hf.TextFields.GetItem(FieldID) != null);
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        /// <summary>Removes every field with this ID together with its text.</summary>
        public static bool FieldRemove(TextControl tx, int FieldID) {
            bool boR = false;
            foreach (TextField fld in tx.TextFields.Cast<TextField>().Where(f => f.ID == FieldID).ToList())
                boR |= tx.TextFields.Remove(fld);
            foreach (ApplicationField fld in tx.ApplicationFields.Cast<ApplicationField>().Where(f => f.ID == FieldID).ToList())
                boR |= tx.ApplicationFields.Remove(fld);
            return boR;
        }

        /// <summary>Sets the text of every field with this ID.</summary>
        public static void FieldTextSet(object textcontrol, int fieldID, object fieldValue) {
            string text = DataHandler.CString(fieldValue);
            foreach (TextField fld in FieldsOf(textcontrol).Where(f => f.ID == fieldID).ToList())
                fld.Text = text;
        }

        /// <summary>Sets the fields named in the parameter string to its values, as they stand.</summary>
        public static void FieldTextSet(TextControl tx, TxControlParamString ParamString) {
            foreach (string name in ParamString.Fieldnames) {
                string text = DataHandler.CString(ParamString.GetValue(name));
                foreach (TextField fld in FieldsOf(tx).Where(f => String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)).ToList())
                    fld.Text = text;
            }
        }

        /// <summary>Sets the known fields named in the parameter string to their values, formatted.</summary>
        public static void FieldTextSetF(TextControl tx, TxControlParamString ParamString, Dictionary<string, TxControlDataField> arrDataFields) {
            foreach (string name in ParamString.Fieldnames) {
                TxControlDataField fld = FieldByName(name, arrDataFields);
                if (fld != null)
                    FieldTextSet(tx, fld.ID, FormatValue(fld, ParamString.GetValue(name)));
            }
        }

        public static bool GotoDataField(TextControl tx, int FieldID, PelriTra.enuExHandling onEx) {
            try {
                TextField fld = FieldsOf(tx).FirstOrDefault(f => f.ID == FieldID);
                if (fld == null)
                    throw new Exception("Datenfeld " + FieldID + " ist nicht im Dokument !");
                tx.InputPosition = new InputPosition(fld.Start - 1);
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        // --- Detail table --- //

        public static Table DetailTable(TextControl tx, int detailTableId, PelriTra.enuExHandling onEx) {
            try {
                return TableOrThrow(tx, detailTableId);
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return null;
            }
        }

        private static Table TableOrThrow(object tx, int detailTableId) {
            Table tt = TablesOf(tx).GetItem(detailTableId);
            if (tt == null)
                throw new Exception("Detailtabelle " + detailTableId + " existiert nicht !");
            return tt;
        }

        public static bool DetailTableExists(TextControl tx, int detailTableId) {
            return tx.Tables.GetItem(detailTableId) != null;
        }

        /// <summary>All rows of the detail table, its field row included; 0 without the table.</summary>
        public static int DetailRowsCount(TextControl tx, int detailTableId) {
            Table tt = tx.Tables.GetItem(detailTableId);
            return tt == null ? 0 : tt.Rows.Count;
        }

        /// <summary>True where the last row holds detail fields (it is deleted before a document is final).</summary>
        private static bool HasFieldRow(object tx, Table tt) {
            TableRow last = tt.Rows.GetItem(tt.Rows.Count);
            if (last == null) return false;
            int cols = tt.Columns.Count;
            for (int c = 1; c <= cols; c++)
                if (FieldsInCell(tx, tt.Cells.GetItem(last.Row, c)).Any(f => f.ID >= 1000)) return true;
            return false;
        }

        private static int DataRows(object tx, Table tt) {
            return tt.Rows.Count - (HasFieldRow(tx, tt) ? 1 : 0);
        }

        /// <summary>The fields in a cell, in text order.</summary>
        private static List<TextField> FieldsInCell(object tx, TableCell cell) {
            if (cell == null) return new List<TextField>();
            int start = cell.Start, end = cell.Start + cell.Length;
            return FieldsOf(tx).Where(f => f.Start >= start && f.Start + f.Length <= end).OrderBy(f => f.Start).ToList();
        }

        /// <summary>The field row is the last row (0-based index Rows.Count - 1).</summary>
        public static bool IsDetailFieldRow(TextControl tx, int iRow, int detailTableId) {
            Table tt = tx.Tables.GetItem(detailTableId);
            return tt != null && iRow == tt.Rows.Count - 1 && HasFieldRow(tx, tt);
        }

        /// <summary>The 0-based data row at the cursor; -1 outside the detail table's data rows.</summary>
        public static int DetailTableRow(TextControl tx, int detailTableId) {
            Table tt = tx.Tables.GetItem(detailTableId);
            if (tt == null) return -1;
            TableRow row = tt.Rows.GetItem();
            if (row == null || row.Row > DataRows(tx, tt)) return -1;
            return row.Row - 1;
        }

        public static bool DetailRowExists(TextControl tx, int Row, int DetailTableId, PelriTra.enuExHandling onEx) {
            try {
                Table tt = TableOrThrow(tx, DetailTableId);
                return Row >= 0 && Row < DataRows(tx, tt);
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        /// <summary>
        /// Reads the field row: which detail fields (IDs from 1000) stand in which column. With
        /// setFieldCols the fields' Col is set and they are put into arrDataFields as well.
        /// </summary>
        public static void DetailTableGetInfos(object textcontrol, int detailTableId, bool setFieldCols, ref Dictionary<string, TxControlDataField> arrDataFields, Dictionary<string, TxControlDataField> arrPosDataFields, Dictionary<int, string> arrDataFieldsIdToName, ref Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            if (lstFieldsInColumns == null) lstFieldsInColumns = new Dictionary<int, List<TxControlDataField>>();
            lstFieldsInColumns.Clear();
            Table tt = TablesOf(textcontrol).GetItem(detailTableId);
            if (tt == null || !HasFieldRow(textcontrol, tt)) return;
            int row = tt.Rows.Count;
            for (int c = 1; c <= tt.Columns.Count; c++) {
                foreach (TextField txfld in FieldsInCell(textcontrol, tt.Cells.GetItem(row, c)).Where(f => f.ID >= 1000)) {
                    TxControlDataField fld = FieldByID(txfld.ID, arrDataFields, arrDataFieldsIdToName)
                        ?? FieldByName(txfld.Name, arrPosDataFields)
                        ?? new TxControlDataField { ID = txfld.ID, Name = txfld.Name, Format = "" };
                    if (setFieldCols) {
                        fld.Col = c - 1;
                        if (arrDataFields == null) arrDataFields = new Dictionary<string, TxControlDataField>();
                        arrDataFields[fld.Name] = fld;
                    }
                    if (!lstFieldsInColumns.ContainsKey(c - 1)) lstFieldsInColumns.Add(c - 1, new List<TxControlDataField>());
                    lstFieldsInColumns[c - 1].Add(fld);
                }
            }
        }

        public static void DetailTableGetInfos(object textcontrol, int detailTableId, bool setFieldCols, ref Dictionary<string, TxControlDataField> arrDataFields, Dictionary<string, TxControlDataField> arrPosDataFields, ref Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            DetailTableGetInfos(textcontrol, detailTableId, setFieldCols, ref arrDataFields, arrPosDataFields, null, ref lstFieldsInColumns);
        }

        /// <summary>
        /// Writes a data row's cells from its row data: each column gets the values of its fields,
        /// parted by a space (formatted where asked). Fields in the skip list are left out; a
        /// column with only such fields keeps its text.
        /// </summary>
        private static void RenderRow(object tx, Table tt, int Row, ParamString posDatas, Dictionary<string, TxControlDataField> arrDataFields, IList<int> lstSkipFields, bool Formated, Dictionary<int, List<TxControlDataField>> lstFieldsInColumns, string onlyField) {
            if (lstFieldsInColumns == null) return;
            foreach (KeyValuePair<int, List<TxControlDataField>> col in lstFieldsInColumns) {
                if (onlyField != null && !col.Value.Any(f => String.Equals(f.Name, onlyField, StringComparison.OrdinalIgnoreCase))) continue;
                var shown = col.Value.Where(f => lstSkipFields == null || !lstSkipFields.Contains(f.ID)).ToList();
                TableCell cell = tt.Cells.GetItem(Row + 1, col.Key + 1);
                if (shown.Count == 0 || cell == null) continue;
                cell.Text = String.Join(" ", shown.Select(f => {
                    object value = posDatas.GetValue(f.Name);
                    return Formated ? FormatValue(FieldByName(f.Name, arrDataFields) ?? f, value) : DataHandler.CString(value);
                }));
            }
        }

        /// <summary>Writes data row Row (0-based) from posDatas; with storePosDatas the row data is kept in arrPosDatas too.</summary>
        public static void DetailRowSet(object textcontrol, int Row, TxControlParamString posDatas, int detailTableId, Dictionary<string, TxControlDataField> arrDataFields, IList arrPosDatas, List<int> lstSkipFields, bool Formated, Dictionary<int, List<TxControlDataField>> lstFieldsInColumns, bool storePosDatas) {
            Table tt = TableOrThrow(textcontrol, detailTableId);
            if (storePosDatas && arrPosDatas != null)
                arrPosDatas[Row] = posDatas.String;
            RenderRow(textcontrol, tt, Row, posDatas, arrDataFields, lstSkipFields, Formated, lstFieldsInColumns, null);
        }

        /// <summary>
        /// Inserts a data row before data row Row (0-based); a Row outside the data rows appends
        /// it after the last one, above the field row. Returns the new row's index, -1 on error.
        /// </summary>
        public static int DetailRowInsert(object textcontrol, int Row, TxControlParamString PosDatas, PelriTra.enuExHandling onEx, int detailTableId, Dictionary<string, TxControlDataField> arrDataFields, ref IList arrPosDatas, List<int> lstSkipFields, bool Formated, bool bAllowPageBreak, Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            try {
                Table tt = TableOrThrow(textcontrol, detailTableId);
                int dataRows = DataRows(textcontrol, tt);
                int index = Row < 0 || Row > dataRows ? dataRows : Row;
                if (index < tt.Rows.Count) {
                    tt.Cells.GetItem(index + 1, 1).Select();
                    tt.Rows.Add(TableAddPosition.Before, 1);
                }
                else {
                    tt.Cells.GetItem(tt.Rows.Count, 1).Select();
                    tt.Rows.Add(TableAddPosition.After, 1);
                }
                tt.Rows.GetItem(index + 1).AllowPageBreak = bAllowPageBreak;
                if (arrPosDatas == null) arrPosDatas = new List<string>();
                while (arrPosDatas.Count < index) arrPosDatas.Add("");
                arrPosDatas.Insert(index, PosDatas.String);
                RenderRow(textcontrol, tt, index, PosDatas, arrDataFields, lstSkipFields, Formated, lstFieldsInColumns, null);
                return index;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return -1;
            }
        }

        /// <summary>Deletes data row Row (0-based; -1: the row at the cursor) and its row data. The field row can't be deleted here.</summary>
        public static bool DetailTableRowDelete(TextControl tx, int Row, int detailTableId, ref IList arrPosDatas, PelriTra.enuExHandling onEx) {
            try {
                Table tt = TableOrThrow(tx, detailTableId);
                if (Row < 0) Row = DetailTableRow(tx, detailTableId);
                if (Row < 0 || Row >= DataRows(tx, tt))
                    throw new Exception("Keine Datenzeile der Detailtabelle: " + Row);
                tt.Cells.GetItem(Row + 1, 1).Select();
                tt.Rows.Remove();
                if (arrPosDatas != null && Row < arrPosDatas.Count)
                    arrPosDatas.RemoveAt(Row);
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        /// <summary>Deletes every data row and the row data.</summary>
        public static bool DetailTableRowsClear(TextControl tx, int detailTableId, ref IList arrPosDatas, PelriTra.enuExHandling onEx) {
            try {
                Table tt = TableOrThrow(tx, detailTableId);
                while (DataRows(tx, tt) > 0) {
                    tt.Cells.GetItem(1, 1).Select();
                    tt.Rows.Remove();
                }
                if (arrPosDatas != null) arrPosDatas.Clear();
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        /// <summary>Takes the detail table back to its field row: the data rows go.</summary>
        public static void DetailTableFieldRowClear(TextControl tx, int detailTableId) {
            Table tt = tx.Tables.GetItem(detailTableId);
            if (tt == null || !HasFieldRow(tx, tt)) return;
            while (tt.Rows.Count > 1) {
                tt.Cells.GetItem(1, 1).Select();
                tt.Rows.Remove();
            }
        }

        /// <summary>Deletes the field row (the table goes with it when it is its only row).</summary>
        public static bool DetailTableFieldRowDelete(TextControl tx, int detailTableId, PelriTra.enuExHandling onEx) {
            try {
                Table tt = TableOrThrow(tx, detailTableId);
                if (!HasFieldRow(tx, tt))
                    throw new Exception("Die Detailtabelle hat keine Datenfeldzeile !");
                tt.Cells.GetItem(tt.Rows.Count, 1).Select();
                tt.Rows.Remove();
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        public static object DetailColGetValue(int Row, string Fieldname, IList arrPosDatas) {
            if (arrPosDatas == null || Row < 0 || Row >= arrPosDatas.Count) return "";
            return new ParamString(DataHandler.CString(arrPosDatas[Row])).GetValue(Fieldname);
        }

        public static string DetailColGetValueF(int Row, string Fieldname, IList arrPosDatas, Dictionary<string, TxControlDataField> arrDataFields) {
            return FormatValue(FieldByName(Fieldname, arrDataFields), DetailColGetValue(Row, Fieldname, arrPosDatas));
        }

        /// <summary>Sets one value of a row's data and writes the columns that show it again.</summary>
        public static void DetailColSetValue(object textcontrol, int Row, string Fieldname, object Value, int detailTableId, Dictionary<string, TxControlDataField> arrDataFields, ref IList arrPosDatas, bool Formated, Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            var ps = new TxControlParamString(DataHandler.CString(arrPosDatas[Row]));
            ps.SetValue(Fieldname, Value);
            arrPosDatas[Row] = ps.String;
            RenderRow(textcontrol, TableOrThrow(textcontrol, detailTableId), Row, ps, arrDataFields, null, Formated, lstFieldsInColumns, Fieldname);
        }

        public static void DetailTableSetText(TextControl tx, int Row, int Col, string Text, int detailTableId) {
            TableCell cell = TableOrThrow(tx, detailTableId).Cells.GetItem(Row + 1, Col + 1);
            if (cell == null)
                throw new Exception(String.Format("Die Zelle {0}/{1} der Detailtabelle existiert nicht !", Row, Col));
            cell.Text = Text;
        }

        /// <summary>Sets the cell to the text formatted as the column's first field; the row data takes the value too.</summary>
        public static void DetailTableSetTextF(TextControl tx, int Row, int Col, string Text, int detailTableId, IList arrPosDatas, Dictionary<string, TxControlDataField> arrDataFields, IList arrFieldsInCol) {
            TxControlDataField fld = arrFieldsInCol == null ? null : arrFieldsInCol.OfType<TxControlDataField>().FirstOrDefault();
            string text = fld == null ? Text : FormatValue(FieldByName(fld.Name, arrDataFields) ?? fld, Text);
            DetailTableSetText(tx, Row, Col, text, detailTableId);
            if (fld != null && arrPosDatas != null && Row >= 0 && Row < arrPosDatas.Count) {
                var ps = new ParamString(DataHandler.CString(arrPosDatas[Row]));
                ps.SetValue(fld.Name, Text);
                arrPosDatas[Row] = ps.String;
            }
        }

        public static bool DetailTableRowFormat(TextControl tx, int detailTableId, int Row, bool Bold, bool Italic, PelriTra.txFontUnderlineStyle UnderlineStyle, PelriTra.enuExHandling onEx) {
            int selStart = tx.Selection.Start, selLength = tx.Selection.Length;
            try {
                TableRow row = TableOrThrow(tx, detailTableId).Rows.GetItem(Row + 1);
                if (row == null)
                    throw new Exception("Die Zeile " + Row + " der Detailtabelle existiert nicht !");
                row.Select();
                tx.Selection.Bold = Bold;
                tx.Selection.Italic = Italic;
                switch (UnderlineStyle) {
                    case PelriTra.txFontUnderlineStyle.Keine: tx.Selection.Underline = FontUnderlineStyle.None; break;
                    case PelriTra.txFontUnderlineStyle.Doppelt:
                    case PelriTra.txFontUnderlineStyle.DoppeltNurWorte: tx.Selection.Underline = FontUnderlineStyle.Doubled; break;
                    default: tx.Selection.Underline = FontUnderlineStyle.Single; break;
                }
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
            finally {
                tx.Select(selStart, selLength);
            }
        }

        public static bool GotoDetailTableCell(TextControl tx, int detailTableId, int Row, int Col, PelriTra.enuExHandling onEx) {
            return GotoDetailTableCell(tx, detailTableId, Row, Col, true, onEx);
        }

        /// <summary>Puts the cursor at the start of cell Row/Col (0-based; the field row counts as the last row).</summary>
        public static bool GotoDetailTableCell(TextControl tx, int detailTableId, int Row, int Col, bool bScrollTo, PelriTra.enuExHandling onEx) {
            try {
                TableCell cell = TableOrThrow(tx, detailTableId).Cells.GetItem(Row + 1, Col + 1);
                if (cell == null)
                    throw new Exception(String.Format("Die Zelle {0}/{1} der Detailtabelle existiert nicht !", Row, Col));
                if (bScrollTo)
                    tx.InputPosition = new InputPosition(cell.Start - 1);
                else
                    tx.Select(cell.Start - 1, 0);
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        // --- Tables and images --- //

        public static void TableRowSetPageBreak(Table tt, int row, bool bAllowPageBreak) {
            TableRow tr = tt.Rows.GetItem(row + 1);
            if (tr != null) tr.AllowPageBreak = bAllowPageBreak;
        }

        public static void TableRowsSetPageBreak(TextControl tx, int detailTableId, bool bAllowPageBreak) {
            Table tt = tx.Tables.GetItem(detailTableId);
            if (tt == null) return;
            foreach (TableRow tr in tt.Rows) tr.AllowPageBreak = bAllowPageBreak;
        }

        /// <summary>The first image in cell Row/Col (0-based), or null.</summary>
        public static TXTextControl.Image TableCellImage(TextControl tx, int iDetailTableId, int iRow, int iCol) {
            Table tt = tx.Tables.GetItem(iDetailTableId);
            TableCell cell = tt == null ? null : tt.Cells.GetItem(iRow + 1, iCol + 1);
            if (cell == null) return null;
            int selStart = tx.Selection.Start, selLength = tx.Selection.Length;
            try {
                for (int pos = cell.Start - 1; pos < cell.Start - 1 + cell.Length; pos++) {
                    tx.Select(pos, 0);
                    TXTextControl.Image img = tx.Images.GetItem();
                    if (img != null) return img;
                }
                return null;
            }
            finally {
                tx.Select(selStart, selLength);
            }
        }

        /// <summary>The first image in any cell of row Row (0-based), or null.</summary>
        public static TXTextControl.Image TableRowImage(TextControl tx, int iDetailTableId, int iRow) {
            Table tt = tx.Tables.GetItem(iDetailTableId);
            if (tt == null) return null;
            for (int col = 0; col < tt.Columns.Count; col++) {
                TXTextControl.Image img = TableCellImage(tx, iDetailTableId, iRow, col);
                if (img != null) return img;
            }
            return null;
        }

        /// <summary>Replaces the cell's image by the image file at sPath, scaled to fit the column; without the file the old image just goes.</summary>
        public static void CheckAndReplaceImage(TextControl tx, int iDetailTableId, int iRow, int iCol, string sPath) {
            TXTextControl.Image old = TableCellImage(tx, iDetailTableId, iRow, iCol);
            if (old != null) tx.Images.Remove(old);
            if (String.IsNullOrEmpty(sPath) || !File.Exists(sPath)) return;
            Table tt = TableOrThrow(tx, iDetailTableId);
            TableCell cell = tt.Cells.GetItem(iRow + 1, iCol + 1);
            System.Drawing.Image picture = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(sPath)));
            var img = new TXTextControl.Image(picture);
            float colWidth = (tx.PageSize.Width - tx.PageMargins.Left - tx.PageMargins.Right) / tt.Columns.Count;
            float width = picture.Width * 100f / (picture.HorizontalResolution > 0 ? picture.HorizontalResolution : 96);
            int scale = (int)Math.Min(100, colWidth * 100 / width);
            img.HorizontalScaling = img.VerticalScaling = scale;
            tx.Images.Add(img, cell.Start - 1);
        }

        // --- Cursor, pages and zoom --- //

        public static void CursorHome(TextControl tx) {
            tx.InputPosition = new InputPosition(0);
        }

        public static void CursorEnd(TextControl tx) {
            tx.InputPosition = new InputPosition(tx.Text.Length);
        }

        /// <summary>A page break at the cursor.</summary>
        public static void InsertFormFeed(TextControl tx) {
            tx.Selection.Text = "\f";
        }

        /// <summary>A line end at the cursor.</summary>
        public static void InsertLineFeed(TextControl tx) {
            tx.Selection.Text = "\n";
        }

        /// <summary>Puts the cursor at the start of text line (1-based) and shows it.</summary>
        public static void ScrollToLine(TextControl tx, int line) {
            string text = tx.Text;
            int pos = 0;
            for (int i = 1; i < line && pos < text.Length; i++) {
                int nl = text.IndexOf('\n', pos);
                if (nl < 0) { pos = text.Length; break; }
                pos = nl + 1;
            }
            tx.InputPosition = new InputPosition(pos);
        }

        public static void ScrollToTextPosition(TextControl tx, int textposition) {
            tx.InputPosition = new InputPosition(textposition);
        }

        /// <summary>Goes to the first, previous, next or last page; false where there is no such page.</summary>
        public static bool ScrollToPage(TextControl tx, TXNavigationType direction, PelriTra.enuExHandling onEx) {
            try {
                PageCollection pages = tx.GetPages();
                int page = tx.InputPosition.Page;
                switch (direction) {
                    case TXNavigationType.FirstPage: page = 1; break;
                    case TXNavigationType.PreviousPage: page--; break;
                    case TXNavigationType.NextPage: page++; break;
                    case TXNavigationType.LastPage: page = pages.Count; break;
                }
                if (page < 1 || page > pages.Count) return false;
                tx.InputPosition = new InputPosition(pages[page].Start - 1);
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        public static bool FitToWindow(TextControl tx, PelriTra.enuExHandling onEx) {
            try {
                tx.Zoom(ZoomOption.FitToPage);
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        public static bool FitToWidth(TextControl tx, PelriTra.enuExHandling onEx) {
            try {
                tx.Zoom(ZoomOption.FitToPageWidth);
                return true;
            }
            catch (Exception ex) {
                HandleException(ex, onEx, false);
                return false;
            }
        }

        // --- HTML templates --- //

        /// <summary>The detail table as an HTML table, one tr a row, the cells' text in td.</summary>
        public static string DetailTableGetHtmlTemplate(TextControl tx, int detailTableId) {
            Table tt = tx.Tables.GetItem(detailTableId);
            if (tt == null) return "";
            var sb = new StringBuilder("<table>\n");
            for (int r = 1; r <= tt.Rows.Count; r++) {
                sb.Append("<tr>");
                for (int c = 1; c <= tt.Columns.Count; c++) {
                    TableCell cell = tt.Cells.GetItem(r, c);
                    sb.Append("<td>").Append(cell == null ? "" : WebUtility.HtmlEncode(cell.Text)).Append("</td>");
                }
                sb.Append("</tr>\n");
            }
            return sb.Append("</table>").ToString();
        }

        /// <summary>The last row (the field row) of an HTML table template, from its tr to its /tr.</summary>
        public static string DetailTableRowGetHtmlTemplateRaw(string sHtmlTableTemplate) {
            int start = sHtmlTableTemplate.LastIndexOf("<tr", StringComparison.OrdinalIgnoreCase);
            if (start < 0) return "";
            int end = sHtmlTableTemplate.IndexOf("</tr>", start, StringComparison.OrdinalIgnoreCase);
            return end < 0 ? "" : sHtmlTableTemplate.Substring(start, end + 5 - start);
        }

        /// <summary>The row template with each column's cell holding its fields as {Name} placeholders.</summary>
        public static string DetailTableRowGetHtmlTemplate(string sRawTemplate, Dictionary<int, List<TxControlDataField>> lstFieldsInColumns) {
            int col = -1;
            return Regex.Replace(sRawTemplate, @"(<td[^>]*>)(.*?)(</td>)", m => {
                col++;
                List<TxControlDataField> fields;
                if (!lstFieldsInColumns.TryGetValue(col, out fields) || fields.Count == 0) return m.Value;
                return m.Groups[1].Value + String.Join(" ", fields.Select(f => "{" + f.Name + "}")) + m.Groups[3].Value;
            }, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }
}
