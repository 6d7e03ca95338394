using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    const string Money = "MainTopCanvas/money/Text";
    const string Setting = "SecondTopCanvas/SettingUI/";
    const string ConsoleBtn = "MainCanvas/UpPanel/ConsoleUIBtn";
    const string Console = "SecondTopCanvas/ConsoleUI/TopItem/";

    static AudioSource Music { get { return GameObject.Find("AudioManager").GetComponent<AudioSource>(); } }

    // Settings and the GM console: the sound switch stops the music and is still off after a
    // restart; four taps on GM do nothing, the fifth turns GM on ("C:True") and ConsoleUIBtn shows
    // at the next start; the console's Add gives 100 G (the default dropdowns: Money, G), and
    // Add (+) with an empty amount adds nothing, the console still working after it.
    [Fact]
    public void SoundAndGmSwitchesLastAcrossARestartAndTheConsoleAddsMoney()
    {
        var data = Game.StartWorld(Game.Save(50));
        try
        {
            Assert.True(Music.isPlaying);
            Assert.Null(GameObject.Find(ConsoleBtn));
            PlayerHost.Tap("MainCanvas/UpPanel/SettingUIBtn");
            Game.Run(0.5f);
            PlayerHost.Tap(Setting + "Item/Toggle");
            Assert.False(Music.isPlaying);
            for (int i = 0; i < 4; i++) PlayerHost.Tap(Setting + "GM");
            Game.Run(0.5f);
            Assert.Null(GameObject.Find("MostTopCanvas/MessageBoxUI"));
            PlayerHost.Tap(Setting + "GM");
            Game.Run(0.5f);
            Assert.Equal("C:True", Game.Text("MostTopCanvas/MessageBoxUI/Text"));
            Assert.Null(GameObject.Find(ConsoleBtn));
        }
        finally { Player.Quit(); }

        // The next start on the same data (StartWorld would write new PlayerPrefs).
        var exceptions = Game.Exceptions();
        PlayerHost.Install(Game.World, data);
        PlayerHost.Boot();
        try
        {
            Assert.True(Game.RunUntil(() => Game.Text(Money) == "50.0K"), "money after restart: " + Game.Text(Money));
            Assert.False(Music.isPlaying);
            Assert.False(GameObject.Find("SecondTopCanvas").transform.Find("SettingUI/Item/Toggle").GetComponent<Toggle>().isOn);
            PlayerHost.Tap(ConsoleBtn);
            Game.Run(0.5f);
            PlayerHost.Tap(Console + "Add");
            Assert.True(Game.RunUntil(() => Game.Text(Money) == "50.1K", 2), "money: " + Game.Text(Money));
            Assert.Empty(exceptions);

            PlayerHost.Tap(Console + "Add (+)");
            Assert.Empty(exceptions);
            PlayerHost.Tap(Console + "Add");
            Assert.True(Game.RunUntil(() => Game.Text(Money) == "50.2K", 2), "money: " + Game.Text(Money));
        }
        finally { Player.Quit(); }
    }
}
