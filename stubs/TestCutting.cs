// Stand-in for the grass renderer's cutter (not the grass renderer): only the flag the game's scripts set.
using UnityEngine;

public class TestCutting : MonoBehaviour
{
    public bool updateCuts;

    // Stand-in only: whether cuts are being updated, for the console's `objects`.
    public override string StandInState() => updateCuts ? "updateCuts" : null;
}
