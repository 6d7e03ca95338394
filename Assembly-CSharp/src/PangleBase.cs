/*
 * Abstract holder of an SDK version constant and two delegate types: an initializer that takes a
 * callback, and the callback reporting success with a message.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class PangleBase
{
    public const string PangleSdkVersion = "3.5.0.0";
    public delegate void InitializeSDK(PangleInitializeCallBack callback);
    public delegate void PangleInitializeCallBack(bool success, string message);
}
