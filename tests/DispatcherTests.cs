using System.Threading;
using UnityEngine;
using Xunit;

public class DispatcherTests
{
    [Fact]
    public void ActionFromAnotherThreadRunsOnTheNextFrame()
    {
        new GameObject("dispatcher").AddComponent<UnityMainThreadDispatcher>();
        int ranOn = 0;
        Thread other = new Thread(() => UnityMainThreadDispatcher.Instance().Enqueue(() => ranOn = Thread.CurrentThread.ManagedThreadId));
        other.Start();
        other.Join();
        Assert.Equal(0, ranOn);
        EngineLoop.Step(0.02f);
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, ranOn);
        EngineLoop.Quit();
    }
}
