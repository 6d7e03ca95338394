/*
 * Pools people, bikes and cars: each kind has an active list and an idle queue. A spawn reuses an
 * idle object by moving it back to its spawn point and only loads a prefab when the queue is
 * empty, and freeing moves objects back to the idle queue. Once the map is ready, Update spawns
 * one fixed-prefab human every 0.3 seconds and tries to bind a vehicle based on the parking
 * building's free bike and car seats. The Ex variants always load a new object and bypass the
 * pools. Init clears all six collections and copies the spawn points from BuildingManager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Hotfix
{
    //存在问题：写死了数据
    //已被弃用
    public static class CharctorManagerOld
    {
        /// <summary>
        /// Humans currently out in the scene; FreeHuman moves them to idleHumans.
        /// </summary>
        private static List<Human>   playingHumans  = new List<Human>();
        private static Queue<Human>  idleHumans     = new Queue<Human>();

        /// <summary>
        /// The bike and car lists hold vehicles in use, and the matching queues hold freed ones for
        /// reuse.
        /// </summary>
        private static List<Vehicle> parkingBikes   = new List<Vehicle>();
        private static Queue<Vehicle>idleBikes      = new Queue<Vehicle>();

        private static List<Vehicle> parkingCars    = new List<Vehicle>();
        private static Queue<Vehicle>idleCars       = new Queue<Vehicle>();

        public static Transform mapBuildingRoot;//生成人物角色的根

        private static float spawnInterval;

        private static float nextSpawnTime;

        public static Vector3 HumanSpawnPoint;
        public static Vector3 BikeSpawnPoint;
        public static Vector3 CarSpawnPoint;
        public static void Init()
        {
            // Clearing only forgets the pooled objects; their scene objects are left as they are.
            playingHumans.Clear();
            idleHumans.Clear();
            parkingBikes.Clear();
            idleBikes.Clear();
            parkingCars.Clear();
            idleCars.Clear();

            mapBuildingRoot = BuildingManager.mapBuildingRoot;
            HumanSpawnPoint = BuildingManager.HumanSpawnPoint;  
            BikeSpawnPoint = BuildingManager.BikeSpawnPoint;
            CarSpawnPoint = BuildingManager.CarSpawnPoint;
        }

        //定时招揽人群
        public static void Update()
        {
            if (!MapManager.mapReady) return;

            //从XX城区出发
            if (Time.time > nextSpawnTime)
            {
                // A fixed 0.3 s period gives about three spawns per second whenever the map is
                // ready.
                spawnInterval = 0.3f;//间隔
                nextSpawnTime = Time.time + spawnInterval;


                // Draws freed people and vehicles from the idle pools before loading new ones.
                AutoBindVehicle(SpawnHuman("Boyblue")).StartJourney();
            }
        }

        static Human SpawnHuman(string prefab)
        {
            Human human;
            // A pooled human comes back with its old name and state, and only its position is
            // reset.
            if (idleHumans.Count > 0)
            {
                human = idleHumans.Dequeue();
                human.transform.position = new Vector3(HumanSpawnPoint.x, HumanSpawnPoint.y, HumanSpawnPoint.z);
                playingHumans.Add(human);
                return human;
            }

            Vector3 spawnPoint = new Vector3(HumanSpawnPoint.x, HumanSpawnPoint.y, HumanSpawnPoint.z);
            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefab, spawnPoint);
            // The suffix is the active count before adding: with 4 active humans, the new one is
            // named prefab_4.
            gameObject.name = string.Format("{0}_{1}", prefab, playingHumans.Count);
            gameObject.transform.SetParent(mapBuildingRoot);
            gameObject.transform.position = spawnPoint;
            human = new Human(gameObject);
            playingHumans.Add(human);
            return human;
        }

        //强制生成
        static Human SpawnHumanEx(string prefab)
        {
            // Skips the idle queue, so a new object is loaded even when freed humans are waiting.
            Vector3 spawnPoint = new Vector3(HumanSpawnPoint.x, HumanSpawnPoint.y, HumanSpawnPoint.z);
            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefab, spawnPoint);
            gameObject.name = string.Format("{0}_{1}", prefab, playingHumans.Count);
            gameObject.transform.SetParent(mapBuildingRoot);
            gameObject.transform.position = spawnPoint;
            Human human = new Human(gameObject);
            playingHumans.Add(human);
            return human;
        }

        static Vehicle GenVehicleBike()
        {
            string prefabName = "Bike";
            if (idleBikes.Count > 0)
            {
                Vehicle bike = idleBikes.Dequeue();
                // Reused bikes are repositioned at BikeSpawnPoint and go back on the active list.
                bike.transform.position = new Vector3(BikeSpawnPoint.x, BikeSpawnPoint.y, BikeSpawnPoint.z);
                parkingBikes.Add(bike);
                return bike;
            }

            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefabName,
                        new Vector3(BikeSpawnPoint.x, BikeSpawnPoint.y, BikeSpawnPoint.z));
            // The suffix is the active bike count before adding.
            gameObject.name = string.Format("{0}_{1}", prefabName, parkingBikes.Count);
            gameObject.transform.SetParent(mapBuildingRoot);
            Bike result = new Bike(gameObject);
            parkingBikes.Add(result);

            return result;
        }

        //强制生成
        static Vehicle GenVehicleBikeEx()
        {
            // Always loads a new Bike prefab and never draws from idleBikes.
            string prefabName = "Bike";
            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefabName,
                        new Vector3(BikeSpawnPoint.x, BikeSpawnPoint.y, BikeSpawnPoint.z));
            gameObject.name = string.Format("{0}_{1}", prefabName, parkingBikes.Count);
            gameObject.transform.SetParent(mapBuildingRoot);
            Bike result = new Bike(gameObject);
            parkingBikes.Add(result);

            return result;
        }

        static Vehicle GenVehicleCar()
        {
            string prefabName = "Car";
            if (idleCars.Count > 0)
            {
                Vehicle car = idleCars.Dequeue();
                // Same reuse path as for bikes, using CarSpawnPoint and the car pool.
                car.transform.position = new Vector3(CarSpawnPoint.x, CarSpawnPoint.y, CarSpawnPoint.z);
                parkingCars.Add(car);
                return car;
            }

            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefabName,
                        new Vector3(CarSpawnPoint.x, CarSpawnPoint.y, CarSpawnPoint.z));
            gameObject.name = string.Format("{0}_{1}", prefabName, parkingCars.Count);
            gameObject.transform.SetParent(mapBuildingRoot);
            Car result = new Car(gameObject);
            parkingCars.Add(result);
            return result;
        }

        //强制生成
        static Vehicle GenVehicleCarEx()
        {
            // Always loads a new Car prefab and never draws from idleCars.
            string prefabName = "Car";
            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefabName,
                        new Vector3(CarSpawnPoint.x, CarSpawnPoint.y, CarSpawnPoint.z));
            gameObject.name = string.Format("{0}_{1}", prefabName, parkingCars.Count);
            gameObject.transform.SetParent(mapBuildingRoot);
            Car result = new Car(gameObject);
            parkingCars.Add(result);
            return result;
        }

        static Charcter AutoBindVehicle(Human hm)
        {
            CharcterType vehicleType = CharcterType.Human;
            // With both seat kinds free, Range(0, 2) gives 0 or 1, cast to CharcterType. With only
            // one kind free that kind is used, and with none the human walks unbound.
            if (BuildingManager.parkingBuilding.bikeLeftSeatCount > 0 && BuildingManager.parkingBuilding.carLeftSeatCount > 0)
                vehicleType = (CharcterType)Random.Range(0, 2);
            else
            {
                if (BuildingManager.parkingBuilding.bikeLeftSeatCount > 0)
                    vehicleType = CharcterType.Bike;
                else if (BuildingManager.parkingBuilding.carLeftSeatCount > 0)
                    vehicleType = CharcterType.Car;
                else return hm;
            }
            
            // If the chosen type is neither Bike nor Car, veh stays null, null is bound, and the
            // human itself is returned as the traveller.
            Vehicle veh = null;
            if (vehicleType == CharcterType.Bike)
            {
                veh = GenVehicleBike();
            }
            else if (vehicleType == CharcterType.Car)
            {
                veh = GenVehicleCar();
            }

            hm.BindVehicle(veh);
            // The caller starts the journey on whatever is returned: the vehicle when one was
            // bound, otherwise the human.
            if (veh == null) return hm;
            else return veh;
        }

        public static void FreeHuman(Human hm)
        {
            playingHumans.Remove(hm);
            // The human enters the idle queue before its vehicle is unbound.
            idleHumans.Enqueue(hm);
            if (hm != null) hm.UnbindVehicle();
        }

        public static void FreeVehicle(Vehicle veh)
        {
            // Anything not marked Bike is handled as a car, and both branches also free the driver
            // into the human pool.
            if (veh.charcterType == CharcterType.Bike)
            {
                parkingBikes.Remove(veh);
                idleBikes.Enqueue(veh);
                FreeHuman(veh.driver);
            }
            else
            {
                parkingCars.Remove(veh);
                idleCars.Enqueue(veh);
                FreeHuman(veh.driver);
            }
        }
    }
}
