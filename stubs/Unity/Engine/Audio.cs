// Stand-in for Unity audio: AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixer. They keep their
// state (clip, volume, isPlaying, time); nothing is heard. A playing source stops by itself when its clip ends.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // channels and stream are ignored and only length is kept, whereas Unity's clip also
            // reports channels, frequency and samples.
            return new AudioClip { name = name, length = (float)lengthSamples / Math.Max(1, frequency) };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        double startedAt = -1;
        float pausedAt = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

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

        public void Play() { if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; } startedAt = Time.unscaledTimeAsDouble; pausedAt = -1; }
        public void Stop() { startedAt = -1; pausedAt = -1; }
        public void Pause() { if (startedAt >= 0 && pausedAt < 0) pausedAt = time; }
        public void UnPause() { if (pausedAt >= 0) { float p = pausedAt; pausedAt = -1; time = p; } }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        internal static void Reset() { volume = 1f; pause = false; }
    }

    namespace Audio
    {
        /// <summary>
        /// The body is empty in this stub, while Unity's AudioMixer has members such as SetFloat
        /// and GetFloat for exposed parameters.
        /// </summary>
        public class AudioMixer : Object
        {
        }
    }
}
