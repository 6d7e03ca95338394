/*
 * Debug helper that shows the screen size, toggles pause and saves screenshots as JPG files.
 * OnCapture starts GetT2DPhoto, which hides the main UI and the console button and waits for the
 * end of the frame. It then reads the screen into a texture, writes it under CapturerImages in the
 * working directory and restores the UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ScreenCapturer : MonoBehaviour
{
    public GameObject main;
    public Text swh;
    static string CapturerImagePath = System.Environment.CurrentDirectory + "\\CapturerImages";

    private Texture2D t2dPhoto = null;//保存的截图

    /// <summary>
    /// Set while a capture coroutine runs, so OnCapture ignores repeat clicks.
    /// </summary>
    bool IsTakingPickture = false;


    void ShowConsoleBtn(bool active)
    {
        GameObject console = GameObject.Find("MainCanvas/UpPanel/ConsoleUIBtn");
        if (console)
        {
            console.SetActive(active);
        }
    }
    void onTakingPickture()
    {
        main.SetActive(false);
        ShowConsoleBtn(false);
        IsTakingPickture = true;
    }

    void endTakingPickture()
    {
        main.SetActive(true);
        ShowConsoleBtn(true);
        IsTakingPickture = false;
    }


    void Update()
    {
        swh.text = string.Format("{0}x{1}", Screen.width, Screen.height);
    }

    //暂停或继续
    public void OnPause()
    {
        // Any nonzero scale, such as 0.5, becomes 0; only 0 becomes 1.
        Time.timeScale = Time.timeScale == 0f ? 1 : 0;
    }

    //抓图
    public void OnCapture()
    {
        if (!IsTakingPickture)
        {
            StartCoroutine(GetT2DPhoto());
        }
    }

    IEnumerator GetT2DPhoto() //抓图
    {
        onTakingPickture();
        // ReadPixels needs the finished frame, which is rendered with the UI already hidden.
        yield return new WaitForEndOfFrame();
        //设置T2D大小
        if (t2dPhoto != null)
        {
            Destroy(t2dPhoto);
        }
        t2dPhoto = new Texture2D(Screen.width, Screen.height);

        //读取屏幕图像到T2D中
        t2dPhoto.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);

        //应用像素修改
        t2dPhoto.Apply();
        //获得字节数组
      byte[] photoBytes = t2dPhoto.EncodeToJPG(100);

        // The folder name is the resolution text, for example 1920x1080.
        string path = Path.Combine(CapturerImagePath, swh.text);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        // File names have one-second resolution, so two captures in the same second write to the
        // same file.
        string filePath = path + "/" + System.DateTime.Now.ToString("yyyyMMdd HH-mm-ss") + ".jpg";
        
        Debug.Log(filePath);
        //写文件在指定目录
        File.WriteAllBytes(filePath, photoBytes);
        endTakingPickture();
    }
}
