/*
 * Keeps the player's stats as a single instance kept across scene loads. Two endless coroutines
 * add hp and mana once per second while their regen flags are on. Update's TakeDamage turns those
 * flags back on after 10 idle seconds and fades the hit flash. IsHit applies damage, knockback
 * with a cooldown, and death with a scene change. OnSceneChanged refills hp and mana after a
 * death. Experience, level-ups and equipped consumables also live here and report through
 * EventManager.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class PlayerStat : MonoBehaviour
{
    [SerializeField]
    private Color onHitColor = Color.white;
    /// <summary>
    /// Taken from the PlayerSkillTree on the same object in Awake, so that component must be
    /// present.
    /// </summary>
    public Dictionary<string, PlayerSkillTree.Skill> skills;

    [SerializeField] private Material playerMat;

    [SerializeField]
    private AK.Wwise.Event damageSound;

    public float hpCurrent;
    public float hpMax = 100;
    public float hpRegen = 0.5f;

    public float manaCurrent;
    public float manaMax = 100;
    public float manaRegen = 1;


    public float damage = 5;
    public float magic = 5;

    public float vamp;

    /// <summary>
    /// Slot 0 holds the health consumable and slot 1 the mana one.
    /// </summary>
    private Item.Buff[] equipedItem;

    public int level = 1;

    public int experienceCurrent = 0;
    public int experienceMax = 100;

    private int skillPoints = 50;

    private bool isHit;
    private float timerProtect;

    public bool RegenHpIsActiv = false;
    public bool RegenManaIsActiv = false;

    private float timerRegenHp = 0;
    private float timerRegenMana = 0;

    public bool isTourbilol = false;

    public bool ImmunityIsActive = false;

    private bool canBeKnockback = true;

    [SerializeField]
    private float knockbackImmunityDuration = 2;


    #region SINGLETON
    public static PlayerStat Instance;

    private void Awake()
    {
        if (Instance != null)
        {
            // Destroys the duplicate's object, and stops before the regen coroutines or the scene
            // hook are set up.
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }


        // Started only by the first instance; they run for its whole life.
        StartCoroutine(RegenerationHp());
        StartCoroutine(RegenerationMana());

        hpCurrent = hpMax;
        manaCurrent = manaMax;

        // Detaching first makes this a root object, which DontDestroyOnLoad needs to keep it
        // across loads.
        transform.parent = null;
        DontDestroyOnLoad(this);

        skills = GetComponent<PlayerSkillTree>().skills;

        GameManager.isPlayerDead = false;

        InitEquipedItems();
        SceneManager.activeSceneChanged += OnSceneChanged;
    }
    #endregion

    private void OnDestroy() {
        SceneManager.activeSceneChanged -= OnSceneChanged;
    }

    private void Update()
    {
        // Runs every frame whether or not a hit occurred: it drives the hit flash and the regen
        // timers.
        TakeDamage();

        if (hpCurrent > hpMax)
        {
            hpCurrent = hpMax;
        }
        if (manaCurrent <= 0)
        {
            manaCurrent = 0;
        }

        //Debug
        if (Input.GetKeyDown(KeyCode.N))
        {
            // N deals hpMax damage, which kills unless immunity is active; V refills hp and mana
            // and sets damage to 150.
            IsHit(hpMax);
        }
        if (Input.GetKeyDown(KeyCode.V))
        {
            hpCurrent = hpMax;
            manaCurrent = manaMax;
            damage = 150;
        }
    }

    /// <summary>
    /// Ignored while immune or already dead. Only hp regen is switched off here. Zeroing the mana
    /// timer delays mana regen only if it is already off.
    /// </summary>
    public void IsHit(float _damage)
    {
        if (ImmunityIsActive || GameManager.isPlayerDead)
        {
            return;
        }

        hpCurrent -= _damage;
        isHit = true; timerProtect = 0;

        RegenHpIsActiv = false;
        timerRegenHp = 0;
        timerRegenMana = 0;

        // Knockback fires at most once per knockbackImmunityDuration (2 s by default), while
        // damage still lands in between.
        if (canBeKnockback)
        {
            Debug.Log("Sound");
            //knockback
            damageSound.Post(gameObject);
            EventManager.TriggerEvent("OnPlayerKnockback");
            StartCoroutine(KnockbackImmunity());
        }

        // Outside TutoIsland, death loads "Game" at the "Death" teleporter. Inside it, TutoIsland
        // reloads. Both fade into "Loading".
        if (hpCurrent <= 0)
        {
            hpCurrent = 0;
            GameManager.isPlayerDead = true;

            ParticleSystem[] deathParticles = PlayerController.Instance.vfxDeath.GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem system in deathParticles)
                system.Play();

            if (SceneManager.GetActiveScene() != SceneManager.GetSceneByName("TutoIsland"))
            {
                GameManager.Instance.SetTeleporter("Death");
                GameManager.Instance.SetSceneToLoad("Game");
                GameManager.isNewGame = false;
            }
            else
            {
                GameManager.Instance.SetSceneToLoad("TutoIsland");
            }

            StartCoroutine(CameraFadeEffect.FadeIn("Loading", CameraFadeEffect.defaultFadeDuration));
        }
    }

    /// <summary>
    /// Also calls OnHit every frame during the 0.5 s flash. The emission fades quadratically: at
    /// 0.25 s, t = 0.5 and the colour is scaled by 1 - 0.25 = 0.75. It is then set to black.
    /// </summary>
    private void TakeDamage()
    {
        if (isHit)
        {
            OnHit?.Invoke();
            timerProtect += Time.deltaTime;

            float t = timerProtect / 0.5f;
            Color color = onHitColor * (1 - t * t);
            playerMat.SetColor("_Emission", color);

            if (timerProtect > 0.5f)
            {
                isHit = false;
                playerMat.SetColor("_Emission", Color.black);
            }
        }

        // Regen comes back after just over 10 seconds with the flag off; hits and casts keep
        // resetting or clearing it.
        if (!RegenHpIsActiv)
        {
            timerRegenHp += Time.deltaTime;

            if (timerRegenHp > 10)
            {
                RegenHpIsActiv = true;
                timerRegenHp = 0;
            }
        }

        if (!RegenManaIsActiv)
        {
            timerRegenMana += Time.deltaTime;

            if (timerRegenMana > 10)
            {
                RegenManaIsActiv = true;
                timerRegenMana = 0;
            }
        }
    }

    private IEnumerator KnockbackImmunity()
    {
        canBeKnockback = false;
        yield return new WaitForSeconds(knockbackImmunityDuration);
        canBeKnockback = true;
    }

    /// <summary>
    /// Restores full hp and mana after a death-triggered load and clears the dead flag so IsHit
    /// works again.
    /// </summary>
    private void OnSceneChanged(Scene s1, Scene s2)
    {
        if (GameManager.isPlayerDead)
        {
            GameManager.isPlayerDead = false;
            hpCurrent = hpMax;
            manaCurrent = manaMax;
        }
    }

    public System.Action OnHit;

    public int Level
    {
        get { return level; }
    }

    public int SkillPoints
    {
        get { return skillPoints; }

        set { skillPoints = value; }
    }

    /// <summary>
    /// The event carries the total before any level-up subtracts from it, so it can exceed expMax.
    /// </summary>
    public void TakeExp(int _exp)
    {
        experienceCurrent += _exp;

        string eventName = "OnPlayerTakeEXP";
        ParamList dico = new ParamList();
        dico.Add("exp", experienceCurrent);
        dico.Add("expMax", experienceMax);

        EventManager.TriggerEvent(eventName, dico);

        LevelUp();
    }

    /// <summary>
    /// Handles at most one level per call. For example, 95/100 plus 10 gives 105, which becomes
    /// level +1 with 5/110.
    /// </summary>
    private void LevelUp()
    {
        if (experienceCurrent >= experienceMax)
        {
            level++;
            experienceCurrent -= experienceMax;
            // The cast truncates: 110 × 1.1 gives 121, and 121 × 1.1 = 133.1 gives 133.
            experienceMax = (int)(experienceMax * 1.1f);
            damage += 2;
            magic += 2;
            hpMax += 10;

            skillPoints += 1;

            string eventName = "OnPlayerLevelUp";
            ParamList dico = new ParamList();
            dico.Add("level", level);
            dico.Add("skillPoints", skillPoints);
            EventManager.TriggerEvent(eventName, dico);
        }
    }

    private IEnumerator RegenerationHp()
    {
        while (true)
        {
            if (RegenHpIsActiv)
            {
                // Min keeps hp from passing max: 99.8 of 100 with regen 0.5 gains only 0.2. While
                // regen is off the flag is checked every frame.
                hpCurrent += Mathf.Min(hpRegen, hpMax - hpCurrent);
                yield return new WaitForSeconds(1);
            }
            else
                yield return null;
        }
    }

    private IEnumerator RegenerationMana()
    {
        while (true)
        {
            if (RegenManaIsActiv)
            {
                manaCurrent += Mathf.Min(manaRegen, manaMax - manaCurrent);
                yield return new WaitForSeconds(1);
            }
            else
                yield return null;
        }
    }


    private void InitEquipedItems()
    {
        equipedItem = new Item.Buff[2];//little hardcoding

        EventManager.AddListener("OnItemsAssigned", OnItemsAssigned);
    }
    /// <summary>
    /// A later buff of the same type replaces the slot; types other than Health and Mana are
    /// ignored.
    /// </summary>
    private void OnItemsAssigned(ParamList param)
    {
        Item.Buff buff = param["buff"] as Item.Buff;

        if (buff == null)
            return;

        if (buff.BuffType == Item.Buff.Type.Health)
        {
            equipedItem[0] = buff;
        }
        else if (buff.BuffType == Item.Buff.Type.Mana)
        {
            equipedItem[1] = buff;
        }
    }
    /// <summary>
    /// Heals by the item's value capped at hpMax, uses one item, and clears the slot when none
    /// remain. It then broadcasts both slots.
    /// </summary>
    public void UseConsumableHealth()
    {
        if (equipedItem[0] != null)
        {
            hpCurrent += equipedItem[0].BuffValue;
            if (hpCurrent > hpMax)
                hpCurrent = hpMax;
            Inventory.RemoveItem(equipedItem[0], 1);
            if (Inventory.GetItemCount(equipedItem[0]) <= 0)
                equipedItem[0] = null;

            string eventName = "OnItemsUsed";
            ParamList dico = new ParamList();
            dico.Add("items", equipedItem);
            EventManager.TriggerEvent(eventName, dico);

        }
    }
    public void UseConsumableMana()
    {
        if (equipedItem[1] != null)
        {
            manaCurrent += equipedItem[1].BuffValue;
            if (manaCurrent > manaMax)
                manaCurrent = manaMax;
            Inventory.RemoveItem(equipedItem[1], 1);
            if (Inventory.GetItemCount(equipedItem[1]) <= 0)
                equipedItem[1] = null;

            string eventName = "OnItemsUsed";
            ParamList dico = new ParamList();
            dico.Add("items", equipedItem);
            EventManager.TriggerEvent(eventName, dico);
        }
    }
}
