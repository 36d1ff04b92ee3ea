/*
 * Plays the game through GameRun.Play with commands written as ";"-separated strings, each
 * prefixed with Begin, then checks dumps and Wwise lines between command echoes. Its second half
 * calls PlayerStat and PlayerSkillTree directly, with no frames run. Those tests share one static
 * PlayerStat that Stats resets to a new game's values. The class's xUnit collection keeps them
 * from running in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs 7 to 12 and 19 to 21 through the start's scenes, then the rules they rest on, on the game's classes directly.
[Collection("Game")]
public class PlayerJobsTests
{
    // Commands joined by ";": into the game, the dialogue closed; through the portal to the village; up to the slimes.
    static readonly string Begin = "wait 1; press Return; wait 2; " + Times(6, "press Return") + "; wait 2.5";
    /// <summary>
    /// Portal presses E at the portal and confirms its dialogue. ToGame first walks 1.5 s forward
    /// to reach the portal.
    /// </summary>
    const string Portal = "press E; wait 1; click Yes, now.; wait 6", ToGame = "hold W; wait 1.5; release W; " + Portal;
    /// <summary>
    /// Walks diagonally for 2.5 s and then waits 1.5 s, leaving the player near the tutorial's
    /// slimes.
    /// </summary>
    const string ToSlimes = "hold W; hold D; wait 2.5; release W; release D; wait 1.5";

    /// <summary>
    /// Repeats the joined commands n times. For example, Times(2, "a", "b") gives "a;b;a;b".
    /// </summary>
    static string Times(int n, params string[] commands) => string.Join(";", Enumerable.Repeat(string.Join(";", commands), n));

    /// <summary>
    /// Splits every string, Begin included, on ";" and trims each piece, so the process receives
    /// one command per line.
    /// </summary>
    static string Play(params string[] commands) =>
        GameRun.Play(commands.Prepend(Begin).SelectMany(c => c.Split(';', StringSplitOptions.TrimEntries)).ToArray());

    /// <summary>
    /// Asserts that every part appears in output, failing at the first one missing.
    /// </summary>
    static void Has(string output, params string[] parts)
    {
        foreach (string part in parts) Assert.Contains(part, output);
    }

    /// <summary>
    /// Reads the current health from the first HealthBar line. With no such line, parsing the empty
    /// group throws and the test fails.
    /// </summary>
    static int Hp(string output) => int.Parse(Regex.Match(output, @"HealthBar/Number: (\d+)/").Groups[1].Value);

    /// <summary>
    /// The space after the name means "Player" matches neither "PlayerStats" nor "Player2". The
    /// first such line is returned, or an empty string.
    /// </summary>
    static string Line(string output, string start) => Regex.Match(output, "(?m)^" + Regex.Escape(start) + " .*$").Value;

    /// <summary>
    /// Parses the first "(x, y, z)" on the named object's line with invariant culture. If the
    /// object is missing, float.Parse gets an empty string and throws.
    /// </summary>
    static Vector3 At(string output, string name)
    {
        var m = Regex.Match(Line(output, name), @"\((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
        float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
        return new Vector3(F(1), F(2), F(3));
    }

    [Fact]
    public void MovesByTheCameraSprintWidensTheViewFootstepsTellTheGround()
    {
        // Walks 1 s forward, turns the camera with the mouse, then sprints right for 1 s. Objects
        // are dumped after each stage.
        string output = Play("hold W; wait 1; release W; objects; mouse 30 0; hold LeftShift; hold D; wait 1;",
            "objects; release D; release LeftShift; wait 1; objects");
        Vector3 walked = At(output.After("release W"), "Player");
        // One second of walking forward should land about 5 units up z with almost no x drift.
        Assert.True(walked.z > 4.5f && walked.z < 5.5f && Mathf.Abs(walked.x) < 0.1f);
        Assert.Contains("Footsteps=Grass on Player\n[Wwise] Post footstepsEvent", output);
        // The camera turned half round, so right is the world's left; sprinting covers 8 a second.
        string sprint = output.After("mouse 30 0");
        Assert.InRange(At(sprint, "Player").x, walked.x - 8.5f, walked.x - 7f);
        // The player camera's field of view is 70 while sprinting and back to 60 once Shift is
        // released.
        Assert.Contains("fov=70", Line(sprint, "Virtual Camera Player"));
        Assert.Contains("fov=60", Line(sprint.After("release LeftShift"), "Virtual Camera Player"));
    }

    [Fact]
    public void MeleeHurtsSlimesAndAHitVillagerRuns()
    {
        // Small steps into the slimes, back to the portal, into the village and at the villager.
        string output = Play("hold W; hold D; wait 2.5; release W; release D", Times(10, "hold W; hold D;",
            "wait 0.15; release W; release D; press Mouse0; wait 0.35; screen"), "objects; hold A; wait 3.25;",
            "release A; hold S; wait 1.65; release S", Portal, "hold W; hold D; wait 0.6; release W; release D;",
            "press Mouse0; wait 0.5; objects");
        // Everything up to the portal's confirmation belongs to the tutorial island. After it
        // comes the village.
        string tuto = output.Until("click Yes, now.");
        Has(tuto, "hitSound on Slime", "EnemyDamagePopUp(Clone): 5");
        // After ten strikes, some bar's image must show one of these four widths.
        Assert.Matches(@"Bar \(.*Image width=(75|50|25|0)\n", tuto.After("objects"));
        string village = output.After("click Yes, now.");
        Assert.Contains("villagerCri on Villager", village);
        // The villager's objects line must list its running flag after it has been struck.
        Assert.Contains("isRunning", Line(village.After("objects"), "Villager"));
    }

    [Fact]
    public void AimCameraAndAFireballThatHurts()
    {
        // Aiming along the way to the slimes (the aim camera turned 45 degrees), a fireball a second as they come.
        string output = Play("hold W; hold D; wait 2.5; release W; release D; hold Mouse1; wait 0.1; objects;",
            "mouse 18.75 0; press Mouse0; wait 0.5; objects", Times(6, "screen; wait 0.5; press Mouse0; wait 0.5"),
            "release Mouse1; wait 1; objects");
        // Holds only the dump taken while aiming, before the mouse turn.
        string aiming = output.After("hold Mouse1").Until("mouse");
        // The aim camera's own line is put in front of the text so one check covers both its
        // priority and the live camera's name.
        Has(Line(aiming, "Virtual Camera Aim") + aiming, "priority=20", "live=Virtual Camera Aim");
        string cast = output.After("press Mouse0");
        Has(cast, "Post FireBall on Player", "hitSound on Slime", "EnemyDamagePopUp(Clone): 5");
        Assert.Contains("triggers[Magie]", Line(cast, "Player"));
        // One fireball costs 10 mana, so the first screen after the cast shows 90.
        Assert.Contains("ManaBar/Number: 90/100", cast.After("screen").Until("wait"));
        // The fireball sits ahead of the player on both x and z, the diagonal walked toward the
        // slimes.
        Vector3 ball = At(cast, "FireBall(Clone)") - At(cast, "Player");
        Assert.True(ball.x > 1 && ball.z > 1);
        // Releasing the right mouse button drops the aim camera back to priority 0.
        Assert.Contains("priority=0", Line(output.After("release Mouse1"), "Virtual Camera Aim"));
    }

    [Fact]
    public void SpellsWorkWithCooldownsShownAndReset()
    {
        // Unlocks every skill, then casts each spell in turn, taking screens to read the cooldown
        // labels. Control with a number key is used between casts, and the last sequence casts the
        // buff twice before checking the magic stat 5.5 s later.
        string output = Play("press K; wait 1; click UnlockAll; press K; wait 1.5", ToSlimes, "press Alpha2;",
            "wait 3.1; press Alpha1; wait 0.6; screen; wait 0.4; press Alpha3; wait 0.1; objects; press K; wait 1;",
            "screen; press K; wait 1.5; press Alpha4; wait 0.1; objects; wait 5; screen; hold LeftControl;",
            "press Alpha3; press Alpha4; release LeftControl; wait 0.1; screen; hold Mouse1; wait 0.2;",
            "press Alpha5; wait 0.1; objects; screen; release Mouse1; wait 1; press Alpha3; wait 0.1; hold LeftControl;",
            "press Alpha3; release LeftControl; press Alpha3; wait 5.5; press K; wait 1; screen");
        Has(output.After("press Alpha2").Until("press Alpha1"), "Post Spin on Player", "hitSound on Slime");
        string doubled = output.After("press Alpha1");
        // Spell 1 is cast doubled here: two fireBallEvent posts appear before the next screen.
        Assert.Equal(2, Regex.Matches(doubled.Until("screen"), "fireBallEvent").Count);
        Has(doubled.After("screen"), "ManaBar/Number: 130/150", "Skill01/CDLabel: 1.");
        Assert.Contains("ParticleSystem playing", Line(output.After("press Alpha3"), "Archangel"));
        // The buff raises the magic the player has when casting (15) by half.
        Assert.Contains("Mag Atk : 22.5", output.After("press Alpha3").After("screen"));
        Assert.Contains("InvincibilityBubble", output.After("press Alpha4").Until("wait 5"));
        string cooling = output.After("wait 5");
        Has(cooling.Until("hold LeftControl"), "Skill03/CDLabel: 5", "Skill04/CDLabel: 5");
        // After Control with 3 and 4, the screen must no longer show those skills' cooldown
        // labels.
        Assert.DoesNotMatch("Skill0[34]/CDLabel", cooling.After("release LeftControl").Until("hold Mouse1"));
        // About 0.1 s after the slash, its label reads 2.9.
        Has(output.After("press Alpha5").Until("release Mouse1"), "Slash(Clone)", "Skill05/CDLabel: 2.9");
        // A buff cast again during the first, its cooldown reset: each takes back only its own raise.
        Assert.Contains("Mag Atk : 15 |", output.After("wait 5.5"));
    }

    [Fact]
    public void SkillTreeStatusUnlockAndUnlockAll()
    {
        string output = Play("press K; wait 1; click Damage; wait 0.3; screen; click Unlock; wait 0.3; screen;",
            "click LifeTrade; wait 0.3; screen; click UnlockAll; wait 0.3; screen; press K; wait 1.06; press K; wait 1; screen");
        Has(output.After("click Damage").Until("click Unlock"), "Damage : | Increase damage", "NewStatsLabel:  | + 5",
            "UnlockButton: Unlock");
        // Unlocking Damage spends one of 50 points and adds its 5 to the attack of 5, giving 10.
        // The status then reports the skill as already unlocked.
        Has(output.After("click Unlock").Until("click LifeTrade"), "Phys Atk : 10", "Skill already unlocked", "Point : 49");
        Assert.Contains("Unlock previous skills first", output.After("click LifeTrade"));
        // Unlock all raises every stat but leaves the 49 points untouched, matching the direct
        // test further down.
        Has(output.After("click UnlockAll").Until("press K"), "Phys Atk : 15 | Mag Atk : 15 | Health : 175", "Mana Regen : 11", "Point : 49");
        // Closed and opened again as soon as the keys answer, it stays open.
        Assert.Contains("[Screen] UIScreenSkillTree", output.After("wait 1.06").After("screen"));
    }

    [Fact]
    public void InventoryAndHudPotions()
    {
        // Opens the inventory, hovers and clicks two item boxes to equip them, then takes hits
        // near the slimes and drinks with R twice. Finally it casts an aimed fireball and drinks
        // with F.
        string output = Play("press I; wait 1; screen; hover ItemBox 1; screen; click ItemBox 1; click ItemBox 2;",
            "press I; wait 1.5; screen", ToSlimes, "wait 2; hold S; hold A; hold LeftShift; wait 3; release S;",
            "release A; release LeftShift; screen; press R; wait 0.1; screen; press R; wait 0.1; screen;",
            "hold Mouse1; press Mouse0; wait 1; release Mouse1; press F; wait 0.1; screen");
        string inventory = output.After("press I").Until("hover ItemBox 1");
        // A new game starts with four item boxes holding 2 each.
        Assert.Equal(4, Regex.Matches(inventory, "ItemBox/ItemAmount: 2").Count);
        Has(output.After("hover ItemBox 1"), "CoinCount: x0 golds", "ItemName: Minor Health Potion", "Restores 25 health.");
        Has(output.After("click ItemBox 2").After("screen"), "FirstConsumable/Count: 2", "SecondConsumable/Count: 2");
        // Health after 3 s among the slimes. It must be below 100 for the potion check to mean
        // anything.
        int hit = Hp(output.After("release LeftShift").After("screen"));
        Assert.True(hit < 100);
        // A potion heals 25, capped at the maximum. For example, 70 becomes 95 and 80 becomes 100.
        Has(output.After("press R").Until("press R"), $"HealthBar/Number: {Math.Min(100, hit + 25)}/100", "FirstConsumable/Count: 1");
        // After the second potion the first consumable's Count line is gone from the screen.
        Assert.DoesNotContain("FirstConsumable/Count", output.After("press R").After("press R").Until("hold Mouse1"));
        // The aimed fireball spent mana, and F restores it to 100/100 using the second consumable.
        Has(output.After("press F"), "ManaBar/Number: 100/100", "SecondConsumable/Count: 1");
    }

    [Fact]
    public void LockOnTheNearestEnemyDropsOnKeyOrDistance()
    {
        // Tab locks on, Tab again drops the lock, then a third Tab locks on before the player runs
        // 2.5 s away.
        string output = Play("hold W; hold D; wait 2; release W; release D; press Tab; wait 0.5; objects;",
            "press Tab; wait 0.5; objects; press Tab; wait 0.2; hold S; hold A; wait 2.5; release S; release A;",
            "objects");
        string locked = output.After("press Tab").Until("press Tab");
        Has(locked, "members=Head,TargetFocus", "live=Virtual Camera Target");
        Vector3 cursor = At(locked, "TargetCursor(Clone)");
        // The cursor hovers 2.2 above the ground, compared to two decimals.
        Assert.Equal(2.2f, cursor.y, 2);
        // The cursor's x and z, printed to two decimals, must equal some slime's position: it
        // stands over the locked enemy.
        Assert.Matches($@"(?m)^Slime\d \({cursor.x:0.00}, 0.00, {cursor.z:0.00}\)", locked);
        // dropped starts after the second Tab. far starts after the run away that follows the
        // third Tab.
        string dropped = output.After("press Tab").After("press Tab"), far = dropped.After("press Tab").After("release A");
        Has(dropped.Until("press Tab") + far, "live=Virtual Camera Player", "members=Head\n");
        Assert.DoesNotContain("TargetCursor", dropped.Until("press Tab") + far);
    }

    [Fact]
    public void HitsRegenerationDeathAndRespawn()
    {
        string output = Play(ToSlimes, "wait 2; hold S; hold A; hold LeftShift; wait 4; release S; release A;",
            "release LeftShift; screen; wait 12; screen; press V; wait 0.1; screen; press N; wait 0.1; objects;",
            "wait 4.5; screen", ToGame, "hold W; wait 0.5; release W; press N; wait 6; screen; objects");
        // At most two damage sounds before the player moves away from the slimes.
        Assert.True(Regex.Matches(output.Until("hold S"), "Post damageSound").Count <= 2);
        int hurt = Hp(output.After("hold S").After("screen"));
        // The second reading, 12 s later, must be higher: health regenerates once the player is
        // out of the fight.
        Assert.True(hurt < 100 && Hp(output.After("wait 12")) > hurt);
        // After V, both bars read full.
        Assert.Contains("HealthBar/Number: 100/100\n  ManaBar/Number: 100/100", output.After("press V"));
        // N reloads the scene: the tutorial goes through Loading back to TutoIsland at full
        // health.
        string tuto = output.After("press N").Until("click Yes, now.");
        Assert.Contains("ParticleSystem playing", Line(tuto, "Particles"));
        Assert.Matches(@"(?s)\[Scene\] Loading\n\[Scene\] TutoIsland.*HealthBar/Number: 100/100", tuto);
        string village = output.After("click Yes, now.");
        Assert.Contains("Footsteps=Dirt on Player", village);
        Assert.Matches(@"(?s)\[Scene\] Loading\n\[Scene\] Game.*HealthBar/Number: 100/100", village.After("press N"));
        // In the village the player reappears exactly at TeleporterDeath's position.
        Assert.Equal(At(village.After("press N"), "TeleporterDeath"), At(village.After("press N"), "Player"));
    }

    [Fact]
    public void KillsGiveALevel()
    {
        // Unlocks Damage and Tourbilol, then casts spell 2 three times among the slimes, taking
        // screens between casts.
        string output = Play("press K; wait 1; click Damage; wait 0.3; click Unlock; wait 0.3; click Tourbilol;",
            "wait 0.3; click Unlock; press K; wait 1.5; press V", ToSlimes, Times(3, "press Alpha2; wait 2; screen;",
            "wait 2; screen; wait 2.1"), "press K; wait 1; screen");
        string kills = output.After("press V");
        Has(kills, "deathSound on Slime0", "deathSound on Slime1", "NewLevelLabel: Level 2", "Skill Points available 49");
        Assert.Matches(@"XPBar/Number: \d+/100 xp", kills);
        Assert.Matches(@"HealthBar/Number: \d+/110", kills);
        // Level 2 shows Health 110 and Mag Atk 7, matching the level-up rule tested below: 100 +
        // 10 health and 5 + 2 magic.
        Assert.Contains("Level : 2 | Phys Atk : 152 | Mag Atk : 7 | Health : 110", kills.After("press K"));
    }

    // ---- The rules, on the game's classes directly: no frames run, so coroutines stay at their first wait. A list
    // records an event's parameters (and stays listening: it only records).
    static List<ParamList> Heard(string name)
    {
        // The listener is never removed, so the list keeps collecting events for the rest of the
        // run.
        var heard = new List<ParamList>();
        EventManager.AddListener(name, heard.Add);
        return heard;
    }

    // The stats and skill tree, made once, as a new game has them.
    static PlayerStat Stats()
    {
        const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        // The objects are built only on the first call. Later calls reuse PlayerStat.Instance and
        // reset its values.
        if (!PlayerStat.Instance)
        {
            var go = new GameObject("PlayerStats");
            var tree = go.AddComponent<PlayerSkillTree>();
            go.AddComponent<PlayerStat>();
            // No frames run, so the tree's Start is called by reflection before any skill is read
            // below.
            typeof(PlayerSkillTree).GetMethod("Start", hidden).Invoke(tree, null);
        }
        PlayerStat s = PlayerStat.Instance;
        (s.level, s.experienceCurrent, s.experienceMax, s.damage, s.magic, s.SkillPoints) = (1, 0, 100, 5, 5, 50);
        s.hpMax = s.hpCurrent = s.manaMax = s.manaCurrent = 100;
        s.ImmunityIsActive = GameManager.isPlayerDead = false;
        // A knockback clears this flag, and the coroutine that would set it again never passes its
        // first wait here, so it is set back by reflection.
        typeof(PlayerStat).GetField("canBeKnockback", hidden).SetValue(s, true);
        // Only Dash starts unlocked.
        foreach (var skill in PlayerSkillTree.Instance.skills.Values) skill.isUnlocked = skill.name == "Dash";
        return s;
    }

    [Fact]
    public void SkillsNeedTheirPreviousAndSpendOnePoint()
    {
        PlayerStat s = Stats();
        PlayerSkillTree tree = PlayerSkillTree.Instance;
        var unlocked = Heard("OnSkillUnlocked");
        tree.UnlockSkill("Tourbilol");
        // Tourbilol requires Damage first, so this call changes nothing.
        Assert.False(tree.skills["Tourbilol"].isUnlocked);
        tree.UnlockSkill("Damage");
        tree.UnlockSkill("Damage");
        // The second Damage unlock spends nothing. The result is one point gone, 50 to 49, and
        // damage 5 to 10.
        Assert.Equal((49, 10f), (s.SkillPoints, s.damage));
        tree.UnlockSkill("Tourbilol");
        Assert.Equal(48, s.SkillPoints);
        // Of the unlocks here, only Tourbilol's is heard under this event name, carrying its enum
        // value as skillID.
        Assert.Equal(PlayerSkillTree.SkillNames.Tourbilol, Assert.Single(unlocked)["skillID"]);
        tree.UnlockAllSkills();
        Assert.All(tree.skills.Values, skill => Assert.True(skill.isUnlocked));
        // Unlocking all skills costs no points.
        Assert.Equal(48, s.SkillPoints);
    }

    [Fact]
    public void KnockbackWindowImmunityDeathAndOneLevelPerGain()
    {
        PlayerStat s = Stats();
        var knock = Heard("OnPlayerKnockback");
        s.RegenHpIsActiv = true;
        s.IsHit(10);
        s.IsHit(10);
        // Two hits of 10 take 100 to 80 and stop regeneration. Only the first knocks back, because
        // the second lands while the flag is still cleared.
        Assert.Equal((80f, false, 1), (s.hpCurrent, s.RegenHpIsActiv, knock.Count));
        s.ImmunityIsActive = true;
        s.IsHit(50);
        s.ImmunityIsActive = false;
        GameManager.isPlayerDead = true;
        // Neither an immune player nor a dead one loses health, so 80 stays.
        s.IsHit(50);
        Assert.Equal(80f, s.hpCurrent);
        var level = Heard("OnPlayerLevelUp");
        s.TakeExp(50);
        s.TakeExp(50);
        // 50 + 50 reaches the maximum of 100. The player goes to level 2 with 0 left, the maximum
        // rises to 110, damage and magic go from 5 to 7, health maximum to 110, and points to 51.
        Assert.Equal((2, 0, 110, 7f, 7f, 110f, 51), (s.level, s.experienceCurrent, s.experienceMax, s.damage, s.magic, s.hpMax,
            s.SkillPoints));
        Assert.Equal((2, 51), ((int)Assert.Single(level)["level"], (int)level[0]["skillPoints"]));
        // 250 at level 2 exceeds 110, leaving 140, and the maximum becomes 121. Only one level is
        // gained even though 140 is still at least 121.
        s.TakeExp(250);
        Assert.Equal((3, 140, 121), (s.level, s.experienceCurrent, s.experienceMax));
    }
}
