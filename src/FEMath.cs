/*
 * Static math helpers on ints, doubles and the FEFixed, FEVector2D and FEVector3D types:
 * power-of-two exponents, an integer square root, Fibonacci values from a closed formula with
 * interpolation, point-to-line distance, tolerance-based point-in-triangle tests, an in-place heap
 * sort, and recursive binary searches over IList<T>. The methods share no changing state; the only
 * static data are the LOG2 constant and one Fibonacci instance built when the type initializes.
 * The searches expect the list sorted ascending under the comparer they get, and return -1 when
 * nothing qualifies, including on an empty list.
 */
using System;
using System.Collections.Generic;

public class FEMath
{
    /// <summary>
    /// ln 2 passes through float before the FEFixed conversion, so it carries only float precision.
    /// </summary>
    public static readonly FEFixed LOG2 = (FEFixed)(float) Math.Log(2);
    
    // 返回不小于v的2次幂的指数，比如 5 -> 3，10 -> 4
    public static int NextPowerOfTwo(int v)
    {
        // Counts how many right shifts leave v positive, which gives floor(log2 v), then adds one
        // when v is not itself a power of two. Trace 5: shifts give 2 and 1, so powerOf is 2, and
        // 4 < 5 returns 3. For zero or negative v the loop never runs and 0 comes back.
        int original = v;
        int powerOf = 0;
        while ((v = v >> 1) > 0)
        {
            powerOf++;
        }
        if (1 << powerOf < original)
        {
            return powerOf + 1;
        }
        else
        {
            return powerOf;
        }
    }

    // 与上面的函数基本相同，返回的是2的多少次幂，直接返回
    public static int PowerOf2(int size)
    {
        // Grows the exponent until 2^powerOf reaches size, so 5 gives 3 and 8 gives 3; any size of
        // 1 or less gives 0.
        int powerOf = 0;
        while (1 << powerOf < size)
            powerOf++;
        return powerOf;
    }

    // 返回最小值
    public static T Min<T>(params T[] x) where T : IComparable<T>
    {
        // An empty argument list returns default(T) instead of throwing, so it can't be told apart
        // from a real result of that value.
        if (x.Length == 0)
        {
            return default(T);
        }

        T minValue = x[0];
        // Strict less-than keeps the earliest of equal minima.
        for (int i = 1; i < x.Length; i++)
        {
            if (x[i].CompareTo(minValue) < 0)
            {
                minValue = x[i];
            }
        }
        return minValue;
    }

    // 返回最大值
    public static T Max<T>(params T[] x) where T : IComparable<T>
    {
        // Same empty-input rule as Min; strict greater-than keeps the earliest of equal maxima.
        if (x.Length == 0)
        {
            return default(T);
        }

        T maxValue = x[0];
        for (int i = 1; i < x.Length; i++)
        {
            if (x[i].CompareTo(maxValue) > 0)
            {
                maxValue = x[i];
            }
        }
        return maxValue;
    }

    // 整数平方根
    public static int IntSqrt(long x)
    {
        if (x <= 0)
            return 0;

        long val = x;
        long last;
        // Newton's iteration for the square root, started at x itself; it stops once a step lowers
        // the estimate by one or less.
        do
        {
            last = val;
            val = (val + x / val) / 2;
        } while (last - val > 1);
        // val*val + val equals (val + 0.5)^2 - 0.25, so this rounds to the nearest integer instead
        // of truncating: 13 ends with val 3 and 13 > 12 returns 4, while 10 is not above 12 and
        // returns 3.
        if (x > val * val + val)
            return (int)val + 1;
        else
            return (int)val;
    }
    
    // 斐波拉契数列
    public static float GetFibonacci(int n)
    {
        // The value comes from the closed formula in Fibonacci.GetValue, a double rounded to
        // float, so n = 10 gives about 55.
        return (float) m_fibonacci.GetValue(n);
    }

    // 斐波拉契数列内差值
    public static float GetFibonacciLerp(float v)
    {
        // The integer part picks the pair F(n), F(n+1) and the fraction t blends them linearly;
        // 4.5 gives 0.5*3 + 0.5*5 = 4.
        int n = (int) v;
        var t = v - n;
        return (float) (m_fibonacci.GetValue(n) * (1 - t) + m_fibonacci.GetValue(n + 1) * t);
    }

