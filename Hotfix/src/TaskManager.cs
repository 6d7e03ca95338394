/*
 * Keeps the list of tasks on show, ordered so finished tasks lead and the first entry is the one
 * to display. Check compares each task's requirement with user data. It raises UpdateTaskEvent
 * when the requirement is unmet and FinishTaskEvent after marking success. GetReward plays the
 * reward effect, marks it taken and raises RewardTaskEvent. Goupto opens the screen where a task's
 * work is done. Initialize adds the component to a new GameObject, and the list only exists once
 * Start has run.
 */
using System;
using System.Collections.Generic;
using Hotfix.TABLES;
using UnityEngine;

namespace Hotfix
{
    public class TaskManager : InstanceMonoBase<TaskManager>
    {
        public List<config_task> taskShowList;

        // Start is called before the first frame update
        void Start()
        {
            // The list exists only after Start runs, so calling AddShowTask or CheckTask earlier in
            // the same frame as Initialize finds it null.
            taskShowList = new List<config_task>();
        }

        public static TaskManager Initialize()
        {
            var manager = new GameObject() { name = "TaskManager" }.AddComponent<TaskManager>();
            return manager;
        }

        /// <summary>
        /// No duplicate check: adding the same config twice lists it twice. Each add re-sorts the
        /// list.
        /// </summary>
        public void AddShowTask(config_task config)
        {
            if (config==null)
            {
                return;
            }
            taskShowList.Add(config);
            SortTaskShowList();
        }

        /// <summary>
        /// Removing keeps the order of the rest, so no re-sort is needed.
        /// </summary>
        public void RemoveShowTask(config_task config)
        {
            if (config==null)
            {
                return;
            }
            taskShowList.Remove(config);
        }

        /// <summary>
        /// Check and GetReward call Invoke on these with no null check, so each needs a subscriber
        /// before those methods run.
        /// </summary>
        public event EventHandler<uint> UpdateTaskEvent;
        public event EventHandler<uint> FinishTaskEvent;
        public event EventHandler<uint> RewardTaskEvent;
        public void SortTaskShowList()
        {
            // Moves finished tasks not yet rewarded to the front; the Sort below then fixes the
            // final order.
            for (int i = 0; i < taskShowList.Count; i++)
            {
                var taskInfo = UserDataHelper.User.GetTask(taskShowList[i].id);
                if (taskInfo.successStatus && !taskInfo.getStatus)
                {
                    var config = taskShowList[i];
                    taskShowList.RemoveAt(i);
                    taskShowList.Insert(0, config);
                }
            }

            // List.Sort is not stable, so finished tasks are put first here too, each group by id.
            taskShowList.Sort((a, b) =>
            {
                bool aDone = UserDataHelper.User.GetTask(a.id).successStatus;
                if (aDone != UserDataHelper.User.GetTask(b.id).successStatus)
                {
                    return aDone ? -1 : 1;
                }

                // The ids are uint, so the difference wraps before the cast; for 3 and 7 it wraps
                // to 4294967292, which casts to -4 and orders 3 first.
                return (int)(a.id - b.id);
            });
        }

        public config_task GetShowFisrtTask()
        {
            // Re-sorts first because task statuses may have changed since the last sort; an empty
            // list gives null.
            SortTaskShowList();
            if (taskShowList.Count <= 0)
            {
                return null;
            }

            return taskShowList[0];
        }
        
        /// <summary>
        /// Returns the head as left by the last sort, without sorting again.
        /// </summary>
        public config_task GetShowFisrtTask_Update()
        {
            if (taskShowList.Count <= 0)
            {
                return null;
            }
            return taskShowList[0];
        }

        public void Goupto(config_task config)
        {
            switch (config.taskType)
            {
                case (uint)TaskType.UpMap:
                {
                    Main.OpenUI("MapUI");
                    break;
                }
                case (uint)TaskType.CreateBuilding:
                {
                    Main.OpenUI("CreateBuildingUI");
                    break;
                }
                case (uint)TaskType.BuildingLevelUp:
                case (uint)TaskType.BuildingOutPut:
                case (uint)TaskType.BuildingStaffNum:
                case (uint)TaskType.BuildingStaffLevel:
                {
                    if (config.region == (uint)RegionType.Parking)
                    {
                        Main.OpenUI("ParkingUI");
                    }
                    else if (config.region == (uint)RegionType.Checkin)
                    {
                        Main.OpenUI("CheckinUI");
                    }
                    else
                    {
                        // Other regions map to a building UI by subtracting 3 from the region
                        // value, so region 5 opens building 2. Task types not listed here open
                        // nothing.
                        Main.OpenBuildingUI((int)config.region - 3);
                    }
                    break;
                }
            }
        }

