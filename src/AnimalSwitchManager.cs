/*
 * Maps up to four keyboard or gamepad inputs to slots in the serialized animal list, and switches
 * to that slot's character when it is unlocked. Awake copies each entry's prefab into
 * CharacterPrefabs in list order, so slot i names the same animal in both. Update calls
 * SwitchToCharacter, which stores the target in indexToSwitchTo before it starts the
 * SwitchCharacter coroutine that reads it. UnlockSwitch marks an entry unlocked and shows its UI
 * element.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.InputSystem;

public class AnimalSwitchManager : CharacterSwitchManager
{
    [SerializeField]
    private List<AnimalData> animals = new List<AnimalData>();
    /// <summary>
    /// Set by SwitchToCharacter and read by SwitchCharacter, because the overridden coroutine takes
    /// no argument.
    /// </summary>
    private int indexToSwitchTo;

    [System.Serializable]
    private class AnimalData
    {
        public string name;
        public AnimalType AnimalType;
        public bool IsUnlocked;
        public Character CharacterPrefab;
        public GameObject UIElement;

        public void Enable()
        {
            if (UIElement != null)
            {
                UIElement.SetActive(true);
            }
            IsUnlocked = true;
        }

        public void Disable()
        {
            if (UIElement != null)
            {
                UIElement.SetActive(false);
            }
            IsUnlocked = false;
        }
    }

    protected void Awake()
    {
        var characterPrefabs = new List<Character>();
        // Null prefabs are copied too, which keeps every position aligned with the animals list.
        animals.ForEach(x => characterPrefabs.Add(x.CharacterPrefab));

        // Assign the character prefabs to the CharacterSwitchManager
        CharacterPrefabs = characterPrefabs.ToArray();
    }

    void SwitchToCharacter(int index)
    {
        try
        {
            if (index >= 0 && index < _instantiatedCharacters.Length)
            {
                // A request for the current slot or for a locked animal is ignored without any
                // message.
                if (index != CurrentIndex && animals[index].IsUnlocked)
                {
                    indexToSwitchTo = index;
                    StartCoroutine(SwitchCharacter());
                }
            }
            else
            {
                // This is caught just below, so a bad index is only logged and never reaches the
                // caller.
                throw new System.IndexOutOfRangeException("Index out of range in SwitchToCharacter");
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Error in SwitchToCharacter: " + ex.Message);
        }
    }

    protected override IEnumerator SwitchCharacter()
    {
        // With one or no spawned characters, there is nothing to switch to.
        if (_instantiatedCharacters.Length <= 1) yield break;

        CurrentIndex = indexToSwitchTo;
        StartCoroutine(OperateSwitch());
    }

    /// <summary>
    /// Each frame, every pressed binding requests its slot, so several presses in one frame call
    /// SwitchToCharacter in order.
    /// </summary>
    protected override void Update()
    {
        // Check if 1 key or left shoulder is pressed
        if (Keyboard.current?.digit1Key.wasPressedThisFrame == true ||
            Gamepad.current?.leftShoulder.wasPressedThisFrame == true)
        {
            SwitchToCharacter(0);
        }

        // Check if 2 key or left trigger is pressed
        if (Keyboard.current?.digit2Key.wasPressedThisFrame == true ||
            Gamepad.current?.leftTrigger.wasPressedThisFrame == true)
        {
            SwitchToCharacter(1);
        }

        // Check if 3 key or right shoulder is pressed
        if (Keyboard.current?.digit3Key.wasPressedThisFrame == true ||
            Gamepad.current?.rightShoulder.wasPressedThisFrame == true)
        {
            SwitchToCharacter(2);
        }

        // Check if 4 key or right trigger is pressed
        if (Keyboard.current?.digit4Key.wasPressedThisFrame == true ||
            Gamepad.current?.rightTrigger.wasPressedThisFrame == true)
        {
            SwitchToCharacter(3);
        }
    }

    public void UnlockSwitch(int index)
    {
        // An index outside the list is ignored without error.
        if (index >= 0 && index < animals.Count)
        {
            animals[index].Enable();
        }
    }
}
