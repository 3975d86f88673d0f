/*
 * Builds behavior trees from named AI definitions, pools them per definition, and supplies the
 * leaf actions and conditions those trees run against one actor. The AI constructor registers
 * factories for conditions and actions under their class names. Alloc takes a pooled tree for a
 * definition file, or builds one recursively through New from the AIManager description. Bind then
 * hands the actor to every node and condition that implements IBehaviorBinder. Free returns a tree
 * to its file's queue. Each action or condition keeps the bound actor and reads or drives its
 * navigation, moveType and state, and several actions forward their tick to the actor's ai.
 */
using System;
using System.Collections.Generic;

namespace garderel
{
    /// <summary>
    /// Owns the tree pools and the name-to-factory tables. A tree built here can only use
    /// conditions and actions registered in the constructor.
    /// </summary>
    public class AI
    {
        /// <summary>
        /// Freed trees waiting for reuse, keyed by definition file name. Alloc and Free both read
        /// the key from the node's name.
        /// </summary>
        private Dictionary<string, Queue<BehaviorTree.INode>> m_ai = new Dictionary<string, Queue<BehaviorTree.INode>>();
        /// <summary>
        /// Condition factories keyed by class name. New calls one per node, so every node gets its
        /// own condition instance to bind. A cond name that isn't registered makes the indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Func<BehaviorTree.ICondition>> m_conds = new Dictionary<string, Func<BehaviorTree.ICondition>>();
        /// <summary>
        /// Action factories keyed by class name, used for every leaf node. An unregistered action
        /// name throws KeyNotFoundException while the tree is being built.
        /// </summary>
        private Dictionary<string, Func<BehaviorTree.Process>> m_actions = new Dictionary<string, Func<BehaviorTree.Process>>();

        /// <summary>
        /// Keys come from typeof(...).Name, so a definition must spell the class name exactly.
        /// Dictionary.Add throws if the same class is registered twice.
        /// </summary>
        public AI()
        {
            m_conds.Add(typeof(IsGameOver).Name, () => new IsGameOver());
            m_conds.Add(typeof(IsStateDead).Name, () => new IsStateDead());
            m_conds.Add(typeof(IsStateFreeze).Name, () => new IsStateFreeze());
            m_conds.Add(typeof(IsAttacking).Name, () => new IsAttacking());
            m_conds.Add(typeof(IsRiding).Name, () => new IsRiding());
            m_conds.Add(typeof(CanCastSki).Name, () => new CanCastSki());
            m_conds.Add(typeof(IsExistTarget).Name, () => new IsExistTarget());
            m_conds.Add(typeof(IsInRange).Name, () => new IsInRange());
            m_conds.Add(typeof(IsChaos).Name, () => new IsChaos());
            m_conds.Add(typeof(IsNeedGuide).Name, () => new IsNeedGuide());
            m_conds.Add(typeof(IsGuide).Name, () => new IsGuide());
            m_conds.Add(typeof(HasTargetPos).Name, () => new HasTargetPos());
            m_conds.Add(typeof(IsEnemyTowerPhysicReachable).Name, () => new IsEnemyTowerPhysicReachable());

            m_actions.Add(typeof(DieAction).Name, () => new DieAction());
            m_actions.Add(typeof(ChaseAction).Name, () => new ChaseAction());
            m_actions.Add(typeof(MarchAction).Name, () => new MarchAction());
            m_actions.Add(typeof(IdleAction).Name, () => new IdleAction());
            m_actions.Add(typeof(SkillAction).Name, () => new SkillAction());
            m_actions.Add(typeof(GuideReturnAction).Name, () => new GuideReturnAction());
            m_actions.Add(typeof(ArriveTargetAction).Name, () => new ArriveTargetAction());
            m_actions.Add(typeof(GotoTargetPosAction).Name, () => new GotoTargetPosAction());
            m_actions.Add(typeof(DefaultAction).Name, () => new DefaultAction());
        }

