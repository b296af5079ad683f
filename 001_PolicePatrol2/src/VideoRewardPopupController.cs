/*
 * Singleton popup that offers a currency reward for watching a video. Show rolls against
 * showPercent and, on success, starts a coroutine that shows the panel after one real-time second,
 * then requests the video. The reward callback credits coins or gems through DatabaseManager and
 * shows a message. While shown, Update hides the popup as soon as UIManager reports a different
 * page from the one recorded in Show. Hide also stops any pending delay.
 */
using PolicePatrol2;
using PolicePatrol2.Core.Managers;
using PolicePatrol2.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoRewardPopupController : MonoBehaviourSinglton<VideoRewardPopupController>
{
    #region Public
    #endregion

    #region Private
    [SerializeField]
    Animator root;

    [SerializeField]
    AdsManager.ZoneEnum zoneAd;

    [SerializeField]
    Button watchVideo;

    [SerializeField]
    Text valueText;

    [SerializeField]
    CurrencyType rewardType;

    /// <summary>
    /// Thousands: with 4 and 7, Random.Range on integers excludes the maximum, so rewardCount is
    /// 4000, 5000 or 6000.
    /// </summary>
    [SerializeField]
    int rewardCountMinK = 4;

    [SerializeField]
    int rewardCountMaxK = 7;

    int rewardCount;

    [SerializeField]
    string coinRewardMessage;

    [SerializeField]
    string gemRewardMessage;

    [SerializeField]
    GameObject coinIcon;

    [SerializeField]
    GameObject gemIcon;

    bool show;

    PagesEnum currentPage;

    Vector2 defaultPosition;

    private void Start()
    {
        watchVideo.onClick.AddListener(PlayVideo);
        defaultPosition = root.transform.position;
        // Rolled once per component, so every later Show offers the same amount.
        rewardCount = Random.Range(rewardCountMinK, rewardCountMaxK) * 1000;
        valueText.text = "+" + rewardCount;
    }

    public void Show(float showPercent = 50, Vector2? pos = default)
    {
        // showPercent is a percentage: 50 becomes a 0.5 chance against Random.value.
        if (Random.value < showPercent * 0.01f)
        {
            show = true;
            currentPage = UIManager.CurrentPage;
            StartCoroutine(ShowDelay(showPercent, pos));
        }
        // Runs even when the roll fails, keeping the label in sync with rewardCount.
        valueText.text = "+" + rewardCount;
    }

    public void Hide()
    {
        show = false;
        root.gameObject.SetActive(false);
        // Cancels a ShowDelay that is still waiting, so a popup hidden within the first second
        // never appears.
        StopAllCoroutines();
    }

    public void Update()
    {
        // currentPage is only recorded by a successful Show, so this comparison is checked only
        // while show is set.
        if (show == true && currentPage != UIManager.CurrentPage)
        {
            Hide();
        }
    }

    public void PlayVideo()
    {
        AdsManager.Instance.RequestPlayVideo(zoneAd, false
                , onError: (error) =>
                {
                    // Errors are ignored; the popup stays as it is.
                    return;
                },
                onReward: () =>
                {
                    // Reward grants the rewardCount rolled in Start, the amount the popup shows.
                    Reward();
                    return;
                }
            );
    }

    /// <summary>
    /// Only Coin and Gem are handled; any other rewardType grants nothing and shows no message.
    /// </summary>
    void Reward()
    {
        switch (rewardType)
        {
            case CurrencyType.Coin:
                PopUpController.Show(new MessageClass(string.Format(coinRewardMessage, rewardCount)));
                DatabaseManager.Instance.CurrencyData.AddCoin(rewardCount, AnalyticsManager.ResourceItems.AdReward, AnalyticsManager.ResourceID.UnForceAd);
                break;
            case CurrencyType.Gem:
                PopUpController.Show(new MessageClass(string.Format(gemRewardMessage, rewardCount)));
                DatabaseManager.Instance.CurrencyData.AddGem(rewardCount, AnalyticsManager.ResourceItems.AdReward, AnalyticsManager.ResourceID.UnForceAd);
                break;
        }
    }

    /// <summary>
    /// Same coin grant as Reward but with an amount chosen by the caller instead of the rolled
    /// rewardCount.
    /// </summary>
    public void RewardCoin(int coinReward)
    {
        PopUpController.Show(new MessageClass(string.Format(coinRewardMessage, coinReward)));
        DatabaseManager.Instance.CurrencyData.AddCoin(coinReward, AnalyticsManager.ResourceItems.AdReward, AnalyticsManager.ResourceID.UnForceAd);
    }

    IEnumerator ShowDelay(float showPercent, Vector2? pos)
    {
        // Real-time wait, so the delay still passes when the game's time scale is zero.
        yield return new WaitForSecondsRealtime(1f);
        root.gameObject.SetActive(true);
        // Without a position, the world position saved in Start is restored; a given position is
        // applied as a local position instead.
        if (pos == null)
        {
            root.transform.position = defaultPosition;
        }
        else
        {
            root.transform.localPosition = pos.Value;
        }
        root.Play("Show");
        AudioManager.Instance.SFX.Quiz.correctAnswer.PlayOneShot();
        // The video request is made as soon as the popup appears, before the icons below are
        // switched.
        PlayVideo();

        switch (rewardType)
        {
            case CurrencyType.Coin:
                coinIcon.SetActive(true);
                gemIcon.SetActive(false);
                break;
            case CurrencyType.Gem:
                gemIcon.SetActive(true);
                coinIcon.SetActive(false);
                break;
        }
    }

    #endregion
}
