/*
 * Plays a list of audio clips through two AudioSources made on this object, switching tracks
 * either at once or by fading one source out while the other fades in. Public commands such as
 * Play, Next, Pause or Stop pass through StartClip, which sets the current index and either
 * restarts the active source or runs the crossfade coroutine. Once a track is in, a watcher
 * coroutine polls the active source each frame and picks the next track when playback ends. The
 * first instance claims the static Instance and may persist across scenes; later copies destroy
 * their object. Auto-play actions run when the component is enabled and after each scene load.
 */
namespace MusicPlayerManager
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Audio;
    using UnityEngine.Events;
    using UnityEngine.SceneManagement;
    
    [DisallowMultipleComponent]
    [AddComponentMenu("Audio/Music Player Manager")]
    public class MusicPlayerManager : MonoBehaviour
    {
        // ---------- Types ----------
        public enum AutoPlayAction
        {
            None,
            PlayFirst,
            PlayRandom,
            ContinueLastTrack
        }
        
        [Serializable]
        public sealed class AudioClipEvent : UnityEvent<AudioClip>
        {
        }
        
        // ---------- Inspector ----------
        [Header("Playlist")]
        [Tooltip("All tracks this player can choose from.")]
        [SerializeField] private List<AudioClip> tracks = new List<AudioClip>();
        /// <summary>
        /// When false, Next and Previous call Stop at either end of the list instead of wrapping,
        /// and the end watcher does not advance after the last track.
        /// </summary>
        [Tooltip("After the last track ends, start again from the beginning.")]
        [SerializeField] private bool loopPlaylist = true;
        /// <summary>
        /// Only used when something is already playing; a value of 0 makes every switch an
        /// immediate restart.
        /// </summary>
        [Tooltip("Seconds to blend when switching tracks. 0 = instant switch.")]
        [SerializeField] [Min(0)] private float crossfadeSeconds = 0.75f;
        
        [Header("When To Start")]
        [Tooltip("What happens when entering Play Mode or enabling this component.")]
        [SerializeField] private AutoPlayAction onEnableStart = AutoPlayAction.None;
        [Tooltip("What happens after a new scene finishes loading.")]
        [SerializeField] private AutoPlayAction onSceneLoadedStart = AutoPlayAction.None;
        
        [Header("Playback Mode")]
        [Tooltip("Pick tracks in random order.")]
        [SerializeField] private bool playRandom = false;
        
        [Header("Audio Output")]
        [Tooltip("Overall loudness for the music.")]
        [Range(0f,1f)]
        [SerializeField] private float volume = 1f;
        [Tooltip("Optional Audio Mixer Group to route music output.")]
        [SerializeField] private AudioMixerGroup outputGroup;
        
        [Header("Behaviour")]
        [Tooltip("Keep this object when changing scenes.")]
        [SerializeField] private bool keepBetweenScenes = true;
        
        [Header("Events")]
        [Tooltip("Invoked when a new track starts.")]
        [SerializeField] private AudioClipEvent onTrackStarted;
        [Tooltip("Invoked when playback stops or a track ends.")]
        [SerializeField] private UnityEvent onStopped;
        
        // ---------- Runtime ----------
        [HideInInspector]
        [SerializeField] private int current = -1;
        /// <summary>
        /// The two sources never change, but the roles of active and idle swap after every
        /// completed crossfade.
        /// </summary>
        private AudioSource audioSourceOne;
        private AudioSource audioSourceTwo;
        private AudioSource active;
        private AudioSource idle;
        /// <summary>
        /// Kept separately because AudioSource.isPlaying is false while paused, so the end watcher
        /// could not tell a pause from a finished track.
        /// </summary>
        private bool paused;
        private Coroutine endWatch;
        private Coroutine xfade;
        
        // ---------- Singleton ----------
        public static MusicPlayerManager Instance { get; private set; }
        
        // ---------- Public API ----------
        public IReadOnlyList<AudioClip> Playlist => tracks;
        /// <summary>
        /// False while paused, since a paused AudioSource reports isPlaying as false.
        /// </summary>
        public bool IsPlaying => active != null && active.isPlaying;
        public bool IsPaused => paused;
        public bool RandomMode
        {
            get => playRandom;
            set => playRandom = value;
        }
        public float MasterVolume
        {
            get => volume;
            // Values outside 0..1 are clamped and pushed to both sources at once, e.g. 1.4 becomes
            // 1.
            set { volume = Mathf.Clamp01(value); ApplyVolume(); }
        }
        public string CurrentTrackName
        {
            get
            {
                // Returns empty text for no selection, an index past the list, or a null slot.
                if (current < 0 || current >= tracks.Count || tracks[current] == null) return string.Empty;
                return tracks[current].name;
            }
        }
        
        // ---------- Unity Lifecycle ----------
        private void Awake()
        {
            // A second copy removes its whole GameObject, not only this component, so other
            // components on that object go too.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
        
            Instance = this;
            // Must run before CreateSources so the sources are added to the object that will
            // persist.
            if (keepBetweenScenes) DontDestroyOnLoad(gameObject);
            CreateSources();
            ApplyVolume();
        }
        
        private void OnEnable()
        {
            // A copy destroyed in Awake is still enabled once; it has no sources and must not play.
            if (Instance != this) return;
            SceneManager.sceneLoaded += HandleSceneLoaded;
            ExecuteAuto(onEnableStart);
        }
        
        private void OnDisable()
        {
            // Removing a handler that was never added, as in a destroyed copy, leaves the event
            // unchanged.
            SceneManager.sceneLoaded -= HandleSceneLoaded;
        }
        
        private void OnDestroy()
        {
            // Clears the slot only for the owning instance, so a copy destroyed in Awake cannot
            // remove the real one.
            if (Instance == this) Instance = null;
        }
        
        // ---------- Commands ----------
        public void Play()
        {
            if (tracks == null || tracks.Count == 0) return;
            // If the slot at current is null, StartClip returns and nothing plays.
            if (current < 0 || current >= tracks.Count) current = 0;
            StartClip(current, true);
        }
        
        public void PlayIndex(int index)
        {
            if (tracks == null || tracks.Count == 0) return;
            // Out-of-range indices are ignored rather than wrapped or clamped.
            if (index < 0 || index >= tracks.Count) return;
            current = index;
            StartClip(current, true);
        }
        
        public void PlayFirst()
        {
            if (tracks == null || tracks.Count == 0) return;
            PlayIndex(0);
        }
        
        public void PlayRandomNow()
        {
            if (tracks == null || tracks.Count == 0) return;
            if (tracks.Count == 1) { PlayIndex(0); return; }
            // A pick equal to the current track moves one step forward, wrapping: with 4 tracks
            // and current 3, a roll of 3 becomes 0, so the same track never repeats.
            int attempt = UnityEngine.Random.Range(0, tracks.Count);
            if (attempt == current) attempt = (attempt + 1) % tracks.Count;
            PlayIndex(attempt);
        }
        
        public void Next()
        {
            if (tracks == null || tracks.Count == 0) return;
            if (playRandom) { PlayRandomNow(); return; }
            if (tracks.Count == 1) { if (loopPlaylist) PlayIndex(0); return; }
            // With current at -1 this gives 0; with 3 tracks and current 2 it gives 3, which wraps
            // to 0 or stops.
            int nextIndex = current + 1;
            if (nextIndex >= tracks.Count)
            {
                if (loopPlaylist) nextIndex = 0;
                else { Stop(); return; }
            }
            PlayIndex(nextIndex);
        }
        
        public void Previous()
        {
            if (tracks == null || tracks.Count == 0) return;
            // Random mode does not apply here; Previous always steps back through the list order.
            int previousIndex = current - 1;
            if (previousIndex < 0)
            {
                if (loopPlaylist) previousIndex = tracks.Count - 1;
                else { Stop(); return; }
            }
            PlayIndex(previousIndex);
        }
        
        public void Pause()
        {
            if (active == null || !active.isPlaying) return;
            active.Pause();
            paused = true;
        }
        
        public void Resume()
        {
            if (active == null || !paused) return;
            active.UnPause();
            paused = false;
            // Starts a fresh watcher, which waits until it sees the source playing again before
            // treating a stop as the end.
            WatchEnd();
        }
        
        public void Stop()
        {
            // Both coroutines are cancelled so neither a running fade nor the watcher can start
            // another track after the stop.
            if (xfade != null) StopCoroutine(xfade);
            if (endWatch != null) StopCoroutine(endWatch);
            if (audioSourceOne != null) audioSourceOne.Stop();
            if (audioSourceTwo != null) audioSourceTwo.Stop();
            paused = false;
            // Fires even if nothing was playing.
            onStopped?.Invoke();
        }
        
        public void SetMixerGroup(AudioMixerGroup group)
        {
            outputGroup = group;
            if (audioSourceOne != null) audioSourceOne.outputAudioMixerGroup = outputGroup;
            if (audioSourceTwo != null) audioSourceTwo.outputAudioMixerGroup = outputGroup;
        }
        
        // ---------- Helpers ----------
        private void CreateSources()
        {
            // The sources are added on every Awake of the surviving instance and never looped,
            // because track advance is done by the end watcher.
            audioSourceOne = gameObject.AddComponent<AudioSource>();
            audioSourceTwo = gameObject.AddComponent<AudioSource>();
            audioSourceOne.playOnAwake = false;
            audioSourceTwo.playOnAwake = false;
            audioSourceOne.loop = false;
            audioSourceTwo.loop = false;
            audioSourceOne.outputAudioMixerGroup = outputGroup;
            audioSourceTwo.outputAudioMixerGroup = outputGroup;
            active = audioSourceOne;
            idle = audioSourceTwo;
        }
        
        private void ApplyVolume()
        {
            if (audioSourceOne != null) audioSourceOne.volume = volume;
            if (audioSourceTwo != null) audioSourceTwo.volume = volume;
        }
        
        private void StartClip(int index, bool allowCrossfade)
        {
            if (tracks == null || tracks.Count == 0) return;
            if (index < 0 || index >= tracks.Count) return;
            AudioClip clip = tracks[index];
            if (clip == null) return;
            current = index;
            // Any fade in progress is cancelled before a new switch, leaving source volumes where
            // that fade stopped.
            if (xfade != null) StopCoroutine(xfade);
            if (allowCrossfade && active != null && active.isPlaying && crossfadeSeconds > 0f)
            {
                // The old track ending mid-fade must not advance the playlist; the fade restarts
                // the watcher once the new track is in.
                if (endWatch != null) StopCoroutine(endWatch);
                xfade = StartCoroutine(CrossfadeTo(clip));
                return;
            }
            // The immediate path reuses the active source and restarts it from time zero.
            active.Stop();
            active.clip = clip;
            active.time = 0f;
            // Resets volume in case a cancelled fade left this source quieter.
            ApplyVolume();
            active.Play();
            paused = false;
            onTrackStarted?.Invoke(clip);
            WatchEnd();
        }
        
        private IEnumerator CrossfadeTo(AudioClip nextClip)
        {
            // The new clip starts silent on the idle source, so both tracks are heard during the
            // blend.
            idle.Stop();
            idle.clip = nextClip;
            idle.time = 0f;
            idle.volume = 0f;
            idle.outputAudioMixerGroup = outputGroup;
            idle.Play();
            float timer = 0f;
            // Floors the length at 0.01 seconds so the division below stays defined.
            float duration = Mathf.Max(0.01f, crossfadeSeconds);
            // The fade targets the volume captured here; a later volume change is applied only
            // when the fade ends.
            float start = volume;
            while (timer < duration)
            {
                // Unscaled time keeps the fade moving when Time.timeScale is 0; with 0.75 seconds
                // and 0.3 elapsed, progress is 0.4, so the new source is at 0.4 of volume and the
                // old at 0.6.
                timer += Time.unscaledDeltaTime;
                float progress = Mathf.Clamp01(timer / duration);
                idle.volume = Mathf.Lerp(0f, start, progress);
                active.volume = Mathf.Lerp(start, 0f, progress);
                yield return null;
            }
            // Stops the faded-out source and swaps roles, so the new track becomes active and the
            // old source becomes the next idle one.
            active.Stop();
            AudioSource temp = active;
            active = idle;
            idle = temp;
            ApplyVolume();
            paused = false;
            // Listeners hear of the new track only after the fade finishes, not when it starts
            // sounding.
            onTrackStarted?.Invoke(active.clip);
            WatchEnd();
        }
        
        private void WatchEnd()
        {
            // Only one watcher may run; a leftover one would advance the playlist twice.
            if (endWatch != null) StopCoroutine(endWatch);
            endWatch = StartCoroutine(EndWatcher());
        }
        
        private IEnumerator EndWatcher()
        {
            bool started = false;
            while (true)
            {
                // Ends silently if there is no source or clip, so nothing advances.
                if (active == null || active.clip == null) yield break;
                if (paused) { yield return null; continue; }
                // A source not yet seen playing counts as not yet started, so the watcher keeps
                // waiting; the track counts as finished when playback seen running has stopped.
                // A source that played to the end is back at time zero, so its time is not read.
                if (active.isPlaying) started = true;
                else if (started) break;
                yield return null;
            }
            // On a natural end the stop event fires before the next track is chosen.
            onStopped?.Invoke();
            if (playRandom) PlayRandomNow();
            else if (loopPlaylist || current < tracks.Count - 1) Next();
        }
        
        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Runs on every scene load, including additive loads, in whatever mode is set.
            ExecuteAuto(onSceneLoadedStart);
        }
        
        private void ExecuteAuto(AutoPlayAction action)
        {
            if (action == AutoPlayAction.None) return;
            // If the active source already holds a clip, a paused track is resumed and any other
            // state is left as it is, so a persistent player keeps playing across scenes.
            if (action == AutoPlayAction.ContinueLastTrack)
            {
                if (active != null && active.clip != null)
                {
                    if (paused) Resume();
                    return;
                }
                if (tracks != null && tracks.Count > 0)
                {
                    if (current < 0) current = 0;
                    // No crossfade here, since nothing is playing on this path.
                    StartClip(current, false);
                }
                return;
            }
            if (action == AutoPlayAction.PlayFirst) { PlayFirst(); return; }
            if (action == AutoPlayAction.PlayRandom) { PlayRandomNow(); return; }
        }
    }
}
