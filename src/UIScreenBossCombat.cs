using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Boss health bar inside the in-game display; it slides in and out through the PopFromBottom USS
/// class.
/// </summary>
public class UIScreenBossCombat : UIScreen
{
    VisualElement healthBarProgress;
    Label bossName;

    public UIScreenBossCombat()
    {
        // on crée notre panel à partir de BossHealthBar.uxml
        CloneFromVisualTree("BossHealthBar");

        // on charge une feuille de style pour dimensionner et placer les deux éléments
        AddStyleSheet("BossCombat");

        RequestMouse = false;
    }

    /// <summary>
    /// Function called at the game starting
    /// </summary>
    public override void Init()
    {
        base.Init();
        // à l'initialisation (appelée au lancement du jeu) on récupère nos deux enfants pour les animer plus tard 
        // On sait que le fond de la barre a le name "Fill" dans BossHealthBar.uxml donc pour le récupérer on utilise la 
        // fonction Q pour faire une recherche
        this.healthBarProgress = this.Q<VisualElement>("Fill");
        this.bossName = this.Q<Label>("Name");

        this.ToggleInClassList("PopFromBottom");
        // on défini que l'animation prend 1 seconde
        style.transitionDuration = new StyleList<TimeValue>(new List<TimeValue>
        {
            new TimeValue(1, TimeUnit.Second)
        });

        // on défini comment samèliore l'animation
        style.transitionTimingFunction = new StyleList<EasingFunction>(new List<EasingFunction>
        {
            new EasingFunction(EasingMode.EaseInOutBack)
        });

        // Starts the hidden animation, but this also fires a transition start event when the game
        // begins.
        OnScreenDisabled();
    }

    public override void OnScreenEnabled()
    {
        base.OnScreenEnabled();
        style.display = DisplayStyle.Flex;
        this.RemoveFromClassList("PopFromBottom");
    }

    public override void OnScreenDisabled()
    {
        base.OnScreenDisabled();
        this.AddToClassList("PopFromBottom");


        this.schedule.Execute(() =>
        {
            style.display = DisplayStyle.None;
        }).StartingIn(1000);
    }

    public void SetBossHealth(float health, float maxHealth)
    {
        // On calcule la valeur de l'état de la barre de boss
        float xValue = ((maxHealth - health) / maxHealth) * healthBarProgress.layout.width;

        this.healthBarProgress.transform.position = new Vector3(-xValue, healthBarProgress.transform.position.y,
            healthBarProgress.transform.position.z);
    }

    public void SetBossName(string name)
    {
        bossName.text = name;
    }

    public new class UxmlFactory : UxmlFactory<UIScreenBossCombat, UxmlTraits>
    {
    }

    public new class UxmlTraits : VisualElement.UxmlTraits
    {
    }
}
