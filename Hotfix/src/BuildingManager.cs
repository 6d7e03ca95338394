/*
 * Builds a registry of map buildings from the scene hierarchy and routes lookups, messages and
 * effects to them by building ID. Init parses child names of the form ID_tag, attaches the
 * matching component, and records it in a dictionary and, for common buildings, in a list.
 * EnabledCommonBuilding later moves built common buildings into an enabled list, which
 * GetOptimalCommonBuilding picks from for visitors. All state is static, so Init must run before
 * any lookup, and a second Init discards the previous collections.
 */
using DG.Tweening;
using Hotfix.TABLES;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Hotfix
{
    public static class BuildingManager
    {
        public static Transform mapBuildingRoot;

        public static Vector3 HumanSpawnPoint;
        public static Vector3 BikeSpawnPoint;
        public static Vector3 CarSpawnPoint;

        /// <summary>
        /// Holds only IDs whose component was stored in bb. IDs 101, 201 and 301 get components but
        /// are not registered here, so lookups and messages by those IDs find nothing.
        /// </summary>
        static Dictionary<uint, BuildingBase> allBuildings = new Dictionary<uint, BuildingBase>();
        static List<CommonBuilding> commonBuildings = new List<CommonBuilding>();
        /// <summary>
        /// The subset of common buildings already built, filled by EnabledCommonBuilding and used
        /// to route visitors.
        /// </summary>
        static List<CommonBuilding> enabledCommonBuildings = new List<CommonBuilding>();

        public static ParkingBuilding parkingBuilding;
        public static CheckinBuilding checkinBuilding;
        public static MamBuilding mamBuilding;
        public static ClearanceBuilding clearanceBuilding;

        /// <summary>
        /// Indexed by building ID minus 1 and sized to the building table length. Slots without a
        /// matching child stay null.
        /// </summary>
        public static Transform[] shakeBuildings;
        /// <summary> 初始化 </summary>
        public static void Init(Transform root)
        {
            Clear();
            mapBuildingRoot = root;
            // These children must exist under root, because Find returns null for a missing one
            // and reading its position then throws.
            HumanSpawnPoint = mapBuildingRoot.Find("HumanSpawnPoint").position;
            BikeSpawnPoint = mapBuildingRoot.Find("BikeSpawnPoint").position;
            CarSpawnPoint = mapBuildingRoot.Find("CarSpawnPoint").position;
            CameraController.CameraRange0 = mapBuildingRoot.Find("CameraPoints/CameraRange0").position;
            CameraController.CameraRange2 = mapBuildingRoot.Find("CameraPoints/CameraRange2").position;
            CameraController.ImmediateMoveCamera(mapBuildingRoot.Find("CameraPoints/CameraStartLookAtPoint").position);
            //抖动建筑物
            Transform shakeRoot = mapBuildingRoot.Find("Environment/ShakeBuildings");
            shakeBuildings = new Transform[config_building.Tabs.Length];
            if (shakeRoot)
            {
                for (int i = 0; i < shakeRoot.childCount; i++)
                {
                    Transform shakeBuilding = shakeRoot.GetChild(i);
                    // The number before the first underscore is the ID; for example, a child named
                    // 3_a goes into slot 2. The child is then renamed, so the ID can no longer be
                    // read from its name.
                    uint buildID = System.Convert.ToUInt32(shakeBuilding.name.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries)[0]);
                    shakeBuilding.name = "ShakeBuildings";
                    shakeBuildings[buildID - 1] = shakeBuilding;
                }
            }
            Transform nBuildings = mapBuildingRoot.Find("Buildings");
            for (int i = 0; i < nBuildings.childCount; i++)
            {
                Transform buildRoot = nBuildings.GetChild(i);
                // RemoveEmptyEntries lets 8__a still split into two parts, while 8 or 8_a_b fail
                // the length check and are logged as errors.
                string[] split_building = buildRoot.name.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (split_building.Length == 2)//建筑物分为两段，分别为建筑物ID及未建筑时的标记
                {
                    BuildingBase bb = null;
                    uint buildID = System.Convert.ToUInt32(split_building[0]);
                    // IDs 1 and 2 also set the shared parking and check-in fields and stay out of
                    // commonBuildings. IDs 6 to 10 get specialized common types, and any other ID
                    // gets a plain CommonBuilding.
                    switch (buildID)
                    {
                        case 1:
                            bb = buildRoot.gameObject.AddComponent<ParkingBuilding>();
                            parkingBuilding = bb as ParkingBuilding;
                            break;
                        case 2:
                            bb = buildRoot.gameObject.AddComponent<CheckinBuilding>();
                            checkinBuilding = bb as CheckinBuilding;
                            break;
                        case 101:
                            buildRoot.gameObject.AddComponent<AutomatBuilding>();
                            break;
                        case 201:
                            mamBuilding = buildRoot.gameObject.AddComponent<MamBuilding>();
                            break;
                        case 301:
                            clearanceBuilding = buildRoot.gameObject.AddComponent<ClearanceBuilding>();
                            break;
                        case 6:
                            bb = buildRoot.gameObject.AddComponent<PickBuilding>();
                            commonBuildings.Add(bb as PickBuilding);
                            break;
                        case 7:
                            bb = buildRoot.gameObject.AddComponent<HotspringBuilding>();
                            commonBuildings.Add(bb as HotspringBuilding);
                            break;
                        case 8:
                            bb = buildRoot.gameObject.AddComponent<ArcheryBuilding>();
                            commonBuildings.Add(bb as ArcheryBuilding);
                            break;
                        case 9:
                            bb = buildRoot.gameObject.AddComponent<SkiingBuilding>();
                            commonBuildings.Add(bb as SkiingBuilding);
                            break;
                        case 10:
                            bb = buildRoot.gameObject.AddComponent<MotorBuilding>();
                            commonBuildings.Add(bb as MotorBuilding);
                            break;
                        default:
                            bb = buildRoot.gameObject.AddComponent<CommonBuilding>();
                            commonBuildings.Add(bb as CommonBuilding);
                            break;
                    }
                    if (bb)
                        allBuildings.Add(buildID, bb);
                }
                else
                    Debug.LogError("错误的建筑物命名：" + buildRoot.name);

            }

            // If an efficiency buff is still running, every registered building receives a Buff
            // message with state 1 right after setup.
            if (UserDataHelper.User.GetBuffTime(BuffType.Efficiency) > 0)
                SendMessage(BuildingMsgType.Buff, 1);
        }
        /// <summary> 开启已建造的民宿建筑 </summary>
        /// <param name="cb"></param>
        public static void EnabledCommonBuilding(CommonBuilding cb)
        {
            // Buildings not yet initialized are skipped entirely, with no change to their
            // visibility.
            if (!cb.inited)
                return;
            // Built state is decided by count: with 7 entries in buildingInfos, IDs 1 to 7 count
            // as built.
            if (cb.BuildID <= UserDataHelper.User.buildingInfos.Count)
            {
                if (cb.toBuilding)
                {
                    // The placeholder is destroyed rather than hidden, and the reference is
                    // cleared so later calls skip it.
                    GameObject.Destroy(cb.toBuilding.gameObject);
                    cb.toBuilding = null;
                }
                cb.buildinged.gameObject.SetActive(true);
                cb.decorations.gameObject.SetActive(true);
                enabledCommonBuildings.Add(cb);
            }
            else
            {
                // For a building not yet built, this shows the placeholder if one exists and hides
                // the built model and decorations.
                if (cb.toBuilding)
                    cb.toBuilding.gameObject.SetActive(true);
                cb.buildinged.gameObject.SetActive(false);
                cb.decorations.gameObject.SetActive(false);
            }
        }

        public static CommonBuilding GetOptimalCommonBuilding(Charcter c)
        {
            // Candidates are enabled buildings this character has not played that still have queue
            // room. One is chosen uniformly at random, or null is returned when none qualify.
            List<CommonBuilding> list = new List<CommonBuilding>();
            foreach (CommonBuilding item in enabledCommonBuildings)
            {
                if (!c.playedBIDs.Contains(item.BuildID) && item.CurrLeftQueuedCount > 0)
                    list.Add(item);
            }
            if (list.Count > 0)
                return list[Random.Range(0, list.Count)];
            return null;
        }

        /// <summary> 清除所有建筑，开始新一轮游戏 </summary>
        public static void Clear()
        {
            allBuildings.Clear();
            commonBuildings.Clear();
            enabledCommonBuildings.Clear();
        }

        /// <summary> 获取对应建筑正在排队的人数 </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetCommonBuildingQueuedHumanCount(uint id)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                CommonBuilding cb = bb as CommonBuilding;
                // Returns the queue size only for an initialized building; unknown IDs give 0.
                if (cb.inited)
                    return cb.queuedHumans.Count;
            }
            return 0;
        }

        public static bool IsCommonBuildingCrowd(uint id)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                CommonBuilding cb = bb as CommonBuilding;
                if (cb.inited)
                    return (float)cb.queuedHumans.Count / cb.config.queueMax >= 0.75f;
            }
            return false;
        }

        public static int GetAllCommonBuildingLvOutput(uint id)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                CommonBuilding cb = bb as CommonBuilding;
                // Returns the current queue size without checking inited; unknown IDs give 0.
                if (cb)
                    return cb.queuedHumans.Count;
            }
            return 0;
        }

        public static Vector3 GetBuildingLookAtPostion(uint id)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                return bb.lookAtPosition;
            }
            // Unknown IDs give Vector3.zero, which a caller cannot tell apart from a real position
            // at the origin.
            return Vector3.zero;
        }

        /// <summary> 给所有建筑发送消息 </summary>
        /// <param name="type"></param>
        /// <param name="state"></param>
        public static void SendMessage(BuildingMsgType type, int state = 0)
        {
            // The broadcast reaches only registered buildings, so IDs 101, 201 and 301 never
            // receive it.
            foreach (BuildingBase item in allBuildings.Values)
            {
                item.OnReceiveMessage(type, state);
            }
        }

        /// <summary> 给特定建筑发送消息 </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="state"></param>
        public static void SendMessage(uint id, BuildingMsgType type, int state = 0)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                bb.OnReceiveMessage(type, state);
            }
        }

        /// <summary> 执行建造 </summary>
        /// <param name="id"></param>
        /// <param name="OnMoveEnd"></param>
        public static void DoCommonCreateBuilding(uint id, TweenCallback OnMoveEnd)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                (bb as CommonBuilding).OnSelfCreate(OnMoveEnd);
            }
        }
        /// <summary> 获取指定建筑的聚焦点 </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Vector3 GetCommonBuildingLookAt(uint id)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                return bb.lookAtPosition;
            }

            return Vector3.zero;
        }

        /// <summary> 播放广告产出加速特效 </summary>
        public static void PlayBuffAdEffect(uint[] ids)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                BuildingBase bb;
                // Unknown IDs in the array are skipped silently.
                if (allBuildings.TryGetValue(ids[i], out bb))
                {
                    bb.PlayBuffAdEffect();
                }
            }
        }

        /// <summary> 停止播放广告产出加速特效 </summary>
        public static void StopBuffAdEffect(uint[] ids)
        {
            for (int i = 0; i < ids.Length; i++)
            {
                BuildingBase bb;
                if (allBuildings.TryGetValue(ids[i], out bb))
                {
                    bb.StopBuffAdEffect();
                }
            }
        }

        /// <summary> 播放点击特效 </summary>
        /// <param name="id"></param>
        public static void PlayClickEffect(uint id)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                bb.PlayClickEffect();
            }
        }

        /// <summary> 播放建筑升级特效 </summary>
        public static void PlayAddLvEffect(uint id)
        {
            BuildingBase bb;
            if (allBuildings.TryGetValue(id, out bb))
            {
                // An upgrade also plays the click effect, before the level-up effect.
                bb.PlayClickEffect();
                bb.PlayAddLvEffect();
            }
        }
    }
}
