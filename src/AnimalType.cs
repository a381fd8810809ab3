/// <summary>
/// Animal kinds that dig points and scene exits match the player against.
/// </summary>
public enum AnimalType
{
    Dog,
    Cat,
    Raccoon,
    Bird
}
