using UnityEngine;

// A complete car as its prefab would hold it. The root (layer "Car") carries Rigidbody, Car, the driver, SoundController
// and CrashController; the solid body collider sits on a child; the damage and light models hang under a visual body
// that, in a race, detaches and follows the car with a smoothed rotation; four wheels face the car's way with a tyre
// child each (its scale.y is the wheel's diameter).
public static class CarFactory
{
	const float WheelRadius = 0.35f;

	public static GameObject Build(string name, Vector3 position, Quaternion rotation, Color paint, bool keyboard = false, bool smoothBody = true)
	{
		int carLayer = LayerMask.NameToLayer("Car");
		GameObject root = new GameObject(name);
		root.SetActive(false);
		root.layer = carLayer;
		root.transform.position = position;
		root.transform.rotation = rotation;
		root.AddComponent<Rigidbody>().mass = 1200;
		Car car = root.AddComponent<Car>();

		GameObject body = Part("Body", root.transform, new Vector3(0, 0.9f, 0), Vector3.one, null);
		body.layer = carLayer;
		body.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.0f, 4.4f);
		GameObject visual = Part("Visual Body", root.transform, Vector3.zero, Vector3.one, null);
		if (smoothBody)
			visual.AddComponent<GI_CarBodySmoothTransform>().Target = root.transform;
		Transform shell = Part("Shell", visual.transform, body.transform.localPosition, Vector3.one, null).transform;
		Material paintMaterial = Assets.Material(name + " Paint");
		paintMaterial.color = paint;
		car.FrontBodyModels = Models("Front", shell, new Vector3(0, 0, 1.5f), new Vector3(1.8f, 0.8f, 1.4f), paintMaterial);
		car.RearBodyModels = Models("Rear", shell, new Vector3(0, 0, -1.5f), new Vector3(1.8f, 0.8f, 1.4f), paintMaterial);
		car.LeftDoorModels = Models("Left Door", shell, new Vector3(-0.85f, 0, 0), new Vector3(0.1f, 0.8f, 1.6f), paintMaterial);
		car.RightDoorModels = Models("Right Door", shell, new Vector3(0.85f, 0, 0), new Vector3(0.1f, 0.8f, 1.6f), paintMaterial);
		car.FrontLightModels = Models("Head Lights", shell, new Vector3(0, 0, 2.2f), new Vector3(1.6f, 0.2f, 0.05f), Assets.Material("Head Light Glass"));
		car.RearLightModels = Models("Rear Lights", shell, new Vector3(0, 0.1f, -2.2f), new Vector3(1.6f, 0.2f, 0.05f), Assets.Material("Rear Light Glass"));
		car.centerOfMass = Part("Center Of Mass", root.transform, new Vector3(0, 0.3f, 0), Vector3.one, null).transform;

		// Rear wheels hang from a mount at their place, as Car moves a wheel within its parent.
		Material tyre = Assets.Material("Tyre", Assets.Texture("Tyre", 64, 64));
		Transform[] wheels = new Transform[4];
		string[] wheelNames = { "Wheel FL", "Wheel FR", "Wheel RL", "Wheel RR" };
		for (int i = 0; i < 4; i++)
		{
			Vector3 at = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, WheelRadius, i < 2 ? 1.3f : -1.3f);
			Transform mount = i < 2 ? root.transform : Part(wheelNames[i] + " Mount", root.transform, at, Vector3.one, null).transform;
			wheels[i] = Part(wheelNames[i], mount, i < 2 ? at : Vector3.zero, Vector3.one, null).transform;
			Part("Tyre", wheels[i], Vector3.zero, new Vector3(0.25f, 2 * WheelRadius, 2 * WheelRadius), tyre);
		}
		car.frontWheels = new[] { wheels[0], wheels[1] };
		car.rearWheels = new[] { wheels[2], wheels[3] };
		// Newton metres at the engine by rpm. Car keeps the last brake torque while the car stands, so the engine at
		// the recovery throttle (0.55, a fifth in low gears) must beat the brakes at rest; drag and rolling
		// resistance, applied as impulses every physics step, are kept low (about 130 mph top speed).
		car.EngineTorqueCurve = new AnimationCurve(new Keyframe(1000, 800), new Keyframe(2500, 600), new Keyframe(4000, 480), new Keyframe(6000, 380));
		car.brakeTorque = 400;
		car.coefDrag = 0.04f;
		car.coefRollingResistance = 0.001f;
		// The plain physics turns the car by the steer angle without tyre slip, so the lock is kept modest.
		car.maximumTurn = 15;
		car.minimumTurn = 5;

		for (int side = -1; side <= 1; side += 2)
		{
			car.HeadLightList.Add(new CarHeadLightInfo { Type = LightType.Spot, LocalPosition = new Vector3(0.6f * side, 0.8f, 2.3f) });
			car.BrakeLightList.Add(new CarBrakeLightInfo { LocalPosition = new Vector3(0.6f * side, 0.9f, -2.3f) });
		}

		if (keyboard)
			root.AddComponent<GI_RaceDriverController>();
		else
			root.AddComponent<GI_RaceDriverAIController>();
		root.AddComponent<SoundController>();
		root.AddComponent<CrashController>();
		root.SetActive(true);
		return root;
	}

	// A prefab (its scripts wake only in the copies Instantiate makes). The profile screen's podium shows it standing
	// and destroys it on every change, which would leave a detached body behind, so its body stays on the car.
	public static GameObject Prefab(string name, Color paint)
	{
		return Engine.Prefab(() => Build(name, Vector3.zero, Quaternion.identity, paint, false, false));
	}

	// The player cars the profile screen offers.
	public static void AddPlayerCars(GI_GameManager gm)
	{
		gm.PlayerPrefabs.Add(Prefab("Hatchback", Color.red));
		gm.PlayerPrefabs.Add(Prefab("Coupe", Color.blue));
		gm.PlayerPrefabs.Add(Prefab("Roadster", Color.green));
		gm.PlayerPrefabNames.AddRange(new[] { "Hatchback", "Coupe", "Roadster" });
		gm.PlayerPrefabDescriptions.AddRange(new[] { "A nimble town car to learn the tables with.", "Quicker off the line.", "The fastest car in the paddock." });
		gm.PlayerPrefabUnlockXP.AddRange(new[] { 0, 500, 1500 });
	}

	static GameObject Part(string name, Transform parent, Vector3 localPosition, Vector3 scale, Material material)
	{
		GameObject go = Parts.Obj(name, localPosition, parent);
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = scale;
		if (material != null)
			go.AddComponent<Renderer>().sharedMaterial = material;
		return go;
	}

	// The intact model and its damaged stage.
	static GameObject[] Models(string name, Transform parent, Vector3 localPosition, Vector3 scale, Material material)
	{
		return new[] { Part(name, parent, localPosition, scale, material), Part(name + " Damaged", parent, localPosition, scale * 0.9f, material) };
	}
}
