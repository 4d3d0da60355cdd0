/*
 * Drives a player car from Unity input axes and tracks its progress around the track. Awake adds
 * two child trigger objects, a front box and a large sphere, and reads throttle mode and wheel use
 * from the game manager. Start finds the track interface the car sits in and marks the driver
 * Connected. Each FixedUpdate then reads input, steps forward or back through the interfaces as
 * the car crosses their planes, counts laps at interface 0, and switches into or out of recovery
 * mode. A front-threat flag set through RegisterFrontThreat is read by the recovery check and
 * cleared at the end of every FixedUpdate.
 */
using UnityEngine;
using System;

// This class controls the car
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Car))]
public class GI_RaceDriverController : GI_RaceDriverAbstractController
{
	// Basic car behaviours
	public float SteerSmoothing = 5.97f;
	
	private GI_RaceTrackManager TrackManager;
	private Car MyCar;
	private Transform MyTransform;
	private Rigidbody MyRigidBody;
	private float Steering;
	private float Throttle;
	
	/// <summary>
	/// Index in TrackManager.TrackInterfaces of the interface ahead of the car. The previous one is
	/// the interface behind it, wrapping from 0 to Count - 1.
	/// </summary>
	private int 
		CurrentInterfaceNum,
		PreviousInterfaceNum;
	
	private GI_RaceTrackManager_TrackInterface 
		CurrentTarget,
		PreviousTarget;

	/// <summary>
	/// Closest race line at the current interface, refreshed each FixedUpdate.
	/// </summary>
	private int CurrRLN;
	
	/// <summary>
	/// Counts FixedUpdate steps only while the race status is Racing. Wrong-way checks wait until
	/// it passes 250.
	/// </summary>
	private int GameFrameCounter;
	private float CrashTimer;
	
	private GI_ControllerDevice ControllerDevice;
	/// <summary>
	/// 0, 1 and 2 select the throttle axes in ProcessInput. Any other value leaves the throttle
	/// input at 0.
	/// </summary>
	private int ThrottleMode;
	private bool UsingWheel;
	
	/// <summary>
	/// When the car's gear differs from OldGear, ProcessInput zeroes the throttle and then updates
	/// OldGear.
	/// </summary>
	private int Gear, OldGear;
	
	private GI_RaceDriverController_GearStatus GearStatus;
	
	// Collision Collider flags
	private bool
		ColliderEmpty = true;
	
	/// <summary>
	/// Forward, target and velocity directions are flattened into the XZ plane, so the heading
	/// tests ignore slope.
	/// </summary>
	private Vector3
		ForwardVector2D = Vector3.zero,
		CurrentTargetLook2D = Vector3.zero,
		VelocityVector2D = Vector3.zero;
	
	
	public override float GetThrottle()
	{
		return Throttle;
	}
	
	public override float GetSteering()
	{
		return Steering;
	}
	
	public override bool IsBraking()
	{
		return (ControllerDevice == GI_ControllerDevice.Joystick) ? Input.GetButton("Handbrake Button") : Input.GetButton("Keyboard Handbrake");
	}
	
	public bool IsUsingWheel()
	{
		return UsingWheel;
	}
	
	
	public override bool IsActive()
	{
		return true;
	}
	
	public override int GetCurrentTarget()
	{
		return CurrentInterfaceNum;
	}
	
	public override float GetCurrentMPH()
	{
		return MyCar.GetCurrentMPH();
	}

	public override int GetCurrentRaceLine()
	{
		return CurrRLN;
	}
	
	public override GI_RaceDriverNavigationMode GetNavigationMode()
	{
		return NavMode;
	}
	
