// Stand-in for the Unity engine's player loop, which the host steps: each frame of 0.02 s wakes what
// became active (Awake, OnEnable), starts what has not started, sends trigger contacts, updates,
// resumes due coroutines and Invoke calls, removes destroyed objects and loads a scene asked for.
// Messages are found by name, public or not, most derived first; an exception in one is logged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static int frameCount { get; private set; }

        /// <summary>The objects of the scene and those kept between scenes, in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>A prefab: an object outside the scene, there only to be instantiated.</summary>
        public static GameObject Asset(string name)
        {
            var prefab = new GameObject(name);
            objects.Remove(prefab);
            return prefab;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Destroys every object and forgets time, input, scenes and coroutines.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(Object.Destroy);
            RemoveDestroyed();
            coroutines.Clear();
            contacts.Clear();
            frameCount = 0;
            SceneManager.Clear();
            Keyboard.current = new Keyboard();
            Gamepad.current = new Gamepad();
            QualitySettings.vSyncCount = 0;
        }

        /// <summary>
        /// There are no FixedUpdate or LateUpdate calls here, unlike Unity. Trigger messages come
        /// between Start and Update, and coroutines resume after Update, as Unity resumes a yield
        /// null.
        /// </summary>
        static void Frame()
        {
            frameCount++;
            Live<AudioSource>().ForEach(source => source.Advance(Time.deltaTime));
            objects.ToList().ForEach(Wake);
            foreach (var behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.started || !Receives(behaviour)) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            Contacts();
            foreach (var behaviour in Live<MonoBehaviour>())
                if (behaviour.started && Receives(behaviour)) Call(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.done && coroutine.resumeFrame <= frameCount) Resume(coroutine);
            coroutines.RemoveAll(c => c.done);
            RemoveDestroyed();
            SceneManager.LoadPending();
        }

        static List<T> Live<T>() where T : Behaviour =>
            objects.Where(o => o.activeSelf && !o.destroyed).SelectMany(o => o.components.OfType<T>()).Where(b => b.enabled).ToList();

        static bool Receives(MonoBehaviour behaviour) =>
            behaviour.live && behaviour.enabled && behaviour.gameObject.activeSelf && !behaviour.gameObject.destroyed;

        internal static void Wake(GameObject go)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!go.activeSelf || go.destroyed) return;
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                    // An object destroyed in its Awake gets no other message, OnDestroy included.
                    if (go.destroyed)
                    {
                        behaviour.awoken = false;
                        return;
                    }
                }
                if (behaviour.enabled && !behaviour.live)
                {
                    behaviour.live = true;
                    Call(behaviour, "OnEnable");
                }
            }
        }

        /// <summary>For an object deactivated or destroyed: its contacts end, its coroutines stop, OnDisable.</summary>
        internal static void Disable(GameObject go)
        {
            foreach (var pair in contacts.Where(p => p.Item1.gameObject == go || p.Item2.gameObject == go).ToList())
            {
                contacts.Remove(pair);
                Touch(pair, "OnTriggerExit2D");
            }
            coroutines.ForEach(c => c.done |= c.owner.gameObject == go);
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().Where(b => b.live).ToList())
            {
                behaviour.live = false;
                Call(behaviour, "OnDisable");
            }
        }

        internal static void RemoveDestroyed()
        {
            foreach (var go in objects.Where(o => o.destroyed).ToList())
            {
                objects.Remove(go);
                foreach (var behaviour in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
                    Call(behaviour, "OnDestroy");
            }
        }

        /// <summary>Pairs of enabled boxes, one a trigger, that overlap; ended contacts exit before new ones enter.</summary>
        static void Contacts()
        {
            // No Rigidbody2D is needed for a pair to touch here, unlike Unity, which sends trigger
            // messages only when at least one of the two has a Rigidbody2D.
            var boxes = Live<BoxCollider2D>();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && Overlap(boxes[i], boxes[j])) now.Add((boxes[i], boxes[j]));
            foreach (var pair in contacts.Except(now).ToList())
            {
                contacts.Remove(pair);
                Touch(pair, "OnTriggerExit2D");
            }
            foreach (var pair in now.Except(contacts).ToList())
            {
                contacts.Add(pair);
                Touch(pair, "OnTriggerEnter2D");
            }
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            // Boxes are centred on the object's position and ignore scale, rotation and collider
            // offset, unlike Unity's BoxCollider2D; boxes whose edges only touch do not count.
            Vector3 p = a.transform.position, q = b.transform.position;
            return Math.Abs(p.x - q.x) < (a.size.x + b.size.x) / 2 && Math.Abs(p.y - q.y) < (a.size.y + b.size.y) / 2;
        }

        static void Touch((BoxCollider2D a, BoxCollider2D b) pair, string message)
        {
            Send(pair.a.gameObject, message, pair.b);
            Send(pair.b.gameObject, message, pair.a);
        }

        static void Send(GameObject go, string message, object arg)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
                if (Receives(behaviour)) Call(behaviour, message, arg);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        /// <summary>Runs to the next yield: null waits a frame, WaitForSeconds that much game time.</summary>
        static void Resume(Coroutine coroutine)
        {
            try
            {
                coroutine.done |= !coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Log(e);
            }
            var wait = coroutine.routine.Current as WaitForSeconds;
            // Waits are rounded up to whole 0.02 s frames, so WaitForSeconds(0.05) resumes 3
            // frames later and WaitForSeconds(0) resumes 1 frame later, not after the exact time
            // as in Unity.
            coroutine.resumeFrame = frameCount + (wait == null ? 1 : Math.Max(1, (int)Math.Ceiling(wait.seconds / Time.deltaTime - 1e-3)));
        }

        internal static MethodInfo Find(Type type, string name, int argumentCount)
        {
            if (methods.TryGetValue((type, name, argumentCount), out var found)) return found;
            for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argumentCount);
            return methods[(type, name, argumentCount)] = found;
        }

        /// <summary>Calls the method if the behaviour has it; a text argument is converted to the parameter's type.</summary>
        internal static void Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            var method = Find(behaviour.GetType(), name, args.Length);
            if (method == null) return;
            try
            {
                var types = method.GetParameters().Select(p => p.ParameterType).ToArray();
                method.Invoke(behaviour, args.Select((a, i) => a is string text && types[i] != typeof(string)
                    ? Convert.ChangeType(text, types[i], CultureInfo.InvariantCulture) : a).ToArray());
            }
            catch (Exception e)
            {
                Log(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        static void Log(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message);
    }
}
