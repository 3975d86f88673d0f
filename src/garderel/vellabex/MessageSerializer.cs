/*
 * Defines message bodies for skins, tasks and activities, plus a table of integer message ids.
 * Each body is written to and read from an IStream as tagged fields. Write emits an int32 tag and
 * then the value for each field, and ends with a zero tag. Read loops over tags until it meets one
 * of zero or less, so it matches fields by tag number rather than by their position. Lists go out
 * as a count followed by each element. Nested bodies such as ProtoTaskInfo and ActivityNotify.Page
 * run their own Write and Read in the middle of the parent's stream, and the PID constants share
 * names with several of these classes.
 */
using System.Collections.Generic;
using Util;

//通用应答
namespace garderel.vellabex
{

/// <summary>
/// Carries a single result code under tag 1; with ret = 5, Write emits the int32 sequence 1, 5, 0.
/// </summary>
public class RaxStepResponse : ISerializable
{
	private int _ret;
	public int ret {
		get { return _ret; }
		set { _ret = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.ret);
		// The zero tag closes the body, and it is what ends the loop in Read on the other side.
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		// The assignment inside the condition reads one tag per pass; the value for that tag is
		// then read by the matching case before the next tag.
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.ret = os.ReadInt32(); break;
			}
		}
	}
};

/// <summary>
/// Pairs an object id with a skin id under tags 1 and 2; objId = 7 and skinId = 3 write 1, 7, 2, 3,
/// 0, and reading that sequence restores both before the trailing 0 stops the loop.
/// </summary>
public class SkinUseRequest : ISerializable
{
	private int _objId;
	private int _skinId;
	public int objId {
		get { return _objId; }
		set { _objId = value; }
	}
	public int skinId {
		get { return _skinId; }
		set { _skinId = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.objId);
		// field2 类,Number
		os.WriteInt32(2); 
		os.WriteInt32(this.skinId);
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		// Fields are matched by tag, so a stream with tag 2 before tag 1 still fills both; if a
		// tag appears twice, the later value is kept.
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.objId = os.ReadInt32(); break;
				case 2: this.skinId = os.ReadInt32(); break;
			}
		}
	}
};

/// <summary>
/// Same one-field layout as RaxStepResponse: the result code under tag 1, then the closing 0.
/// </summary>
public class SkinUseResponse : ISerializable
{
	private int _ret;
	public int ret {
		get { return _ret; }
		set { _ret = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.ret);
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.ret = os.ReadInt32(); break;
			}
		}
	}
};

