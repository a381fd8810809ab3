// The host's part, which Unity's scene files and editor would do: registers the build list, builds
// the scenes "Level" and "End" (fields set by name, as a scene file sets them), steps frames on
// typed commands and reads the state back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.GGJ2026.Scripts;
using MoreMountains.CorgiEngine;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Music = MusicPlayerManager.MusicPlayerManager;

/// <summary>
/// Builds the example scenes by hand and drives them through Engine: Open resets it, registers both
/// builders and steps two frames; Run turns a typed line into key input, a message or a wait and
/// then steps frames; Values reads objects back by name as text. All state lives in Engine's object
/// list and in Keyboard.current and Gamepad.current, which Engine.Reset replaces, so Open must run
/// before Run or State. Private fields, including the switch manager's list of a private nested
/// type, are filled by reflection through Set and Get.
/// </summary>
public static class Level
{
    /// <summary>A fresh start: the build list registered, scene 0 loaded at the end of the first frame, started in the second.</summary>
    public static void Open()
    {
        Engine.Reset();
        SceneManager.AddToBuild("Level", BuildLevel);
        SceneManager.AddToBuild("End", BuildEnd);
        SceneManager.LoadScene(0);
        Engine.Step(2);
    }

    /// <summary>
    /// Set and Get throw on a field name that is not found, since Field then returns null. A
    /// private field declared in a base class is not found either, as GetField does not search base
    /// types for private members.
    /// </summary>
    public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    public static object Get(object target, string field) => Field(target, field).GetValue(target);

    static FieldInfo Field(object target, string field) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    static Transform Point(string name, float x, float y = 0)
    {
        var point = new GameObject(name).transform;
        point.position = new Vector3(x, y);
        return point;
    }

    /// <summary>An object with the component; with a width, a trigger zone that wide.</summary>
    static T Place<T>(string name, float x, float zoneWidth = 0, float y = 0) where T : Component, new()
    {
        var go = Point(name, x, y).gameObject;
        // The zone is 2 units tall and centred on the object. Against the player's 1-by-1 box, a
        // 2-wide zone at x 5 is touched while the player's x lies strictly between 3.5 and 6.5.
        if (zoneWidth > 0)
        {
            var zone = go.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(zoneWidth, 2);
        }
        return go.AddComponent<T>();
    }

