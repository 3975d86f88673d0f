/*
 * Defines message types that travel as tagged binary records through Util.IStream: task chat and
 * task state, wish slots, control and link notices, in-match reports, and friend and blacklist
 * traffic. Every class implements Util.ISerializable. Its Write emits each field as an int32 tag
 * followed by the value, then a closing 0 tag. Its Read loops over tags until it reads one that is
 * zero or negative, and assigns the value whose case matches. Lists go out as a count followed by
 * that many elements, and nested records are handled by their own Write and Read, so a message's
 * bytes are its records laid end to end.
 */
namespace garderel.vellabex {

using System;
using System.Collections.Generic;

// 任务聊天
public class ProtoChatData : Util.ISerializable{
    /// <summary>
    /// Fields start at their C# defaults (0, null) and change only through the setters or through
    /// Read finding their tag.
    /// </summary>
    private int _msgtype             ; // 消息类型(0=初始状态,1=根据情报提交,2=语音提交)
    private string _text             ; // 文本消息                               
    private int _emotion             ; // 表情id: >0 可用
    private int _audio               ; // 语音播放时间
    private byte[] _audioBytes       ; // 语音数据

    public int msgtype {
        set {_msgtype = value;}
        get {return _msgtype;}
    }
    public string text {
        set {_text = value;}
        get {return _text;}
    }
    public int emotion {
        set {_emotion = value;}
        get {return _emotion;}
    }
    public int audio {
        set {_audio = value;}
        get {return _audio;}
    }
    public byte[] audioBytes {
        set {_audioBytes = value;}
        get {return _audioBytes;}
    }

    /// <summary>
    /// Emits tags 1 to 5 in order, each followed by a value whose width matches the field type,
    /// then the 0 terminator that ends Read's loop on the other side.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // msgtype
        os.WriteInt32(msgtype);
        os.WriteInt32(2); // text
        os.WriteString(text);
        os.WriteInt32(3); // emotion
        os.WriteInt32(emotion);
        os.WriteInt32(4); // audio
        os.WriteInt32(audio);
        os.WriteInt32(5); // audioBytes
        // The byte array is handed to the stream as it is; how its length is framed is left to the
        // IStream implementation.
        os.WriteBytes(audioBytes);
        os.WriteInt32(0);
    }

    /// <summary>
    /// Reads pairs until a tag of 0 or below. A field whose tag never appears keeps its current
    /// value, so on a fresh instance it stays 0 or null. If a tag repeats, the later value
    /// overwrites the earlier one.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        // A tag with no case reads nothing further, so every tag a writer emits needs a case here
        // that reads its value with the same width.
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // msgtype
                    msgtype = os.ReadInt32();
                    break;
                case 2: // text
                    text = os.ReadString();
                    break;
                case 3: // emotion
                    emotion = os.ReadInt32();
                    break;
                case 4: // audio
                    audio = os.ReadInt32();
                    break;
                case 5: // audioBytes
                    audioBytes = os.ReadBytes();
                    break;
            }
        }
    }
}

// 任务
public class ProtoTask : Util.ISerializable{
    private int _mId                 ; // 任务id
    private ProtoStatus _status      ; // 任务状态
    private int _clue                ; // 线索id

    public int mId {
        set {_mId = value;}
        get {return _mId;}
    }
    public ProtoStatus status {
        set {_status = value;}
        get {return _status;}
    }
    public int clue {
        set {_clue = value;}
        get {return _clue;}
    }

    /// <summary>
    /// Three int32 values under tags 1 to 3. The status enum is narrowed to its int value before
    /// writing.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // mId
        os.WriteInt32(mId);
        os.WriteInt32(2); // status
        os.WriteInt32((int)status);
        os.WriteInt32(3); // clue
        os.WriteInt32(clue);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // mId
                    mId = os.ReadInt32();
                    break;
                case 2: // status
                    // The cast performs no range check, so a number with no named ProtoStatus
                    // member is stored as that raw value.
                    status = (ProtoStatus)os.ReadInt32();
                    break;
                case 3: // clue
                    clue = os.ReadInt32();
                    break;
            }
        }
    }
}

// 心愿单
public class ProtoWishSlot : Util.ISerializable{
    private int _id                  ; // 槽位id
    private int _wishId              ; // 心愿id
    private long _endAt              ; // 倒计时
    private int _randSeed            ; // 任务队列随机数种子
    private int _robber              ; // 窃取无视随机概率

