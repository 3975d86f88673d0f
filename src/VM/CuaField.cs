/*
 * Reads and writes a field of an interpreted type as a StackObject slot in a CuaInstance, or in
 * the type's static instance, chosen by the field's index. A negative index makes access fall back
 * to reflection on the instance's system base type through a SysField. The object-typed GetValue
 * and SetValue wrap the StackObject paths. Attribute queries match Cecil custom attributes by
 * resolved type, and InitField builds the starting value for a slot.
 */
using System;
using System.Collections.Generic;
using Mono.Cecil;
using System.Reflection;

namespace VM
{
    class CuaField : IField, IMemberInfo, IFieldDirectVisit
    {
        int m_idx;//在类型定义中的顺序，app类型是cecil生成，clr类型是cecil生成，可能跟真是顺序不一致
        CuaType m_instanceType;
        CuaType m_declareType;
        FieldDefinition m_def;
        /// <summary>
        /// Slot index used by the CuaInstance indexer; a negative value means the field has no slot
        /// and is reached through reflection instead.
        /// </summary>
        internal int idx
        {
            get { return m_idx; }
        }

        public string name
        {
            get;
            private set;
        }

        /// <summary>
        /// Decides whether access goes through the instance type's static instance or through the
        /// passed object.
        /// </summary>
        public bool isStatic
        {
            get { return definition.IsStatic; }
        }

        public bool isPrivate
        {
            get { return definition.IsPrivate; }
        }

        public bool isPublic
        {
            get { return definition.IsPublic; }
        }
        public IType fieldType
        {
            get;
            private set;
        }

        public IType declareType
        {
            get { return m_declareType; }
        }

        public CuaType instanceType { get { return m_instanceType; } }
        internal FieldDefinition definition
        {
            get { return m_def; }
        }
        public override string ToString()
        {
            return name;
        }
        /// <summary>
        /// instanceType and declareType are kept apart: static access uses instanceType's static
        /// instance, while type resolution and the env come from declareType.
        /// </summary>
        public CuaField(CuaType instanceType, CuaType declareType, FieldDefinition def, int idx)
        {
            m_instanceType = instanceType;
            m_declareType = declareType;
            m_def = def;
            // Resolved with the declaring type's generic arguments, so a field typed by a generic
            // parameter gets the actual argument type.
            fieldType = declareType.env.GetType(def.FieldType, declareType.gargs, null);
            name = def.Name;
            m_idx = idx;
        } 
        public StackObject __GetValue(object self)
        {
            // For static fields self is ignored; for instance fields self must be a CuaInstance,
            // otherwise the cast gives null and the indexer throws NullReferenceException.
            var instance = isStatic ? m_instanceType.staticInstance : (self as CuaInstance);
            if (m_idx >= 0)
                return instance[m_idx];
            else
            {//一般是不会走到这里的，主字段应该由生成器直接解析成__GetValue2
                var binding = BindingFlags.NonPublic | BindingFlags.Public;
                // Reflection returns nothing unless Static or Instance is set, so the flag is
                // picked from isStatic; Public and NonPublic together match the name whatever its
                // access.
                var field = instance.sysBaseType.GetField(name, binding | (isStatic ? BindingFlags.Static : BindingFlags.Instance));
                // The reflected field is read through a SysField over it.
                var fld = new SysField(m_declareType.env, field);
                // Reads from the wrapped system object, not from the CuaInstance itself.
                return fld.__GetValue(instance.sysObj);
            }
        }


        public void __SetValue(object self, StackObject value)
        {
            // Same target choice as __GetValue; a static write lands in the shared static
            // instance.
            var instance = isStatic ? m_instanceType.staticInstance : (self as CuaInstance);
            if (m_idx >= 0)
                instance[m_idx] = value;
            else
            {//一般是不会走到这里的，主字段应该由生成器直接解析成__GetValue2
                var binding = BindingFlags.NonPublic | BindingFlags.Public;
                var field = instance.sysBaseType.GetField(name, binding | (isStatic ? BindingFlags.Static : BindingFlags.Instance));
                var fld = new SysField(m_declareType.env, field);
                fld.__SetValue(instance.sysObj, value);
            }
        }

