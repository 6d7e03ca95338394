// Stand-in for ILRuntime's AppDomain: runs the hotfix assembly through System.Reflection instead of an IL interpreter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ILRuntime.Mono.Cecil.Cil;

namespace ILRuntime.Runtime.Enviorment
{
    /// <summary>
    /// Redirects a CLR method the hotfix code calls. The stand-in calls CLR methods directly, so
    /// redirections are only kept.
    /// </summary>
    public delegate object CLRRedirectionDelegate(object instance, object[] args, Type[] genericArguments);

    public class AppDomain
    {
        Assembly assembly;
        readonly List<CrossBindingAdaptor> adaptors = new List<CrossBindingAdaptor>();
        readonly Dictionary<Type, ValueTypeBinder> valueTypeBinders = new Dictionary<Type, ValueTypeBinder>();
        readonly Dictionary<MethodBase, CLRRedirectionDelegate> redirections = new Dictionary<MethodBase, CLRRedirectionDelegate>();

        public DelegateManager DelegateManager { get; } = new DelegateManager();

        public void LoadAssembly(Stream dll, Stream pdb, ISymbolReaderProvider symbolReader)
        {
            assembly = pdb == null ? Assembly.Load(ReadAll(dll)) : Assembly.Load(ReadAll(dll), ReadAll(pdb));
        }

        static byte[] ReadAll(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Calls the static or instance method of the loaded assembly's type, choosing the overload
        /// that takes the arguments. Returns null when the type or method is not there.
        /// </summary>
        public object Invoke(string type, string method, object instance, params object[] p)
        {
            var t = assembly?.GetType(type);
            if (t == null)
                return null;
            p ??= Array.Empty<object>();
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            var m = t.GetMethods(flags).FirstOrDefault(mi => mi.Name == method && Accepts(mi.GetParameters(), p));
            if (m == null)
                return null;
            if (instance is Intepreter.ILTypeInstance il)
                instance = il.CLRInstance;
            try
            {
                return m.Invoke(m.IsStatic ? null : instance, p);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static bool Accepts(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length)
                return false;
            for (int i = 0; i < ps.Length; i++)
            {
                var pt = ps[i].ParameterType;
                if (args[i] == null ? pt.IsValueType && Nullable.GetUnderlyingType(pt) == null : !pt.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor)
        {
            adaptors.Add(adaptor);
        }

        public void RegisterValueTypeBinder(Type t, ValueTypeBinder binder)
        {
            valueTypeBinders[t] = binder;
        }

        public void RegisterCLRMethodRedirection(MethodBase mi, CLRRedirectionDelegate func)
        {
            if (mi != null)
                redirections[mi] = func;
        }
    }
}
