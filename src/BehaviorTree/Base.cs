/*
 * Implements a behaviour tree whose nodes are polled every tick. A parent first calls Evaluate to
 * test whether a node may run: the node's own flag and condition are checked, and composites then
 * pick or check an active child. The parent then calls Update with the elapsed milliseconds until
 * it returns Ended. Clear resets a node and, for composites, the children it holds; parents call
 * it when a child finishes or stops passing evaluation. Sequence, the priority nodes and the
 * parallel nodes keep state between ticks, so sharing one instance between parents would mix their
 * state.
 */
using System.Collections.Generic;

/// <summary>
/// For Creating a Behaviour Tree
/// </summary>
namespace BehaviorTree
{
    public abstract class Process : INode
    {
        private enum ActionStatus
        {
            Ready = 1,
            Running
        }

        ActionStatus m_status = ActionStatus.Ready;

        protected virtual void Enter()
        {
        }

        protected virtual void Exit()
        {
        }

        protected virtual Result Execute(int deltaMs)
        {
            return Result.Running;
        }

        /// <summary>
        /// Calls Exit only when Enter has run and Exit is still owed, so each Enter is followed by
        /// one Exit whether the process finishes or is interrupted.
        /// </summary>
        public override void Clear()
        {
            if (m_status != ActionStatus.Ready)
            {
                Exit();
                m_status = ActionStatus.Ready;
            }
        }

        /// <summary>
        /// The first tick of an activation runs Enter and Execute in the same call. When Execute
        /// returns Ended, Exit runs and the status goes back to Ready, so the next Update starts a
        /// new activation with Enter again.
        /// </summary>
        public override Result Update(int deltaMs)
        {
            Result result = Result.Ended;

            if (m_status == ActionStatus.Ready)
            {
                Enter();
                m_status = ActionStatus.Running;
            }

            if (m_status == ActionStatus.Running)
            {
                result = Execute(deltaMs);

                if (result != Result.Running)
                {
                    Exit();
                    m_status = ActionStatus.Ready;
                }
            }

            return result;
        }
    }

    public abstract class INode
    {
        public string name;
        public ICondition cond;
        /// <summary>
        /// Inverts cond: when condReverse is true, the node passes only if Check returns false.
        /// </summary>
        public bool condReverse;
        public List<KeyValuePair<string, string>> param;
        public enum Result
        {
            Ended = 1,
            Running
        }

        public bool activated = true;
        public List<INode> children = new List<INode>();

        /// <summary>
        /// Short-circuits in order, so a deactivated node or a failing condition returns false
        /// without calling DoEvaluate, whose composite overrides change the active child. Example:
        /// Check() true with condReverse true gives true != true, which is false, so the node
        /// fails.
        /// </summary>
        public bool Evaluate()
        {
            return activated && ((cond == null || (cond.Check() != condReverse)) && DoEvaluate());
        }

        virtual protected bool DoEvaluate() { return true; }

        virtual public Result Update(int deltaMs)
        {
            return Result.Ended;
        }

        virtual public void Clear()
        {
        }

        virtual public void Add(params INode[] nodes)
        {
            for (int i = 0; i < nodes.Length; ++i)
            {
                children.Add(nodes[i]);
            }
        }

        virtual public void Remove(INode aNode)
        {
            if (aNode != null)
            {
                children.Remove(aNode);
            }
        }
    }

    public class Sequence : INode
    {
        int m_activeIndex = -1;
        INode m_activeChild;

        /// <summary>
        /// With a child running, the sequence passes only while that child passes; on failure the
        /// child is cleared and the next run restarts from the first child. With none running, only
        /// the first child is tested, so a sequence needs at least one child.
        /// </summary>
        override protected bool DoEvaluate()
        {
            if (m_activeChild != null)
            {
                bool ret = m_activeChild.Evaluate();
                if (!ret)
                {
                    m_activeChild.Clear();
                    m_activeChild = null;
                    m_activeIndex = -1;
                }
                return ret;
            }
            else
            {
                return children[0].Evaluate();
            }
        }

        /// <summary>
        /// Runs one child per tick and clears each child before moving on. Example with three
        /// children: when child 0 ends, the index moves to 1 and Running is returned; when child 2
        /// ends, the index reaches 3, the position resets and Ended is returned.
        /// </summary>
        override public Result Update(int deltaMs)
        {
            if (m_activeChild == null)
            {
                m_activeChild = children[0];
                m_activeIndex = 0;
            }

            Result ret = m_activeChild.Update(deltaMs);

            if (ret == Result.Ended)
            {
                ++m_activeIndex;

                if (m_activeIndex >= children.Count)
                {
                    m_activeChild.Clear();
                    m_activeChild = null;
                    m_activeIndex = -1;
                }
                else
                {
                    m_activeChild.Clear();
                    m_activeChild = children[m_activeIndex];
                    ret = Result.Running;
                }
            }
            return ret;
        }

        override public void Clear()
        {
            if (m_activeChild != null)
            {
                m_activeChild = null;
                m_activeIndex = -1;
            }

            for (int i = 0; i < children.Count; ++i)
            {
                children[i].Clear();
            }
        }
    }

    public class PriorityFinish : INode
    {
        INode m_activeChild;

