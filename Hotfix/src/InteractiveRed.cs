/*
 * A pickup with a random currency that expires redStayTime seconds after Start; tapping hands it
 * to the mam building.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix
{
    public class InteractiveRed : InteractiveObj
    {
        public CurrencyType currencyType;
        public float disappearTime;
        public Vector3 emojiOffset;
        private void Start()
        {
            sort = InteractiveObjSort.Mamred;
            // Set in code, so any inspector value is replaced.
            emojiOffset = new Vector3(0, 1.5f, 0);
            // Integer Random.Range excludes the upper bound, so Max itself is never chosen.
            currencyType = (CurrencyType)Random.Range(0, (int)CurrencyType.Max);
            disappearTime = Time.time + TABLES.config_mam.Tabs[0].redStayTime;
        }
        public override void OnInteractived()
        {
            BuildingManager.mamBuilding.OnPickupRed(this);
        }
        /// <summary>
        /// A disappearTime of 0 or less never expires.
        /// </summary>
        public bool IsExpired { get { return disappearTime > 0 && Time.time >= disappearTime; } }
    }
}
