/*
 * World-space health bar for an enemy. A delayed Init reads max health, level and type name from a
 * parent Ennemies or Palourde, and each frame Update turns the bar to the camera and fades it by
 * distance. Damage arrives through the static UpdateHealthBar overloads, which find the bar among
 * the enemy's children and call SetHealthBarValue; that resizes the fill against the width
 * captured in Init and spawns a damage pop-up when health drops.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnemyHealthBar : MonoBehaviour
{
    //Variables
    [SerializeField] private float FadingDistance = 20f;
    /// <summary>
    /// Width of the fade band past FadingDistance; zero or less makes the band divide by 1 instead.
    /// </summary>
    [SerializeField] private float FadingTreshold = 5f;

    [SerializeField] private TextMeshProUGUI enemyName;
    [SerializeField] private Image healthBar;
    [SerializeField] private Material material;

    private CanvasGroup group;
    private Transform target;
    private int level;
    private string enemyNameValue = "";
    private bool isHidden = false;

    private float barWidth;
    private float maxHealth;
    private float currentHealth;
    /// <summary>
    /// Previous health minus new health, so it is positive only on damage.
    /// </summary>
    private float healthDelta;

    /// <summary>
    /// Maps a component's class name to its display name; types not listed show their class name.
    /// </summary>
    private Dictionary<string, string> enemyNames = new Dictionary<string, string>
    {
        { "SlimeBoue", "Lava Slime" },
        { "GobelinSword", "Zoblin" }
    };

    //Functions
    private void Start()
    {
        // Invoke finds Init by its name, so renaming the method means changing this string too.
        Invoke("Init", 0.1f);
    }
    private void Update()
    {
        if (target == null)
        {
            target = Camera.main.transform;
            if (target == null)
            {
                Debug.LogError("target not found");
                return;
            }
        }
        if (group == null)
        {
            group = GetComponent<CanvasGroup>();
            if (group == null)
            {
                Debug.LogError("CanvasGroup not found");
                return;
            }
        }

        transform.LookAt(target);

        float currentDistance = Vector3.Distance(target.position, transform.position);

        if (currentDistance < FadingDistance)
        {
            isHidden = false;
            group.alpha = 1;
        }
        else if (currentDistance > FadingDistance + FadingTreshold)
        {
            // Once hidden, alpha is already 0, so nothing is rewritten while the bar stays far
            // away.
            if (isHidden) return;

            isHidden = true;
            group.alpha = 0;
        }
        else
        {
            isHidden = false;
            // Maps the band to 0..1: with the defaults 20 and 5, a distance of 22.5 gives (22.5 -
            // 20) / 5 = 0.5 and alpha 0.5.
            currentDistance -= FadingDistance;
            currentDistance /= (FadingTreshold <= 0 ? 1 : FadingTreshold);
            group.alpha = 1f - currentDistance;
        }

    }
    private void Init()
    {
        // Read once as the full-health width; later resizes scale from it, so it must be taken
        // before SetHealthBarValue first changes the bar.
        barWidth = healthBar.rectTransform.sizeDelta.x;
        target = Camera.main.transform;

        if (target == null)
        {
            Debug.LogError("target not found");
            return;
        }

        Ennemies enemy = GetComponentInParent<Ennemies>();
        if (enemy != null)
        {
            maxHealth = enemy.m_hp;

            // currentHealth is still 0 here, so the delta is negative and this call only sets the
            // bar to full width.
            SetHealthBarValue(maxHealth, false);

            //SET NAME AND LEVEL
            SetLevel(enemy.m_level);
            if (enemyNames.ContainsKey(enemy.GetType().Name))
                SetEnemyName(enemyNames[enemy.GetType().Name]);
            else
                SetEnemyName(enemy.GetType().Name);
        }
        else
        {
            // Fallback when the parent has no Ennemies component; a Palourde always shows its
            // class name, without the lookup table.
            Palourde palourde = GetComponentInParent<Palourde>();
            if (palourde == null)
            {
                Debug.LogError("Enemy / Palourde not found");
                return;
            }

            maxHealth = palourde.m_hp;
            SetHealthBarValue(maxHealth, false);
            SetEnemyName(palourde.GetType().Name);
            SetLevel(palourde.m_level);
        }

        group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            Debug.LogError("CanvasGroup not found");
            return;
        }

    }
    public static void UpdateHealthBar(Ennemies enemy)
    {
        EnemyHealthBar healthBar = enemy.GetComponentInChildren<EnemyHealthBar>();
        if (healthBar == null)
        {
            Debug.LogError("HealthBar not found");
            return;
        }
        healthBar.SetHealthBarValue(enemy.m_hp);
    }
    public static void UpdateHealthBar(Palourde palourde)
    {
        EnemyHealthBar healthBar = palourde.GetComponentInChildren<EnemyHealthBar>();
        if (healthBar == null)
        {
            Debug.LogError("HealthBar not found");
            return;
        }
        healthBar.SetHealthBarValue(palourde.m_hp);
    }
    public void SetHealthBarValue(float _currentHealth, bool showPopUp = true)
    {
        // Computed before currentHealth is overwritten: going from 100 to 70 gives a delta of 30
        // for the pop-up.
        healthDelta = currentHealth - _currentHealth;
        currentHealth = _currentHealth;

        if (showPopUp) CreateHealthPopUp();

        if (currentHealth <= 0)
        {
            // Health at or below zero pins the width to 0 instead of letting the ratio go
            // negative.
            healthBar.rectTransform.sizeDelta = new Vector2(0, healthBar.rectTransform.sizeDelta.y);
            return;
        }

        // Fill width is the health fraction of the Init width: 30 of 100 health on a 200-wide bar
        // gives 60.
        healthBar.rectTransform.sizeDelta = new Vector2(((currentHealth / maxHealth) * barWidth), healthBar.rectTransform.sizeDelta.y);
    }
    private void CreateHealthPopUp()
    {
        // Heals and unchanged health produce no pop-up.
        if (healthDelta <= 0) return;

        GameObject go = Resources.Load<GameObject>("Prefabs/EnemyDamagePopUp");
        GameObject popUp = Instantiate(go, transform);
        popUp.GetComponent<EnemyDamagePopUp>().SetDamageValue(healthDelta);

    }
    public void SetEnemyName(string name)
    {
        enemyNameValue = name;
        UpdateTextValue();
    }
    public void SetLevel(int level)
    {
        this.level = level;
        UpdateTextValue();
    }
    private void UpdateTextValue()
    {
        enemyName.text = String.Format("{0} : lvl {1}", enemyNameValue, level);
    }
}
