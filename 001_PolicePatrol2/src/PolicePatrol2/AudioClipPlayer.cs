using System;
using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// One sound effect set in the inspector. It plays through AudioManager at volume times the
    /// player's effects volume.
    /// </summary>
    [Serializable]
    public class AudioClipPlayer
    {
        public AudioClip audioClip;
        public float volume = 1f;

        /// <summary>
        /// The source of the last Play or PlayLoop, kept so Stop can end it. One-shots are not kept.
        /// </summary>
        private AudioSource source;

        /// <summary>
        /// Plays the clip once from the start. If an earlier Play is still sounding, it stops first.
        /// </summary>
        public void Play()
        {
            PlayLoop(false);
        }

        /// <summary>
        /// Plays the clip on top of whatever is already sounding. Stop cannot end it.
        /// </summary>
        public void PlayOneShot()
        {
            AudioManager.Instance.Play(audioClip, volume * AudioManager.Instance.VolumeSFX);
        }

        /// <summary>
        /// Plays the clip, repeating it until Stop while loop is true. An earlier Play stops first.
        /// </summary>
        public void PlayLoop(bool loop = true)
        {
            Stop(false);
            source = AudioManager.Instance.Play(audioClip, volume * AudioManager.Instance.VolumeSFX);
            if (source)
            {
                source.loop = loop;
            }
        }

        /// <summary>
        /// Ends the sound of the last Play or PlayLoop. With smooth it fades out over half a second
        /// of real time; without it, it stops at once.
        /// </summary>
        public void Stop(bool smooth = true)
        {
            // The source goes back to AudioManager's pool when it falls silent, so it is only
            // stopped while it still holds this clip.
            if (source && source.clip == audioClip)
            {
                if (smooth)
                {
                    AudioManager.Instance.FadeOutAndStop(source);
                }
                else
                {
                    source.Stop();
                }
            }
            source = null;
        }
    }
}
