/*
 * Runs the title screen: login and registration forms post to a web server, a version check runs
 * at start, an intro video holds back the background music, and master volume, music volume and
 * track choice persist in PlayerPrefs. Start first resets the player-stat PlayerPrefs keys, and a
 * successful login then overwrites them with server values before scene 1 loads. Validation
 * errors, failed logins and registration success are also posted to a text-to-speech endpoint,
 * whose audio is then downloaded and played through audioSource. All network work runs in
 * coroutines, so results arrive frames later and update messageText in whatever order requests
 * finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using TMPro;
using UnityEngine.Audio;


public class LoginManager : MonoBehaviour
{
    private string authenticateUrl = "https://game-server.example/pw/checkpass.php";
    private string CreateNewUserURL = "https://game-server.example/pw/CreateNewUser.php";
    /// <summary>
    /// Set to 1 by AuthenticateCoroutine when the login reply is empty or fails to parse; while it
    /// is 1 the second parse step there is skipped.
    /// </summary>
    private int CheckIfFail;
    private string CheckVersionURL = "https://game-server.example/pw/checkver.php";
    /// <summary>
    /// Text-to-speech endpoint that takes a "msg" field; a successful post is followed by
    /// downloading a fixed mp3 from the same server.
    /// </summary>
    private string MSGURL = "https://game-server.example/tts/tts.php";

    public Text moneyText;
    public Text messageText;
    public Text versionText;
    public InputField emailInput;
    public InputField passwordInput;
    public InputField RemailInput;
    public InputField RpasswordInput;
    public InputField confirmpasswordInput;
    public InputField playerNameInput;
    public InputField dateOfBirthInput;
    public GameObject loginPage;
    public GameObject video;
    public VideoPlayer videoPlayer;
    public GameObject registyPage;
    public AudioSource audioSource;

    public AudioSource BGmusic;
    /// <summary>
    /// Set once Update starts BGmusic after the intro video is hidden, so the music is started a
    /// single time.
    /// </summary>
    public bool isPlaying;
    public Toggle saveCredentialsToggle;


    /// <summary>
    /// Shape of the JSON the login endpoint returns; JsonUtility maps JSON keys to these field
    /// names, so renaming a field breaks that mapping, and keys missing from the reply leave fields
    /// at 0 or null.
    /// </summary>
    [System.Serializable]
    public class PlayerData
    {
        public string dob;
        public string regtime;
        public string regdate;
        /// <summary>
        /// Compared exactly against 1 and 2 after login; any other value is stored as 0.
        /// </summary>
        public float choosechar;
        public float SLVL;
        public float money;
        /// <summary>
        /// Only 1 lets a login proceed; 0, a missing key or any other value is treated like a wrong
        /// password.
        /// </summary>
        public int allowtoplay;
        public string position;
        public string playername;
        public float LASERLVL;
        public float MAXHPLVL;
        public float SPEEDLVL;
        public float DAMAGELVL;
        public float ENERGYLVL;
        public float LASERSPEEDLVL;
        public float RELODINGLVL;
        public string AllShipBuyChecker;
    }
    public PlayerData playerData;
    public GameObject ESC;

    [SerializeField]
    private Slider volumSlider;

    [SerializeField]
    private Slider MusicVolumeSlider;
    
    /// <summary>
    /// 0 selects musicTrack1 and 1 selects musicTrack2; any other value leaves BGmusic.clip as it
    /// was.
    /// </summary>
    private int selectedMusic;

    public AudioClip musicTrack1;
    public AudioClip musicTrack2;
    public TMP_Dropdown MusicDropdown;
    
    /// <summary>
    /// Restores music volume (default 1) and track (default 1, the second track) and starts
    /// playback. In Start this runs after the slider listener is added, so on a first run Start
    /// sets the slider to 0, then this sets it to 1; that change fires the listener, which writes 1
    /// back to PlayerPrefs.
    /// </summary>
    public void LoadMusic()
    {
        MusicVolumeSlider.value = PlayerPrefs.GetFloat("MusicVolumeSlider", 1.0f);
        
        selectedMusic = PlayerPrefs.GetInt("SelectedMusic", 1);

        BGmusic.volume = MusicVolumeSlider.value;
        MusicDropdown.value = selectedMusic;
        PlaySelectedMusic();  
    }
    
    public void OnMusicDropdownValueChanged(int MusicNum)
    {
        SelectMusicTrack(MusicNum);
    }
    
    public void SelectMusicTrack(int trackNumber)
    {
        selectedMusic = trackNumber;
        PlaySelectedMusic();
        SaveMusic();
    }

    /// <summary>
    /// Music starts here only when the intro video is hidden; otherwise Update starts it once the
    /// video goes away.
    /// </summary>
    private void PlaySelectedMusic()
    {
        if (selectedMusic == 0)
        {
            BGmusic.clip = musicTrack1; 
        }
        else if (selectedMusic == 1)
        {
            BGmusic.clip = musicTrack2; 
        }
        
        BGmusic.loop = true;
        
        if (!video.activeSelf)
        {
            BGmusic.Play();
        }
    }
    
    /// <summary>
    /// Unlike Save, this flushes PlayerPrefs to disk straight away.
    /// </summary>
    public void SaveMusic()
    {
        PlayerPrefs.SetFloat("MusicVolumeSlider", MusicVolumeSlider.value);
        PlayerPrefs.SetInt("SelectedMusic", selectedMusic);
        PlayerPrefs.Save();
    }

    
    
    
     /// <summary>
     /// AudioListener.volume scales every sound in the scene, including the spoken messages, not
     /// just BGmusic.
     /// </summary>
     public void ChangeVolume()
    {
        AudioListener.volume = volumSlider.value;
        Save();
    }

    /// <summary>
    /// Writes the key without calling PlayerPrefs.Save, so the value is flushed only when
    /// PlayerPrefs is saved elsewhere or the application quits.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetFloat("volumSlider", volumSlider.value);
    }

    /// <summary>
    /// Sets only the slider's value, defaulting to 1; it does not itself change
    /// AudioListener.volume.
    /// </summary>
    public void Load()
    {
        volumSlider.value = PlayerPrefs.GetFloat("volumSlider", 1f);
    }


    public void LoginAsGuest()
    {
        // Random.Range with ints excludes the upper bound, so names run from Guest1 to Guest9998.
        // Stat keys not set here keep the zeros written in Start.
        PlayerPrefs.SetString("PlayerName", "Guest" + UnityEngine.Random.Range(1, 9999).ToString());
        PlayerPrefs.SetFloat("SLVL", 1);
        PlayerPrefs.SetFloat("choosechar", 0);
        PlayerPrefs.SetFloat("Money", 100);
        SceneManager.LoadScene(1);
    }

    public void gotoESC()
    {
        ESC.SetActive(true);
    }

    public void backfromESC()
    {
        ESC.SetActive(false);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void OnLoginButtonClick()
    {
        string email = emailInput.text;
        string password = passwordInput.text;


        Authenticate(email, password);

    }
    public void OnRegistyButtonClick()
    {
        string email = RemailInput.text;
        string password = RpasswordInput.text;
        string confirmpassword = confirmpasswordInput.text;
        string playername = playerNameInput.text;
        string dateofbirth = dateOfBirthInput.text;


        Registery(email, password, confirmpassword, playername, dateofbirth);

    }
    /// <summary>
    /// Clearing the stat keys first means any path into scene 1 other than a successful login, such
    /// as LoginAsGuest, sees zeros and level 1 rather than values from an earlier session.
    /// </summary>
    private void Start()
    {
        ESC.SetActive(false);

        PlayerPrefs.SetString("PlayerName", "");
        PlayerPrefs.SetFloat("Money", 0);
        PlayerPrefs.SetFloat("LASERLVL", 0);
        PlayerPrefs.SetFloat("MAXHPLVL", 0);
        PlayerPrefs.SetFloat("SPEEDLVL", 0);
        PlayerPrefs.SetFloat("LASERSPEEDLVL", 0);

        PlayerPrefs.SetFloat("DAMAGELVL", 0);
        PlayerPrefs.SetFloat("ENERGYLVL", 0);
        PlayerPrefs.SetFloat("RELODINGLVL", 0);
        PlayerPrefs.SetFloat("SLVL", 1);
        PlayerPrefs.SetFloat("choosechar", 0);


        DisplayCurrentVersion();
        loginPage.SetActive(true);
        video.SetActive(true);
        registyPage.SetActive(false);
        // The version check runs asynchronously, and its messages can replace whatever
        // Authenticate has shown in the meantime.
        StartCoroutine(CheckVersion());

        Load();

        // مثال: قراءة قيمة من PlayerPrefs مع إعطاء قيمة افتراضية
         float savedVolume = PlayerPrefs.GetFloat("MusicVolumeSlider", 0.0f); // قيمة افتراضية هي 0.0f إذا لم يتم العثور على قيمة
        MusicVolumeSlider.value = savedVolume; // تعيين القيمة المحفوظة إلى الـ Slider
        BGmusic.volume = savedVolume;

        MusicVolumeSlider.onValueChanged.AddListener((float value) => {
            BGmusic.volume = value;
            PlayerPrefs.SetFloat("MusicVolumeSlider", value);
            PlayerPrefs.Save();
        });


        // Remembered credentials are filled in only when the toggle was saved as on.
        bool savedToggle = PlayerPrefs.GetInt("SaveCredentials", 0) == 1;
        saveCredentialsToggle.isOn = savedToggle;

        if (savedToggle)
        {
            string savedUsername = PlayerPrefs.GetString("Username", "");
            string savedPassword = PlayerPrefs.GetString("Password", "");
            emailInput.text = savedUsername;
            passwordInput.text = savedPassword;
        }

        LoadMusic();
        
        // Added after LoadMusic, so setting the dropdown value there does not run SelectMusicTrack
        // through this listener.
        MusicDropdown.onValueChanged.AddListener(OnMusicDropdownValueChanged);
    }

    /// <summary>
    /// Turning the toggle on only records the flag; the username and password themselves are stored
    /// on the next successful login. Turning it off deletes any stored pair.
    /// </summary>
    public void SaveCredentials()
    {
        if (saveCredentialsToggle.isOn)
        {
            PlayerPrefs.SetInt("SaveCredentials", 1);
        }
        else
        {
            PlayerPrefs.DeleteKey("Username");
            PlayerPrefs.DeleteKey("Password");
            PlayerPrefs.SetInt("SaveCredentials", 0);
        }

        PlayerPrefs.Save(); 
    }
    /// <summary>
    /// Escape is checked twice in order: the GetKeyDown test runs before the held-key test hides
    /// the video, so the first Escape during the video only skips it, and a later press opens the
    /// ESC panel.
    /// </summary>
    private void Update()
    {
        
        Debug.Log(PlayerPrefs.GetFloat("SLVL"));

        if (!video.activeSelf && !isPlaying)
        {
            BGmusic.Play();
            isPlaying = true;
        }

        if (Input.GetKeyDown(KeyCode.Escape) && !video.activeSelf)
        {
            ESC.SetActive(true);
            Debug.Log("The video GameObject is inactive.");
        }
        if (Input.GetKey(KeyCode.Escape))
        {
            video.SetActive(false);
            videoPlayer.Stop();
        }

        // Return skips the video and submits the login fields regardless of which page is showing.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            videoPlayer.Stop();
            video.SetActive(false);
            string email = emailInput.text;
            string password = passwordInput.text;


            Authenticate(email, password);
        }
    }

    public void ChangeScene()
    {
        SceneManager.LoadScene(3);
    }

    /// <summary>
    /// Hiding the video is what lets Update start the background music.
    /// </summary>
    public void RemoveVideo()
    {
        video.SetActive(false);
        videoPlayer.Stop();
    }

    public void GoToRegisty()
    {
        loginPage.SetActive(false);
        registyPage.SetActive(true);
    }
    public void GoToLogin()
    {
        loginPage.SetActive(true);
        registyPage.SetActive(false);
    }


    /// <summary>
    /// Empty fields stop here with a shown and spoken message; no request is sent.
    /// </summary>
    public void Authenticate(string email, string password)
    {
        if (string.IsNullOrEmpty(email))
        {
            UpdateMessage("Email is empty");
            StartCoroutine(SaveCurrentText("Email is Empty"));
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            UpdateMessage("Password is empty");
            StartCoroutine(SaveCurrentText("Password is Empty"));
            return;
        }

        StartCoroutine(AuthenticateCoroutine(email, password));
    }

    /// <summary>
    /// Checks run in order and the first failure wins; an empty confirmation reports "Password is
    /// Empty", and the date of birth is sent without any check.
    /// </summary>
    public void Registery(string email, string password, string confirmpassword, string playername, string dateofbirth)
    {
        if (string.IsNullOrEmpty(email))
        {
            UpdateMessage("Email is Empty");
            StartCoroutine(SaveCurrentText("Email is Empty"));
            return;
        }

        if (string.IsNullOrEmpty(password))
        {
            UpdateMessage("Password is Empty");
            StartCoroutine(SaveCurrentText("Password is Empty"));
            return;
        }

        if (string.IsNullOrEmpty(confirmpassword))
        {
            UpdateMessage("Password is Empty");
            StartCoroutine(SaveCurrentText("Password is Empty"));
            return;
        }
        if (confirmpassword != password)
        {
            UpdateMessage("Passwords are not Matched");
            StartCoroutine(SaveCurrentText("Passwords are not Matched"));
            return;
        }

        if (string.IsNullOrEmpty(playername))
        {
            UpdateMessage("Player Name is Empty");
            StartCoroutine(SaveCurrentText("Player Name is Empty"));
            return;
        }
        StartCoroutine(RegisterNewPlayerContinu(email, password, playername, dateofbirth));
    }


    private void UpdateMessage(string message)
    {
        if (messageText != null)
        {
            messageText.text = message;
        }
    }

    private void DisplayCurrentVersion()
    {
        if (versionText != null)
        {
            versionText.text = "Version: " + Application.version;
        }
    }

    private IEnumerator AuthenticateCoroutine(string email, string password)
    {
        UpdateMessage("Logging...");
        WWWForm form = new WWWForm();
        form.AddField("EmailPost", email);
        form.AddField("PasswordPost", password);

        using (UnityWebRequest www = UnityWebRequest.Post(authenticateUrl, form))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // تحقق من أن النص المستلم ليس null أو فارغ
                string json = www.downloadHandler.text;

                if (string.IsNullOrEmpty(json))
                {
                    UpdateMessage("Wrong email or password");
                    Debug.LogError("JSON string is null or empty.");
                    yield return new WaitForSeconds(0.1f);
                    CheckIfFail = 1;
                }

                try
                {
                    playerData = JsonUtility.FromJson<PlayerData>(json);

                    // تأكد من أن playerData ليس null
                    if (playerData == null)
                    {
                        UpdateMessage("Wrong email or password");
                        Debug.LogError("Failed to deserialize JSON. The JSON might be empty or malformed.");
                        CheckIfFail = 1;
                    }
                }
                catch (System.ArgumentException e)
                {
                    UpdateMessage("Wrong email or password");
                    Debug.LogError("Error deserializing JSON: " + e.Message);
                    CheckIfFail = 1;
                }
                
                if (CheckIfFail != 1)
                {
                    playerData = JsonUtility.FromJson<PlayerData>(json);
                }

                if (string.IsNullOrEmpty(json))
                {
                    Debug.LogError("JSON string is null or empty.");
                    UpdateMessage("Wrong email or password");
                }

                if (playerData == null)
                {
                    UpdateMessage("Wrong email or password");
                    StartCoroutine(SaveCurrentText("Wrong email or password"));
                }
                else
                {
                    // A parsed reply with allowtoplay other than 1 falls to the else branch and is
                    // reported like a wrong password.
                    if (playerData.allowtoplay == 1)
                    {
                        // Credentials are taken from the input fields, not the method's
                        // parameters; both login paths pass those same fields.
                        if (saveCredentialsToggle.isOn)
                        {
                            PlayerPrefs.SetString("Username", emailInput.text);
                            PlayerPrefs.SetString("Password", passwordInput.text);
                        }
                        PlayerPrefs.SetString("PlayerName", playerData.playername);
                        PlayerPrefs.SetFloat("Money", playerData.money);
                        PlayerPrefs.SetFloat("LASERLVL", playerData.LASERLVL);
                        PlayerPrefs.SetFloat("MAXHPLVL", playerData.MAXHPLVL);
                        PlayerPrefs.SetFloat("SPEEDLVL", playerData.SPEEDLVL);
                        PlayerPrefs.SetFloat("LASERSPEEDLVL", playerData.LASERSPEEDLVL);

                        PlayerPrefs.SetFloat("DAMAGELVL", playerData.DAMAGELVL);
                        PlayerPrefs.SetFloat("ENERGYLVL", playerData.ENERGYLVL);
                        PlayerPrefs.SetFloat("RELODINGLVL", playerData.RELODINGLVL);
                        PlayerPrefs.SetString("AllShipBuyChecker", playerData.AllShipBuyChecker);

                        if (playerData.choosechar == 1)
                        {
                            PlayerPrefs.SetFloat("choosechar", 1);
                        }
                        else if (playerData.choosechar == 2)
                        {
                            PlayerPrefs.SetFloat("choosechar", 2);
                        }
                        else
                        {
                            PlayerPrefs.SetFloat("choosechar", 0);
                        }
                        // A server level of 0 is stored as 1, the same starting level Start sets.
                        if(playerData.SLVL == 0)
                        {
                            PlayerPrefs.SetFloat("SLVL", 1);
                        }
                        else
                        {
                            PlayerPrefs.SetFloat("SLVL", playerData.SLVL);
                        }
                        // Scene loading happens only after every PlayerPrefs key above is written,
                        // so scene 1 reads this account's values.
                        SceneManager.LoadScene(1);
                    }
                    else
                    {
                        UpdateMessage("Wrong email or password");
                        StartCoroutine(SaveCurrentText("Wrong email or password"));
                    }
                }
            }
            else
            {
                UpdateMessage("Error: " + www.error);
            }
        }

    }

    /// <summary>
    /// The server's reply is shown verbatim; only the exact text "New User created successfully"
    /// switches back to the login page, and any other reply leaves the registration page open.
    /// </summary>
    private IEnumerator RegisterNewPlayerContinu(string email, string password, string playername, string dateofbirth)
    {
        UpdateMessage("Saving...");
        WWWForm form = new WWWForm();
        form.AddField("EmailPost", email);
        form.AddField("PasswordPost", password);
        form.AddField("playernamePost", playername);
        form.AddField("dateofbirthPost", dateofbirth);

        using (UnityWebRequest www = UnityWebRequest.Post(CreateNewUserURL, form))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                UpdateMessage(www.downloadHandler.text);
                if (www.downloadHandler.text == "New User created successfully")
                {
                    StartCoroutine(SaveCurrentText("New User created successfully. Please type username and password to login"));
                    registyPage.SetActive(false);
                    loginPage.SetActive(true);
                }
            }
            else
            {
                UpdateMessage("Error: " + www.error);
            }
        }

    }
    /// <summary>
    /// The raw reply is shown and then replaced at once; it must equal Application.version
    /// character for character, so a trailing space or newline counts as out of date.
    /// </summary>
    private IEnumerator CheckVersion()
    {
        UpdateMessage("Checking Version...");
        WWWForm form = new WWWForm();
        form.AddField("EmailPost", "email");

        using (UnityWebRequest www = UnityWebRequest.Post(CheckVersionURL, form))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                UpdateMessage(www.downloadHandler.text);
                if (www.downloadHandler.text == Application.version)
                {
                    UpdateMessage("you have latest version :)");
                }
                else
                {
                    UpdateMessage("your game appears to be out of date :(");
                }
            }
            else
            {
                UpdateMessage("Error: " + www.error);
            }
        }
    }
    /// <summary>
    /// On success the fixed mp3 location is fetched and played; a failure replaces the on-screen
    /// message with the error, hiding the message that was being spoken.
    /// </summary>
    private IEnumerator SaveCurrentText(string txt)
    {

        WWWForm form = new WWWForm();
        form.AddField("msg", txt);

        using (UnityWebRequest www = UnityWebRequest.Post(MSGURL, form))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                StartCoroutine(DownloadAndPlayMP3("https://game-server.example/tts/output.mp3"));
            }
            else
            {
                UpdateMessage("Error: " + www.error);
            }
        }
    }

    /// <summary>
    /// Each download replaces audioSource.clip and restarts playback, so a newer message cuts off
    /// one still playing; failures are only logged.
    /// </summary>
    IEnumerator DownloadAndPlayMP3(string url)
    {
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
        {
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(www.error);
            }
            else
            {
                AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
                audioSource.clip = clip;
                audioSource.Play();
            }
        }
    }


}
