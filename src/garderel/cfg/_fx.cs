/*
 * Effect to show: resource name, lifetime in milliseconds and a fullscreen flag.
 */
namespace garderel.cfg{
	public struct _fx {
		public string res;
		public int lifeMs;
		public bool fullscreen;
	}
}
