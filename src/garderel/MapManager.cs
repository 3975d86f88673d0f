/*
 * Loads map layouts, navigation meshes and movement splines from one zip and looks them up by
 * name. LoadBinaryZipFile dispatches each entry by extension: .map text goes through Serializer
 * into a Map, .nav bytes are read into a NavMesh and initialised, and a .spline entry replaces the
 * single Paths object. The nested types write and read themselves field by field through IStream,
 * so each Write and Read pair must keep the same order. Convert packs a position into one int and
 * back.
 */
using System;
using garderel.cfg;
using System.Collections.Generic;
using Util;
using garderel.tab;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Text;
using physic;
using Nav;
using config;
using DeJson;

namespace garderel
{
	public class MapManager : Singleton<MapManager>, ICfgBinaryRead {
		private const int S 								= 256;
		/// <summary>
		/// The step Convert(int) multiplies each unpacked 16-bit half by.
		/// </summary>
		private static readonly FEFixed	IS 					= FEFixed.New(1, S);
		public static readonly int  	SCALER				= 10;
		public readonly static FEFixed  GRID 					= new FEFixed(1, SCALER);

		public class Tran {
			public int id;
			public FEVector2D pos;
			public FEFixed h;
			public FEVector2D dir;

			/// <summary>
			/// Field order is id, pos.x, pos.y, h, dir.x, dir.y, and Read must follow it exactly.
			/// </summary>
			public static void Write(Tran tran, IStream os)
			{
				os.WriteInt32(tran.id);
				os.WriteFixed(tran.pos.x);
				os.WriteFixed(tran.pos.y);
				os.WriteFixed(tran.h);
				os.WriteFixed(tran.dir.x);
				os.WriteFixed(tran.dir.y);
			}

			public static Tran Read(IStream os)
			{
				var tran = new Tran();
				tran.id = os.ReadInt32();
				tran.pos.x = os.ReadFixed();
				tran.pos.y = os.ReadFixed();
				tran.h = os.ReadFixed();
				tran.dir.x = os.ReadFixed();
				tran.dir.y = os.ReadFixed();
				return tran;
			}

			public static void WriteArray(Tran[] coords, IStream os)
			{
				// A count prefix precedes the elements so ReadArray knows how many to read; every
				// Tran array uses this layout.
				os.WriteInt32(coords.Length);
				for (int i = 0; i < coords.Length; ++i)
				{
					Write(coords[i], os);
				}
			}

			public static Tran[] ReadArray(IStream os)
			{
				int count = os.ReadInt32();
				var ls = new Tran[count];
				for (int i = 0; i < ls.Length; ++i)
				{
					ls[i] = Read(os);
				}
				return ls;
			}
		}

		public class Gate {
			public Tran enter;
			public Tran exit;
		}

		public class Rax : ISerializable {
			public Tran tower;
			public Gate gate;
			public Tran[] rax;

			/// <summary>
			/// Layout: tower, gate enter, gate exit, then the counted rax array; gate must be
			/// non-null when writing.
			/// </summary>
			public void Write(IStream os)
			{
				Tran.Write(tower, os);
				Tran.Write(gate.enter, os);
				Tran.Write(gate.exit, os);
				Tran.WriteArray(rax, os);
			}

			public void Read(IStream os)
			{
				tower = Tran.Read(os);
                // Keeps an existing Gate and only makes one when absent, so Read can refill a
                // reused object.
                if (gate == null) gate = new Gate();
                gate.enter = Tran.Read(os);
                gate.exit = Tran.Read(os);
                rax = Tran.ReadArray(os);
			}
		}
		/// <summary>
		/// zone id = 路由地图id,将地图区域划成很多不同的区域，zone id 代表不同的区域
		/// </summary>
		public class Zone {
			public int id;
			public Rect area;
		}
		public class Map : ISerializable {
			public FEVector2D size;
			public Zone[] zones;
			public Tran[] trans; //四个方向的出生点。左（BL）右下（BR）右上（TR）左上（TL）
			public Rax[] raxes; //左右各自的兵营

			public void Write(IStream os)
			{
				// Stream layout is size, trans, then a counted list of raxes; zones are not part
				// of it.
				os.WriteFixed(size.x);
				os.WriteFixed(size.y);
				Tran.WriteArray(trans, os);
				os.WriteInt32(raxes.Length);
				for (int i = 0; i < raxes.Length; ++i)
				{
					raxes[i].Write(os);
				}
			}
			public void Read(IStream os)
			{
				size.x = os.ReadFixed();
				size.y = os.ReadFixed();
				trans = Tran.ReadArray(os);
				int count = os.ReadInt32();
				var ls = new Rax[count];
				for (int i = 0; i < ls.Length; ++i)
				{
					var rax = new Rax();
					rax.Read(os);
					ls[i] = rax;
				}
				raxes = ls;
			}
		}

