// J1 to J7: the login screen, scene 0 of the example, against the game-server stand-in.
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void StartShowsTheLoginPageChecksTheVersionAndPutsBackTheSettings()
    {
        // The callback seeds saved settings and credentials that the login page puts back into its
        // sliders and input fields on start; the music stays stopped while the intro video shows
        // and starts when RemoveVideo is clicked.
        Play.Scene(0, true, () =>
        {
            PlayerPrefs.SetFloat("volumSlider", 0.3f);
            PlayerPrefs.SetFloat("MusicVolumeSlider", 0.6f);
            PlayerPrefs.SetInt("SelectedMusic", 0);
            PlayerPrefs.SetInt("SaveCredentials", 1);
            PlayerPrefs.SetString("Username", "ann@example.com");
            PlayerPrefs.SetString("Password", "pw");
        });
        Assert.Equal("you have latest version :)", Play.Do("wait 0.1", "show LoginManager.messageText"));
        Assert.Equal("active", Play.Do("show LoginManager.loginPage"));
        Assert.Equal("inactive", Play.Do("show LoginManager.registyPage"));
        Assert.Equal("active", Play.Do("show LoginManager.video"));
        Assert.Equal("inactive", Play.Do("show LoginManager.ESC"));
        Assert.Equal("0.3", Play.Do("show LoginManager.volumSlider"));
        Assert.Equal("0.6", Play.Do("show LoginManager.MusicVolumeSlider"));
        Assert.Equal("ann@example.com", Play.Do("show LoginManager.emailInput"));
        Assert.Equal("pw", Play.Do("show LoginManager.passwordInput"));
        Assert.Equal("stopped musicTrack1", Play.Do("show LoginManager.BGmusic"));
        Assert.Equal("playing musicTrack1", Play.Do("click LoginManager.RemoveVideo", "show LoginManager.BGmusic"));
    }

    [Fact]
    public void TheVersionCheckTellsAnOldGameAndAMissingServer()
    {
        Play.Server.Version = "2.0";
        Play.Scene(0);
        Play.Server.Version = Application.version;
        Assert.Equal("your game appears to be out of date :(", Play.Do("wait 0.1", "show LoginManager.messageText"));
        // Passing false starts the scene with no reachable server, and the page shows the stub's
        // connection error text.
        Play.Scene(0, false);
        Assert.Equal("Error: Cannot connect to destination host", Play.Do("wait 0.1", "show LoginManager.messageText"));
    }

    [Fact]
    public void LogInCopiesThePlayersDataAndLoadsTheLobby()
    {
        Play.Scene(0);
        Play.Register("bob@example.com", "pw", "Bob");
        var bob = Play.Server.Players["bob@example.com"];
        // Values written straight into the server's record are what the login copies into
        // PlayerPrefs; SLVL is not set there and still comes back as 1.
        bob["money"] = 500f;
        bob["choosechar"] = 2f;
        bob["DAMAGELVL"] = 3f;
        bob["AllShipBuyChecker"] = "2-1-1*";
        Assert.Equal("scene 1", Play.Do("type LoginManager.emailInput bob@example.com", "type LoginManager.passwordInput pw", "click LoginManager.OnLoginButtonClick"));
        Assert.Equal("Bob", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal(500f, PlayerPrefs.GetFloat("Money"));
        Assert.Equal(2f, PlayerPrefs.GetFloat("choosechar"));
        Assert.Equal(3f, PlayerPrefs.GetFloat("DAMAGELVL"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("SLVL"));
        Assert.Equal("2-1-1*", PlayerPrefs.GetString("AllShipBuyChecker"));
        Assert.False(PlayerPrefs.HasKey("Password"));
    }

    [Fact]
    public void LogInRefusesEmptyFieldsWrongCredentialsARefusedPlayerAndNoServer()
    {
        Play.Scene(0);
        Play.Register("cid@example.com", "pw", "Cid");
        // The checks run in order, email first, then password, then the server's answer, and the
        // Return key logs in as the button does.
        Assert.Equal("Email is empty", Play.Do("click LoginManager.OnLoginButtonClick", "show LoginManager.messageText"));
        Assert.Equal("Password is empty", Play.Do("type LoginManager.emailInput cid@example.com", "key Return", "show LoginManager.messageText"));
        Assert.Equal("Wrong email or password", Play.Do("type LoginManager.passwordInput nope", "key Return", "show LoginManager.messageText"));
        // With the right password typed, a record whose allowtoplay is 0 gets the same message as
        // a wrong password.
        Play.Server.Players["cid@example.com"]["allowtoplay"] = 0;
        Assert.Equal("Wrong email or password", Play.Do("type LoginManager.passwordInput pw", "key Return", "show LoginManager.messageText"));
        // Port 9 on the local host has no server, so the request fails to connect and the scene
        // stays 0; the environment variable is process-wide and stays set for later requests.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
        Assert.Equal("Error: Cannot connect to destination host", Play.Do("key Return", "show LoginManager.messageText"));
        Assert.Equal(0, Engine.scene);
    }

    [Fact]
    public void RegisterCreatesAPlayerWhoCanThenLogIn()
    {
        Play.Scene(0);
        Play.Register("dee@example.com", "pw", "Dee");
        // A successful registration switches back to the login page, and the new account can log
        // in at once.
        Assert.Equal("New User created successfully", Play.Do("show LoginManager.messageText"));
        Assert.Equal("active", Play.Do("show LoginManager.loginPage"));
        Assert.Equal("inactive", Play.Do("show LoginManager.registyPage"));
        Assert.Equal("scene 1", Play.Do("type LoginManager.emailInput dee@example.com", "type LoginManager.passwordInput pw", "key Return"));
        Assert.Equal("Dee", PlayerPrefs.GetString("PlayerName"));
    }

    [Fact]
    public void RegisterRefusesEachEmptyFieldUnmatchedPasswordsAndAKnownEmail()
    {
        Play.Scene(0);
        // Register checks email, password and player name for emptiness in that order, then
        // whether the two passwords match; none of these failures creates a player on the server.
        Assert.Equal("Email is Empty", Play.Do("click LoginManager.OnRegistyButtonClick", "show LoginManager.messageText"));
        Assert.Equal("Password is Empty", Play.Do("type LoginManager.RemailInput eve@example.com", "click LoginManager.OnRegistyButtonClick", "show LoginManager.messageText"));
        Play.Do("type LoginManager.RpasswordInput pw", "type LoginManager.confirmpasswordInput pw", "click LoginManager.OnRegistyButtonClick");
        Assert.Equal("Player Name is Empty", Play.Do("show LoginManager.messageText"));
        Assert.Equal("Passwords are not Matched", Play.Do("type LoginManager.confirmpasswordInput px", "click LoginManager.OnRegistyButtonClick", "show LoginManager.messageText"));
        Assert.False(Play.Server.Players.ContainsKey("eve@example.com"));
        Play.Register("eve@example.com", "pw", "Eve");
        // The second registration with the same email is refused by the server.
        Play.Register("eve@example.com", "pw", "Eve");
        Assert.Equal("This email is already registered", Play.Do("show LoginManager.messageText"));
    }

    [Fact]
    public void LogInAsGuest()
    {
        Play.Scene(0);
        // Guest login needs no server record: it names the player with a Guest prefix and starts
        // ship 0 at level 1 with 100 money.
        Assert.Equal("scene 1", Play.Do("click LoginManager.LoginAsGuest"));
        Assert.StartsWith("Guest", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("SLVL"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("choosechar"));
        Assert.Equal(100f, PlayerPrefs.GetFloat("Money"));
    }

    [Fact]
    public void MenusSwitchPagesTheEscMenuAndQuit()
    {
        Play.Scene(0);
        Assert.Equal("active", Play.Do("click LoginManager.GoToRegisty", "show LoginManager.registyPage"));
        Assert.Equal("inactive", Play.Do("show LoginManager.loginPage"));
        Assert.Equal("active", Play.Do("click LoginManager.GoToLogin", "show LoginManager.loginPage"));
        Assert.Equal("active", Play.Do("click LoginManager.gotoESC", "show LoginManager.ESC"));
        Assert.Equal("inactive", Play.Do("click LoginManager.backfromESC", "show LoginManager.ESC"));
        // While the intro video shows, the first Escape removes the video instead of opening the
        // menu, and the next Escape opens it.
        Assert.Equal("inactive", Play.Do("key Escape", "show LoginManager.ESC"));
        Assert.Equal("inactive", Play.Do("show LoginManager.video"));
        Assert.Equal("active", Play.Do("key Escape", "show LoginManager.ESC"));
        // From the login screen ChangeScene asks for scene 3, which the host has no builder for,
        // so LoadScene logs its error and the scene stays 0.
        Play.Do("click LoginManager.ChangeScene");
        Assert.Equal(0, Engine.scene);
        Assert.Contains("Scene with build index: 3", Play.Log.ToString());
        Assert.Equal("quit", Play.Do("click LoginManager.ExitGame"));
    }

    [Fact]
    public void SettingsChangeAndKeepVolumeMusicAndCredentials()
    {
        Play.Scene(0);
        // ChangeVolume copies the slider into AudioListener.volume and saves it under the slider's
        // key.
        Play.Do("type LoginManager.volumSlider 0.4", "click LoginManager.ChangeVolume");
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("volumSlider"));
        Assert.Equal("playing musicTrack1", Play.Do("click LoginManager.RemoveVideo", "type LoginManager.MusicDropdown 0", "show LoginManager.BGmusic"));
        Assert.Equal(0, PlayerPrefs.GetInt("SelectedMusic"));
        // The music index picks the track: 0 plays musicTrack1 and 1 plays musicTrack2.
        Assert.Equal("playing musicTrack2", Play.Do("click LoginManager.SelectMusicTrack 1", "show LoginManager.BGmusic"));
        // Moving the music slider changes the music source's volume and saves it at once, with no
        // button press.
        Play.Do("type LoginManager.MusicVolumeSlider 0.5");
        Assert.Equal(0.5f, Play.Live<LoginManager>().BGmusic.volume);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolumeSlider"));
        Play.Do("type LoginManager.saveCredentialsToggle on", "click LoginManager.SaveCredentials");
        Assert.Equal(1, PlayerPrefs.GetInt("SaveCredentials"));
        PlayerPrefs.SetString("Username", "ann@example.com");
        // Turning the toggle off and saving clears the flag and deletes the stored username.
        Play.Do("type LoginManager.saveCredentialsToggle off", "click LoginManager.SaveCredentials");
        Assert.Equal(0, PlayerPrefs.GetInt("SaveCredentials"));
        Assert.False(PlayerPrefs.HasKey("Username"));
    }

    [Fact]
    public void SpokenMessagesArePostedThenDownloadedAndPlayed()
    {
        Play.Scene(0);
        // Each spoken message is posted to the server, which records its text, then the audio is
        // fetched and played; the clip takes the name output from the URL's file name.
        Assert.Equal("playing output", Play.Do("click LoginManager.OnLoginButtonClick", "show LoginManager.audioSource"));
        Assert.Equal("Email is Empty", Play.Server.SpokenText);
        Play.Do("click LoginManager.LoginAsGuest");
        Assert.StartsWith("Welcome Guest", Play.Server.SpokenText);
        // The lobby, reached by the guest login, speaks its welcome the same way.
        Assert.Equal("playing output", Play.Do("show LoginManager1.audioSource"));

        Assert.Equal("playing output", Play.Do("add MP3Player", "show MP3Player.audioSource"));
        Play.Scene(0, false);
        // Clearing the log first means the error found below comes from this MP3Player alone.
        Play.Log.GetStringBuilder().Clear();
        // With no server the download fails, the source stays stopped and the connection error is
        // logged.
        Assert.Equal("stopped audioSource", Play.Do("add MP3Player", "show MP3Player.audioSource"));
        Assert.Contains("Error: Cannot connect to destination host", Play.Log.ToString());
    }
}
