/*
 * Maps a protocol object's runtime type to a factory that wraps the object and an argument into an
 * IProto handler, through one shared instance.
 */
using System;
using System.Collections.Generic;
using Net;
using Util;
using garderel;

namespace garderel.vellabex
{
    public class ProtoImpls
    {
        public static readonly ProtoImpls manager = new ProtoImpls();
        private Dictionary<System.Type, System.Func<object, object, IProto>> m_factories = new Dictionary<Type, Func<object, object, IProto>>();
        public void Register(System.Type type, System.Func<object, object, IProto> impl)
        {
            // Dictionary.Add throws if the same type is registered twice.
            m_factories.Add(type, impl);
        }
        public void Unregister()
        {
            m_factories.Clear();
        }
        public IProto GetImpl(object proto, object arg)
        {
            var type = proto.GetType();
            System.Func<object, object, IProto> impl;
            // Only the exact runtime type matches. An unregistered type leaves impl null, so the
            // call throws.
            m_factories.TryGetValue(type, out impl);
            return impl(proto, arg);
        }
    }
}
