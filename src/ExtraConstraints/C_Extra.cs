/*
 * Declares two marker attributes that may be placed only on generic type parameters; neither holds
 * any state, and the Type passed to their second constructors is not stored.
 */
using System;

namespace ExtraConstraints
{
    //委托类型，必出现在泛型类型的声明中
    [AttributeUsage(AttributeTargets.GenericParameter)]
    public class DelegateConstraintAttribute : Attribute
    {
        public DelegateConstraintAttribute()
        {
        }
        public DelegateConstraintAttribute(Type type)
        {
        }
    }

    //枚举类型，必出现在泛型类型的声明中
    [AttributeUsage(AttributeTargets.GenericParameter)]
    public class EnumConstraintAttribute : Attribute
    {
        public EnumConstraintAttribute()
        {
        }
        public EnumConstraintAttribute(Type type)
        {
        }
    }
}
