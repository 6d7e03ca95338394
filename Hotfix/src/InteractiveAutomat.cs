/*
 * Makes a vending-machine object that, when tapped, spins up, pays out a quarter of
 * MainCanvas.allOutput_m as a money effect and hides itself. Show starts an endless idle spin and
 * hides it again; tapping kills that spin before playing its own.
 */
using UnityEngine;
using DG.Tweening;

namespace Hotfix
{
    public class InteractiveAutomat : InteractiveObj
    {
        private const float outputShare = 0.25f;
        public AutomatBuilding automatBuilding;
        private Vector3 srcPostion;

        private void Start()
        {
            sort = InteractiveObjSort.Automat;
            // Saved so the object can be put back after the tap animation lifts it.
            srcPostion = transform.localPosition;
            EffectManager.PlayBindTransform("SparkleGolden", transform);
        }

        public override void OnInteractived()
        {
            // Stops the endless idle rotation from Show so it does not fight the tap tweens.
            transform.DOKill();
            transform.DOLocalMoveY(srcPostion.y + .5f, .3f);
            transform.DOLocalRotate(new Vector3(0, 700, 0), .5f, RotateMode.FastBeyond360).SetEase(Ease.InSine).OnComplete(() =>
            {
                Debug.Log($"售货机领取{MainCanvas.allOutput_m * outputShare}{MainCanvas.allOutput_mu}");
                // With allOutput_m of 400 this pays 400 * 0.25 = 100 in the allOutput_mu unit.
                EffectManager.PlayMoveMoney3D2UIEffect(MainCanvas.allOutput_m * outputShare, MainCanvas.allOutput_mu, transform.position);
                transform.localPosition = srcPostion;
                // The building is told about the reset before the object hides.
                automatBuilding.OnReseted();
                gameObject.SetActive(false);
            });
        }

        public void Show(bool v = true)
        {
            if (v)
            {
                gameObject.SetActive(true);
                transform.localRotation = Quaternion.identity;
                // One full turn every 3 s, repeating forever; SetAutoKill(false) keeps the tween
                // alive until DOKill in the else branch or in OnInteractived.
                transform.DOLocalRotate(new Vector3(0, 360, 0), 3f, RotateMode.FastBeyond360).SetAutoKill(false).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            }
            else
            {
                transform.DOKill();
                gameObject.SetActive(false);
            }
        }
    }
}
