/*
 * Encodes integers one byte at a time, so the result does not depend on the machine's byte order.
 * The little-endian pair backs the IStream integers, and the big-endian writers emit the most
 * significant byte first.
 */
using System.IO;

namespace Util
{
    /// <summary>
    /// Fixed-width codec: integers little-endian in 4 or 8 bytes, plus big-endian writers for
    /// formats that need them.
    /// </summary>
    public class RawStream : IOStream
    {
        public RawStream(Stream baseStream) : base(baseStream) { }

        public override int ReadInt32()
        {
            // The ulong is truncated to its low 32 bits, so bytes FF FF FF FF read back as -1.
            return (int)ReadLE(4);
        }

        public override void WriteInt32(int v)
        {
            WriteLE((uint)v, 4);
        }

        public override long ReadInt64()
        {
            return (long)ReadLE(8);
        }

        public override void WriteInt64(long v)
        {
            WriteLE((ulong)v, 8);
        }

        public void WriteUByte(byte v)
        {
            m_base.WriteByte(v);
        }

        public void WriteU16BigEdian(ushort v)
        {
            WriteBE(v, 2);
        }

        public void WriteU32BigEdian(uint v)
        {
            WriteBE(v, 4);
        }

        public void WriteU64BigEdian(ulong v)
        {
            WriteBE(v, 8);
        }

        ulong ReadLE(int bytes)
        {
            ulong v = 0;
            for (int i = 0; i < bytes; ++i)
            {
                // Byte i is shifted by 8*i bits, so 01 02 00 00 gives 0x0201, which is 513.
                v |= (ulong)ReadUByte() << (8 * i);
            }
            return v;
        }

        void WriteLE(ulong v, int bytes)
        {
            for (int i = 0; i < bytes; ++i)
            {
                m_base.WriteByte((byte)(v >> (8 * i)));
            }
        }

        void WriteBE(ulong v, int bytes)
        {
            // Starting at the top byte, 0x0102 in two bytes is written as 01 then 02.
            for (int i = bytes - 1; i >= 0; --i)
            {
                m_base.WriteByte((byte)(v >> (8 * i)));
            }
        }
    }
}
