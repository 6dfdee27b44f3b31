using ServiceStack;

namespace Common.Service.ServiceModel.Login
{
    /// <summary>
    /// Logs the authenticated user in; the server answers with the token that carries the licence.
    /// </summary>
    public class LoginRequest : IReturn<LoginResponse>
    {
        public LoginRequest(string user, string password, int clientVersion)
        {
            User = user;
            Password = password;
            ClientVersion = clientVersion;
        }

        public string User { get; set; }

        public string Password { get; set; }

        public int ClientVersion { get; set; }
    }
}