    static void BuildLevel()
    {
        var switcher = Place<AnimalSwitchManager>("Animals", 0);
        // animals holds AnimalData, a private nested type, so it is handled as an untyped IList,
        // and each entry is built with Activator and filled by field name.
        var animals = (IList)Get(switcher, "animals");
        foreach (var type in Enum.GetValues<AnimalType>())
        {
            // Engine.Asset keeps the prefab out of the object list, so it gets no messages and
            // only clones made from it join the scene.
            var prefab = Engine.Asset(type.ToString());
            prefab.tag = "Player";
            prefab.AddComponent<CharacterClass>().type = type;
            // At 0.02 s a frame this is 0.16 units a frame, so "hold right 1" (50 frames) moves 8
            // units.
            prefab.AddComponent<CharacterHorizontalMovement>().WalkSpeed = 8;
            // A default 1-by-1 box that is no trigger; it still meets the zones because Engine
            // pairs two boxes when either one is a trigger.
            prefab.AddComponent<BoxCollider2D>();
            prefab.AddComponent<Animator>().layers.AddRange(new[] { "Open", "TrashDigger" });
            var icon = new GameObject(type + "Icon");
            // Only animals whose enum value is at most Cat's start with a visible icon, and
            // IsUnlocked below is copied from it.
            icon.SetActive(type <= AnimalType.Cat);
            var animal = Activator.CreateInstance(typeof(AnimalSwitchManager).GetNestedType("AnimalData", BindingFlags.NonPublic));
            Set(animal, "name", type.ToString());
            Set(animal, "AnimalType", type);
            Set(animal, "IsUnlocked", icon.activeSelf);
            Set(animal, "CharacterPrefab", prefab.AddComponent<Character>());
            Set(animal, "UIElement", icon);
            animals.Add(animal);
        }

        var dialog = Place<DialogPopup>("Dialog", 5, 2);
        dialog.dialogBox = new GameObject("DialogBox");
        dialog.dialogText = dialog.dialogBox.AddComponent<TMP_Text>();
        dialog.dialogs = new List<DialogPopup.Dialog>
        {
            new DialogPopup.Dialog { type = AnimalType.Dog, text = "Something is buried past the door." },
            new DialogPopup.Dialog { type = AnimalType.Cat, text = "The way out is mine alone." },
            new DialogPopup.Dialog { type = AnimalType.Raccoon, text = "That bin smells of treasure." },
            new DialogPopup.Dialog { type = AnimalType.Dog, text = "A second Dog line, never shown." },
        };

        var trash = Place<TrashDigPoint>("Trash", 10, 2);
        trash.prize = new GameObject("Prize");
        // Clones of this asset are named Dust(Clone), which is what the dust count in Values looks
        // for.
        trash.particlePrefab = Engine.Asset("Dust");
        trash.particlePrefab.AddComponent<ParticleSystem>();

        var door = Place<OpenDoor>("Door", 15, 2);
        door.grabpoint = Point("GrabPoint", 16);
        // Place with no width gives a plain 1-by-1 box that is no trigger, so it never pairs with
        // the player's box; the wall shows in the state only as on or off.
        door.wallObject = Place<BoxCollider2D>("Wall", 17);
        door.doorAnimator = door.gameObject.AddComponent<Animator>();
        door.particleEffect = door.gameObject.AddComponent<ParticleSystem>();

        var hole = Place<DigPoint>("Hole", 20, 2);
        hole.interactiveType = AnimalType.Dog;
        hole.destination = Point("HoleExit", 60);

        // A 6-wide zone at x 28 is touched by the player between x 24.5 and 31.5, so the respawn
        // points at 23 and 33 lie just outside it on either side.
        var water = Place<EntryBarrier>("Water", 28, 6);
        water.allowedType = AnimalType.Dog;
        water.leftRespawn = Point("LeftRespawn", 23);
        water.rightRespawn = Point("RightRespawn", 33);

        var exit = Place<EndSceneTrigger>("Exit", 40, 2);
        exit.allowedType = AnimalType.Cat;
        exit.sceneToLoad = 1;

        Place<CloudMove>("Cloud", 0, y: 6);
        Place<Floater>("Coin", 12, y: 2).spin = true;
        var rock = Place<RandomRotator>("Rock", 30, y: 3);
        rock.tumble = 5;
        rock.gameObject.AddComponent<Rigidbody>();
        Place<BlobShadow>("Shadow", 0);
        Place<vsync>("VSync", 0);
        BuildEnd();
    }

    static void BuildEnd()
    {
        Place<SceneController>("SceneController", 0);
        var music = Place<Music>("Music", 0);
        // Each blank clip is 4 * 44100 samples at 44100 Hz, so it lasts 4 s, or 200 frames.
        Set(music, "tracks", new[] { "Theme", "Chase", "Finale" }.Select(n => AudioClip.Create(n, 4 * 44100, 2, 44100, false)).ToList());
        Set(music, "onEnableStart", Music.AutoPlayAction.PlayFirst);
        Set(music, "onSceneLoadedStart", Music.AutoPlayAction.ContinueLastTrack);
        Set(music, "volume", 0.8f);
    }

