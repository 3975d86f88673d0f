/*
 * Runs area effects around an owner. On each update, every active glory removes its buff from
 * tracked targets that vanished or left range, and applies its effects to new valid targets in
 * range. Each application is tagged with a room-unique guid, so exactly that buff can be removed
 * later. AddGlory ignores ids already present, and AddGlory, RmvGlory and Clear each notify
 * listeners of the change.
 */
using System; 
using garderel.simulate;

namespace garderel
{
    public class Glories
    {
        /// <summary>
        /// Pairs an affected entity with the guid of the buff applied to it.
        /// </summary>
        public class Target
        {
            public EntityId eId;
            public int guid;
        }

        public class Glory
        {
            public cfg.glory glory;

            public System.Collections.Generic.List<Target> targets = new System.Collections.Generic.List<Target>();

            public void Update(FEDriveAIObj owner)
            {
                var lp = owner.GetPosition();

                // Range is measured edge to edge: the distance between centers must be less than
                // this radius plus both logicSizes.
                FEFixed radius = FEFixed.New(glory.param.radius, 100);
                // Walks backwards so RemoveAt does not shift entries not yet visited. A target
                // still found and in range is kept. One no longer in the room is only dropped,
                // since it has no buff left to remove.
                for (int i = targets.Count - 1; i >= 0; --i)
                {
                    var ff = owner.room.Find(targets[i].eId);
                    if (ff != null && (ff.GetPosition() - lp).magnitude < radius + owner.entity.logicSize + ff.entity.logicSize)
                        continue;

                    if (ff != null)
                        ff.buff.TryRmv(targets[i].guid);

                    targets.RemoveAt(i);
                }

                owner.room.objs.ForEach(it =>
                {
                    var o = it.Value;

                    if (!IAttacker.ValidAttack(glory.targetType, glory.param.type, owner, o))
                        return;
                    // Uses the same strict bound as the keep test, so an object exactly at the
                    // limit is neither kept nor added.
                    if ((o.GetPosition() - lp).magnitude >= radius + owner.entity.logicSize + o.entity.logicSize)
                        return;

                    // A target already tracked keeps its existing buff instead of receiving a
                    // second one.
                    if (targets.Exists(tb => tb.eId == o.eId))
                        return;
                    var t = new Target()
                    {
                        eId = o.eId,
                        guid = owner.room.IncThenGetUniqueId(),
                    };

                    o.buff.ToTarget(glory.param.effectIds, owner, null, 0, t.guid);
                    targets.Add(t);
                });
            }

            /// <summary>
            /// Removes the buff this glory placed on each target still in the room, matching it by
            /// the stored guid.
            /// </summary>
            public void Clear(FEDriveAIObj owner)
            {
                for (int i = targets.Count - 1; i >= 0; --i)
                {
                    var ff = owner.room.Find(targets[i].eId);

                    if (ff != null)
                        ff.buff.TryRmv(targets[i].guid);
                }
            } 
        }

        FEDriveAIObj m_owner;

        public System.Collections.Generic.List<Glory> glories = new System.Collections.Generic.List<Glory>();
        public Util.TListener<IGloryListener> listeners = new Util.TListener<IGloryListener>();

        public Glories(FEDriveAIObj owner)
        {
            m_owner = owner;
        }

        public void AddGlory(int gloryId)
        {
            if (!glories.Exists(it => it.glory.id == gloryId))
            {
                var cfgGlory = garderel.tab.glory.Inst().Find(gloryId);
                var glory = new Glory { glory = cfgGlory };
                glories.Add(glory);

                // The next node is read before the listener is called, so a listener that removes
                // itself from the list does not break the walk.
                var node = listeners.list.First;
                while (node != null)
                {
                    var lis = node;
                    node = node.Next;
                    lis.Value.OnAdd(cfgGlory);
                }
            }
        }

        public void RmvGlory(int gloryId)
        {
            var index = glories.FindIndex(it => it.glory.id == gloryId);
            if (index >= 0)
            {
                var glory = glories[index];
                // Buffs come off before the glory leaves the list, while its targets are still
                // recorded.
                glory.Clear(m_owner);
                glories.RemoveAt(index);

                var node = listeners.list.First;
                while (node != null)
                {
                    var lis = node;
                    node = node.Next;
                    lis.Value.OnRmv(glory.glory);
                }
            }
        }

        public void Clear()
        {
            // An empty list returns here, so no OnClear is sent.
            if (glories.Count <= 0)
                return;

            for (int i = glories.Count - 1; i >= 0; --i)
            {
                glories[i].Clear(m_owner);
            }
            glories.Clear();

            var node = listeners.list.First;
            while (node != null)
            {
                var lis = node;
                node = node.Next;
                lis.Value.OnClear();
            }
        }

        public void Update()
        {
            for (int i = 0; i < glories.Count; ++i)
                glories[i].Update(m_owner);
        }
    }
}
