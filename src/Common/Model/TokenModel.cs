using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// What the server grants at login: the kind of server, its licence and its settings. The
    /// server may send a new one later on the event stream (TokenChanged).
    /// </summary>
    public class TokenModel
    {
        public ServerType ServerType { get; set; }

        public int ClientVersion { get; set; }

        public LicenseModel License { get; set; }

        public bool IsServerClient { get; set; }

        /// <summary>
        /// The logged-in user, with the level the menus are built by.
        /// </summary>
        public UserModel User { get; set; }

        public string ServerDirectory { get; set; }
    }
}