    public int id {
        set {_id = value;}
        get {return _id;}
    }
    public int wishId {
        set {_wishId = value;}
        get {return _wishId;}
    }
    public long endAt {
        set {_endAt = value;}
        get {return _endAt;}
    }
    public int randSeed {
        set {_randSeed = value;}
        get {return _randSeed;}
    }
    public int robber {
        set {_robber = value;}
        get {return _robber;}
    }

    /// <summary>
    /// The tags run 1, 2, 4, 5, 6 with no tag 3, and Read uses the same numbering, so any new field
    /// must avoid reusing 4 and above.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // id
        os.WriteInt32(id);
        os.WriteInt32(2); // wishId
        os.WriteInt32(wishId);
        os.WriteInt32(4); // endAt
        // endAt is the only 64-bit field in this record. The case for tag 4 in Read must call
        // ReadInt64 so that the tags after it stay aligned.
        os.WriteInt64(endAt);
        os.WriteInt32(5); // randSeed
        os.WriteInt32(randSeed);
        os.WriteInt32(6); // robber
        os.WriteInt32(robber);
        os.WriteInt32(0);
    }

    /// <summary>
    /// Tags may arrive in any order. For example, a stream of 1, 7, 6, 3, 0 sets id to 7 and robber
    /// to 3, leaves wishId, endAt and randSeed unchanged, and then stops.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // id
                    id = os.ReadInt32();
                    break;
                case 2: // wishId
                    wishId = os.ReadInt32();
                    break;
                case 4: // endAt
                    endAt = os.ReadInt64();
                    break;
                case 5: // randSeed
                    randSeed = os.ReadInt32();
                    break;
                case 6: // robber
                    robber = os.ReadInt32();
                    break;
            }
        }
    }
}

// ---------------------
//  控制交互
// ---------------------
// 触发控制
public class TriggerRequest : Util.ISerializable{

    /// <summary>
    /// Has no fields, so the whole encoding is a single 0 tag.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(0);
    }

    /// <summary>
    /// With the lone 0 tag the loop exits at once. A positive tag lands in default and is passed
    /// over without reading any value.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                default:
                    break;
            }
        }
    }
}

public class TriggerResponse : Util.ISerializable{

    /// <summary>
    /// Same empty encoding as TriggerRequest: one 0 tag and nothing else.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                default:
                    break;
            }
        }
    }
}
// 链路信息变更通知
public class LinkInfoNotify : Util.ISerializable{
    /// <summary>
    /// Members start at 1, so a state of 0 (the field default) means tag 2 was not present in what
    /// Read consumed.
    /// </summary>
    public enum State {
        LinkBroken                       = 1, // 链路中断
        Reconnect                        = 2, // 重连成功，防止瞬断造成的链路闪烁
        Replace                           = 3, // 其他设备挤占game会话
        Nosession                        = 4, // 会话不存在
    }
    private long _sessionId          ; // 会话ID
    private State _state             ; // 状态

    public long sessionId {
        set {_sessionId = value;}
        get {return _sessionId;}
    }
    public State state {
        set {_state = value;}
        get {return _state;}
    }

    /// <summary>
    /// sessionId is sent as int64 under tag 1 and the enum as int32 under tag 2. Read must use the
    /// same widths.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // sessionId
        os.WriteInt64(sessionId);
        os.WriteInt32(2); // state
        os.WriteInt32((int)state);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // sessionId
                    sessionId = os.ReadInt64();
                    break;
                case 2: // state
                    // The cast is unchecked, so a number outside 1 to 4 is kept as a raw State
                    // value that matches none of the named members.
                    state = (State)os.ReadInt32();
                    break;
            }
        }
    }
}

// proto_rpc超时通知
public class RpcTimeoutNotify : Util.ISerializable{

    /// <summary>
    /// Carries no data; its encoding is just the 0 terminator.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                default:
                    break;
            }
        }
    }
}
// ---------------------
//  局内交互
// ---------------------
// 战局加载进度
public class GMapLoadProgressReport : Util.ISerializable{
    private int _value               ; // 进度值

    public int value {
        // Inside this setter, value is the implicit setter parameter, not the property of the same
        // name, so the assignment stores the incoming number instead of calling the property
        // again.
        set {_value = value;}
        get {return _value;}
    }

