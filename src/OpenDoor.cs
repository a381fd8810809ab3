/*
 * Lets a player of one animal type open a door by pressing up or the gamepad A button while inside
 * the trigger. Open disables the wall collider, and on the next frame it freezes the player at the
 * grab point with the Open animator layer on and particles playing. After 1.5 seconds,
 * FinishOpening fires the door animation and restores the player's position, layer and movement.
 * The opened flag keeps the trigger from re-arming afterward.
 */
using System.Collections;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.InputSystem;

public class OpenDoor : CharacterDetector
{
    public AnimalType interactiveType = AnimalType.Raccoon;
    private bool isActive;
    private Character player;
    public Animator doorAnimator;
    public ParticleSystem particleEffect;
    public Transform grabpoint;
    private Vector2 origLocation;
    public BoxCollider2D wallObject;
    bool opened = false;

    void Update()
    {
        if (isActive && player != null)
        {
            if (Keyboard.current?.upArrowKey.wasPressedThisFrame == true ||
                Gamepad.current?.aButton.wasPressedThisFrame == true)
            {
                StartCoroutine(Open());
            }
        }
    }

    public IEnumerator Open()
    {
        opened = true;
        // Cleared first, so more presses during the wait start no second coroutine.
        isActive = false;
        wallObject.enabled = false;
        yield return null;
        player.Freeze();
        // Saved so that FinishOpening can put the player back where they stood.
        origLocation = player.transform.position;
        player.transform.position = grabpoint.transform.position;
        player._animator.SetLayerWeight(player._animator.GetLayerIndex("Open"), 1);
        if (particleEffect != null)
            particleEffect.Play();


        yield return new WaitForSeconds(1.5f);

        FinishOpening();
    }

    void FinishOpening()
    {
        doorAnimator.SetTrigger("Open");
        player.UnFreeze();
        player._animator.SetLayerWeight(player._animator.GetLayerIndex("Open"), 0);
        player.transform.position = origLocation;
        if (particleEffect != null)
            particleEffect.Stop();
    }


    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        if (!opened)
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
    }

    protected override void OnTriggerExit2D(Collider2D collider)
    {
        // Any player leaving disarms the door, whatever its type.
        if (collider.CompareTag("Player"))
            isActive = false;
    }

    void Awake()
    {
        opened = false;
    }
}
