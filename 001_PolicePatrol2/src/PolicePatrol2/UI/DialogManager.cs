/*
 * Plays scripted dialogue sequences in a popup. Show checks and records the sequence, lowers game
 * audio and starts the PlayingMessages coroutine. That coroutine steps through each message with
 * its portrait, text, optional image, voice and timed progress bar, then fires the sequence's end
 * event and calls Hide. Hide undoes the per-dialogue state: it stops coroutines, turns off slow
 * motion and restores the SFX and music volumes saved in initSFX and initMusic. A priority
 * sequence that arrives while another is playing hides the current one and is shown after one
 * real-time second by OvelapPlaying. The skip button's default listener, wired in Awake, also
 * hides and fires the stored end event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

namespace PolicePatrol2.UI
{
    public class DialogManager : MonoBehaviourUI<DialogManager>
    {
        /// <summary>
        /// Each non-None value needs a matching Characters entry for its portrait; Arash is always
        /// shown on the left and Farhad on the right, whatever align the message holds.
        /// </summary>
        public enum CharacterTypeEnum
        {
            None,
            Arash,
            Farhad,
            Shrif1,
            Shrif2,
            Shrif3,
            Shrif4,
            Shrif5,
            Mechanic,
            WeaponDealer
        }

        /// <summary>
        /// Side the dialogue panel enters from. It picks the "ShowR"/"ShowL" and "HideR"/"HideL"
        /// animator states, and Left sets the text anchor to UpperRight.
        /// </summary>
        public enum AlignEnum
        {
            Right,
            Left
        }

        /// <summary>
        /// Names the image panel's animator state played when a message starts; Down, Right and
        /// Left also light the player's vehicle lamps (double, left, right) for the message's
        /// duration.
        /// </summary>
        public enum DialogueImageAnimation
        {
            Show,
            Up,
            Right,
            Left,
            Down,
            Blink
        }

        #region Serializable classes
        [System.Serializable]
        public class CharacterDataClass
        {
            public string name;
            public CharacterTypeEnum characterType;
            public Sprite spr;
        }

        [System.Serializable]
        public class MessageDataClass
        {
            [System.Serializable]
            public class MessageClass
            {
                public CharacterTypeEnum characterType;
                [TextArea]
                public string message;
                public AudioClip voice;
                public AlignEnum align;
                public Sprite img;
                public DialogueImageAnimation imgAnimType;
                public float duration;
                /// <summary>
                /// A voice clip's length wins over duration when a clip is set, e.g. a 3.2 s clip
                /// with duration 5 gives 3.2.
                /// </summary>
                public float Duration
                {
                    get
                    {
                        if (voice) return voice.length;
                        else return duration;
                    }
                }
                public float imgScale = 1;
            }
            /// <summary>
            /// Suffix of the PlayerPrefs key that counts how often this dialogue was shown; when
            /// empty there is no counting and the skip button is always offered.
            /// </summary>
            public string KEY;
            /// <summary>
            /// Number of earlier showings needed before the skip button appears, compared with the
            /// stored count before it is incremented.
            /// </summary>
            public int counter;
            /// <summary>
            /// Lets this dialogue interrupt one that is already showing.
            /// </summary>
            public bool priority;
            public bool slowmotion;

            public MessageClass[] Messages;
            public UnityEvent actionAfterEndDialog;
        }
        #endregion
        /// <summary>
        /// Prefix joined with MessageDataClass.KEY to form the PlayerPrefs key.
        /// </summary>
        private const string DialogKEY = "Dialog_";

        /// <summary>
        /// Divisor used to lower volumes: music drops to a quarter and SFX to an eighth of their
        /// levels while a dialogue plays.
        /// </summary>
        private const float DecreaseSouund = 4;

        /// <summary>
        /// Volumes saved before lowering and restored by Hide; SetOriginalAudioValues can replace
        /// them.
        /// </summary>
        float initSFX = 1;
        float initMusic = 1;

        [SerializeField]
        CharacterDataClass[] Characters;
        [SerializeField]
        Image charPic;
        [SerializeField]
        Text messageTxt;
        [SerializeField]
        AudioSource audioPlayer;
        [SerializeField]
        Image img;
        [SerializeField]
        Image progressImg;
        [SerializeField]
        Button skipButton;
        [SerializeField]
        Image AudioIcon;

        /// <summary>
        /// End event of the running sequence, kept so the skip button can fire it too.
        /// </summary>
        UnityEvent endEvent;

        [HideInInspector]
        public bool isShowing;
        AudioSource RootAudioSource;

        /// <summary>
        /// Side the panel is currently shown on, so the hide animation matches the show one.
        /// </summary>
        AlignEnum showCurrentAlign;

        #region Main Functions

        /// <summary>
        /// Run When You Need To Show Dialog
        /// </summary>
        /// <param name="messageData">Message Data That You Should Load In It For Showing</param>
        public void Show(MessageDataClass messageData)
        {
            // While a dialogue plays, a non-priority or empty request is dropped; a priority one
            // hides the current dialogue and is replayed after one second by OvelapPlaying.
            if (isShowing)
            {
                if (!messageData.priority || messageData.Messages.Length == 0)
                {
                    return;
                }
                if (messageData.priority)
                {
                    Hide();
                    StartCoroutine(OvelapPlaying(messageData));
                    return;
                }
            }
            // This empty-sequence check also guarantees that PlayingMessages can read Messages[0].
            if (messageData.Messages.Length == 0)
            {
                return;
            }
            AudioManager.Instance.SFX.PopUp.bisim.PlayOneShot();
            TimeManager.SlowMotion(messageData.slowmotion);

            base.Show();
            // Example with counter 2: the first showing reads 0, so skip is hidden and the count
            // becomes 1; the second reads 1 and stays hidden; the third reads 2 and shows skip.
            if (!string.IsNullOrEmpty(messageData.KEY))
            {
                skipButton.gameObject.SetActive(PlayerPrefs.GetInt(DialogKEY + messageData.KEY) >= messageData.counter);
                if (!PlayerPrefs.HasKey(DialogKEY + messageData.KEY))
                {
                    PlayerPrefs.SetInt(DialogKEY + messageData.KEY, 1);
                }
                else
                {
                    PlayerPrefs.SetInt(DialogKEY + messageData.KEY, PlayerPrefs.GetInt(DialogKEY + messageData.KEY) + 1);
                }
                PlayerPrefs.Save();
            }
            else
            {
                skipButton.gameObject.SetActive(true);
            }

            // Stops any earlier message coroutine, or a pending OvelapPlaying, before starting
            // this sequence.
            StopAllCoroutines();
            StartCoroutine(PlayingMessages(messageData.Messages, messageData.actionAfterEndDialog));

            // Example: SFX 1 and music 0.8 become 0.125 and 0.2. The root audio source is set to
            // the saved SFX level, so it is not lowered along with the rest.
            audioPlayer.volume = AudioManager.Instance.VolumeVoice;
            initSFX = AudioManager.Instance.VolumeSFX;
            initMusic = AudioManager.Instance.VolumeMusic;
            AudioManager.Instance.VolumeSFX = (initSFX / DecreaseSouund) / 2;
            AudioManager.Instance.VolumeMusic = initMusic / DecreaseSouund;
            if (RootAudioSource)
            {
                RootAudioSource.volume = initSFX;
            }
            isShowing = true;
        }

        public override void Hide()
        {
            if (!show) return;
            base.Hide("Hide" + ((showCurrentAlign == AlignEnum.Right) ? "R" : "L"));

            skipButton.gameObject.SetActive(false);

            img.transform.parent.gameObject.SetActive(false);
            AudioIcon.gameObject.SetActive(false);
            TimeManager.SlowMotion(false);
            StopAllCoroutines();
            // Puts back the levels saved before lowering.
            AudioManager.Instance.VolumeSFX = initSFX;
            AudioManager.Instance.VolumeMusic = initMusic;
            audioPlayer.Stop();
            isShowing = false;
        }

        /// <summary>
        /// Hide restores these values instead of the ones captured by Show or Awake.
        /// </summary>
        public void SetOriginalAudioValues(float origSFX, float origMusic)
        {
            initSFX = origSFX;
            initMusic = origMusic;
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Runs To Get Character By Character Type
        /// </summary>
        /// <param name="type">Type Of Character Which You Wanna Find</param>
        /// <returns>Character Data That Questioned</returns>
        public CharacterDataClass GetCharacter(CharacterTypeEnum type)
        {
            // The first entry with the requested type wins; null when none matches.
            for (int counter = 0; counter < Characters.Length; counter++)
            {
                if (Characters[counter].characterType == type)
                {
                    return Characters[counter];
                }
            }
            return null;
        }
        /// <summary>
        /// Ienumerator To Run Messages
        /// </summary>
        /// <param name="msgs">Messages To Run</param>
        /// <returns>ienumerator</returns>
        IEnumerator PlayingMessages(MessageDataClass.MessageClass[] msgs, UnityEvent endEvent = null)
        {
            // Stored in the field so the skip button's listener can invoke the same event.
            this.endEvent = endEvent;
            float duration = 0;
            float timer = 0;

            // The panel enters from the first message's side; a later message on the other side
            // replays the show animation further down.
            showCurrentAlign = msgs[0].align;
            animator.Play("Show" + ((showCurrentAlign == AlignEnum.Right) ? "R" : "L"));

            for (int counter = 0; counter < msgs.Length; counter++)
            {
                messageTxt.text = msgs[counter].message;

                // Writes back into the message data, so the forced side stays in the serialized
                // MessageClass.
                if (msgs[counter].characterType == CharacterTypeEnum.Arash)
                    msgs[counter].align = AlignEnum.Left;
                else if (msgs[counter].characterType == CharacterTypeEnum.Farhad)
                    msgs[counter].align = AlignEnum.Right;
                // Alignment is inverted: Left messages anchor text UpperRight, Right ones
                // UpperLeft.
                messageTxt.alignment = (msgs[counter].align == AlignEnum.Left ? TextAnchor.UpperRight : TextAnchor.UpperLeft);

                #region Set up voice
                if (msgs[counter].voice)
                {
                    audioPlayer.PlayOneShot(msgs[counter].voice);
                }
                #endregion
                #region Set Up And Play Image
                if (msgs[counter].img)
                {
                    img.transform.parent.gameObject.SetActive(true);
                    img.sprite = msgs[counter].img;
                    img.transform.localScale = msgs[counter].imgScale * Vector3.one;
                }
                else
                {
                    img.transform.parent.gameObject.SetActive(false);
                }
                #endregion

                #region Set up Character

                // A None speaker makes the message voice-only: portrait, text panel and skip
                // button are hidden and the audio icon is shown.
                if (msgs[counter].characterType != CharacterTypeEnum.None)
                {
                    charPic.transform.parent.gameObject.SetActive(true);
                    messageTxt.transform.parent.gameObject.SetActive(true);
                    AudioIcon.gameObject.SetActive(false);
                    charPic.sprite = GetCharacter(msgs[counter].characterType).spr;
                }
                else
                {
                    charPic.transform.parent.gameObject.SetActive(false);
                    messageTxt.transform.parent.gameObject.SetActive(false);
                    skipButton.gameObject.SetActive(false);
                    AudioIcon.gameObject.SetActive(true);
                }
                #endregion

                #region Setup timers
                // A duration of 0 skips the wait loop and moves straight to the next message.
                duration = msgs[counter].Duration;
                timer = 0;
                #endregion

                if (msgs[counter].align != showCurrentAlign)
                {
                    showCurrentAlign = msgs[counter].align;
                    animator.Play("Show" + (showCurrentAlign == AlignEnum.Left ? "L" : "R"));
                }

                // Lamps are lit for the whole message; calledByDialogue is cleared after that
                // message's wait loop.
                switch (msgs[counter].imgAnimType)
                {
                    case DialogueImageAnimation.Down:
                    case DialogueImageAnimation.Right:
                    case DialogueImageAnimation.Left:
                        VehicleController.LampLightType lamptype;
                        if (msgs[counter].imgAnimType == DialogueImageAnimation.Down)
                        {
                            lamptype = VehicleController.LampLightType.Double;
                        }
                        else if (msgs[counter].imgAnimType == DialogueImageAnimation.Left)
                        {
                            lamptype = VehicleController.LampLightType.Left;
                        }
                        else
                        {
                            lamptype = VehicleController.LampLightType.Right;
                        }
                        SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.LampLightProcess(lamptype, duration);
                        SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.calledByDialogue = true;
                        break;
                }

                // The timer advances in unscaled time so slow motion does not stretch the
                // dialogue.
                while (timer < duration)
                {
                    #region Show Image
                    if (img.gameObject.activeSelf)
                    {
                        // The final half-second plays the image's Hide state. timer is 0 only on
                        // the first pass, so the entry animation starts once; with a duration
                        // under 0.5 the first pass already meets the hide test (0.4 gives 0 >
                        // -0.1), and no entry animation plays.
                        if (timer > duration - 0.5f)
                        {
                            img.transform.parent.GetComponent<Animator>().Play("Hide");
                        }
                        else if (timer == 0)
                        {
                            switch (msgs[counter].imgAnimType)
                            {
                                case DialogueImageAnimation.Show:
                                    img.transform.parent.GetComponent<Animator>().Play("Show");
                                    break;
                                case DialogueImageAnimation.Up:
                                    img.transform.parent.GetComponent<Animator>().Play("Up");
                                    break;
                                case DialogueImageAnimation.Down:
                                    img.transform.parent.GetComponent<Animator>().Play("Down");
                                    break;
                                case DialogueImageAnimation.Right:
                                    img.transform.parent.GetComponent<Animator>().Play("Right");
                                    break;
                                case DialogueImageAnimation.Left:
                                    img.transform.parent.GetComponent<Animator>().Play("Left");
                                    break;
                                case DialogueImageAnimation.Blink:
                                    img.transform.parent.GetComponent<Animator>().Play("Blink");
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    #endregion

                    timer = timer + Time.unscaledDeltaTime;
                    // The progress bar drains from 1 to 0; e.g. 1 s into a 4 s message gives 0.75.
                    progressImg.fillAmount = ((duration - (timer)) / (duration));
                    yield return new WaitForEndOfFrame();
                }
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.calledByDialogue = false;
                AudioIcon.gameObject.SetActive(false);
            }
            // The end event runs before Hide, while isShowing is still true.
            if (endEvent != null)
            {
                endEvent.Invoke();
            }
            animator.Play("Hide" + ((showCurrentAlign == AlignEnum.Right) ? "R" : "L"));
            Hide();
        }
        /// <summary>
        /// Waits one real-time second after the interrupted dialogue's Hide before showing the
        /// priority sequence.
        /// </summary>
        IEnumerator OvelapPlaying(MessageDataClass messageData)
        {
            yield return new WaitForSecondsRealtime(1f);
            Show(messageData);
        }
        #endregion
        protected override void Awake()
        {
            base.Awake();
            initSFX = AudioManager.Instance.VolumeSFX;
            initMusic = AudioManager.Instance.VolumeMusic;
            // Adds an AudioSource when missing; audioPlayer is then always this GameObject's
            // source, replacing any inspector value.
            if (!GetComponent<AudioSource>())
            {
                gameObject.AddComponent<AudioSource>();
            }
            audioPlayer = GetComponent<AudioSource>();

            // Source on the animator's object, held at the unlowered SFX level during dialogues.
            RootAudioSource = animator.GetComponent<AudioSource>();
            Hide();

            // Default skip behaviour: hide, release the vehicle lights from dialogue control and
            // fire the end event as if the sequence had finished.
            skipButton.onClick.RemoveAllListeners();
            skipButton.onClick.AddListener(() =>
            {
                Hide();
                SingltonPersistantMonoBehaviour<VehicleCarPlayerManager>.Instance.controller.carLights.calledByDialogue = false;
                if (endEvent != null) endEvent.Invoke();
            });

            popup = true;
        }

        /// <summary>
        /// Replaces all skip listeners, so the default one from Awake no longer runs on later
        /// clicks.
        /// </summary>
        public void ShowSkipBtn(UnityAction action)
        {
            skipButton.gameObject.SetActive(true);
            skipButton.onClick.RemoveAllListeners();
            skipButton.onClick.AddListener(action);
        }

        public void HideSkipBtn()
        {
            skipButton.gameObject.SetActive(false);
        }
    }
}
