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
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError("DLL 出错:" + www.error + " URL=" + URL);
            ScreenLogPrinter.Log("DLL 出错:" + www.error + " URL=" + URL);
        }
        else
        {
            assembly = Assembly.Load(www.downloadHandler.data);
            //通过反射创建类和方法调用
            object aObj = assembly.CreateInstance("Hotfix.UnityEnterPoint");
            MethodInfo mi = assembly.GetType("Hotfix.UnityEnterPoint").GetMethod("Run");
            mi.Invoke(aObj, new object[] { gameObject });
        }

    }

    IEnumerator LoadHotFixAssemblyEx()
    {
        Assembly assembly1 = Assembly.Load(File.ReadAllBytes(Application.streamingAssetsPath + "/hotfix.dll"));
        object aObj1 = assembly1.CreateInstance("Hotfix.UnityEnterPoint");
        MethodInfo mi1 = assembly1.GetType("Hotfix.UnityEnterPoint").GetMethod("Run");


        try
        {
            object rev = mi1.Invoke(aObj1, new object[] { gameObject });
            Debug.Log(string.Format("LoadHotFixAssembly: {0}", rev));
        }
        catch (Exception ex)
        {
            Debug.Log("LoadHotFixAssembly: " + ex.Message);
        }
        yield return null;
    }
    public static void CallRefMethod_P1(string c, string method, string p1)
    {
        if (assembly != null)
        {
            object aObj = assembly.CreateInstance(c);
            assembly.GetType(c).GetMethod(method).Invoke(aObj, new object[] { p1 });
        }
    }
    public static void CallRefMethod_P2(string c, string method, string p1, string p2)
    {
        if (assembly != null)
        {
            object aObj = assembly.CreateInstance(c);
            assembly.GetType(c).GetMethod(method).Invoke(aObj, new object[] { p1, p2 });
        }
    }
}
