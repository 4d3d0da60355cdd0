using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Sits on the race camera and moves it behind the followed car, which gets the focus. A race follows
/// the player's car ("eu"); a cinematic race switches car every SwitchInterval seconds and tells the
/// registered callbacks.
/// </summary>
public class GI_RaceCameraManager : MonoBehaviour
{
	public static GI_RaceCameraManager Instance;

	public float SwitchInterval = 8.0f;
	private const float ChaseDistance = 7.0f, ChaseHeight = 2.5f;
	// What the rear-view mirror draws: every renderer but the followed car's body models.
	public List<Renderer> MirrorRenderers = new List<Renderer>();

	private Car Target;
	private float SwitchTimer;
	private List<Action> CameraChangeCallbacks = new List<Action>();

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		GameObject player = GameObject.FindGameObjectWithTag("eu");
		Car car = (player != null && !GI_GameManager.IsCinematic()) ? player.GetComponent<Car>() : null;
		SetTarget(car != null ? car : NextCar());
	}

	public void RegisterCameraChangeCallback(Action callback)
	{
		CameraChangeCallbacks.Add(callback);
	}

	// The car after the followed one among the active cars, wrapping round.
	private Car NextCar()
	{
		Car[] cars = FindObjectsOfType(typeof(Car)) as Car[];
		if (cars.Length == 0)
		{
			return null;
		}
		return cars[(Array.IndexOf(cars, Target) + 1) % cars.Length];
	}

	private void SetTarget(Car car)
	{
		Target = car;
		foreach (Car c in FindObjectsOfType(typeof(Car)) as Car[])
		{
			c.SetFocus(c == car);
		}
		RefreshRearViewMirrorRenderers();
	}

	void Update()
	{
		if (!GI_GameManager.IsCinematic())
		{
			return;
		}

		SwitchTimer += Time.deltaTime;
		if (SwitchTimer >= SwitchInterval || !Target)
		{
			SwitchTimer = 0.0f;
			SetTarget(NextCar());
			foreach (Action callback in CameraChangeCallbacks)
			{
				callback();
			}
		}
	}

	void LateUpdate()
	{
		if (!Target)
		{
			return;
		}

		Transform car = Target.transform;
		Vector3 forward = car.forward;
		forward.y = 0.0f;
		transform.position = car.position - forward.normalized * ChaseDistance + Vector3.up * ChaseHeight;
		transform.rotation = Quaternion.LookRotation(car.position + Vector3.up - transform.position);
	}

	public void RefreshRearViewMirrorRenderers()
	{
		MirrorRenderers.Clear();
		foreach (Renderer r in FindObjectsOfType(typeof(Renderer)) as Renderer[])
		{
			if (!Target || !(IsPartOf(r, Target.FrontBodyModels) || IsPartOf(r, Target.RearBodyModels) || IsPartOf(r, Target.LeftDoorModels) || IsPartOf(r, Target.RightDoorModels)))
			{
				MirrorRenderers.Add(r);
			}
		}
	}

	// Whether the renderer sits on one of the active models or below it.
	private static bool IsPartOf(Renderer r, GameObject[] models)
	{
		if (models == null)
		{
			return false;
		}
		foreach (GameObject model in models)
		{
			for (Transform t = r.transform; model != null && model.activeSelf && t != null; t = t.parent)
			{
				if (t == model.transform)
				{
					return true;
				}
			}
		}
		return false;
	}
}
