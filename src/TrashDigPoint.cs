using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// A dig spot that only the interactive animal type can use. While it digs, the player is frozen,
/// and after 1 second the prize appears.
/// </summary>
public class TrashDigPoint : CharacterDetector
{
    public AnimalType interactiveType = AnimalType.Raccoon;
    /// <summary>
    /// True only while a matching animal is inside the trigger, until it digs. Player stays set after
    /// exit, so the check here is the real gate.
    /// </summary>
    private bool isActive;
    private Character player;

    public GameObject prize;
    public GameObject particlePrefab;
    private bool looted;

    void Update()
    {
        if (player != null)
        {
            if (isActive && !looted)
            {
                if (Keyboard.current?.upArrowKey.wasPressedThisFrame == true ||
                    Gamepad.current?.aButton.wasPressedThisFrame == true)
                {
                    // Cleared so that pressing again during the 1 second wait queues no second
                    // SpawnPrize.
                    isActive = false;
                    player.Freeze();

                    // Teleport the player to the center of the game object
                    player.transform.position = gameObject.transform.position;
                    player._animator.SetLayerWeight(player._animator.GetLayerIndex("TrashDigger"), 1);

                    if (particlePrefab != null)
                    {
                        GameObject particleInstance = Instantiate(particlePrefab, gameObject.transform.position, Quaternion.identity);
                        particleInstance.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    }

                    // The looted flag inside SpawnPrize keeps the prize from activating twice.
                    Invoke("SpawnPrize", 1f);
                }
            }
        }
    }

    private void SpawnPrize()
    {
        if (prize != null && !looted)
        {
            prize.SetActive(true);
            looted = true;
        }

        player._animator.SetLayerWeight(player._animator.GetLayerIndex("TrashDigger"), 0);
        player.UnFreeze();
    }

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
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
        if (collider.CompareTag("Player"))
            isActive = false;
    }

    /// <summary>
    /// Hides the prize before any Start runs, so it only appears once it has been dug up.
    /// </summary>
    void Awake()
    {
        // Ensure the prize is deactivated at the start
        if (prize != null)
        {
            prize.SetActive(false);
        }
        looted = false;
    }
}
