/*
 * A notification holds an action code, an index, a seed, a flag and a list of AutoSign entries;
 * each AutoSign has two ints and a list of ints. Both classes use the tag-value format. Write puts
 * each field's tag before it and finishes with 0, and Read assigns fields by tag until it reads a
 * tag that is not positive. Each nested AutoSign block carries its own 0, which ends only the
 * inner loop.
 */
namespace garderel.vellabex {
    using System;
    using System.Collections.Generic;
    using Util;

    /// <summary>
    /// 每日签到
    /// </summary>
    public class SignNotify : ISerializable {
        private NotifyAction _act;
        public NotifyAction act {
            get { return _act; }
            set { this._act = value;}
        }
        private int _signIdx;
        public int signIdx {
            get { return _signIdx; }
            set { this._signIdx = value;}
        }
        private int _signAwardRandSeed;
        public int signAwardRandSeed {
            get { return _signAwardRandSeed; }
            set { this._signAwardRandSeed = value;}
        }
        private bool _canSign;
        public bool canSign {
            get { return _canSign; }
            set { this._canSign = value;}
        }
        private List<AutoSign> _autoSigns = new List<AutoSign>();
        public List<AutoSign> autoSigns {
            get { return _autoSigns; }
        }

        public void Write(IStream os) {
            os.WriteInt32(1);
            os.WriteInt32((int)act);
            os.WriteInt32(2);
            os.WriteInt32(signIdx);
            os.WriteInt32(3);
            os.WriteInt32(signAwardRandSeed);
            os.WriteInt32(4);
            // canSign goes through WriteBoolean and ReadBoolean, so its width on the stream is set
            // by IStream's boolean methods rather than by WriteInt32.
            os.WriteBoolean(canSign);
            os.WriteInt32(5);
            // With one AutoSign, the stream after tag 5 holds count 1, then that entry's tags 1, 2
            // and 3 with their values and its own 0, then the outer 0.
            os.WriteInt32(autoSigns.Count);
            for (int i = 0; i < autoSigns.Count; i++) {
                autoSigns[i].Write(os);
            }
            os.WriteInt32(0);
        }
        public void Read(IStream os) {
            int index;
            // Tags may come in any order, and a field whose tag is absent keeps its prior value.
            // Tag 5 appends to autoSigns instead of replacing it.
            while ((index = os.ReadInt32()) > 0) {
                switch (index) {
                    case 1:
                        act = (NotifyAction)os.ReadInt32();
                        break;
                    case 2:
                        signIdx = os.ReadInt32();
                        break;
                    case 3:
                        signAwardRandSeed = os.ReadInt32();
                        break;
                    case 4:
                        canSign = os.ReadBoolean();
                        break;
                    case 5: {
                            int cnt0 = os.ReadInt32();
                            for (int i0 = 0; i0 < cnt0; i0++) {
                                AutoSign node0 = new AutoSign();
                                node0.Read(os);
                                autoSigns.Add(node0);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// 每日签到
        /// </summary>
        public class AutoSign : ISerializable {
            private int _type;
            public int type {
                get { return _type; }
                set { this._type = value;}
            }
            private int _today;
            public int today {
                get { return _today; }
                set { this._today = value;}
            }
            private List<int> _dayAwards = new List<int>();
            public List<int> dayAwards {
                get { return _dayAwards; }
            }

            public void Write(IStream os) {
                os.WriteInt32(1);
                os.WriteInt32(type);
                os.WriteInt32(2);
                os.WriteInt32(today);
                os.WriteInt32(3);
                // The ints follow the count bare, with no per-element tag or terminator; for
                // dayAwards [10, 20] this writes 3, 2, 10, 20.
                os.WriteInt32(dayAwards.Count);
                for (int i = 0; i < dayAwards.Count; i++) {
                    os.WriteInt32(dayAwards[i]);
                }
                os.WriteInt32(0);
            }
            public void Read(IStream os) {
                int index;
                while ((index = os.ReadInt32()) > 0) {
                    switch (index) {
                        case 1:
                            type = os.ReadInt32();
                            break;
                        case 2:
                            today = os.ReadInt32();
                            break;
                        case 3: {
                                // Reads exactly cnt0 ints; the count must match what Write
                                // emitted, or every later tag is read at the wrong position.
                                int cnt0 = os.ReadInt32();
                                for (int i0 = 0; i0 < cnt0; i0++) {
                                    var node0 = os.ReadInt32();
                                    dayAwards.Add(node0);
                                }
                                break;
                            }
                    }
                }
            }
        }
    }
}
