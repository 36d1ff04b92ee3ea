/*
 * Calls UIController.ShowUI once, when this object starts.
 */
using UnityEngine;

public class ToggleUIOnCrabiboss : MonoBehaviour
{
    void Start()
    {
        UIController.ShowUI();
    }
}
