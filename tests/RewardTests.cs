using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardTests
{
    const string Diamonds = "MainTopCanvas/diamond/Text";
    const string TaskRows = "SecondBottomCanvas/TaskUI/Scroll View/Viewport/Content";

    readonly List<string> logs = new List<string>();
    void Log(string message, string stack, LogType type) { logs.Add(type + ": " + message); }

    static Transform[] Rows()
    {
        var content = GameObject.Find(TaskRows).transform;
        return Enumerable.Range(0, content.childCount).Select(content.GetChild).Where(r => r.gameObject.activeSelf).ToArray();
    }

    // Tasks: with the fishing spot at level 10, task 1 (its level 10, 10 diamonds) is done, noticed
    // once and shown first; the task bar opens the list, its claim gives 10 diamonds and the freed
    // row takes task 4, while the unfinished tasks offer no claim and the bar then leads to the
    // next one's building screen.
    [Fact]
    public void FinishedTaskIsClaimedOnceAndTheNextShows()
    {
        Game.StartWorld(Game.Save(50, "K", "1:1 2:1 3:10"));
        Application.logMessageReceived += Log;
        try
        {
            Assert.Equal("任务完成了", Game.Text("MostTopCanvas/MessageBoxUI/Text"));
            PlayerHost.Tap("MostTopCanvas/MessageBoxUI/CloseBtn");
            Game.Run(1);
            Assert.Equal("升级钓鱼场", Game.Text("MainCanvas/DownPanel/TaskClick/TaskTips"));
            Assert.NotNull(GameObject.Find("MainCanvas/UpPanel/TaskUIBtn/Notice"));

            PlayerHost.Tap("MainCanvas/DownPanel/TaskClick");
            Game.Run(1);
            Assert.Equal(new[] { "升级钓鱼场", "建造烧烤摊", "招募接待员" }, Rows().Select(r => r.Find("Title").GetComponent<Text>().text));
            Assert.Equal(new[] { true, false, false }, Rows().Select(r => r.Find("GetBtn").gameObject.activeSelf));
            PlayerHost.Tap(TaskRows + "/ItemTemp(Clone)/GetBtn");
            Assert.True(Game.RunUntil(() => Game.Text(Diamonds) == "10", 3), "diamonds: " + Game.Text(Diamonds));
            Assert.Equal(new[] { "建造烧烤摊", "招募接待员", "停车场效率" }, Rows().Select(r => r.Find("Title").GetComponent<Text>().text));
            Assert.DoesNotContain(Rows(), r => r.Find("GetBtn").gameObject.activeSelf);
            Assert.True((bool)Game.User.GetTask(1u).getStatus);

            PlayerHost.Tap("SecondBottomCanvas/TaskUI/CloseBtn");
            Game.Run(1);
            Assert.Equal("建造烧烤摊", Game.Text("MainCanvas/DownPanel/TaskClick/TaskTips"));
            Assert.Equal("0/1", Game.Text("MainCanvas/DownPanel/TaskClick/TaskSlider/Fill Area/TaskCountTips"));
            Assert.Null(GameObject.Find("MainCanvas/UpPanel/TaskUIBtn/Notice"));
            PlayerHost.Tap("MainCanvas/DownPanel/TaskClick");
            Game.Run(1);
            Assert.NotNull(GameObject.Find("SecondTopCanvas/CreateBuildingUI"));
            Assert.Null(GameObject.Find("SecondBottomCanvas/TaskUI"));
            Assert.Equal("10", Game.Text(Diamonds));
            Assert.Equal("50.0K", Game.Text("MainTopCanvas/money/Text"));
            Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
        }
        finally { Application.logMessageReceived -= Log; Player.Quit(); }
    }

    // Seven-day sign, diamond draw and turntable: day 1 gives its 20 diamonds once and day 2 is
    // not open yet; the draw gives row 0's 10 diamonds and cools down for an hour with its
    // buttons off; the wheel's last spin of the window gives the prize it lands on (money at the
    // output times the row's number, diamonds, or a card box), restarts the 4-hour window and a
    // second tap spins nothing.
    [Fact]
    public void SignDrawAndTurntableGiveTheirPrizeOnce()
    {
        Game.StartWorld(Game.Save(50, "K", "1:1 2:1 3:1", ",\"turntableCount\":1,\"turntableEndTime\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1800)));
        Application.logMessageReceived += Log;
        try
        {
            PlayerHost.Tap("MainCanvas/UpPanel/SevenSignUIBtn");
            Game.Run(1);
            PlayerHost.Tap("MostTopCanvas/SevenSignUI/Items/ItemTemp (0)");
            Assert.True(Game.RunUntil(() => Game.Text(Diamonds) == "20", 3), "diamonds: " + Game.Text(Diamonds));
            PlayerHost.Tap("MostTopCanvas/SevenSignUI/Items/ItemTemp (0)");
            PlayerHost.Tap("MostTopCanvas/SevenSignUI/Items/ItemTemp (1)");
            Game.Run(2);
            Assert.Equal("20", Game.Text(Diamonds));
            Assert.NotNull(GameObject.Find("MostTopCanvas/SevenSignUI/Items/ItemTemp (0)/GouBg"));
            Assert.Null(GameObject.Find("MostTopCanvas/CardboxUI"));
            PlayerHost.Tap("MostTopCanvas/SevenSignUI/CloseBtn");
            Game.Run(1);

            PlayerHost.Tap("MainCanvas/DownPanel/DiamondIndianaUIBtn");
            Game.Run(1);
            PlayerHost.Tap("SecondBottomCanvas/DiamondIndianaUI/GetBtn");
            Assert.True(Game.RunUntil(() => Game.Text(Diamonds) == "30", 3), "diamonds: " + Game.Text(Diamonds));
            Assert.Null(GameObject.Find("SecondBottomCanvas/DiamondIndianaUI/GetBtn"));
            Assert.StartsWith("冷却：00:59:5", Game.Text("SecondBottomCanvas/DiamondIndianaUI/CountDownText"));
            PlayerHost.Tap("SecondBottomCanvas/DiamondIndianaUI/AdsBtn");
            Game.Run(3);
            Assert.Equal("30", Game.Text(Diamonds));
            Assert.DoesNotContain(logs, l => l.Contains("OnAdClose"));
            PlayerHost.Tap("SecondBottomCanvas/DiamondIndianaUI/CloseBtn");
            Game.Run(1);

            const string Wheel = "SecondBottomCanvas/TurntableUI/";
            PlayerHost.Tap("MainCanvas/DownPanel/TurntableUIBtn");
            Game.Run(1);
            Assert.Equal("剩余1次", Game.Text(Wheel + "Des"));
            PlayerHost.Tap(Wheel + "AdsBtn");
            Assert.True(Game.RunUntil(() => Game.Text(Wheel + "Des") == "剩余0次", 1));
            int idx = Game.Field(Game.Static("Main", "UIs")["TurntableUI"], "rewardIdx");
            var prize = Game.Text(Wheel + "TurntableBody/RotateGo/Reward" + idx + "/Count");
            var sprite = GameObject.Find(Wheel + "TurntableBody/RotateGo/Reward" + idx + "/Type").GetComponent<Image>().sprite.name;
            Func<bool> given = sprite == "zhuanshi" ? () => Game.Text(Diamonds) == (30 + int.Parse(prize)).ToString()
                : sprite == "qian1" ? () => GameObject.Find("MainTopCanvas/money").GetComponentsInChildren<Text>().Any(t => t.text == "+" + prize)
                : () => GameObject.Find("MostTopCanvas/CardboxUI") != null;
            Assert.True(Game.RunUntil(given, 6), "prize " + idx + " " + sprite + " " + prize + " not given");
            var angle = GameObject.Find(Wheel + "TurntableBody/RotateGo").transform.localEulerAngles.z;
            // within the prize's 45° section; the random offset can land on its edge, give or take float rounding
            Assert.InRange(((angle - 45 * idx) % 360 + 540) % 360 - 180, -22.51f, 22.51f);
            Assert.StartsWith("重置：03:59:5", Game.Text(Wheel + "CountDownText"));
            PlayerHost.Tap(Wheel + "AdsBtn");
            Game.Run(4);
            Assert.Single(logs, l => l.StartsWith("Log: 获得奖励"));
            Assert.Equal(0, (int)Game.User.turntableCount);
            Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
        }
        finally { Application.logMessageReceived -= Log; Player.Quit(); }
    }
}