	public override GI_RaceDriverController_GearStatus GetGearStatus()
	{
		// Neutral while disconnected, or before the race is past the countdown, so input cannot move
		// the car before the start.
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
		{
			return GI_RaceDriverController_GearStatus.Neutral;
		}
		
		// Reaching here means Start found a track manager, because ConnectionStatus only becomes
		// Connected after that check.
		GI_RaceTrackManager_RaceStatus raceStatus = TrackManager.GetRaceStatus();
		
		if (raceStatus == GI_RaceTrackManager_RaceStatus.NotInitialized || raceStatus == GI_RaceTrackManager_RaceStatus.GetReady || raceStatus == GI_RaceTrackManager_RaceStatus.Countdown)
		{
			return GI_RaceDriverController_GearStatus.Neutral;
		}
		else
		{
			return GI_RaceDriverController_GearStatus.Engaged;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();

		TrackManager = GI_RaceTrackManager.Instance;
		MyCar = GetComponent<Car>();
		MyTransform = transform;
		MyRigidBody = rigidbody;
		
		// The triggers are built only when the track manager, Car and Rigidbody are all present.
		if (TrackManager && MyCar && MyRigidBody)
		{
			// Create front trigger so we can detect cars ahead of us
			int cartriggerlayer = LayerMask.NameToLayer("Car Trigger");
			GameObject frontTrigger = new GameObject("Front Trigger");
			frontTrigger.layer = cartriggerlayer;
			frontTrigger.transform.parent = MyTransform;
			frontTrigger.transform.localPosition = Vector3.zero;
			frontTrigger.transform.localRotation = Quaternion.identity;
			frontTrigger.transform.localScale = Vector3.one;
			BoxCollider frontCollider = frontTrigger.AddComponent<BoxCollider>();
			frontCollider.isTrigger = true;
			// The box is 30 long and centred 13.9 ahead, so it spans local z from -1.1 to 28.9,
			// reaching mostly in front of the car.
			frontCollider.center = new Vector3(0.0f,1.0f,13.9f);
			frontCollider.size = new Vector3(2.34f,10.37f,30.0f);
			frontCollider.enabled = true;
			
			// The component is added by type name. If it is not a CarTriggerBase the cast gives
			// null and ColliderRegion is left unset.
			CarTriggerBase frontTriggerScript = frontTrigger.AddComponent("PlayerFrontTrigger") as CarTriggerBase;
			if (frontTriggerScript)
			{
				frontTriggerScript.ColliderRegion = ThreatRegion.Front;	
			}
			
			frontTrigger.SetActive(true);
			
			GameObject sphereTrigger = new GameObject("Sphere Trigger");
			sphereTrigger.layer = cartriggerlayer;
			sphereTrigger.transform.parent = MyTransform;
			sphereTrigger.transform.localPosition = Vector3.zero;
			sphereTrigger.transform.localRotation = Quaternion.identity;
			sphereTrigger.transform.localScale = Vector3.one;
			
			SphereCollider sphereCollider = sphereTrigger.AddComponent<SphereCollider>();
			sphereCollider.isTrigger = true;
			sphereCollider.center = Vector3.zero;
			// The sphere covers a 200-unit radius around the car on the same trigger layer.
			sphereCollider.radius = 200.0f;
			sphereCollider.enabled = true;	
			
			CarTriggerBase sphereTriggerScript = sphereTrigger.AddComponent("CarSphereTrigger") as CarTriggerBase;
			if (sphereTriggerScript)
			{
				sphereTriggerScript.ColliderRegion = ThreatRegion.Sphere;	
			}
			
			sphereTrigger.SetActive(true);	
	
		}
		
		// Without a game manager, ThrottleMode keeps its default 0 (the "Throttle Axis" input) and
		// UsingWheel stays false.
		if (GI_GameManager.Instance != null)
		{
			ThrottleMode = GI_GameManager.Instance.GetControllerThrottleMode();
			UsingWheel = GI_GameManager.Instance.IsControllerWheel();
		}
	}

	
	// Use this for initialization
	void Start ()
	{
		CrashTimer = 0.0f;
		GameFrameCounter = 0;
		
		if (TrackManager == null)	
		{
			// didn't find a track manager instance - return
			return;
		}
		
		// A result of -1 means the car is outside every valid track section. The driver then stays
		// Disconnected, and FixedUpdate returns early on every step.
		CurrentInterfaceNum = TrackManager.GetInterface(MyTransform.position);
		
		if (CurrentInterfaceNum != -1)
		{
			ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Connected;
			
			// Wraps backward. For example, with 12 interfaces and the car in interface 0, the
			// previous interface is 11.
			PreviousInterfaceNum = (CurrentInterfaceNum == 0) ? TrackManager.TrackInterfaces.Count - 1 : CurrentInterfaceNum - 1;
	
			CurrentTarget = TrackManager.TrackInterfaces[CurrentInterfaceNum];
			PreviousTarget = TrackManager.TrackInterfaces[PreviousInterfaceNum];
			
			ForwardVector2D = new Vector3(MyTransform.forward.x,0.0f,MyTransform.forward.z).normalized;
			CurrentTargetLook2D = new Vector3(CurrentTarget.Look.x,0.0f,CurrentTarget.Look.z).normalized;
		}
		else
		{
			Debug.Log("Starting Sector Error! Player Controlled Car not contained in valid section of track \n");
		}
		
		
		// Set even when the start sector was not found.
		NavMode = GI_RaceDriverNavigationMode.LineFollowing;
	}
	

	void FixedUpdate()
	{
		// Input is processed before the connection check, so Steering and Throttle keep updating
		// while disconnected. GetGearStatus reports Neutral in that state.
		ProcessInput();	// Process Input from joystick

		// Nothing in this class sets the driver back to Connected after Start, so a disconnected
		// car stays that way.
		if (TrackManager == null || ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected)
		{
			ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Disconnected;
			return;
		}
				
		Vector3 targetLook = CurrentTarget.Look;
		targetLook.y = 0.0f;
		Vector3 prevLook = PreviousTarget.Look;
		prevLook.y = 0.0f;
		
		// Each plane's normal is the interface's flattened Look direction. GetSide is true once
		// the car lies past that interface in the track direction.
		Plane targetPlane = new Plane(targetLook.normalized,CurrentTarget.Position);
		Plane prevTargetPlane = new Plane(prevLook.normalized,PreviousTarget.Position);
		
		// The car moves at most one interface per step: forward when it passes the current plane,
		// or backward when it falls behind the previous plane.
		if (targetPlane.GetSide(MyTransform.position))
		{
			// Crossing interface 0 means the start line has been passed, so a lap is added. A true
			// result means that lap finished the race.
			if (CurrentInterfaceNum == 0)
			{
				if (TrackManager.IncreaseLap(TrackManagerID))
				{
					// player has finished the race
					GI_RaceTrackManager_CompetitorInfo player = TrackManager.GetCompetitorInfo(TrackManagerID);
					DispatchGUIMessage(player.GetDriverName() + " has finished the race in Position " + player.GetFinalPosition(),7.0f);
				}
			}

			PreviousInterfaceNum = CurrentInterfaceNum;
			++CurrentInterfaceNum;
			
			// Wraps forward from the last interface back to 0.
			if (CurrentInterfaceNum == TrackManager.TrackInterfaces.Count)
			{
				CurrentInterfaceNum = 0;
			}
			
			PreviousTarget = CurrentTarget;
			CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);
			CurrentTargetLook2D.x = CurrentTarget.Look.x;
			CurrentTargetLook2D.z = CurrentTarget.Look.z;
			CurrentTargetLook2D.Normalize();
		}
		else if (!prevTargetPlane.GetSide(MyTransform.position))
		{
			// Reversing back over interface 0 takes away the lap that crossing it added.
			if (PreviousInterfaceNum == 0)	// ie. the next interface would've wrapped
			{
				TrackManager.DecreaseLap(TrackManagerID);
			}
			
			CurrentInterfaceNum = PreviousInterfaceNum;	
			// Same backward wrap as in Start. For example, from 0 with 12 interfaces it becomes
			// 11.
			PreviousInterfaceNum = (PreviousInterfaceNum == 0) ? TrackManager.TrackInterfaces.Count - 1 : PreviousInterfaceNum - 1;

			CurrentTarget = PreviousTarget;
			PreviousTarget = TrackManager.GetInterface(PreviousInterfaceNum);
			CurrentTargetLook2D.x = CurrentTarget.Look.x;
			CurrentTargetLook2D.z = CurrentTarget.Look.z;
			CurrentTargetLook2D.Normalize();
		}
		
		CurrRLN = TrackManager.GetClosestRaceLine(CurrentInterfaceNum,transform.position);
		
		// Calculate dot products and other variables needed for collision magic
		
		// Dot product works fine if we flatten vectors into the XZ (horizontal) plane...
		ForwardVector2D.x = MyTransform.forward.x;
		ForwardVector2D.z = MyTransform.forward.z;
		ForwardVector2D.Normalize();
		
		VelocityVector2D.x = MyRigidBody.velocity.x;
		// Velocity is left unnormalized here. For a stationary car its normalized form is the zero
		// vector, which makes velocityDot 0 and satisfies the wrong-way test.
		VelocityVector2D.z = MyRigidBody.velocity.z;
		
		float currMPH = MyCar.GetCurrentMPH();
		float headingDot = Vector3.Dot(ForwardVector2D,CurrentTargetLook2D);
		float velocityDot = Vector3.Dot(VelocityVector2D.normalized,CurrentTargetLook2D);
		// A third of the slower first race-line speed of the two interfaces, using the raw Speed
		// values. For example, 90 and 120 give 30. Both interfaces need at least one race-line
		// node.
		float minSpeed = Mathf.Min(CurrentTarget.RaceLineNodes[0].Speed,PreviousTarget.RaceLineNodes[0].Speed) / 3.0f;
		
		// keep track of time elapsed
		if (TrackManager.GetRaceStatus() == GI_RaceTrackManager_RaceStatus.Racing)
		{
			GameFrameCounter += 1;
		}
				
		if (NavMode == GI_RaceDriverNavigationMode.LineFollowing && GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged)
		{
			// This means the player is going the wrong way!
			if (GameFrameCounter > 250)
			{
				bool wantsRecovery = false;
				
				// With both vectors unit length, a dot below 0.25881 means the car faces more than
				// about 75 degrees away from the track direction.
				if (headingDot < 0.25881f)	
					wantsRecovery = true;
				else if (velocityDot <= 0.0f)
					wantsRecovery = true;
				else if (ColliderEmpty && currMPH <= minSpeed)
					wantsRecovery = true;
				
				if (wantsRecovery)
				{				
					ActivateRecoveryMode(true);
					CrashTimer = 0.0f;
				}
			}
		}
		else if (NavMode == GI_RaceDriverNavigationMode.Recovery)
		{
			// Recovery ends only when heading, direction of travel and speed all pass together.
			// These are the entry tests' thresholds with the boundary cases reversed.
			if (headingDot >= 0.25881f && velocityDot >= 0.0f && currMPH > minSpeed)
			{
				ActivateRecoveryMode(false);
				CrashTimer = 0.0f;
			}
			CrashTimer += Time.deltaTime;
			
			float steeringHealth, engineHealth, brakeHealth;
			MyCar.GetHealth(out steeringHealth, out engineHealth, out brakeHealth);
		}
		
		//Clear threat flags
		ClearFrontThreats();
	}
	
