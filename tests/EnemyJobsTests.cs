using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 17, 18 and 23: patrols and every enemy's attacks, deaths with loot and progress, the two boss fights, run
// through the start's scenes; then the rules they rest on.
public class EnemyJobsTests
{
    static readonly string[] Boot = { "wait 1", "press Return", "wait 2", "press Return", "press Return", "press Return",
        "press Return", "press Return", "press Return", "wait 1" };
    // Through the tutorial's portal into the village, arriving at (0, 0, 0).
    static readonly string[] ToGame = Boot.Concat(new[] { "hold W", "wait 1.6", "release W", "press E", "wait 0.5",
        "click Yes, now.", "wait 5" }).ToArray();

    // From the village's arrival point to the portal at (x, 0, -18), and through it.
    static string[] Portal(string side) => ToGame.Concat((side == null ? new string[0] : new[] { "hold " + side, "wait 1.2", "release " + side })
        .Concat(new[] { "hold S", "wait 3.6", "release S", "press E", "wait 0.5", "click Yes, now.", "wait 5" })).ToArray();

    static string Play(string[] start, params string[] commands) => GameRun.Play(start.Concat(commands).ToArray());

    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    static int Health(string screen) => int.Parse(Regex.Match(screen, @"HealthBar/Number: (\d+)/").Groups[1].Value);

    [Fact]
    public void Job17PatrolWandersSpotsThePlayerHitsHimAndGivesUpWhenHeRunsAway()
    {
        string output = Play(Boot, "objects", "wait 4.1", "objects", "hold D", "wait 2.4", "release D", "hold W", "wait 1.6", "release W", "wait 6",
            "screen", "hold S", "wait 6", "release S", "wait 3");
        // Wandering: a new point around the start every few seconds.
        Assert.NotEqual(Where(output.After("objects").Until("wait 4.1"), "Slime0"), Where(output.After("wait 4.1"), "Slime0"));
        Assert.Contains("[Wwise] State Music_Combat", output.After("hold W").Until("screen"));
        string fight = output.After("wait 6").Until("screen");
        Assert.Contains("[Wwise] Post bounceSound on Slime", fight);
        Assert.Contains("[Wwise] Post damageSound on PlayerStats", fight);
        Assert.True(Health(output.After("screen")) < 100);
        Assert.Contains("[Wwise] State Music_Exploration", output.After("hold S"));
    }

    [Fact]
    public void Job18KilledLavaSlimesDissolveGiveExpAndLootAndCountForTheHunt()
    {
        using var session = new Session();
        session.Do(ToGame);
        // The notice board's hunts, then the lava slimes' patrol.
        session.Do(new[] { "hold D", "wait 0.84", "release D", "hold S", "wait 0.84", "release S", "press E", "wait 0.5" }
            .Concat(Enumerable.Repeat("press Return", 8)).Concat(new[] { "hold A", "wait 6", "release A", "hold W", "wait 2", "release W" }).ToArray());
        Assert.Contains("[World] Name: Lava Slime : lvl 2", session.Do("screen"));
        string hunt = Hunt(session, "SlimeBoue", 3);
        Assert.Contains("[World] EnemyDamagePopUp(Clone): 150", hunt);
        // Dissolving: the body's _TimeRatio on its way from 0 to 1.
        Assert.Matches(@"SlimeBoue\d \(.*\n.*_TimeRatio=0\.\d", hunt);
        string loot = session.Do("wait 2.1", "screen");
        Assert.Contains("ItemName: Piece of orange Slime", loot);
        Assert.Contains("Quantity: x 1", loot);
        Assert.Contains("ItemName: Gold", loot);
        Assert.Contains("XPBar/Number: ", loot);
        // The village holds the three the hunt asks for: its sheet has no task left.
        Assert.Matches("QuestTitle: Lava Slime Hunt\n(?!  QuestSheet/QuestObjectives)", session.Do("press J", "wait 0.5", "screen"));
        // A clam is no Ennemies: its death passes the hunts by (Session.Do fails on any exception).
        session.Do("press Escape", "wait 0.5");
        Assert.Contains("Post deathSound on Palourde0", Hunt(session, "Palourde", 1));
    }

