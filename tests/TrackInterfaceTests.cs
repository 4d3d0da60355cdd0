/*
 * Exercises a single track interface built on its own: a cross-section at the origin, 10 wide,
 * whose race line nodes are added, recalculated and deleted without any scene.
 */
using UnityEngine;
using Xunit;

public class TrackInterfaceTests
{
	static GI_RaceTrackManager_TrackInterface Interface()
	{
		return new GI_RaceTrackManager_TrackInterface(Vector3.zero, Quaternion.identity, 10.0f, new LayerMask());
	}

	[Fact]
	public void RaceLinesStopAtFiveAndSitAcrossTheTrack()
	{
		var ti = Interface();
		// The walls sit half the width, 5, either side of the position.
		Assert.Equal(new Vector3(-5, 0, 0), ti.LeftWallNode);
		for(int i = 0; i < 7; i++)
			ti.AddRaceLineNode(null);
		Assert.Equal(5, ti.RaceLineNodes.Count);
		Assert.Equal(Vector3.zero, ti.RaceLineNodes[0].Position);
		// T of 0 puts a node on the left wall, x -5.
		ti.RecalculateRaceLineNode(1, 0.0f);
		Assert.Equal(-5.0f, ti.RaceLineNodes[1].Position.x, 3);
	}

	[Fact]
	public void NewLinesCopyThePreviousInterfaceOrItsLastLine()
	{
		var previous = Interface();
		previous.AddRaceLineNode(null);
		previous.RaceLineNodes[0].T = 0.2f;
		previous.RaceLineNodes[0].Speed = 60.0f;
		var ti = Interface();
		// The first node copies the previous interface's node; the second has no match there and
		// copies its last one, landing at -5 + 0.2 * 10 = -3.
		ti.AddRaceLineNode(previous);
		ti.AddRaceLineNode(previous);
		Assert.Equal(0.2f, ti.RaceLineNodes[1].T);
		Assert.Equal(60.0f, ti.RaceLineNodes[1].Speed);
		Assert.Equal(-3.0f, ti.RaceLineNodes[1].Position.x, 3);
	}

	[Fact]
	public void DeletingKeepsOneLineAndIndexesPastTheEndClamp()
	{
		var ti = Interface();
		ti.AddRaceLineNode(null);
		ti.AddRaceLineNode(null);
		// Index 2 does not exist; deleting 0 leaves one node, which cannot be deleted.
		Assert.False(ti.DeleteRaceLineNode(2));
		Assert.True(ti.DeleteRaceLineNode(0));
		Assert.False(ti.DeleteRaceLineNode(0));
		// Index 4 clamps to the only node, 0.
		Assert.Equal(0, ti.GetMatchingRaceLineNodeIndex(4));
		Assert.Same(ti.RaceLineNodes[0], ti.GetMatchingRaceLineNode(4));
	}
}
