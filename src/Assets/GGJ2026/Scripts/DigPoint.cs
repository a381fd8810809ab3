/*
 * Lets a player of one animal type teleport to a destination by pressing up or the gamepad A
 * button inside this trigger. Entering records the player and arms the point on a type match.
 * Update waits for the press, and Dig moves the frozen player.
 */
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Assets.GGJ2026.Scripts
{
    public class DigPoint : CharacterDetector
    {
        public AnimalType interactiveType;
        public Transform destination;

        /// <summary>
        /// Set only while a matching player is inside, and cleared on exit and when each dig
        /// starts, so one press starts one coroutine.
        /// </summary>
        bool isActive = false;

        Character player;

        void Update()
        {
            if (destination != null && player != null && isActive)
            {
            if ((Keyboard.current != null && Keyboard.current.upArrowKey.wasPressedThisFrame) ||
                (Gamepad.current != null && Gamepad.current.aButton.wasPressedThisFrame))
                {
                    StartCoroutine(Dig());
                }
            }
        }

        IEnumerator Dig()
        {
            isActive = false;
            player.Freeze();
            player.transform.position = destination.position;
            yield return new WaitForSeconds(0.25f);
            player.UnFreeze();
        }

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player"))
            {
                // Stored for any Player, matching or not, but Update ignores it unless isActive is
                // also set.
                player = collider.gameObject.GetComponent<Character>();
                var playerClass = collider.GetComponent<CharacterClass>();
                if (playerClass != null && playerClass.type == interactiveType)
                {                
                    isActive = true;
                }
            }
        }

        protected override void OnTriggerExit2D(Collider2D collider)
        {
            // Only the player leaving clears isActive, as only the player sets it.
            if (collider.CompareTag("Player"))
                isActive = false;
        }
    }
}
