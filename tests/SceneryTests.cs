using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SceneryTests
{
    [Fact]
    public void VsyncSetsTheCountAtStart()
    {
        Engine.Reset();
        new GameObject("VSync").AddComponent<vsync>();
        Engine.Step();
        Assert.Equal(2, QualitySettings.vSyncCount);
    }
}
