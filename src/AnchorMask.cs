/// <summary>
/// Packs a horizontal anchor into the low 16 bits and a vertical one into the high 16, e.g. HCenter
/// | VDown is 0x30002.
/// </summary>
public enum AnchorMask : uint
{
    HLeft = 1,
    HCenter = 2,
    HRight = 3,
    VUp = 1 << 16,
    VCenter = 2 << 16,
    VDown = 3 << 16,
    HMask = 0xffff,
    VMask = (0xffffu << 16),
}
