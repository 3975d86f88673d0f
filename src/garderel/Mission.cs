/*
 * Tracks one mission as a list of clues, each a progress counter with a target and an optional
 * time limit. From these it derives a Doing, Done or Failed status. Progress arrives through
 * Increase, NewValue and CheckValue, and time through CheckTime. Each of these is ignored when the
 * checker rejects the mission. Every status change is announced through the manager's
 * onMissionUpdate.
 */
using System;
using System.Collections.Generic;
using garderel.cfg;

namespace garderel
{
    public class Mission
    {
        MissionManager mmgr;


        public enum Status
        {
            Doing,
            Done,
            Failed
        }
        public Status status { get; private set; }

        public int uId { get; private set; }
        public long playerId { get; private set; }
        public List<Clue> clues { get; private set; }
        public object attachValue { get; private set; }

        /// <summary>
        /// Optional gate; null lets every update through.
        /// </summary>
        System.Func<Mission, bool> checker;

        public Mission(MissionManager mmgr, object attachValue, long playerId, System.Func<Mission, bool> checker, params _finish[] cfgs)
        {
            this.mmgr = mmgr;
            this.attachValue = attachValue;
            this.playerId = playerId;
            this.checker = checker;

            // Ids are drawn from the owning manager's counter.
            uId = mmgr.IncThenGetUniqueId();
            status = Status.Doing;

            clues = new List<Clue>();
            // Each cfg entry becomes one clue with its type, id and target value; timeLimit is not
            // set from cfgs.
            for (int i = 0; i < cfgs.Length; ++i)
            {
                var _c = new Clue();
                _c.type = cfgs[i].type;
                _c.mId = cfgs[i].id;
                _c.progress.max = cfgs[i].value;

                clues.Add(_c);
            }
        }

        /// <summary>
        /// Zeros progress and elapsed time on every clue and puts the mission back to Doing. It
        /// fires one update only if any of that changed.
        /// </summary>
        public void Reset()
        {
            bool changed = false;
            for (int i = 0; i < clues.Count; ++i)
            {
                var _c = clues[i];

                if (_c.progress.current != 0 || _c.timeLimit.current != 0)
                    changed = true;

                _c.progress.current = 0;
                _c.timeLimit.current = 0;

                // Clue is a struct, so the edited copy must be stored back or the change is lost.
                clues[i] = _c;
            }

            if(status != Status.Doing)
            {
                status = Status.Doing;
                changed = true;
            }

            if (changed)
                mmgr.onMissionUpdate.Fire(this);
        }

        public void CheckTime(int deltaMs)
        {
            // Only running missions that pass the checker accumulate time.
            if (status != Status.Doing || (checker != null && !checker(this)))
                return;

            // Time counts only on clues whose timeLimit max is above 0. For example, max 30000,
            // current 29500 and deltaMs 1000 reach 30500; the mission fails and the loop stops.
            for (int i = 0; i < clues.Count; ++i)
            {
                var _c = clues[i];

                //超时
                if (_c.timeLimit.max > 0)
                {
                    _c.timeLimit.current += deltaMs;
                }
                clues[i] = _c;

                //时间超限 任务失败
                if (_c.timeLimit.max > 0 && _c.timeLimit.current >= _c.timeLimit.max)
                {
                    ChangeState(Status.Failed);
                    break;
                }
                else if (_c.progress.current >= _c.progress.max)
                    Check();
            }

        }

        /// <summary>
        /// ForwardOrReverseCheck always returns true, so only the forward branch runs. The result
        /// is Done when every clue has reached its max, and Doing otherwise. A mission with no
        /// clues comes out Done.
        /// </summary>
        public void Check()
        {
            var tmp = Status.Done;

            for (int i = 0; i < clues.Count; ++i)
            {
                var _c = clues[i];

                var forward = ForwardOrReverseCheck(_c.type);
                if (forward)
                {
                    if (_c.progress.current < _c.progress.max)
                    {
                        tmp = Status.Doing;
                    }
                }
                else
                {
                    if (_c.progress.current >= _c.progress.max)
                    {
                        tmp = Status.Failed;
                        break;
                    }
                }
            }

            ChangeState(tmp);
        }

        /// <summary>
        /// Fires onMissionUpdate only for a real change, so repeated checks stay silent.
        /// </summary>
        void ChangeState(Status tmp)
        {
            if (status != tmp)
            {
                status = tmp;
                mmgr.onMissionUpdate.Fire(this);
            }
        }

        bool ForwardOrReverseCheck(int type)
        {
            return true;
        }

        /// <summary>
        /// Adds to every clue of the given type whose mId matches id, or to all clues of that type
        /// when id is ValueBox.empty. A progress change alone fires no update; only a status change
        /// through Check does.
        /// </summary>
        internal void Increase(int ctype, ValueBox id, int add)
        {
            if (checker != null)
            {
                if (!checker(this))
                    return;
            }

            for (int i = 0; i < clues.Count; ++i)
            {
                var _c = clues[i];
                if(_c.type == ctype && (id == ValueBox.empty || (ValueBox)_c.mId == id))
                {
                    _c.progress.current += add;
                    clues[i] = _c;
                    if (_c.progress.current >= _c.progress.max)
                        Check();
                }
            }
        }

        /// <summary>
        /// Overwrites progress on every clue of the type, without filtering by id.
        /// </summary>
        internal void NewValue(int ctype, int value)
        {
            if (checker != null)
            {
                if (!checker(this))
                    return;
            }

            for (int i = 0; i < clues.Count; ++i)
            {
                var _c = clues[i];
                if (_c.type == ctype)
                {
                    _c.progress.current = value;
                    clues[i] = _c;
                    if (_c.progress.current >= _c.progress.max)
                        Check();
                }
            }
        }

        /// <summary>
        /// Works like NewValue but only on clues whose mId matches id; ValueBox.empty matches any
        /// clue.
        /// </summary>
        internal void CheckValue(int ctype, ValueBox id, int value)
        {
            if (checker != null)
            {
                if (!checker(this))
                    return;
            }

            for (int i = 0; i < clues.Count; ++i)
            {
                var _c = clues[i];
                if (_c.type == ctype && (id == ValueBox.empty || (ValueBox)_c.mId == id))
                {
                    _c.progress.current = value;
                    clues[i] = _c;
                    if (_c.progress.current >= _c.progress.max)
                        Check();
                }
            }
        }

        /// <summary>
        /// A value type; callers edit copies and write them back into clues.
        /// </summary>
        public struct Clue
        {
            public int type;
            public int mId;
            public RangeValue progress;
            public RangeValue timeLimit;
        }
    }
}
