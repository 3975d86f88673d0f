/// <summary>
/// Passed to ISuperDisplayImpl.Attach as autoInterval; None is the default 0.
/// </summary>
public enum AlignSuper
{
    None,
    AutoInterval,
    AutoSize,
}
