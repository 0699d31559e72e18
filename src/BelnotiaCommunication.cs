/*
 * Static entry points for registration, login, leaderboard, rating, profile saving and purchase
 * verification against the remote service. When Enabled is true, each public method builds a
 * NetRequest with named string parameters, attaches private success and error handlers, and hands
 * it to BelnotiaServer.Instance, which queues and posts it. The handlers parse response.Data and
 * report through a static Action or a stored callback. When Enabled is false, the account methods
 * read or write the local Profile file instead and report at once. Successful registration and
 * login store the user id and network type in Config, and install LoginSimpleRequest as the
 * server's relogin request.
 */
using Net.Core;
using System;
using System.Text;
using System.Collections.Generic;
using SimpleJSON;

using Debug = UnityEngine.Debug;

/// <summary>
/// One leaderboard row: a user's id, place, nickname, win and loss counts, and integer score.
/// </summary>
public class BelnotiaRatingInfo
{
    public int ID, Place, WinCount, LooseCount, Score;
    public string Name;

    public BelnotiaRatingInfo(int id, int place, string name, int winCount, int looseCount, int score)
    {
        ID = id;
        Place = place;
        Name = name;
        WinCount = winCount;
        LooseCount = looseCount;
        Score = score;
    }

    /// <summary>
    /// Builds a row from a leaderboard JSON object. The reply carries total games rather than
    /// losses, so LooseCount is number_of_games minus number_of_wins; for example, 30 games and 12
    /// wins give 18. The float rating_score is cast to int, which truncates toward zero, so 57.9
    /// becomes 57.
    /// </summary>
    public BelnotiaRatingInfo(JSONClass data)
        : this(data["user_id"].AsInt, data["place"].AsInt, data["nickname"].Value, data["number_of_wins"].AsInt,
               data["number_of_games"].AsInt - data["number_of_wins"].AsInt, (int) data["rating_score"].AsFloat)
    {
    } 
}

public class BelnotiaCommunication
{
    /// <summary>
    /// When false, nothing is sent. Registration, login and profile saving use the local profile
    /// file instead. Leaderboard and rating calls answer their callback with Disabled. StartBattle
    /// and GetUserRating do nothing.
    /// </summary>
    public static bool Enabled = true;

    /// <summary>
    /// Receives the result of RegisterSimple or RegisterSocial. If no subscriber is attached when
    /// the result arrives, that result is dropped.
    /// </summary>
    public static Action<BelnotiaErrorType> RegistrationEvent;
    public static Action<BelnotiaErrorType> LoginEvent;

    /// <summary>
    /// Holds the caller's callback while a leaderboard request is pending. A non-null value makes
    /// GetLeaderboard refuse new calls until a handler invokes it and sets it back to null.
    /// </summary>
    private static Action<BelnotiaErrorType, BelnotiaRatingInfo, List<BelnotiaRatingInfo>> _LeaderboardEvent;
    /// <summary>
    /// Same pending-callback role as _LeaderboardEvent, but for UpdateRatingScore.
    /// </summary>
    private static Action<BelnotiaErrorType, int> _UpdateRatingScoreEvent;

    /// <summary>
    /// Reports a purchase check with the response code plus the product and transaction ids, which
    /// are read back from the request's own parameters.
    /// </summary>
    public static Action<BelnotiaErrorType, string, string> BillingVerifyEvent;

    /// <summary>
    /// Shared by every GetSha1 call.
    /// </summary>
    private static readonly System.Security.Cryptography.SHA1 hashProvider = new System.Security.Cryptography.SHA1Managed();

    /// <summary>
    /// Returns the SHA-1 of the UTF-8 bytes as 40 uppercase hex digits. BitConverter produces pairs
    /// such as "0A-1F-…", and the dashes are stripped.
    /// </summary>
    private static string GetSha1(string data)
    {
        var shaHash = hashProvider.ComputeHash(Encoding.UTF8.GetBytes(data));
        return BitConverter.ToString(shaHash).Replace("-", string.Empty);
    }

