/*
 * A notification carries an action code, a list of Rax records and a list of ProtoSkin records,
 * all in one tag-value format. Each Write puts a tag before every field and a 0 after the last,
 * and each Read consumes tags until one is not positive. A list is written as a count followed by
 * each element's own tagged block. Each nested block ends with its own 0, so the outer reader
 * picks up at the next outer tag after it.
 */
namespace garderel.vellabex {
    using System;
    using System.Collections.Generic;
    using Util;

    public class ProtoSkin : ISerializable {
        private int _mId;
        public int mId {
            get { return _mId; }
            set { this._mId = value;}
        }
        private long _endTime;
        public long endTime {
            get { return _endTime; }
            set { this._endTime = value;}
        }

        public void Write(IStream os) {
            os.WriteInt32(1);
            os.WriteInt32(mId);
            os.WriteInt32(2);
            // endTime is written as a 64-bit value, so Read must use ReadInt64 for tag 2 to stay
            // aligned with the stream.
            os.WriteInt64(endTime);
            os.WriteInt32(0);
        }
        public void Read(IStream os) {
            int index;
            while ((index = os.ReadInt32()) > 0) {
                switch (index) {
                    case 1:
                        mId = os.ReadInt32();
                        break;
                    case 2:
                        endTime = os.ReadInt64();
                        break;
                }
            }
        }
    }
    public class SoldierNotify : ISerializable {
        private NotifyAction _act;
        public NotifyAction act {
            get { return _act; }
            set { this._act = value;}
        }
        /// <summary>
        /// The list properties have only getters, so callers fill the existing list. Read appends
        /// to whatever the list already holds, so reading into a reused instance keeps earlier
        /// entries.
        /// </summary>
        private List<Rax> _raxes = new List<Rax>();
        public List<Rax> raxes {
            get { return _raxes; }
        }
        private List<ProtoSkin> _skins = new List<ProtoSkin>();
        public List<ProtoSkin> skins {
            get { return _skins; }
        }

        public void Write(IStream os) {
            os.WriteInt32(1);
            // The enum is sent as its underlying int and cast back to NotifyAction in Read.
            os.WriteInt32((int)act);
            os.WriteInt32(2);
            // Two raxes give tag 2, count 2, then two Rax blocks that each end in 0, before tag 4
            // follows.
            os.WriteInt32(raxes.Count);
            for (int i = 0; i < raxes.Count; i++) {
                raxes[i].Write(os);
            }
            os.WriteInt32(4);
            os.WriteInt32(skins.Count);
            for (int i = 0; i < skins.Count; i++) {
                skins[i].Write(os);
            }
            os.WriteInt32(0);
        }
        public void Read(IStream os) {
            int index;
            // Only tags 1, 2 and 4 are written and read by this message.
            while ((index = os.ReadInt32()) > 0) {
                switch (index) {
                    case 1:
                        act = (NotifyAction)os.ReadInt32();
                        break;
                    case 2: {
                            // The count comes before the elements; a count of 0 or less adds
                            // nothing, and the loop goes straight on to the next tag.
                            int cnt0 = os.ReadInt32();
                            for (int i0 = 0; i0 < cnt0; i0++) {
                                Rax node0 = new Rax();
                                // node0.Read consumes the element's fields up to its own 0 tag,
                                // leaving the stream at the next element or the next outer tag.
                                node0.Read(os);
                                raxes.Add(node0);
                            }
                            break;
                        }
                    case 4: {
                            int cnt0 = os.ReadInt32();
                            for (int i0 = 0; i0 < cnt0; i0++) {
                                var node0 = new ProtoSkin();
                                node0.Read(os);
                                skins.Add(node0);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// 兵营列表
        /// </summary>
        public class Rax : ISerializable {
            private int _mId;
            public int mId {
                get { return _mId; }
                set { this._mId = value;}
            }
            private int _skinIdx;
            public int skinIdx {
                get { return _skinIdx; }
                set { this._skinIdx = value;}
            }
            private long _endTime;
            public long endTime {
                get { return _endTime; }
                set { this._endTime = value;}
            }
            private long _talent;
            public long talent {
                get { return _talent; }
                set { this._talent = value;}
            }

            /// <summary>
            /// Writes four tagged fields and a closing 0. Tags 3 and 4 carry 64-bit values, so Read
            /// must use the same width for each tag.
            /// </summary>
            public void Write(IStream os) {
                os.WriteInt32(1);
                os.WriteInt32(mId);
                os.WriteInt32(2);
                os.WriteInt32(skinIdx);
                os.WriteInt32(3);
                os.WriteInt64(endTime);
                os.WriteInt32(4);
                os.WriteInt64(talent);
                os.WriteInt32(0);
            }
            public void Read(IStream os) {
                int index;
                while ((index = os.ReadInt32()) > 0) {
                    switch (index) {
                        case 1:
                            mId = os.ReadInt32();
                            break;
                        case 2:
                            skinIdx = os.ReadInt32();
                            break;
                        case 3:
                            endTime = os.ReadInt64();
                            break;
                        case 4:
                            talent = os.ReadInt64();
                            break;
                    }
                }
            }
        }
    }
}
