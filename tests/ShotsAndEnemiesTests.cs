// J22 to J29: shots, monsters, the monster generator and coins in scene 2 of the example.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ShotsAndEnemiesTests
{
    /// <summary>
    /// Lines counts literal occurrences of the text in Play.Log; Regex.Escape keeps brackets such
    /// as "[Explosion]" from being read as a pattern.
    /// </summary>
    private static int Lines(string text)
    {
        return Regex.Matches(Play.Log.ToString(), Regex.Escape(text)).Count;
    }

    /// <summary>
    /// Shoot spawns a "leaser1" laser right at the given point, so the hit comes from overlapping
    /// the target there, and sets its damage and shooter name.
    /// </summary>
    private static Laser Shoot(Vector3 at, float damage)
    {
        Laser laser = Play.Spawn("leaser1", at).GetComponent<Laser>();
        laser.SetDamage(damage, "Ann");
        return laser;
    }

    /// <summary>
    /// LVL is set through Scenes.Set right after spawning, and the engine steps once so the monster
    /// has run a frame at that level before the test looks at it.
    /// </summary>
    private static T Monster<T>(string prefab, Vector3 at, float level) where T : Component
    {
        T monster = Play.Spawn(prefab, at).GetComponent<T>();
        Scenes.Set(monster, "LVL", level);
        Engine.Step();
        return monster;
    }

    [Fact]
    public void ALaserHitsOrKillsLogsBothSidesAndGoesHalfASecondLater()
    {
        SpaceshipController ship = Play.Match(0, 1);
        SpaceshipMonster monster = Play.Live<SpaceshipMonster>();
        Laser laser = Shoot(monster.transform.position, 20);
        Play.Do("wait 0.1");
        Vector3 at = monster.transform.position;
        // The monster leaves the laser and comes back; health ending between 80 and 89 of 110
        // rules out a second 20-point hit, which would leave 70 or less.
        monster.transform.position += new Vector3(0, 100, 0);
        Play.Do("wait 0.1");
        monster.transform.position = at;
        Play.Do("wait 0.2");
        Assert.InRange(monster.health, 80f, 89f);
        Assert.Contains("Our monster Hitted by Ann Deal", Play.Log.ToString());
        Assert.Contains("SpaceshipMonster Take", ship.logs.text);
        // The laser still exists 0.4 seconds after the hit and is gone by 0.6.
        Assert.True(laser != null);
        Play.Do("wait 0.2");
        Assert.True(laser == null);

        // 1000 damage kills, which is logged both to the console and to the ship's log.
        Shoot(monster.transform.position, 1000);
        Play.Do("wait 0.1");
        Assert.Contains("Our monster Destroyed by Ann", Play.Log.ToString());
        Assert.Contains("SpaceshipMonster monster Destroy", ship.logs.text);

        // A laser carrying the ship's own name, placed on the ship, neither hurts it nor is used
        // up within a second.
        laser = Shoot(ship.transform.position, 20);
        Play.Do("wait 1");
        Assert.True(laser != null);
        Assert.Equal(ship.MaxHealth, ship.health);
    }

    [Fact]
    public void AMissileHomesOnItsTargetMeetsMissilesAndTimesOut()
    {
        SpaceshipController ship = Play.Match(0, 1);
        SpaceshipMonster monster = Play.Live<SpaceshipMonster>();
        // A missile 40 behind the monster homes on it and is gone within 1.2 seconds, taking 11 to
        // 20 health and spawning an explosion.
        var missile = Play.Spawn("Missile", monster.transform.position + new Vector3(0, 0, -40)).GetComponent<MilitaryMissile>();
        missile.SetMissileProperties(10, "Ann", monster.GetComponent<Fusion.NetworkObject>());
        Play.Do("wait 1.2");
        Assert.True(missile == null);
        Assert.InRange(monster.health, 110f - 20f, 110f - 11f);
        Assert.Contains("SpaceshipMonster took", ship.logs.text);
        Assert.True(GameObject.Find("Explosion(Clone)") != null);

        // Two targetless missiles at the same far point destroy each other within 0.1 seconds.
        var first = Play.Spawn("Missile", new Vector3(500, 500, 500)).GetComponent<MilitaryMissile>();
        var second = Play.Spawn("Missile", new Vector3(500, 500, 500)).GetComponent<MilitaryMissile>();
        Play.Do("wait 0.1");
        Assert.True(first == null && second == null);

        // A lone missile lives for about 30 seconds: present at 29.8, gone by 30.1.
        var lone = Play.Spawn("Missile", new Vector3(-500, 500, 500)).GetComponent<MilitaryMissile>();
        Play.Do("wait 29.8");
        Assert.True(lone != null);
        Play.Do("wait 0.3");
        Assert.True(lone == null);
    }

    [Fact]
    public void TheBigLaserHurtsAllButItsShooterEachIntervalUntilItsLifetimeEnds()
    {
        SpaceshipController ship = Play.Match(0, 1);
        StoneMonster stone = Monster<StoneMonster>("StoneMonster", ship.transform.position + new Vector3(0, 0, 50), 1);
        stone.health = 10000;
        // The stone's health is raised and its script disabled, so it neither moves, shoots nor
        // dies during the beam.
        stone.enabled = false;
        LaserForSerBigMagic beam = Play.Spawn("leaserBig", ship.transform.position).GetComponent<LaserForSerBigMagic>();
        // With SetDamage(0) the stone is still untouched at 0.9 seconds but has lost 800 to 1200
        // by 1.1, so the first hit comes about a second in.
        beam.SetDamage(0, "Ann");
        Play.Do("wait 0.9");
        Assert.Equal(10000f, stone.health);
        Play.Do("wait 0.2");
        Assert.InRange(stone.health, 8800f, 9200f);
        Assert.Equal(ship.MaxHealth, ship.health);
        // The beam is still alive at 9.9 seconds and gone by 10.1, and its shooter's ship is never
        // hurt.
        Play.Do("wait 8.8");
        Assert.True(beam != null);
        Play.Do("wait 0.2");
        Assert.True(beam == null);
    }

    [Fact]
    public void TheBigLaserOfATurnedShipHurtsAlongItsNoseAndNotAlongWorldZ()
    {
        SpaceshipController ship = Play.Match(0, 1);
        Play.Do("look 3 0 10");
        Assert.InRange(ship.transform.rotation.eulerAngles.y, 20f, 90f);
        SpaceshipMonster ahead = Play.Ahead(ship, 50);
        // After the turn one target sits along the ship's nose and the other along world Z from
        // the laser spawn point; only the first may lose health.
        StoneMonster alongZ = Monster<StoneMonster>("StoneMonster", ship.laserSpawnPoint.position + new Vector3(0, 0, 50), 1);
        ahead.enabled = alongZ.enabled = false;
        ahead.health = alongZ.health = 10000;
        Play.Do("key Z", "wait 1");
        Assert.InRange(ahead.health, 8700f, 9300f);
        Assert.Equal(10000f, alongZ.health);
    }

    [Fact]
    public void TheNuclearExplosionHurtsByDistanceBandEverySecondThenGoes()
    {
        Play.Match(0, 1);
        // The blast is placed at x -3000, away from the ship, with stones 10, 700, 1900 and 2500
        // above it.
        Vector3 centre = new Vector3(-3000, 0, 0);
        StoneMonster[] stones = new[] { 10f, 700f, 1900f, 2500f }.Select(d => Monster<StoneMonster>("StoneMonster", centre + new Vector3(0, d, 0), 1)).ToArray();
        foreach (StoneMonster stone in stones)
        {
            stone.health = 100000;
            stone.enabled = false;
        }
        GameObject explosion = Play.Spawn("NuclearExplosion", centre).gameObject;
        Play.Do("wait 0.1");
        // The first tick hurts less the further a stone is: 500 to 2490 at 10, 200 to 1500 at 700,
        // 50 to 150 at 1900, nothing at 2500.
        Assert.InRange(stones[0].health, 100000f - 2490f, 100000f - 500f);
        Assert.InRange(stones[1].health, 100000f - 1500f, 100000f - 200f);
        Assert.InRange(stones[2].health, 100000f - 150f, 100000f - 50f);
        Assert.Equal(100000f, stones[3].health);
        Play.Do("wait 4.7");
        // By 4.8 seconds five "[Explosion] Found" lines show a tick about every second, and the
        // 1900 stone has lost five times its band; the blast is gone by 5.1.
        Assert.Equal(5, Lines("[Explosion] Found"));
        Assert.InRange(stones[2].health, 100000f - 5 * 150f, 100000f - 5 * 50f);
        Assert.True(explosion != null);
        Play.Do("wait 0.3");
        Assert.True(explosion == null);
    }

    [Fact]
    public void AStoneMonsterChasesTheNearestShipShootsOnCooldownAndDropsCoinPairs()
    {
        SpaceshipController ship = Play.Match(0, 1);
        // The stone 100 ahead moves 20 to 22 toward the ship in a second, while the one 400 behind
        // stays put.
        Vector3 start = ship.transform.position + new Vector3(0, 0, 100);
        StoneMonster stone = Monster<StoneMonster>("StoneMonster", start, 1);
        StoneMonster far = Monster<StoneMonster>("StoneMonster", ship.transform.position + new Vector3(0, 0, -400), 1);
        Play.Do("wait 1");
        Assert.InRange(Vector3.Distance(stone.transform.position, start), 20f, 22f);
        Assert.Equal(ship.transform.position + new Vector3(0, 0, -400), far.transform.position);
        Assert.Equal("StoneMonster", stone.nameText.text);
        Assert.Equal("110.0", stone.healthText.text);
        // Within six more seconds the ship is detected once, hit by "Stone Monster LVL1", and 1 to
        // 3 attack lines are logged.
        Play.Do("wait 6");
        Assert.Single(Regex.Matches(ship.logs.text, "Monster Detected Our Spaceship"));
        Assert.Contains("Damage Taken from Stone Monster LVL1", ship.logs.text);
        Assert.InRange(Lines("StoneMonster is attacking the spaceship!"), 1, 3);
        // Taking the ship out of range and back logs a second detection, so detection is logged
        // again on each re-entry.
        Object.Destroy(far.gameObject);
        Vector3 back = ship.transform.position;
        ship.transform.position += new Vector3(0, 1000, 0);
        Play.Do("wait 0.1");
        ship.transform.position = back;
        Play.Do("wait 0.1");
        Assert.Equal(2, Regex.Matches(ship.logs.text, "Monster Detected Our Spaceship").Count);

        ship = Play.Match(0, 1);
        // A level-3 stone on the ship fires one laser: damage 15, its level in the shooter name,
        // scale 4 and speed 56.
        Monster<StoneMonster>("StoneMonster", ship.transform.position, 3);
        Laser shot = Object.FindObjectsOfType<Laser>().Single();
        Assert.Equal(15f, shot.damage);
        Assert.Equal("Stone Monster LVL3", shot.shooterName.ToString());
        Assert.Equal(new Vector3(4, 4, 4), shot.transform.localScale);
        Assert.Equal(56f, shot.GetComponent<Rigidbody>().velocity.magnitude, 2);

        // A level-5 kill drops 2 coins and a level-25 kill 4 more (6 in all); a second lethal hit
        // on the dying stone adds none, and it goes between 0.9 and 1.1 seconds later.
        Assert.True(Monster<StoneMonster>("StoneMonster", new Vector3(-4000, 0, 0), 5).TakeDamage(1000, "Ann"));
        Assert.Equal(2, Play.Count<Coin>());
        stone = Monster<StoneMonster>("StoneMonster", new Vector3(-6000, 0, 0), 25);
        stone.TakeDamage(1000, "Ann");
        Assert.Equal(6, Play.Count<Coin>());
        stone.TakeDamage(1000, "Ann");
        Assert.Equal(6, Play.Count<Coin>());
        Play.Do("wait 0.9");
        Assert.True(stone != null);
        Play.Do("wait 0.2");
        Assert.True(stone == null);
    }

    [Fact]
    public void ASpaceshipMonsterStartsAtFullHealthShootsByItsNumbersAndDropsOneCoin()
    {
        SpaceshipController ship = Play.Match(0, 1);
        SpaceshipMonster scene = Play.Live<SpaceshipMonster>();
        // The scene's monster starts at 110 with a full bar; a copy set to level 10 has 200 after
        // one step, still full.
        Assert.Equal(110f, scene.health);
        Assert.Equal(1f, scene.healthBarFill.fillAmount);
        SpaceshipMonster monster = Play.Live<Fusion.NetworkRunner>().Spawn(scene.gameObject, ship.transform.position, Quaternion.identity).GetComponent<SpaceshipMonster>();
        monster.LVL = 10;
        Engine.Step();
        Assert.Equal(200f, monster.health);
        Assert.Equal(1f, monster.healthBarFill.fillAmount);
        // The copy, spawned on the ship, fires a laser of damage 50 at speed 200 named
        // "SpaceshipMonster".
        Laser shot = Play.Live<Laser>();
        Assert.Equal(50f, shot.damage);
        Assert.Equal("SpaceshipMonster", shot.shooterName.ToString());
        Assert.Equal(200f, shot.GetComponent<Rigidbody>().velocity.magnitude, 2);
        Assert.Single(Regex.Matches(ship.logs.text, "Monster Detected Our Spaceship"));
        ship.transform.position += new Vector3(0, 1000, 0);
        Play.Do("wait 0.1");
        monster.transform.position = ship.transform.position;
        Play.Do("wait 0.1");
        Assert.Equal(2, Regex.Matches(ship.logs.text, "Monster Detected Our Spaceship").Count);
        // Both lethal hits return true, yet only one coin drops.
        Assert.True(monster.TakeDamage(1000, "Ann"));
        Assert.True(monster.TakeDamage(1000, "Ann"));
        Assert.Equal(1, Play.Count<Coin>());
    }

    [Fact]
    public void TheGeneratorSpawnsFourThenOneASpawnSecondWhileAShipIsInside()
    {
        // Without Play.Match the ship stays where it starts, inside the generator: 4 stones at
        // once, and a fifth within 1.1 seconds once spawnSecond is 1.
        Play.Scene(2);
        Assert.Equal(4, Play.Count<StoneMonster>());
        MonsterGeneratorlvl1 generator = Play.Live<MonsterGeneratorlvl1>();
        generator.spawnSecond = 1;
        Play.Do("wait 1.1");
        Assert.True(generator.isPlayerInside);
        Assert.Equal(5, Play.Count<StoneMonster>());

        // With the ship moved away by Play.Match, the generator adds nothing in 2 seconds.
        Play.Match(0, 1);
        Play.Live<MonsterGeneratorlvl1>().spawnSecond = 1;
        Play.Do("wait 2");
        Assert.Equal(4, Play.Count<StoneMonster>());
    }

    [Fact]
    public void ACoinSpinsAboutYAndIsTakenByAPlayerTaggedObject()
    {
        Play.Match(0, 1);
        Coin coin = Play.Spawn("Coin", new Vector3(-500, 0, 0)).GetComponent<Coin>();
        Play.Do("wait 0.5");
        Vector3 angles = coin.transform.rotation.eulerAngles;
        // In half a second the coin turns 49 to 52 degrees about Y, about 100 a second, with X
        // left at 0.
        Assert.InRange(angles.y, 49f, 52f);
        Assert.Equal(0f, angles.x, 2);
        // Any object tagged Player with a collider takes the coin within 0.1 seconds.
        var taker = new GameObject("Taker") { tag = "Player" };
        taker.AddComponent<Collider>();
        taker.transform.position = new Vector3(-500, 0, 0);
        Play.Do("wait 0.1");
        Assert.True(coin == null);
    }
}