    /// <summary>
    /// Simple (ID|Device) registration
    /// </summary>
    public static void RegisterSimple()
    {
        if (Enabled)
        {
            // Only the outcome reaches RegistrationEvent; the user id from the reply is kept in
            // Config by the success handler.
            var request = new NetRequest(RequestType.REGISTER_SIMPLE);

            request.AddParam("device_id", UnityEngine.SystemInfo.deviceUniqueIdentifier);
            request.AddParam("nickname", Profile.Instance.Name);
            request.AddParam("platform", GetPlatform());
            request.AddParam("profile_version", Profile.Version);

            // profile_hash is the SHA-1 of exactly the XML string sent under profile, so both must
            // come from this one serialisation.
            var xml = Profile.Instance.ToXmlString();
            request.AddParam("profile", xml);
            request.AddParam("profile_hash", GetSha1(xml));

            request.ErrorEvent += RegisterSimpleErrorHandler;
            request.SuccessEvent += RegisterSimpleSuccessHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            // When offline, registration is only a local save. Its boolean result maps to Success
            // or LogicError.
            var result = Profile.Instance.SaveToFile();
            if (RegistrationEvent != null)
            {
                RegistrationEvent(result ? BelnotiaErrorType.Success : BelnotiaErrorType.LogicError);
            }
        }
    }

    /// <summary>
    /// Every failure of the simple registration is reported as AuthFailed, whatever code the server
    /// or the transport returned.
    /// </summary>
    private static void RegisterSimpleErrorHandler(NetRequest request, NetResponse response)
    {
        if (RegistrationEvent != null)
        {
            RegistrationEvent(BelnotiaErrorType.AuthFailed);
        }
    }

    /// <summary>
    /// Stores the new user id, marks the login as non-social, and installs LoginSimpleRequest so
    /// the server can rebuild a login after the session expires.
    /// </summary>
    private static void RegisterSimpleSuccessHandler(NetRequest request, NetResponse response)
    {
        var userID = response.Data["user_id"].AsInt;
        Config.BelnotiaUserID = userID;
        Config.LoginSocialNetworkType = NetworkType.None;

        Debug.Log("User Registered: " + userID);

        BelnotiaServer.Instance.LoginRequest = LoginSimpleRequest;

        if (RegistrationEvent != null)
        {
            RegistrationEvent(BelnotiaErrorType.Success);
        }
    }

    public static void LoginSimple()
    {
        if (Enabled)
        {
            // Logs in with the stored Config.BelnotiaUserID and the device id. The result reaches
            // LoginEvent from LoginHandler or LoginErrorHandler.
            var request = LoginSimpleRequest();

            request.SuccessEvent += LoginHandler;
            request.ErrorEvent += LoginErrorHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            Profile.LoadFromFile();
            // The offline profile is validated against the client's own Profile.Version.
            var result = Profile.Instance.ValidateProfile(Profile.Version);

            if (LoginEvent != null)
            {
                LoginEvent( result ? BelnotiaErrorType.Success : BelnotiaErrorType.LogicError );
            }
        }
    }

    /// <summary>
    /// Built without handlers so BelnotiaServer can also call it as its relogin factory. The user
    /// id comes from Config, so an earlier registration or login must have set it.
    /// </summary>
    private static NetRequest LoginSimpleRequest()
    {
        var request = new NetRequest(RequestType.LOGIN_SIMPLE);

        request.AddParam("user_id", Config.BelnotiaUserID);
        request.AddParam("device_id", UnityEngine.SystemInfo.deviceUniqueIdentifier);
        request.AddParam("platform", GetPlatform());

        return request;
    }

    private static void LoginErrorHandler(NetRequest request, NetResponse response)
    {
        if (LoginEvent != null)
        {
            // The response code is cast straight to BelnotiaErrorType. A transport failure
            // therefore arrives as HttpErrorUrlNotFound, and a failed relogin as NoInternet.
            LoginEvent((BelnotiaErrorType)response.ErrorCode);
        }
    }