    // 按照斐波拉契数列内插值之后的正弦轨迹
    public static float GetFibonacciSin(float v)
    {
        int n = (int) v;
        // The fraction is eased through a quarter sine wave, so the curve leaves F(n) fastest and
        // flattens into F(n+1); 4.5 gives t of about 0.707 and a result of about 4.41.
        double t = Math.Sin((v - n) * Math.PI * 0.5f);
        return (float) (m_fibonacci.GetValue(n) * (1.0 - t) + m_fibonacci.GetValue(n + 1) * t);
    }
    
    // 点到直线距离
    public static FEFixed Point2LineDist(FEVector3D point, FEVector3D linePoint1, FEVector3D linePoint2)
    {
        // The line runs without end through both points; it is not the segment between them.
        return Point2LineSqrDist(point, linePoint1, linePoint2).Sqrt();
    }

    // 点到直线距离平方
    public static FEFixed Point2LineSqrDist(FEVector3D point, FEVector3D linePoint1, FEVector3D linePoint2)
    {
        FEVector3D v1 = point - linePoint1;
        FEVector3D v2 = linePoint2 - linePoint1;
        FEVector3D vp = FEVector3D.Project(v1, v2);
        // Subtracts the squared length of v1's projection on the line direction from v1's own,
        // leaving the squared perpendicular distance. Point (0,3,0) against the line through
        // (0,0,0) and (1,0,0) gives 9 - 0 = 9, so a distance of 3.
        return v1.sqrMagnitude - vp.sqrMagnitude;
    }

    // 点至于一个2维三角形内部（离边线大于Th的情况认为在内部），结果不精确
    public static bool PointInTri2D(FEVector2D p, FEVector2D a, FEVector2D b, FEVector2D c)
    {
        // Each edge's 2D cross with the vector to p tells which side of that edge p lies on; p
        // counts as inside when the sides agree, so either winding order of a, b, c works.
        FEVector2D v1, v2;

        // ab
        FEFixed[] crosses = new FEFixed[3];
        bool[] isZero = new bool[3];
        
        v1 = b - a;
        v2 = p - a;
        crosses[0] = v1.Cross(v2);
        // A cross within Th3 of zero counts as on the edge line and matches any sign, so points on
        // or very near an edge line are accepted. The tolerance applies to the cross value, which
        // is edge length times distance from the line, so longer edges give a narrower band.
        isZero[0] = FEFixed.Approximately(crosses[0], FEFixed.Zero, FEFixed.Th3);
        
        // bc
        v1 = c - b;
        v2 = p - b;
        crosses[1] = v1.Cross(v2);
        isZero[1] = FEFixed.Approximately(crosses[1], FEFixed.Zero, FEFixed.Th3);
        // Exits early when the first two edges already disagree.
        if (!isZero[0] && !isZero[1] && FEFixed.Sign(crosses[0]) != FEFixed.Sign(crosses[1]))
            return false;

        // ca
        v1 = a - c;
        v2 = p - c;
        crosses[2] = v1.Cross(v2);
        isZero[2] = FEFixed.Approximately(crosses[2], FEFixed.Zero, FEFixed.Th3);
    
        if (!isZero[0] && !isZero[2] && FEFixed.Sign(crosses[0]) != FEFixed.Sign(crosses[2]))
            return false;
        if (!isZero[1] && !isZero[2] && FEFixed.Sign(crosses[1]) != FEFixed.Sign(crosses[2]))
            return false;
        
        // Reached when no two non-negligible signs differ, including a degenerate triangle where
        // every cross is near zero.
        return true;
    }
    
