/*
 * Gates an area by animal type. Any other player is sent back to the respawn point on the side it
 * came from and frozen for half a second. When isSwimming is set, the allowed animal gets the
 * swimming animation and a quarter of its walk speed until it leaves.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class EntryBarrier : CharacterDetector
{
    public AnimalType allowedType;
    public bool isSwimming = true;
    public Transform leftRespawn;
    public Transform rightRespawn;

    Character playerCharacter;
    /// <summary>
    /// One value is shared by all entries, and exit restores it for the allowed type.
    /// </summary>
    float originalMovementSpeed = 0f;

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            var player = collider.gameObject;
            var playerClass = collider.GetComponent<CharacterClass>();
            if (playerClass == null || playerClass.type != allowedType)
            {
                // A player left of the barrier's x goes to leftRespawn. Otherwise, including an
                // equal x, it goes to rightRespawn.
                var respawn = player.transform.position.x < transform.position.x ? leftRespawn : rightRespawn;
                player.transform.position = respawn.position;
                playerCharacter = player.GetComponent<Character>();
                playerCharacter.Freeze();
                // Calls UnFreeze by name after 0.5 seconds, acting on the stored playerCharacter.
                Invoke("UnFreeze", 0.5f);
            }
            else
            {
                if (isSwimming)
                {
                    var character = collider.gameObject.GetComponent<Character>();
                    if (character != null)
                    {
                        character._animator.SetBool("Swimming", true);
                        var horizontalMovement = character.FindAbility<CharacterHorizontalMovement>();
                        originalMovementSpeed = horizontalMovement.WalkSpeed;
                        // For example, a walk speed of 8 becomes 2.
                        horizontalMovement.WalkSpeed = originalMovementSpeed / 4f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts on the character stored by the last rejected entry.
    /// </summary>
    void UnFreeze()
    {
        playerCharacter.UnFreeze();
    }

    protected override void OnTriggerExit2D(Collider2D collider)
    {
        if (isSwimming && collider.CompareTag("Player"))
        {
            var playerCharacter = collider.gameObject.GetComponent<Character>();
            var playerClass = collider.GetComponent<CharacterClass>();

            // Only the allowed animal had its speed lowered on the way in.
            if (playerCharacter != null && playerClass != null && playerClass.type == allowedType)
            {
                playerCharacter._animator.SetBool("Swimming", false);
                playerCharacter.FindAbility<CharacterHorizontalMovement>().WalkSpeed = originalMovementSpeed;
            }
        }
    }
}
