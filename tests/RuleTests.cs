using System;
using System.Linq;
using Hotfix;
using UnityEngine;
using Xunit;

public class RuleTests
{
    // GoldNumTool.NumUnit: below 1000 the rounded number, then a thousand-step unit with two
    // decimals, capped at ZZ (1000^30) so larger numbers grow the mantissa.
    [Fact]
    public void NumUnitNamesThousandStepsAndStopsAtZZ()
    {
        Assert.Equal("999", GoldNumTool.NumUnit(999.4));
        Assert.Equal("1.50K", GoldNumTool.NumUnit(1500));
        Assert.Equal("1.23M", GoldNumTool.NumUnit(1234567));
        Assert.Equal("1.00ZZ", GoldNumTool.NumUnit(1e90));
        Assert.Equal("1000.00ZZ", GoldNumTool.NumUnit(1e93));
        Assert.Equal("100000.00ZZ", GoldNumTool.NumUnit(1e95));
    }

    // TimerManager: a key set twice before the next fixed step keeps one timer, the later.
    [Fact]
    public void TimerSetTwiceBeforeAStepRunsOnce()
    {
        var exceptions = Game.Exceptions();
        var manager = TimerManager.Initialize();
        var fired = "";
        try
        {
            Player.Frame(1f / 30);
            manager.Timer("t", 0.1f, null, k => fired += "a");
            manager.Timer("t", 0.1f, null, k => fired += "b");
            Game.Run(0.5f);
            Assert.Equal("b", fired);
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }

    [Serializable]
    public class Record : UJson
    {
        public int level;
        [SerializeField] string owner;
        public string Owner { get { return owner; } set { owner = value; } }
        public static Record FromJson(string json) { return _FromJson<Record>(json); }
    }

    // UJson through the engine's JsonUtility: ToJson writes the public and the [SerializeField]
    // fields, not the properties (its own ToJson among them); _FromJson reads them back.
    [Fact]
    public void UJsonRoundTripsFieldsOnly()
    {
        var json = new Record { level = 3, Owner = "ski" }.ToJson;
        Assert.Equal("{\"level\":3,\"owner\":\"ski\"}", json);
        var back = Record.FromJson(json);
        Assert.Equal(3, back.level);
        Assert.Equal("ski", back.Owner);
    }

    // Money across units (the referenced UserData: these rules touch no running game):
    // 1.5 M minus 600 K is 900 K, 2500 K more makes 3.4 M; a cost above the balance, in the same
    // or a higher unit, fails the check and the reduce is refused with the balance unchanged.
    [Fact]
    public void MoneyChangesAndChecksAcrossUnits()
    {
        var user = new UserData { Money = 1.5, CurrUnit = MoneyUnitType.M };
        Assert.True(user.ReduceMoney(600, MoneyUnitType.K));
        Assert.Equal("900.0K", user.MoneyString());
        Assert.True(user.RealAddMoney(2500, MoneyUnitType.K));
        Assert.Equal("3.4M", user.MoneyString());

        Assert.True(user.CheckMoney(3, MoneyUnitType.M));
        Assert.False(user.CheckMoney(3.5, MoneyUnitType.M));
        Assert.False(user.CheckMoney(1, MoneyUnitType.B));
        Assert.False(user.ReduceMoney(3.5, MoneyUnitType.M));
        Assert.Equal("3.4M", user.MoneyString());
    }

    // Buff time in the running game: a first Efficiency grant runs for its seconds and lights the
    // buildings' ad effect; a second grant of the same type extends it (no card: by its seconds)
    // and keeps the first grant's ad value and effect; once past its end (buff time is server
    // time) GetBuffTime is 0 and the next frame removes the buff and its effect.
    [Fact]
    public void BuffIsGrantedExtendedAndExpires()
    {
        Game.StartWorld(Game.Save(50));
        try
        {
            dynamic efficiency = Enum.ToObject(Game.Hot("BuffType"), 1);
            var user = Game.User;
            user.AddBuff(efficiency, 100, 2f);
            Assert.InRange((double)user.GetBuffTime(efficiency), 90, 100);
            Assert.Equal(2, BuffEffects());
            user.AddBuff(efficiency, 100, 5f);
            Assert.InRange((double)user.GetBuffTime(efficiency), 190, 200);
            Assert.Equal(2.0, (double)user.GetBuffAd(efficiency));
            Assert.Equal(2, BuffEffects());

            user.buffs[0].etime -= 200;
            Assert.Equal(0.0, (double)user.GetBuffTime(efficiency));
            Game.Run(0.1f);
            Assert.Equal(0, (int)user.buffs.Count);
            Assert.Equal(0, BuffEffects());
        }
        finally { Player.Quit(); }
    }
    static int BuffEffects() { return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("e_L6_BuffAd")); }
}
