/*
 * Holds a value kept within fixed bounds: the current setter clamps it to min and max. Float and
 * int subclasses add interpolation between the bounds and a relative position. The constructor
 * stores current without clamping it.
 */
using System;

public class LimitValue<T> where T : IComparable<T>
{
    private T m_min;
    private T m_max;
    private T m_current;

    public LimitValue(T min, T max, T current)
    {
        m_min = min;
        m_max = max;
        m_current = current;
    }

    public T min
    {
        get { return m_min; }
    }

    public T max
    {
        get { return m_max; }
    }

    public T current
    {
        get
        {
            return m_current;
        }

        set
        {
            if (value.CompareTo(m_min) < 0)
            {
                m_current = m_min;
            }
            else if (value.CompareTo(m_max) > 0)
            {
                m_current = m_max;
            }
            else
            {
                m_current = value;
            }
        }
    }
}

public class FloatLimitValue : LimitValue<float>
{
    public FloatLimitValue(float min, float max, float current) : base(min, max, current)
    {

    }

    public void Lerp(float v)
    {
        // v weights min rather than max: with min 0 and max 100, v 0.25 gives 75, and the setter
        // then clamps the result.
        current = v * min + (1 - v) * max;
    }

    public float Percent
    {
        get
        {
            return (current - min) * 1f / (max - min);
        }
    }
}

public class IntegerLimitValue : LimitValue<int>
{

    public IntegerLimitValue(int min, int max, int current) : base(min, max, current)
    {

    }

    public void Lerp(float v)
    {
        // Adding 0.5 before truncating rounds the value; with min 0 and max 10, v 0.25 gives 7.5
        // plus 0.5, so 8.
        current = (int)(v * min + (1 - v) * max + 0.5f);
    }

    public float Percent
    {
        get
        {
            return (current - min) * 1f / (max - min);
        }
    }
}
