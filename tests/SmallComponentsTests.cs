// J34: the small components, each put into a running scene of the example with `add`, as a user does.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test loads an example scene, adds one component with the same `add` command a user types,
/// drives it with type, click, key and wait commands, and checks either what the last `show` prints
/// or the live component itself.
/// </summary>
public class SmallComponentsTests
{
    [Fact]
    public void CustomDebugKeepsAndShowsTheHistory()
    {
        Play.Scene(0);
        // The two logged lines come back joined by a newline, in the order they were logged.
        Assert.Equal("hello\nagain", Play.Do("add CustomDebug", "click CustomDebug.Log hello", "click CustomDebug.Log again", "show CustomDebug.logs"));
    }

    [Fact]
    public void DropdownSampleShowsThePicksOrAnError()
    {
        Play.Scene(0);
        // A value of -1 on the placeholder dropdown counts as no selection, so the button writes
        // the error instead of the picks.
        Assert.Equal("Error: Please make a selection", Play.Do("add DropdownSample", "type DropdownSample.dropdownWithPlaceholder -1",
            "click DropdownSample.OnButtonClick", "show DropdownSample.text"));
        // No scene is reloaded, so this acts on the component added above; the expected text lists
        // the dropdown without a placeholder first.
        Assert.Equal("Selected values:\n2 - 1", Play.Do("type DropdownSample.dropdownWithoutPlaceholder 2", "type DropdownSample.dropdownWithPlaceholder 1",
            "click DropdownSample.OnButtonClick", "show DropdownSample.text"));
    }

    [Fact]
    public void SoundManagerKeepsTheVolume()
    {
        // The callback stores the volume preference before the scene is built, so the slider
        // already shows 0.6 when the component is added.
        Play.Scene(0, true, () => PlayerPrefs.SetFloat("volumSlider", 0.6f));
        Assert.Equal("0.6", Play.Do("add SoundManager", "show SoundManager.volumSlider"));
        Assert.Equal("0.3", Play.Do("type SoundManager.volumSlider 0.3", "click SoundManager.ChangeVolume", "show PlayerPrefs.volumSlider"));
        // ChangeVolume both saves the slider value and applies it to the global listener volume.
        Assert.Equal(0.3f, AudioListener.volume);
    }

    [Fact]
    public void SetCanvasCameraMovesAnOverlayCanvasToTheMainCamera()
    {
        Play.Scene(0);
        Assert.Equal("ScreenSpaceOverlay", Play.Do("add SetCanvasCamera", "show SetCanvasCamera.radarCanvas.renderMode"));
        // Scene 0 has no main camera, so the canvas keeps its overlay mode and only a log message
        // is written.
        Assert.Contains("No main camera found!", Play.Log.ToString());

        Play.Scene(2);
        Assert.Equal("ScreenSpaceCamera", Play.Do("add SetCanvasCamera", "show SetCanvasCamera.radarCanvas.renderMode"));
        // Assert.Same requires the canvas to use the very Camera on the ship's player camera
        // object.
        Assert.Same(Play.Live<SpaceshipController>().playerCamera.GetComponent<Camera>(), Play.Live<SetCanvasCamera>().radarCanvas.worldCamera);
    }

    [Fact]
    public void LookAtCameraFacesTheLocalShipsCamera()
    {
        Play.Scene(2);
        Play.Do("add LookAtCamera");
        Transform facing = Play.Live<LookAtCamera>().transform;
        Vector3 toCamera = Play.Live<SpaceshipController>().playerCamera.transform.position - facing.position;
        // Forward must point away from the camera, matching the negated direction to it within
        // 0.001.
        Assert.True(Vector3.Distance(facing.forward, -toCamera.normalized) < 0.001f);
    }

    [Fact]
    public void RotateObjectTurns()
    {
        Play.Scene(0);
        Play.Do("add RotateObject", "wait 1");
        Vector3 angles = Play.Live<RotateObject>().transform.rotation.eulerAngles;
        // After one second each Euler angle must fall in a band a few degrees wide.
        Assert.InRange(angles.x, 8f, 12f);
        Assert.InRange(angles.y, 19f, 24f);
        Assert.InRange(angles.z, 4f, 9f);
    }

    [Fact]
    public void SpaceshipPushesForwardOnSpace()
    {
        Play.Scene(2);
        // The ship must end with x and y still zero, having moved only along z.
        Assert.Equal("Spaceship (0.00, 0.00, 5.90)", Play.Do("add Rigidbody NetworkObject Spaceship", "key Space 50", "list Spaceship"));
    }

    [Fact]
    public void DebugManagerOnlyHoldsItsText()
    {
        Play.Scene(2);
        Play.Do("add DebugManager");
        Play.Live<DebugManager>().logsText.text = "kept";
        Assert.Equal("kept", Play.Do("wait 0.1", "show DebugManager.logsText"));
    }
}
