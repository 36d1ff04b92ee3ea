using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UIElements;
using static Build;

// The scenes the start registers, with what their scene files would hold. Build indices follow the code's own
// checks: 1 tutorial, 2 village, 3 to 5 dungeons, 6 grass, 7 sand, 8 loading.
public static partial class Scenes
{
    public static void Register()
    {
        StandIn.RegisterScene("Loading", 8, Loading);
        StandIn.RegisterScene("TutoIsland", 1, TutoIsland);
        StandIn.RegisterScene("Game", 2, Game);
        StandIn.RegisterScene("E1", 3, E1);
        StandIn.RegisterScene("KingSlime", 6, KingSlime);
        StandIn.RegisterScene("Boss2", 7, Boss2);
    }

    static void Loading()
    {
        Obj("GameManager").Add<GameManager>();
        Cameras(false);
    }

    static void TutoIsland()
    {
        Managers();
        Cameras(false);
        Terrain(0);
        Obj("TeleporterTuto", V(0, 0, 0));
        Player(V(0, 0, 0));
        var studio = Obj("StudioText");
        var text = studio.Add<TextMeshProUGUI>();
        text.text = "A game by the studio";
        studio.Add<FadeManager>("textStudio", text);
        TutoEnemies();
        TutoWorld();
        TutoAmbient();
    }

    // The village: the common parts here; enemies, villagers and the world's ambient parts in their own files.
    static void Game()
    {
        Managers();
        Cameras(true);
        Terrain(1);
        foreach (var (name, x, z) in new[] { ("TeleporterTuto", 0, 0), ("TeleporterDeath", 0, -3), ("TeleporterE1", 0, -15),
                     ("TeleporterKingSlime", -6, -15), ("TeleporterCrabiboss", 6, -15) })
            Obj(name, V(x, 0, z));
        Player(V(0, 0, 0));
        GameEnemies();
        GameVillage();
        GameWorld();
    }

    static partial void TutoEnemies();
    static partial void TutoWorld();
    static partial void GameEnemies();
    static partial void GameVillage();
    static partial void GameWorld();
    static void E1() => Dungeon();
    static partial void Dungeon();
    static void KingSlime() => KingSlimeArena();
    static partial void KingSlimeArena();
    static void Boss2() => CrabibossArena();
    static partial void CrabibossArena();

    // The managers every playable scene holds; the first copies are kept across loads.
    static void Managers()
    {
        Obj("QuestManager").Add<QuestManager>();
        Obj("Inventory").Add<Inventory>();
        Obj("DialogueManager").Add<DialogueManager>("dialogueText", Resources.Load<TextAsset>("Dialogues"));
        // CameraManager before UIController, so the title's first MainMenu state reaches the cameras.
        var cameraManager = Obj("CameraManager");
        cameraManager.Add<CinemachineTargetGroup>();
        cameraManager.Add<CameraManager>();
        var ui = Obj("UIController");
        ui.Add<UIDocument>();
        ui.Add<UiSoundEvent>();
        ui.Add<UIController>();
        var theme = Obj("ThemeManager").Add<ThemeManager>();
        StandIn.SetField(theme, "themeBank", new List<AK.Wwise.Bank> { new AK.Wwise.Bank { Name = "Main" } });
        Obj("CameraFadeEffect").Add<CameraFadeEffect>();
        var panel = Obj("InteractionPanel", V(-1000, -1000, 0));
        panel.Add<MeshRenderer>();
        panel.Add<InteractionPanel>();
    }

    // The scene's priorities: the player camera is live unless the game states choose another.
    static void Cameras(bool shop)
    {
        var main = Obj("Main Camera", V(0, 5, -10), tag: "MainCamera");
        main.Add<Camera>();
        main.Add<CinemachineBrain>();
        foreach (string name in new[] { "Menu", "Player", "Start", "Target" })
            Obj("Virtual Camera " + name, V(0, 3, -6)).Add<CinemachineVirtualCamera>().Priority = name == "Player" ? 20 : 0;
        Obj("Virtual Camera Aim", V(0.6f, 1.6f, -2.5f)).Add<CinemachineVirtualCamera>().Priority = 0;
        if (shop) Obj("Virtual Camera Shop", V(0, 3, -6)).Add<CinemachineVirtualCamera>().Priority = 0;
        GameObject.Find("Virtual Camera Target").Add<TargetGetManager>();
    }

