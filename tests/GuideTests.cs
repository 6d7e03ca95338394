using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GuideTests
{
    const string Guide = "MostTopCanvas/GuideUI";
    const string Dialog = Guide + "/Human/bg/DialogText";
    const string Offline = "MostTopCanvas/OffLineRewardUI";

    static int Step() { return Game.Static("GuideUI", "currGuideId"); }
    static bool Shown() { return GameObject.Find(Guide) != null; }
    /// <summary>Runs until guide step id is up and its whole line typed; the game time it came up.</summary>
    static float WaitStep(int id, string text, float seconds)
    {
        Assert.True(Game.RunUntil(() => Shown() && Step() == id, seconds), $"step {id} not shown: {Step()}");
        var at = Time.time;
        Assert.True(Game.RunUntil(() => Game.Text(Dialog) == text, 2), $"step {id}: {Game.Text(Dialog)}");
        return at;
    }

    // Offline reward: an hour away gives 60 minutes, ceil(60/6) = 10 times the output (6 G for
    // buildings 1-3 at level 1), doubled by the ad; a tap on GetBtn after that pays no
    // second time. The panel is open at map load, and the guide still goes on: step 101 comes 10 s
    // (its segDelay) after the map, once the panel is closed. The panel is not a half-screen one,
    // so MainCanvas stays shown under it: with the guide done, a reward taken with GetBtn is
    // followed by the speed-up ad at 30 s, which doubles the income and starts its countdown.
    [Fact]
    public void OfflineRewardThenTheGuideGoesOn()
    {
        var exceptions = Game.Exceptions();
        Game.StartWorld(Game.Save(50, "G", extra: ",\"guideSegs\":[true,false,false,false,false,false,false,false,false,false]"), TimeSpan.FromHours(1));
        try
        {
            var mapReady = Time.time;
            Assert.Equal("离线60分钟", Game.Text(Offline + "/Tips2"));
            Assert.Equal("最多离线120分钟，卡牌加成0分钟", Game.Text(Offline + "/Tips1"));
            Assert.Equal("获得：60", Game.Text(Offline + "/RewardBg/Reward"));
            Assert.False(Shown());
            Assert.NotNull(GameObject.Find("MainCanvas"));

            PlayerHost.Tap(Offline + "/AdsBtn");
            Assert.True(Game.RunUntil(() => Game.Static("OffLineRewardUI", "isGeted"), 3), "no ad reward");
            PlayerHost.Tap(Offline + "/GetBtn");
            Game.Run(1.5f);
            Assert.Equal(50 + 2 * 60, (double)Game.User.Money);
            Assert.Null(GameObject.Find(Offline));

            Assert.Equal(10, WaitStep(101, "看广告可以获得加速和游客", 10) - mapReady, 0.1);
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }

        Game.StartWorld(Game.Save(50, "G"), TimeSpan.FromHours(1));
        try
        {
            const string CountDown = "MainCanvas/RightMidPanel/BuffIcons/SpeedUpCountDown/SpeedUpCountDownText";
            Assert.NotNull(GameObject.Find("MainCanvas"));
            PlayerHost.Tap(Offline + "/GetBtn");
            Game.Run(1);
            Assert.Null(Game.Text(CountDown));
            const string SpeedUpBtn = "MainCanvas/RightMidPanel/AdsBtns/RectSpeedUpUIBtn/SpeedUpUIBtn";
            Assert.True(Game.RunUntil(() => GameObject.Find(SpeedUpBtn) != null, 30), "no speed-up button");
            PlayerHost.Tap(SpeedUpBtn);
            Game.Run(0.5f);
            PlayerHost.Tap("MostTopCanvas/SpeedUpUI/AdsBtn");
            Assert.True(Game.RunUntil(() => Game.Text(CountDown) == "00:04:59", 3), "no buff countdown: " + Game.Text(CountDown));
            Assert.Equal("12/分", Game.Text("MainTopCanvas/income/Text"));
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }

    // A table whose guide buttons are under a root that is not there: the table still loads, and
    // step 3 shows its line with no copied button or arrow; a tap on the panel ends segment 0.
    [Fact]
    public void StepWhoseButtonIsNotThereStillShows()
    {
        var exceptions = Game.Exceptions();
        var assets = Game.Copy(Game.World);
        var table = Path.Combine(assets, "Tables", "config_guide.txt");
        File.WriteAllText(table, File.ReadAllText(table).Replace("MainCanvas/UpPanel/", "NoCanvas/"));
        Game.StartWorld(null, assets: assets);
        try
        {
            WaitStep(1, "欢迎来到度假村！", 2);
            PlayerHost.Tap(Guide + "/FullPanelClick");
            WaitStep(3, "点这里建造新的设施", 6);
            Assert.Equal(0, GameObject.Find(Guide + "/BtnContent").transform.childCount);
            Assert.Null(GameObject.Find(Guide + "/Arrow"));
            PlayerHost.Tap(Guide + "/FullPanelClick");
            Game.Run(0.5f);
            Assert.False(Shown());
            Assert.True(Game.User.guideSegs[0]);
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }

    // A new player's guide: step 1, step 2 moves on by itself after 3 s, step 3's copied build
    // button opens CreateBuildingUI and ends segment 0, step 101 comes 10 s later; opening
    // AddBuffUI shows 151 (once: a second opening does not replay it); the first money change
    // (a shop ad) with the 500 G for building 4 shows 201, whose copied button opens
    // CreateBuildingUI; the next one (building 4) with the 20 K for map 2 left shows 301, whose
    // copied button opens MapUI.
    [Fact]
    public void NewPlayersGuideInOrder()
    {
        var exceptions = Game.Exceptions();
        Game.StartWorld(null);
        try
        {
            WaitStep(1, "欢迎来到度假村！", 2);
            PlayerHost.Tap(Guide + "/FullPanelClick");
            var step2 = Time.time;
            WaitStep(2, "第一位游客来了，看看他去哪里玩吧", 2);
            Assert.Equal(3, WaitStep(3, "点这里建造新的设施", 4) - step2, 0.1);

            PlayerHost.Tap(Guide + "/BtnContent/CreateBuildingUIBtn(Clone)");
            var segEnd = Time.time;
            Game.Run(0.5f);
            Assert.False(Shown());
            Assert.NotNull(GameObject.Find("SecondTopCanvas/CreateBuildingUI"));
            Assert.True(Game.User.guideSegs[0]);
            Assert.Equal(10, WaitStep(101, "看广告可以获得加速和游客", 11) - segEnd, 0.1);
            PlayerHost.Tap(Guide + "/FullPanelClick");
            Game.Run(0.5f);
            Assert.False(Shown());

            PlayerHost.Tap("MainCanvas/DownPanel/AddBuffUIBtn");
            WaitStep(151, "看满三次广告可以领取宝箱", 2);
            PlayerHost.Tap(Guide + "/FullPanelClick");
            Game.Run(0.5f);
            PlayerHost.Tap("MainCanvas/DownPanel/AddBuffUIBtn");
            Game.Run(1);
            Assert.False(Shown());
            PlayerHost.Tap("SecondBottomCanvas/AddBuffUI/CloseBtn");
            Game.Run(0.5f);

            PlayerHost.Tap("MainCanvas/DownPanel/ShopUIBtn");
            Game.Run(1);
            PlayerHost.Tap("SecondBottomCanvas/ShopUI/Scroll View/Viewport/Content/CoinContent/CoinItemTemp(Clone)/GetBtn");
            WaitStep(201, "可以建造新设施了", 5);
            PlayerHost.Tap(Guide + "/BtnContent/CreateBuildingUIBtn(Clone)");
            Game.Run(1);
            Assert.False(Shown());
            PlayerHost.Tap("SecondTopCanvas/CreateBuildingUI/Scroll View/Viewport/Content/ItemTemp(Clone)3/Build");
            WaitStep(301, "可以开启新地图了", 2);
            PlayerHost.Tap(Guide + "/BtnContent/MapUIBtn(Clone)");
            Game.Run(1);
            Assert.False(Shown());
            Assert.NotNull(GameObject.Find("SecondTopCanvas/MapUI"));
            foreach (var seg in new[] { 0, 1, 2, 6, 7 }) Assert.True(Game.User.guideSegs[seg], "segment " + seg);
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }
}
