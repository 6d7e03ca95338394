using UnityEngine;

namespace Hotfix
{
    public class HotspringBuilding : CommonBuilding
    {
        protected override void _Start()
        {
            // Start calls this after the first UpdateSeatsCount, so it only
            // stops the camera effect on later seat additions.
            playAddSeatEffect = false;
        }
    }
}
