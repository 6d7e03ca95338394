// Stand-in for ILRuntime's ILType and ILTypeInstance: a hotfix type, and an object of it.
using System;

namespace ILRuntime.CLR.TypeSystem
{
    public class ILType
    {
        public ILType(Type type)
        {
            ReflectionType = type;
        }

        public Type ReflectionType { get; }

        public string FullName => ReflectionType.FullName;
    }
}

namespace ILRuntime.Runtime.Intepreter
{
    using ILRuntime.CLR.TypeSystem;

    public class ILTypeInstance
    {
        public ILTypeInstance(ILType type, object clrInstance)
        {
            Type = type;
            CLRInstance = clrInstance;
        }

        public ILType Type { get; }

        /// <summary>The hotfix object itself: the stand-in runs hotfix code as CLR code.</summary>
        public object CLRInstance { get; }
    }
}