/// <summary>
/// Sends an action plus two skin lists, each followed by an int under the next tag number. The
/// lists are created with the object and exposed only through getters, so callers fill them in
/// place rather than replacing them.
/// </summary>
public class SkinOthNotify : ISerializable
{
	private NotifyAction _act;
	private List<ProtoSkin> _avatarFramework = new List<ProtoSkin>();
	private int _avatarFrameworkUsing;
	private List<ProtoSkin> _chatFramework = new List<ProtoSkin>();
	private int _chatFrameworkUsing;
	public NotifyAction act {
		get { return _act; }
		set { _act = value; }
	}
	public List<ProtoSkin> avatarFramework {
		get { return _avatarFramework; }
	}
	public int avatarFrameworkUsing {
		get { return _avatarFrameworkUsing; }
		set { _avatarFrameworkUsing = value; }
	}
	public List<ProtoSkin> chatFramework {
		get { return _chatFramework; }
	}
	public int chatFrameworkUsing {
		get { return _chatFrameworkUsing; }
		set { _chatFrameworkUsing = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		// The enum goes out as its int value and comes back through a cast in Read, so the stream
		// depends on the numeric values of NotifyAction, not on their names.
		os.WriteInt32((int)this.act);
		// field2 类,Array
		os.WriteInt32(2); 
		// Array layout is the tag, then the element count, then each ProtoSkin written in full by
		// its own Write; two skins give 2, 2, skin, skin.
		os.WriteInt32(this.avatarFramework.Count);
		for (int i = 0; i < this.avatarFramework.Count; i++)
		{
			this.avatarFramework[i].Write(os);
		}
		// field3 类,Number
		os.WriteInt32(3); 
		os.WriteInt32(this.avatarFrameworkUsing);
		// field4 类,Array
		os.WriteInt32(4); 
		os.WriteInt32(this.chatFramework.Count);
		for (int i = 0; i < this.chatFramework.Count; i++)
		{
			this.chatFramework[i].Write(os);
		}
		// field5 类,Number
		os.WriteInt32(5); 
		os.WriteInt32(this.chatFrameworkUsing);
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.act = (NotifyAction)os.ReadInt32(); break;
				case 2: 
				{
					// Array
					int size = os.ReadInt32();
					// The count just read sets how many ProtoSkin bodies follow; each is read in
					// turn from the same stream before this loop reads its next tag.
					for (int i = 0; i < size; i += 1)
					{
						var item = new ProtoSkin();
						item.Read(os);
						// Items are appended to whatever the list already holds, so Read on a
						// reused instance adds to earlier entries rather than replacing them.
						this.avatarFramework.Add(item);
					}
					break;
				}
				case 3: this.avatarFrameworkUsing = os.ReadInt32(); break;
				case 4: 
				{
					// Array
					int size = os.ReadInt32();
					for (int i = 0; i < size; i += 1)
					{
						var item = new ProtoSkin();
						item.Read(os);
						this.chatFramework.Add(item);
					}
					break;
				}
				case 5: this.chatFrameworkUsing = os.ReadInt32(); break;
			}
		}
	}
};

}

//任务
namespace garderel.vellabex
{

/// <summary>
/// Holds a list of plain ints under tag 1 and a list of ProtoTask bodies under tag 2; both lists
/// start empty, so a fresh instance writes 1, 0, 2, 0, 0.
/// </summary>
public class ProtoTaskInfo : ISerializable
{
	private List<int> _done = new List<int>();
	private List<ProtoTask> _norm = new List<ProtoTask>();
	public List<int> done {
		get { return _done; }
	}
	public List<ProtoTask> norm {
		get { return _norm; }
	}
	public void Write(IStream os)
	{
		// field1 类,Array
		os.WriteInt32(1); 
		os.WriteInt32(this.done.Count);
		for (int i = 0; i < this.done.Count; i++)
		{
			// Int entries are written inline with no per-element tag, so done = [4, 9] becomes 1,
			// 2, 4, 9.
			os.WriteInt32(this.done[i]);
		}
		// field2 类,Array
		os.WriteInt32(2); 
		os.WriteInt32(this.norm.Count);
		for (int i = 0; i < this.norm.Count; i++)
		{
			this.norm[i].Write(os);
		}
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: 
				{
					// Array
					int size = os.ReadInt32();
					for (int i = 0; i < size; i += 1)
					{
						// Mirrors the write: exactly size ints follow the count, each appended to
						// done.
						this.done.Add(os.ReadInt32());
					}
					break;
				}
				case 2: 
				{
					// Array
					int size = os.ReadInt32();
					for (int i = 0; i < size; i += 1)
					{
						var item = new ProtoTask();
						item.Read(os);
						this.norm.Add(item);
					}
					break;
				}
			}
		}
	}
};

/// <summary>
/// Wraps an action and an optional ProtoTaskInfo; the nested body is the only field here that can
/// be absent from the stream.
/// </summary>
public class TaskNotify : ISerializable
{
	private NotifyAction _act;
	private ProtoTaskInfo _info;
	public NotifyAction act {
		get { return _act; }
		set { _act = value; }
	}
	public ProtoTaskInfo info {
		get { return _info; }
		set { _info = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32((int)this.act);
		// field2 类,Class
		if (this.info != null)
		{
			// Tag 2 is written only when info is set, so a null info leaves just tag 1, the action
			// and the closing 0. The nested body writes its own closing 0, which ends its Read and
			// hands control back to this loop.
			os.WriteInt32(2);
			this.info.Write(os);
		}
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.act = (NotifyAction)os.ReadInt32(); break;
				case 2: 
				{
					// A missing info is created when tag 2 is first seen; an existing one is read
					// into, so its lists gain the new items instead of being replaced.
					if (this.info == null) this.info = new ProtoTaskInfo();
					this.info.Read(os);
					break;
				}
			}
		}
	}
};

