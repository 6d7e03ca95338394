/*
 * Plain data holders: a seat type that adds two target points, a rotation and a route index, plus
 * a holder for three GameObject references of a parking space.
 */
using UnityEngine;

namespace Hotfix
{
    public class ParkingSeat : BuildingSeat
    {
        public Vector3 targetPoint0;
        public Vector3 targetPoint1;
        public Quaternion reverseCorrectDirt;
        public int routeIdx;
    }

    /// <summary>
    /// 停车位环境
    /// </summary>
    public class ParkingSeatEnv
    {
        public GameObject seatobj;
        public GameObject grassobj;
        public GameObject addobj;
    }
}
