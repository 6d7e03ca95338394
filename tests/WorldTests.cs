using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>Main.random drawing its lowest value: every mood shows words, and a queue's patience is 15 s.</summary>
    class Lowest : System.Random { public override int Next(int min, int max) { return min; } }

    static double MoneyG() { return (double)Game.User.Money * Math.Pow(1000, (int)Game.User.CurrUnit); }
    static bool Under(Transform t, Transform root) { for (; t != null; t = t.parent) if (t == root) return true; return false; }

    // Parked visitors check in and are served at every resort building kind (3..10, each with its
    // own service), and each service pays the building's level-1 output; ski and motor riders get
    // off the ski car and the motor, with no exception; what a visitor says fits its mood: happy
    // words over one leaving a seat or the reception desk, sad ones over one turned away at the
    // full reception or tired of a queue. Efficiency 58 makes a service 60/(3+57) = 1 s.
    [Fact]
    public void VisitorsAreServedEverywhereAndPay()
    {
        var save = Game.Save(0, "G", "1:2 2:1 3:1 4:1 5:1 6:1 7:1 8:1 9:1 10:1", ",\"receptionists\":[{\"id\":0,\"level\":55}]")
            .Replace("\"seatNum\":1,\"efficiency\":1}", "\"seatNum\":5,\"efficiency\":58}");
        Game.StartWorld(save);
        var exceptions = Game.Exceptions();
        try
        {
            Game.Hot("Main").GetField("random").SetValue(null, new Lowest());
            var pays = new Dictionary<uint, double> { [3] = 2, [4] = 10, [5] = 60, [6] = 400, [7] = 3e3, [8] = 20e3, [9] = 150e3, [10] = 1e6 };
            string[] happy = { "真好玩", "太棒了", "还想再来" }, sad = { "人太多了", "等太久了", "不玩了" };
            var buildings = ((IEnumerable)Game.Static("BuildingManager", "commonBuildings")).Cast<Component>().ToList();
            var checkin = Game.Static("BuildingManager", "checkinBuilding");
            var served = new HashSet<(object, uint)>();
            var paid = new List<(float time, double g)>();
            var riders = new List<(float time, Transform hm, Transform building)>();
            var bubbles = new HashSet<GameObject>();
            HashSet<Transform> beingServed = new HashSet<Transform>(), waiting = new HashSet<Transform>();
            var wrongWords = new List<string>();
            int happyWords = 0, sadWords = 0;
            void Add(HashSet<Transform> set, IEnumerable humans) { foreach (var hm in humans) set.Add(Game.Field(hm, "transform")); }
            bool Watch()
            {
                foreach (var hm in (IEnumerable)Game.Static("CharctorManager", "humans"))
                {
                    Transform t = Game.Field(hm, "transform");
                    foreach (var bubble in Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.name.StartsWith("HUDTEXT_") && bubbles.Add(c.gameObject)))
                    {
                        var words = bubble.Find("Text").GetComponent<TextMesh>().text;
                        if (beingServed.Contains(t) && !happy.Contains(words) || waiting.Contains(t) && !sad.Contains(words)) wrongWords.Add(words);
                        if (beingServed.Contains(t)) happyWords++;
                        if (waiting.Contains(t)) sadWords++;
                    }
                }
                beingServed.Clear();
                waiting.Clear();
                foreach (var seat in (IEnumerable)Game.Field(checkin, "enabledSeats")) Add(beingServed, Game.Field(seat, "queuedHumans"));
                Add(waiting, Game.Field(checkin, "comingHumans"));
                foreach (var b in buildings)
                {
                    uint id = Game.Field(b, "BuildID");
                    int doneState = b.GetType().Name switch { "PickBuilding" => 5, "ArcheryBuilding" => 6, "SkiingBuilding" or "MotorBuilding" => 7, _ => 4 };
                    Add(waiting, Game.Field(b, "queuedHumans"));
                    foreach (var seat in (IEnumerable)Game.Field(b, "enabledSeats"))
                    {
                        var hm = Game.Field(seat, "owner");
                        if (hm == null) continue;
                        beingServed.Add(Game.Field(hm, "transform"));
                        if (Game.Field(hm, "queueState") != doneState || !served.Add((hm, id))) continue;
                        paid.Add((Time.time, pays[id]));
                        if (id >= 9) riders.Add((Time.time, Game.Field(hm, "transform"), b.transform));
                    }
                }
                return served.Select(s => s.Item2).Distinct().Count() == 8 && happyWords > 0 && sadWords > 0;
            }
            Assert.True(Game.RunUntil(Watch, 60), $"served at {string.Join(",", served.Select(s => s.Item2).Distinct())}, words {happyWords} happy {sadWords} sad");

            // Each service is paid 0.5 s after it ends (the money's flight to the counter).
            Game.RunUntil(() => Watch() && false, 1);
            double Paid(float until) => paid.Where(p => p.time <= until).Sum(p => p.g);
            Assert.InRange(Math.Round(MoneyG(), 3), Paid(Time.time - 1), Paid(Time.time));
            Assert.Empty(riders.Where(r => r.time < Time.time - 0.5f && Under(r.hm, r.building)).Select(r => r.hm.name));
            Assert.Empty(wrongWords);
            Assert.Empty(exceptions);
        }
        finally { Player.Quit(); }
    }

    // World taps: a piece of litter pays a thirtieth of the income per minute (once, though
    // tapped twice), the vending automat shows 10 s after the start and pays a quarter of it, Mam
    // comes when the 60 s countdown ends, and each of the 10 red envelopes she drops when tapped
    // pays 1..3 diamonds or 30..60 s of income. Income: the pond's output 2 times min(parking 6,
    // reception 60, the pond's 60) = 12 a minute; no new visitors, the six parked ones have each
    // paid the pond's 2 first.
    [Fact]
    public void LitterAutomatAndMamPay()
    {
        Game.StartWorld(Game.Save(100, "G", "1:1 2:1 3:1", ",\"receptionists\":[{\"id\":0,\"level\":55}]").Replace("3,\"level\":1,\"seatNum\":1,\"efficiency\":1", "3,\"level\":1,\"seatNum\":1,\"efficiency\":58"));
        try
        {
            const string Countdown = "MainCanvas/UpPanel/MamUIBtn/Time/Text", Litter = "MapBuildingRoot/Buildings/301_Clearance/Clearances", Automat = "MapBuildingRoot/Buildings/101_Automat/InteractiveObj";
            var start = Time.time;
            Assert.Equal("01:00", Game.Text(Countdown));
            Assert.Equal(12.0, (double)Game.Static("MainCanvas", "allOutput_m"));
            Game.Hot("GuideManager").GetField("IsCreateHuman").SetValue(null, false);
            Assert.Null(GameObject.Find(Automat));
            Assert.True(Game.RunUntil(() => GameObject.Find(Automat) != null, 11));
            Assert.InRange(Time.time - start, 9, 10.1);
            Assert.True(Game.RunUntil(() => MoneyG() == 100 + 6 * 2, 50), "the visitors did not pay");

            var money = MoneyG();
            var litter = GameObject.Find(Litter).transform;
            int pieces = litter.childCount;
            PlayerHost.Tap(Litter + "/" + litter.GetChild(0).name);
            Game.Run(0.1f); // a second tap while it shrinks pays nothing more
            PlayerHost.Tap(Litter + "/" + litter.GetChild(0).name);
            Game.Run(1.5f);
            Assert.Equal(pieces - 1, litter.childCount);
            Assert.Equal(money + 12 * (double)0.033333f, MoneyG(), 9);

            money = MoneyG();
            PlayerHost.Tap(Automat);
            Game.Run(2.5f);
            Assert.False(GameObject.Find(Automat));
            Assert.Equal(money + 3, MoneyG(), 9);

            Assert.True(Game.RunUntil(() => GameObject.Find("Mam(Clone)") != null, 60));
            Assert.InRange(Time.time - start, 59, 60.1);
            PlayerHost.Tap("Mam(Clone)");
            var redMoney = Enumerable.Range(30, 31).Select(r => Math.Round(12 * (double)(r / 60f), 6)).ToList();
            int paid = 0;
            for (int tap = 0; paid < 10 && tap < 15; tap++)
            {
                Assert.True(Game.RunUntil(() => GameObject.Find("Red(Clone)") != null, 2), "red envelope " + paid);
                Game.Run(0.3f);
                var red = GameObject.Find("Red(Clone)");
                money = MoneyG();
                int diamonds = Game.User.Diamond;
                PlayerHost.Tap("Red(Clone)");
                Game.Run(0.6f);
                // A piece of litter behind it ranks above an envelope and takes the tap: it pays, and the envelope is tapped again.
                if (red) { Game.Run(0.5f); continue; }
                paid++;
                if (Game.User.Diamond == diamonds) Assert.Contains(Math.Round(MoneyG() - money, 6), redMoney);
                else { Assert.InRange(Game.User.Diamond - diamonds, 1, 3); Assert.Equal(money, MoneyG()); }
            }
            Assert.Equal(10, paid);
            Assert.True(Game.RunUntil(() => GameObject.Find("Mam(Clone)") == null, 5), "Mam stays");
            Assert.Null(GameObject.Find("Red(Clone)"));
        }
        finally { Player.Quit(); }
    }
}
