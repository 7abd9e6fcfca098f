using System;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from cleared PlayerPrefs and the scene that the example builds, and unloads it
/// after.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        Launch();
    }

    /// <summary>A new launch of the game: the scene built anew and its first frame run.</summary>
    protected static void Launch()
    {
        EngineLoop.Quit();
        Scene.Build(null, "127.0.0.1");
        EngineLoop.Step(0.02f);
    }

    public void Dispose() => EngineLoop.Quit();

    protected static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.02f) EngineLoop.Step(0.02f);
    }

    /// <summary>Steps frames, giving other threads time, until the condition holds.</summary>
    protected static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 400 && !condition(); i++)
        {
            Thread.Sleep(10);
            EngineLoop.Step(0.01f);
        }
        Assert.True(condition());
    }
}