        /// <summary>
        /// Unlike PrioritySelector, keeps the current child while it still passes, even if an
        /// earlier child would now pass; only when it fails are the children scanned again from the
        /// first.
        /// </summary>
        override protected bool DoEvaluate()
        {
            if (m_activeChild != null)
            {
                if (m_activeChild.Evaluate())
                {
                    return true;
                }
                m_activeChild.Clear();
                m_activeChild = null;
            }

            for (int i = 0; i < children.Count; ++i)
            {
                INode child = children[i];
                if (child.Evaluate())
                {
                    m_activeChild = child;
                    return true;
                }
            }

            return false;
        }

        override public void Clear()
        {
            if (m_activeChild != null)
            {
                m_activeChild.Clear();
                m_activeChild = null;
            }
        }

        override public Result Update(int deltaMs)
        {
            if (m_activeChild == null)
            {
                return Result.Ended;
            }

            Result ret = m_activeChild.Update(deltaMs);
            if (ret != Result.Running)
            {
                m_activeChild.Clear();
                m_activeChild = null;
            }

            return ret;
        }
    }

    public class PrioritySelector : INode
    {
        INode m_activeChild;

        /// <summary>
        /// Rescans from the first child on every call, so a higher-priority child that starts
        /// passing replaces the running one, which is cleared first. If no child passes, the active
        /// child is cleared and the node fails.
        /// </summary>
        override protected bool DoEvaluate()
        {
            for (int i = 0; i < children.Count; ++i)
            {
                INode child = children[i];
                if (child.Evaluate())
                {
                    if (m_activeChild != null && m_activeChild != child)
                    {
                        m_activeChild.Clear();
                    }
                    m_activeChild = child;
                    return true;
                }
            }

            if (m_activeChild != null)
            {
                m_activeChild.Clear();
                m_activeChild = null;
            }
            return false;
        }

        override public void Clear()
        {
            if (m_activeChild != null)
            {
                m_activeChild.Clear();
                m_activeChild = null;
            }
        }

        override public Result Update(int deltaMs)
        {
            if (m_activeChild == null)
            {
                return Result.Ended;
            }

            Result ret = m_activeChild.Update(deltaMs);
            if (ret != Result.Running)
            {
                Clear();
            }

            return ret;
        }
    }

    public abstract class IParallel : INode
    {
        /// <summary>
        /// One stored result per child at the same index. A child whose entry is no longer Running
        /// is not updated again until the results are reset. Subclass constructors create the list,
        /// and Add relies on it existing.
        /// </summary>
        protected List<Result> m_results;

        override protected bool DoEvaluate()
        {
            for (int i = 0; i < children.Count; ++i)
            {
                if (!children[i].Evaluate())
                {
                    return false;
                }
            }

            return true;
        }

        override public void Clear()
        {
            ResetResults();
            for (int i = 0; i < children.Count; ++i)
            {
                children[i].Clear();
            }
        }

        override public void Add(params INode[] nodes)
        {
            base.Add(nodes);
            for (int i = 0; i < nodes.Length; ++i)
            {
                m_results.Add(Result.Running);
            }
        }

        /// <summary>
        /// Removes the result at the child's index before removing the child, keeping both lists
        /// aligned; the node must be one of the children.
        /// </summary>
        override public void Remove(INode aNode)
        {
            int idx = children.IndexOf(aNode);
            m_results.RemoveAt(idx);
            base.Remove(aNode);
        }

        protected void ResetResults()
        {
            for (int i = 0; i < m_results.Count; ++i)
            {
                m_results[i] = Result.Running;
            }
        }
    }

    public class ParallelOr : IParallel
    {
        public ParallelOr()
        {
            m_results = new List<Result>();
        }

        /// <summary>
        /// Ends as soon as any child has finished. Children are visited in order and the loop
        /// returns at the first finished one, so later children miss that tick. Example with A and
        /// B: if A returns Ended, the results reset and Ended is returned without updating B.
        /// </summary>
        override public Result Update(int deltaMs)
        {
            for (int i = 0; i < children.Count; ++i)
            {
                if (m_results[i] == Result.Running)
                {
                    m_results[i] = children[i].Update(deltaMs);
                }

                if (m_results[i] != Result.Running)
                {
                    ResetResults();
                    return Result.Ended;
                }
            }

            return Result.Running;
        }
    }

    public class ParallelAnd : IParallel
    {
        public ParallelAnd()
        {
            m_results = new List<Result>();
        }

        /// <summary>
        /// Ends once every child has finished; finished children are counted but not updated again.
        /// Example with A, B and C: A ends on tick 1, so finish is 1 and the node keeps Running. B
        /// and C end on tick 2 and A is counted again, so finish is 3, the results reset and Ended
        /// is returned.
        /// </summary>
        override public Result Update(int deltaMs)
        {
            int finish = 0;
            for (int i = 0; i < children.Count; ++i)
            {
                if (m_results[i] == Result.Running)
                {
                    m_results[i] = children[i].Update(deltaMs);
                }

                if (m_results[i] != Result.Running)
                {
                    ++finish;
                }
            }

            if (finish == children.Count)
            {
                ResetResults();
                return Result.Ended;
            }

            return Result.Running;
        }
    }
}
