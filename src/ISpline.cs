/// <summary>
/// A path that battles look up by Id.
/// </summary>
public interface ISpline
{
    int Id { get; }
}
