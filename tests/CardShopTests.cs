using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CardShopTests
{
    const string Box = "MostTopCanvas/CardboxUI";
    const string Sign = "MostTopCanvas/SevenSignUI/Items/ItemTemp ";
    const string Shop = "SecondBottomCanvas/ShopUI/Scroll View/Viewport/Content/";
    const string Diamond = "MainTopCanvas/diamond/Text";

    /// <summary>The save's cards: every card at its top level (4, card 38's 1) but the open ones, at level 0.</summary>
    static string Cards(params int[] open)
    {
        return ",\"cardInfos\":[" + string.Join(",", Enumerable.Range(1, 38).Select(id =>
            $"{{\"id\":{id},\"level\":{(open.Contains(id) ? 0 : id == 38 ? 1 : 4)},\"count\":0}}")) + "]";
    }
    static Transform Child(string path, params int[] index)
    {
        var t = GameObject.Find(path).transform;
        foreach (var i in index) t = t.GetChild(i);
        return t;
    }
    static string Text(Transform t, string path) { return t.Find(path).GetComponent<Text>().text; }
    // Card boxes: the seven-day sign's day 6 deals five cards of 2 each (only card 2 can be
    // drawn: 2/2 levels up, 2/4, 4/4 levels up, 2/8, 4/8) and the player gets them; day 7 is a
    // box of one card (38, needs 1) that an OK tap during its animation finishes and a second OK
    // closes. Day 7 before day 6 is refused.
    [Fact]
    public void CardBoxGivesItsCardsAndAShortBoxClosesOnOk()
    {
        Game.StartWorld(Game.Save(50, "K", "1:1 2:1 3:1",
            ",\"signNum\":7,\"GetSignAwardStatus\":[true,true,true,true,true,false,false]" + Cards(2, 38)));
        try
        {
            Game.Run(1);
            var exceptions = Game.Exceptions();
            PlayerHost.Tap("MainCanvas/UpPanel/SevenSignUIBtn");
            Game.Run(1);
            PlayerHost.Tap(Sign + "(6)");
            Game.Run(0.5f);
            Assert.Null(GameObject.Find(Box));

            PlayerHost.Tap(Sign + "(5)");
            Assert.True(Game.RunUntil(() => GameObject.Find(Box) != null, 1), "no card box for day 6");
            PlayerHost.Tap(Box);
            Game.Run(0.2f);
            Assert.Equal(2u, (uint)Game.User.cardInfos[1].level);
            Assert.Equal(4, (int)Game.User.cardInfos[1].count);
            PlayerHost.Tap(Box + "/bg/OK");
            Game.Run(0.1f);
            var cards = Child(Box + "/bg/cards");
            Assert.Equal(5, cards.Cast<Transform>().Count(c => c.gameObject.activeSelf));
            Assert.Equal("4/8", Text(cards.GetChild(4), "Slider/Progress"));
            PlayerHost.Tap(Box + "/bg/OK");
            Assert.True(Game.RunUntil(() => GameObject.Find(Box) == null, 1), "the five-card box did not close");

            PlayerHost.Tap(Sign + "(6)");
            Assert.True(Game.RunUntil(() => GameObject.Find(Box) != null, 1), "no card box for day 7");
            PlayerHost.Tap(Box);
            Game.Run(0.2f);
            var card = Child(Box + "/bg/cards", 0);
            Assert.Equal("0/1", Text(card, "Slider/Progress"));
            Assert.Equal(1u, (uint)Game.User.cardInfos[37].level);
            PlayerHost.Tap(Box + "/bg/OK");
            Game.Run(0.1f);
            Assert.Equal("1/1", Text(card, "Slider/Progress"));
            PlayerHost.Tap(Box + "/bg/OK");
            Assert.True(Game.RunUntil(() => GameObject.Find(Box) == null, 1), "the one-card box did not close");
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }

    // The card panel shows each card's level and buff: card 1 (parking seats, a plain number) at
    // level 1 with 3 of 4 gives +6 -> +12, card 4 at its top level +40% (Max); the group of
    // buildings the player has not got (the fourth's) is hidden. Its get-cards button goes to the
    // shop, whose close comes back to the panel.
    [Fact]
    public void CardPanelShowsLevelsAndBuffs()
    {
        Game.StartWorld(Game.Save(50, "K", "1:1 2:1 3:1",
            ",\"cardInfos\":[{\"id\":1,\"level\":1,\"count\":3},{\"id\":2,\"level\":0,\"count\":0},{\"id\":3,\"level\":4,\"count\":0},{\"id\":4,\"level\":4,\"count\":0}]"));
        try
        {
            Game.Run(1);
            PlayerHost.Tap("MainCanvas/DownPanel/CardUIBtn");
            Game.Run(1);
            const string Groups = "SecondBottomCanvas/CardUI/Scroll View/Viewport/Content";
            var parking = Child(Groups, 1, 0);
            Assert.Equal("LV1", parking.Find("Level").GetComponent<Image>().sprite.name);
            Assert.Equal("+6", Text(parking, "Buffs/Buff0"));
            Assert.Equal("+12", Text(parking, "Buffs/Buff1"));
            Assert.Equal("3/4", Text(parking, "Slider/Progress"));
            var income = Child(Groups, 3, 0);
            Assert.Equal("LV4", income.Find("Level").GetComponent<Image>().sprite.name);
            Assert.Equal("+40% (Max)", Text(income, "Buffs/Buff1"));
            Assert.Equal(new[] { "Buff1", "BuffName" }, income.Find("Buffs").Cast<Transform>().Select(c => c.name).OrderBy(n => n));
            Assert.Equal("Max", Text(income, "Slider/Progress"));
            Assert.False(Child(Groups, 4).gameObject.activeSelf);

            PlayerHost.Tap("SecondBottomCanvas/CardUI/GetCardBtn");
            Assert.True(Game.RunUntil(() => GameObject.Find("SecondBottomCanvas/ShopUI") != null, 2), "no shop");
            PlayerHost.Tap("SecondBottomCanvas/ShopUI/CloseBtn");
            Assert.True(Game.RunUntil(() => GameObject.Find("SecondBottomCanvas/CardUI") != null && GameObject.Find("SecondBottomCanvas/ShopUI") == null, 2), "not back at the cards");
        }
        finally { Player.Quit(); }
    }

    // The shop: the diamond item pays 20 after three ads (1/3, 2/3) and then cools down 600 s,
    // refusing taps; the card box costs 50 diamonds and deals five cards of 1 (only card 6 can
    // be drawn: 1/2, 2/2 levels up, 1/4, 2/4, 3/4); with 30 left the box is refused. The save is
    // from before the box table's last entry.
    [Fact]
    public void ShopPaysDiamondsForAdsAndSellsCardBoxes()
    {
        Game.StartWorld(Game.Save(50, "K", "1:1 2:1 3:1", ",\"Diamond\":60,\"shopData\":[0,0,0],\"shopCountDownData\":[0,0,0]" + Cards(6)));
        try
        {
            Game.Run(1);
            var exceptions = Game.Exceptions();
            PlayerHost.Tap("MainCanvas/DownPanel/ShopUIBtn");
            Game.Run(1);
            var ads = Shop + "DiamondContent/DiamondItemTemp(Clone)/";
            foreach (var shown in new[] { "领取\n1/3", "领取\n2/3" })
            {
                PlayerHost.Tap(ads + "GetBtn");
                Assert.True(Game.RunUntil(() => Game.Text(ads + "GetBtn/Text") == shown, 2), "after an ad: " + Game.Text(ads + "GetBtn/Text"));
                Game.Run(0.5f);
            }
            PlayerHost.Tap(ads + "GetBtn");
            Assert.True(Game.RunUntil(() => Game.Text(Diamond) == "80", 3), "diamonds: " + Game.Text(Diamond));
            Assert.StartsWith("00:09:5", Game.Text(ads + "CountDownTime"));
            PlayerHost.Tap(ads + "GetBtn");
            Game.Run(1);
            Assert.Equal("领取\n0/3", Game.Text(ads + "GetBtn/Text"));
            Assert.Equal("80", Game.Text(Diamond));

            PlayerHost.Tap(Shop + "CardContent/CardItemTemp(Clone)/GetBtn");
            Assert.True(Game.RunUntil(() => GameObject.Find(Box) != null, 1), "no card box");
            Assert.Equal("30", Game.Text(Diamond));
            PlayerHost.Tap(Box);
            PlayerHost.Tap(Box + "/bg/OK");
            Game.Run(0.1f);
            Assert.Equal("3/4", Text(Child(Box + "/bg/cards", 4), "Slider/Progress"));
            Assert.Equal(1u, (uint)Game.User.cardInfos[5].level);
            Assert.Equal(3, (int)Game.User.cardInfos[5].count);
            PlayerHost.Tap(Box + "/bg/OK");
            Assert.True(Game.RunUntil(() => GameObject.Find(Box) == null, 1), "the box did not close");

            PlayerHost.Tap(Shop + "CardContent/CardItemTemp(Clone)/GetBtn");
            Game.Run(0.5f);
            Assert.Null(GameObject.Find(Box));
            Assert.Equal("30", Game.Text(Diamond));
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }
}
