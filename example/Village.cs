using TMPro;
using UnityEngine;
using UnityEngine.AI;
using static Build;

// The village of the Game scene: the talking villagers, the merchant, the quest givers' boards and cart, the fishing
// spot and the portals; the tutorial's portal to the village and the dungeon's way back.
public static partial class Scenes
{
    // Around the arrival point (TeleporterTuto at the origin): the Mayor north, the Engineer east, the Fisherman west,
    // each wandering in a small area around his post, the Merchant south; the villager, the fishing spot, the cart and
    // the notice board on the diagonals; the portals in a row further south.
    static partial void GameVillage()
    {
        WarpVFX();
        var exclamation = StandIn.Prefab("ExclamationMark");
        exclamation.Add<TMP_Text>().text = "!";

        var mayor = QuestGiver<InteractableNPCMayor>("Mayor", V(0, 0, 6), exclamation);
        mayor.tag = "Mayor";
        var sleep = Obj("SleepVFX", V(0, 2.5f, 0), mayor.transform).Add<ParticleSystem>();
        mayor.Add<NPCBehaviorMayor>("movementArea", Area("Mayor Area", V(0, 0, 6), V(4, 4, 4)), "sleepVFX", sleep);

        var engineer = QuestGiver<InteractableNPCEngineer>("Engineer", V(6, 0, 0), exclamation);
        engineer.GetComponent<Animator>().StandInClip("isCrafting", 1.5f, (0.75f, "PlayAnvilSound"));
        engineer.Add<NPCBehaviorEngineer>("movementArea", Area("Engineer Area", V(6, 0, 0), V(4, 4, 4)),
            "craftingPoint", Obj("CraftingPoint", V(7.5f, 0, 0.5f)).transform);

        var fisherman = QuestGiver<InteractableNPCFisherman>("Fisherman", V(-6, 0, 0), exclamation);
        Obj("FishingRod", V(0.5f, 1, 0.5f), fisherman.transform, "Fishing Rod Fisherman");
        var fishingPoint = Obj("FishingPoint", V(-7.5f, 0, 0.5f));
        fishingPoint.transform.rotation = Quaternion.Euler(0, -90, 0);
        fisherman.Add<NPCBehaviorFisherman>("movementArea", Area("Fisherman Area", V(-6, 0, 0), V(4, 4, 4)),
            "fishingPoint", fishingPoint.transform);

        var merchant = Npc("Merchant", V(0, 0, -6));
        merchant.transform.rotation = Quaternion.Euler(0, 180, 0);
        merchant.Add<InteractableMerchant>();
        merchant.Add<NPCBehaviorMercant>();

        // The villager stays in a small area, so a player coming from the arrival point finds it within reach.
        var villager = Npc("Villager", V(4.2f, 0, 4.2f), 2);
        villager.GetComponent<Animator>().StandInClip("isWalking1", 1f, (0.25f, "PNJFootstepSound"),
            (0.75f, "PNJFootstepSound"));
        villager.Add<InteractableNPC>("id", "Villager");
        villager.Add<NPCData>("id", "Villager");
        villager.Add<PNJSoundStep>();
        var angry = Obj("AngryVFX", V(0, 2.5f, 0), villager.transform).Add<ParticleSystem>();
        villager.Add<NPCBehaviorVillager>("movementArea", Area("Villager Area", V(4.2f, 0, 4.2f), V(3, 4, 3)),
            "colereVFX", angry);

        Trigger("FishingSpot", V(-3, 0, 3)).Add<FishingSpot>();
        Trigger("Cart", V(-3, 0, -3)).Add<CartQuest>();
        Trigger("QuestNoticeBoard", V(3, 0, -3)).Add<QuestNoticeBoard>();

        Portal("E1", "the dungeon", V(0, 0, -18));
        Portal("KingSlime", "the King Slime's lair", V(-6, 0, -18));
        Portal("Boss2", "the crab beach", V(6, 0, -18));
    }

    // The tutorial's way to the village, ahead of the arrival point.
    static partial void TutoWorld()
    {
        WarpVFX();
        Trigger("Portal Game", V(0, 0, 8)).Add<TeleportScene>("sceneName", "Game", "destinationName", "Sig Island",
            "isTutorial", true);
    }

    // The dungeon's way back to the village (called from Dungeon()).
    static void DungeonPortal()
    {
        WarpVFX();
        Trigger("Portal Game", V(0, 0, 8)).Add<TeleportSceneGame>();
    }

    static void WarpVFX()
    {
        var warp = StandIn.Prefab("WarpVFX");
        warp.Add<ParticleSystem>();
        Resources.StandInRegister("Prefabs/WarpVFX", warp);
    }

    // Something the player uses with the interact key while standing in its trigger.
    static GameObject Trigger(string name, Vector3 position, float radius = 1.5f)
    {
        var go = Obj(name, position);
        var trigger = go.Add<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = radius;
        return go;
    }

    // A walking villager: agent, animator and the trigger its Interactable needs.
    static GameObject Npc(string name, Vector3 position, float radius = 1.5f)
    {
        var npc = Trigger(name, position, radius);
        npc.Add<NavMeshAgent>().speed = 3;
        npc.Add<Animator>();
        return npc;
    }

    // Mayor, Engineer and Fisherman: their interactable, the exclamation mark, the name panel and footsteps; each
    // adds its own behaviour.
    static GameObject QuestGiver<T>(string name, Vector3 position, GameObject exclamation) where T : Interactable
    {
        var npc = Npc(name, position);
        npc.GetComponent<Animator>().StandInClip("isWalking", 1f, (0.25f, "PNJFootstepSound"), (0.75f, "PNJFootstepSound"));
        npc.Add<PNJSoundStep>();
        npc.Add<T>("id", name);
        npc.Add<ExclamationMarkScript>("exclamationPrefab", exclamation);
        var panel = Obj("UIPanel", V(0, 2.5f, 0), npc.transform);
        panel.Add<CanvasGroup>();
        panel.Add<InteractableUIPanel>("interactableName", Obj("Name", V(0, 0, 0), panel.transform).Add<TextMeshProUGUI>());
        return npc;
    }

    // A zone the villagers wander in: a trigger on the Ignore Raycast layer.
    static Collider Area(string name, Vector3 center, Vector3 size)
    {
        var area = Obj(name, center, layer: 2).Add<BoxCollider>();
        area.size = size;
        area.isTrigger = true;
        return area;
    }

    // A portal to a scene, with the name its choice shows.
    static void Portal(string scene, string destination, Vector3 position) =>
        Trigger("Portal " + scene, position).Add<TeleportScene>("sceneName", scene, "destinationName", destination);
}
