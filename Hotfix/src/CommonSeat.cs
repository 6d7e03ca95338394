/*
 * Per-seat data for common buildings, with a lazily built service ring, plus a pair of parallel
 * arrays listing a building's animations and their durations.
 */
using UnityEngine;
using DG.Tweening;
using Hotfix.TABLES;

namespace Hotfix
{
    public class CommonSeat : BuildingSeat
    {
        public int idx;
        public GameObject model;
        public Transform NPC;

        public Vector3[] targetPoints;       //行走目的地
        public int moveIdx;                  //在路点上运动

        public float serviceTime;            //目前服务秒数
        public Human owner;

        private HUDBar ServiceBar_;
        /// <summary>
        /// Created on first read 2 units above the NPC; its starting rotation is recorded for
        /// ResetServiceBarRot.
        /// </summary>
        public HUDBar ServiceBar
        {
            get
            {
                if (ServiceBar_ == null)
                {
                    ServiceBar_ = DynamicUICanvas.Instance.GenServiceBar(
                        NPC, new Vector3(0, 2f, 0));
                    srcServiceBarRot = ServiceBar_.main.transform.rotation;
                }
                return ServiceBar_;
            }
        }
        private Quaternion srcServiceBarRot;
        /// <summary>
        /// Reads the backing field, so ServiceBar must have been read once before this is called.
        /// </summary>
        public void ResetServiceBarRot()
        {
            this.ServiceBar_.main.transform.rotation = srcServiceBarRot;
        }

        public ParticleSystem effect;
    }


    //额外动作与时间
    public class MultiAnimaInfo
    {
        /// <summary>
        /// times[i] is the number of seconds animas[i] plays.
        /// </summary>
        public CharcterAnimType[] animas;
        public float[] times;
    }
}
