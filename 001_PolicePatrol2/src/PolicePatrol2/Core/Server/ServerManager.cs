/*
 * Wraps a REST game backend behind a persistent singleton MonoBehaviour: each Command method
 * builds a form or JSON body, hands it to RunNewRequest, and turns the reply into a ServerCallback
 * passed to the caller's callback. Queued requests run strictly one at a time, in the order they
 * were added, inside the RequestHandler coroutine. Before each request it obtains or renews a
 * bearer token through GetAccessToken, and it fails the whole queue if no token can be had. The
 * session id returned by registration or login is kept in lastSessionID, saved to PlayerPrefs and
 * restored in Start, and most calls send it, so session-bound calls need a prior login. Follow-up
 * requests queued from inside a callback, such as registration then login or cheat-code find then
 * update, join the same queue and run after the current one, while DownloadImage bypasses the
 * queue and the token.
 */
using Newtonsoft.Json;
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

#endregion Usings

namespace PolicePatrol2.Core.Server
{
    /// <summary>
    ///     This Script is full mapped to  Vasl Server Api
    /// </summary>
    public class ServerManager : MonoBehaviourSingltonPersistantFull<ServerManager>
    {
        #region Public Methods

        /// <summary>
        /// Outcome handed to CommandUseCheatCode's callback together with the response. ServerError
        /// covers transport failures, a failed updateOne and any found code that matches none of
        /// the usable, used-up or expired cases.
        /// </summary>
        public enum CheatCodeResult
        {
            Success,
            NotFound,
            CountEnd,
            DateTimeEnd,
            ServerError,
            NoNetwork,
        }

        #endregion Public Methods

        #region Private Fields

        /// <summary>
        /// Every queued endpoint and the token URL are built by appending a path to this base,
        /// which ends in a slash.
        /// </summary>
        private const string URL_BASE = "https://game-backend.example/";
        private const string OAUTH_TOKEN_URL = "/oauth/token";        
        /// <summary>
        /// These four OAuth values are read only by GetAccessToken: the client id and secret form
        /// the Basic header, and the username and password go in the password-grant form.
        /// </summary>
        private const string OAUTH_USERNAME = "OAUTH_USERNAME_PLACEHOLDER";
        private const string OAUTH_PASSWORD = "OAUTH_PASSWORD_PLACEHOLDER";
        private const string OAUTH_CLIENTID = "APP_ID_PLACEHOLDER";
        private const string OAUTH_SECRET = "OAUTH_SECRET_PLACEHOLDER";
        private const string SESSION_ID = "SESSION_ID_PLACEHOLDER";
        private const string SESSION_ID_PANEL = "123456";
        private const string APP_ID = "APP_ID_PLACEHOLDER";

        //Saving Access Token Here
        [SerializeField] private string accessToken;

        //The Session Id That Sent By Vasl For Next Requsts
        private string lastSessionID = "";

        /// <summary>
        /// PlayerPrefs key under which lastSessionID is stored by register and login and read back
        /// in Start.
        /// </summary>
        private const string Key_LastSessionId = "KEY_LASTSESSIONID";

        /// <summary>
        ///     We add All Required Request Here And Then Proccess One After One
        /// </summary>
        public List<RequestStruct> allRequests = new List<RequestStruct>();

        /// <summary>
        /// Guard that lets RunNewRequest start at most one RequestHandler coroutine. It is true
        /// while the loop is draining allRequests and is cleared when the queue empties or
        /// authentication fails.
        /// </summary>
        public bool isRequestsProccessing = false;

        /// <summary>
        /// Local time after which RequestHandler asks for a new token. GetAccessToken sets it to
        /// five seconds before the server-reported expiry.
        /// </summary>
        private DateTime tokenExpireDate;

        /// <summary>
        /// Restores the saved session id. Because Unity runs Start after Awake, any command issued
        /// before Start sends an empty sessionId.
        /// </summary>
        private void Start()
        {
            lastSessionID = PlayerPrefs.GetString(Key_LastSessionId, "");
        }

        /// <summary>
        /// Held in fields rather than captured, so if CommandGetAlphaData is called again before
        /// the first reply arrives, both replies are delivered to the most recent pair of
        /// callbacks.
        /// </summary>
        private UnityAction<bool> findAlpha;

        private UnityAction findAlphaError;

        /// <summary>
        /// Queries one fixed row of the alphadata dynamic table and reports whether that row's
        /// alphaEnded value converts to true. Transport or authentication failures call
        /// networkError instead of callback.
        /// </summary>
        public void CommandGetAlphaData(UnityAction<bool> callback, UnityAction networkError)
        {
            findAlpha = callback;
            findAlphaError = networkError;
            // The JSON is assembled by hand with the session id inserted as-is, then UTF-8 encoded
            // and sent with RequestType.RawBody, so RequestHandler posts it as application/json.
            string body = "{\"sessionId\":\"" + lastSessionID + "\",\"find\":{\"_id\":\"5b83d48421da8f0006f1ffbb\"}}";
            var ss = new UTF8Encoding();
            byte[] bodyRaw = ss.GetBytes(body);

            RunNewRequest(
                URL_BASE + "/api/v1/dynamictable/endpoints/alphadata/find", RequestType.RawBody, RequestMethod.Post,
                null, bodyRaw, vaslRespond =>
                {
                    // findData is null or empty when the row is missing. Both cases make the
                    // callback receive false, as does any row whose alphaEnded converts to false.
                    AlphaGameData[] found = JsonUtility.FromJson<FindCallback<AlphaGameData>>(vaslRespond).findData;
                    findAlpha.Invoke(
                        found != null && found.Length > 0 && Convert.ToBoolean(found[0].alphaEnded));
                }, (result, status) =>
                {
                    findAlphaError.Invoke();
                });
        }

        /// <summary>
        /// Records whether the latest RequestHandler pass ended up with a usable token: it is set
        /// true before each request is sent and false when authentication fails.
        /// </summary>
        private bool hasAccess = false;

