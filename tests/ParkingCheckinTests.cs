using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ParkingCheckinTests
{
    const string Buildings = "MapBuildingRoot/Buildings/";
    const string Money = "MainTopCanvas/money/Text";
    const string Parking = "SecondTopCanvas/ParkingUI";
    const string Checkin = "SecondTopCanvas/CheckinUI";
    const string Desks = Checkin + "/Scroll View/Viewport/Content";
    const string Rows = "SecondTopCanvas/StatisticsUI/Scroll View/Viewport/Content";

    // ParkingUI: a seat level-up (100, table lvlupNeed 100|1500) adds 6 seats (lvlupOutput 6|6),
    // shows them free and builds the next bike and car slot in the world; an efficiency level-up
    // (50) raises 6 to 7 visitors a minute; the next of each (150, 60) is refused with 50 left.
    [Fact]
    public void ParkingSeatsAndEfficiencyLevelUp()
    {
        Game.StartWorld(Game.Save(200, "G"));
        var exceptions = Game.Exceptions();
        try
        {
            Open(Buildings + "1_Parking", Parking);
            Assert.Equal("6", Game.Text(Parking + "/NumPanel/LvValue/Text"));
            Assert.Null(GameObject.Find(Buildings + "1_Parking/BikeSeats/1/Seat"));

            PlayerHost.Tap(Parking + "/NumPanel/LvUp");
            Assert.Equal("12", Game.Text(Parking + "/NumPanel/LvValue/Text"));
            Assert.Equal("6", Game.Text(Parking + "/NumPanel/LeftSeat/Text"));
            Assert.Equal("Lv2", Game.Text(Parking + "/NumPanel/Logo/Level"));
            Assert.Equal("150", Game.Text(Parking + "/NumPanel/LvUp/Price"));
            Assert.NotNull(GameObject.Find(Buildings + "1_Parking/BikeSeats/1/Seat"));
            Assert.NotNull(GameObject.Find(Buildings + "1_Parking/CarSeats/1/Seat"));
            Assert.NotNull(GameObject.Find(Buildings + "1_Parking/BikeSeats/2/Add"));

            PlayerHost.Tap(Parking + "/EfficiencyPanel/LvUp");
            Assert.Equal("7.0/分", Game.Text(Parking + "/EfficiencyPanel/Customs/Text"));
            Assert.Equal("Lv2", Game.Text(Parking + "/EfficiencyPanel/Logo/Level"));
            Assert.Equal("50", Game.Text(Money));

            PlayerHost.Tap(Parking + "/NumPanel/LvUp");
            PlayerHost.Tap(Parking + "/EfficiencyPanel/LvUp");
            Assert.True(Game.RunUntil(() => GameObject.Find("MostTopCanvas/GetMoneyUI") != null, 2), "no GetMoneyUI");
            Assert.Equal("Lv2", Game.Text(Parking + "/NumPanel/Logo/Level"));
            Assert.Equal("Lv2", Game.Text(Parking + "/EfficiencyPanel/Logo/Level"));
            Assert.Equal("50", Game.Text(Money));
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }

    // CheckinUI: a new desk (500, positionNeed 500|5K) opens desk 2 with its NPC in the world and
    // doubles the total; a desk level-up (50, efficImpNeed 50|1200) raises it from 6 to 7; the
    // next level-up (60) and the third desk (5.0K) are refused with 50 left.
    [Fact]
    public void ReceptionDeskAddedAndLevelledUp()
    {
        Game.StartWorld(Game.Save(600, "G"));
        var exceptions = Game.Exceptions();
        try
        {
            Open(Buildings + "2_Checkin", Checkin);
            Assert.Equal("1/3", Game.Text(Checkin + "/TopItem/Renshu/Value"));
            Assert.Null(GameObject.Find(Buildings + "2_Checkin/Seats/1/NPC"));

            PlayerHost.Tap(Desks + "/ItemAdd/Add");
            Assert.Equal("2/3", Game.Text(Checkin + "/TopItem/Renshu/Value"));
            Assert.Equal("12.0/分", Game.Text(Checkin + "/TopItem/Frame/Value"));
            Assert.Equal("5.0K", Game.Text(Desks + "/ItemAdd/Add/Price"));
            Assert.True(Game.RunUntil(() => GameObject.Find(Buildings + "2_Checkin/Seats/1/NPC") != null, 3), "no NPC at the new desk");

            PlayerHost.Tap(Desks + "/ItemLvUpTemp(Clone)/LvUp");
            Assert.Equal("Lv2", Game.Text(Desks + "/ItemLvUpTemp(Clone)/Logo/Level"));
            Assert.Equal("7.0/分", Game.Text(Desks + "/ItemLvUpTemp(Clone)/Efficiency/Value"));
            Assert.Equal("60", Game.Text(Desks + "/ItemLvUpTemp(Clone)/LvUp/Price"));
            Assert.Equal("13.0/分", Game.Text(Checkin + "/TopItem/Frame/Value"));
            Assert.Equal("50", Game.Text(Money));

            PlayerHost.Tap(Desks + "/ItemLvUpTemp(Clone)/LvUp");
            PlayerHost.Tap(Desks + "/ItemAdd/Add");
            Assert.True(Game.RunUntil(() => GameObject.Find("MostTopCanvas/GetMoneyUI") != null, 2), "no GetMoneyUI");
            Assert.Equal("Lv2", Game.Text(Desks + "/ItemLvUpTemp(Clone)/Logo/Level"));
            Assert.Equal("2/3", Game.Text(Checkin + "/TopItem/Renshu/Value"));
            Assert.Null(GameObject.Find(Buildings + "2_Checkin/Seats/2/NPC"));
            Assert.Equal("50", Game.Text(Money));
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }

    // StatisticsUI: a row per resort building with its output a visitor, its real income
    // (output times the least of its seats times efficiency, the reception and the parking), its
    // efficiency and seats, and the most and least paying rows; the top shows the sum of outputs,
    // parking seats, parking and reception efficiency. A desk level-up while it is closed
    // (reception 6 to 7, the fishing row's bottleneck) shows in both when it opens again.
    [Fact]
    public void StatisticsFollowBuildingsParkingAndReception()
    {
        // Fishing (3) with 4 seats can take 12 a minute; parking efficiency 3 takes 8; reception 6.
        Game.StartWorld(Game.Save(200, "G", "1:1 2:1 3:1 4:1")
            .Replace("\"id\":1,\"level\":1,\"seatNum\":1,\"efficiency\":1", "\"id\":1,\"level\":1,\"seatNum\":1,\"efficiency\":3")
            .Replace("\"id\":3,\"level\":1,\"seatNum\":1", "\"id\":3,\"level\":1,\"seatNum\":4"));
        try
        {
            BackToMainScreen();
            Open("MainCanvas/UpPanel/StatisticsUIBtn", Rows);
            Assert.Equal(new[] { "12", "6/6", "8.0/分", "6.0/分" }, Top());
            Assert.Equal("钓鱼场 Lv1 2 12/分 12.0/分 4 min", Row(0));
            Assert.Equal("烧烤摊 Lv1 10 30/分 3.0/分 1 max", Row(1));

            PlayerHost.Tap("SecondTopCanvas/StatisticsUI/CloseBtn");
            Game.Run(1);
            Open(Buildings + "2_Checkin", Checkin);
            PlayerHost.Tap(Desks + "/ItemLvUpTemp(Clone)/LvUp");
            PlayerHost.Tap(Checkin + "/CloseBtn");
            BackToMainScreen();
            Open("MainCanvas/UpPanel/StatisticsUIBtn", Rows);
            Assert.Equal(new[] { "12", "6/6", "8.0/分", "7.0/分" }, Top());
            Assert.Equal("钓鱼场 Lv1 2 14/分 12.0/分 4 min", Row(0));
            Assert.Equal("烧烤摊 Lv1 10 30/分 3.0/分 1 max", Row(1));
        }
        finally { Player.Quit(); }
    }

    // A driver who drove in along its seat's enter path (tests/World: one enter and one back
    // point for the first bike and car slots) walks back along the seat's back path; the six
    // vehicles parked at the start took no enter path.
    [Fact]
    public void DriverWalksBackAlongTheBackPath()
    {
        Game.StartWorld(Game.Save(0, "G", "1:1 2:1 3:1", ",\"receptionists\":[{\"id\":0,\"level\":55}]").Replace("\"efficiency\":1}", "\"efficiency\":58}"));
        try
        {
            var humans = (IEnumerable<object>)Game.Static("CharctorManager", "humans");
            var parked = new HashSet<object>(humans);
            var backs = new[] { "Bike", "Car" }.Select(k => GameObject.Find(Buildings + "1_Parking/" + k + "Points/Back0/0").transform.position).ToArray();
            Assert.True(Game.RunUntil(() => humans.Any(hm => !parked.Contains(hm) && backs.Any(b => Vector3.Distance(Game.Field(Game.Field(hm, "agent"), "destination"), b) < 0.01f)), 120), "no driver took the back path");
        }
        finally { Player.Quit(); }
    }

    static void Open(string tap, string panel)
    {
        PlayerHost.Tap(tap);
        Assert.True(Game.RunUntil(() => GameObject.Find(panel) != null, 1), panel + " not opened");
    }

    // Closes a task notice if one comes up and waits for the main screen.
    static void BackToMainScreen()
    {
        if (Game.RunUntil(() => GameObject.Find("MostTopCanvas/MessageBoxUI") != null, 1)) PlayerHost.Tap("MostTopCanvas/MessageBoxUI/CloseBtn");
        Assert.True(Game.RunUntil(() => GameObject.Find("MainCanvas/UpPanel/StatisticsUIBtn") != null, 3), "no main screen");
    }

    static string[] Top()
    {
        var top = new string[4];
        for (int i = 0; i < 4; i++) top[i] = Game.Text($"SecondTopCanvas/StatisticsUI/TopItem/Frame ({i})/Icon/Value");
        return top;
    }

    // A statistics row as "title level output income efficiency seats badge".
    static string Row(int i)
    {
        var row = GameObject.Find(Rows).transform.GetChild(i + 1);
        string Text(string path) => row.Find(path).GetComponent<UnityEngine.UI.Text>().text;
        var badge = row.Find("WorthMax").gameObject.activeSelf ? " max" : row.Find("WorthMin").gameObject.activeSelf ? " min" : "";
        return $"{Text("Title")} {Text("Logo/Lv/Text")} {Text("Desc (0)/Text")} {Text("Desc (1)/Text")} {Text("Desc (2)/Text")} {Text("Desc (3)/Text")}" + badge;
    }
}
