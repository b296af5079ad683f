// Stand-in for UnityEngine.AudioSource and AudioClip (Unity is not on this machine): a value holder that makes no sound; Play and PlayOneShot set isPlaying for the clip's length.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] int m_Samples;
        [SerializeField] int m_Frequency = 44100;

        AudioClip() { }

        /// <summary>Length in seconds: samples per channel divided by the sample rate.</summary>
        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
    }

    /// <summary>Sounds run on real (unscaled) time, as Unity's audio is not slowed or paused by Time.timeScale.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        [SerializeField] float m_Volume = 1f;

        bool playing, paused;
        float clipEnd, oneShotEnd = float.NegativeInfinity;

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        static float Now { get { return Time.unscaledTime; } }

        float Duration(AudioClip c) { return pitch == 0f ? float.PositiveInfinity : c.length / Math.Abs(pitch); }

        public bool isPlaying
        {
            get
            {
                if (paused || !isActiveAndEnabled) return false;
                return (playing && (loop || Now < clipEnd)) || Now < oneShotEnd;
            }
        }

        public void Play()
        {
            paused = false;
            playing = clip != null && isActiveAndEnabled;
            if (playing) clipEnd = Now + Duration(clip);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            paused = false;
            oneShotEnd = Math.Max(oneShotEnd, Now + Duration(clip));
        }

        public void Stop()
        {
            playing = paused = false;
            oneShotEnd = float.NegativeInfinity;
        }
    }
}
