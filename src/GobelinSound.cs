/*
 * Plays a goblin's attack, special attack, death and footstep sounds through Wwise on its own
 * object. Footsteps pick a surface first: GroundSwitch samples the terrain's texture weights under
 * the goblin, GetMaxIndex keeps the layer with the largest weight, and GobelinFootstepSound maps
 * that layer to the Footsteps switch before posting the step event. Start must find the terrain
 * before any step, because the terrain data and weight array it sets up are used on every step.
 */
using System.Security.Cryptography;
using UnityEngine;

public class GobelinSound : MonoBehaviour
{
    [SerializeField] private AK.Wwise.Event attackSound;
    [SerializeField] private AK.Wwise.Event specialAttackSound;
    [SerializeField] private AK.Wwise.Event deathSound;
    [SerializeField] private AK.Wwise.Event footstepsEvent;

    /// <summary>
    /// Replaced in Start by the Terrain on the object named "Map", so a value set in the inspector
    /// is not kept.
    /// </summary>
    [SerializeField] private Terrain terrain;

    private TerrainData terrainData;
    private int textureIndex;
    private Vector3 terrainPos;
    private int[] textureValues;

    private enum GROUND
    {
        GRASS,
        DIRT,
        SAND,
        ROCK,
        SIZE_GROUND
    }

    void Start()
    {
        terrain = GameObject.Find("Map").GetComponent<Terrain>();
        if (terrain != null)
        {
            terrainData = terrain.terrainData;
            // Six slots, one per layer read; slots beyond the terrain's layer count stay at zero
            // and never win.
            textureValues = new int[6];
        }
    }

    public void GobelinAttackSound()
    {
        attackSound.Post(this.gameObject);
    }
    public void GobelinSpecialAttackSound()
    {
        specialAttackSound.Post(this.gameObject);
    }
    public void GobelinDeathSound()
    {
        deathSound.Post(this.gameObject);
    }
     public void GobelinFootstepSound()
    {
        GroundSwitch();
        // Layers 4 and 5 match no case, so on those surfaces the Footsteps switch keeps its last
        // value.
        if (textureIndex == (int)GROUND.GRASS)
        {
            AkSoundEngine.SetSwitch("Footsteps", "Grass", this.gameObject);
        }
        else if (textureIndex == (int)GROUND.DIRT)
        {
            AkSoundEngine.SetSwitch("Footsteps", "Dirt", this.gameObject);
        }
        else if (textureIndex == (int)GROUND.SAND)
        {
            AkSoundEngine.SetSwitch("Footsteps", "Sand", this.gameObject);
        }
        else if (textureIndex == (int)GROUND.ROCK)
        {
            AkSoundEngine.SetSwitch("Footsteps", "Rock", this.gameObject);
        }
        footstepsEvent.Post(this.gameObject);
    }
    private void GroundSwitch()
    {
        terrainPos = transform.position;
        Vector3 worldToTerrainPos = terrainPos - terrain.transform.position;

        // Takes the offset from the terrain corner as a fraction of the terrain size, scales it to
        // alphamap pixels and truncates. For example, x of 250 on a 1000-unit terrain with a
        // 512-wide map gives column 128.
        int mapX = (int)((worldToTerrainPos.x / terrainData.size.x) * terrainData.alphamapWidth);
        int mapZ = (int)((worldToTerrainPos.z / terrainData.size.z) * terrainData.alphamapHeight);

        float[,,] splatMapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

        for (int i = 0; i < terrainData.alphamapLayers; i++)
        {
            // Weights from 0 to 1 become whole numbers from 0 to 255 by truncation, e.g. 0.5 gives
            // 127.
            textureValues[i] = (int)(splatMapData[0, 0, i] * 255);
        }

        textureIndex = GetMaxIndex(textureValues);
    }
    private int GetMaxIndex(int[] array)
    {
        // Ties go to the lower index, so all-zero weights report layer 0, Grass.
        int maxIndex = 0;

        for (int i = 1; i < array.Length; i++)
        {
            if (array[i] > array[maxIndex])
            {
                maxIndex = i;
            }
        }
        return maxIndex;
    }
}
