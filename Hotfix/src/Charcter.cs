/*
 * Base for a navigating character. The constructor binds the Animator (falling back to a child)
 * and the NavMeshAgent, and the properties forward speed, stopping, animation index and arrival
 * checks to them. GotoBuilding resets per-visit state, records the building in playedBIDs and
 * hands the character over through Comming; given null, it sends the character to the parking
 * building instead. SetWaittingEmojiTime arms a deadline that CheckWaittingEmoji turns into an
 * angry reaction once it passes. AutoPlayHeadEmoji picks by random draws between nothing, an emoji
 * effect and a text line from the current building's config.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using Hotfix.TABLES;

namespace Hotfix
{
    public abstract class Charcter
    {
        /// <summary>
        /// 到达目的地的精度
        /// </summary>
        public const float arrivePointAccuracy = 0.1f;

        /// <summary>
        /// 默认导航角速度，即默认转会速度
        /// </summary>
        public const float defAgentAngularSpeed = 720;

        /// <summary>
        /// Bounds in seconds passed to Main.random.Next for the waiting deadline.
        /// </summary>
        public const int maxWaittingTime = 20;
        public const int minWaittingTime = 15;
        public Transform transform;
        public GameObject gameObject;
        public NavMeshAgent agent;
        /// <summary>
        /// Building ids visited since the last StartJourney: cleared there and added to in
        /// GotoBuilding.
        /// </summary>
        public HashSet<uint> playedBIDs;
        protected BuildingBase targetBuilding;
        public int pointState;

        public int queueIndex;
        public int queueState;

        public int pathPointIdx;

        public float delayEndTime;

        protected float waittingEmojiTime;

        public float changeClotheEndTime;

        public const float changeClotheLastTime = 0.6f;

        public int changeAnimaIdx;

        public float changeAnimaEndTime;

        public BuildingSeat servedSeat;

        public Vector3 emojiOffset;
        /// <summary> 血条相对于  </summary>
        public Vector3 serviceBarOffset;

        protected Animator animator;

        CharcterAnimType aniState;

        public CharcterType charcterType;

        #region 公开属性
        /// <summary>
        /// 动画状态
        /// </summary>
        /// <value>The state of the animation.</value>
        public CharcterAnimType AniState
        {
            get
            {
                return aniState;
            }
            set
            {
                aniState = value;
                // Each assignment also pushes the enum value to the Animator's AnimIndex integer,
                // so the controller must define that parameter.
                animator.SetInteger("AnimIndex", (int)value);
            }
        }

        public float animatorSpeed
        {
            get
            {
                return animator.speed;
            }
            set
            {
                animator.speed = value;
            }
        }

        /// <summary>
        /// 移动速度
        /// </summary>
        /// <value>The speed.</value>
        public float moveSpeed
        {
            get
            {
                return agent.speed;
            }
            set
            {
                agent.speed = value;
            }
        }
        #endregion

        #region 构造函数

        public Charcter(GameObject gob)
        {
            // float.MaxValue disarms the waiting deadline until SetWaittingEmojiTime sets a real
            // one.
            waittingEmojiTime = float.MaxValue;

            gameObject = gob;
            transform = gameObject.transform;//start is not called yet

            playedBIDs = new HashSet<uint>();

            animator = transform.GetComponent<Animator>();

            if (!animator)
            {
                // Falls back to an Animator in the children when the root has none.
                animator = transform.GetComponentInChildren<Animator>();
            }
            agent = transform.GetComponent<NavMeshAgent>();
        }

        #endregion
        /// <summary>
        /// 开始新的Journey
        /// </summary>
        public virtual void StartJourney()
        {
            playedBIDs.Clear();
        }

        /// <summary>
        /// 移动角色到一个建筑
        /// </summary>
        /// <param name="tbuilding">Tbuilding.</param>
        public void GotoBuilding(BuildingBase tbuilding)
        {
            // Resets per-visit state so queue, point and seat values from the previous building
            // don't carry over.
            waittingEmojiTime = float.MaxValue;
            pointState = 0;
            queueIndex = 0;
            queueState = 0;
            servedSeat = null;

            if (tbuilding == null)
            {
                // null means there is no next building: the character goes back to the parking
                // building and is not added to playedBIDs.
                targetBuilding = BuildingManager.parkingBuilding;
                BuildingManager.parkingBuilding.Backing(this);
                return;
            }

            playedBIDs.Add(tbuilding.BuildID);
            targetBuilding = tbuilding;
            targetBuilding.Comming(this);
        }
        #region 公开方法（属性）

        public Vector3 position
        {
            get
            {
                return transform.position;
            }
            set
            {
                transform.position = value;
            }
        }

        public float agentAngularSpeed
        {
            set
            {
                agent.angularSpeed = value;
            }
        }

        public bool isAgentEnabled
        {
            set
            {
                agent.enabled = value;
            }
        }

        public bool isAgentStopped
        {
            get
            {
                return agent.isStopped;
            }
            set
            {

                agent.isStopped = value;
            }
        }

        public bool IsArrivedPoint
        {
            get
            {
                // Arrived once no path is still being computed and less than 0.1 units remain;
                // pathPending is checked because remainingDistance is not reliable until the path
                // is ready.
                return !agent.pathPending && agent.remainingDistance < arrivePointAccuracy;
            }
        }

        public bool IsArrivePointAccuracy(float accuracy)
        {
            return !agent.pathPending && agent.remainingDistance < accuracy;
        }

        public virtual void SetAgentDestination(Vector3 dest)
        {
            isAgentStopped = false;
            // A failed SetDestination is only logged, with the building name and destination.
            if (!agent.SetDestination(dest))
                Debug.LogError($"Building={targetBuilding.name} {gameObject.name} 设置导航路径失败 :{dest}");
        }

        public void SetWaittingEmojiTime()
        {
            waittingEmojiTime = Time.time + Main.random.Next(minWaittingTime, maxWaittingTime);
        }

        public void CheckWaittingEmoji()
        {
            // Fires once per deadline, because the deadline is reset to float.MaxValue after the
            // reaction.
            if (waittingEmojiTime < Time.time)
            {
                AutoPlayHeadEmoji(EmojiType.Angry);
                waittingEmojiTime = float.MaxValue;
            }
        }

        public void AutoPlayHeadEmoji(EmojiType etype)
        {
            // Draws above 50 return immediately, so about half of calls show nothing.
            var percten = Main.random.Next(0, 100);

            if (percten > 50) return;

            var config = targetBuilding.config;

            // A happyText with fewer than two entries means no text range, so only the emoji
            // effect is used: Angry shows the angry emoji and every other type the happy one.
            if (config.happyText.Length <= 1)
            {
                switch (etype)
                {
                    case EmojiType.Angry:
                        EffectManager.PlayEmojiAngry(transform, emojiOffset);
                        break;
                    default:
                        EffectManager.PlayEmojiHappy(transform, emojiOffset);
                        break;
                }
                return;
            }

            // A second draw: above 50 shows the emoji effect, otherwise a text line is shown.
            percten = Main.random.Next(0, 100);

            if (percten > 50)
            {
                switch (etype)
                {
                    case EmojiType.Angry:
                        EffectManager.PlayEmojiAngry(transform, emojiOffset);
                        break;
                    default:
                        EffectManager.PlayEmojiHappy(transform, emojiOffset);
                        break;
                }

                return;
            }

            switch (etype)
            {
                case EmojiType.Angry:
                    // Unity's int Random.Range excludes its upper bound, hence the +1: sadText
                    // [10, 12] picks text id 10, 11 or 12. sadText must hold two entries whenever
                    // happyText does.
                    HUDTextManager.PlayText(UserDef.GetTextStringByID((uint)UnityEngine.Random.Range(config.sadText[0], config.sadText[1] + 1)), transform, emojiOffset);
                    break;
                default:
                    HUDTextManager.PlayText(UserDef.GetTextStringByID((uint)UnityEngine.Random.Range(config.happyText[0], config.happyText[1] + 1)), transform, emojiOffset);
                    break;
            }
        }
        #endregion
    }
}
