/*
 * Builds one compressed block from offset-table entries: the constructor asks the subclass to
 * encode each entry with _block_entry, joins the bytes and checksums them, then keeps the framed
 * result with its plain and framed sizes. Subclasses supply the entry encoding, its length and the
 * index entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;

namespace mdx
{
    // 词典文件中一个条目的偏移。
    public class _OffsetTableEntry
    {
        public byte[] key;
        public byte[] key_null;
        public int key_len;
        public long offset;
    }

    // 一个数据块：条目依次写出后压缩。
    public abstract class _MdxBlock
    {
        protected string _version;
        protected byte[] _comp_data;
        protected long _comp_size;
        protected long _decomp_size;

        /// <summary>
        /// Leaves every field at its default; only the other constructor fills them.
        /// </summary>
        public _MdxBlock()
        {
        }

        /// <summary>
        /// The block is [compression type, u32 little-endian][adler32 of the plain data, u32
        /// big-endian][data]; type 0 stores the data as is and type 2 deflates it with zlib.
        /// </summary>
        public _MdxBlock(List<_OffsetTableEntry> offset_table, int compression_type, string version)
        {
            _version = version;
            MemoryStream plain = new MemoryStream();
            for (int i = 0; i < offset_table.Count; ++i)
            {
                byte[] entry = _block_entry(offset_table[i], version);
                plain.Write(entry, 0, entry.Length);
            }
            byte[] data = plain.ToArray();
            // Taken before compression may replace data, so it is the plain size.
            _decomp_size = data.Length;

            Adler32 adler = new Adler32();
            // The checksum covers the plain bytes, hence it runs before the switch.
            adler.Update(data);
            MemoryStream comp = new MemoryStream();
            Util.RawStream os = new Util.RawStream(comp);
            os.WriteInt32(compression_type);
            os.WriteU32BigEdian((uint)adler.Value);
            switch (compression_type)
            {
                case 0: break;
                case 2: data = Util.Zip.XDeflateNotSafe(data, 0, data.Length); break;
                default: throw new NotSupportedException("compression type " + compression_type);
            }
            os.Write(data, 0, data.Length);
            _comp_data = comp.ToArray();
            // Includes the 8 header bytes: 100 plain bytes stored with type 0 give 108.
            _comp_size = _comp_data.Length;
        }

        public abstract byte[] get_index_entry();

        public abstract byte[] _block_entry(_OffsetTableEntry t, string version);

        public abstract int _len_block_entry(_OffsetTableEntry t);
    }
}
