using System;
using System.Data;
using System.Text;

namespace ZallaFen
{
    /// <summary>Row selection, sorting and look-ups on DataTables, and enums as tables.</summary>
    public static class SDTableHelper
    {
        /// <summary>
        /// A new table with the source's columns and the rows the filter (a DataTable.Select
        /// expression) selects; an empty filter selects all rows.
        /// </summary>
        public static DataTable Select(DataTable dt, string filter)
        {
            DataTable result = dt.Clone();
            foreach (DataRow row in dt.Select(filter))
            {
                result.ImportRow(row);
            }
            return result;
        }

        /// <summary>A new table with the rows sorted, e.g. "IdDocType ASC, DocDate ASC".</summary>
        public static DataTable OrderBy(DataTable dt, string sort)
        {
            DataView view = new DataView(dt);
            view.Sort = sort;
            return view.ToTable();
        }

        /// <summary>One row per member of the enum: Id (its value) and Description (its name).</summary>
        public static DataTable EnumToDataTable(Type enumType)
        {
            DataTable dt = new DataTable(enumType.Name);
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Description", typeof(string));
            foreach (object value in Enum.GetValues(enumType))
            {
                dt.Rows.Add(Convert.ToInt32(value), Enum.GetName(enumType, value));
            }
            return dt;
        }

        /// <summary>
        /// " IN (v1,v2,...)" of a column's values, each written as an SQL literal of the column's
        /// type; an empty field name takes the first column. "" when the table has no rows.
        /// </summary>
        public static string SqlInString(DataTable dt, string field)
        {
            if (dt == null || dt.Rows.Count == 0 || dt.Columns.Count == 0)
            {
                return "";
            }
            DataColumn column = string.IsNullOrEmpty(field) ? dt.Columns[0] : dt.Columns[field];
            DataTypes.enuPeldaTix type = DataHandler.CSystem2SDType(column.DataType);
            StringBuilder sb = new StringBuilder(" IN (");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(",");
                }
                sb.Append(DataHandler.CSqlVal(dt.Rows[i][column], type));
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>True when a row of the table has the row's values in the given fields.</summary>
        public static bool DataTable_RowExists(DataTable dt, DataRow row, string[] fields)
        {
            return DataTable_RowExists(dt, row, fields, fields);
        }

        /// <summary>
        /// True when a row of the table has, in tableFields, the values the row has in rowFields
        /// (compared pairwise, as text).
        /// </summary>
        public static bool DataTable_RowExists(DataTable dt, DataRow row, string[] tableFields, string[] rowFields)
        {
            foreach (DataRow candidate in dt.Rows)
            {
                bool bEqual = true;
                for (int i = 0; i < tableFields.Length && bEqual; i++)
                {
                    bEqual = DataHandler.CString(candidate[tableFields[i]]) == DataHandler.CString(row[rowFields[i]]);
                }
                if (bEqual)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
