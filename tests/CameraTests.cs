using UnityEngine;
using Xunit;

public class CameraTests
{
    const string Buildings = "MapBuildingRoot/Buildings/";

    // A drag moves the camera by the dragged ground distance (times the zoom's drag scale, 1.5
    // at size 10) and never past the map's range; a pinch zooms within 5..15; a tap still opens
    // a building. ShopUI is not a half-screen panel: MainCanvas stays and the camera stays put;
    // BuildingUI is one: it hides MainCanvas and frames its building at size 10, and closing it
    // brings MainCanvas back.
    [Fact]
    public void DragPinchAndTap()
    {
        Game.StartWorld(Game.Save(50));
        try
        {
            var cam = GameObject.Find("Main Camera").transform;
            var start = cam.position;
            PlayerHost.Drag(Buildings + "2_Checkin", Buildings + "1_Parking");
            Game.Run(1);
            Assert.Equal(0, (cam.position - start).x, 2);
            Assert.Equal(12 * 1.5f, (cam.position - start).z, 1);

            for (int i = 0; i < 4; i++)
            {
                PlayerHost.Drag(Buildings + "1_Parking", Buildings + "11_Resort");
                Game.Run(1);
            }
            var lookAt = (Vector3)Game.Hot("CameraController").GetMethod("GetCurrLookAtPosition").Invoke(null, null);
            Assert.InRange(lookAt.x, -40, 40);
            Assert.InRange(lookAt.z, -40, 40);

            var camera = cam.GetComponent<Camera>();
            PlayerHost.Pinch(1.5f);
            Game.Run(1);
            Assert.Equal(10 - 100 * 0.02f, camera.orthographicSize, 3);
            PlayerHost.Pinch(10);
            Game.Run(1);
            Assert.Equal(5, camera.orthographicSize);

            PlayerHost.Drag(Buildings + "11_Resort", Buildings + "1_Parking");
            Game.Run(1);
            var before = cam.position;
            PlayerHost.Tap("MainCanvas/DownPanel/ShopUIBtn");
            Assert.True(Game.RunUntil(() => GameObject.Find("SecondBottomCanvas/ShopUI") != null, 2), "ShopUI not opened");
            Game.Run(1);
            Assert.Equal((before, 5f), (cam.position, camera.orthographicSize));
            Assert.NotNull(GameObject.Find("MainCanvas"));
            PlayerHost.Tap("SecondBottomCanvas/ShopUI/CloseBtn");
            Game.Run(0.5f);

            PlayerHost.Tap(Buildings + "3_Resort");
            Assert.True(Game.RunUntil(() => GameObject.Find("SecondTopCanvas/BuildingUI") != null, 2), "BuildingUI not opened");
            Game.Run(1);
            Assert.Null(GameObject.Find("MainCanvas"));
            lookAt = (Vector3)Game.Hot("CameraController").GetMethod("GetCurrLookAtPosition").Invoke(null, null);
            Assert.Equal(0, Vector3.Distance(GameObject.Find(Buildings + "3_Resort").transform.position, lookAt), 2);
            Assert.Equal(10, camera.orthographicSize);
            PlayerHost.Tap("SecondTopCanvas/BuildingUI/HalfScreenCloseBtn");
            Game.Run(0.5f);
            Assert.NotNull(GameObject.Find("MainCanvas"));
        }
        finally { Player.Quit(); }
    }
}
