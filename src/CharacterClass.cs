using UnityEngine;

/// <summary>
/// Tags a player object with its animal type so that triggers can decide what this animal may do.
/// </summary>
public class CharacterClass : MonoBehaviour
{
    // This class represents a character's class or role.
    // You can expand this class with additional properties and methods as needed.
    public AnimalType type;
}
