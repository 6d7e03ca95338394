/*
 * On Start, logs an error saying the development scene is running under ILRuntime, then removes
 * this component.
 */
using UnityEngine;
using Coldfix;

public class DevelopEnterpoint : MonoBehaviour
{
    static string updateHttpPHPUrl = "";
    static string updateHttpResUrl = "";
    private static bool inited = false;

    const int VersionList_Line_Length = 4;

    void Start()
    {
        Debug.LogError("当前为开发场景，但是环境为：ILRUNTIME");
        Destroy(this);
    }
}
