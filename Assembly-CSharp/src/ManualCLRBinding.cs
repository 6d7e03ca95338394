/*
 * Scans GameObject's public methods and redirects the parameterless generic AddComponent and
 * GetComponent. The redirect handlers call the overloads that take a Type, passing the first
 * generic argument, so that argument may be a hotfix type.
 */
using System;
using UnityEngine;

/// <summary>
/// Hand-written CLR redirections: GameObject.AddComponent&lt;T&gt; and GetComponent&lt;T&gt; must also
/// accept hotfix MonoBehaviour types.
/// </summary>
public static class ManualCLRBinding
{
    public static void Register(ILRuntime.Runtime.Enviorment.AppDomain appdomain)
    {
        foreach (var mi in typeof(GameObject).GetMethods())
        {
            // This filter skips the non-generic overloads, such as AddComponent(Type), which the
            // handlers themselves call.
            if (!mi.IsGenericMethodDefinition || mi.GetParameters().Length != 0)
                continue;
            if (mi.Name == "AddComponent")
                appdomain.RegisterCLRMethodRedirection(mi, AddComponent);
            else if (mi.Name == "GetComponent")
                appdomain.RegisterCLRMethodRedirection(mi, GetComponent);
        }
    }

    static object AddComponent(object instance, object[] args, Type[] genericArguments)
    {
        return ((GameObject)instance).AddComponent(genericArguments[0]);
    }

    static object GetComponent(object instance, object[] args, Type[] genericArguments)
    {
        return ((GameObject)instance).GetComponent(genericArguments[0]);
    }
}
