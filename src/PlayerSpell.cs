/*
 * Reads spell input each frame and runs the player's abilities: single and double fireball, spin
 * attack (Tourbilol), magic buff (Archange), immunity and slash. Each spell clears its canCast
 * flag, and a delay coroutine sets it again after the cooldown and broadcasts "OnPlayerCastSpell"
 * with the skill id and cooldown. Fireball casts only rotate the player and record
 * fireballHitPoint. SpawnFireball and SpawnSecondFireball then read that point, so the aim must be
 * taken before they run. Holding LeftControl with Spell3 or Spell4 cancels that spell's cooldown
 * instead of casting.
 */
using UnityEngine;

public class PlayerSpell : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabFireBall;

    [SerializeField]
    private GameObject prefabSlash;

    [SerializeField]
    private Transform spawnMagic;

    private bool canCastFireBall = true;
    private bool canCastArchange = true;
    private bool canCastImmunity = true;
    private bool canCastTourbilol = true;
    private bool canCastSlash = true;

    /// <summary>
    /// Cooldown in seconds; the reset path sends it negated, which is -60 with this default.
    /// </summary>
    public float archangeDelay = 60;
    public float immunityDelay = 60;

    /// <summary>
    /// Aim target shared by every cast path and the spawn methods; each cast overwrites it.
    /// </summary>
    private Vector3 fireballHitPoint = Vector3.zero;

    [SerializeField]
    private AK.Wwise.Event FireBall;

    [SerializeField]
    private AK.Wwise.Event Spin;

    [SerializeField]
    private AK.Wwise.Event Shield;

    [SerializeField]
    private AK.Wwise.Event Slash;

    [SerializeField]
    private ParticleSystem[] vfxTourbilol;

    private PlayerController player;
    private float costFireball;
    private float initialMagie;

    private int layerMask;
    [SerializeField]
    private SphereCollider tourbilolCollider;

    [SerializeField]
    private PlayerSounds playerSounds;

    /// <summary>
    /// Set by the double cast so that SpawnSecondFireball fires exactly once per cast.
    /// </summary>
    private bool spawnSecondFireball;

    [SerializeField]
    private ParticleSystem archangeParticles;

    [SerializeField]
    private GameObject invicibilityBubble;

    void Start()
    {
        costFireball = 10;
        initialMagie = PlayerStat.Instance.magic;
        player = GetComponent<PlayerController>();

        // Builds a mask of every layer except 3: 1 << 3 sets only bit 3 and ~ flips all bits.
        layerMask = 1 << 3;
        layerMask = ~layerMask;

        // A knockback calls KnockBack, which makes fireballs castable again; OnDestroy
        // unsubscribes the same handler.
        EventManager.AddListener("OnPlayerKnockback", KnockBack);
    }
    private void OnDestroy()
    {
        EventManager.RemoveListener("OnPlayerKnockback", KnockBack);
    }

    void Update()
    {
        // Rotate sets blockInputs, so no spell is read while the player is turning after a cast.
        if (player.blockInputs || player.paused)
            return;

        // The return below means no normal cast is read on a frame with LeftControl held.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            if (Inputs.GetKeyDown(ActionKey.Spell3))
            {
                if (PlayerSkillTree.Instance.skills["Archangel"].isUnlocked)
                {
                    // Stopping by name reaches ArchangeDelay, which is started by name.
                    StopCoroutine("ArchangeDelay");

                    canCastArchange = true;

                    TriggerSpellEvent((int)PlayerSkillTree.SkillNames.Archangel, -archangeDelay);
                }
            }
            if (Inputs.GetKeyDown(ActionKey.Spell4))
            {
                if (PlayerSkillTree.Instance.skills["Immunity"].isUnlocked)
                {
                    // Stopping the coroutine by name works because ImmunityDelay is started by
                    // name; the flag is then set so the spell is castable at once.
                    StopCoroutine("ImmunityDelay");

                    canCastImmunity = true;

                    TriggerSpellEvent((int)PlayerSkillTree.SkillNames.Invicibility, -immunityDelay);
                }
            }
            return;
        }

        //Boule de feu
        if (Inputs.GetKeyDown(ActionKey.Attack) && player.aimActiv && PlayerStat.Instance.manaCurrent >= costFireball && canCastFireBall)
        {
            // Mana is checked here against one cost of 10 but only taken in SpawnFireball.
            FireBall.Post(gameObject);
            player.anim.SetTrigger("Magie");

            // Stays false until OnAnimationMagieEnd runs at the end of the animation or a
            // knockback arrives.
            canCastFireBall = false;

            // PlayerStat.TakeDamage turns mana regen back on once its timer passes 10 seconds.
            PlayerStat.Instance.RegenManaIsActiv = false;

            // The ray goes from the camera through the screen centre, where the crosshair sits.
            Vector3 mousePos = new Vector3(Screen.width / 2, Screen.height / 2, 0);

            Ray ray = Camera.main.ScreenPointToRay(mousePos);

            // Zeroing y keeps the turn around the vertical axis only; the aim height comes from
            // the raycast.
            Vector3 orientation = ray.direction;
            orientation.y = 0;
            StartCoroutine(Rotate(orientation.normalized));

            // Layer 3 and triggers are ignored; a miss aims at a point 1000 units along the
            // camera's forward.
            if (Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity, layerMask, QueryTriggerInteraction.Ignore))
            {
                fireballHitPoint = hit.point;
            }
            else
            {
                fireballHitPoint = Camera.main.transform.position + Camera.main.transform.forward * 1000;
            }
        }

        // Needs mana for two casts, 20 at a cost of 10. Each fireball spawned later deducts its
        // own 10.
        if (Inputs.GetKeyDown(ActionKey.Spell1) && PlayerSkillTree.Instance.skills["Double"].isUnlocked && PlayerStat.Instance.manaCurrent >= costFireball * 2 && canCastFireBall)
        {
            TriggerSpellEvent((int)PlayerSkillTree.SkillNames.DoubleFireBall, 2);

            player.anim.SetTrigger("Magie");

            canCastFireBall = false;

            PlayerStat.Instance.RegenManaIsActiv = false;

            Vector3 mousePos = new Vector3(Screen.width / 2, Screen.height / 2, 0);

            Ray ray = Camera.main.ScreenPointToRay(mousePos);

            Vector3 orientation = ray.direction;
            orientation.y = 0;
            StartCoroutine(Rotate(orientation.normalized));

            if (Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity, layerMask, QueryTriggerInteraction.Ignore))
            {
                fireballHitPoint = hit.point;
            }
            else
            {
                fireballHitPoint = Camera.main.transform.position + Camera.main.transform.forward * 1000;
            }

            // Lets SpawnSecondFireball add the second projectile; the flag is cleared after it
            // fires.
            spawnSecondFireball = true;
        }

        if (Inputs.GetKeyDown(ActionKey.Spell2) && PlayerSkillTree.Instance.skills["Tourbilol"].isUnlocked && canCastTourbilol)
        {
            Spin.Post(gameObject);
            // This flag is set at the key press; the Tourbilol coroutine clears it when the spin
            // ends.
            PlayerStat.Instance.isTourbilol = true;
            StartCoroutine(Tourbilol());
        }

        // This check and the reset path both read the skill key "Archangel".
        if (Inputs.GetKeyDown(ActionKey.Spell3) && PlayerSkillTree.Instance.skills["Archangel"].isUnlocked && canCastArchange)
        {
            StartCoroutine(Archange());
        }

        if (Inputs.GetKeyDown(ActionKey.Spell4) && PlayerSkillTree.Instance.skills["Immunity"].isUnlocked && canCastImmunity)
        {
            Shield.Post(gameObject);
            StartCoroutine(Immunity());
        }

        // Unlike the fireball, the slash spawns right away and does not lock further casts through
        // canCastFireBall.
        if (Inputs.GetKeyDown(ActionKey.Spell5) && PlayerSkillTree.Instance.skills["EnergyWave"].isUnlocked && canCastSlash && player.aimActiv)
        {
            Slash.Post(gameObject);
            player.anim.SetTrigger("Slash");

            Vector3 mousePos = new Vector3(Screen.width / 2, Screen.height / 2, 0);

            Ray ray = Camera.main.ScreenPointToRay(mousePos);

            Vector3 orientation = ray.direction;
            orientation.y = 0;
            // A 0.5 s minimum block, against 0.9 s for fireballs.
            StartCoroutine(Rotate(orientation.normalized, 0.5f));

            if (Physics.Raycast(ray, out RaycastHit hit, float.PositiveInfinity, layerMask, QueryTriggerInteraction.Ignore))
            {
                fireballHitPoint = hit.point;
            }
            else
            {
                fireballHitPoint = Camera.main.transform.position + Camera.main.transform.forward * 1000;
            }

            SpawnSlash();

            StartCoroutine(SlashDelay());
        }

    }

    /// <summary>
    /// Blocks input until RotateOrientation reports the turn done, subtracting each frame's time
    /// from the minimum. It then waits out what is left: a 0.3 s turn with the 0.9 s default waits
    /// another 0.6 s, while a turn longer than 0.9 s waits nothing. Aim is dropped unless the Aim
    /// key is still held.
    /// </summary>
    private System.Collections.IEnumerator Rotate(Vector3 _orientation, float minTimerBlockInputs = 0.9f)
    {
        player.blockInputs = true;

        while (!player.RotateOrientation(_orientation))
        {
            minTimerBlockInputs -= Time.deltaTime;
            yield return null;
        }

        if (minTimerBlockInputs > 0)
        {
            yield return new WaitForSeconds(minTimerBlockInputs);
        }

        player.blockInputs = false;

        if (!Inputs.GetKey(ActionKey.Aim))
            player.DeactiveAim();
    }

    /// <summary>
    /// Damage is the magic stat at spawn time, so an active Archange boost counts.
    /// </summary>
    private void SpawnFireball()
    {
        playerSounds.PlayFireBallSound();

        Vector3 orientation = fireballHitPoint - spawnMagic.position;
        orientation.Normalize();

        GameObject fireBall = Instantiate(prefabFireBall, spawnMagic.position, spawnMagic.rotation);
        fireBall.GetComponent<FireBalls>().damage = PlayerStat.Instance.magic;
        fireBall.transform.forward = orientation;

        PlayerStat.Instance.manaCurrent -= costFireball;
    }

    /// <summary>
    /// Damage comes from the physical damage stat, not magic. canCastSlash stays false until
    /// SlashDelay ends.
    /// </summary>
    private void SpawnSlash()
    {
        Vector3 orientation = fireballHitPoint - spawnMagic.position;
        orientation.Normalize();

        GameObject fireBall = Instantiate(prefabSlash, spawnMagic.position, spawnMagic.rotation);
        fireBall.GetComponent<FireBalls>().damage = PlayerStat.Instance.damage;
        fireBall.transform.forward = orientation;

        canCastSlash = false;
    }

    /// <summary>
    /// Does nothing unless a double cast set the flag, so repeated calls spawn at most one extra
    /// fireball.
    /// </summary>
    private void SpawnSecondFireball()
    {
        if (spawnSecondFireball)
        {
            SpawnFireball();
            spawnSecondFireball = false;
        }
    }

    private void OnAnimationMagieEnd()
    {
        canCastFireBall = true;
    }

    /// <summary>
    /// With magic at 10, the buff gives 15 and then removes 5, leaving 10. A level-up during the
    /// buff ends at 17 - 5 = 12. The cooldown starts by name so the LeftControl reset can stop it.
    /// </summary>
    private System.Collections.IEnumerator Archange()
    {
        canCastArchange = false;
        // Raises the magic the player has when casting by half and takes that half back when the buff
        // ends, so magic gained meanwhile stays.
        initialMagie = PlayerStat.Instance.magic;
        float boost = initialMagie * 0.5f;
        PlayerStat.Instance.magic = initialMagie * 1.5f;
        archangeParticles.Play();

        yield return new WaitForSeconds(5);

        PlayerStat.Instance.magic -= boost;

        StartCoroutine("ArchangeDelay");
    }

    private System.Collections.IEnumerator ArchangeDelay()
    {
        // The cooldown is broadcast before the wait so listeners learn it when the cooldown
        // starts.
        TriggerSpellEvent((int)PlayerSkillTree.SkillNames.Archangel, archangeDelay);

        yield return new WaitForSeconds(archangeDelay);

        canCastArchange = true;
    }

    /// <summary>
    /// For 3 seconds PlayerStat.IsHit ignores all damage because ImmunityIsActive is set; the
    /// cooldown starts only after that.
    /// </summary>
    private System.Collections.IEnumerator Immunity()
    {
        PlayerStat.Instance.ImmunityIsActive = true;
        invicibilityBubble.SetActive(true);

        canCastImmunity = false;

        yield return new WaitForSeconds(3);

        PlayerStat.Instance.ImmunityIsActive = false;
        invicibilityBubble.SetActive(false);

        StartCoroutine("ImmunityDelay");
    }

    private System.Collections.IEnumerator ImmunityDelay()
    {
        TriggerSpellEvent((int)PlayerSkillTree.SkillNames.Invicibility, immunityDelay);

        yield return new WaitForSeconds(immunityDelay);

        canCastImmunity = true;
    }

    /// <summary>
    /// Packs the skill id and cooldown into a ParamList under the keys "skillID" and "CD".
    /// </summary>
    private void TriggerSpellEvent(int skillID, float cooldown)
    {
        string eventName = "OnPlayerCastSpell";
        ParamList dico = new ParamList();
        dico.Add("skillID", skillID);
        dico.Add("CD", cooldown);

        EventManager.TriggerEvent(eventName, dico);
    }

    #region Tourbilol

    /// <summary>
    /// Hits every collider on layer 7 inside the sphere for a sixth of the damage stat, and each
    /// one must carry an IDamageable. Each enemy hit also heals by dmg × vamp: damage 6 and vamp
    /// 0.5 give 1 damage and +0.5 hp per enemy per tick.
    /// </summary>
    private void TourbilolDamage()
    {
        float dmg = PlayerStat.Instance.damage / 6;
        Collider[] col = Physics.OverlapSphere(tourbilolCollider.transform.position, tourbilolCollider.radius, 1 << 7);
        for (int i = 0; i < col.Length; i++)
        {
            col[i].GetComponent<IDamageable>().applyDamage(dmg); 
            PlayerStat.Instance.hpCurrent += dmg * PlayerStat.Instance.vamp;
        }
    }

    /// <summary>
    /// Spins for 3 seconds. A damage tick happens once more than 0.3 s has built up, so the first
    /// tick is not on the first frame. The 3-second cooldown starts only after the spin and its
    /// particles stop.
    /// </summary>
    private System.Collections.IEnumerator Tourbilol()
    {
        float timerTourbilol = 0;
        float timerTourbilolDamage = 0;

        canCastTourbilol = false;

        player.anim.SetBool("Tourbilol bool", true);

        foreach (ParticleSystem ps in vfxTourbilol)
        {
            ps.Play();
        }

        while (timerTourbilol < 3)
        {

            if (timerTourbilolDamage > 0.3f)
            {
                TourbilolDamage();
                timerTourbilolDamage = 0;
            }
            timerTourbilol += Time.deltaTime;
            timerTourbilolDamage += Time.deltaTime;

            yield return null;
        }

        player.anim.SetBool("Tourbilol bool", false);
        PlayerStat.Instance.isTourbilol = false;

        foreach (ParticleSystem ps in vfxTourbilol)
        {
            ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        StartCoroutine(TourbilolDelay());
    }

    private System.Collections.IEnumerator TourbilolDelay()
    {
        TriggerSpellEvent((int)PlayerSkillTree.SkillNames.Tourbilol, 3);

        yield return new WaitForSeconds(3);

        canCastTourbilol = true;
    }


    #endregion

    private System.Collections.IEnumerator SlashDelay()
    {
        TriggerSpellEvent((int)PlayerSkillTree.SkillNames.EnergyWave, 3);

        yield return new WaitForSeconds(3);

        canCastSlash = true;
    }

    /// <summary>
    /// The knockback payload is ignored; it only ends the magic-cast lock.
    /// </summary>
    public void KnockBack(ParamList param)
    {
        OnAnimationMagieEnd();
    }
}