    /// <summary>
    /// Here value is the property getter, since Write has no parameter of that name.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // value
        os.WriteInt32(value);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // value
                    // In Read, value refers to the property, so this goes through the setter into
                    // _value.
                    value = os.ReadInt32();
                    break;
                default:
                    break;
            }
        }
    }
}
// 战局开始通知
public class GMapGameStartNotify : Util.ISerializable{
    private int _randSeed            ; // 随机种子
    private int _dayOfWeek           ; // 本周数值配置

    public int randSeed {
        set {_randSeed = value;}
        get {return _randSeed;}
    }
    public int dayOfWeek {
        set {_dayOfWeek = value;}
        get {return _dayOfWeek;}
    }

    /// <summary>
    /// Two int32 fields under tags 1 and 2, followed by the terminator.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // randSeed
        os.WriteInt32(randSeed);
        os.WriteInt32(2); // dayOfWeek
        os.WriteInt32(dayOfWeek);
        os.WriteInt32(0);
    }

    /// <summary>
    /// A record that lacks tag 1 leaves randSeed at its previous value, which is 0 on a new
    /// instance.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // randSeed
                    randSeed = os.ReadInt32();
                    break;
                case 2: // dayOfWeek
                    dayOfWeek = os.ReadInt32();
                    break;
            }
        }
    }
}
// 队列造兵屋放置
public class GMapRaxPlaceReport : Util.ISerializable{
    private int _idx                 ; // 队列顺序
    private int _coord               ; // 放置的坐标

    public int idx {
        set {_idx = value;}
        get {return _idx;}
    }
    public int coord {
        set {_coord = value;}
        get {return _coord;}
    }

    /// <summary>
    /// idx and coord are both int32 under tags 1 and 2. Their order on the wire follows the tag
    /// numbers written here.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // idx
        os.WriteInt32(idx);
        os.WriteInt32(2); // coord
        os.WriteInt32(coord);
        os.WriteInt32(0);
    }

    /// <summary>
    /// No default branch, but that behaves like the classes that have one, since an unmatched tag
    /// reads nothing either way.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // idx
                    idx = os.ReadInt32();
                    break;
                case 2: // coord
                    coord = os.ReadInt32();
                    break;
            }
        }
    }
}
// 造兵屋摧毁通知
public class GMapRaxDestroyReport : Util.ISerializable{
    private int _coord               ; // 放置的坐标

    public int coord {
        set {_coord = value;}
        get {return _coord;}
    }

    /// <summary>
    /// Only coord is sent; it shares tag 1 and the int32 width with GMapRaxPlaceReport.coord.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // coord
        os.WriteInt32(coord);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // coord
                    coord = os.ReadInt32();
                    break;
                default:
                    break;
            }
        }
    }
}
// 管家题目回应
public class GMapQuesReplyReport : Util.ISerializable{
    private int _idx                 ; // 下标
    private int _answer              ; // 选项

    public int idx {
        set {_idx = value;}
        get {return _idx;}
    }
    public int answer {
        set {_answer = value;}
        get {return _answer;}
    }

    /// <summary>
    /// idx and answer go out as int32 under tags 1 and 2.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // idx
        os.WriteInt32(idx);
        os.WriteInt32(2); // answer
        os.WriteInt32(answer);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // idx
                    idx = os.ReadInt32();
                    break;
                case 2: // answer
                    answer = os.ReadInt32();
                    break;
            }
        }
    }
}
// 卡牌技能释放通知
public class GMapSkillCastReport : Util.ISerializable{
    private int _idx                 ; // 卡牌序号
    private int _coord               ; // 选定释放坐标
    private int _skiOpt              ; // 技能选项

    public int idx {
        set {_idx = value;}
        get {return _idx;}
    }
    public int coord {
        set {_coord = value;}
        get {return _coord;}
    }
    public int skiOpt {
        set {_skiOpt = value;}
        get {return _skiOpt;}
    }

