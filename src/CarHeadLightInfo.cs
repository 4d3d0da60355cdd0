/*
 * Serializable settings for a headlight: light type, local position, spot angle, range, separate
 * day and night intensities, color, plus a runtime Light reference.
 */
using UnityEngine;
using System;

[Serializable()]
public class CarHeadLightInfo
{
	private Light _Light;
	public LightType Type;
	public Vector3 LocalPosition = Vector3.zero;
	public float SpotAngle = 70.0f;
	public float Range = 22.0f;
	public float DayIntensity = 1.0f;
	public float NightIntensity = 3.5f;
	public Color LightColor = Color.white;
	
	public Light Light
	{
		get
		{
			return this._Light;
		}
		set
		{
			this._Light = value;
		}
	}
}
