/*
 * Owns the missions of one room. It hands out their ids and routes room mission messages to
 * per-type handlers. Whenever the refresher reports due, it advances the time of every running
 * mission. The constructor subscribes to room.messageManager, and UnInitialize is what removes
 * that subscription.
 */
using System;
using System.Collections.Generic;
using Util;

namespace garderel
{
    public class MissionManager
    {
        public IFEBattle room;

        UniqueIdMaker m_uIdMaker = new UniqueIdMaker();
        List<Mission> m_missions = new List<Mission>();
        Dictionary<MissionMsgType, IRMEventerProc> m_clueProc = new Dictionary<MissionMsgType, IRMEventerProc>();

        public Param1Actions<Mission> onMissionUpdate = new Param1Actions<Mission>();
        Refresher refresher = new Refresher(1000, 0);

        public MissionManager(IFEBattle room)
        {
            this.room = room;

            room.messageManager.onMissionMessage.Add(OnMessagePost);
        }

        public void UnInitialize()
        {
            room.messageManager.onMissionMessage.Rmv(OnMessagePost);
        }

        internal int IncThenGetUniqueId()
        {
            return m_uIdMaker.IncThenGet();
        }

        public void Reset(int mId)
        {
           
            var record = m_missions.Find((it) => it.uId == mId);
            if (record != null)
            {
                record.Reset();
            }
        }

        /// <summary>
        /// Drops all missions without firing updates; the message subscription stays in place.
        /// </summary>
        public void Clear()
        {
            m_missions.Clear();
        }

        /// <summary>
        /// Returns -1 and creates nothing when cfgs is empty; otherwise returns the new mission's
        /// uId.
        /// </summary>
        public int Add(object attachValue, long playerId, System.Func<Mission, bool> checker, params garderel.cfg._finish[] cfgs)
        {
            if(cfgs.Length == 0)
            {
                return -1;
            }

            var item = new Mission(this, attachValue, playerId, checker, cfgs);
            m_missions.Add(item);

            return item.uId;
        }

        public void Rmv(int uId)
        {
            var index = m_missions.FindIndex((it)=>it.uId == uId);
            if (index >= 0)
            {
                m_missions.RemoveAt(index);
            }
        }

        public Mission Find(int uId)
        {
            return m_missions.Find((it) => it.uId == uId);
        }
        public Mission Find(Predicate<Mission> pred)
        {
            return m_missions.Find(pred);
        }

        /// <summary>
        /// Re-evaluates the status of every running mission. Iterating backwards lets an update
        /// handler remove the current mission without any mission being skipped.
        /// </summary>
        public void CheckWhenStopFight()
        {
            for (int i = m_missions.Count - 1; i >= 0; --i)
            {
                var _t = m_missions[i];
                if (_t.status != Mission.Status.Doing)
                    continue;
                _t.Check();
            }
        }

        /// <summary>
        /// Message types with no entry in m_clueProc are ignored.
        /// </summary>
        void OnMessagePost(FEMessageModule.IMessage<MissionMsgType> eventer)
        {
            IRMEventerProc rmProc;
            if(m_clueProc.TryGetValue(eventer.etype, out rmProc))
            {
                rmProc.Run(this, eventer);
            }
        }
        
        /// <summary>
        /// Nothing happens until refresher.Update returns true. Then each running mission receives
        /// the time GetActiveMs reports, not this tick's deltaMs.
        /// </summary>
        public void OnLockStepUpdate(int deltaMs)
        {
            if (refresher.Update(deltaMs))
            {
                for (int i = m_missions.Count - 1; i >= 0; --i)
                {
                    var _t = m_missions[i];
                    if (_t.status != Mission.Status.Doing)
                        continue;
                    _t.CheckTime(refresher.GetActiveMs());
                }
            }
        }

        interface IRMEventerProc
        {
            void Run(MissionManager ttm, FEMessageModule.IMessage<MissionMsgType> eventer);
        }
    }
}
