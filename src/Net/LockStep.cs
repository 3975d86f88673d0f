/*
 * Carries one lockstep frame, made of a step number, a random seed, an id and a list of per-player
 * steps. Each step holds a list of nested protos. Write emits the PID first, but Read starts at
 * stepId, so whoever decodes a frame must already have consumed the PID to pick this type.
 * UnInitialize resets every field for reuse, and Swap exchanges the whole contents with another
 * frame, list reference included.
 */
using System;
using Util;
using System.Collections.Generic;

namespace Net
{
    public class LockStep : AutoRelease, ISerializable
    {
        public const int PID = 6;
        public int stepId;
        public int randSeed;
        public int uId;
        public IList<Step> steps;
        public bool _tagResync;

        public class Step
        {
            public long playerId;
            public List<object> protos = new List<object>();
        }
        
        /// <summary>
        /// Encoded width of the PID header; LockStepReconnect uses it to strip that header from
        /// encoded frames.
        /// </summary>
        internal static int SIZEOF_PID = CodeStream.SIZEOF(PID);

        public int pId
        {
            get
            {
                return PID;
            }
        }

        public LockStep()
        {
            steps = new List<Step>();
        }

        public override void UnInitialize()
        {            
            stepId = 0;
            randSeed = 0;
            uId = 0;
            steps.Clear();
            _tagResync = false;
        }

        public void Write(IStream os)
        {
            os.WriteInt32(pId);
            os.WriteInt32(stepId);
            os.WriteInt32(randSeed);
            os.WriteInt32(uId);
            os.WriteInt32(steps.Count);
            for (int i = 0; i < steps.Count; ++i)
            {
                os.WriteInt64(steps[i].playerId);
                os.WriteInt32(steps[i].protos.Count);
                for (int j = 0; j < steps[i].protos.Count; ++j)
                {
                    NetHelper.Encode(steps[i].protos[j], os);
                }
            }
            os.WriteBoolean(_tagResync);
        }

        /// <summary>
        /// Read appends to steps rather than replacing them, so a reused frame needs UnInitialize
        /// first or old steps stay in front of the new ones.
        /// </summary>
        public void Read(IStream os)
        {
            stepId = os.ReadInt32();
            randSeed = os.ReadInt32();
            uId = os.ReadInt32();
            int s = os.ReadInt32();
            for (int i = 0; i < s; ++i)
            {
                Step step = new Step();
                step.playerId = os.ReadInt64();
                int ss = os.ReadInt32();
                for (int j = 0; j < ss; ++j)
                {
                    step.protos.Add(NetHelper.Decode(os));
                }
                steps.Add(step);
            }
            _tagResync = os.ReadBoolean();
        }

        /// <summary>
        /// Swapping the list reference moves all steps in one step, and both frames still hold a
        /// list afterwards.
        /// </summary>
        public void Swap(LockStep other)
        {
            Helper.Swap(ref stepId, ref other.stepId);
            Helper.Swap(ref randSeed, ref other.randSeed);
            Helper.Swap(ref uId, ref other.uId);
            Helper.Swap(ref steps, ref other.steps);
            Helper.Swap(ref _tagResync, ref other._tagResync);
        }
    }
}