    /// <summary>
    /// Three int32 fields under tags 1, 2 and 3, then the terminator. A new field would take tag 4
    /// or later and needs a matching case in Read.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // idx
        os.WriteInt32(idx);
        os.WriteInt32(2); // coord
        os.WriteInt32(coord);
        os.WriteInt32(3); // skiOpt
        os.WriteInt32(skiOpt);
        os.WriteInt32(0);
    }

    /// <summary>
    /// Tags may come in any order. For example, the stream 3, 2, 1, 5, 0 sets skiOpt to 2 and idx
    /// to 5, leaves coord unchanged, and then stops.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // idx
                    idx = os.ReadInt32();
                    break;
                case 2: // coord
                    coord = os.ReadInt32();
                    break;
                case 3: // skiOpt
                    skiOpt = os.ReadInt32();
                    break;
            }
        }
    }
}
// 卡牌技能释放oOB修正通知
public class GMapCardFixReport : Util.ISerializable{
    private int _idx                 ; // 卡牌序号

    public int idx {
        set {_idx = value;}
        get {return _idx;}
    }

    /// <summary>
    /// One int32 under tag 1, then the terminator.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // idx
        os.WriteInt32(idx);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // idx
                    idx = os.ReadInt32();
                    break;
                default:
                    break;
            }
        }
    }
}
// 开启对手卡牌情报通知
public class GMapOpenEventReport : Util.ISerializable{
    private int _idx                 ; // 事件索引

    public int idx {
        set {_idx = value;}
        get {return _idx;}
    }

    /// <summary>
    /// Same one-field layout as GMapCardFixReport: tag 1, int32 idx, 0.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // idx
        os.WriteInt32(idx);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // idx
                    idx = os.ReadInt32();
                    break;
                default:
                    break;
            }
        }
    }
}
// 卡牌情报关闭通知
public class GMapCloseEventReport : Util.ISerializable{
    private int _idx                 ; // 事件索引
    private int _option              ; // 散兵选项

    public int idx {
        set {_idx = value;}
        get {return _idx;}
    }
    public int option {
        set {_option = value;}
        get {return _option;}
    }

    /// <summary>
    /// idx under tag 1 and option under tag 2, both int32.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // idx
        os.WriteInt32(idx);
        os.WriteInt32(2); // option
        os.WriteInt32(option);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // idx
                    idx = os.ReadInt32();
                    break;
                case 2: // option
                    option = os.ReadInt32();
                    break;
            }
        }
    }
}
// 刷新卡牌通知
public class GMapCardRefreshReport : Util.ISerializable{

    /// <summary>
    /// No fields; the encoding is a single 0 tag.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(0);
    }

    /// <summary>
    /// Reads the terminator and returns, leaving nothing to assign.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                default:
                    break;
            }
        }
    }
}
// 购买英雄通知
public class GMapHeroBuyReport : Util.ISerializable{
    private int _mId                 ; // 英雄id

    public int mId {
        set {_mId = value;}
        get {return _mId;}
    }

    /// <summary>
    /// mId is the only field: tag 1 followed by an int32.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // mId
        os.WriteInt32(mId);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // mId
                    mId = os.ReadInt32();
                    break;
                default:
                    break;
            }
        }
    }
}
// 使用英雄技能通知
public class GMapHeroSkillCastReport : Util.ISerializable{
    private int _skiId               ; // 技能id

    public int skiId {
        set {_skiId = value;}
        get {return _skiId;}
    }

    /// <summary>
    /// skiId goes out under tag 1 as an int32, then the terminator.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // skiId
        os.WriteInt32(skiId);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // skiId
                    skiId = os.ReadInt32();
                    break;
                default:
                    break;
            }
        }
    }
}
// 对局聊天请求
public class GMapChatReport : Util.ISerializable{
    private int _emotionId           ; // 表情id

    public int emotionId {
        set {_emotionId = value;}
        get {return _emotionId;}
    }

    /// <summary>
    /// Only emotionId is sent here. GMapChatNotify carries the same id under tag 2 and puts
    /// talkerId at tag 1.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // emotionId
        os.WriteInt32(emotionId);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // emotionId
                    emotionId = os.ReadInt32();
                    break;
                default:
                    break;
            }
        }
    }
}
// 对局聊天通知
public class GMapChatNotify : Util.ISerializable{
    private long _talkerId           ; // 表情发送者
    private int _emotionId           ; // 表情id

    public long talkerId {
        set {_talkerId = value;}
        get {return _talkerId;}
    }
    public int emotionId {
        set {_emotionId = value;}
        get {return _emotionId;}
    }