        public void CheckTask(uint taskType)
        {
            // Check only raises events and sets statuses without changing the list, so indexing
            // stays valid through the loop.
            for (int i = 0; i < taskShowList.Count; i++)
            {
                if (taskShowList[i].taskType == taskType)
                {
                    Check(taskShowList[i]);
                }
            }
        }

        public void Check(config_task config)
        {
            // Each case returns early with UpdateTaskEvent when its requirement is unmet; falling
            // out of the switch means it is met. Task types without a case always count as met.
            switch (config.taskType)
            {
                case (uint)TaskType.UpMap:
                {
                    // With map 4, MapLv 3 raises an update and MapLv 4 completes the task.
                    if (UserDataHelper.User.MapLv < config.map)
                    {
                        UpdateTaskEvent.Invoke(this, config.id);
                        return;
                    }
                    break;
                }
                case (uint)TaskType.CreateBuilding:
                {
                    // A building task is complete once any info exists for its region.
                    if (UserDataHelper.User.GetBuildingInfo(config.region) == null)
                    {
                        UpdateTaskEvent.Invoke(this, config.id);
                        return;
                    }
                    break;
                }
                case (uint)TaskType.BuildingLevelUp:
                {
                    if (UserDataHelper.User.GetBuildingInfo(config.region).level < config.demandLevel)
                    {
                        UpdateTaskEvent.Invoke(this, config.id);
                        return;
                    }
                    break;
                }
                case (uint)TaskType.BuildingOutPut:
                case (uint)TaskType.BuildingStaffLevel:
                {
                    // A staff level task is checked as an efficiency task. For reception, one
                    // receptionist at or above demandLevel is enough, and
                    // success is set here without going through the auto-done notice below.
                    if (config.region == (int)RegionType.Checkin)
                    {
                        for (int i = 0; i < UserDataHelper.User.receptionists.Count; i++)
                        {
                            if (UserDataHelper.User.receptionists[i].level >= config.demandLevel)
                            {
                                UserDataHelper.User.GetTask(config.id).SetSuccessStatus(true);
                                FinishTaskEvent.Invoke(this,config.id);
                                return;
                            }
                        }
                        UpdateTaskEvent.Invoke(this,config.id);
                        return;
                    }
                    else
                    {
                        if (UserDataHelper.User.GetBuildingInfo(config.region).efficiency < config.demandLevel)
                        {
                            UpdateTaskEvent.Invoke(this,config.id);
                            return;
                        }
                    }
                    break;
                }
                case (uint)TaskType.BuildingStaffNum:
                {
                    if (config.region == (int)RegionType.Checkin)
                    {
                        // Here demandLevel serves as a count of receptionists, not as a level.
                        if (UserDataHelper.User.receptionists.Count < config.demandLevel)
                        {
                            UpdateTaskEvent.Invoke(this,config.id);
                            return;
                        }
                    }
                    else
                    {
                        if (UserDataHelper.User.GetBuildingInfo(config.region).seatNum < config.demandLevel)
                        {
                            UpdateTaskEvent.Invoke(this,config.id);
                            return;
                        }
                    }

                    break;
                }
            }

            // The message box shows only when AutoDoNoticed returns true for this id; success and
            // the finish event follow either way.
            if(UserDataHelper.User.AutoDoNoticed(config.id))
            {
                MessageBoxUI.Show(UserDef.GetTextStringByID(11705));
            }
            UserDataHelper.User.GetTask(config.id).SetSuccessStatus(true);
            FinishTaskEvent.Invoke(this,config.id);
        }

        public void GetReward(config_task config, bool isAds)
        {
            switch (config.rewardType)
            {
                case CurrencyType.Diamond:
                {
                    // Watching an ad doubles the reward, so a reward of 30 plays as 60 diamonds.
                    // Other currency types play no effect but are still marked as taken below.
                    EffectManager.PlayMoveDiamondUIEffect((int)(isAds ? config.reward*2 : config.reward));
                    break;
                }
                case CurrencyType.Money:
                {
                    EffectManager.PlayMoveMoneyUIEffect(isAds ? config.reward*2 : config.reward , config.rewardUnit);
                    break;
                }
            }
            UserDataHelper.User.GetTask(config.id).SetGetStatus(true);
            RewardTaskEvent.Invoke(this,config.id);
        }
        
    }
}
