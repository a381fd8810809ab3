// Stand-in for the Unity engine's scripting API (UnityEngine), written from what src/ calls: plain
// objects and components, frame time, random numbers, and components that keep their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>Copies the object and its components (fields shallow); an active clone wakes at once.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only this one object is copied, without children, and rotation is ignored. A copied
            // field that refers to another component keeps pointing at the original's, unlike
            // Unity, which copies the hierarchy and points such references at the clone.
            var source = original as GameObject ?? (original as Component).gameObject;
            var clone = new GameObject(source.name + "(Clone)") { tag = source.tag, activeSelf = source.activeSelf };
            clone.components.Clear();
            foreach (var component in source.components)
            {
                var copy = component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            clone.transform.position = position;
            Engine.Wake(clone);
            return original is GameObject ? clone as T : clone.components[source.components.IndexOf(original as Component)] as T;
        }

        /// <summary>Ends the object's contacts and messages now; it leaves at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Destroying a component or any other non-GameObject does nothing here, unlike Unity,
            // which removes that component.
            if (obj is GameObject go && !go.destroyed)
            {
                go.destroyed = true;
                Engine.Disable(go);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject go) go.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed, kept;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        /// <summary>
        /// Transforms have no parent here, so position is always the world position.
        /// </summary>
        public Transform transform => (Transform)components[0];

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            // A prefab, outside the scene, gets no messages.
            if (destroyed || !Engine.objects.Contains(this)) return;
            if (value) Engine.Wake(this);
            else Engine.Disable(this);
        }

        /// <summary>Calls the named method, public or not, on every behaviour of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            var args = value == null ? new object[0] : new[] { value };
            var receivers = components.OfType<MonoBehaviour>().Where(b => Engine.Find(b.GetType(), methodName, args.Length) != null).ToList();
            if (receivers.Count == 0) Debug.LogError("SendMessage " + methodName + " has no receiver!");
            receivers.ForEach(b => Engine.Call(b, methodName, args));
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeSelf && !o.destroyed);

        /// <summary>
        /// A tag that no object has gives null here, even one that is not defined, unlike Unity,
        /// which throws for an undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeSelf && !o.destroyed);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;
        public void Translate(Vector3 translation) => position += translation;
        /// <summary>
        /// relativeTo is ignored and the angles are simply added, unlike Unity, which rotates about
        /// local axes for Space.Self and about world axes for Space.World.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo) => eulerAngles += eulers;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Keeps parameters and layer weights; there is no state machine to play them.</summary>
    public class Animator : Behaviour
    {
        public List<string> layers = new List<string> { "Base Layer" };
        // Made on first use, so that a clone does not share its prefab's.
        Dictionary<string, bool> parameters;
        Dictionary<int, float> weights;

        public void SetBool(string name, bool value) => (parameters ??= new Dictionary<string, bool>())[name] = value;
        public bool GetBool(string name) => parameters != null && parameters.TryGetValue(name, out var value) && value;
        /// <summary>The trigger stays set: no state machine consumes it.</summary>
        public void SetTrigger(string name) => SetBool(name, true);
        public int GetLayerIndex(string layerName) => layers.IndexOf(layerName);
        public void SetLayerWeight(int layerIndex, float weight) => (weights ??= new Dictionary<int, float>())[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => weights != null && weights.TryGetValue(layerIndex, out var weight) ? weight : 0f;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A blank clip of that many samples.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays its clip in frame time; no sound is made.</summary>
    public class AudioSource : Behaviour
    {
        bool paused;
        public AudioClip clip;
        public float time;
        public float volume = 1f;
        public bool loop;
        /// <summary>
        /// Nothing reads playOnAwake, so a source never starts by itself, unlike Unity, which plays
        /// the clip on Awake when it is set.
        /// </summary>
        public bool playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            paused = false;
        }

        public void Stop()
        {
            isPlaying = paused = false;
            time = 0f;
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= paused;
            paused = false;
        }

        internal void Advance(float seconds)
        {
            if (!isPlaying) return;
            time += seconds;
            if (time < clip.length) return;
            if (loop) time -= clip.length;
            else
            {
                time = clip.length;
                isPlaying = false;
            }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Fixed frames of 0.02 s, stepped by the host; nothing is scaled.</summary>
    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float unscaledDeltaTime => deltaTime;
        public static float time => Engine.frameCount * deltaTime;
        public static float fixedTime => time;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so the maximum is never returned, unlike Unity, whose float
        /// Range includes it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 point;
                do point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (point.magnitude > 1f);
                return point;
            }
        }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 right => new Vector3(1f, 0f);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1f };
    }

    public enum Space { World, Self }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
