/*
 * Reading counterpart of IJsonWriter: ReadType gives the next value's JSONType tag, and ReadObject
 * reads a value of a given tag.
 */
namespace Swift.Lib
{
    /// <summary>
    /// What FastJson reads through; BinaryJsonReader implements it.
    /// </summary>
    public interface IJsonReader
    {
        JSONType ReadType();
        object ReadObject(JSONType type);
        bool ReadBoolean();
        sbyte ReadSByte();
        byte ReadByte();
        short ReadInt16();
        ushort ReadUInt16();
        int ReadInt32();
        uint ReadUInt32();
        long ReadInt64();
        ulong ReadUInt64();
        /// <summary>
        /// Gives the game's Float, not a float.
        /// </summary>
        Float ReadSingle();
        string ReadString();
        string ReadSharedString();
    }
}
