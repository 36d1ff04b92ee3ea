/*
 * Builds a skill tree of sixteen named skills, each naming the skill it depends on, and applies
 * each skill's effect when it is unlocked. Start makes the first instance the shared Instance,
 * caches PlayerStat.Instance, and fills the skills dictionary, keyed by skill name. UnlockSkill
 * asks IsSkillUnlockable, then marks the skill, runs its Effect delegate with its Amount, and
 * spends a point. Effects either raise stats on the cached PlayerStat or raise an
 * "OnSkillUnlocked" event through EventManager with a SkillNames value.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


public class PlayerSkillTree : MonoBehaviour
{
    private PlayerStat stats;
    /// <summary>
    /// These values are sent as "skillID" in OnSkillUnlocked events, and UnlockAllSkills raises one
    /// event per member. Their order sets the numbers a float cast produces: 0 is DoubleFireBall.
    /// </summary>
    public enum SkillNames
    {
        DoubleFireBall,
        Tourbilol,
        Archangel,
        Invicibility,
        EnergyWave,
    }
    /// <summary>
    /// Members start at 1, so a SkillType left at its default value of 0 matches no named member.
    /// </summary>
    public enum SkillType
    {
        None = 1,
        PhysicalAttack,
        MagicalAttack,
        Health ,
        HealthRegen,
        Mana,
        ManaRegen, 
        NewSkill,
    }

    public class Skill
    {
        public string name;
        public string description;
        /// <summary>
        /// Must be another skill's key in the skills dictionary, or the literal "None" for a root
        /// skill; IsSkillUnlockable looks it up by that exact string.
        /// </summary>
        public string previousSkill;
        public bool isUnlocked;
        public SkillType Type;
        /// <summary>
        /// Invoked with Amount when the skill is unlocked, so Amount's meaning depends on which
        /// method is assigned here.
        /// </summary>
        public Action<float> Effect;
        public float Amount;
        
    }

    /// <summary>
    /// Keyed by Skill.name, so names must be unique: Dictionary.Add throws on a duplicate key.
    /// </summary>
    public Dictionary<string, Skill> skills = new Dictionary<string, Skill>();

    /// <summary>
    /// Set by the first PlayerSkillTree whose Start runs; later ones remove themselves.
    /// </summary>
    public static PlayerSkillTree Instance;
    private void Start()
    {
        // Destroy(this) removes only this component, not its GameObject, and the return keeps a
        // second tree from being built.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }
        
        Instance = this;
        // Read once here, so the upgrade methods use this cached reference; if it is null at this
        // point, they throw NullReferenceException.
        stats = PlayerStat.Instance;

        // Dash is the only root and starts unlocked. Three chains hang from it: Damage, Tourbilol,
        // DamageUp; Magic, LifeTrade, MagicUp; Health, Dodge, HealthUp. Each chain ends in two
        // skills that share one prerequisite.
        Skill dash = new Skill
        {
            name = "Dash",
            description = "Dash forward",
            previousSkill = "None",
            isUnlocked = true,
            Effect = UnlockAbility,
            Amount = 0
        };
        
        Skill DamageUp1 = new Skill
        {
            name = "Damage",
            description = "Increase damage",
            previousSkill = "Dash",
            isUnlocked = false,
            Type = SkillType.PhysicalAttack,
            Effect = UpgradeDamage,
            Amount = 5
        };
        
        Skill Spell1 = new Skill
        {
            name = "Tourbilol",
            description = "Spin spin spin",
            previousSkill = "Damage",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = TourbilolSpell,
            Amount = 1
        };
        
        Skill DamageUp2 = new Skill
        {
            name = "DamageUp",
            description = "Increase damage",
            previousSkill = "Tourbilol",
            isUnlocked = false,
            Type = SkillType.PhysicalAttack,
            Effect = UpgradeDamage,
            Amount = 5
        };
        
        Skill Spell2 = new Skill
        {
            name = "EnergyWave",
            description = "horizontal Slash",
            previousSkill = "DamageUp",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = EnergyWaveSpell,
            Amount = 0
        };
        
        Skill Vamp = new Skill
        {
            name = "LifeSteal",
            description = "give health back on hit",
            previousSkill = "DamageUp",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = Vampirism,
            Amount = 0.05f
        };
        
        Skill magic1 = new Skill
        {
            name = "Magic",
            description = "Increase magic",
            previousSkill = "Dash",
            isUnlocked = false,
            Type = SkillType.MagicalAttack,
            Effect = UpgradeMagic,
            Amount = 5
        };
        
        Skill LifeTrade = new Skill
        {
            name = "LifeTrade",
            description = "Trade life for mana",
            previousSkill = "Magic",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = LifeTradeMp,
            Amount = 0
        };
        
        Skill magic2 = new Skill
        {
            name = "MagicUp",
            description = "Increase magic",
            previousSkill = "LifeTrade",
            isUnlocked = false,
            Type = SkillType.MagicalAttack,
            Effect = UpgradeMagic,
            Amount = 5
        };
        
        Skill Spell3 = new Skill
        {
            name = "Double",
            description = "Double fireBall",
            previousSkill = "MagicUp",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = DoubleFireBall,
            Amount = 0
        };
        
        Skill Spell4 = new Skill
        {
            name = "Archangel",
            description = "Upgrade temporary Magic damage",
            previousSkill = "MagicUp",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = ArchangeSpell,
            Amount = 0
        };
        
        Skill health = new Skill
        {
            name = "Health",
            description = "Increase max health",
            previousSkill = "Dash",
            isUnlocked = false,
            Type = SkillType.Health,
            Effect = UpgradeHP,
            Amount = 25
        };
        
        Skill dodge = new Skill
        {
            name = "Dodge",
            description = "Improve Dodging abilities",
            previousSkill = "Health",
            isUnlocked = false,
            Type = SkillType.ManaRegen,
            Effect = UpgradeDodge,
            Amount = 10
        };
        
        Skill health2 = new Skill
        {
            name = "HealthUp",
            description = "Increase max health and regeration",
            previousSkill = "Dodge",
            isUnlocked = false,
            Type = SkillType.Health,
            Effect = UpgradeHP,
            Amount = 50
        };
        
        Skill reborn = new Skill
        {
            name = "Revive",
            description = "Revive with 50% health",
            previousSkill = "HealthUp",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = DebugSkillEffect,
            Amount = 0
        };
        
        Skill Spell5 = new Skill
        {
            name = "Immunity",
            description = "Immune to damage for 3 seconds",
            previousSkill = "HealthUp",
            isUnlocked = false,
            Type = SkillType.NewSkill,
            Effect = InvicibilitySpell,
            Amount = 0
        };

        // Insertion order matches no rule that lookups rely on, since prerequisites are resolved
        // by name when queried.
        skills.Add(dash.name, dash);
        skills.Add(DamageUp1.name, DamageUp1);
        skills.Add(Spell1.name, Spell1);
        skills.Add(DamageUp2.name, DamageUp2);
        skills.Add(Spell2.name, Spell2);
        skills.Add(Vamp.name, Vamp);
        skills.Add(magic1.name, magic1);
        skills.Add(LifeTrade.name, LifeTrade);
        skills.Add(magic2.name, magic2);
        skills.Add(Spell3.name, Spell3);
        skills.Add(Spell4.name, Spell4);
        skills.Add(health.name, health);
        skills.Add(dodge.name, dodge);
        skills.Add(health2.name, health2);
        skills.Add(reborn.name, reborn);
        skills.Add(Spell5.name, Spell5);
        
    }
    
    
    /// <summary>
    /// The float is cast to SkillNames only for the log; Dash passes 0, which prints
    /// DoubleFireBall.
    /// </summary>
    public void UnlockAbility(float skillID)
    {
        Debug.Log($"Unlocking skill: {(SkillNames)skillID}");
    }
    
    /// <summary>
    /// With 25 (Health), max and current HP both rise by 25 and regen by 0.5; with 50 (HealthUp),
    /// regen rises by 1.
    /// </summary>
    public void UpgradeHP(float amount)
    {
        stats.hpMax += amount;
        stats.hpCurrent += amount;
        stats.hpRegen += amount * 0.02f;
        
        Debug.Log($"Upgrading HP by {amount}");
    }
    
    public void UpgradeDamage(float amount)
    {
        stats.damage += amount;
        Debug.Log($"Upgrading Damage by {amount}");
    }
    
    /// <summary>
    /// Mana grows five times as fast as magic: Amount 5 adds 5 magic and 25 to both max and current
    /// mana.
    /// </summary>
    public void UpgradeMagic(float amount)
    {
        stats.magic += amount;
        stats.manaMax += amount * 5;
        stats.manaCurrent += amount * 5;
        
        Debug.Log($"Upgrading Magic by {amount}");
    }
    
    /// <summary>
    /// Only manaRegen changes; the Dodge skill passes 10.
    /// </summary>
    public void UpgradeDodge(float amount)
    {
        stats.manaRegen += amount;
        Debug.Log($"Upgrading Mana Regen by {amount}");
    }
    
    /// <summary>
    /// The LifeSteal skill passes 0.05, added to stats.vamp.
    /// </summary>
    public void Vampirism(float amount)
    {
        stats.vamp += amount;
        Debug.Log($"Upgrading Vamp by {amount}");
    }
    
    public void LifeTradeMp(float amount)
    {
    }
    
    /// <summary>
    /// The amount is ignored; the event carries only the SkillNames value under the key "skillID",
    /// and the other spell methods below follow the same pattern.
    /// </summary>
    public void DoubleFireBall(float amount)
    {
        const string eventName = "OnSkillUnlocked";
        ParamList parameters = new ParamList();
        parameters.Add("skillID", SkillNames.DoubleFireBall);
        EventManager.TriggerEvent(eventName, parameters);
    }
    
    public void ArchangeSpell(float amount)
    {
        const string eventName = "OnSkillUnlocked";
        ParamList parameters = new ParamList();
        parameters.Add("skillID", SkillNames.Archangel);
        EventManager.TriggerEvent(eventName, parameters);
    }
    
    public void TourbilolSpell(float amount)
    {
        const string eventName = "OnSkillUnlocked";
        ParamList parameters = new ParamList();
        parameters.Add("skillID", SkillNames.Tourbilol);
        EventManager.TriggerEvent(eventName, parameters);
    }
    
    public void InvicibilitySpell(float amount)
    {
        const string eventName = "OnSkillUnlocked";
        ParamList parameters = new ParamList();
        parameters.Add("skillID", SkillNames.Invicibility);
        EventManager.TriggerEvent(eventName, parameters);
    }
    
    public void EnergyWaveSpell(float amount)
    {
        const string eventName = "OnSkillUnlocked";
        ParamList parameters = new ParamList();
        parameters.Add("skillID", SkillNames.EnergyWave);
        EventManager.TriggerEvent(eventName, parameters);
    }
    
    public void TradeSpell(float amount)
    {
    }

    public void DebugSkillEffect(float amount)
    {
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException from the lookup in IsSkillUnlockable. The skill
    /// is marked before its Effect runs, and exactly one point is spent per successful unlock.
    /// </summary>
    public void UnlockSkill(string skillName)
    {
        if (IsSkillUnlockable(skillName))
        {
            var skill = skills[skillName];
            skill.isUnlocked = true;
            skill.Effect(skill.Amount);
            // Goes through PlayerStat.Instance rather than the cached stats field.
            PlayerStat.Instance.SkillPoints--;
        }
    }
    
    public void UnlockAllSkills()
    {
        // Every skill still locked is marked unlocked and its Effect runs once, and no skill points
        // change.
        foreach (var entry in skills)
        {
            // Skipping already-unlocked skills keeps effects like UpgradeHP from applying a second
            // time to the same skill.
            if (entry.Value.isUnlocked)
                continue;
            entry.Value.isUnlocked = true;
            entry.Value.Effect(entry.Value.Amount);
        }
        
        // Raises OnSkillUnlocked for every SkillNames member whether or not a matching skill was
        // just unlocked, so a spell whose Effect ran in the loop above fires its event twice.
        foreach (SkillNames skillID in Enum.GetValues(typeof(SkillNames)))
        {
            const string eventName = "OnSkillUnlocked";
            var parameters = new ParamList();
            parameters.Add("skillID", skillID);
            EventManager.TriggerEvent(eventName, parameters);
        }
    }

    /// <summary>
    /// Example: "Damage" is unlockable once Dash is unlocked and Damage itself is not; "LifeSteal"
    /// and "EnergyWave" both open once DamageUp is unlocked. Both the skill name and its
    /// prerequisite name must be keys, or the indexer throws.
    /// </summary>
    public bool IsSkillUnlockable(string skillName)
    {
        string prereqSkillName = skills[skillName].previousSkill;
        // "None" marks a root skill, which needs only to still be locked.
        if (prereqSkillName == "None")
        {
            return !skills[skillName].isUnlocked;
        }
            
        return skills[prereqSkillName].isUnlocked && !skills[skillName].isUnlocked;
    }
}
