/*
 * Serializable settings for a brake light: light type, local position, on and off intensity and
 * range, color, plus a runtime Light reference.
 */
using UnityEngine;
using System;

[Serializable()]
public class CarBrakeLightInfo
{
	private Light _Light;
	public LightType Type = LightType.Point;
	public Vector3 LocalPosition = Vector3.zero;
	public float OnIntensity = 8.0f;
	public float OnRange = 8.0f;
	public float OffIntensity = 2.0f;
	public float OffRange = 2.0f;
	public Color LightColor = Color.red;
	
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
