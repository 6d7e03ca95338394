/*
 * Holds app-wide constants: the game and store names, the hotfix DLL with its entry class and
 * method, and the selected language, where languageId indexes languages.
 */
using UnityEngine;

public static class AppConfig {

    public const string target_GameName = "village0831";
    public const string target_AppStore_Name = "self";
    private static string target_AppStore_Url;
    private static string target_AppStore_Desc;

    //hotfix dll pamrams field start
    public const string DLLName = "hotfix";
    public const string EnterpointClass = "Hotfix.UnityEnterPoint";
    public const string EnterpointMethod = "Run";
    //hotfix dll pamrams field end

    public static int languageId = 0;
    public static string[] languages = new string[2] { "cn", "tn" };
    /// <summary>
    /// Throws IndexOutOfRangeException unless languageId is 0 or 1.
    /// </summary>
    public static string languageName { get { return languages[languageId]; } }
}
