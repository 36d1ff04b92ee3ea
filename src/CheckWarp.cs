/*
 * Restores the music world state when play resumes. On the play-button event it probes downward at
 * the player's position for a warp zone and applies that zone's entry state, or Exploration if no
 * zone is there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CheckWarp : MonoBehaviour
{
    private Transform player;

    [SerializeField] List<warpZone> zones;

    void Start()
    {
        player = FindObjectOfType<PlayerController>().transform;
        zones = GetComponentsInChildren<warpZone>().ToList();

        EventManager.AddListener("OnButtonPlayClicked", this.OnGameResume);

    }

    private void OnDestroy()
    {
        EventManager.RemoveListener("OnButtonPlayClicked", this.OnGameResume);

    }

    public void OnGameResume(ParamList _param)
    {
        // The cast starts 100 units above the player and travels 100 units down, so it ends at the
        // player's height; 1 << 8 limits hits to layer 8.
        Physics.SphereCast(player.position + Vector3.up * 100, 0.1f, Vector3.down, out RaycastHit hit, 100, 1 << 8);

        if (hit.collider == null)
        {
            GameManager.SetWorldState(GameManager.WorldState.Exploration);
            return;
        }

        GameManager.SetWorldState(hit.collider.GetComponent<warpZone>().onEnter);
    }
}
