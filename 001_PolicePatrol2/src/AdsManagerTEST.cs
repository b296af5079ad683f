/*
 * Test harness that wires one button to request a rewarded video for the AfterWin zone and writes
 * each outcome into a text field: a waiting message, then either the error string or a reward
 * notice.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsManagerTEST : MonoBehaviour
{
    #region Public
    #endregion

    #region Private
    [SerializeField]
    Button playAds;

    [SerializeField]
    Text logError;

    private void Awake()
    {
        playAds.onClick.AddListener(() =>
        {
            logError.text = "Wait For Play Video";
           // The callbacks replace the waiting message, so the label shows whichever outcome
           // arrives last.
           AdsManager.Instance.RequestPlayVideo(AdsManager.ZoneEnum.AfterWin, false
                , onError: (err) =>
                {
                    logError.text = err;
                    return;
                },
                onReward: () =>
                {
                    logError.text = "Video Rewarded";
                    return;
                }
            );
        });
    }

    #endregion
}