    /// <summary>
    /// Replaces the in-memory profile with the XML from the reply, then validates it against the
    /// version the server reported. If validation fails, the login bookkeeping below still runs,
    /// but LogicError is reported.
    /// </summary>
    private static void LoginHandler(NetRequest request, NetResponse response)
    {
        var profileVersion = response.Data["profile_version"].AsInt;
                
        Debug.Log("Logged in. Profile version: " + profileVersion);

        var xml = response.Data["user_profile"].Value;

        var profileData = XML.DeserializeFromString<ProfileData>(xml);
        // Init must come first, because ValidateProfile works on Profile.Instance.
        Profile.Init(profileData);

        var result = Profile.Instance.ValidateProfile(profileVersion);

        // From here on, an expired session is renewed with a simple device login.
        BelnotiaServer.Instance.LoginRequest = LoginSimpleRequest;
        Config.BelnotiaUserID = response.Data["user_id"].AsInt;
        Config.LoginSocialNetworkType = NetworkType.None;

        if (LoginEvent != null)
        {
            LoginEvent( result ? BelnotiaErrorType.Success : BelnotiaErrorType.LogicError );
        }
    }

    /// <summary>
    /// Соц. регистрация
    /// </summary>
    /// <param name="networkType"> тип соц. сети</param>
    /// <param name="socialUserId"> id пользователя в соц. сети</param>
    /// <param name="token"> access token для текущей сессии пользователя</param>
    public static void RegisterSocial(NetworkType networkType, string socialUserId, string token)
    {
        if (Enabled)
        {
            // Unlike RegisterSimple, a failure here passes the response code through instead of a
            // fixed AuthFailed.
            var request = new NetRequest(RequestType.REGISTER_SOCIAL);

            // The network type is sent as its integer value. The success handlers parse this same
            // string back from the request to set Config.LoginSocialNetworkType.
            request.AddParam("network_type", (int) networkType);
            request.AddParam("network_user_id", socialUserId);
            request.AddParam("token", token);
            request.AddParam("device_id", UnityEngine.SystemInfo.deviceUniqueIdentifier);
            request.AddParam("nickname", Profile.Instance.Name);
            request.AddParam("platform", GetPlatform());
            request.AddParam("profile_version", Profile.Version);

            var xml = Profile.Instance.ToXmlString();
            request.AddParam("profile", xml);
            request.AddParam("profile_hash", GetSha1(xml));

            request.ErrorEvent += RegisterSocialErrorHandler;
            request.SuccessEvent += RegisterSocialSuccessHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            // The offline path is identical to RegisterSimple's: the social arguments are not
            // used.
            var result = Profile.Instance.SaveToFile();
            if (RegistrationEvent != null)
            {
                RegistrationEvent(result ? BelnotiaErrorType.Success : BelnotiaErrorType.LogicError);
            }
        }
    }

    private static void RegisterSocialErrorHandler(NetRequest request, NetResponse response)
    {
        if (RegistrationEvent != null)
        {
            RegistrationEvent((BelnotiaErrorType) response.ErrorCode);
        }
    }

    private static void RegisterSocialSuccessHandler(NetRequest request, NetResponse response)
    {
        var userID = response.Data["user_id"].AsInt;
        Config.BelnotiaUserID = userID;
        // The type is read from the request, not from the reply. For example, a request built with
        // network type 3 stores "3", which becomes (NetworkType)3 here.
        Config.LoginSocialNetworkType = (NetworkType) (int.Parse(request.getParam("network_type")));

        Debug.Log("User Registered: " + userID);

        // Even after a social registration, relogin uses the simple device request, not the social
        // token.
        BelnotiaServer.Instance.LoginRequest = LoginSimpleRequest;
        
        if (RegistrationEvent != null)
        {
            RegistrationEvent(BelnotiaErrorType.Success);
        }
    }