    // The ground: a terrain named "Map" whose splat map gives the footstep surfaces in PlayerSounds' order (layer 0 grass,
    // 1 dirt, 2 sand, 3 rock).
    static Terrain Terrain(int layer)
    {
        var map = Obj("Map", V(-50, 0, -50));
        var terrain = map.Add<Terrain>();
        terrain.terrainData = new TerrainData { size = V(100, 10, 100) };
        var splat = new float[2, 2, 4];
        for (int z = 0; z < 2; z++) for (int x = 0; x < 2; x++) splat[z, x, layer] = 1;
        terrain.terrainData.StandInSetSplat(splat);
        return terrain;
    }

    // The player with its parts, the stats child that PlayerStat keeps across loads, and its spell prefabs.
    static GameObject Player(Vector3 position)
    {
        var player = Obj("Player", position, tag: "Player");
        // The player, aim and lock-on cameras follow it from where Cameras placed them, taken as offsets.
        foreach (var cam in Object.FindObjectsOfType<CinemachineVirtualCamera>())
            if (cam.name != "Virtual Camera Menu" && cam.name != "Virtual Camera Start" && cam.name != "Virtual Camera Shop")
            {
                cam.Follow = player.transform;
                cam.transform.position += position;
            }
        var agent = player.Add<NavMeshAgent>();
        agent.speed = 5;
        var anim = player.Add<Animator>();
        anim.StandInClip("Attack", 0.5f, (0.2f, "PlaySwordHitSound"));
        anim.StandInClip("Magie", 0.6f, (0.3f, "SpawnFireball"), (0.4f, "SpawnSecondFireball"), (0.5f, "OnAnimationMagieEnd"));
        anim.StandInClip("Slash", 0.6f, (0.3f, "PlayPlayerSlashSound"));
        anim.StandInClip("Walk", 0.5f, (0.25f, "PlayerFootstepSound"), (0.5f, "PlayerFootstepSound"));
        player.Add<CapsuleCollider>();
        Obj("Body", V(0, 0, 0), player.transform).Add<SkinnedMeshRenderer>();
        var head = Obj("Head", V(0, 1.8f, 0), player.transform);
        var spawn = Obj("SpawnMagic", V(0, 1, 1), player.transform);
        var death = Obj("VFX Death", V(0, 0, 0), player.transform);
        Obj("Particles", V(0, 0, 0), death.transform).Add<ParticleSystem>();
        var bubble = Obj("InvincibilityBubble", V(0, 1, 0), player.transform);
        bubble.SetActive(false);
        var tourbilol = Obj("Tourbilol", V(0, 1, 0), player.transform);
        var tourbilolCollider = tourbilol.Add<SphereCollider>();
        tourbilolCollider.isTrigger = true;
        tourbilolCollider.radius = 3;
        tourbilolCollider.enabled = false; // only its radius is read: no trigger on the player stops the Crabiboss's charge
        var archange = Obj("Archangel", V(0, 1, 0), player.transform).Add<ParticleSystem>();
        player.Add<PlayerController>("vfxDeath", death);
        var sounds = player.Add<PlayerSounds>("terrain", Object.FindFirstObjectByType<Terrain>());
        player.Add<PlayerSpell>("prefabFireBall", Projectile("FireBall"), "prefabSlash", Projectile("Slash"), "spawnMagic", spawn.transform,
            "vfxTourbilol", new[] { tourbilol.Add<ParticleSystem>() }, "tourbilolCollider", tourbilolCollider, "playerSounds", sounds,
            "archangeParticles", archange, "invicibilityBubble", bubble);
        var cursor = StandIn.Prefab("TargetCursor");
        cursor.Add<MeshRenderer>();
        player.Add<PlayerTarget>("cursorPrefab", cursor);
        player.Add<PlayerInitializer>();
        var stats = Obj("PlayerStats", V(0, 0, 0), player.transform);
        stats.Add<PlayerSkillTree>();
        stats.Add<PlayerStat>("playerMat", new Material((Shader)null));
        return player;
    }

    static GameObject Projectile(string name)
    {
        var prefab = StandIn.Prefab(name);
        var collider = prefab.Add<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = 0.5f;
        prefab.Add<Rigidbody>().isKinematic = true;
        prefab.Add<FireBalls>();
        return prefab;
    }
}
