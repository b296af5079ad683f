/*
 * Runs the map page, where the player picks a chapter level, a mini game, a quiz or a free ride
 * point. Show wires four GameDataClass button groups, colouring each button from DatabaseManager
 * lock and progress data; a button tap calls one of the Open methods. Each Open method checks
 * bounds and level requirements, fills the shared list popup through ItemDataManager or the level
 * info panel through LevelInfoClass, and registers a back action that closes what it opened.
 * ItemsListIsOpen and levelInfoIsOpen hold the popup state, and OnGUI reads the first to keep the
 * list scrolled in place. Awake has to run before Show, because ItemManager.Init creates the row
 * pool that the Open methods fill.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System;
using PolicePatrol2.Core.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// Controller for the map page. Closures inside the nested helper classes have no reference to
    /// the controller, so they reach it through MonoBehaviourUI&lt;MapPageController&gt;.Instance;
    /// the controller's own methods do the same in places.
    /// </summary>
    public class MapPageController : MonoBehaviourUI<MapPageController>
    {
        private const string LevelInfoStateAnimation = "LevelInfo";
        private const string LevelInfoOnlyStateAnimation = "LevelInfoOnly";

        [Space (5)]
        [SerializeField]
        private ItemDataManager ItemManager;

        //Chapter's Select pages
        private bool ItemsListIsOpen;
        /// <summary>
        /// Set to true by ShowLevelInfo and ApplyQuickPlay; set to false by Show and by the back
        /// actions that close level info.
        /// </summary>
        private bool levelInfoIsOpen;
        [SerializeField]
        private Text itemListTitle;
        [SerializeField]
        private Image itemListHeader;
        [SerializeField]
        private Image itemListFrame;
        [SerializeField]
        private Image itemListICON;

        [Space (5)]
        [SerializeField]
        RectTransform chapterProgressPointer;
        [SerializeField]
        private int     chapterPointerthreshould = 200;
        [SerializeField]
        Image           chapterProgressBar;
        [SerializeField]
        Text            chapterRewardStep;
        [SerializeField]
        Text            chapterRewardOverall;
        /// <summary>
        /// Format string for String.Format; its {0} receives gemRewardOverall of the opened chapter
        /// or quiz.
        /// </summary>
        [SerializeField]
        string          chapterRewardString;

        [Space(5)]
        [SerializeField]
        private Animator popUpShowChapterData;
        /// <summary>
        /// Panel for the "all" footer entry. Its child button runs ShowAll. Opening a single group
        /// plays "Default" on it.
        /// </summary>
        [SerializeField]
        private Animator allPanelItemAnimator;

        //Game select buttons
        [SerializeField]
        //chapter quick buttons
        private GameDataClass ChapterData;
        [SerializeField]
        //minigame buttons
        private GameDataClass MiniGameData;
        [SerializeField]
        //quiz buttons
        private GameDataClass QuizGameData;
        [SerializeField]
        //FreeRide buttons
        private GameDataClass FreeRideData;

        /// <summary>
        /// Starts QuickPlay. Show activates it only once the first free ride point's
        /// levelStateNeeded has been reached.
        /// </summary>
        [SerializeField]
        private Button quickPlayBtn;
        [SerializeField]
        private LevelInfoClass LevelInfo;

        /// <summary>
        /// Starts as true, so connection checks pass until a CheckNetwork run ends with an error.
        /// Nothing resets it until the next run finishes.
        /// </summary>
        bool internetConnection = true;

        /// <summary>
        /// Setup that runs once. These two listeners are added here a single time, unlike the group
        /// buttons, which GameDataClass.Init clears and rebinds on every Show.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            ItemManager.Init();
            allPanelItemAnimator.GetComponentInChildren<Button>().onClick.AddListener(ShowAll);
            quickPlayBtn.onClick.AddListener(QuickPlay);
        }

        /// <summary>
        /// Rebuilds the four button groups from current save data each time the page opens, then
        /// picks which group starts selected.
        /// </summary>
        public override void Show()
        {
            base.Show();

            //Chapter buttons initialize
            ChapterData.Init(OpenChapterData,
            () => {
                MiniGameData.Hide();
                QuizGameData.Hide();
                FreeRideData.Hide();

                allPanelItemAnimator.Play("Default");
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            },
            (itemsAnimator, index) => {
                #region item color
                // A chapter button is greyed when there is no chapter at that index, when the
                // chapter has no levels, or when its first level is locked and unlockAllLevels is
                // off. The bounds test comes first so the array is not indexed out of range: with
                // 4 chapters, index 5 gives 5 > 3 and stops there.
                if (index > DatabaseManager.Instance.ChapterData.ChaptersData.Length - 1 || DatabaseManager.Instance.ChapterData.ChaptersData[index].levels.Length == 0 || (!DatabaseManager.Instance.ChapterData.unlockAllLevels && DatabaseManager.Instance.ChapterData.ChaptersData[index].levels[0].Lock))
                {
                    var lockColor = Color.gray;
                    lockColor.a = 0.9f;

                    itemsAnimator.gameObject.GetComponent<Image>().color = lockColor;
                }
                else
                    itemsAnimator.gameObject.GetComponent<Image>().color = index < 5 ? ChapterData.itemColor : Color.yellow;
                #endregion

                // Only buttons with a chapter behind them whose visible flag is set play "Show";
                // the others keep their current animator state.
                if (index < DatabaseManager.Instance.ChapterData.ChaptersData.Length)
                    if (DatabaseManager.Instance.ChapterData.ChaptersData[index].visible)
                        itemsAnimator.Play("Show");
            }, MapPageController.GameMode.Level);

            //MiniGame buttons initialize
            MiniGameData.Init(OpenMiniGame,
            () => {
                ChapterData.Hide();
                QuizGameData.Hide();
                FreeRideData.Hide();

                allPanelItemAnimator.Play("Default");
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            },
            (itemsAnimator, index) => {
                #region item color
                // Mini game buttons are always shown in the group colour and never greyed.
                itemsAnimator.Play("Show");
                itemsAnimator.gameObject.GetComponent<Image>().color = MiniGameData.itemColor;
                #endregion
            }, MapPageController.GameMode.FreeRide);

            //Quiz buttons initialize
            QuizGameData.Init(OpenQuizGame,
            () => {
                ChapterData.Hide();
                MiniGameData.Hide();
                FreeRideData.Hide();

                allPanelItemAnimator.Play("Default");
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            },
            (itemsAnimator, index) => {
                itemsAnimator.Play("Show");
                #region item color
                // A quiz button is greyed when no quiz exists at its index or that quiz's _lock is
                // set; the bounds test guards the indexing.
                if (index > DatabaseManager.Instance.QuizData.Games.Length - 1 || DatabaseManager.Instance.QuizData.Games[index]._lock)
                {
                    var lockColor = Color.gray;
                    lockColor.a = 0.9f;

                    itemsAnimator.gameObject.GetComponent<Image>().color = lockColor;
                }
                else
                    itemsAnimator.gameObject.GetComponent<Image>().color = QuizGameData.itemColor;
                #endregion
            }, MapPageController.GameMode.Quiz);

            //FreeRide buttons initialize
            FreeRideData.Init(OpenFreeRideGame,
            () =>
            {
                ChapterData.Hide();
                MiniGameData.Hide();
                QuizGameData.Hide();

                allPanelItemAnimator.Play("Default");
                AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
            },
            (itemsAnimator, index) =>
            {
                #region item color
                // A free ride point is greyed when it does not exist or needs a higher visual
                // level. For example, levelStateNeeded 3 with LevelNowVisual 2 is greyed, and with
                // 3 it is not.
                if (index > DatabaseManager.Instance.FreerideData.Games.Length - 1 || DatabaseManager.Instance.FreerideData.Games[index].levelStateNeeded > DatabaseManager.Instance.CurrencyData.LevelNowVisual)
                {
                    var lockColor = Color.gray;
                    lockColor.a = 0.9f;

                    itemsAnimator.gameObject.GetComponent<Image>().color = lockColor;
                }
                else
                    itemsAnimator.gameObject.GetComponent<Image>().color = FreeRideData.itemColor;
                #endregion

                itemsAnimator.Play("Show");
            }, MapPageController.GameMode.FreeRide);

            //hide items at first
            allPanelItemAnimator.Play("Default");

            //Check Intro hints
            MonoBehaviourSinglton<HintManager>.Instance.CheckSenario(HintManager.HintList.MapIntro);
            // Hint scenarios are checked in this order: MapIntro, then MapIntro1, then MapIntro2.
            MonoBehaviourSinglton<HintManager>.Instance.CheckSenario(HintManager.HintList.MapIntro1);
            MonoBehaviourSinglton<HintManager>.Instance.CheckSenario(HintManager.HintList.MapIntro2);

            //Just update the state when page is launched
            ChapterData.Reset();

            // ChapterData.Reset invokes the chapter panel button, as a tap would, so the chapter
            // group is selected and the other groups hidden. Above visual level 2, ShowAll then
            // replaces that with all four groups shown and no panel selected.
            if (DatabaseManager.Instance.CurrencyData.LevelNowVisual > 2)
                ShowAll();

            // The page opens with no level info showing.
            levelInfoIsOpen = false;

            //if fr1 is unlocked
            quickPlayBtn.gameObject.SetActive(DatabaseManager.Instance.CurrencyData.LevelNowVisual >= DatabaseManager.Instance.FreerideData.Games[0].levelStateNeeded);
        }
        //carefull about ontop and bottom condition
        private void OnGUI()
        {
            // OnGUI can run several times per frame, one call per GUI event, so the easing in
            // KeepListRect is applied once per call rather than once per frame.
            if (ItemsListIsOpen)
            {
                ItemManager.KeepListRect();
            }
        }


        /// <summary>
        /// Opens the level list popup for one chapter and fills its header, progress bar, reward
        /// texts and pointer from that chapter's data.
        /// </summary>
        public void OpenChapterData(int ChapterIndex)
        {
            // A missing or empty chapter shows UIHelper's ShowPopUpExistInNextUpdate popup instead
            // of a list.
            if (ChapterIndex > DatabaseManager.Instance.ChapterData.ChaptersData.Length - 1 || DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].levels.Length == 0)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpExistInNextUpdate();
                return;
            }
            // A locked first level blocks the whole chapter. The message puts the required
            // levelStateNeeded on its own line between two fixed text lines.
            if (DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].levels[0].Lock)
            {
                PopUpController.Show(new MessageClass("ﺢﻄﺳ ﻪﺑ ﺪﯾﺎﺑ ﺎﻤﺷ یﺮﺘﻧﺎﻠﮐ ﻦﯾﺍ نﺩﺮﮐ زﺎﺑ یﺍﺮﺑ \n" + DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].levels[0].levelStateNeeded + "\n ﺪﯿﺳﺮﺑ "));
                return;
            }

            popUpShowChapterData.Play("Show");
            AudioManager.Instance.SFX.PlayTransition(true);

            // Fills and shows one pool row per level of this chapter, in the group colour.
            ItemManager.OpenChapterData(ChapterIndex, ChapterData.itemColor);

            itemListICON.sprite = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon((MapChapteList)ChapterIndex);
            itemListTitle.text = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText((MapChapteList)ChapterIndex);
            itemListTitle.color = ChapterData.itemColor;
            itemListFrame.color = ChapterData.itemColor;
            itemListHeader.color = ChapterData.itemColor;

            // The footer is turned off while the popup is up, and the back action below turns it
            // on again.
            SetSelfStateFooter(false);
            // Back action for the list: it hides the popup, restores the footer, stops the OnGUI
            // pull and turns off the list's vertical layout.
            AddBack (() => { 
                popUpShowChapterData.Play("Hide");
                SetSelfStateFooter(true);
                AudioManager.Instance.SFX.PlayTransition(false);

                ItemsListIsOpen = false;
                ItemManager.DisableVerticalLayout();
            });

            // Set after the back action is registered; from now on OnGUI keeps the list rect in
            // place.
            ItemsListIsOpen = true;

            //Chapter related completing data
            float CurrentCompeletePercent = DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].GetProgressComplete();
            // GetProgressComplete is used directly as the fill amount, from 0 to 1.
            chapterProgressBar.fillAmount = CurrentCompeletePercent;

            //change items according to cmplete status
            chapterRewardOverall.text = String.Format(chapterRewardString, DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].gemRewardOverall);
            // Shows the next step's reward with a leading plus sign.
            chapterRewardStep.text = "+"  + DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].GetNextProgressStep().ToString();

            //if chapter is compelted
            if (CurrentCompeletePercent == 1)
            {
                // Only an exact 1 from GetProgressComplete counts as complete. The overall reward
                // text is then replaced, the bar turns blue and the pointer is hidden.
                chapterRewardOverall.text = "Mission compete...";
                chapterProgressBar.color = Color.blue;

                chapterProgressPointer.gameObject.SetActive(false);
            }
            else
            {
                chapterProgressBar.color = ChapterData.itemColor;
                chapterProgressPointer.gameObject.SetActive(true);
                // Places the pointer at the next step's fraction. With threshold 200 and
                // nextProgressStepPercent 0.25, x = 400 * 0.25 - 200 = -100.
                chapterProgressPointer.localPosition = new Vector3(chapterPointerthreshould * 2 * DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].nextProgressStepPercent - chapterPointerthreshould, 0, 0);
            }

            //base on progress percent set gem reward
            DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex].checkChapterProgressReward();
        }
        /// <summary>
        /// Only index 0 leads anywhere (the time trial); every other mini game button shows the
        /// ShowPopUpExistInNextUpdate popup.
        /// </summary>
        public void OpenMiniGame(int gameIndex)
        {
            if (gameIndex == 0)
            {
                OpenMiniGame_TimeTrial();
                return;
            }
            MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpExistInNextUpdate();
        }
        /// <summary>
        /// Opens level info for the time trial and lets the player go on to the garage. The time
        /// trial is always the last entry of TimeTrialData.Games: with three entries it uses index
        /// 2.
        /// </summary>
        public void OpenMiniGame_TimeTrial()
        {
            if (!DatabaseManager.Instance.ProfileData.noForceAds) {
                // Stops a check that is still running, along with any other coroutine on this
                // behaviour, so only one request updates internetConnection. The check runs in the
                // background while the method goes on.
                StopAllCoroutines();
                StartCoroutine(CheckNetwork());
            }

            var indexCurrentTimeTrialLevel = DatabaseManager.Instance.TimeTrialData.Games.Length - 1;
            // The player's visual level has to reach the time trial's levelStateNeeded; otherwise
            // a message shows the required level.
            if (DatabaseManager.Instance.TimeTrialData.Games[indexCurrentTimeTrialLevel].levelStateNeeded > DatabaseManager.Instance.CurrencyData.LevelNowVisual)
            {
                PopUpController.Show(new MessageClass("ﺢﻄﺳ ﻪﺑ ﺪﯾﺎﺑ ﺎﻤﺷ تﺎﻘﺑﺎﺴﻣ ﻦﯾﺍ رﺩ ﺖﮐﺮﺷ یﺍﺮﺑ \n" + DatabaseManager.Instance.TimeTrialData.Games[indexCurrentTimeTrialLevel].levelStateNeeded + "\n ﺪﯿﺳﺮﺑ "));
                return;
            }

            // When the current car may not play this turn, UIHelper's wait popup is shown and
            // nothing opens.
            if (!DatabaseManager.Instance.TimeTrialData.Games[indexCurrentTimeTrialLevel].AllowPlayCurrentCar)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpWaitForNextTurn();
                return;
            }

            AudioManager.Instance.SFX.PlayTransition(true);
            SetSelfStateFooter(false);
            // Reward 0 hides the reward panel and a null level hides the record rows. The closure
            // runs when the footer's next button is pressed.
            MonoBehaviourUI<MapPageController>.Instance.ShowLevelInfo(DatabaseManager.Instance.TimeTrialData.Games[indexCurrentTimeTrialLevel].Title, DatabaseManager.Instance.TimeTrialData.Games[indexCurrentTimeTrialLevel].description, 0, () =>
            {

                // Reads the flag at tap time, so a CheckNetwork started above has had time to
                // finish by then.
                if (!internetConnection)
                {
                    MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpNetworkConnectionProblem(null);
                    return;
                }

                // A player who is not logged in gets the login page, and the map footer stays off.
                if (!DatabaseManager.Instance.ProfileData.Logined)
                {
                    MonoBehaviourUI<LoginRegisterPageController>.Instance.Show(true);
                    MonoBehaviourUI<MapPageController>.Instance.SetSelfStateFooter(false);
                    return;
                }

		// Logs each sorted vehicle's persianName to the console.
		for(int i  = 0; i<DatabaseManager.Instance.VehiclesData.VehiclesSorted.Length; i++)
		{
			print(DatabaseManager.Instance.VehiclesData.VehiclesSorted[i].persianName);
		}


                // A one-entry selector list holding the index of the current vehicle. It goes in
                // the same slot where chapter levels pass their vehiclesAllowUsing.
                DatabaseManager.VehicleSelectorClass[] vehiclesList = {
                                                                          new DatabaseManager.VehicleSelectorClass {
                                                                              index =
                                                                                  DatabaseManager.Instance.VehiclesData
                                                                                      .GetIndex(DatabaseManager.Instance
                                                                                          .VehiclesData.vehicleNow)
                                                                          }
                                                                      };

                // Opens the garage; its confirm callback opens the time trial at the index fixed
                // above and plays the game start sound.
                MonoBehaviourUI<GarageMenuController>.Instance.Show(vehiclesList, null, () =>
                 {
                     TimeTrialManager.OpenLevelNow(indexCurrentTimeTrialLevel);
                     AudioManager.Instance.SFX.playGame.Play();
                 });

                // Replaces the most recent back action with one that returns to the map page, so
                // backing out of the garage leaves the whole flow.
                MonoBehaviourUI<MapPageController>.Instance.RemoveLastBack();
                MonoBehaviourUI<MapPageController>.Instance.AddBack(() => { UIManager.ChangePage = PagesEnum.Map; });
            }, null);

            // Only icon and title are set here; the list colours keep whatever the last opened
            // group applied.
            itemListICON.sprite = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.MiniGame);
            itemListTitle.text = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.MiniGame);

            // Back action for the time trial level info: it hides the panel, clears the footer's
            // next action and restores the footer.
            MonoBehaviourUI<MapPageController>.Instance.AddBack(() =>
            {
                MonoBehaviourUI<MapPageController>.Instance.popUpShowChapterData.Play("HideLevelInfoOnly");
                AudioManager.Instance.SFX.PlayTransition(true);
                MonoBehaviourUI<MapPageController>.Instance.levelInfoIsOpen = false;
                SetSelfStateFooter(true);
                MonoBehaviourUI<MapPageController>.Instance.SetNextActionFooter(null);

                ItemsListIsOpen = false;
                ItemManager.DisableVerticalLayout();
            });

            ItemsListIsOpen = true;
        }
        /// <summary>
        /// Opens the stage list of one quiz, with the same progress, reward and pointer display
        /// that chapters use.
        /// </summary>
        public void OpenQuizGame(int gameIndex)
        {
            // Quiz indexes past the end show the ShowPopUpExistInNextUpdate popup.
            if (gameIndex > DatabaseManager.Instance.QuizData.Games.Length - 1)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpExistInNextUpdate();
                return;
            }

            popUpShowChapterData.Play("Show");
            AudioManager.Instance.SFX.PlayTransition(true);
            ItemManager.OpenQuizGameData(gameIndex, QuizGameData.itemColor);
            SetSelfStateFooter(false);

            // The QuizeRahvar icon and title are the default, so an index above 6 that passes the
            // bounds check still gets a header.
            Sprite icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizeRahvar);
            string title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizeRahvar);

            // Quiz indexes 0 to 6 each map to their own MapChapteList entry.
            switch (gameIndex)
            {
                case 0:
                    icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizeRahvar);
                    title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizeRahvar);
                    break;
                case 1:
                    icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizeAmoozeshHamegani);
                    title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizeAmoozeshHamegani);
                    break;
                case 2:
                    icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizMavadeMokhadder);
                    title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizMavadeMokhadder);
                    break;
                case 3:
                    icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizeOmoomi);
                    title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizeOmoomi);
                    break;
                case 4:
                    icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizeReligious);
                    title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizeReligious);
                    break;
                case 5:
                    icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizeHoosh);
                    title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizeHoosh);
                    break;
                case 6:
                    icn = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.QuizeHistory);
                    title = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.QuizeHistory);
                    break;
            }

            itemListICON.sprite = icn;
            itemListTitle.text = title;

            itemListTitle.color = QuizGameData.itemColor;
            itemListFrame.color = QuizGameData.itemColor;
            itemListHeader.color = QuizGameData.itemColor;

            // Back action for the quiz list; it undoes the popup, footer and list state the same
            // way as the chapter list.
            AddBack(() =>
            {
                popUpShowChapterData.Play("Hide");
                SetSelfStateFooter(true);
                AudioManager.Instance.SFX.PlayTransition(false);
                ItemsListIsOpen = false;
                ItemManager.DisableVerticalLayout();
            });

            ItemsListIsOpen = true;

            ////Chapter related completing data
            float CurrentCompeletePercent = DatabaseManager.Instance.QuizData.Games[gameIndex].GetProgressComplete();
            // The quiz's completion fraction, from 0 to 1, feeds the bar and picks the complete or
            // in-progress branch below.
            chapterProgressBar.fillAmount = CurrentCompeletePercent;

            ////change items according to cmplete status
            chapterRewardOverall.text = String.Format(chapterRewardString, DatabaseManager.Instance.QuizData.Games[gameIndex].gemRewardOverall);
            chapterRewardStep.text = "+" + DatabaseManager.Instance.QuizData.Games[gameIndex].GetNextProgressStep().ToString();

            ////if chapter is compelted
            if (CurrentCompeletePercent == 1)
            {
                // An exact 1 marks the quiz complete: overall text replaced, blue bar, no pointer.
                chapterRewardOverall.text = "Mission compete...";
                chapterProgressBar.color = Color.blue;

                chapterProgressPointer.gameObject.SetActive(false);
            }
            else
            {
                chapterProgressBar.color = QuizGameData.itemColor;
                chapterProgressPointer.gameObject.SetActive(true);
                // Same pointer mapping as chapters, from -threshold to +threshold.
                chapterProgressPointer.localPosition = new Vector3(chapterPointerthreshould * 2 * DatabaseManager.Instance.QuizData.Games[gameIndex].nextProgressStepPercent - chapterPointerthreshould, 0, 0);
            }

            ////base on progress percent set gem reward
            DatabaseManager.Instance.QuizData.Games[gameIndex].checkChapterProgressReward();
        }
        /// <summary>
        /// Opens level info for one free ride point, then the garage with no vehicle limits. The
        /// network check starts before the bounds check, so it runs even for a missing point.
        /// </summary>
        public void OpenFreeRideGame(int pointIndex)
        {
            if (!DatabaseManager.Instance.ProfileData.noForceAds) {
                StopAllCoroutines();
                StartCoroutine(CheckNetwork());
            }
            // A point past the end of FreerideData.Games shows the ShowPopUpExistInNextUpdate
            // popup.
            if (pointIndex > DatabaseManager.Instance.FreerideData.Games.Length - 1)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpExistInNextUpdate();
                return;
            }

            // A point needing a higher visual level shows a message with the required level in its
            // middle line.
            if (DatabaseManager.Instance.FreerideData.Games[pointIndex].levelStateNeeded > DatabaseManager.Instance.CurrencyData.LevelNowVisual)
            {
                PopUpController.Show(new MessageClass("ﺢﻄﺳ ﻪﺑ ﺖﺴﯾﺎﺑ ﯽﻣ ﺮﻬﺷ رﺩ دﺍﺯﺁ ﯽﻧﺯ ﺖﺸﮔ یﺍﺮﺑ \n" + DatabaseManager.Instance.FreerideData.Games[pointIndex].levelStateNeeded + "\n ﺪﯿﺳﺮﺑ "));
                return;
            }

            AudioManager.Instance.SFX.PlayTransition(true);
            SetSelfStateFooter(false);
            // The next action opens the garage with both vehicle lists null; its confirm callback
            // opens this point and plays the start sound.
            MonoBehaviourUI<MapPageController>.Instance.ShowLevelInfo(DatabaseManager.Instance.FreerideData.Games[pointIndex].title, DatabaseManager.Instance.FreerideData.Games[pointIndex].description, 0, () =>
             {
                 MonoBehaviourUI<GarageMenuController>.Instance.Show(null, null, () =>
                  {
                      FreeRideManager.OpenLevelNow(pointIndex);
                      AudioManager.Instance.SFX.playGame.Play();
                  });

                 // As in the time trial, the level info back action is swapped for one that
                 // returns to the map page.
                 MonoBehaviourUI<MapPageController>.Instance.RemoveLastBack();
                 MonoBehaviourUI<MapPageController>.Instance.AddBack(() => { UIManager.ChangePage = PagesEnum.Map; });
             }, null);

            // Header icon, title and colours come from the free ride group.
            itemListICON.sprite = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnIcon(MapChapteList.FreeRide);
            itemListTitle.text = MonoBehaviourSingletonEnable<UIHelper>.Instance.mapChapterListICON.ReturnText(MapChapteList.FreeRide);

            itemListTitle.color = FreeRideData.itemColor;
            itemListFrame.color = FreeRideData.itemColor;
            itemListHeader.color = FreeRideData.itemColor;

            // Back action that hides only the level info panel and restores the footer.
            MonoBehaviourUI<MapPageController>.Instance.AddBack(() =>
            {
                MonoBehaviourUI<MapPageController>.Instance.popUpShowChapterData.Play("HideLevelInfoOnly");
                AudioManager.Instance.SFX.PlayTransition(true);
                MonoBehaviourUI<MapPageController>.Instance.levelInfoIsOpen = false;
                SetSelfStateFooter(true);
                MonoBehaviourUI<MapPageController>.Instance.SetNextActionFooter(null);

                ItemsListIsOpen = false;
                ItemManager.DisableVerticalLayout();
            });

            ItemsListIsOpen = true;
        }
        /// <summary>
        /// Runs ApplyBack, then clears ItemsListIsOpen whatever that back action did.
        /// </summary>
        public void HidePopUp()
        {
            ApplyBack();
            ItemsListIsOpen = false;
        }


        /// <summary>
        /// Switches the popup to its level info state and fills it. NextBtnAction goes to the
        /// footer's next button, and a non-null Level adds record rows.
        /// </summary>
        public void ShowLevelInfo(string title, string info, int reward, UnityAction NextBtnAction = null, DatabaseManager.ChapterClass.LevelDataClass Level = null)
        {
            levelInfoIsOpen = true;

            popUpShowChapterData.Play("ShowLevelInfo");
            LevelInfo.Set(title, info, reward, Level);

            //update action footer
            MonoBehaviourUI<MapPageController>.Instance.SetNextActionFooter(NextBtnAction);

            // The list is no longer followed by OnGUI once level info covers it.
            ItemsListIsOpen = false;
        }

        /// <summary>
        /// Shows every group's items at once. Show(false) leaves each group panel in "Default" and
        /// runs that group's colouring callback over its buttons.
        /// </summary>
        public void ShowAll()
        {
            allPanelItemAnimator.Play("Select");

            ChapterData.Show(false);
            MiniGameData.Show(false);
            QuizGameData.Show(false);
            FreeRideData.Show(false);

            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }
        /// <summary>
        /// Moves LevelManager to the next level and opens the garage with that level's allowed and
        /// disallowed vehicles. ClosePage is set to Map now and to Garage once the level opens.
        /// </summary>
        public void ApplyQuickPlay()
        {
            Debug.Log("ApplyQuickPlay");
            MonoBehaviourUI<MapPageController>.Instance.levelInfoIsOpen = true;
            UIManager.ClosePage = PagesEnum.Map;

            LevelManager.SetNextLevel();
            MonoBehaviourUI<GarageMenuController>.Instance.Show(LevelManager.LevelNow.vehiclesAllowUsing, LevelManager.LevelNow.vehiclesNotAllowed, () =>
            {
                LevelManager.OpenLevelNow();
                UIManager.ClosePage = PagesEnum.Garage;
            });
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }


        #region helper
        /// <summary>
        /// A fixed pool of countItem row objects created once. A list shows at most countItem
        /// entries: with countItem 6, a chapter of 8 levels shows its first 6 and the others stay
        /// hidden.
        /// </summary>
        [System.Serializable]
        public class ItemDataManager
        {
            [SerializeField]
            private GameObject prefabItem;
            [SerializeField]
            private Transform parent;
            [SerializeField]
            private int countItem = 6;

            [HideInInspector]
            public ItemMapController[] items;

            public bool Lock;

            /// <summary>
            /// Highest anchored y the list is pulled back to. Only OpenQuizGameData sets it; before
            /// that it is 0.
            /// </summary>
            private float maxRectY;
            private Vector2 newRect;

            /// <summary>
            /// Instantiates countItem prefab copies under parent, all inactive until a list
            /// activates them.
            /// </summary>
            public void Init()
            {
                items = new ItemMapController[countItem];

                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = UnityEngine.Object.Instantiate(prefabItem).GetComponent<ItemMapController>();
                    items[i].transform.SetParent(parent);
                    items[i].transform.localScale = Vector3.one; //keep local scale
                    items[i].gameObject.SetActive(false);
                }
            }

            /// <summary>
            /// When the list sits below maxRectY, it moves a tenth of the gap per call. From y 0
            /// with maxRectY 300 it goes to 30, then 57, approaching 300 without a jump.
            /// </summary>
            public void KeepListRect()
            {
                if (parent.GetComponent<RectTransform>().anchoredPosition.y < maxRectY)
                {
                    newRect = parent.GetComponent<RectTransform>().anchoredPosition;
                    newRect.y = Mathf.Lerp(newRect.y, maxRectY, 0.1f);
                    parent.GetComponent<RectTransform>().anchoredPosition = newRect;
                }
            }
            public void DisableVerticalLayout()
            {
                // Turns off layout so rows can be moved freely; both list openers turn it back on.
                parent.gameObject.GetComponent<VerticalLayoutGroup>().enabled = false;
            }
            /// <summary>
            /// Fills the rows for one chapter. ChapterIndex must be valid, which OpenChapterData
            /// checks first.
            /// </summary>
            public void OpenChapterData(int ChapterIndex, Color ColorTheme)
            {
                var chapter = DatabaseManager.Instance.ChapterData.ChaptersData[ChapterIndex];

                AudioManager.Instance.SFX.MapPin.Play();

                // Only the first three chapters have an intro hint scenario.
                if (ChapterIndex == 0)
                {
                    MonoBehaviourSinglton<HintManager>.Instance.CheckSenario(HintManager.HintList.KalantariA);

                }
                else if (ChapterIndex == 1)
                {
                    MonoBehaviourSinglton<HintManager>.Instance.CheckSenario(HintManager.HintList.KalantariB);
                }
                else if (ChapterIndex == 2)
                {
                    MonoBehaviourSinglton<HintManager>.Instance.CheckSenario(HintManager.HintList.KalantariC);
                }

                for (int i = 0; i < items.Length; i++)
                {
                    if (i < chapter.levels.Length)
                    {
                        // because c# rule we dont like to return the variable itself, just the value
                        // pass index as image data and copy to image prefab
                        int index = i;
                        items[i].gameObject.SetActive(true);
                        // A row gets its 1-based number, the level's name, stars, play count, lock
                        // and availability flags, the theme colour and a click action.
                        items[i].Init(i + 1, chapter.levels[i].nameOfLevel, chapter.levels[i].stars, chapter.levels[i].playedCount, chapter.levels[i].Lock, chapter.levels[index].notAvailable, ColorTheme, () =>
                        {
                            // Tapping a row opens level info with the level's coin reward and
                            // passes the level itself, so LevelInfoClass also shows its record
                            // times.
                            MonoBehaviourUI<MapPageController>.Instance.ShowLevelInfo(chapter.levels[index].nameOfLevel, chapter.levels[index].descriptionLevelInfo, chapter.levels[index].CoinReward, () =>
                            {

                MonoBehaviourUI<GarageMenuController>.Instance.Show(chapter.levels[index].vehiclesAllowUsing, chapter.levels[index].vehiclesNotAllowed, () =>
                                                            {
                                                                LevelManager.OpenLevelNow(ChapterIndex, index);
                                                                AudioManager.Instance.SFX.playGame.Play();
                                                            });

                                // Removes two back actions: the list one from OpenChapterData and
                                // the level info one registered below. A single return-to-map
                                // action then replaces both.
                                MonoBehaviourUI<MapPageController>.Instance.RemoveLastBack();
                                MonoBehaviourUI<MapPageController>.Instance.RemoveLastBack();
                                MonoBehaviourUI<MapPageController>.Instance.AddBack(() => { UIManager.ChangePage = PagesEnum.Map; });
                            }, chapter.levels[index]);

                            AudioManager.Instance.SFX.PlayTransition(true);

                            MonoBehaviourUI<MapPageController>.Instance.SetSelfStateFooter(false);
                            // Back action for a level row: it hides only the level info and leaves
                            // the list open underneath.
                            MonoBehaviourUI<MapPageController>.Instance.AddBack(() =>
                            {
                                MonoBehaviourUI<MapPageController>.Instance.popUpShowChapterData.Play("HideLevelInfo");
                                AudioManager.Instance.SFX.PlayTransition(true);
                                MonoBehaviourUI<MapPageController>.Instance.levelInfoIsOpen = false;
                                MonoBehaviourUI<MapPageController>.Instance.SetNextActionFooter(null);
                            });

                        });
                    }
                    else
                    {
                        items[i].gameObject.SetActive(false);
                    }
                }

                // Top padding is the row height times the number of levels; 5 levels of height 120
                // give 600. maxRectY is not changed here.
                parent.gameObject.GetComponent<VerticalLayoutGroup>().enabled = true;
                var sizeHeightY = prefabItem.gameObject.GetComponent<RectTransform>().sizeDelta.y;
                int FirstItemPaddintTop = (int)(chapter.levels.Length * sizeHeightY);

                parent.gameObject.GetComponent<VerticalLayoutGroup>().padding.top = FirstItemPaddintTop;
            }
            public void OpenQuizGameData(int GameIndex, Color ColorTheme)
            {
                // Bounds guard, so this can be called with an index of any value.
                if (GameIndex >= DatabaseManager.Instance.QuizData.Games.Length)
                {
                    return;
                }

                var game = DatabaseManager.Instance.QuizData.Games[GameIndex];

                for (int i = 0; i < items.Length; i++)
                {
                    if (i < game.levels.Length)
                    {
                        // because c# rule we dont like to return the variable itself, just the value
                        // pass index as image data and copy to image prefab
                        int index = i;
                        items[i].gameObject.SetActive(true);
                        // Quiz stages are numbered from 1, with fixed text after the number. A
                        // stage is locked when levelNow < index, so levelNow 2 opens indexes 0 to
                        // 2 and locks the rest.
                        items[i].Init(index + 1, (index + 1) + "ﻪﻠﺣﺮﻣ", 0, 0, game.levelNow < index, false, ColorTheme, () =>
                         {
                             // A tap opens the quiz at that stage and sets
                             // BackEventManager.allowBack to false.
                             MonoBehaviourUI<QuizGameController>.Instance.Show(game, index);
                             BackEventManager.Instance.allowBack = false;
                         });
                    }
                    else
                    {
                        items[i].gameObject.SetActive(false);
                    }
                }

                parent.gameObject.GetComponent<VerticalLayoutGroup>().enabled = true;
                var sizeHeightY = prefabItem.gameObject.GetComponent<RectTransform>().sizeDelta.y;
                var viewPortHeightY = parent.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
                // Padding is content height minus viewport height. 10 stages of 100 in a 600
                // viewport give 400; 3 stages give -300.
                int FirstItemPaddintTop = (int)(game.levels.Length * sizeHeightY - viewPortHeightY);

                parent.gameObject.GetComponent<VerticalLayoutGroup>().padding.top = FirstItemPaddintTop;
                // Records the list position after padding is applied, as the target KeepListRect
                // pulls back to.
                maxRectY = parent.GetComponent<RectTransform>().anchoredPosition.y;
            }
        }

        /// <summary>
        /// One footer group: a panel animator with a button and a set of item buttons, each with an
        /// animator and an optional progress bar.
        /// </summary>
        [Serializable]
        public class GameDataClass
        {
            public Animator panelItemAnimator;
            public GameDataUIbutton[] itemitemGamesButton;
            public Color itemColor;
            public GameMode gameMode;
            /// <summary>
            /// Colouring callback kept from Init and replayed by Show.
            /// </summary>
            UnityAction<Animator, int> showItems;

            /// <summary>
            /// Binds every item button to openItemAction with its own index and sets progress bars
            /// by mode. Calling it again replaces listeners instead of adding more.
            /// </summary>
            public void Init(UnityAction<int> openItemAction, UnityAction OpenPanel, UnityAction<Animator, int> showItems, MapPageController.GameMode mode = GameMode.FreeRide)
            {
                for (int i = 0; i < itemitemGamesButton.Length; i++)
                {
                    var index = i;
                    // Called on every Show: the previous Show's listener is replaced, not stacked.
                    itemitemGamesButton[i].itemsAnimator.GetComponent<Button>().onClick.RemoveAllListeners();
                    itemitemGamesButton[i].itemsAnimator.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        openItemAction(index);
                    });

                    // Level and Quiz read progress from ChaptersData[i] or QuizData.Games[i], so
                    // those arrays need at least as many entries as there are buttons.
                    if (mode == MapPageController.GameMode.Level || mode == MapPageController.GameMode.Quiz)
                    {
                        float value = 0;
                        if (mode == MapPageController.GameMode.Level)
                            value = DatabaseManager.Instance.ChapterData.ChaptersData[i].GetProgressComplete();
                        else if (mode == MapPageController.GameMode.Quiz)
                            value = DatabaseManager.Instance.QuizData.Games[i].GetProgressComplete();
                        // The bar's grandparent container is shown only when progress is above 0,
                        // so untouched entries show no bar.
                        itemitemGamesButton[i].itemsProgressBar.transform.parent.parent.gameObject.SetActive(value > 0);
                        itemitemGamesButton[i].itemsProgressBar.fillAmount = value;
                        itemitemGamesButton[i].itemsProgressBar.color = value == 1 ? Color.blue : itemColor;

                        if (value == 1)
                            itemitemGamesButton[i].itemsProgressBar.color = Color.blue;
                    }
                    else
                    {
                        // Unity's object bool test skips buttons that have no progress bar
                        // assigned.
                        if (itemitemGamesButton[i].itemsProgressBar)
                            itemitemGamesButton[i].itemsProgressBar.transform.parent.parent.gameObject.SetActive(false);
                    }
                }

                this.showItems = showItems;

                //init panel's button
                panelItemAnimator.GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                panelItemAnimator.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    OpenPanel();
                    Show();
                });
            }

            /// <summary>
            /// Hide all items
            /// </summary>
            public void HideAllItems()
            {
                for (int i = 0; i < itemitemGamesButton.Length; i++)
                {
                    itemitemGamesButton[i].itemsAnimator.Play("Hide");
                }
            }
            /// <summary>
            /// Hide all items and panel
            /// </summary>
            public void Hide()
            {
                panelItemAnimator.Play("Default");
                HideAllItems();
            }
            public void DeselectPanel()
            {
                panelItemAnimator.Play("Default");
            }
            /// <summary>
            /// Calls the callback once per item button with that button's animator and index.
            /// </summary>
            public void ShowItems(UnityAction<Animator, int> openItemAction)
            {
                for (int i = 0; i < itemitemGamesButton.Length; i++)
                {
                    openItemAction(itemitemGamesButton[i].itemsAnimator, i);
                }
            }
            /// <summary>
            /// activePanel picks "Select" or "Default" for the panel. Init must have run first, or
            /// showItems is still null.
            /// </summary>
            public void Show(bool activePanel = true)
            {
                panelItemAnimator.Play(activePanel ? "Select" : "Default");
                ShowItems(showItems);
            }
            /// <summary>
            /// Invokes the panel button's listeners, the same as a tap, so Init must come first.
            /// </summary>
            public void Reset()
            {
                panelItemAnimator.GetComponentInChildren<Button>().onClick.Invoke();
            }

        }
        [Serializable]
        public struct GameDataUIbutton
        {
            public Animator itemsAnimator;
            public Image itemsProgressBar;
        }
        /// <summary>
        /// Fills the level info panel: title, description, optional coin reward and optional record
        /// rows.
        /// </summary>
        [System.Serializable]
        public class LevelInfoClass
        {
            [SerializeField]
            private Text titleTxt;
            [SerializeField]
            private Text infoTxt;
            [SerializeField]
            private GameObject rewardPanel;
            [SerializeField]
            private Text rewardTxt;
            [SerializeField]
            private GameObject Records;
            [SerializeField]
            private Text recordHeader;
            [SerializeField]
            private Text GoldTime;
            [SerializeField]
            private Text SilverTime;
            [SerializeField]
            private Text BoronzTime;

            public void Set(string title, string info, int reward, DatabaseManager.ChapterClass.LevelDataClass level = null)
            {
                titleTxt.text = title;
                infoTxt.text = info;
                // A reward of 0 hides the reward panel; any other value is shown as its number.
                if (reward == 0)
                {
                    rewardPanel.gameObject.SetActive(false);
                }
                else
                {
                    rewardPanel.SetActive(true);
                    rewardTxt.text = reward.ToString();
                }
                if (level != null)
                {
                    Records.SetActive(true);
                    // Reads the level's LevelManager component to work out target times or pursuit
                    // limits.
                    var lev = level.GetLevel.GetComponent<LevelManager>();
                    if (lev.TargetData.Targets.Length != 0)
                    {
                        recordHeader.text = ":ﻥﺎﻣﺯ ﺮﺜﮐﺍﺪﺣ";
                        var totalTime = lev.GeneralProperty.TimeData.time;
                        // Gold and silver times shorten the level time by their percent. With time
                        // 120 and goldTimePercent 25, gold is (int)(0.75 * 120) = 90 seconds;
                        // bronze is the full time.
                        GoldTime.text = TimeHelper.GetTimeStyleWithoutZeroMinutes((int)((100 - lev.GeneralProperty.goldTimePercent) / 100f * totalTime), false);
                        SilverTime.text = TimeHelper.GetTimeStyleWithoutZeroMinutes((int)((100 - lev.GeneralProperty.silverTimePercent) / 100f * totalTime), false);
                        BoronzTime.text = TimeHelper.GetTimeStyleWithoutZeroMinutes((int)(totalTime), false);
                    }
                    else if (lev.PursuitData.isPursuit)
                    {
                        recordHeader.text = ": ﺭﺍﺪﺸﻫ ﺮﺜﮐﺍﺪﺣ ﺩﺍﺪﻌﺗ";
                        // Pursuit levels show the gold and silver max counts from GeneralProperty
                        // and a fixed 10 for bronze.
                        GoldTime.text = lev.GeneralProperty.goldPursuitMaxSeen.ToString();
                        SilverTime.text = lev.GeneralProperty.silverPursuitMaxSeen.ToString();
                        BoronzTime.text = 10.ToString();
                    }
                }
                else
                {
                    Records.SetActive(false);
                }
            }
        }
        #endregion
        [System.Serializable]
        public enum GameMode
        {
            Level,
            FreeRide,
            MiniGame,
            Quiz
        }

        private IEnumerator CheckNetwork()
        {
            yield return new WaitForEndOfFrame();
            WWW www = new WWW("https://www.norlalia.ir/");
            yield return www;

            if (www.error != null)
                internetConnection = false;
            else
            {
                internetConnection = true;
            }
        }

        void QuickPlay()
        {
            // The force-online popup needs all four conditions: time since scene load above
            // TimeManager.forceOnlineTimer, visual level above 4, the last check failed, and
            // forced ads not turned off. internetConnection reflects the last check started by the
            // time trial or free ride opener, and stays true if none ran.
            if(Time.timeSinceLevelLoad > TimeManager.forceOnlineTimer && DatabaseManager.Instance.CurrencyData.LevelNowVisual > 4 && !internetConnection && !DatabaseManager.Instance.ProfileData.noForceAds)
            {
                MonoBehaviourSingletonEnable<UIHelper>.Instance.ShowPopUpForceNetworkConnection(null, null);
                return;
            }

            // A random point among those the player's visual level has reached. Random.Range with
            // ints excludes the upper bound, so the pick is 0..Length-1.
            var open = Array.FindAll(DatabaseManager.Instance.FreerideData.Games, game => game.levelStateNeeded <= DatabaseManager.Instance.CurrencyData.LevelNowVisual);
            // IndexOf maps the random pick back to its index in the full array. The button only
            // shows once Games[0] is reached, so the filtered array is not empty. With needs of 1,
            // 3 and 6 at visual level 4, indexes 0 and 1 can be picked.
            FreeRideManager.OpenLevelNow(Array.IndexOf(DatabaseManager.Instance.FreerideData.Games, open[UnityEngine.Random.Range(0, open.Length)]));
            AudioManager.Instance.SFX.playGame.Play();
        }
    }
}
