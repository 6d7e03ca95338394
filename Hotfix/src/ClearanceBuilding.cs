/*
 * Spawns clickable litter at child points and pays money when a piece is clicked. Start hides the
 * template children under Temps, records each child position under Points as a free slot in
 * leftIds, and spawns five pieces. Update adds one more every 5 seconds while fewer than 20 exist.
 * Each spawn takes a random template and a random free slot, removing that slot from leftIds.
 * OnClick returns the slot, drops the piece from the active list and grants a reward scaled from
 * MainCanvas.allOutput_m.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Hotfix
{
    public class ClearanceBuilding : MonoBehaviour
    {
        /// <summary>
        /// Both ends are 1, so the random factor is always 1 and each piece keeps its template's X
        /// scale.
        /// </summary>
        private static Vector2 scaleRange = new Vector2(1f, 1f);

        private const int startSpawn = 5;

        private static Vector2 rotateRange = new Vector2(0f, 360f);

        /// <summary>
        /// Reward fraction: a click pays allOutput_m × 0.033333, so an output of 300 pays about 10.
        /// </summary>
        private const float ratioMin = 0.033333f;

        private const float spawnInterval = 5f;

        private const int maxSpawned = 20;

        private GameObject[] clearanceGObjs;//垃圾选

        private List<InteractiveClearance> clearances; // 交互的垃圾

        private float nextSpawnTime = 0f;

        /// <summary>
        /// Indexed by the same ids kept in leftIds; an id is in leftIds while its point is free.
        /// </summary>
        private Vector3[] spawnPoints;//随机点，长度大于垃圾上线（20+）

        private List<int> leftIds;//可以刷新的ID

        private Transform clearanceParent;

        void Start()
        {
            clearances = new List<InteractiveClearance>();
            leftIds = new List<int>();
            clearanceParent = transform.Find("Clearances");
            var tran_Temps = transform.Find("Temps");
            clearanceGObjs = new GameObject[tran_Temps.childCount];
            for (int i = 0; i < tran_Temps.childCount; i++)
            {
                clearanceGObjs[i] = tran_Temps.GetChild(i).gameObject;
                clearanceGObjs[i].SetActive(false);
            }

            var tran_Points = transform.Find("Points");

            spawnPoints = new Vector3[tran_Points.childCount];
            for (int i = 0; i < tran_Points.childCount; i++)
            {
                spawnPoints[i] = tran_Points.GetChild(i).position;
                leftIds.Add(i);
            }
            // Spawn requires a free id, and up to maxSpawned can be taken at once, so at least
            // that many points are expected; a shortfall is only logged.
            if (spawnPoints.Length < maxSpawned)
                UnityEngine.Debug.LogError($"Points 随机点的数量小于 最大值 {maxSpawned}");

            for (int i = 0; i < startSpawn; i++)
            {
                Spawn();
            }

            // The (int) cast keeps 5, so the first timed spawn comes 5 s after Start.
            nextSpawnTime = Time.time + (int)spawnInterval;
        }

        void Update()
        {
            if (clearances.Count < maxSpawned)
            {
                // The deadline only advances while below the cap. If a click frees a slot after
                // the old deadline has passed, the next spawn happens on the very next frame.
                if (Time.time > nextSpawnTime)
                {
                    nextSpawnTime = Time.time + (int)spawnInterval;
                    Spawn();
                }
            }
        }
        //生成垃圾的坐标
        void Spawn()
        {

            // The int Random.Range excludes its upper bound, so any template index from 0 to
            // Length-1 can be picked.
            var clearanceObj = Instantiate(clearanceGObjs[UnityEngine.Random.Range(0, clearanceGObjs.Length)]);
            var iClearance = clearanceObj.AddComponent<InteractiveClearance>();
            clearanceObj.transform.SetParent(clearanceParent);
            clearanceObj.SetActive(true);

            float scale = UnityEngine.Random.Range(scaleRange.x, scaleRange.y) * clearanceObj.transform.localScale.x;
            // Starts at one fifth of its height and springs up to full height over 0.5 s with an
            // elastic ease.
            clearanceObj.transform.localScale = new Vector3(scale, scale * 0.2f, scale);
            clearanceObj.transform.DOScaleY(scale, 0.5F).SetEase(Ease.OutElastic);
            clearanceObj.transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(rotateRange.x, rotateRange.y), 0);

            int posIndex = leftIds[UnityEngine.Random.Range(0, leftIds.Count)];

            // Taking the id out of the free list keeps two pieces from sharing a point.
            leftIds.Remove(posIndex);

            clearanceObj.transform.position = spawnPoints[posIndex];

            iClearance.Id = posIndex;

            clearances.Add(iClearance);
        }
        //点击垃圾后的回调
        public void OnClick(InteractiveClearance clearance)
        {
            leftIds.Add(clearance.Id);

            clearances.Remove(clearance);

            // reward and allOutput_mu are passed together to both AddMoney and the floating text.
            var reward = MainCanvas.allOutput_m * ratioMin;

            UserDataHelper.User.AddMoney(reward, MainCanvas.allOutput_mu);

            EffectManager.PlayAtPositon("HUDMoney", clearance.transform.position);

            //飘收入货币
            InstanceMonoBase<DynamicUICanvas>.Instance.GenHeadAME(reward, MainCanvas.allOutput_mu, clearance.transform, new Vector3(0, 0.5f, 0));
        }
    }
}
