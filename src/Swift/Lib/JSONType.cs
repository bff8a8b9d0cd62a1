namespace Swift.Lib
{
    /// <summary>
    /// Type tag written as one byte before each value by BinaryJsonWriter and read back by
    /// BinaryJsonReader and FastJson. The numbers follow the order below; the repository holds
    /// no shipped FastJson file to check them against.
    /// </summary>
    public enum JSONType : byte
    {
        eJT_Null,
        eJT_Boolean,
        eJT_SByte,
        eJT_Byte,
        eJT_Int16,
        eJT_UInt16,
        eJT_Int32,
        eJT_UInt32,
        eJT_Int64,
        eJT_UInt64,
        eJT_Single,
        eJT_Double,
        eJT_String,
        eJT_SharedString,
        eJT_Array,
        eJT_Dictionary,
        eJT_Enum,
        eJT_UserObject,
    }
}