/// <summary>
/// Sends one task id under tag 1, followed by the closing 0.
/// </summary>
public class TaskSubmitRequest : ISerializable
{
	private int _id;
	public int id {
		get { return _id; }
		set { _id = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.id);
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.id = os.ReadInt32(); break;
			}
		}
	}
};

/// <summary>
/// Pairs a result code with a list of ProtoDrop bodies. The list uses tag 3, not 2, and Read
/// matches tag 3, so both methods must keep that number together.
/// </summary>
public class TaskSubmitResponse : ISerializable
{
	private int _ret;
	private List<ProtoDrop> _dps = new List<ProtoDrop>();
	public int ret {
		get { return _ret; }
		set { _ret = value; }
	}
	public List<ProtoDrop> dps {
		get { return _dps; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.ret);
		// field3 类,Array
		os.WriteInt32(3); 
		// Count, then each ProtoDrop; with no drops this writes 3, 0, and Read adds nothing to
		// dps.
		os.WriteInt32(this.dps.Count);
		for (int i = 0; i < this.dps.Count; i++)
		{
			this.dps[i].Write(os);
		}
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.ret = os.ReadInt32(); break;
				case 3: 
				{
					// Array
					int size = os.ReadInt32();
					for (int i = 0; i < size; i += 1)
					{
						var item = new ProtoDrop();
						item.Read(os);
						this.dps.Add(item);
					}
					break;
				}
			}
		}
	}
};

