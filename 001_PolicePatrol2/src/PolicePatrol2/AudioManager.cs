using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PolicePatrol2
{
    /// <summary>
    /// Plays the music, effects and voice lines on AudioSources that it adds to its own object.
    /// Volumes start from the player's profile. The inspector holds the clips, grouped the way the
    /// game calls them.
    /// </summary>
    public class AudioManager : MonoBehaviourSinglton<AudioManager>
    {
        /// <summary>
        /// The share of the music volume left while the music is lowered under a voice.
        /// </summary>
        private const float LoweredMusicFactor = 0.25f;
        private const float StopFadeDuration = 0.5f;

        public SFXDataClass SFX;
        public MusicDataClass Music;
        public MissionDataClass Mission;

        private AudioSource musicSource;
        private readonly List<AudioSource> sources = new List<AudioSource>();
        private Coroutine musicFade;
        private bool musicLowered;

        // Unset, the volumes are the profile's. Setting them (dialogues and cinematics lower them
        // for a while) leaves the saved profile values alone.
        private float? volumeSFX;
        private float? volumeMusic;
        private float? volumeVoice;

        public float VolumeSFX
        {
            get { return volumeSFX ?? DatabaseManager.Instance.ProfileData.SFXVolume; }
            set { volumeSFX = value; }
        }

        /// <summary>
        /// Setting it applies to the playing music at once and cancels a fade in progress.
        /// </summary>
        public float VolumeMusic
        {
            get { return volumeMusic ?? DatabaseManager.Instance.ProfileData.MusicVolume; }
            set
            {
                volumeMusic = value;
                StopMusicFade();
                MusicSource.volume = MusicLevel;
            }
        }

        public float VolumeVoice
        {
            get { return volumeVoice ?? DatabaseManager.Instance.ProfileData.VoiceVolume; }
            set { volumeVoice = value; }
        }

        private AudioSource MusicSource
        {
            get
            {
                if (!musicSource)
                {
                    musicSource = gameObject.AddComponent<AudioSource>();
                    musicSource.loop = true;
                }
                return musicSource;
            }
        }

        private float MusicLevel
        {
            get { return musicLowered ? VolumeMusic * LoweredMusicFactor : VolumeMusic; }
        }

        private void Start()
        {
            ChangeMusic(Music.MainMenu);
        }

        /// <summary>
        /// Plays a voice line at the voice volume. The returned source tells when it has ended.
        /// </summary>
        public AudioSource Play(AudioClip clip)
        {
            return Play(clip, VolumeVoice);
        }

        /// <summary>
        /// Plays clip once on a free source at the given volume and returns that source. Returns
        /// null when there is no clip.
        /// </summary>
        public AudioSource Play(AudioClip clip, float volume)
        {
            if (!clip)
            {
                return null;
            }
            AudioSource source = GetFreeSource();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            return source;
        }

        /// <summary>
        /// Plays an effect at the effects volume after delay real seconds. Stop(clip) can end it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float delay = 0f)
        {
            if (delay > 0f)
            {
                StartCoroutine(PlayAfter(clip, delay));
            }
            else
            {
                Play(clip, VolumeSFX);
            }
        }

        /// <summary>
        /// Stops every sound of this clip that Play or PlayOneShot started.
        /// </summary>
        public void Stop(AudioClip clip)
        {
            foreach (AudioSource source in sources)
            {
                if (source && source.clip == clip)
                {
                    source.Stop();
                }
            }
        }

        /// <summary>
        /// Loops clip as the music. If that clip is already playing, it goes on without a restart.
        /// </summary>
        public void ChangeMusic(AudioClip clip)
        {
            if (MusicSource.clip == clip && MusicSource.isPlaying)
            {
                return;
            }
            StopMusicFade();
            MusicSource.clip = clip;
            MusicSource.volume = MusicLevel;
            MusicSource.Play();
        }

        /// <summary>
        /// Lowers the music under a voice or dialogue (state false), or brings it back to
        /// VolumeMusic (state true). It fades over duration real seconds; 0 changes it at once.
        /// </summary>
        public void ChangeVolumeMusic(bool state, int duration = 0)
        {
            musicLowered = !state;
            StopMusicFade();
            if (duration > 0 && isActiveAndEnabled)
            {
                musicFade = StartCoroutine(Fade(MusicSource, MusicLevel, duration, false));
            }
            else
            {
                MusicSource.volume = MusicLevel;
            }
        }

        /// <summary>
        /// Fades source out over half a second of real time, then stops it (AudioClipPlayer.Stop).
        /// </summary>
        internal void FadeOutAndStop(AudioSource source)
        {
            if (isActiveAndEnabled)
            {
                StartCoroutine(Fade(source, 0f, StopFadeDuration, true));
            }
            else
            {
                source.Stop();
            }
        }

        /// <summary>
        /// A source that is not sounding, or a new one. A source that is fading out still counts
        /// as sounding.
        /// </summary>
        private AudioSource GetFreeSource()
        {
            foreach (AudioSource source in sources)
            {
                if (source && !source.isPlaying)
                {
                    source.loop = false;
                    return source;
                }
            }
            AudioSource added = gameObject.AddComponent<AudioSource>();
            sources.Add(added);
            return added;
        }

        private void StopMusicFade()
        {
            if (musicFade != null)
            {
                StopCoroutine(musicFade);
                musicFade = null;
            }
        }

        private IEnumerator PlayAfter(AudioClip clip, float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            Play(clip, VolumeSFX);
        }

        // Real time, since sound goes on when the game is paused or slowed.
        private IEnumerator Fade(AudioSource source, float to, float duration, bool stopAtEnd)
        {
            float from = source.volume;
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                source.volume = Mathf.Lerp(from, to, t / duration);
                yield return null;
            }
            source.volume = to;
            if (stopAtEnd)
            {
                source.Stop();
            }
        }

        [Serializable]
        public class SFXDataClass
        {
            public enum DefaultSFXEnum
            {
                Click,
                ClickFooter
            }

            public AudioClipPlayer[] clickSetting;
            public AudioClipPlayer[] clickFotter;
            public AudioClipPlayer[] BackButton;
            public AudioClipPlayer[] carSelect;
            public AudioClipPlayer ArrowUI;
            public AudioClipPlayer MapPin;
            public AudioClipPlayer cameraShutter;
            public AudioClipPlayer playGame;
            public AudioClipPlayer transitionIn;
            public AudioClipPlayer transitionOut;
            public AudioClipPlayer notif;
            public AudioClipPlayer earnMechanic;
            public AudioClipPlayer spendMechanic;

            public GarageDataClass Garage;
            public HudSFXDataClass HudSFX;
            public StatisticDataClass Statistic;
            public QuizDataClass Quiz;
            public PopUpDataClass PopUp;
            public PistDataClass pist;

            /// <summary>
            /// A random one of the setting clicks, or of the footer clicks.
            /// </summary>
            public void PlayClick(DefaultSFXEnum type = DefaultSFXEnum.Click)
            {
                AudioClipPlayer[] clicks = type == DefaultSFXEnum.ClickFooter ? clickFotter : clickSetting;
                if (clicks.Length > 0)
                {
                    clicks[Random.Range(0, clicks.Length)].PlayOneShot();
                }
            }

            /// <summary>
            /// The sound of a page sliding in (show) or out.
            /// </summary>
            public void PlayTransition(bool show)
            {
                (show ? transitionIn : transitionOut).PlayOneShot();
            }

            public void PlayNotif()
            {
                notif.PlayOneShot();
            }

            public void PlayEarnMechanic()
            {
                earnMechanic.PlayOneShot();
            }

            public void PlaySpendMechanic()
            {
                spendMechanic.PlayOneShot();
            }

            [Serializable]
            public class GarageDataClass
            {
                public AudioClipPlayer Engine;
                public AudioClipPlayer ECU;
                public AudioClipPlayer BrakeDisk;
                public AudioClipPlayer TurboCharge;
                public AudioClipPlayer GearBox;
                public AudioClipPlayer Nitro;
                public AudioClipPlayer Tire;
                public AudioClipPlayer Front;
                public AudioClipPlayer Side;
                public AudioClipPlayer Rear;
                public AudioClipPlayer BulletProof;
                public AudioClipPlayer Cage;
                public AudioClipPlayer Ring;
                public AudioClipPlayer RingColor;
                public AudioClipPlayer Spoiler;
                public AudioClipPlayer CarHeight;
                public AudioClipPlayer Exhaust;
                public AudioClipPlayer MirrorWindow;
                public AudioClipPlayer Siren;
                public AudioClipPlayer Horn;
                public AudioClipPlayer FastFix;
            }

            [Serializable]
            public class HudSFXDataClass
            {
                public AudioClipPlayer showHudFX;
                public AudioClipPlayer hideHudFX;
                public AudioClipPlayer overTakeHudFX;
                public AudioClipPlayer fixCounterHudFX;
                public AudioClipPlayer XpHudFX;
            }

            [Serializable]
            public class StatisticDataClass
            {
                public AudioClipPlayer missionSuccess;
                public AudioClipPlayer missionFailed;
                public AudioClipPlayer starsGold;
                public AudioClipPlayer starsSilver;
                public AudioClipPlayer starsBoronz;
                public AudioClipPlayer fail;
                public AudioClipPlayer xpEarnedCounter;
                public AudioClipPlayer badgeEarned;
            }

            [Serializable]
            public class QuizDataClass
            {
                public AudioClipPlayer correctAnswer;
                public AudioClipPlayer wrongAnswer;
                public AudioClipPlayer timer;
                public AudioClipPlayer win;
            }

            [Serializable]
            public class PopUpDataClass
            {
                public AudioClipPlayer bisim;
            }

            [Serializable]
            public class PistDataClass
            {
                public AudioClipPlayer Countdown;
            }
        }

        [Serializable]
        public class MusicDataClass
        {
            public AudioClip MainMenu;
            public AudioClip winState;
            public AudioClip failState;
            public AudioClip AMission;
            public AudioClip BMission;
            public AudioClip CMission;
            public AudioClip DMission;
            public AudioClip EMission;
            public AudioClip LicensesMission;
            public AudioClip TimeTrial;
        }

        /// <summary>
        /// Radio lines heard during missions.
        /// </summary>
        [Serializable]
        public class MissionDataClass
        {
            public AudioClip MissionTypeB;
            public AudioClip MissionTypeC;
            public MissionTypeDDataClass missionTypeD;

            /// <summary>
            /// Each read gives a random line of its zone, or null when the zone has none.
            /// </summary>
            [Serializable]
            public class MissionTypeDDataClass
            {
                public AudioClip[] seenZoneClips;
                public AudioClip[] safeZoneClips;
                public AudioClip[] escapeZoneClips;

                public AudioClip SeenZone { get { return Pick(seenZoneClips); } }
                public AudioClip SafeZone { get { return Pick(safeZoneClips); } }
                public AudioClip EscapeZone { get { return Pick(escapeZoneClips); } }

                private static AudioClip Pick(AudioClip[] clips)
                {
                    return clips.Length > 0 ? clips[Random.Range(0, clips.Length)] : null;
                }
            }
        }
    }
}
