/*
 * Runs a debug overlay that is shown only when the PlayerPrefs key "OpenGM" holds 1. Start builds
 * a fixed block of branch, version and quality settings. While the overlay is active, Update
 * measures FPS over windows of about one second and writes both into the Text. OnClickChange steps
 * one quality setting per call, chosen by its tag.
 */
using UnityEngine;
using UnityEngine.UI;
using Coldfix;

public class DebugTool : MonoBehaviour
{
    public GameObject main;
    public Text text;

    int frame;
    float time;
    string FPS;
    string qualitySetting;
    // Start is called before the first frame update
    void Start()
    {
        main.SetActive(PlayerPrefs.GetInt("OpenGM", 0) == 1);
        // Built once here, so the text keeps the values read at Start.
        qualitySetting = string.Format("{0}\n{1}\n{2}\nQualityLevel：{3}\nPixelLightCount：{4}\nAntiAliasing：x{5}\nTextureQuality：{6}"
            , PlayerPrefs.GetString("_PrefBranch_", "release")
            , "self"
            , VersionUpdater.serverVersion
            , QualitySettings.names[QualitySettings.GetQualityLevel()]
            , QualitySettings.pixelLightCount
            , QualitySettings.antiAliasing
            , (TextureQuality)QualitySettings.masterTextureLimit
            );
    }

    // Update is called once per frame
    void Update()
    {
        if (!main.activeSelf)
        {
            return;
        }

        // Frames and time add up only while the overlay is active; for example, 31 frames over
        // 1.02 s gives FPS 30.4.
        frame++;
        time += Time.deltaTime;
        if (time >= 1)
        {
            float fps = frame / time;
            FPS = "FPS：" + fps.ToString("F1");
            frame = 0;
            time = 0;
        }

        // Until the first window closes, FPS is null, which concatenates as empty.
        text.text = FPS + "\n" + qualitySetting;
    }

    /// <summary>
    /// Tag 0 cycles quality levels and wraps to 0, 1 cycles pixel lights from 1 to 4, 2 steps
    /// antialiasing 0→2→4→8→0, and 3 cycles the texture limit from 0 to 3; other tags do nothing.
    /// </summary>
    public void OnClickChange(int tag)
    {
        if (tag == 0)
        {
            int index = QualitySettings.GetQualityLevel();
            index++;
            if (index >= QualitySettings.names.Length)
            {
                index = 0;
            }

            QualitySettings.SetQualityLevel(index);
        }
        else if (tag == 1)
        {
            int value = QualitySettings.pixelLightCount;
            value++;
            if (value > 4)
            {
                value = 1;
            }

            QualitySettings.pixelLightCount = value;
        }
        else if (tag == 2)
        {
            int value = QualitySettings.antiAliasing;
            if (value == 0)
            {
                value = 2;
            }
            else
            {
                value *= 2;
            }
            if (value > 8)
            {
                value = 0;
            }

            QualitySettings.antiAliasing = value;
        }
        else if (tag == 3)
        {
            int value = QualitySettings.masterTextureLimit;
            value ++;
            if (value >= 4)
            {
                value = 0;
            }

            QualitySettings.masterTextureLimit = value;
        }
    }
}
