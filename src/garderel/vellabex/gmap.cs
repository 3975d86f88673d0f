/*
 * Message classes that each turn their fields into a flat sequence of 32-bit integers on an
 * IStream and read them back. Every field is written as a positive tag integer followed by its
 * value, and each message ends with a 0. Read loops over tags until it meets a value that is not
 * positive. Nested classes and list entries write their own blocks, each ending in its own 0, so
 * the outer loop resumes after them. Enums go on the wire as their integer values, and lists as a
 * count followed by that many entry blocks.
 */
using Util;
using System;
using System.Collections.Generic;

namespace garderel.vellabex
{
    /// <summary>
    /// Carries an action, two ids and a player list. Tag 4 is never written here, so the player
    /// list uses tag 5.
    /// </summary>
    public class GMapPvpLoadNotify : ISerializable {
        private NotifyAction _act;
        private int _gmapdefId;
        private int _combatId;
        /// <summary>
        /// Starts as an empty list and has only a getter, so Write can take its Count without a
        /// null check and callers fill it in place.
        /// </summary>
        private List<Pdp> _players = new List<Pdp>();

        public NotifyAction act {
            get {
                return _act;
            }

            set {
                _act = value;
            }
        }

        public int gmapdefId {
            get {
                return _gmapdefId;
            }

            set {
                _gmapdefId = value;
            }
        }

        public int combatId {
            get {
                return _combatId;
            }

            set {
                _combatId = value;
            }
        }

        public List<Pdp> players {
            get {
                return _players;
            }
        }

        /// <summary>
        /// For act value 1, gmapdefId 10, combatId 20 and no players, this writes
        /// 1,1,2,10,3,20,5,0,0, which is nine integers. The last two are the zero count and the
        /// terminator.
        /// </summary>
        public void Write(IStream os) {
            os.WriteInt32(1);
            os.WriteInt32((int)_act);
            os.WriteInt32(2);
            os.WriteInt32(_gmapdefId);
            os.WriteInt32(3);
            os.WriteInt32(_combatId);
            os.WriteInt32(5);
            // The count goes before the entries so that Read knows how many Pdp blocks to read
            // before the next tag.
            os.WriteInt32(_players.Count);
            for (int i = 0; i < _players.Count; i++ ) {
                _players[i].Write(os);
            }
            // The terminator ends the outer loop in Read; the 0 that ends each Pdp block is read
            // inside Pdp.Read.
            os.WriteInt32(0);
        }

