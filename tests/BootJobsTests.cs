/*
 * Drives the game through GameRun.Play, one new process per test, and checks the printed log
 * between command echoes: Wwise lines, screen dumps and object dumps. After and Until cut the
 * output at the first echo of a command. Where a command repeats, chained After calls reach the
 * later one.
 */
using System.Text.RegularExpressions;
using Xunit;

// Jobs 2 to 6: boot and title, play, settings, quit and the return key, run through the start's scenes.
public class BootJobsTests
{
    /// <summary>
    /// Returns the first whole line that begins with the given text, matched anywhere in the output
    /// because of the multiline flag. With no such line it returns an empty string, so any Contains
    /// check on it then fails.
    /// </summary>
    static string Line(string output, string start) => Regex.Match(output, "(?m)^" + Regex.Escape(start) + ".*$").Value;

    [Fact]
    public void BootShowsTheTitleWithMenuMusicAndTheStudioTextFading()
    {
        // The objects dumps fall at about 0.9 s, 3 s and 5 s, and each is checked for the text's
        // alpha and the live camera. The screen dump lets the test read the title's prompt.
        string output = GameRun.Play("wait 0.9", "objects", "wait 2.1", "objects", "screen", "wait 2", "objects", "press I", "wait 1",
            "screen");
        // The loading scene has to be printed before TutoIsland. The singleline flag lets the
        // match span the lines between them.
        Assert.Matches("(?s)\\[Scene\\] Loading.*\\[Scene\\] TutoIsland", output);
        // Every check on the title's audio uses only what came after the first wait, while the
        // bank load may be printed at any time.
        string title = output.After("wait 0.9");
        Assert.Contains("[Wwise] Load bank Main", output);
        Assert.Contains("[Wwise] State Game_MainMenu", title);
        Assert.Contains("[Wwise] State Music_Menu", title);
        Assert.Contains("[Wwise] Post MainMusic_Play", title);
        Assert.Contains("[Wwise] SetRTPCValue MusicVolume=50", title);
        // The trailing newline makes "alpha=0" match only a zero alpha, not 0.4 or 0.1.
        Assert.Contains("TextMeshProUGUI alpha=0\n", output.After("wait 0.9").Until("wait 2.1"));
        Assert.Contains("live=Virtual Camera Start", output.After("wait 0.9").Until("wait 2.1"));
        Assert.Contains("TextMeshProUGUI alpha=0.4", output.After("wait 2.1").Until("screen"));
        // After looks for "> wait 2" followed by a newline, so the earlier "wait 2.1" echo does
        // not match it.
        Assert.Contains("TextMeshProUGUI alpha=0.1", output.After("wait 2"));
        Assert.Contains("live=Virtual Camera Start", output.After("wait 2.1").Until("screen"));
        Assert.Contains("UIScreenMainMenu/PressKey: Press Enter to start", output.After("screen"));
        // The title leads only to the game and the settings: the inventory key does nothing there.
        Assert.DoesNotContain("UIScreenInventory", output.After("press I"));
    }

    [Fact]
    public void StartGameShowsTheHudThenTheOpeningDialogue()
    {
        // The first screen, 1 s after Return, shows the HUD. The second, 2 s later, shows the
        // opening dialogue. Each later Return is followed by a 0.1 s wait and a screen.
        string output = GameRun.Play("wait 1", "press Return", "wait 1", "screen", "objects", "wait 2", "screen",
            "press Return", "wait 0.1", "screen", "press Return", "wait 0.1", "screen");
        // Holds the dump taken before "objects", so only the first screen after the game starts.
        string hud = output.After("screen").Until("objects");
        Assert.DoesNotContain("UIScreenMainMenu", hud);
        Assert.Contains("HealthBar/Number: 100/100", hud);
        Assert.Contains("ManaBar/Number: 100/100", hud);
        Assert.Contains("[Wwise] State Game_InGame", output);
        Assert.Contains("[Wwise] State Music_Exploration", output);
        // In game the player camera has priority 20. The menu test below expects 0 there.
        Assert.Contains("priority=20", Line(output.After("objects"), "Virtual Camera Player"));
        // The second After skips to the screen taken after the 2 s wait, where the dialogue's
        // first line is complete.
        string dialogue = output.After("objects").After("screen");
        Assert.Contains("Box/Text: Wake up... Protector, wake up.", dialogue.Until("press Return"));
        // Return on a whole line moves to the next one, typed a letter at a time; Return again fills it.
        string next = dialogue.After("press Return");
        // The screen taken 0.1 s after the first Return shows no Box/Text line yet.
        Assert.DoesNotContain("Box/Text", next.Until("press Return"));
        Assert.Contains("Box/Text: Where am I? My head is spinning.", next.After("press Return"));
    }

