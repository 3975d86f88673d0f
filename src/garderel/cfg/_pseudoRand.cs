/*
 * Weighted pick whose weights dx*n+dy grow with a counter n. The counter climbs while index 0
 * keeps being picked and resets to zero otherwise.
 */
using System.Linq;
using Util;
namespace garderel.cfg{
	public class _pseudoRand {
		public static int PseudoRand(FastRandom rand,_pseudoRand[] dpRands,ref int n) {
			// Copied into N because C# does not let a lambda capture a ref parameter. Example:
			// with n=2, dx=1 and dy=5, the weight is 7.
			int N = n;
			var id = rand.Select(dpRands,
				it=>it.dx*N+it.dy);
			n=(id==0)?(n+1):0;
			return id;
		}
		public int type;
		public int id;
		public int count;
		public int dx;
		public int dy; //这四个用来定义非随机区域
	}
}