        /// <summary>
        /// A field whose tag is absent keeps its value from before the call.
        /// </summary>
        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                    case 1:
                        // The cast accepts any integer, so a value with no matching NotifyAction
                        // member is still stored.
                        _act = (NotifyAction)os.ReadInt32();
                        break;
                    case 2:
                        _gmapdefId = os.ReadInt32();
                        break;
                    case 3:
                        _combatId = os.ReadInt32();
                        break;
                    case 5:
                        // Each Pdp.Read reads up to and including that player's own 0, so after
                        // the loop the stream sits at the next outer tag.
                        int _player_size = os.ReadInt32();
                        for (int i = 0; i < _player_size; i++) {
                            Pdp pdp = new Pdp();
                            pdp.Read(os);
                            // Entries are appended to the existing list, so a fresh instance ends
                            // with exactly the players that were sent.
                            players.Add(pdp);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// One player entry holding two integers and up to two optional nested objects.
        /// </summary>
        public class Pdp : ISerializable {
            private int _camp;
            private int _loadingProgress;
            private ProtoDetailPlayer _pdp;
            private Robot _robot;

            public int camp {
                get {
                    return _camp;
                }

                set {
                    _camp = value;
                }
            }

            public int loadingProgress {
                get {
                    return _loadingProgress;
                }

                set {
                    _loadingProgress = value;
                }
            }

            public ProtoDetailPlayer pdp {
                get {
                    return _pdp;
                }

                set {
                    _pdp = value;
                }
            }

            public Robot robot {
                get {
                    return _robot;
                }

                set {
                    _robot = value;
                }
            }

            /// <summary>
            /// Tags 3 and 4 are written only when their object is non-null. A player with camp 2,
            /// progress 50, no pdp and no robot writes 1,2,2,50,0.
            /// </summary>
            public void Write(IStream os) {
                os.WriteInt32(1);
                os.WriteInt32(_camp);
                os.WriteInt32(2);
                os.WriteInt32(_loadingProgress);
                if (_pdp != null) {
                    os.WriteInt32(3);
                    _pdp.Write(os);
                }
                if (_robot != null) {
                    os.WriteInt32(4);
                    _robot.Write(os);
                }
                os.WriteInt32(0);
            }

            /// <summary>
            /// An existing pdp or robot instance is reused and read into; a new one is created only
            /// when the field is null. If a tag is absent, its field stays as it was, which is null
            /// on a fresh instance.
            /// </summary>
            public void Read(IStream os) {
                int _tag;
                while ((_tag = os.ReadInt32()) > 0) {
                    switch (_tag) {
                        case 1:
                            _camp = os.ReadInt32();
                            break;
                        case 2:
                            _loadingProgress = os.ReadInt32();
                            break;
                        case 3:
                            if (_pdp == null) {
                                _pdp = new ProtoDetailPlayer();
                            }
                            _pdp.Read(os);
                            break;
                        case 4:
                            if (_robot == null) {
                                _robot = new Robot();
                            }
                            _robot.Read(os);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Always writes all four fields, so every Robot block is exactly nine integers.
        /// </summary>
        public class Robot : ISerializable {
            private int _uId;
            private int _mId;
            private int _randSeed;
            private int _diff;

            public int uId {
                get {
                    return _uId;
                }

                set {
                    _uId = value;
                }
            }

            public int mId {
                get {
                    return _mId;
                }

                set {
                    _mId = value;
                }
            }

            public int randSeed {
                get {
                    return _randSeed;
                }

                set {
                    _randSeed = value;
                }
            }

            public int diff {
                get {
                    return _diff;
                }

                set {
                    _diff = value;
                }
            }

            /// <summary>
            /// With uId 7, mId 2, randSeed 99 and diff 1, this writes 1,7,2,2,3,99,4,1,0.
            /// </summary>
            public void Write(IStream os) {
                os.WriteInt32(1);
                os.WriteInt32(_uId);
                os.WriteInt32(2);
                os.WriteInt32(_mId);
                os.WriteInt32(3);
                os.WriteInt32(_randSeed);
                os.WriteInt32(4);
                os.WriteInt32(_diff);
                os.WriteInt32(0);
            }

            /// <summary>
            /// Reads fields in any order; a repeated tag overwrites the earlier value.
            /// </summary>
            public void Read(IStream os) {
                int _tag;
                while ((_tag = os.ReadInt32()) > 0) {
                    switch (_tag) {
                        case 1:
                            _uId = os.ReadInt32();
                            break;
                        case 2:
                            _mId = os.ReadInt32();
                            break;
                        case 3:
                            _randSeed = os.ReadInt32();
                            break;
                        case 4:
                            _diff = os.ReadInt32();
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A message with no fields; its whole body is the single terminator.
    /// </summary>
    public class GMapPvpSurrenderReport : ISerializable {
        public void Write(IStream os) {
            os.WriteInt32(0);
        }

        /// <summary>
        /// No tags are matched, so on the output of Write this reads the one 0 and returns.
        /// </summary>
        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                }
            }
        }
    }

    /// <summary>
    /// Holds a round number and an answer string.
    /// </summary>
    public class GMapQuizReplyReport : ISerializable {
        private int _round;
        private string _answer;

        public int round {
            get {
                return _round;
            }

            set {
                _round = value;
            }
        }

        public string answer {
            get {
                return _answer;
            }

            set {
                _answer = value;
            }
        }

        /// <summary>
        /// Tag 2 is written whatever the value of _answer; how the string is encoded is left to
        /// IStream.WriteString.
        /// </summary>
        public void Write(IStream os) {
            os.WriteInt32(1);
            os.WriteInt32(_round);
            os.WriteInt32(2);
            os.WriteString(_answer);
            os.WriteInt32(0);
        }

        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                    case 1:
                        _round = os.ReadInt32();
                        break;
                    case 2:
                        // ReadString must consume exactly what WriteString produced, or the next
                        // ReadInt32 will be read from the wrong position.
                        _answer = os.ReadString();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds a tick value and a list of per-player totals.
    /// </summary>
    public class GMapQuizEndReport : ISerializable {
        private int _tick;
        private List<Statistic> _statistic = new List<Statistic>();

        public int tick {
            get {
                return _tick;
            }

            set {
                _tick = value;
            }
        }

        public List<Statistic> statistic {
            get {
                return _statistic;
            }
        }

        /// <summary>
        /// With tick 5 and two statistics, this writes 1,5,2,2, then five integers for each entry,
        /// then 0. That is 4 + 10 + 1 = 15 integers.
        /// </summary>
        public void Write(IStream os) {
            os.WriteInt32(1);
            os.WriteInt32(_tick);
            os.WriteInt32(2);
            os.WriteInt32(_statistic.Count);
            for (int i = 0; i < _statistic.Count; i++ ) {
                _statistic[i].Write(os);
            }
            os.WriteInt32(0);
        }

        /// <summary>
        /// Statistics are appended to the existing list rather than replacing it.
        /// </summary>
        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                    case 1:
                        _tick = os.ReadInt32();
                        break;
                    case 2:
                        int _statistic_size = os.ReadInt32();
                        for (int i = 0; i < _statistic_size; i++) {
                            Statistic statistic = new Statistic();
                            statistic.Read(os);
                            _statistic.Add(statistic);
                        }
                        break;
               }
            }
        }

        /// <summary>
        /// Each entry writes 1,playerId,2,totalScore,0, which is always five integers.
        /// </summary>
        public class Statistic : ISerializable {
            private int _playerId;
            private int _totalScore;

            public int playerId {
                get {
                    return _playerId;
                }

                set {
                    _playerId = value;
                }
            }

            public int totalScore {
                get {
                    return _totalScore;
                }

                set {
                    _totalScore = value;
                }
            }

            public void Write(IStream os) {
                os.WriteInt32(1);
                os.WriteInt32(_playerId);
                os.WriteInt32(2);
                os.WriteInt32(_totalScore);
                os.WriteInt32(0);
            }

            public void Read(IStream os) {
                int _tag;
                while ((_tag = os.ReadInt32()) > 0) {
                    switch (_tag) {
                        case 1:
                            _playerId = os.ReadInt32();
                            break;
                        case 2:
                            _totalScore = os.ReadInt32();
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds a statistics list at tag 1 and a byte array at tag 2.
    /// </summary>
    public class GMapQuizResultNotify : ISerializable {
        private List<Statistic> _statistic = new List<Statistic>();
        private byte[] _result;

        public List<Statistic> statistic {
            get {
                return _statistic;
            }
        }

        public byte[] result {
            get {
                return _result;
            }

            set {
                _result = value;
            }
        }

        /// <summary>
        /// The statistics always come before the byte array on the wire, but Read accepts the tags
        /// in either order.
        /// </summary>
        public void Write(IStream os) {
            os.WriteInt32(1);
            os.WriteInt32(_statistic.Count);
            for (int i = 0; i < _statistic.Count; i++ ) {
                _statistic[i].Write(os);
            }
            os.WriteInt32(2);
            // The array's length and encoding are left to IStream.WriteBytes, and ReadBytes must
            // match them.
            os.WriteBytes(_result);
            os.WriteInt32(0);
        }

        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                    case 1:
                        int _statistic_size = os.ReadInt32();
                        for (int i = 0; i < _statistic_size; i++) {
                            Statistic statistic = new Statistic();
                            statistic.Read(os);
                            _statistic.Add(statistic);
                        }
                        break;
                    case 2:
                        // The array is replaced, not merged, when tag 2 is read.
                        _result = os.ReadBytes();
                        break;
                }
            }
        }

        /// <summary>
        /// Same wire layout as GMapQuizEndReport.Statistic, but it is a separate type. Moving
        /// entries between the two lists means copying the fields.
        /// </summary>
        public class Statistic : ISerializable {
            private int _playerId;
            private int _totalScore;

            public int playerId {
                get {
                    return _playerId;
                }

                set {
                    _playerId = value;
                }
            }

            public int totalScore {
                get {
                    return _totalScore;
                }

                set {
                    _totalScore = value;
                }
            }

            public void Write(IStream os) {
                os.WriteInt32(1);
                os.WriteInt32(_playerId);
                os.WriteInt32(2);
                os.WriteInt32(_totalScore);
                os.WriteInt32(0);
            }

            public void Read(IStream os) {
                int _tag;
                while ((_tag = os.ReadInt32()) > 0) {
                    switch (_tag) {
                        case 1:
                            _playerId = os.ReadInt32();
                            break;
                        case 2:
                            _totalScore = os.ReadInt32();
                            break;
                    }
                }
            }
        }
    }

    // 排行榜请求
    public class RankGlobalRequest : ISerializable {
        /// <summary>
        /// The only field. Tag 0x01 is the same value as case 1 in Read.
        /// </summary>
        private RankType _type;

        public RankType type {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Always three integers: 1, the RankType value, then 0.
        /// </summary>
        public void Write(IStream os) {
            os.WriteInt32(0x01);
            os.WriteInt32((int)_type);
            os.WriteInt32(0);
        }

        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                    case 1:
                        // The cast keeps any integer, including one with no matching RankType
                        // member.
                        _type = (RankType)os.ReadInt32();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds a list of RankPlayer entries that share the single tag 1.
    /// </summary>
    public class RankGlobalResponse : ISerializable {
        private List<RankPlayer> _pbps = new List<RankPlayer>();

        public List<RankPlayer> pbps {
            get {
                return _pbps;
            }
        }

        /// <summary>
        /// Writes the count first, then each entry's own block; the entry layout belongs to
        /// RankPlayer.
        /// </summary>
        public void Write(IStream os) {
            os.WriteInt32(0x01);
            os.WriteInt32(pbps.Count);
            for (int i = 0; i < pbps.Count; i++) {
                pbps[i].Write(os);
            }
            os.WriteInt32(0);
        }

        /// <summary>
        /// Each RankPlayer.Read must consume its whole entry block so that the next entry and the
        /// final 0 line up.
        /// </summary>
        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                    case 1:
                        int _pbp_size = os.ReadInt32();
                        for (int i = 0; i < _pbp_size; i++) {
                            RankPlayer rd = new RankPlayer();
                            rd.Read(os);
                            // Appends to the list behind the pbps getter, so reading into a reused
                            // instance keeps the entries it already held.
                            pbps.Add(rd);
                        }
                        break;
                }
            }
        }
    }

    // 排行榜请求
    public class RankFriendRequest : ISerializable {
        /// <summary>
        /// The only field. For the same type value, the serialized body is byte-for-byte the same
        /// as RankGlobalRequest's.
        /// </summary>
        private RankType _type;

        public RankType type {
            get {
                return _type;
            }
            set {
                _type = value;
            }
        }

        /// <summary>
        /// Always three integers: 1, the RankType value, then 0.
        /// </summary>
        public void Write(IStream os) {
            os.WriteInt32(0x01);
            os.WriteInt32((int)_type);
            os.WriteInt32(0);
        }

        /// <summary>
        /// Reads until a tag that is not positive; if tag 1 is absent, _type keeps its previous
        /// value.
        /// </summary>
        public void Read(IStream os) {
            int _tag;
            while ((_tag = os.ReadInt32()) > 0) {
                switch (_tag) {
                    case 1:
                        _type = (RankType)os.ReadInt32();
                        break;
                }
            }
        }
    }
}
