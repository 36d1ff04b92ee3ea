using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script permettant de se téléporter aux différentes scènes héritant du parent interactable
/// </summary>
public class TeleportScene : Interactable
{
    private GameObject player;
    public string sceneName; // Nom de la scène de destination
    public string destinationName; // Nom affiché dans le dialogue de choix
    public bool isTutorial;
    private DialogChoice choice; // Dialogue composé d'un choix

    protected override void Start()
    {
        // Définition du dialogue avec choix
        choice = new DialogChoice
        {
            dialog = new Dialog("Teleport", "Are you sure you want to go to " + destinationName + " ?"),
            choice = new List<DialogChoice.Choice>()
            {
                new DialogChoice.Choice
                {
                    text = "Yes, now.",
                    action = () =>
                    {
                        // Only the "Yes" choice teleports; "No" carries no action.
                        Teleport();
                    }
                },
                new DialogChoice.Choice
                {
                    text = "No, later.",
                    action = null
                }
            }
        };
        base.Start();
        player = FindObjectOfType<PlayerController>().gameObject;
    }

    public override System.Collections.IEnumerator OnTrigger()
    {
        // Only raises the choice; nothing moves until "Yes" is picked.
        EventManager.TriggerEvent("OnAddChoice", new ParamList
        {
            {"choice", choice}
        });
        yield return null;
    }

    /// <summary>
    /// Méthode de téléportation vers la scène paramètrée
    /// </summary>
    private void Teleport()
    {
        GameManager.Instance.SetTeleporter(sceneName);
        // Later scenes see a continued game, so NPCData picks dialogue 1.
        GameManager.isNewGame = false;
        GameManager.Instance.SetSceneToLoad(sceneName);
        // Spawned at the player's position before the fade starts.
        CreateWarpEffect();
        UpdateWorldState();
        // StartCoroutine returns at the first yield, so every state change above is already done
        // when the fade begins.
        StartCoroutine(CameraFadeEffect.FadeIn("Loading", CameraFadeEffect.defaultFadeDuration));
    }

    /// <summary>
    /// Méthode de mise à jour de l'état du jeu selon la destination
    /// </summary>
    private void UpdateWorldState()
    {
        // The checks are independent. Any name beginning with "E" maps to Puzzles, the listed
        // names to their states, and any other name leaves the world state unchanged.
        if (sceneName.StartsWith("E"))
        {
            GameManager.SetWorldState(GameManager.WorldState.Puzzles);
        }

        if (sceneName == "Game")
        {
            GameManager.SetWorldState(GameManager.WorldState.Exploration);
        }

        if (sceneName == "Boss2")
        {
            GameManager.SetWorldState(GameManager.WorldState.Boss);
        }

        if (sceneName == "KingSlime")
        {
            GameManager.SetWorldState(GameManager.WorldState.BossFinal);
        }
    }

    /// <summary>
    /// Méthode de création de l'effet de particules
    /// </summary>
    private void CreateWarpEffect()
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/WarpVFX"), player.transform.position, Quaternion.identity);
    }
}
