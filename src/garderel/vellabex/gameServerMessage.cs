/*
 * Defines three messages that write themselves to and read themselves from a Util.IStream using
 * one tagged layout. Each field is an Int32 tag followed by its value, each list is a count
 * followed by its elements, and a final tag of 0 ends the message. Read loops over tags until it
 * meets one that is zero or negative, so fields may come in any order and a field that is absent
 * keeps its current value. Hang and ProtoDrop elements are written inline with the same layout and
 * their own closing 0, which ends their Read loop before the outer loop resumes.
 */
using System.Collections.Generic;

namespace garderel.vellabex {
    /// <summary>
    /// Tag 1 carries act and tag 2 carries the list of Hang entries.
    /// </summary>
    public class HangUpNotify : Util.ISerializable {
        private NotifyAction _act;
        public NotifyAction act {
            set {
                _act = value;
            }
            get {
                return _act;
            }
        }

        /// <summary>
        /// The list is created once and has no setter, so callers fill it in place; Read adds to
        /// whatever it already holds rather than replacing it.
        /// </summary>
        private List<Hang> _hangs = new List<Hang>();
        public List<Hang> hangs {
            get {
                return _hangs;
            }
        }

        /// <summary>
        /// For one Hang with mId 5, finish 1 and param 7, the stream gets 1, act as an int, 2, 1,
        /// then the Hang's 1, 5, 2, 1, 3, 7 as an Int64 and 0, and finally the outer 0.
        /// </summary>
        public void Write(Util.IStream os) {
            os.WriteInt32(1);
            os.WriteInt32((int)act);
            os.WriteInt32(2);
            os.WriteInt32(hangs.Count);
            for (int i = 0; i < hangs.Count; ++i) {
                hangs[i].Write(os);
            }

            os.WriteInt32(0);
        }

        public void Read(Util.IStream os) {
            int tag = 0;
            // A 0, as written last by Write, or any negative tag ends the loop.
            while ((tag = os.ReadInt32()) > 0) {
                switch (tag) {
                    case 1:
                    // The raw int is cast to the enum without checking that it names a defined
                    // value.
                    act = (NotifyAction)os.ReadInt32();
                    break;
                    case 2:
                    // A count of zero or less skips the loop, so no items are added.
                    int size_hangs = os.ReadInt32();
                    for (int i = 0; i < size_hangs; ++i) {
                        Hang item = new Hang();
                        // item.Read consumes up to and including the Hang's own 0 tag, which
                        // leaves the stream at the next outer tag.
                        item.Read(os);
                        hangs.Add(item);
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Tags 1 and 2 hold Int32 values, while tag 3 holds an Int64, so Write and Read must agree
        /// on that width or every later value shifts.
        /// </summary>
        public class Hang : Util.ISerializable {
            private int _mId;
            public int mId {
                set {
                    _mId = value;
                }
                get {
                    return _mId;
                }
            }

            private int _finish;
            public int finish {
                set {
                    _finish = value;
                }
                get {
                    return _finish;
                }
            }

            private long _param;
            public long param {
                set {
                    _param = value;
                }
                get {
                    return _param;
                }
            }

            public void Write(Util.IStream os) {
                os.WriteInt32(1);
                os.WriteInt32(mId);
                os.WriteInt32(2);
                os.WriteInt32(finish);
                os.WriteInt32(3);
                os.WriteInt64(param);

                os.WriteInt32(0);
            }

            public void Read(Util.IStream os) {
                int tag = 0;
                while ((tag = os.ReadInt32()) > 0) {
                    switch (tag) {
                        case 1:
                        mId = os.ReadInt32();
                        break;
                        case 2:
                        finish = os.ReadInt32();
                        break;
                        case 3:
                        param = os.ReadInt64();
                        break;
                    }
                }
            }
        }
    }
}//garderel.vellabex

namespace garderel.vellabex {
    /// <summary>
    /// Tag 1 carries mId as an Int32 and tag 2 carries ad as a boolean.
    /// </summary>
    public class HangUpFinishRequest : Util.ISerializable {
        private int _mId;
        public int mId {
            set {
                _mId = value;
            }
            get {
                return _mId;
            }
        }

        private bool _ad;
        public bool ad {
            set {
                _ad = value;
            }
            get {
                return _ad;
            }
        }

        public void Write(Util.IStream os) {
            os.WriteInt32(1);
            os.WriteInt32(mId);
            os.WriteInt32(2);
            os.WriteBoolean(ad);

            os.WriteInt32(0);
        }

        public void Read(Util.IStream os) {
            int tag = 0;
            while ((tag = os.ReadInt32()) > 0) {
                switch (tag) {
                    case 1:
                    mId = os.ReadInt32();
                    break;
                    case 2:
                    ad = os.ReadBoolean();
                    break;
                }
            }
        }
    }
}//garderel.vellabex

namespace garderel.vellabex {
    /// <summary>
    /// Tag 1 is ret, tag 2 the ProtoDrop list, tag 3 the Int32 log list and tag 4 time.
    /// </summary>
    public class HangUpFinishResponse : Util.ISerializable {
        private int _ret;
        public int ret {
            set {
                _ret = value;
            }
            get {
                return _ret;
            }
        }

        private List<ProtoDrop> _dps = new List<ProtoDrop>();
        public List<ProtoDrop> dps {
            get {
                return _dps;
            }
        }

        private List<int> _logs = new List<int>();
        public List<int> logs {
            get {
                return _logs;
            }
        }

        private int _time;
        public int time {
            set {
                _time = value;
            }
            get {
                return _time;
            }
        }

        public void Write(Util.IStream os) {
            os.WriteInt32(1);
            os.WriteInt32(ret);
            os.WriteInt32(2);
            os.WriteInt32(dps.Count);
            for (int i = 0; i < dps.Count; ++i) {
                dps[i].Write(os);
            }
            // Log entries are bare Int32 values with no tags or closing 0 of their own, unlike the
            // dps elements.
            os.WriteInt32(3);
            os.WriteInt32(logs.Count);
            for (int i = 0; i < logs.Count; ++i) {
                os.WriteInt32(logs[i]);
            }

            os.WriteInt32(4);
            os.WriteInt32(time);

            os.WriteInt32(0);
        }

        /// <summary>
        /// As in HangUpNotify.Read, dps and logs are appended to, so only a fresh instance ends up
        /// holding exactly the lists that were sent.
        /// </summary>
        public void Read(Util.IStream os) {
            int tag = 0;
            while ((tag = os.ReadInt32()) > 0) {
                switch (tag) {
                    case 1:
                    ret = os.ReadInt32();
                    break;
                    case 2:
                    int size_dps = os.ReadInt32();
                    for (int i = 0; i < size_dps; ++i) {
                        ProtoDrop item = new ProtoDrop();
                        item.Read(os);
                        dps.Add(item);
                    }
                    break;
                    case 3:
                    int size_logs = os.ReadInt32();
                    for (int i = 0; i < size_logs; ++i) {
                        logs.Add(os.ReadInt32());
                    }
                    break;
                    case 4:
                    time = os.ReadInt32();
                    break;
                }
            }
        }
    }
}//garderel.vellabex
