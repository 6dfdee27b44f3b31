using System;
using System.Threading.Tasks;
using Common.Helper;
using Common.Model;
using Common.Model.Internal;
using Common.Service.ServiceModel.Login;
using ServiceStack;
using ServiceStack.Text;

namespace CR_ClientManagerService
{
    /// <summary>
    /// The client's connection to the server: authentication, the client every request is posted
    /// through, and the event stream the server pushes token and licence news down.
    /// </summary>
    public class ClientManagerService
    {
        private const string TokenChangedSelector = "TokenChanged";
        private const string ExpirationLicenseBetweenSelector = "ExpirationLicenseBetween";
        private const string ExpiredLicenseSelector = "ExpiredLicense";

        private readonly string _user;
        private readonly string _password;
        private readonly string _host;
        private readonly int _clientVersion;
        private volatile bool _callbacks;

        /// <param name="host">The server as the user types it, "ip:port" (for example
        /// "127.0.0.1:5000"); a full "http://..." address is taken as it is.</param>
        public ClientManagerService(string user, string password, string host, int clientVersion)
        {
            _user = user;
            _password = password;
            _host = host;
            _clientVersion = clientVersion;
        }

        #region Properties and events

        /// <summary>
        /// The server's answer to the authentication. After a failed Connect it holds the reason
        /// in ResponseStatus.Message, also when the server could not be reached.
        /// </summary>
        public AuthenticateResponse AuthResponse { get; private set; }

        public IEncryptedClient EncryptedClient { get; private set; }

        public ServerEventsClient ClientEvents { get; private set; }

        /// <summary>
        /// The server sent a new token. Raised only after InitCallback.
        /// </summary>
        public event EventHandler<TokenModel> OnTokenChanged;

        /// <summary>
        /// The server warns that the licence expires soon. Raised only after InitCallback.
        /// </summary>
        public event EventHandler<LicenseExpirationInfo> OnExpirationLicenseBetween;

        /// <summary>
        /// The server says the licence has expired. Raised only after InitCallback.
        /// </summary>
        public event EventHandler<LicenseExpirationInfo> OnExpiredLicense;

        /// <summary>
        /// The event stream was lost.
        /// </summary>
        public event EventHandler OnDisconnect;

        /// <summary>
        /// The lost event stream is open again.
        /// </summary>
        public event EventHandler OnReconnect;

        #endregion

        #region Public methods

        /// <summary>
        /// Authenticates, then opens the event stream. True only when both succeeded; otherwise
        /// EncryptedClient and ClientEvents stay null and AuthResponse.ResponseStatus says why.
        /// </summary>
        public async Task<bool> Connect()
        {
            Disconnect();
            JsonServiceClient client = null;
            ServerEventsClient events = null;
            try
            {
                string baseUri = _host.Contains("://") ? _host : "http://" + _host;
                client = new JsonServiceClient(new Uri(baseUri).AbsoluteUri);
                AuthenticateResponse response = await client.PostAsync(new Authenticate { UserName = _user, Password = _password }).ConfigureAwait(false);
                if (response == null)
                {
                    AuthResponse = failure("The server did not answer the authentication.");
                    client.Dispose();
                    return false;
                }
                AuthResponse = response;

                events = new ServerEventsClient(client.BaseUri);
                events.OnMessage += onServerMessage;
                events.OnDisconnect += (sender, e) => OnDisconnect?.Invoke(this, e);
                events.OnReconnect += (sender, e) => OnReconnect?.Invoke(this, e);
                await events.Connect().ConfigureAwait(false);

                EncryptedClient = client;
                ClientEvents = events;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                AuthResponse = new AuthenticateResponse { ResponseStatus = (ex as WebServiceException)?.ResponseStatus ?? new ResponseStatus() };
                if (string.IsNullOrEmpty(AuthResponse.ResponseStatus.Message))
                {
                    AuthResponse.ResponseStatus.Message = ex.Message;
                }
                events?.Dispose();
                client?.Dispose();
                return false;
            }
        }

        /// <summary>
        /// Posts the login. A call that gets no answer returns a refused response with the reason
        /// in Ex (or no reason, when the server answered with nothing).
        /// </summary>
        public LoginResponse Login()
        {
            if (EncryptedClient == null)
            {
                return new LoginResponse { Result = false, Ex = new InvalidOperationException("The client is not connected to the server.") };
            }

            try
            {
                return EncryptedClient.Post(new LoginRequest(_user, _password, _clientVersion)) ?? new LoginResponse { Result = false };
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return new LoginResponse { Result = false, Ex = ex };
            }
        }

        /// <summary>
        /// From now on the server's token and licence events are raised; earlier ones were dropped.
        /// </summary>
        public void InitCallback()
        {
            _callbacks = true;
        }

        /// <summary>
        /// Closes the event stream and the request client. Safe to call more than once.
        /// </summary>
        public void Disconnect()
        {
            _callbacks = false;
            ServerEventsClient events = ClientEvents;
            ClientEvents = null;
            events?.Dispose();
            IDisposable client = EncryptedClient as IDisposable;
            EncryptedClient = null;
            client?.Dispose();
        }

        #endregion

        #region Private methods

        private static AuthenticateResponse failure(string message)
        {
            return new AuthenticateResponse { ResponseStatus = new ResponseStatus { Message = message } };
        }

        private void onServerMessage(object sender, ServerEventMessage message)
        {
            if (!_callbacks)
            {
                return;
            }

            try
            {
                switch (message.Selector)
                {
                    case TokenChangedSelector:
                        OnTokenChanged?.Invoke(this, JsonSerializer.DeserializeFromString<TokenModel>(message.Json));
                        break;
                    case ExpirationLicenseBetweenSelector:
                        OnExpirationLicenseBetween?.Invoke(this, JsonSerializer.DeserializeFromString<LicenseExpirationInfo>(message.Json));
                        break;
                    case ExpiredLicenseSelector:
                        OnExpiredLicense?.Invoke(this, JsonSerializer.DeserializeFromString<LicenseExpirationInfo>(message.Json));
                        break;
                }
            }
            catch (Exception ex)
            {
                // A message that cannot be read or handled must not end the event stream.
                Logger.Error(ex);
            }
        }

        #endregion
    }
}
