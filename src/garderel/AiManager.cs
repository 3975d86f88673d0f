/*
 * Loads behaviour trees from a zip of XML files and hands them out by name, one tree per entry,
 * keyed by the entry name without its ".xml" suffix. LoadBinaryZipFile inflates each entry, parses
 * it and passes its Root element to LoadNode, which builds _Node objects recursively and attaches
 * each one to its parent.
 */
using garderel.cfg;
using Util;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System;
using System.Collections.Generic;
using garderel.tab;

namespace garderel
{
	public class AIManager : CSingleton<AIManager> {
       
		/// <summary>
		/// One tree node: its element name, its Type, Cond, Action and Param attributes, and its
		/// children in document order.
		/// </summary>
		public class _Node
		{
			public string name;
			public string type;
			public string cond;
            /// <summary>
            /// True when the Cond attribute began with "!"; cond then holds the text without that
            /// mark.
            /// </summary>
            public bool condReverse;
			public string action;
			public List<KeyValuePair<string, string>> sparam;

			public List<_Node> children = new List<_Node>();
		}

        private Dictionary<string, _Node> m_ai = new Dictionary<string, _Node>();
        /// <summary>
        /// Every node without a Param attribute shares this one list, so it must never be modified.
        /// </summary>
        private static List<KeyValuePair<string, string>> empty = new List<KeyValuePair<string, string>>();

		public void LoadBinaryZipFile(byte[] bytes, ICfgSerializer tos)
		{
			if (bytes == null) {
				return;
			}
				
			var ms = new MemoryStream (bytes);
			using (var stream = new ZipInputStream (ms)) {
				ZipEntry entry = null;
				// Each entry is inflated into the shared buffer Zip.dangers_4M, and size gives the
				// inflated length; the text must be decoded before the next entry overwrites the
				// buffer.
				while ((entry = stream.GetNextEntry ()) != null) {
					var size = Zip.InflateNotSafe (stream);
					try {
						var parser = new XMLParser();
						var root = parser.Parse(System.Text.Encoding.UTF8.GetString (Zip.dangers_4M, 0, size));
						var tabName = entry.Name.Substring (0, entry.Name.Length - ".xml".Length);
						m_ai.Add (tabName, LoadNode (null, root.SelectSingleNode ("Root")));
					} catch (Exception e) {
						Logger.Instance.Error ("table error : " + entry.Name + " And Detail : " + e.Message);
					}
				}
			}
		}

		public _Node Find(string ai)
		{
			// Throws KeyNotFoundException for a name that was not loaded.
			return m_ai [ai];
		}

		private _Node LoadNode(_Node parent, XMLNode no)
        {
			var node = new _Node();
			node.name = no.Name;
			node.type = no.GetAttribute("Type");
			node.cond = no.GetAttribute("Cond");
            if(node.cond != null && node.cond.StartsWith("!")){
                node.cond = node.cond.Substring(1);
                node.condReverse = true;
            }else{
                node.condReverse = false;
            }
			node.action = no.GetAttribute("Action");
            node.sparam = empty;
			var param = no.GetAttribute("Param");
			if (!string.IsNullOrEmpty(param))
			{
				node.sparam = new List<KeyValuePair<string, string>>();
				// "a=1,b=2" becomes [(a,1),(b,2)] in written order; duplicate keys are kept.
				var ps = param.Split(new char[] { ',' });
				for (int i = 0; i < ps.Length; i++)
				{
					string sparam = ps[i];
					string[] sps = sparam.Split(new char[] { '=' });
					node.sparam.Add(new KeyValuePair<string,string>(sps[0],sps[1]));
				}
			}
			// The node joins its parent before its own children are loaded; the Root node has no
			// parent and is returned instead.
			if (parent != null)
			{
				parent.children.Add(node);
			}
			for (int i = 0; i < no.count; i++)
			{
				LoadNode(node, no.GetChild(i));
			}
			return node;
		}
	}
}