    [Fact]
    public void SettingsSlidersSetTheVolumesAndReturnGoesBackToTheMenu()
    {
        // Each slider value is checked against the RTPC line printed between its own command and
        // the next one.
        string output = GameRun.Play("wait 1", "click SettingsButton", "wait 1", "screen", "slide Volume 60", "slide SFX 30",
            "click ReturnToMenuButton", "wait 2", "screen");
        Assert.Contains("[Screen] UIScreenSettings", output.After("click SettingsButton").Until("slide Volume 60"));
        Assert.Contains("[Wwise] SetRTPCValue MusicVolume=60", output.After("slide Volume 60").Until("slide SFX 30"));
        Assert.Contains("[Wwise] SetRTPCValue SFXVolume=30", output.After("slide SFX 30"));
        string back = output.After("click ReturnToMenuButton");
        // After going back, the dump must show the main menu's buttons and no settings screen.
        Assert.DoesNotContain("UIScreenSettings", back.After("screen"));
        Assert.Contains("UIScreenMainMenu/SettingsButton", back.After("screen"));
    }

    [Fact]
    public void QuitButtonEndsTheRun()
    {
        string output = GameRun.Play("wait 1", "click QuitButton", "wait 1", "screen");
        // Once the game quits it reads no further input, so the "wait 1" that follows is never
        // echoed.
        Assert.DoesNotContain("> wait 1\n", output.After("click QuitButton"));
    }

    [Fact]
    public void ReturnKeyOpensTheMenuFromTheGameAndGoesBackToTheGameFromOtherScreens()
    {
        // Boots, reads through the opening dialogue, and then opens the menu with Escape. Next it
        // returns to the game, opens the inventory and closes it with Escape, then opens the shop
        // with B and closes it with Escape.
        string output = GameRun.Play("wait 1", "press Return", "wait 3", "press Return", "press Return", "wait 0.2",
            "press Return", "press Return", "wait 0.2", "press Return", "press Return", "wait 1.5",
            "press Escape", "wait 1", "screen", "objects", "press Return", "wait 1", "press I", "wait 1", "screen",
            "press Escape", "wait 1.5", "screen", "objects", "press B", "wait 1", "press Escape", "wait 1.5", "screen");
        // Holds the output between the first Escape and the next Return, including that stretch's
        // screen and objects dumps.
        string menu = output.After("press Escape").Until("press Return");
        Assert.Contains("[Wwise] State Game_MainMenu", menu);
        Assert.Contains("UIScreenMainMenu/PressKey", menu);
        // On the menu the player camera drops to priority 0 and is not the live camera.
        Assert.Contains("priority=0", Line(menu, "Virtual Camera Player"));
        Assert.DoesNotContain("live=Virtual Camera Player", menu);
        Assert.Contains("[Screen] UIScreenInventory", output.After("press I").Until("press Escape"));
        // The second Escape closes the inventory, which must put the game state back and restore
        // the HUD and the camera's priority of 20.
        string game = output.After("press I").After("press Escape");
        Assert.Contains("[Wwise] State Game_InGame", game);
        Assert.DoesNotContain("UIScreenInventory", game.After("screen"));
        Assert.Contains("HealthBar/Number: 100/100", game.After("screen"));
        Assert.Contains("priority=20", Line(game, "Virtual Camera Player"));
        // The tutorial has no shop camera: Escape still closes the shop.
        Assert.DoesNotContain("UIScreenShopUI", output.After("press B").After("screen"));
    }
}
