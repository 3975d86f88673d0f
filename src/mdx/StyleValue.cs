/*
 * Holds a pair of strings, first and second, set by its constructor.
 */
using System;

namespace mdx
{ 
    public class StyleValue
    {
        public String first;
        public String second;
        public StyleValue(String f, String s)
        {
            first = f;
            second = s;
        }
    }
}
