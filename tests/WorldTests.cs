using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class WorldTests
{
    readonly ITestOutputHelper output;
    public WorldTests(ITestOutputHelper o) { output = o; }

    /// <summary>Main.random drawing its lowest value: every mood shows words, and a queue's patience is 15 s.</summary>
    class Lowest : System.Random { public override int Next(int min, int max) { return min; } }

    static double MoneyG() { return (double)Game.User.Money * Math.Pow(1000, (int)Game.User.CurrUnit); }
    static bool Under(Transform t, Transform root) { for (; t != null; t = t.parent) if (t == root) return true; return false; }

    // Visitors park, check in and are served at every resort building kind (3..10, each with its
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
        var exceptions = new List<string>();
        Application.LogCallback onLog = (m, st, t) => { if (t == LogType.Exception) exceptions.Add(m); };
        Application.logMessageReceived += onLog;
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
            output.WriteLine($"t={Time.time} happy {happyWords} sad {sadWords} money {MoneyG()} paid {paid.Sum(p => p.g)} riders {riders.Count}");

            // Each service is paid 0.5 s after it ends (the money's flight to the counter).
            Game.RunUntil(() => Watch() && false, 1);
            double Paid(float until) => paid.Where(p => p.time <= until).Sum(p => p.g);
            Assert.InRange(MoneyG(), Paid(Time.time - 1), Paid(Time.time));
            Assert.Empty(riders.Where(r => r.time < Time.time - 0.5f && Under(r.hm, r.building)).Select(r => r.hm.name));
            Assert.Empty(wrongWords);
            Assert.Empty(exceptions);
        }
        finally { Application.logMessageReceived -= onLog; Player.Quit(); }
    }
}
