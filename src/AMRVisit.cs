/*
 * Feeds a managed byte array to native code, copying a requested slice of it into unmanaged memory
 * at a given pointer.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class AMRVisit : IAMRVisit
{
    private byte[] data;

    public void SetData(byte[] data)
    {
        this.data = data;
    }

    public int GetData(IntPtr m_cpp, int offset, int maxLength)
    {
        // The length is clamped to the bytes that remain; for example, 100 bytes with offset 90
        // and maxLength 64 copies and returns 10.
        int length = maxLength;
        if (offset + length >= data.Length)
        {
            length = data.Length - offset;
        }

        if (length > 0)
        {
            Marshal.Copy(data, offset, m_cpp, length);
        }

        return length;
    }
}
