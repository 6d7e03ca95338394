/*
 * A bike vehicle whose speed is read from the speed table row for its character type on each
 * access, with the bike animation applied on each new destination.
 */
using Hotfix.TABLES;
using UnityEngine;

namespace Hotfix
{
    public class Bike : Vehicle
    {
        public static float defMoveSpeed { get { return config_speed.Tabs[(int)CharcterType.Bike].speed; } }
        public Bike(GameObject gob) : base(gob)
        {
            charcterType = CharcterType.Bike;
            moveSpeed = defMoveSpeed;
            emojiOffset = new Vector3(0, 1.5f, 0);
        }

        public override void SetAgentDestination(Vector3 dest)
        {
            animatorSpeed = 1;
            base.SetAgentDestination(dest);
            // Set after the base call, so it is the last animation state assigned here.
            driver.AniState = CharcterAnimType.Bike;
        }
    }
}
