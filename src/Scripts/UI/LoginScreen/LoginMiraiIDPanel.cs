/*
 * Account panel handling email/password sign-in, social sign-in, registration and password
 * recovery, each wrapped in the API loading screen. Email login checks the stripped account
 * locally, calls the SDK and raises OnLoginSuccess with the access token. Social login,
 * registration and recovery first check server health and stop with a notice when that check
 * fails. LoginFailure turns on the error banner and red borders, and editing either field clears
 * them. LoginInfo wraps the banner object and its text.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;


public class LoginMiraiIDPanel : APanel
{
    [Header("Toggle password")]
    [SerializeField] private Button btnTogglePassword;
    [SerializeField] private TogglePassword togglePassword;

    [Header("Main")]
    [SerializeField] private Button btnLogin;
    [SerializeField] private Button btnRegister;
    [SerializeField] private Button btnForgetPw;

    [Header("LoginError")]
    [SerializeField] private GameObject loginInfoGO;
    [SerializeField] private GameObject[] borderError;

    [Header("Login Input field")]
    [SerializeField] private TMP_InputField ipfLogin;
    [SerializeField] private TMP_InputField ipfPassword;
    [SerializeField] private Button buttonLoginWithApple;
    

    //login
    public System.Action OnLoginFailure;
    public System.Action<string> OnLoginSuccess;
    private LoginInfo loginInfo;
    /// <summary>
    /// While loginInfo is null, each read builds a new wrapper around the same banner object and
    /// repeats the child text search.
    /// </summary>
    public LoginInfo LoginInfo => loginInfo ?? new LoginInfo(loginInfoGO);

    private void Awake()
    {
        btnTogglePassword.onClick.AddListener(togglePassword.Toggle);
        btnLogin.onClick.AddListener(LoginClick);
        ipfLogin.onValueChanged.AddListener(LoginValueChange);
        ipfPassword.onValueChanged.AddListener(PasswordValueChange);
        // The lambdas discard the async results, and each process method catches its own errors.
        btnRegister.onClick.AddListener(() => ProcessRegister().Forget());
        btnForgetPw.onClick.AddListener(() => ProcessForgot().Forget());
    }

    private void OnDestroy()
    {
        btnTogglePassword.onClick.RemoveAllListeners();
        btnLogin.onClick.RemoveAllListeners();
        ipfLogin.onValueChanged.RemoveAllListeners();
        ipfPassword.onValueChanged.RemoveAllListeners();
        btnRegister.onClick.RemoveAllListeners();
        btnForgetPw.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Each opening resets the password toggle and clears any error display left from before.
    /// </summary>
    public override void Open()
    {
        base.Open();
        togglePassword.Init();
        ResetLoginError();
    }

    private async UniTaskVoid ProcessLoginEmailPassword()
    {
        // Kept in a variable so the catch can recognise this particular failure by reference.
        var signInFailException = new Exception("Sign in failed!\nPlease recheck the username and password and try again");
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            // The account is stripped of spaces, tabs and newlines and lower-cased, while the
            // password is sent exactly as typed.
            var res = await SdkGuildHelper.LoginWithEmailPassword(ipfLogin.text.Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\n", "").ToLower(), ipfPassword.text);
            if (!string.IsNullOrEmpty(res.access_token))
            {
                // On success the loading screen stays up here; only the failure path hides it in
                // this method.
                OnLoginSuccess?.Invoke(res.access_token);
            }
            else
            {
                throw signInFailException;
            }
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            if (ex == signInFailException)
            {
                UIPetopiaExtionsion.ShowExceptionLogin(this, ex);
            }
            else
            {
                UIPetopiaExtionsion.ShowExceptionLogin(this, ex);    
            }
        }
    }

    private async UniTaskVoid ProcessLoginSocial(string type)
    {
        // The same token source is handed to the loading screen and to the SDK call below.
        var cts = PetopiaExtentions.CreateCancellationTokenSource();
        UIPetopiaExtionsion.ShowApiLoadingScreenWithCancel(this, cts);

        // Check server health
        bool serverHealth;
        // Any exception in the health check counts as unhealthy instead of escaping, so the notice
        // below is shown.
        try
        {
            serverHealth = await APIManager.Data.CheckServerHealthy();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            serverHealth = false;
        }
        if (!serverHealth)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowConfirm(this, "Cannot connect to server!\n Please try again later.", "Notice", null, true);
            return;
        }

        try
        {
            var res = await SdkGuildHelper.LoginSocial(type,cts.Token);
            // An empty token is turned into an exception so it reaches the same catch and message
            // display as other failures.
            if (!string.IsNullOrEmpty(res.access_token))
            {
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
                OnLoginSuccess?.Invoke(res.access_token);
            }
            else
            {
                throw new Exception("Sign in social failed!\nPlease try another way again");
            }
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowExceptionLogin(this, ex);
        }
    }

    private async UniTaskVoid ProcessRegister()
    {
        var cts = PetopiaExtentions.CreateCancellationTokenSource();
        UIPetopiaExtionsion.ShowApiLoadingScreenWithCancel(this, cts);

        // Check server health
        bool serverHealth;
        try
        {
            serverHealth = await APIManager.Data.CheckServerHealthy();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            serverHealth = false;
        }
        if (!serverHealth)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowConfirm(this, "Cannot connect to server!\n Please try again later.", "Notice", null, true);
            return;
        }

        try
        {
            // The registration event is posted before the SDK call, so it is sent even if
            // registration then fails or is cancelled.
            APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_registration", 0));
            await SdkGuildHelper.RegisterAccount(cts.Token);
            // On success only the loading screen is hidden; no callback is raised.
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowExceptionLogin(this, ex);
        }
    }

    private async UniTaskVoid ProcessForgot()
    {
        var cts = PetopiaExtentions.CreateCancellationTokenSource();
        UIPetopiaExtionsion.ShowApiLoadingScreenWithCancel(this, cts);

        // Check server health
        bool serverHealth;
        try
        {
            serverHealth = await APIManager.Data.CheckServerHealthy();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            serverHealth = false;
        }
        if (!serverHealth)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowConfirm(this, "Cannot connect to server!\n Please try again later.", "Notice", null, true);
            return;
        }

        try
        {
            await SdkGuildHelper.ForgotAccount(cts.Token);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            // Recovery errors go through ShowException, while the other flows use
            // ShowExceptionLogin.
            UIPetopiaExtionsion.ShowException(this, ex);
        }
    }

    /// <summary>
    /// Raises OnLoginFailure first, then shows the banner message and every error border.
    /// </summary>
    private void LoginFailure()
    {
        OnLoginFailure?.Invoke();
        this.LoginInfo.Active(true, "Please enter valid Email/Password.");
        foreach (var border in borderError)
        {
            border.SetActive(true);
        }
    }

    private void ResetLoginError()
    {
        this.LoginInfo.Active(false, string.Empty);
        foreach (var border in borderError)
        {
            border.SetActive(false);
        }
    }

    #region Login
    private void LoginValueChange(string arg0)
    {
        ResetLoginError();
    }

    private void PasswordValueChange(string arg0)
    {
        ResetLoginError();
    }

    private void LoginClick()
    {
        // Strips whitespace the same way as the login request but does not lower-case, so an
        // account typed as only whitespace counts as empty.
        string strAccount = ipfLogin.text.Replace(" ", string.Empty).Replace("\t", string.Empty).Replace("\n", "");
        if (strAccount.Equals("")||ipfPassword.text.Equals(""))
        {
            LoginFailure();
            return;
        }

        // The email format is checked on the stripped text before any network call; an invalid
        // address gets a toast as well as the error display.
        if (!PetopiaExtentions.IsValidEmail(strAccount))
        {
            ToastNew.Show("Email Invalid", 1.5f);
            LoginFailure();
            return;
        }
        ProcessLoginEmailPassword().Forget();
    }

    /// <summary>
    /// Checks server health under the plain loading screen and then starts ProcessLoginSocial,
    /// which checks again under its own cancellable screen. An exception in this first check leaves
    /// isHealthy false, so the error dialog appears.
    /// </summary>
    public async void OnClickLoginSocial(string type)
    {
        bool isHealthy = false;
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            isHealthy = await APIManager.Data.CheckServerHealthy();
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        if (!isHealthy)
        {
            UIPetopiaExtionsion.ShowConfirm(this, "Cannot connect to server. Please try again later.", "Error", null, true);
            return;
        }
        ProcessLoginSocial(type).Forget();
    }

    #endregion
}

/// <summary>
/// Thin wrapper over the error banner; the text is looked up once among all children, inactive ones
/// included, and may be null.
/// </summary>
public class LoginInfo
{
    public GameObject info;
    public TextMeshProUGUI txtInfo;

    public LoginInfo(GameObject info)
    {
        this.info = info;
        txtInfo = info.GetComponentInChildren<TextMeshProUGUI>(true);
    }

    public void Active(bool isActive, string infoMessage)
    {
        info.SetActive(isActive);
        // A banner with no text child is still shown or hidden.
        if (txtInfo != null) txtInfo.text = infoMessage;
    }
}
