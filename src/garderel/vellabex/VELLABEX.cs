/*
 * Defines message classes that each turn their fields into a tagged stream of values through
 * Util.IStream and rebuild them from it. Write emits each field as an int32 tag and then its
 * value, and ends with a 0 tag. Read keeps reading tags until it meets a tag of zero or below, and
 * a switch picks the right reader for each tag. Lists go out as a count followed by the elements.
 * Element classes such as Event, Item and Recent write their own 0 terminator, so the parent's
 * Read loop picks up its own tags right after each element's Read returns.
 */
namespace garderel.vellabex
{
	/// <summary>
	/// Carries a start time, a seed and a list of Event entries in one message; nested Event
	/// records are written inline under tag 3.
	/// </summary>
	public class HangUpEventNotify: Util.ISerializable
	{
		/// <summary>
		/// Nested record with its own tag space, which restarts at 1, and its own 0 terminator, so
		/// it can be embedded in a list.
		/// </summary>
		public class Event: Util.ISerializable
		{
			private int _id = 0;
			public int id
			{
				get{ return _id; }
				set{ _id = value; }
			}

			/// <summary>
			/// This field is 64-bit, so tag 2 must be written with WriteInt64 and read with
			/// ReadInt64; mixing the widths would shift every later value in the stream.
			/// </summary>
			private long _endTime = 0;
			public long endTime
			{
				get{ return _endTime; }
				set{ _endTime = value; }
			}

			/// <summary>
			/// With id 3 and endTime 9 this emits int32 1, int32 3, int32 2, int64 9 and then int32
			/// 0.
			/// </summary>
			public void Write(Util.IStream os)
			{
				os.WriteInt32(1); 
				os.WriteInt32(_id); 
				os.WriteInt32(2); 
				os.WriteInt64(_endTime); 
				// The terminator ends this record's Read loop, so the parent resumes reading its
				// own tags right after it.
				os.WriteInt32(0); 
			}

			/// <summary>
			/// Fields whose tag never appears keep whatever value they had before, which is 0 for a
			/// new instance; Read works in any tag order because the switch dispatches on each tag.
			/// </summary>
			public void Read(Util.IStream os)
			{
				for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
				{
					switch(tag)
					{
						case 1: _id = os.ReadInt32(); break; 
						case 2: _endTime = os.ReadInt64(); break; 
					}
				}
			}

		}
		/// <summary>
		/// Written as int64 under tag 1; the two scalar fields below use the same tag-then-value
		/// pattern.
		/// </summary>
		private long _startTime = 0;
		public long startTime
		{
			get{ return _startTime; }
			set{ _startTime = value; }
		}

		private int _randSeed = 0;
		public int randSeed
		{
			get{ return _randSeed; }
			set{ _randSeed = value; }
		}

		/// <summary>
		/// Only a getter is exposed, so callers fill the list in place instead of replacing it.
		/// </summary>
		private System.Collections.Generic.List<Event> _entries = new System.Collections.Generic.List<Event>();
		public System.Collections.Generic.List<Event> entries
		{
			get{ return _entries; }
		}

