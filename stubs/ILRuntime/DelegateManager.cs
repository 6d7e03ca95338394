// Stand-in for ILRuntime's DelegateManager: keeps the delegate registrations; hotfix delegates are real CLR delegates here.
using System;
using System.Collections.Generic;

namespace ILRuntime.Runtime.Enviorment
{
    public class DelegateManager
    {
        readonly List<Type> delegates = new List<Type>();
        readonly Dictionary<Type, Func<Delegate, Delegate>> convertors = new Dictionary<Type, Func<Delegate, Delegate>>();

        public void RegisterMethodDelegate<T1>() => delegates.Add(typeof(Action<T1>));

        public void RegisterMethodDelegate<T1, T2>() => delegates.Add(typeof(Action<T1, T2>));

        public void RegisterFunctionDelegate<TResult>() => delegates.Add(typeof(Func<TResult>));

        public void RegisterFunctionDelegate<T1, T2, TResult>() => delegates.Add(typeof(Func<T1, T2, TResult>));

        /// <summary>
        /// The convertor is only stored here; ILRuntime calls it to turn a hotfix delegate into
        /// delegate type T.
        /// </summary>
        public void RegisterDelegateConvertor<T>(Func<Delegate, Delegate> action) => convertors[typeof(T)] = action;
    }
}
