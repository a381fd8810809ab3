/*
 * Loads a scene by build index when a player presses up or the gamepad A button while standing in
 * this trigger. Entering arms the exit if the player's CharacterClass type equals allowedType or
 * AllowAnyType is set, and leaving disarms it. Update polls input each frame while the exit is
 * armed.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Assets.GGJ2026.Scripts
{
    class EndSceneTrigger : CharacterDetector
    {
        public AnimalType allowedType;
        public bool AllowAnyType = false;
        /// <summary>
        /// Build index passed to SceneManager.LoadScene.
        /// </summary>
        public int sceneToLoad;

        bool isActive = false;

        void Update()
        {
            if (isActive)
            {
                if ((Keyboard.current != null && Keyboard.current.upArrowKey.wasPressedThisFrame) ||
                    (Gamepad.current != null && Gamepad.current.aButton.wasPressedThisFrame))
                {
                    SceneManager.LoadScene(sceneToLoad);
                }
            }
        }

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player"))
            {
                var playerClass = collider.GetComponent<CharacterClass>();
                // Parsed as (playerClass != null && playerClass.type == allowedType) || AllowAnyType,
                // so AllowAnyType opens the exit even without a CharacterClass.
                if (playerClass != null && playerClass.type == allowedType || AllowAnyType)
                {
                    // Example: with allowedType Cat and AllowAnyType false, a Dog player never
                    // reaches this line, so its presses are ignored.
                    isActive = true;
                }
            }
        }

        protected override void OnTriggerExit2D(Collider2D collider)
        {
            // The player leaving disables the exit.
            if (collider.CompareTag("Player"))
                isActive = false;
        }
    }
}
