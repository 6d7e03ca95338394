/*
 * Settings panel: shows text and the stored server version, runs an audio toggle that slides a
 * marker and starts or stops music, and has two buttons that each flip a saved flag on every fifth
 * press. OpenGM is a public static field that keeps the flag read from PlayerPrefs "OpenGM".
 * curBranch is stored under PrefBranch.
 */
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;
using DG.Tweening;

namespace Hotfix
{
    public class SettingUI : AnimateUIBase
    {
        public static bool OpenGM;
        private Toggle toggle;
        private RectTransform tagex;
        private RectTransform trueObj;
        private RectTransform falseObj;
        private string curBranch;
        public const string PrefBranch = "_PrefBranch_";
        public const string defBranch = "release";

        protected override void _Start()
        {
            //基础
            transform.Find("Item/TitleText").GetComponent<Text>().text = UserDef.GetTextByID(13601).text;
            transform.Find("Item/Desc").GetComponent<Text>().text = UserDef.GetTextByID(13602).text;
            // Falls back to "V1.0.0" when no server version has been saved.
            transform.Find("Item/Version").GetComponent<Text>().text = UserDef.GetTextStringByID(13517) + "：" + PlayerPrefs.GetString("_ServerVersion_", "V1.0.0");
            transform.Find("Item/QQ").GetComponent<Text>().text = UserDef.GetTextStringByID(13518);

            //音乐
            toggle = transform.Find("Item/Toggle").GetComponent<Toggle>();
            tagex = toggle.transform.Find("Tag").GetComponent<RectTransform>();
            trueObj = toggle.transform.Find("TrueObj").GetComponent<RectTransform>();
            falseObj = toggle.transform.Find("FalseObj").GetComponent<RectTransform>();
            if (AudioManager.IsAudioOpened)
            {
                // The marker is placed instantly on open; later changes animate it over 0.2
                // seconds.
                tagex.position = trueObj.position;
            }
            else
            {
                tagex.position = falseObj.position;
            }
            // isOn is set before the listener is added, so this assignment does not trigger a
            // music start or stop.
            toggle.isOn = AudioManager.IsAudioOpened;
            toggle.onValueChanged.AddListener((t) =>
            {
                AudioManager.IsAudioOpened = t;
                if (t)
                {
                    tagex.DOMove(trueObj.position, 0.2f);
                    AudioManager.PlayDefaultMusic();
                }
                else
                {
                    tagex.DOMove(falseObj.position, 0.2f);
                    AudioManager.StopMusic();
                }
            });

            //GM
            OpenGM = PlayerPrefs.GetInt("OpenGM", 0) == 1;
            transform.Find("GM").GetComponent<Button>().onClick.AddListener(() =>
            {
                OpenGMCounter++;
                // The fifth press (counter above 4) flips the flag and resets the counter to 0.
                // Because the counter is static, presses carry over when the panel is reopened.
                if(OpenGMCounter > 4)
                {
                    OpenGM = !OpenGM;
                    PlayerPrefs.SetInt("OpenGM", OpenGM ? 1 : 0);
                    OpenGMCounter = 0;
                    MessageBoxUI.Show(string.Format("C:{0}", OpenGM));
                }
            });

            //Branch
            curBranch = PlayerPrefs.GetString(PrefBranch, defBranch);
            transform.Find("Branch").GetComponent<Button>().onClick.AddListener(() =>
            {
                BranchCounter++;
                if (BranchCounter > 4)
                {
                    // Toggles between "debug" and defBranch; any other stored value becomes
                    // "debug".
                    curBranch = curBranch == "debug" ? defBranch : "debug";
                    PlayerPrefs.SetString(PrefBranch, curBranch);
                    BranchCounter = 0;
                    MessageBoxUI.Show("Branch:" + curBranch);
                }
            });
        }

        static int OpenGMCounter = 0;
        static int BranchCounter = 0;
    }
}