	/// <summary>
	/// Sets the flag until the end of the next FixedUpdate, which clears it after the recovery
	/// checks have read it.
	/// </summary>
	public void RegisterFrontThreat()
	{
		if (ColliderEmpty)	
		{
			ColliderEmpty = false;	
		}
	}
	
	public void ClearFrontThreats()
	{
		ColliderEmpty = true;	
	}
	
	
	// Input axes and buttons are handled through the Unity input manager. This is so that the player can trivially
	// change their input devices for playing the game. All names used in the code below can be directly changed and substituted
	// in the input manager.
	private void ProcessInput()
	{	
		float newThrottle;
		
		float throttleValue = 0.0f;
		float steeringValue = Input.GetAxis("Steering Axis");
		float keySteeringValue = Input.GetAxis("Keyboard Steering");
		float keyThrottleValue= Input.GetAxis("Keyboard Throttle");
		
		// A change such as Neutral to Engaged at the race start zeroes the throttle, so input held
		// during the countdown does not carry over.
		GI_RaceDriverController_GearStatus newGearStatus = GetGearStatus();
		
		if (newGearStatus != GearStatus)
		{
			Throttle = 0.0f;
			GearStatus = newGearStatus;
		}
		
		
		// Mode 2 combines the two triggers into one signed value. For example, accelerate 1 and
		// brake 0.4 give 0.6.
		switch(ThrottleMode)
		{
		case 0:
			throttleValue = Input.GetAxis("Throttle Axis");
			break;
		case 1:
			throttleValue = Input.GetAxis("Throttle Buttons");
			break;
		case 2:
			throttleValue = Input.GetAxis("Acceleration Trigger (X-Box Mode)") - Input.GetAxis("Brake Trigger (X-Box Mode)");
			break;
		}
		
		
		// A gear change drops both the raw input and the smoothed throttle to 0 for this step.
		Gear = MyCar.GetCurrentGear();
		if (Gear != OldGear)
		{
			throttleValue = 0.0f;	
			Throttle = 0.0f;
			OldGear = Gear;
		}
		
		// Check if user is currently using the keyboard control axes, if so flag a controller switch
		if (ControllerDevice == GI_ControllerDevice.Joystick && (keySteeringValue != 0.0f || keyThrottleValue != 0.0f))
		{
			// Whichever device last produced nonzero input becomes the active one.
			ControllerDevice = GI_ControllerDevice.Keyboard;
		}
		// Check if the user is using the Joystick, and flag the transition
		else if (ControllerDevice == GI_ControllerDevice.Keyboard && (steeringValue != 0.0f || throttleValue != 0.0f))
		{
			// throttleValue may already have been zeroed by a gear change this step, so only
			// steering can trigger the switch then.
			ControllerDevice = GI_ControllerDevice.Joystick;
		}
		
		// Process axis coordinates into vehicle control.
		if (ControllerDevice == GI_ControllerDevice.Joystick)
		{
			if (!UsingWheel)	// Driving game controller, so use smoothing function for steering
			{
				// Moves steering part of the way toward the input each step. At a 0.02 s step,
				// 5.97 * 0.02 ≈ 0.12 of the remaining gap.
				Steering = Mathf.Lerp(Steering,steeringValue,SteerSmoothing * Time.deltaTime);
				Steering = Mathf.Clamp(Steering,-1.0f,1.0f);
			}
			else	// Usingwheel, so update steering value 1:1
			{
				Steering = Mathf.Clamp(steeringValue,-1.0f,1.0f);
			}
			
			newThrottle = Mathf.Clamp(throttleValue,-1.0f,1.0f);
			
			// Mathf.Sign returns 1 for 0. A move into negative (braking) input is applied at once.
			// For example, Throttle 0.8 with input -1 jumps straight to -1. Other changes ease in
			// at 2.5 * deltaTime per step.
			if (Mathf.Sign(throttleValue) != Mathf.Sign(Throttle) && Mathf.Sign(throttleValue) < 0.0f)
			{
				Throttle = newThrottle;
			}
			else
			{
				Throttle = Mathf.Lerp(Throttle,newThrottle,2.5f * Time.deltaTime);
			}
		}
		else if (ControllerDevice == GI_ControllerDevice.Keyboard)
		{
			Steering = keySteeringValue;
			newThrottle = Mathf.Clamp(keyThrottleValue,-1.0f,1.0f);
			
			// On keyboard any sign change jumps immediately, in either direction. Same-sign
			// changes ease in as on the joystick.
			if (Mathf.Sign(keyThrottleValue) != Mathf.Sign(Throttle))
			{
				Throttle = newThrottle;
			}
			else
			{
				Throttle = Mathf.Lerp(Throttle,newThrottle,2.5f * Time.deltaTime);
			}
		}
	}
}
