/*
 * Tapping it tells the mam building to start moving; its sort sets its pick priority.
 */
using DG.Tweening;
using UnityEngine;

namespace Hotfix
{
    public class InteractiveMam : InteractiveObj
    {

        public CurrencyType currencyType;
        private void Start()
        {
            sort = InteractiveObjSort.Mam;
        }

        public override void OnInteractived()
        {
            BuildingManager.mamBuilding.StartMove();
        }

    }
}
