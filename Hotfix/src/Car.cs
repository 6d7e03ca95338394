/*
 * A car vehicle with its speed read from the speed table and a tail gas particle system that must
 * exist as a child named Tailgas.
 */
using Hotfix.TABLES;
using UnityEngine;

namespace Hotfix
{
    public class Car : Vehicle
    {
        public static float defMoveSpeed { get { return config_speed.Tabs[(int)CharcterType.Car].speed; } }
        public Car(GameObject gob) : base(gob)
        {
            charcterType = CharcterType.Car;
            moveSpeed = defMoveSpeed;
            emojiOffset = new Vector3(0, 1.5f, 0);
            tailgas = transform.Find("Tailgas").GetComponent<ParticleSystem>();
        }
    }
}