    // A player who looks before moving: each call runs commands and returns what they printed.
    sealed class Session : System.IDisposable
    {
        readonly Process process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
            WorkingDirectory = System.AppContext.BaseDirectory
        });

        public string Do(params string[] commands)
        {
            foreach (string c in commands.Append("wait 0.000")) process.StandardInput.WriteLine(c);
            var text = new StringBuilder();
            for (string line; (line = process.StandardOutput.ReadLine()) != null && line != "> wait 0.000";) text.Append(line).Append('\n');
            Assert.DoesNotContain("[Exception]", text.ToString());
            return text.ToString();
        }

        public void Dispose()
        {
            process.StandardInput.Close();
            process.WaitForExit(20000);
            process.Dispose();
        }
    }

    static Vector3 Where(string objects, string name)
    {
        var m = Regex.Match(objects, "(?m)^" + name + @" \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
        return m.Success ? new Vector3(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value,
            CultureInfo.InvariantCulture), float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture)) : new Vector3(999, 999, 999);
    }

    static string Hold(string key, float distance) => distance < 0.05f ? "wait 0.01" : "hold " + key + "\nwait " +
        (distance / 5).ToString("0.00", CultureInfo.InvariantCulture) + "\nrelease " + key;

    // Walks up to the nearest standing one of the named enemies, backs off to face it and strikes, until all have fallen.
    static string Hunt(Session session, string name, int count) =>
        Hunt(session, Enumerable.Range(0, count).Select(n => name + n).ToArray(), n => "Post deathSound on " + n);

    static string Hunt(Session session, string[] names, System.Func<string, string> fallen)
    {
        string log = "";
        for (int i = 0; i < 30; i++)
        {
            var standing = names.Where(n => !log.Contains(fallen(n))).ToList();
            if (standing.Count == 0) break;
            string objects = session.Do("press V", "objects");
            log += objects;
            Vector3 player = Where(objects, "Player");
            Vector3 to = standing.Select(n => Where(objects, n)).OrderBy(p => (p - player).magnitude).First() - player;
            bool alongX = Mathf.Abs(to.x) > Mathf.Abs(to.z);
            float d = alongX ? to.x : to.z, side = alongX ? to.z : to.x;
            string toward = alongX ? (d > 0 ? "D" : "A") : (d > 0 ? "W" : "S"), away = alongX ? (d > 0 ? "A" : "D") : (d > 0 ? "S" : "W");
            string steps = Hold(alongX ? (side > 0 ? "W" : "S") : (side > 0 ? "D" : "A"), Mathf.Abs(side)) + "\n" +
                (Mathf.Abs(d) > 2.2f ? Hold(toward, Mathf.Abs(d) - 1.5f) : Hold(away, 1.5f) + "\n" + Hold(toward, 1.3f));
            log += session.Do(steps.Split('\n').Concat(new[] { "press Mouse0", "wait 0.05", "screen", "wait 0.2", "objects" }).ToArray());
        }
        return log;
    }

    [Fact]
    public void Job23KingSlimeShowsItsIntroAttacksFromItsWaypointsAndLeavesTheFightAtZero()
    {
        using var session = new Session();
        Assert.Contains("[Scene] KingSlime", session.Do(Portal("A")));
        string intro = session.Do("screen", "wait 3.5", "screen");
        Assert.Contains("Screen/BossName: King Slime", intro.Until("wait 3.5"));
        Assert.DoesNotContain("BossName", intro.After("wait 3.5"));
        Assert.Contains("UIScreenInGameUI/Name: King Slime", intro.After("wait 3.5"));
        var waypoints = new[] { new Vector3(12, 0, 12), new Vector3(-12, 0, 12), new Vector3(12, 0, -12), new Vector3(-12, 0, -12) };
        string seen = "", fight = "";
        // Waits for the boss to stand on a waypoint or land on the player, walks up to face it and strikes, until it falls.
        for (int tries = 0; tries < 20; tries++)
        {
            string objects = session.Do("press V", "wait 0.5", "objects");
            seen += objects;
            Vector3 boss = Where(objects, "KingSlime"), player = Where(objects, "Player");
            if (boss.x == 999) break;
            bool onPlayer = new Vector2(boss.x - player.x, boss.z - player.z).magnitude < 1.5f;
            if (boss.y > 0.1f || !onPlayer && !waypoints.Any(w => (w - boss).magnitude < 1.2f)) continue;
            float side = player.z > boss.z ? 3.5f : -3.5f, x = boss.x - player.x, z = boss.z + side - player.z;
            string steps = onPlayer ? "hold S\nwait 0.7\nrelease S\nhold W\nwait 0.3\nrelease W"
                : Hold(x > 0 ? "D" : "A", Mathf.Abs(x)) + "\n" + Hold(z > 0 ? "W" : "S", Mathf.Abs(z));
            fight += session.Do(steps.Split('\n').Concat(new[] { "press Mouse0", "wait 0.3", "press Mouse0", "wait 0.3" }).ToArray());
        }
        Assert.Matches("ShotKing|BoueZone|KingJump", seen);
        Assert.InRange(Count(fight, "[Log] ATTACK"), 2, 3);
        string end = session.Do("objects", "wait 1.5", "screen");
        Assert.DoesNotMatch("(?m)^KingSlime \\(", end);
        Assert.DoesNotContain("Name: King Slime", end.After("wait 1.5"));
    }

    // ---- Rules

    [Fact]
    public void EachHitKnocksASlimeBackOnceNotOnEveryFrameOfItsHitWindow()
    {
        // Up to the tutorial's slimes, until one stands in reach; strikes at 0 s, 1.4 s (chain over at 0.8) and 3.2 s.
        string[] hit = { "objects", "press Mouse0", "wait 0.4", "objects" };
        string output = Play(Boot, new[] { "hold D", "wait 2.4", "release D", "hold W", "wait 1.6", "release W", "wait 6.5" }
            .Concat(hit).Append("wait 1").Concat(hit).Append("wait 1.4").Concat(hit).ToArray());
        string[] seen = Regex.Split(output, "> objects\n").Skip(1).ToArray();
        float Gap(string o) => (Where(o, "Slime0") - Where(o, "Player")).magnitude;
        // The knockback's push lasts 0.05 s once per hit, so knocked back or immune, the hit's own slowdown (2 m/s
        // for 0.5 s) backs it off by under a metre; a push restarted on every frame of the window would fly it off at 4 m/s.
        var pushes = Enumerable.Range(0, 3).Select(i => Gap(seen[2 * i + 1]) - Gap(seen[2 * i])).ToArray();
        Assert.Equal(3, Count(output, "Post hitSound on Slime0"));
        Assert.All(pushes, p => Assert.InRange(p, 0.4f, 1f));
    }

    [Fact]
    public void GoblinsHitThroughTheirClipsAndEachDeathCountsOnce()
    {
        using var session = new Session();
        Assert.Contains("[Scene] E1", session.Do(Portal(null)));
        string fight = session.Do("hold S", "wait 3", "release S");
        // V keeps the player standing while the patrol comes, strikes with the mass attack and casts its ulti.
        for (int i = 0; i < 30 && !(fight.Contains("Post attackSound on GobelinSword") && fight.Contains("Post specialAttackSound")); i++)
            fight += session.Do("press V", "wait 1");
        Assert.Contains("[Wwise] State Music_Combat", fight);
        Assert.Contains("[Wwise] Post specialAttackSound on GobelinSword", fight);
        Assert.Contains("[Wwise] Post attackSound on GobelinSword", fight);
        Assert.Contains("[Log] hitPlayer", fight);
        Assert.Contains("[World] Name: Zoblin : lvl 2", session.Do("screen"));
        string deaths = Hunt(session, "GobelinSword", 3);
        // Hits after death are ignored: one death sound, one loot and one Exploration for each goblin and the patrol.
        deaths += session.Do("press Mouse0", "wait 0.25", "press Mouse0", "wait 2.5");
        for (int i = 0; i < 3; i++) Assert.Equal(1, Count(deaths, "[Wwise] Post deathSound on GobelinSword" + i));
        Assert.Equal(1, Count(deaths, "[Wwise] State Music_Exploration"));
        Assert.Contains("Screen/CoinCount: x15 golds", session.Do("press I", "wait 0.5", "screen"));
    }

    [Fact]
    public void CrabJetsAndClamVolleysHurtTheirWay()
    {
        string output = Play(ToGame, new[] { "hold D", "wait 3", "release D", "hold S", "wait 5.01", "release S", "wait 2", "objects",
            "wait 1", "screen", "hold A", "wait 5.4", "release A", "hold S", "wait 1", "release S" }
            .Concat(Enumerable.Repeat(new[] { "wait 0.5", "objects" }, 16).SelectMany(c => c)).ToArray());
        Assert.Contains("[Wwise] Post hydroSound on Crabibi0", output.After("wait 5.01"));
        Assert.Contains("Hydrocanon(Clone)", output.After("wait 5.01").After("objects"));
        Assert.True(Health(output.After("wait 5.01")) < 100);
        string clams = output.After("wait 5.4");
        Assert.Contains("[Wwise] Post bubbleSound on Palourde", clams);
        Assert.Contains("ShotPalourde(Clone)", clams);
        Assert.Matches(@"Palourde\d \(.*bools\[isActive,isInvincible\]", clams);
    }

    [Fact]
    public void CrabibossCyclesItsAttacksAndItsDeathPlaysItsTimelineAndEndsTheFight()
    {
        using var session = new Session();
        string output = session.Do(Portal("D").Concat(new[] { "screen", "press Keypad0", "wait 1.5", "screen", "press Keypad2",
            "press Keypad3", "press Keypad1", "wait 1.5", "screen", "press Keypad0", "wait 17", "objects" }).ToArray());
        // The boss roams the arena between its attacks, so it is hunted down.
        output += Hunt(session, new[] { "Crabiboss" }, n => "[Log] isDead != isDead") + session.Do("objects", "wait 1.5", "screen");
        Assert.Contains("[Scene] Boss2", output);
        Assert.Contains("UIScreenInGameUI/Name: Crabiboss", output.Until("press Keypad0"));
        // Its spin reaches the player on arrival: one hit of 10.
        Assert.Contains("HealthBar/Number: 90/100", output.Until("press Keypad0"));
        Assert.Contains("UIScreenInGameUI/Name: Boss", output.After("wait 1.5").Until("press Keypad2"));
        Assert.DoesNotContain("Name: Boss", output.After("press Keypad1").Until("press Keypad0"));
        string cycle = output.Until("wait 17").Substring(output.IndexOf("[Scene] Boss2")) + output.After("wait 17").Until("objects");
        Assert.True(cycle.IndexOf("Post SpinBoss") < cycle.IndexOf("[Log] charge"));
        Assert.True(cycle.IndexOf("[Log] charge") < cycle.IndexOf("[Log] bubble"));
        Assert.Contains("[Wwise] Post rockBoss on Rock(Clone)", cycle);
        Assert.Contains("[Log] isDead != isDead", output.After("wait 17"));
        string dead = output.Substring(output.IndexOf("[Log] isDead != isDead")).After("objects");
        Assert.Matches(@"Crabiboss \(.*speed=0\n", dead);
        Assert.Contains("TimeLineDeath (", dead);
        // The death timeline's second enable destroys the start timeline.
        Assert.Contains("TimeLineStart (", output.After("wait 17").Until("press V"));
        Assert.DoesNotContain("TimeLineStart (", dead);
        Assert.DoesNotContain("Name: Boss", output.After("wait 1.5").After("wait 1.5").After("wait 1.5"));
    }

    [Fact]
    public void KingSlimeNeverRepeatsAnAttackAndCrabibossCyclesItsFour()
    {
        var king = StandIn.Prefab("KingSlime").AddComponent<KingSlime>();
        MethodInfo select = typeof(KingSlime).GetMethod("SelectNewAttack", BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo attack = typeof(KingSlime).GetField("m_attackKingSlime", BindingFlags.Instance | BindingFlags.NonPublic);
        var picks = Enumerable.Range(0, 60).Select(i => { select.Invoke(king, null); return attack.GetValue(king).ToString(); }).ToList();
        Assert.All(picks.Zip(picks.Skip(1)), p => Assert.NotEqual(p.First, p.Second));
        Assert.Equal(new[] { "JUMP", "SHOT1", "SHOT2", "ZONE" }, picks.Distinct().OrderBy(p => p));
        // Off to a waypoint, it faces the way to it.
        const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        king.transform.position = new Vector3(10, 0, 0);
        var waypoint = new GameObject("Waypoint").transform;
        waypoint.position = new Vector3(10, 0, 10);
        typeof(KingSlime).GetField("m_wayPoint", hidden).SetValue(king, new System.Collections.Generic.List<Transform> { waypoint });
        typeof(KingSlime).GetField("m_playerTarget", hidden).SetValue(king, waypoint);
        typeof(KingSlime).GetMethod("PlayMoove", hidden).Invoke(king, null);
        Assert.True((king.transform.forward - Vector3.forward).magnitude < 0.01f);

        var crab = StandIn.Prefab("Crabiboss").AddComponent<Crabiboss>();
        select = typeof(Crabiboss).GetMethod("SelectNewAttack", BindingFlags.Instance | BindingFlags.NonPublic);
        attack = typeof(Crabiboss).GetField("m_attackKingCrabiboss", BindingFlags.Instance | BindingFlags.NonPublic);
        var cycle = Enumerable.Range(0, 8).Select(i => { select.Invoke(crab, null); return attack.GetValue(crab).ToString(); });
        Assert.Equal("SPIN CHARGE BUBBLE SANDZONE SPIN CHARGE BUBBLE SANDZONE", string.Join(" ", cycle));

        // Between attacks it moves to points around the arena's centre, on every side of it.
        var centre = new GameObject("Centre").transform;
        centre.position = new Vector3(5, 0, 5);
        typeof(Crabiboss).GetField("center", hidden).SetValue(crab, centre);
        MethodInfo move = typeof(Crabiboss).GetMethod("PlayMoove", hidden);
        FieldInfo next = typeof(Crabiboss).GetField("nextPos", hidden);
        var points = Enumerable.Range(0, 20).Select(i => { move.Invoke(crab, null); return (Vector3)next.GetValue(crab) - centre.position; }).ToList();
        Assert.All(points, p => Assert.True(Mathf.Abs(p.x) <= 10 && Mathf.Abs(p.z) <= 10));
        Assert.True(points.Any(p => p.x < 0) && points.Any(p => p.x > 0) && points.Any(p => p.z < 0) && points.Any(p => p.z > 0));
    }
}
