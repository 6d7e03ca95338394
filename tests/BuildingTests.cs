using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingTests
{
    const string Money = "MainTopCanvas/money/Text";
    const string Buildings = "MapBuildingRoot/Buildings/";
    const string UI = "SecondTopCanvas/BuildingUI/";
    const string GetMoneyUI = "MostTopCanvas/GetMoneyUI";

    static bool Active(string path) { return GameObject.Find(path) != null; }
    /// <summary>The running game's money in its current unit.</summary>
    static double Cash { get { return (double)Game.User.Money; } }

    static void OpenPond()
    {
        PlayerHost.Tap(Buildings + "3_Resort");
        Assert.True(Game.RunUntil(() => Active("SecondTopCanvas/BuildingUI"), 2), "BuildingUI not opened");
    }

    // Without the map2 bundle the upgrade's load gives up after its transition, so the map can
    // be loaded again.
    [Fact]
    public void MapUpgradeWithoutItsBundleGivesUp()
    {
        var assets = Game.Copy(Game.World);
        Directory.Delete(Path.Combine(assets, "map2"), true);
        Game.StartWorld(Game.Save(50), assets: assets);
        try
        {
            Game.Run(1);
            PlayerHost.Tap("MainCanvas/UpPanel/MapUIBtn");
            Game.Run(1);
            PlayerHost.Tap("SecondTopCanvas/MapUI/Scroll View/Viewport/Content/ItemTemp(Clone)1/Build");
            Game.Run(3);
            Assert.Equal(0, (int)Game.Static("MapManager", "currMapId"));
        }
        finally { Player.Quit(); }
    }

    // Map: MapUI's upgrade pays 20K for map 2 and loads Map2 from the map2 bundle in place of
    // Map1, with its buildings; map 3 (1M) with 30K left is refused and offers more money.
    [Fact]
    public void MapUpgrade()
    {
        Game.StartWorld(Game.Save(50));
        var errors = Game.Exceptions();
        try
        {
            Game.Run(1);
            PlayerHost.Tap("MainCanvas/UpPanel/MapUIBtn");
            Game.Run(1);
            Assert.Equal("20K", Game.Text("SecondTopCanvas/MapUI/Scroll View/Viewport/Content/ItemTemp(Clone)1/Build/Price"));
            PlayerHost.Tap("SecondTopCanvas/MapUI/Scroll View/Viewport/Content/ItemTemp(Clone)1/Build");
            Assert.Equal(2, (int)Game.User.MapLv);
            Assert.Equal("30.0K", Game.Text(Money));
            Assert.True(Game.RunUntil(() => (bool)Game.Static("MapManager", "mapReady"), 10), "Map2 not ready");
            var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name == "MapBuildingRoot").ToArray();
            Assert.Single(roots);
            Assert.Equal("Map2", roots[0].gameObject.scene.name);
            Assert.Same(roots[0], Game.Static("BuildingManager", "mapBuildingRoot"));
            Game.Run(1);
            Assert.True(Active(Buildings + "3_Resort/Buildinged"));
            Assert.False(Active(Buildings + "4_Resort/Buildinged"));

            PlayerHost.Tap("MainCanvas/UpPanel/MapUIBtn");
            Game.Run(1);
            Assert.Equal("当前地图", Game.Text("SecondTopCanvas/MapUI/Scroll View/Viewport/Content/ItemTemp(Clone)1/BuildText"));
            PlayerHost.Tap("SecondTopCanvas/MapUI/Scroll View/Viewport/Content/ItemTemp(Clone)2/Build");
            Game.Run(1);
            Assert.Equal(2, (int)Game.User.MapLv);
            Assert.Equal("30.0K", Game.Text(Money));
            Assert.True(Active(GetMoneyUI), "no offer of money");
            Assert.Empty(errors);
        }
        finally { Player.Quit(); }
    }

    // Create a building: the barbecue stall (500 G) is paid for and rises on the map; the tea
    // house (5K) with 4.7K left is refused.
    [Fact]
    public void CreateBuilding()
    {
        Game.StartWorld(Game.Save(5.2));
        const string Rows = "SecondTopCanvas/CreateBuildingUI/Scroll View/Viewport/Content/ItemTemp(Clone)";
        try
        {
            Game.Run(1);
            Assert.False(Active(Buildings + "4_Resort/Buildinged"));
            PlayerHost.Tap("MainCanvas/UpPanel/CreateBuildingUIBtn");
            Game.Run(1);
            Assert.Equal("500G", Game.Text(Rows + "3/Build/Price"));
            PlayerHost.Tap(Rows + "3/Build");
            Assert.Equal("4.7K", Game.Text(Money));
            Assert.True(Game.RunUntil(() => Active(Buildings + "4_Resort/Buildinged"), 10), "the stall did not rise");
            Assert.False(Active(Buildings + "4_Resort/ToBuilding"));
            Assert.Equal(4, (int)Game.User.buildingInfos.Count);

            PlayerHost.Tap("MostTopCanvas/MessageBoxUI/CloseBtn"); // "task done": build the stall
            Game.Run(1);
            PlayerHost.Tap("MainCanvas/UpPanel/CreateBuildingUIBtn");
            Game.Run(1);
            Assert.True(Active(Rows + "3/Builded"));
            Assert.Equal("5K", Game.Text(Rows + "4/Build/Price"));
            PlayerHost.Tap(Rows + "4/Build");
            Game.Run(1);
            Assert.Equal("4.7K", Game.Text(Money));
            Assert.Equal(4, (int)Game.User.buildingInfos.Count);
            Assert.True(Active(GetMoneyUI), "no offer of money");
            Assert.False(Active(Buildings + "5_Resort/Buildinged"));
        }
        finally { Player.Quit(); }
    }

    // BuildingUI from a tap on the fishing pond: level (10 G), seat (50 G) and efficiency (10 G)
    // up, paging that wraps at both ends, and a level-up (11.2 G) with about 5 G left refused.
    [Fact]
    public void BuildingUIUpgradesAndPages()
    {
        Game.StartWorld(Game.Save(75, "G", "1:1 2:1 3:1 4:1"));
        try
        {
            Game.Run(1);
            OpenPond();
            Assert.Equal("钓鱼场", Game.Text(UI + "MainTitle"));

            var before = Cash;
            PlayerHost.Tap(UI + "LvUpItem/LvUp");
            Assert.Equal(before - 10, Cash, 6);
            Assert.Equal("Lv2", Game.Text(UI + "TopItem/LvValue/LvCurr"));
            Assert.Equal(1f / 24, GameObject.Find(UI + "TopItem/LvValue").GetComponent<Slider>().value, 4);
            Assert.Equal("11", Game.Text(UI + "LvUpItem/LvUp/Price"));

            PlayerHost.Tap(UI + "AddItem/LvUp");
            Assert.Equal(before - 60, Cash, 6);
            Assert.Equal("2/5", Game.Text(UI + "AddItem/Image/Desc"));
            Assert.True(Active(UI + "AddItem/Seat (1)"));
            Assert.Equal("500", Game.Text(UI + "AddItem/LvUp/Price"));

            PlayerHost.Tap(UI + "EfficiencyItem/LvUp");
            Assert.Equal(before - 70, Cash, 6);
            Assert.Equal("Lv2", Game.Text(UI + "EfficiencyItem/Image/LvBG/Level"));
            Assert.Equal("4.0/分", Game.Text(UI + "EfficiencyItem/Image/Desc"));

            PlayerHost.Tap(UI + "NextBtn");
            Assert.Equal("烧烤摊", Game.Text(UI + "MainTitle"));
            Assert.Equal("100", Game.Text(UI + "LvUpItem/LvUp/Price"));
            PlayerHost.Tap(UI + "NextBtn");
            Assert.Equal("钓鱼场", Game.Text(UI + "MainTitle"));
            PlayerHost.Tap(UI + "PreBtn");
            Assert.Equal("烧烤摊", Game.Text(UI + "MainTitle"));
            PlayerHost.Tap(UI + "PreBtn");
            Assert.Equal("钓鱼场", Game.Text(UI + "MainTitle"));
            Assert.Equal("Lv2", Game.Text(UI + "TopItem/LvValue/LvCurr"));

            before = Cash;
            PlayerHost.Tap(UI + "LvUpItem/LvUp");
            Game.Run(0.5f);
            Assert.Equal("Lv2", Game.Text(UI + "TopItem/LvValue/LvCurr"));
            Assert.Equal(2, (int)Game.User.GetBuildingInfo(3u).level);
            Assert.True(Active(GetMoneyUI), "no offer of money");
        }
        finally { Player.Quit(); }
    }

    // Long click on BuildingUI's level-up: a short press (under the 0.5 s first interval) levels
    // once and nothing follows the release; held, it repeats while the money lasts (the ~60 G
    // left pay 11.2 + 12.5 + 14.0 + 15.7 G) and the next one (17.6 G) is refused.
    [Fact]
    public void LongClickRepeatsLevelUps()
    {
        Game.StartWorld(Game.Save(70, "G"));
        const string LvUp = UI + "LvUpItem/LvUp";
        try
        {
            Game.Run(1);
            OpenPond();
            var before = Cash;
            // Held in Game.Run's game frames, not the real clock, so a loaded machine makes no hold shorter.
            PlayerHost.Tap(LvUp, 0.3f, Game.Run);
            Game.Run(1);
            Assert.Equal("Lv2", Game.Text(UI + "TopItem/LvValue/LvCurr"));
            Assert.Equal(before - 10, Cash, 6);

            PlayerHost.Tap(LvUp, 2, Game.Run);
            Assert.Equal("Lv6", Game.Text(UI + "TopItem/LvValue/LvCurr"));
            Assert.Equal(before - 10 - 53.528, Cash, 3);
            Assert.Equal("18", Game.Text(LvUp + "/Price"));
            Assert.True(Active(GetMoneyUI), "no offer of money");
        }
        finally { Player.Quit(); }
    }

    // iOS rating: on the iPhone, the fishing pond reaching level 10 through BuildingUI asks for a
    // store review once; level 11 does not ask again.
    [Fact]
    public void IOSRatingAtPondLevelTen()
    {
        var reviews = 0;
        Application.LogCallback log = (c, s, t) => { if (c == "Device.RequestStoreReview") reviews++; };
        Application.logMessageReceived += log;
        Application.platform = RuntimePlatform.IPhonePlayer;
        try
        {
            Game.StartWorld(Game.Save(1, "K", "1:1 2:1 3:9"));
            Game.Run(1);
            OpenPond();
            Assert.Equal(0, reviews);
            PlayerHost.Tap(UI + "LvUpItem/LvUp");
            Assert.Equal("Lv10", Game.Text(UI + "TopItem/LvValue/LvCurr"));
            Assert.Equal(1, reviews);
            PlayerHost.Tap(UI + "LvUpItem/LvUp");
            Game.Run(1);
            Assert.Equal("Lv11", Game.Text(UI + "TopItem/LvValue/LvCurr"));
            Assert.Equal(1, reviews);
        }
        finally
        {
            Application.platform = RuntimePlatform.Android;
            Application.logMessageReceived -= log;
            Player.Quit();
        }
    }

    // Seats bought in one held press, faster than the camera shows each: the pond's four more
    // (50 G, 500 G, 5K, 50K) all open, each once.
    [Fact]
    public void HeldSeatPurchasesOpenEverySeatOnce()
    {
        Game.StartWorld(Game.Save(60));
        try
        {
            Game.Run(1);
            OpenPond();
            PlayerHost.Tap(UI + "AddItem/LvUp", 1.5f, Game.Run);
            Game.Run(3);
            Assert.Equal(5u, (uint)Game.User.GetBuildingInfo(3u).seatNum);
            var pond = ((IEnumerable)Game.Static("BuildingManager", "commonBuildings")).Cast<Component>().First(b => b.name == "3_Resort");
            var seats = ((IEnumerable)Game.Field(pond, "enabledSeats")).Cast<object>().ToList();
            Assert.Equal(5, seats.Count);
            Assert.Equal(5, seats.Distinct().Count());
        }
        finally { Player.Quit(); }
    }

    // BuildingUI's milestones (levels 1, 25, 50, 100): the pond at level 30 shows two unlocked,
    // the stall paged to after it (level 1) one. Each opening of the panel leaves one slide tween.
    [Fact]
    public void InfoLocksFollowTheBuildingAndReopeningKeepsOneSlide()
    {
        Game.StartWorld(Game.Save(1, "K", "1:1 2:1 3:30 4:1"));
        const string Info = UI + "TopItem/LvValue/infoImg/infoBtn";
        bool[] Locks() { return GameObject.Find(UI + "Info/bg/ScrollInfo/Viewport/Content").transform.Cast<Transform>().Select(r => r.Find("Lock").gameObject.activeSelf).ToArray(); }
        try
        {
            Game.Run(1);
            OpenPond();
            PlayerHost.Tap(Info);
            Assert.Equal(new[] { false, false, true, true }, Locks());
            PlayerHost.Tap(UI + "Info/HideInfoBtn");
            PlayerHost.Tap(UI + "NextBtn");
            PlayerHost.Tap(Info);
            Assert.Equal(new[] { false, true, true, true }, Locks());

            for (int i = 0; i < 2; i++)
            {
                PlayerHost.Tap(UI + "HalfScreenCloseBtn");
                Game.Run(1);
                OpenPond();
            }
            var byTarget = typeof(DG.Tweening.DOTween).GetMethod("ByTarget", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Single((System.Array)byTarget.Invoke(null, new object[] { GameObject.Find("SecondTopCanvas/BuildingUI").transform }));
        }
        finally { Player.Quit(); }
    }

    // A player with only the parking lot and the reception builds the fishing pond (free): the
    // statistics panel then lists it.
    [Fact]
    public void StatisticsListABuildingBuiltLater()
    {
        Game.StartWorld(Game.Save(1, "K", "1:1 2:1"));
        try
        {
            Game.Run(1);
            PlayerHost.Tap("MainCanvas/UpPanel/CreateBuildingUIBtn");
            Game.Run(1);
            PlayerHost.Tap("SecondTopCanvas/CreateBuildingUI/Scroll View/Viewport/Content/ItemTemp(Clone)2/Build");
            Assert.True(Game.RunUntil(() => Active(Buildings + "3_Resort/Buildinged"), 10), "the pond did not rise");
            PlayerHost.Tap("MainCanvas/UpPanel/StatisticsUIBtn");
            Game.Run(1);
            Assert.Equal("钓鱼场", Game.Text("SecondTopCanvas/StatisticsUI/Scroll View/Viewport/Content/ItemTemp(Clone)/Title"));
        }
        finally { Player.Quit(); }
    }
}
