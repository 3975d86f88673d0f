/// <summary>
/// Header keys of an HttpProto request.
/// </summary>
public enum HttpHead
{
    VERSION = Net.HttpProto.HeaderVersion,
}

/// <summary>
/// The gmapdef types the client looks maps up by.
/// </summary>
public enum eGetwayType
{
    /// <summary>
    /// The 1v1 map, whose weekly free heroes the hero list shows.
    /// </summary>
    HERO_GET = garderel.Global.G1V1,
}
