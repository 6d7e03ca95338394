/*
 * Base for panels that slide and fade in, and for half-screen panels that also pan the camera
 * toward a target. Start wires the CloseBtn and HalfScreenCloseBtn children to ClosePanel, runs
 * the subclass _Start hook, hides the panel and sets inited. ShowPanel activates the panel, pans
 * the camera and plays the opening slide. ClosePanel fades the panel out and plays that same slide
 * backwards; the fade's completion calls HidePanel, which resets position and fires
 * OnHidePanelCompleted. A half-screen panel hides the main canvas while shown and restores it on
 * hide unless a guide is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

namespace Hotfix
{
    public class AnimateUIBase : UIBase
    {
        /// <summary>
        /// Duration in seconds of both the opening slide and the opening fade.
        /// </summary>
        public const float showPanelAnimTime = 0.3f;

        /// <summary> 上座标半屏界面时面板的左下脚  </summary>
        static Vector3[] fourCornersArray = new Vector3[4];

        protected Transform closeBtn;

        /// <summary>
        /// The panel's own RectTransform; every animation and position reset acts on it.
        /// </summary>
        RectTransform startAniPanel;
        /// <summary>
        /// Set in Start only when a HalfScreenCloseBtn child exists; its presence alone is what
        /// makes isHalfScreenUI true.
        /// </summary>
        protected RectTransform halfScreenCloseBtn;

        //角落座标发射的射线
        static Ray cornerRay;

        /// <summary> 是否半屏界面 </summary>
        protected bool isHalfScreenUI { get => halfScreenCloseBtn != null; }
        #region Unity回调

        //关于界面UI的Start函数一定不要使用Awake，否则界面动态创建时会被提前调用
        void Start()
        {
            startAniPanel = transform.GetComponent<RectTransform>();
            closeBtn = startAniPanel.Find("CloseBtn");
            closeBtn?.gameObject.GetComponent<Button>().onClick.AddListener(ClosePanel);

            Transform find_halfScreenCloseBtn = startAniPanel.Find("HalfScreenCloseBtn");
            if (find_halfScreenCloseBtn)
            {
                halfScreenCloseBtn = find_halfScreenCloseBtn as RectTransform;
                halfScreenCloseBtn.GetComponent<Button>().onClick.AddListener(ClosePanel);
            }

            _Start();
            // The panel ends setup hidden and becomes visible only through ShowPanel or
            // ImmediateShowPanel.
            gameObject.SetActive(false);

            // ShowPanel checks this flag before hiding the main canvas.
            inited = true;
        }
        #endregion

        protected virtual void _Start()
        {

        }

        //直接显示面板
        public void ImmediateShowPanel()
        {
            startAniPanel.gameObject.SetActive(true);
            startAniPanel.localPosition = Vector3.zero;

            startAniPanel.GetComponent<CanvasGroup>().alpha = 1;
        }

        //执行动画
        public void AnimShowPanel()
        {
            // Starts UIPanelRange above its resting place so the slide drops it to zero.
            startAniPanel.localPosition = new Vector3(0, Main.UIPanelRange, 0);

            // Kept alive and paused so ClosePanel can play the same slide backwards; the last
            // opening's slide is killed first, so only this one plays.
            startAniPanel.DOKill();
            startAniPanel.DOLocalMove(Vector3.zero, showPanelAnimTime).SetEase(Ease.OutBack).SetAutoKill(false).Pause();

            // Alpha is forced to 0 so the fade always starts from invisible.
            startAniPanel.GetComponent<CanvasGroup>().alpha = 0;
            startAniPanel.GetComponent<CanvasGroup>().DOFade(1, showPanelAnimTime);

            // Plays the paused slide forward; ClosePanel runs the same tween backwards toward
            // UIPanelRange.
            startAniPanel.DOPlayForward();
        }

        public void ShowPanel()
        {
            startAniPanel.gameObject.SetActive(true);
            LookAtBuilding();
            AnimShowPanel();
            // The main canvas is only hidden once Start has set inited.
            if (isHalfScreenUI && inited)
            {
                Main.mainCanvasInst.gameObject.SetActive(false);
            }
        }

        public void HidePanel()
        {
            // During a guide the main canvas is left hidden.
            if (isHalfScreenUI && !GuideManager.IsGuide)
            {
                Main.mainCanvasInst.gameObject.SetActive(true);
            }
            startAniPanel.localPosition = Vector3.zero;
            gameObject.SetActive(false); //虽然在Close面板的时候已经隐藏，但是从配置时配置隐藏的UI是没有隐藏动画的，这里再保证一遍
            OnHidePanelCompleted();
        }

        public virtual void ClosePanel()
        {
            AudioManager.Play(2);
            // The fade's completion, not the reverse slide's, is what triggers HidePanel.
            startAniPanel.GetComponent<CanvasGroup>().DOFade(0, 0.2f)
                .OnComplete(HidePanel);

            startAniPanel.DOPlayBackwards();
        }
        /// <summary> 把目标点移动到半屏UI的可视区的正中间处 </summary>
        protected void LookAtBuilding()
        {
            // Panels without a HalfScreenCloseBtn never move the camera.
            if (isHalfScreenUI)
            {
                StartCoroutine(LookAtTargetWithHalfScreenUI(lookAtBuildingPosition));
            }
        }

        protected void ForceLookAtBuilding()
        {
            if (isHalfScreenUI)
            {
                StartCoroutine(LookAtTargetWithHalfScreenUI(lookAtBuildingPosition, true));
            }
        }

        /// <summary>
        /// Resets zoom to the default and waits for the frame end. It then casts rays along the
        /// camera's forward, to the ground layer within 1000 units, from the BottomHalfScreen
        /// rect's bottom-left corner and from the midpoint of its left edge. The ground vector
        /// between the two hits is subtracted from target before the result goes to
        /// CameraController. A ray that misses leaves its point at zero.
        /// </summary>
        IEnumerator LookAtTargetWithHalfScreenUI(Vector3 target, bool force = false)
        {
            CameraController.mainCam.orthographicSize = CameraController.defaultOrthographicSize;

            // Waiting until the end of the frame lets the reset zoom apply before the corners are
            // read.
            yield return new WaitForEndOfFrame();

            transform.Find("BottomHalfScreen").GetComponent<RectTransform>().GetWorldCorners(fourCornersArray);

            //转换座标系到世界空间坐标
            Vector3 screenSpaceBL = Vector3.zero;
            Vector3 screenSpaceMR = Vector3.zero;

            //左下角发射的射线
            cornerRay = new Ray(fourCornersArray[0], CameraController.mainCam.transform.forward);
            RaycastHit hit;

            if (Physics.Raycast(cornerRay, out hit, 1000, CameraController.hitGroundLayer))
            {
                screenSpaceBL = hit.point;
            }

            //算BL和MR的中点
            cornerRay = new Ray((fourCornersArray[0] + fourCornersArray[1]) / 2, CameraController.mainCam.transform.forward);

            if (Physics.Raycast(cornerRay, out hit, 1000, CameraController.hitGroundLayer))
            {
                screenSpaceMR = hit.point;
            }

            if (force)
            {
                CameraController.ForceMoveCamera(target - (screenSpaceMR - screenSpaceBL), 0.5F);
            }
            else
            {
                CameraController.MoveCamera(target - (screenSpaceMR - screenSpaceBL), 0.5F);
            }
        }

        /// <summary> 功能界面看建筑后，再移到功能界面可视区的正中 </summary>
        public void LookAtTargetAndBackWithHalfScreenUI(Vector3 target, TweenCallback OnMoveEnd, float duration, float delay = 0.8f)
        {
            //备份原座标系              
            Vector3 backupLookAt = CameraController.GetCurrLookAtPosition();

            // Uses the same two-ray offset as LookAtTargetWithHalfScreenUI, but runs immediately,
            // with the current zoom and no frame wait.
            transform.Find("BottomHalfScreen").GetComponent<RectTransform>().GetWorldCorners(fourCornersArray);


            //转换座标系到世界空间坐标
            Vector3 screenSpaceBL = Vector3.zero;
            Vector3 screenSpaceMR = Vector3.zero;

            //左下角发射的射线
            cornerRay = new Ray(fourCornersArray[0], CameraController.mainCam.transform.forward);
            RaycastHit hit;

            if (Physics.Raycast(cornerRay, out hit, 1000, CameraController.hitGroundLayer))
            {
                screenSpaceBL = hit.point;
            }

            //算BL和MR的中点
            cornerRay = new Ray((fourCornersArray[0] + fourCornersArray[1]) / 2, CameraController.mainCam.transform.forward);

            if (Physics.Raycast(cornerRay, out hit, 1000, CameraController.hitGroundLayer))
            {
                screenSpaceMR = hit.point;
            }

            CameraController.MoveCameraAndBack(target - (screenSpaceMR - screenSpaceBL), OnMoveEnd, duration, delay);
        }

        /// <summary> 隐藏动画结束后执行 </summary>
        protected virtual void OnHidePanelCompleted()
        {
        }

        /// <summary> 界面的可视区域 </summary>
        protected virtual Vector3 lookAtBuildingPosition => Vector3.zero;
    }
}
