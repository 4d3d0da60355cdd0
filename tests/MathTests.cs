/*
 * Checks GI_Math.SphereSweepSphere with two spheres of radius 1.5, each moving in a straight line
 * from a start to an end point over the sweep. Sweep passes first and last in at -1 and returns
 * whether they touch, together with the first contact time.
 */
using UnityEngine;
using Xunit;

// The AI predicts collisions with GI_Math.SphereSweepSphere: the first time of contact over a one-second sweep.
public class MathTests
{
	static bool Sweep(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1, out float t0)
	{
		float first = -1.0f, last = -1.0f;
		bool touch = GI_Math.SphereSweepSphere(1.5f, a0, a1, 1.5f, b0, b1, ref first, ref last);
		t0 = first;
		return touch;
	}

	[Fact]
	public void SpheresClosingHeadOnFirstTouchPartWayThroughTheSweep()
	{
		float t0;
		Assert.True(Sweep(Vector3.zero, new Vector3(0, 0, 10), new Vector3(0, 0, 18), new Vector3(0, 0, -2), out t0));
		// The centres start 18 apart and close by 30 over the sweep; contact at 3 apart (two
		// radii) comes after 15 / 30 = 0.5.
		Assert.Equal(0.5f, t0, 3);
	}

	[Fact]
	public void SpheresThatOverlapTouchAtOnceAndOnesThatPassWideOrFallShortNever()
	{
		float t0;
		// Centres 2 apart are already closer than 3, so contact is at time 0.
		Assert.True(Sweep(Vector3.zero, Vector3.zero, new Vector3(2, 0, 0), new Vector3(2, 0, 0), out t0));
		Assert.Equal(0.0f, t0);
		// Moving in parallel 4 apart, more than two radii, they never touch.
		Assert.False(Sweep(Vector3.zero, new Vector3(0, 0, 10), new Vector3(4, 0, 10), new Vector3(4, 0, 0), out t0));
		// The gap closes only from 20 to 18, still more than 3, by the sweep's end.
		Assert.False(Sweep(Vector3.zero, new Vector3(0, 0, 1), new Vector3(0, 0, 20), new Vector3(0, 0, 19), out t0));
	}
}
