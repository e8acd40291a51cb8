/*
 * Checks the score-submission window: focus swaps each button's selected and unselected images, a
 * release submits through the platform only with focus or touch, and both buttons hide the window
 * shortly after.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Xunit;

public class SubmitScoreTests : SceneTest
{
    static bool Active(string name) => Entity<Transform>(name).gameObject.activeSelf;

    [Fact]
    public void FocusShowsTheSelectedImage()
    {
        Run("open SubmitScore");
        foreach (var button in new[] { "Sure", "Cancel" })
        {
            Run("focus " + button);
            Assert.Equal((true, false), (Active(button + "Select"), Active(button + "NoSelect")));
            Run("unfocus " + button);
            Assert.Equal((false, true), (Active(button + "Select"), Active(button + "NoSelect")));
        }
    }

    [Fact]
    public void SureSubmitsTheTotalScoreAndHidesTheWindow()
    {
        Run("call StartOperation", "wait 1.1", "call IsClickRight 1", "wait 0.1");
        Run("open SubmitScore", "focus Sure", "press Sure", "release Sure", "wait 0.2");
        // Only the button sounds and the single submission reach the console, and the score goes
        // out with two decimals, 100 / 3 as 33.33.
        Assert.Equal("audio: press\nplatform: step 0, score 33.33, 成绩提交, total 33.33\naudio: unpress\n", output.ToString());
        Assert.True(Active("SubmitScore"));
        // The window hides between 0.2 and 0.26 seconds after the release.
        Run("wait 0.06");
        Assert.False(Active("SubmitScore"));
    }

    [Fact]
    public void ReleaseCountsOnlyWithFocusOrTouch()
    {
        Run("open SubmitScore", "release Sure");
        Assert.Empty(Platform.Records);
        // A touch without focus also lets the release submit.
        Entity<PressableButtonHoloLens2>("Sure").IsTouching = true;
        Run("release Sure", "wait 0.3");
        Assert.Single(Platform.Records);
    }

    [Fact]
    public void CancelHidesTheWindowAndSubmitsNothing()
    {
        Run("open SubmitScore", "focus Cancel", "press Cancel", "release Cancel", "wait 0.3");
        Assert.Equal("audio: press\naudio: unpress\n", output.ToString());
        Assert.False(Active("SubmitScore"));
    }

    [Fact]
    public void ReopenedWindowSubmitsOncePerRelease()
    {
        // The second release has no new focus command, yet each open and release pair adds exactly
        // one record.
        Run("open SubmitScore", "focus Sure", "release Sure", "wait 0.3", "open SubmitScore", "release Sure", "wait 0.3");
        Assert.Equal(2, Platform.Records.Count);
    }
}