        /// <summary>
        ///     Info Form Vasl
        ///     url : api/v1/subscriber/register
        ///     method : post
        ///     request Body :
        ///     * username : String #require
        /// 	* password : String #require
        /// 	* registrationType : NO_ACTIVATION_REQUIRED
        ///     On Success The User Is Logged In Too
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="callback"></param>
        public void CommandRegisterNewUser(
            string username,
            string password,
            UnityAction<ServerCallback> callback)
        {
            // Register and login use RequestType.Normal, so these dictionary entries are
            // form-encoded by UnityWebRequest.Post. Neither call sends a sessionId.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback respond = new ServerCallback();

            body.Add("username", username);
            body.Add("password", password);
            body.Add("registrationType", "NO_ACTIVATION_REQUIRED");

            RunNewRequest(
                URL_BASE + "api/v1/subscriber/register", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    VaslRegisterRespond resp =
                        JsonUtility.FromJson<VaslRegisterRespond>(vaslRespond);
                    // Status 1 is the backend's success marker. The integer code is cast straight
                    // into RequestResult, so its numbering must match the server's codes.
                    respond.success = resp.status == 1;
                    respond.msg = resp.msg;
                    respond.code = (RequestResult) resp.code;
                    // Registration also logs the player in on the server side. Any non-empty
                    // session id in the reply replaces the stored one, even when status is not 1.
                    if (!string.IsNullOrEmpty(resp.registerInfo.sessionId))
                    {
                        lastSessionID = resp.registerInfo.sessionId;
                        PlayerPrefs.SetString(Key_LastSessionId, lastSessionID);
                    }

                    if (respond.success)
                    {
                        // This login is only queued here, so callback below runs before the login
                        // reply arrives. The login's own result is discarded by the empty lambda,
                        // but it still refreshes lastSessionID if the server returns a session.
                        CommandLoginUser(username, password, (response) =>
                        {

                        });
                    }
                    // Reached on every parsed reply, successful or not. The caller receives the
                    // register outcome, not the outcome of the chained login.
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    // The failure path covers network errors, HTTP errors and the case where
                    // RequestHandler could not obtain a token. In each case the message carries
                    // the handler's error text.
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        ///     Info Form Vasl:
        ///     url : api/v1/subscriber/loginbyusername
        ///     request method : POST
        ///     Send-Request BODY:
        ///     username : Required
        ///     password : Required
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="callback"></param>
        public void CommandLoginUser(string username, string password, UnityAction<ServerCallback> callback)
        {
            // Login sends only username and password as form fields. A successful reply's session
            // id is persisted so later commands and later app launches reuse it.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback respond = new ServerCallback();

            body.Add("username", username);
            body.Add("password", password);
            RunNewRequest(
                URL_BASE + "api/v1/subscriber/loginbyusername", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    VaslLoginRespond resp =
                        JsonUtility.FromJson<VaslLoginRespond>(vaslRespond);
                    respond.success = resp.status == 1;
                    respond.msg = resp.msg;
                    respond.code = (RequestResult) resp.code;

                    // The stored session is replaced only when the reply carries a non-empty
                    // session id, so a failed login with no session leaves the previous session in
                    // place.
                    if (!string.IsNullOrEmpty(resp.loginInfo.sessionId))
                    {
                        lastSessionID = resp.loginInfo.sessionId;
                        PlayerPrefs.SetString(Key_LastSessionId, lastSessionID);
                    }

                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        ///     Info Form Vasl
        ///     url : /api/v1/subscriber/getprofileinfo
        ///     request method: POST
        ///     Request Body:
        ///     sessionId: Required
        /// </summary>
        /// <param name="callback"></param>
        public void CommandGetProfile(UnityAction<ServerCallback<ProfileDataClass>> callback)
        {
            // Fetches the profile of the logged-in player identified by lastSessionID. The reply's
            // profileInfo becomes respond.data, and the status, message and code are copied
            // alongside.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<ProfileDataClass> respond = new ServerCallback<ProfileDataClass>();

            if (string.IsNullOrEmpty(lastSessionID))
            {
                respond.success = false;
                respond.data = null;
                respond.code = RequestResult.Unauthorized;
                respond.msg = "User Not Logged In";
            }

            body.Add("sessionId", lastSessionID);
            RunNewRequest(
                URL_BASE + "/api/v1/subscriber/getprofileinfo", RequestType.Normal, RequestMethod.Post, body, null,
                result =>
                {
                    // JsonUtility is used here, so only fields that VaslProfileRespond declares in
                    // a form JsonUtility can fill are read from the reply.
                    VaslProfileRespond resp = JsonUtility.FromJson<VaslProfileRespond>(result);
                    respond.success = resp.status == 1;
                    respond.msg = resp.msg;
                    respond.code = (RequestResult) resp.code;
                    respond.data = resp.profileInfo;
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        ///     Info Form Vasl:
        ///     url : /api/v1/subscriber/saveprofileinfo
        ///     Respond Method: POST
        ///     Request Body:
        ///     sessionId : Required
        ///     nickName : Optional ( If You Want To Change NickName Send This Parameter With New NickName)
        ///     firstName : Optional ( If You Want To Change Firstname Send This Parameter With New the Firstname)
        ///     data[i].key : Optional
        ///     data[i].value : Optional
        /// </summary>
        /// <param name="newProfile"></param>
        /// <param name="callback"></param>
        public void CommandUpdateProfile(ProfileDataClass newProfile, UnityAction<ServerCallback> callback)
        {
            // Sends only the profile values that are set: nickName and firstName are added when
            // non-empty, and every data entry is always added.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback respond = new ServerCallback();


            body.Add("sessionId", lastSessionID);

            if (!string.IsNullOrEmpty(newProfile.nickName))
                body.Add("nickName", newProfile.nickName);
            if (!string.IsNullOrEmpty(newProfile.firstName))
                body.Add("firstName", newProfile.firstName);
            // newProfile.data is read unconditionally, so it must be non-null. An empty array
            // sends no data keys. Entries are flattened into indexed form keys; for example, two
            // entries produce data[0].key, data[0].value, data[1].key and data[1].value.
            for (int i = 0; i < newProfile.data.Length; i++)
            {
                body.Add("data[" + i + "].key", newProfile.data[i].key);
                body.Add("data[" + i + "].value", newProfile.data[i].value);
            }

            if (body.Keys.Count == 0)
                return;

            RunNewRequest(
                URL_BASE + "/api/v1/subscriber/saveprofileinfo", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    VaslNormalRespond resp =
                        JsonUtility.FromJson<VaslNormalRespond>(vaslRespond);
                    respond.success = resp.status == 1;
                    respond.msg = resp.msg;
                    respond.code = (RequestResult) resp.code;
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        ///     Info Form Vasl
        ///     url : /api/v1/subscriber/changeusername
        ///     request method : POST
        ///     Request :
        ///     inputParaMap {
        /// 	"username" : "newname",
        /// 	"sessionId" : "XXXXXXXXXXXXXXXXXX"
        /// }
        /// </summary>
        /// <param name="newUsername"></param>
        /// <param name="callback"></param>
        public void CommandUpdateUsername(string newUsername, UnityAction<ServerCallback> callback)
        {
            // Renames the account of the current session. The reply is read only for status,
            // message and code.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback respond = new ServerCallback();

            body.Add("username", newUsername);
            body.Add("sessionId", lastSessionID);

            RunNewRequest(
                URL_BASE + "/api/v1/subscriber/changeusername", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    VaslNormalRespond resp =
                        JsonUtility.FromJson<VaslNormalRespond>(vaslRespond);
                    respond.success = resp.status == 1;
                    respond.msg = resp.msg;
                    respond.code = (RequestResult) resp.code;
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }


        /// <summary>
        /// Info Form Vasl
        /// url : api/v1/game/users/status
        /// request method : POST
        /// Request :
        /// inputParaMap {
        ///     "sessionId" : "XXXXXXXXXXXXXXXXXX"
        /// }
        /// </summary>
        /// <param name="callback"></param>
        public void CommandGetUsersPoints( UnityAction<ServerCallback<PointSystemStruct[]>> callback)
        {
            // Asks for the current player's point values. The whole reply is deserialized with
            // Newtonsoft straight into the ServerCallback type handed to the caller.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<PointSystemStruct[]> respond = new ServerCallback<PointSystemStruct[]>();
            body.Add("sessionId", lastSessionID);

            RunNewRequest(
                URL_BASE + "api/v1/game/users/status", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    // The deserialized object replaces respond, so the success, code and message
                    // fields come entirely from the server's JSON field names.
                    respond = JsonConvert.DeserializeObject<ServerCallback<PointSystemStruct[]>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        /// Raises the SetScore game action with coin, gem and playerXp values. The server replies
        /// with the resulting point array in the same shape as CommandGetUsersPoints.
        /// </summary>
        public void CommandSetCurrency(int coin,int gem,int xp, UnityAction<ServerCallback<PointSystemStruct[]>> callback)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            Dictionary<string, int> actionData = new Dictionary<string, int>();
            ServerCallback<PointSystemStruct[]> respond = new ServerCallback<PointSystemStruct[]>();
            actionData.Add("coin", coin);
            actionData.Add("gem", gem);
            actionData.Add("playerXp", xp);
            body.Add("sessionId", lastSessionID);
            body.Add("actionKey", "SetScore");

            // actionData is a JSON string inside a form field. For example, coin 10, gem 2 and xp
            // 50 serialize to {"coin":10,"gem":2,"playerXp":50}.
            body.Add("actionData", JsonConvert.SerializeObject(actionData));
            RunNewRequest(
                URL_BASE + "api/v2/game/actions/raise", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback<PointSystemStruct[]>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        /// Tags the player with a city. The same cityIndex.ToString() value is what the
        /// tag-filtered leaderboard overloads send, so both sides must use the same index
        /// numbering.
        /// </summary>
        public void CommandSetPlayerLivingCity(int cityIndex, UnityAction<ServerCallback> callback)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback respond = new ServerCallback();
            body.Add("sessionId", lastSessionID);
            // The tag is sent as the first element of a form-encoded tags array; for example, city
            // 3 becomes tags[0]=3.
            body.Add("tags[0]", cityIndex.ToString());
            RunNewRequest(
                URL_BASE + "api/v2/game/users/tags", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }



        /// <summary>
        /// Inserts a row into the bannedusers dynamic table. The request is queued, but both of its
        /// callbacks are empty, so neither success nor failure reaches the caller.
        /// </summary>
        public void CommandSendBannedUser(string username,string reason)
        {
            ServerCallback respond = new ServerCallback();
            // NullValueHandling.Ignore leaves out every null member, so the JSON carries only the
            // fields actually assigned here.
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            InsertDynamicData<BannedUserInsertClass> body = new InsertDynamicData<BannedUserInsertClass>();
            body.sessionId = lastSessionID;
            body.data = new BannedUserInsertClass();
            body.data.username = username;
            body.data.reason = reason;
            var encoding = new UTF8Encoding();
            byte[] bodyRaw = encoding.GetBytes(JsonConvert.SerializeObject(body, setting));
            // ForceRawBody is handled like RawBody by RequestHandler: any type other than Normal
            // is posted as raw bytes with an application/json content type.
            RunNewRequest(URL_BASE + "/api/v1/dynamictable/endpoints/bannedusers/insert", RequestType.ForceRawBody, RequestMethod.Post, null, bodyRaw,
                vaslRespond =>
                {
                },
                (result, error) =>
                {
 
                }
            );
        }

        /// <summary>
        /// Looks up a username in the bannedusers table and reports whether its first matching row
        /// is marked unbanned.
        /// </summary>
        public void CommandCheckUnbanned(string username,UnityAction<bool> callback)
        {
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            FindDynamicData<BannedUserQueryClass> body = new FindDynamicData<BannedUserQueryClass>();
            body.sessionId = lastSessionID;
            body.find = new BannedUserQueryClass();
            body.find.username = username;
            var encoding = new UTF8Encoding();
            byte[] bodyRaw = encoding.GetBytes(JsonConvert.SerializeObject(body, setting));

            RunNewRequest(URL_BASE + "/api/v1/dynamictable/endpoints/bannedusers/find", RequestType.ForceRawBody, RequestMethod.Post, null, bodyRaw,
                vaslRespond =>
                {
                    FindCallback<BannedUserInsertClass> respond = JsonUtility.FromJson<FindCallback<BannedUserInsertClass>>( vaslRespond);
                    // The callback gets false when there is no match or when the first match is
                    // not marked unbanned. Only findData[0] is checked, even if several rows
                    // match.
                    callback.Invoke(respond.findData != null && respond.findData.Length > 0 && respond.findData[0].unbanned);
                },
                (result, error) =>
                {
                    // Transport and authentication failures also report false, which callers
                    // cannot tell apart from a still-banned user.
                    callback.Invoke(false);
                }
            );
        }

        /// <summary>
        /// Info Form Vasl
        /// url : /api/v1/dynamictable/endpoints/cheatcodes/find
        /// request method : POST
        /// Request :
        /// inputParaMap {
        ///		"find" : {
        ///		    "cheatCode" : "somecode"
        /// 	},
        /// 	"sessionId" : "XXXXXXXXXXXXXXXXXX"
        /// }
        /// A Found Code Is Counted Down With cheatcodes/updateOne
        /// </summary>
        /// <param name="username"></param>
        /// <param name="cheatCode"></param>
        /// <param name="callback"></param>
        public void CommandUseCheatCode(string username, string cheatCode,
            UnityAction<ServerCallback<CheatCodeClass>, CheatCodeResult> callback)
        {
            // Validates and consumes a redeemable code in two queued steps: a find on the
            // cheatcodes table, then, for counted codes, an updateOne that writes back the
            // decremented count. The callback always receives the CheatCodeResult alongside the
            // response.
            ServerCallback<CheatCodeClass> respond = new ServerCallback<CheatCodeClass>();
            // Only cheatCode and sessionId are set on the query, and nulls are dropped, so the
            // find filters on the code text alone; ownership and limits are checked locally
            // afterwards.
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            FindDynamicData<CheatCodeQueryClass> body = new FindDynamicData<CheatCodeQueryClass>();
            body.sessionId = lastSessionID;
            body.find = new CheatCodeQueryClass();
            body.find.cheatCode = cheatCode;
            var ss = new UTF8Encoding();
            byte[] bodyRaw = ss.GetBytes(JsonConvert.SerializeObject(body, setting));

            RunNewRequest(
                URL_BASE + "/api/v1/dynamictable/endpoints/cheatcodes/find", RequestType.ForceRawBody, RequestMethod.Post,
                null, bodyRaw, vaslRespond =>
                {
                    FindCallback<CheatCodeClass> resp =
                        JsonUtility.FromJson<FindCallback<CheatCodeClass>>(vaslRespond);
                    // A status other than 1 on the find reply is reported the same way as a
                    // transport failure: ServerError with "Server Not Responding".
                    if (resp.status == 1)
                    {
                        if (resp.findData != null && resp.findData.Length > 0)
                        {
                            // Only the first matching row is evaluated. The checks below run in
                            // order and the first one that applies returns.
                            CheatCodeClass cjj = resp.findData[0];
                            respond.data = cjj;
                            // Case one is a code reserved for this username with uses left and an
                            // endDate still ahead of local DateTime.Now, which is compared against
                            // the endDate parsed by Convert.ToDateTime.
                            if (cjj.uniqueUsername == username && cjj.count > 0 &&
                                DateTime.Now < Convert.ToDateTime(cjj.endDate))
                            {
                                
                                // Worked case: a code with count 3 is decremented to 2 here, and
                                // the updateOne below writes count 2 back. The next successful use
                                // would write 1, and after that the count-0 check reports
                                // CountEnd.
                                cjj.count--;
                                UpdateDynamicDataById<CheatCodeUpdateClass> ll =
                                    new UpdateDynamicDataById<CheatCodeUpdateClass>();
                                ll.data = new CheatCodeUpdateClass();
                                ll.sessionId = lastSessionID;
                                // The update locates the row by its id and rewrites all of its
                                // listed fields, so fields not copied into CheatCodeUpdateClass
                                // are not sent in the update.
                                ll.find = new MongoId();
                                ll.find._id = cjj._id;
                                cjj._id = null;
                                ll.data.count = cjj.count;
                                ll.data.reward = cjj.reward;
                                ll.data.rewardType = cjj.rewardType;
                                ll.data.uniqueUsername = cjj.uniqueUsername;
                                ll.data.cheatCode = cjj.cheatCode;
                                ll.data.message = cjj.message;
                                bodyRaw = ss.GetBytes(JsonConvert.SerializeObject(ll, setting));
                                // This request is queued from inside the find callback while
                                // RequestHandler is still running, so it is appended and sent
                                // after the find finishes, within the same loop.
                                RunNewRequest(
                                    URL_BASE + "/api/v1/dynamictable/endpoints/cheatcodes/updateOne", RequestType.RawBody,
                                    RequestMethod.Post, null, bodyRaw, updateResp =>
                                    {
                                        // Success is reported as soon as the update request
                                        // completes without a transport error. The reply's code
                                        // and status are copied through, but its content does not
                                        // change the Success result.
                                        ServerCallback res = JsonConvert.DeserializeObject<ServerCallback>(updateResp);
                                        respond.msg = "Success Used CheatCode";
                                        respond.code = res.code;
                                        respond.status = res.status;
                                        callback.Invoke(respond, CheatCodeResult.Success);
                                    }, (result, status) =>
                                    {
                                        respond.success = false;
                                        respond.msg = "Failed To Use Code";
                                        respond.code = RequestResult.ServerError;
                                        callback.Invoke(respond, CheatCodeResult.ServerError);
                                    });
                                return;
                            }

                            // Case two is an unowned code, with an empty uniqueUsername, that has
                            // uses left and has not expired. It is consumed exactly like case one;
                            // only the success message differs.
                            if (string.IsNullOrEmpty(cjj.uniqueUsername) && cjj.count > 0 &&
                                DateTime.Now < Convert.ToDateTime(cjj.endDate))
                            {

                                cjj.count--;
                                UpdateDynamicDataById<CheatCodeUpdateClass> ll =
                                    new UpdateDynamicDataById<CheatCodeUpdateClass>();
                                ll.data = new CheatCodeUpdateClass();
                                ll.sessionId = lastSessionID;
                                ll.find = new MongoId();
                                ll.find._id = cjj._id;
                                cjj._id = null;
                                ll.data.count = cjj.count;
                                ll.data.reward = cjj.reward;
                                ll.data.rewardType = cjj.rewardType;
                                ll.data.uniqueUsername = cjj.uniqueUsername;
                                ll.data.cheatCode = cjj.cheatCode;
                                ll.data.message = cjj.message;
                                bodyRaw = ss.GetBytes(JsonConvert.SerializeObject(ll, setting));
                                RunNewRequest(
                                    URL_BASE + "/api/v1/dynamictable/endpoints/cheatcodes/updateOne", RequestType.RawBody,
                                    RequestMethod.Post, null, bodyRaw, updateResp =>
                                    {
                                        ServerCallback res = JsonConvert.DeserializeObject<ServerCallback>(updateResp);
                                        respond.code = res.code;
                                        respond.status = res.status;
                                        respond.msg = "Success (Free To Use)";
                                        callback.Invoke(respond, CheatCodeResult.Success);
                                    }, (result, status) =>
                                    {
                                        respond.success = false;
                                        respond.msg = "Failed To Use Code";
                                        respond.code = RequestResult.ServerError;
                                        callback.Invoke(respond, CheatCodeResult.ServerError);
                                    });
                                return;
                            }

                            // Case three is an unowned code whose count is -1, meaning it is never
                            // counted down. It succeeds without any update request, as long as
                            // endDate has not passed.
                            if (string.IsNullOrEmpty(cjj.uniqueUsername)&& cjj.count==-1 &&
                                DateTime.Now < Convert.ToDateTime(cjj.endDate))
                            {
                                respond.success = true;
                                respond.msg = "Success (Free To Use)";
                                respond.code = RequestResult.Seccess;
                                callback.Invoke(respond, CheatCodeResult.Success);
                                return;
                            }

                            // A count of exactly 0 is reported as used up before the date is
                            // checked, so a code that is both used up and expired yields CountEnd.
                            if (cjj.count == 0)
                            {
                                respond.success = false;
                                respond.msg = "Invalid Cheat Code";
                                respond.code = RequestResult.BadRequest;
                                callback.Invoke(respond, CheatCodeResult.CountEnd);
                                return;
                            }

                            // Reached only when the count is neither 0 nor usable, for example a
                            // positive count whose endDate has already passed.
                            if (DateTime.Now > Convert.ToDateTime(cjj.endDate))
                            {
                                respond.success = false;
                                respond.msg = "Invalid Cheat Code";
                                respond.code = RequestResult.BadRequest;
                                callback.Invoke(respond, CheatCodeResult.DateTimeEnd);
                                return;
                            }

                            // The remaining case is a row that is unexpired with uses left but
                            // reserved for a different username, as well as any other combination
                            // the checks above do not match.
                            respond.success = false;
                            respond.msg = "Unknown Error";
                            respond.code = RequestResult.ServerError;
                            callback.Invoke(respond, CheatCodeResult.ServerError);
                            return;
                        }

                        // status was 1 but no row matched the code text.
                        respond.success = false;
                        respond.msg = "Invalid Cheat Code";
                        respond.code = RequestResult.BadRequest;
                        callback.Invoke(respond, CheatCodeResult.NotFound);
                        return;
                    }

                    respond.success = false;
                    respond.msg = "Server Not Responding";
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond, CheatCodeResult.ServerError);
                },
                (result, status) =>
                {
                    respond.success = false;
                    respond.msg = "Server Not Responding";
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond, CheatCodeResult.ServerError);
                });
        }

        /// <summary>
        /// Inserts a cheatcodes row holding only the code text, with nulls omitted. The reply is
        /// deserialized directly into the ServerCallback passed to the caller.
        /// </summary>
        public void CommandSendCheatCode(string username, string cheatCode, UnityAction<ServerCallback> callback)
        {
           
            ServerCallback respond = new ServerCallback();
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            InsertDynamicData<CheatCodeQueryClass> body = new InsertDynamicData<CheatCodeQueryClass>();
            body.sessionId = lastSessionID;
            body.data = new CheatCodeQueryClass();
            body.data.cheatCode = cheatCode;

            var ss = new UTF8Encoding();
            byte[] bodyRaw = ss.GetBytes(JsonConvert.SerializeObject(body, setting));
            // Uses RequestType.RawBody, so it goes through the same queue and bearer token as
            // every other command.
            RunNewRequest(
                URL_BASE + "/api/v1/dynamictable/endpoints/cheatcodes/insert", RequestType.RawBody, RequestMethod.Post,
                null, bodyRaw, vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, status) =>
                {
                    respond.success = false;
                      respond.msg = "Server Error: " + status;
                    respond.code = RequestResult.ServerError;
                      callback.Invoke(respond);
                });
        }

        /// <summary>
        /// Starts a standalone coroutine rather than queuing. Image downloads therefore run in
        /// parallel with the request queue and carry no Authorization or appid headers.
        /// </summary>
        public void DownloadImage(string imgUrl, UnityAction<ServerCallback<Texture2D>> callback)
        {
            StartCoroutine(DownloaderImage(imgUrl, callback));
        }

        private IEnumerator DownloaderImage(string imgUrl, UnityAction<ServerCallback<Texture2D>> callback)
        {
            UnityWebRequest imgDownload = UnityWebRequestTexture.GetTexture(imgUrl);
            yield return imgDownload.SendWebRequest();
            ServerCallback<Texture2D> respond = new ServerCallback<Texture2D>();
            // Either a network failure or an HTTP error status counts as a failure; status 0 with
            // the error text is reported, and data is left unset.
            if ((imgDownload.isNetworkError || imgDownload.isHttpError))
            {
                respond.success = false;
                respond.status = 0;
                respond.msg = imgDownload.error;
            }
            else
            {
                // On success the texture decoded by the texture download handler is returned with
                // status 1 and success true.
                respond.data = ((DownloadHandlerTexture) imgDownload.downloadHandler).texture;
                respond.success = true;
                respond.status = 1;
            }

            callback.Invoke(respond);
        }

        /// <summary>
        /// Shared helper for dynamic-table reads: it posts a caller-built JSON string to the named
        /// table's find endpoint and returns the parsed FindCallback. Its callers copy msg, status,
        /// code and findData into their own response types.
        /// </summary>
        private void DyanamicTableFindRequest<T>(string tableName, string bodyJson, UnityAction<FindCallback<T>> callback)
        {
            FindCallback<T> respond = new FindCallback<T>();
            var encoding = new UTF8Encoding();
            byte[] bodyRaw = encoding.GetBytes(bodyJson);
            // The endpoint is formed from the table name; for example, "messagebox" becomes the
            // messagebox/find endpoint under URL_BASE.
            RunNewRequest(URL_BASE + "/api/v1/dynamictable/endpoints/"+ tableName+ "/find", RequestType.RawBody, RequestMethod.Post, null, bodyRaw,
                vaslRespond =>
                {
                    // The parsed object replaces respond, so the callback receives exactly what
                    // JsonUtility could read from the reply.
                    respond = JsonUtility.FromJson<FindCallback<T>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, status) =>
                {
                    // On transport or authentication failure the callback still fires, with status
                    // set to 0.
                    respond.status = 0;
                    respond.msg = "Success (Free To Use)";
                    respond.code = (int)RequestResult.Seccess;
                    callback.Invoke(respond);
                });
        }


        /// <summary>
        /// Getting Vasl Access Token To Use In Vasl Api Requests
        /// </summary>
        private IEnumerator GetAccessToken()
        {
            // The token is cleared first, so any failure path below leaves it empty and
            // RequestHandler treats authentication as failed.
            accessToken = "";
            // The Basic credential is the Base64 form of the client id and secret joined by a
            // colon, following the usual OAuth client-authentication scheme.
            byte[] utfByte = Encoding.UTF8.GetBytes(OAUTH_CLIENTID + ":" + OAUTH_SECRET);
            string authorization = "Basic " + Convert.ToBase64String(utfByte);
            var form = new Dictionary<string, string>()
            {
                {"grant_type", "password"}, {"username", OAUTH_USERNAME},
                {"password", OAUTH_PASSWORD}
            };
            // UnityWebRequest.Post form-encodes the dictionary, which matches the
            // x-www-form-urlencoded content type set on the next lines.
            var req = UnityWebRequest.Post(URL_BASE + OAUTH_TOKEN_URL, form);
            req.SetRequestHeader("accept", "application/json");
            req.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            req.SetRequestHeader("appid", APP_ID);
            req.SetRequestHeader("Authorization", authorization);
            // The token call gets 20 seconds, shorter than the 30 seconds that RequestHandler
            // allows ordinary requests.
            req.timeout = 20;
            yield return req.SendWebRequest();
            // Only network errors skip parsing. An HTTP error body is still parsed, and a parse
            // exception clears the token.
            if (!req.isNetworkError)
            {
                try
                {
                    TokenClass tok = JsonUtility.FromJson<TokenClass>(req.downloadHandler.text);
                    accessToken = tok.access_token;
                    tokenExpireDate = DateTime.Now;
                    // The expiry is pulled five seconds early so a request is not sent with a
                    // token that lapses in flight; for example, expires_in 3600 gives an expiry
                    // 3595 seconds from now.
                    tokenExpireDate = tokenExpireDate.AddSeconds(tok.expires_in - 5);
                }
                catch (Exception)
                {
                    accessToken = "";
                }
            }
            else
            {
                accessToken = "";
            }
            req.Dispose();
        }

        /// <summary>
        /// Single entry point for queued calls. Normal requests carry reqBody as form fields, and
        /// every other RequestType carries rawBody as JSON; the unused one is passed as null.
        /// Exactly one of the two callbacks is later invoked, by RequestHandler.
        /// </summary>
        public void RunNewRequest(string url, RequestType requestType, RequestMethod requestMethod,
            Dictionary<string, string> reqBody, byte[] rawBody, UnityAction<string> success,
            UnityAction<RequestResult, string> failed)
        {
            RequestStruct request = new RequestStruct();
            request.url = url;
            request.reqBody = reqBody;
            request.rawBody = rawBody;
            request.requestMethod = requestMethod;
            request.requestType = requestType;
            request.successRespond = success;
            request.failedRespond = failed;
            // Requests are appended, so they are sent in the order the commands were called.
            allRequests.Add(request);

            // If the handler is already draining the queue, including when this call comes from
            // inside one of its callbacks, the new request is simply picked up by the running
            // loop.
            if (!isRequestsProccessing)
            {
                StartCoroutine(RequestHandler());
            }
        }

        /// <summary>
        /// Drains allRequests front to back, one request in flight at a time. Each pass checks the
        /// token, builds the request, sends it, invokes exactly one callback and then removes the
        /// entry.
        /// </summary>
        private IEnumerator RequestHandler()
        {
            isRequestsProccessing = true;
            while (allRequests.Count > 0)
            {
                // The token is checked before every request, not only once, so a long queue renews
                // its token as soon as tokenExpireDate passes.
                if (string.IsNullOrEmpty(accessToken) || DateTime.Now >= tokenExpireDate)
                {
                    yield return GetAccessToken();
                }

                // Without a token, nothing in the queue can be sent: every pending request,
                // including the current one, gets a ServerError failure, and the loop exits with
                // the guard cleared.
                if (string.IsNullOrEmpty(accessToken))
                {
                    // Iterating over a copy keeps the foreach valid if a failure callback adds to
                    // allRequests.
                    foreach (RequestStruct failedRequest in allRequests.ToArray())
                        failedRequest.failedRespond(RequestResult.ServerError, "ServerError: Can't Authenticate");
                    allRequests.Clear();
                    isRequestsProccessing = false;
                    hasAccess = false;
                    yield break;
                }

                hasAccess = true;
                UnityWebRequest req = new UnityWebRequest();
                // The request is built from allRequests[0] for the HTTP method. For POST,
                // RequestType.Normal sends form fields and any other type sends rawBody through an
                // upload handler.
                switch (allRequests[0].requestMethod)
                {
                    case RequestMethod.Get:
                        req = UnityWebRequest.Get(allRequests[0].url);
                        break;

                    case RequestMethod.Post:
                        if (allRequests[0].requestType == RequestType.Normal)
                        {
                            req = UnityWebRequest.Post(allRequests[0].url, allRequests[0].reqBody);
                        }
                        else
                        {
                            // Raw POSTs need an explicit upload handler for the body and a
                            // DownloadHandlerBuffer so that downloadHandler.text can be read after
                            // the send.
                            req = new UnityWebRequest(allRequests[0].url, "POST");
                            req.uploadHandler = new UploadHandlerRaw(allRequests[0].rawBody);
                            req.downloadHandler = new DownloadHandlerBuffer();
                        }

                        break;

                    case RequestMethod.Delete:
                        req = UnityWebRequest.Delete(allRequests[0].url);
                        break;
                }

                // These headers go on every queued request: the bearer token, the appid, a fixed
                // accept-language and no-cache.
                req.SetRequestHeader("Authorization", "Bearer " + accessToken);
                req.SetRequestHeader("accept-language", "fa");
                req.SetRequestHeader("appid", APP_ID);
                req.SetRequestHeader("accept", "application/json");
                req.SetRequestHeader("cache-control", "no-cache");
                // The content type must match the body form, so it follows the same Normal/raw
                // split as the body construction above.
                if (allRequests[0].requestType == RequestType.Normal)
                {
                    req.SetRequestHeader("content-type", "application/x-www-form-urlencoded");
                }
                else
                {
                    req.SetRequestHeader("content-type", "application/json");
                }

                req.timeout = 30;


                // The coroutine pauses here until the response arrives or the 30-second timeout
                // hits. Meanwhile new requests can still be appended to the queue.
                yield return req.SendWebRequest();
                // A non-empty error string, from a network failure or an HTTP error status, sends
                // the request to its failure callback. Otherwise the raw response text goes to the
                // success callback.
                if (!string.IsNullOrEmpty(req.error))
                {
                    allRequests[0].failedRespond(RequestResult.ServerError, "Error: " + req.error);
                }
                else
                {
                    allRequests[0].successRespond(req.downloadHandler.text);
                }

                req.Dispose();
                // Removal happens after the callback, and callbacks only append, so index 0 is
                // still this request; removing it earlier would make a chained request's callback
                // see a shifted queue.
                allRequests.RemoveAt(0);
            }

            // Reached only when the queue is empty, so the next RunNewRequest starts a new
            // handler.
            isRequestsProccessing = false;
        }

        /// <summary>
        /// Info Form Vasl
        /// url : /api/v1/content/list
        /// request method : POST
        /// Request :
        /// inputParaMap {
        /// 	"sessionId": "XXXXXXXXXXXXXXXXXX"
        /// }
        /// Each Returned Item Is Turned Into A NewsContentClass
        /// </summary>
        /// <param name="page"></param>
        /// <param name="callback"></param>
        public void CommandGetNews(int page, UnityAction<ServerCallback<NewsContentClass[]>> callback)
        {
            // Requests the content list for the current session and converts each returned item
            // into a NewsContentClass before handing the array to the caller.
            Dictionary<string, string> body = new Dictionary<string, string>();
            List<NewsContentClass> news = new List<NewsContentClass>();
            ServerCallback<NewsContentClass[]> respond = new ServerCallback<NewsContentClass[]>();
            
            body.Add("sessionId", lastSessionID);
            RunNewRequest(
                URL_BASE + "/api/v1/content/list", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    ServerCallback<ServerNewsRespondeClass[]> respo =
                        JsonConvert.DeserializeObject<ServerCallback<ServerNewsRespondeClass[]>>(vaslRespond);
                    // A reply with null data yields an empty array rather than null, because news
                    // starts empty and is always converted.
                    for (int i = 0; respo.data != null && i < respo.data.Length; i++)
                    {
                        news.Add(new NewsContentClass(respo.data[i]));
                    }

                    respond.code = respo.code;
                    respond.msg = respo.msg;
                    respond.status = respo.status;
                    respond.success = respo.success;
                    respond.data = news.ToArray();
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        /// Raises the same SetScore action as CommandSendLeaderboardScore, with the given value
        /// under the score key; for example, 4 is sent as actionData {"score":4}.
        /// </summary>
        public void CommandSendAddInviteFriendCount(int score, UnityAction<ServerCallback> callback)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            Dictionary<string, int> actionData = new Dictionary<string, int>();
            ServerCallback respond = new ServerCallback();
            actionData.Add("score", score);
            body.Add("sessionId", lastSessionID);
            body.Add("actionKey", "SetScore");

            body.Add("actionData", JsonConvert.SerializeObject(actionData));
            RunNewRequest(
                URL_BASE + "api/v2/game/actions/raise", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        /// Reads rows of the messagebox dynamic table through DyanamicTableFindRequest and passes
        /// findData through as the message array.
        /// </summary>
        public void CommandGetAllMessages(
            UnityAction<ServerCallback<MessageBoxDataClass[]>> callback)
        {
            ServerCallback<MessageBoxDataClass[]> respond = new ServerCallback<MessageBoxDataClass[]>();
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            // Only sessionId is set, and null members are omitted on serialization, so the query
            // adds no field filter of its own.
            FindDynamicData body = new FindDynamicData() ;
            body.sessionId = lastSessionID;
            DyanamicTableFindRequest<MessageBoxDataClass>("messagebox", JsonConvert.SerializeObject(body, setting), (found) =>
            {
                respond.msg = found.msg;
                respond.status = found.status;
                respond.code = (RequestResult)found.code;
                respond.data = found.findData;
                callback.Invoke(respond);
            });
        }
        /// <summary>
        /// Same pattern as CommandGetAllMessages, applied to the staticmessage table.
        /// </summary>
        public void CommandGetAllStaticMessages(
            UnityAction<ServerCallback<StaticMesssageDataClass[]>> callback)
        {
            ServerCallback<StaticMesssageDataClass[]> respond = new ServerCallback<StaticMesssageDataClass[]>();
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            FindDynamicData body = new FindDynamicData();
            body.sessionId = lastSessionID;
            DyanamicTableFindRequest<StaticMesssageDataClass>("staticmessage", JsonConvert.SerializeObject(body, setting), (found) =>
            {
                respond.msg = found.msg;
                respond.status = found.status;
                respond.code = (RequestResult)found.code;
                respond.data = found.findData;
                callback.Invoke(respond);
            });
        }

        /// <summary>
        /// Reads the releasedata table and returns only its first row. With no rows, data is left
        /// unset while status, message and code are still passed on.
        /// </summary>
        public void CommandGetGameVersion(
           UnityAction<ServerCallback<GameVersionDataClass>> callback)
        {
            ServerCallback<GameVersionDataClass> respond = new ServerCallback<GameVersionDataClass>();
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            FindDynamicData body = new FindDynamicData();
            body.sessionId = lastSessionID;
            DyanamicTableFindRequest<GameVersionDataClass>("releasedata", JsonConvert.SerializeObject(body, setting), (found) =>
            {
                respond.msg = found.msg;
                respond.status = found.status;
                respond.code = (RequestResult)found.code;
                if (found.findData != null && found.findData.Length > 0)
                {
                    respond.data = found.findData[0];
                }

                callback.Invoke(respond);
            });
        }

        /// <summary>
        /// Same pattern as CommandGetAllMessages, applied to the eventcalendar table.
        /// </summary>
        public void CommandGetAllCalendarEvents(
          UnityAction<ServerCallback<CalendarEventDataClass[]>> callback)
        {
            ServerCallback<CalendarEventDataClass[]> respond = new ServerCallback<CalendarEventDataClass[]>();
            JsonSerializerSettings setting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            FindDynamicData body = new FindDynamicData();
            body.sessionId = lastSessionID;
            DyanamicTableFindRequest<CalendarEventDataClass>("eventcalendar", JsonConvert.SerializeObject(body, setting), (found) =>
            {
                respond.msg = found.msg;
                respond.status = found.status;
                respond.code = (RequestResult)found.code;
                respond.data = found.findData;
                callback.Invoke(respond);
            });
        }


        /// <summary>
        ///     Info Form Vasl
        ///     url : api/v2/game/actions/raise
        ///     request method : POST
        ///     Request :
        ///     inputParaMap {
        /// 	"sessionId" : "XXXXXXXXXXXXXXXXXX",
        /// 	"actionKey" : "SetScore",
        /// 	"actionData" : {
        /// 		"score": 5
        /// 	}
        ///     }
        /// </summary>
        /// <param name="score"></param>
        /// <param name="callback"></param>
        public void CommandSendLeaderboardScore(int score, UnityAction<ServerCallback> callback)
        {
            // actionData is serialized to a JSON string and sent as a form field beside the action
            // key.
            Dictionary<string, string> body = new Dictionary<string, string>();
            Dictionary<string, int> actionData = new Dictionary<string, int>();
            ServerCallback respond = new ServerCallback();
            actionData.Add("score", score);
            body.Add("sessionId", lastSessionID);
            body.Add("actionKey", "SetScore");

            body.Add("actionData", JsonConvert.SerializeObject(actionData));
            RunNewRequest(
                URL_BASE + "api/v2/game/actions/raise", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        ///  Action Key Is "SetScore" + carKey, Action Data Is {  "timetrial" + PistNumber + carKey.ToLower() : record }
        /// </summary>
        /// <param name="record"></param>
        /// <param name="carKey"></param>
        /// <param name="PistNumber"></param>
        /// <param name="callback"></param>
        public void CommandSendTimeTrialLeaderboardScore(int record, string carKey, int PistNumber, UnityAction<ServerCallback> callback)
        {
            // Builds a per-car time-trial score action: the action key keeps the car key's case,
            // while the data key is lowercased.
            Dictionary<string, string> body = new Dictionary<string, string>();
            Dictionary<string, int> actionData = new Dictionary<string, int>();
            ServerCallback respond = new ServerCallback();
            // Order matters here. Spaces are removed first, then the action key is formed, then
            // the key is lowercased for the data field. For example, record 95, car "Police Car"
            // and track 2 give actionKey "SetScorePoliceCar" and actionData
            // {"timetrial2policecar":95}.
            carKey = carKey.Replace(" ", ""); ;
            body.Add("actionKey",  "SetScore"+ carKey);
            carKey = carKey.ToLower();
            actionData.Add("timetrial"+PistNumber+carKey, record);
            body.Add("sessionId", lastSessionID);

            body.Add("actionData", JsonConvert.SerializeObject(actionData));
            RunNewRequest(
                URL_BASE + "api/v2/game/actions/raise", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }
        /// <summary>
        ///         Info Form Vasl
        ///         url : api/v2/game/leaderboard/get
        ///         request method : POST
        ///         Request :
        ///         inputParaMap {
        /// 	"sessionId":"XXXXXXXXXXXXXXXXXX",
        /// 	"pointId":"XXXXXXXXXXXXXXXXXX"
        /// }
        /// </summary>
        /// <param name="callback"></param>
        public void CommandGetPlayerLeaderboard(
            UnityAction<ServerCallback<LeaderboardStruct[]>> callback)
        {
            // Fetches the general leaderboard around the current player. The same fixed pointId is
            // sent by the four general leaderboard calls, and the city overloads add a tag filter
            // to it.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<LeaderboardStruct[]> respond = new ServerCallback<LeaderboardStruct[]>();
            body.Add("sessionId", lastSessionID);
            body.Add("pointId", "5b653f3332759f0007922f33");
          
            RunNewRequest(
                URL_BASE + "api/v2/game/leaderboard/get", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback<LeaderboardStruct[]>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        /// Get Time Trial Top1 Player
        /// </summary>
        /// <param name="carLeaderboardKey"></param>
        /// <param name="callback"></param>
        public void CommandGetTimeTrialTopPlayer(string carLeaderboardKey, UnityAction<ServerCallback<LeaderboardStruct>> callback)
        {
            // Asks for the top entries of the given time-trial board and returns a single entry:
            // the top-ranked one, with its rank replaced by the current player's rank.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<LeaderboardStruct> respond = new ServerCallback<LeaderboardStruct>();
            body.Add("sessionId", lastSessionID);
            body.Add("pointId", carLeaderboardKey);
            RunNewRequest(
                URL_BASE + "api/v2/game/leaderboard/top10", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    ServerCallback<LeaderboardStruct[]> resp = JsonConvert.DeserializeObject<ServerCallback<LeaderboardStruct[]>>(vaslRespond);
                    respond.status = resp.status;
                    respond.msg = resp.msg;
                    respond.code = resp.code;
                    // With no entries, data is left unset and only status, message and code are
                    // returned.
                    if (resp.data != null && resp.data.Length > 0)
                    {
                        respond.data = resp.data[0];
                        // If the top entry is someone else, its rank is first zeroed, then
                        // overwritten below with the player's own rank if the player appears.
                        // Worked case: entries at ranks 1 and 2 plus the player at rank 5 return
                        // the first entry carrying rank 5; if the player is absent, the rank stays
                        // 0.
                        if (!respond.data.isMe) respond.data.rank = 0;
                        for (int i = 0; i < resp.data.Length; i++)
                        {
                            if (resp.data[i].isMe)
                            {
                                respond.data.rank = resp.data[i].rank;
                            }
                        }
                    }
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        /// Queries the leaderboard/get endpoint for the given board and returns the entry flagged
        /// isMe. If several are flagged, the last one wins, and if none is, data is left unset.
        /// </summary>
        public void CommandGetTimeTrialMyRank(string carLeaderboardKey, UnityAction<ServerCallback<LeaderboardStruct>> callback)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<LeaderboardStruct> respond = new ServerCallback<LeaderboardStruct>();
            body.Add("sessionId", lastSessionID);
            body.Add("pointId", carLeaderboardKey);
            RunNewRequest(
                URL_BASE + "api/v2/game/leaderboard/get", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    ServerCallback<LeaderboardStruct[]> resp = JsonConvert.DeserializeObject<ServerCallback<LeaderboardStruct[]>>(vaslRespond);
                    respond.status = resp.status;
                    respond.msg = resp.msg;
                    respond.code = resp.code;
                    // success is set true for every parsed reply, whatever status the server
                    // returned; callers wanting the server's verdict should check status or code.
                    respond.success = true;
                    if (resp.data != null && resp.data.Length > 0)
                    {
                        for (int i = 0; i < resp.data.Length; i++)
                        {
                            if (resp.data[i].isMe)
                            {
                                respond.data = resp.data[i];
                            }
                        }
                    }

                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = true;
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        ///         Info Form Vasl
        ///         url : api/v2/game/leaderboard/get
        ///         request method : POST
        ///         Request :
        ///         inputParaMap {
        /// 	"sessionId":"XXXXXXXXXXXXXXXXXX",
        /// 	"pointId":"XXXXXXXXXXXXXXXXXX",
        ///      "tag": "1" (Tag = cityIndex)
        /// }
        /// </summary>
        /// <param name="cityIndex"></param>
        /// <param name="callback"></param>
        public void CommandGetPlayerLeaderboard(int cityIndex,
            UnityAction<ServerCallback<LeaderboardStruct[]>> callback)
        {
            // City-filtered variant: the tag is the same cityIndex string that
            // CommandSetPlayerLivingCity stores, so the two must use the same index for the filter
            // to match.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<LeaderboardStruct[]> respond = new ServerCallback<LeaderboardStruct[]>();
            body.Add("sessionId", lastSessionID);
            body.Add("pointId", "5b653f3332759f0007922f33");
            body.Add("tag", cityIndex.ToString());
            RunNewRequest(
                URL_BASE + "api/v2/game/leaderboard/get", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback<LeaderboardStruct[]>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        /// <summary>
        ///         Info Form Vasl
        ///         url : api/v2/game/leaderboard/top10
        ///         request method : POST
        ///         Request :
        ///         inputParaMap {
        /// 	"sessionId":"XXXXXXXXXXXXXXXXXX",
        /// 	"pointId":"XXXXXXXXXXXXXXXXXX"
        /// }
        /// </summary>
        /// <param name="callback"></param>
        public void CommandGetTop10Leaderboard(
            UnityAction<ServerCallback<LeaderboardStruct[]>> callback)
        {
            // Fetches the top entries of the general board identified by the fixed pointId, with
            // no city filter.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<LeaderboardStruct[]> respond = new ServerCallback<LeaderboardStruct[]>();
            body.Add("sessionId", lastSessionID);
            body.Add("pointId", "5b653f3332759f0007922f33");
           
            RunNewRequest(
                URL_BASE + "api/v2/game/leaderboard/top10", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback<LeaderboardStruct[]>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }


        /// <summary>
        /// Top entries for one city, combining the fixed pointId with the cityIndex tag exactly as
        /// the city overload of CommandGetPlayerLeaderboard does.
        /// </summary>
        public void CommandGetTop10Leaderboard(int cityIndex,
           UnityAction<ServerCallback<LeaderboardStruct[]>> callback)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<LeaderboardStruct[]> respond = new ServerCallback<LeaderboardStruct[]>();
            body.Add("sessionId", lastSessionID);
            body.Add("pointId", "5b653f3332759f0007922f33");
            body.Add("tag", cityIndex.ToString());
            RunNewRequest(
                URL_BASE + "api/v2/game/leaderboard/top10", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback<LeaderboardStruct[]>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }

        // Send Achivemnts To Server (add)

        public void CommandAddAchievements(Dictionary<string, int> achievementsData, UnityAction<ServerCallback<PointSystemStruct[]>> callback)
        {
            // Raises the AddAchievements action with the caller's dictionary as its data. The
            // server reply is read as the player's point array, as in CommandSetCurrency.
            Dictionary<string, string> body = new Dictionary<string, string>();
            ServerCallback<PointSystemStruct[]> respond = new ServerCallback<PointSystemStruct[]>();
            body.Add("sessionId", lastSessionID);
            body.Add("actionKey", "AddAchievements");
            // The dictionary is serialized as-is, so each key becomes a JSON property; for
            // example, one entry with value 1 becomes a one-property object with the value 1.
            body.Add("actionData", JsonConvert.SerializeObject(achievementsData));
            RunNewRequest(
                URL_BASE + "api/v2/game/actions/raise", RequestType.Normal, RequestMethod.Post, body, null,
                vaslRespond =>
                {
                    respond = JsonConvert.DeserializeObject<ServerCallback<PointSystemStruct[]>>(vaslRespond);
                    callback.Invoke(respond);
                },
                (result, error) =>
                {
                    respond.success = false;
                    respond.msg = "Server Error: " + error;
                    respond.code = RequestResult.ServerError;
                    callback.Invoke(respond);
                });
        }


        #endregion Private Fields
    }
}
