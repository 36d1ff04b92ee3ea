/*
 * Plays the game end to end from scripted input. Each test passes GameRun.Play the fixed route
 * into the village, then its own presses, holds, waits, clicks and "screen" or "objects" captures.
 * It slices the returned text at those commands with After and Until and asserts on what the game
 * printed between them. Walk, Talk, Skip, Close and Fish build the reusable command runs, Play
 * joins them, and Line and Count read single lines and counts from the text. Positions in the
 * assertions follow from walking times at 5 units a second, so changing a hold or a wait moves the
 * player.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Jobs 8 (villagers), 13-16, 22, 24 and 27 in the village, reached through the tutorial's portal. The player arrives
// at the origin facing +z and walks 5 units a second; Mayor (0, 6), Engineer (6, 0), Fisherman (-6, 0), Merchant
// (0, -6), fishing spot (-3, 3), cart (-3, -3), notice board (3, -3), portal to E1 (0, -18).
public class VillageJobsTests
{
    /// <summary>
    /// The tutorial route: Return presses through its scenes, 1.5 s north (7.5 units) to its
    /// portal, E, accept, then 6 s for the village to load. Play cuts the output after this route's
    /// "click Yes, now.", so a test's own later click of that label is the next one found.
    /// </summary>
    static readonly string[] ToGame = { "wait 1", "press Return", "wait 2", "press Return", "press Return", "wait 0.2",
        "press Return", "press Return", "wait 0.2", "press Return", "press Return", "wait 1.5",
        "hold W", "wait 1.5", "release W", "press E", "wait 1", "click Yes, now.", "wait 6" };

    // Two-line scenes: each Return fills the line, then advances or closes.
    static readonly string[] Close = { "press Return", "wait 0.1", "press Return", "wait 0.1", "press Return", "wait 0.1",
        "press Return", "wait 1.5" };
    // Interact, fill the first line and show it, then close; or interact and close unseen.
    static readonly string[] Talk =
        new[] { "press E", "wait 0.5", "press Return", "wait 0.1", "screen" }.Concat(Close.Skip(2)).ToArray();
    /// <summary>
    /// Close presses Return four times, one to fill and one to advance for each of two lines. Talk
    /// presses the first Return itself and skips Close's first two entries, so it also presses four
    /// Returns in all, with a capture after the first line is filled.
    /// </summary>
    static readonly string[] Skip = new[] { "press E", "wait 0.5" }.Concat(Close).ToArray();

    /// <summary>
    /// The 2.1 s wait lets the fishing game reach its key prompt (0.5 + 1.6 s in Job27). Then come
    /// the four arrows, five Spaces, and 1.5 s for the catch to close the screen.
    /// </summary>
    static readonly string[] Fish = { "press E", "wait 2.1", "press UpArrow", "wait 0.1", "press LeftArrow", "wait 0.1",
        "press DownArrow", "wait 0.1", "press RightArrow", "wait 0.1", "press Space", "wait 0.1", "press Space", "wait 0.1",
        "press Space", "wait 0.1", "press Space", "wait 0.1", "press Space", "wait 1.5" };

    // Commands (strings or arrays) after the way to the village; the output from there.
    static string Play(params object[] parts)
    {
        var commands = new List<string>(ToGame);
        // Each part must be a string or a string array. Anything else fails the string cast.
        foreach (object p in parts) commands.AddRange(p as string[] ?? new[] { (string)p });
        return GameRun.Play(commands.ToArray()).After("click Yes, now.");
    }

    /// <summary>
    /// All keys are held together, then all are released, e.g. Walk(0.6f, "S", "A") moves
    /// diagonally for 0.6 s.
    /// </summary>
    static string[] Walk(float seconds, params string[] keys) =>
        keys.Select(k => "hold " + k).Append("wait " + seconds).Concat(keys.Select(k => "release " + k)).ToArray();

    /// <summary>
    /// Gives the first whole line that begins with `start`, or an empty string when none does.
    /// Escape keeps parentheses and brackets in names literal.
    /// </summary>
    static string Line(string output, string start) => Regex.Match(output, "(?m)^" + Regex.Escape(start) + ".*$").Value;
    /// <summary>
    /// Counts non-overlapping literal occurrences of the text.
    /// </summary>
    static int Count(string output, string text) => Regex.Matches(output, Regex.Escape(text)).Count;
    const string Mark = "[World] ExclamationMark(Clone): !";

    [Fact]
    public void Job14_MayorGreetsOnceTypesAndSaysBye()
    {
        // 0.9 s north is 4.5 units, leaving the player 1.5 units short of the Mayor at (0, 6) and
        // in reach to talk.
        string o = Play(Walk(0.9f, "W"), "screen", "objects", "press E", "wait 1", "screen", "press Return", "wait 0.1",
            "screen", "press Return", "wait 0.3", "screen", "press Return", "wait 0.1", "press Return", "wait 1.5", "press E",
            "wait 1", "screen");
        // Three exclamation marks hang over NPCs before anyone is spoken to.
        Assert.Equal(3, Count(o.Until("objects"), Mark));
        // One player: the stats that the first scene's player keeps across loads, not a second copy.
        Assert.Equal(1, Count(o.After("objects").Until("press E"), "PlayerStats ("));
        // The panel sits at the Mayor's x and z, 2.5 units up.
        Assert.StartsWith("InteractionPanel (0.00, 2.50, 6.00)", Line(o.After("objects"), "InteractionPanel"));
        string typing = o.After("press E").After("screen");
        // One second after E, the first line is still being typed: the name is shown, but the
        // sentence is not finished.
        Assert.Matches("Box/NPCName: Mayor\n  Box/Text: Welcome[^\n]*\n", typing.Until("press Return"));
        Assert.DoesNotContain("I am the Mayor.", typing.Until("press Return"));
        // The first Return fills the line out completely.
        Assert.Contains("Box/Text: Welcome to our village, traveller. I am the Mayor.", typing.After("press Return"));
        string second = typing.After("press Return").After("press Return");
        Assert.Contains("Box/Text: We ", second.Until("press Return"));
        string closing = second.After("press Return").Until("press E");
        // Closing the scene posts the Mayor's farewell sound exactly once.
        Assert.Equal(1, Count(closing, "[Wwise] Post mayorBye on Mayor"));
        // The greeting once: the next visit offers the Mayor's errand.
        Assert.Contains("ChoiceContainer/AutoButton: I will help You", second.After("press E"));
    }

    [Fact]
    public void Job14_VillagerPicksOneOfFourTopics()
    {
        // Talk gives the first visit, and the trailing E and Return open and fill a second one.
        // Each visit must show one of the four topics.
        string o = Play(Walk(1f, "W", "D"), Talk, "press E", "wait 0.5", "press Return", "wait 0.1", "screen");
        foreach (string visit in new[] { o.After("screen"), o.After("screen").After("screen") })
            Assert.Matches("Villager\n  Box/Text: (Nice weather|The slimes ate|Have you seen|The Merchant's apples)", visit);
    }

    [Fact]
    public void Job15_EngineerErrandCartAndBoard()
    {
        // 0.9 s east is 4.5 units toward the Engineer at (6, 0). He is declined once, accepted on
        // the next E, then asked again; the player goes back west, south-west to the cart, and 6
        // units east to the board before opening the quest list with J.
        string o = Play(Walk(0.9f, "D"), Talk, "press E", "wait 1", "click Not now, sorry.", "wait 1.5", "screen", "press E",
            "wait 1", "click I will help You", "wait 1.5", "screen", Talk, Walk(0.92f, "A"), Walk(0.6f, "S", "A"), Talk,
            Walk(1.2f, "D"), Skip, Talk, "press J", "wait 1", "screen");
        string notNow = o.After("click Not now, sorry.");
        // Declining closes the dialogue with no dialog box left on screen.
        Assert.DoesNotContain("UIScreenDialogBox", notNow.After("screen").Until("press E"));
        string accepted = o.After("click I will help You");
        // After accepting, one fewer mark is shown than the three at arrival.
        Assert.Equal(2, Count(accepted.After("screen").Until("press E"), Mark));
        Assert.Contains("Box/Text: Did you find the crab claws? I need four of them.", accepted.After("press E"));
        string cart = accepted.After("release A").After("press E");
        Assert.Contains("Box/NPCName: You\n  Box/Text: A broken cart lies on the road", cart);
        // The first E at the board is the skipped scene, and the second belongs to Talk, whose
        // capture shows the WANTED text.
        string board = cart.After("release D").After("press E").After("press E");
        Assert.Contains("Box/NPCName: Notice Board\n  Box/Text: WANTED", board);
        string list = board.After("press J");
        // Each board quest is listed exactly once.
        Assert.Equal(1, Count(list, "Slime Hunt\n  QuestSheet/QuestObjectives: Kill Slime: 0/5"));
        Assert.Equal(1, Count(list, "QuestTitle: Lava Slime Hunt"));
        Assert.Contains("The Broken Cart\n  QuestSheet/QuestObjectives: Talk to the Mayor", list);
        Assert.Contains("Gather Crab claws: 0/4", list);
    }

    [Fact]
    public void Job15_MayorAndFishermanTakeTheirHandInsOnceGuppiesAndSlimesAreIn()
    {
        // Slimes are met at (27, 10) with V's full-strength blow, turning north and south between blows.
        var fight = Enumerable.Repeat(Walk(0.15f, "W").Append("press Mouse0").Append("wait 0.3").Concat(Walk(0.15f, "S"))
            .Append("press Mouse0").Append("wait 0.3"), 10).SelectMany(x => x).ToArray();
        // The player sees the cart, hears the Mayor, takes the Fisherman's errand and fishes three
        // guppies. V, then 5.4 s east and 2 s north, bring the player 27 and 10 units out to the
        // slimes; ten rounds give 20 blows. The player returns 6.6 s west and 2 s south, hands in
        // at the Fisherman, then the Mayor, and opens the list.
        string o = Play(Walk(0.6f, "S", "A"), Skip, Walk(0.6f, "W", "D"), Walk(0.9f, "W"), Talk, "press J", "wait 1", "screen",
            "press J", "wait 1.5", Walk(0.9f, "S"), Walk(0.92f, "A"), Skip, "press E", "wait 1", "click I will help You",
            "wait 1.5", Talk, Walk(0.6f, "W", "D"), Fish, Fish, Fish, Walk(0.6f, "S", "A"), Talk, Walk(0.92f, "D"), "press V",
            Walk(5.4f, "D"), Walk(2, "W"), fight, Walk(6.6f, "A"), Walk(2, "S"), Talk, Walk(1.2f, "D"), Walk(1.2f, "W"), Talk,
            "press J", "wait 1", "screen");
        // The first release of W ends the walk toward the Mayor, and the next capture is his Talk.
        string mayor = o.After("release W").After("screen");
        Assert.Contains("Box/NPCName: Mayor\n  Box/Text: The supply cart, wrecked on the road?", mayor);
        Assert.Contains("The Broken Cart\n  QuestSheet/QuestObjectives: Kill Slime: 0/3", mayor.After("press J"));
        // Each capture is echoed as "> screen", so splitting there gives one chunk per capture
        // after the accept. Chunk 0 precedes the first capture.
        string[] visits = o.After("click I will help You").Split("> screen\n");
        Assert.Contains("Box/Text: For the fish jelly I first need three guppies.", visits[1]);
        Assert.Contains("Box/Text: Fine guppies! Now bring me three pieces of green slime.", visits[2]);
        // The hand-in shows each required item taken away as a negative quantity of 3.
        Assert.Contains("Guppy\n  Container/Quantity: x -3", visits[3]);
        Assert.Contains("Piece of green Slime\n  Container/Quantity: x -3", visits[3]);
        Assert.Contains("Box/Text: Everything is here.", visits[3]);
        Assert.Contains("Box/NPCName: Mayor\n  Box/Text: The road is safe again.", visits[4]);
        // Both quests are done, so the quest list has no sheets left.
        Assert.DoesNotContain("QuestSheet", visits[5]);
    }

    [Fact]
    public void Job16_BoardListsFollowsAndHudTracks()
    {
        // The Fisherman's errand is accepted, then chosen in the list and tracked with
        // AcceptQuestButton. One catch, two presses of H and a press of U follow, each with a
        // capture.
        string o = Play(Walk(0.9f, "A"), Skip, "press E", "wait 1", "click I will help You", "wait 1.5",
            "press J", "wait 1", "screen", "click Fish Jelly", "wait 0.2", "screen", "click AcceptQuestButton", "press J",
            "wait 1.5", "screen", Walk(0.6f, "W", "D"), Fish, "screen", "press H", "wait 2", "screen", "press H", "wait 2",
            "screen", "press U", "wait 0.5", "screen");
        string list = o.After("press J").After("screen");
        Assert.Contains("Fish Jelly\n  QuestSheet/QuestObjectives: Gather Guppy: 0/3", list.Until("click"));
        Assert.Contains("SelectedQuestDescription: The Fisherman needs three guppies", list.After("click Fish Jelly"));
        string hud = o.After("click AcceptQuestButton").After("screen");
        Assert.Contains("QuestTracker/QuestStatus: Gather Guppy: 0/3", hud.Until("hold W"));
        // A single catch moves the tracker from 0/3 to 1/3.
        Assert.Contains("QuestTracker/QuestStatus: Gather Guppy: 1/3", hud.After("release D").After("screen").Until("press H"));
        string hidden = o.After("press H").Until("press H");
        // After the first H the tracker and health bar are both gone from the screen.
        Assert.DoesNotContain("QuestTracker", hidden);
        Assert.DoesNotContain("HealthBar", hidden);
        Assert.Contains("QuestTracker/QuestName: Fish Jelly", o.After("press H").After("press H").Until("press U"));
        // After U the progress label reports the tracked quest as completed.
        Assert.Contains("QuestProgressLabel: Quest \"Fish Jelly\" Completed !", o.After("press U"));
    }

    [Fact]
    public void Job13_ShopSellsForGold()
    {
        // 0.9 s south is 4.5 units toward the Merchant at (0, -6). The shop opens, the potion buy
        // is tried, refused, and retried after Alpha0. The counter is read 0.2 s and 2.5 s after
        // the second buy.
        string o = Play(Walk(0.9f, "S"), "wait 0.2", "objects", "press E", "wait 1", "click I'm interested.", "wait 1", "objects",
            "click Item 2", "click BuyButton", "wait 0.2", "screen", "press Alpha0", "wait 0.2", "click BuyButton", "wait 0.3",
            "screen", "wait 2.5", "screen", "objects", "click ExitButton", "wait 1.5", "objects");
        // Near the Merchant the object dump shows his isLooking flag set.
        Assert.Contains("bools[isLooking]", Line(o.After("objects"), "Merchant"));
        string shop = o.After("click I'm interested.");
        // While the shop is open its virtual camera has priority 22 and is the live one.
        Assert.Contains("priority=22", Line(shop, "Virtual Camera Shop"));
        Assert.Contains("live=Virtual Camera Shop", shop.Until("click"));
        Assert.Contains("disabled", Line(shop, "Body (0.00, 0.00, -4.60)"));
        string refused = shop.After("click BuyButton").Until("press Alpha0");
        Assert.Contains("[Error] Not enough gold", refused);
        Assert.Contains("Screen/ItemName: Superior Health Potion\n  Screen/ItemDescription: Restores 60 health.", refused);
        // A refused buy adds nothing to the inventory.
        Assert.DoesNotContain("x 1", refused);
        string bought = shop.After("press Alpha0").After("click BuyButton");
        Assert.Contains("Container/ItemName: Superior Health Potion\n  Container/Quantity: x 1", bought);
        // Gold drops by 25 to a final 25, so the player held 50 before buying.
        Assert.Contains("Container/ItemName: Gold\n  Container/Quantity: x -25", bought);
        // 0.3 s after the buy the counter still shows a value between 30 and 49. It reaches 25
        // only by the later capture.
        Assert.Matches("GoldCounter: (4[0-9]|3[0-9]) golds", bought.Until("wait 2.5"));
        Assert.Contains("Screen/GoldCounter: 25 golds", bought.After("wait 2.5"));
        Assert.Contains("triggers[Selling]", Line(bought.After("objects"), "Merchant"));
        string exit = o.After("click ExitButton");
        // Leaving the shop drops its camera back to priority 0, gives control to the player camera
        // and re-enables the body.
        Assert.Contains("priority=0", Line(exit, "Virtual Camera Shop"));
        Assert.Contains("live=Virtual Camera Player", exit);
        Assert.DoesNotContain("disabled", Line(exit, "Body (0.00, 0.00, -4.60)"));
    }

    [Fact]
    public void Job22_PortalToE1AndBack()
    {
        // 3.5 s south is 17.5 units, reaching the portal at (0, -18). The portal is declined, then
        // accepted; in E1 the player walks 1.5 s north (7.5 units) to use the way back.
        string o = Play(Walk(3.5f, "S"), "press E", "wait 1", "screen", "click No, later.", "wait 1.5", "screen", "press E",
            "wait 1", "click Yes, now.", "wait 0.1", "objects", "wait 1.4", "screen", "wait 6", "objects", Walk(1.5f, "W"),
            "press E", "wait 1", "click Yes, now.", "wait 6", "objects");
        Assert.DoesNotContain("UIScreenDialogBox", o.After("click No, later.").After("screen").Until("press E"));
        string yes = o.After("click Yes, now.");
        // Accepting sets the music state before the first object dump.
        Assert.Contains("[Wwise] State Music_Puzzles", yes.Until("objects"));
        // The warp effect appears at the portal, about z -17.
        Assert.StartsWith("WarpVFX(Clone) (0.00, 0.00, -17.", Line(yes.After("objects"), "WarpVFX(Clone)"));
        Assert.DoesNotContain("[Screen] UIScreenInGameUI", yes.After("screen").Until("wait 6"));
        string e1 = yes.After("wait 6");
        Assert.Matches("\\[Scene\\] Loading\n(.*\n)*\\[Scene\\] E1\n", e1.Until("objects"));
        // E1 places the player at its origin.
        Assert.StartsWith("Player (0.00, 0.00, 0.00)", Line(e1.After("objects"), "Player ("));
        string back = e1.After("click Yes, now.");
        Assert.Contains("[Wwise] State Music_Exploration", back.Until("wait 6"));
        Assert.Matches("\\[Scene\\] Loading\n(.*\n)*\\[Scene\\] Game\n", back);
        // Back in the village the player stands at z -15, 3 units north of the portal.
        Assert.StartsWith("Player (0.00, 0.00, -15.00)", Line(back.After("objects"), "Player ("));
    }

    [Fact]
    public void Job8_HitVillagerSulksByTheMayor()
    {
        // 0.7 s toward the north-east villager, then one blow. The first dump comes 1.5 s later
        // and the second 9 s after that.
        string o = Play(Walk(0.7f, "W", "D"), "press Mouse0", "wait 1.5", "objects", "wait 9", "objects");
        Assert.Contains("[Wwise] Post villagerCri on Villager", o.Until("objects"));
        Assert.Contains("[Wwise] Post villagerGNEGNEGNE on Villager", o.Until("objects"));
        string sulk = o.After("objects");
        // Right after the blow the villager is angry, its effect plays and the Mayor is shown with
        // the rabbit.
        Assert.Contains("isAngry", Line(sulk, "Villager ("));
        Assert.Contains("ParticleSystem playing", Line(sulk, "AngryVFX"));
        Assert.Contains("withRabbit", Line(sulk, "Mayor ("));
        string after = sulk.After("objects");
        Assert.DoesNotContain("isAngry", Line(after, "Villager ("));
        // Nine seconds later both states have ended.
        Assert.DoesNotContain("withRabbit", Line(after, "Mayor ("));
    }

    [Fact]
    public void Job24_MayorSleepsEngineerCraftsFishermanFishes()
    {
        // 2.4 s south is 12 units, past the Merchant. Twenty-five dumps follow, one a second, to
        // catch each NPC's routine.
        string o = Play(Walk(2.4f, "S"), Enumerable.Repeat(new[] { "wait 1", "objects" }, 25).SelectMany(x => x).ToArray());
        // Each state needs to show up in at least one dump anywhere in the output, not in a
        // particular one.
        foreach (string state in new[] { "Mayor \\(.*isSleeping", "SleepVFX.*playing", "Engineer \\(.*isCrafting",
                     "Fisherman \\(.*isFishing", "FishingRod" })
            Assert.Matches("(?m)^" + state, o);
        Assert.Contains("[Wwise] Post enginerAnvil on Engineer", o);
        // The fishing rod is absent from the first dump, so it appears only later in the routine.
        Assert.DoesNotContain("FishingRod", o.After("objects").Until("objects"));
        Assert.Contains("[Wwise] Post footstepsEvent on Villager", o);
    }

    [Fact]
    public void Job27_FishingGivesAGuppy()
    {
        // The player walks north-west toward the fishing spot at (-3, 3). The start screen, the
        // key prompt, the Space prompt and the catch are each captured.
        string o = Play(Walk(0.6f, "W", "A"), "press E", "wait 0.5", "screen", "wait 1.6", "screen", "press UpArrow", "wait 0.1",
            "press LeftArrow", "wait 0.1", "press DownArrow", "wait 0.1", "press RightArrow", "wait 0.1", "screen",
            "press Space", "wait 0.1", "press Space", "wait 0.1", "press Space", "wait 0.1", "press Space", "wait 0.1",
            "press Space", "wait 0.5", "screen", "wait 1.5", "screen");
        Assert.Contains("UIScreenFishingGame\n  UIScreenFishingGame/StartLabel: Fishing!", o.After("screen").Until("wait 1.6"));
        Assert.Contains("QTEPanel/Key: Press the key!", o.After("wait 1.6").Until("press UpArrow"));
        Assert.Contains("SpacePanel/Space: Spam Space!", o.After("press RightArrow").Until("press Space"));
        // Read from after the first Space's following 0.5 s wait, i.e. once all five Spaces are
        // in.
        string caught = o.After("press Space").After("wait 0.5");
        Assert.Contains("Container/ItemName: Guppy\n  Container/Quantity: x 1", caught);
        // The fishing screen has closed by the next capture.
        Assert.DoesNotContain("UIScreenFishingGame", caught.After("screen"));
        // Back on the game screen, the health bar reads full.
        Assert.Contains("HealthBar/Number: 100/100", caught.After("wait 1.5"));
    }
}
