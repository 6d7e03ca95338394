/*
 * Hosts world-space HUD elements: it aligns itself to the camera, hides its service bar and
 * floating text templates, and clones them on request. A new service bar is created on each call.
 * Floating money and number texts are pooled in a queue and returned to it after their rise and
 * fade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Hotfix.TABLES;
using System.Collections.Generic;
namespace Hotfix
{
    public class DynamicUICanvas : InstanceMonoBase<DynamicUICanvas>
    {
        GameObject HUDBarTemp;
        Text headAddTextTemp;
        Queue<Text> headAddTexts;
        void Start()
        {
            RectTransform rect = transform.GetComponent<RectTransform>();
            // Rotated to the camera's Euler angles so its children face the camera.
            rect.rotation = Quaternion.Euler(CameraController.cameraEulerAngles);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = Vector2.one;
            HUDBarTemp = transform.Find("HUDBar").gameObject;
            HUDBarTemp.SetActive(false);
            headAddTextTemp = transform.Find("HeadAME").GetComponent<Text>();
            headAddTextTemp.gameObject.SetActive(false);
            headAddTexts = new Queue<Text>();
        }

        public HUDBar GenServiceBar(Transform _o,Vector3 offset)
        {
            // Each call makes a new bar, which starts hidden, so the caller must activate it. Its
            // position is set once from _o and does not follow it.
            GameObject gob = GameObject.Instantiate(HUDBarTemp, transform);
            gob.gameObject.SetActive(false);
            gob.transform.position = _o.position + offset;
            HUDBar bar = new HUDBar(gob);
            bar.circle = gob.transform.Find("Circle").GetComponent<Image>();
            return bar;
        }

        public void GenHeadAME(double m, MoneyUnitType mu, Transform _o,Vector3 offset)
        {
            // UserDef.MoneyUnitConvertMax rewrites m and mu in place before they are formatted.
            UserDef.MoneyUnitConvertMax(ref m, ref mu);
            Text ame = null;
            if (headAddTexts.Count > 0)
                ame = headAddTexts.Dequeue();
            else
                ame = GameObject.Instantiate(headAddTextTemp, transform);
            ame.gameObject.SetActive(true);
            ame.transform.position = _o.position + offset;
            ame.text = UserDef.MoneyStringIIII(m, mu);
            // The colour is reassigned on each use because the fade leaves a pooled text fully
            // transparent.
            ame.color = MainCanvas.ameColor;
            // Rises 1.5 units over 1 second, fades over 0.5 seconds, then is hidden and queued for
            // reuse.
            ame.transform.DOMoveY(ame.transform.position.y + 1.5f, 1f).OnComplete(() =>
            {
                ame.DOFade(0, 0.5f).OnComplete(() => {
                    headAddTexts.Enqueue(ame);
                    ame.gameObject.SetActive(false);
                });
            });
        }

        public void GenHeadADE(int d,Transform _o,Vector3 offset)
        {
            Text ade = null;
            if (headAddTexts.Count > 0)
                ade = headAddTexts.Dequeue();
            else
                ade = GameObject.Instantiate(headAddTextTemp, transform);
            ade.gameObject.SetActive(true);
            ade.transform.position = _o.position + offset;
            // For example, d = 5 shows +5.
            ade.text = string.Format("+{0}", d);
            ade.color = MainCanvas.adeColor;
            ade.transform.DOMoveY(ade.transform.position.y + 1.5f, 1f).OnComplete(() =>
            {
                ade.DOFade(0, 0.5f).OnComplete(() => {
                    headAddTexts.Enqueue(ade);
                    ade.gameObject.SetActive(false);
                });
            });
        }
    }
}
