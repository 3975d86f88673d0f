/*
 * Fixed-size scratch storage: 4096-entry float and short arrays, unmanaged memory sized for 4096
 * ints, and a struct that pairs a pointer with a size.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public struct DataBuffer
{
    public int size;
    public IntPtr data;

    public DataBuffer(IntPtr data, int size)
    {
        this.size = size;
        this.data = data;
    }
}

public class Bf
{
    public const int MaxLength = 4096;
    public float[] fBuffer = new float[MaxLength];
    public short[] sBuffer = new short[MaxLength];

    public IntPtr cpp = Marshal.AllocHGlobal(MaxLength * sizeof(int));
}
