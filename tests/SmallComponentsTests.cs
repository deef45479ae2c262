// J34: the small components, each put on a GameObject of an empty scene and stepped through frames.
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SmallComponentsTests
{
    [Fact]
    public void CustomDebugKeepsAndShowsTheHistory()
    {
        CustomDebug debug = null;
        Play.Empty(() => debug = new GameObject("Debug").AddComponent<CustomDebug>());
        Assert.Contains("Logs Text is not assigned", Play.Log.ToString());
        debug.Log("one");
        debug.logs = new GameObject("Logs").AddComponent<Text>();
        debug.Log("two");
        Assert.Equal("one\ntwo", debug.logs.text);
    }

    [Fact]
    public void DropdownSampleShowsThePicksOrAnError()
    {
        DropdownSample sample = null;
        TMP_Dropdown without = null, with = null;
        TextMeshProUGUI label = null;
        Play.Empty(() =>
        {
            sample = new GameObject("Sample").AddComponent<DropdownSample>();
            without = sample.gameObject.AddComponent<TMP_Dropdown>();
            with = new GameObject("Placeholder").AddComponent<TMP_Dropdown>();
            label = sample.gameObject.AddComponent<TextMeshProUGUI>();
        });
        Scenes.Set(sample, "text", label);
        Scenes.Set(sample, "dropdownWithoutPlaceholder", without);
        Scenes.Set(sample, "dropdownWithPlaceholder", with);
        with.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", label.text);
        without.value = 2;
        with.value = 0;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 0", label.text);
    }

    [Fact]
    public void SoundManagerKeepsTheVolume()
    {
        SoundManager sound = null;
        Slider slider = null;
        Play.Empty(() =>
        {
            sound = new GameObject("Sound").AddComponent<SoundManager>();
            slider = sound.gameObject.AddComponent<Slider>();
            Scenes.Set(sound, "volumSlider", slider);
        });
        PlayerPrefs.DeleteKey("volumSlider");
        Engine.Step();
        Assert.Equal(1f, slider.value);
        slider.value = 0.25f;
        sound.ChangeVolume();
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("volumSlider"));
    }

    [Fact]
    public void SetCanvasCameraMovesAnOverlayCanvasToTheMainCamera()
    {
        Canvas canvas = null;
        Play.Empty(() => canvas = new GameObject("Radar").AddComponent<SetCanvasCamera>().radarCanvas = new GameObject("Canvas").AddComponent<Canvas>());
        Engine.Step();
        Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
        Assert.Contains("No main camera found!", Play.Log.ToString());

        Camera camera = null;
        Play.Empty(() =>
        {
            canvas = new GameObject("Radar").AddComponent<SetCanvasCamera>().radarCanvas = new GameObject("Canvas").AddComponent<Canvas>();
            camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        });
        Engine.Step();
        Assert.Equal(RenderMode.ScreenSpaceCamera, canvas.renderMode);
        Assert.Same(camera, canvas.worldCamera);
    }

    [Fact]
    public void LookAtCameraFacesTheCamera()
    {
        Transform tag = null;
        Play.Empty(() =>
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(10, 0, 0);
            tag = new GameObject("Tag").AddComponent<LookAtCamera>().transform;
        });
        Engine.Step();
        Assert.True(Vector3.Distance(tag.forward, Vector3.right) < 0.001f);
    }

    [Fact]
    public void RotateObjectTurns()
    {
        Transform turning = null;
        Play.Empty(() => turning = new GameObject("Rock").AddComponent<RotateObject>().transform);
        Engine.Run(1f);
        Assert.InRange(turning.rotation.eulerAngles.y, 18f, 22f);
    }

    [Fact]
    public void SpaceshipPushesForwardOnSpace()
    {
        Rigidbody body = null;
        Play.Empty(() =>
        {
            body = new GameObject("Ship").AddComponent<Rigidbody>();
            body.gameObject.AddComponent<NetworkObject>();
            body.gameObject.AddComponent<Spaceship>();
            new GameObject("Runner").AddComponent<NetworkRunner>().StartGame();
        });
        Play.Do("key Space 50");
        Assert.InRange(body.velocity.z, 9.9f, 10.1f);
        Assert.True(body.transform.position.z > 4f);
    }

    [Fact]
    public void DebugManagerOnlyHoldsItsText()
    {
        DebugManager debug = null;
        Play.Empty(() =>
        {
            debug = new GameObject("Debug").AddComponent<DebugManager>();
            debug.logsText = debug.gameObject.AddComponent<Text>();
            debug.logsText.text = "kept";
        });
        Engine.Run(0.1f);
        Assert.Equal("kept", debug.logsText.text);
    }
}
