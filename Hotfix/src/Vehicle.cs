/*
 * Drives a vehicle character that exposes drop-off and seat anchor positions read from its child
 * transforms. Starting a journey sends it to the parking building.
 */
using UnityEngine;

namespace Hotfix
{
    public class Vehicle : Hotfix.Charcter
    {
        private Transform tfDropoffPoint;
        public Vector3 dropoffPoint
        {
            get
            {
                return tfDropoffPoint.position;
            }
        }
        private Transform tfSeatPoint;
        public Vector3 seatPoint
        {
            get
            {
                return tfSeatPoint.position;
            }
        }

        protected ParticleSystem tailgas;
        public Human driver;

        public Vehicle(GameObject gob) : base(gob)
        {
            tfDropoffPoint = transform.Find("DropoffPoint");
            tfSeatPoint = transform.Find("SeatPoint");
        }

        public override void StartJourney()
        {
            base.StartJourney();
            GotoBuilding(BuildingManager.parkingBuilding);
        }

        /// <summary>
        /// Does nothing while tailgas is unset; switching it on rewinds the particles to time 0
        /// before playing.
        /// </summary>
        public void PlayTailgas(bool play)
        {
            if (tailgas)
            {
                tailgas.gameObject.SetActive(play);
                if (play)
                {
                    tailgas.time = 0;
                    tailgas.Play();
                }
            }
        }

        public enum BackState
        {
            In = 0,
            Out,
        }
    }
}