/// <summary>
/// Carries an action, a list of Page bodies and an int under tag 3. Each Page can hold a
/// ProtoTaskInfo, so the stream can nest three levels deep: notify, page, task info.
/// </summary>
public class ActivityNotify : ISerializable
{
	/// <summary>
	/// Uses tags 1, 2, 3, 5, 7 and 8; Read has no case for 4 or 6.
	/// </summary>
	public class Page : ISerializable
	{
		private NotifyAction _act;
		private int _type;
		private int _day;
		/// <summary>
		/// Filled in place from tag 5; like every list here, it starts empty and is never replaced.
		/// </summary>
		private List<int> _powerAwardsGotten = new List<int>();
		private long _endAtTime;
		private ProtoTaskInfo _info;
		public NotifyAction act {
			get { return _act; }
			set { _act = value; }
		}
		public int type {
			get { return _type; }
			set { _type = value; }
		}
		public int day {
			get { return _day; }
			set { _day = value; }
		}
		public List<int> powerAwardsGotten {
			get { return _powerAwardsGotten; }
		}
		public long endAtTime {
			get { return _endAtTime; }
			set { _endAtTime = value; }
		}
		public ProtoTaskInfo info {
			get { return _info; }
			set { _info = value; }
		}
		public void Write(IStream os)
		{
			// field1 类,Number
			os.WriteInt32(1); 
			os.WriteInt32((int)this.act);
			// field2 类,Number
			os.WriteInt32(2); 
			os.WriteInt32(this.type);
			// field3 类,Number
			os.WriteInt32(3); 
			os.WriteInt32(this.day);
			// field5 类,Array
			os.WriteInt32(5); 
			os.WriteInt32(this.powerAwardsGotten.Count);
			for (int i = 0; i < this.powerAwardsGotten.Count; i++)
			{
				os.WriteInt32(this.powerAwardsGotten[i]);
			}
			// field7 类,Number
			os.WriteInt32(7); 
			// The only 64-bit field in this file; Read must use ReadInt64 for tag 7 so the next
			// tag is read from the right position.
			os.WriteInt64(this.endAtTime);
			// field8 类,Class
			if (this.info != null)
			{
				// As in TaskNotify, tag 8 appears only when info is non-null, and the nested
				// ProtoTaskInfo ends with its own 0 before this Page's closing 0.
				os.WriteInt32(8);
				this.info.Write(os);
			}
			os.WriteInt32(0);
		}
		public void Read(IStream os)
		{
			int tag;
			while ((tag = os.ReadInt32()) > 0)
			{
				switch (tag)
				{
					case 1: this.act = (NotifyAction)os.ReadInt32(); break;
					case 2: this.type = os.ReadInt32(); break;
					case 3: this.day = os.ReadInt32(); break;
					case 5: 
					{
						// Array
						int size = os.ReadInt32();
						for (int i = 0; i < size; i += 1)
						{
							this.powerAwardsGotten.Add(os.ReadInt32());
						}
						break;
					}
					case 7: this.endAtTime = os.ReadInt64(); break;
					case 8: 
					{
						// Creates info on first sight of tag 8 and otherwise reads into the
						// existing object, appending to its lists.
						if (this.info == null) this.info = new ProtoTaskInfo();
						this.info.Read(os);
						break;
					}
				}
			}
		}
	};
	private NotifyAction _act;
	/// <summary>
	/// Holds the pages in stream order; Read appends each decoded Page here.
	/// </summary>
	private List<Page> _pages = new List<Page>();
	private int _divChosen;
	public NotifyAction act {
		get { return _act; }
		set { _act = value; }
	}
	public List<Page> pages {
		get { return _pages; }
	}
	public int divChosen {
		get { return _divChosen; }
		set { _divChosen = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32((int)this.act);
		// field2 类,Array
		os.WriteInt32(2); 
		// Each Page is written whole, including its closing 0. One page without info therefore
		// writes its tags 1, 2, 3, 5 and 7 and its 0 before this body moves on to tag 3.
		os.WriteInt32(this.pages.Count);
		for (int i = 0; i < this.pages.Count; i++)
		{
			this.pages[i].Write(os);
		}
		// field3 类,Number
		os.WriteInt32(3); 
		os.WriteInt32(this.divChosen);
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.act = (NotifyAction)os.ReadInt32(); break;
				case 2: 
				{
					// Array
					int size = os.ReadInt32();
					for (int i = 0; i < size; i += 1)
					{
						// A new Page per entry; its Read stops at the Page's own zero tag, after
						// which this loop reads the next page or the next outer tag.
						var item = new Page();
						item.Read(os);
						this.pages.Add(item);
					}
					break;
				}
				case 3: this.divChosen = os.ReadInt32(); break;
			}
		}
	}
};

/// <summary>
/// Sends an id and a flag under tags 1 and 2; the flag goes through WriteBoolean and ReadBoolean,
/// so IStream sets how much space it takes in the stream.
/// </summary>
public class ActivityFinishRequest : ISerializable
{
	private int _id;
	private bool _adSupport;
	public int id {
		get { return _id; }
		set { _id = value; }
	}
	public bool adSupport {
		get { return _adSupport; }
		set { _adSupport = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.id);
		// field2 类,Number
		os.WriteInt32(2); 
		// Read must use ReadBoolean for tag 2 to match this call; reading it as int32 would shift
		// every following tag.
		os.WriteBoolean(this.adSupport);
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.id = os.ReadInt32(); break;
				case 2: this.adSupport = os.ReadBoolean(); break;
			}
		}
	}
};

/// <summary>
/// Same shape as TaskSubmitResponse, but the drop list uses tag 2 here; each class's Write and Read
/// agree on their own numbers.
/// </summary>
public class ActivityFinishResponse : ISerializable
{
	private int _ret;
	private List<ProtoDrop> _dps = new List<ProtoDrop>();
	public int ret {
		get { return _ret; }
		set { _ret = value; }
	}
	public List<ProtoDrop> dps {
		get { return _dps; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.ret);
		// field2 类,Array
		os.WriteInt32(2); 
		os.WriteInt32(this.dps.Count);
		for (int i = 0; i < this.dps.Count; i++)
		{
			this.dps[i].Write(os);
		}
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.ret = os.ReadInt32(); break;
				case 2: 
				{
					// Array
					int size = os.ReadInt32();
					for (int i = 0; i < size; i += 1)
					{
						var item = new ProtoDrop();
						item.Read(os);
						this.dps.Add(item);
					}
					break;
				}
			}
		}
	}
};

