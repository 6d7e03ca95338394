using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    const string Money = "MainTopCanvas/money/Text";

    [Fact]
    public void NewPlayerReachesTheMainScreen()
    {
        Game.Start(Game.NewDataFolder());
        try
        {
            Assert.True(Game.RunUntil(() => Game.Text(Money) == "20.0K"), "money shown: " + Game.Text(Money));
            Assert.NotNull(GameObject.Find("MainCanvas/DownPanel/ShopUIBtn"));
            Assert.Equal("0", Game.Text("MainTopCanvas/diamond/Text"));
            // No map bundle is shipped: the map load gives up, so the map can be loaded again.
            Assert.Equal(0, (int)Game.Static("MapManager", "currMapId"));
        }
        finally { Player.Quit(); }
    }

    // The development boot: SDKInstance beside RefAssemblyEnterpoint; an ad's result reaches the game through it.
    [Fact]
    public void ReflectionLoaderStartsTheSameGameAndPaysAds()
    {
        Game.Start(Game.NewDataFolder(), reflection: true);
        try
        {
            Assert.True(Game.RunUntil(() => Game.Text(Money) == "20.0K"), "money shown: " + Game.Text(Money));
            PlayerHost.Tap("MainCanvas/DownPanel/ShopUIBtn");
            Game.Run(1);
            PlayerHost.Tap("SecondBottomCanvas/ShopUI/Scroll View/Viewport/Content/CoinContent/CoinItemTemp(Clone)/GetBtn");
            Assert.True(Game.RunUntil(() => Game.Text(Money) != "20.0K", 5), "no ad reward");
        }
        finally { Player.Quit(); }
    }

    // A returning player (first guide step done, so the game saves) earns an ad reward,
    // quits, and finds it again at the next start.
    [Fact]
    public void QuitAndRestartKeepThePlayersData()
    {
        var data = Game.NewDataFolder();
        File.WriteAllText(Path.Combine(data, "UserData.data"),
            "{\"Guid\":\"returning\",\"Money\":50.0,\"CurrUnit\":1,\"guideSegs\":[true,false,false,false,false,false,false,false,false,false]}");
        Game.Start(data);
        string earned;
        try
        {
            Assert.True(Game.RunUntil(() => Game.Text(Money) == "50.0K"), "money shown: " + Game.Text(Money));
            PlayerHost.Tap("MainCanvas/DownPanel/ShopUIBtn");
            Game.Run(1);
            PlayerHost.Tap("SecondBottomCanvas/ShopUI/Scroll View/Viewport/Content/CoinContent/CoinItemTemp(Clone)/GetBtn");
            Assert.True(Game.RunUntil(() => Game.Text(Money) != "50.0K", 5), "no ad reward");
            earned = Game.Text(Money);
        }
        finally { Player.Quit(); }

        Game.Start(data);
        try
        {
            Assert.True(Game.RunUntil(() => Game.Text(Money) == earned), "money after restart: " + Game.Text(Money));
        }
        finally { Player.Quit(); }
    }
}
