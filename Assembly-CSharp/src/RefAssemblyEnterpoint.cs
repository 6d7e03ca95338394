/*
 * Runs hotfix.dll as an ordinary .NET assembly through reflection. Start launches a coroutine that
 * reads the file from the persistent data folder, loads its bytes, creates a
 * Hotfix.UnityEnterPoint instance and calls its Run method with this GameObject. The assembly is
 * kept in a static field, so the CallRefMethod helpers can later create a named type and call a
 * named method with string arguments.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 通过反射加载热更程序集的入口
/// </summary>
public class RefAssemblyEnterpoint : MonoBehaviour
{
    /// <summary>
    /// Stays null when the read fails, and then the static helpers do nothing.
    /// </summary>
    static Assembly assembly = null;
    void Start()
    {
        StartCoroutine(LoadHotFixAssembly());
    }

    IEnumerator LoadHotFixAssembly()
    {

        string URL = "file://" + Application.persistentDataPath + "/hotfix.dll";
        UnityWebRequest www = UnityWebRequest.Get(URL);
        yield return www.SendWebRequest();
        // Network and HTTP errors are logged both to the console and on screen, and nothing is
        // loaded.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("DLL 出错:" + www.error + " URL=" + URL);
            ScreenLogPrinter.Log("DLL 出错:" + www.error + " URL=" + URL);
        }
        else
        {
            assembly = Assembly.Load(www.downloadHandler.data);
            //通过反射创建类和方法调用
            object instance = assembly.CreateInstance("Hotfix.UnityEnterPoint");
            MethodInfo mi = assembly.GetType("Hotfix.UnityEnterPoint").GetMethod("Run");
            mi.Invoke(instance, new object[] { gameObject });
        }

    }

    IEnumerator LoadHotFixAssemblyEx()
    {
        // Reads the file synchronously from streaming assets. Failures while loading or looking up
        // the method happen outside the try, so they propagate.
        Assembly hotfixAssembly = Assembly.Load(File.ReadAllBytes(Application.streamingAssetsPath + "/hotfix.dll"));
        object instance = hotfixAssembly.CreateInstance("Hotfix.UnityEnterPoint");
        MethodInfo mi = hotfixAssembly.GetType("Hotfix.UnityEnterPoint").GetMethod("Run");


        try
        {
            // Reflection wraps exceptions thrown by Run in TargetInvocationException, so the
            // logged message is the wrapper's message.
            object result = mi.Invoke(instance, new object[] { gameObject });
            Debug.Log(string.Format("LoadHotFixAssembly: {0}", result));
        }
        catch (Exception ex)
        {
            Debug.Log("LoadHotFixAssembly: " + ex.Message);
        }
        yield return null;
    }
    public static void CallRefMethod_P1(string type, string method, string p1)
    {
        if (assembly != null)
        {
            // Each call creates a fresh instance, so no instance state carries over between calls.
            object instance = assembly.CreateInstance(type);
            assembly.GetType(type).GetMethod(method).Invoke(instance, new object[] { p1 });
        }
    }
    public static void CallRefMethod_P2(string type, string method, string p1, string p2)
    {
        if (assembly != null)
        {
            object instance = assembly.CreateInstance(type);
            assembly.GetType(type).GetMethod(method).Invoke(instance, new object[] { p1, p2 });
        }
    }
}
