/*
 * Specialises a common building so that each seat owns a motorbike. Customers walk to the bike,
 * spin while changing clothes, and mount it; the bike then roams a rectangle while a fill bar
 * times the service. GotoNextPoint_Seated moves a customer through pointStates 0, 1 and 2 and then
 * sets queueState 3. ServicingSeats picks up from queueState 3, starting the bar and the roaming.
 * When the bar completes, it stops the bike, unseats the rider and sets queueState 7, which makes
 * the next pass call LeaveSeat.
 */
using DG.Tweening;
using UnityEngine;

namespace Hotfix
{
    /// <summary>
    /// 摩托车细节
    /// </summary>
    public class MotorBuilding : CommonBuilding
    {
        /// <summary>
        /// The shake lasts 5s per cycle and loops forever; rotSpeed is a turn duration in seconds,
        /// not a rate.
        /// </summary>
        private const float ShakeTime = 5;
        private const float ShakeStrength = 0.015f;
        private const int Shakevibrato = 15;
        private const float rotSpeed = 0.25f;

        /// <summary>
        /// Static, so every building's _Start overwrites these bounds for all MotorBuilding
        /// instances.
        /// </summary>
        private static Vector2 RangeX = new Vector2(-10, 10);
        private static Vector2 RangeZ = new Vector2(-10, 10);
        /// <summary>
        /// Roaming speed in units per second, picked per service.
        /// </summary>
        private static Vector2 RangeSpeed = new Vector2(3, 5);

        /// <summary>
        /// Offset of the rider relative to the bike transform.
        /// </summary>
        private static Vector3 humanBindtoOffset = new Vector3(0, 0.15f, -0.2f);

        public class Motor
        {
            public Transform transform;
            public float speed;

            public Vector3 position => transform.position;
            /// <summary>
            /// Y is forced to 0, so the walk destination lies on the ground plane under the bike.
            /// </summary>
            public Vector3 agentPosition => new Vector3(transform.position.x, 0, transform.position.z);

            public Motor(Transform t)
            {
                transform = t;
                DoShake();
            }

            public void DoShake(float times = 1)
            {
                // The arguments are duration, strength, vibrato, a randomness of 0 and no
                // fade-out; times scales the strength, so 2 gives 0.03.
                transform.DOShakeScale(ShakeTime, ShakeStrength * times, Shakevibrato, 0, false).SetLoops(-1, LoopType.Yoyo);
            }
        }

        private Motor[] motors;
        protected override void _Start()
        {
            // Motors share index order with allSeats, each taken from the seat NPC's child named
            // Motor.
            motors = new Motor[allSeats.Length];
            for (int i = 0; i < allSeats.Length; i++)
            {
                motors[i] = new Motor(allSeats[i].NPC.Find("Motor"));
            }
            Vector3 pos1 = transform.Find("Range0").position;
            Vector3 pos2 = transform.Find("Range1").position;
            RangeX = new Vector2(pos1.x, pos2.x);
            RangeZ = new Vector2(pos1.z, pos2.z);
        }

        private void MotorAutoGoNextPoint(Motor motor)
        {
            // The bike keeps its current height and picks a random X and Z within the marker
            // bounds.
            Vector3 dest = new Vector3(Random.Range(RangeX.x, RangeX.y), motor.position.y, Random.Range(RangeZ.x, RangeZ.y));

            // DOKill stops every tween on the bike, including the old shake and any earlier move
            // or turn, before a shake at double strength restarts for riding.
            motor.transform.DOKill();
            motor.DoShake(2f);

            // Duration is distance divided by speed, with linear easing for a constant pace; for
            // example, 8 units at 4 units/s takes 2s. The completion callback picks the next
            // point, so the bike roams until its tweens are killed.
            motor.transform.DOMove(dest, Vector3.Distance(dest, motor.position) / motor.speed).SetEase(Ease.Linear).OnComplete(() =>
            {
                MotorAutoGoNextPoint(motor);
            });

            motor.transform.DOLocalRotate(Quaternion.LookRotation((dest - motor.position).normalized).eulerAngles, rotSpeed).SetEase(Ease.Linear);
        }

