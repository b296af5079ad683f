using System.Globalization;
using PolicePatrol2.Core.Server;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// Tells the player to update the game. The forced form (the server's forceUpdateVer is above
    /// this build's version) has only the update button; the normal form can also be closed. It
    /// stays open across page changes.
    /// </summary>
    public class ForceUpdatePageController : MonoBehaviourUI<ForceUpdatePageController>
    {
        [SerializeField]
        Text messageTxt;
        [SerializeField]
        Button updateBtn;
        [SerializeField]
        Button closeBtn;
        [SerializeField]
        string forceUpdateMessage;
        [SerializeField]
        string normalUpdateMessage;

        protected override void Awake()
        {
            base.Awake();
            popup = true;
            updateBtn.onClick.AddListener(() => Application.OpenURL("bazaar://details?id=" + Application.identifier));
            closeBtn.onClick.AddListener(Hide);
        }

        /// <summary>
        /// Asks the server for the game versions and shows the forced form if this build is older
        /// than the forced version. Without an answer nothing shows.
        /// </summary>
        public void ShowForceUpdate()
        {
            ServerManager.Instance.CommandGetGameVersion((callback) =>
            {
                float version;
                if (callback.data == null || !float.TryParse(Application.version, NumberStyles.Float, CultureInfo.InvariantCulture, out version))
                {
                    return;
                }
                if (callback.data.forceUpdateVer > version)
                {
                    messageTxt.text = forceUpdateMessage;
                    closeBtn.gameObject.SetActive(false);
                    Show();
                }
            });
        }

        public void ShowNormalUpdateMessage()
        {
            messageTxt.text = normalUpdateMessage;
            closeBtn.gameObject.SetActive(true);
            Show();
        }
    }
}
