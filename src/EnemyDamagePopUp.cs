/*
 * Floating damage number. The spawner calls SetDamageValue right after instantiating it, and Start
 * runs later, so the damage is already set when the coroutine sizes the text, drifts the object
 * along a random direction and destroys it when its lifetime runs out.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class EnemyDamagePopUp : MonoBehaviour
{
    //Variables
    [SerializeField] private float maxDamageValue = 10f;
    [SerializeField] private float minDamageValue = 1f;
    [SerializeField] private float maxTextSizeValue = 24f;
    [SerializeField] private float minTextSizeValue = 48f;
    [SerializeField] private float minSpeedValue = 0.5f;
    [SerializeField] private float maxSpeedValue = 1.5f;

    [SerializeField] private TextMeshProUGUI damageText;

    private float damageValue;

    //Functions
    private void Start()
    {
        StartCoroutine(LaunchText());
    }
    public void SetDamageValue(float damage)
    {
        damageValue = damage;
        damageText.text = damageValue.ToString("0");
    }

    private IEnumerator LaunchText()
    {
        // Mathf.Lerp clamps its factor to 0..1, so damage above maxDamageValue acts like 10; with
        // the defaults, damage 5 gives t 0.5, speed 1, font size 36 and one second of life.
        float speed = Mathf.Lerp(minSpeedValue, maxSpeedValue, damageValue / maxDamageValue);
        float textSize = Mathf.Lerp(minTextSizeValue, maxTextSizeValue, damageValue / maxDamageValue);
        float lifeTime = speed;

        // x lies in -0.7..0.7 and y in 0.5..1, so the text always moves upward.
        Vector2 direction = new Vector2(Random.Range(-0.7f, 0.7f), Random.Range(0.5f, 1f));

        if(damageText == null)
        {
            damageText = GetComponent<TextMeshProUGUI>();
            if(damageText == null)
            {
                Debug.LogError("TextMeshProUGUI not found");
                yield break;
            }
        }


        damageText.fontSize = textSize;

        while (lifeTime > 0)
        {
            transform.position += (Vector3)direction * speed * Time.deltaTime;
            lifeTime -= Time.deltaTime;
            yield return null;
        }

        Destroy(gameObject);
    }
}
