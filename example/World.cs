using TMPro;
using UnityEngine;
using static Build;

// The world's ambient parts: warp zones and their music states, the map camera, sounds, fog, bloom, the cursor marker,
// culling and the debug objects.
public static partial class Scenes
{
    static partial void GameWorld()
    {
        // The zones sit on layer 8 under CheckWarp, which casts down onto that layer when play resumes.
        var warps = Obj("CheckWarp");
        warps.Add<CheckWarp>();
        WarpZone(warps, "WarpZone Town", V(-20, 0, 0), GameManager.WorldState.Town);
        WarpZone(warps, "WarpZone Puzzles", V(-20, 0, 20), GameManager.WorldState.Puzzles);

        GameObject player = GameObject.Find("Player");
        MapCamera(player);
        PortalSounds();
        Obj("Fontaine", V(0, 0, 13)).Add<FontaineSound>();

        // Fog follows the player and turns on in a trigger tagged "fog".
        player.Add<Fog>();
        var fog = Obj("FogZone", V(0, 0, 25), tag: "fog").Add<BoxCollider>();
        fog.size = V(10, 10, 10);
        fog.isTrigger = true;

        Obj("BloomFX", V(8, 0, 8)).Add<MeshRenderer>().gameObject.Add<BloomFX1>();
        Obj("Cursor", V(-3, 2, -10)).Add<CursorRotation>("rotateCursorSpeed", 2f, "amplitude", 0.01f, "frequency", 2f);
        Obj("EnviroCulling").Add<EnviroCullingScript>();
        Obj("DebugAgent").Add<DebugAgent>();
        var debug = Obj("DebugUIScreens");
        debug.Add<CanvasGroup>();
        Obj("DebugText", V(0, 0, 0), debug.transform).Add<TextMeshProUGUI>();
        debug.Add<DebugUIScreens>();
        Obj("URPCallback").Add<URPCallbackExample>();
        GrassCut(player);
        Obj("PlayerTest", V(10, 0.5f, -10)).Add<MeshRenderer>().gameObject.Add<PlayerTest>();
    }

    // TutoIsland's ambient parts (called from TutoIsland): the old theme player kept across loads, the map camera,
    // the portal sound and the grass cutter of scenes 0 to 2.
    static void TutoAmbient()
    {
        Obj("OldSoundManager").Add<OldSoundManager>();
        GameObject player = GameObject.Find("Player");
        MapCamera(player);
        PortalSounds();
        GrassCut(player);
    }

    static void WarpZone(GameObject parent, string name, Vector3 position, GameManager.WorldState onEnter)
    {
        var zone = Obj(name, position, parent.transform, layer: 8);
        var box = zone.Add<BoxCollider>();
        box.size = V(10, 10, 10);
        box.isTrigger = true;
        zone.Add<warpZone>("onEnter", onEnter, "onExit", GameManager.WorldState.Exploration);
    }

    // 50 above the player: the controller keeps the starting offset on the ground (here none) and looks from 50 above.
    static void MapCamera(GameObject player)
    {
        var map = Obj("Map Camera", player.transform.position + V(0, 50, 0));
        map.transform.rotation = Quaternion.Euler(90, 0, 0);
        map.Add<Camera>();
        map.Add<MapPreviewCameraController>();
    }

    static void PortalSounds()
    {
        foreach (TeleportScene portal in Object.FindObjectsOfType<TeleportScene>()) portal.gameObject.Add<PortalSound>();
    }

    static void GrassCut(GameObject player)
    {
        player.Add<TestCutting>();
        player.Add<GrassCutTriggerTest>();
    }
}
