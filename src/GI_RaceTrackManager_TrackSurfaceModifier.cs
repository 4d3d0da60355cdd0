/*
 * Keeps a dry and a wet set of colour, specular, reflection and shininess values for one surface
 * material, and writes one set onto the material when Update is called with a weather value.
 * Assigning SurfaceMaterial seeds both sets from whichever of those properties the material
 * already has. The longer Update overload replaces all eight values and then applies them.
 */
using UnityEngine;


[System.Serializable]
public class GI_RaceTrackManager_TrackSurfaceModifier {
	
	[SerializeField]
	private Material 
		_SurfaceMaterial;
	
	public bool Open = false;
	
	[SerializeField]
	private Color 
		_DryColor = Color.white,
		_WetColor = Color.black,
		_DrySpecColor = Color.black,
		_WetSpecColor = Color.white,
		_DryReflColor = Color.black,
		_WetReflColor = Color.white;
	
	[SerializeField]
	private float 
		_DryShininess = 0.5f,
		_WetShininess = 0.5f;
	
	public Material SurfaceMaterial {
		get { return _SurfaceMaterial; }
		set { SetMaterial(value); }
	}
	
	public Color DryColor
	{
		get{return _DryColor;}
	}	
	public Color WetColor
	{
		get{return _WetColor;}	
	}
	
	public Color DrySpecColor
	{
		get{return _DrySpecColor;}
	}
	
	public Color WetSpecColor
	{
		get{return _WetSpecColor;}
	}
	
	public Color DryReflColor
	{
		get{return _DryReflColor;}
	}
	
	public Color WetReflColor
	{
		get{return _WetReflColor;}
	}
	
	public float DryShininess
	{
		get{return _DryShininess;}
	}
	
	public float WetShininess
	{
		get{return _WetShininess;}
	}
	
	/// <summary>
	/// Wet values are copied from dry, so both weathers look the same until the values are changed.
	/// </summary>
	private void SetMaterial(Material mat) {
		_SurfaceMaterial = mat;
		if (_SurfaceMaterial != null)
		{
			if (mat.HasProperty("_Color"))
			{
				_DryColor = mat.GetColor("_Color");
				_WetColor = _DryColor;
			}
			
			if (mat.HasProperty("_SpecColor"))
			{
				_DrySpecColor = mat.GetColor("_SpecColor");
				_WetSpecColor = _DrySpecColor;
			}
			
			if (mat.HasProperty("_ReflectColor"))
			{
				_DryReflColor = mat.GetColor("_ReflectColor");
				_WetReflColor = _DryReflColor;
			}
			
			if (mat.HasProperty("_Shininess"))
			{
				_DryShininess = _WetShininess = mat.GetFloat("_Shininess");
			}
		}
	}
	
	public void Update(GI_RaceTrackManager_Weather weather)
	{
		Debug.Log(weather);
		
		// With no material assigned, nothing is applied.
		if (SurfaceMaterial == null)
		{
			return;
		}
		      	
		// Weather values other than Dry and Wet leave the material unchanged.
		switch(weather)
		{
		case GI_RaceTrackManager_Weather.Dry:
			// apply colors
			SurfaceMaterial.SetColor("_Color",_DryColor);
			SurfaceMaterial.SetColor("_SpecColor",_DrySpecColor);
			SurfaceMaterial.SetColor("_ReflectColor",_DryReflColor);
			SurfaceMaterial.SetFloat("_Shininess",_DryShininess);
			break;
		case GI_RaceTrackManager_Weather.Wet:
			// apply colors
			SurfaceMaterial.SetColor("_Color",_WetColor);
			SurfaceMaterial.SetColor("_SpecColor",_WetSpecColor);
			SurfaceMaterial.SetColor("_ReflectColor",_WetReflColor);
			SurfaceMaterial.SetFloat("_Shininess",_WetShininess);
			break;
		}
	}
	
	/// <summary>
	/// The parameters come in a different order from the fields: both shininess values come before
	/// the reflection colours.
	/// </summary>
	public void Update(GI_RaceTrackManager_Weather weather, Color dryColor, Color wetColor, Color drySpecColor, Color wetSpecColor, float dryShininess, float wetShininess, Color dryReflColor, Color wetReflColor)
	{
		_DryColor = dryColor;
		_WetColor = wetColor;
		_DrySpecColor = drySpecColor;
		_WetSpecColor = wetSpecColor;
		_DryReflColor = dryReflColor;
		_WetReflColor = wetReflColor;
		
		_DryShininess = dryShininess;
		_WetShininess = wetShininess;
		
		Update(weather);
	}
	
}
