// J8 to J12: the lobby, scene 1 of the example, against the game-server stand-in.
using UnityEngine;
using Xunit;

public class LobbyTests
{
    /// <summary>
    /// Opens scene 1 with the server up and PlayerPrefs filled by the callback; the first test
    /// shows the lobby's start reading them back, so Lobby(1, 20, 300) means ship choice 1, level
    /// 20 and 300 money.
    /// </summary>
    private static void Lobby(float choice, float level, float money)
    {
        Play.Scene(1, true, () =>
        {
            PlayerPrefs.SetString("PlayerName", "Ann");
            PlayerPrefs.SetFloat("choosechar", choice);
            PlayerPrefs.SetFloat("SLVL", level);
            PlayerPrefs.SetFloat("Money", money);
            PlayerPrefs.SetFloat("DAMAGELVL", 2);
        });
    }

    /// <summary>
    /// Choice 1 at level 20 shows the X-wing's level-20 panels and turns Serenity's level-1 panel
    /// off; a skill's next level costs 20 plus 10 times its level, here 20 + 10 × 2 = 40.
    /// </summary>
    [Fact]
    public void StartWelcomesThePlayerAndShowsTheSavedShipMoneyAndSkills()
    {
        Lobby(1, 20, 300);
        Assert.Equal("Welcome Ann", Play.Do("show LoginManager1.messageText"));
        Assert.Equal("Welcome Ann", Play.Server.SpokenText);
        Assert.Equal("1 X-wing", Play.Do("show LoginManager1.dropdown"));
        Assert.Equal("active", Play.Do("show LoginManager1.Xwing20"));
        Assert.Equal("active", Play.Do("show LoginManager1.SXwing20"));
        Assert.Equal("inactive", Play.Do("show LoginManager1.SSerenity1"));
        Assert.Equal("300.0", Play.Do("show LoginManager1.moneyText"));
        Assert.Equal("2", Play.Do("show LoginManager1.DAMAGELVLt"));
        Assert.Equal("40", Play.Do("show LoginManager1.DAMAGELVLcoin"));
    }

    /// <summary>
    /// Ship 2 at level 40 is Yamato; with 100 money its 4000 price is shown and only Buy is
    /// enabled, while choice 0 at level 1 counts as already bought with no purchase record, so
    /// Select is enabled.
    /// </summary>
    [Fact]
    public void PickingAShipShowsItStoresItAndTellsWhetherItIsBought()
    {
        Lobby(0, 1, 100);
        Play.Do("type LoginManager1.dropdown 2", "click LoginManager1.LVL40Pressed");
        Assert.Equal("active", Play.Do("show LoginManager1.Yamato40"));
        Assert.Equal("inactive", Play.Do("show LoginManager1.Serenity1"));
        Assert.StartsWith("Spaceship Name: Yamato", Play.Do("show LoginManager1.SpaceshipDetails"));
        Assert.Equal(2f, PlayerPrefs.GetFloat("choosechar"));
        Assert.Equal(40f, PlayerPrefs.GetFloat("SLVL"));
        Assert.Equal("Buy Now \r\n4000 Coins", Play.Do("show LoginManager1.BuyText"));
        Assert.Equal("interactable", Play.Do("show LoginManager1.Buy"));
        Assert.Equal("not interactable", Play.Do("show LoginManager1.Select"));
        Play.Do("type LoginManager1.dropdown 0", "click LoginManager1.LVL1Pressed");
        Assert.Equal("Already Purchased", Play.Do("show LoginManager1.BuyText"));
        Assert.Equal("interactable", Play.Do("show LoginManager1.Select"));
    }

    [Fact]
    public void BuyingAShipTakesItsPriceMarksItAndSavesOnlyWithEnoughMoney()
    {
        Play.LoggedIn("fay@example.com", "Fay", 5000);
        Play.Do("type LoginManager1.dropdown 2", "click LoginManager1.LVL40Pressed", "click LoginManager1.BuyNowPressed");
        // 5000 less Yamato's 4000 leaves 1000, saved both in PlayerPrefs and in the server's
        // record, which a later login copies back.
        Assert.Equal(1000f, PlayerPrefs.GetFloat("Money"));
        Assert.Contains("2-40-1", PlayerPrefs.GetString("AllShipBuyChecker"));
        Assert.Equal("Already Purchased", Play.Do("show LoginManager1.BuyText"));
        var saved = Play.Server.Players["fay@example.com"];
        Assert.Equal(1000f, saved["money"]);
        Assert.Contains("2-40-1", (string)saved["AllShipBuyChecker"]);

        // Level 100 is not bought with the 1000 left: the money stays, the pick is stored with a
        // trailing 0 as 2-100-0, and Buy stays enabled.
        Play.Do("click LoginManager1.LVL100Pressed", "click LoginManager1.BuyNowPressed");
        Assert.Equal(1000f, PlayerPrefs.GetFloat("Money"));
        Assert.Contains("2-100-0", PlayerPrefs.GetString("AllShipBuyChecker"));
        Assert.Equal("interactable", Play.Do("show LoginManager1.Buy"));
    }

