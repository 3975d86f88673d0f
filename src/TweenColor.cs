/*
 * Tweens a renderer's material colour as a UITweener, blending linearly from one colour to another
 * by the step factor.
 */
using UnityEngine;

public class TweenColor : UITweener
{
	public Renderer render;
	public Color from;
	public Color to;
	
	void Awake()
	{
		if (!render)
		{
			render = GetComponentInChildren<Renderer>();
		}
	}

	void SetTweenTarget(string nodeName)
	{
		if (!string.IsNullOrEmpty(nodeName))
		{
			Transform tweenTgt = transform.Find(nodeName);
			if (tweenTgt)
			{
				render = tweenTgt.GetComponent<Renderer>();
			}
		}
	}

	static public TweenColor Begin (GameObject go, float duration, Color from, Color to, Renderer render) {
		// Reuses an existing TweenColor on the object and overwrites its settings before playing
		// forward.
		TweenColor comp = go.GetComponent<TweenColor>();
		if(comp == null) {
			comp = go.AddComponent<TweenColor>();
		}

		comp.render = render;
		comp.duration = duration;
		comp.from = from;
		comp.to = to;
		comp.Play(true);
		return comp;
	}

	protected override void OnStep (float factor, float orign)
	{
		if (render && render.material)
		{
			// At factor 0.25 the colour is three quarters from and one quarter to.
			render.material.color = from * (1 - factor) + to * factor;
		}
	}
}
