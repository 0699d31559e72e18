/*
 * Holds the account server's command names as string constants and does nothing else. A value is
 * sent as written, so renaming one changes the command the server receives.
 */
namespace Net.Core
{
    /// <summary>
    /// The account server's commands; each is the path of its URL.
    /// </summary>
    public static class RequestType
    {
        public const string REGISTER_SIMPLE = "register_simple";
        public const string LOGIN_SIMPLE = "login_simple";
        public const string REGISTER_SOCIAL = "register_social";
        public const string LOGIN_SOCIAL = "login_social";
        public const string START_BATTLE = "start_battle";
        public const string GET_USER_RATING = "get_user_rating";
        public const string GET_LEADERBOARD = "get_leaderboard";
        public const string UPDATE_RATING_SCORE = "update_rating_score";
        public const string SAVE_PROFILE = "save_profile";
        public const string BILLING_VERIFY = "billing_verify";
    }
}