    /// <summary>
    /// talkerId is written as int64 and emotionId as int32, so a reader must match both widths to
    /// stay aligned.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // talkerId
        os.WriteInt64(talkerId);
        os.WriteInt32(2); // emotionId
        os.WriteInt32(emotionId);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // talkerId
                    talkerId = os.ReadInt64();
                    break;
                case 2: // emotionId
                    emotionId = os.ReadInt32();
                    break;
            }
        }
    }
}
// 服务器通知（好友数据）
public class FriendNotify : Util.ISerializable{
    private NotifyAction _act        ; // 通知动作
    private int _maxCount            ; // 好友上限

    public NotifyAction act {
        set {_act = value;}
        get {return _act;}
    }
    /// <summary>
    /// Getter only. Callers fill the list through Add and cannot replace it, and the field
    /// initializer below means it exists from construction.
    /// </summary>
    public List<Friend> friends {
        get {return _friends;}
    }
    public int maxCount {
        set {_maxCount = value;}
        get {return _maxCount;}
    }

    /// <summary>
    /// The tags run 1, 2, 6. Tags 3 to 5 are unused, and Read follows the same numbering.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // act
        os.WriteInt32((int)act);
        os.WriteInt32(2); // friends
        // The count is written first, and each Friend then writes its own tagged record with its
        // own 0 terminator. For two friends the stream is 2, then the first record and its 0, then
        // the second record and its 0.
        os.WriteInt32(friends.Count);
        for (int i = 0; i < friends.Count; ++i) {
            friends[i].Write(os);
        }
        // maxCount uses tag 6 and comes after the list, so Read meets it only once every Friend
        // record has been consumed.
        os.WriteInt32(6); // maxCount
        os.WriteInt32(maxCount);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // act
                    act = (NotifyAction)os.ReadInt32();
                    break;
                case 2: // friends
                    // Appends to the existing list without clearing it, so reading into an
                    // instance that already holds friends keeps the old entries ahead of the new
                    // ones. A count of 0 or less adds nothing.
                    int friendsCount = os.ReadInt32();
                    for (int i = 0; i < friendsCount; ++i) {
                        Friend v = new Friend();
                        // Friend.Read stops at its own 0 tag, which hands the stream back to this
                        // loop for the next entry.
                        v.Read(os);
                        friends.Add(v);
                    }
                    break;
                case 6: // maxCount
                    maxCount = os.ReadInt32();
                    break;
            }
        }
    }

    /// <summary>
    /// Declared after the methods, but the initializer still runs at construction, before any Write
    /// or Read call.
    /// </summary>
    private List<Friend> _friends = new List<Friend>();
    /// <summary>
    /// A friend entry with its own tag numbering from 1 to 8. These tags are separate from the
    /// outer message's tags, because this record is read inside the count loop of
    /// FriendNotify.Read.
    /// </summary>
    public class Friend : Util.ISerializable{
        private ProtoFriendType _type    ; // 好友类型
        private long _playerId           ; // 好友id
        private string _name             ; // 好友姓名
        private string _icon             ; // 好友头像
        private int _avatar              ; // 好友挂件
        private int _pvp                 ; // 好友pvp数据
        private bool _online             ; // 在线标志
        private long _giveUtc            ; // 赠送时间(0: 表示未赠送)

        public ProtoFriendType type {
            set {_type = value;}
            get {return _type;}
        }
        public long playerId {
            set {_playerId = value;}
            get {return _playerId;}
        }
        public string name {
            set {_name = value;}
            get {return _name;}
        }
        public string icon {
            set {_icon = value;}
            get {return _icon;}
        }
        public int avatar {
            set {_avatar = value;}
            get {return _avatar;}
        }
        public int pvp {
            set {_pvp = value;}
            get {return _pvp;}
        }
        public bool online {
            set {_online = value;}
            get {return _online;}
        }
        public long giveUtc {
            set {_giveUtc = value;}
            get {return _giveUtc;}
        }

        /// <summary>
        /// Writes all eight fields in tag order, mixing int32, int64, string and boolean values.
        /// Read's cases must use the same method for each tag.
        /// </summary>
        public void Write(Util.IStream os) {
            os.WriteInt32(1); // type
            os.WriteInt32((int)type);
            os.WriteInt32(2); // playerId
            os.WriteInt64(playerId);
            os.WriteInt32(3); // name
            os.WriteString(name);
            os.WriteInt32(4); // icon
            os.WriteString(icon);
            os.WriteInt32(5); // avatar
            os.WriteInt32(avatar);
            os.WriteInt32(6); // pvp
            os.WriteInt32(pvp);
            os.WriteInt32(7); // online
            // online is the only boolean in the file, so ReadBoolean under tag 7 must consume
            // exactly what WriteBoolean produced.
            os.WriteBoolean(online);
            os.WriteInt32(8); // giveUtc
            os.WriteInt64(giveUtc);
            os.WriteInt32(0);
        }

        public void Read(Util.IStream os) {
            int tag;
            while ((tag = os.ReadInt32()) > 0) {
                switch (tag) {
                    case 1: // type
                        // The cast is unchecked, so an unnamed number is kept as a raw
                        // ProtoFriendType value.
                        type = (ProtoFriendType)os.ReadInt32();
                        break;
                    case 2: // playerId
                        playerId = os.ReadInt64();
                        break;
                    case 3: // name
                        name = os.ReadString();
                        break;
                    case 4: // icon
                        icon = os.ReadString();
                        break;
                    case 5: // avatar
                        avatar = os.ReadInt32();
                        break;
                    case 6: // pvp
                        pvp = os.ReadInt32();
                        break;
                    case 7: // online
                        online = os.ReadBoolean();
                        break;
                    case 8: // giveUtc
                        giveUtc = os.ReadInt64();
                        break;
                }
            }
        }
    }
}
// 服务器通知（好友在线状态）
public class FriendOnlineNotify : Util.ISerializable{

