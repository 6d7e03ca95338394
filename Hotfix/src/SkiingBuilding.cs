/*
 * Runs a ski building ride for each seated customer. The customer walks to the seat's "Ready"
 * point, rides that seat's ski car along three path points while a service bar fills, then leaves.
 * queueState moves 3→4 (walking), then 4→5 on arrival (bound to the car, bar started), 5→6 (car
 * tween started), 6 (bar tracking), and the bar's completion sets 7 (unbound and paid), where the
 * seat is released.
 */
using UnityEngine;
using DG.Tweening;

namespace Hotfix
{
    public class SkiingBuilding : CommonBuilding
    {
        Vector3[] readyPositions;
        Transform[] skiCars;
        Vector3[] oriSkiCarPositions;
        Vector3[][] skiCarPathPoints;
        float[][] skiCarPathPers;
        /// <summary>
        /// Offset of the customer from the ski car while bound to it.
        /// </summary>
        static Vector3 humanBindtoSkiCar = new Vector3(0f, -0.3f, 0f);

        /// <summary>
        /// Each seat's NPC transform is expected to have children "Ready", "SkiCar", "0", "1" and
        /// "2".
        /// </summary>
        protected override void _Start()
        {
            readyPositions = new Vector3[allSeats.Length];
            skiCars = new Transform[allSeats.Length];
            oriSkiCarPositions = new Vector3[allSeats.Length];
            skiCarPathPoints = new Vector3[allSeats.Length][];
            skiCarPathPers = new float[allSeats.Length][];
            for (int i = 0; i < allSeats.Length; i++)
            {
                readyPositions[i] = allSeats[i].NPC.Find("Ready").position;
                skiCars[i] = allSeats[i].NPC.Find("SkiCar");
                oriSkiCarPositions[i] = skiCars[i].position;

                //计算滑雪车路线点
                skiCarPathPoints[i] = new Vector3[3];
                for (int j = 0; j < skiCarPathPoints[i].Length; j++)
                {
                    skiCarPathPoints[i][j] = allSeats[i].NPC.Find(j.ToString()).position;
                }
                // Leg lengths become fractions of the whole route, starting from the car's rest
                // position. Example: legs 4, 3 and 3 give 0.4, 0.3 and 0.3. The fractions sum to
                // 1, so the car's ride takes exactly serviceTime.
                var totalLen = Vector3.Distance(oriSkiCarPositions[i], skiCarPathPoints[i][0]);
                skiCarPathPers[i] = new float[skiCarPathPoints[i].Length];
                skiCarPathPers[i][0] = totalLen;
                for (int j = 1; j < skiCarPathPers[i].Length; j++)
                {
                    skiCarPathPers[i][j] = Vector3.Distance(skiCarPathPoints[i][j - 1], skiCarPathPoints[i][j]);
                    totalLen += skiCarPathPers[i][j];
                }
                for (int j = 0; j < skiCarPathPers[i].Length; j++)
                {
                    skiCarPathPers[i][j] /= totalLen;
                }
            }
        }

        protected override void ServicingSeats()
        {
            for (int i = 0; i < enabledSeats.Count; i++)
            {
                var cseat = enabledSeats[i];
                var hm = cseat.owner;
                if (hm != null)
                {
                    // The local functions below capture idx: a for-loop variable is one shared
                    // variable, so a copy is needed to keep each closure on its own seat.
                    int idx = i;
                    switch (hm.queueState)
                    {
                        case 3:
                            hm.queueState = 4;
                            hm.isAgentEnabled = true;
                            hm.isAgentStopped = false;
                            hm.SetAgentDestination(readyPositions[i]);
                            break;
                        case 4:
                            if (hm.IsArrivedPoint)
                            {
                                hm.queueState = 5;
                                // Attaches the customer to this seat's car so that they move with
                                // it during the ride.
                                hm.BindToOtherVehicle(skiCars[idx], humanBindtoSkiCar, correctDirt, CharcterAnimType.Bike);
                                cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                                cseat.ServiceBar.main.SetActive(true);
                                cseat.ServiceBar.circle.DOKill(true);
                                // Runs when the bar fills. It pays the customer, detaches them
                                // from the car and sets state 7 so that the next pass releases the
                                // seat.
                                void BarWorkOver()
                                {
                                    cseat.ServiceBar.circle.fillAmount = 0;
                                    cseat.ServiceBar.main.SetActive(false);
                                    hm.queueState = 7;
                                    AddMoneyWithEffect(hm);
                                    if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                                    {
                                        cseat.effect.gameObject.SetActive(false);
                                    }
                                    hm.UnBindToOtherVehicle();
                                }

                                // Saved on the seat because state 5, on a later frame, times the
                                // car's legs from it. Example: efficiency 3 gives 20 s.
                                cseat.serviceTime = 60f / UserDataHelper.User.GetCommonBuildingEfficiencyAd(BuildID);
                                cseat.ServiceBar.circle.DOFillAmount(1, cseat.serviceTime).SetEase(Ease.Linear).OnComplete(BarWorkOver);
                            }
                            break;
                        case 5:
                            hm.queueState = 6;
                            cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                            var skiCar = skiCars[idx];

                            void SkiCarMoveOver()
                            {
                                // The car snaps back to its starting position once the last leg
                                // ends.
                                skiCar.position = oriSkiCarPositions[idx];
                            }

                            var seq = DOTween.Sequence();
                            // Each leg lasts its share of serviceTime, so the ride and the service
                            // bar finish together.
                            seq.Append(skiCar.DOMove(skiCarPathPoints[idx][0], skiCarPathPers[idx][0] * cseat.serviceTime).SetEase(Ease.Linear)); //回转上升阶段
                            seq.Append(skiCar.DOMove(skiCarPathPoints[idx][1], skiCarPathPers[idx][1] * cseat.serviceTime).SetEase(Ease.InCubic));//第一段下滑
                            seq.Append(skiCar.DOMove(skiCarPathPoints[idx][2], skiCarPathPers[idx][2] * cseat.serviceTime).SetEase(Ease.OutCubic).OnComplete(SkiCarMoveOver));//第二段下滑
                            float tiltTime = 0.5f;
                            // Tilts the car forward when the first downhill leg begins and levels
                            // it when the second begins. Example: fractions 0.4 and 0.3 with
                            // serviceTime 20 put these at 8 s and 14 s.
                            seq.Insert(skiCarPathPers[idx][0] * cseat.serviceTime, skiCar.DOLocalRotate(new Vector3(-30, 0, 0), tiltTime).SetEase(Ease.InOutBack));
                            seq.Insert((skiCarPathPers[idx][0] + skiCarPathPers[idx][1]) * cseat.serviceTime, skiCar.DOLocalRotate(new Vector3(0, 0, 0), tiltTime / 2).SetEase(Ease.InOutBack));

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
