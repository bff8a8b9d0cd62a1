/*
 * Writing counterpart of IJsonReader, with one method per JSONType tag plus WriteObject, which
 * takes a tag together with its value.
 */
namespace Swift.Lib
{
    /// <summary>
    /// What FastJson writes through; BinaryJsonWriter implements it.
    /// </summary>
    public interface IJsonWriter
    {
        void WriteNull(object value);
        void WriteBoolean(bool value);
        void WriteSByte(sbyte value);
        void WriteByte(byte value);
        void WriteInt16(short value);
        void WriteUInt16(ushort value);
        void WriteInt32(int value);
        void WriteUInt32(uint value);
        void WriteInt64(long value);
        void WriteUInt64(ulong value);
        /// <summary>
        /// Takes a float, while IJsonReader.ReadSingle gives a Float.
        /// </summary>
        void WriteSingle(float value);
        void WriteDouble(double value);
        void WriteString(string value);
        void WriteSharedString(string value);
        void WriteEnum(int value);
        /// <summary>
        /// Takes only the element tag and the count; the elements themselves are not among its
        /// parameters.
        /// </summary>
        void WriteArray(JSONType elemType, int count);
        void WriteDictionary(int count);
        void WriteObject(JSONType type, object value);
        void WriteUserObject(int count);
    }
}