    // 点至于三维里面的一个面之内（离边线大于Th的情况认为在内部），结果不精确
    public static bool PointInTri3D(FEVector3D p, FEVector3D a, FEVector3D b, FEVector3D c, FEVector3D normal)
    {
        // Same side test as PointInTri2D, but each cross product is dotted with normal to get a
        // signed value; moving p along normal leaves all three values unchanged, so p is in effect
        // projected along normal onto the triangle.
        FEVector3D v1, v2;

        // ab
        FEFixed[] crosses = new FEFixed[3];
        bool[] isZero = new bool[3];
        
        v1 = b - a;
        v2 = p - a;
        crosses[0] = v1.Cross(v2).Dot(normal);
        isZero[0] = FEFixed.Approximately(crosses[0], FEFixed.Zero, FEFixed.Th3);
        
        // bc
        v1 = c - b;
        v2 = p - b;
        crosses[1] = v1.Cross(v2).Dot(normal);
        isZero[1] = FEFixed.Approximately(crosses[1], FEFixed.Zero, FEFixed.Th3);
        if (!isZero[0] && !isZero[1] && FEFixed.Sign(crosses[0]) != FEFixed.Sign(crosses[1]))
            return false;

        // ca
        v1 = a - c;
        v2 = p - c;
        crosses[2] = v1.Cross(v2).Dot(normal);
        isZero[2] = FEFixed.Approximately(crosses[2], FEFixed.Zero, FEFixed.Th3);
    
        if (!isZero[0] && !isZero[2] && FEFixed.Sign(crosses[0]) != FEFixed.Sign(crosses[2]))
            return false;
        if (!isZero[1] && !isZero[2] && FEFixed.Sign(crosses[1]) != FEFixed.Sign(crosses[2]))
            return false;
        
        return true;
    }
    
    // 对解决Unity中的列表排序异常问题（建议不要用这个函数，因为不稳定）
    public static void SortFixUnityBugAndNotStable<T>(System.Collections.Generic.IList<T> array, Comparison<T> comparison)
    {
        // Builds a max-heap by sifting down every parent, from the last one at Count/2 - 1 back to
        // the root.
        for (int i = array.Count / 2 - 1; i >= 0; i--)
        {
            adjustHeap(array, comparison, i, array.Count);
        }

        // Each pass moves the current maximum to position j and re-heapifies the first j items,
        // leaving the list ascending under comparison; equal items can change order. Trace
        // [3,1,2]: the heap stays [3,1,2], then passes give [2,1,3] and [1,2,3]. Lists of zero or
        // one item are left untouched.
        for (int j = array.Count - 1; j > 0; j--)
        {
            swap(array, 0, j);
            adjustHeap(array, comparison, 0, j);
        }
    }

    // 构建大堆数列
    private static void adjustHeap<T>(System.Collections.Generic.IList<T> array, Comparison<T> comparison, int i, int length)
    {
        // Sift-down: temp is the value that started at i, and each swap carries it one level
        // lower, so comparing children with temp compares them with the value being moved.
        T temp = array[i];
        for (int k = 2 * i + 1; k < length; k = 2 * k + 1)
        {
            // 调整，让它成大堆
            if (k + 1 < length && comparison(array[k], array[k + 1]) < 0)
            {
                // Picks the larger child, so the parent ends at least as large as both.
                k++;
            }

            if (comparison(array[k], temp) > 0)
            {
                swap(array, i, k);
                i = k;
            }
            else
            {
                // Stops once no child exceeds the moved value, since the subtrees below are
                // already heaps.
                break;
            }
        }
    }

    // 交换内容
    private static void swap<T>(System.Collections.Generic.IList<T> arr, int a, int b)
    {
        var tmp = arr[a];
        arr[a] = arr[b];
        arr[b] = tmp;
    }

    // 二分查找，同Comparer<T>.Default比较
    public static int BinarySearch<T>(T v, System.Collections.Generic.IList<T> list)
    {
        // An empty list gives last = -1 and returns -1 at once.
        return BinarySearch(v, list, Comparer<T>.Default, 0, list.Count - 1);
    }

    // 二分查找的通用方法
    public static int BinarySearch<T>(T v, System.Collections.Generic.IList<T> list, System.Collections.Generic.IComparer<T> comparer, int first, int last)
    {
        // Recursive search over the inclusive range first..last. One- and two-item ranges are
        // checked directly; larger ones test the midpoint and leave it out of the next range. With
        // duplicates any matching index may come back, not necessarily the first.
        if (first > last)
        {
            return -1;
        }
        else if (first == last)
        {
            if (comparer.Compare(list[first], v) == 0)
                return first;
            else
                return -1;
        }
        else if (first + 1 == last)
        {
            if (comparer.Compare(list[first], v) == 0)
                return first;
            else if (comparer.Compare(list[last], v) == 0)
                return last;
            else
                return -1;
        }
        else
        {
            var center = (first + last) >> 1;
            var ret = comparer.Compare(list[center], v);
            if (ret == 0)
                return center;
            else if (ret > 0)
                return BinarySearch(v, list, comparer, first, center - 1);
            else
                return BinarySearch(v, list, comparer, center + 1, last);
        }
    }

