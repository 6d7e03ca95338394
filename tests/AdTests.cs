using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The saves finish the guide, so UserData.InitGuidePlan has already spent the free first videos
// (UserDef.whiteUsedVideos): every ad here is played by the Pangle stand-in and its result comes
// back through Hotfix.AdSDKCalls.OnAdClose.
public class AdTests
{
    const string Money = "MainTopCanvas/money/Text";
    const string Diamond = "MainTopCanvas/diamond/Text";
    const string Income = "MainTopCanvas/income/Text";
    const string AdsBtns = "MainCanvas/RightMidPanel/AdsBtns/";
    const string SpeedUpCountDown = "MainCanvas/RightMidPanel/BuffIcons/SpeedUpCountDown/SpeedUpCountDownText";

    // The game's log: the ads closed (source, status).
    readonly List<string> closed = new List<string>();
    void Log(string message, string stack, LogType type)
    {
        if (message.StartsWith("!!! Hotfix.AdSDKCalls.OnAdClose()")) closed.Add(message.Substring(message.IndexOf("ad=")));
    }

    // HUD: the save's money and diamonds are shown; the speed-up pop-up's button comes at 30 s
    // (config_ad firstTime), not before; its ad doubles the efficiency, so the income shown goes
    // from 6 to 12 a minute (building 3: output 2 times min(parking 6, reception 6, 1 seat x 3
    // efficiency), the efficiency buff lifts the building's cap to 6), and the buff's 300 s
    // countdown appears and ticks with game time. The buff pays no money or diamonds.
    [Fact]
    public void HudFollowsTheSpeedUpBuff()
    {
        Application.logMessageReceived += Log;
        var errors = Game.Exceptions();
        Game.StartWorld(Game.Save(50, "K", "1:1 2:1 3:1", ",\"Diamond\":50"));
        try
        {
            Assert.Equal(("50.0K", "50", "6/分"), (Game.Text(Money), Game.Text(Diamond), Game.Text(Income)));
            Assert.Null(Game.Text(SpeedUpCountDown));

            Game.Run(29);
            Assert.Null(GameObject.Find(AdsBtns + "RectSpeedUpUIBtn/SpeedUpUIBtn"));
            Assert.True(Game.RunUntil(() => GameObject.Find(AdsBtns + "RectSpeedUpUIBtn/SpeedUpUIBtn") != null, 1.5f), "no speed-up button at 30 s");
            PlayerHost.Tap(AdsBtns + "RectSpeedUpUIBtn/SpeedUpUIBtn");
            Game.Run(0.5f);
            Assert.Equal("收益提升2倍，持续05:00", Game.Text("MostTopCanvas/SpeedUpUI/Des"));
            PlayerHost.Tap("MostTopCanvas/SpeedUpUI/AdsBtn");

            Assert.True(Game.RunUntil(() => Game.Text(SpeedUpCountDown) != null, 3), "no buff countdown");
            Assert.Equal(new[] { "ad=SpeedUpUI status=succ" }, closed);
            Assert.Equal("00:04:59", Game.Text(SpeedUpCountDown));
            Assert.Equal(("50.0K", "50", "12/分"), (Game.Text(Money), Game.Text(Diamond), Game.Text(Income)));
            Game.Run(2);
            Assert.Equal("00:04:57", Game.Text(SpeedUpCountDown));
            Assert.Null(GameObject.Find("MostTopCanvas/SpeedUpUI"));
            Assert.Empty(errors);
        }
        finally { Application.logMessageReceived -= Log; Player.Quit(); }
    }