		/// <summary>
		/// For startTime 5, randSeed 7 and one Event (3, 9) the stream is 1, 5L, 2, 7, 3, 1, then
		/// the Event's 1, 3, 2, 9L, 0, and finally the outer 0.
		/// </summary>
		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt64(_startTime); 
			os.WriteInt32(2); 
			os.WriteInt32(_randSeed); 
			os.WriteInt32(3); 
			// Reading depends on this count prefix: after tag 3 the reader takes exactly this many
			// Event records.
			os.WriteInt32(_entries.Count); 
			for(int i = 0; i < _entries.Count; i++) _entries[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _startTime = os.ReadInt64(); break; 
					case 2: _randSeed = os.ReadInt32(); break; 
					// Each new Event is appended to the existing list, so reading into a reused
					// instance keeps earlier entries; a count of zero or below reads no elements.
					case 3: for(int len = os.ReadInt32(); len > 0; len--) { Event v = new Event(); v.Read(os); _entries.Add(v); } break; 
				}
			}
		}

	}
	/// <summary>
	/// Single-field request; its stream is tag 1, the int32 id, then 0.
	/// </summary>
	public class HangUpEventFinishRequest: Util.ISerializable
	{
		private int _id = 0;
		public int id
		{
			get{ return _id; }
			set{ _id = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_id); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _id = os.ReadInt32(); break; 
				}
			}
		}

	}
	/// <summary>
	/// Result holder whose only field is the int32 ret under tag 1.
	/// </summary>
	public class HangUpEventFinishResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Pairs a NotifyAction with a list of Item records, each holding an mId and a count.
	/// </summary>
	public class ItemNotify: Util.ISerializable
	{
		public class Item: Util.ISerializable
		{
			private int _mId = 0;
			public int mId
			{
				get{ return _mId; }
				set{ _mId = value; }
			}

			private int _count = 0;
			public int count
			{
				get{ return _count; }
				set{ _count = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1); 
				os.WriteInt32(_mId); 
				os.WriteInt32(2); 
				os.WriteInt32(_count); 
				os.WriteInt32(0); 
			}

			public void Read(Util.IStream os)
			{
				for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
				{
					switch(tag)
					{
						case 1: _mId = os.ReadInt32(); break; 
						case 2: _count = os.ReadInt32(); break; 
					}
				}
			}

		}

		/// <summary>
		/// Has no initializer, so it holds the enum value 0 until it is set or read.
		/// </summary>
		private NotifyAction _act;
		public NotifyAction act
		{
			get{ return _act; }
			set{ _act = value; }
		}

		private System.Collections.Generic.List<Item> _items = new System.Collections.Generic.List<Item>();
		public System.Collections.Generic.List<Item> items
		{
			get{ return _items; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			// The enum goes out as its underlying int.
			os.WriteInt32((int)_act); 
			os.WriteInt32(2); 
			os.WriteInt32(_items.Count); 
			for(int i = 0; i < _items.Count; i++) _items[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					// Casting an int to an enum does not check it, so a number with no named
					// member is kept as the raw value.
					case 1: _act = (NotifyAction)os.ReadInt32(); break; 
					// Each Item reads up to and including its own 0 terminator before the next one
					// starts; the items are appended to the current list.
					case 2: for(int len = os.ReadInt32(); len > 0; len--) { Item v = new Item(); v.Read(os); _items.Add(v); } break; 
				}
			}
		}

	}

	/// <summary>
	/// Carries a list of plain int32 ids; unlike the record lists, elements are written bare,
	/// without per-element tags or terminators.
	/// </summary>
	public class ItemRmvNotify: Util.ISerializable
	{
		private System.Collections.Generic.List<int> _mIds = new System.Collections.Generic.List<int>();
		public System.Collections.Generic.List<int> mIds
		{
			get{ return _mIds; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_mIds.Count); 
			// For ids 4 and 8 this emits 1, 2, 4, 8, 0.
			for(int i = 0; i < _mIds.Count; i++) os.WriteInt32(_mIds[i]);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					// Reads exactly the counted number of int32 values and appends them, so a
					// count of zero or below adds none.
					case 1: for(int len = os.ReadInt32(); len > 0; len--) _mIds.Add(os.ReadInt32()); break; 
				}
			}
		}
	}

	/// <summary>
	/// Two int fields under tags 1 and 2, written in that order.
	/// </summary>
	public class ItemSellRequest: Util.ISerializable
	{
		private int _mId = 0;
		public int mId
		{
			get{ return _mId; }
			set{ _mId = value; }
		}

		private int _count = 0;
		public int count
		{
			get{ return _count; }
			set{ _count = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_mId); 
			os.WriteInt32(2); 
			os.WriteInt32(_count); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _mId = os.ReadInt32(); break; 
					case 2: _count = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// A result code plus a list of ProtoDrop records; each ProtoDrop is written through its own
	/// Write.
	/// </summary>
	public class ItemSellResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private System.Collections.Generic.List<ProtoDrop> _dps = new System.Collections.Generic.List<ProtoDrop>();
		public System.Collections.Generic.List<ProtoDrop> dps
		{
			get{ return _dps; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteInt32(_dps.Count); 
			// Each ProtoDrop serializes itself into the same stream directly after the count.
			for(int i = 0; i < _dps.Count; i++) _dps[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					// A fresh ProtoDrop is created for each element and reads from the current
					// stream position.
					case 2: for(int len = os.ReadInt32(); len > 0; len--) { ProtoDrop v = new ProtoDrop(); v.Read(os); _dps.Add(v); } break; 
				}
			}
		}
	}

	/// <summary>
	/// Request with a single mId under tag 1.
	/// </summary>
	public class ItemUseRequest: Util.ISerializable
	{
		private int _mId = 0;
		public int mId
		{
			get{ return _mId; }
			set{ _mId = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_mId); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _mId = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Same layout as ItemSellResponse: ret under tag 1 and a counted ProtoDrop list under tag 2.
	/// </summary>
	public class ItemUseResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private System.Collections.Generic.List<ProtoDrop> _dps = new System.Collections.Generic.List<ProtoDrop>();
		public System.Collections.Generic.List<ProtoDrop> dps
		{
			get{ return _dps; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteInt32(_dps.Count); 
			for(int i = 0; i < _dps.Count; i++) _dps[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					case 2: for(int len = os.ReadInt32(); len > 0; len--) { ProtoDrop v = new ProtoDrop(); v.Read(os); _dps.Add(v); } break; 
				}
			}
		}
	}

	/// <summary>
	/// Request with a single mId under tag 1.
	/// </summary>
	public class ItemMergeRequest: Util.ISerializable
	{
		private int _mId = 0;
		public int mId
		{
			get{ return _mId; }
			set{ _mId = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_mId); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _mId = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Same ret-plus-ProtoDrop layout as the other item responses.
	/// </summary>
	public class ItemMergeResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private System.Collections.Generic.List<ProtoDrop> _dps = new System.Collections.Generic.List<ProtoDrop>();
		public System.Collections.Generic.List<ProtoDrop> dps
		{
			get{ return _dps; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteInt32(_dps.Count); 
			for(int i = 0; i < _dps.Count; i++) _dps[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					case 2: for(int len = os.ReadInt32(); len > 0; len--) { ProtoDrop v = new ProtoDrop(); v.Read(os); _dps.Add(v); } break; 
				}
			}
		}
	}

	/// <summary>
	/// Sends a query string together with a QueryType value.
	/// </summary>
	public class KnowWordE2CRequest: Util.ISerializable
	{
		/// <summary>
		/// Each value is a distinct bit, so kinds can be combined; Translation | ExampleSimple is
		/// 0x1 | 0x8 = 9, and that 9 is sent and cast back with both bits set.
		/// </summary>
		public enum QueryType
		{
			None = 0x0,
			Translation = 0x1,
			Synonymy = 0x2,
			Presuffix = 0x4,
			ExampleSimple = 0x8,
			ExampleComplex = 0x10,
		}

		/// <summary>
		/// Has no initializer, so it is null until set or read.
		/// </summary>
		private string _query;
		public string query
		{
			get{ return _query; }
			set{ _query = value; }
		}

		private QueryType _type = QueryType.None;
		public QueryType type
		{
			get{ return _type; }
			set{ _type = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteString(_query); 
			os.WriteInt32(2); 
			// A combined flag value is sent as a single int32.
			os.WriteInt32((int)_type); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _query = os.ReadString(); break; 
					case 2: _type = (QueryType)os.ReadInt32(); break; 
				}
			}
		}

	}

	/// <summary>
	/// Holds a result code, three strings, a byte array and a bool flag under tags 1 to 6.
	/// </summary>
	public class KnowWordE2CResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private string _translation;
		public string translation
		{
			get{ return _translation; }
			set{ _translation = value; }
		}

		private string _synonymy;
		public string synonymy
		{
			get{ return _synonymy; }
			set{ _synonymy = value; }
		}

		private string _presuffix;
		public string presuffix
		{
			get{ return _presuffix; }
			set{ _presuffix = value; }
		}

		/// <summary>
		/// Raw bytes under tag 5, sent through WriteBytes and read back through ReadBytes.
		/// </summary>
		private byte[] _example = null;
		public byte[] example
		{
			get{ return _example; }
			set{ _example = value; }
		}

		/// <summary>
		/// A separate bool under tag 6 that travels alongside the example bytes.
		/// </summary>
		private bool _example_zip = false;
		public bool example_zip
		{
			get{ return _example_zip; }
			set{ _example_zip = value; }
		}

		/// <summary>
		/// Writes all six fields every time, in tag order, and then the 0 terminator.
		/// </summary>
		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteString(_translation); 
			os.WriteInt32(3); 
			os.WriteString(_synonymy); 
			os.WriteInt32(4); 
			os.WriteString(_presuffix); 
			os.WriteInt32(5); 
			os.WriteBytes(_example); 
			os.WriteInt32(6); 
			os.WriteBoolean(_example_zip); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					case 2: _translation = os.ReadString(); break; 
					case 3: _synonymy = os.ReadString(); break; 
					case 4: _presuffix = os.ReadString(); break; 
					case 5: _example = os.ReadBytes(); break; 
					// Tag 6 pairs WriteBoolean with ReadBoolean.
					case 6: _example_zip = os.ReadBoolean(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Request with one query string under tag 1.
	/// </summary>
	public class KnowWordC2ERequest: Util.ISerializable
	{
		private string _query;
		public string query
		{
			get{ return _query; }
			set{ _query = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteString(_query); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _query = os.ReadString(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Result code plus a counted list of strings under tag 2.
	/// </summary>
	public class KnowWordC2EResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private System.Collections.Generic.List<string> _result = new System.Collections.Generic.List<string>();
		public System.Collections.Generic.List<string> result
		{
			get{ return _result; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteInt32(_result.Count); 
			// Strings are written one after another after the count, with no tags between them.
			for(int i = 0; i < _result.Count; i++) os.WriteString(_result[i]);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					// Appends the counted number of strings to the existing list.
					case 2: for(int len = os.ReadInt32(); len > 0; len--) _result.Add(os.ReadString()); break; 
				}
			}
		}
	}

	/// <summary>
	/// Same single-string layout as KnowWordC2ERequest.
	/// </summary>
	public class KnowWordE2CSimilarRequest: Util.ISerializable
	{
		private string _query;
		public string query
		{
			get{ return _query; }
			set{ _query = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteString(_query); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _query = os.ReadString(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Same ret-plus-string-list layout as KnowWordC2EResponse.
	/// </summary>
	public class KnowWordE2CSimilarResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private System.Collections.Generic.List<string> _result = new System.Collections.Generic.List<string>();
		public System.Collections.Generic.List<string> result
		{
			get{ return _result; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteInt32(_result.Count); 
			for(int i = 0; i < _result.Count; i++) os.WriteString(_result[i]);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					case 2: for(int len = os.ReadInt32(); len > 0; len--) _result.Add(os.ReadString()); break; 
				}
			}
		}
	}

	/// <summary>
	/// Pairs a NotifyAction with a list of Recent records.
	/// </summary>
	public class KnowNotify: Util.ISerializable
	{
		/// <summary>
		/// Nested record of three ints under tags 1 to 3, ended by its own 0.
		/// </summary>
		public class Recent: Util.ISerializable
		{
			private int _lsag = 0;
			public int lsag
			{
				get{ return _lsag; }
				set{ _lsag = value; }
			}

			private int _cur = 0;
			public int cur
			{
				get{ return _cur; }
				set{ _cur = value; }
			}

			private int _max = 0;
			public int max
			{
				get{ return _max; }
				set{ _max = value; }
			}

			public void Write(Util.IStream os)
			{
				os.WriteInt32(1); 
				os.WriteInt32(_lsag); 
				os.WriteInt32(2); 
				os.WriteInt32(_cur); 
				os.WriteInt32(3); 
				os.WriteInt32(_max); 
				os.WriteInt32(0); 
			}

			public void Read(Util.IStream os)
			{
				for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
				{
					switch(tag)
					{
						case 1: _lsag = os.ReadInt32(); break; 
						case 2: _cur = os.ReadInt32(); break; 
						case 3: _max = os.ReadInt32(); break; 
					}
				}
			}

		}

		/// <summary>
		/// Like ItemNotify's action, it defaults to enum value 0 and is sent as an int.
		/// </summary>
		private NotifyAction _act;
		public NotifyAction act
		{
			get{ return _act; }
			set{ _act = value; }
		}

		private System.Collections.Generic.List<Recent> _recents = new System.Collections.Generic.List<Recent>();
		public System.Collections.Generic.List<Recent> recents
		{
			get{ return _recents; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32((int)_act); 
			os.WriteInt32(2); 
			os.WriteInt32(_recents.Count); 
			for(int i = 0; i < _recents.Count; i++) _recents[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _act = (NotifyAction)os.ReadInt32(); break; 
					// Each Recent consumes its own terminator before the loop reads the next one.
					case 2: for(int len = os.ReadInt32(); len > 0; len--) { Recent v = new Recent(); v.Read(os); _recents.Add(v); } break; 
				}
			}
		}

	}

	/// <summary>
	/// Request with one int field, lsag, under tag 1.
	/// </summary>
	public class KnowSwitchRequest: Util.ISerializable
	{
		private int _lsag = 0;
		public int lsag
		{
			get{ return _lsag; }
			set{ _lsag = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_lsag); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _lsag = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Result holder with only ret under tag 1.
	/// </summary>
	public class KnowSwitchResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Request carrying classIdx under tag 1.
	/// </summary>
	public class KnowClassFinishRequest: Util.ISerializable
	{
		private int _classIdx = 0;
		public int classIdx
		{
			get{ return _classIdx; }
			set{ _classIdx = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_classIdx); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _classIdx = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// ret plus a counted ProtoDrop list, laid out like the item responses.
	/// </summary>
	public class KnowClassFinishResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private System.Collections.Generic.List<ProtoDrop> _dps = new System.Collections.Generic.List<ProtoDrop>();
		public System.Collections.Generic.List<ProtoDrop> dps
		{
			get{ return _dps; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteInt32(_dps.Count); 
			for(int i = 0; i < _dps.Count; i++) _dps[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					case 2: for(int len = os.ReadInt32(); len > 0; len--) { ProtoDrop v = new ProtoDrop(); v.Read(os); _dps.Add(v); } break; 
				}
			}
		}
	}

	/// <summary>
	/// Has no fields.
	/// </summary>
	public class KnowBookAwardRequest: Util.ISerializable
	{
		public void Write(Util.IStream os)
		{
			// The whole encoding is a single int32 0, the terminator.
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			// The switch is empty, so the loop only runs until it reads a tag of zero or below.
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
				}
			}
		}
	}

	/// <summary>
	/// ret plus a counted ProtoDrop list under tag 2.
	/// </summary>
	public class KnowBookAwardResponse: Util.ISerializable
	{
		private int _ret = 0;
		public int ret
		{
			get{ return _ret; }
			set{ _ret = value; }
		}

		private System.Collections.Generic.List<ProtoDrop> _dps = new System.Collections.Generic.List<ProtoDrop>();
		public System.Collections.Generic.List<ProtoDrop> dps
		{
			get{ return _dps; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_ret); 
			os.WriteInt32(2); 
			os.WriteInt32(_dps.Count); 
			for(int i = 0; i < _dps.Count; i++) _dps[i].Write(os);
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _ret = os.ReadInt32(); break; 
					case 2: for(int len = os.ReadInt32(); len > 0; len--) { ProtoDrop v = new ProtoDrop(); v.Read(os); _dps.Add(v); } break; 
				}
			}
		}
	}

	/// <summary>
	/// Two int fields under tags 1 and 2.
	/// </summary>
	public class KnowStudyNotify: Util.ISerializable
	{
		private int _syntaxCount = 0;
		public int syntaxCount
		{
			get{ return _syntaxCount; }
			set{ _syntaxCount = value; }
		}

		private int _wrongCombo = 0;
		public int wrongCombo
		{
			get{ return _wrongCombo; }
			set{ _wrongCombo = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32(_syntaxCount); 
			os.WriteInt32(2); 
			os.WriteInt32(_wrongCombo); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					case 1: _syntaxCount = os.ReadInt32(); break; 
					case 2: _wrongCombo = os.ReadInt32(); break; 
				}
			}
		}
	}

	/// <summary>
	/// Holds a ProtoStudyType and two ints under tags 1 to 3.
	/// </summary>
	public class KnowStudyFinishRequest: Util.ISerializable
	{
		/// <summary>
		/// Has no initializer, so it defaults to enum value 0 and goes on the wire as an int.
		/// </summary>
		private ProtoStudyType _type;
		public ProtoStudyType type
		{
			get{ return _type; }
			set{ _type = value; }
		}

		private int _diff = 0;
		public int diff
		{
			get{ return _diff; }
			set{ _diff = value; }
		}

		private int _value = 0;
		public int value
		{
			get{ return _value; }
			set{ _value = value; }
		}

		public void Write(Util.IStream os)
		{
			os.WriteInt32(1); 
			os.WriteInt32((int)_type); 
			os.WriteInt32(2); 
			os.WriteInt32(_diff); 
			os.WriteInt32(3); 
			os.WriteInt32(_value); 
			os.WriteInt32(0); 
		}

		public void Read(Util.IStream os)
		{
			for(int tag = os.ReadInt32(); tag > 0; tag = os.ReadInt32())
			{
				switch(tag)
				{
					// The int is cast back without any check, so unknown numbers survive as raw
					// enum values.
					case 1: _type = (ProtoStudyType)os.ReadInt32(); break; 
					case 2: _diff = os.ReadInt32(); break; 
					case 3: _value = os.ReadInt32(); break; 
				}
			}
		}
	}
}