        /// <summary>
        /// A pooled tree is reused whenever the file's queue is not empty; otherwise a new tree is
        /// built with a null parent, which makes it the root. The name is set to file so Free can
        /// find the right queue later. Bind runs on both paths, so a reused tree is rebound to the
        /// new actor.
        /// </summary>
        public BehaviorTree.INode Alloc(FEDriveAIObj tree, string file)
        {
            Queue<BehaviorTree.INode> ps;
            if (!m_ai.TryGetValue(file, out ps))
            {
                m_ai.Add(file, ps = new Queue<BehaviorTree.INode>());
            }
            BehaviorTree.INode ai = ps.Count > 0 ?
                ps.Dequeue() : New(CSingleton<AIManager>.Inst().Find(file), null);
            ai.name = file;
            Bind(ai, tree);
            return ai;
        }

        /// <summary>
        /// Walks the tree depth-first, binding the node, then its condition, then each child. A
        /// node without a condition gives null from the as-cast and is skipped.
        /// </summary>
        private void Bind(BehaviorTree.INode n, FEDriveAIObj actor)
        {
            IBehaviorBinder binder = n as IBehaviorBinder;
            if (binder != null) binder.Bind(actor);
            binder = n.cond as IBehaviorBinder;
            if (binder != null) binder.Bind(actor);
            for (int i = 0; i < n.children.Count; ++i)
            {
                Bind(n.children[i], actor);
            }
        }

        /// <summary>
        /// Queues a tree under the name that Alloc gave it, creating the queue if none exists yet.
        /// Each file keeps at most 16 trees, each cleared before it is queued. For example, once 16
        /// are waiting, a 17th freed tree is not kept by the pool.
        /// </summary>
        public void Free(BehaviorTree.INode ai)
        {
            Queue<BehaviorTree.INode> ps;
            if (!m_ai.TryGetValue(ai.name, out ps))
            {
                m_ai.Add(ai.name, ps = new Queue<BehaviorTree.INode>());
            }
            if (ps.Count < 16)
            {
                ai.Clear();
                ps.Enqueue(ai);
            }
        }

        /// <summary>
        /// Builds one node from its description and recurses into the children. A description with
        /// children becomes a composite chosen by its type string. One without children becomes the
        /// action named by ai.action.
        /// </summary>
        private BehaviorTree.INode New(AIManager._Node ai, BehaviorTree.INode parent)
        {
            // An empty or null cond string gives the node no condition.
            BehaviorTree.ICondition cond = !string.IsNullOrEmpty(ai.cond) ? m_conds[ai.cond].Invoke() : null;
            BehaviorTree.INode n = null;
            if (ai.children.Count > 0)
            {
                if (ai.type == "Sequence")
                {
                    n = new BehaviorTree.Sequence();
                }
                else if (ai.type == "PrioritySelector")
                {
                    n = new BehaviorTree.PrioritySelector();
                }
                else if (ai.type == "PriorityFinish")
                {
                    n = new BehaviorTree.PriorityFinish();
                }
                else if (ai.type == "ParallelAnd")
                {
                    n = new BehaviorTree.ParallelAnd();
                }
                else if (ai.type == "ParallelOr")
                {
                    n = new BehaviorTree.ParallelOr();
                }
                else if (!string.IsNullOrEmpty(ai.type))
                {
                    throw new Exception("No such type : " + ai.type);
                }
            }
            else
            {
                n = m_actions[ai.action].Invoke();
            }
            // Each recursive call passes n as the parent, so children are linked to their parent
            // here rather than by the caller.
            if (parent != null) parent.Add(n);
            n.cond = cond;
            n.condReverse = ai.condReverse;
            // The string parameters copied here are what the Patrol actions later look up by key
            // in Enter.
            n.param = ai.sparam;
            for (int i = 0; i < ai.children.Count; ++i)
            {
                New(ai.children[i], n);
            }
            return n;
        }

        private static List<KeyValuePair<string, string>> empty = new List<KeyValuePair<string, string>>();
    }
    
