/*
 * Drives the valve procedure through console commands and checks hints, outlines, scores, the
 * countdown and platform records in practice and exam runs. Each helper step waits 1.1 seconds
 * before its answering click and 0.1 seconds after it, the delays these tests allow after a start
 * or a finished step.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using Visualization;
using Xunit;

public class StepControllerTests : SceneTest
{
    static StepControllerSceneComponent Steps => Entity<StepControllerSceneComponent>("StepController");

    static string Text(string name) => Entity<Text>(name).text;

    /// <summary>
    /// Takes the text after "enabled: " in the show reply, which lists the entity's enabled
    /// components separated by spaces.
    /// </summary>
    static string Enabled(string name) => Run("show " + name).Split("enabled: ")[1];

    static float Height(string name) => Entity<Transform>(name).localPosition.y;

    /// <summary>
    /// Switches the already loaded scene to exam mode; the tests call it before StartOperation.
    /// </summary>
    static void Exam() => ListenerFrameComponent.Instance.modelSelect.operationModel = OperationModel.InKind;

    static void FinishStep(int icon) => Run("wait 1.1", "call IsClickRight " + icon, "wait 0.1");

    [Fact]
    public void PracticeRunHighlightsScoresAndStopsAfterTheLastStep()
    {
        Run("call StartOperation", "wait 1.1");
        Assert.Equal("选择扳手", Text("HintText"));
        Assert.True(Entity<MeshOutline>("1").enabled);
        Assert.Equal("IsClickRight -> True", Run("call IsClickRight 1"));
        Run("wait 0.1");
        Assert.False(Entity<MeshOutline>("1").enabled);
        Assert.Equal("选择螺丝刀", Text("HintText"));
        // One of three equal steps gives 100 / 3 = 33.33, shown with one decimal as 33.3.
        Assert.Equal("当前分数：33.3", Text("IntercomText"));
        Assert.Equal("当前分数：33.3", Text("ReportText"));
        FinishStep(2);
        Run("wait 1.1", "click fangbz_peij_3", "click zf73_sl-2", "wait 1.5", "click zf73_sl-1");
        // Index 3 is one past the last of the three steps.
        Assert.StartsWith("time", Run("wait 2"));
        Assert.Equal(3, Steps.stepIndex);
        Assert.Equal("当前分数：100.0", Text("IntercomText"));
    }

    [Fact]
    public void WrongClickKeepsTheStepAndCostsAPointButNeverBelowZero()
    {
        Run("call StartOperation", "wait 1.1");
        Assert.Equal("IsClickRight -> False", Run("call IsClickRight 2"));
        Run("wait 0.1");
        Assert.Equal(0, Steps.stepIndex);
        FinishStep(1);
        Run("wait 1.1");
        // Step two expects icon 2, so these 40 clicks are wrong; its 33.33 would fall to -6.67 but
        // stays at 0, and the right click then ends the step scoring 0.
        for (int i = 0; i < 40; i++)
            Run("call IsClickRight 1");
        Run("call IsClickRight 2", "wait 0.1");
        // Step one lost a point to the first wrong click: 33.33 - 1 = 32.33.
        Assert.Equal(new[] { 100f / 3 - 1, 0, 0 }, Steps.scoreList);
    }

    [Fact]
    public void ExamCountsDownReportsStepsAndEndsAfterThirtyMinutes()
    {
        Exam();
        Run("call StartOperation");
        FinishStep(1);
        Assert.Equal("倒计时：29:59", Text("IntercomText"));
        Assert.Equal("倒计时：29:59", Text("ReportText"));
        // One finished exam step sends one record with step number, score and hint; the fourth
        // field equals the score after this single step.
        Assert.Equal(new[] { "1", (100f / 3).ToString(), "选择扳手", (100f / 3).ToString() }, Assert.Single(Platform.Records));
        // After the full 1800 seconds the hint turns red, and later steps neither advance nor send
        // records.
        Run("wait 1800");
        Assert.Equal("考试时间结束", Text("HintText"));
        Assert.Equal(Color.red, Entity<Text>("HintText").color);
        FinishStep(2);
        Assert.Equal(1, Steps.stepIndex);
        Assert.Single(Platform.Records);
    }

    [Fact]
    public void ValveOpensInThreeClicksAndFinishesTheStepWithFullMarks()
    {
        Run("call StartOperation");
        FinishStep(1);
        FinishStep(2);
        Run("wait 1.1");
        Assert.Equal("EntityItem MeshOutline Interactable BoundingBox BoxCollider", Enabled("fangbz_peij_3"));
        Run("touch fangbz_peij_3");
        Assert.False(Entity<Transform>("GreenLight").gameObject.activeSelf);
        Assert.True(Entity<Transform>("RedLight").gameObject.activeSelf);
        // Touching the switch lights red instead of green and makes zf73_sl-2, not zf73_sl-1,
        // interactive.
        Assert.Equal("EntityItem", Enabled("fangbz_peij_3"));
        Assert.Equal("EntityItem MeshOutline Interactable BoundingBox BoxCollider", Enabled("zf73_sl-2"));
        Assert.Equal("EntityItem", Enabled("zf73_sl-1"));
        Run("click zf73_sl-2");
        Assert.Equal(0.032f, Height("fm_zf_zz1-2"));
        Assert.Equal(360, Entity<Transform>("zf73_sl-2").localEulerAngles.y);
        // zf73_sl-1 stays locked 1.4 seconds after the turn and is freed by 1.5 seconds, when
        // tx1-1 hides.
        Run("wait 1.4");
        Assert.Equal("EntityItem", Enabled("zf73_sl-1"));
        Run("wait 0.1");
        Assert.False(Entity<Transform>("tx1-1").gameObject.activeSelf);
        Run("click zf73_sl-1", "wait 0.1");
        Assert.Equal(0.032f, Height("fm_zf_zz1-1"));
        Assert.Equal(3, Steps.stepIndex);
        Assert.Equal(100f / 3, Steps.scoreList[2]);
    }

    [Fact]
    public void StopTaskHoldsTheCountdownAndTheStep()
    {
        Exam();
        // StopTask freezes the countdown through three seconds and blocks the next step.
        Run("call StartOperation", "wait 1.1", "call StopTask", "wait 3");
        Assert.Equal("倒计时：29:59", Text("IntercomText"));
        FinishStep(1);
        Assert.Equal(0, Steps.stepIndex);
    }

    [Fact]
    public void EndOperationResetsTheValveAndANewRunStartsFresh()
    {
        Run("call StartOperation");
        FinishStep(1);
        FinishStep(2);
        // Ends the run mid-valve; the later touch of zf73_sl-1 must change nothing.
        Run("wait 1.1", "click fangbz_peij_3", "click zf73_sl-2", "call EndOperation", "wait 2", "touch zf73_sl-1");
        Assert.Equal("操作结束", Text("HintText"));
        Assert.Null(VisualizationExtensionManager.Instance.GetAction("0"));
        Assert.Equal(0.1296666f, Height("fm_zf_zz1-2"));
        Assert.Equal(0.1296666f, Height("fm_zf_zz1-1"));
        Assert.False(Entity<Transform>("RedLight").gameObject.activeSelf);
        Assert.Equal("EntityItem", Enabled("zf73_sl-1"));
        // Moved away so StartOperation can be seen restoring its stored position and parent.
        Entity<Transform>("fanbz_kgh").localPosition = new Vector3(0, 0, 0);
        Run("call StartOperation");
        Assert.Equal((0, "选择扳手"), (Steps.stepIndex, Text("HintText")));
        Assert.Equal(new Vector3(-3.515926f, 0.2041f, -0.2854004f), Entity<Transform>("fanbz_kgh").localPosition);
        Assert.Equal(Entity<Transform>("FMParent"), Entity<Transform>("fanbz_kgh").parent);
    }

    [Fact]
    public void SceneStartRegistersTheGraphAndUnloadingClearsIt()
    {
        // Loading registers the graph as action "0", and Unload after a started run removes it.
        Assert.NotNull(VisualizationExtensionManager.Instance.GetAction("0"));
        Run("call StartOperation");
        Engine.Unload();
        Assert.Null(VisualizationExtensionManager.Instance.GetAction("0"));
    }
}
