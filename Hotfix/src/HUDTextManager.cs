/*
 * Shows timed speech-bubble text above objects by cloning a hidden HUD template child. The text is
 * wrapped at 7 characters per line, and the bubble and its arrow are sized from the line count.
 * Each bubble is recorded in a static list that FixedUpdate walks. It keeps live bubbles rotated
 * to the camera angles, destroys them after 3 seconds, and drops them once their object is gone.
 * PlayText is the static entry point and does nothing without an instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class HUDTextManager : InstanceMonoBase<HUDTextManager>
    {
        private GameObject hudText = null;

        public class Emoji
        {
            public GameObject gobj;
            public float end;
            public Transform owner;
            public Vector3 offset;
        }
        static List<Emoji> emojis = new List<Emoji>();
        static List<Emoji> endEmojis = new List<Emoji>();

        private static uint _guid = 10000;
        public static uint GUID { get { return _guid++; } }
        private void Start()
        {
            // Start expects a child named HUD with Text and Arrow children. The hidden template is
            // what GenText instantiates, and each clone is activated on its own.
            hudText = transform.Find("HUD").gameObject;
            hudText.transform.rotation = Quaternion.Euler(CameraController.cameraEulerAngles);
            hudText.gameObject.SetActive(false);
            text_sb = new System.Text.StringBuilder();
        }

        private void FixedUpdate()
        {
            // Expired or destroyed entries are collected first and removed after the loop, so
            // indices stay valid while iterating.
            for (int i = 0; i < emojis.Count; i++)
            {
                // Expiry is checked before the null test, so a bubble past its end time is always
                // queued for removal.
                if (emojis[i].end < Time.time)
                    endEmojis.Add(emojis[i]);
                else if (emojis[i].gobj != null)
                {
                    emojis[i].gobj.transform.rotation = Quaternion.Euler(CameraController.cameraEulerAngles);
                }
                else
                {
                    endEmojis.Add(emojis[i]);
                }
            }

            if (endEmojis.Count > 0)
            {
                for (int i = 0; i < endEmojis.Count; i++)
                {
                    if (endEmojis[i].gobj != null)
                        Destroy(endEmojis[i].gobj);
                    emojis.Remove(endEmojis[i]);
                }
                endEmojis.Clear();
            }
        }


        private const float textLastTime = 3f;
        private int line;
        private int count;
        private float height;
        private const int textLineCount = 7;
        private const float textLineW = 2.1f;
        private const float textLineH0 = 0.6f;
        private const float textLineH1 = 0.3f;
        private const float arrowPosY0 = -0.34f;
        private const float arrowPosY1 = -0.15f;
        private System.Text.StringBuilder text_sb;
        private void GenText(string conf_text, Transform _o, Vector3 _offset)
        {
            // For 17 characters: line = ceil(17/7) = 3 and height = 0.6 + 2 × 0.3 = 1.2, and the
            // loop below emits chunks of 7, 7 and 3 characters.
            line = Mathf.CeilToInt(conf_text.Length / (float)textLineCount);
            count = conf_text.Length;
            // An empty string gives 0 lines and a height of 0.3, and takes the one-line branch.
            height = textLineH0 + (line - 1) * textLineH1;
            text_sb.Clear();
            if (line <= 1)
            {
                text_sb.Append(conf_text);
            }
            else
            {
                text_sb.Append(conf_text.Substring(0, textLineCount));
                // line is reused here as the count of chunks already written, and it ends equal to
                // the total line count.
                line = 1;
                count -= textLineCount;
                // The test is strictly greater, so exactly 7 remaining characters go to the tail
                // append rather than the loop; 14 characters give two lines of 7.
                while (count > textLineCount)
                {
                    text_sb.Append("\n" + conf_text.Substring(line * textLineCount, textLineCount));
                    count -= textLineCount;
                    line++;
                }
                if (count > 0)
                {
                    text_sb.Append("\n" + conf_text.Substring(line * textLineCount));
                    line++;
                }
            }
            var go = Instantiate<GameObject>(hudText, _o);
            go.GetComponent<SpriteRenderer>().size = new Vector2(textLineW, height);
            go.name = $"HUDTEXT_{GUID}";
            go.transform.Find("Text").GetComponent<TextMesh>().text = text_sb.ToString();
            go.gameObject.SetActive(true);
            // arrowPosY1 is negative, so the bubble rises 0.15 per line. Three lines lift it 0.45
            // and put the arrow at -0.34 + 2 × -0.15 = -0.64.
            _offset.y -= line * arrowPosY1;
            go.transform.localPosition = _offset;
            go.transform.Find("Arrow").localPosition = new Vector3(0f, arrowPosY0 + (line - 1) * arrowPosY1, 0f);
            emojis.Add(new Emoji() { end = Time.time + textLastTime, gobj = go.gameObject, owner = _o, offset = _offset });
        }
        public static void PlayText(string text, Transform _o, Vector3 offset)
        {
            if (Instance)
            {
                Instance.GenText(text, _o, offset);
            }
        }
    }
}
