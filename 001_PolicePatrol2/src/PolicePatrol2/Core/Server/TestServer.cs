/*
 * Sends backend commands through the persistent ServerManager singleton's Instance and stores each
 * callback's data in a public field of this MonoBehaviour. Start sends a single request, the
 * top-10 leaderboard with argument 6. Every other private method wraps one ServerManager command
 * in the same way, either writing callback.data into a field or logging callback.msg.
 */
using UnityEngine;
using PolicePatrol2.Core.Server;
using UnityEngine.Events;

namespace PolicePatrol2.Core.Server
{
public class TestServer : MonoBehaviour
{
    public TapsellVideoZoneSelector selector;
    /// <summary>
    /// Result fields written by the callbacks below; where the field's type is marked
    /// [Serializable], Unity shows the stored result in the Inspector.
    /// </summary>
    public ProfileDataClass data;
    public NewsContentClass[] news;
    public PointSystemStruct[] points;
    public LeaderboardStruct[] leaderboard;
    public MessageBoxDataClass[] messages;
    public StaticMesssageDataClass[] staticMessages;
    public CalendarEventDataClass[] calendarEvents;
    public GameVersionDataClass gameVersionData;
    /// <summary>
    /// Unity calls Start once, before the component's first Update; the request goes out then, and
    /// leaderboard changes only when its callback runs.
    /// </summary>
    private void Start()
    {
        GetTop10LeaderboardbyCity();
    }
    #region MesesssageBox Table
    private void GetMessageBox()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetAllMessages((callback) =>
        {
            messages = callback.data;
        });
    }
    #endregion
    #region Achievement
    private void AddAchievement()
    {
        // Dictionary.Add throws ArgumentException on a repeated key, so each achievement key may
        // appear once. playerXp and totalCoin are the values of
        // ServerHelper.Key_PlayerXP_DynamicAction and Achievement_Key_TotalCoin.
        System.Collections.Generic.Dictionary<string, int> newAchievements = new System.Collections.Generic.Dictionary<string, int>();
        newAchievements.Add("playerXp", 100);
        newAchievements.Add("totalCoin", 222);
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandAddAchievements(newAchievements, (callback) =>
        {
            points = callback.data;
        });
    }
    #endregion
    #region Currency
    private void SetCurrency()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandSetCurrency(100,200,200, (callback) =>
        {
            // AddAchievement and SetCurrency both write into points, so whichever callback runs
            // last decides what points holds.
            points = callback.data;
        });
    }
    #endregion
    #region Settings
    private void SetLivingCity()
    {
        // The callback body is empty, so nothing from this result is kept in this component.
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandSetPlayerLivingCity(6, (callback) =>
        {
        });
    }
    #endregion
    #region Leader Board
    private void GetTop10LeaderboardbyCity()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetTop10Leaderboard(6, (callback) =>
        {
            leaderboard = callback.data;
        });
    }
    private void GetPlayerLeaderboard()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetPlayerLeaderboard(6, (callback) =>
        {
            // Both leaderboard methods overwrite the same leaderboard array.
            leaderboard = callback.data;
        });
    }
    #endregion

    #region EventCalendar
    private void GetCalendarEvents()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetAllCalendarEvents((callback) =>
        {
            calendarEvents = callback.data;
        });
    }
    #endregion
    #region StaticMessage
    private void GetStaticMessages()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetAllStaticMessages((callback) =>
        {
            staticMessages = callback.data;
        });
    }
    #endregion
    #region GameVersion
    private void GetGameVersionData()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetGameVersion((callback) =>
        {
            gameVersionData = callback.data;
        });
    }
    #endregion
    #region Leaderboard
    private void SendLeaderboardScore()
    {

        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandSendLeaderboardScore(500, (callback) =>
        {
            Debug.Log(callback.msg);
        });
    }
    #endregion
    #region News
    private void ReadNews()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetNews(1, (callback) =>
        {
            news = callback.data;
        });

    }

    #endregion
    #region Account
    private void Login()
    {
        // The callback is empty, so this method keeps nothing from the login result.
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandLoginUser("testplayer3", "<PASSWORD>", (callback) => { });
    }
    #endregion
    #region CheatCode
    private void CheatCodeTest()
    {

    }
    #endregion
    #region Profile
    private void GetProfile()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandGetProfile((res) =>
        {
            data = res.data;
        });
    }
    private void UpdateProfile()
    {
        // Sends whatever data holds at call time. After GetProfile has filled it, that is the
        // server profile plus any edits made since then.
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandUpdateProfile(data, (callback) =>
        {
            Debug.Log(callback.msg);
        });
    }
    private void UpdateUsername()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandUpdateUsername("testplayer3", (callback) =>
        {
            Debug.Log(callback.msg);
        });
    }
    private void Register()
    {
        MonoBehaviourSingltonPersistantFull<ServerManager>.Instance.CommandRegisterNewUser("testplayer5", "<PASSWORD>", (callback) =>
        {
            Debug.Log(callback.msg);
        });
    }
    #endregion
}
}
