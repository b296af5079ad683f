/*
 * Drives a profile screen made of four sections (profile details, statistics, achievements,
 * leaderboard) that share one page and take turns being visible. Each nested section class owns a
 * root object and a footer-tab animator, and the page's tab methods show one section and hide the
 * others. Profile fields are edited through shared pop-ups, written to
 * DatabaseManager.Instance.ProfileData and saved at once. Leaderboard rows come from ServerManager
 * callbacks into a fixed pool of row objects built once on first use. Screens that need an account
 * send the user to the login page when ProfileData.Logined is false.
 */
using System.Collections;
using Newtonsoft.Json;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.Core.Server;
using PolicePatrol2.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// Page singleton for the profile screen; its public Show* methods act as tab handlers that
    /// switch between the nested sections.
    /// </summary>
    public class ProfilePageController : MonoBehaviourUI<ProfilePageController>
    {
        /// <summary>
        /// Passed to ProfileData.Show as the avatar argument.
        /// </summary>
        [Separator("Profile")] [SerializeField] private Sprite fakeAvatarProfile;
        /// <summary>
        /// Each section is configured in the Inspector; ShowProfile and ShowLeaderboard hide the
        /// sections they are not showing.
        /// </summary>
        [SerializeField] private ProfileDataClass ProfileData;
        [SerializeField] private StatisticDataClass StatisticData;
        [SerializeField] private AchivementDataClass AchivementData;
        [SerializeField] private LeaderboardDataClass LeaderboardData;

        /// <summary>
        /// Registering the profile field listeners here runs them once per component, so repeated
        /// Show calls do not stack duplicate click handlers.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            ProfileData.Init();
        }

        /// <summary>
        /// Opening the page lands on the profile section by default.
        /// </summary>
        public override void Show()
        {
            base.Show();

            ShowProfile();
        }

        public void ShowProfile()
        {
            // Fraction of the current level's XP span already earned; the float cast on the
            // numerator makes the division fractional. Example: LevelNowXPValue 100,
            // LeveNextXPNeeded 300, XP 250 gives 1 - 50/200 = 0.75. ProfileData.Show clamps the
            // result to 0..1.
            float XPSliderValue =
                1 - (float) (DatabaseManager.Instance.CurrencyData.LeveNextXPNeeded -
                             DatabaseManager.Instance.CurrencyData.XP) /
                (DatabaseManager.Instance.CurrencyData.LeveNextXPNeeded -
                         DatabaseManager.Instance.CurrencyData.LevelNowXPValue);
            // LevelNow is passed as the badge index and LevelNowVisual as the level number that is
            // displayed.
            ProfileData.Show(DatabaseManager.Instance.ProfileData.username, fakeAvatarProfile,
                DatabaseManager.Instance.CurrencyData.LevelNow, DatabaseManager.Instance.CurrencyData.LevelNowVisual,
                XPSliderValue);
            // The other sections are hidden even when ProfileData.Show redirected to login and
            // returned early.
            StatisticData.Hide();
            AchivementData.Hide();
            LeaderboardData.Hide();
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        /// <summary>
        /// This tab, the achievements tab and the clan tab only open the UIHelper pop-up; they do
        /// not switch sections.
        /// </summary>
        public void ShowStatistic()
        {
            UIHelper.Instance.ShowPopUpExistInNextUpdate();
        }

        public void ShowAchivements()
        {
            UIHelper.Instance.ShowPopUpExistInNextUpdate();
        }

        public void ShowLeaderboard()
        {
            // The connectivity check runs as a coroutine alongside the section switch below, which
            // happens at once without waiting for the check.
            StartCoroutine(CheckNetwork());
            AchivementData.Hide();
            StatisticData.Hide();
            ProfileData.Hide();
            LeaderboardData.Show();
            AudioManager.Instance.SFX.PlayClick(AudioManager.SFXDataClass.DefaultSFXEnum.ClickFooter);
        }

        public void ShowClan()
        {
            UIHelper.Instance.ShowPopUpExistInNextUpdate();
        }

        /// <summary>
        /// Runs a single web request and shows the network-problem pop-up if it reports an error; a
        /// successful request has no visible effect.
        /// </summary>
        private IEnumerator CheckNetwork()
        {
            // Waiting for the end of the frame lets the section switch started in the same call
            // render before the request begins.
            yield return new WaitForEndOfFrame();
            WWW www = new WWW("https://www.connectivity-check.example/");
            // Yielding the WWW object suspends the coroutine until the request finishes.
            yield return www;
            if (www.error != null)
            {
                UIHelper.Instance.ShowPopUpNetworkConnectionProblem(null);
            }
            // Disposed on both paths once the error has been checked.
            www.Dispose();
        }

        /// <summary>
        /// Profile-details section: editable personal fields, level badge and XP bar.
        /// </summary>
        [System.Serializable]
        public class ProfileDataClass
        {
            public GameObject root;
            public Animator footerItemAnimator;
            public Text userName;

            public Text nameProfileTxt;
            public Button nameProfileBtn;
            public Text emailProfileTxt;
            public Button emailProfileBtn;

            public Text cityProfileTxt;
            public Button cityProfileBtn;
            public Text genderProfileTxt;
            public Button genderProfileBtn;
            public Text ageProfileTxt;
            public Button ageProfileBtn;
            public Image avatarProfileImg;
            public Image badgeProfileImg;
            public Text LevelProfileTxt;
            public Slider XPNeededSlider;
            public Text XP;
            public Text XPSliderMin;
            public Text XPSliderMax;

            /// <summary>
            /// Coin amount granted by Reward; it is also the single argument formatted into
            /// rewardCoinMessage, so the message can reference it as {0}.
            /// </summary>
            [SerializeField] private int rewardCompleteRegister;

            [SerializeField] private string 
                rewardCoinMessage;
        

            /// <summary>
            /// Wires each field button to a pop-up whose callback updates the label, grants the
            /// first-fill reward, stores the value and saves ProfileData.
            /// </summary>
            public void Init()
            {
                this.nameProfileBtn.onClick.AddListener(delegate
                {
                    PopUpInsertController.Instance.Show(PopUpInsertController.TypeEnum.PersianText, delegate(string name)
                    {
                        // Only the displayed name is converted with
                        // PersianTextFixHelper.ToPersian; the raw input is what gets stored.
                        this.nameProfileTxt.text = PersianTextFixHelper.ToPersian(name, 50);
                        // The emptiness check must come before the assignment; otherwise the field
                        // would already be filled and the reward would never fire. Filling the
                        // name the first time rewards, while later edits do not.
                        if (string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.name)) this.Reward();
                        DatabaseManager.Instance.ProfileData.name = name;
                        DatabaseManager.Instance.ProfileData.Save();
                    }, UIHelper.Instance.NamePopUpDesign, DatabaseManager.Instance.ProfileData.name);
                });
                this.emailProfileBtn.onClick.AddListener(delegate
                {
                    PopUpInsertController.Instance.Show(PopUpInsertController.TypeEnum.Email, delegate(string email)
                    {
                        this.emailProfileTxt.text = email;
                        if (string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.email)) this.Reward();
                        DatabaseManager.Instance.ProfileData.email = email;
                        DatabaseManager.Instance.ProfileData.Save();
                    }, UIHelper.Instance.EmailPopUpDesign, DatabaseManager.Instance.ProfileData.email);
                });
                this.cityProfileBtn.onClick.AddListener(delegate
                {
                    // The list pop-up returns a selected index, and the item text at that index in
                    // CityPopUpDesign is both displayed and stored; gender and age below follow
                    // the same pattern.
                    PopUpListController.Instance.Show(UIHelper.Instance.CityPopUpDesign, (int index) =>
                    {
                        this.cityProfileTxt.text = UIHelper.Instance.CityPopUpDesign.items[index];
                        if (string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.city)) this.Reward();
                        DatabaseManager.Instance.ProfileData.city = UIHelper.Instance.CityPopUpDesign.items[index];
                        DatabaseManager.Instance.ProfileData.Save();
                    });
                });
                this.genderProfileBtn.onClick.AddListener(delegate
                {
                    PopUpListController.Instance.Show(UIHelper.Instance.GenderPopUpDesign, (int index) =>
                    {
                        this.genderProfileTxt.text = UIHelper.Instance.GenderPopUpDesign.items[index];
                        if (string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.gender)) this.Reward();
                        DatabaseManager.Instance.ProfileData.gender = UIHelper.Instance.GenderPopUpDesign.items[index];
                        DatabaseManager.Instance.ProfileData.Save();
                    });
                });
                this.ageProfileBtn.onClick.AddListener(delegate
                {
                    PopUpListController.Instance.Show(UIHelper.Instance.AgePopUpDesign, (int index) =>
                    {
                        this.ageProfileTxt.text = UIHelper.Instance.AgePopUpDesign.items[index];
                        if (string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.age)) this.Reward();
                        DatabaseManager.Instance.ProfileData.age = UIHelper.Instance.AgePopUpDesign.items[index];
                        DatabaseManager.Instance.ProfileData.Save();
                    });
                });
            }

            /// <summary>
            /// Fills the profile section from ProfileData and CurrencyData; the name parameter is
            /// not read, and the user name label comes from ProfileData.username.
            /// </summary>
            public void Show(string name, Sprite avatar, int badgeIndex, int lvl, float XPSliderValue)
            {
                // Without a login the section is not activated; the footer state is turned off and
                // the login page opens instead.
                if (!DatabaseManager.Instance.ProfileData.Logined)
                {
                    ProfilePageController.Instance.SetSelfStateFooter(false);
                    LoginRegisterPageController.Instance.Show(true);
                    return;
                }

                this.root.SetActive(true);
                this.footerItemAnimator.Play("Select");
                if (!DatabaseManager.Instance.ProfileData.Logined) this.userName.text = "Guest";
                else this.userName.text = DatabaseManager.Instance.ProfileData.username;
                // When a stored field is empty, the label keeps whatever text it already has, such
                // as the text set in the scene.
                nameProfileTxt.text = !string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.name)
                    ? PersianTextFixHelper.ToPersian(DatabaseManager.Instance.ProfileData.name, 50)
                    : nameProfileTxt.text;
                this.emailProfileTxt.text = !string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.email)
                    ? DatabaseManager.Instance.ProfileData.email
                    : emailProfileTxt.text;
                this.cityProfileTxt.text = !string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.city)
                    ? DatabaseManager.Instance.ProfileData.city
                    : cityProfileTxt.text;
                this.genderProfileTxt.text = !string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.gender)
                    ? DatabaseManager.Instance.ProfileData.gender
                    : genderProfileTxt.text;
                this.ageProfileTxt.text = !string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.age)
                    ? DatabaseManager.Instance.ProfileData.age
                    : ageProfileTxt.text;
                // Badge sprite comes from UIHelper's badge data by index, which ShowProfile sets
                // from LevelNow.
                badgeProfileImg.sprite = UIHelper.Instance.BadgeData.GetSpr(badgeIndex);
                this.LevelProfileTxt.text =
                    lvl.ToString();
                // Clamping keeps the bar within range even when XP falls outside the current
                // level's bounds.
                this.XPNeededSlider.value = Mathf.Clamp(XPSliderValue, 0, 1);
                // The three XP labels show current XP and the current level's lower and upper XP
                // bounds, formatted by StringHelper.MoneyFormat.
                this.XP.text = StringHelper.MoneyFormat(DatabaseManager.Instance.CurrencyData.XP);
                this.XPSliderMax.text = StringHelper.MoneyFormat(DatabaseManager.Instance.CurrencyData.LeveNextXPNeeded);
                this.XPSliderMin.text = StringHelper.MoneyFormat(DatabaseManager.Instance.CurrencyData.LevelNowXPValue);
            }

            public void Hide()
            {
                this.root.SetActive(false);
                this.footerItemAnimator.Play("Default");
            }

            /// <summary>
            /// Shows the formatted reward message and adds rewardCompleteRegister coins, tagged
            /// with the Profile analytics resource item and ID.
            /// </summary>
            private void Reward()
            {
                PopUpController.Show(new MessageClass(string.Format(rewardCoinMessage,
                        rewardCompleteRegister)),
                    null);
                DatabaseManager.Instance.CurrencyData.AddCoin(rewardCompleteRegister,
                    AnalyticsManager.ResourceItems.Profile, AnalyticsManager.ResourceID.Profile);
            }
        }

        /// <summary>
        /// Statistics section: a fixed pool of rows filled from a two-column string table with
        /// alternating background colors.
        /// </summary>
        [System.Serializable]
        public class StatisticDataClass
        {
            [SerializeField]
            private Color BGC1;

            [SerializeField]
            private Color BGC2;
            
            public GameObject root;
            public Animator footerItemAnimator;

            [SerializeField] private GameObject itemPrefab;
            [SerializeField] private int itemCount;
            [SerializeField] private Transform itemParent;

            /// <summary>
            /// Row pool of itemCount entries, created on the first Show and reused afterwards.
            /// </summary>
            private StatisticItemController[] Items;

            private bool init = false;

            public void Show(string[,] items)
            {
                root.SetActive(true);
                footerItemAnimator.Play("Select");

                // Rows are built lazily, so a statistics section that is never shown creates no
                // objects.
                if (!init)
                {
                    Items = new StatisticItemController[itemCount];
                    for (int i = 0; i < Items.Length; i++)
                    {
                        Items[i] = GameObject.Instantiate(itemPrefab).GetComponent<StatisticItemController>();
                        // After reparenting, the scale is reset to one so rows render at their
                        // prefab size under the parent.
                        Items[i].transform.SetParent(itemParent);
                        Items[i].transform.localScale = Vector3.one;
                        Items[i].Hide();
                    }

                    init = true;
                }

                // Row i shows items[i,0] and items[i,1], so the table needs at least two columns.
                // Rows beyond the table length are hidden, and table rows beyond itemCount are
                // dropped. Even rows use BGC2 and odd rows BGC1, so rows 0 and 2 share one color
                // and rows 1 and 3 the other.
                for (int i = 0; i < Items.Length; i++)
                {
                    if (i < items.GetLength(0))
                    {
                        Items[i].Show(items[i, 0], items[i, 1], i % 2 == 0 ? BGC2 : BGC1);
                    }
                    else
                    {
                        Items[i].Hide();
                    }
                }
            }

            public void Hide()
            {
                root.SetActive(false);
                footerItemAnimator.Play("Default");
            }
        }

        [System.Serializable]
        public class AchivementDataClass
        {
            public GameObject root;
            public Animator footerItemAnimator;

            public Image iconImg;
            public Text titleTxt;
            public Text valueTxt;
            public Text valueNextStepTxt;
            public Text rewardTxt;

            public void Show()
            {
                root.SetActive(true);
                footerItemAnimator.Play("Select");
            }

            public void Hide()
            {
                root.SetActive(false);
                footerItemAnimator.Play("Default");
            }

            public void ShowItemData(int index)
            {
            }
        }

        /// <summary>
        /// Leaderboard section: four query buttons, a loading animator and a pooled row list filled
        /// from server callbacks.
        /// </summary>
        [System.Serializable]
        public class LeaderboardDataClass
        {
            [SerializeField]
            private Color BGC1;

            [SerializeField]
            private Color BGC2;
            
            [SerializeField]
            private Color BGCPlayer;

            public GameObject root;
            [SerializeField] private Animator loadingAnimator;
            public Animator footerItemAnimator;

            [SerializeField] private GameObject itemPrefab;
            [SerializeField] private int itemCount;
            [SerializeField] private Transform itemParent;

            private LeaderboardItemController[] Items;

            /// <summary>
            /// Top-ten buttons feed ShowItems, and position buttons feed ShowMyPos; each "State"
            /// button uses the overload that takes an extra leading argument, here 0.
            /// </summary>
            [Space(5)] [SerializeField] private Button showTopTenBtn, showTopTenStateBtn;

            [Space(1)] [SerializeField] private Button showMyPositionBtn, showMyPositionInStateBtn;

            /// <summary>
            /// Receives a distinct index from 0 to 3 per button via ChangePoint, set before each
            /// request starts.
            /// </summary>
            [SerializeField] private BackDynamicItemsClass BackItems;


            /// <summary>
            /// Called once from Show, guarded by init; it attaches the button handlers and builds
            /// the row pool.
            /// </summary>
            public void Init()
            {
                BackItems.Init(ProfilePageController.Instance);
                // Each handler follows the same order: start the loading animation, clear old
                // rows, mark the button in BackItems, then either send the server request or
                // redirect to login.
                showTopTenBtn.onClick.AddListener((delegate
                {
                    loadingAnimator.Play("Show");
                    HideItems();
                    BackItems.ChangePoint(0);
                    if (DatabaseManager.Instance.ProfileData.Logined)
                        ServerManager.Instance.CommandGetTop10Leaderboard(ShowItems);
                    else
                    {
                        // The back action re-enables the footer state when the user leaves the
                        // login page that opens next.
                        UIHelper.Instance.AddBack(()=>ProfilePageController.Instance.SetSelfStateFooter(true));
                        ProfilePageController.Instance.SetSelfStateFooter(false);
                        LoginRegisterPageController.Instance.Show(true);
                    }
                }));

                showTopTenStateBtn.onClick.AddListener((delegate
                {
                    loadingAnimator.Play("Show");
                    HideItems();
                    BackItems.ChangePoint(1);
                    if (DatabaseManager.Instance.ProfileData.Logined)
                        ServerManager.Instance.CommandGetTop10Leaderboard(0, ShowItems);
                    else
                    {
                        UIHelper.Instance.AddBack(()=>ProfilePageController.Instance.SetSelfStateFooter(true));
                        ProfilePageController.Instance.SetSelfStateFooter(false);
                        LoginRegisterPageController.Instance.Show(true);
                    }
                }));
                showMyPositionBtn.onClick.AddListener((delegate
                {
                    loadingAnimator.Play("Show");
                    HideItems();
                    BackItems.ChangePoint(2);
                    if (DatabaseManager.Instance.ProfileData.Logined)
                        ServerManager.Instance.CommandGetPlayerLeaderboard(ShowMyPos);
                    else
                    {
                        UIHelper.Instance.AddBack(()=>ProfilePageController.Instance.SetSelfStateFooter(true));
                        ProfilePageController.Instance.SetSelfStateFooter(false);
                        LoginRegisterPageController.Instance.Show(true);
                    }
                }));
                showMyPositionInStateBtn.onClick.AddListener((delegate
                {
                    loadingAnimator.Play("Show");
                    HideItems();
                    BackItems.ChangePoint(3);
                    if (DatabaseManager.Instance.ProfileData.Logined)
                        ServerManager.Instance.CommandGetPlayerLeaderboard(0, ShowMyPos);
                    else
                    {
                        UIHelper.Instance.AddBack(()=>ProfilePageController.Instance.SetSelfStateFooter(true));
                        ProfilePageController.Instance.SetSelfStateFooter(false);
                        LoginRegisterPageController.Instance.Show(true);
                    }
                }));


                // The pool has itemCount rows, so a server response longer than that is cut to the
                // first itemCount entries.
                Items = new LeaderboardItemController[itemCount];
                for (int i = 0; i < Items.Length; i++)
                {
                    Items[i] = GameObject.Instantiate(itemPrefab).GetComponent<LeaderboardItemController>();
                    Items[i].transform.SetParent(itemParent);
                    Items[i].transform.localScale = Vector3.one;
                    Items[i].Hide();
                }

                // Set here rather than in Show, so any caller of Init marks the pool as built.
                init = true;
            }

            private bool init = false;

            /// <summary>
            /// Activates the section, builds it on first use and clears rows, then submits the
            /// player's XP as the leaderboard score before showing the player's position.
            /// </summary>
            public void Show()
            {
                root.SetActive(true);
                footerItemAnimator.Play("Select");

                if (!init) Init();

                for (int i = 0; i < Items.Length; i++)
                {
                    Items[i].Hide();
                }

                // Without a login, the score is not sent now; the back action registered for the
                // login page re-enables the footer and then submits the score only if the user has
                // logged in meanwhile.
                if (!DatabaseManager.Instance.ProfileData.Logined)
                {
                    LoginRegisterPageController.Instance.Show(true);
                    ProfilePageController.Instance.SetSelfStateFooter(false);
                    UIHelper.Instance.AddBack(() =>
                    {
                        ProfilePageController.Instance.SetSelfStateFooter(true);
                        if (!DatabaseManager.Instance.ProfileData.Logined) return;
                        ServerManager.Instance.CommandSendLeaderboardScore(
                            DatabaseManager.Instance.CurrencyData.XP,
                            delegate(ServerCallback callback)
                            {
                                if (!callback.success)
                                {
                                    UIHelper.Instance.ShowPopUpNetworkConnectionProblem(null);
                                    return;
                                }
                                // Invoking the button's click reuses its handler, which shows the
                                // loader, marks index 2 and requests the player's position.
                                showMyPositionBtn.onClick.Invoke();
                            });
                    });
                    return;
                }

                
                // When logged in, the score is submitted first, and the position query starts only
                // after a successful submit, so the returned rank reflects the current XP.
                ServerManager.Instance.CommandSendLeaderboardScore(
                    DatabaseManager.Instance.CurrencyData.XP,
                    delegate(ServerCallback callback)
                    {
                        if (!callback.success)
                        {
                            UIHelper.Instance.ShowPopUpNetworkConnectionProblem(null);
                            return;
                        }
                        showMyPositionBtn.onClick.Invoke();
                    });
            }

            /// <summary>
            /// Fills rows from a top-ten response; the loading animation is hidden first, whether
            /// or not the call succeeded.
            /// </summary>
            private void ShowItems(ServerCallback<LeaderboardStruct[]> callback)
            {
                loadingAnimator.Play("Hide");
                // On failure the pop-up is shown, and the data check that follows decides whether
                // any rows are filled.
                if (!callback.success)
                {
                    UIHelper.Instance.ShowPopUpNetworkConnectionProblem(null);
                }

                if (callback.data == null || callback.data.Length == 0)
                {
                    return;
                }

                for (int i = 0; i < Items.Length; i++)
                {
                    if (i < callback.data.Length)
                    {
                        // Rank is the row position plus one, so the response order sets the
                        // ranking. A row whose user name equals the local username gets BGCPlayer,
                        // and the rest alternate BGC2 and BGC1.
                        Items[i].Show(i + 1, callback.data[i].userName, callback.data[i].score.ToString(),
                            DatabaseManager.Instance.ProfileData.username == callback.data[i].userName ? BGCPlayer : (i % 2 == 0 ? BGC2 : BGC1));
                    }
                    else
                    {
                        Items[i].Hide();
                    }
                }
            }

            /// <summary>
            /// Fills rows from a player-position response; unlike ShowItems, rank comes from each
            /// entry rather than from its position in the list.
            /// </summary>
            private void ShowMyPos(ServerCallback<LeaderboardStruct[]> callback)
            {
                loadingAnimator.Play("Hide");
                if (!callback.success)
                {
                    UIHelper.Instance.ShowPopUpNetworkConnectionProblem(null);
                }

                if (callback.data == null || callback.data.Length == 0)
                {
                    return;
                }

                for (int i = 0; i < Items.Length; i++)
                {
                    if (i < callback.data.Length)
                    {
                        // Entries flagged isMe show the locally stored username and the BGCPlayer
                        // color; the others show the server name with alternating colors.
                        Items[i].Show(callback.data[i].rank,
                            callback.data[i].isMe ? DatabaseManager.Instance.ProfileData.username : callback.data[i].userName,
                            callback.data[i].score.ToString(),
                            callback.data[i].isMe ? BGCPlayer: (i % 2 == 0 ? BGC2 : BGC1));
                    }
                    else
                    {
                        Items[i].Hide();
                    }
                }
            }

            /// <summary>
            /// Hides every pooled row; it relies on Init having built Items, which Show ensures
            /// before any button can be used.
            /// </summary>
            public void HideItems()
            {
                for (int i = 0; i < Items.Length; i++)
                {
                    Items[i].Hide();
                }
            }

            /// <summary>
            /// Hides only the root and resets the footer tab; rows keep their content until the
            /// next HideItems or response.
            /// </summary>
            public void Hide()
            {
                root.SetActive(false);
                footerItemAnimator.Play("Default");
            }
        }
    }
}
