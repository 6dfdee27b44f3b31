using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// What the login window passes when the user asks to log in: the fields as typed.
    /// </summary>
    public class OnLoginEventArgs : EventArgs
    {
        public OnLoginEventArgs(string user, string server)
        {
            User = user;
            Server = server;
        }

        public string User { get; private set; }

        public string Server { get; private set; }
    }
}
