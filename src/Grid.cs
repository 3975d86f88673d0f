/*
 * Holds a two-axis integer coordinate as two shorts, with vector arithmetic, dot and 2D cross
 * products, and a reversible packing into one int that drives both hashing and Equals.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

public struct Grid {
    
    public short x;
    public short z;
    
    public Grid(int x, int z)
    {
        // Ints are truncated to 16 bits here, so operator results outside the short range wrap.
        this.x = (short)x;
        this.z = (short)z;
    }
    public static Grid operator +(Grid a, Grid b) {
        return new Grid((short)(a.x + b.x), (short)(a.z + b.z));
    }
    public static Grid operator -(Grid a, Grid b) {
        return new Grid((short)(a.x - b.x), (short)(a.z - b.z));
    }
    public static Grid operator *(Grid a, int s) {
        return new Grid((short)(a.x * s), (short)(a.z * s));
    }
    public static int Dot(Grid a, Grid b) {
        return a.x * b.x + a.z * b.z;
    }
    public static int Det(Grid a, Grid b) {
        // The sign gives the turn direction from a to b, and zero means the two are parallel.
        return a.x * b.z - a.z * b.x;
    }

    public int length {
        get {
            return FEFixed.Abs(x) + FEFixed.Abs(z);
        }
    }

    public override bool Equals(object obj) {
        if (obj is Grid) {
            // Packing is reversible, so equal codes imply equal fields.
            return GetHashCode() == obj.GetHashCode();
        }
        return false;
    }

    public override int GetHashCode() {
        return HashCode(x, z);
    }

    public override string ToString()
    {
        return new StringBuilder().Append(x.ToString()).Append(',').Append(z.ToString()).ToString();
    }

    public static int HashCode(short x, short z) {
        // z is added signed, so a negative z borrows from the x half: for example, (1,-1) gives
        // 65535.
        return (x << 16) + z;
    }

    public static Grid FromHashCode(int code) {
        // Reads the low half as a signed z, then subtracts it to undo the borrow: 65535 gives
        // z=-1, then (65535+1)>>16 gives x=1.
        short z = (short)(code & 0xFFFF);
        return new Grid {
            x = (short)((code - z) >> 16),
            z = z
        };
    }

    public static bool operator ==(Grid a, Grid b) {
        return a.x == b.x && a.z == b.z;
    }

    public static bool operator !=(Grid a, Grid b) {
        return !(a == b);
    }
    public static readonly Grid zero = new Grid(0, 0);
}
