using UnityEngine;
using Xunit;

namespace Beams.Tests;

// The grid's rules that the jobs rest on, on the scene that the start program builds.
public class GridTests
{
    [Fact]
    public void SnapRoundsEachCoordinateToAWholeNumberOfItsStep()
    {
        UnityPlayer.Reset();
        BeamsScene.Build();
        GameManager.Instance.StepSize = new Vector3(2, 0.5f, 3);
        Assert.Equal(new Vector3(2, -0.5f, 6), GameManager.Instance.Snap(new Vector3(1.2f, -0.6f, 4.6f)));
    }
}