    // 二分查找的通用方法
    public static int BinarySearch<T>(System.Collections.Generic.IList<T> list, Func<T, int> comparer)
    {
        // comparer(item) stands for Compare(item, target): positive means the item sorts after the
        // target and sends the search left, negative sends it right.
        return BinarySearch(list, comparer, 0, list.Count - 1);
    }

    // 二分查找的通用方法
    public static int BinarySearch<T>(System.Collections.Generic.IList<T> list, Func<T, int> comparer, int first, int last)
    {
        if (first > last)
        {
            return -1;
        }
        else if (first == last)
        {
            if (comparer(list[first]) == 0)
                return first;
            else
                return -1;
        }
        else if (first + 1 == last)
        {
            if (comparer(list[first]) == 0)
                return first;
            else if (comparer(list[last]) == 0)
                return last;
            else
                return -1;
        }
        else
        {
            var center = (first + last) >> 1;
            var ret = comparer(list[center]);
            if (ret == 0)
                return center;
            else if (ret > 0)
                return BinarySearch(list, comparer, first, center - 1);
            else
                return BinarySearch(list, comparer, center + 1, last);
        }
    }

    // 寻找第一个大于v的值，针对非递减数组，返回的值无限趋近于v，同Comparer<T>.Default比较
    public static int BinaryFirstGreater<T>(T v, System.Collections.Generic.IList<T> list)
    {
        return BinaryFirstGreater(v, list, Comparer<T>.Default, 0, list.Count - 1);
    }

    // 寻找第一个大于v的值，针对非递减数组，返回的值无限趋近于v
    public static int BinaryFirstGreater<T>(T v, System.Collections.Generic.IList<T> list, System.Collections.Generic.IComparer<T> comparer, int first, int last)
    {
        // Returns the lowest index whose item is >= v, or -1 when every item is smaller; an exact
        // match at a midpoint returns at once, which among duplicates may not be the lowest. Trace
        // [1,3,5,7,9] with v = 4: center 2 holds 5 > 4, range 0..2; center 1 holds 3 < 4, range
        // 2..2; 5 >= 4 returns 2.
        if (first > last)
        {
            return -1;
        }
        else if (first == last)
        {
            if (comparer.Compare(list[first], v) >= 0)
                return first;
            else
                return -1;
        }
        else if (first + 1 == last)
        {
            if (comparer.Compare(list[first], v) >= 0)
                return first;
            else if (comparer.Compare(list[last], v) >= 0)
                return last;
            else
                return -1;
        }
        else
        {
            // A larger midpoint may itself be the answer, so it stays in the left range; ranges of
            // three or more items still shrink each step.
            var center = (last + first) >> 1;
            var ret = comparer.Compare(list[center], v);
            if (ret == 0)
                return center;
            else if (ret > 0)
                return BinaryFirstGreater(v, list, comparer, first, center);
            else
                return BinaryFirstGreater(v, list, comparer, center + 1, last);
        }
    }
    
    // 寻找第一个大于v的值，针对非递减数组，返回的值无限趋近于v
    public static int BinaryFirstGreater<T>(System.Collections.Generic.IList<T> list, Func<T, int> comparer)
    {
        return BinaryFirstGreater(list, comparer, 0, list.Count - 1);
    }
    
    // 寻找第一个大于v的值，针对非递减数组，返回的值无限趋近于v
    public static int BinaryFirstGreater<T>(System.Collections.Generic.IList<T> list, Func<T, int> comparer, int first, int last)
    {
        // Same rules as the overload above, with comparer(item) taking the place of Compare(item,
        // v).
        if (first > last)
        {
            return -1;
        }
        else if (first == last)
        {
            if (comparer(list[first]) >= 0)
                return first;
            else
                return -1;
        }
        else if (first + 1 == last)
        {
            if (comparer(list[first]) >= 0)
                return first;
            else if (comparer(list[last]) >= 0)
                return last;
            else
                return -1;
        }
        else
        {
            var center = (last + first) >> 1;
            var ret = comparer(list[center]);
            if (ret == 0)
                return center;
            else if (ret > 0)
                return BinaryFirstGreater(list, comparer, first, center);
            else
                return BinaryFirstGreater(list, comparer, center + 1, last);
        }
    }

