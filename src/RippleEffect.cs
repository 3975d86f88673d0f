using UnityEngine;

public enum RIPPLE_TYPE
{
    HALF_RING,
    FULL_RING,
    SPIRAL,
}

/// <summary>
/// Plain data for one ripple. For example, center (960, 540) on a 1920x1080 screen is centerUv
/// (0.5, 0.5).
/// </summary>
public class rippleData
{
    //嵌套涟漪时的父子
    public bool parent = false;
    public bool[] childCreated;

    public RIPPLE_TYPE rippleType;

    //涟漪中心, 屏幕空间，[(0, 0), (Screen.width, Screen.height)]
    public Vector2 center;

    //涟漪中心，纹理空间[(0, 0), (1, 1)]
    public Vector2 centerUv;

    //扰动半径，在shader空间
    public float radius;

    //扰动强度
    public float strength;

    //运行时间
    public float runtime;

    //当前半径, 在shader空间
    public float currentRadius;

    //两次涟漪发射的时间，必须编辑器里面写死，不能想在shader那样计算了.
    public float rippleCycle;

    //涟漪生命周期
    public float lifespan;   
}
