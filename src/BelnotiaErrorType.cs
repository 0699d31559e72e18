/// <summary>
/// Results of the account server's requests. 0 is success; the others are the server's errorCode
/// values (108, an expired session, is handled by BelnotiaServer itself) or the client's own.
/// </summary>
public enum BelnotiaErrorType
{
    Success = 0,
    Ok = 0,
    UserNotExist = 101,
    UserNotRegistered = 102,
    UserAlreadyRegistered = 103,
    ProfileCorrupted = 104,
    AuthFailed = 105,
    LogicError = 106,
    Disabled = 107,
    NoInternet = 110,
    HttpErrorUrlNotFound = 404
}