        public object GetValue(object self)
        {
            return __GetValue(self).GetValue(false);
        }

        public void SetValue(object self, object value)
        {
            // The plain object is packed into a new StackObject and then stored through the slot
            // or reflection path.
            StackObject item = new StackObject();
            item.SetValue(value);
            __SetValue(self, item);
        }

        /// <summary>
        /// Each attribute's type is resolved with no generic arguments and compared by reference
        /// with the requested type; every match is built with Helper.Make, so two matching
        /// attributes give a two-element array.
        /// </summary>
        public object[] GetCustomAttributes(IType type, bool inherit)
        {
            List<object> res = new List<object>();
            for (int i = 0; i < m_def.CustomAttributes.Count; i++)
            {
                var m = m_def.CustomAttributes[i];
                var tp = m_declareType.env.GetType(m.AttributeType, null, null);
                if (type == tp)
                {
                    res.Add(Helper.Make(type.env, m));
                }
            }
            return res.ToArray();
        }

        /// <summary>
        /// Uses the same type match as GetCustomAttributes but returns at the first hit without
        /// building any attribute object.
        /// </summary>
        public bool IsDefined(IType type, bool inherit)
        {
            List<object> res = new List<object>();
            for (int i = 0; i < m_def.CustomAttributes.Count; i++)
            {
                var m = m_def.CustomAttributes[i];
                var tp = m_declareType.env.GetType(m.AttributeType, null, null);
                if (type == tp)
                {
                    return true;
                }
            }
            return false;
        }

        internal CuaFieldValue InitField()
        {
            var res = new CuaFieldValue();
            res._debugName = name;
            // The type comes from GetFieldType rather than fieldType.
            var ft = m_declareType.env.GetFieldType(definition, m_declareType);
            // Enums are tested before primitives and start as integer 0.
            if (ft.IsEnum)
            {
                res.v.SetIV(0);
            }
            else if(ft.type.IsPrimitive)
            {
                // Each primitive goes to the setter for its storage: 64-bit integers use SetLV,
                // float uses SetFV, double uses SetDV, and the rest use SetIV; any code not listed
                // throws NotImplementedException.
                switch (Helper.GetPrimitiveCode(ft.type))
                {
                    case Helper.PrimitiveCode.Boolean:
                        res.v.SetIV(false);
                        break;
                    case Helper.PrimitiveCode.Byte:
                        res.v.SetIV((byte)0);
                        break;
                    case Helper.PrimitiveCode.Char:
                        res.v.SetIV((char)0);
                        break;
                    case Helper.PrimitiveCode.Double:
                        res.v.SetDV((double)0);
                        break;
                    case Helper.PrimitiveCode.Int16:
                        res.v.SetIV((Int16)0);
                        break;
                    case Helper.PrimitiveCode.UInt16:
                        res.v.SetIV((UInt16)0);
                        break;
                    case Helper.PrimitiveCode.Int32:
                        res.v.SetIV((Int32)0);
                        break;
                    case Helper.PrimitiveCode.UInt32:
                        res.v.SetIV((UInt32)0);
                        break;
                    case Helper.PrimitiveCode.Int64:
                        res.v.SetLV((Int64)0);
                        break;
                    case Helper.PrimitiveCode.UInt64:
                        res.v.SetLV((UInt64)0);
                        break;
                    case Helper.PrimitiveCode.Single:
                        res.v.SetFV((Single)0);
                        break;
                    case Helper.PrimitiveCode.SByte:
                        res.v.SetIV((SByte)0);
                        break;
                    default:
                        throw new System.NotImplementedException();
                }
            }
            else
                res.v.SetValue(ft.IsValueType ? ft.InitObj() : null);

            return res;
        }
    }
}
