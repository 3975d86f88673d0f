/// <summary>
/// None is 0 and the default; New, Pregen and Pool follow as 1 to 3.
/// </summary>
public enum FactoryType
{
    None = 0,
    New = 1,
    Pregen = 2,
    Pool = 3,
}
