using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script qui permet de se téléporter à la scène de jeu depuis le tableau de quête
/// </summary>
public class TeleportSceneGame : Interactable
{
    private GameObject player;
    private DialogChoice choice; // Dialogue composé d'un choix

    protected override void Start()
    {
        // Définition du dialogue avec choix
        choice = new DialogChoice
        {
            dialog = new Dialog("Teleport", "Are you sure you want to go to Sig Island ?"),
            choice = new List<DialogChoice.Choice>()
            {
                new DialogChoice.Choice
                {
                    text = "Yes, now.",
                    action = () =>
                    {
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
        // Unlike TeleportScene, this neither records a teleporter nor clears isNewGame.
        GameManager.Instance.SetSceneToLoad("Game");
        StartCoroutine(CameraFadeEffect.FadeIn("Loading", CameraFadeEffect.defaultFadeDuration));
        // Still runs in this call, because StartCoroutine returns at the fade's first yield.
        GameManager.SetWorldState(GameManager.WorldState.Exploration);
        CreateWarpEffect();
    }

    /// <summary>
    /// Méthode de création de l'effet de particules
    /// </summary>
    private void CreateWarpEffect()
    {
        // The prefab must sit at Prefabs/WarpVFX under a Resources folder.
        Instantiate(Resources.Load<GameObject>("Prefabs/WarpVFX"), player.transform.position, Quaternion.identity);
    }
}
