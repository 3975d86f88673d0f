/*
 * Wraps a reflected .NET field so the VM can read and write it through its own field interfaces,
 * moving values between CLR objects and StackObject slots. The Env resolves the field's type and
 * declaring type once, at construction. Redirect makes a copy that reports a different declaring
 * type but shares the same FieldInfo. Every read and write first swaps a CuaInstance receiver for
 * its sysObj, so reflection always sees the underlying CLR object.
 */
namespace VM
{
    using System;
    using System.Reflection;

    internal class SysField : IField, IMemberInfo, IFieldDirectVisit, IRedirectTypeSpecify<SysField>
    {
        FieldInfo m_def;
        IType m_fieldType;
        IType m_declareType;

        public bool isStatic { get { return m_def.IsStatic; } }
        public bool isPrivate { get { return m_def.IsPrivate; } }
        public bool isPublic { get { return m_def.IsPublic; } }

        public string name { get { return m_def.Name; } }

        public IType fieldType { get { return m_fieldType; } }
        public IType declareType { get { return m_declareType; } }

        public override string ToString()
        {
            return name;
        }

        SysField() { }

        public SysField(Env env, FieldInfo field)
        {
            m_def = field;
            m_fieldType = env.GetType(field.FieldType);
            m_declareType = env.GetType(field.DeclaringType);
        }

        /// <summary>
        /// The copy uses the private constructor to skip Env lookups. It keeps m_def and
        /// m_fieldType and replaces only the declaring type.
        /// </summary>
        SysField IRedirectTypeSpecify<SysField>.Redirect(SysTypeSpecify specify)
        {
            return new SysField() { m_declareType = specify, m_def = m_def, m_fieldType = m_fieldType };
        }

        public StackObject __GetValue(object self)
        {
            if(self is CuaInstance)
            {
                self = ((CuaInstance)self).sysObj;
            }
            // For a static field, reflection ignores self, so null is acceptable here.
            var val = m_def.GetValue(self);
            StackObject result = default(StackObject);
            result.SetValue(val);
            return result;
        }
        public void __SetValue(object self, StackObject value)
        {
            if (self is CuaInstance)
            {
                self = ((CuaInstance)self).sysObj;
            }
            // Int and Long go through Helper.ToSystemObj with the field's CLR type, and Float and
            // Double are passed unchanged. A value of any other VT writes nothing.
            switch (value.VT)
            {
                case ValueTypes.Int:
                    // The Env is taken from declareType, so a redirected copy converts using its
                    // SysTypeSpecify's Env.
                    m_def.SetValue(self, Helper.ToSystemObj(declareType.env, value.I, m_def.FieldType));
                    break;
                case ValueTypes.Long:
                    m_def.SetValue(self, Helper.ToSystemObj(declareType.env, value.L, m_def.FieldType));
                    break;
                case ValueTypes.Float:
                    m_def.SetValue(self, value.F);
                    break;
                case ValueTypes.Double:
                    m_def.SetValue(self, value.D);
                    break;
                case ValueTypes.Object:
                    {
                        object val = Helper.ToSystemObj(declareType.env, value.GetValue(false), m_def.FieldType);
                        m_def.SetValue(self, val);
                        break;
                    }
            }
        }

        public object GetValue(object self)
        {
            return __GetValue(self).GetValue(false);
        }

        public void SetValue(object self, object value)
        {
            // Wrapping the boxed value in a StackObject routes it through the same per-VT
            // conversion as VM writes.
            StackObject sobj = default(StackObject);
            sobj.SetValue(value);
            __SetValue(self, sobj);
        }

        public object[] GetCustomAttributes(IType type, bool inherit)
        {
            // With inherit false, only an attribute type equal to declareType is looked up. Any
            // other type gets Helper.NullObjs (or false in IsDefined).
            if(inherit || type == declareType)
            {
                return m_def.GetCustomAttributes(type.type, inherit);
            }
            else
                return Helper.NullObjs;
        }

        public bool IsDefined(IType type, bool inherit)
        {
            if(inherit || type == declareType)
            {
                return m_def.IsDefined(type.type, inherit);
            }
            return false;
        }
    }
}
