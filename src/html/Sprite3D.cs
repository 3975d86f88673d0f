using UnityEngine;

namespace html {
	/// <summary>
	/// A sprite shown on an object in the scene, such as a building's level badge.
	/// </summary>
	public class Sprite3D : MonoBehaviour
	{
		public Sprite sprite;
	}
}
