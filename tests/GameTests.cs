/*
 * Checks the example's gameplay screens: control selection, pedals and brakes, the saved control
 * type, first-launch coins, the achievement panel, screenshots and the new-car tag. A second Start
 * in the same test launches again in the same data folder, so PlayerPrefs and saved files carry
 * over as they would at a restart. Screenshot sizes are read from the PNG files with BigGustave.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using BigGustave;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest
{
    [Fact]
    public void ControlSelectionSlidesClosedShowsTheDefaultAndTakesThePedals()
    {
        Start();
        var selection = Scene("ControlSelection").transform;
        Assert.Equal(new Vector3(0, -400, 0), selection.localPosition);
        Assert.True(Scene("ShowControlSelectionImage").activeSelf);
        Assert.True(Scene("AccelerometerControls").activeSelf);
        Assert.Equal(ControlTypes.Accelerometer, Get<CarController>("Car").ControlType);

        Tap("ShowController");
        // Tap runs until idle, so the slide from y -400 to y 100 has finished before the position
        // is read.
        Assert.Equal(new Vector3(0, 100, 0), selection.localPosition);
        Assert.True(Scene("HideControlSelectionImage").activeSelf);
        Assert.False(Scene("ShowControlSelectionImage").activeSelf);

        Tap("AcceleratePress");
        Assert.True(AccelerationIndicator.Static.isAccelerationPressed);
        Tap("AccelerateRelease");
        Assert.False(AccelerationIndicator.Static.isAccelerationPressed);

        CarController.actualSpeed = 2.01f;
        Tap("BrakePress");
        // At a speed of 2.01 the brake press is ignored, and at 2.02 it takes effect, so the
        // threshold lies between the two.
        Assert.False(Contoller.IsBrakesOn);
        CarController.actualSpeed = 2.02f;
        Tap("BrakePress");
        Assert.True(Contoller.IsBrakesOn);
        Tap("BrakeRelease");
        Assert.False(Contoller.IsBrakesOn);
    }

    [Theory]
    [InlineData("Accelerometer", ControlTypes.Accelerometer, "AccelerometerControls")]
    [InlineData("Buttons", ControlTypes.Buttons, "ButtonControls")]
    [InlineData("Steering", ControlTypes.Steering, "SteeringControls")]
    public void SelectedControlIsSetOnTheCarSavedAndShownAtTheNextStart(string button, ControlTypes controlType, string panel)
    {
        Start();
        Tap(button);
        Assert.Equal(controlType, Get<CarController>("Car").ControlType);
        // The control type is saved as its enum's integer value.
        Assert.Equal((int)controlType, PlayerPrefs.GetInt("carControllerState"));

        Start();
        Assert.Equal(controlType, Get<CarController>("Car").ControlType);
        // Only the panel that matches the saved type is active after the restart.
        Assert.Equal(new[] { panel }, new[] { "AccelerometerControls", "ButtonControls", "SteeringControls" }.Where(p => Scene(p).activeSelf));
        Assert.Equal(1, Get<CanvasGroup>(button).alpha);
    }

    [Fact]
    public void FirstLaunchPays30000Once()
    {
        Start();
        Assert.Equal(30000, Coins);
        Start();
        // The second launch adds nothing, so the gift is paid only once.
        Assert.Equal(30000, Coins);
    }

    [Fact]
    public void AchievementShowsOnceAfterTheFirstPlayReward()
    {
        Start();
        Assert.True(Scene("AchievementPanel").activeSelf);
        Tap("CloseAchievement");
        Assert.False(Scene("AchievementPanel").activeSelf);
        Start();
        Assert.False(Scene("AchievementPanel").activeSelf);
    }

    /// <summary>
    /// Single throws unless there is exactly one capture, so each test may produce only one
    /// screenshot.
    /// </summary>
    static Png Capture() => Png.Open(File.ReadAllBytes(Directory.GetFiles(Application.persistentDataPath, "CaptureScreen*.png").Single()));

    [Fact]
    public void CaptureSavesAPngAtTheResolutionMultiplier()
    {
        Start();
        Tap("Capture");
        // 3840 × 2160 is three times the 1280 × 720 that a multiplier of 1 gives below.
        Assert.Equal((3840, 2160), (Capture().Width, Capture().Height));
        Assert.Equal(data, Get<ScreenshotHandler>("Screenshot").GetPath());
    }

    [Fact]
    public void CaptureReportsAMissingCameraOrPathAndKeepsTheMultiplierAtOne()
    {
        Start();
        var handler = Get<ScreenshotHandler>("Screenshot");
        handler.targetCamera = null;
        handler.CaptureScreenShot();
        handler.targetCamera = Get<Camera>("MainCamera");
        handler.GetPathOnDisk("");
        handler.CaptureScreenShot();
        // A null camera and an empty path each print their own error, and neither writes a file.
        Assert.Equal(new[] { "Error: Target has not been assigned!", "Error: Target has not been found!" }, Lines("Error: Target"));
        Assert.Empty(Directory.GetFiles(data, "CaptureScreen*.png"));

        // The private multiplier is set to 0 by reflection, and OnValidate raises it back to 1, as
        // the 1280 × 720 size proves.
        typeof(ScreenshotHandler).GetField("resolution", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(handler, 0);
        handler.OnValidate();
        // The path is pointed back at the data folder so the next capture can be saved.
        handler.GetPathOnDisk(data);
        Tap("Capture");
        Assert.Equal((1280, 720), (Capture().Width, Capture().Height));
    }

    [Fact]
    public void NewTagShowsForListedCarsOnlyAndStaysWithAnEmptyList()
    {
        Start();
        var tag = Scene("NewText");
        Assert.False(tag.activeSelf);
        Tap("Car1");
        Assert.True(tag.activeSelf);
        Tap("Car2");
        // Car2 is not in the list, so the tag hides.
        Assert.False(tag.activeSelf);
        Tap("Car3");
        Assert.True(tag.activeSelf);

        Get<SetNewCarStatus>("NewCarStatus").newCarIndex = new int[0];
        Tap("Car0");
        // An empty list leaves the tag as Car3 left it, still shown.
        Assert.True(tag.activeSelf);
    }
}
