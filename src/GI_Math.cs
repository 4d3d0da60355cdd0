using UnityEngine;

public static class GI_Math
{
	// Metres per second to miles per hour.
	public const float MPSTOMPH = 2.2369362920544f;

	public static void LocalAxisFromQuaternion(Quaternion q, out Vector3 right, out Vector3 up, out Vector3 look)
	{
		right = q * Vector3.right;
		up = q * Vector3.up;
		look = q * Vector3.forward;
	}

	// Spheres of radius r1 and r2 moving linearly from a0 to a1 and from b0 to b1 over times 0..1.
	// Returns true when they touch during the sweep, with t0 and t1 the first and last times of
	// contact within 0..1 (t0 = 0 when they already overlap at the start).
	public static bool SphereSweepSphere(float r1, Vector3 a0, Vector3 a1, float r2, Vector3 b0, Vector3 b1, ref float t0, ref float t1)
	{
		Vector3 d = b0 - a0;
		Vector3 v = (b1 - b0) - (a1 - a0);
		float r = r1 + r2;
		float a = Vector3.Dot(v, v);
		float b = 2.0f * Vector3.Dot(d, v);
		float c = Vector3.Dot(d, d) - r * r;
		if (c <= 0.0f)
		{
			t0 = 0.0f;
			t1 = 1.0f;
			if (a > 0.0f)
				t1 = Mathf.Min(1.0f, (-b + Mathf.Sqrt(b * b - 4.0f * a * c)) / (2.0f * a));
			return true;
		}
		float disc = b * b - 4.0f * a * c;
		if (a <= 0.0f || disc < 0.0f)
			return false;
		float root = Mathf.Sqrt(disc);
		float first = (-b - root) / (2.0f * a);
		float last = (-b + root) / (2.0f * a);
		if (first > 1.0f || last < 0.0f)
			return false;
		t0 = first;
		t1 = Mathf.Min(1.0f, last);
		return true;
	}
}
