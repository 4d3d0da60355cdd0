// Stand-in for Unity's Camera, Light and LightType: view and light settings, screen rays; renders nothing.
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public Rect pixelRect;

		// The first enabled camera tagged MainCamera on an active object.
		public static Camera main
		{
			get { return Engine.FindActive<Camera>().Find(c => c.gameObject.tag == "MainCamera"); }
		}

		public static Camera mainCamera { get { return main; } }

		public void Render() { }

		// From the camera's position through the field of view over the whole screen (pixelRect not consulted).
		public Ray ScreenPointToRay(Vector3 position)
		{
			float t = (float)Math.Tan(fieldOfView * Math.PI / 360.0), aspect = (float)Screen.width / Screen.height;
			Vector3 d = new Vector3((position.x / Screen.width * 2f - 1f) * t * aspect, (position.y / Screen.height * 2f - 1f) * t, 1f);
			return new Ray(transform.position, transform.TransformDirection(d).normalized);
		}
	}

	public enum LightType { Spot, Point }

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
	}
}