		public class Paths : ISerializable
		{
			public string name;
			public List<FECacheSpline> splines;

			public void Write(IStream os)
			{
				os.WriteString(name);
				os.WriteInt32(splines.Count);
				for (int i = 0; i < splines.Count; ++i)
				{
					splines[i].Write(os);
				}
			}
			public void Read(IStream os)
			{
				name = os.ReadString();
				splines = new List<FECacheSpline>();
				int count = os.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					var p = new FECacheSpline();
					p.Read(os);
					splines.Add(p);
				}
			}
		}

		private Dictionary<string, Map> m_maps = new Dictionary<string, Map>();
		private Dictionary<string, NavMesh> m_navs = new Dictionary<string, NavMesh>();
		private Paths m_paths;

		/// <summary>
		/// The name is ignored: every caller gets the Paths from the last .spline entry loaded, or
		/// null if none was.
		/// </summary>
		public Paths FindSpline(string name){
			return m_paths;
		}

		public void LoadBinaryZipFile(byte[] bytes, ICfgSerializer cser)
		{
			if (bytes == null) {
				return;
			}
			var ms = new MemoryStream (bytes);
			using (var stream = new ZipInputStream (ms)) {
				ZipEntry entry = null;
				while ((entry = stream.GetNextEntry ()) != null) {
					// Each entry is inflated into the shared buffer Zip.dangers_4M and must be
					// consumed before the next entry overwrites it; size is the inflated length.
					var size = Zip.InflateNotSafe (stream);
					if (entry.Name.EndsWith (".map")) {
						var tabName = entry.Name.Substring (0, entry.Name.Length - ".map".Length);

						Map map = Serializer.Read<Map> (Encoding.UTF8.GetString (Zip.dangers_4M, 0, size));
						// Dictionary.Add throws on a name already loaded, and nothing here catches
						// it, so a duplicate stops the whole load.
						m_maps.Add (tabName, map);
					} else if (entry.Name.EndsWith (".nav")) {
						var tabName = entry.Name.Substring (0, entry.Name.Length - ".nav".Length);

						// A read-only view of the first size bytes of the shared buffer, so the
						// bytes are read in place without a copy.
						RawStream rs = new RawStream (new MemoryStream (Zip.dangers_4M, 0, size, false));
						NavMesh navMesh = new NavMesh ();
						navMesh.Read (rs);
						// Init runs after Read and before the mesh is stored, so GetNav only
						// returns initialised meshes.
						navMesh.Init ();
						m_navs.Add (tabName, navMesh);
					} else if (entry.Name.EndsWith (".spline")) {
						RawStream rs = new RawStream (new MemoryStream (Zip.dangers_4M, 0, size, false));
						m_paths = new Paths();
						m_paths.Read (rs);
					}
				}
			}
		}

        /// <summary>
        /// Packs x into the high 16 bits and y into the low 16, each as round(v * 256) cast to
        /// short. Values must lie within about ±128. Convert(int) undoes this by casting each half
        /// to short. Example: (1, 0.5) gives (256 &lt;&lt; 16) | 128.
        /// </summary>
        public static int Convert(FEVector2D pos)
        {
			// Masking y with 0xFFFF keeps its sign bits out of the high half that holds x.
			return ((short)FEFixed.Round((pos.x * S))<<16) | ((short)FEFixed.Round((pos.y * S)) & 0xFFFF);
		}
        public static FEVector2D Convert(int coord)
		{
			// Casting each half to short restores its sign: y = -0.5 packs as 0xFF80, which reads
			// back as -128, and -128 times IS gives -0.5; likewise (256 << 16) | 128 returns (1,
			// 0.5).
			return new FEVector2D( (FEFixed)(int)(short)(coord >> 16) * IS, (FEFixed)(int)(short)(coord & 0xFFFF) * IS);
		}

		public Map GetMap(string name)
		{
            Map map = null;
            // A missing name gives null rather than an exception.
            Inst().m_maps.TryGetValue(name, out map);
			return map;
		}

		public NavMesh GetNav(string name)
		{
			NavMesh nav = null;
			Inst().m_navs.TryGetValue(name, out nav);
			return nav;
		}
    }
}
