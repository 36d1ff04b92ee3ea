/*
 * Plays an NPC footstep whose Wwise Footsteps switch follows the terrain texture under the NPC.
 * PNJFootstepSound first calls GroundSwitch, which reads the terrain's texture weights at the
 * NPC's position and keeps the index of the heaviest one. It then picks Grass, Dirt, Sand or Rock
 * from that index and posts the step event.
 */
using System.Security.Cryptography;
using UnityEngine;

public class PNJSoundStep: MonoBehaviour
{
    [SerializeField] private AK.Wwise.Event footstepsEvent;
    /// <summary>
    /// Any value set here is replaced in Start by the Terrain on the object named "Map".
    /// </summary>
    [SerializeField] public Terrain terrain;

     private enum GROUND
    {
        GRASS,
        DIRT,
        SAND,
        ROCK,
        SIZE_GROUND
    }

    private TerrainData terrainData;
    private int textureIndex;
    private Vector3 terrainPos;
    private int[] textureValues;

    void Start()
    {
        terrain = GameObject.Find("Map").GetComponent<Terrain>();
        if (terrain != null)
        {
            terrainData = terrain.terrainData;
            textureValues = new int[6];
        }
    }
    public void PNJFootstepSound()
    {
        GroundSwitch();
        // Indices follow the terrain's layer order, so layer 0 must be grass, 1 dirt, 2 sand and 3
        // rock; when layer 4 or 5 is heaviest, no switch is set and the previous one stays.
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
            Debug.Log("Rock");
        }
        footstepsEvent.Post(this.gameObject);
    }
    private void GroundSwitch()
    {
        terrainPos = transform.position;
        Vector3 worldToTerrainPos = terrainPos - terrain.transform.position;

        // Converts the offset from the terrain corner into alphamap pixels and truncates, e.g. z
        // of 500 on a 1000-unit terrain with a 256-high map gives row 128.
        int mapX = (int)((worldToTerrainPos.x / terrainData.size.x) * terrainData.alphamapWidth);
        int mapZ = (int)((worldToTerrainPos.z / terrainData.size.z) * terrainData.alphamapHeight);

        // Reads a single alphamap sample, so only element [0, 0, layer] of the result is used.
        float[,,] splatMapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);

        for (int i = 0; i < terrainData.alphamapLayers; i++)
        {
            textureValues[i] = (int)(splatMapData[0, 0, i] * 255);
        }

        textureIndex = GetMaxIndex(textureValues);
    }
    /// <summary>
    /// Ties keep the lower index, so a point with no painted weight reports 0, Grass.
    /// </summary>
    private int GetMaxIndex(int[] array)
    {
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
