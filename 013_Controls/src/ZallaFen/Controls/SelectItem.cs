using System.Data;

namespace ZallaFen.Controls
{
    /// <summary>
    /// A field SDSelect offers for a criterion: the caption shown, the field name used in the SQL,
    /// its data type (enuPeldaTix as int) and, where the field takes only certain values, a table
    /// of them for the value list.
    /// </summary>
    public class SelectItem
    {
        private string msCaption = "";
        private string msFieldname = "";
        private int miTypeCode = 0;
        private DataTable mdtPossibleValues = null;
        private bool mbUseIsNull = false;

        public SelectItem()
        {
        }

        public SelectItem(string caption, string fieldname, int typeCode)
        {
            msCaption = caption;
            msFieldname = fieldname;
            miTypeCode = typeCode;
        }

        public SelectItem(string caption, string fieldname, int typeCode, DataTable possibleValues)
            : this(caption, fieldname, typeCode)
        {
            mdtPossibleValues = possibleValues;
        }

        public string Caption
        {
            get { return msCaption; }
            set { msCaption = value; }
        }

        public string Fieldname
        {
            get { return msFieldname; }
            set { msFieldname = value; }
        }

        public int TypeCode
        {
            get { return miTypeCode; }
            set { miTypeCode = value; }
        }

        /// <summary>The values the field may take (null: any value).</summary>
        public DataTable PossibleValues
        {
            get { return mdtPossibleValues; }
            set { mdtPossibleValues = value; }
        }

        /// <summary>When set, an empty field compares as the type's empty value (0, NULL or '').</summary>
        public bool UseIsNull
        {
            get { return mbUseIsNull; }
            set { mbUseIsNull = value; }
        }

        /// <summary>The caption, as the field list shows it.</summary>
        public override string ToString()
        {
            return msCaption;
        }
    }
}
