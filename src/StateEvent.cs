/// <summary>
/// String constants naming state-change events: OnStateChanged and OnWorldStateChanged, then eleven
/// enter/exit pairs. The first four pairs cover main menu, in-game, paused and game over; six
/// prefixed World cover exploration, combat, town, dungeon, boss and dialogue, and the last covers
/// cutscenes. Every value equals its field name. Being const, the strings are copied into each use
/// at compile time, so a changed value only reaches code that is recompiled.
/// </summary>
public struct StateEvent {
    public const string OnStateChanged = "OnStateChanged";
    public const string OnWorldStateChanged = "OnWorldStateChanged";

    public const string OnEnterMainMenu = "OnEnterMainMenu";
    public const string OnExitMainMenu = "OnExitMainMenu";

    public const string OnEnterInGame = "OnEnterInGame";
    public const string OnExitInGame = "OnExitInGame";

    public const string OnEnterPaused = "OnEnterPaused";
    public const string OnExitPaused = "OnExitPaused";

    public const string OnEnterGameOver = "OnEnterGameOver";
    public const string OnExitGameOver = "OnExitGameOver";

    public const string OnEnterWorldExploration = "OnEnterWorldExploration";
    public const string OnExitWorldExploration = "OnExitWorldExploration";

    public const string OnEnterWorldCombat = "OnEnterWorldCombat";
    public const string OnExitWorldCombat = "OnExitWorldCombat";

    public const string OnEnterWorldTown = "OnEnterWorldTown";
    public const string OnExitWorldTown = "OnExitWorldTown";

    public const string OnEnterWorldDungeon = "OnEnterWorldDungeon";
    public const string OnExitWorldDungeon = "OnExitWorldDungeon";

    public const string OnEnterWorldBoss = "OnEnterWorldBoss";
    public const string OnExitWorldBoss = "OnExitWorldBoss";

    public const string OnEnterWorldDialogue = "OnEnterWorldDialogue";
    public const string OnExitWorldDialogue = "OnExitWorldDialogue";

    public const string OnEnterCutscene = "OnEnterCutscene";
    public const string OnExitCutscene = "OnExitCutscene";
}
