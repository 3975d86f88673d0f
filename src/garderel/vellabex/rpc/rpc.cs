/*
 * Defines the wire messages for eight rpc calls and the table that gives them codes. Each call is
 * an outer class holding an Ask and a Result. Both serialize as a run of int32 tags, each followed
 * by its field's value, and end with tag 0. Read loops until it meets a tag that is zero or
 * negative, filling fields by tag and reading nested ProtoSrv, ProtoWishSlot and ProtoDrop values
 * through their own Read. Lists go out as a count followed by that many element bodies. RegRpc
 * gives every Ask and Result a code from 8000 to 8015 and registers it with Net.Protos.manager
 * when ProtoReg.Setup calls it.
 */
using System;
using System.Collections.Generic;
using garderel.vellabex;

namespace garderel.vellabex.rpc
{
	/// <summary>
	/// The outer class carries no fields: its Write emits only the terminator and its Read matches
	/// no tag, so the data travels in the nested Ask and Result, which are the types RegRpc
	/// registers.
	/// </summary>
	public class G2ASrvRegAccount : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private ProtoSrv _srv;

			public ProtoSrv srv
			{
				get { return _srv; }
				set { _srv = value; }
			}

			/// <summary>
			/// srv is optional on the wire. With srv set, the stream is tag 1, then the ProtoSrv
			/// body, then 0; with srv null, it is just 0, and Read then leaves srv null.
			/// </summary>
			public void Write(Util.IStream os)
			{
				if ( srv != null )
				{
					os.WriteInt32(1);
					srv.Write(os);
				}
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				// Ends on the 0 terminator that Write appends, or on any negative tag.
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							// An existing ProtoSrv is reused and read into; a new one is made only
							// when srv is still null.
							if ( srv == null )
							{
								srv = new ProtoSrv();
							}
							srv.Read(os);
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private bool _success;

			public bool success
			{
				get { return _success; }
				set { _success = value; }
			}

			/// <summary>
			/// success is written under tag 1 whether true or false, so the reader always receives
			/// an explicit value.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteBoolean(success);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							success = os.ReadBoolean();
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	public class G2AGiveName : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private string _accountId;

			private string _name;

			public string accountId
			{
				get { return _accountId; }
				set { _accountId = value; }
			}

			public string name
			{
				get { return _name; }
				set { _name = value; }
			}

			/// <summary>
			/// Uses tags 1 and 3 but not 2. Read switches on the same numbers, so renumbering a
			/// field means changing both methods together.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteString(accountId);
				os.WriteInt32(3);
				os.WriteString(name);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							accountId = os.ReadString();
							break;
						case 3:
							name = os.ReadString();
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private bool _success;

			public bool success
			{
				get { return _success; }
				set { _success = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteBoolean(success);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							success = os.ReadBoolean();
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	public class G2AFindPlayer : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private string _name;

			public string name
			{
				get { return _name; }
				set { _name = value; }
			}

			/// <summary>
			/// The name travels under tag 2 here, not 1, and Read expects that same tag.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(2);
				os.WriteString(name);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 2:
							name = os.ReadString();
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private bool _success;

			private long _playerId;

			public bool success
			{
				get { return _success; }
				set { _success = value; }
			}

			public long playerId
			{
				get { return _playerId; }
				set { _playerId = value; }
			}

			/// <summary>
			/// Writes two fields in fixed order, tag 1 with a boolean and tag 2 with a 64-bit id,
			/// then 0. Read would accept them in any order, since it dispatches on each tag.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteBoolean(success);
				os.WriteInt32(2);
				os.WriteInt64(playerId);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							success = os.ReadBoolean();
							break;
						case 2:
							playerId = os.ReadInt64();
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	public class G2GFindPlayer : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private long _askerId;

			public long askerId
			{
				get { return _askerId; }
				set { _askerId = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteInt64(askerId);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							askerId = os.ReadInt64();
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private bool _success;

			private string _name;

			private string _icon;

			public bool success
			{
				get { return _success; }
				set { _success = value; }
			}

			public string name
			{
				get { return _name; }
				set { _name = value; }
			}

			public string icon
			{
				get { return _icon; }
				set { _icon = value; }
			}

			/// <summary>
			/// Writes three tagged fields, 1 to 3, always in that order, followed by the 0
			/// terminator.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteBoolean(success);
				os.WriteInt32(2);
				os.WriteString(name);
				os.WriteInt32(3);
				os.WriteString(icon);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							success = os.ReadBoolean();
							break;
						case 2:
							name = os.ReadString();
							break;
						case 3:
							icon = os.ReadString();
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	public class G2GFriendAccept : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private long _askerId;

			private string _fromName;

			private string _fromIcon;

			public long askerId
			{
				get { return _askerId; }
				set { _askerId = value; }
			}

			public string fromName
			{
				get { return _fromName; }
				set { _fromName = value; }
			}

			public string fromIcon
			{
				get { return _fromIcon; }
				set { _fromIcon = value; }
			}

			/// <summary>
			/// Writes the 64-bit askerId under tag 1 and the two strings under tags 2 and 3; Read
			/// fills each field from its own tag.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteInt64(askerId);
				os.WriteInt32(2);
				os.WriteString(fromName);
				os.WriteInt32(3);
				os.WriteString(fromIcon);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							askerId = os.ReadInt64();
							break;
						case 2:
							fromName = os.ReadString();
							break;
						case 3:
							fromIcon = os.ReadString();
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private bool _success;

			public bool success
			{
				get { return _success; }
				set { _success = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteBoolean(success);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							success = os.ReadBoolean();
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	public class G2GFriendRemove : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private long _askerId;

			public long askerId
			{
				get { return _askerId; }
				set { _askerId = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteInt64(askerId);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							askerId = os.ReadInt64();
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private bool _success;

			public bool success
			{
				get { return _success; }
				set { _success = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteBoolean(success);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							success = os.ReadBoolean();
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	public class G2GFriendVisit : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private long _askerId;

			public long askerId
			{
				get { return _askerId; }
				set { _askerId = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteInt64(askerId);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							askerId = os.ReadInt64();
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private int _ret;

			/// <summary>
			/// Has only a getter and starts as an empty list, so callers fill it in place and it is
			/// never null.
			/// </summary>
			private List<ProtoWishSlot> _slots = new List<ProtoWishSlot>();

			public int ret
			{
				get { return _ret; }
				set { _ret = value; }
			}

			public List<ProtoWishSlot> slots
			{
				get { return _slots; }
			}

			/// <summary>
			/// slots goes out as tag 2, then the element count, then each ProtoWishSlot body in
			/// list order. With two slots, the stream is 1, ret, 2, 2, slot0, slot1, 0.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteInt32(ret);
				os.WriteInt32(2);
				os.WriteInt32(slots.Count);
				for ( int i = 0; i < slots.Count; i++ )
				{
					slots[i].Write(os);
				}
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							ret = os.ReadInt32();
							break;
						case 2:
							// The count sets how many ProtoWishSlot bodies are read; a count of 0
							// or below reads none. Entries are appended to whatever slots already
							// holds.
							int v = os.ReadInt32();
							for ( int i = 0; i < v; i++ )
							{
								ProtoWishSlot tmp = new ProtoWishSlot();
								tmp.Read(os);
								slots.Add(tmp);
							}
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	public class G2GFriendSteal : Util.ISerializable
	{
		public class Ask : Util.ISerializable
		{
			private long _askerId;

			private int _slot;

			public long askerId
			{
				get { return _askerId; }
				set { _askerId = value; }
			}

			public int slot
			{
				get { return _slot; }
				set { _slot = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteInt64(askerId);
				os.WriteInt32(2);
				os.WriteInt32(slot);
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							askerId = os.ReadInt64();
							break;
						case 2:
							slot = os.ReadInt32();
							break;
					}
				}
			}
		}

		public class Result : Util.ISerializable
		{
			private int _ret;

			/// <summary>
			/// Like slots in G2GFriendVisit, this list is exposed through a getter only and starts
			/// empty.
			/// </summary>
			private List<ProtoDrop> _drops = new List<ProtoDrop>();

			public int ret
			{
				get { return _ret; }
				set { _ret = value; }
			}

			public List<ProtoDrop> drops
			{
				get { return _drops; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1);
				os.WriteInt32(ret);
				os.WriteInt32(2);
				os.WriteInt32(drops.Count);
				for ( int i = 0; i < drops.Count; i++ )
				{
					drops[i].Write(os);
				}
				os.WriteInt32(0);
			}

			public void Read(Util.IStream os)
			{
				int tag;
				while ( ( tag = os.ReadInt32()) > 0 )
				{
					switch ( tag )
					{
						case 1:
							ret = os.ReadInt32();
							break;
						case 2:
							// Uses the same count-then-bodies layout as G2GFriendVisit, with
							// ProtoDrop elements appended to drops.
							int v = os.ReadInt32();
							for ( int i = 0; i < v; i++ )
							{
								ProtoDrop tmp = new ProtoDrop();
								tmp.Read(os);
								drops.Add(tmp);
							}
							break;
					}
				}
			}
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(0);
		}

		public void Read(Util.IStream os)
		{
			int tag;
			while ( ( tag = os.ReadInt32()) > 0 )
			{
				switch ( tag )
				{
				}
			}
		}
	}
}

namespace garderel.vellabex.rpc
{
	/// <summary>
	/// Gives each rpc two codes: the Ask on an even number from 8000 and its Result on the next odd
	/// number.
	/// </summary>
	public class RegRpc
	{
		public const int G2ASrvRegAccountAsk = 8000;
		public const int G2AGiveNameAsk = 8002;
		public const int G2AFindPlayerAsk = 8004;
		public const int G2GFindPlayerAsk = 8006;
		public const int G2GFriendAcceptAsk = 8008;
		public const int G2GFriendRemoveAsk = 8010;
		public const int G2GFriendVisitAsk = 8012;
		public const int G2GFriendStealAsk = 8014;

		/// <summary>
		/// Each Result constant is its Ask constant plus one; for example, G2GFriendStealAsk is
		/// 8014 and G2GFriendStealResult is 8015.
		/// </summary>
		public const int G2ASrvRegAccountResult = 8001;
		public const int G2AGiveNameResult = 8003;
		public const int G2AFindPlayerResult = 8005;
		public const int G2GFindPlayerResult = 8007;
		public const int G2GFriendAcceptResult = 8009;
		public const int G2GFriendRemoveResult = 8011;
		public const int G2GFriendVisitResult = 8013;
		public const int G2GFriendStealResult = 8015;

		/// <summary>
		/// Registers the sixteen nested Ask and Result types; ProtoReg.Setup calls this after the
		/// message codes.
		/// </summary>
		public static void Register()
		{
			try
			{
				// The codes are written as literals that match the constants above, so changing a
				// constant needs the same change here.
				Net.Protos.manager.Register(8000, typeof(rpc.G2ASrvRegAccount.Ask));
				Net.Protos.manager.Register(8002, typeof(rpc.G2AGiveName.Ask));
				Net.Protos.manager.Register(8004, typeof(rpc.G2AFindPlayer.Ask));
				Net.Protos.manager.Register(8006, typeof(rpc.G2GFindPlayer.Ask));
				Net.Protos.manager.Register(8008, typeof(rpc.G2GFriendAccept.Ask));
				Net.Protos.manager.Register(8010, typeof(rpc.G2GFriendRemove.Ask));
				Net.Protos.manager.Register(8012, typeof(rpc.G2GFriendVisit.Ask));
				Net.Protos.manager.Register(8014, typeof(rpc.G2GFriendSteal.Ask));
				Net.Protos.manager.Register(8001, typeof(rpc.G2ASrvRegAccount.Result));
				Net.Protos.manager.Register(8003, typeof(rpc.G2AGiveName.Result));
				Net.Protos.manager.Register(8005, typeof(rpc.G2AFindPlayer.Result));
				Net.Protos.manager.Register(8007, typeof(rpc.G2GFindPlayer.Result));
				Net.Protos.manager.Register(8009, typeof(rpc.G2GFriendAccept.Result));
				Net.Protos.manager.Register(8011, typeof(rpc.G2GFriendRemove.Result));
				Net.Protos.manager.Register(8013, typeof(rpc.G2GFriendVisit.Result));
				Net.Protos.manager.Register(8015, typeof(rpc.G2GFriendSteal.Result));
			}
			catch ( Exception ex )
			{
				// The failure is logged and swallowed, and the registrations after the failing
				// call are skipped.
				Util.Logger.Instance.Error(ex.Message, ex);
			}
		}
	}
}
