/*
 * Models a character that arrives by Vehicle, travels between buildings, and puts on equipment
 * while it is at a building. BindVehicle seats it on a vehicle, and StartJourney sends it to the
 * parking building or to the check-in building depending on whether it has one. OutVehicle and
 * BackVehicle move it out of and back into that vehicle; BackVehicle then passes the vehicle to
 * the parking building to leave. AutoChangeEquipe and AutoBackEquipe both read the target
 * building's requireEquipe list, so targetBuilding must not change between the two calls.
 * BindToOtherVehicle remembers the current parent so that UnBindToOtherVehicle can restore it.
 */
using DG.Tweening;
using Hotfix.TABLES;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    //职工类==================================================================================
    public class Human : Charcter
    {
        public Vehicle vehicle;

        /// <summary>
        /// Recomputed on each read as row 0 speed times the user bonus, e.g. 2 × 1.5 = 3; a Human
        /// copies it only once, in the constructor.
        /// </summary>
        public static float defMoveSpeed => config_speed.Tabs[0].speed * UserProperty.GetHumanSpeedAddition();
        public config_prefab configPrefab;
        /// <summary>
        /// Only IDs in both this set and a building's requireEquipe list are shown by
        /// AutoChangeEquipe.
        /// </summary>
        public HashSet<int> hasEquipes;//已装备ID
        /// <summary>
        /// Holds the instances spawned for equipment IDs below 100, so AutoBackEquipe can destroy
        /// them together.
        /// </summary>
        List<GameObject> genEquips;
        protected EquipAnimator equipAnimator;
        private Transform otherVehicle;
        /// <summary>
        /// Parent before BindToOtherVehicle; UnBindToOtherVehicle reparents back to it.
        /// </summary>
        private Transform oriVehicle;

        public Human(GameObject gob) : base(gob)
        {
            charcterType = CharcterType.Human;
            moveSpeed = defMoveSpeed;
            emojiOffset = new Vector3(0, 1.5f, 0);
            serviceBarOffset = new Vector3(0, 1.25f, 0);
            hasEquipes = new HashSet<int>();
            genEquips = new List<GameObject>();
        }

        #region 车辆相关
        public void BindVehicle(Vehicle _vehicle)//载入车辆
        {
            if (_vehicle != null)
            {
                vehicle = _vehicle;
                // With worldPositionStays false the local pose is kept, and the next lines then
                // place it at the seat in world space.
                transform.SetParent(vehicle.transform, false);
                transform.SetAsFirstSibling();
                transform.position = vehicle.seatPoint;
                vehicle.driver = this;
                isAgentEnabled = false;
                // While riding, the character stays visible only on a bike; in other vehicles it
                // is hidden.
                gameObject.SetActive(vehicle.charcterType == CharcterType.Bike);
            }
        }

        public void UnbindVehicle()
        {
            if (vehicle != null)
            {
                // Keeps the world pose but moves the character up to the vehicle's parent; the
                // vehicle field itself is left set.
                transform.SetParent(vehicle.transform.parent, true);
                vehicle.driver = null;
                isAgentEnabled = false;
            }
        }

        public void BackVehicle()//回到车辆
        {
            if (vehicle != null)
            {
                // While guide 0 is unfinished, the first vehicle's return lets guide clicks
                // through.
                if (GuideManager.IsGuide && !UserDataHelper.User.CheckFinishGuide(0) && vehicle == CharctorManager.firstVehicle)
                {
                    GuideManager.Instance.CanClickInGuide();
                }
                isAgentStopped = true;
                isAgentEnabled = false;
                gameObject.SetActive(vehicle.charcterType == CharcterType.Bike);
                // Zero relative to whatever the current parent is, so it matches the vehicle
                // origin only while still parented to the vehicle.
                transform.localPosition = Vector3.zero;
                BuildingManager.parkingBuilding.ReadyLeaving(vehicle);
            }
        }

        public void OutVehicle()//从车辆里下来
        {
            if (vehicle != null)
            {
                gameObject.SetActive(true);
                isAgentEnabled = true;
                isAgentStopped = false;
                // The agent is enabled before the move, and the character is placed at the
                // vehicle's drop-off point.
                transform.position = vehicle.dropoffPoint;
            }
        }
        #endregion

        public override void StartJourney()//载入路线
        {
            base.StartJourney();
            gameObject.SetActive(true);
            // Cleared at the start of every journey.
            playedBIDs.Clear();
            // Without a vehicle the character goes to parking with its agent off; with one it
            // walks to check-in.
            if (vehicle == null)
            {
                isAgentEnabled = false;
                GotoBuilding(BuildingManager.parkingBuilding);
            }
            else
            {
                isAgentEnabled = true;
                GotoBuilding(BuildingManager.checkinBuilding);
            }
        }

        public void GotoCheckinBuilding()
        {
            isAgentEnabled = true;
            GotoBuilding(BuildingManager.checkinBuilding);
        }

        public override void SetAgentDestination(Vector3 dest)
        {
            base.SetAgentDestination(dest);
            // Any new destination forces the walk animation.
            AniState = CharcterAnimType.Walk;
        }

        //是否播放装备动画
        public bool PlayEquipAnim()
        {
            if (equipAnimator != null)
            {
                equipAnimator.Play();
                return true;
            }
            return false;
        }
        //自动播放装备动画
        public bool AutoPlayEquipAnim()
        {
            // Returns false without an animator; otherwise AutoPlay decides from its timer.
            return equipAnimator != null && equipAnimator.AutoPlay();
        }

        //自动换装
        public void AutoChangeEquipe()
        {
            // Row index is BuildID minus 1, so BuildID 1 reads row 0.
            var bcfg = config_buildingex.Tabs[(int)targetBuilding.BuildID - 1];
            for (int i = 0; i < bcfg.requireEquipe.Length; i++)
            {
                int equipId = bcfg.requireEquipe[i];
                if (hasEquipes.Contains(equipId))
                {
                    var cfg = config_equipe.Get((uint)equipId);
                    // IDs below 100 spawn a prefab far below the scene at y -1000 and then attach
                    // it under cfg.path; if several have anim > 0, only the last animator is kept.
                    if (equipId < 100)
                    {
                        var equipGO = ResourcesMgr.LoadPrefabWithInstance_Humans(cfg.prefab, new Vector3(0, -1000, 0));
                        if (cfg.anim > 0)
                        {
                            equipAnimator = new EquipAnimator(cfg, equipGO);
                        }
                        equipGO.transform.SetParent(transform.Find(cfg.path));
                        equipGO.transform.localPosition = cfg.position;
                        equipGO.transform.localScale = cfg.scale;
                        equipGO.transform.localRotation = Quaternion.Euler(cfg.rotation);
                        genEquips.Add(equipGO);
                    }
                    else
                    {
                        // IDs of 100 and above are existing child objects that are only switched
                        // on.
                        transform.Find(cfg.path).gameObject.SetActive(true);
                    }
                }
                // As in AutoBackEquipe, IDs 100..199 map to srcEquipe index 0, 200..299 to 1.
                int srcIdx = Mathf.FloorToInt(equipId / 100) - 1;
                // IDs below 100 give -1 and hide nothing, and an "n" entry means there is no
                // source part to hide.
                if (srcIdx >= 0 && configPrefab.srcEquipe[srcIdx] != "n")
                {
                    transform.Find(configPrefab.srcEquipe[srcIdx]).gameObject.SetActive(false);
                }
            }
        }

        public void AutoBackEquipe()
        {
            var bcfg = config_buildingex.Tabs[(int)targetBuilding.BuildID - 1];
            for (int i = 0; i < bcfg.requireEquipe.Length; i++)
            {
                int equipId = bcfg.requireEquipe[i];
                if (hasEquipes.Contains(equipId))
                {

                    var cfg = config_equipe.Get((uint)equipId);
                    if (equipId < 100)
                    {
                        // The first matching ID below 100 destroys every spawned item and drops
                        // the animator, so later such IDs find an empty list.
                        if (genEquips.Count > 0)
                        {
                            for (int j = 0; j < genEquips.Count; j++)
                            {
                                UnityEngine.Object.Destroy(genEquips[j]);
                            }
                            genEquips.Clear();
                            equipAnimator = null;
                        }
                    }
                    else
                    {
                        transform.Find(cfg.path).gameObject.SetActive(false);
                    }
                }
                int srcIdx = Mathf.FloorToInt(equipId / 100) - 1;
                if (srcIdx >= 0 && configPrefab.srcEquipe[srcIdx] != "n")
                {
                    // Shows again the source part that AutoChangeEquipe hid.
                    transform.Find(configPrefab.srcEquipe[srcIdx]).gameObject.SetActive(true);
                }
            }
        }

        //绑定到其他交通工具上
        public void BindToOtherVehicle(Transform _oVeh, Vector3 offset, Quaternion correctDirt, CharcterAnimType ani = CharcterAnimType.Idle)
        {
            isAgentEnabled = false;
            oriVehicle = transform.parent;
            otherVehicle = _oVeh;
            // The local pose is kept on reparent; the offset is local to the new transform, while
            // rotation is set in world space here.
            transform.SetParent(_oVeh, false);
            transform.SetAsFirstSibling();
            transform.localPosition = offset;
            transform.rotation = correctDirt;
            AniState = ani;
        }

        //绑定到其他交通工具上,本地旋转
        public void BindToOtherVehicleLocalRot(Transform _oVeh, Vector3 offset, Quaternion correctDirt, CharcterAnimType ani = CharcterAnimType.Idle)
        {
            isAgentEnabled = false;
            oriVehicle = transform.parent;
            otherVehicle = _oVeh;
            transform.SetParent(_oVeh, false);
            transform.SetAsFirstSibling();
            transform.localPosition = offset;
            // Unlike BindToOtherVehicle, the rotation is applied relative to the new parent.
            transform.localRotation = correctDirt;
            AniState = ani;
        }


        //解除绑定其他交通工具
        public void UnBindToOtherVehicle()
        {
            otherVehicle = null;
            // Keeps the world pose on return to the old parent, then resets scale, which the other
            // transform may have changed.
            transform.SetParent(oriVehicle, true);
            transform.localScale = Vector3.one;
            transform.SetAsFirstSibling();
            BackToGround();
        }

        //回到地面
        public void BackToGround()
        {
            // Snaps height to 0 before the nav agent resumes.
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            isAgentEnabled = true;
            isAgentStopped = false;
        }
        //装备动画
        public class EquipAnimator
        {
            public config_equipe config;
            protected Animator animator;
            /// <summary>
            /// Time.time after which AutoPlay may replay.
            /// </summary>
            public float nextTime;
            public EquipAnimator(config_equipe _c, GameObject _g)
            {
                config = _c;
                animator = _g.GetComponent<Animator>();
            }

            public void Play()
            {
                animator.playbackTime = 0;
                // Restarts the "Take 001" state from its start, whereas AutoPlay plays the state
                // named by config.prefab.
                animator.Play("Take 001", 0, 0);
                nextTime = Time.time + config.anim;
            }

            public bool AutoPlay()
            {
                float overshoot = Time.time - nextTime;
                if (overshoot >= 0)
                {
                    animator.playbackTime = 0;
                    animator.Play(config.prefab, 0, 0);
                    // Subtracting the overshoot keeps a steady period: with anim 5, nextTime 10
                    // and a call at 10.3, the next play is due at 15, not 15.3.
                    nextTime = Time.time + config.anim - overshoot;
                    return true;
                }
                return false;
            }
        }
    }
}
