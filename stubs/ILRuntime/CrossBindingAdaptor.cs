// Stand-in for ILRuntime's CrossBindingAdaptor: describes how a hotfix type inherits a CLR type.
using System;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    public abstract class CrossBindingAdaptor
    {
        /// <summary>The CLR type the hotfix type inherits; null when BaseCLRTypes names several.</summary>
        public abstract Type BaseCLRType { get; }

        public virtual Type[] BaseCLRTypes => null;

        public abstract Type AdaptorType { get; }

        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }
}