    /// <summary>
    /// Both lists are getter-only and created by initializers, so Write can take Count without a
    /// null check.
    /// </summary>
    public List<long> onlines {
        get {return _onlines;}
    }
    public List<long> offlines {
        get {return _offlines;}
    }

    /// <summary>
    /// Both lists are always written, even when empty. An empty list becomes its tag followed by a
    /// count of 0 with no elements.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // onlines
        os.WriteInt32(onlines.Count);
        // Each player id is written as a bare int64 with no per-item tag, so the count alone tells
        // Read how many to take.
        for (int i = 0; i < onlines.Count; ++i) {
            os.WriteInt64(onlines[i]);
        }
        os.WriteInt32(2); // offlines
        os.WriteInt32(offlines.Count);
        for (int i = 0; i < offlines.Count; ++i) {
            os.WriteInt64(offlines[i]);
        }
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // onlines
                    // Appends to onlines without clearing it. If an instance is read twice, the
                    // ids from both reads accumulate.
                    int onlinesCount = os.ReadInt32();
                    for (int i = 0; i < onlinesCount; ++i) {
                        onlines.Add(os.ReadInt64());
                    }
                    break;
                case 2: // offlines
                    int offlinesCount = os.ReadInt32();
                    // Same pattern for offlines. A negative count skips the loop and adds nothing.
                    for (int i = 0; i < offlinesCount; ++i) {
                        offlines.Add(os.ReadInt64());
                    }
                    break;
            }
        }
    }

    private List<long> _onlines = new List<long>();
    private List<long> _offlines = new List<long>();
}
// 服务器通知（黑名单数据）
public class BlackNotify : Util.ISerializable{
    private NotifyAction _act        ; // 通知动作

    public NotifyAction act {
        set {_act = value;}
        get {return _act;}
    }
    /// <summary>
    /// Getter-only list, created by the field initializer below and filled by Read or by callers
    /// through Add.
    /// </summary>
    public List<Black> blacks {
        get {return _blacks;}
    }

