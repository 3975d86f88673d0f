/*
 * Recycles protocol objects by protocol id so they can be reused instead of recreated. The static
 * constructor registers one structor per id, which sets that id's cache capacity and how an object
 * is reset before reuse. Alloc takes an object from that cache or creates a new instance of the
 * given type. Free resets and stores objects until the cache is full. Ids without a structor are
 * never cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garderel.vellabex;


namespace Net
{
    /// <summary>
    /// Casts the freed object to T; an object of any other type makes the cast throw.
    /// </summary>
    abstract class IProtoStructor<T> : IProtoStructor
    {
        public abstract int PId { get; }
        public int MaxSize { get; private set; }

        public IProtoStructor(int maxSize)
        {
            this.MaxSize = maxSize;
        }

        public void Destructor(object t)
        {
            DestructorImpl((T)t);
        }

        protected abstract void DestructorImpl(T t);
    }

    public class ProtoCacher: IProtoCacheAlloc
    {
        static Dictionary<int, IProtoStructor> m_structors = new Dictionary<int, IProtoStructor>();
        static Dictionary<int, Util.CVector<object>> m_cached = new Dictionary<int, Util.CVector<object>>();

        static ProtoCacher()
        {
            AddStructor(new vellabex.structor.LockStepStructor(256));
            AddStructor(new vellabex.structor.GMapQuesReplyReportStructor(256));
            AddStructor(new vellabex.structor.GMapRaxPlaceStructor(256));
            AddStructor(new vellabex.structor.GMapSkillCastReportStructor(32));
        }

        /// <summary>
        /// Dictionary.Add throws if two structors report the same PId.
        /// </summary>
        static void AddStructor(IProtoStructor structor)
        {
            m_structors.Add(structor.PId, structor);
            m_cached.Add(structor.PId, new Util.CVector<object>(structor.MaxSize));
        }


        public object Alloc(int pId, Type type)
        {
            var cachedProto = GetFromCache(pId);
            if (cachedProto != null) return cachedProto;

            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// A full cache or an unregistered id drops the object, and the reset runs only when the
        /// object will be stored. One lock over the whole cache dictionary serialises Free and
        /// GetFromCache for every id.
        /// </summary>
        public void Free(int pId, object proto)
        {
            IProtoStructor structor;

            if (m_structors.TryGetValue(pId, out structor))
            {
                lock (m_cached)
                {
                    var cached = m_cached[pId];
                    if (cached.Count < structor.MaxSize)
                    {
                        structor.Destructor(proto);
                        cached.Add(proto);
                    }
                }
            }
        }

        private object GetFromCache(int pId)
        {
            IProtoStructor structor;
            if (m_structors.TryGetValue(pId, out structor))
            {
                lock (m_cached)
                {
                    var cached = m_cached[pId];
                    var obj = cached.Pop();
                    if (obj != null)
                    {
                        return obj;
                    }
                }
            }

            return null;
        }
    }
}