    /// <summary>Carries out one typed command; false for a line it cannot read.</summary>
    public static bool Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float seconds = 0;
        // The last word must be a non-negative number in invariant form: "wait 1.5" is timed,
        // while "wait 1,5" and "wait -1" are not and return false.
        bool timed = words.Length > 1 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0;
        // Only a two-word line can name a key; an unknown name gives null, so "press" then falls
        // through to false.
        var key = words.Length == 2 ? Key(words[1]) : null;
        switch (words.FirstOrDefault())
        {
            case "press" when key != null:
                key.Press();
                // The frame of the press, then one for what it set off (a new contact) to show.
                Engine.Step(2);
                return true;
            case "hold" when words.Length == 3 && timed && (words[1] == "left" || words[1] == "right"):
                var arrow = words[1] == "left" ? Keyboard.current.leftArrowKey : Keyboard.current.rightArrowKey;
                arrow.held = true;
                Engine.Step(Frames(seconds));
                arrow.held = false;
                return true;
            case "wait" when words.Length == 2 && timed:
                Engine.Step(Frames(seconds));
                return true;
            // GameObject.Find sees only active objects. A fourth word reaches the method as text
            // and Engine.Call converts it to the parameter's type. A missing object is logged, yet
            // the frames still run and the line still counts as read.
            case "send" when words.Length is 3 or 4:
                var target = GameObject.Find(words[1]);
                if (target == null) Debug.LogError("No object " + words[1]);
                else target.SendMessage(words[2], words.Length == 4 ? words[3] : null);
                // The frame in which a scene asked for loads, then one for it to start.
                Engine.Step(2);
                return true;
        }
        return false;
    }

    /// <summary>
    /// 1 s gives 50 frames; 0.005 s rounds to 0, so a hold or wait that short steps nothing.
    /// </summary>
    static int Frames(float seconds) => (int)Math.Round(seconds / Time.deltaTime);

    static ButtonControl Key(string name) => name switch
    {
        "1" => Keyboard.current.digit1Key,
        "2" => Keyboard.current.digit2Key,
        "3" => Keyboard.current.digit3Key,
        "4" => Keyboard.current.digit4Key,
        "up" => Keyboard.current.upArrowKey,
        "lb" => Gamepad.current.leftShoulder,
        "lt" => Gamepad.current.leftTrigger,
        "rb" => Gamepad.current.rightShoulder,
        "rt" => Gamepad.current.rightTrigger,
        "a" => Gamepad.current.aButton,
        _ => null,
    };

    /// <summary>
    /// Each pair is written as key=value and the pairs are joined by spaces; right after Open, t
    /// reads 0.04 from the two frames stepped.
    /// </summary>
    public static string State() => string.Join(" ", Values().Select(v => v.Key + "=" + v.Value));

    /// <summary>The state, key by key; "-" where the scene lacks the object.</summary>
    public static Dictionary<string, string> Values()
    {
        // FindWithTag skips inactive and destroyed objects, and prefabs are outside the list, so
        // this gives the first active Player-tagged object or null.
        var player = GameObject.FindWithTag("Player")?.GetComponent<Character>();
        var music = Music.Instance;
        return new Dictionary<string, string>
        {
            ["t"] = Number(Time.time),
            ["scene"] = SceneManager.GetActiveScene().name,
            ["animal"] = Or(player, p => p.GetComponent<CharacterClass>().type.ToString()),
            ["x"] = Or(player, p => Number(p.transform.position.x)),
            ["frozen"] = Or(player, p => YesNo(p.IsFrozen)),
            ["speed"] = Or(player, p => Number(p.FindAbility<CharacterHorizontalMovement>().WalkSpeed)),
            ["swimming"] = Or(player, p => YesNo(p._animator.GetBool("Swimming"))),
            ["icons"] = Or(Find("Animals"), _ => string.Join(",", Enum.GetNames<AnimalType>().Select(n => Find(n + "Icon")).Where(o => o?.activeSelf == true).Select(o => o.name))),
            ["dialog"] = Or(Find("DialogBox"), o => o.activeSelf ? "\"" + o.GetComponent<TMP_Text>().text + "\"" : "hidden"),
            ["prize"] = Or(Find("Prize"), o => o.activeSelf ? "shown" : "hidden"),
            ["dust"] = Or(Find("Trash"), _ => Engine.Objects.Count(o => o.name == "Dust(Clone)").ToString()),
            ["wall"] = Or(Find("Wall"), o => o.GetComponent<BoxCollider2D>().enabled ? "on" : "off"),
            ["door"] = Or(Find("Door"), o => o.GetComponent<Animator>().GetBool("Open") ? "open" : "closed"),
            ["open"] = Or(player, p => Number(Weight(p, "Open"))),
            ["trash"] = Or(player, p => Number(Weight(p, "TrashDigger"))),
            ["music"] = Or(music, m => m.CurrentTrackName == "" ? "none" : m.CurrentTrackName),
            ["playing"] = Or(music, m => YesNo(m.IsPlaying)),
            ["paused"] = Or(music, m => YesNo(m.IsPaused)),
            ["volume"] = Or(music, m => Number(m.MasterVolume)),
            ["cloud"] = Or(Find("Cloud"), o => Number(o.transform.position.x)),
            ["coin"] = Or(Find("Coin"), o => Number(o.transform.position.y)),
            ["rock"] = Or(Find("Rock"), o => Number(o.GetComponent<Rigidbody>().angularVelocity.magnitude)),
            ["vsync"] = Or(Find("VSync"), _ => QualitySettings.vSyncCount.ToString()),
        };
    }

    /// <summary>An object of the scene by name, active or not.</summary>
    static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name);

    static string Or<T>(T thing, Func<T, string> read) where T : class => thing == null ? "-" : read(thing);

    static string Number(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    static string YesNo(bool value) => value ? "yes" : "no";

    /// <summary>
    /// An unknown layer gives index -1, and a layer whose weight was never set reads 0.
    /// </summary>
    static float Weight(Character player, string layer) => player._animator.GetLayerWeight(player._animator.GetLayerIndex(layer));
}
