/*
 * Snapshots a transform's world position, local scale and world rotation and writes them back
 * later. Both methods return the struct by value as a copy.
 */
using UnityEngine;

public struct TransBackUp
{
	public Vector3 position;
	public Vector3 scale;
	public Quaternion rotation;

	public TransBackUp Save(Transform target)
	{
		this.position = target.position;
		this.scale = target.localScale;
		this.rotation = target.rotation;
		return this;
	}
	
	public TransBackUp Restore(Transform target)
	{
		target.position = this.position;
		target.localScale = this.scale;
		target.rotation = this.rotation;
		return this;
	}
}
