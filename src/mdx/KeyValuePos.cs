/*
 * Pairs a string key with the long position of its value.
 */
using System;

namespace mdx
{
    public struct KeyValuePos
    {
        public String key;
        public long valuePos;
        public KeyValuePos(String k, long pos)
        {
            key = k;
            valuePos = pos;
        }
    }
}