    // 寻找第一个小于v的值，针对非递减数组，返回的值无限趋近于v，同Comparer<T>.Default比较
    public static int BinaryLastSmaller<T>(T v, System.Collections.Generic.IList<T> list)
    {
        return BinaryLastSmaller(v, list, Comparer<T>.Default, 0, list.Count - 1);
    }

    // 寻找第一个小于v的值，针对非递减数组，返回的值无限趋近于v
    public static int BinaryLastSmaller<T>(T v, System.Collections.Generic.IList<T> list, System.Collections.Generic.IComparer<T> comparer, int first, int last)
    {
        // Mirror of BinaryFirstGreater: returns the highest index whose item is <= v, or -1 when
        // every item is larger, with the same early return on an exact midpoint match. Trace
        // [1,3,5,7,9] with v = 6: center 2 holds 5 < 6, range 2..4; center 3 holds 7 > 6, range
        // 2..2; 5 <= 6 returns 2.
        if (first > last)
        {
            return -1;
        }
        else if (first == last)
        {
            if (comparer.Compare(list[last], v) <= 0)
                return last;
            else
                return -1;
        }
        else if (first + 1 == last)
        {
            // The last index is checked first because the higher qualifying index is the one
            // wanted.
            if (comparer.Compare(list[last], v) <= 0)
                return last;
            else if (comparer.Compare(list[first], v) <= 0)
                return first;
            else
                return -1;
        }
        else
        {
            // A smaller midpoint may be the answer, so it stays in the right range.
            var center = (first + last) >> 1;
            var ret = comparer.Compare(list[center], v);
            if (ret == 0)
                return center;
            else if (ret < 0)
                return BinaryLastSmaller(v, list, comparer, center, last);
            else
                return BinaryLastSmaller(v, list, comparer, first, center - 1);
        }
    }
    
    // 寻找第一个小于v的值，针对非递减数组，返回的值无限趋近于v
    public static int BinaryLastSmaller<T>(System.Collections.Generic.IList<T> list, Func<T, int> comparer, int first, int last)
    {
        // Same rules as the overload above, with comparer(item) taking the place of Compare(item,
        // v).
        if (first > last)
        {
            return -1;
        }
        else if (first == last)
        {
            if (comparer(list[last]) <= 0)
                return last;
            else
                return -1;
        }
        else if (first + 1 == last)
        {
            if (comparer(list[last]) <= 0)
                return last;
            else if (comparer(list[first]) <= 0)
                return first;
            else
                return -1;
        }
        else
        {
            var center = (first + last) >> 1;
            var ret = comparer(list[center]);
            if (ret == 0)
                return center;
            else if (ret < 0)
                return BinaryLastSmaller(list, comparer, center, last);
            else
                return BinaryLastSmaller(list, comparer, first, center - 1);
        }
    }
    
    /// <summary>
    /// Computes Fibonacci numbers by Binet's formula from constants set once in the constructor.
    /// </summary>
    private class Fibonacci
    {
        private double sqrt5;
        /// <summary>
        /// (1 + sqrt 5) / 2, the golden ratio; the next field holds its conjugate (1 - sqrt 5) / 2.
        /// </summary>
        private double oneAddSqrt5TheDiv2;
        private double oneSubSqrt5TheDiv2;
        private double oneDivSqrt5;

        public Fibonacci()
        {
            this.sqrt5 = Math.Sqrt(5);
            this.oneAddSqrt5TheDiv2 = 0.5 + this.sqrt5 * 0.5;
            this.oneSubSqrt5TheDiv2 = 0.5 - this.sqrt5 * 0.5;
            this.oneDivSqrt5 = 1.0 / this.sqrt5;
        }
        
        public double GetValue(int n)
        {
            // (phi^n - psi^n) / sqrt 5 in doubles, so the result is only close to the integer: n =
            // 3 gives about 2.
            return this.oneDivSqrt5 * (Math.Pow(this.oneAddSqrt5TheDiv2, n) - Math.Pow(this.oneSubSqrt5TheDiv2, n));
        }
    }

    /// <summary>
    /// Shared by the three GetFibonacci methods; it holds only constants.
    /// </summary>
    private static Fibonacci m_fibonacci = new Fibonacci();
}
