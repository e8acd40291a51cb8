/*
 * Gives each test a freshly loaded example scene in offline mode with the console redirected into
 * a per-test buffer, then unloads the scene and restores the console on disposal, so tests can
 * drive the scene by command lines and read what it prints.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using VallezaFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scene for each test, with the console caught, and unloads it after.</summary>
public abstract class SceneTest : IDisposable
{
    static readonly TextWriter console = Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected SceneTest()
    {
        Console.SetOut(output);
        ExampleScene.Load(OperationModel.Offline);
    }

    public void Dispose()
    {
        Engine.Unload();
        Console.SetOut(console);
    }

    /// <summary>
    /// Executes every line in order and returns only the last result; with no lines it throws,
    /// because the list has no last element.
    /// </summary>
    protected static string Run(params string[] lines) => lines.Select(Program.Execute).ToList()[^1];

    protected static T Entity<T>(string name) where T : Component => EntityFrameComponent.Instance.GetEntity<T>(name);

    protected static CloudPlatformSceneComponent Platform => ListenerFrameComponent.Instance.cloudPlatformSceneComponent;
}
