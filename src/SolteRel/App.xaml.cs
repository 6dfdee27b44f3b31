/*
 * Starts the WPF client: it reads the client settings, registers the application and its version
 * in the `GlobalProperty` singleton, writes an update-checker config file, and shows the login
 * window. Clicking login checks the three fields, then `tryLogin` connects, logs in, validates the
 * license and stores the token. On success a `Home` window is opened with the user and the
 * connected client, and the login window closes. Settings, credentials and token are shared with
 * the rest of the program through `GlobalProperty`.
 */
namespace SolteRel;

using StandardHelper.Models.Internal;

using VisualApplicationFramework;

using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;

using CR_ClientManagerService;

using _Labels = NerpLabels._Labels.Labels;

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ServiceStack;
using ServiceStack.Text;

public partial class App : Application
{
  public AuthenticateResponse AuthResponse { get; private set; }
  protected string            IpAddress { get; set; }
  protected string            Port      { get; set; }
  protected string            PublicKey { get; set; }

  public IEncryptedClient EncryptedClient { get; set; }

  public ServerEventsClient ClientEvents { get; private set; }

  private Login                   _login;
  private ClientManagerService    _client;

  #region base

  protected override void OnStartup(StartupEventArgs e)
  {
    base.OnStartup(e);
    ClientSettings.CheckAndReadClientSetting();

    GlobalProperty.Instance().CurrentApplication = this;
    CiD.TooltipTestiLunghi                       = true;

    // Version and base path must be set before `SetCheckerUpdate`, which writes both into the
    // config file.
    GlobalProperty.Instance().ClientVersion  = 45;
    GlobalProperty.Instance().ClientBasePath = AppDomain.CurrentDomain.BaseDirectory;

    this.SetCheckerUpdate();

    this._login          =  new Login(false, CeDiType.AndroidClient);
    this._login.OnLogin  += this.OnLogin;
    this._login.Name     =  "Login";
    this._login.Show();
  }
  
  private void SetCheckerUpdate()
  {
    // The folder goes on the same drive as the application: a base directory of "D:\App\" takes
    // "D" from its first character.
    string directory = string.Format(@"{0}:\Nerp\NerpUpdateChecker", AppDomain.CurrentDomain.BaseDirectory.Trim().Substring(0, 1));
    System.IO.Directory.CreateDirectory(directory);

    var service = new ServiceUpdateModel()
    {
      Directory = GlobalProperty.Instance().ClientBasePath,
      NerpAppType = StandardHelper.Enum.NerpAppType.Client,
      Version = GlobalProperty.Instance().ClientVersion
    };
    string json = JsonSerializer.SerializeToString(service);

    // The file is named after the client app type and is overwritten on every start.
    File.WriteAllText($@"{directory}\{StandardHelper.Enum.NerpAppType.Client}.nerpCfg", json);
  }