    /// <summary>
    /// Соц. логин
    /// </summary>
    /// <param name="networkType"> тип соц. сети</param>
    /// <param name="socialUserId"> id пользователя в соц. сети</param>
    /// <param name="token"> access token для текущей сессии пользователя</param>
    public static void LoginSocial(NetworkType networkType, string socialUserId, string token)
    {
        if (Enabled)
        {
            // The outcome reaches LoginEvent. The handlers are the social variants, which also
            // record the network type.
            var request = LoginSocialRequest(networkType, socialUserId, token);

            request.SuccessEvent += LoginSocialSuccessHandler;
            request.ErrorEvent += LoginSocialErrorHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            Profile.LoadFromFile();
            // Offline social login behaves exactly like offline simple login.
            var result = Profile.Instance.ValidateProfile(Profile.Version);

            if (LoginEvent != null)
            {
                LoginEvent(result ? BelnotiaErrorType.Success : BelnotiaErrorType.LogicError);
            }
        }
    }

    private static NetRequest LoginSocialRequest(NetworkType networkType, string socialUserId, string token)
    {
        var request = new NetRequest(RequestType.LOGIN_SOCIAL);

        request.AddParam("network_type", (int) networkType);
        request.AddParam("network_user_id", socialUserId);
        request.AddParam("token", token);
        request.AddParam("device_id", UnityEngine.SystemInfo.deviceUniqueIdentifier);
        request.AddParam("platform", GetPlatform());

        return request;
    }

    private static void LoginSocialErrorHandler(NetRequest request, NetResponse response)
    {
        if (LoginEvent != null)
        {
            LoginEvent((BelnotiaErrorType) response.ErrorCode);
        }
    }

    /// <summary>
    /// Same steps as LoginHandler, except that Config.LoginSocialNetworkType is taken from the
    /// request's network_type parameter instead of being set to None.
    /// </summary>
    private static void LoginSocialSuccessHandler(NetRequest request, NetResponse response)
    {
        var profileVersion = response.Data["profile_version"].AsInt;

        Debug.Log("Logged in. Profile version: " + profileVersion);

        var xml = response.Data["user_profile"].Value;

        var profileData = XML.DeserializeFromString<ProfileData>(xml);
        Profile.Init(profileData);

        var result = Profile.Instance.ValidateProfile(profileVersion);

        // Relogin after a social login also goes through LoginSimpleRequest, which uses the user
        // id stored just below.
        BelnotiaServer.Instance.LoginRequest = LoginSimpleRequest;
        Config.BelnotiaUserID = response.Data["user_id"].AsInt;
        Config.LoginSocialNetworkType = (NetworkType) (int.Parse(request.getParam("network_type")));

        if (LoginEvent != null)
        {
            LoginEvent(result ? BelnotiaErrorType.Success : BelnotiaErrorType.LogicError);
        }
    }

    /// <summary>
    /// Maps the Unity runtime to the numeric platform id sent to the server: Android 2, iPhone 1,
    /// Windows player or editor 4, macOS player or editor 10. Any other runtime gets -1.
    /// </summary>
    private static int GetPlatform()
    {
        switch (UnityEngine.Application.platform)
        {
            case UnityEngine.RuntimePlatform.Android:        return 2;
            case UnityEngine.RuntimePlatform.IPhonePlayer:   return 1;
            case UnityEngine.RuntimePlatform.WindowsPlayer:
            case UnityEngine.RuntimePlatform.WindowsEditor:  return 4;
            case UnityEngine.RuntimePlatform.OSXEditor:
            case UnityEngine.RuntimePlatform.OSXPlayer:      return 10;

            default: return -1;
        }
    }

    public static void StartBattle()
    {
        if(Enabled)
        {
            // A parameterless notification. Success is ignored and errors are only logged.
            var request = new NetRequest(RequestType.START_BATTLE);

            request.ErrorEvent += StartBattleErrorHandler;

            BelnotiaServer.Instance.Send(request);
        }
    }