    /// <summary>
    /// Does nothing on Enter and reports Running on every tick, so it never ends by itself.
    /// </summary>
    public class DieAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            return BehaviorTree.INode.Result.Running;
        }
    }
    /// <summary>
    /// Ends on its first tick.
    /// </summary>
    public class IdleAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            return BehaviorTree.INode.Result.Ended;
        }
    }
    /// <summary>
    /// Heads for the enemy bastion. While it is more than view away horizontally, it first moves
    /// along its own row.
    /// </summary>
    public class MarchAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;
        private FEVector2D m_targetPos;
        private bool m_marching;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            m_targetPos = m_actor.Enemy.bastion.GetPosition();
            FEVector2D p = m_actor.GetPosition();
            // Example: bastion at x=100, actor at x=20, view 30. The gap of 80 is more than 30, so
            // marching is set and the target keeps the actor's own y.
            if (m_marching = ((m_targetPos.x - p.x).abs > m_actor.entity.obj.view))
            {
                m_targetPos.y = p.y;
            }
            m_actor.Nav(m_targetPos);
            m_actor.moveType = FEDriveAIObj.MoveType.Move;
        }

        protected override void Exit()
        {
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
            // In the same example, once the actor passes x=70 the gap drops below 30. It then
            // navigates to the bastion's real position, and repeats this on every later tick while
            // it stays within view, tracking the bastion's current position.
            if (m_marching)
            {
                FEVector2D p = m_actor.GetPosition();
                if ((m_targetPos.x - p.x).abs < m_actor.entity.obj.view)
                {
                    m_actor.Nav(m_targetPos = m_actor.Enemy.bastion.GetPosition());
                }
            }
            // Never reports Ended, so it runs until something outside this node stops it.
            return BehaviorTree.INode.Result.Running;
        }
    }
    /// <summary>
    /// Resumes the actor's assigned path through ContinueMove and keeps running, forwarding each
    /// tick to the actor's ai.
    /// </summary>
    public class FollowAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            m_actor.path.ContinueMove();
            m_actor.moveType = FEDriveAIObj.MoveType.Move;
        }

        protected override void Exit()
        {
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
            return BehaviorTree.INode.Result.Running;
        }
    }
    /// <summary>
    /// Sends the actor back to its guide position. Setting returning makes IsNeedGuide keep
    /// reporting true until Exit clears the flag.
    /// </summary>
    public class GuideReturnAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            m_actor.Nav(m_actor.guide.pos);
            m_actor.moveType = FEDriveAIObj.MoveType.Move;
            m_actor.guide.returning = true;
        }

        protected override void Exit()
        {
            m_actor.guide.returning = false;
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            // Comparing the squared distance with One is the same as checking that the actor is
            // less than 1 unit away, so no square root is needed.
            FEFixed sqrMag = (m_actor.GetPosition() - m_actor.guide.pos).sqrMagnitude;
            return sqrMag < FEFixed.One ?
                BehaviorTree.INode.Result.Ended : BehaviorTree.INode.Result.Running;
        }
    }
    /// <summary>
    /// Follows the path until it arrives, then reverses it and rests, using moveType as the
    /// Move/Rest state.
    /// </summary>
    public class PatrolFollowAndRestWhenArrive : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;
        private RangeValue restTime;
        private int m_resetUtil;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            // The parameter must be present in "a|b" form. ParseRange splits it on '|' and parses
            // two integers.
            restTime = MovePath.ParseRange(
                param.Find(it => it.Key == "restTime").Value);
            m_actor.path.ContinueMove();
            m_actor.moveType = FEDriveAIObj.MoveType.Move;
        }

        protected override void Exit()
        {
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            switch (m_actor.moveType)
            {
                case FEDriveAIObj.MoveType.Move:
                    if (m_actor.path.arrived)
                    {
                        m_actor.path.Reverse();
                        m_actor.moveType = FEDriveAIObj.MoveType.Rest;
                        // The rest length is drawn in seconds and turned into milliseconds.
                        // Example: restTime "2|5" and a draw of 3 at timeMs 10000 give a deadline
                        // of 13000.
                        m_resetUtil = m_actor.room.timeMs
                            + m_actor.room.rand.Range(restTime.current, restTime.max) * 1000;
                    }
                    break;
                case FEDriveAIObj.MoveType.Rest:
                    if (m_actor.room.timeMs >= m_resetUtil)
                    {
                        // Reverse already set the next target when the actor arrived, so switching
                        // back to Move is enough to set off again.
                        m_actor.moveType = FEDriveAIObj.MoveType.Move;
                    }
                    else
                    {
                        // The ai tick is forwarded only while resting, not while moving.
                        if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
                    }
                    break;
            }
            return BehaviorTree.INode.Result.Running;
        }
    }
    /// <summary>
    /// Alternates timed patrol and rest periods, each lasting a random number of seconds, with no
    /// check for arrival.
    /// </summary>
    public class PatrolLoopAndRestEverySec : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;
        private RangeValue patrolTime;
        private RangeValue restTime;
        private int m_resetUtil;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            patrolTime = MovePath.ParseRange(
                param.Find(it => it.Key == "patrolTime").Value);
            restTime = MovePath.ParseRange(
                param.Find(it => it.Key == "restTime").Value);
            // The first patrol deadline is fixed on Enter, so the first switch to Rest comes after
            // one patrolTime draw.
            m_resetUtil = m_actor.room.timeMs
                + m_actor.room.rand.Range(patrolTime.current, patrolTime.max) * 1000;
            m_actor.path.ContinueMove();
            m_actor.moveType = FEDriveAIObj.MoveType.Move;
        }

        protected override void Exit()
        {
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            switch (m_actor.moveType)
            {
                case FEDriveAIObj.MoveType.Move:
                    if (m_actor.room.timeMs >= m_resetUtil)
                    {
                        m_resetUtil = m_actor.room.timeMs
                            + m_actor.room.rand.Range(restTime.current, restTime.max) * 1000;
                        m_actor.moveType = FEDriveAIObj.MoveType.Rest;
                    }
                    break;
                case FEDriveAIObj.MoveType.Rest:
                    if (m_actor.room.timeMs >= m_resetUtil)
                    {
                        m_resetUtil = m_actor.room.timeMs
                            + m_actor.room.rand.Range(patrolTime.current, patrolTime.max) * 1000;
                        m_actor.moveType = FEDriveAIObj.MoveType.Move;
                    }
                    else
                    {
                        if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
                    }
                    break;
            }
            return BehaviorTree.INode.Result.Running;
        }
    }
    /// <summary>
    /// Picks a random point around the current position, walks there, rests on arrival, and then
    /// picks a new point from wherever it stands.
    /// </summary>
    public class PatrolRandAndRestWhenArrive : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;
        private RangeValue radius;
        private RangeValue restTime;
        private int m_resetUtil;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            radius = MovePath.ParseRange(
                param.Find(it => it.Key == "radius").Value);
            restTime = MovePath.ParseRange(
                param.Find(it => it.Key == "restTime").Value);
            // The radius range is handed to RandPos as its two bounds. A new point is drawn each
            // time a rest ends.
            FEVector2D pos = m_actor.RandPos(m_actor.GetPosition(), radius.current, radius.max);
            m_actor.Nav(pos);
            m_actor.moveType = FEDriveAIObj.MoveType.Move;
        }

        protected override void Exit()
        {
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            switch (m_actor.moveType)
            {
                case FEDriveAIObj.MoveType.Move:
                    if (m_actor.path.arrived)
                    {
                        m_actor.moveType = FEDriveAIObj.MoveType.Rest;
                        m_resetUtil = m_actor.room.timeMs
                            + m_actor.room.rand.Range(restTime.current, restTime.max) * 1000;
                    }
                    break;
                case FEDriveAIObj.MoveType.Rest:
                    if (m_actor.room.timeMs >= m_resetUtil)
                    {
                        FEVector2D pos = m_actor.RandPos(m_actor.GetPosition(), radius.current, radius.max);
                        m_actor.Nav(pos);
                        m_actor.moveType = FEDriveAIObj.MoveType.Move;
                    }
                    else
                    {
                        if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
                    }
                    break;
            }
            return BehaviorTree.INode.Result.Running;
        }
    }
    /// <summary>
    /// While not riding, follows the actor found by targetId. It ends once the actor has a carrier.
    /// </summary>
    public class ChaseAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            if (m_actor.carrier == null)
            {
                FEDriveAIObj obj = m_actor.room.Find(m_actor.targetId);
                m_actor.Nav(obj.GetPosition());
                m_actor.moveType = FEDriveAIObj.MoveType.Move;
            }
        }

        protected override void Exit()
        {
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            if (m_actor.carrier == null)
            {
                FEDriveAIObj obj = m_actor.room.Find(m_actor.targetId);
                // Nav is issued again on every tick so the path follows a moving target.
                m_actor.Nav(obj.GetPosition());
                if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
                return BehaviorTree.INode.Result.Running;
            }
            else
            {
                return BehaviorTree.INode.Result.Ended;
            }
        }
    }
    /// <summary>
    /// Calls A on Enter, then runs as long as the actor's IsAttacking is true and ends on the first
    /// tick it is not.
    /// </summary>
    public class ArriveTargetAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            m_actor.A();
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            return m_actor.IsAttacking() ? BehaviorTree.INode.Result.Running : BehaviorTree.INode.Result.Ended;
        }
    }
    /// <summary>
    /// Casts through CastSki on Enter and stays Running while the actor's IsAttacking is true.
    /// </summary>
    public class SkillAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            m_actor.CastSki();
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            return m_actor.IsAttacking() ? BehaviorTree.INode.Result.Running : BehaviorTree.INode.Result.Ended;
        }
    }
    /// <summary>
    /// Walks toward the actor's targetPos and ends once the actor has a carrier.
    /// </summary>
    public class GotoTargetPosAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;
        private FEVector2D m_targetPos;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
            if (m_actor.carrier == null)
            {
                m_actor.Nav(m_targetPos = m_actor.targetPos);
                m_actor.moveType = FEDriveAIObj.MoveType.Move;
            }
        }

        protected override void Exit()
        {
            m_actor.moveType = FEDriveAIObj.MoveType.Stop;
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            if (m_actor.carrier == null)
            {
                // The last target is cached, so Nav is only called again when targetPos changes.
                if (m_actor.targetPos != m_targetPos)
                {
                    m_actor.Nav(m_targetPos = m_actor.targetPos);
                }
                if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
                return BehaviorTree.INode.Result.Running;
            }
            else
            {
                return BehaviorTree.INode.Result.Ended;
            }
        }
    }
    /// <summary>
    /// Forwards a single tick to the actor's ai and ends at once.
    /// </summary>
    public class DefaultAction : BehaviorTree.Process, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        protected override void Enter()
        {
        }

        protected override BehaviorTree.INode.Result Execute(int deltaMs)
        {
            if (m_actor.ai != null) m_actor.ai.OnLockStepUpdate(deltaMs);
            return BehaviorTree.INode.Result.Ended;
        }
    }

    /// <summary>
    /// True once the room has stopped running.
    /// </summary>
    public class IsGameOver : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return !m_actor.room.running;
        }
    }
    public class IsStateDead : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            // True when the actor has the Dead state.
            return m_actor.AnyExist(PlayerState.Dead);
        }
    }
    public class IsStateFreeze : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            // Either state counts as frozen because the flags are combined with
            // bitwise or.
            return m_actor.AnyExist(PlayerState.Freeze | PlayerState.Dizz);
        }
    }
    public class IsAttacking : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return m_actor.IsAttacking();
        }
    }
    public class IsRiding : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            // True while the actor is on a carrier.
            return m_actor.carrier != null;
        }
    }
    public class IsNeedGuide : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        /// <summary>
        /// Only applies when guidance is enabled and the actor is not riding. A return already in
        /// progress keeps the result true until it finishes.
        /// </summary>
        public bool Check()
        {
            if (m_actor.guide.enable && m_actor.carrier == null)
            {
                if (m_actor.guide.returning) return true;
                FEFixed mag = (m_actor.GetPosition() - m_actor.guide.pos).sqrMagnitude;
                // With no target, any squared distance of 1 or more from the guide position
                // counts, which means 1 unit or more.
                if (!m_actor.targetId && mag >= FEFixed.One) return true;
                // With a target, guide.distance is compared with a squared magnitude. A value of
                // 25, for example, lets the actor stray up to 5 units before it has to return.
                if (m_actor.targetId && mag > m_actor.guide.distance) return true;
            }
            return false;
        }
    }
    public class IsGuide : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            // True whenever guidance is enabled, whatever the distance.
            return m_actor.guide.enable;
        }
    }
    public class CanCastSki : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return m_actor.CanCastSki();
        }
    }
    public class IsExistTarget : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return m_actor.FF();
        }
    }
    public class IsInRange : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return m_actor.InRange();
        }
    }
    public class IsChaos : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return m_actor.AnyExist(PlayerState.Chaos);
        }
    }
    public class HasTargetPos : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return m_actor.HasTargetPos();
        }
    }
    public class IsEnemyTowerPhysicReachable : BehaviorTree.ICondition, IBehaviorBinder
    {
        private FEDriveAIObj m_actor;

        public void Bind(FEDriveAIObj actor)
        {
            m_actor = actor;
        }

        public bool Check()
        {
            return m_actor.IsEnemyTowerPhysicReachable();
        }
    }
}
