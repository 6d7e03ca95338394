/*
 * Wraps a hotfix iterator in a CLR object that Unity can step. CreateCLRInstance makes one Adaptor
 * for each hotfix instance. Every member of that Adaptor then forwards to the iterator taken from
 * the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using AppDomain = ILRuntime.Runtime.Enviorment.AppDomain;

/// <summary>
/// Lets a hotfix iterator method be passed to StartCoroutine: the Adaptor is the IEnumerator Unity
/// steps, and it steps the hotfix iterator.
/// </summary>
public class CoroutineAdapter : CrossBindingAdaptor
{
    public override Type BaseCLRType => null;

    /// <summary>
    /// BaseCLRType is null and BaseCLRTypes lists the three interfaces, so a hotfix class that
    /// implements them is matched to this adaptor.
    /// </summary>
    public override Type[] BaseCLRTypes => new[] { typeof(IEnumerator<object>), typeof(IEnumerator), typeof(IDisposable) };

    public override Type AdaptorType => typeof(Adaptor);

    public override object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance)
    {
        return new Adaptor(appdomain, instance);
    }

    public class Adaptor : IEnumerator<object>, IEnumerator, IDisposable
    {
        readonly IEnumerator<object> iterator;

        public Adaptor(AppDomain appdomain, ILTypeInstance instance)
        {
            AppDomain = appdomain;
            ILInstance = instance;
            // The cast is done once here and reused by every call. It throws InvalidCastException
            // if CLRInstance is not an IEnumerator<object>.
            iterator = (IEnumerator<object>)instance.CLRInstance;
        }

        public AppDomain AppDomain { get; }

        public ILTypeInstance ILInstance { get; }

        public object Current => iterator.Current;

        public bool MoveNext() => iterator.MoveNext();

        public void Reset() => iterator.Reset();

        public void Dispose() => iterator.Dispose();
    }
}
