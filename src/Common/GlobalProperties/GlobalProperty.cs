using System;
using System.Collections.Generic;
using System.Windows;
using Common.Model;

namespace Common.GlobalProperties
{
    /// <summary>
    /// The client's state shared by every window: the running application, the logged-in user and
    /// server, and the token the server granted at login.
    /// </summary>
    public class GlobalProperty
    {
        private static readonly Lazy<GlobalProperty> _instance = new Lazy<GlobalProperty>(() => new GlobalProperty());

        private GlobalProperty()
        {
        }

        public static GlobalProperty Instance()
        {
            return _instance.Value;
        }

        public Application CurrentApplication { get; set; }

        public int ClientVersion { get; set; }

        /// <summary>
        /// The folder the client runs from.
        /// </summary>
        public string ClientBasePath { get; set; }

        /// <summary>
        /// The server as the user typed it at login, "ip:port".
        /// </summary>
        public string CurrServer { get; set; }

        /// <summary>
        /// The logged-in user's name, lowercased at login.
        /// </summary>
        public string User { get; set; }

        public string Password { get; set; }

        public TokenModel Token { get; set; }

        /// <summary>
        /// The culture names the client offers as its default language.
        /// </summary>
        public List<string> Languages { get; } = new List<string> { "it-IT", "en-US" };
    }
}
