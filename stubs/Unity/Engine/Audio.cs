// Stand-in for Unity audio: AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixer. They keep their
// state (clip, volume, isPlaying, time); nothing is heard. A playing source stops by itself when its clip ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool loadInBackground => false;
        public bool preloadAudioData => true;
        float[] data;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = Math.Max(1, frequency), length = (float)lengthSamples / Math.Max(1, frequency), data = new float[lengthSamples * Math.Max(1, channels)] };
        }
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public bool GetData(float[] dst, int offsetSamples) { if (data != null) Array.Copy(data, Math.Min(offsetSamples * channels, data.Length), dst, 0, Math.Min(dst.Length, data.Length - Math.Min(offsetSamples * channels, data.Length))); return true; }
        public bool SetData(float[] src, int offsetSamples) { if (data != null) Array.Copy(src, 0, data, Math.Min(offsetSamples * channels, data.Length), Math.Min(src.Length, data.Length - Math.Min(offsetSamples * channels, data.Length))); return true; }
    }

    public sealed class AudioSource : Behaviour
    {
        double startedAt = -1;
        float pausedAt = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool bypassEffects { get; set; }
        public float minDistance { get; set; } = 1;
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>Clips passed to PlayOneShot, most recent last.</summary>
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying
        {
            get
            {
                if (startedAt < 0 || pausedAt >= 0 || !isActiveAndEnabled) return false;
                if (loop || clip == null || clip.length <= 0) return clip != null;
                return Time.unscaledTimeAsDouble - startedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch));
            }
        }
        public float time
        {
            get { if (startedAt < 0 || clip == null) return 0; if (pausedAt >= 0) return pausedAt; float t = (float)(Time.unscaledTimeAsDouble - startedAt) * Math.Abs(pitch); return clip.length > 0 ? (loop ? t % clip.length : Math.Min(t, clip.length)) : 0; }
            set { startedAt = Time.unscaledTimeAsDouble - value / Math.Max(0.01f, Math.Abs(pitch)); if (pausedAt >= 0) pausedAt = value; }
        }
        public int timeSamples { get => clip == null ? 0 : (int)(time * clip.frequency); set { if (clip != null) time = (float)value / clip.frequency; } }

        public void Play() { if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; } startedAt = Time.unscaledTimeAsDouble; pausedAt = -1; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip c) { if (c != null) oneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
        public void Stop() { startedAt = -1; pausedAt = -1; }
        public void Pause() { if (startedAt >= 0 && pausedAt < 0) pausedAt = time; }
        public void UnPause() { if (pausedAt >= 0) { float p = pausedAt; pausedAt = -1; time = p; } }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        internal static void Reset() { volume = 1f; pause = false; }
    }

    namespace Audio
    {
        public class AudioMixerGroup : Object { public AudioMixer audioMixer { get; internal set; } }
        public class AudioMixerSnapshot : Object { public void TransitionTo(float timeToReach) { } }
        public class AudioMixer : Object
        {
            readonly Dictionary<string, float> values = new Dictionary<string, float>();
            public AudioMixerGroup outputAudioMixerGroup { get; set; }
            public bool SetFloat(string name, float value) { values[name] = value; return true; }
            public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
            public bool ClearFloat(string name) => values.Remove(name);
            public AudioMixerGroup[] FindMatchingGroups(string subPath) => new AudioMixerGroup[0];
            public AudioMixerSnapshot FindSnapshot(string name) => null;
        }
    }
}
