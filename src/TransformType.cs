/// <summary>
/// Which part of an FETransform changed.
/// </summary>
public enum TransformType
{
    Position,
    Rotation,
    Scale,
    Parent,
}

public enum TransformSpace
{
    World,
    Local,
}
