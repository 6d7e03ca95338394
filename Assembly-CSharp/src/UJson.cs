/*
 * Serializable base that gives subclasses JSON through JsonUtility: ToJson serializes the
 * instance's serializable fields, and subclasses use _FromJson to build typed instances.
 */
using System;
using UnityEngine;

[Serializable]
public class UJson 
{
    public string ToJson {
        get {
            return JsonUtility.ToJson(this);
        }
    }

    protected static T _FromJson<T>(string json) {
        return JsonUtility.FromJson<T>(json);
    }
}
