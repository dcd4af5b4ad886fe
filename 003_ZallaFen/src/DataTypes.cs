namespace ZallaFen
{
    public class DataTypes
    {
        public DataTypes()
        {

        }

            /// <summary>
            /// The numbers are explicit and not in declaration order (24 follows 18). Look members
            /// up by value, not by position, and keep existing values unchanged. The low byte is the
            /// storage type; a value above 0xFF is a kind told apart from it (SQL type, validation
            /// kind) and is stored as value &amp; 0xFF.
            /// </summary>
            public enum enuPeldaTix : uint
        {
            TypeObject = 1, 
            TypeBoolean = 3, 
            TypeInt16 = 7, 
            TypeInt32 = 9, 
            TypeInt64 = 11, 
            TypeUInt64 = 12, 
            TypeSingle = 13, 
            TypeDouble = 14, 
            TypeDecimal = 15, 
            TypeDateTime = 16,
            TypeString = 18,
            TypeDateOrNull = 25,
            TypeTime = 26,
            TypeDate = 27,
            TypeDateTimeOrNull = 29,
            TypeUcaseString = 24,
            TypeMemo = 28,
            TypeEncryptedString = 36,
            BooleanField = TypeBoolean + 0x100,
            TypeByte = TypeInt16 + 0x100,
            TypeSqlSmallInt = TypeInt16 + 0x200,
            TypeWord = TypeInt32 + 0x100,
            TypeSqlInteger = TypeInt32 + 0x200,
            IntegerField = TypeInt32 + 0x300,
            NumberField = TypeDouble + 0x100,
            NumberFieldMin0 = TypeDouble + 0x200,
            TypeCurrency = TypeDecimal + 0x100,
            TypeSqlNumeric = TypeDecimal + 0x200,
            CurrencyField = TypeDecimal + 0x300,
            CurrencyFieldMin0 = TypeDecimal + 0x400,
            TaxField = TypeDecimal + 0x500,
            TaxFieldMin0 = TypeDecimal + 0x600,
            TaxFieldMax0 = TypeDecimal + 0x700,
            TypeSqlSmallDateTime = TypeDateTime + 0x100,
            TypeSqlDateTime = TypeDateTime + 0x200,
            TypeDateTimeMs = TypeDateTime + 0x300,
            DateTimeField = TypeDateTime + 0x400,
            TypeGuid = TypeString + 0x100,
            GuidField = TypeString + 0x200,
            TimeField = TypeTime + 0x100,
            TypeSqlDate = TypeDate + 0x100,
            DateField = TypeDate + 0x200,
            AllowNullDateField = TypeDateTimeOrNull + 0x100,
        }

    }
}
