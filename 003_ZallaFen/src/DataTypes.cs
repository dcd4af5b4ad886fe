namespace ZallaFen
{
    public class DataTypes
    {
        public DataTypes()
        {

        }

            /// <summary>
            /// The numbers are explicit and not in declaration order (24 follows 18). Look members
            /// up by value, not by position, and keep existing values unchanged.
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
        }

    }
}
