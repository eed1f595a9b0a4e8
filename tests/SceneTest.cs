using System;
using UnityEngine;
using Xunit;

// The scripts keep static singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test on an empty engine with no script instance left from another.</summary>
public abstract class SceneTest : IDisposable
{
    protected SceneTest()
    {
        Engine.Reset();
        GameManager.instance = null;
        HUDCanvasManager.instance = null;
        NetworkManager2.instance = null;
        ChessLevelGenerator.instance = null;
        UnityADSManager.instance = null;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
    }
}