  /// <summary>
  /// Every failure path shows an error popup and returns false, and exceptions are caught and
  /// reported the same way, so the caller only branches on the result.
  /// </summary>
  private async Task<bool> tryLogin(string user, string password, string host)
  {
    try
    {
      MessageDictonaryManager mdm = MessageDictonaryManager.Instance();
      // Server, user and password are stored globally before connecting, so they stay set even
      // when the login fails.
      GlobalProperty.Instance().CurrServer = host;
      GlobalProperty.Instance().User       = user;
      GlobalProperty.Instance().Password   = password;
      this._client                         = new ClientManagerService(user, password, host, GlobalProperty.Instance().ClientVersion);

      if (!await this._client.Connect() || _client.ClientEvents == null)
      {
        if (!_client.AuthResponse.ResponseStatus.Message.IsNullOrEmpties())
          new PopUp(TypePopUp.Error, this._client.AuthResponse.ResponseStatus.Message, this._login).ShowEx();
        else
          new PopUp(TypePopUp.Error, _Labels.ServerNotResponse, this._login).ShowEx();

        return false;
      }

      var response = this._client.Login();
      if (response.Result)
      {
        var license = response.Token.License;
        // Rejects a missing license, and also a limited one that has no expiration date.
        if (license is null or { IsUnlimited: false, Expiration: null })
        {
          new PopUp(TypePopUp.Error, StandardHelper.MessageDictionary._LR_Message.LR_Message.LicenseNotFound).ShowEx();
          return false;
        }
        // For example, an expiration ten days ahead gives `daysUtilExpired` 10, so the license is
        // not expired but the warning shows because 10 < 15. An expiration dated yesterday is
        // before today's date and is an error. An unlimited license without a date falls back to
        // now, but both checks skip it.
        DateTime expiration       = license.Expiration ?? DateTime.Now;
        int      daysUtilExpired  = (expiration.Date - DateTime.Now.Date).TotalDays.ToInt();
        bool     IsExpired        = expiration < DateTime.Now.Date;

        if (!license.IsUnlimited && IsExpired)
        {
          new PopUp(TypePopUp.Error, StandardHelper.MessageDictionary._LR_Message.LR_Message.LicenseExpired).ShowEx();
          return false;
        }

        if (!license.IsUnlimited && daysUtilExpired < 15) 
          new PopUp(TypePopUp.Warning, string.Format(StandardHelper.MessageDictionary._LR_Message.LR_Message.LicenseExpiredBetween, daysUtilExpired.ToString())).ShowEx();
        
        // The token is stored only after the license checks pass.
        GlobalProperty.Instance().Token = response.Token;
      }
      else
      {
        this._client.Disconnect();
        // Prefers a dictionary message for a nonzero code, then the exception text, then the
        // generic server-not-responding label.
        new PopUp(TypePopUp.Error, response.MessageCode != 0 ? mdm.GetMessage(response.MessageCode) : response.Ex == null ? _Labels.ServerNotResponse : response.Ex.Message).ShowEx();
        return false;
      }
      // After these assignments the current thread formats numbers with "." as the decimal
      // separator and "," as the group separator.
      System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator = "";
      System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator = ".";
      System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator = ",";
      // Callbacks are set up only after a fully successful login.
      this._client.InitCallback();
      return true;
    }
    catch (Exception ex)
    {
      GlobalStaticMethods.MouseStateArrow();
      ex.Error();
      new PopUp(TypePopUp.Error, ex.Message, _login).ShowEx();
      return false;
    }
  }

  /// <summary>
  /// The checks run in order, and only the first missing field is reported. The user name is
  /// lowercased and the password is used as typed. `Home` is shown before the login window closes,
  /// and the cursor is set back to the arrow whatever the result.
  /// </summary>
  private async void OnLogin(object sender, OnLoginEventArgs e)
  {
    if (this._login.Username.Text.IsNullOrEmpties())
    {
      new PopUp(TypePopUp.Error, _Labels.UsernameMissing).ShowDialog();
      return;
    }

    if (this._login.Password.Password.IsNullOrEmpties())
    {
      new PopUp(TypePopUp.Error, _Labels.PasswordMissing).ShowDialog();
      return;
    }

    if (this._login.Server.Text.IsNullOrEmpties())
    {
      new PopUp(TypePopUp.Error, _Labels.ServerMissing).ShowDialog();
      return;
    }

    GlobalStaticMethods.MouseStateWait();
    string host = this._login.Server.Text;
    GlobalProperty.Instance().CurrServer = host;
    string user     = this._login.Username.Text.ToLower();
    string password = this._login.Password.Password;
    bool   login    = await this.tryLogin(user, password, host);

    if (login)
    {
      this._login.UpdateBuffer(user);
      var window = new Home(user, this._client) { };
      window.Show();
      this._login.Close();
    }

    GlobalStaticMethods.MouseStateArrow();
  }
  
  private void Home_Closed(object sender, EventArgs e)
  {
    this.Shutdown();
  }
  #endregion
}
