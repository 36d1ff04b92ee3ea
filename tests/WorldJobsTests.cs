using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 25, 26 and 28: world states and music, the map, and the ambient scripts, run through the start's scenes.
// Distinct wait lengths (4.02, 4.04...) only mark where the output is sliced.
public class WorldJobsTests
{
    // From the title: play, close the opening dialogue.
    static readonly string[] Play = { "wait 1", "press Return", "wait 3", "press Return", "press Return", "wait 0.2",
        "press Return", "press Return", "wait 0.2", "press Return", "press Return", "wait 1.5" };

    // Then walk into the tutorial's portal and choose to go to the village (Game).
    static readonly string[] ToGame = Play.Concat(new[] { "hold W", "wait 1.6", "release W", "wait 0.5", "press E", "wait 1",
        "click Yes, now.", "wait 6" }).ToArray();

    static string[] Then(string[] start, params string[] commands) => start.Concat(commands).ToArray();

    static string Line(string output, string start) => Regex.Match(output, "(?m)^" + Regex.Escape(start) + ".*$").Value;

    static float Number(string line, string key) =>
        float.Parse(Regex.Match(line, Regex.Escape(key) + "=(-?[0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

    static float Y(string line) => At(line).y;

    static UnityEngine.Vector3 At(string line)
    {
        var c = Regex.Match(line, "\\((-?[0-9.]+), (-?[0-9.]+), (-?[0-9.]+)\\)").Groups;
        float F(int i) => float.Parse(c[i].Value, CultureInfo.InvariantCulture);
        return new UnityEngine.Vector3(F(1), F(2), F(3));
    }

    // Each named panel's alpha by its distance from the main camera: 1 within near, 0 beyond near + 5, linear between.
    static void FadesWithDistance(string objects, string name, float near)
    {
        UnityEngine.Vector3 camera = At(Line(objects, "Main Camera"));
        foreach (Match m in Regex.Matches(objects, "(?m)^" + name + " .*$"))
        {
            float expected = UnityEngine.Mathf.Clamp01(1 - ((At(m.Value) - camera).magnitude - near) / 5);
            Assert.InRange(Number(m.Value, "alpha"), expected - 0.1f, expected + 0.1f);
        }
    }

    [Fact]
    public void WarpZonesAndCheckWarpSetTheWorldStatesThatTheMusicFollows()
    {
        string output = GameRun.Play(Then(ToGame, "hold A", "wait 4.02", "release A", "press Escape", "wait 1",
            "press Return", "wait 1", "hold D", "wait 4.04", "release D"));
        // The old theme player: the "dungeon" theme at once (any scene but index 0), the world theme on play.
        Assert.Contains("[Wwise] Post themeDungeon on OldSoundManager", output.Until("press Return"));
        Assert.Contains("[Wwise] Post themeWorld on OldSoundManager", output.After("press Return").Until("wait 3"));
        Assert.Contains("[Wwise] State Music_Town", output.After("wait 4.02").Until("release A"));
        string menu = output.After("press Escape").Until("wait 1");
        Assert.Matches("(?s)State Game_Paused.*State Game_MainMenu.*State Music_Menu", menu);
        // Play again inside the zone: the menu sets Exploration, then CheckWarp the zone's state.
        string resume = output.After("press Escape").After("press Return").Until("hold D");
        Assert.Matches("(?s)State Game_InGame.*State Music_Exploration.*State Music_Town", resume);
        Assert.Contains("[Wwise] State Music_Exploration", output.After("wait 4.04"));
    }

    [Fact]
    public void MapKeyShowsTheMapWhoseCameraZoomsAndDrags()
    {
        string output = GameRun.Play(Then(Play, "press M", "wait 1", "screen", "objects", "scroll 1", "objects",
            "hold Mouse0", "mouse 1 0", "release Mouse0", "objects", "press M", "wait 1.5", "screen"));
        string open = output.After("press M").Until("objects");
        Assert.Contains("[Wwise] State Game_Paused", open);
        Assert.Contains("[Wwise] Post OpenMenu on UIController", open);
        Assert.Contains("[Screen] UIScreenMap", open);
        Assert.Contains("Camera orthographicSize=495", Line(output.After("objects"), "Map Camera"));
        Assert.Contains("Camera orthographicSize=395", Line(output.After("scroll 1"), "Map Camera"));
        // Zoom 105: a drag of one unit moves the camera 50 / (105 * 0.05) the other way.
        Assert.StartsWith("Map Camera (-9.52, 50.00, 0.00)", Line(output.After("release Mouse0"), "Map Camera"));
        string closed = output.After("release Mouse0").After("press M");
        Assert.Contains("[Wwise] Post CloseMenu on UIController", closed);
        Assert.Contains("[Wwise] State Game_InGame", closed);
        Assert.DoesNotContain("UIScreenMap", closed.After("screen"));
    }

    [Fact]
    public void AmbientScriptsSoundFogBloomCursorCullingPanelsDebugAndGrassCut()
    {
        string output = GameRun.Play(Then(ToGame, "objects", "screen", "press Mouse0", "objects", "wait 0.2", "objects",
            "hold A", "wait 1.5", "release A", "objects", "hold D", "wait 1.52", "release D", "hold W", "wait 5.02",
            "release W", "wait 3", "objects", "hold W", "wait 2.02", "release W", "objects", "press N", "wait 8"));
        string tuto = output.Until("click Yes, now."), game = output.After("click Yes, now.");
        Assert.Contains("[Wwise] Post portalSound on Portal Game", tuto);
        Assert.Matches("(?s)Stop portalSound on Portal Game.*\\[Scene\\] Game", game);
        Assert.Contains("[Wwise] Post fontaineSound on Fontaine", game);
        Assert.Contains("[Wwise] Post portalSound on Portal E1", game);

        string first = game.After("objects").Until("screen");
        float ratio = Number(Line(first, "BloomFX"), "blinkRatio");
        Assert.InRange(ratio, 0f, 0.5f);
        Assert.Contains("_BlinkMask=BlinkMask", Line(first, "BloomFX"));
        Assert.Contains("cull[10]=200", Line(first, "Main Camera"));
        // Enemies' health bars fade from 20 to 25 away from the camera, villagers' name panels from 10 to 15.
        FadesWithDistance(first, "HealthBar", 20);
        FadesWithDistance(first, "UIPanel", 10);
        Assert.Contains("_Color=RGBA(1.000, 0.922, 0.016, 1.000)", Line(first, "PlayerTest"));
        // One callback a frame for each of the two enabled cameras (main and map), and no more.
        Assert.Equal(2, Regex.Matches(game.After("wait 0.2").Until("objects"), "OnRenderer").Count / 10);
        string debug = game.After("screen").Until("press Mouse0");
        Assert.Contains("[World] DebugText: Debug UI Screens\nrequestedScreens : \n\nscreenHistory : \nUIScreenInGameUI", debug);

        // An attack in the village cuts grass for 0.1 s.
        Assert.Contains("TestCutting updateCuts", Line(game.After("press Mouse0"), "Player "));
        Assert.DoesNotContain("updateCuts", Line(game.After("wait 0.2"), "Player "));
        // The marker bobs within its amplitude (0.01) of its height (2).
        var heights = Regex.Matches(game, "(?m)^Cursor .*$").Select(m => Y(m.Value)).ToList();
        Assert.All(heights, y => Assert.InRange(y, 1.99f, 2.01f));
        Assert.True(heights.Distinct().Count() > 1);

        // Walking past the Fisherman: the interaction panel over him stays opaque within 2 units of him on the ground,
        // its height above him not counted, and the Engineer's name panel fades.
        string west = game.After("release A");
        Assert.Equal(1f, Number(Line(west, "InteractionPanel"), "_Alpha"));
        Assert.Contains(west.Until("hold D").Split('\n'), l => l.StartsWith("UIPanel") && Number(l, "alpha") is > 0 and < 1);

        // The fog zone north of the village: fog ramps to 0.02 in 3 s, off once the player leaves.
        Assert.Contains("[Log] collision fog", game.After("wait 5.02"));
        Assert.InRange(Number(Line(game.After("wait 5.02"), "Main Camera"), "fog"), 0.0199f, 0.0202f);
        Assert.DoesNotContain("fog=", Line(game.After("wait 2.02"), "Main Camera"));
        // A death leaves the village through Loading: the fountain's sound stops.
        Assert.Matches("(?s)Stop fontaineSound on Fontaine.*\\[Scene\\] Loading", game.After("press N"));
    }

    // ---- Rules: a zone's exit state comes before the next zone's enter state; outside every zone play resumes in
    // Exploration.
    [Fact]
    public void ZonesSetExitBeforeTheNextEnterAndPlayOutsideAnyZoneIsExploration()
    {
        string output = GameRun.Play(Then(ToGame, "hold A", "wait 4.02", "release A", "hold W", "wait 4.04", "release W",
            "hold W", "wait 2.06", "release W", "press Escape", "wait 1", "press Return", "wait 1"));
        Assert.Contains("State Music_Town", output.After("wait 4.02").Until("release A"));
        Assert.Matches("(?s)State Music_Exploration.*State Music_Puzzles", output.After("wait 4.04").Until("release W"));
        Assert.Contains("State Music_Exploration", output.After("wait 2.06").Until("release W"));
        string resume = output.After("press Escape").After("press Return");
        Assert.Contains("State Music_Exploration", resume);
        Assert.DoesNotContain("State Music_Puzzles", resume);
    }

    // ---- Rules: the map camera's size stays within 1 to 500 and its drag within bounds set by the zoom (at zoom 5:
    // x from -833.33 to 625, z from -833.33 to 2500); a drag at zoom 0 does not stop it.
    [Fact]
    public void MapCameraClampsItsZoomAndDrag()
    {
        string output = GameRun.Play(Then(Play, "press M", "wait 1", "hold Mouse0", "mouse 10 0", "objects", "mouse -10 10",
            "objects", "mouse 0 -20", "objects", "release Mouse0", "scroll -10", "objects", "hold Mouse0", "release Mouse0",
            "scroll 10", "objects"));
        Assert.StartsWith("Map Camera (-833.33, 50.00, 0.00)", Line(output.After("mouse 10 0"), "Map Camera"));
        Assert.StartsWith("Map Camera (625.00, 50.00, -833.33)", Line(output.After("mouse -10 10"), "Map Camera"));
        Assert.StartsWith("Map Camera (625.00, 50.00, 2500.00)", Line(output.After("mouse 0 -20"), "Map Camera"));
        Assert.Contains("orthographicSize=500", Line(output.After("scroll -10"), "Map Camera"));
        Assert.Contains("orthographicSize=1", Line(output.After("scroll 10"), "Map Camera"));
    }

    // ---- Rules: the old theme player is kept across loads and a reloaded scene's copy is discarded (a death in the
    // tutorial reloads it), so the "dungeon" theme starts once.
    [Fact]
    public void OldSoundManagerStaysOneAcrossReloads()
    {
        string output = GameRun.Play(Then(Play, "press N", "wait 10", "objects"));
        Assert.Contains("[Scene] TutoIsland", output.After("press N"));
        Assert.Single(Regex.Matches(output, "Post themeDungeon on OldSoundManager"));
        Assert.Single(Regex.Matches(output.After("objects"), "(?m)^OldSoundManager "));
    }
}
