using UnityEngine;

namespace Hotfix
{
    public class HotspringBuilding : CommonBuilding
    {
        protected override void _Start()
        {
            // Runs inside Start before the first UpdateSeatsCount? No: runs after it, so it only
            // stops the camera effect on later seat additions.
            playAddSeatEffect = false;
        }
    }
}