    private static void StartBattleErrorHandler(NetRequest request, NetResponse response)
    {
        Debug.LogError("[BELNOTIA] StartBattleErrorHandler error: " + response.FullError);
    }

    /*
     * Получит позицию пользователя
     */
    public static void GetUserRating()
    {
        if (Enabled)
        {
            var request = new NetRequest(RequestType.GET_USER_RATING);

            request.ErrorEvent += GetUserRatingErrorHandler;
            request.SuccessEvent += GetUserRatingSuccessHandler;

            BelnotiaServer.Instance.Send(request);
        }
    }

    private static void GetUserRatingSuccessHandler(NetRequest request, NetResponse response)
    {
    }

    private static void GetUserRatingErrorHandler(NetRequest request, NetResponse response)
    {
        Debug.LogError("[BELNOTIA] GetUserRatingErrorHandler error: " + response.FullError);
    }

    /// <summary>
    /// Posts request for leaderboard
    /// </summary>
    /// <param name="startPosition">Starting position in sorted list of users.</param>
    /// <param name="count">Number of positions to return</param>
    public static void GetLeaderboard(Action<BelnotiaErrorType, BelnotiaRatingInfo, List<BelnotiaRatingInfo>> callback, int startPosition, int count)
    {
        // A second call while a request is pending is logged and dropped; its callback is never
        // invoked.
        if(_LeaderboardEvent != null)
        {
            Debug.LogError("BelnotiaCommunication::GetLeaderboard already requested!");
            return;
        }

        if (Enabled)
        {
            // The callback is stored only when a request is actually sent. The disabled branch
            // answers directly and leaves the field null.
            _LeaderboardEvent = callback;

            var request = new NetRequest(RequestType.GET_LEADERBOARD);

            request.AddParam("start_position", startPosition);
            request.AddParam("number_to_display", count);

            request.ErrorEvent += GetLeaderboardErrorHandler;
            request.SuccessEvent += GetLeaderboardSuccessHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            callback(BelnotiaErrorType.Disabled, null, null);
        }
    }

    /// <summary>
    /// Builds the caller's own row from the client object, plus one row per leaderboard array entry
    /// in the order received. It then invokes the stored callback and clears it.
    /// </summary>
    private static void GetLeaderboardSuccessHandler(NetRequest request, NetResponse response)
    {
        var client = response.Data["client"].AsObject;
        var player = new BelnotiaRatingInfo(client);

        JSONArray leaderboard = response.Data["leaderboard"].AsArray;
        List<BelnotiaRatingInfo> list = new List<BelnotiaRatingInfo>();
        for (int i = 0; i < leaderboard.Count; i++)
        {
            client = leaderboard[i].AsObject;
            list.Add(new BelnotiaRatingInfo(client));
        }
        
        _LeaderboardEvent(BelnotiaErrorType.Success, player, list);
        // The field is cleared only after the callback returns. A GetLeaderboard call made from
        // inside the callback is therefore still refused.
        _LeaderboardEvent = null;
    }

    private static void GetLeaderboardErrorHandler(NetRequest request, NetResponse response)
    {
        Debug.LogError("[BELNOTIA] GetLeaderboardErrorHandler error: " + response.FullError);
        // On failure, the callback gets the cast response code and null for both the player row
        // and the list.
        _LeaderboardEvent((BelnotiaErrorType)response.ErrorCode, null, null);
        _LeaderboardEvent = null;
    }

