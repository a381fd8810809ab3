// Stand-in for Unity's modules that src/ uses besides UnityEngine: the audio mixer group, UnityEvent,
// the scene manager (a build list that the host registers) and the Input System (keys and buttons
// that the host presses for one frame or holds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        Action<T0> listeners;
        public void AddListener(Action<T0> call) => listeners += call;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name, int buildIndex);

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        static int pending = -1;
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>For the host: the next scene of the build list, with what builds it.</summary>
        public static void AddToBuild(string name, Action build) => buildList.Add((name, build));

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => Request(buildList.FindIndex(s => s.name == sceneName), sceneName);

        public static void LoadScene(int sceneBuildIndex) => Request(sceneBuildIndex, "#" + sceneBuildIndex);

        static void Request(int index, string scene)
        {
            if (index < 0 || index >= buildList.Count) Debug.LogError("Scene '" + scene + "' is not in the build list");
            else pending = index;
        }

        /// <summary>At the end of the frame: all but the kept objects go, the scene is built and woken, then sceneLoaded.</summary>
        internal static void LoadPending()
        {
            if (pending < 0) return;
            active = new Scene(buildList[pending].name, pending);
            pending = -1;
            Engine.Objects.Where(o => !o.kept).ToList().ForEach(Object.Destroy);
            Engine.RemoveDestroyed();
            buildList[active.buildIndex].build();
            Engine.Objects.ToList().ForEach(Engine.Wake);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            buildList.Clear();
            pending = -1;
            active = default;
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        int pressedFrame = -1;

        /// <summary>For the host: held down until set back.</summary>
        public bool held;
        public bool wasPressedThisFrame => pressedFrame == Engine.frameCount;
        public bool isPressed => held || wasPressedThisFrame;

        /// <summary>For the host: pressed in the next frame stepped, for that frame.</summary>
        public void Press() => pressedFrame = Engine.frameCount + 1;
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; } = new Keyboard();
        public readonly ButtonControl digit1Key = new(), digit2Key = new(), digit3Key = new(), digit4Key = new();
        public readonly ButtonControl upArrowKey = new(), leftArrowKey = new(), rightArrowKey = new();
    }

    public class Gamepad
    {
        public static Gamepad current { get; internal set; } = new Gamepad();
        public readonly ButtonControl leftShoulder = new(), leftTrigger = new(), rightShoulder = new(), rightTrigger = new(), aButton = new();
    }
}
