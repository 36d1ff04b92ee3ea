using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public struct Dialog
{
    public string talkerName;
    public string text;


    public Dialog(string talkerName, string text)
    {
        this.talkerName = talkerName;
        this.text = text;
    }
}

/// <summary>
/// A dialog line followed by the choices the player can answer with.
/// </summary>
public class DialogChoice
{
    // Structure représentant un choix du joueur avec son texte et l'action associée
    public struct Choice
    {
        public string text;
        public Action action;
    }

    // Le dialogue principal
    public Dialog dialog;

    // Liste des choix du joueur pour ce dialogue
    public List<Choice> choice;
}