    /// <summary>
    /// act goes under tag 1, then tag 2 with the count and one self-terminated Black record per
    /// entry.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // act
        os.WriteInt32((int)act);
        os.WriteInt32(2); // blacks
        os.WriteInt32(blacks.Count);
        for (int i = 0; i < blacks.Count; ++i) {
            blacks[i].Write(os);
        }
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // act
                    act = (NotifyAction)os.ReadInt32();
                    break;
                case 2: // blacks
                    // Adds to whatever the list already holds. Each Black.Read stops at that
                    // record's own 0 tag.
                    int blacksCount = os.ReadInt32();
                    for (int i = 0; i < blacksCount; ++i) {
                        Black v = new Black();
                        v.Read(os);
                        blacks.Add(v);
                    }
                    break;
            }
        }
    }

    private List<Black> _blacks = new List<Black>();
    /// <summary>
    /// A blacklist entry with three fields. The tag numbering restarts at 1 because this record is
    /// read inside BlackNotify's count loop.
    /// </summary>
    public class Black : Util.ISerializable{
        private long _playerId           ; // 黑名单id
        private string _name             ; // 黑名单姓名
        private string _icon             ; // 黑名单头像

        public long playerId {
            set {_playerId = value;}
            get {return _playerId;}
        }
        public string name {
            set {_name = value;}
            get {return _name;}
        }
        public string icon {
            set {_icon = value;}
            get {return _icon;}
        }

        /// <summary>
        /// playerId is int64 under tag 1, and name and icon are strings under tags 2 and 3.
        /// </summary>
        public void Write(Util.IStream os) {
            os.WriteInt32(1); // playerId
            os.WriteInt64(playerId);
            os.WriteInt32(2); // name
            os.WriteString(name);
            os.WriteInt32(3); // icon
            os.WriteString(icon);
            os.WriteInt32(0);
        }

        public void Read(Util.IStream os) {
            int tag;
            while ((tag = os.ReadInt32()) > 0) {
                switch (tag) {
                    case 1: // playerId
                        playerId = os.ReadInt64();
                        break;
                    case 2: // name
                        name = os.ReadString();
                        break;
                    case 3: // icon
                        icon = os.ReadString();
                        break;
                }
            }
        }
    }
}
// 推荐好友请求
public class FriendAdviceRequest : Util.ISerializable{

    /// <summary>
    /// An empty request: a single 0 tag.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(0);
    }

    /// <summary>
    /// Reads the 0 tag and returns with nothing to set.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                default:
                    break;
            }
        }
    }
}
// 推荐好友回应
public class FriendAdviceResponse : Util.ISerializable{
    private int _ret                 ; // 请求结果 0=成功

    public int ret {
        set {_ret = value;}
        get {return _ret;}
    }
    public List<FriendAdvice> advices {
        get {return _advices;}
    }

    /// <summary>
    /// ret goes out first under tag 1, then tag 2 with the advice count and one record per entry,
    /// so a reader has ret before the list.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // ret
        os.WriteInt32(ret);
        os.WriteInt32(2); // advices
        os.WriteInt32(advices.Count);
        for (int i = 0; i < advices.Count; ++i) {
            advices[i].Write(os);
        }
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // ret
                    ret = os.ReadInt32();
                    break;
                case 2: // advices
                    // Appends to the existing advices list. A count of 0 leaves it as it was.
                    int advicesCount = os.ReadInt32();
                    for (int i = 0; i < advicesCount; ++i) {
                        FriendAdvice v = new FriendAdvice();
                        v.Read(os);
                        advices.Add(v);
                    }
                    break;
            }
        }
    }

    private List<FriendAdvice> _advices = new List<FriendAdvice>();
    /// <summary>
    /// Same three fields, tags and widths as BlackNotify.Black, but a separate nested type, so the
    /// two cannot be used in place of each other.
    /// </summary>
    public class FriendAdvice : Util.ISerializable{
        private long _playerId           ; // 好友id
        private string _name             ; // 好友姓名
        private string _icon             ; // 好友头像

        public long playerId {
            set {_playerId = value;}
            get {return _playerId;}
        }
        public string name {
            set {_name = value;}
            get {return _name;}
        }
        public string icon {
            set {_icon = value;}
            get {return _icon;}
        }

        /// <summary>
        /// Writes tag 1 with an int64, then tags 2 and 3 with strings, then the 0 that ends this
        /// entry.
        /// </summary>
        public void Write(Util.IStream os) {
            os.WriteInt32(1); // playerId
            os.WriteInt64(playerId);
            os.WriteInt32(2); // name
            os.WriteString(name);
            os.WriteInt32(3); // icon
            os.WriteString(icon);
            os.WriteInt32(0);
        }

        public void Read(Util.IStream os) {
            int tag;
            while ((tag = os.ReadInt32()) > 0) {
                switch (tag) {
                    case 1: // playerId
                        playerId = os.ReadInt64();
                        break;
                    case 2: // name
                        name = os.ReadString();
                        break;
                    case 3: // icon
                        icon = os.ReadString();
                        break;
                }
            }
        }
    }
}
// 服务器通知（删除）
public class FriendRemoveNotify : Util.ISerializable{
    /// <summary>
    /// Nested here, so it is a different type from FriendOperateRequest.OpType despite the shared
    /// name. The field default of 0 matches neither member.
    /// </summary>
    public enum OpType {
        Friend                           = 1, // 好友
        Black                             = 2, // 黑名单
    }
    private OpType _type             ; // 通知类型

