/*
 * Redeems a typed code against the local code table first, then the server, and pays out the
 * reward. Apply trims the input and asks LocalCheatCodeData for a matching local code. Only when
 * there is none does it check the local list of online codes already used, and then call the
 * server. A successful server answer is recorded in that list, credited by Reward and announced by
 * Rewarded, which saves the currency data and refreshes BaseController. The popup text for each
 * failure comes from the inspector.
 */
using PolicePatrol2.Core.Managers;
using PolicePatrol2.Core.Server;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The page for redeeming a code: first the codes in the game's data (LocalCheatCodeData), else the
    /// server's code table. Each code is redeemed once.
    /// </summary>
    public class CheatCodePageController : MonoBehaviourUI<CheatCodePageController>
    {
        [System.Serializable]
        public class MessagesClass
        {
            public string used;
            public string notFound;
            public string expired;
            public string serverError;
        }

        [SerializeField] InputField codeInput;
        [SerializeField] Button applyBtn;
        [SerializeField] MessagesClass messages;

        protected override void Awake()
        {
            base.Awake();
            applyBtn.onClick.AddListener(Apply);
        }

        void Apply()
        {
            string code = codeInput.text.Trim();
            // Empty or whitespace-only input does nothing, and no popup is shown.
            if (code.Length == 0)
            {
                return;
            }
            DatabaseManager.LocalCheatCodeClass codes = DatabaseManager.Instance.LocalCheatCodeData;
            DatabaseManager.LocalCheatCodeClass.CheatCodeClass local = codes.Get(code);
            if (local != null)
            {
                // When Used() returns true, the reward path runs with the code's own message; when
                // it returns false, the used message is shown.
                if (local.Used())
                {
                    Rewarded(local.message);
                }
                else
                {
                    PopUpController.Show(messages.used);
                }
                return;
            }
            // Codes redeemed online are remembered locally, so a repeat is refused without a
            // server call.
            if (codes.IsOnlineCodeUsed(code))
            {
                PopUpController.Show(messages.used);
                return;
            }
            // The button stays disabled until the server answers, so a second tap cannot send the
            // same code twice; every result re-enables it.
            applyBtn.interactable = false;
            MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandUseCheatCode(DatabaseManager.Instance.ProfileData.username, code, (respond, result) =>
            {
                applyBtn.interactable = true;
                switch (result)
                {
                    case ServerManager.CheatCodeResult.Success:
                        // The code is recorded before the reward is credited, so the used-code
                        // check above refuses it on the next try.
                        codes.AddOnlineCodeUsed(code);
                        Reward(respond.data);
                        Rewarded(respond.data.message);
                        break;
                    case ServerManager.CheatCodeResult.NotFound:
                        PopUpController.Show(messages.notFound);
                        break;
                    // An exhausted use count and a passed end date both show the expired message.
                    case ServerManager.CheatCodeResult.CountEnd:
                    case ServerManager.CheatCodeResult.DateTimeEnd:
                        PopUpController.Show(messages.expired);
                        break;
                    default:
                        PopUpController.Show(messages.serverError);
                        break;
                }
            });
        }

        /// <summary>
        /// A server code's reward is a number of its type; a Func reward runs nothing here.
        /// </summary>
        static void Reward(CheatCodeClass code)
        {
            // If reward is not a number, TryParse leaves value at 0, so a Coin, Gem or XP code
            // adds nothing; for example, "500" with type Gem adds 500 gems.
            int value;
            int.TryParse(code.reward, out value);
            switch (code.GetRewardType)
            {
                case CheatCodeClass.CheatCodesType.Coin:
                    DatabaseManager.Instance.CurrencyData.AddCoin(value, AnalyticsManager.ResourceItems.CheatCode, AnalyticsManager.ResourceID.Cheatcode);
                    break;
                case CheatCodeClass.CheatCodesType.Gem:
                    DatabaseManager.Instance.CurrencyData.AddGem(value, AnalyticsManager.ResourceItems.CheatCode, AnalyticsManager.ResourceID.Cheatcode);
                    break;
                case CheatCodeClass.CheatCodesType.XP:
                    DatabaseManager.Instance.CurrencyData.AddXP(value, false);
                    break;
                default:
                    Debug.Log("Cheat code function reward not run: " + code.reward);
                    break;
            }
        }

        void Rewarded(string message)
        {
            // Clears the input and saves CurrencyData before the popup, so a reward credited just
            // before is stored and shown by the refreshed BaseController.
            codeInput.text = "";
            DatabaseManager.Instance.CurrencyData.Save();
            BaseController.Instance.UpdateData();
            PopUpController.Show(message);
        }
    }
}
