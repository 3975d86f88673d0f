/*
 * Keeps lists of listener delegates and broadcasts to them. TParamActions stores entries in a
 * linked list in which Rmv only flags an entry. Each subclass's Fire drops flagged entries as it
 * walks and calls the rest in insertion order with its own arguments. Adding a delegate that is
 * already listed clears its flag instead of appending a copy. TListener is a plainer
 * duplicate-free list whose removal takes effect at once.
 */
using System;
using System.Collections.Generic;

namespace Util
{
    public class TParamActions<[ExtraConstraints.DelegateConstraint] T> where T : class
    {
        protected class Param
        {
            public T act;
            public bool deprecated;
        }

        protected readonly LinkedList<Param> m_delegators = new LinkedList<Param>();
        //监听。
        public void Add(T act)
        {
            // Delegates are compared with the Delegate equality operator, so a second delegate for
            // the same method and target matches the existing entry and keeps its place in the
            // list.
            Delegate d = act as Delegate;
            for (var node = m_delegators.First; node != null; node = node.Next)
            {
                if (d == node.Value.act as Delegate)
                {
                    node.Value.deprecated = false;
                    return;
                }
            }
            m_delegators.AddLast(new Param() { act = act, deprecated = false });
        }
        /// <summary>
        /// 销毁监听。
        /// </summary>
        public void Rmv(T act)
        {
            // An unknown delegate is ignored; a matched entry is only physically removed by the
            // next Fire.
            Delegate d = act as Delegate;
            for (var node = m_delegators.First; node != null; node = node.Next)
            {
                if (d == node.Value.act as Delegate)
                {
                    node.Value.deprecated = true;
                    return;
                }
            }
        }
        public void Clear()
        {
            m_delegators.Clear();
        }
        /// <summary>
        /// Counts flagged entries too, so it stays false after Rmv has removed every listener,
        /// until a Fire purges them.
        /// </summary>
        public bool empty { get { return m_delegators.Count <= 0; } }
    }

    public class ParamActions : TParamActions<Action>
    {
        //广播
        public void Fire()
        {
            // The next node is read before the call, so a listener may Rmv itself or others during
            // the broadcast; entries flagged before the walk reaches them are skipped and dropped.
            var node = m_delegators.First;
            while (node != null)
            {
                var temp = node;
                node = node.Next;
                if (temp.Value.deprecated)
                {
                    m_delegators.Remove(temp);
                    continue;
                }
                temp.Value.act();
            }
        }
    }
    public class Param1Actions<TSender> : TParamActions<Action<TSender>>
    {
        //广播
        public void Fire(TSender sender)
        {
            var node = m_delegators.First;
            while (node != null)
            {
                var temp = node;
                node = node.Next;
                if (temp.Value.deprecated)
                {
                    m_delegators.Remove(temp);
                    continue;
                }
                temp.Value.act(sender);
            }
        }
    }
    public class Param2Actions<TSender, TArg> : TParamActions<Action<TSender, TArg>>
    {
        //广播
        public void Fire(TSender sender, TArg args)
        {
            var node = m_delegators.First;
            while (node != null)
            {
                var temp = node;
                node = node.Next;
                if (temp.Value.deprecated)
                {
                    m_delegators.Remove(temp);
                    continue;
                }
                temp.Value.act(sender, args);
            }
        }
    }
    public class Param3Actions<TSender, TArg0, TArg1> : TParamActions<Action<TSender, TArg0, TArg1>>
    {
        //广播
        public void Fire(TSender sender, TArg0 arg0, TArg1 arg1)
        {
            var node = m_delegators.First;
            while (node != null)
            {
                var temp = node;
                node = node.Next;
                if (temp.Value.deprecated)
                {
                    m_delegators.Remove(temp);
                    continue;
                }
                temp.Value.act(sender, arg0, arg1);
            }
        }
    }

    public class TListener<T> where T : class
    {
        public readonly LinkedList<T> list = new LinkedList<T>();
        //监听。
        public void Add(T act)
        {
            // Find uses the default equality of T, so an item already present is not added a
            // second time.
            var node = list.Find(act);
            if (node == null)
            {
                list.AddLast(act);
            }
        }

        /// <summary>
        /// 销毁监听。
        /// </summary>
        public void Rmv(T act)
        {
            list.Remove(act);
        }

        public void Foreach(Action<T> fa)
        {
            var node = list.First;
            while (node != null)
            {
                // Reading the next node first lets fa remove the current item from the list.
                var temp = node;
                node = node.Next;
                fa(temp.Value);
            }
        }
    }
}
