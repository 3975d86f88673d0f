/*
 * Supplies lazily built lists of numbers and letters. Each property fills its list on first access
 * and then always returns that same instance. Every caller shares it and sees changes made by any
 * other.
 */
using System.Collections.Generic;

namespace garderel
{
public class __Math
{
    public static List<int> Number
    {
        get
        {
            if (number == null)
            {
                number = new List<int>(11);
                // Values 0 to 10 inclusive, 11 in all.
                for (int i = 0; i <= 10; i++)
                {
                    number.Add(i);
                }
            }
            return number;
        }
    }

    public static List<int> Add
    {
        get
        {
            if (add == null)
            {
                add = new List<int>(20);
                // Values 0 to 18 inclusive, 19 in all.
                for (int i = 0; i <= 18; i++)
                {
                    add.Add(i);
                }
            }
            return add;
        }
    }

    public static List<int> Multiply
    {
        get
        {
            if (multiply == null)
            {
                multiply = new List<int>(50);
                // Zero first, then each product i*j with 1 <= j <= i <= 9, ordered by i then j: 1
                // + 45 = 46 entries. Repeats are kept. For example, 6 is added for 3*2 and again
                // for 6*1.
                multiply.Add(0);
                for (int i = 1; i <= 9; ++i)
                {
                    for (int j = 1; j <= i; j++)
                    {
                        multiply.Add(i * j);
                    }
                }
            }
            return multiply;
        }
    }

    public static List<char> Alphabet
    {
        get
        {
            if (alphabet == null)
            {
                alphabet = new List<char>(26);
                for (char c = 'a'; c <= 'z'; ++c)
                {
                    alphabet.Add(c);
                }
            }
            return alphabet;
        }
    }

    public static List<int> SearchMath
    {
        get
        {
            if (searchMath == null)
            {
                searchMath = new List<int>(100);
                // Values 0 to 99 inclusive, filling the capacity of 100 exactly.
                for (int i = 0; i < 100; ++i)
                {
                    searchMath.Add(i);
                }
            }
            return searchMath;
        }
    }

    private static List<int> number;
    private static List<int> add;
    private static List<int> multiply;
    private static List<char> alphabet;
    private static List<int> searchMath;
}
}
