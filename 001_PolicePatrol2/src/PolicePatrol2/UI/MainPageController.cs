/*
 * Runs the main menu page. Show refreshes the vehicle snapshot, runs a fixed list of hint checks,
 * may offer a one-time rating prompt, refreshes the nested time-trial panel and reveals the
 * leaderboard above a level threshold. Navigation methods set UIManager.ChangePage and push a back
 * action returning to the main menu; most also play a click, and several may show the video reward
 * popup. Update handles the escape key and hides the garage button while the pointer drags.
 * TimeTrialPanelClass always reads the last game in DatabaseManager's time-trial data. It fills
 * best-time and rank labels from a cached leaderboard record or a server request, and runs a
 * countdown on this page while play is locked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PolicePatrol2.Core.Server;
using System;
#pragma warning disable 0649

namespace PolicePatrol2.UI
{
	public class MainPageController : MonoBehaviourUI<MainPageController>
	{
		[SerializeField]
		Animator	storeAnimator;
		[SerializeField]
		Animator	storeTriangleAnimator;
		bool storeOpen;
		[SerializeField]
		GameObject Garagebtn = null;
		[Space(5)]
		[SerializeField]
		string googleFormAddress = "https://feedback.example/form";

		/// <summary>
		/// Pointer position at the moment of press. Update measures the current position against it
		/// to tell a drag from a tap.
		/// </summary>
		Vector2   clickedDrag;
		[SerializeField]
		string rateUsMessage;
		/// <summary>
		/// Held only in memory, so the rating prompt is offered at most once per controller
		/// instance, even if the player declines.
		/// </summary>
		bool askedForRate;
		/// <summary>
		/// Computed once in Awake, when the visual level is above 3. A later level-up does not
		/// change it until Awake runs again.
		/// </summary>
		bool allowRateUS;
		/// <summary>
		/// Compared with Time.time, so the prompt cannot appear during the first 360 seconds after
		/// startup.
		/// </summary>
		float timeToAskRateUs = 360;
		[SerializeField]
		TimeTrialPanelClass TimeTrialPanel;
		[SerializeField]
		SnapshotPageController Snapshot;
		[SerializeField]
		Animator leaderboard;
		public void GoToGoogleForm()
		{
			Application.OpenURL(googleFormAddress);
		}
		protected override void Awake()
		{
			base.Awake();

			TimeTrialPanel.Init();
			allowRateUS = DatabaseManager.Instance.CurrencyData.LevelNowVisual > 3;
		}
		void Start()
		{
			// Empties the cached leaderboard records of the last game, so the first panel Show
			// after startup queries the server for the current car.
			DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length - 1].leaderboardRecords.Clear();
		}
		public override void Show()
		{
			base.Show();
			
			// The snapshot is shown only when the preview index equals the selected vehicle index.
			if (DatabaseManager.Instance.VehiclesData.indexSelected == DatabaseManager.Instance.VehiclesData.indexPreviewSelected)
			{
					Snapshot.Show(false, true);
			}

			HintManager.Instance.CheckSenario(HintManager.HintList.Welcome);
			HintManager.Instance.CheckSenario(HintManager.HintList.GotoGarag);
			HintManager.Instance.CheckSenario(HintManager.HintList.GoToProfile);
			HintManager.Instance.CheckSenario(HintManager.HintList.CompleteProfile);
			HintManager.Instance.CheckSenario(HintManager.HintList.GoToShop);
			HintManager.Instance.CheckSenario(HintManager.HintList.CheatCode);
						
			storeOpen = true;
			ChangeStateStoreSlider();
			CameraGarageController.Instance.SetToOrbitMode();
			enabled = true;
			Garagebtn.SetActive(true);
			enabled = true;
			AudioManager.Instance.ChangeVolumeMusic (true, 1);
			
			// Every condition must hold, including that no info popup is showing. askedForRate is
			// set before the popup opens, so the prompt is not offered twice even if the player
			// ignores it.
			if (!askedForRate && allowRateUS && !DatabaseManager.Instance.ProfileData.askedForRatingUs && Time.time > timeToAskRateUs && !PopUpInfoController.Instance.show)
			{
                    askedForRate = true;
				// The callback passed here runs RateUs and then records in the profile that the
				// player was asked.
				UIHelper.Instance.ShowPopupAskForRateUs(() => {
					RateUs();
					DatabaseManager.Instance.ProfileData.AskedForRateUs();
				});
			}
            TimeTrialPanel.Show();

			// The remove-ads check runs only when the profile lacks noForceAds and an IAPManager
			// instance exists.
			if (!DatabaseManager.Instance.ProfileData.noForceAds && IAPManager.Instance)
			{
				IAPManager.Instance.CheckForRemoveAds();
			}

			// The leaderboard is shown from visual level 3 upward and hidden below that.
			if (DatabaseManager.Instance.CurrencyData.LevelNowVisual > 2)
			{
				leaderboard.gameObject.SetActive(true);
				leaderboard.Play("Show");
			}
			else
			{
				leaderboard.gameObject.SetActive(false);
			}
		}
		public override void Hide()
		{
            // The timer coroutine runs on this MonoBehaviour, and disabling the component does not
            // stop coroutines, so the panel stops it explicitly.
            TimeTrialPanel.Hide();
            Snapshot.Hide();
            base.Hide();
			enabled = false;
		}
		public void GoToGarage()
		{
		    UIManager.ChangePage = PagesEnum.Garage;
			// Each navigation pushes a back action. GoToMainMenu pops it again through
			// RemoveLastBack.
			AddBack(() => { UIManager.ChangePage = PagesEnum.MainMenu; });
			AudioManager.Instance.SFX.PlayClick();
			if (VideoRewardPopupController.Instance)
		 		VideoRewardPopupController.Instance.Show();
		}
		public void GoToColleague()
		{
			UIManager.ChangePage = PagesEnum.Colleague;
			AddBack(() => { UIManager.ChangePage = PagesEnum.MainMenu; });
			AudioManager.Instance.SFX.PlayClick();
			if (VideoRewardPopupController.Instance)
		 		VideoRewardPopupController.Instance.Show();
		}
		public void GoToExhibition()
		{
		    UIManager.ChangePage = PagesEnum.Exhibition;
			Snapshot.Hide();
			
			// Returning from the exhibition also restores the snapshot hidden above and
			// re-initialises the garage vehicle mesh.
			AddBack(() => { UIManager.ChangePage = PagesEnum.MainMenu; Snapshot.Show(false, true); GarageMenuController.Instance.VehicleMesh.Init(); });
			AudioManager.Instance.SFX.PlayClick();
			if (VideoRewardPopupController.Instance)
		 		VideoRewardPopupController.Instance.Show();
		}
		public void GoToMap()
		{
			UIManager.ChangePage = PagesEnum.Map;
			AddBack(() => { UIManager.ChangePage = PagesEnum.MainMenu; });
			AudioManager.Instance.SFX.PlayClick();
			if (VideoRewardPopupController.Instance)
		 		VideoRewardPopupController.Instance.Show(30, new Vector2(-880, 350));
		}
		public void GoToMainMenu()
		{
			UIManager.ChangePage = PagesEnum.MainMenu;
			RemoveLastBack();
			AudioManager.Instance.SFX.PlayClick();
		}
		public void ChangeStateStoreSlider()
		{
		}
		public void GoToGunStore()
		{
			UIManager.ChangePage = PagesEnum.GunStore;
			AddBack(() => {UIManager.ChangePage = PagesEnum.MainMenu;});
			AudioManager.Instance.SFX.PlayClick();
			if (VideoRewardPopupController.Instance)
		 		VideoRewardPopupController.Instance.Show();
		}
		public void GoToProfile()
		{
			BaseController.Instance.GoToProfile();
		}
		
		public void GoToLeaderboard()
		{
			UIManager.ChangePage = PagesEnum.Profile;
			ProfilePageController.Instance.ShowLeaderboard();
			AddBack(() => { UIManager.ChangePage = PagesEnum.MainMenu; });
			AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
		}
		public void GoToShop()
		{
			// This early return keeps repeated taps while already on the shop from pushing
			// duplicate back entries.
			if (UIManager.CurrentPage == PagesEnum.Shop)
				return;
			BaseController.Instance.GoToShop();
			UIManager.ChangePage = PagesEnum.Shop;
			AddBack(() =>  { UIManager.ChangePage = PagesEnum.MainMenu; });
			AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.Click);
		}

		public void AskForRateUs()
		{
			PopUpController.Show(rateUsMessage,
				() => { RateUs(); },
				() => { }
				, null);
		}
		/// <summary>
		/// Builds an Android intent through JNI and starts it from Unity's current activity. The
		/// intent uses ACTION_EDIT, a details URI built from Application.identifier, and a fixed
		/// store package. AndroidJavaClass works only on an Android player.
		/// </summary>
		public void RateUs()
		{
			AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
			 
			AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
			 
			intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_EDIT"));
	
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			 
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "bazaar://details?id="+ Application.identifier);
			intentObject.Call<AndroidJavaObject>("setData", uriObject);
	
			intentObject.Call<AndroidJavaObject>("setPackage", "com.farsitel.bazaar");
			 
			AndroidJavaObject unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			 
			unity.Call("startActivity", intentObject);
		}
		void Update()
		{
			// The page-level show flag gates all input handling, so keys and drags are ignored
			// while the page is hidden.
			if (!show)
				return;
				
			// Escape opens the exit-game popup unless a PopUpController popup is already open.
			if (Input.GetKeyDown(KeyCode.Escape) && !PopUpController.isOpen)
			{
				UIHelper.Instance.ShowPopUpExitGame();
			}

			if (Input.GetMouseButtonDown(0))
                clickedDrag = Input.mousePosition;
			if (Input.GetMouseButton(0))
            {
                // Hides the button only when the pointer moves strictly more than 3 units. From
                // (100,100), (103,100) keeps it visible and (104,100) hides it. Releasing the
                // pointer always restores it.
                if (Vector2.Distance(clickedDrag, Input.mousePosition) > 3f)
                    Garagebtn.SetActive(false);
            }
            if (Input.GetMouseButtonUp(0))
                Garagebtn.SetActive(true);
		}

		[System.Serializable]
		public class TimeTrialPanelClass
		{
		    [SerializeField]
		    GameObject root;
            [SerializeField]
            Text carName;
            [SerializeField]
            Button btn;
            [SerializeField]
            GameObject recordPanel;
            [SerializeField]
            Text bestRecordTxt;
            [SerializeField]
            Text bestMyReocrdTxt;
            [SerializeField]
			Text myRank;
			[SerializeField]
			GameObject myRankFX;
			[SerializeField]
            Text playCountLeftTxt;
            [SerializeField]
            GameObject timeToPlayPanel;
			[SerializeField]
			GameObject updateLockPanel;
			[SerializeField]
			Text timeToPlayTxt;
			Coroutine timerCoroutine;
			string tempText;
			[HideInInspector]
			public bool updateLock;

            public void Init()
			{
				// Clearing listeners first means calling Init again does not stack duplicate click
				// handlers.
				btn.onClick.RemoveAllListeners();
				// This class is not a MonoBehaviour, so the coroutine is hosted on the page
				// singleton.
				btn.onClick.AddListener(() => { MainPageController.Instance.StartCoroutine(GoToTimeTrial()); });
				btn.GetComponent<Animator>().Play("Show");
			}

			IEnumerator GoToTimeTrial()
			{
                // Change page
                MainPageController.Instance.GoToMap();

				// Waits in unscaled real time between switching to the map and opening the mini
				// game, so a paused timeScale does not stall it.
				yield return new WaitForSecondsRealtime(0.3f);

                // Open mini game
                MapPageController.Instance.OpenMiniGame_TimeTrial();
            }

            public void Show()
			{
				var timeTrialData = DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length-1];

				// Below the game's required level, the panel root is hidden and nothing else is
				// refreshed.
				if (DatabaseManager.Instance.CurrencyData.LevelNowVisual < timeTrialData.levelStateNeeded)
				{
					root.SetActive(false);
					return;
				}
				else
				{
					root.SetActive(true);
				}
				HintManager.Instance.CheckSenario(HintManager.HintList.TimeTrialIntro);
				carName.text = DatabaseManager.Instance.VehiclesData.vehicleNow.persianName + " ﻪﻘﺑﺎﺴﻣ ";
				DatabaseManager.Instance.TimeTrialData.Load();
				tempText = "--:--:--";
				bestMyReocrdTxt.text = "--:--:--";
				bestRecordTxt.text = "--:--:--";
				myRank.text = "---";
				myRankFX.SetActive(false);
				 bool foundRecordCarName = false;

				if (timeTrialData.GetCurrentRecord() > 0)
				{
					// Formats the player's own record and then drops the first character of the
					// formatted string. A record of 0 or less keeps the placeholder.
					bestMyReocrdTxt.text = tempText = TimeHelper.GetTimeStyleMiliSec(timeTrialData.GetCurrentRecord());
					bestMyReocrdTxt.text = tempText.Remove(0, 1);
				}
				else
				{
					bestMyReocrdTxt.text = "--:--:--";
				}
				// Searches the cached records for the current vehicle's key. A match supplies the
				// top time and rank without contacting the server.
				for (int i = 0; i < timeTrialData.leaderboardRecords.Count; i++)
				{
					if (DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length-1].leaderboardRecords[i].vehicleId == DatabaseManager.Instance.VehiclesData.vehicleNow.GetKEY)
					{
						bestRecordTxt.text = DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length-1].leaderboardRecords[i].topRecord;
						myRank.text = DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length-1].leaderboardRecords[i].myRank.ToString();
						foundRecordCarName = true;
						break;
					}
				}
				// With no cached record, the server is asked. The new record is cached only when a
				// non-zero score comes back, so a zero or null result triggers a new request on
				// the next Show.
				if (!foundRecordCarName)
				{
					var newRecord = new DatabaseManager.TimeTrialClass.GameClass.LeaderboardRecords();
					newRecord.vehicleId = DatabaseManager.Instance.VehiclesData.vehicleNow.GetKEY;
					ServerManager.Instance.CommandGetTimeTrialTopPlayer(DatabaseManager.Instance.VehiclesData.vehicleNow.leaderboardKey, ( callback) =>
                    {
                        // The lock applies when updateLock is set or when the server reports bad
                        // or missing parameters. It shows the lock panel and sets the data-level
                        // flag.
                        if (updateLock || callback.code == RequestResult.BadParameters || callback.code == RequestResult.ParameterNotFound)
						{
							updateLockPanel.SetActive(true);
							DatabaseManager.Instance.TimeTrialData.updateLock = true;
                            return;
						}
                        if (callback.data != null && callback.data.score != 0)
                        {
                            // Converts the score before formatting it. For example, a score of
                            // 150000 gives 2000 - 1500 = 500, which is passed to the formatter.
                            bestRecordTxt.text = tempText = TimeHelper.GetTimeStyleMiliSec(2000f - (callback.data.score / 100f));
							bestRecordTxt.text = tempText.Remove(0, 1);
							newRecord.topRecord = bestRecordTxt.text;
							newRecord.myRank  = callback.data.rank;
							// A rank of 0 or less shows a fixed label instead of a number.
							myRank.text = newRecord.myRank > 0 ? newRecord.myRank.ToString() : "ﺩﺭﻮﮐﺭ ﻥﻭﺪﺑ";
							myRankFX.SetActive(true);
							AudioManager.Instance.SFX.Statistic.starsGold.PlayOneShot();

							DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length-1].leaderboardRecords.Add(newRecord);
						}
                        else
                        {
                            bestRecordTxt.text = "--:--:--";
							myRank.text = "---";
						}
                    });
				}

				playCountLeftTxt.text = timeTrialData.CurrentCarPlayLeftCount.ToString();
				// While play is not allowed, the countdown panel shows and a coroutine keeps it
				// updated.
				if (timeTrialData.AllowPlayCurrentCar)
				{
					recordPanel.SetActive(true);
					timeToPlayPanel.SetActive(false);
						playCountLeftTxt.text = timeTrialData.CurrentCarPlayLeftCount.ToString();
				}
				else
				{
					timeToPlayPanel.SetActive(true);
						timerCoroutine = MainPageController.Instance.StartCoroutine(TimerCoroutine());
				}
			}

			public void Hide()
			{
				if (timerCoroutine != null)
				{
					MainPageController.Instance.StopCoroutine(timerCoroutine);
					timerCoroutine = null;
				}
			}
				
			/// <summary>
			/// Polls once per real-time second, copying CurrentCarTimer into the label. The panel
			/// is hidden as soon as play becomes allowed.
			/// </summary>
			IEnumerator TimerCoroutine()
			{
				while (!DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length-1].AllowPlayCurrentCar)
				{
					timeToPlayTxt.text = DatabaseManager.Instance.TimeTrialData.Games[DatabaseManager.Instance.TimeTrialData.Games.Length-1].CurrentCarTimer;
					yield return new WaitForSecondsRealtime(1);
				}
				timeToPlayPanel.SetActive(false);
			}
		}
	}
}
