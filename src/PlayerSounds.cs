/*
 * Plays the player's Wwise sounds on its own game object. Attack and spell sounds post their event
 * directly. Footsteps first set the "Footsteps" switch, then post the footstep event. Build
 * indices 3 to 7 get a fixed surface. Any other scene picks the surface from the terrain texture
 * under the player, which needs a terrain assigned so that Start can cache its data.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
public class PlayerSounds : MonoBehaviour
{
    [SerializeField]
    private AK.Wwise.Event footstepsEvent;

    [SerializeField]
    private AK.Wwise.Event swordHitEvent;

    [SerializeField]
    private AK.Wwise.Event fireBallEvent;

    [SerializeField]
    private AK.Wwise.Event combo1;

    [SerializeField]
    private AK.Wwise.Event combo2;

    [SerializeField]
    private AK.Wwise.Event combo3;

    [SerializeField]
    private AK.Wwise.Event slash;

    private enum GROUND
    {
        GRASS,
        DIRT,
        SAND,
        ROCK,
        SIZE_GROUND
    }

    [SerializeField]
    private Terrain terrain;
    /// <summary>
    /// Cached in Start and read by GroundSwitch; it stays null when no terrain is assigned.
    /// </summary>
    private TerrainData terrainData;

    private int textureIndex;
    private Vector3 terrainPos;

    /// <summary>
    /// Holds one 0–255 weight per terrain texture layer at the player's spot, written by
    /// GroundSwitch.
    /// </summary>
    private int[] textureValues;

    private Scene scene;


    private void Start()
    {
        if (terrain != null)
        {
            terrainData = terrain.terrainData;
            textureValues = new int[6];
        }
    }

    public void PlaySwordHitSound()
    {
        swordHitEvent.Post(gameObject);
    }
    public void PlayFireBallSound()
    {
        fireBallEvent.Post(gameObject);
    }
    public void PlayCombo1Sound()
    {
        combo1.Post(gameObject);
    }
    public void PlayCombo2Sound()
    {
        combo2.Post(gameObject);
    }
    public void PlayCombo3Sound()
    {
        combo3.Post(gameObject);
    }
    public void PlayPlayerSlashSound()
    {
        slash.Post(gameObject);
    }
    /// <summary>
    /// Each branch sets the switch before posting, so the event plays with that surface.
    /// </summary>
    public void PlayerFootstepSound()
    {
        scene = SceneManager.GetActiveScene();
        if (scene.buildIndex >= 3 && scene.buildIndex <= 5)
        {
            AkSoundEngine.SetSwitch("Footsteps", "Rock", this.gameObject);
            footstepsEvent.Post(gameObject);
        }
        else if (scene.buildIndex  == 6)
        {
            AkSoundEngine.SetSwitch("Footsteps", "Grass", this.gameObject);
            footstepsEvent.Post(gameObject);
        }
        else if (scene.buildIndex == 7)
        {
            AkSoundEngine.SetSwitch("Footsteps", "Sand", this.gameObject);
            footstepsEvent.Post(gameObject);
        }
        else
        {
            GroundSwitch();
            // A textureIndex outside 0–3 sets no switch, so the event plays with whatever switch
            // was last set on this object.
            if (textureIndex == (int)GROUND.GRASS)
                AkSoundEngine.SetSwitch("Footsteps", "Grass", this.gameObject);
            else if (textureIndex == (int)GROUND.DIRT)
                AkSoundEngine.SetSwitch("Footsteps", "Dirt", this.gameObject);
            else if (textureIndex == (int)GROUND.SAND)
                AkSoundEngine.SetSwitch("Footsteps", "Sand", this.gameObject);
            else if (textureIndex == (int)GROUND.ROCK)
                AkSoundEngine.SetSwitch("Footsteps", "Rock", this.gameObject);

            footstepsEvent.Post(gameObject);
        }

    }

    /// <summary>
    /// Maps the player's position into alphamap cells by its offset from the terrain origin. For
    /// example, a 500-unit-wide terrain with a 512-wide alphamap and a player 250 units in gives
    /// cell (250 / 500) × 512 = 256. It samples that single cell and stores each layer's weight
    /// scaled to 0–255.
    /// </summary>
    private void GroundSwitch()
    {
        terrainPos = transform.position;

        Vector3 worldToTerrainPos = terrainPos - terrain.transform.position;
        int mapPosX = (int)((worldToTerrainPos.x / terrainData.size.x) * terrainData.alphamapWidth);
        int mapPosZ = (int)((worldToTerrainPos.z / terrainData.size.z) * terrainData.alphamapHeight);

        float[,,] alphaMaps = terrainData.GetAlphamaps(mapPosX, mapPosZ, 1, 1);

        for (int i = 0; i < terrainData.alphamapLayers; i++)
        {
            textureValues[i] = (int)(alphaMaps[0, 0, i] * 255);
        }

        textureIndex = GetMaxIndex(textureValues);
    }

    /// <summary>
    /// Returns the first index of the largest value, so ties keep the lower index: {0, 128, 128, 0}
    /// gives 1.
    /// </summary>
    private int GetMaxIndex(int[] array)
    {
        int maxPos = 0;
        for (int i = 1; i < array.Length; i++)
        {
            if (array[i] > array[maxPos])
            {
                maxPos = i;
            }
        }

        return maxPos;
    }
}
