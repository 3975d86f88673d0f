/*
 * Holds three counts, entries plus compressed and decompressed size, all set by its constructor.
 */
namespace mdx
{
    public struct InfoVal
    {
        public long entries;
        public long compsize;
        public long decompsize;
        public InfoVal(long entry, long comp, long decomp)
        {
            entries = entry;
            compsize = comp;
            decompsize = decomp;
        }
    }
}
