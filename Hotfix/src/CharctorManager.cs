/*
 * Spawns the pedestrians, and the bikes or cars bound to them, that travel to the parking
 * building, and keeps every live human in a shared set. Init must run first: it copies the root
 * transform and three spawn points from BuildingManager, empties the set and restarts the name
 * counter. Update then spawns one traveller per interval, either on foot or with a new vehicle
 * bound to them. The start-up batch builds one bound vehicle per parking seat. FreeHuman and
 * FreeVehicle drop humans from the set and destroy the scene objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Hotfix.TABLES;
//角色管理器
namespace Hotfix
{
    public static class CharctorManager
    {
        private static uint guid = 1;
        public static Transform mapBuildingRoot;//生成人物角色的根
        /// <summary>
        /// Post-increment: the first read after Init yields "1" and moves the counter to 2, so each
        /// spawned object gets a distinct numeric suffix until Init resets it.
        /// </summary>
        private static string GUID { get { return (guid++).ToString(); } } //全局自增标识
        public static HashSet<Human> humans = new HashSet<Human>();

        private static float spawnInterval;
        private static float nextSpawnTime;

        public static Vector3 HumanSpawnPoint;
        public static Vector3 BikeSpawnPoint;
        public static Vector3 CarSpawnPoint;

        private static string[] zixingches = { "zhixingchehong", "zhixingchehuang", "zhixingchelan", "zhixingchelv" };

        public static void Init()
        {
            mapBuildingRoot = BuildingManager.mapBuildingRoot;
            HumanSpawnPoint = BuildingManager.HumanSpawnPoint;
            BikeSpawnPoint = BuildingManager.BikeSpawnPoint;
            CarSpawnPoint = BuildingManager.CarSpawnPoint;
            humans.Clear();
            guid = 1;

            ParkingBuilding.Vehicles_Flyto_Seat();
        }

        //定时招揽人群
        public static void Update()
        {
            // Nothing spawns until the map and the parking building are ready and the guide allows
            // humans.
            if (!MapManager.mapReady || !BuildingManager.parkingBuilding.isReady) return;
            if (!GuideManager.IsCreateHuman) return;
            //从XX城区出发
            if (Time.time > nextSpawnTime)
            {
                // The interval shrinks as efficiency grows: an efficiency of 30 gives 60 / 30 = 2
                // seconds between spawns.
                spawnInterval = 60 / UserDataHelper.User.GetParkingBuildingEfficiencyAd();//更新生成间隔
                nextSpawnTime = Time.time + spawnInterval;

                if (BuildingManager.parkingBuilding.IsParkingHumanCountOverflowed())
                {
                    // When parking is over capacity, Range(0, 100) yields 0 to 99. Values 51 to 99
                    // (49 of 100) send a walker with no vehicle, and the rest still get one.
                    if (UnityEngine.Random.Range(0, 100) > 50) SpawnHuman().StartJourney();
                    else AutoBindVehicle(SpawnHuman()).StartJourney();
                }
                else AutoBindVehicle(SpawnHuman()).StartJourney();
            }
        }

        public static Charcter SpawnGuideHuman()
        {
            Human hm = SpawnHuman();
            Charcter charcter = AutoBindVehicle(hm);
            charcter.StartJourney();
            return charcter;
        }

        static Human SpawnHuman()
        {
            // A random row of the prefab table picks the model, and that row's hasEquipe entries
            // are copied onto the new human.
            int row = UnityEngine.Random.Range(0, config_prefab.Tabs.Length);
            config_prefab cfgPrefab = config_prefab.Tabs[row];

            string prefabName = cfgPrefab.prefab;

            Vector3 spawnPoint = CharctorManager.HumanSpawnPoint;
            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefabName, spawnPoint);
            gameObject.name = prefabName + "_" + GUID;
            // Parenting under the map root comes before the position assignment, so the final
            // world position is exactly the spawn point.
            gameObject.transform.SetParent(mapBuildingRoot);
            gameObject.transform.position = spawnPoint;

            Human result = new Human(gameObject) { configPrefab = cfgPrefab };
            for (int i = 0; i < cfgPrefab.hasEquipe.Length; i++)
            {
                result.hasEquipes.Add(cfgPrefab.hasEquipe[i]);
            }
            humans.Add(result);
            return result;
        }

        static Vehicle GenVehicleBike()
        {
            // Picks one of the four bike prefab names in the array uniformly.
            string prefabName = zixingches[UnityEngine.Random.Range(0, zixingches.Length)];
            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefabName,
                        new UnityEngine.Vector3(BikeSpawnPoint.x, BikeSpawnPoint.y, BikeSpawnPoint.z));
            gameObject.name = prefabName + "_" + GUID;
            gameObject.transform.SetParent(mapBuildingRoot);
            Bike result = new Bike(gameObject);

            return result;
        }

        static Vehicle GenVehicleCar()
        {
            // Range(1, 5) returns 1 to 4, giving names car01 to car04.
            string prefabName = string.Format("car0{0}", UnityEngine.Random.Range(1, 5));
            var gameObject = ResourcesMgr.LoadPrefabWithInstance_Humans(prefabName,
                        new UnityEngine.Vector3(CarSpawnPoint.x, CarSpawnPoint.y, CarSpawnPoint.z));
            gameObject.name = prefabName + "_" + GUID;
            gameObject.transform.SetParent(mapBuildingRoot);
            Car result = new Car(gameObject);
            return result;
        }

        //生成人后自动生成bike或者car，概率 2:1，并绑定
        static Charcter AutoBindVehicle(Human hm)
        {
            // During the first guide step only the first traveller gets a car. It is remembered in
            // firstVehicle so later spawns skip this branch, and it is shifted 18 units along
            // local x.
            if (GuideManager.IsGuide && !UserDataHelper.User.CheckFinishGuide(0) && firstVehicle == null)
            {
                hm.BindVehicle(GenVehicleCar());
                firstVehicle = hm.vehicle;

                firstVehicle.transform.localPosition = new Vector3(firstVehicle.transform.localPosition.x + 18, firstVehicle.transform.localPosition.y, firstVehicle.transform.localPosition.z);
            }
            else
            {
                // Range(0, 3) yields 0, 1 or 2: 0 and 1 choose a bike and 2 a car.
                if (UnityEngine.Random.Range(0, 3) < 2)
                    hm.BindVehicle(GenVehicleBike());
                else
                    hm.BindVehicle(GenVehicleCar());
            }
            return hm.vehicle;
        }

        public static void FreeHuman(Human hm)
        {
            humans.Remove(hm);
            UnityEngine.Object.Destroy(hm.gameObject);
        }

        public static void FreeVehicle(Vehicle veh)
        {
            // The set holds humans, so the driver is removed from it, while the vehicle's own
            // scene object is destroyed.
            humans.Remove(veh.driver);
            UnityEngine.Object.Destroy(veh.gameObject);
        }

        public static void UpdateHumansMoveSpeed()
        {
            foreach (var hm in humans)
            {
                // Resets every tracked human to the shared default speed, so a change to
                // Human.defMoveSpeed reaches those already walking.
                hm.moveSpeed = Human.defMoveSpeed;
            }
        }

        public static Vehicle firstVehicle;
        public static Vehicle[] GetStartGenVehicles()
        {
            int maxBikes, maxCars;
            UserDataHelper.User.GetParkingBuildingSeatCount(out maxBikes, out maxCars);

            // Caps the batch at 48 bikes and 24 cars. With 50 bike and 10 car seats the array
            // holds 58 entries, bikes at 0–47 and cars at 48–57.
            maxBikes = maxBikes > 48 ? 48 : maxBikes;
            maxCars = maxCars > 24 ? 24 : maxCars;

            Vehicle[] allVehicles = new Vehicle[maxBikes + maxCars];
            for (int i = 0; i < maxBikes; ++i)
            {
                // Each seat gets its own new human bound to its vehicle, and all of them are added
                // to the shared set.
                Human hm = SpawnHuman();
                allVehicles[i] = GenVehicleBike();
                hm.BindVehicle(allVehicles[i]);
            }
            for (int i = 0; i < maxCars; ++i)
            {
                Human hm = SpawnHuman();
                allVehicles[i + maxBikes] = GenVehicleCar();
                hm.BindVehicle(allVehicles[i + maxBikes]);
            }
            return allVehicles;
        }
    }
}
