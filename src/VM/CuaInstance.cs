// Stand-in for the Cua VM's script objects: a script object is a plain .NET object of the script
// assembly, and a CuaInstance is the handle host code and the bridges hold it by.
namespace VM
{
    using System;
    using System.Collections.Generic;

    public class CuaInstance
    {
        readonly List<StackObject> m_slots = new List<StackObject>();

        internal CuaInstance(CuaType type, object sysObj)
        {
            this.type = type;
            this.sysObj = sysObj;
            Type baseType = type.type;
            while (baseType != null && baseType.Assembly == type.type.Assembly) baseType = baseType.BaseType;
            sysBaseType = baseType;
        }

        public IType type { get; private set; }

        /// <summary>
        /// The script object itself.
        /// </summary>
        public object sysObj { get; private set; }

        /// <summary>
        /// The nearest host type the script type derives from.
        /// </summary>
        public Type sysBaseType { get; private set; }

        /// <summary>
        /// Slots for fields the VM keeps itself; they start empty and grow on write.
        /// </summary>
        internal StackObject this[int index]
        {
            get { return index < m_slots.Count ? m_slots[index] : default(StackObject); }
            set
            {
                while (m_slots.Count <= index) m_slots.Add(default(StackObject));
                m_slots[index] = value;
            }
        }

        public override string ToString()
        {
            return type + " : " + sysObj;
        }
    }

    /// <summary>
    /// A field slot's starting value.
    /// </summary>
    internal class CuaFieldValue
    {
        internal StackObject v;
        internal string _debugName;
    }

    /// <summary>
    /// A host class that presents a script object as one host interface; Env makes one when a
    /// script object reaches host code typed as that interface.
    /// </summary>
    public interface ICrosserBridge
    {
        void Create(CuaInstance inst);
    }
}
