/*
 * Reads hotfix.dll from the persistent data folder in a coroutine started by Start, loads it into
 * a static ILRuntime AppDomain, registers adapters and bindings, then calls
 * Hotfix.UnityEnterPoint.Run with this GameObject. The order matters: LoadAssembly, then
 * InitializeILRuntime, then the entry call. The static CallILMethod helpers let other code call
 * static script methods by type and method name with string arguments once the domain exists. The
 * dll stream stays in a field until OnDestroy closes it.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using ILRuntime.Runtime.Enviorment;


/// <summary>
/// ILRuntime的入口
/// </summary>
public class ILRuntimeEnterpoint : MonoBehaviour
{
    //App Domain，ILRuntime的入口，最好是在一个单例类中保存，整个游戏全局就一个
    static ILRuntime.Runtime.Enviorment.AppDomain appdomain;

    /// <summary>
    /// Holds the hotfix assembly bytes for the component's lifetime and is closed in OnDestroy.
    /// </summary>
    private MemoryStream msHotfixDll;
    /// <summary>
    /// Passed to LoadAssembly as the symbol stream and closed together with the dll stream.
    /// </summary>
    private MemoryStream msHotfixPdb;

    void Start()
    {
        // Keeps this object across scene loads, so the GameObject handed to Run stays alive.
        DontDestroyOnLoad(gameObject);
        //加载程序集
        StartCoroutine(LoadHotFixAssembly());
    }

    void OnDestroy()
    {
        if (msHotfixDll != null)
        {
            msHotfixDll.Close();
            msHotfixDll = null;
        }
        if (msHotfixPdb != null)
        {
            msHotfixPdb.Close();
            msHotfixPdb = null;
        }
    }


    IEnumerator LoadHotFixAssembly()
    {
        //首先实例化ILRuntime的AppDomain，AppDomain是一个应用程序域，每个AppDomain都是一个独立的沙盒
        appdomain = new ILRuntime.Runtime.Enviorment.AppDomain();
        var hotfixPath = "file://" + Application.persistentDataPath + "/hotfix.dll";
        Debug.Log("hotfixptah=" + hotfixPath);
        {
            UnityWebRequest www = UnityWebRequest.Get(hotfixPath);
            yield return www.SendWebRequest();
            //文件加载错误
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                www.Dispose();
                yield break;
            }
            // The bytes are taken before Dispose, because disposing the request also releases its
            // download handler.
            var bytes = www.downloadHandler.data;

            msHotfixDll = new MemoryStream(bytes);
            www.Dispose();
        }

        // Any exception from LoadAssembly is logged with a fixed message and ends the coroutine.
        // No bindings are registered and Run is never called.
        try
        {
            appdomain.LoadAssembly(msHotfixDll, msHotfixPdb, new ILRuntime.Mono.Cecil.Pdb.PdbReaderProvider());
        }
        catch
        {
            Debug.LogError("加载热更DLL失败，请确保已经通过VS打开Assets/HotfixProject/HotfixProject.sln编译过热更DLL");
            yield break;
        }

        // Registration comes after loading and before the first Invoke, so adapters and bindings
        // exist before hotfix code runs.
        InitializeILRuntime();
        OnHotFixLoaded();
    }

    void InitializeILRuntime()
    {
        #region 注册CLR中的适配器  
        //这里做一些ILRuntime的注册
        ManualCLRBinding.Register(appdomain);
        LitJson.JsonMapper.RegisterILRuntimeCLRRedirection(appdomain);
        #endregion

        #region 注册ILRuntime中的Adapter
        // 这里需要注意，添加完CLRBinding需要重新IL2CPP！
        appdomain.RegisterCrossBindingAdaptor(new MonoBehaviourAdapter());
        #endregion


        #region 注册ILRuntime中的ValueTypeBinder
        appdomain.RegisterValueTypeBinder(typeof(Vector3), new Vector3Binder());
        appdomain.RegisterValueTypeBinder(typeof(Quaternion), new QuaternionBinder());
        appdomain.RegisterValueTypeBinder(typeof(Vector2), new Vector2Binder());
        #endregion


        appdomain.RegisterCrossBindingAdaptor(new CoroutineAdapter());

        ManualDelegateRegister.Register(appdomain);

        ILRuntime.Runtime.Generated.CLRBindings.Initialize(appdomain);
    }

    void OnHotFixLoaded()
    {
        //测试函数调用
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        sw.Start();
        // Calls static Run with no instance, passing this GameObject as its only argument.
        appdomain.Invoke("Hotfix.UnityEnterPoint", "Run", null, gameObject);
        sw.Stop();
        // Logs the elapsed time in seconds; for example, 1500 ms is logged as 1.5.
        UnityEngine.Debug.Log((sw.ElapsedMilliseconds / 1000.0f).ToString());
    }


    /// <summary>
    /// Returns the first adaptor on this object whose script instance has exactly the given
    /// ILRuntime type, or null. Adaptors with no instance are skipped.
    /// </summary>
    MonoBehaviourAdapter.Adaptor GetComponent(ILRuntime.CLR.TypeSystem.ILType type)
    {
        foreach (var i in GetComponents<MonoBehaviourAdapter.Adaptor>())
        {
            if (i.ILInstance != null)
            {
                if (i.ILInstance.Type == type)
                {
                    return i;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Invokes a static script method with one string argument, and does nothing until
    /// LoadHotFixAssembly has created the domain.
    /// </summary>
    public static void CallILMethod_P1(string type, string method, string p1)
    {
        if (appdomain != null)
        {
            appdomain.Invoke(type, method, null, p1);
        }
    }

    /// <summary>
    /// Same as the one-argument helper, with two string arguments.
    /// </summary>
    public static void CallILMethod_P2(string type, string method, string p1, string p2)
    {
        if (appdomain != null)
        {
            appdomain.Invoke(type, method, null, p1, p2);
        }
    }

    /// <summary>
    /// Same as the one-argument helper, with three string arguments.
    /// </summary>
    public static void CallILMethod_P3(string type, string method, string p1, string p2, string p3)
    {
        if (appdomain != null)
        {
            appdomain.Invoke(type, method, null, p1, p2, p3);
        }
    }
}
