/*
 * String constants naming gameplay events, grouped by header comments into game flow, dialogue,
 * camera, player, enemy, abilities, level up, inventory, boss bar, quest, loot, item removal and
 * fishing. Nothing here runs; the values are only names.
 */
using UnityEngine;

/// <summary>
/// Most values repeat their field name, but OnPlayerBarsChanged holds OnPlayerBarChanged and
/// OnItemReceived holds OnLootReceived, so anything matching raw strings must use those values.
/// </summary>
public struct Events {
    public const string OnApplicationStart = "OnApplicationStart";
    
    //GAME INIT/EXIT
    public const string OnGameStart = "OnGameStart";
    public const string OnGameEnd = "OnGameEnd";
    public const string OnGamePause = "OnGamePause";
    public const string OnGameResume = "OnGameResume";
    public const string OnGameExitToDesktop = "OnGameExitToDesktop";
    public const string OnFadeIn = "OnFadeIn";
    public const string OnFadeOut = "OnFadeOut";
    
    //DIALOGUE
    public const string OnDialogueTriggered = "OnDialogueTriggered";
    /// <summary>
    /// Triggered and Start are distinct strings, so a listener on one never receives the other.
    /// </summary>
    public const string OnDialogueStart = "OnDialogueStart";
    
    //CAMERA
    public const string RemoveFromTargetGroupe = "RemoveFromTargetGroupe";
    
    //PLAYER
    public const string OnPlayerBarsChanged = "OnPlayerBarChanged";
    /// <summary>
    /// These pause names are separate strings from OnGamePause and OnGameResume above, so each
    /// needs its own listener.
    /// </summary>
    public const string OnPlayerEnablePause = "OnPlayerEnablePause";
    public const string OnPlayerDisablePause = "OnPlayerDisablePause";
    
    //ENEMY
    public const string OnDeathEnemy = "OnDeathEnemy";
    
    //ABILITIES
    public const string OnPlayerDeath = "OnPlayerDeath";
    /// <summary>
    /// Attack and defend each pair with an End name, while heal, item use, run, knockback and spell
    /// have none.
    /// </summary>
    public const string OnPlayerAttack = "OnPlayerAttack";
    public const string OnPlayerAttackEnd = "OnPlayerAttackEnd";
    public const string OnPlayerDefend = "OnPlayerDefend";
    public const string OnPlayerDefendEnd = "OnPlayerDefendEnd";
    public const string OnPlayerHeal = "OnPlayerHeal";
    public const string OnPlayerUseItem = "OnPlayerUseItem";
    public const string OnPlayerRun = "OnPlayerRun";
    public const string OnPlayerKnockback = "OnPlayerKnockback";
    public const string OnPlayerCastSpell = "OnPlayerCastSpell";
    public const string OnSkillUnlocked = "OnSkillUnlocked";
    
    //LEVEL UP
    public const string OnPlayerTakeEXP = "OnPlayerTakeEXP";
    public const string OnPlayerLevelUp = "OnPlayerLevelUp";
    
    //INVENTORY
    public const string OnItemsAssigned = "OnItemsAssigned";
    public const string OnItemsUsed = "OnItemsUsed";
    
    public const string OnAddChoice = "OnAddChoice";

    // Boss Bar HUD
    public const string OnEnterBossFight = "OnEnterBossFight";
    public const string OnExitBossFight = "OnExitBossFight";
    public const string OnBossHealthChanged = "OnBossHealthChanged";

    // Quest HUD
    public const string OnTrackedQuestChanged = "OnTrackedQuestChanged";

    // Loot HUD
    public const string OnItemReceived = "OnLootReceived";

    // Item Removed HUD
    public const string OnItemRemoved = "OnItemRemoved";

    // Quest Completed HUD
    public const string OnQuestCompleted = "OnQuestCompleted";

    // Fishing game logic
    public const string OnFishingStart = "OnFishingStart";
    /// <summary>
    /// The QTE start, end and spam names are separate from the overall fishing start, success and
    /// end names.
    /// </summary>
    public const string OnFishingQTE = "OnFishingQTE";
    public const string OnFishingQTEEnd = "OnFishingQTEEnd";
    public const string OnFishingQTESpam = "OnFishingQTESpam";
    public const string OnFishingSuccess = "OnFishingSuccess";
    public const string OnFishingEnd = "OnFishingEnd";
}