    public OpType type {
        set {_type = value;}
        get {return _type;}
    }
    public List<long> ids {
        get {return _ids;}
    }

    /// <summary>
    /// type goes under tag 1, then tag 2 with a count and that many bare int64 ids.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // type
        os.WriteInt32((int)type);
        os.WriteInt32(2); // ids
        os.WriteInt32(ids.Count);
        for (int i = 0; i < ids.Count; ++i) {
            os.WriteInt64(ids[i]);
        }
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // type
                    type = (OpType)os.ReadInt32();
                    break;
                case 2: // ids
                    // Appends without clearing. A count of 0 or less adds nothing.
                    int idsCount = os.ReadInt32();
                    for (int i = 0; i < idsCount; ++i) {
                        ids.Add(os.ReadInt64());
                    }
                    break;
            }
        }
    }

    private List<long> _ids = new List<long>();
}
// 操作请求（好友、黑名单）
public class FriendOperateRequest : Util.ISerializable{
    /// <summary>
    /// Values run from 1 to 8, so an op of 0 (the field default) names no operation.
    /// </summary>
    public enum OpType {
        FriendSearch                     = 1, // 好友搜索
        FriendApply                      = 2, // 好友申请(一律添加黑名单列表)(同意对方申请也在其中)
        FriendRmv                        = 3, // 好友删除(同时删除对方好友)
        FriendAccept                     = 4, // 指定添加好友(服务器发来的结果)
        ClearApply                       = 5, // 清空好友申请列表
        BlackAdd                         = 6, // 增加黑名单
        BlackRmv                         = 7, // 减少黑名单
        Praise                           = 8, // 赠送体力
    }
    private OpType _op               ; // 操作类型
    private long _playerId           ; // 查询/添加/删除玩家id
    private string _name             ; // 昵称
    private string _icon             ; // 头像

    public OpType op {
        set {_op = value;}
        get {return _op;}
    }
    public long playerId {
        set {_playerId = value;}
        get {return _playerId;}
    }
    public string name {
        set {_name = value;}
        get {return _name;}
    }
    public string icon {
        set {_icon = value;}
        get {return _icon;}
    }

    /// <summary>
    /// All four fields are written for every op, whichever ones that op uses, so an unused field
    /// goes out with its current value.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // op
        os.WriteInt32((int)op);
        os.WriteInt32(2); // playerId
        os.WriteInt64(playerId);
        os.WriteInt32(3); // name
        os.WriteString(name);
        os.WriteInt32(4); // icon
        os.WriteString(icon);
        os.WriteInt32(0);
    }

    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // op
                    // The cast is unchecked, so a number outside 1 to 8 is kept as a raw OpType
                    // value.
                    op = (OpType)os.ReadInt32();
                    break;
                case 2: // playerId
                    playerId = os.ReadInt64();
                    break;
                case 3: // name
                    name = os.ReadString();
                    break;
                case 4: // icon
                    icon = os.ReadString();
                    break;
            }
        }
    }
}
// 操作回应（好友、黑名单）
public class FriendOperateResponse : Util.ISerializable{
    private int _ret                 ; // 状态码
    private long _playerId           ; // 查询/添加/删除玩家id

    public int ret {
        set {_ret = value;}
        get {return _ret;}
    }
    public long playerId {
        set {_playerId = value;}
        get {return _playerId;}
    }

    /// <summary>
    /// ret is int32 under tag 1 and playerId is int64 under tag 2, then the terminator.
    /// </summary>
    public void Write(Util.IStream os) {
        os.WriteInt32(1); // ret
        os.WriteInt32(ret);
        os.WriteInt32(2); // playerId
        os.WriteInt64(playerId);
        os.WriteInt32(0);
    }

    /// <summary>
    /// If a record omits tag 2, playerId keeps its previous value, which is 0 on a fresh instance.
    /// </summary>
    public void Read(Util.IStream os) {
        int tag;
        while ((tag = os.ReadInt32()) > 0) {
            switch (tag) {
                case 1: // ret
                    ret = os.ReadInt32();
                    break;
                case 2: // playerId
                    playerId = os.ReadInt64();
                    break;
            }
        }
    }
}
}
