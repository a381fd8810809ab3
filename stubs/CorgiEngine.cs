// Stand-in for the Corgi Engine's parts that src/ uses, written from its callers: a character that
// can be frozen, its horizontal walk, the detector base class and the character switch manager.
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

namespace MoreMountains.CorgiEngine
{
    public class Character : MonoBehaviour
    {
        /// <summary>The Animator on the character's own object.</summary>
        public Animator _animator;
        public bool IsFrozen { get; private set; }

        protected virtual void Awake() => _animator = GetComponent<Animator>();

        public virtual void Freeze() => IsFrozen = true;

        public virtual void UnFreeze() => IsFrozen = false;

        public T FindAbility<T>() => GetComponent<T>();
    }

    /// <summary>While left or right is held and the character is not frozen, walks WalkSpeed units a second.</summary>
    public class CharacterHorizontalMovement : MonoBehaviour
    {
        public float WalkSpeed = 6f;

        protected virtual void Update()
        {
            var keyboard = Keyboard.current;
            float direction = (keyboard.rightArrowKey.isPressed ? 1f : 0f) - (keyboard.leftArrowKey.isPressed ? 1f : 0f);
            if (!GetComponent<Character>().IsFrozen) transform.Translate(Vector3.right * (direction * WalkSpeed * Time.deltaTime));
        }
    }

    public class CharacterDetector : MonoBehaviour
    {
        protected virtual void Start()
        {
        }

        protected virtual void OnTriggerEnter2D(Collider2D collider)
        {
        }

        protected virtual void OnTriggerExit2D(Collider2D collider)
        {
        }
    }

    public class CharacterSwitchManager : MonoBehaviour
    {
        public Character[] CharacterPrefabs = new Character[0];
        public int CurrentIndex;
        protected Character[] _instantiatedCharacters = new Character[0];

        /// <summary>Instantiates every prefab at its own position; only the current one stays active.</summary>
        protected virtual void Start()
        {
            _instantiatedCharacters = new Character[CharacterPrefabs.Length];
            for (int i = 0; i < CharacterPrefabs.Length; i++)
            {
                _instantiatedCharacters[i] = Instantiate(CharacterPrefabs[i], CharacterPrefabs[i].transform.position, Quaternion.identity);
                _instantiatedCharacters[i].gameObject.SetActive(i == CurrentIndex);
            }
        }

        protected virtual void Update()
        {
        }

        protected virtual IEnumerator SwitchCharacter()
        {
            yield break;
        }

        /// <summary>Puts the character at CurrentIndex where the active one stands, and deactivates the others.</summary>
        protected virtual IEnumerator OperateSwitch()
        {
            var next = _instantiatedCharacters[CurrentIndex];
            foreach (var character in _instantiatedCharacters)
                if (character != next && character.gameObject.activeSelf) next.transform.position = character.transform.position;
            next.gameObject.SetActive(true);
            foreach (var character in _instantiatedCharacters)
                if (character != next) character.gameObject.SetActive(false);
            yield break;
        }
    }
}