    [Fact]
    public void EachSkillCostsTwentyPlusTenALevelAndIsSaved()
    {
        Play.LoggedIn("gus@example.com", "Gus", 1000);
        string[] skills = { "DAMAGELVL", "LASERLVL", "MAXHPLVL", "LASERSPEEDLVL", "SPEEDLVL", "ENERGYLVL", "RELODINGLVL" };
        string[] buttons = { "AddDAMAGELVL", "AddLASERLVL", "AddMAXHPLVL", "LASERSPEEDLVL", "SPEEDLVL", "ENERGYLVL", "RELODINGLVL" };
        float money = 1000;
        for (int i = 0; i < skills.Length; i++)
        {
            // Two clicks raise a skill from 0 to 2, costing 20 + 10 × 0 and then 20 + 10 × 1, so
            // 50 a round and 1000 − 7 × 50 = 650 after all seven.
            Play.Do("click LoginManager1." + buttons[i], "click LoginManager1." + buttons[i]);
            money -= 20 + 30;
            Assert.Equal(2f, PlayerPrefs.GetFloat(skills[i]));
            Assert.Equal(money, PlayerPrefs.GetFloat("Money"));
            Assert.Equal(2f, Play.Server.Players["gus@example.com"][skills[i]]);
        }
        Assert.Equal(money, Play.Server.Players["gus@example.com"]["money"]);

        // DAMAGELVL is now 2, so its next level costs 20 + 10 × 2 = 40; with 39 the click changes
        // neither the level nor the money.
        PlayerPrefs.SetFloat("Money", 39);
        Play.Do("click LoginManager1.AddDAMAGELVL");
        Assert.Equal(2f, PlayerPrefs.GetFloat("DAMAGELVL"));
        Assert.Equal(39f, PlayerPrefs.GetFloat("Money"));
    }

    [Fact]
    public void PanelsSettingsAndTheWayToTheMatch()
    {
        Lobby(0, 1, 100);
        Play.Do("click LoginManager1.GoToSpaceshipSelection");
        Assert.Equal("active", Play.Do("show LoginManager1.SpaceshipSelection"));
        Assert.Equal("inactive", Play.Do("show LoginManager1.Lobby"));
        // Choosing level 60 of ship 1 and confirming returns to the lobby with that ship's panel
        // shown.
        Play.Do("type LoginManager1.dropdown 1", "click LoginManager1.LVL60Pressed", "click LoginManager1.SelectedSpaceship");
        Assert.Equal("active", Play.Do("show LoginManager1.Lobby"));
        Assert.Equal("active", Play.Do("show LoginManager1.SXwing60"));
        Assert.Equal("inactive", Play.Do("show LoginManager1.SSerenity1"));
        Assert.Equal("active", Play.Do("key Escape", "show LoginManager1.ESC"));
        Assert.Equal("inactive", Play.Do("click LoginManager1.backfromESC", "show LoginManager1.ESC"));
        Play.Do("type LoginManager1.volumSlider 0.7", "click LoginManager1.ChangeVolume", "type LoginManager1.MusicDropdown 0");
        Assert.Equal(0.7f, AudioListener.volume);
        Assert.Equal("playing musicTrack1", Play.Do("show LoginManager1.BGmusic"));
        // ChangeScene goes to the match, scene 2, where the player's ship is listed under the
        // saved name Ann.
        Assert.Equal("scene 2", Play.Do("click LoginManager1.ChangeScene"));
        Assert.StartsWith("Ann (", Play.Do("list SpaceshipController"));
    }

    [Fact]
    public void ARegisteredPlayersShipAndSkillAreKeptByTheServer()
    {
        // The server keeps a registered player's purchases: after loading the login scene and
        // logging in again, 980 is 3000 less the X-wing's level-20 price and 20 for the first
        // MAXHP level, which puts that price at 2000.
        Play.LoggedIn("hal@example.com", "Hal", 3000);
        Play.Do("type LoginManager1.dropdown 1", "click LoginManager1.LVL20Pressed", "click LoginManager1.BuyNowPressed",
            "click LoginManager1.SelectedSpaceship", "click LoginManager1.AddMAXHPLVL");
        Play.Scene(0);
        Play.Do("type LoginManager.emailInput hal@example.com", "type LoginManager.passwordInput pw", "key Return");
        Assert.Equal(1, Engine.scene);
        Assert.Equal(980f, PlayerPrefs.GetFloat("Money"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("choosechar"));
        Assert.Equal(20f, PlayerPrefs.GetFloat("SLVL"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("MAXHPLVL"));
        Assert.Contains("1-20-1", PlayerPrefs.GetString("AllShipBuyChecker"));
        Assert.Equal("active", Play.Do("show LoginManager1.SXwing20"));
    }
}
