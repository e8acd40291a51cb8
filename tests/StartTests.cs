/*
 * Runs a whole typed session through Program.Main with scripted console input and checks its
 * replies, then round-trips the pose data through System.Text.Json.
 */
using System;
using System.IO;
using System.Text.Json;
using Visualization;
using Xunit;

public class StartTests
{
    [Fact]
    public void TypedSessionRunsInTheGivenModeAndUnloadsTheSceneAtTheEnd()
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader("fly\nclick nobody\ncall StartOperation\nwait 1.1\nshow HintText\nshow IntercomText\n"));
        try
        {
            Program.Main(new[] { "InKind" });
        }
        finally
        {
            // Restoring in finally keeps a failing Main from leaving later tests writing into this
            // buffer.
            Console.SetOut(console);
        }
        var lines = output.ToString().Split('\n');
        Assert.Equal("error: unknown command fly", lines[0]);
        Assert.Equal("error: no Interactable named nobody", lines[1]);
        Assert.Contains("text \"选择扳手\"", lines[4]);
        Assert.Contains("text \"倒计时：29:59\"", lines[5]);
        // No action "0" remains once Main returns, so the session unloaded the scene itself.
        Assert.Null(VisualizationExtensionManager.Instance.GetAction("0"));
    }

    [Fact]
    public void PoseKeepsItsWholeNumbersThroughASerializerAndUnsetValuesKeepTheirDefaults()
    {
        // System.Text.Json skips public fields unless IncludeFields is set.
        var options = new JsonSerializerOptions { IncludeFields = true };
        var pose = new EnvMoveData { posx = 12, roty = -9000, scalez = 5000, factor = 1000 };
        var json = JsonSerializer.Serialize(pose, options);
        Assert.Equal(json, JsonSerializer.Serialize(JsonSerializer.Deserialize<EnvMoveData>(json, options), options));
        var unset = JsonSerializer.Deserialize<EnvMoveData>("{}", options);
        Assert.Equal((0, 10000, 10000, 10000, 100), (unset.posx, unset.scalex, unset.scaley, unset.scalez, unset.factor));
    }
}
