/*
 * Holds the app's local settings. StudentID, Password and Token are read from PlayerPrefs on first
 * access and cached in static fields. The StudentID and Token setters update the cache and write
 * to PlayerPrefs. The file also holds the HTTP base addresses, a message timeout and the local
 * scene asset-bundle path.
 */
using UnityEngine;

public static class LocalConfig
{
    private static string studentID;
    public const int StudentIDLength = 4;

    public static string StudentID {
        get {
            // null means not loaded yet; after the first read the value is a string, empty by
            // default, so later reads skip PlayerPrefs.
            if(studentID==null)
                studentID = PlayerPrefs.GetString("_StudentID_", "");
            return studentID;
        }
        set {
            studentID = value;
            // PlayerPrefs writes are kept by Unity and saved to disk on PlayerPrefs.Save or on a
            // normal quit.
            PlayerPrefs.SetString("_StudentID_", value);
        }
    }

    private static string password;
    public const int MinPasswordLength = 1;

    public static string Password
    {
        get {
            if (password == null)
                password = PlayerPrefs.GetString("_Password_", "");
            return password;
        }
        set {
            password = value;
            // Kept in memory only: PlayerPrefs is plain text, so a stored copy is removed.
            PlayerPrefs.DeleteKey("_Password_");
        }
    }
        
    private static string token;
    public static string Token
    {
        get {
            if (token == null)
                token = PlayerPrefs.GetString("_Token_", "YOUR_DEFAULT_TOKEN");
            return token;
        }
        set {
            token = value;
            PlayerPrefs.SetString("_Token_", value);
        }
    }

    public const string HttpHost = "http://192.168.0.107/WuLiXianXiangFangZhen/";
    public const string HttpRequestUrl = "http://192.168.0.107/WuLiXianXiangFangZhen/";
    public const string HttpHostABs = "http://192.168.0.107/WuLiXianXiangFangZhen/Abs";
    public const float HttpMsgTimeOut = 20.0f;

    public static string HttpHostSceneABs
    {
        get
        {
            // Built from Application.streamingAssetsPath, so it is a local path to the build's
            // streaming assets and not an HTTP address.
            return Application.streamingAssetsPath + "/SceneABs";
        }
    }
}
