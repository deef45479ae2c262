// J13: scene 2 of the example starts the runner and the local player joins.
using System.Linq;
using Fusion;
using MyGame;
using UnityEngine;
using Xunit;

public class MatchJoinTests
{
    /// <summary>
    /// Join loads scene 0 through Play.Scene, which clears PlayerPrefs, then stores the ship choice
    /// and level and loads scene 2 directly, so each call starts from freshly cleared prefs.
    /// </summary>
    private static SpaceshipController Join(float choice, float level)
    {
        Play.Scene(0);
        PlayerPrefs.SetFloat("choosechar", choice);
        PlayerPrefs.SetFloat("SLVL", level);
        Engine.LoadScene(2);
        return Play.Live<SpaceshipController>();
    }

    [Fact]
    public void EachChoiceAndLevelSpawnsItsShipForTheLocalPlayer()
    {
        string[] types = { "Serenity", "Xwing", "Yamato" };
        foreach (int choice in new[] { 0, 1, 2 })
        {
            foreach (int level in new[] { 1, 20, 40, 60, 80, 100 })
            {
                SpaceshipController ship = Join(choice, level);
                // The ship is named after its prefab, so choice 1 at level 40 must give
                // "Xwing40(Clone)".
                Assert.Equal(types[choice] + level + "(Clone)", ship.name);
                Assert.True(ship.GetComponent<NetworkObject>().HasInputAuthority);
                Assert.Single(Object.FindObjectsOfType<SpaceshipController>());
            }
        }
        // A level outside the six listed (30) or a choice past 2 (3) both fall back to the generic
        // "Player" prefab.
        Assert.Equal("Player(Clone)", Join(1, 30).name);
        Assert.Equal("Player(Clone)", Join(3, 1).name);
    }

    [Fact]
    public void Serenity1GetsTheChatManagerUnderItsCanvas()
    {
        SpaceshipController ship = Join(0, 1);
        ChatManager chat = ship.GetComponentInChildren<ChatManager>();
        Assert.Equal("Canvas", chat.transform.parent.name);
        // The ChatManager is checked only on the level-1 Serenity; the level-20 one has none.
        Assert.Null(Join(0, 20).GetComponentInChildren<ChatManager>());
    }

    [Fact]
    public void AnotherPlayersJoinSpawnsNothing()
    {
        Join(2, 40);
        // A join reported for another player index, after the local join, must not add a second
        // ship.
        Play.Live<PlayerSpawner>().PlayerJoined(PlayerRef.FromIndex(2));
        Assert.Single(Object.FindObjectsOfType<SpaceshipController>());
    }
}
