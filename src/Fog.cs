/*
 * Turns on grey fog while this object is inside a trigger tagged "fog", ramping density up from
 * zero over three seconds, and turns fog off on leaving.
 */
using System.Collections;
using UnityEngine;

public class Fog : MonoBehaviour
{
    float value;
    void Start()
    {
        value = 0.02f;
    }

    void Update()
    {

    }
    IEnumerator changeFogValue(float duration) {
        RenderSettings.fogDensity = 0f;
        float timer = 0f;
        // Linear rate: with value 0.02 and duration 3, each second adds about 0.0067, so density
        // is 0.01 at 1.5 s.
        float temp = value / duration;
        while (timer < duration && RenderSettings.fogDensity <= value) {
            timer += Time.deltaTime;
            RenderSettings.fogDensity = temp * timer;
            Debug.Log(RenderSettings.fogDensity);
            yield return null;
        }
    }
    void OnTriggerEnter (Collider other)
    {
        if (other.gameObject.CompareTag("fog")){
            Debug.Log("collision fog");
            RenderSettings.fog = true;
            RenderSettings.fogColor = Color.gray;
            StartCoroutine(changeFogValue(3));
        }
    }
    void OnTriggerExit(Collider other) 
    {
        if (other.gameObject.CompareTag("fog"))
            RenderSettings.fog = false;
    }
}
