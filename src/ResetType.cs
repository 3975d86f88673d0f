/// <summary>
/// 复位类型
/// </summary>
public enum ResetType
{
    /// <summary>
    /// 即时移动到起点
    /// </summary>
    ImmedMove = 0,
    /// <summary>
    /// 整体移动 新旧区域不重叠
    /// </summary>
    WholeMove = 1,
    /// <summary>
    /// 向前向后移动 可能重叠
    /// </summary>
    OrderMove = 2,
    /// <summary>
    /// 判断交错进行移动
    /// </summary>
    CrossMove = 3,
}