    /// <summary>
    /// Posts request for updating rating score
    /// </summary>
    /// <param name="win">Won or lost.</param>
    public static void UpdateRatingScore(int deltaScore, bool win, Action<BelnotiaErrorType, int> callback)
    {
        // Like GetLeaderboard, at most one update may be pending. A call made while one is pending
        // is logged and dropped without invoking its callback.
        if (_UpdateRatingScoreEvent != null)
        {
            Debug.LogError("BelnotiaCommunication::UpdateRatingScore already requested!");
            return;
        }

        if (Enabled)
        {
            _UpdateRatingScoreEvent = callback;

            var request = new NetRequest(RequestType.UPDATE_RATING_SCORE);

            // The change is sent under rating_score. The reply returns the resulting total in
            // current_rating_score.
            request.AddParam("rating_score", deltaScore);
            // The battle outcome is sent as the integer value of BelnotiaBattleResult.
            request.AddParam("battle_result", (int) (win ? BelnotiaBattleResult.Won : BelnotiaBattleResult.Lost));

            request.ErrorEvent += UpdateRatingScoreErrorHandler;
            request.SuccessEvent += UpdateRatingScoreSuccessHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            // A score of -1 marks "no score" in both the disabled and the error path.
            callback(BelnotiaErrorType.Disabled, -1);
        }
    }

    private static void UpdateRatingScoreSuccessHandler(NetRequest request, NetResponse response)
    {
        // The float total is truncated to int; for example, 1234.8 is reported as 1234.
        _UpdateRatingScoreEvent(BelnotiaErrorType.Success, (int)response.Data["current_rating_score"].AsFloat);
        _UpdateRatingScoreEvent = null;
    }

    private static void UpdateRatingScoreErrorHandler(NetRequest request, NetResponse response)
    {
        Debug.LogError("[BELNOTIA] UpdateRatingScoreErrorHandler error: " + response.FullError);
        _UpdateRatingScoreEvent((BelnotiaErrorType) response.ErrorCode, -1);
        _UpdateRatingScoreEvent = null;
    }

    public static void SaveProfile(string nickname)
    {
        if (Enabled)
        {
            // Uploads nickname, profile XML and its SHA-1. Success is not reported, and errors are
            // only logged. BelnotiaServer leaves SAVE_PROFILE out of its send log.
            var request = new NetRequest(RequestType.SAVE_PROFILE);
            request.AddParam("nickname", nickname);
            request.AddParam("profile_version", Profile.Version);

            var xml = Profile.Instance.ToXmlString();
            request.AddParam("profile", xml);
            request.AddParam("profile_hash", GetSha1(xml));

            request.ErrorEvent += SaveErrorHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            // The boolean result of the local save is discarded here.
            Profile.Instance.SaveToFile();
        }
    }

    private static void SaveErrorHandler(NetRequest request, NetResponse response)
    {
        Debug.LogError("[BELNOTIA] SaveProfile error: " + response.FullError);
    }

    public static void BillingVerify(string productId, string verifyInfo, string signature, string transactionID)
    {
        if (Enabled)
        {
            // The outcome reaches BillingVerifyEvent from either handler.
            var request = new NetRequest(RequestType.BILLING_VERIFY);
            request.AddParam("verify_info", verifyInfo);
            request.AddParam("product_id", productId);
            request.AddParam("transaction_id", transactionID);

            request.ErrorEvent += BillingVerifyErrorHandler;
            request.SuccessEvent += BillingVerifySuccessHandler;

            BelnotiaServer.Instance.Send(request);
        }
        else
        {
            Profile.Instance.SaveToFile();
        }
    }

    private static void BillingVerifySuccessHandler(NetRequest request, NetResponse response)
    {
        if ( BillingVerifyEvent != null )
        {
            // A success response always has error code 0, so subscribers receive the enum value
            // for 0 together with the product and transaction ids.
            BillingVerifyEvent( (BelnotiaErrorType)response.ErrorCode, request.getParam("product_id"), request.getParam("transaction_id") );
        }
    }

    private static void BillingVerifyErrorHandler(NetRequest request, NetResponse response)
    {
        Debug.LogError("[BELNOTIA] BillingVerifyErrorHandler error: " + response.FullError);
        if ( BillingVerifyEvent != null )
        {
            // Failures give subscribers the same three values, with the nonzero code cast to
            // BelnotiaErrorType.
            BillingVerifyEvent( (BelnotiaErrorType)response.ErrorCode, request.getParam("product_id"), request.getParam("transaction_id") );
        }
    }
}