/// <summary>
/// Sends an id and a power value as two int32 fields under tags 1 and 2, ending with 0.
/// </summary>
public class ActivityPowerAwardRequest : ISerializable
{
	private int _id;
	private int _power;
	public int id {
		get { return _id; }
		set { _id = value; }
	}
	public int power {
		get { return _power; }
		set { _power = value; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.id);
		// field2 类,Number
		os.WriteInt32(2); 
		os.WriteInt32(this.power);
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.id = os.ReadInt32(); break;
				case 2: this.power = os.ReadInt32(); break;
			}
		}
	}
};

/// <summary>
/// A result code under tag 1 and a ProtoDrop list under tag 2, laid out like
/// ActivityFinishResponse.
/// </summary>
public class ActivityPowerAwardResponse : ISerializable
{
	private int _ret;
	private List<ProtoDrop> _dps = new List<ProtoDrop>();
	public int ret {
		get { return _ret; }
		set { _ret = value; }
	}
	public List<ProtoDrop> dps {
		get { return _dps; }
	}
	public void Write(IStream os)
	{
		// field1 类,Number
		os.WriteInt32(1); 
		os.WriteInt32(this.ret);
		// field2 类,Array
		os.WriteInt32(2); 
		os.WriteInt32(this.dps.Count);
		for (int i = 0; i < this.dps.Count; i++)
		{
			this.dps[i].Write(os);
		}
		os.WriteInt32(0);
	}
	public void Read(IStream os)
	{
		int tag;
		while ((tag = os.ReadInt32()) > 0)
		{
			switch (tag)
			{
				case 1: this.ret = os.ReadInt32(); break;
				case 2: 
				{
					// Array
					int size = os.ReadInt32();
					for (int i = 0; i < size; i += 1)
					{
						var item = new ProtoDrop();
						item.Read(os);
						this.dps.Add(item);
					}
					break;
				}
			}
		}
	}
};

}

//协议ID
namespace garderel.vellabex
{

/// <summary>
/// Maps message names to integer ids; no two constants share a value. Names such as SkinUseRequest,
/// TaskNotify and ActivityNotify match classes in this file, so a body and its id can be paired by
/// name. A request and its response usually take consecutive values, as 2136 and 2137 do.
/// </summary>
public class PID
{

