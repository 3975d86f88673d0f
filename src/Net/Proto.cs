/*
 * Defines the HTTP-style envelope proto and Protos, the factory that maps proto ids to types and
 * back. Protos.Decode reads an id, allocates the matching object and lets it read its own body.
 * Encode writes the type's registered id followed by the object's body. Objects come from an
 * optional cache allocator, or from Activator when none is given, and Free returns them to that
 * cache. The most recently constructed Protos becomes the static manager.
 */
using System;
using System.Collections.Generic;
using Util;

namespace Net
{
    public class HttpProto : ISerializable, IDisposable
    {
        public const int PID = 1;
        public const int COMPRESS = 1;
        public const int HeaderVersion = 1;
        public int code;
        public int oper;

        public int pId
        {
            get
            {
                return PID;
            }
        }

        public List<KeyValuePair<int, int>> headers = new List<KeyValuePair<int, int>>();
        public List<object> protos = new List<object>();
        public void Dispose()
        {
            protos.Clear();
        }

        /// <summary>
        /// A nonzero code is written alone as an error reply; only code 0 carries oper, the header
        /// pairs and the protos.
        /// </summary>
        public void Write(IStream os)
        {
            os.WriteInt32(code);
            if (code == 0)
            {
                os.WriteInt32(oper);
                os.WriteInt32(headers.Count);
                for (int i = 0; i < headers.Count; ++i)
                {
                    KeyValuePair<int, int> kp = headers[i];
                    os.WriteInt32(kp.Key);
                    os.WriteInt32(kp.Value);
                }
                os.WriteInt32(protos.Count);
                for (int i = 0; i < protos.Count; ++i)
                {
                    NetHelper.Encode(protos[i], os);
                }
            }
        }
        public void Read(IStream os)
        {
            code = os.ReadInt32();
            if (code == 0)
            {
                oper = os.ReadInt32();
                int kpSize = os.ReadInt32();
                for (int i = 0; i < kpSize; ++i)
                {
                    int k = os.ReadInt32();
                    int v = os.ReadInt32();
                    headers.Add(new KeyValuePair<int, int>(k, v));
                }
                kpSize = os.ReadInt32();
                // When oper has the COMPRESS bit set, the proto count is read but no protos are
                // decoded, so their bytes stay unread in the stream. For example, oper 3 has the
                // bit and oper 2 does not.
                if ((oper & COMPRESS) != COMPRESS)
                {
                    for (int i = 0; i < kpSize; ++i)
                    {
                        protos.Add(NetHelper.Decode(os));
                    }
                }
            }
        }
    }

    public class Protos : IProtoFactory
    {
        public static Protos manager
        {
            get;
            private set;
        }

        Dictionary<int, Object> m_Id2Proto = new Dictionary<int, Object>();

        Dictionary<Object, int> m_Proto2Id = new Dictionary<Object, int>();

        IProtoCacheAlloc m_cacheAlloc;

        public Protos(IProtoCacheAlloc cacheAlloc = null)
        {
            manager = this;
            m_cacheAlloc = cacheAlloc;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id or on a type registered twice, so each id and
        /// each type may be registered only once.
        /// </summary>
        public void Register(int pId, Type type)
        {
            m_Id2Proto.Add(pId, type);
            m_Proto2Id.Add(type, pId);
        }

        public virtual void Unregister()
        {
            m_Id2Proto.Clear();
            m_Proto2Id.Clear();
        }

        /// <summary>
        /// The built-in envelope and lockstep ids resolve without registration. Any other id must
        /// be registered, otherwise GetTypeUseID yields null, and with no cache allocator
        /// Activator.CreateInstance throws on the null type.
        /// </summary>
        public object Alloc(int pId)
        {
            switch (pId)
            {
                case HttpProto.PID: return Alloc(pId, typeof(HttpProto));
                case RouteProto.PID: return Alloc(pId, typeof(RouteProto));
                case 4: return Alloc(pId, typeof(Rpc));
                case LockStepReconnect.PID:return Alloc(pId, typeof(LockStepReconnect));
                case LockStep.PID: return Alloc(pId, typeof(LockStep));
                default: return Alloc(pId, GetTypeUseID(pId));
            }

        }
        
        /// <summary>
        /// Looks T up in the registry only, so an unregistered T gives null even for the built-in
        /// protos.
        /// </summary>
        public T Alloc<T>() where T : class, new()
        {
            Type type = typeof(T);
            int pId;
            if (m_Proto2Id.TryGetValue(type, out pId))
            {
                return Alloc(pId, type) as T;
            }
            return default(T);
        }

        object Alloc(int pId, Type type)
        {
            if (m_cacheAlloc != null) return m_cacheAlloc.Alloc(pId, type);
            else return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Without a cache allocator, or for an unregistered type, the object is simply dropped.
        /// </summary>
        public void Free(object proto)
        {
            if (m_cacheAlloc != null)
            {
                int pId;
                if (m_Proto2Id.TryGetValue(proto.GetType(), out pId))
                {
                    m_cacheAlloc.Free(pId, proto);
                }
            }
        }
        public Type GetTypeUseID(int pId)
        {
            Object o;
            m_Id2Proto.TryGetValue(pId, out o);
            return (Type)o;
        }

        public int GetIDUseType(Type type)
        {
            int pId;
            if (m_Proto2Id.TryGetValue(type, out pId)) return pId;
            return -1;
        }

        public Object Decode(IStream ms)
        {
            Object proto;
            try
            {
                proto = Alloc(ms.ReadInt32()) as ISerializable;
                (proto as ISerializable).Read(ms);
                return proto;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// An unregistered type is written with id -1. If writing fails, the stream is truncated to
        /// zero length and the error is logged rather than rethrown, so callers see an empty stream
        /// instead of an exception.
        /// </summary>
        public void Encode(object proto, IStream ms)
        {

            int pid = GetIDUseType(proto.GetType());
            try
            {
                ms.WriteInt32(pid);
                (proto as ISerializable).Write(ms);
            }
            catch (Exception e)
            {
                ms.SetLength(0);
                Logger.Instance.Error(e.Message, e);
            }
        }

    }
}
