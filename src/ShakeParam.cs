/*
 * Holds the settings for one shake: its direction type, delay, distance, intensity and duration.
 */
using UnityEngine;

public class ShakeParam {
	//抖动类型
	public enum ShakeType
	{
		None,
		Vertical,//垂直方向
		Horizontal,//水平方向
		Random,//随机方向
	}
	public ShakeType shakeType;
	public float delay;
	public float distance;
	public float intensity;
	public float duration;
}
