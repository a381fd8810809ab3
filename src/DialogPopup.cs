/*
 * Shows a text box with a message chosen by the entering player's animal type, and hides the box
 * when the player leaves.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class DialogPopup : CharacterDetector
{
    [System.Serializable]
    public class Dialog
    {
        public string text;
        public AnimalType type;
    }

    public List<Dialog> dialogs;
    public GameObject dialogBox;
    public TMP_Text dialogText;

    protected override void Start()
    {
        // Hidden before the base start, so the box only appears after a matching entry.
        dialogBox.SetActive(false);
        base.Start();
    }

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            var playerClass = collider.GetComponent<CharacterClass>();
            // Find returns the first dialog for this type. With no match the text is null, and the
            // box is left as it was.
            var text = dialogs.Find(d => d.type == playerClass.type)?.text;
            if (text != null)
            {
                dialogBox.SetActive(true);
                dialogText.text = text;
            }
        }
    }

    /// <summary>
    /// The player leaving hides the box.
    /// </summary>
    protected override void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
            dialogBox.SetActive(false);
    }
}
