/// <summary>
/// Four separate spline setting enums, each numbered explicitly from 0, so the first member is each
/// one's default.
/// </summary>
public enum InterpolationMode
{
    Hermite = 0,
    Bezier = 1,
    BSpline = 2,
    Linear = 3,
    CustomMatrix = 4,
}

public enum NormalMode
{
    UseGlobalSplineNormal = 0,
    UseNodeNormal = 1,
    UseNodeUpVector = 2,
}

public enum RotationMode
{
    None = 0,
    Node = 1,
    Tangent = 2,
}

public enum TangentMode
{
    UseNormalizedTangents = 0,
    UseTangents = 1,
    UseNodeForwardVector = 2,
}