        /// <summary>
        /// pointState 0 waits until a seat is assigned and then walks to that seat's bike.
        /// </summary>
        protected override void GotoNextPoint_Seated(Human hm)
        {
            if (hm.pointState == 0)
            {
                if (hm.servedSeat != null)
                {
                    CommonSeat cseat = hm.servedSeat as CommonSeat;
                    hm.pointState = 1;
                    hm.SetAgentDestination(motors[cseat.idx].agentPosition);
                }
            }
            else if (hm.pointState == 1)
            {
                //到目标位置一定的精度后，隐藏，开始自动切换摩托车上的服装
                if (hm.IsArrivePointAccuracy(1f))
                {
                    // The nav agent is stopped and disabled so it no longer drives the human while
                    // the binding to the bike takes over.
                    hm.pointState = 2;
                    hm.isAgentStopped = true;
                    hm.isAgentEnabled = false;
                    hm.AniState = CharcterAnimType.Spin;
                    hm.changeClotheEndTime = Time.time + Charcter.changeClotheLastTime;

                    EffectManager.PlaySpinSmoke(hm.position);
                }
            }
            else if (hm.pointState == 2)
            {
                if (hm.changeClotheEndTime <= Time.time)
                {
                    hm.AutoChangeEquipe();

                    // int.MaxValue matches no branch above, so this routine does nothing more for
                    // the human; queueState 3 hands control to ServicingSeats.
                    hm.pointState = int.MaxValue;
                    hm.queueState = 3;

                    CommonSeat cseat = hm.servedSeat as CommonSeat;
                    hm.BindToOtherVehicleLocalRot(motors[cseat.idx].transform, humanBindtoOffset, Quaternion.Euler(0, 0, 0), CharcterAnimType.Bike);
                }
            }
        }

        protected override void ServicingSeats()
        {
            // Each seat's customer advances by at most one queueState step per call.
            for (int i = 0; i < enabledSeats.Count; i++)
            {
                CommonSeat cseat = enabledSeats[i];

                Human hm = cseat.owner;
                if (hm != null)
                {
                    //开始服务
                    int idx = i;
                    switch (hm.queueState)
                    {
                        case 3:
                            // Moving to 4 at once makes this setup run a single time per customer.
                            hm.queueState = 4;
                            cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                            cseat.ServiceBar.main.SetActive(true);
                            // Passing true completes any earlier fill tween on the circle before
                            // killing it.
                            cseat.ServiceBar.circle.DOKill(true);
                            // For example, an efficiency of 12 gives a 5s service bar.
                            cseat.serviceTime = 60.0f / UserDataHelper.User.GetCommonBuildingEfficiencyAd(BuildID);

                            cseat.ServiceBar.circle.DOFillAmount(1, cseat.serviceTime).SetEase(Ease.Linear).OnComplete(() =>
                            {
                                cseat.ServiceBar.circle.fillAmount = 0;
                                cseat.ServiceBar.main.SetActive(false);
                                // 7 makes the next ServicingSeats pass call LeaveSeat.
                                hm.queueState = 7;

                                AddMoneyWithEffect(hm);

                                if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                                {
                                    cseat.effect.gameObject.SetActive(false);
                                }
                                // The roaming chain ends here, and the bike returns to its idle
                                // shake at normal strength.
                                motors[idx].transform.DOKill();
                                motors[idx].DoShake();
                                hm.UnBindToOtherVehicle();
                            });

                            motors[idx].speed = UnityEngine.Random.Range(RangeSpeed.x, RangeSpeed.y);
                            MotorAutoGoNextPoint(motors[idx]);

                            break;
                        case 4:
                            // States 4 to 6 keep the bar over the rider while the bike moves.
                            cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                            break;
                        case 5:
                            cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                            break;
                        case 6:
                            cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                            break;
                        case 7:
                            LeaveSeat(hm, cseat);
                            break;
                    }
                }
            }


        }
    }
}
