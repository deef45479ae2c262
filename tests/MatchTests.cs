// J14 to J21: the player's ship in scene 2 of the example.
using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;

public class MatchTests
{
    private static float Number(string shown)
    {
        return float.Parse(shown, System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void TheShipTakesItsStatsAndNameFromTheSavedLevels()
    {
        // Keys and values alternate here; Play.Match writes each pair as a float PlayerPrefs
        // entry, so the list needs an even length and a number after every key.
        object[] levels = { "MAXHPLVL", 1, "SPEEDLVL", 5, "LASERSPEEDLVL", 2, "DAMAGELVL", 3, "ENERGYLVL", 1, "RELODINGLVL", 10 };
        SpaceshipController ship = Play.Match(1, 20, "Ann", levels);
        Assert.Equal("Ann", ship.name);
        Assert.Equal("Ann", ship.NetworkPlayerName.ToString());
        Assert.Equal(500f, ship.MaxHealth);
        // Health is compared to one decimal place, since Play.Match steps the engine once before
        // returning.
        Assert.Equal(500f, ship.health, 1);
        // The show command returns a field printed as text, so these numbers are compared as
        // strings.
        Assert.Equal("2", Play.Do("show SpaceshipController.forceMagnitude"));
        Assert.Equal("230", Play.Do("show SpaceshipController.laserSpeed"));
        Assert.Equal("203", Play.Do("show SpaceshipController.laserDamage"));
        Assert.Equal(301f, ship.MaxEnergy);
        Assert.Equal(9f, ship.reloadTime);
        Assert.Equal("active", Play.Do("show SpaceshipController.playerCamera"));
        Assert.Equal("playing musicTrack2", Play.Do("show SpaceshipController.BGmusic"));

        // The same saved levels give 2300 max health on choice 0 against 500 on choice 1, so max
        // health also depends on the ship.
        Assert.Equal(2300f, Play.Match(0, 20, "Ann", levels).MaxHealth);
        // Choice 2 with the same levels changes force to 2.25 and laser damage to 403.
        Play.Match(2, 20, "Ann", levels);
        Assert.Equal("2.25", Play.Do("show SpaceshipController.forceMagnitude"));
        Assert.Equal("403", Play.Do("show SpaceshipController.laserDamage"));

        NetworkRunner runner = Play.Live<NetworkRunner>();
        // A ship spawned with input authority for player index 2 stands for another player; after
        // one step its camera must be off while the local one stays active.
        NetworkObject other = runner.Spawn(Play.Live<MyGame.PlayerSpawner>().Xwing1, Vector3.zero, Quaternion.identity, PlayerRef.FromIndex(2));
        Engine.Step();
        Assert.False(other.GetComponent<SpaceshipController>().playerCamera.activeSelf);
    }

    [Fact]
    public void KeysTouchAreasAndTheMouseFlyTheShip()
    {
        SpaceshipController ship = Play.Match(0, 1);
        Rigidbody body = ship.GetComponent<Rigidbody>();
        var moves = new (string, Vector3)[] { ("W", Vector3.forward), ("S", -Vector3.forward), ("A", -Vector3.right), ("D", Vector3.right), ("Q", Vector3.up), ("E", -Vector3.up) };
        foreach (var (key, direction) in moves)
        {
            // Velocity is zeroed before each key, so the velocity left after it must be within
            // 0.01 of a unit vector along that key's axis.
            body.velocity = Vector3.zero;
            Play.Do("key " + key + " 50");
            Assert.True(Vector3.Distance(body.velocity, direction) < 0.01f, key);
        }
        // After these moves the speed label shows 100 KM/h.
        Assert.Equal("Speed: 100 KM/h", Play.Do("show SpaceshipController.speedText"));

        body.velocity = Vector3.zero;
        float energy = ship.energy;
        // R gives forward velocity 2, twice a plain W, and costs more than 0.2 energy.
        Play.Do("key R 50");
        Assert.True(Vector3.Distance(body.velocity, Vector3.forward * 2) < 0.01f);
        Assert.True(ship.energy < energy - 0.2f);

        body.velocity = Vector3.zero;
        // A mouse press at (100, 400) gives forward speed 1 and one at (1600, 100) gives 2, so the
        // pressed position decides the speed.
        Play.Do("mouse 100 400 0 50");
        Assert.True(Vector3.Distance(body.velocity, Vector3.forward) < 0.01f);
        body.velocity = Vector3.zero;
        Play.Do("mouse 1600 100 0 50");
        Assert.True(Vector3.Distance(body.velocity, Vector3.forward * 2) < 0.01f);

        // A positive first look value must turn the yaw to between 1 and 180 degrees.
        Play.Do("look 10 0 20");
        Assert.InRange(ship.transform.rotation.eulerAngles.y, 1f, 180f);
    }

    [Fact]
    public void FireShootsTheLevelsLaserThenWaitsForTheReload()
    {
        // RELODINGLVL 10 gives the reload time of 9 seen in the stats test.
        SpaceshipController ship = Play.Match(0, 20, "Ann", "RELODINGLVL", 10);
        float energy = ship.energy;
        Play.Do("key F");
        Laser laser = Play.Live<Laser>();
        // The laser prefab is picked by level: level 20 gives "leaser20(Clone)" and level 100
        // gives "leaser100(Clone)" below.
        Assert.Equal("leaser20(Clone)", laser.name);
        Assert.Equal(200f, laser.damage);
        Assert.Equal("Ann", laser.shooterName.ToString());
        // The shot flies along the ship's nose at speed 110.
        Assert.True(Vector3.Distance(laser.GetComponent<Rigidbody>().velocity, ship.transform.forward * 110f) < 0.01f);
        Assert.True(ship.energy < energy - 1f);
        // Right after a shot the red label counts down from the 9-second reload, so it reads 8 and
        // a fraction.
        Assert.StartsWith("<color=red>Reloading : 8.", Play.Do("show SpaceshipController.RelodingTimeCool"));
        // A second F during the reload must spawn nothing: the laser count stays 1.
        Play.Do("mouse 2100 100 0 1", "key F");
        Assert.Equal(1, Play.Count<Laser>());
        // Once the 9 seconds have passed, the label turns green at 9.0.
        Assert.StartsWith("<color=green>Reloading : 9.0", Play.Do("wait 9", "show SpaceshipController.RelodingTimeCool"));

        Play.Match(2, 100);
        Play.Do("key F");
        Assert.Equal("leaser100(Clone)", Play.Live<Laser>().name);
    }

    [Fact]
    public void XwingFiresHomingMissilesByLevelOnlyAtARadarTarget()
    {
        SpaceshipController ship = Play.Match(1, 40);
        Play.Do("key F");
        // With no monster in radar range, F fires no missile and only logs that no target was
        // found.
        Assert.Equal(0, Play.Count<MilitaryMissile>());
        Assert.Contains("No target found in range", Play.Log.ToString());

        // A monster is put 200 ahead and the cooldown cleared, so whatever the failed press left
        // cannot block this one.
        Play.Ahead(ship, 200);
        ship.cooldown = 0;
        Play.Do("key F");
        MilitaryMissile[] missiles = Object.FindObjectsOfType<MilitaryMissile>();
        // Level 40 fires 4 missiles of damage 410 each, and the cooldown restarts at the full
        // reload time; level 100 fires 20 below.
        Assert.Equal(4, missiles.Length);
        Assert.All(missiles, m => Assert.Equal(10f + 400f, m.damage));
        Assert.InRange(ship.cooldown, ship.reloadTime - 0.1f, ship.reloadTime);

        ship = Play.Match(1, 100);
        Play.Ahead(ship, 200);
        Play.Do("key F");
        Assert.Equal(20, Play.Count<MilitaryMissile>());
    }

    [Fact]
    public void TheSkillIsSerenitysBeamOrYamatosMissileWithItsOwnCooldown()
    {
        // On Serenity, Z spawns a beam of damage 1010 and sets a skill cooldown of about 100.
        SpaceshipController ship = Play.Match(0, 1);
        Play.Do("key Z");
        LaserForSerBigMagic beam = Play.Live<LaserForSerBigMagic>();
        Assert.Equal(1010f, beam.damageAmount);
        Assert.Equal("Ann", beam.shooterName);
        Assert.Equal(100f, ship.cooldownSkill, 0);
        // A second Z during that cooldown must not add another beam.
        Play.Do("mouse 2100 600 2 1", "key Z");
        Assert.Equal(1, Play.Count<LaserForSerBigMagic>());

        // Yamato's skill needs a target ahead and fires one "MissileYamato" of damage 5020.
        ship = Play.Match(2, 1);
        Play.Ahead(ship, 200);
        Play.Do("key Z");
        MilitaryMissile missile = Play.Live<MilitaryMissile>();
        Assert.Equal("MissileYamato(Clone)", missile.name);
        Assert.Equal(5020f, missile.damage);

        // The Xwing has no skill: Z spawns neither a beam nor a missile.
        Play.Match(1, 1);
        Play.Do("key Z");
        Assert.Equal(0, Play.Count<LaserForSerBigMagic>() + Play.Count<MilitaryMissile>());
    }

    [Fact]
    public void DamageIsLoggedLowersHealthAndExplodes()
    {
        // TakeDamage returns false while the ship survives; the 30 damage takes the level-1 Xwing
        // from 110 to 80, so the bar fills 80/110, about 0.727.
        SpaceshipController ship = Play.Match(1, 1);
        Assert.False(ship.TakeDamage(30f, "Rex"));
        Assert.Contains("Damage Taken from Rex Dealt 30.0", ship.logs.text);
        Assert.Equal(80f, ship.health);
        Assert.Equal(80f / 110f, ship.healthBarFill.fillAmount, 3);
        Assert.True(ship.DamagedRecived.isPlaying);
        // Each hit spawns one networked "Explosion" object.
        Assert.Equal(1, Object.FindObjectsOfType<NetworkObject>().Count(o => o.name == "Explosion(Clone)"));

        // 75 more damage leaves 5 health, which climbs to between 5.8 and 6 during the 1.2-second
        // wait while the alarm and low-health sounds play.
        ship.TakeDamage(75f, "Rex");
        Play.Do("wait 1.2");
        Assert.True(ship.alarmSound.isPlaying);
        Assert.True(ship.LowHP.isPlaying);
        Assert.InRange(ship.health, 5.8f, 6f);

        // Energy dropped to 10 must start the low-energy sound within 0.1 seconds.
        ship.energy = 10f;
        Play.Do("wait 0.1");
        Assert.True(ship.LowEneregy.isPlaying);
    }

    [Fact]
    public void DeathDropsSixCoinsShowsGameOverAndLeavesTheMatch()
    {
        // A lethal hit returns true, drops six coins, logs the kill and shows the game-over panel.
        SpaceshipController ship = Play.Match(0, 1);
        Assert.True(ship.TakeDamage(1000f, "Rex"));
        Assert.Equal(6, Play.Count<Coin>());
        Assert.Contains("Ann has been destroyed by Rex", ship.logs.text);
        Assert.Equal("active", Play.Do("show SpaceshipController.gameOver"));
        NetworkRunner runner = Play.Live<NetworkRunner>();
        // The wait command returns the scene then loaded: five seconds after death scene 1 is back
        // and the runner has stopped.
        Assert.Equal("scene 1", Play.Do("wait 5"));
        Assert.False(runner.IsRunning);

        // With the name "Guest42" the same death leads to scene 0 instead.
        Play.Match(0, 1, "Guest42").TakeDamage(1000f, "Rex");
        Assert.Equal("scene 0", Play.Do("wait 5"));

        // Running out of energy also ends the match, back in scene 1 after 1.5 seconds.
        Play.Match(0, 1).energy = 0;
        Assert.Equal("scene 1", Play.Do("wait 1.5"));
    }

    [Fact]
    public void ACoinTouchedByTheShipAddsTenToThirtyCoins()
    {
        // Starting from 50 money, a coin spawned on the ship is taken within 0.1 seconds and
        // leaves 60 to 80, that is 10 to 30 more, written back to the Money pref and shown with
        // one decimal.
        SpaceshipController ship = Play.Match(0, 1, "Ann", "Money", 50);
        Play.Live<NetworkRunner>().Spawn(ship.coinPrefab, ship.transform.position, Quaternion.identity);
        Play.Do("wait 0.1");
        Assert.Equal(0, Play.Count<Coin>());
        Assert.InRange(ship.Coins, 60f, 80f);
        Assert.Equal(ship.Coins, PlayerPrefs.GetFloat("Money"));
        Assert.Equal(ship.Coins.ToString("F1"), Play.Do("show SpaceshipController.CoinText"));
        Assert.Contains("We Got", ship.logs.text);
    }

    [Fact]
    public void TheProgressIsSavedToTheServerEverySaveInterval()
    {
        // The player logs in through scene 0, picks ship 2 at level 20 in scene 1 and enters the
        // match, whose ship is then moved away from the monsters.
        Play.LoggedIn("ivy@example.com", "Ivy", 100);
        Play.Do("type LoginManager1.dropdown 2", "click LoginManager1.LVL20Pressed", "click LoginManager1.ChangeScene");
        SpaceshipController ship = Play.Live<SpaceshipController>();
        ship.transform.position = new Vector3(10000, 0, 0);
        // The Money pref is changed only after the match starts, so a saved 77 shows that the save
        // reads the pref when it runs.
        PlayerPrefs.SetFloat("Money", 77);
        var saved = Play.Server.Players["ivy@example.com"];
        // The server's SLVL is reset to 1 so that a save can be seen: none in the first 59
        // seconds, then within 1.2 more SLVL 20, choosechar 2 and money 77.
        saved["SLVL"] = 1f;
        Play.Do("wait 59");
        Assert.Equal(1f, saved["SLVL"]);
        Play.Do("wait 1.2");
        Assert.Equal(20f, saved["SLVL"]);
        Assert.Equal(2f, saved["choosechar"]);
        Assert.Equal(77f, saved["money"]);
        Assert.Contains("Data Saved", ship.logs.text);
    }

    [Fact]
    public void TheEscMenuSettingsAndTheWayBackToTheLobby()
    {
        // Escape opens the menu and unlocks the cursor.
        SpaceshipController ship = Play.Match(0, 1);
        Assert.Equal("active", Play.Do("key Escape", "show SpaceshipController.ESC"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // The sound slider applies to AudioListener.volume, the music slider only to the BGmusic
        // source; both take effect on their click.
        Play.Do("type SpaceshipController.volumSlider 0.2", "click SpaceshipController.ChangeVolume");
        Assert.Equal(0.2f, AudioListener.volume);
        Play.Do("type SpaceshipController.MusicVolumeSlider 0.3", "click SpaceshipController.ChangeMusicVolume");
        Assert.Equal(0.3f, ship.BGmusic.volume);
        // Picking music entry 0 switches to track 1 without any click.
        Assert.Equal("playing musicTrack1", Play.Do("type SpaceshipController.MusicDropdown 0", "show SpaceshipController.BGmusic"));
        Assert.Equal("0.5", Play.Do("type SpaceshipController.LookSensitivitySlider 0.5", "click SpaceshipController.UpdateLookSensitivity", "show SpaceshipController.lookSensitivity"));
        // backfromESC hides the menu; backToLobby goes to scene 1, or to scene 0 under the name
        // "Guest7".
        Assert.Equal("inactive", Play.Do("click SpaceshipController.backfromESC", "show SpaceshipController.ESC"));
        Assert.Equal("scene 1", Play.Do("click SpaceshipController.backToLobby"));

        Play.Match(0, 1, "Guest7");
        Assert.Equal("scene 0", Play.Do("click SpaceshipController.backToLobby"));
    }
}
