/*
 * Holds two byte arrays, first and second, with no behaviour.
 */
using System;

namespace mdx
{
    public class  PassCode
    {
        public Byte[] first;
        public Byte[] second;
    }
}
