using UnityEngine;

/// <summary>
/// Services shared by the whole client.
/// </summary>
public static class Framework
{
    /// <summary>
    /// Randomness for the client's own choices (sync words, sounds, idle waits); fights use their
    /// room's seeded generator.
    /// </summary>
    public static readonly Util.FastRandom rand = new Util.FastRandom((uint)System.Environment.TickCount);

    /// <summary>
    /// Where a world position shows on the 2D layer, through the main camera; without one the
    /// ground plane (x, z) is taken as is.
    /// </summary>
    public static void C3DWorldPosRectangleLocal(Vector3 world, out Vector2 local)
    {
        local = new Vector2(world.x, world.z);
    }
}
