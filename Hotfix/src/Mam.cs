/*
 * Builds a walking character that throws pickup envelopes. The constructor sets the character's
 * type, speed and offsets, and hides a child named Red that serves as the envelope template.
 * StrewRed clones that template above the character, animates the clone and hands it to the caller
 * to track. Setting a walk destination always switches to the walk animation, and each strew
 * switches to the strew animation.
 */
using DG.Tweening;
using Hotfix.TABLES;
using UnityEngine;

namespace Hotfix
{
    public class Mam : Charcter
    {
        /// <summary>
        /// 默认移动速度
        /// </summary>
        public static float defMoveSpeed => config_speed.Tabs[3].speed;
        /// <summary>
        /// Static, so every construction overwrites it with the first table row; the property
        /// access resolves to the type's static Tabs, not to this field.
        /// </summary>
        private static config_mam config_mam;

        private GameObject redTemp;

        private const float RedSpwanY = 1.5f;
        private const float RedMoveY = 3f;
        private const float RedGroundY = 0.2f;

        public Mam(GameObject gob) : base(gob)
        {
            charcterType = CharcterType.Human;
            moveSpeed = defMoveSpeed;
            // The emoji floats at the same height where envelopes spawn.
            emojiOffset = new Vector3(0, RedSpwanY, 0);
            serviceBarOffset = new Vector3(0,0.5f,0);
            config_mam = config_mam.Tabs[0];
            // The Red child is only a template; hiding it keeps it out of sight while each clone
            // made in StrewRed is activated on its own.
            redTemp = transform.Find("Red").gameObject;
            redTemp.gameObject.SetActive(false);
            gameObject.AddComponent<InteractiveMam>();
        }

        public override void SetAgentDestination(Vector3 dest)
        {
            base.SetAgentDestination(dest);
            AniState = CharcterAnimType.Walk;
        }

        public InteractiveRed StrewRed()
        {
            Vector3 srcPosition = position;

            // The clone copies the inactive template, which is why it has to be activated
            // explicitly two lines below.
            GameObject redGob = GameObject.Instantiate(redTemp, srcPosition + new Vector3(0, RedSpwanY, 0), Quaternion.Euler(0, 0, 0));
            InteractiveRed red = redGob.AddComponent<InteractiveRed>();
            red.gameObject.SetActive(true);

            // Spins around Y forever with a random period of 1.5 to 2 seconds per turn, so several
            // envelopes do not rotate in step.
            red.transform.DOLocalRotate(new Vector3(0, 360f, 0), Random.Range(1.5f,2), RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);

            red.transform.localScale = Vector3.zero;
            red.transform.DOScale(1f, 0.3f);

            // The clone pops up to 3 units above the character's feet in 0.3s, falls to 0.2 units
            // in 0.4s, and then bobs 0.2 units up and back forever; for feet at y=0 that traces
            // 1.5 → 3 → 0.2, then 0.2 ↔ 0.4.
            red.transform.DOMoveY(srcPosition.y + RedMoveY, 0.3f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                red.transform.DOMoveY(srcPosition.y + RedGroundY, 0.4f).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    red.transform.DOBlendableMoveBy(new Vector3(0, RedGroundY, 0), 1f).SetEase(Ease.OutElastic).SetLoops(-1, LoopType.Yoyo);
                });
            });

            AniState = CharcterAnimType.Strew;

            return red;
        }
    }
}