    // Ad pop-ups pay their rewards: a build the player cannot pay (500 for the barbecue, 400 held)
    // is refused and opens GetMoney, whose ad (source "", never free) pays 60 minutes of income
    // (8 uses); three AddBuff ads each pay a minute of income, double it (config_ad row 4) and
    // unlock the box; the speed-up offer at 30 s declined gives no buff; the investor at 60 s pays
    // 300 minutes of the doubled income; the free car at 90 s gives a 300 s passenger buff of 2
    // with its countdown; the box gives 50 diamonds and then cools down, so a second box is refused.
    [Fact]
    public void AdPopUpsPayTheirRewards()
    {
        Application.logMessageReceived += Log;
        var errors = Game.Exceptions();
        Game.StartWorld(Game.Save(400, "G"));
        try
        {
            PlayerHost.Tap("MainCanvas/UpPanel/CreateBuildingUIBtn");
            Game.Run(1);
            PlayerHost.Tap("SecondTopCanvas/CreateBuildingUI/Scroll View/Viewport/Content/ItemTemp(Clone)3/Build");
            Game.Run(0.5f);
            Assert.Equal(3, (int)Game.User.buildingInfos.Count);
            Assert.Equal("剩余次数：8", Game.Text("MostTopCanvas/GetMoneyUI/CountDownText"));
            Assert.Equal("获得：360", Game.Text("MostTopCanvas/GetMoneyUI/InfoBg/Text"));
            PlayerHost.Tap("MostTopCanvas/GetMoneyUI/AdsBtn");
            Assert.True(Pays("+360"), "no GetMoney reward");
            Assert.Equal(1, (int)Game.User.GetMoneyCount);
            PlayerHost.Tap("SecondTopCanvas/CreateBuildingUI/CloseBtn");
            Game.Run(0.5f);

            PlayerHost.Tap("MainCanvas/DownPanel/AddBuffUIBtn");
            Game.Run(0.5f);
            foreach (var pay in new[] { "+6", "+12", "+12" })
            {
                PlayerHost.Tap("SecondBottomCanvas/AddBuffUI/AdsBtn");
                Assert.True(Pays(pay), "no AddBuff reward " + pay);
            }
            Assert.Equal("12/分", Game.Text(Income));
            Assert.NotNull(GameObject.Find("SecondBottomCanvas/AddBuffUI/bg/GetBtn"));
            PlayerHost.Tap("SecondBottomCanvas/AddBuffUI/CloseBtn");

            Assert.True(Game.RunUntil(() => GameObject.Find(AdsBtns + "RectSpeedUpUIBtn/SpeedUpUIBtn") != null, 30), "no speed-up button");
            PlayerHost.Tap(AdsBtns + "RectSpeedUpUIBtn/SpeedUpUIBtn");
            Game.Run(0.5f);
            PlayerHost.Tap("MostTopCanvas/SpeedUpUI/NotNeedBtn");
            Game.Run(2);
            Assert.Null(GameObject.Find(AdsBtns + "RectSpeedUpUIBtn"));
            Assert.Null(Game.Text(SpeedUpCountDown));
            Assert.Equal("12/分", Game.Text(Income));

            Assert.True(Game.RunUntil(() => GameObject.Find(AdsBtns + "RectTouzhirenUIBtn/TouzhirenUIBtn") != null, 30), "no investor button");
            PlayerHost.Tap(AdsBtns + "RectTouzhirenUIBtn/TouzhirenUIBtn");
            Game.Run(0.5f);
            Assert.Equal("获得：3.6K", Game.Text("MostTopCanvas/TouzhirenUI/InfoBg/Text"));
            PlayerHost.Tap("MostTopCanvas/TouzhirenUI/AdsBtn");
            Assert.True(Pays("+3.6K"), "no investor reward");

            Assert.True(Game.RunUntil(() => GameObject.Find(AdsBtns + "RectFreeCarUIBtn/FreeCarUIBtn") != null, 30), "no free car button");
            PlayerHost.Tap(AdsBtns + "RectFreeCarUIBtn/FreeCarUIBtn");
            Game.Run(0.5f);
            PlayerHost.Tap("MostTopCanvas/FreeCarUI/AdsBtn");
            Assert.True(Game.RunUntil(() => Game.Text("MainCanvas/RightMidPanel/BuffIcons/FreeCarCountDown/FreeCarCountDownText") != null, 3), "no passenger buff");
            Assert.Equal("00:04:59", Game.Text("MainCanvas/RightMidPanel/BuffIcons/FreeCarCountDown/FreeCarCountDownText"));
            var buff = ((IEnumerable<object>)Game.User.buffs).Single();
            Assert.Equal((3, 2.0), ((int)Game.Field(buff, "type"), (double)Game.Field(buff, "ad")));

            PlayerHost.Tap("MainCanvas/DownPanel/AddBuffUIBtn");
            Game.Run(0.5f);
            PlayerHost.Tap("SecondBottomCanvas/AddBuffUI/bg/GetBtn");
            Assert.True(Game.RunUntil(() => Game.Text(Diamond) == "50", 3), "diamonds: " + Game.Text(Diamond));
            Assert.Null(GameObject.Find("SecondBottomCanvas/AddBuffUI/bg/GetBtn"));
            Assert.StartsWith("宝箱冷却：00:59:", Game.Text("SecondBottomCanvas/AddBuffUI/bg/GetCountDownText"));

            Assert.Equal(new[] { "ad= status=succ", "ad=AddBuffUI status=succ", "ad=AddBuffUI status=succ", "ad=AddBuffUI status=succ",
                                 "ad=TouzhirenUI status=succ", "ad=FreeCarUI status=succ" }, closed);
            Assert.Empty(errors);
        }
        finally { Application.logMessageReceived -= Log; Player.Quit(); }
    }

    // The player closes a rewarded ad before its reward is verified (the SDK reports only the
    // close, and its video stops): the game is told "fail", so the AddBuff ad neither pays nor doubles the income.
    [Fact]
    public void AdClosedBeforeItsRewardPaysNothing()
    {
        Application.logMessageReceived += Log;
        var errors = Game.Exceptions();
        Game.StartWorld(Game.Save(400, "G"));
        try
        {
            PlayerHost.Tap("MainCanvas/DownPanel/AddBuffUIBtn");
            Game.Run(0.5f);
            PlayerHost.Tap("SecondBottomCanvas/AddBuffUI/AdsBtn");
            var ad = (ByteDance.Union.RewardVideoAd)Game.Field(SDKInstance.Instance, "rewardAd");
            ad.Dispose();
            ((ByteDance.Union.IRewardAdInteractionListener)Game.Field(ad, "listener")).OnAdClose();
            Game.Run(2);
            Assert.Equal(new[] { "ad=AddBuffUI status=fail" }, closed);
            Assert.Equal("6/分", Game.Text(Income));
            Assert.Empty(errors);
        }
        finally { Application.logMessageReceived -= Log; Player.Quit(); }
    }

    // A money pop-up ("+amount" beside the money, shown for 1 s) with this text comes (after the
    // last one with it is gone).
    static bool Pays(string text) { return Game.RunUntil(() => !Popped(text), 1.5f) && Game.RunUntil(() => Popped(text), 3); }
    static bool Popped(string text)
    {
        var money = GameObject.Find("MainTopCanvas/money").transform;
        return Enumerable.Range(0, money.childCount).Select(money.GetChild)
                         .Any(c => c.gameObject.activeInHierarchy && c.name != "Text" && c.GetComponent<Text>().text == text);
    }
}
