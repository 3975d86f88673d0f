using UnityEngine;

/// <summary>
/// struct for key-value
/// </summary>
public struct TDGAKV
{
	/// <summary>
	/// Initializes a new instance of the <see cref="TDGAKV"/> struct.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	public TDGAKV(string key, long value)
	{
		this.key = key;
		this.value = value;
	}

	/// <summary>
	/// Value is a long, so only integer amounts can be attached.
	/// </summary>
	public string key;
	public long value;
}
