/*
 * Runs a building where a seated customer wanders between fixed points while a service bar fills,
 * then pays and leaves. _Start reads the wander points from the "MovePoints" children.
 * ServicingSeats runs per seat and advances each owner's queueState: 3 starts the bar, the
 * optional seat effect and walking, 4 keeps the bar over the customer and picks a new point on
 * arrival, and 5, set when the bar completes, releases the seat.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    public class PickBuilding : CommonBuilding
    {
        Vector3[] randomwMovePoints;
        int[] randomwMoveIdxs;

        protected override void _Start()
        {
            var tfMovePs = buildinged.Find("MovePoints");
            if (tfMovePs)
            {
                // Points are stored in child order, and randomwMoveIdxs holds 0..n-1 as the
                // candidate list for each pick.
                randomwMovePoints = new Vector3[tfMovePs.childCount];
                for (int i = 0; i < randomwMovePoints.Length; i++)
                {
                    randomwMovePoints[i] = tfMovePs.GetChild(i).position;
                }
            }

            randomwMoveIdxs = new int[randomwMovePoints.Length];
            for (int i = 0; i < randomwMoveIdxs.Length; i++)
            {
                randomwMoveIdxs[i] = i;
            }


            playAddSeatEffect = false;
        }

        Vector3 GenRandomwMovePoint(CommonSeat cseat)
        {
            // Picks a point index other than the seat's current one. Example: 3 points with
            // moveIdx 1 leave candidates {0, 2}, and Random.Range with int bounds excludes its
            // upper bound, so one of those two is chosen.
            var otherIdxs = new List<int>(randomwMoveIdxs);
            otherIdxs.Remove(cseat.moveIdx);
            cseat.moveIdx = otherIdxs[Random.Range(0, otherIdxs.Count)];
            return randomwMovePoints[cseat.moveIdx];
        }

        protected override void ServicingSeats()
        {
            for (int i = 0; i < enabledSeats.Count; i++)
            {
                var cseat = enabledSeats[i];
                var hm = cseat.owner;
                if (hm == null)
                {
                    continue;
                }
                switch (hm.queueState)
                {
                    case 3:
                        hm.queueState = 4;
                        cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                        cseat.ServiceBar.main.SetActive(true);

                        // Completes and stops any earlier tween on this circle before the new fill
                        // starts.
                        cseat.ServiceBar.circle.DOKill(true);
                        // Fill time is 60 divided by the building's efficiency; efficiency 2 gives
                        // a 30 s bar. Its completion is what moves the customer to state 5.
                        cseat.ServiceBar.circle.DOFillAmount(1, 60f / UserDataHelper.User.GetCommonBuildingEfficiencyAd(BuildID)).SetEase(Ease.Linear).OnComplete(
                            () =>
                            {
                                cseat.ServiceBar.circle.fillAmount = 0;
                                cseat.ServiceBar.main.SetActive(false);
                                hm.queueState = 5;
                                AddMoneyWithEffect(hm);

                                if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                                {
                                    cseat.effect.gameObject.SetActive(false);
                                }
                            });

                        if (!string.IsNullOrEmpty(config_Buildingex.seatEffect))
                        {
                            // The particle effect is created once per seat and then reused,
                            // rewound to time 0 each time service starts.
                            if (!cseat.effect)
                            {
                                cseat.effect = EffectManager.PlayBindTransform(config_Buildingex.seatEffect, cseat.NPC, config_Buildingex.seatEffectOffset).GetComponent<ParticleSystem>();
                            }
                            cseat.effect.gameObject.SetActive(true);
                            cseat.effect.time = 0;
                            cseat.effect.Play(true);
                        }

                        // The nav agent is switched back on so the customer can walk between
                        // wander points while being served.
                        hm.isAgentEnabled = true;
                        hm.isAgentStopped = false;
                        hm.SetAgentDestination(GenRandomwMovePoint(cseat));
                        break;
                    case 4:
                        cseat.ServiceBar.main.transform.position = hm.position + hm.serviceBarOffset;
                        if (hm.IsArrivedPoint)
                        {
                            hm.SetAgentDestination(GenRandomwMovePoint(cseat));
                        }
                        break;
                    case 5:
                        LeaveSeat(hm, cseat);
                        break;
                }
            }
        }
    }
}
