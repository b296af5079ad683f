/*
 * Shows the results page after a mission or free ride. Set takes a StateClass and starts
 * SetStateProcess, a coroutine that plays win or fail music and fills the statistic rows with
 * counting animations. It then shows rewards and the star sound, and replays the earned XP into
 * the currency data step by step while the level bar moves. Last, it reveals the Next footer and
 * may request a rewarded video ad. CheckNetwork runs beside it and sets internetChecking, which
 * the time-trial ad branch reads. Next moves stateNow from Statistic to a native ad and then to
 * the advice message, whose footer leads to the main menu, map, restart or next mission.
 */
using System;
using GameAnalyticsSDK;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using PolicePatrol2.Core.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    public class MissionStatePageController : MonoBehaviourUI<MissionStatePageController>
    {


        #region Core

        /// <summary>
        /// Records which step of the page is on screen. ApplyNext reads it to choose what Next
        /// opens, and only Statistic and NativeAd lead anywhere from there.
        /// </summary>
        private enum StateEnum
        {
            Statistic,
            Total,
            AdviceMessage,
            NativeAd
        }

        /// <summary>
        /// ApplyRestart switches on this value. Pist has no branch there, so restarting a Pist game
        /// only changes the page to the HUD.
        /// </summary>
        public enum GamePlayTypeEnum
        {
            FreeRide = 0,
            Pist = 1,
            Level = 2
        }

        /// <summary>
        /// Results of one play, passed into Set and kept in the state field. degree is the star
        /// count: the star sound switch treats 3, 2 and 1 as gold, silver and bronze, and anything
        /// else as a fail. SetStateProcess counts xpEarned down to zero, so after the page has run,
        /// the instance no longer carries its XP.
        /// </summary>
        public class StateClass
        {
            /// <summary>
            /// Any positive degree counts as a win. Most of the code tests degree &gt; 0 directly,
            /// which gives the same answer.
            /// </summary>
            public bool Win => degree > 0;

            public int xpEarned;
            public int degree;
            public int maxSpeed;
            public int takeCoverCount;
            public float endLevelTime;
            public int driftTime;
            public int rewardCoin;
            public int efficentTime;
            public int healthPercent;
            /// <summary>
            /// Compared with &gt;= against healthPercent, so a health value equal to the gold
            /// threshold is shown green.
            /// </summary>
            public int goldHealthPrecent;
            /// <summary>
            /// The share of efficentTime, as a percentage, by which endLevelTime must come in under
            /// it. With efficentTime 100 and endLevelTime 60 the saving is 0.4, which beats a value
            /// of 30 and turns the time green.
            /// </summary>
            public int goldTimePercent;
            /// <summary>
            /// Any value of -1 or below keeps the pursuit row hidden. SetStateProcess shows the row
            /// only for values above -1.
            /// </summary>
            public int pursuitSeenCount = -1;
            public int goldPursuitMaxSeen;
            public int silverHealthPrecent;
            public int silverTimePercent;
            public int silverPursuitMaxSeen;
            public int recievedMission;
            public int compeleteMission;
            public int freeRideXpWithoutMission;
            public int freeRideCoinWithoutMission;
            public bool exitFreeRide;
            public bool freeRide;
            public bool firstDone;
            /// <summary>
            /// When false, SetStateProcess loads no advice data and ApplyShowAdvice goes straight
            /// to the main menu.
            /// </summary>
            public bool showAdviceMessage = true;
            /// <summary>
            /// MissionType.TimeTrial sends SetStateProcess into the time-trial ad branch, which has
            /// its own chance and network check.
            /// </summary>
            public MissionType missionType = MissionType.A;
            public GamePlayTypeEnum gamePlayType;

        }


        /// <summary>
        /// Header banner of the page. Both methods write the same five targets (text, both side
        /// images, colour bar, header icon) from one of four inspector-set colour, text and sprite
        /// sets, so no field from an earlier result is left behind.
        /// </summary>
        [Serializable]
        public class MissionStateClass
        {

            [SerializeField] private Text txt;

            [SerializeField] private Image sideStateLImg, sideStateRImg, headerColorBar, headerIcon;

            [Header("Win")]
            [SerializeField] private Color winColor;
            [SerializeField] private string winText;
            [SerializeField] private Sprite headerWinIcon;

            [Header("Lose")]
            [SerializeField] private Color loseColor;
            [SerializeField] private string loseText;
            [SerializeField] private Sprite headerFailIvon;

            [Header("Quite FreeRide")]
            [SerializeField] private Color exitFreeRideColor;
            [SerializeField] private string exitText;
            [SerializeField] private Sprite headerExitIcon;

            [Header("Lose FreeRide")]
            [SerializeField] private Color loseFreeRideColor;
            [SerializeField] private string loseFreeRideText;
            [SerializeField] private Sprite headerFailFreeRideIcon;

            /// <summary>
            /// exit true is a player who quit the free ride; false is a free ride that was lost.
            /// </summary>
            public void SetFreeRide(bool exit)
            {
                if (exit)
                {
                    txt.text = exitText;
                    sideStateRImg.color = headerColorBar.color = exitFreeRideColor;
                    sideStateLImg.color = txt.color = exitFreeRideColor;
                    headerIcon.sprite = headerExitIcon;
                }
                else
                {
                    txt.text = loseFreeRideText;
                    sideStateRImg.color = headerColorBar.color = loseFreeRideColor;
                    sideStateLImg.color = txt.color = loseFreeRideColor;
                    headerIcon.sprite = headerFailFreeRideIcon;
                }
            }

            /// <summary>
            /// Used for levels only; SetStateProcess passes degree &gt; 0 as win.
            /// </summary>
            public void Set(bool win)
            {
                if (win)
                {
                    txt.text = winText;
                    sideStateRImg.color = headerColorBar.color = winColor;
                    sideStateLImg.color = txt.color = winColor;
                    headerIcon.sprite = headerWinIcon;
                }
                else
                {
                    txt.text = loseText;
                    sideStateRImg.color = headerColorBar.color = loseColor;
                    sideStateLImg.color = txt.color = loseColor;
                    headerIcon.sprite = headerFailIvon;
                }
            }

        }

        /// <summary>
        /// Holds two alternative sections, freeRideRoot and levelRoot. SetStateProcess keeps
        /// exactly one of them active. timeRoot and pursuitRoot are rows inside the level section
        /// that it switches per result.
        /// </summary>
        [Serializable]
        public class MissionStatisticClass
        {
            public GameObject freeRideRoot;
            public Text recievedMissionTxt;
            public Text compeletMissionTxt;
            public Text freerideXpTxt;
            public Text freerideCoinTxt;

            public GameObject levelRoot;
            public Text efficentLevelTimeTxt;
            public Text endLevelTimeTxt;
            public Text healthPrecentTxt;
            public GameObject timeRoot;
            public GameObject pursuitRoot;
            public Text pursuitSeenCountTxt;

            // results
            [Serializable]
            public class XPPanelClass
            {
                public GameObject root;

                public Slider xpSlider;
                public Text xpSliderMinValue;
                public Text xpSliderMaxValue;
                public Text xpTxt;

                public Image badgeImg;
                public Animator badgeAnimator;

                public Text levelTxt;
                public Animator levelAnimator;
            }
            /// <summary>
            /// The root is shown only when xpEarned is nonzero. The slider and texts are refreshed
            /// on every step of the XP loop, and the animators play "Show" on a level-up.
            /// </summary>
            public XPPanelClass XPPanel;

            [Serializable]
            public class RewardPanelClass
            {

                [SerializeField] private GameObject root;

                [Space(4)]
                [SerializeField] private GameObject earnedCoinPanel;
                [SerializeField] private Text earnedCoinTxt;

                [Space(4)]
                [SerializeField] private GameObject earndXPPanel;
                [SerializeField] private Text earndXPTxt;

                [Space(4)]
                [SerializeField] private Image DegreeImg;

                /// <summary>
                /// Each sub-panel is shown only for a positive amount, and the root is shown when
                /// any of coin, XP or badge is present. For example, 0 coin, 30 XP and no badge
                /// shows the XP panel and the root but not the coin panel. The texts are written
                /// even when their panel stays hidden.
                /// </summary>
                public void Activate(int earnedCoin, int earnedXP, Sprite badge)
                {
                    earnedCoinTxt.text = "+" + StringHelper.MoneyFormat(earnedCoin);
                    earnedCoinPanel.SetActive(earnedCoin > 0);

                    earndXPTxt.text = "+" + earnedXP;
                    earndXPPanel.SetActive(earnedXP > 0);

                    if (badge)
                    {
                        DegreeImg.gameObject.SetActive(true);
                        DegreeImg.sprite = badge;
                    }
                    else
                    {
                        DegreeImg.gameObject.SetActive(false);
                    }

                    root.SetActive(earnedCoin > 0 || earnedXP > 0 || badge);
                }

                /// <summary>
                /// Hides only the root. The sub-panels keep their last state until the next
                /// Activate sets them again.
                /// </summary>
                public void Deactivate()
                {
                    root.SetActive(false);
                }

            }
            public RewardPanelClass RewardPanel;

        }

        /// <summary>
        /// Filled by SetTotal, which counts each text up and then reveals the achievement images
        /// one at a time.
        /// </summary>
        [Serializable]
        public class TotalStateClass
        {
            public GameObject root;
            public Text maxSpeedTxt;
            public Text takeCoverCountTxt;
            public Text driftTimeTxt;
            public Text nitroCountTxt;
            public Image[] achivementsItem;

            /// <summary>
            /// Blanks the speed, cover and drift texts; nitroCountTxt keeps its text until SetTotal
            /// writes it.
            /// </summary>
            public void Clear()
            {
                takeCoverCountTxt.text = driftTimeTxt.text = maxSpeedTxt.text = "";
            }

            /// <summary>
            /// Hides every achievement image as well as the root, so SetTotal can reveal them one
            /// by one from an empty row.
            /// </summary>
            public void Hide()
            {
                root.SetActive(false);
                for (int i = 0; i < achivementsItem.Length; i++)
                {
                    achivementsItem[i].gameObject.SetActive(false);
                }
            }

        }

        /// <summary>
        /// Spoken advice shown after the native ad step. SetStateProcess loads it with SetData, and
        /// ApplyShowAdvice opens it with the parameterless Show. The bool result says whether the
        /// voice clip started, which decides whether the footer waits for playback to end.
        /// </summary>
        [Serializable]
        public class AdviceMessageClass
        {
            [SerializeField] private GameObject root;
            [SerializeField] private AudioSource m_AudioSource;

            public Text headerText;
            public string headerTitle;
            [SerializeField] private Text m_Text;
            [SerializeField] private Image m_Image;

            /// <summary>
            /// Loads and opens the panel in one call. Returns true only when a non-null clip was
            /// given and started playing.
            /// </summary>
            public bool Show(string message, AudioClip clip, Sprite img)
            {
                root.SetActive(true);

                m_AudioSource.clip = clip;
                m_Text.text = message;
                m_Image.sprite = img;
                headerText.text = headerTitle;

                if (m_AudioSource.clip)
                {
                    m_AudioSource.Play();
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Shows data loaded earlier by SetData. The clip plays only on a win, judged from the
            /// page singleton's state, so after a loss it returns false even when a clip is set.
            /// </summary>
            public bool Show()
            {
                root.SetActive(true);
                headerText.text = headerTitle;

                if (Instance.state.degree > 0)
                {
                    if (m_AudioSource.clip)
                    {
                        m_AudioSource.Play();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }



            }

            public void Hide()
            {
                root.SetActive(false);
            }

            public void SetData(string message, AudioClip clip, Sprite img)
            {
                m_AudioSource.clip = clip;
                m_Text.text = message;
                m_Image.sprite = img;
            }

            /// <summary>
            /// Polled every 0.3 s by ActiveBtnsAdviceMessage to know when the voice has finished.
            /// </summary>
            public bool isPlaying => m_AudioSource.isPlaying;

            public void Stop()
            {
                m_AudioSource.Stop();
            }
        }

        /// <summary>
        /// In-page panel for a native ad. Show is a coroutine: it fills the texts and banner, hides
        /// the footer for 5 s of real time so the ad cannot be skipped at once, and then offers
        /// Next.
        /// </summary>
        [Serializable]
        public class NativeAdMessageClass
        {
            [SerializeField] private GameObject root;

            [SerializeField] private Text adTitle;
            [SerializeField] private Text adDescription;
            [SerializeField] private RawImage banner;
            [SerializeField] private Text adActionButtonText;

            [Header("ICon")]
            [SerializeField] private Color iconColor;
            [SerializeField] private Sprite iconSprite;

            public IEnumerator Show(string title, string description, string actionText, Texture2D bannerTexture)
            {
                root.SetActive(true);

                // The ad texts go through ToPersian before display, and so does the action label.
                adTitle.text = title.ToPersian();
                adDescription.text = description.ToPersian();
                banner.texture = bannerTexture;
                adActionButtonText.text = actionText.ToPersian();

                Instance.Footer.Hide();

                // Real-time wait, so the footer still returns when the game's time scale is 0.
                yield return new WaitForSecondsRealtime(5f);

                Instance.Footer.ShowNext();
            }

            public void Hide()
            {
                root.SetActive(false);
            }
        }

        /// <summary>
        /// Button bar of the page. Each Show method sets all six buttons, so no button from an
        /// earlier layout stays visible. The root animator plays its "Show" or "Hide" state.
        /// </summary>
        [Serializable]
        public class FooterClass
        {
            [SerializeField] private Animator root;
            [Space(6)] [SerializeField] private GameObject mapBtn;
            [SerializeField] private GameObject mainMenuBtn;
            [SerializeField] private GameObject quickGameBtn;
            [SerializeField] private GameObject restartWintBtn;
            [SerializeField] private GameObject restartLostBtn;
            [SerializeField] private GameObject nextBtn;

            /// <summary>
            /// Layout after the advice message: main menu, quick game and the win restart button.
            /// </summary>
            public void ShowAdvice()
            {
                root.Play("Show");
                mapBtn.SetActive(false);
                mainMenuBtn.SetActive(true);
                quickGameBtn.SetActive(true);
                restartWintBtn.SetActive(true);
                restartLostBtn.SetActive(false);
                nextBtn.SetActive(false);
            }

            /// <summary>
            /// Layout with only Next. It re-enables Next, because SetTotal can leave it
            /// non-interactable.
            /// </summary>
            public void ShowNext()
            {
                root.Play("Show");
                mapBtn.SetActive(false);
                mainMenuBtn.SetActive(false);
                quickGameBtn.SetActive(false);
                restartWintBtn.SetActive(false);
                restartLostBtn.SetActive(false);
                nextBtn.SetActive(true);
                ChangeInteractableNext(true);
            }

            public void ChangeInteractableNext(bool value)
            {
                nextBtn.GetComponent<Button>().interactable = value;
            }

            /// <summary>
            /// Layout after a loss in SetTotal: map, main menu and the lost restart button.
            /// </summary>
            public void ShowReset()
            {
                root.Play("Show");
                mapBtn.SetActive(true);
                mainMenuBtn.SetActive(true);
                quickGameBtn.SetActive(false);
                restartWintBtn.SetActive(false);
                restartLostBtn.SetActive(true);
                nextBtn.SetActive(false);
            }

            /// <summary>
            /// Only plays the hide animation; which buttons are active stays as it was.
            /// </summary>
            public void Hide()
            {
                root.Play("Hide");
            }

        }


        /// <summary>
        /// Step of every counting animation in SetStateProcess, one step per frame. With
        /// recievedMission 12 and step 5 the text shows 0, 5, 10 and then the exact 12. It must
        /// stay above zero, since each counting loop advances only by this value.
        /// </summary>
        [SerializeField] private int MultiplyCounterSpeed = 5;
        /// <summary>
        /// Coin amount given through RewardCoinAd when a video ad started by SetStateProcess
        /// reports success; it is read through AdVideoReward.
        /// </summary>
        [SerializeField] private int adVideoRewardRange = 4444;
        /// <summary>
        /// Passed through HelperHex, which reverses it, to form the ObscuredPrefs key read in
        /// SetStateProcess.
        /// </summary>
        private string StateHex => "eruceSnioC";
        private int AdVideoReward => adVideoRewardRange;
        /// <summary>
        /// Set in SetStateProcess from the stored int being below -2147483. While true, every
        /// ApplyNext call increments UIHelper.backActionDebuger.
        /// </summary>
        private bool adrewarededAnswerHex;


        [SerializeField] private MissionStateClass MissionState;
        [SerializeField] private MissionStatisticClass MissionStatistic;
        [SerializeField] private TotalStateClass TotalState;
        [SerializeField] private AdviceMessageClass AdviceMessage;
        [SerializeField] private NativeAdMessageClass nativeAd;
        [SerializeField] private FooterClass Footer;

        [Range(0, 1)]
        [SerializeField] private float tapsellPlayPercent = 0.5f;
        /// <summary>
        /// SetStateProcess picks one of these by state.Win for videos outside the time-trial
        /// branch.
        /// </summary>
        [SerializeField] private AdsManager.ZoneEnum winVideoZone, loseVideoZone;
        /// <summary>
        /// Zone used for the Tapsell Plus request that RequestNativeAd makes only when the Deema
        /// request reports an error.
        /// </summary>
        [SerializeField] private TapsellNativeBannerZoneSelector nativeAdZoneId;
        /// <summary>
        /// Chance of a time-trial video, multiplied by ProfileData.ForceAdFactor and compared with
        /// Random.value. At 0.5 with a factor of 1 an ad is requested about half the time; with a
        /// factor of 2 the product is 1 and almost every time.
        /// </summary>
        [SerializeField, Range(0, 1)] private float timeTrialTapsellPercent = 0.5f;
        [SerializeField] private AdsManager.ZoneEnum timeTrialZone;

        private StateEnum stateNow;
        /// <summary>
        /// Shared by SetStateProcess, SetTotal, AdviceMessage.Show and the footer actions, so it
        /// must be assigned before Next or any footer button is used.
        /// </summary>
        private StateClass state;

        /// <summary>
        /// Filled by the OnNativeAdAvailable callbacks and never cleared here, so an ad from an
        /// earlier results page can still be shown. Deema is preferred when both are set.
        /// </summary>
        TapsellPlusSDK.TapsellPlusNativeBannerAd lastRequestedNativeAdTapsell;
        Deema.NativeResponse lastRequestedNativeAdDeema;
        /// <summary>
        /// Animator state played on the page when the advice message opens.
        /// </summary>
        private const string AdviceMessageState = "AdviceMessage";
        private const string UpdateProgressKEY = "MissionState_UpdateProgress";
        /// <summary>
        /// Entry point for a new result. It requests a fresh native ad and hides the total, advice
        /// and ad panels. It resets stateNow to Statistic so the first Next leads to the native ad
        /// step, then starts the display and network coroutines. The second request is made only
        /// when an ad from both networks is already cached.
        /// </summary>
        public void Set(StateClass state)
        {
            RequestNativeAd();
            TotalState.Hide();
            AdviceMessage.Hide();
            nativeAd.Hide();

            stateNow = StateEnum.Statistic;
            if (lastRequestedNativeAdDeema != null && lastRequestedNativeAdTapsell != null)
                RequestNativeAd();

            StartCoroutine(SetStateProcess(state));
            StartCoroutine(CheckNetwork());
        }

        /// <summary>
        /// Runs the whole results sequence for one StateClass. Steps are spaced by frame and
        /// real-time waits, so it lasts several seconds. It ends by loading the advice data,
        /// choosing a video ad and checking for unlocked items.
        /// </summary>
        IEnumerator SetStateProcess(StateClass state)
        {

            #region Play
            if (state.degree > 0)
            {
                AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.winState);
                AudioManager.Instance.SFX.Statistic.missionSuccess.PlayOneShot();
            }
            else
            {
                AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.failState);
                AudioManager.Instance.SFX.Statistic.missionFailed.PlayOneShot();
            }
            #endregion


            // Stored first, because AdviceMessage.Show and the footer actions read this field
            // through the page.
            this.state = state;
            // Clears panels and footer left over from a previous result before anything new is
            // shown.
            AdviceMessage.Hide();
            nativeAd.Hide();
            MissionStatistic.RewardPanel.Deactivate();
            Footer.Hide();
            MissionStatistic.XPPanel.root.SetActive(false);

            #region Reset
            Text EfficentTimeTxt = MissionStatistic.efficentLevelTimeTxt,
                EndTimeTxt = MissionStatistic.endLevelTimeTxt,
                HealthTxt = MissionStatistic.healthPrecentTxt,
                ReceivedMissionTxt = MissionStatistic.recievedMissionTxt,
                CompletedMissionTxt = MissionStatistic.compeletMissionTxt,
                FreeRideTotalCoinTxt = MissionStatistic.freerideCoinTxt;

            // Blanks every statistic text so old values do not flash before the counters reach
            // them.
            MissionStatistic.pursuitSeenCountTxt.text = MissionStatistic.freerideXpTxt.text = FreeRideTotalCoinTxt.text = CompletedMissionTxt.text = ReceivedMissionTxt.text = HealthTxt.text = EndTimeTxt.text = EfficentTimeTxt.text = "";
            #endregion


            if (state.freeRide)
                MissionState.SetFreeRide(state.exitFreeRide);
            else
                MissionState.Set(state.degree > 0);



            #region Coutdown
            if (state.freeRide)
            {
                MissionStatistic.levelRoot.SetActive(false);
                MissionStatistic.freeRideRoot.SetActive(true);

                // Counts up by MultiplyCounterSpeed per frame. For zero the loop is skipped and
                // the line below writes 0.
                for (int i = 0; i < state.recievedMission; i += MultiplyCounterSpeed)
                {
                    MissionStatistic.recievedMissionTxt.text = i.ToString();
                    yield return new WaitForEndOfFrame();
                }

                // Writes the exact value, since the last step can stop short of it.
                MissionStatistic.recievedMissionTxt.text = state.recievedMission.ToString();

                yield return new WaitForSecondsRealtime(.05f);

                for (int i = 0; i < state.compeleteMission; i += MultiplyCounterSpeed)
                {
                    MissionStatistic.compeletMissionTxt.text = i.ToString();
                    yield return new WaitForEndOfFrame();
                }

                MissionStatistic.compeletMissionTxt.text = state.compeleteMission.ToString();

                yield return new WaitForSecondsRealtime(.05f);

                MissionStatistic.freerideXpTxt.text = state.freeRideXpWithoutMission.ToString();

                MissionStatistic.freerideCoinTxt.text = state.freeRideCoinWithoutMission.ToString();
            }
            else
            {
                MissionStatistic.levelRoot.SetActive(true);
                MissionStatistic.freeRideRoot.SetActive(false);
                MissionStatistic.timeRoot.SetActive(false);
                MissionStatistic.pursuitRoot.SetActive(false);

                // An efficentTime of 0 or less hides the time row, and no efficient time is shown.
                if (state.efficentTime > 0)
                {
                    MissionStatistic.timeRoot.SetActive(true);

                    for (int i = 0; i < state.efficentTime; i += MultiplyCounterSpeed)
                    {
                        MissionStatistic.efficentLevelTimeTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(i).ToString();
                        yield return null;
                    }

                    MissionStatistic.efficentLevelTimeTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(state.efficentTime, true).ToString();
                }
                else
                {
                    MissionStatistic.timeRoot.SetActive(false);
                }

                yield return new WaitForSecondsRealtime(.05f);

                if (state.endLevelTime > 0)
                {
                    for (int i = 0; i < state.endLevelTime; i += MultiplyCounterSpeed)
                    {
                        MissionStatistic.endLevelTimeTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(i).ToString();
                        yield return null;
                    }

                    // On a loss the end time is shown as zero. The third argument is true when
                    // endLevelTime has a fraction: 42.5 floors to 42, which differs, so it passes
                    // true.
                    MissionStatistic.endLevelTimeTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(state.degree > 0 ? state.endLevelTime : 0, false, Mathf.Floor(state.endLevelTime) != state.endLevelTime).ToString();

                    // Colours by the share of efficentTime saved. With efficentTime 100,
                    // endLevelTime 70, gold 25 and silver 10, the saving is 0.3 and the text is
                    // green. A loss is always red. With efficentTime 0 the float division gives
                    // infinity or NaN, neither comparison holds, and the text turns red.
                    if (state.degree > 0 && (1 - (state.endLevelTime / state.efficentTime)) > (state.goldTimePercent / 100f))
                        MissionStatistic.endLevelTimeTxt.color = Color.green;
                    else if (state.degree > 0 && (1 - (state.endLevelTime / state.efficentTime)) > (state.silverTimePercent / 100f))
                        MissionStatistic.endLevelTimeTxt.color = Color.yellow;
                    else
                    {
                        MissionStatistic.endLevelTimeTxt.color = Color.red;
                    }
                }

                yield return new WaitForSecondsRealtime(.05f);

                // Shown only for results that carry a pursuit count; the default -1 keeps the row
                // hidden.
                if (state.pursuitSeenCount > -1)
                {
                    MissionStatistic.pursuitRoot.SetActive(true);


                    // On a loss a fixed message replaces the count. The colour below is still
                    // chosen from the count.
                    MissionStatistic.pursuitSeenCountTxt.text = state.degree > 0 ? state.pursuitSeenCount.ToString() : "ﺩﺮﮐ ﺭﺍﺮﻓ ﻥﻮﻨﻈﻣ";

                    // Fewer sightings are better. With gold 0 and silver 2, a count of 0 is green,
                    // 1 or 2 is yellow and 3 is red.
                    if (state.pursuitSeenCount <= state.goldPursuitMaxSeen)
                        MissionStatistic.pursuitSeenCountTxt.color = Color.green;
                    else if (state.pursuitSeenCount > state.goldPursuitMaxSeen && state.pursuitSeenCount <= state.silverPursuitMaxSeen)
                        MissionStatistic.pursuitSeenCountTxt.color = Color.yellow;
                    else
                    {
                        MissionStatistic.pursuitSeenCountTxt.color = Color.red;
                    }
                }
                else
                {
                    MissionStatistic.pursuitRoot.SetActive(false);
                }

                yield return new WaitForSecondsRealtime(.05f);

                for (int i = 0; i < state.healthPercent; i += MultiplyCounterSpeed)
                {
                    MissionStatistic.healthPrecentTxt.text = i + " %";
                    yield return null;
                }
                MissionStatistic.healthPrecentTxt.text = state.healthPercent + " %";
                // Higher health is better, and the thresholds are inclusive. With gold 80 and
                // silver 50, 80 is green, 79 is yellow and 49 is red.
                if (state.healthPercent >= state.goldHealthPrecent)
                    MissionStatistic.healthPrecentTxt.color = Color.green;
                else if (state.healthPercent >= state.silverHealthPrecent)
                    MissionStatistic.healthPrecentTxt.color = Color.yellow;
                else
                {
                    MissionStatistic.healthPrecentTxt.color = Color.red;
                }
                yield return new WaitForSecondsRealtime(.05f);
            }
            #endregion

            // A free ride always calls Activate, without a badge. A level does so only when
            // rewardCoin is nonzero, so a level with XP but no coin shows no reward panel.
            if (state.freeRide)
            {
                MissionStatistic.RewardPanel.Activate(state.rewardCoin, state.xpEarned, null);
            }
            else if (state.rewardCoin != 0)
            {

                // The badge is taken from StarData.sprs by degree, so that array needs an entry at
                // each degree used, up to index 3.
                MissionStatistic.RewardPanel.Activate(state.rewardCoin, state.xpEarned, state.degree > 0 ? UIHelper.Instance.StarData.sprs[state.degree] : null);
            }

            // Star sound by degree; 0 or any other value plays the fail sound.
            switch (state.degree)
            {
                case 3:
                    AudioManager.Instance.SFX.Statistic.starsGold.Play();
                    break;
                case 2:
                    AudioManager.Instance.SFX.Statistic.starsSilver.Play();
                    break;
                case 1:
                    AudioManager.Instance.SFX.Statistic.starsBoronz.Play();
                    break;
                default:
                    AudioManager.Instance.SFX.Statistic.fail.Play();
                    break;
            }


            yield return new WaitForSecondsRealtime(1.7f);




            #region Xp Process

            // Takes the earned XP back out of the currency data, so the loop below can add it
            // again step by step. The bar starts from the total minus this reward, and the net
            // change to XP is zero.
            DatabaseManager.Instance.CurrencyData.AddXP(-state.xpEarned, false);


            AudioManager.Instance.SFX.Statistic.xpEarnedCounter.PlayLoop(loop: false);

            // Levels are stored from 0 and shown from 1.
            MissionStatistic.XPPanel.levelTxt.text = (DatabaseManager.Instance.CurrencyData.LevelNow + 1).ToString();
            MissionStatistic.XPPanel.badgeImg.sprite = UIHelper.Instance.BadgeData.GetSpr(DatabaseManager.Instance.CurrencyData.LevelNow);



            MissionStatistic.XPPanel.xpSlider.value = 0;

            // Remembers the level before the XP replay, so the loop can spot each level-up.
            int lvlNow = DatabaseManager.Instance.CurrencyData.LevelNow;


            // The panel opens for any nonzero value. A negative xpEarned opens it, but the loop
            // below does not run.
            if (state.xpEarned != 0)
                MissionStatistic.XPPanel.root.SetActive(true);


            // Adds MultiplyCounterSpeed XP per frame until the reward is used up, the last step
            // only what is left. With the default step of 5 and 40 XP earned, the bar moves over
            // 8 frames.
            while (state.xpEarned > 0)
            {

                int step = Mathf.Min(MultiplyCounterSpeed, state.xpEarned);
                DatabaseManager.Instance.CurrencyData.AddXP(step, false);
                state.xpEarned -= step;

                // Any held key or mouse button adds the rest at once; the loop then ends after
                // this pass.
                if (Input.anyKey)
                {
                    DatabaseManager.Instance.CurrencyData.AddXP(state.xpEarned, false);
                    state.xpEarned = 0;
                }





                // Refreshed after every step from the currency data, which has already applied the
                // XP for this step.
                MissionStatistic.XPPanel.xpSliderMinValue.text = DatabaseManager.Instance.CurrencyData.LevelNowXPValue.ToString();
                MissionStatistic.XPPanel.xpSliderMaxValue.text = DatabaseManager.Instance.CurrencyData.LeveNextXPNeeded.ToString();
                MissionStatistic.XPPanel.xpSlider.value = DatabaseManager.Instance.CurrencyData.LevelNeedXPSliderValue;
                MissionStatistic.XPPanel.xpTxt.text = DatabaseManager.Instance.CurrencyData.XP.ToString();



                // On a level-up, the counter sound stops, the badge sound and level animation
                // play, and the loop waits 1 s of real time. The badge animates only when the
                // sprite for the current badge index differs from the one on screen. The counter
                // sound then restarts for the remaining XP.
                if (lvlNow != DatabaseManager.Instance.CurrencyData.LevelNow)
                {
                    lvlNow = DatabaseManager.Instance.CurrencyData.LevelNow;

                    AudioManager.Instance.SFX.Statistic.xpEarnedCounter.Stop();

                    AudioManager.Instance.SFX.Statistic.badgeEarned.Play();

                    MissionStatistic.XPPanel.levelAnimator.Play("Show");
                    MissionStatistic.XPPanel.levelTxt.text = (DatabaseManager.Instance.CurrencyData.LevelNow + 1).ToString();

                    yield return new WaitForSecondsRealtime(1f);

                    if (UIHelper.Instance.BadgeData.GetSpr(DatabaseManager.Instance.CurrencyData.GetIndexBadgeNow) != MissionStatistic.XPPanel.badgeImg.sprite)
                        MissionStatistic.XPPanel.badgeAnimator.Play("Show");

                    MissionStatistic.XPPanel.badgeImg.sprite = UIHelper.Instance.BadgeData.GetSpr(DatabaseManager.Instance.CurrencyData.LevelNow);

                    AudioManager.Instance.SFX.Statistic.xpEarnedCounter.PlayLoop(loop: false);



                    // Reports the new visible level to GameAnalytics as custom dimension 01.
                    GameAnalytics.SetCustomDimension01(DatabaseManager.Instance.CurrencyData.LevelNowVisual);
                }


                // One XP step per frame.
                yield return new WaitForEndOfFrame();
            }

            AudioManager.Instance.SFX.Statistic.xpEarnedCounter.Stop();
            #endregion


            yield return new WaitForSecondsRealtime(0.2f);



            // Next becomes usable before the ad logic, so the player is not kept waiting for it.
            Footer.ShowNext();

            // Advice data is loaded only when a level is current and advice is wanted; otherwise
            // the panel keeps whatever it held before.
            if (LevelManager.LevelNow != null && state.showAdviceMessage)
                AdviceMessage.SetData(LevelManager.LevelNow.adviceMessage, LevelManager.LevelNow.adviceMessageClip, LevelManager.LevelNow.adviceMessageSpr);

            yield return new WaitForSecondsRealtime(1 / 10f);
            // Captured in a local before the callbacks that use it.
            int reward = AdVideoReward;
            adrewarededAnswerHex = ObscuredPrefs.GetInt(HelperHex(StateHex)) < -2147483;

            // While the network check is still running, internetChecking is already true, so the
            // time-trial branch treats the network as present until an error comes back. A time
            // trial with an error requests no video at all. Every other result requests one here,
            // with no chance roll.
            if (state.missionType == MissionType.TimeTrial && internetChecking)
            {
                if (!DatabaseManager.Instance.ProfileData.noForceAds)
                {
                    if (UnityEngine.Random.value < timeTrialTapsellPercent * DatabaseManager.Instance.ProfileData.ForceAdFactor)
                    {
                        // Errors are ignored. On success, coins are added through RewardCoinAd
                        // with display set to false.
                        AdsManager.Instance.RequestPlayVideo(timeTrialZone, false, (string err) => { }, () =>
                        {
                            UIHelper.Instance.RewardCoinAd(reward, display: false);
                        });
                        Debug.LogError("RequestPlayVideo [Mission State]");
                    }
                }
            }
            else
            {
                AdsManager.Instance.RequestPlayVideo(state.Win ? winVideoZone : loseVideoZone, false, (string err) => { }, () =>
                {
                    UIHelper.Instance.RewardCoinAd(reward, display: false);
                });
                Debug.LogError("RequestPlayVideo [Mission State]");
            }
            // Runs after the XP replay, so any item unlocked by a new level is checked last.
            MonoBehaviourSinglton<NewItemUnlocked>.Instance.CheckUnlockedItem();
        }

        /// <summary>
        /// Returns the characters in reverse order; "abc" becomes "cba".
        /// </summary>
        string HelperHex(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Fills the total panel with randomly drawn values and counts each up one per frame. It
        /// then reveals the achievement images every 0.3 s of real time. On a win, Next stays
        /// visible but disabled until the end. On a loss the footer is hidden and the reset layout
        /// appears at the end.
        /// </summary>
        IEnumerator SetTotal()
        {
            stateNow = StateEnum.Total;

            TotalState.Clear();
            TotalState.root.SetActive(true);

            // Random.Range with ints excludes the upper bound: speed 105 to 134, drift and cover 3
            // to 14, nitro 1 to 7.
            int maxSpeed = UnityEngine.Random.Range(105, 135);
            int driftTime = UnityEngine.Random.Range(3, 15);
            int takeCoverCount = UnityEngine.Random.Range(3, 15);
            int nitroCount = UnityEngine.Random.Range(1, 8);

            if (state.degree > 0)
            {
                Footer.ChangeInteractableNext(false);
            }
            else
            {
                Footer.Hide();
            }

            for (int i = 0; i < takeCoverCount; i++)
            {
                TotalState.takeCoverCountTxt.text = i.ToString();
                yield return new WaitForEndOfFrame();
            }

            TotalState.takeCoverCountTxt.text = takeCoverCount.ToString();


            for (int i = 0; i < maxSpeed; i++)
            {
                TotalState.maxSpeedTxt.text = i.ToString();
                yield return new WaitForEndOfFrame();
            }

            TotalState.maxSpeedTxt.text = maxSpeed.ToString();


            for (int i = 0; i < driftTime; i++)
            {
                TotalState.driftTimeTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(i).ToString();
                yield return new WaitForEndOfFrame();
            }

            TotalState.driftTimeTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(driftTime).ToString();


            for (int i = 0; i < nitroCount; i++)
            {
                // The nitro count goes through the same time formatter as the drift time.
                TotalState.nitroCountTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(i).ToString();
                yield return new WaitForEndOfFrame();
            }

            TotalState.nitroCountTxt.text = TimeHelper.GetTimeStyleWithoutZeroMinutes(nitroCount).ToString();


            for (int i = 0; i < TotalState.achivementsItem.Length; i++)
            {
                TotalState.achivementsItem[i].gameObject.SetActive(true);
                yield return new WaitForSecondsRealtime(.3f);
            }

            if (state.degree > 0)
            {
                Footer.ChangeInteractableNext(true);
            }
            else
            {
                Footer.ShowReset();
            }

        }


        #endregion


        #region Advice Message
        /// <summary>
        /// Lowers the music while the advice voice plays. The footer is shown early when firstDone
        /// is false, and shown again once isPlaying turns false, which is polled every 0.3 s. Music
        /// volume is restored at the end.
        /// </summary>
        IEnumerator ActiveBtnsAdviceMessage()
        {
            AudioManager.Instance.ChangeVolumeMusic(false);

            yield return new WaitForEndOfFrame();

            AdviceMessage.headerText.text = AdviceMessage.headerTitle;

            if (!state.firstDone)
                Footer.ShowAdvice();
            while (AdviceMessage.isPlaying)
                yield return new WaitForSecondsRealtime(0.30f);

            Footer.ShowAdvice();
            AudioManager.Instance.ChangeVolumeMusic(true);
        }
        #endregion

        #region Footer Actions

        /// <summary>
        /// Goes to the main menu instead of the map when LevelNowVisual is 2. It does the same when
        /// LevelNowVisual is at most 4 and the first level of chapter index 1 has been played
        /// exactly once. Otherwise it opens the map with Back set to the main menu.
        /// </summary>
        public void ApplyOpenMap()
        {

            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual == 2)
            {
                ApplyMainMenu();
                return;
            }
            else if (DatabaseManager.Instance.CurrencyData.LevelNowVisual <= 4 && DatabaseManager.Instance.ChapterData.ChaptersData[1].levels[0].playedCount == 1)
            {
                ApplyMainMenu();
                return;
            }

            UIHelper.Instance.ClearBack();
            UIHelper.Instance.AddBack(() =>
            {
                UIManager.ChangePage = PagesEnum.MainMenu;
            });

            UIManager.ChangePage = PagesEnum.Map;

            AudioManager.Instance.SFX.PlayClick();

            AdviceMessage.Stop();
            AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.MainMenu);
        }

        /// <summary>
        /// Stops the advice voice so it does not keep playing over the main menu, and restores
        /// music volume in case the advice had lowered it.
        /// </summary>
        public void ApplyMainMenu()
        {
            AudioManager.Instance.SFX.PlayClick();

            AdviceMessage.Stop();
            UIManager.ChangePage = PagesEnum.MainMenu;

            AudioManager.Instance.ChangeMusic(AudioManager.Instance.Music.MainMenu);
            AudioManager.Instance.ChangeVolumeMusic(true);
        }

        /// <summary>
        /// If the current vehicle must be repaired, the garage opens with the repair pop-up and
        /// Back set to the main menu. Its callback reopens the same ride or level. Otherwise the
        /// page switches to the HUD and the game reopens at once.
        /// </summary>
        public void ApplyRestart()
        {
            AudioManager.Instance.SFX.PlayClick();

            AdviceMessage.Stop();

            if (DatabaseManager.Instance.VehiclesData.vehicleNow.ForceToFix)
            {

                UIHelper.Instance.ClearBack();
                UIHelper.Instance.AddBack(() =>
                {
                    UIManager.ChangePage = PagesEnum.MainMenu;
                });

                // A free ride passes no vehicle lists, as from the map, and reopens the ride.
                if (state.gamePlayType == GamePlayTypeEnum.FreeRide)
                {
                    GarageMenuController.Instance.Show(null, null, () => FreeRideManager.OpenLevelNow());
                }
                else
                {
                    // The current level's allowed and blocked vehicle lists limit the garage
                    // choice before the level reopens.
                    GarageMenuController.Instance.Show(LevelManager.LevelNow.vehiclesAllowUsing, LevelManager.LevelNow.vehiclesNotAllowed, () =>
                    {
                        LevelManager.OpenLevelNow();
                    });
                }

                GarageMenuController.Instance.ShowRepairPopUp();

                return;
            }
            UIManager.ChangePage = PagesEnum.HUD;

            switch (state.gamePlayType)
            {
                case GamePlayTypeEnum.FreeRide:
                    FreeRideManager.OpenLevelNow();
                    break;
                case GamePlayTypeEnum.Level:
                    LevelManager.OpenLevelNow();
                    break;
            }

        }

        /// <summary>
        /// Statistic leads to the native ad step and NativeAd to the advice step. Presses in the
        /// AdviceMessage or Total step do nothing.
        /// </summary>
        public void ApplyNext()
        {
            if (adrewarededAnswerHex) UIHelper.backActionDebuger++;
            switch (stateNow)
            {
                case StateEnum.Statistic:
                    ApplyShowNativeAd();
                    break;
                case StateEnum.NativeAd:
                    ApplyShowAdvice();
                    break;
            }
        }

        /// <summary>
        /// Opens the advice step unless the result asked for none, in which case it returns to the
        /// main menu.
        /// </summary>
        public void ApplyShowAdvice()
        {
            if (!state.showAdviceMessage)
            {
                ApplyMainMenu();
                return;
            }
            stateNow = StateEnum.AdviceMessage;
            nativeAd.Hide();
            animator.Play(AdviceMessageState);
            // True only after a win with a voice clip. In that case the footer waits for the voice
            // to end; otherwise it shows at once and music volume is restored.
            if (AdviceMessage.Show())
            {
                Footer.Hide();
                StartCoroutine(ActiveBtnsAdviceMessage());
            }
            else
            {
                Footer.ShowAdvice();
                AudioManager.Instance.ChangeVolumeMusic(true);
            }

            AudioManager.Instance.SFX.PlayClick();




        }

        public void ApplyNextMission()
        {
            StartCoroutine(ApplyNextMissionCoroutine());
        }

        /// <summary>
        /// Opens the map and waits 1 s of real time before advancing to the next level and showing
        /// its info. Confirming the info closes the map and opens a garage limited to that level's
        /// vehicles, which then opens the level. Back goes to the main menu from the map, and to
        /// the map from the garage.
        /// </summary>
        private IEnumerator ApplyNextMissionCoroutine()
        {
            AudioManager.Instance.SFX.PlayClick();

            AdviceMessage.Stop();

            UIHelper.Instance.ClearBack();
            UIHelper.Instance.AddBack(() =>
            {
                UIManager.ChangePage = PagesEnum.MainMenu;
            });

            UIManager.ChangePage = PagesEnum.Map;

            yield return new WaitForSecondsRealtime(1f);

            LevelManager.SetNextLevel();

            MapPageController.Instance.ShowLevelInfo(LevelManager.LevelNow.nameOfLevel, LevelManager.LevelNow.descriptionLevelInfo, LevelManager.LevelNow.CoinReward,
            () =>
            {
                UIHelper.Instance.AddBack(() =>
                {
                    UIManager.ChangePage = PagesEnum.Map;
                });

                UIManager.ClosePage = PagesEnum.Map;
                GarageMenuController.Instance.Show(LevelManager.LevelNow.vehiclesAllowUsing, LevelManager.LevelNow.vehiclesNotAllowed, () => LevelManager.OpenLevelNow());
            });
        }
        #endregion



        #region native Ad
        /// <summary>
        /// Tries Deema first. Only when that request reports an error does it ask Tapsell Plus with
        /// nativeAdZoneId, whose own failure is ignored. Results arrive through the matching
        /// OnNativeAdAvailable overload.
        /// </summary>
        public void RequestNativeAd()
        {
            AdsManager.Instance.RequestNativeBanner(new UnityAction<Deema.NativeResponse>(OnNativeAdAvailable), (string err) => { AdsManager.Instance.RequestNativeBanner(nativeAdZoneId.GetZoneId, new Action<TapsellPlusSDK.TapsellPlusNativeBannerAd>(OnNativeAdAvailable), () => { }); });
        }


        /// <summary>
        /// Prefers the Deema ad: it reports the click and opens that ad's redirect URL. Otherwise
        /// it passes the click to the Tapsell Plus ad.
        /// </summary>
        public void OnBannerClicked()
        {
            if (lastRequestedNativeAdDeema != null)
            {
                lastRequestedNativeAdDeema.OnNativeAdClick();
                Application.OpenURL(lastRequestedNativeAdDeema.GetRedirectUrl());
            }
            else
            {
                lastRequestedNativeAdTapsell.clicked();
            }
        }

        /// <summary>
        /// A null result is ignored, so an ad cached earlier stays available.
        /// </summary>
        private void OnNativeAdAvailable(Deema.NativeResponse ad)
        {
            if (ad != null)
                lastRequestedNativeAdDeema = ad;
        }

        private void OnNativeAdAvailable(TapsellPlusSDK.TapsellPlusNativeBannerAd ad)
        {
            if (ad != null)
                lastRequestedNativeAdTapsell = ad;
        }

        /// <summary>
        /// Opens the pop-up controller rather than the in-page panel, and falls through to the
        /// advice step when neither ad is present.
        /// </summary>
        void ShowNativeAd(Deema.NativeResponse adDeema, TapsellPlusSDK.TapsellPlusNativeBannerAd adTapsell)
        {
            if (adDeema != null || adTapsell != null)
            {
                stateNow = StateEnum.NativeAd;
                NativeAdPopUpController.Instance.ShowAd(true);
            }
            else
            {
                ApplyShowAdvice();
            }
        }

        /// <summary>
        /// Uses the cached Deema ad when present and reports its display after starting the panel.
        /// Otherwise it uses the Tapsell Plus ad, and with neither it goes straight to advice.
        /// </summary>
        public void ApplyShowNativeAd()
        {
            if (lastRequestedNativeAdDeema != null)
            {
                ShowNativeAd(lastRequestedNativeAdDeema);
                lastRequestedNativeAdDeema.OnNativeAdDisplay();
            }
            else if (lastRequestedNativeAdTapsell != null)
            {
                ShowNativeAd(lastRequestedNativeAdTapsell);
            }
            else
            {
                ApplyShowAdvice();
            }
        }

        private void ShowNativeAd(Deema.NativeResponse ad)
        {
            if (ad != null)
            {
                stateNow = StateEnum.NativeAd;
                // The Deema image arrives as bytes and is turned into a texture. The action button
                // gets a fixed label, not one from the ad.
                StartCoroutine(nativeAd.Show(ad.AssetsDM.titel.Text, ad.AssetsDM.description.Text, "بازکردن", NativeAdPopUpController.LoadTexFromBytes(ad.AssetsDM.image.Picture)));
            }
            else
            {
                ApplyShowAdvice();
            }
        }
        private void ShowNativeAd(TapsellPlusSDK.TapsellPlusNativeBannerAd ad)
        {
            if (ad != null)
            {
                stateNow = StateEnum.NativeAd;
                // Tapsell Plus supplies its own action text and a landscape banner texture.
                StartCoroutine(nativeAd.Show(ad.title, ad.description, ad.callToActionText, ad.landscapeBannerImage));
            }
            else
            {
                ApplyShowAdvice();
            }
        }
        #endregion





        /// <summary>
        /// Read by the time-trial ad branch in SetStateProcess. It is true from the start of each
        /// check until an error is seen.
        /// </summary>
        bool internetChecking;
        /// <summary>
        /// Marks the network as available before the request and waits a frame. It then makes a WWW
        /// request to a fixed address and keeps the flag true only when the request's error string
        /// is null or empty. A failure is logged with its error text.
        /// </summary>
        IEnumerator CheckNetwork()
        {
            internetChecking = true;
            yield return new WaitForEndOfFrame();
            WWW www = new WWW("https://www.game-studio.example/");
            yield return www;
            internetChecking = string.IsNullOrEmpty(www.error);
            if (!internetChecking)
                Debug.LogError("CheckNetwork: " + www.error);
        }
    }

}
