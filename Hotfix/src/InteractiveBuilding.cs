/*
 * Maps a tapped building ID to a UI: the first IDs open fixed panels from interactiveUIs, and
 * higher IDs are building slots that open their own building UI if the user owns them, or the
 * creation UI otherwise.
 */
using UnityEngine;

namespace Hotfix
{
    public class InteractiveBuilding : InteractiveObj
    {
        private static string[] interactiveUIs = new string[]{
            "ParkingUI",
            "CheckinUI"
        };
        public uint BuildID;
        public override void OnInteractived()
        {
            if (GuideManager.IsGuide)
            {
                // While a guide runs, only the building the guide expects reacts.
                if(InstanceMonoBase<GuideManager>.Instance.CheckIsClickBuilding() != BuildID) return;
            }

            if (BuildID > interactiveUIs.Length)// 建造功能點位
            {
                if (UserDataHelper.User.HasBuilding(BuildID))
                {
                    BuildingManager.PlayClickEffect(BuildID);
                    // Slot IDs start right after the fixed panels, so with two panels ID 3 opens
                    // building UI 0.
                    Main.OpenBuildingUI((int)BuildID - interactiveUIs.Length - 1);
                }
                else Main.OpenUI("CreateBuildingUI");
            }
            else
            {
                BuildingManager.PlayClickEffect(BuildID);
                // IDs are 1-based, so ID 1 opens the first entry.
                Main.OpenUI(interactiveUIs[BuildID - 1]);
            }

            if (GuideManager.IsGuide)  InstanceMonoBase<GuideManager>.Instance.CanClickInGuide();
        }
    }
}
