/*
 * Defines the data shapes exchanged with the game backend, plus a few string helpers. Response
 * classes carry a status, code, message and a respondText string. The login, register and profile
 * replies each add a typed payload that starts as an empty instance rather than null. The find,
 * insert and update wrappers pair a sessionId with a query object, a data object, or both, of a
 * caller-chosen type, and ServerCallback and FindCallback treat status 1 as success. ServerHelper
 * gathers action, table and achievement key strings, NewsContentClass flattens a news reply into
 * display fields, and ServerUtilities converts text to and from Base64 and builds short random
 * strings.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
namespace PolicePatrol2.Core.Server
{
    #region Vasl API Structures
    /// <summary>
    /// Holds a token reply with the same field set as an OAuth 2.0 token response; the snake_case
    /// field names match JSON keys such as access_token and expires_in when mapped by name.
    /// </summary>
    public class TokenClass
    {
        public string access_token;
        public string token_type;
        public string refresh_token;
        public int expires_in;
        public string scope;
    }
    /// <summary>
    /// Base reply shape of status, code, msg and respondText; the login, register and profile
    /// replies repeat these four fields and each adds one payload field.
    /// </summary>
    public class VaslNormalRespond
    {
        public int status;
        public int code;
        public string msg;
        public string respondText;
    }
    public class VaslLoginRespond
    {
        public int status;
        public int code;
        public string msg;
        public string respondText;
        /// <summary>
        /// Starts as an empty LoginInfo, so reading loginInfo.subscriberId on a reply that never
        /// filled it gives null instead of throwing NullReferenceException.
        /// </summary>
        public LoginInfo loginInfo = new LoginInfo();
        /// <summary>
        /// Without [Serializable], Unity's serializer would skip a field of this nested type, and
        /// loginInfo would not be read or written by it.
        /// </summary>
        [Serializable]
        public class LoginInfo
        {
            public string subscriberId;
            public string sessionId;
            public bool shouldChangePassword;
        }
    }
    public class VaslRegisterRespond
    {
        public int status;
        public int code;
        public string msg;
        public string respondText;
        /// <summary>
        /// Also starts non-null, so registerInfo.sessionId reads as null rather than throwing when
        /// no payload was filled in.
        /// </summary>
        public RegisterInfo registerInfo = new RegisterInfo();
        [Serializable]
        public class RegisterInfo
        {
            public string subscriberId;
            public string sessionId;
        }
    }
    public class VaslProfileRespond
    {
        public int status;
        public int code;
        public string msg;
        public string respondText;
        /// <summary>
        /// Starts as an empty ProfileDataClass, so code reading profileInfo.nickName before a reply
        /// arrives gets null instead of an exception.
        /// </summary>
        public ProfileDataClass profileInfo = new ProfileDataClass();
    }
    /// <summary>
    /// Describes one outgoing request: the url, a body given either as key/value pairs in reqBody
    /// or as bytes in rawBody, the method and type, and two callbacks. successRespond takes a
    /// string, and failedRespond takes a RequestResult plus a string; sealed, so it cannot be
    /// subclassed.
    /// </summary>
    public sealed class RequestStruct
    {
        public string url;
        public Dictionary<string, string> reqBody;
        public byte[] rawBody;
        public RequestMethod requestMethod;
        public RequestType requestType;
        public UnityAction<string> successRespond;
        public UnityAction<RequestResult, string> failedRespond;
    }
    #endregion
    /// <summary>
    /// Result handed to command callbacks; status is the stored value and success is only a view
    /// over it.
    /// </summary>
    public class ServerCallback
    {
        public int status;
        public RequestResult code;
        public string msg;
        /// <summary>
        /// Only status 1 reads as success, so 0, 2 or -1 all give false. Assigning true writes 1
        /// and false writes 0, so any other status value is replaced once success is set.
        /// </summary>
        public bool success { get { return status == 1; } set { status = value ? 1 : 0; } }
    }
    /// <summary>
    /// Adds a typed payload; in TestServer, data is an array for list calls such as messages or
    /// leaderboard and a single object for the profile and game version calls.
    /// </summary>
    public class ServerCallback<T> : ServerCallback
    {
        public T data;
    }
    /// <summary>
    /// Shape of a find reply: findData is an array of T, and success is read-only here and again
    /// true only when status is 1; code stays a plain int rather than a RequestResult.
    /// </summary>
    [Serializable]
    public class FindCallback<T>
    {
        public int status;
        public int code;
        public string msg;
        public T[] findData;
        public bool success { get { return status == 1; } }
    }
    [Serializable]
    public class AlphaGameData
    {
        public string alphaEnded;
    }
    /// <summary>
    /// Base request body with only the sessionId; FindDynamicData&lt;T&gt; adds a find query and
    /// InsertDynamicData&lt;T&gt; adds the data to store, and both inherit sessionId from here.
    /// </summary>
    public class FindDynamicData
    {
        public string sessionId;
    }
    public class FindDynamicData<T> : FindDynamicData
    {
        public T find;
    }
    public class InsertDynamicData<T> : FindDynamicData
    {
        public T data;
    }
    /// <summary>
    /// Update body: find and data share type T, so the query and the new values use the same field
    /// layout. It does not derive from FindDynamicData and declares its own sessionId.
    /// </summary>
    public class UpdateDynamicData<T>
    {
        public string sessionId;
        public T find;
        public T data;
    }
    /// <summary>
    /// Query object holding only an _id string; UpdateDynamicDataById&lt;T&gt; uses it as find, so
    /// the update targets one record by its id instead of by a T-shaped query.
    /// </summary>
    [Serializable]
    public class MongoId
    {
        public string _id;
    }
    [Serializable]
    public class UpdateDynamicDataById<T>
    {
        public string sessionId;
        public MongoId find;
        public T data;
    }
    /// <summary>
    /// String constants used as action names, table names and achievement keys. Most come in pairs
    /// of a readable key and an _ID string, and both are passed on as they stand.
    /// </summary>
    public class ServerHelper
    {
        public const string Key_Score = "SetScore";
        public const string Key_TimeTrialScore = "SetScore";
        public const string Key_Score_DynamicAction = "score";
        public const string Key_TimeTrialScore_DynamicAction = "timetrial";
        public const string Key_LeaderboardScore = "5b653f3332759f0007922f33";
        public const string Key_AddAchievementAction = "AddAchievements";
        public const string Key_SetCurrencies = "setCurrencies";
        public const string Key_Coin_DynamicAction = "coin";
        public const string Key_Coin_DynamicAction_ID = "$RP_5c10be18c3f3be0006bc21a3";
        public const string Key_Gem_DynamicAction = "gem";
        public const string Key_Gem_DynamicAction_ID = "$RP_5bebc246ba2dc60007ad472b";
        public const string Key_PlayerXP_DynamicAction = "playerXp";
        public const string Key_PlayerXP_DynamicAction_ID = "$XP_5c1a4700c3f3be0006bc21e4";
        public const string Table_MessageBox = "messagebox";
        public const string Table_GameVersion = "releasedata";
        public const string Table_StaticMessage = "staticmessage";
        public const string Table_EventCalendar = "eventcalendar";
        /// <summary>
        /// From here each achievement has a key and an _ID constant. The key's text is not always
        /// spelled like the constant name: Achievement_Key_UpsideDownCrashCount holds
        /// upsidedownCrashCount, so copy the value, not the name, when building a request by hand.
        /// </summary>
        public const string Achievement_Key_TotalCoin = "totalCoin";
        public const string Achievement_Key_TotalCoin_ID = "$XP_5c1a44fac3f3be0006bc21df";
        public const string Achievement_Key_TotalGem = "totalGem";
        public const string Achievement_Key_TotalGem_ID = "$XP_5c1a4531c3f3be0006bc21e0"; 
        public const string Achievement_Key_FullStarMissions = "fullStarMissions";
        public const string Achievement_Key_FullStarMissions_ID = "$XP_5c1a461ec3f3be0006bc21e2";
        public const string Achievement_Key_NitroUseCount = "nitroUseCount";
        public const string Achievement_Key_NitroUseCount_ID = "$XP_5c1a471cc3f3be0006bc21e5";
        public const string Achievement_Key_NitroUseTime = "nitroUseTime";
        public const string Achievement_Key_NitroUseTime_ID = "$XP_5c1a4731c3f3be0006bc21e6";
        public const string Achievement_Key_MaxSpeed = "maxSpeed";
        public const string Achievement_Key_MaxSpeed_ID = "$XP_5c1a4753c3f3be0006bc21e7";
        public const string Achievement_Key_DriftTime = "driftTime";
        public const string Achievement_Key_DriftTime_ID = "$XP_5c1a4771c3f3be0006bc21e8";
        public const string Achievement_Key_DriftCount = "driftCount";
        public const string Achievement_Key_DriftCount_ID = "$XP_5c1a47a9c3f3be0006bc21e9";
        public const string Achievement_Key_LongestDriftByTime = "longestDriftByTime";
        public const string Achievement_Key_LongestDriftByTime_ID = "$XP_5c1a4845c3f3be0006bc21ea";
        public const string Achievement_Key_GaurdRailCollides = "gaurdRailCollides";
        public const string Achievement_Key_GaurdRailCollides_ID = "$XP_5c1a4abac3f3be0006bc21eb";
        public const string Achievement_Key_AccidentCounts = "accidentCounts";
        public const string Achievement_Key_AccidentCounts_ID = "$XP_5c1a4b08c3f3be0006bc21ec";
        public const string Achievement_Key_PlayerCarDestroyedTime = "playerCarDestroyedTime";
        public const string Achievement_Key_PlayerCarDestroyedTime_ID = "$XP_5c1a4b18c3f3be0006bc21ed";
        public const string Achievement_Key_CarsCloseOvertake = "carsCloseOvertake";
        public const string Achievement_Key_CarsCloseOvertake_ID = "$XP_5c1a4b36c3f3be0006bc21ee";
        public const string Achievement_Key_DriveWithoutCrashTime = "driveWithoutCrashTime";
        public const string Achievement_Key_DriveWithoutCrashTime_ID = "$XP_5c1a4b54c3f3be0006bc21ef";
        public const string Achievement_Key_UsingHandBrakeCount = "usingHandBrakeCount";
        public const string Achievement_Key_UsingHandBrakeCount_ID = "$XP_5c1a4b99c3f3be0006bc21f0";
        public const string Achievement_Key_TurnInPlaceCountFront = "turnInPlaceCountFront";
        public const string Achievement_Key_TurnInPlaceCountFront_ID = "$XP_5c1a4baec3f3be0006bc21f1";
        public const string Achievement_Key_TurnInPlaceCountBack = "turnInPlaceCountBack";
        public const string Achievement_Key_TurnInPlaceCountBack_ID = "$XP_5c1a4bccc3f3be0006bc21f2";
        public const string Achievement_Key_ReverseDriveTime = "reverseDriveTime";
        public const string Achievement_Key_ReverseDriveTime_ID = "$XP_5c1a4be3c3f3be0006bc21f3";
        public const string Achievement_Key_ReverseDriveWithoutCrash = "reverseDriveWithoutCrash";
        public const string Achievement_Key_ReverseDriveWithoutCrash_ID = "$XP_5c1a4bfbc3f3be0006bc21f4";
        public const string Achievement_Key_SirenUseCount = "sirenUseCount";
        public const string Achievement_Key_SirenUseCount_ID = "$XP_5c1a4c2ac3f3be0006bc21f5";
        public const string Achievement_Key_firstPersonDrivingTime = "firstPersonDrivingTime";
        public const string Achievement_Key_firstPersonDrivingTime_ID = "$XP_5c1a4c3dc3f3be0006bc21f6";
        public const string Achievement_Key_TotalDistanceDrive = "totalDistanceDrive";
        public const string Achievement_Key_TotalDistanceDrive_ID = "$XP_5c1a4c70c3f3be0006bc21f7";
        public const string Achievement_Key_TotalDrivingTime = "totalDrivingTime";
        public const string Achievement_Key_TotalDrivingTime_ID = "$XP_5c1a4c9fc3f3be0006bc21f8";
        public const string Achievement_Key_HighestJumpHeight = "highestJumpHeight";
        public const string Achievement_Key_HighestJumpHeight_ID = "$XP_5c1a4cadc3f3be0006bc21f9";
        public const string Achievement_Key_HighestJumpTime = "highestJumpTime";
        public const string Achievement_Key_HighestJumpTime_ID = "$XP_5c1a4cc2c3f3be0006bc21fa";
        public const string Achievement_Key_TotalJumpHeight = "totalJumpHeight";
        public const string Achievement_Key_TotalJumpHeight_ID = "$XP_5c1a4cd7c3f3be0006bc21fb";
        public const string Achievement_Key_TotalJumpTime = "totalJumpTime";
        public const string Achievement_Key_TotalJumpTime_ID = "$XP_5c1a4cf8c3f3be0006bc21fc";
        public const string Achievement_Key_UpsideDownCrashCount = "upsidedownCrashCount";
        public const string Achievement_Key_UpsideDownCrashCount_ID = "$XP_5c1a4d24c3f3be0006bc21fd";
        public const string Achievement_Key_FreeRideTime = "freeRideTime";
        public const string Achievement_Key_FreeRideTime_ID = "$XP_5c1a4d3cc3f3be0006bc21fe";
        public const string Achievement_Key_HidenItemFindInFreeRide = "hidenItemFindInFreeRide";
        public const string Achievement_Key_HidenItemFindInFreeRide_ID = "$XP_5c1a4d7ec3f3be0006bc21ff";
        public const string Achievement_Key_UpgradeCarsItemBuyCount = "upgradeCarsItemBuyCount";
        public const string Achievement_Key_UpgradeCarsItemBuyCount_ID = "$XP_5c1a4de9c3f3be0006bc2200";
        public const string Achievement_Key_CustomizeCarItemBuyCount = "customizeCarItemBuyCount";
        public const string Achievement_Key_CustomizeCarItemBuyCount_ID = "$XP_5c1a4e04c3f3be0006bc2201";
        public const string Achievement_Key_CarBuyCount = "carBuyCount";
        public const string Achievement_Key_CarBuyCount_ID = "$XP_5c1a4e24c3f3be0006bc2202";
        public const string Achievement_Key_WeaponBuyCount = "weaponBuyCount";
        public const string Achievement_Key_WeaponBuyCount_ID = "$XP_5c1a4e3fc3f3be0006bc2203";
        public const string Achievement_Key_WeaponShotCounts = "weaponShotCounts";
        public const string Achievement_Key_WeaponShotCounts_ID = "$XP_5c1a4e6ec3f3be0006bc2204";
        public const string Achievement_Key_WeaponShotSuccessCount = "weaponShotSuccessCount";
        public const string Achievement_Key_WeaponShotSuccessCount_ID = "$XP_5c1a4ea9c3f3be0006bc2205";
        public const string Achievement_Key_InAppPurchaseCoinCount = "inAppPurchaseCoinCount";
        public const string Achievement_Key_InAppPurchaseCoinCount_ID = "$XP_5c1a4ec7c3f3be0006bc2206";
        public const string Achievement_Key_InAppPurchaseGemCount = "inAppPurchaseGemCount";
        public const string Achievement_Key_InAppPurchaseGemCount_ID = "$XP_5c1a4ee7c3f3be0006bc2207";
        public const string Achievement_Key_InLeaderboardFirstCount = "inLeaderboardFirstCount";
        public const string Achievement_Key_InLeaderboardFirstCount_ID = "$XP_5c1a4f04c3f3be0006bc2208";
        public const string Achievement_Key_InLeaderboardTop10Count = "inLeaderboardTop10Count";
        public const string Achievement_Key_InLeaderboardTop10Count_ID = "$XP_5c1a4f2bc3f3be0006bc2209";
        public const string Achievement_Key_InLeaderboardTop100Count = "inLeaderboardTop100Count";
        public const string Achievement_Key_InLeaderboardTop100Count_ID = "$XP_5c1a4f40c3f3be0006bc220a";
        public const string Achievement_Key_CarRepairCount = "carRepairCount";
        public const string Achievement_Key_CarRepairCount_ID = "$XP_5c1a4f59c3f3be0006bc220b";
        public const string Achievement_Key_QuizMiniGameLevel = "quizMiniGameLevel";
        public const string Achievement_Key_QuizMiniGameLevel_ID = "$XP_5c1a4f7cc3f3be0006bc220c";
        public const string Achievement_Key_DrivingLicenseLevel = "drivingLicenseLevel";
        public const string Achievement_Key_DrivingLicenseLevel_ID = "$XP_5c1a4f96c3f3be0006bc220d";
        public const string Achievement_Key_MapRegionsUnlock = "mapRegionsUnlock";
        public const string Achievement_Key_MapRegionsUnlock_ID = "$XP_5c1a4fb3c3f3be0006bc220e";
    }
    /// <summary>
    /// Profile payload; data holds extra entries as ExtraData pairs with a string key and a string
    /// value, so any number has to be turned into text before it is stored there.
    /// </summary>
    [Serializable]
    public class ProfileDataClass
    {
        public string nickName;
        public string firstName;
        public string lastName;
        public string username;
        public string password;
        public string eMail;
        public ExtraData[] data;
    }
    [Serializable]
    public class ExtraData
    {
        public string key;
        public string value;
    }
    #region CheatCode
    /// <summary>
    /// Row of the cheat code table. rewardType and reward are both kept as strings, and
    /// GetRewardType turns the type text into the enum.
    /// </summary>
    [Serializable]
    public class CheatCodeClass
    {
        public string _id;
        public string cheatCode;
        public string endDate;
        public int count;
        public string uniqueUsername;
        public string rewardType;
        public string message;
        public string reward;
        public enum CheatCodesType
        {
            Coin,
            Gem,
            Func,
            XP
        }
        /// <summary>
        /// Matches rewardType case-sensitively against the four enum names. Anything else, such as
        /// null or a lowercase gem, falls back to Coin, so "gem" yields Coin and not Gem.
        /// </summary>
        public CheatCodesType GetRewardType
        {
            get
            {
                if (rewardType == "Coin")
                    return CheatCodesType.Coin;
                if (rewardType == "Gem")
                    return CheatCodesType.Gem;
                if (rewardType == "Func")
                    return CheatCodesType.Func;
                if (rewardType == "XP")
                    return CheatCodesType.XP;
                return CheatCodesType.Coin;
            }
        }
    }
    [Serializable]
    public class CheatCodeQueryClass
    {
        public string cheatCode;
    }
    /// <summary>
    /// Query body for the banned user table, matching rows by username only.
    /// </summary>
    [Serializable]
    public class BannedUserQueryClass
    {
        public string username;
    }
    /// <summary>
    /// Insert body for a banned user row; unbanned is a bool stored alongside username and reason.
    /// </summary>
    [Serializable]
    public class BannedUserInsertClass
    {
        public bool unbanned;
        public string username;
        public string reason;
    }
    /// <summary>
    /// Update body for a cheat code row; it has the same fields as CheatCodeClass except _id and
    /// endDate.
    /// </summary>
    public class CheatCodeUpdateClass
    {
        public int count;
        public string reward;
        public string rewardType;
        public string cheatCode;
        public string uniqueUsername;
        public string message;
    }
    /// <summary>
    /// Pairs a function name with a list of string values.
    /// </summary>
    public class CheatCodeFunctionClass
    {
        public string function;
        public List<string> values;
    }
    #endregion
    #region Server Table Data Classes
    [Serializable]
    public class MessageBoxDataClass
    {
        public string _id;
        public string title;
        public string subTitle;
        public string context;
        public string uniqueUserId;
        public string dateTime;
    }
    [Serializable]
    public class StaticMesssageDataClass
    {
        public string _id;
        public string messageText;
        public string messageLink;
        public string imageUrl;
        public string uniqueUser;
    }
    /// <summary>
    /// Both version numbers are floats, so a version is a single number such as 1.5; a three-part
    /// form such as 1.2.3 cannot be held.
    /// </summary>
    [Serializable]
    public class GameVersionDataClass
    {
        public float normalUpdateVer;
        public float forceUpdateVer;
    }
    [Serializable]
    public class CalendarEventDataClass
    {
        public string startEventDate;
        public string endEventDate;
        public string eventText;
        public string eventImageUrl;
    }
    /// <summary>
    /// All three fields are strings, so value must be parsed by the reader before it can be used as
    /// a number.
    /// </summary>
    [Serializable]
    public class PointSystemStruct
    {
        public string name;
        public string title;
        public string value;
    }
    /// <summary>
    /// One leaderboard row; TestServer stores arrays of these from the top-10 and player
    /// leaderboard calls.
    /// </summary>
    [Serializable]
    public class LeaderboardStruct
    {
        public string userId;
        public string userName;
        public string profileFirstName;
        public string profileLastName;
        public bool isMe;
        public int rank;
        public int score;
    }
    /// <summary>
    /// Raw news reply: each part of an article is a ContentRowClass whose contentRow names the row
    /// kind and whose field1 to field5 hold its values; NewsContentClass picks out the fields it
    /// uses.
    /// </summary>
    [Serializable]
    public class ServerNewsRespondeClass
    {
        public List<ContentRowClass> content;
        public List<string> tags;
        public ContentRowClass headline;
        public ContentRowClass banner;
        public ContentRowClass summery;
        public string status;
        public string contentId;
        public long insertTime;
        public string insertTimeText;
        public string[] catIds;
        public int visitCount;
        public int likeCount;
        [Serializable]
        public class ContentRowClass
        {
            public string contentRow;
            public string field1;
            public string field2;
            public string field3;
            public string field4;
            public string field5;
        }
    }
    [Serializable]
    public class NewsContentClass
    {
        public string status;
        public string subject;
        public string imageUrl;
        public string context;
        public string fullNewsLink;
        public long insertTime;
        public string publishTimeText;
        public string[] tags;
        public int visitCount;
        public int likeCount;
        /// <summary>
        /// Copies field1 of headline, banner and summery into subject, imageUrl and context.
        /// headline, banner, summery, tags and content must all be non-null, or a
        /// NullReferenceException is thrown.
        /// </summary>
        public NewsContentClass(ServerNewsRespondeClass news)
        {
            status = news.status;
            subject = news.headline.field1;
            imageUrl = news.banner.field1;
            context = news.summery.field1;
            tags = news.tags.ToArray();
            insertTime = news.insertTime;
            publishTimeText = news.insertTimeText;
            visitCount = news.visitCount;
            likeCount = news.likeCount;
            // Takes field2 of the first row whose contentRow is exactly link, then stops. With
            // rows text, link(field2 a), link(field2 b) the link is a; with no link row,
            // fullNewsLink stays null.
            for (int i = 0; i < news.content.Count; i++)
            {
                if (news.content[i].contentRow == "link")
                {
                    fullNewsLink = news.content[i].field2;
                    break;
                }
            }
        }
    }
    #endregion

    public static class ServerUtilities
    {
        /// <summary>
        /// Encodes the UTF-8 bytes of data, so abc gives YWJj; a non-ASCII character takes several
        /// bytes and so more output characters.
        /// </summary>
        public static string ConvertToBase64(string data)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(data));
        }
        /// <summary>
        /// Reverses ConvertToBase64. It throws FormatException on text that is not valid Base64 and
        /// ArgumentNullException on null, while bytes that are not valid UTF-8 decode to
        /// replacement characters instead of throwing.
        /// </summary>
        public static string GetDataFromBase64(string data)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(data);
            return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
        }
        /// <summary>
        /// A GUID's 16 bytes encode to 24 Base64 characters ending in ==. Removing +, / and =
        /// leaves 22 characters, or fewer when the bytes produced + or /, so the result is only
        /// letters and digits and at most 22 long.
        /// </summary>
        public static string GetShortRandomString()
        {
            string randomString = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            randomString = randomString.Replace("+", "");
            randomString = randomString.Replace("/", "");
            randomString = randomString.Replace(" ", "");
            randomString = randomString.Replace("=", "");
            return randomString.Trim();
        }
    }
}
