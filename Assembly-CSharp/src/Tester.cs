/*
 * Fetches version text over HTTP in a coroutine started by name in Start. On success it shows the
 * body in the Text; otherwise it logs the response code and the error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Tester : MonoBehaviour
{
    public Text tester;
    void Start()
    {
        StartCoroutine("url");
    }
    IEnumerator url() {
        string URL = "http://192.168.3.132/vali/php/getversion.php?platform=iOS";
        UnityWebRequest www = UnityWebRequest.Get(URL);
        yield return www.SendWebRequest();
        // isHttpError covers responses with status codes of 400 and above.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(string.Format("下载更新文件出错！ responseCode={0} error={1} URL={2}", www.responseCode, www.error, URL));
        }
        else
        {
            // The ?? "" keeps the log call from getting a null text.
            Debug.Log(www.downloadHandler.text ?? "");
            tester.text = www.downloadHandler.text;
        }
        www.Dispose();
    }
}
