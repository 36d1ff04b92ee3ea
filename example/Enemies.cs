/*
 * Builds the enemy content of the scenes: the tutorial and village patrols and clams, the goblin
 * dungeon, and the two boss arenas. The three arena scenes start from Arrival, which lays down the
 * scene's common parts and returns the player that the bosses target. Patrol and Clam both go
 * through Enemy for the shared body, health bar and rewards. They then add an Animator whose clips
 * carry the named animation events, and last the behaviour component, whose serialised fields are
 * set from name and value pairs. Vfx, Shot and Zone are called once per use, so no effect or shot
 * prefab is shared between calls; only the damage pop-up is registered once under a resource path.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static Build;

// The enemies: patrols of slimes, lava slimes, crabs and goblins, the clams, and the two bosses' arenas, with the
// clips whose events the code waits for and the prefabs it spawns.
public static partial class Scenes
{
    static partial void TutoEnemies()
    {
        // With count 2 the angles are 0 and π, so the two slimes stand at local (2,0,0) and
        // (-2,0,0) around (15,0,15).
        Patrol<Slime>("SlimePatrol", V(15, 0, 15), 1, 2, "Piece of green Slime");
    }

    static partial void GameEnemies()
    {
        Patrol<Slime>("SlimePatrol", V(30, 0, 15), 1, 5, "Piece of green Slime");
        Patrol<SlimeBoue>("SlimeBouePatrol", V(-30, 0, 15), 2, 3, "Piece of orange Slime");
        Patrol<Crabibi>("CrabibiPatrol", V(15, 0, -30), 1, 4, "Crab claws");
        // Clams have no parent and no PatrolManager; each acts on its own.
        Clam("Palourde0", V(-20, 0, -30));
        Clam("Palourde1", V(-26, 0, -34));
        Clam("Palourde2", V(-20, 0, -38));
    }

    // What a dungeon or arena holds first: the managers, the cameras, the ground (its splat layer), the tutorial's
    // fallback teleporter and the arrival one, and the player standing on them.
    static GameObject Arrival(int ground, string teleporter, Vector3 at)
    {
        // Cameras and Terrain must exist before Player, which sets Follow on the virtual cameras
        // it finds and hands PlayerSounds the first Terrain in the scene.
        Managers();
        Cameras(false);
        Terrain(ground);
        Obj("TeleporterTuto", at);
        Obj(teleporter, at);
        return Player(at);
    }

    // E1: a goblin patrol and the portal back to the village.
    static partial void Dungeon()
    {
        Arrival(3, "TeleporterE1", V(0, 0, 0));
        // A null loot leaves the goblins' RewardList with only the gold entry.
        Patrol<GobelinSword>("GobelinPatrol", V(0, 0, -20), 2, 3, null);
        DungeonPortal();
    }

    static partial void KingSlimeArena()
    {
        var player = Arrival(0, "TeleporterKingSlime", V(0, 0, -20));
        // Four waypoints at the corners of a 24-wide square round the origin, named WayPoint0 to
        // WayPoint3 by their index.
        var points = new[] { V(12, 0, 12), V(-12, 0, 12), V(12, 0, -12), V(-12, 0, -12) }
            .Select((p, i) => Obj("WayPoint" + i, p).transform).ToList();
        // Boss centres the 4×4×4 box at y 2, so it spans y 0 to 4 above the boss's origin.
        var king = Boss("KingSlime", V(0, 0, 10), 7, V(4, 4, 4));
        var anim = king.Add<Animator>();
        foreach (string clip in new[] { "attaque1", "attaque2", "ishit", "isDead" }) anim.StandInClip(clip, 0.5f);
        // The arguments are evaluated before KingSlime is added, so the zone, shot and jump
        // prefabs exist first, and mesh finds the Body renderer that Boss created.
        king.Add<KingSlime>("KingZonePrefab", Zone<BoueZone>("BoueZone", 6), "ShotKing", Shot("ShotKing", false),
            "KingJumpPrefab", Zone<KingJump>("KingJump", 4), "m_playerTarget", player.transform, "m_wayPoint", points,
            "mesh", king.GetComponentInChildren<SkinnedMeshRenderer>());
        // The scene's intro timeline, its one signal calling StartUICoroutine.
        var intro = Obj("IntroTimeline");
        // GetComponent<KingSlime> relies on the Add above having run; StartBossFight runs when
        // ShowUIName raises onIntroEnd.
        intro.Add<ShowUIName>().onIntroEnd.AddListener(king.GetComponent<KingSlime>().StartBossFight);
        var timeline = intro.Add<Animator>();
        timeline.StandInClip("Play", 1f, (0.5f, "StartUICoroutine"));
        // The trigger starts the one-second Play clip, whose event half-way through calls
        // StartUICoroutine.
        timeline.SetTrigger("Play");
    }

    static partial void CrabibossArena()
    {
        var player = Arrival(1, "TeleporterCrabiboss", V(0, 0, -9));
        // The sand floor the rocks break on, and the walls that stop a charge.
        Obj("Ground", V(0, -0.6f, 0)).Add<BoxCollider>().size = V(100, 1, 100);
        // Walls at x ±40 (x not 0) get V(1,4,80), and those at z ±40 get V(80,4,1), so the four
        // close an 80 by 80 square.
        foreach (Vector3 p in new[] { V(40, 2, 0), V(-40, 2, 0), V(0, 2, 40), V(0, 2, -40) })
            Obj("Wall", p).Add<BoxCollider>().size = p.x == 0 ? V(80, 4, 1) : V(1, 4, 80);
        var centre = Obj("Centre", V(0, 0, 0));
        var boss = Boss("Crabiboss", V(0, 0, 10), 6, V(4, 3, 4));
        // A trigger child on the boss's own layer 6, centred 1.5 up with radius 1.4.
        var hitbox = Obj("Hitbox", V(0, 1.5f, 0), boss.transform, layer: 6).Add<SphereCollider>();
        hitbox.isTrigger = true;
        hitbox.radius = 1.4f;
        var anim = boss.Add<Animator>();
        anim.StandInClip("rock", 0.5f);
        // The two-second death clip fires DeathBoss at its very start.
        anim.StandInClip("isDead", 2f, (0f, "DeathBoss"));
        var rock = StandIn.Prefab("Rock");
        rock.Add<SphereCollider>();
        rock.Add<Rigidbody>();
        rock.Add<Rock>("vfxUrsin", Vfx("RockVFX"));
        // Each call makes two ParticleSystem children of the boss, named name0 and name1, for one
        // array field.
        ParticleSystem[] Particles(string name) =>
            Enumerable.Range(0, 2).Select(i => Obj(name + i, V(0, 0, 0), boss.transform).Add<ParticleSystem>()).ToArray();
        var timelineStart = Obj("TimeLineStart");
        var timelineDeath = Obj("TimeLineDeath");
        timelineDeath.Add<DestroyTimeLine>("TimeLineStart", timelineStart);
        timelineDeath.Add<PauseAnim>("KingBoss", boss);
        // The start timeline's activation track turns the death timeline off once the scene has started.
        void Started(UnityEngine.SceneManagement.Scene s, UnityEngine.SceneManagement.LoadSceneMode m)
        {
            // Unsubscribing first makes the handler run for the first sceneLoaded after
            // registration only.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= Started;
            // Until that load the death timeline stays active.
            timelineDeath.SetActive(false);
        }
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += Started;
        boss.Add<Crabiboss>("m_playerTarget", player.transform, "rock_prefab", rock, "TimeLineDeath", timelineDeath,
            "sandMat", new Material((Shader)null) { name = "Sand" }, "mesh", boss.GetComponentInChildren<SkinnedMeshRenderer>(),
            "center", centre.transform, "vfxTourbillon", Particles("Tourbillon"), "vfxCrabCharge", Particles("Charge"),
            "vfxCrabSandZone", Particles("SandZone"));
        Obj("BossUI").Add<ToggleUIOnCrabiboss>();
    }

    // A patrol: its members around the start, sharing a level; each drops its loot and some gold.
    static void Patrol<T>(string name, Vector3 start, int level, int count, string loot) where T : Ennemies
    {
        var root = Obj(name, start);
        var members = new List<Ennemies>();
        for (int i = 0; i < count; i++)
        {
            // Members are spread evenly on a circle of radius 2; with count 3, i=1 gives a=2π/3
            // and local (-1, 0, 1.73).
            float a = i * Mathf.PI * 2 / count;
            var go = Enemy(typeof(T).Name + i, V(Mathf.Cos(a) * 2, 0, Mathf.Sin(a) * 2), root.transform, loot);
            var agent = go.Add<NavMeshAgent>();
            // Goblins move faster and stop closer than the other kinds.
            agent.speed = typeof(T) == typeof(GobelinSword) ? 3.5f : 2.5f;
            agent.stoppingDistance = typeof(T) == typeof(GobelinSword) ? 0.5f : 1.5f;
            // Kinematic, so forces and collisions do not push the member.
            go.Add<Rigidbody>().isKinematic = true;
            var anim = go.Add<Animator>();
            anim.StandInClip("knockback", 0.3f);
            // Field pairs every kind shares; each branch appends its own. Vfx is called per
            // member, so each gets its own LootVFX.
            object[] parts = { "renderers", new Renderer[] { go.GetComponentInChildren<SkinnedMeshRenderer>() },
                "vfxDeath", go.GetComponentInChildren<ParticleSystem>(), "vfxLootPrefab", Vfx("LootVFX") };
            // The branch is chosen by exact type, so only Crabibi and GobelinSword get extra
            // parts.
            if (typeof(T) == typeof(Crabibi))
            {
                anim.StandInClip("startAttack", 3f);
                var hydro = StandIn.Prefab("Hydrocanon");
                var jet = hydro.Add<SphereCollider>();
                jet.isTrigger = true;
                jet.center = V(0, 0, 0.5f);
                hydro.Add<Hydrocanon>("dmg", 4f, "vfxPrefab", Vfx("HydroVFX"));
                // The Mouth child, 0.5 up and 0.8 ahead, is where the hydrocanon starts.
                go.Add<Crabibi>(parts.Concat(new object[] { "hydrocanon_prefab", hydro, "borne", 0.5f,
                    "starthydroPos", Obj("Mouth", V(0, 0.5f, 0.8f), go.transform).transform }).ToArray());
            }
            else if (typeof(T) == typeof(GobelinSword))
            {
                // The sound plays at 0.2 s and triggerAttack fires at 0.5 s of the one-second
                // clip.
                anim.StandInClip("attackMass", 1f, (0.2f, "PlayGobelinAttackSound"), (0.5f, "triggerAttack"));
                anim.StandInBehaviour("attackMass", ScriptableObject.CreateInstance<AttackBehavior>());
                anim.StandInClip("attackUlti", 1.5f, (0.3f, "PlayGobelinSpecialAttackSound"), (0.9f, "triggerAttack"));
                // GobelinSound is added while the arguments are evaluated, before GobelinSword.
                go.Add<GobelinSword>(parts.Concat(new object[] { "sound", go.Add<GobelinSound>() }).ToArray());
            }
            else
            {
                anim.StandInClip("attackbasic", 0.5f);
                go.Add<T>(parts.Concat(new object[] { "vfxPrefab", Vfx("SlimeHitVFX"), "timerFx", 1f }).ToArray());
            }
            // T derives from Ennemies, so this returns the behaviour just added.
            members.Add(go.GetComponent<Ennemies>());
        }
        // The patrol list keeps the members in creation order; the root's transform is the patrol
        // start.
        root.Add<PatrolManager>("patrol", members, "m_MaxtimerStay", 4f, "m_wanderRadius", 6f, "m_detectionRadius", 10f,
            "m_maxtimerChase", 3f, "m_rangeChase", 12, "m_patrollStart", root.transform, "isRAndomMovement", true, "m_level", level);
    }

    // A clam: wakes near the player, fires three shots a volley and turns invincible between volleys.
    static void Clam(string name, Vector3 position)
    {
        var go = Enemy(name, position, null, "Pearl");
        var anim = go.Add<Animator>();
        // StartAnimShoot fires half-way through the one-second attack clip.
        anim.StandInClip("attack", 1f, (0.5f, "StartAnimShoot"));
        // The closed shell: its clip keeps the clam invincible while it plays.
        anim.StandInClip("invincible", 1.5f, Enumerable.Range(0, 75).Select(i => (i * 0.02f + 0.01f, "setInvincibleEvent")).ToArray());
        // Unlike ShotKing, the clam's shot uses gravity.
        go.Add<Palourde>("m_shotPrefab", Shot("ShotPalourde", true), "detectionradius", 10f, "m_level", 1,
            "mesh", go.GetComponentInChildren<SkinnedMeshRenderer>(), "vfxDeath", go.GetComponentInChildren<ParticleSystem>(),
            "vfxLootPrefab", Vfx("LootVFX"));
    }

    // What every enemy has: layer 7, a body, death particles, the lock-on point, its health bar and its loot.
    static GameObject Enemy(string name, Vector3 position, Transform parent, string loot)
    {
        var go = Obj(name, position, parent, layer: 7);
        go.Add<CapsuleCollider>();
        Obj("Body", V(0, 0, 0), go.transform).Add<SkinnedMeshRenderer>();
        Obj("VFX Death", V(0, 0, 0), go.transform).Add<ParticleSystem>();
        Obj("TargetFocus", V(0, 1, 0), go.transform).Add<TargetFocus>();
        var bar = Obj("HealthBar", V(0, 2.5f, 0), go.transform);
        bar.Add<CanvasGroup>();
        var image = Obj("Bar", V(0, 0, 0), bar.transform).Add<Image>();
        image.rectTransform.sizeDelta = new Vector2(100, 10);
        bar.Add<EnemyHealthBar>("enemyName", Obj("Name", V(0, 0.3f, 0), bar.transform).Add<TextMeshProUGUI>(), "healthBar", image);
        var rewards = go.Add<RewardList>();
        // The loot comes first, then 5 gold; a null loot leaves only the gold.
        if (loot != null) rewards.rewards.Add(new RewardList.Reward { item = loot });
        rewards.rewards.Add(new RewardList.Reward { item = "Gold", quantity = 5 });
        // The first enemy built creates and registers the pop-up; later calls find it loaded and
        // skip this.
        if (!Resources.Load<GameObject>("Prefabs/EnemyDamagePopUp"))
        {
            var popUp = StandIn.Prefab("EnemyDamagePopUp");
            popUp.Add<EnemyDamagePopUp>("damageText", popUp.Add<TextMeshProUGUI>());
            Resources.StandInRegister("Prefabs/EnemyDamagePopUp", popUp);
        }
        return go;
    }

    static GameObject Boss(string name, Vector3 position, int layer, Vector3 size)
    {
        var boss = Obj(name, position, layer: layer);
        boss.Add<Rigidbody>();
        var box = boss.Add<BoxCollider>();
        box.size = size;
        // Centre y = size.y/2 puts the box's bottom at the origin; the Crabiboss's (4,3,4) spans y
        // 0 to 3.
        box.center = V(0, size.y / 2, 0);
        Obj("Body", V(0, 0, 0), boss.transform).Add<SkinnedMeshRenderer>();
        // The lock-on point sits 2 up, against 1 for ordinary enemies.
        Obj("TargetFocus", V(0, 2, 0), boss.transform).Add<TargetFocus>();
        return boss;
    }

    static GameObject Vfx(string name)
    {
        var prefab = StandIn.Prefab(name);
        prefab.Add<ParticleSystem>();
        return prefab;
    }

    static GameObject Shot(string name, bool gravity)
    {
        var prefab = StandIn.Prefab(name);
        prefab.Add<SphereCollider>().isTrigger = true;
        prefab.Add<Rigidbody>().useGravity = gravity;
        // Every shot gets the same delay, damage, effect timer and level; only its VFX name
        // differs.
        prefab.Add<ShotBoue>("delay", 3f, "damage", 5f, "timerFx", 0.5f, "vfxShotPrefab", Vfx(name + "VFX"), "level", 1);
        return prefab;
    }

    static GameObject Zone<T>(string name, float size) where T : MonoBehaviour
    {
        var prefab = StandIn.Prefab(name);
        var box = prefab.Add<BoxCollider>();
        box.isTrigger = true;
        // The box is size by 1 by size; BoueZone 6 gives (6,1,6).
        box.size = V(size, 1, size);
        prefab.Add<T>();
        // Only BoueZone gets a level; KingJump has just its collider and component.
        if (typeof(T) == typeof(BoueZone)) prefab.GetComponent<BoueZone>().level = 1;
        return prefab;
    }
}
