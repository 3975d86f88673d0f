/*
 * Holds the summary of one mdx key block and serialises it. The constructor takes the entry count
 * and the first and last keys with their lengths from a non-empty offset table. getindex_entry
 * writes that summary big-endian, followed by the base block's compressed and decompressed sizes.
 * block_entry writes a single entry as its offset followed by its key_null bytes. Version "2.0"
 * uses 64 bits for counts, sizes and offsets and 16 bits for key lengths, while other versions use
 * 32 bits and one byte.
 */
using System.Collections.Generic;

namespace mdx
{
    // 一个单词块。
    public class _MdxKeyBlock : _MdxBlock
    {
        // number of entries in the block
        private int _num_entries;
        // first key and last key in the block
        private byte[] _first_key;
        private byte[] _last_key;
        // length of first and last key
        private int _first_key_len;
        private int _last_key_len;

        public override byte[] get_index_entry()
        {
            var ms = new System.IO.MemoryStream();
            getindex_entry(new Util.RawStream(ms));
            return ms.ToArray();
        }

        public _MdxKeyBlock()
        {
        }

        public _MdxKeyBlock(List<_OffsetTableEntry> offset_table,
            int compression_type, string version) :
            base(offset_table, compression_type, version)
        {

            // offset_table[0] is read below, so an empty table throws.
            _num_entries = offset_table.Count;

            // Version "2.0" stores key_null as the first and last keys and other versions store
            // key; both take the lengths from key_len.
            if (version == "2.0")
            {
                _first_key = offset_table[0].key_null;
                _last_key = offset_table[offset_table.Count - 1].key_null;
            }
            else
            {
                _first_key = offset_table[0].key;
                _last_key = offset_table[offset_table.Count - 1].key;
            }

            _first_key_len = offset_table[0].key_len;
            _last_key_len = offset_table[offset_table.Count - 1].key_len;

        }

        public override byte[] _block_entry(_OffsetTableEntry t, string version)
        {
            var ms = new System.IO.MemoryStream();
            block_entry(new Util.RawStream(ms), t, version);
            return ms.ToArray();
        }

        /// <summary>
        /// Uses the version argument, while getindex_entry and _len_block_entry use the base
        /// _version field.
        /// </summary>
        public void block_entry(Util.RawStream os, _OffsetTableEntry t, string version)
        {
            if (version == "2.0")
            {
                os.WriteU64BigEdian((ulong)t.offset);
            }
            else
            {
                os.WriteU32BigEdian((uint)t.offset);
            }
            os.Write(t.key_null, 0, t.key_null.Length);
        }

        public void getindex_entry(Util.RawStream os)
        {
            if (_version == "2.0")
            {
                os.WriteU64BigEdian((ulong)_num_entries);
                os.WriteU16BigEdian((ushort)_first_key_len);
                os.Write(_first_key, 0, _first_key.Length);
                os.WriteU16BigEdian((ushort)_last_key_len);
                os.Write(_last_key, 0, _last_key.Length);
                os.WriteU64BigEdian((ulong)_comp_size);
                os.WriteU64BigEdian((ulong)_decomp_size);
            }
            else
            {
                os.WriteU32BigEdian((uint)_num_entries);
                // The byte cast keeps only the low 8 bits of a key length.
                os.WriteUByte((byte)_first_key_len);
                os.Write(_first_key, 0, _first_key.Length);
                os.WriteUByte((byte)_last_key_len);
                os.Write(_last_key, 0, _last_key.Length);
                os.WriteU32BigEdian((uint)_comp_size);
                os.WriteU32BigEdian((uint)_decomp_size);
            }
        }

        // 返回一个索引的长度。
        public override int _len_block_entry(_OffsetTableEntry t)
        {
            // Matches what block_entry writes: for version "2.0" with a 5-byte key_null, 8 + 5 =
            // 13 bytes.
            return (_version == "2.0" ? 8 : 4) + t.key_null.Length;
        }

    }
}
