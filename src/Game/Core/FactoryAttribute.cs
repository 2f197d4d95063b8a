/*
 * A class-level attribute that stores a key object and a singleton flag, which is false unless it
 * is passed.
 */
using System;

namespace Game.Core
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FactoryAttribute : Attribute
    {
        public readonly object _keyType;
        public readonly bool _isSingleton;
        public FactoryAttribute(object type, bool isSingleton = false)
        {
            _keyType = type;
            _isSingleton = isSingleton;
        }
    }
}