	public const int SrvRegReport				= 21;
	public const int SrvRegNotify				= 22;
	public const int SrvUploadReport			= 23;
	public const int G2DPvpJoinReport			= 24;
	public const int G2DPvpQuitReport			= 25;
	public const int D2BPvpReport				= 26;
	public const int B2DPvpNotify				= 27;
	public const int GDnsPvpCodeNotify			= 29;
	public const int GDnsRoomInfoNotify			= 30;
	public const int GDnsPvpNotify				= 31;
	public const int GDnsPvpResultNotify		= 32;
	public const int GDnsReplyRaceResultNotify	= 33;
	public const int G2URankReport				= 52;
	public const int U2GRankNotify				= 53;
	public const int G2UOnlineReport			= 55;
	public const int U2GOnlineNotify			= 56;
	public const int G2GFriendApply				= 57;
	public const int G2GFriendTalk				= 58;
	public const int G2GTeamInvite				= 59;
	public const int LinkInfoNotify				= 1051;
	public const int TriggerRequest				= 1052;
	public const int TriggerResponse			= 1053;
	public const int RpcTimeoutNotify			= 1054;
	public const int GSrvPvpRequest				= 131;
	public const int GSrvPvpResponse			= 132;
	public const int GSrvPvpInfoNotify			= 133;
	public const int GSrvPvpRecordNotify		= 134;
	public const int GSrvPassportBuyRequest		= 135;
	public const int GSrvPassportBuyResponse	= 136;
	public const int GSrvPassportAwardRequest	= 137;
	public const int GSrvPassportAwardResponse	= 138;
	public const int GSrvPvpInviteRequest		= 139;
	public const int GSrvPvpInviteResponse		= 140;
	public const int GSrvPvpInviteNotify		= 141;
	public const int GMapRaxPlaceReport			= 101;
	public const int GMapRaxDestroyReport		= 102;
	public const int GMapQuesReplyReport		= 103;
	public const int GMapSkillCastReport		= 104;
	public const int GMapCardFixReport			= 105;
	public const int GMapOpenEventReport		= 106;
	public const int GMapCloseEventReport		= 107;
	public const int GMapCardRefreshReport		= 108;
	public const int GMapHeroBuyReport			= 109;
	public const int GMapHeroSkillCastReport	= 110;
	public const int GMapPvpSurrenderReport		= 111;
	public const int GMapPvpConnectReport		= 112;
	public const int GMapPvpLoadNotify			= 113;
	public const int GMapGameStartNotify		= 114;
	public const int GMapLoadProgressReport		= 115;
	public const int GMapChatReport				= 116;
	public const int GMapChatNotify				= 117;
	public const int GReplyRaceSyncNotify		= 150;
	public const int GReplyRaceStopNotify		= 151;
	public const int GReplyRaceRoundBeginNotify	= 152;
	public const int GReplyRaceRoundOverNotify	= 153;
	public const int GReplyRaceOpReport			= 155;
	public const int GReplyRaceOpNotify			= 156;
	public const int AccountLoginRequest		= 201;
	public const int AccountLoginResponse		= 202;
	public const int LoginRequest				= 205;
	public const int LoginResponse				= 206;
	public const int PlayerCreateRequest		= 207;
	public const int PlayerCreateResponse		= 208;
	public const int TimeNotify					= 209;
	public const int PlayerNotify				= 212;
	public const int ArchiveNotify				= 213;
	public const int ArchiveRequest				= 214;
	public const int ArchiveResponse			= 215;
	public const int GuideNotify				= 216;
	public const int GuideFinishRequest			= 217;
	public const int GuideFinishResponse		= 218;
	public const int VersionCheckRequest		= 220;
	public const int VersionCheckResponse		= 221;
	public const int PlayerGrowUpNotify			= 222;
	public const int PlayerGrowUpRequest		= 223;
	public const int PlayerGrowUpResponse		= 224;
	public const int KnowWordE2CRequest			= 301;
	public const int KnowWordE2CResponse		= 302;
	public const int KnowWordC2ERequest			= 303;
	public const int KnowWordC2EResponse		= 304;
	public const int KnowWordE2CSimilarRequest	= 305;
	public const int KnowWordE2CSimilarResponse	= 306;
	public const int KnowNotify					= 307;
	public const int KnowSwitchRequest			= 308;
	public const int KnowSwitchResponse			= 309;
	public const int KnowClassFinishRequest		= 310;
	public const int KnowClassFinishResponse	= 311;
	public const int KnowBookAwardRequest		= 312;
	public const int KnowBookAwardResponse		= 313;
	public const int KnowStudyNotify			= 314;
	public const int KnowStudyFinishRequest		= 315;
	public const int KnowStudyFinishResponse	= 316;
	public const int PveFinishRequest			= 320;
	public const int PveFinishResponse			= 321;
	public const int LuckyDrawRequest			= 407;
	public const int LuckyDrawRespone			= 408;
	public const int LuckyDrawNotify			= 409;
	public const int SoldierNotify				= 501;
	public const int SoldierForNotify			= 502;
	/// <summary>
	/// RaxStepRequest and RaxStepResponse sit with the skin ids, but their values, 517 and 518,
	/// come after SkinOthNotify's 516.
	/// </summary>
	public const int RaxStepRequest				= 517;
	public const int RaxStepResponse			= 518;
	/// <summary>
	/// SkinUseRequest, SkinUseResponse and SkinOthNotify take 512, 513 and 516, the ids for the
	/// skin bodies defined above.
	/// </summary>
	public const int SkinUseRequest				= 512;
	public const int SkinUseResponse			= 513;
	public const int SkinOthNotify				= 516;
	public const int ItemNotify					= 601;
	public const int ItemRmvNotify				= 602;
	public const int ItemSellRequest			= 603;
	public const int ItemSellResponse			= 604;
	public const int ItemUseRequest				= 605;
	public const int ItemUseResponse			= 606;
	public const int ItemMergeRequest			= 607;
	public const int ItemMergeResponse			= 608;
	public const int ChatSendRequest			= 801;
	public const int ChatSendResponse			= 802;
	public const int ChatWorldNotify			= 803;
	public const int ChatPrivateNotify			= 804;
	public const int ChatPrivateMsgRequest		= 805;
	public const int ChatPrivateMsgResponse		= 806;
	public const int ChatAudioRecvRequest		= 808;
	public const int ChatAudioRecvResponse		= 809;
	public const int CheatRequest				= 813;
	public const int CheatResponse				= 814;
	public const int MailNotify					= 851;
	public const int MailRemoveNotify			= 852;
	public const int MailOpenRequest			= 855;
	public const int MailOpenResponse			= 856;
	public const int MailDeleteRequest			= 857;
	public const int MailDeleteResponse			= 858;
	public const int MailGetAttachmentRequest	= 859;
	public const int MailGetAttachmentResponse	= 860;
	public const int FriendNotify				= 901;
	public const int FriendOnlineNotify			= 902;
	public const int BlackNotify				= 903;
	public const int FriendRemoveNotify			= 904;
	public const int FriendAdviceRequest		= 905;
	public const int FriendAdviceResponse		= 906;
	public const int FriendOperateRequest		= 907;
	public const int FriendOperateResponse		= 908;
	public const int ShopNotify					= 2001;
	public const int ShopBuyRequest				= 2002;
	public const int ShopBuyResponse			= 2003;
	public const int AchieveNotify				= 2101;
	public const int AchieveFinishRequest		= 2102;
	public const int AchieveFinishResponse		= 2103;
	/// <summary>
	/// TaskNotify, TaskSubmitRequest and TaskSubmitResponse take 2121 to 2123, the ids for the task
	/// bodies above.
	/// </summary>
	public const int TaskNotify					= 2121;
	public const int TaskSubmitRequest			= 2122;
	public const int TaskSubmitResponse			= 2123;
	/// <summary>
	/// ActivityNotify and its finish pair take 2131 to 2133; the power award pair comes next at
	/// 2136 and 2137.
	/// </summary>
	public const int ActivityNotify				= 2131;
	public const int ActivityFinishRequest		= 2132;
	public const int ActivityFinishResponse		= 2133;
	public const int ActivityPowerAwardRequest	= 2136;
	public const int ActivityPowerAwardResponse	= 2137;
	/// <summary>
	/// Ids from 1201 upward appear after the 2000 range; the order of declarations has no effect on
	/// the values.
	/// </summary>
	public const int RankGlobalRequest			= 1201;
	public const int RankGlobalResponse			= 1202;
	public const int RankFriendRequest			= 1203;
	public const int RankFriendResponse			= 1204;
	public const int GetPlayerInfoRequest		= 1205;
	public const int GetPlayerInfoResponse		= 1206;
	public const int SignRequest				= 1251;
	public const int SignResponse				= 1252;
	public const int SignAwardGetRequest		= 1253;
	public const int SignAwardGetResponse		= 1254;
	public const int SignNotify					= 1255;
	/// <summary>
	/// HangUp ids run 2401, then 2404 to 2408; 2402 and 2403 are not assigned in this table.
	/// </summary>
	public const int HangUpNotify				= 2401;
	public const int HangUpFinishRequest		= 2404;
	public const int HangUpFinishResponse		= 2405;
	public const int HangUpEventNotify			= 2406;
	public const int HangUpEventFinishRequest	= 2407;
	public const int HangUpEventFinishResponse	= 2408;
}

}
