/*
 * Clears an obstacle on tap: it swells, shrinks, reports itself to the clearance building and
 * destroys itself.
 */
using DG.Tweening;
using UnityEngine;

namespace Hotfix
{
    public class InteractiveClearance : InteractiveObj
    {
        public  int Id;
        private bool clicked = false;
        private void Start()
        {
            sort = InteractiveObjSort.Clearance;
        }

        public override void OnInteractived()
        {
            // Blocks repeat taps while the animation runs.
            if (clicked) return; clicked = true;
            // Grows to 1.7 times the current x scale in 0.3 s, then shrinks to 0.2 in 0.2 s.
            transform.DOScale(transform.localScale.x * 1.7f, .3f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                transform.DOScale(0.2f, .2f).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    BuildingManager.clearanceBuilding.OnClick(this);
                    Destroy(gameObject);
                });
            });
        }
    }
}
