namespace Util
{
    /// <summary>
    /// Typed reads and writes; CodeStream and RawStream choose the byte layout. Strings and byte
    /// arrays may be null and come back null.
    /// </summary>
    public interface IStream
    {
        int ReadInt32();
        void WriteInt32(int v);
        long ReadInt64();
        void WriteInt64(long v);
        bool ReadBoolean();
        void WriteBoolean(bool v);
        string ReadString();
        void WriteString(string v);
        FEFixed ReadFixed();
        void WriteFixed(FEFixed v);
        byte[] ReadBytes();
        void WriteBytes(byte[] v);
        void WriteBytes(byte[] v, int offset, int count);
        void SetLength(long length);
    }

    public interface ISerializable
    {
        void Write(IStream os);
        void Read(IStream os);
    }
}
