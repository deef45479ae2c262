// J30 to J33: chat, radar, name tags and event systems in scene 2 of the example.
using Fusion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests chat, radar markers, name tags and event systems in the networked scene. Other adds a
/// second player's ship, so features meant for every ship, or only the local one, can be checked
/// against a remote copy.
/// </summary>
public class SocialTests
{
    private static NetworkObject Other(string name)
    {
        // The ship belongs to player index 2 and sits at x -9000, far from the local ship; the
        // name is set in the spawn callback.
        return Play.Live<NetworkRunner>().Spawn(Play.Live<MyGame.PlayerSpawner>().Xwing1, new Vector3(-9000, 0, 0), Quaternion.identity, PlayerRef.FromIndex(2),
            (runner, spawned) => spawned.GetComponent<PlayerName>().NetworkPlayerName = name);
    }

    [Fact]
    public void ChatSendsTheJoinNoticeAndTypedLinesToEveryShipAndTheHistory()
    {
        Play.Scene(2, true, () =>
        {
            PlayerPrefs.SetString("PlayerName", "Ann");
            PlayerPrefs.SetFloat("SLVL", 1);
        });
        SpaceshipController ship = Play.Live<SpaceshipController>();
        // Joining alone writes the join notice to both the ship log and the chat history.
        Assert.Contains("Ann In Galaxy", ship.logs.text);
        Assert.Contains("Ann In Galaxy", Play.Do("show ChatManager.chatHistoryText"));
        Play.Do("wait 1");
        SpaceshipController other = Other("Bob").GetComponent<SpaceshipController>();
        Play.Do("type ChatManager.chatInputField hello", "click ChatManager.FireMessage");
        Assert.Contains("Ann : hello", ship.logs.text);
        Assert.Contains("Ann : hello", other.logs.text);
        Assert.EndsWith(" Ann : hello", Play.Do("show ChatManager.chatHistoryText"));
        Assert.Equal("", Play.Do("show ChatManager.chatInputField"));
        // Each send leaves one SendMsgToAllPlayer for about a second, and an empty input field
        // sends nothing.
        Assert.Equal(1, Play.Count<SendMsgToAllPlayer>());
        Play.Do("wait 1");
        Assert.Equal(0, Play.Count<SendMsgToAllPlayer>());
        Play.Do("click ChatManager.FireMessage");
        Assert.Equal(0, Play.Count<SendMsgToAllPlayer>());
    }

    [Fact]
    public void TheRadarMarksTheNearestObjectWithItsDistanceAndAim()
    {
        SpaceshipController ship = Play.Match(0, 1);
        // The missile is nearer than the monster, yet the marker is expected on the monster.
        Play.Spawn("Missile", ship.transform.position + new Vector3(0, 0, 50));
        SpaceshipMonster monster = Play.Ahead(ship, 100);
        // Disabling the monster stops its own updates, so it stays where it was placed.
        monster.enabled = false;
        Engine.Step();
        Transform marker = ship.transform.Find("RadarMarker(Clone)");
        RadarUI radar = ship.GetComponent<RadarUI>();
        // At 100 units dead ahead, the label reads 1000.00 KM, the marker sits 2 units above the
        // monster with scale Lerp(0.01, 1, 100/3000), about 0.043, and the aim sprite shows.
        Assert.Equal("SpaceshipMonster\n1000.00 KM", marker.GetComponentInChildren<Text>().text);
        Assert.True(Vector3.Distance(marker.position, monster.transform.position + Vector3.up * 2) < 0.01f);
        Assert.Equal(Mathf.Lerp(0.01f, 1f, 100f / 3000f), marker.localScale.x, 4);
        Assert.Same(radar.aimRadarSprite, marker.GetComponentInChildren<Image>().sprite);

        monster.transform.position = ship.transform.position + new Vector3(100, 0, 10);
        Engine.Step();
        // Offset 100 units sideways, the monster is no longer aimed at and the default sprite
        // returns.
        Assert.Same(radar.defaultRadarSprite, marker.GetComponentInChildren<Image>().sprite);

        monster.transform.position = ship.transform.position + new Vector3(4000, 0, 0);
        Engine.Step();
        // At 4000 units the marker is gone.
        Assert.True(ship.transform.Find("RadarMarker(Clone)") == null);
    }

    [Fact]
    public void TheNameTagShowsTheLocalNameAndAnotherPlayersOnSpawn()
    {
        Play.Match(0, 1);
        Assert.Equal("Ann", Play.Do("show PlayerName.playerNickNameTM"));
        NetworkObject other = Other("Bob");
        Assert.Equal("Bob", other.transform.Find("playerNickNameTM").GetComponent<TMPro.TextMeshPro>().text);
        Play.Live<PlayerName>().NetworkPlayerName = "Zed";
        Engine.Step();
        // A changed networked name reaches the tag after one step.
        Assert.Equal("Zed", Play.Do("show PlayerName.playerNickNameTM"));
    }

    [Fact]
    public void OnlyTheEventSystemUnderTheLocalPlayersShipStaysOn()
    {
        EventSystem lobby = null;
        PlayerPrefs.SetString("PlayerName", "Ann");
        PlayerPrefs.SetFloat("SLVL", 20);
        Play.Empty(() =>
        {
            Scenes.BuildMatch();
            lobby = new GameObject("Lobby").AddComponent<EventSystem>();
        });
        Engine.Step();
        // Passing true finds the ship's EventSystem even if its object is inactive.
        EventSystem ship = Play.Live<SpaceshipController>().GetComponentInChildren<EventSystem>(true);
        Assert.True(ship.gameObject.activeSelf);
        Assert.False(lobby.gameObject.activeSelf);

        Other("Bob");
        Engine.Step();
        // A remote ship joining leaves the local EventSystem on.
        Assert.True(ship.gameObject.activeSelf);
    }
}
