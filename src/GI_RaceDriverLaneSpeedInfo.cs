using UnityEngine;

// Nearby cars seen by an AI driver in one step: their count and speed sum, and per race line the
// nearest car's distance and speed.
public class GI_RaceDriverLaneSpeedInfo
{
	public int CarCount;
	public float CarSpeedSum;
	public float[] Distance = new float[5];
	public float[] Speed = new float[5];

	public GI_RaceDriverLaneSpeedInfo()
	{
		Clear();
	}

	public void Clear()
	{
		CarCount = 0;
		CarSpeedSum = 0.0f;
		for (int i = 0; i < Distance.Length; i++)
		{
			Distance[i] = Mathf.Infinity;
			Speed[i] = 0.0f;
		}
	}
}
