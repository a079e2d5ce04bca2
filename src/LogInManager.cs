/*
 * Checks the login screen's fields, posts them as a form to the server's sign_up or log_in
 * address, and on success copies the returned account into LeaderboardManager, PlayerManager and
 * the main menu. Start attaches SignUp and LogIn to the screen's buttons, and both use SendAccount
 * for the request and the reply. A network error or a refused reply goes to the alert panel and
 * leaves the login panel open. After a success it starts the leaderboard fetch and waits for the
 * achievements before it reads the donated total from them.
 */
using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// Signs the player up or in on the game server and fills the main menu with the account.
/// </summary>
public class LogInManager : MonoBehaviour
{
    public static LogInManager _instance;

    // Base address of the game server; the start sets it from its settings.
    public static string serverPath = "http://127.0.0.1:8080/";

    public string userName;
    public UILoginScren loginScreen;

    /// <summary>
    /// These addresses are built once, when the instance is created, from serverPath at that
    /// moment, so a later change to serverPath does not reach them.
    /// </summary>
    private string signUpAPI = serverPath + "sign_up";
    private string logInAPI = serverPath + "log_in";

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        loginScreen.signUpButton.onClick.AddListener(SignUp);
        loginScreen.logInButton.onClick.AddListener(LogIn);
    }

    public void SignUp()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        // The name and email are trimmed before the check but the password is not, so a password
        // made only of spaces passes.
        if (loginScreen.userName.text.Trim() == string.Empty || loginScreen.email.text.Trim() == string.Empty || loginScreen.password.text == string.Empty)
        {
            AlertManager._instance.ShowError("Please fill in all the fields.");
        }
        else if (loginScreen.password.text != loginScreen.conPassword.text)
        {
            AlertManager._instance.ShowError("Passwords do not match.");
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("username", loginScreen.userName.text.Trim());
            form.AddField("email", loginScreen.email.text.Trim());
            form.AddField("password", loginScreen.password.text);
            StartCoroutine(SendAccount(signUpAPI, form));
        }
    }

    public void LogIn()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        if (loginScreen.emailLogIn.text.Trim() == string.Empty || loginScreen.passwordLogIn.text == string.Empty)
        {
            AlertManager._instance.ShowError("Please fill in all the fields.");
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("email", loginScreen.emailLogIn.text.Trim());
            form.AddField("password", loginScreen.passwordLogIn.text);
            StartCoroutine(SendAccount(logInAPI, form));
        }
    }

    IEnumerator SendAccount(string url, WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;

        if (www.error != null)
        {
            AlertManager._instance.ShowError(www.error);
            yield break;
        }

        JsonData json = JsonMapper.ToObject(www.text);
        // The status is compared as text, so a reply with the number 1 and a reply with the string
        // "1" both count as success.
        if (json["status"].ToString() != "1")
        {
            AlertManager._instance.ShowError(json["message"].ToString());
            yield break;
        }

        JsonData user = json["result"];
        userName = user["username"].ToString();
        // The id and chips values must be whole numbers in text form, or int.Parse throws and the
        // coroutine stops before the menu is filled.
        LeaderboardManager._instance.uid = int.Parse(user["id"].ToString());
        LeaderboardManager._instance.userImageUrl = user["profileimage"].ToString();
        PlayerManager.Instance.playerTotalChips = int.Parse(user["chips"].ToString());
        UIManager.Instance.userName.text = userName;
        UIManager.Instance.userChips.text = PlayerManager.Instance.playerTotalChips.ToString();
        UIManager.Instance.loginPanel.SetActive(false);

        // This coroutine is started but not awaited, so it runs at the same time as the
        // achievement fetch.
        LeaderboardManager._instance.StartCoroutine(LeaderboardManager._instance.GetLeaderBoardByUID());
        yield return AchivementManager._instance.StartCoroutine(AchivementManager._instance.GetUserAchivement());

        // The server keeps what the player gave to charity with the donation achievement.
        LeaderboardManager._instance.totalCharity = AchivementManager._instance.allAchivements[(int)AchivementManager.AchivementType.CalculateDonatedCoins].value;
    }

    public void UpdatePicture(string imgPath)
    {
        StartCoroutine(LoadPicture(imgPath));
    }

    IEnumerator LoadPicture(string imgPath)
    {
        WWW www = new WWW(imgPath);
        yield return www;

        if (www.error == null)
        {
            // The sprite covers the whole texture, with its pivot at the lower-left corner; a
            // failed load leaves the old picture in place.
            UIManager.Instance.profileImage.sprite = Sprite.Create(www.texture, new Rect(Vector2.zero, new Vector2(www.texture.width, www.texture.height)), Vector2.zero);
        }
    }
}
