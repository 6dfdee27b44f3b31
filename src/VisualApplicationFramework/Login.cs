using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Enum;
using Common.Helper;
using _Labels = NerpLabels._Labels.Labels;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The login window: user, password and server fields and the login button, which raises
    /// OnLogin (Enter does the same). The caller checks the fields and connects; after a good login
    /// it calls UpdateBuffer, so the next start offers the same user and server.
    /// </summary>
    public class Login : Window
    {
        #region Members

        private const string BufferFile = "LoginBuffer.txt";

        #endregion Members

        #region Constructors

        /// <param name="isCash">Kept for the caller; the window shows the same fields either way.</param>
        /// <param name="ceDiType">Kept for the caller; the window shows the same fields either way.</param>
        public Login(bool isCash, CeDiType ceDiType)
        {
            Title = _Labels.Login;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel panel = new StackPanel { Margin = new Thickness(20), Width = 280 };
            panel.Children.Add(new Label { Content = _Labels.Username });
            Username = new TextBox();
            panel.Children.Add(Username);
            panel.Children.Add(new Label { Content = _Labels.Password });
            Password = new PasswordBox();
            panel.Children.Add(Password);
            panel.Children.Add(new Label { Content = _Labels.Server });
            Server = new TextBox();
            panel.Children.Add(Server);
            Button btnLogin = new Button { Content = _Labels.Login, IsDefault = true, Margin = new Thickness(0, 15, 0, 0) };
            btnLogin.Click += (sender, e) => raiseLogin();
            panel.Children.Add(btnLogin);
            Content = panel;

            readBuffer();
            Loaded += (sender, e) => (Username.Text.Length == 0 ? (Control)Username : Password).Focus();
        }

        #endregion Constructors

        #region Properties

        public TextBox Username { get; private set; }

        public PasswordBox Password { get; private set; }

        public TextBox Server { get; private set; }

        /// <summary>
        /// Raised when the user asks to log in.
        /// </summary>
        public event EventHandler<OnLoginEventArgs> OnLogin;

        #endregion Properties

        #region Public

        /// <summary>
        /// Remembers user and the server now in the field for the next start.
        /// </summary>
        public void UpdateBuffer(string user)
        {
            try
            {
                File.WriteAllLines(bufferPath(), new[] { user ?? string.Empty, Server.Text ?? string.Empty });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion Public

        #region Private

        private void raiseLogin()
        {
            OnLogin?.Invoke(this, new OnLoginEventArgs(Username.Text, Server.Text));
        }

        private void readBuffer()
        {
            try
            {
                if (!File.Exists(bufferPath()))
                    return;

                string[] lines = File.ReadAllLines(bufferPath());
                if (lines.Length > 0)
                    Username.Text = lines[0];
                if (lines.Length > 1)
                    Server.Text = lines[1];
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private static string bufferPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BufferFile);
        }

        #endregion Private
    }
}
